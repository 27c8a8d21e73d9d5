/*
 * Reads and clears stored history data in PostgreSQL for the base DAL's history methods. It builds
 * SQL text from index-table and data-table names. Each read joins the index-table rows whose time
 * span overlaps the requested range to a data table on TimeID, and turns each selected column into
 * a series aligned with a time-range container kept per index table. Harmonic columns hold
 * compressed sparse float arrays, which are expanded into one series per harmonic number, with
 * gaps filled from per-row defaults. The other methods query the IS1MIN, ISN and ISX index tables
 * found through _indexMappingCache for the lowest TimeID, tick bounds, row count and total
 * duration, and one nulls columns in a range and deletes rows left empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using FENROBEX.Server.DataBase;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Events;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Data;
using System.Data.Common;
using FENROBEX.Translator;
using Npgsql;
using TelroLor;
using static FENROBEX.Server.DataBase.ComponentDAL.FENROBEXLocalComponentDAL;
using FENROBEX.Compression;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {

        /// <summary>
        /// Returns one series per requested column, keyed by data table, column and index table,
        /// with values in StartTime order next to the index table's time lists. It runs one SELECT
        /// per data table, all on one connection inside one transaction. Values are read as decoded
        /// float lists when T is List&lt;float&gt;, and directly as T otherwise.
        /// </summary>
        protected override Dictionary<TableNameAndColumnNameAndIndex, ParameterDataAndTimeRange<T>> GetHistoricalDataForRegularParams<T>(long startTime, long endTime, List<TableNameAndColumnNameAndIndex> mapList)
        {
            // Equal start and end pass this check; with both at 100, the overlap filter below
            // still matches an index row spanning 50 to 150.
            if (startTime > endTime) throw new Exception("End time must be bigger than start time");
            string query;
            Dictionary<TableNameAndColumnNameAndIndex, ParameterDataAndTimeRange<T>> paramValues = new Dictionary<TableNameAndColumnNameAndIndex, ParameterDataAndTimeRange<T>>();

            // Ignore if mapList is empty
            if (mapList.Count == 0)
            {
                // An empty map returns before any connection is opened, so _connectionCounter is
                // not touched.
                return paramValues;
            }

            // Create a dictionary which key is table name and has a value for list of object that consist of column name and index
            Dictionary<string, HistoryRegularDataColumnsAndIndexTable> tableNameToColumnsMap = GetTableNameToColumnsMap(mapList);
            // Holds one TimeRangeContainer per index table, filled only by the first data table
            // read against it. Later tables on the same index reuse it instead of adding the same
            // times again. This lines up because the LEFT OUTER JOIN returns one row per matching
            // index row, in the same StartTime order, for every table.
            Dictionary<string, TimeRangeContainer> indexTableToTimeRangeRefMap = new Dictionary<string, TimeRangeContainer>();
            // Incremented before the connection opens; the finally block decrements it after the
            // agent is disposed.
            _connectionCounter++;
            var dataAgent = new PostgreSQLDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            // The transaction is committed in the finally block, after all the SELECTs have run.
            dataAgent.BeginTransaction();
            try
            {
                // Go through all the history raw data tables and get the value of each element
                foreach (var tableToElement in tableNameToColumnsMap)
                {
                    // True when the container already holds this index table's times, so the rows
                    // read here add no more time ranges.
                    bool existingIndexTableInRef = true;
                    StringBuilder queryForElementHolder = new StringBuilder();

                    string indexTableName = tableToElement.Value.IndexTableName;
                    TimeRangeContainer timeRangeContainRef;
                    // Inner-join tables can return fewer rows, so they keep their own time lists.
                    if (tableToElement.Key.Contains("_ISN_"))
                    {
                        // These tables are also kept out of indexTableToTimeRangeRefMap, so a
                        // later non-ISN table on the same index still builds the full time list.
                        timeRangeContainRef = new TimeRangeContainer();
                        existingIndexTableInRef = false;
                    }
                    else if (!indexTableToTimeRangeRefMap.TryGetValue(indexTableName, out timeRangeContainRef))
                    {
                        // This is the first table seen for this index: the container is created
                        // and registered, and this table's rows must fill it.
                        timeRangeContainRef = new TimeRangeContainer();
                        indexTableToTimeRangeRefMap.Add(indexTableName, timeRangeContainRef);
                        existingIndexTableInRef = false;
                    }
                    
                    // The order of this list fixes both the SELECT column order and the reader
                    // indexes used below, which start at 2.
                    var columnList = tableToElement.Value.GetColumnList();

                    foreach (var item in columnList)
                    {
                        // Builds a list with a leading comma; columns A and B give ",A,B", which
                        // follows "StartTime, EndTime" in the SELECT.
                        queryForElementHolder.Append("," + item);
                    }

                    var indexTable = indexTableName;
                    var dataTable = tableToElement.Key;

                    // Non-ISN tables keep every index row, so their row count matches the shared
                    // container of their index table.
                    if (!dataTable.Contains("_ISN_"))
                    {
                        // The subquery keeps index rows that strictly overlap the range: for
                        // startTime 100 and endTime 200, a row from 150 to 250 is kept, but a row
                        // from 200 to 300 is not. LEFT OUTER JOIN keeps index rows that have no
                        // data row, with nulls in the value columns.
                        query = "SELECT StartTime, EndTime" + queryForElementHolder.ToString() + " FROM "
                        + "(SELECT StartTime, EndTime, TimeID FROM " + indexTable + " WHERE StartTime < "
                         + endTime + " AND EndTime > " + startTime + ") AS O"
                         + " LEFT OUTER JOIN " + dataTable + " ON (" + dataTable + ".TimeID = O.TimeID) ORDER BY StartTime; ";
                    }
                    else
                    {
                        // For "_ISN_" tables the INNER JOIN drops index rows with no data row, so
                        // their own time container holds only the matching rows.
                        query = "SELECT StartTime, EndTime" + queryForElementHolder.ToString() + " FROM "
                         + "(SELECT StartTime, EndTime, TimeID FROM " + indexTable + " WHERE StartTime < "
                         + endTime + " AND EndTime > " + startTime + ") AS O"
                         + " INNER JOIN " + dataTable + " ON (" + dataTable + ".TimeID = O.TimeID) ORDER BY StartTime; ";
                    }
                    
                    var selectQuery = new SelectQuery(query.ToString());

                    // The reader is disposed before the next table's query runs on the same
                    // connection.
                    using (var dataReader = dataAgent.ExecuteReader(selectQuery))
                    {
                        // List<float> columns hold a byte buffer that
                        // SparseFloatArray.ByteArrayToFloatArray decodes; any other T is read
                        // straight from the column.
                        if (typeof(T).Equals(typeof(List<float>)))
                        {
                            // Gets raw data
                            // First column listed below is start time, second column is end time, third to the end column is a fetched column data
                            while (dataReader.Read())
                            {
                                // Time range of each row of result
                                if (!existingIndexTableInRef)
                                {
                                    // Only the table that created the container records times, one
                                    // pair per row, in the same order as the values added below.
                                    var startTimeOfRow = DataAgent.GetDataReaderValue<long>(dataReader, 0);
                                    var endTimeOfRow = DataAgent.GetDataReaderValue<long>(dataReader, 1);
                                
                                    timeRangeContainRef.AddTimeRange(startTimeOfRow, endTimeOfRow);
                                }

                                // Select only a new Parameter value from the result row, which means it ignores result value of start and end time
                                int startIndexOfBuffer = 2;
                                // Walks the same column list that built the SELECT, so
                                // startIndexOfBuffer points at this column's field.
                                foreach (var item in columnList)
                                {
                                    ParameterDataAndTimeRange<T> paramValue = null;
                                    // Loading each byte buffer of sparse array into dictionary
                                    var newTableNameAndElement = new TableNameAndColumnNameAndIndex(tableToElement.Key, item, tableToElement.Value.IndexTableName);

                                    // Reader index 2 is the first listed column, 3 the second, and
                                    // so on.
                                    var valueBinary = DataAgent.GetDataReaderValue<byte[]>(dataReader, startIndexOfBuffer);

                                    // A null buffer becomes a null entry, not an empty list, so
                                    // the series still gets exactly one entry for that row.
                                    List<float> result = (valueBinary == null) ? null : SparseFloatArray.ByteArrayToFloatArray((byte[])valueBinary).ToList();
                                    // The series is created on the first row and appended to
                                    // afterwards, so its values stay in row order alongside the
                                    // container's times.
                                    if (!paramValues.TryGetValue(newTableNameAndElement, out paramValue))
                                    {
                                        // Each series is built from the container's StartTimeList
                                        // and EndTimeList at the moment of its first row.
                                        paramValue = new ParameterDataAndTimeRange<T>(timeRangeContainRef.StartTimeList, timeRangeContainRef.EndTimeList);
                                        paramValues.Add(newTableNameAndElement, paramValue);
                                    }
                                    // The cast goes through object because the compiler cannot
                                    // relate List<float> to T; it succeeds because this branch
                                    // runs only when T is List<float>.
                                    T newValue = (T)(object)result;
                                    paramValue.HistoricalDataList.Add(newValue);
                                    startIndexOfBuffer++;
                                }
                            }
                        }
                        else
                        {
                            // Gets raw data
                            // First column listed below is start time, second column is end time, third to the end column is a fetched column data
                            while (dataReader.Read())
                            {
                                // Time range of each row of result
                                if (!existingIndexTableInRef)
                                {
                                    var startTimeOfRow = DataAgent.GetDataReaderValue<long>(dataReader, 0);
                                    var endTimeOfRow = DataAgent.GetDataReaderValue<long>(dataReader, 1);
                                    timeRangeContainRef.AddTimeRange(startTimeOfRow, endTimeOfRow);
                                }

                                // Select only a new Parameter value from the result row, which means it ignores result value of start and end time
                                int startIndexOfBuffer = 2;
                                foreach (var item in columnList)
                                {
                                    ParameterDataAndTimeRange<T> paramValue = null;
                                    var newTableNameAndElement = new TableNameAndColumnNameAndIndex(tableToElement.Key, item, tableToElement.Value.IndexTableName);

                                    // Unlike the List<float> branch, no null check or decoding
                                    // happens here; the value is added as GetDataReaderValue<T>
                                    // returns it.
                                    var valueBinary = DataAgent.GetDataReaderValue<T>(dataReader, startIndexOfBuffer);
                                    if (!paramValues.TryGetValue(newTableNameAndElement, out paramValue))
                                    {
                                        paramValue = new ParameterDataAndTimeRange<T>(timeRangeContainRef.StartTimeList, timeRangeContainRef.EndTimeList);
                                        paramValues.Add(newTableNameAndElement, paramValue);
                                    }
                                    paramValue.HistoricalDataList.Add(valueBinary);
                                    startIndexOfBuffer++;
                                }
                            }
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
                // Commit, close, dispose and the counter decrement all run whether the loop
                // finishes or throws.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
            // Holds one key per requested column that appeared in a table map, each with as many
            // values as its table returned rows.
            return paramValues;
        }

        /// <summary>
        /// Get history data from table for harmonic params
        /// </summary> 
        protected override Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<T>> GetHistoricalDataForHarmonicParams<T>(long startTime, long endTime, List<TableNameAndColumnNameAndIndex> mapList)
        {
            // Returns one float series per harmonic of each requested column, built from
            // compressed sparse arrays stored per row. Only T == float is handled; any other T
            // gets an empty dictionary, but a start after the end throws first for every T. Unlike
            // the regular read, no transaction is used, and every table, _ISN_ ones included, uses
            // LEFT OUTER JOIN and the per-index time container.
            if (startTime > endTime) throw new Exception("End time must be bigger than start time");
            if (typeof(T) == typeof(float))
            {
                // Built with float values and cast to the generic type on return, which holds
                // because this branch runs only when T is float.
                var paramValues = new Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<float>>();

                // Ignore if mapList is empty
                if (mapList.Count == 0)
                {
                    return (Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<T>>)(object)paramValues;
                }
                // Groups the mappings by data table, each entry giving its index table and a map
                // from column to requested harmonic numbers.
                Dictionary<string, HistoryHarmonicDataColumnsAndIndexTable> tableNameToColumnsAndHarmonicMap = GetTableNameToColumnAndHarmonicMap(mapList);

                // For each column whose harmonic list begins with -1, holds one default per row.
                // The default is NaN when the row's buffer is null. Otherwise it is float.MaxValue
                // for tables whose name contains POWER_FACTOR_HARMONIC_GROUP_NAME and 0 for all
                // other tables. These defaults fill the rows where an enumerated harmonic has no
                // value.
                var temporaryParamValues = new Dictionary<TableNameAndColumnNameAndIndex, List<float>>();
                // One time container per index table, filled only by the first data table that
                // reads it, as in the regular read.
                Dictionary<string, TimeRangeContainer> indexTableToTimeRangeRefMap = new Dictionary<string, TimeRangeContainer>();
                // Incremented here and decremented in the finally block after the agent is
                // disposed.
                _connectionCounter++;
                var dataAgent = new PostgreSQLDataAgent(ConnectionString);
                dataAgent.OpenConnection();
                try
                {
                    // Go through all the history raw data tables and get the value of each element
                    foreach (var tableToElement in tableNameToColumnsAndHarmonicMap)
                    {
                        bool existingIndexTableInRef = true;
                        StringBuilder queryForElementHolder = new StringBuilder();

                        string indexTableName = tableToElement.Value.IndexTableName;
                        TimeRangeContainer timeRangeContainRef;
                        // Only the first data table on an index records time ranges; later ones
                        // reuse the same container.
                        if (!indexTableToTimeRangeRefMap.TryGetValue(indexTableName, out timeRangeContainRef))
                        {
                            timeRangeContainRef = new TimeRangeContainer();
                            indexTableToTimeRangeRefMap.Add(indexTableName, timeRangeContainRef);
                            existingIndexTableInRef = false;
                        }

                        // Dictionary for each column with their harmonics 
                        Dictionary<string, List<short>> columnToHarmonicMap = tableToElement.Value.GetColumnToHarmonicMap();

                        // Each column is selected once, whatever its harmonics, in the map's key
                        // order. The reader loop walks the same map, so the reader indexes match.
                        foreach (var item in columnToHarmonicMap.Keys)
                        {
                            queryForElementHolder.Append("," + item);
                        }

                        string indexTable = tableToElement.Value.IndexTableName;
                        string dataTable = tableToElement.Key;

                        // Uses the same strict overlap filter and LEFT OUTER JOIN as the regular
                        // read, so every overlapping index row appears, with a null buffer where
                        // no data row exists.
                        var selectQuery = new SelectQuery("SELECT StartTime, EndTime" + queryForElementHolder.ToString() + " FROM "
                            + "(SELECT StartTime, EndTime, TimeID FROM " + indexTable + " WHERE StartTime < "
                            + endTime + " AND EndTime > " + startTime + ") AS O"
                            + " LEFT OUTER JOIN " + dataTable + " ON (" + dataTable + ".TimeID = O.TimeID) ORDER BY StartTime; ");

                        using (var dataReader = dataAgent.ExecuteReader(selectQuery))
                        {
                            // Zero-based index of the current row, incremented after all columns
                            // are read. It tells how many entries each series should already hold
                            // before this row.
                            int erowCount = 0; // zero-base

                            // Gets raw data
                            // First column listed below is start time, second column is end time, third to the end column is a fetched column data
                            while (dataReader.Read())
                            {
                                // Time range of each row of result
                                if (!existingIndexTableInRef)
                                {
                                    var startTimeOfRow = DataAgent.GetDataReaderValue<long>(dataReader, 0);
                                    var endTimeOfRow = DataAgent.GetDataReaderValue<long>(dataReader, 1);
                                    timeRangeContainRef.AddTimeRange(startTimeOfRow, endTimeOfRow);
                                }

                                // Select only a new Parameter value from the result row, which means it ignores result values of start and end time
                                // start index of byte buffer
                                int startIndexOfBuffer = 2;

                                // For each column
                                foreach (var column in columnToHarmonicMap)
                                {
                                    ParameterDataAndTimeRange<float> paramValue = null;

                                    string columnName = column.Key;
                                    // Loading each byte buffer of sparse array into dictionary
                                    var newTableNameAndElement = new TableNameAndColumnNameAndIndex(tableToElement.Key, columnName, tableToElement.Value.IndexTableName);

                                    // Stays null unless the column's harmonic list begins with -1.
                                    List<float> temporaryDataStorage = null;

                                    // Get harmonic list
                                    List<short> harmonicList = column.Value;
                                    // number of list elements could be n harmonics or AllHarmonic AGG
                                    int numberOfHarmonics = harmonicList.Count;
                                    // Has AllHarmonic AGG
                                    bool hasAHAGG = (harmonicList[0] == -1) ? true : false;

                                    // get byte buffer of all harmonic array
                                    var valueBinary = DataAgent.GetDataReaderValue<byte[]>(dataReader, startIndexOfBuffer);

                                    // set NaN to the AllHarmonicValue if valueBinary is null
                                    if (valueBinary == null)
                                    {
                                        // aggregated harmonics
                                        if (hasAHAGG)
                                        {
                                            // set only NaN to the AllHarmonicValue
                                            if (!temporaryParamValues.TryGetValue(newTableNameAndElement, out temporaryDataStorage))
                                            {
                                                temporaryDataStorage = new List<float>();
                                                temporaryParamValues.Add(newTableNameAndElement, temporaryDataStorage);
                                            }
                                            // For an aggregate column, a null row adds only its
                                            // row default here. Each enumerated harmonic's series
                                            // receives this NaN later, through the backfill or the
                                            // final pass.
                                            temporaryDataStorage.Add(float.NaN);
                                        }
                                        // n harmonics
                                        else
                                        {
                                            // Without -1, every listed harmonic gets NaN for this
                                            // row, so each series keeps one entry per row.
                                            for (int j = 0; j < numberOfHarmonics; j++)
                                            {
                                                var harmonicsMappingToColumn = new MappingsWithHarmonics(harmonicList[j], newTableNameAndElement);
                                                if (!paramValues.TryGetValue(harmonicsMappingToColumn, out paramValue))
                                                {
                                                    paramValue = new ParameterDataAndTimeRange<float>(timeRangeContainRef.StartTimeList, timeRangeContainRef.EndTimeList);
                                                    paramValues.Add(harmonicsMappingToColumn, paramValue);
                                                }
                                                // set to the harmonics 

                                                paramValue.HistoricalDataList.Add(float.NaN);
                                            }

                                        }
                                        // Moves to the next column's reader index before skipping
                                        // the decode for this column.
                                        startIndexOfBuffer++;
                                        continue;
                                    }

                                    // A present buffer gives the row default of float.MaxValue or
                                    // 0. It is stored before the harmonic loop, so the backfill
                                    // below can read every earlier row's default.
                                    if (hasAHAGG)
                                    {
                                        if (!temporaryParamValues.TryGetValue(newTableNameAndElement, out temporaryDataStorage))
                                        {
                                            temporaryDataStorage = new List<float>();
                                            temporaryParamValues.Add(newTableNameAndElement, temporaryDataStorage);
                                        }
                                        temporaryDataStorage.Add((tableToElement.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME)) ? float.MaxValue : 0);
                                    }

                                    // Convert byte buffer to sparse array with 1 dimension
                                    float[] sparseArray = SparseFloatArray.DeCompressArray(SparseFloatArray.ByteArrayToFloatArray(valueBinary));
                                    // The decompressed array is indexed by harmonic number, and
                                    // the code treats NaN entries as absent. Its length limits
                                    // which harmonic numbers can be read.
                                    int sparseArrayCount = sparseArray.Count();

                                    // coloumn harmonic loop
                                    for (int i = 0; i < numberOfHarmonics; i++)
                                    {
                                        // -1 stands for every harmonic present in the row; any
                                        // other number picks a single harmonic.
                                        var harmonicNumber = harmonicList[i];

                                        // when it has entire range of harmonics
                                        if (harmonicNumber == -1)
                                        {
                                            // Set some valid harmonics from wanted harmonics
                                            for (short j = 0; j < sparseArrayCount; j++)
                                            {
                                                // Index j is used as the harmonic number, so j = 5
                                                // feeds the series for harmonic 5.
                                                float validHarmonicValue = sparseArray[j];
                                                if (!float.IsNaN(validHarmonicValue))
                                                {
                                                    // A harmonic gets its series the first time it holds
                                                    // a value in some row.
                                                    var harmonicsMappingToColumn = new MappingsWithHarmonics(j, newTableNameAndElement);
                                                    if (!paramValues.TryGetValue(harmonicsMappingToColumn, out paramValue))
                                                    {
                                                        paramValue = new ParameterDataAndTimeRange<float>(timeRangeContainRef.StartTimeList, timeRangeContainRef.EndTimeList);
                                                        paramValues.Add(harmonicsMappingToColumn, paramValue);
                                                    }

                                                    // to make up for the empty values
                                                    for (int eIndex = paramValue.HistoricalDataList.Count; eIndex < erowCount; eIndex++)
                                                    {
                                                        // Backfill: if harmonic 5 first appears at row 3,
                                                        // rows 0 to 2 get the column's defaults for those
                                                        // rows, so the new value lands at index 3. A gap in
                                                        // the middle, such as rows 1 and 2 after a value in
                                                        // row 0, is filled the same way.
                                                        float allHarmonicDefault = temporaryDataStorage[eIndex];
                                                        paramValue.HistoricalDataList.Add(allHarmonicDefault);
                                                    }

                                                    paramValue.HistoricalDataList.Add(validHarmonicValue);
                                                }
                                            }

                                        }
                                        // when it has AllHarmonic
                                        else if (hasAHAGG)
                                        {
                                            // validate range so use harmonic in range
                                            if (harmonicNumber >= sparseArrayCount)
                                            {
                                                // A listed harmonic beyond the array length cannot
                                                // be read, so earlier missing rows are padded with
                                                // NaN and this row gets the table's default.
                                                var harmonicsMappingToColumn = new MappingsWithHarmonics(harmonicNumber, newTableNameAndElement);
                                                if (!paramValues.TryGetValue(harmonicsMappingToColumn, out paramValue))
                                                {
                                                    paramValue = new ParameterDataAndTimeRange<float>(timeRangeContainRef.StartTimeList, timeRangeContainRef.EndTimeList);
                                                    paramValues.Add(harmonicsMappingToColumn, paramValue);
                                                }

                                                // With erowCount 4 and 2 stored values, 2 NaN
                                                // entries are added before this row's entry.
                                                int emptyValueCountToMakeup = erowCount - paramValue.HistoricalDataList.Count;
                                                for (int eIndex = 0; eIndex < emptyValueCountToMakeup; eIndex++)
                                                {
                                                    paramValue.HistoricalDataList.Add(float.NaN);
                                                }
                                                // Rating and Magnitude are not valid, just set default 
                                                if (tableToElement.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME))
                                                {
                                                    paramValue.HistoricalDataList.Add(float.MaxValue);
                                                }
                                                else
                                                {
                                                    paramValue.HistoricalDataList.Add(0);
                                                }

                                                // Skips the array read below, which would be out of
                                                // range.
                                                continue;
                                            }

                                            // When this value is not NaN, the -1 pass above
                                            // already added it at the index equal to this harmonic
                                            // number, so nothing more is added. Only the NaN case
                                            // below adds an entry.
                                            float paramValueFromBinary = sparseArray[harmonicNumber];

                                            // if binary value is not null but byte buffer doesn't have a value of harmonic
                                            if (float.IsNaN(paramValueFromBinary))
                                            {
                                                var harmonicsMappingToColumn = new MappingsWithHarmonics(harmonicNumber, newTableNameAndElement);
                                                if (!paramValues.TryGetValue(harmonicsMappingToColumn, out paramValue))
                                                {
                                                    paramValue = new ParameterDataAndTimeRange<float>(timeRangeContainRef.StartTimeList, timeRangeContainRef.EndTimeList);
                                                    paramValues.Add(harmonicsMappingToColumn, paramValue);
                                                }

                                                // Earlier missing rows of this harmonic are padded
                                                // with NaN, not with the row defaults that the -1
                                                // pass uses.
                                                int emptyValueCountToMakeup = erowCount - paramValue.HistoricalDataList.Count;
                                                for (int eIndex = 0; eIndex < emptyValueCountToMakeup; eIndex++)
                                                {
                                                    paramValue.HistoricalDataList.Add(float.NaN);
                                                }

                                                // Rating and Magnitude are not valid, just set default 
                                                if (tableToElement.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME))
                                                {
                                                    paramValue.HistoricalDataList.Add(float.MaxValue);
                                                }
                                                else
                                                {
                                                    paramValue.HistoricalDataList.Add(0);
                                                }
                                            }
                                        }

                                        // One harmonic value not an aggregation or a range of harmonics
                                        else
                                        {
                                            // Without -1 no backfill is needed: on every path each
                                            // listed harmonic adds exactly one entry for this row.
                                            if (harmonicNumber >= sparseArrayCount)
                                            {
                                                var harmonicsMappingToColumn = new MappingsWithHarmonics(harmonicNumber, newTableNameAndElement);
                                                if (!paramValues.TryGetValue(harmonicsMappingToColumn, out paramValue))
                                                {
                                                    paramValue = new ParameterDataAndTimeRange<float>(timeRangeContainRef.StartTimeList, timeRangeContainRef.EndTimeList);
                                                    paramValues.Add(harmonicsMappingToColumn, paramValue);
                                                }
                                                // Rating and Magnitude are not valid, just set default 
                                                if (tableToElement.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME))
                                                {
                                                    paramValue.HistoricalDataList.Add(float.MaxValue);
                                                }
                                                else
                                                {
                                                    paramValue.HistoricalDataList.Add(0);
                                                }
                                                continue;
                                            }


                                            // Created on the first row, then appended to once per
                                            // row.
                                            var validHarmonicsMappingToColumn = new MappingsWithHarmonics(harmonicNumber, newTableNameAndElement);
                                            if (!paramValues.TryGetValue(validHarmonicsMappingToColumn, out paramValue))
                                            {
                                                paramValue = new ParameterDataAndTimeRange<float>(timeRangeContainRef.StartTimeList, timeRangeContainRef.EndTimeList);
                                                paramValues.Add(validHarmonicsMappingToColumn, paramValue);
                                            }

                                            // value from buffer
                                            float paramValueFromBinary = sparseArray[harmonicNumber];
                                            // if binary value is not null but bytebuffer doesn't have a value of harmonic
                                            if (float.IsNaN(paramValueFromBinary))
                                            {
                                                // Rating and Magnitude are not valid, just set default 
                                                if (tableToElement.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME))
                                                {
                                                    // An in-range harmonic with no value gets the same
                                                    // default as an out-of-range one.
                                                    paramValueFromBinary = float.MaxValue;
                                                }
                                                else
                                                {
                                                    paramValueFromBinary = 0;
                                                }
                                            }
                                            paramValue.HistoricalDataList.Add(paramValueFromBinary);
                                        }
                                    }

                                    // Advances to the next column's reader index, for aggregate
                                    // and plain columns alike.
                                    startIndexOfBuffer++;
                                }
                                // Counted only after every column of the row has been handled, so
                                // the backfill inside the row compares against the rows already
                                // finished.
                                erowCount++;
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
                    // There is no transaction here; closing, disposing and the counter decrement
                    // run even when reading throws.
                    dataAgent.CloseConnection();
                    dataAgent.Dispose();
                    _connectionCounter--;
                }
                // Put AllHarmonic Value to paramvalues's harmonic lists
                foreach (var param in paramValues)
                {
                    // Final pass: a harmonic that stopped appearing before the last row has a
                    // short series. It is topped up to the time-list length from its column's row
                    // defaults.
                    TableNameAndColumnNameAndIndex paramMapping = param.Key.ParamMapping;
                    // Only columns whose harmonic list began with -1 have row defaults, so only
                    // their series are topped up.
                    if (temporaryParamValues.TryGetValue(paramMapping, out List<float> AHValues))
                    {
                        ParameterDataAndTimeRange<float> currentHList = param.Value;

                        // With 10 time rows and a series holding 7 values, AHValues[7], [8] and
                        // [9] are appended.
                        for (int eIndex = currentHList.HistoricalDataList.Count; eIndex < currentHList.StartTimeList.Count; eIndex++)
                        {
                            float AHValue = AHValues[eIndex];
                            currentHList.HistoricalDataList.Add(AHValue);
                        }
                    }
                }

                return (Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<T>>)(object)paramValues;
            }
            else
            {
                // Any T other than float returns an empty result without querying.
                return new Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<T>>();
            }
        }

        /// <summary>
        /// Returns the lowest TimeID and the table name of the first base history index table that
        /// holds rows. It tries IS1MIN, then ISN, then the first _indexMappingCache key starting
        /// with ISX. If none has rows, it returns -1 and an empty string.
        /// </summary>
        public override Tuple<long, string> GetLowestTimeIDInBaseHistoryIndexTable()
        {
            // Called before _indexMappingCache is read below.
            LoadHistoryCache();
            int indexOfTable;
            long minTimeID = -1;
            string resultTableName = string.Empty;
            List<string> indexMapping = new List<string>
            {
                "IS1MIN", "ISN", "ISX"
            };

            for (int i = 0; i < indexMapping.Count; i++)
            {
                if (indexMapping[i].Equals("ISX"))
                {
                    // When several keys start with ISX, only the first in the dictionary's
                    // enumeration order is checked.
                    var res = _indexMappingCache.Keys.Where(x => x.StartsWith("ISX"));
                    if (res != null && 0 < res.Count())
                    {
                        string innerTableName = res.First();
                        if (_indexMappingCache.TryGetValue(innerTableName, out indexOfTable))
                        {
                            // minTimeID is still -1 here, so an empty table returns -1 and the
                            // search moves on to the next name.
                            minTimeID = GetMinTimeID(indexOfTable, minTimeID);
                            if (minTimeID != -1)
                            {
                                resultTableName = innerTableName;
                                break;
                            }
                        }
                    }
                    // ISX is handled only by the prefix search above, never looked up as an exact
                    // key.
                    continue;
                }

                if (_indexMappingCache.TryGetValue(indexMapping[i], out indexOfTable))
                {
                    minTimeID = GetMinTimeID(indexOfTable, minTimeID);
                    if (minTimeID != -1)
                    {
                        resultTableName = indexMapping[i];
                        break;
                    }
                }
            }
            return new Tuple<long, string>(minTimeID, resultTableName);
        }

        /// <summary>
        /// Returns MIN(TimeID) of the named index table, or the passed minTimeID when the table is
        /// empty and MIN yields NULL.
        /// </summary>
        private long GetMinTimeID(int indexOfTable, long minTimeID)
        {
            var indexTableName = GetIndexTableName(indexOfTable);
            var selectQuery = new SelectQuery("SELECT MIN(TimeID) FROM " + indexTableName);
            using (var dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (var dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dataReader.Read())
                    {
                        if (!dataReader.IsDBNull(0))
                        {
                            minTimeID = dataReader.GetInt32(0);
                        }
                    }
                }
            }

            return minTimeID;
        }

        /// <summary>
        /// Turns a TimeID range into ticks using the IS1MIN index table. The start is the StartTime
        /// of the row whose TimeID equals minTimeID, and the end is the EndTime of the row with the
        /// largest TimeID not above maxTimeID. An output stays -1 when its row is missing or IS1MIN
        /// is not mapped. This method reads _indexMappingCache without calling LoadHistoryCache.
        /// </summary>
        public override void GetTimeInTicks(long minTimeID, long maxTimeID, out long startTimeInTicks, out long endTimeInTicks)
        {
            startTimeInTicks = -1;
            endTimeInTicks = -1;

            if (_indexMappingCache.TryGetValue("IS1MIN", out int indexOfTable))
            {
                var indexTableName = GetIndexTableName(indexOfTable);
                var selectMinStartTimeQuery = new SelectQuery("SELECT StartTime FROM " + indexTableName + " WHERE TimeID = " + minTimeID);
                // With TimeIDs 1 to 10, a maxTimeID of 12 gives the EndTime of row 10. A maxTimeID
                // of 0 makes the inner MAX NULL, which matches no row and leaves -1.
                var selectMaxEndTimeQuery = new SelectQuery("SELECT EndTime FROM " + indexTableName + " WHERE TimeID = " + "(SELECT MAX(TimeID) FROM " + indexTableName + " WHERE TimeID" + " <= " + maxTimeID + ")");

                using (var dataAgent = new PostgreSQLDataAgent(ConnectionString))
                {
                    dataAgent.OpenConnection();
                    // Both queries run one after the other on one connection; each reader is
                    // disposed before the next query starts.
                    using (var dataReader = dataAgent.ExecuteReader(selectMinStartTimeQuery))
                    {
                        while (dataReader.Read())
                        {
                            startTimeInTicks = dataReader.GetInt64(0);
                        }
                    }

                    using (var dataReader = dataAgent.ExecuteReader(selectMaxEndTimeQuery))
                    {
                        while (dataReader.Read())
                        {
                            endTimeInTicks = dataReader.GetInt64(0);
                        }
                    }
                }
                
            }

        }

        /// <summary>
        /// Counts the rows in the IS1MIN index table; returns 0 when IS1MIN is not mapped.
        /// </summary>
        public override long GetTotalNumOfRecordsInBaseHistoryIndex()
        {
            LoadHistoryCache();
            int indexOfTable;
            long totalNumOfRecords = 0;
            if (_indexMappingCache.TryGetValue("IS1MIN", out indexOfTable))
            {
                var indexTableName = GetIndexTableName(indexOfTable);
                var selectCountQuery = new SelectQuery("SELECT COUNT(*) FROM " + indexTableName);
                using (var dataAgent = new PostgreSQLDataAgent(ConnectionString))
                {
                    dataAgent.OpenConnection();
                    using (var dataReader = dataAgent.ExecuteReader(selectCountQuery))
                    {
                        while (dataReader.Read())
                        {
                            totalNumOfRecords = dataReader.GetInt64(0);
                        }
                    }
                }
            }

            return totalNumOfRecords;
        }

        /// <summary>
        /// Returns the duration of the first option in intervalOptions, in the caller's order,
        /// whose index table gives a nonzero time. ISX options use the first ISX-prefixed table,
        /// ISN sums the row spans, and other options multiply the row count by the interval.
        /// Returns Zero when no option gives a duration.
        /// </summary>
        public override PQZTimeSpan GetTotalDurationBaseHistoryIndex(List<string> intervalOptions)
        {
            PQZTimeSpan totalTime = PQZTimeSpan.Zero;
            LoadHistoryCache();
            {
                int indexOfTable;
                for (int i = 0; i < intervalOptions.Count; i++)
                {
                    if (intervalOptions[i].Equals("ISX"))
                    {
                        var res = _indexMappingCache.Keys.Where(x => x.StartsWith("ISX"));
                        if (res != null && 0 < res.Count())
                        {
                            string innerTableName = res.First();
                            if (_indexMappingCache.TryGetValue(innerTableName, out indexOfTable))
                            {
                                var indexTableName = GetIndexTableName(indexOfTable);
                                // The option name itself, not the table name, is passed, so the
                                // interval is parsed from "ISX".
                                totalTime = GetTotalDurationForSync(indexTableName, intervalOptions[i]);
                                if (totalTime != PQZTimeSpan.Zero)
                                {
                                    return totalTime;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (_indexMappingCache.TryGetValue(intervalOptions[i], out indexOfTable))
                        {
                            var indexTableName = GetIndexTableName(indexOfTable);
                            if (!intervalOptions[i].Equals("ISN"))
                            {
                                totalTime = GetTotalDurationForSync(indexTableName, intervalOptions[i]);
                                if (totalTime != PQZTimeSpan.Zero)
                                {
                                    return totalTime;
                                }
                            }
                            else
                            {
                                // ISN duration comes from summing each row's EndTime - StartTime
                                // rather than from counting rows.
                                totalTime = GetTotalDurationForISNSync(indexTableName);
                                if (totalTime != PQZTimeSpan.Zero)
                                {
                                    return totalTime;
                                }
                            }
                        }
                    }
                }
            }
            return totalTime;
        }

        /// <summary>
        /// Computes a duration as the row count times the interval parsed from the name into
        /// IntervalSynchronized, using GetDurationFromNumOfRows. Returns Zero for an empty table.
        /// </summary>
        private PQZTimeSpan GetTotalDurationForSync(string indexTableName, string interval)
        {
            long numOfRows = 0;
            var selectQuery = new SelectQuery("SELECT COUNT(*) FROM " + indexTableName);
            using (var dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (var dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dataReader.Read())
                    {
                        if (!dataReader.IsDBNull(0))
                        {
                            numOfRows = dataReader.GetInt32(0);
                        }
                    }
                }
            }
            if (numOfRows != 0)
            {
                IntervalSynchronized intervalTime;
                // The TryParse result is not checked; a name that fails to parse leaves
                // intervalTime at the enum's default value.
                Enum.TryParse(interval, out intervalTime);
                return GetDurationFromNumOfRows(numOfRows, intervalTime);
            }
            return PQZTimeSpan.Zero;
        }

        /// <summary>
        /// Sums EndTime - StartTime over every row and converts the total with
        /// PQZTimeSpan.FromPQZTicks; rows (0, 600) and (1000, 1600) give 1200 ticks. A total of 0
        /// or below returns Zero.
        /// </summary>
        private PQZTimeSpan GetTotalDurationForISNSync(string indexTableName)
        {
            long startTime = 0, endTime = 0, totalNS = 0;
            var selectQuery = new SelectQuery("SELECT StartTime, EndTime FROM " + indexTableName);
            using (var dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (var dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dataReader.Read())
                    {
                        startTime = dataReader.GetInt64(0);
                        endTime = dataReader.GetInt64(1);
                        totalNS += (endTime - startTime);
                    }
                }
            }
            PQZTimeSpan totalTime = PQZTimeSpan.Zero;
            if (0 < totalNS)
            {
                totalTime = PQZTimeSpan.FromPQZTicks(totalNS);
            }

            return totalTime;
        }

        /// <summary>
        /// Sets the given columns to null in every data row whose index row overlaps the range,
        /// then deletes the rows of those tables whose columns are all null. Columns are grouped by
        /// index table, then data table, so each index and data table pair gets one UPDATE and one
        /// DELETE. All of them are sent in one ExecuteNonQuery call.
        /// </summary>
        public override void HistoricalDataNoneAndDelete(long startTime, long endTime, List<TableNameAndColumnNameAndIndex> tableNameAndColumnNameAndIndexList)
        {
            LoadHistoryCache();

            string query = string.Empty;
            Dictionary<string, Dictionary<string, HistoryDataTableColumnsAndValue>> indexToTableColumnsValue = new Dictionary<string, Dictionary<string, HistoryDataTableColumnsAndValue>>();
            HistoryDataTableColumnsAndValue itemToNullOfExistence;

            foreach (TableNameAndColumnNameAndIndex elements in tableNameAndColumnNameAndIndexList)
            {

                string tableName = elements.TableNameAndColumnName.TableName;
                string columnName = elements.TableNameAndColumnName.ColumnName;
                string indexName = elements.HistoricalIndexTableName;

                // index:{ table1:[columnNameAndValue], table3:[columnNameAndValue]}

                Dictionary<string, HistoryDataTableColumnsAndValue> tableToColumnPair;

                // A new index entry also creates its first table entry; for an existing index, the
                // table is added only if it is absent.
                if (!indexToTableColumnsValue.TryGetValue(indexName, out tableToColumnPair))
                {
                    tableToColumnPair = new Dictionary<string, HistoryDataTableColumnsAndValue>();
                    indexToTableColumnsValue.Add(indexName, tableToColumnPair);
                    itemToNullOfExistence = new HistoryDataTableColumnsAndValue();
                    tableToColumnPair.Add(tableName, itemToNullOfExistence);
                }
                else if (!tableToColumnPair.TryGetValue(tableName, out itemToNullOfExistence))
                {
                    itemToNullOfExistence = new HistoryDataTableColumnsAndValue();
                    tableToColumnPair.Add(tableName, itemToNullOfExistence);
                }

                // Builds the SET list; columns A and B give "A=null,B=null," and the trailing
                // comma is removed before use.
                itemToNullOfExistence.InsertColumnNames.Append(columnName).Append("=").Append("null,");
            }

            // query by index table name then update history data table and delete where history data table doesn't have any data
            List<ScriptQuery> operations = new List<ScriptQuery>();
            foreach (var tableToItem in indexToTableColumnsValue)
            {
                string indexTable = tableToItem.Key;
                // Uses the same strict overlap as the reads: index rows with StartTime before
                // endTime and EndTime after startTime.
                query = "SELECT TimeID FROM " + indexTable + " WHERE " + endTime + " > StartTime AND " + startTime + " < EndTime";
                foreach (var item in tableToItem.Value)
                {
                    var dataTable = item.Key;
                    itemToNullOfExistence = item.Value;
                    // Removes the final comma left by the SET list builder.
                    itemToNullOfExistence.InsertColumnNames.Remove(itemToNullOfExistence.InsertColumnNames.Length - 1, 1);

                    // set default value(none for enum only) to all data
                    string scriptText = "UPDATE " + dataTable + " SET " + itemToNullOfExistence.InsertColumnNames?.ToString() + " WHERE TimeID IN (" + query + ");";

                    // delete of unnecessary row(s) which doesn't have any value at all in all column
                    // get comma separated column name list
                    var allColumns = GetAllTableColumns(dataTable);
                    // COALESCE of all columns is NULL only when every column is null. This DELETE
                    // covers the whole data table, not only the rows in the range.
                    scriptText += "DELETE FROM " + dataTable + " WHERE TimeID" + " IN (SELECT TimeID FROM " + dataTable + " WHERE (COALESCE(" + allColumns + ") IS NULL));";

                    var scriptQuery = new ScriptQuery(scriptText);
                    operations.Add(scriptQuery);
                }
            }

            // All scripts are built first and then passed together to one ExecuteNonQuery call.
            using (var dataAgent = new PostgreSQLDataAgent(ConnectionString))
                dataAgent.ExecuteNonQuery(operations);
        }
    }
}
