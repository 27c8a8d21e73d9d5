/*
 * Stores and reads measurement history for a database-backed partial class. Helpers name numbered
 * binary tables and columns, insert methods route values to table columns, and query methods turn
 * stored rows back into per-parameter data, time ranges and coverage percentages. Parameter-based
 * inserts and reads first map parameters to TableNameAndColumnNameAndIndex entries through
 * GetAndCreateHistoryDataTableAndColumn or GetHistoryDataMapping, then split them by whether a
 * harmonic number is set. Regular values are passed on as plain floats. Harmonic values are
 * grouped per mapping, given short IDs and compressed into byte arrays before being handed to the
 * harmonic insert. Methods that read the index mapping call LoadHistoryCache first, and several
 * read the shared caches under reader-writer locks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Text.RegularExpressions;
using System.Data;
using TelroLor;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Compression;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        #region class specific methods

        /// <summary>
        /// Gets the current table for binaries.
        /// Table names are BINARY_DATA_TABLE followed by "_" and an increasing number.
        /// </summary>
        /// <returns>
        /// Returns the name of the last existing table, or the first table name if none exists.
        /// </returns>
        protected string GetCurrentBinaryTableName(uint Param, Dictionary<string, int> tableNumberOfColumnsBinarylTempCache, out bool isTableExist)
        {
            // Finds the highest-numbered table name found in either the shared binary-column cache
            // or the caller's temporary cache. Numbering is assumed to start at 1 with no gaps,
            // because the first missing number ends the search.
            string tableName = BINARY_DATA_TABLE;

            string curTableName = string.Empty;

            isTableExist = true;

            int i = 1;

            // The loop leaves i two past the last existing number, because i is incremented after
            // the tested name is built. For example, with _1 and _2 cached, the tested names run
            // _1, _2 and _3, and the loop exits with i at 4.
            do
            {
                curTableName = tableName + "_" + i.ToString();
                i++;
            }
            while (_tableNumberOfColumnsBinaryCache.ContainsKey(curTableName) ||
                tableNumberOfColumnsBinarylTempCache.ContainsKey(curTableName));

            // i equal to 2 means even _1 was missing, so _1 is returned as the name to create and
            // isTableExist is set false. Otherwise i minus 2 is the last number found, which is 2
            // in the example above.
            if (i == 2)
            {
                i--;
                isTableExist = false;
            }
            else
            {
                i = i - 2;
            }
            return tableName + "_" + i.ToString();
        }

        /// <summary>
        /// Gets the name of the binary column.
        /// </summary>
        /// <param name="columnNumber">The number of the column (starts from 0).</param>
        /// <returns>The name of the column.</returns>
        protected string GetBinaryColumnName(int columnNumber)
        {
            // Columns are numbered from zero, so column 0 is named Col_0 and column 12 is named
            // Col_12.
            return "Col_" + columnNumber.ToString();
        }

        /// <summary>
        /// Gets the next name of the binary table.
        /// </summary>
        protected string GetNextBinaryTableName(string curTableName)
        {
            // Only the last underscore-separated part is parsed and incremented, and only the
            // first two parts are kept. The name therefore rebuilds correctly only when the base
            // name holds exactly one underscore; for example A_B_3 becomes A_B_4. A last part that
            // is not an integer makes int.Parse throw.
            string[] tableNameParts = curTableName.Split('_');

            int numInName = int.Parse(tableNameParts[tableNameParts.Length - 1]) + 1;

            return tableNameParts[0] + "_" + tableNameParts[1] + "_" + numInName.ToString();
        }

        /// <summary>
        /// Gets the names of all binary tables.
        /// </summary>
        protected List<string> GetBinaryTableNames()
        {
            List<string> binaryTables = null;

            // The keys are copied into a new list while the read lock is held, so the caller gets
            // a snapshot that later cache changes do not alter. The finally block releases the
            // lock even if the copy throws.
            _mappingBinariesLock.EnterReadLock();

            try
            {
                binaryTables = new List<string>(_tableNumberOfColumnsBinaryCache.Keys);
            }
            finally
            {
                _mappingBinariesLock.ExitReadLock();
            }

            return binaryTables;
        }
        #endregion

        #region Inserts

        /// <summary>
        /// Inserts historical data for multiple parameters in one time range
        /// </summary>
        /// <param name="parameter">The parameters.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="values">The values.</param>
        public void InsertHistoricalData(List<MeasurementParameterBase> parameter, long startTime, long endTime, List<float> values)
        {
            // The loop below pairs mapping j with values[j] by position, so the returned mapping
            // list must line up one to one with the values list.
            List<TableNameAndColumnNameAndIndex> tableNameAndColumnNameAndIndex = GetAndCreateHistoryDataTableAndColumn(parameter, DBDataType.Real);

            List<float> valueListForRegularParams = new List<float>();
            List<float> valueListForHarmonicParams = new List<float>();
            List<TableNameAndColumnNameAndIndex> mapListForRegularParams = new List<TableNameAndColumnNameAndIndex>();
            List<TableNameAndColumnNameAndIndex> mapListForHarmonicParams = new List<TableNameAndColumnNameAndIndex>();

            // Parameters without a harmonic number are passed on as plain floats. Harmonic
            // parameters are split off so their values can be grouped per mapping and packed into
            // compressed byte arrays.
            for (int i = tableNameAndColumnNameAndIndex.Count, j = 0; j < i; j++)
            {
                TableNameAndColumnNameAndIndex map = tableNameAndColumnNameAndIndex[j];
                if (!map.HarmonicNum.HasValue)
                {
                    valueListForRegularParams.Add(values[j]);
                    mapListForRegularParams.Add(map);
                }
                else
                {
                    valueListForHarmonicParams.Add(values[j]);
                    mapListForHarmonicParams.Add(map);
                }
            }

            if (mapListForRegularParams.Count > 0)
            {
                InsertHistoricalData(startTime, endTime, valueListForRegularParams, mapListForRegularParams);
            }

            // Harmonic values are grouped and compressed first. The four lists returned by
            // MapAndCompressHarmonic are parallel, so entry k of each describes the same group.
            if (mapListForHarmonicParams.Count > 0)
            {
                List<TableNameAndColumnNameAndIndex> harmonicMapList;
                List<byte[]> harmonicByteArrayDataList;
                List<short> IDList;
                List<string> SQLParamList;
                MapAndCompressHarmonic(valueListForHarmonicParams, mapListForHarmonicParams, out harmonicMapList
                    , out harmonicByteArrayDataList, out IDList, out SQLParamList);

                InsertHarmonicHistoricalData(startTime, endTime, harmonicByteArrayDataList, IDList, SQLParamList, harmonicMapList);
            }
        }

        /// <summary>
        /// Inserts historical data for multiple parameters in multiple time ranges
        /// </summary>
        /// <param name="parameterList">The parameter list.</param>
        /// <param name="startTime">The start time list.</param>
        /// <param name="endTime">The end time list.</param>
        /// <param name="values">The values list list.</param>
        public void InsertHistoricalData(List<MeasurementParameterBase> parameterList, List<long> startTime, List<long> endTime, List<List<float>> values)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            // This is the same split as the single-range overload, but each values[j] holds one
            // parameter's values across all the time ranges in startTime and endTime, so rows move
            // as whole lists.
            List<TableNameAndColumnNameAndIndex> tableNameAndColumnNameAndIndex = GetAndCreateHistoryDataTableAndColumn(parameterList, DBDataType.Real);

            List<List<float>> valueMatrixForRegularParams = new List<List<float>>();
            List<List<float>> valueMatrixOfHarmonicParams = new List<List<float>>();
            List<TableNameAndColumnNameAndIndex> mapListForRegularParams = new List<TableNameAndColumnNameAndIndex>();
            List<TableNameAndColumnNameAndIndex> mapListForHarmonicParams = new List<TableNameAndColumnNameAndIndex>();

            for (int i = tableNameAndColumnNameAndIndex.Count, j = 0; j < i; j++)
            {
                TableNameAndColumnNameAndIndex map = tableNameAndColumnNameAndIndex[j];
                if (!map.HarmonicNum.HasValue)
                {
                    valueMatrixForRegularParams.Add(values[j]);
                    mapListForRegularParams.Add(map);
                }
                else
                {
                    valueMatrixOfHarmonicParams.Add(values[j]);
                    mapListForHarmonicParams.Add(map);
                }
            }

            sw.Stop();
            sw.Restart();
            if (mapListForRegularParams.Count > 0)
            {
                InsertHistoricalData(startTime, endTime, valueMatrixForRegularParams, mapListForRegularParams);
            }
            sw.Stop();

            if (mapListForHarmonicParams.Count > 0)
            {
                List<TableNameAndColumnNameAndIndex> harmonicMapList;
                List<List<byte[]>> harmonicByteArrayDataMatrix;
                // Here each mapping group yields one compressed byte array per time range, giving
                // a matrix with one row per group.
                MapAndCompressHarmonic(valueMatrixOfHarmonicParams, mapListForHarmonicParams, out harmonicMapList
                    , out harmonicByteArrayDataMatrix);

                InsertHarmonicHistoricalData(startTime, endTime, harmonicByteArrayDataMatrix, harmonicMapList);
            }
        }

        /// <summary>
        /// Inserts the harmonic historical data.
        /// </summary>
        /// <param name="parameterList">The parameter list.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="values">The values.</param>
        public void InsertHistoricalData(List<MeasurementParameterBase> parameterList, List<long> startTime, List<long> endTime, List<List<List<float>>> values)
        {
            // Values arrive already grouped. The outer list runs over parameters, the middle list
            // over time ranges, and the inner list is the float array for one range. This matches
            // the per-mapping, per-range matrix that InsertHarmonicHistoricalData takes, so no
            // regular/harmonic split is done here.
            List<TableNameAndColumnNameAndIndex> tableNameAndColumnNameAndIndex = GetAndCreateHistoryDataTableAndColumn(parameterList, DBDataType.ByteArray);

            List<List<byte[]>> harmonicByteArrayDataMatrix = new List<List<byte[]>>();

            foreach (List<List<float>> valueMatrix in values)
            {
                List<byte[]> byteArrayDataList = new List<byte[]>();
                foreach (List<float> valueArray in valueMatrix)
                {
                    byte[] byteArrayData = null;
                    // A null array keeps its slot as a null byte array, so positions in each row
                    // still line up with the time ranges.
                    if (valueArray != null)
                    {
                        byteArrayData = SparseFloatArray.FloatArrayToByteArray(valueArray.ToArray());
                    }

                    byteArrayDataList.Add(byteArrayData);
                }
                harmonicByteArrayDataMatrix.Add(byteArrayDataList);
            }

            InsertHarmonicHistoricalData(startTime, endTime, harmonicByteArrayDataMatrix, tableNameAndColumnNameAndIndex);
        }

        #region inner

        private void MapAndCompressHarmonic(List<float> valueListOfHarmonicParams, List<TableNameAndColumnNameAndIndex> mapListForHarmonicParam
            , out List<TableNameAndColumnNameAndIndex> harmonicMapList 
            , out List<byte[]> harmonicByteArrayDataList, out List<short> IDList, out List<string> SQLParamList)
        {
            // IDs are handed out from 0 in the order groups are first seen. Every group shares the
            // one SQL parameter string taken here.
            short ID = 0;
            HarmonicDataInSingleTimeRange harmonicData = null;
            string paramStr = GetSQLParamStr();

            Dictionary<TableNameAndColumnNameAndIndex, HarmonicDataInSingleTimeRange> mapToHarmonicAreraData =
                new Dictionary<TableNameAndColumnNameAndIndex, HarmonicDataInSingleTimeRange>();

            // Mappings that compare equal as dictionary keys collect into one
            // HarmonicDataInSingleTimeRange. For example, A with harmonic 2, A with harmonic 3 and
            // B with harmonic 1 give group A with ID 0 holding two harmonics, and group B with ID
            // 1 holding one.
            for (int i = mapListForHarmonicParam.Count, j = 0; j < i; j++)
            {
                if (!mapToHarmonicAreraData.TryGetValue(mapListForHarmonicParam[j], out harmonicData))
                {
                    harmonicData = new HarmonicDataInSingleTimeRange(ID, paramStr);
                    mapToHarmonicAreraData.Add(mapListForHarmonicParam[j], harmonicData);
                    ++ID;
                }

                float value = valueListOfHarmonicParams[j];
               
                // NaN values are not added, so a missing harmonic is left out of its group instead
                // of being stored.
                if (!float.IsNaN(value))
                {
                    harmonicData.AddHarmonic(mapListForHarmonicParam[j].HarmonicNum.Value, value);
                }
            }

            //Add everything that is mapped in a dictionary to a list
            harmonicMapList = new List<TableNameAndColumnNameAndIndex>();
            harmonicByteArrayDataList = new List<byte[]>();
            IDList = new List<short>();
            SQLParamList = new List<string>();
            // All four output lists are filled in the same dictionary pass, which keeps them
            // parallel by index.
            foreach (var kvp in mapToHarmonicAreraData)
            {
                TableNameAndColumnNameAndIndex mapping = kvp.Key;
                harmonicData = kvp.Value;

                harmonicMapList.Add(mapping);
                byte[] harmonicByteArrayData = harmonicData.CompressFloatMatrixToByteArrayList();
                IDList.Add(harmonicData.ID);
                SQLParamList.Add(harmonicData.ParamStr);
                harmonicByteArrayDataList.Add(harmonicByteArrayData);
            }
        }

        private void MapAndCompressHarmonic(List<List<float>> valueMatrixOfHarmonicParams, List<TableNameAndColumnNameAndIndex> mapListForHarmonicParam
            , out List<TableNameAndColumnNameAndIndex> harmonicMapList , out List<List<byte[]>> harmonicByteArrayDataMatrix)
        {
            //Used for harmonics
            short ID = 0;

            // One SQL parameter string is shared by every group and every time range built below.
            string paramStr = GetSQLParamStr();

            Dictionary<TableNameAndColumnNameAndIndex, List<HarmonicDataInSingleTimeRange>> mapToHarmonicAreraDataList =
                new Dictionary<TableNameAndColumnNameAndIndex, List<HarmonicDataInSingleTimeRange>>();

            List<HarmonicDataInSingleTimeRange> harmonicDataList;

            // The time-range count is read from the first row, so the list must not be empty; the
            // shown caller calls this only when a harmonic mapping exists. Every later row must
            // hold no more entries than this count.
            int numberOfTimeRange = valueMatrixOfHarmonicParams.First().Count;

            //From the map List, create the harmonic data
            for (int i = mapListForHarmonicParam.Count, j = 0; j < i; j++)
            {
                // A new group gets one HarmonicDataInSingleTimeRange per time range, and IDs keep
                // counting across groups. With 3 time ranges, the first group takes IDs 0 to 2 and
                // the second takes 3 to 5.
                if (!mapToHarmonicAreraDataList.TryGetValue(mapListForHarmonicParam[j], out harmonicDataList))
                {
                    harmonicDataList = new List<HarmonicDataInSingleTimeRange>();

                    for (int k = 0; k < numberOfTimeRange; k++)
                    {
                        harmonicDataList.Add(new HarmonicDataInSingleTimeRange(ID, paramStr));
                        ++ID;
                    }

                    mapToHarmonicAreraDataList.Add(mapListForHarmonicParam[j], harmonicDataList);
                }

                // Entry k of a row goes to the group's object for time range k. NaN entries are
                // skipped, as in the single-range overload.
                for (int k=0;k<valueMatrixOfHarmonicParams[j].Count;k++)
                {
                    float value = valueMatrixOfHarmonicParams[j][k];

                    if (!float.IsNaN(value))
                    {
                        harmonicDataList[k].AddHarmonic(mapListForHarmonicParam[j].HarmonicNum.Value, value);
                    }
                }
            }

            //Mapping is made, compress the vectors in the data
            harmonicMapList = new List<TableNameAndColumnNameAndIndex>();
            harmonicByteArrayDataMatrix = new List<List<byte[]>>();
            // Each group becomes one row of compressed arrays in time-range order. harmonicMapList
            // receives the group's mapping at the same row index.
            foreach (var kvp in mapToHarmonicAreraDataList)
            {
                TableNameAndColumnNameAndIndex mapping = kvp.Key;
                harmonicDataList = kvp.Value;

                harmonicMapList.Add(mapping);
                List<byte[]> harmonicByteArrayDataList = new List<byte[]>();
                for (int j = 0; j < numberOfTimeRange; j++)
                {
                    byte[] harmonicByteArrayData = harmonicDataList[j].CompressFloatMatrixToByteArrayList();
                    harmonicByteArrayDataList.Add(harmonicByteArrayData);
                }

                harmonicByteArrayDataMatrix.Add(harmonicByteArrayDataList);
            }
        }

        #endregion inner

        #endregion Inserts
        #region History Get Parameters ranges Information
        public Dictionary<MeasurementParameterBase, TimeRangeInTicks> GetHistoricalParametersTime(List<MeasurementParameterBase> paramList)
        {
            //Group all the harmonic parameters together and thier mapping to the table
            //Group all the regular params together and their mapping to the table
            List<TableNameAndColumnNameAndIndex> mappingList;
            Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> mapping;

            // Only the mapping dictionary, from table and column back to the requested parameter,
            // is used here, so the returned ranges are keyed by parameter.
            GetHistoryDataMapping(paramList, false, out mappingList, out mapping);

            return GetHistoricalParameterTimeRange(mapping);
        }

        /// <summary>
        /// Gets time of whole records in time range Start and count Of Records.
        /// </summary>
        /// <param name="startTime">The start time in ticks.Ticks represent UTC.</param>
        /// <param name="endTime">The end time in ticks.Ticks represent UTC</param>
        /// <param name="param">The measurement parameter.</param>
        /// <returns>
        /// Returns the Start time and count Of Records.
        /// </returns>
        public List<Tuple<long, long>> GetHistoricalParametersTime(long startTime, long endTime, MeasurementParameterBase param)
        {
            List<Tuple<long, long>> timeList = null;

            List<TableNameAndColumnNameAndIndex> mappingList;
            Dictionary<TableNameAndColumnNameAndIndex
                , MeasurementParameterBase> mapping;

            //Group all the harmonic parameters together and thier mapping to the table
            //Group all the regular params together and their mapping to the table
            GetHistoryDataMapping(new List<MeasurementParameterBase> { param }, false, out mappingList, out mapping);

            // With no mapping for the parameter, null is returned rather than an empty list.
            if (mappingList.Count > 0)
            {
                // Harmonic / regular parameters are identical and all have the same data
                TableNameAndColumnNameAndIndex firstPmrMapping = mappingList.First();

                timeList = GetNumOfMsrPrmStartAndEndTimesInTimeRange(startTime, endTime, firstPmrMapping);
            }

            return timeList;
        }
        #endregion History Get Parameters ranges Information

        #region History Membership Check

        /// <summary>
        /// Percentage of parameters time data, per parameter
        /// </summary>
        public Dictionary<MeasurementParameterBase, float> GetHistoricalPrmDataPercentage(long startTimeInTicks, long endTimeInTicks, List<MeasurementParameterBase> paramList)
        {
            //Group all the harmonic parameters together and thier mapping to the table
            //Group all the regular params together and their mapping to the table
            List<TableNameAndColumnNameAndIndex> mappingList;
            Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> mapping;
            Dictionary<MeasurementParameterBase, float> paramPercentageMapping = new Dictionary<MeasurementParameterBase, float>();
            // The mapping dictionary translates table columns back to parameters. paramList itself
            // still decides which parameters appear in the result.
            GetHistoryDataMapping(paramList, false, out mappingList, out mapping);

            // Without any mapping, every requested parameter reports 0 and no duration lookup is
            // made.
            if (mapping.Count == 0)
            {
                foreach(MeasurementParameterBase param in paramList)
                {
                    paramPercentageMapping.Add(param, 0);
                }

                return paramPercentageMapping;
            }

            Dictionary<MeasurementParameterBase, PQZTimeSpan> paramDurationInTimeRangeMap =
                GetHistoricalParameterDurationInTimeRange(startTimeInTicks, endTimeInTicks, mapping);

            // The requested span is endTimeInTicks minus startTimeInTicks, and each parameter's
            // covered duration is divided by it.
            PQZTimeSpan reqTimeDuration = new PQZTimeSpan(endTimeInTicks - startTimeInTicks);

            foreach (MeasurementParameterBase param in paramList)
            {
                PQZTimeSpan reqParamDuration;


                // Parameters missing from the duration map report 0. For example, 30 minutes of
                // data in a 60-minute request gives 50, and a duration longer than the request is
                // capped at 100. A parameter listed twice in paramList makes Add throw.
                if (paramDurationInTimeRangeMap.TryGetValue(param, out reqParamDuration))
                {
                    float percentage = 0;

                    // A zero duration skips the division, so a zero-length request with no data
                    // gives 0 instead of NaN. A zero-length request with a non-zero duration
                    // divides to infinity, which the cap turns into 100.
                    if (reqParamDuration != PQZTimeSpan.Zero)
                    {
                        percentage = (float)(reqParamDuration.TotalMinutes / reqTimeDuration.TotalMinutes) * 100;

                        if (percentage > 100)
                        {
                            percentage = 100;
                        }
                    }

                    paramPercentageMapping.Add(param, percentage);
                }
                else
                {
                    paramPercentageMapping.Add(param, 0f);
                }
            }

            return paramPercentageMapping;
        }
        #endregion History Membership Check

        #region History calc

        /// <summary>
        /// Gets the overlapped synced time ranges of the minute and ten-second index tables
        /// for the requested time range.
        /// </summary>
        public void GetSummaryOverlapedTimeRanges(long requestStartTime, long requestEndTime,
            bool isNeedToUseSyncWithMaxOverlapTime,
            out List<long> overlapedSyncedStartTimeList,
            out List<long> overlapedSyncedEndTimeList)
        {

            // The cache is loaded before _indexMappingCache is read, because the index table ids
            // come from it.
            LoadHistoryCache();

            // Both outputs start null and stay null when neither interval has an index table.
            overlapedSyncedStartTimeList = null;
            overlapedSyncedEndTimeList = null;
            int indexId;
            List<long> tempOverlapedSyncedStartTimeList = null;
            List<long> tempOverlapedSyncedEndTimeList = null;
            int reccounter = 0;
            // IS1MIN is tried before IS10MIN. The order decides which table wins when both have
            // data.
            List<IntervalSynchronized> sycList = new List<IntervalSynchronized>() { IntervalSynchronized.IS1MIN, IntervalSynchronized.IS10MIN };

            for (int interval = 0; interval < sycList.Count; interval++)
            {
                if (_indexMappingCache.TryGetValue(sycList[interval].ToString(), out indexId))
                {
                    string tableName = GetIndexTableName(indexId);

                    // Without the max-overlap mode, the first interval whose table gives any range
                    // wins. If IS1MIN gives none, IS10MIN is tried, and the outputs hold whatever
                    // the last queried table returned, which may be empty lists.
                    if (!isNeedToUseSyncWithMaxOverlapTime)
                    {
                        GetSummaryOverlpaedSyncedTimeRanges(requestStartTime, requestEndTime, tableName, out 
                        overlapedSyncedStartTimeList, out overlapedSyncedEndTimeList);
                        if(overlapedSyncedStartTimeList.Count>0)
                        break;
                    }
                    else
                    {
                        GetSummaryOverlpaedSyncedTimeRanges(requestStartTime, requestEndTime, tableName, out
                        tempOverlapedSyncedStartTimeList, out tempOverlapedSyncedEndTimeList);

                        // In this mode the interval with the most ranges wins. On a tie the
                        // earlier one (IS1MIN) is kept. If neither has ranges, both outputs stay
                        // null.
                        if (tempOverlapedSyncedStartTimeList.Count > reccounter)
                        {
                            overlapedSyncedStartTimeList = tempOverlapedSyncedStartTimeList;
                            overlapedSyncedEndTimeList = tempOverlapedSyncedEndTimeList;
                            reccounter = overlapedSyncedStartTimeList.Count;
                        }
                    } }
            }
        }

        /// <summary>
        /// Gets the percentage of the requested time range that is covered by historical data.
        /// </summary>
        public float GetHistoricalDataPercentageInTimeRange(long startTimeInTicks, long endTimeInTicks)
        {
            // Index mapping entries are copied into an enum-keyed dictionary under the read lock,
            // so the range queries below run without holding it.
            LoadHistoryCache();

            Dictionary<IntervalSynchronized, int> tableIdMapping = new Dictionary<IntervalSynchronized, int>();

            _mappingHistoricalLock.EnterReadLock();

            try
            {
                foreach (KeyValuePair<string, int> kvp in _indexMappingCache)
                {
                    IntervalSynchronized sync;
                    // A key that fails to parse leaves sync at the enum's default value. It is
                    // then stored under that value and replaces any earlier entry with the same
                    // enum key.
                    Enum.TryParse(kvp.Key, out sync);
                    tableIdMapping[sync] = kvp.Value;
                }
            }
            finally
            {
                _mappingHistoricalLock.ExitReadLock();
            }



            // With no index table at all there is no history to measure, so coverage is 0.
            if (tableIdMapping.Count == 0)
            {
                return 0;
            }

            int indexID;

            // MinValue marks an interval that has no index table, so the comparison below picks
            // the longer of whichever IS1MIN and IS10MIN results exist.
            PQZTimeSpan longestMinuteTimeRange = PQZTimeSpan.MinValue;
            PQZTimeSpan longestTenSecondTimeRange = PQZTimeSpan.MinValue;

            if (tableIdMapping.TryGetValue(IntervalSynchronized.IS1MIN, out indexID))
            {
                longestMinuteTimeRange = GetDataPercentageInTimeRange(startTimeInTicks, endTimeInTicks, indexID, IntervalSynchronized.IS1MIN);
            }

            if (tableIdMapping.TryGetValue(IntervalSynchronized.IS10MIN, out indexID))
            {
                longestTenSecondTimeRange = GetDataPercentageInTimeRange(startTimeInTicks, endTimeInTicks, indexID, IntervalSynchronized.IS10MIN);
            }

            PQZTimeSpan longestRange = longestMinuteTimeRange > longestTenSecondTimeRange ? longestMinuteTimeRange : longestTenSecondTimeRange;

            //If both do not exist, it means we have only one value in each
            if (longestRange == PQZTimeSpan.MinValue)
            {
                // Neither IS1MIN nor IS10MIN exists, so the first entry of the mapping,
                // whichever interval that is, is used instead.
                KeyValuePair<IntervalSynchronized, int> firstEntry = tableIdMapping.First();

                longestRange = GetDataPercentageInTimeRange(startTimeInTicks, endTimeInTicks, firstEntry.Value,
                                                               firstEntry.Key);
            }

            float percentage = 0;
            //If ranges were requested, and the request time spans
            if (longestRange != PQZTimeSpan.Zero)
            {

                // This uses the same formula and cap as GetHistoricalPrmDataPercentage; for
                // example, 45 minutes of data over a 90-minute request gives 50.
                PQZTimeSpan reqTimeDuration = new PQZTimeSpan(endTimeInTicks - startTimeInTicks);

               percentage = (float)(longestRange.TotalMinutes / reqTimeDuration.TotalMinutes) * 100;

                if (percentage > 100)
                {
                    percentage = 100;
                }
            }

            return percentage;
        }

        /// <summary>
        /// Gets the duration in ticks in Requested parameters in reqrange, using all parameters synced intervsl numofrows values
        /// But not really the most accurate. Without a requested range (reqEndTimeTicks 0) the
        /// duration is not trimmed.
        /// </summary>
        protected PQZTimeSpan GetDurationFromNumOfRows(Int64 prmNumOfRows, IntervalSynchronized interval,
                                                             long reqStartTimeTicks = 0L, long reqEndTimeTicks = 0L, long startTimeInTicks = 0L, long endTimeInTicks = 0L)
        {
            PQZTimeSpan durationFromNumOfRow = PQZTimeSpan.Zero;

            // Zero or negative row counts give a zero duration.
            if (0L < prmNumOfRows)
            {
                // Each case multiplies the row count by that interval's length; for example, 90
                // IS1MIN rows give 90 minutes and 4 IS1HOUR rows give 4 hours. Intervals without a
                // case fall to default and give zero, which also skips the trimming below.
                switch (interval)
                {
                    case IntervalSynchronized.IS1DAY:
                        {
                            durationFromNumOfRow = PQZTimeSpan.FromDays(prmNumOfRows);
                            break;
                        }
                    case IntervalSynchronized.IS1HOUR:
                        {
                            durationFromNumOfRow = PQZTimeSpan.FromHours(prmNumOfRows);
                            break;
                        }
                    case IntervalSynchronized.IS10MIN:
                        {
                            // IS10MIN counts 10 minutes per row here. For example, 3 rows give
                            // 30 minutes.
                            durationFromNumOfRow = PQZTimeSpan.FromMinutes(prmNumOfRows * 10);
                            break;
                        }
                    case IntervalSynchronized.IS1MIN:
                        {
                            durationFromNumOfRow = PQZTimeSpan.FromMinutes(prmNumOfRows);
                            break;
                        }
                    case IntervalSynchronized.IS10SEC:
                        {
                            // IS10SEC counts 10 seconds per row, IS3SEC 3,
                            // IS30SEC 30, IS5SEC 5, and
                            // IS1SEC 1.
                            durationFromNumOfRow = PQZTimeSpan.FromSeconds(prmNumOfRows * 10);
                            break;
                        }
                    case IntervalSynchronized.IS3SEC:
                        {
                            durationFromNumOfRow = PQZTimeSpan.FromSeconds(prmNumOfRows * 3);
                            break;
                        }
                    case IntervalSynchronized.SecHarAndSyncInSec:
                        {
                            // This interval's length comes from SyncInterval rather than from a
                            // fixed number.
                            durationFromNumOfRow = PQZTimeSpan.FromSeconds(prmNumOfRows * new SyncInterval(interval).TimeIntervalInSec);
                            break;
                        }
                    case IntervalSynchronized.IS30SEC:
                        {
                            durationFromNumOfRow = PQZTimeSpan.FromSeconds(prmNumOfRows * 30);
                            break;
                        }
                    case IntervalSynchronized.IS5SEC:
                        {
                            durationFromNumOfRow = PQZTimeSpan.FromSeconds(prmNumOfRows * 5);
                            break;
                        }
                    case IntervalSynchronized.IS1SEC:
                        {
                            durationFromNumOfRow = PQZTimeSpan.FromSeconds(prmNumOfRows);
                            break;
                        }
                    default:
                        {
                            durationFromNumOfRow = PQZTimeSpan.Zero;
                            break;
                        }
                }

                //Convert to the requested Range, instead of just the interval time. Represents better the real data
                if (reqEndTimeTicks != 0L && durationFromNumOfRow != PQZTimeSpan.Zero && 
                    interval != IntervalSynchronized.IS1MIN)
                {
                    // Outside IS1MIN, and only when a request end is given, the duration shrinks
                    // by the parts of the data span that fall outside the request. For example, 6
                    // IS10SEC rows give 60 seconds; if the data ends 10 seconds after
                    // reqEndTimeTicks, 10 seconds are removed, leaving 50.
                    if (reqEndTimeTicks < endTimeInTicks)
                    {
                        durationFromNumOfRow -= PQZTimeSpan.FromPQZTicks(endTimeInTicks - reqEndTimeTicks);
                    }

                    // In the same way, the part of the data span before reqStartTimeTicks is
                    // removed.
                    if (startTimeInTicks < reqStartTimeTicks)
                    {
                        durationFromNumOfRow -= PQZTimeSpan.FromPQZTicks(reqStartTimeTicks - startTimeInTicks);
                    }
                }
            }
            else
            {
                durationFromNumOfRow = PQZTimeSpan.Zero;
            }

            return durationFromNumOfRow;
        }
        #endregion History calc

        #region Get History Data

        public Dictionary<MeasurementParameterBase, ParameterDataAndTimeRange<T>> GetHistoricalData<T>(long startTime, long endTime,
            List<MeasurementParameterBase> paramList)
        {

            //Group all the harmonic parameters together and thier mapping to the table
            //Group all the regular params together and their mapping to the table
            List<TableNameAndColumnNameAndIndex> mappingList;
            Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> mapping;


            // mappingList drives the two queries below, and mapping translates their results back
            // to the requested parameters.
            GetHistoryDataMapping(paramList, true , out mappingList, out mapping);

            //Seperate into two groups
            List<TableNameAndColumnNameAndIndex> regularParamMapping = new List<TableNameAndColumnNameAndIndex>();
            List<TableNameAndColumnNameAndIndex> harmonicParamMapping = new List<TableNameAndColumnNameAndIndex>();

            // Mappings without a harmonic number go to the regular query, and the rest go to the
            // harmonic query.
            foreach (TableNameAndColumnNameAndIndex prmMapping in mappingList)
            {
                if (!prmMapping.HarmonicNum.HasValue)
                {
                    regularParamMapping.Add(prmMapping);
                }
                else
                {
                    harmonicParamMapping.Add(prmMapping);
                }
            }

            //Get the data from the db for regular and harmonic params
            //Regular Params
            Dictionary<TableNameAndColumnNameAndIndex, ParameterDataAndTimeRange<T>> prmMappingAndDataMap = GetHistoricalDataForRegularParams<T>(startTime, endTime, regularParamMapping);

            //Harmonic params
            Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<T>> harmMappingAndDataMap = GetHistoricalDataForHarmonicParams<T>(startTime,
                endTime, harmonicParamMapping);


            //Create a history mapping where for each non harmonic parameter, theres the table and column
            Dictionary<MeasurementParameterBase, ParameterDataAndTimeRange<T>> reqParamsAndTableData = new Dictionary<MeasurementParameterBase, ParameterDataAndTimeRange<T>>();


            // Regular results map straight back to their parameter through the mapping dictionary.
            // A key absent from mapping leaves msrPrm null, which Add rejects with an exception.
            foreach (KeyValuePair<TableNameAndColumnNameAndIndex, ParameterDataAndTimeRange<T>> kvp in prmMappingAndDataMap)
            {
                MeasurementParameterBase msrPrm;

                mapping.TryGetValue(kvp.Key, out msrPrm);

                reqParamsAndTableData.Add(msrPrm, kvp.Value);

            }

            // Harmonic results are keyed by a parameter mapping plus a harmonic number. The stored
            // parameter is cloned with that harmonic, so each harmonic becomes its own key in the
            // result. Two results yielding the same parameter key make Add throw.
            foreach (KeyValuePair<MappingsWithHarmonics, ParameterDataAndTimeRange<T>> kvp in harmMappingAndDataMap)
            {
                MeasurementParameterBase msrPrm;

                mapping.TryGetValue(kvp.Key.ParamMapping, out msrPrm);

                //Get a new parameter with the harmonic
                msrPrm = msrPrm.CloneWithDiffrentHarmonic((int)kvp.Key.HarmonicNum) as MeasurementParameterBase;

                reqParamsAndTableData.Add(msrPrm, kvp.Value);
            }

            return reqParamsAndTableData;
        }

        /// <summary>
        /// Gets the longest interval for given prms in given real Times.
        /// </summary>
        /// <param name="startTimeTicks">The start time ticks.</param>
        /// <param name="endTimeTicks">The end time ticks.</param>
        /// <param name="msrPrmList">The MSR PRM list.</param>
        public Dictionary<MeasurementParameterBase, long> GetLongestIntervalForPrms(long startTimeTicks, long endTimeTicks,
            List<MeasurementParameterBase> msrPrmList)
        {
            //Group all the harmonic parameters together and thier mapping to the table
            //Group all the regular params together and their mapping to the table
            List<TableNameAndColumnNameAndIndex> mappingList;
            Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> mapping;

            // The mapping-based overload returns one value per mapping, and each mapping is turned
            // back into its parameter here. A parameter reached through two mappings makes Add
            // throw.
            GetHistoryDataMapping(msrPrmList, true, out mappingList, out mapping);

            Dictionary<MeasurementParameterBase, long> msrPrmToNumOfAllValuesMap = new Dictionary<MeasurementParameterBase, long>();

            foreach (var mapAndNumRowsKvp in GetLongestIntervalForPrms(startTimeTicks, endTimeTicks, mappingList))
            {
                MeasurementParameterBase msrPrm;
                mapping.TryGetValue(mapAndNumRowsKvp.Key, out msrPrm);

                msrPrmToNumOfAllValuesMap.Add(msrPrm, mapAndNumRowsKvp.Value);
            }

            return msrPrmToNumOfAllValuesMap;
        }

        /// <summary>
        /// Gets all sync intervals in db.
        /// </summary>
        public List<string> GetAllSyncIntervalsInDB()
        {
            // The cache is loaded first, then the keys are copied under the read lock, so the
            // returned list is a snapshot.
            LoadHistoryCache();
            _mappingHistoricalLock.EnterReadLock();
            try
            {
                return _indexMappingCache.Keys.ToList();
            }
            finally
            {
                _mappingHistoricalLock.ExitReadLock();
            }
        }


        public List<string> GetParametersNotCalculateByServer()
        {
            // The result holds the ToString form of each parameter found in the historical data
            // map.
            List<string> parameterList = new List<string>();
            List<MeasurementParameterBase> allMeasuremenParamsFromHistoricalDataMap = GetAllMeasuremenParamsFromHistoricalDataMap();
            foreach(MeasurementParameterBase param in allMeasuremenParamsFromHistoricalDataMap)
            {
                var stdParam = param as StandardMeasurementParameter;
                if(stdParam != null)
                {
                    // A standard parameter is listed only when its group is one of the event
                    // groups below. Every parameter that is not a StandardMeasurementParameter is
                    // listed without a check.
                    switch(stdParam.Group)
                    {
                        case FENROBEX.Data.Measurements.Enums.Group.Event:
                        case FENROBEX.Data.Measurements.Enums.Group.StartOfEvent:
                        case FENROBEX.Data.Measurements.Enums.Group.EndOfEvent:
                        case FENROBEX.Data.Measurements.Enums.Group.SecondsOfEvent:
                        case FENROBEX.Data.Measurements.Enums.Group.CycleOfEvent:
                        case FENROBEX.Data.Measurements.Enums.Group.ReconstructOfEvent:
                            parameterList.Add(stdParam.ToString());
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    parameterList.Add(param.ToString());
                }
            }
            return parameterList;
        }
        public void GetPrmsAndTimeRangeOfSyncInterval(string syncIntervalString, out List<MeasurementParameterBase> paramList)
        {
            // Only the parameter list is produced. It holds every cached parameter whose
            // HistoricalIndexTableID equals the index table id stored for syncIntervalString.
            LoadHistoryCache();
            paramList = new List<MeasurementParameterBase>();
            _mappingHistoricalLock.EnterReadLock();
            try
            {
                int indexTableId;
                // When syncIntervalString is not in the cache, indexTableId keeps the value 0 set
                // by TryGetValue, and parameters whose index table id equals 0 are returned.
                _indexMappingCache.TryGetValue(syncIntervalString, out indexTableId);
                
                // The read lock taken above covers both _indexMappingCache and this walk over
                // _historicalCache, so both are read under the same lock.
                foreach(var prm in _historicalCache)
                {
                    TableNameAndColumnNameAndIndex tpIndex = prm.Value;
                    if(indexTableId.Equals(tpIndex.HistoricalIndexTableID))
                    {
                        paramList.Add(prm.Key);
                    }
                }
            }
            finally
            {
                _mappingHistoricalLock.ExitReadLock();
            }
        }
        #endregion Get History Data
    }
}
