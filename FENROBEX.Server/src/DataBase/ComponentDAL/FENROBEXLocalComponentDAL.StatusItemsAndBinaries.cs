using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Logging;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.File;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.HistoryCalc;
using TelroLor;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        #region functions
        /// <summary>
        /// This function is used to initialize DAL
        /// </summary>
        /// <param name="compType"></param>
        /// <param name="buildChannelConfiguration"></param>
        /// <exception cref="PQSDBConnectionException" />
        public void Init(ComponentType compType, bool buildChannelConfiguration = true)
        {
            // Types not listed here leave _configurationCache unchanged.
            switch (compType)
            {
                case ComponentType.Physical:
                case ComponentType.Collector900:
                case ComponentType.Collector1800:
                case ComponentType.DemoCollector900:
                    _configurationCache = new PhysicalConfigurationCashe();
                    break;
                case ComponentType.PQTV:
                    _configurationCache = new VirtualConfigurationCache();
                    break;
            }

            _compType = compType;

            // The locks and cache flags are recreated on every Init, so caches are rebuilt lazily
            // on first use afterwards.
            _mappingHistoricalLock = new ReaderWriterLockSlim();
            _buildHistoricalCacheFlag = false;
            _mappingBinariesLock = new ReaderWriterLockSlim();
            _buildBinariesCacheFlag = false;
            _configurationCacheLock = new ReaderWriterLockSlim();

            _numberOfRecordsResultion1 = null;
            _numberOfRecordsResultion2 = null;
            _numberOfRecordsResultion3 = null;
            _connectionCounter = 0;

            // With false the connection status is left as it was.
            if (buildChannelConfiguration == true)
            {
                try
                {
                    BuildChannelConfiguration();
                    // Connected is set only after the channel configuration builds without error.
                    // On failure the status becomes Disconnected and the original exception is
                    // rethrown.
                    _connectionStatus = DataBaseStatus.Connected;

                }
                catch
                {
                    _connectionStatus = DataBaseStatus.NotConnected;
                    throw;
                }
            }
        }

        public void InitDAL()
        {
        }

        /// <summary>
        /// This function is used to insert status items into Raw Data Table.
        /// </summary>
        /// <param name="StatusItems">List of status items that want to insert into DB</param>
        public void InsertItemsIntoDB(List<StatusItem> statusItems, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            List<StatusItem> alreadyExistItemPathList = InsertStatusItemsIntoItemsTable(statusItems, statusParameterMapping);

            // Throws when the list returned by the insert is empty.
            if (alreadyExistItemPathList.Count == 0)
            {
                throw new AllItemsAlreadyExistInDBException();
            }
        }

        /// <summary>
        /// This function is used to update status items in DB.
        /// </summary>
        /// <param name="StatusItems">List of status items that want to update in DB</param>
        public void UpdateItemStatusInDB(StatusItem statusItem, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            UpdateStatusItemInItemsTable(statusItem, statusParameterMapping);
        }

        /// <summary>
        /// This function is used to delete status item from DB.
        /// </summary>
        /// <param name="StatusItems">List of status items that want to delete from DB</param>
        public void DeleteItemStatus(StatusItem statusItem, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            DeleteStatusItemInItemsTable(statusItem, statusParameterMapping);
        }
        public void DeleteItemStatus(IEnumerable<StatusItem> statusItem, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            DeleteStatusItemInItemsTable(statusItem, statusParameterMapping);
        }

        /// <summary>
        /// Return numer of item that exist in the DB with specific extension.
        /// </summary>
        /// <param name="fileExtension">File extension of the file</param>
        /// <param name="parameter">Mapping of the parameter data to data base</param>
        /// <returns></returns>
        public int GetStatusItemsNumberWithSpecificExtension(string fileExtension, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            return GetStatusItemsNumberWithSpecificExtension(fileExtension, statusParameterMapping);
        }

        /// <summary>
        /// Return list of items (names) that do not exist in DB.
        /// </summary>
        /// <param name="statusItemsList">List of the files to check if exist</param>
        /// <param name="parameter">Mapping of the parameter data to data base</param>
        /// <returns></returns>
        public List<string> GetItemsNotInDB(List<string> statusItemsList, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            return GetItemsThatDoNotExist(statusItemsList, statusParameterMapping);
        }

        /// <summary>
        /// Return list of items (Status Item) by their names.
        /// </summary>
        /// <param name="statusItemsNames">List of the items(names) to get from DB.</param>
        /// <returns></returns>
        public List<StatusItem> GetStatusItemsByName(List<string> statusItemsNames, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            return GetStatusItemsByName(statusItemsNames, statusParameterMapping);
        }

        /// <summary>
        /// Return list of items (Status Item) that do not exist in DB.
        /// </summary>
        /// <param name="statusItemsList">List of the items to check if exist</param>
        /// <param name="parameter">Mapping of the parameter data to data base</param>
        /// <returns></returns>
        public List<StatusItem> GetItemsNotInDB(List<StatusItem> statusItemsList, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            return GetItemsThatDoNotExist(statusItemsList, statusParameterMapping);
        }

        /// <summary>
        /// Return list of items (Status Item) that have specific status.
        /// </summary>
        /// <param name="status">Status</param>
        /// <param name="parameter">Mapping of the parameter data to data base</param>
        /// <returns></returns>
        public List<StatusItem> GetItemsWithSpecificStatus(string status, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            return GetStatusItemByStatus(status, statusParameterMapping);
        }

        /// <summary>
        /// Return the file path from the status item table by the file Name.
        /// </summary>
        /// <param name="file">File name</param>
        /// <param name="parameter">Mapping of the parameter data to data base</param>
        /// <returns></returns>
        public string GetFilePath(string file, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            return GetFilePath(file, statusParameterMapping);
        }

        /// <summary>
        /// Update item status
        /// </summary>
        /// <param name="file">File name</param>
        /// <param name="status">New status</param>
        /// <param name="parameter">Mapping of the parameter data to data base</param>
        public bool UpdateToProcessedStatus(string file, string status, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            return UpdateFileStatus(file, status, statusParameterMapping);
        }

        /// <summary>
        /// Delete item status
        /// </summary>
        /// <param name="file">File name</param>
        /// <param name="parameter">Mapping of the parameter data to data base</param>
        public bool DeleteFileStatus(string file, string status, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            return DeleteFileStatus(file, status, statusParameterMapping);
        }

        /// <summary>
        /// Get List of file; these list did not process.
        /// </summary>
        /// <param name="fileList">All files to check if they exist in the right DB table</param>
        /// <param name="parameter">Mapping of the parameter data to data base</param>
        /// <param name="alreadyExistFileList">File that was process.</param>
        /// <returns></returns>
        public IEnumerable<FileInfo> GetFilesThatDoNotProcessed(IEnumerable<FileInfo> fileList, MappingStatusParameter parameter, out List<FileInfo> alreadyExistFileList)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            return GetItemsThatDoNotProcessed(fileList, statusParameterMapping, out alreadyExistFileList);
        }

        /// <summary>
        /// Remove from table all item that match to the status.
        /// </summary>
        /// <param name="status">Specific Status</param>
        /// <param name="parameter">Mapping of the parameter data to data base</param>
        public void RemoveStatusItemByStatus(string status, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParametersMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            RemoveStatusItemByStatus(status, statusParametersMapping);
        }

        /// <summary>
        /// Remove from table all item that match to the status Item.
        /// </summary>
        /// <param name="statusItem">Specific Status Item</param>
        /// <param name="parameter">Mapping of the parameter data to data base</param>
        public void RemoveStatusItemByName(StatusItem statusItem, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            RemoveStatusItemByName(statusItem, statusParameterMapping);
        }

        /// <summary>
        /// Remove from table all item that match to the statusItem item -status and Name .
        /// </summary>
        /// <param name="statusItem">Specific Status Item</param>
        /// <param name="parameter">Mapping</param>
        public void RemoveStatusItemByStatusAndName(StatusItem statusItem, MappingStatusParameter parameter)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            RemoveStatusItemByStatusAndName(statusItem, statusParameterMapping);
        }

        /// <summary>
        /// Remove from table all item that match to the status and file extension.
        /// </summary>
        /// <param name="statusList">Specific List of status</param>
        /// <param name="fileExtension">Specific extension</param>
        /// <param name="customFolder">Specific Orrurent</param>
        /// <param name="isRemoveOtherFileExtensions">If should remove other file extension</param>
        /// <param name="parameter">Mapping of the parameter data to data base</param>
        public void RemoveStatusItemByStatusAndExtension(string fileExtension, string customFolder, bool isRemoveOtherFileExtensions, MappingStatusParameter parameter, params string[] statusList)
        {
            TableNameAndColumnName statusParameterMapping = GetAndCreateStatusParameterTableAndColumn(parameter);
            RemoveStatusItemByStatusAndExtension(fileExtension, customFolder, statusList, statusParameterMapping, isRemoveOtherFileExtensions);
        }

        /// <summary>
        /// clear data from table
        /// </summary>        
        /// <param name="mappingStatusParameter">mapping status parameter</param>
        public void ClearStatusItemTable(MappingStatusParameter mappingStatusParameter)
        {
            TableNameAndColumnName parameterMapping = GetAndCreateStatusParameterTableAndColumn(mappingStatusParameter);
            ClearStatusItemTable(parameterMapping);
        }

        /// <summary>
        /// this function checked if the tables exsit. if yes delete all data.
        /// </summary>
        /// <param name="mappingStatusParameterList">list of items that should be test and delete</param>         
        public void ClearStatusItemTablesIfExists(List<MappingStatusParameter> mappingStatusParameterList)
        {
            // delete tables
            foreach (MappingStatusParameter parameter in mappingStatusParameterList)
            {
                // The lookup does not create tables, so parameters whose table does not exist are
                // skipped rather than created empty.
                TableNameAndColumnName parameterMapping = GetStatusParameterTableAndColumn(parameter);
                if (parameterMapping != null)
                {
                    ClearStatusItemTable(parameter);
                }
            }
        }

        #region OBSOLATE status items
        public void DeleteStatusItems(List<StatusItem> statusItemsList, MappingHistoricalParameter parameter)
        {
        }
        #endregion
        #endregion

        /// <summary>
        /// Always queues a recalculation record for the range, whether or not a summary exists. The
        /// ref arguments are not touched here.
        /// </summary>
        public void InsertBinaries(long startTime, long endTime, string quality, int numberOfCycles, List<uint> channelIndexList, List<byte[]> channelDataList, bool useNewestIfOverlap, bool isSummaryExists, ref bool isNewInTimeCalcRecordExist, ref long lastCalcRecordTime)
        {
            // Columns must exist before the insert, so mapping and schema creation come first.
            List<TableNameAndColumnName> binaryDataTableColumnList = GetAndCreateBinaryDataTableAndColumn(channelIndexList);
            InsertBinariesData(startTime, endTime, quality, numberOfCycles, channelDataList, binaryDataTableColumnList, useNewestIfOverlap);

            //recalc
            InsertResolutionRecordToCalcTable(startTime, endTime, false, FENROBEXHistoryCalcManager.Instance.GetRecalcRecordsGroupNumFromFile(), null, isSummaryExists);
        }
        public void InsertBinaries(List<long> startTimeList, List<long> endTimeList, List<string> qualityList, List<int> numberOfCyclesList, List<uint> channelIndexList, List<List<byte[]>> dataMatrix, bool useNewestIfOverlap, bool isChannelsOfAllChunksAreSame, bool isSummaryExists, bool isGeneratedByServer, ref bool isNewInTimeCalcRecordExist, ref long lastCalcRecordTime)
        {
            List<TableNameAndColumnName> binaryDataTableColumnList = GetAndCreateBinaryDataTableAndColumn(channelIndexList);

            InsertBinariesData(startTimeList, endTimeList, qualityList, numberOfCyclesList, dataMatrix, binaryDataTableColumnList, useNewestIfOverlap, isChannelsOfAllChunksAreSame);

            // Only inserts a recalculation record when no summary came with the data. This
            // overload may update the ref flag and the last calc time.
            if (isSummaryExists == false)
            {
                InsertResolutionRecordToCalcTable(startTimeList, endTimeList, isSummaryExists, isGeneratedByServer, ref isNewInTimeCalcRecordExist, ref lastCalcRecordTime);
            }
        }
        /// <summary>
        /// Returns the data keyed by channel number, together with per-record time vectors. Returns
        /// null when nothing is found; the min and max times are set to the PQZ extreme values
        /// before that check, so they are defined even on that path.
        /// </summary>
        public Dictionary<uint, List<byte[]>> GetBinaryData(long startTime, long endTime, List<uint> channelsNumber, out List<long> startTimeVector, out List<long> endTimeVector, out long minStartTime, out long maxEndTime)
        {
            Dictionary<TableNameAndColumnName, uint> binaryMapping = GetBinaryDataMapping(channelsNumber);
            Dictionary<TableNameAndColumnName, List<byte[]>> binary = GetBinary(startTime, endTime, binaryMapping.Keys.ToList(), out startTimeVector, out endTimeVector);
            Dictionary<uint, List<byte[]>> result = new Dictionary<uint, List<byte[]>>();
            uint outNum;

            minStartTime = PQZDateTime.MinValue.TicksTelroLor;
            maxEndTime = PQZDateTime.MaxValue.TicksTelroLor;
            if (binary == null || binary.Count == 0)
            {
                return null;
            }

            foreach (KeyValuePair<TableNameAndColumnName, List<byte[]>> par in binary)
            {
                // Every key in the returned data comes from the mapping passed in, so the lookup
                // finds it.
                binaryMapping.TryGetValue(par.Key, out outNum);
                result.Add(outNum, par.Value);
            }
            // The first start and last end are taken as the bounds, so the vectors must be in
            // ascending time order and non-empty whenever data is returned.
            minStartTime = startTimeVector[0];
            maxEndTime = endTimeVector[endTimeVector.Count - 1];
            return result;
        }
        /// <summary>
        /// Same as GetBinaryData but for every mapped channel, and it also returns quality. The
        /// cache is inverted so that table and column lead back to the channel number.
        /// </summary>
        public Dictionary<uint, List<byte[]>> GetAllBinaryData(long startTime, long endTime, out List<long> startTimeVector, out List<long> endTimeVector, out List<string> qualityVector, out long minStartTime, out long maxEndTime)
        {
            LoadCache();
            Dictionary<TableNameAndColumnName, uint> binaryMapping = new Dictionary<TableNameAndColumnName, uint>();
            _mappingBinariesLock.EnterReadLock();
            try
            {
                foreach (KeyValuePair<uint, TableNameAndColumnName> par in this._binariesCache)
                {
                    binaryMapping.Add(par.Value, par.Key);
                }
            }
            finally
            {
                _mappingBinariesLock.ExitReadLock();
            }

            Dictionary<TableNameAndColumnName, List<byte[]>> binary = GetBinaryWithQuality(startTime, endTime, binaryMapping.Keys.ToList(), out startTimeVector, out endTimeVector, out qualityVector);
            Dictionary<uint, List<byte[]>> result = new Dictionary<uint, List<byte[]>>();
            uint outNum;
            minStartTime = PQZDateTime.MinValue.TicksTelroLor;
            maxEndTime = PQZDateTime.MaxValue.TicksTelroLor;
            if (binary == null || binary.Count == 0)
            {
                return null;
            }
            foreach (KeyValuePair<TableNameAndColumnName, List<byte[]>> par in binary)
            {
                binaryMapping.TryGetValue(par.Key, out outNum);
                result.Add(outNum, par.Value);
            }
            minStartTime = startTimeVector[0];
            maxEndTime = endTimeVector[endTimeVector.Count - 1];

            return result;
        }
        /// <summary>
        /// Adds coverage for the requested channels per data table. Channels sharing a table are
        /// counted together, so each table's duration is queried once. The method leaves
        /// prmsDataPercentage unchanged when no channels are given.
        /// </summary>
        public void GetBinariesPercentInTimeRange(long reqStartTimeTicks, long reqEndTimeTicks, List<uint> channelsNumberList, ref PrmsDataPercentage prmsDataPercentage)
        {
            if (channelsNumberList.Count == 0)
            {
                return;
            }
            Dictionary<TableNameAndColumnName, uint> binaryMapping = GetBinaryDataMapping(channelsNumberList);
            List<DurationOfSelectedPrmInDataTable> durationOfSelectedPrmInDataTableList = new List<DurationOfSelectedPrmInDataTable>();

            foreach (KeyValuePair<TableNameAndColumnName, uint> pair in binaryMapping)
            {
                string TableName = pair.Key.TableName;
                DurationOfSelectedPrmInDataTable curDurationOfSelectedPrmInDataTable = new DurationOfSelectedPrmInDataTable(TableName);
                // Find uses DurationOfSelectedPrmInDataTable.Equals to locate the entry for this
                // table.
                DurationOfSelectedPrmInDataTable foundedDurationOfSelectedPrmInDataTable = durationOfSelectedPrmInDataTableList.Find(x => x.Equals(curDurationOfSelectedPrmInDataTable));

                if (foundedDurationOfSelectedPrmInDataTable == null)
                {
                    durationOfSelectedPrmInDataTableList.Add(curDurationOfSelectedPrmInDataTable);
                }
                else
                {
                    foundedDurationOfSelectedPrmInDataTable.NumOfPrms++;
                }
            }

            GetBinariesParametersDuration(ref durationOfSelectedPrmInDataTableList, reqStartTimeTicks, reqEndTimeTicks);

            foreach (DurationOfSelectedPrmInDataTable durationOfSelectedPrmInDataTable in durationOfSelectedPrmInDataTableList)
            {
                prmsDataPercentage.AddMsrPrmNumAndDuration(durationOfSelectedPrmInDataTable.NumOfPrms, durationOfSelectedPrmInDataTable.DurationInSec);
            }
        }

        /// <summary>
        /// Measures how much of the old range [oldStartTimeInTicks, oldEndTimeInTicks] is covered
        /// by [startTime, endTime] and sets the flag when the overlap exceeds
        /// maxAllowedOverlapPercent of the old duration. The percent is a fraction, so 0.3 means
        /// 30%. The flag is only ever set, never cleared, so callers must reset it before reuse.
        /// The result is only meaningful when the ranges intersect.
        /// </summary>
        protected void IsOverlapAboveLimitExist(long startTime, long endTime, double maxAllowedOverlapPercent, ref bool isOverlappedBigEnougth, long oldStartTimeInTicks, long oldEndTimeInTicks)
        {
            long oldDur = (oldEndTimeInTicks - oldStartTimeInTicks);

            long smallerEnd;
            long biggerStart;
            // smallerEnd is the earlier of the two ends. biggerStart is whichever start lies
            // closer to smallerEnd, which is the later start.
            if (oldEndTimeInTicks <= endTime)
            {
                smallerEnd = oldEndTimeInTicks;
                // Example: old 100–200, new 150–300. smallerEnd = 200, and 100 < 50 is false, so
                // biggerStart = 150 and the overlap is 50. With a fraction of 0.3 the limit is 100
                // * 0.3 = 30, and 30 < 50 sets the flag.
                biggerStart = (oldEndTimeInTicks - oldStartTimeInTicks) < (oldEndTimeInTicks - startTime) ? oldStartTimeInTicks : startTime;
            }
            else
            {
                smallerEnd = endTime;
                biggerStart = (endTime - oldStartTimeInTicks) < (endTime - startTime) ? oldStartTimeInTicks : startTime;
            }

            long newOverlap = (smallerEnd - biggerStart);

            // check if in this time range there is an overlap, that larger from the percent that we allow
            if ((oldDur * maxAllowedOverlapPercent) < newOverlap)
            {
                isOverlappedBigEnougth = true;
            }
        }

        protected bool AddOverlappedToInvalidList(List<long> startTimeList, List<long> endTimeList, double maxAllowedOverlapPercent, List<long> updateToInvalidStartTimeList, List<long> updateToInvalidEndTimeList, ref int numOfTimeRange, long oldStartTimeInTicks, long oldEndTimeInTicks)
        {
            bool isMoveToNextTimeRangeInNewTimesList = false;

            // make sure that old time is in range at the end that we search for overlap(not the whole new times)
            while (endTimeList[numOfTimeRange] <= oldStartTimeInTicks)
            {
                numOfTimeRange++;
            }
            bool isOverlappedBigEnougth = false;

            // if found overlap in this loop, move next new time that we get (can give us a little time of advance at the time that we exit the loop)
            while (startTimeList[numOfTimeRange] < oldEndTimeInTicks && oldStartTimeInTicks < endTimeList[numOfTimeRange])
            {
                //calc the overlap period
                IsOverlapAboveLimitExist(startTimeList[numOfTimeRange], endTimeList[numOfTimeRange], maxAllowedOverlapPercent, ref isOverlappedBigEnougth, oldStartTimeInTicks, oldEndTimeInTicks);

                // if we move to next old time, and not exsit time to check in new times, move to next new time.
                if (isOverlappedBigEnougth == true)
                {
                    // Collects the old range, not the new one, so the caller marks the stored data
                    // as invalid.
                    updateToInvalidStartTimeList.Add(oldStartTimeInTicks);
                    updateToInvalidEndTimeList.Add(oldEndTimeInTicks);
                    break;  // not need to check anymore, is already over the limit
                }

                // Advancing only while a later new range exists keeps numOfTimeRange a valid
                // index. At the last new range the method returns at once without stepping back.
                if (numOfTimeRange < (startTimeList.Count - 1))
                {
                    isMoveToNextTimeRangeInNewTimesList = true;
                    numOfTimeRange++;
                }
                else
                {
                    return isMoveToNextTimeRangeInNewTimesList; // exit the loop, we reach the top of the new times list.
                }
            }
            // Steps back one so the next old range is tested again against the last new range
            // looked at, because one new range can overlap two consecutive old ranges.
            if (isMoveToNextTimeRangeInNewTimesList == true)
            {
                numOfTimeRange--;
            }
            return isMoveToNextTimeRangeInNewTimesList;
        }
        /// <summary>
        /// Sorts new ranges around one old range into valid and invalid lists, keeping time, cycles
        /// and quality in parallel. The four new-range lists must be index-aligned and sorted
        /// ascending. numOfTimeRange is shared across calls for successive old ranges. Every new
        /// range judged here also has its index appended to newOverlapedTimeRangeIndex.
        /// </summary>
        protected void AddOverlappedToValidAndInvalidList(List<long> startTimeNewList, List<long> endTimeNewList, List<int> numberOfCyclesList, List<string> qualityList, double maxAllowedOverlapPercent, List<long> insertToInvalidStartTimeList, List<long> insertToInvalidEndTimeList, List<int> numberOfCyclesListInValid, List<string> qualityListInValid, List<long> insertToValidStartTimeList, List<long> insertToValidEndTimeList, List<int> numberOfCyclesListValid, List<string> qualityListValid, ref int numOfTimeRange, long oldStartTimeInTicks, long oldEndTimeInTicks, ref List<int> newOverlapedTimeRangeIndex)
        {
            // make sure that old time is in range at the end that we search for overlap(not the whole new times)
            while (numOfTimeRange < startTimeNewList.Count && endTimeNewList[numOfTimeRange] < oldStartTimeInTicks)
            {
                insertToValidStartTimeList.Add(startTimeNewList[numOfTimeRange]);
                insertToValidEndTimeList.Add(endTimeNewList[numOfTimeRange]);
                numberOfCyclesListValid.Add(numberOfCyclesList[numOfTimeRange]);
                qualityListValid.Add(qualityList[numOfTimeRange]);
                numOfTimeRange++;
            }
            // All new ranges were consumed, so there is nothing left to compare with this old
            // range.
            if (numOfTimeRange >= startTimeNewList.Count)
            {
                return;
            }
            bool isOverlappedBigEnougth = false;

            if (startTimeNewList[numOfTimeRange] < oldEndTimeInTicks && oldStartTimeInTicks < endTimeNewList[numOfTimeRange])
            {
                //if in this time range there is an overlap, that larger from the percent that we allow, change to invalid.
                IsOverlapAboveLimitExist(oldStartTimeInTicks, oldEndTimeInTicks, maxAllowedOverlapPercent, ref isOverlappedBigEnougth, startTimeNewList[numOfTimeRange], endTimeNewList[numOfTimeRange]);

                // if both in the same resolution (in the same method), insert to valid and invalid list.
                if (isOverlappedBigEnougth == true)
                {
                    insertToInvalidStartTimeList.Add(startTimeNewList[numOfTimeRange]);
                    insertToInvalidEndTimeList.Add(endTimeNewList[numOfTimeRange]);
                    numberOfCyclesListInValid.Add(numberOfCyclesList[numOfTimeRange]);
                    qualityListInValid.Add(qualityList[numOfTimeRange]);
                    newOverlapedTimeRangeIndex.Add(numOfTimeRange);
                    numOfTimeRange++;

                    // second time range in same resolution
                    if (numOfTimeRange < startTimeNewList.Count && startTimeNewList[numOfTimeRange] < oldEndTimeInTicks && oldStartTimeInTicks < endTimeNewList[numOfTimeRange])
                    {
                        // Reset because IsOverlapAboveLimitExist never clears the flag.
                        isOverlappedBigEnougth = false;
                        IsOverlapAboveLimitExist(startTimeNewList[numOfTimeRange], endTimeNewList[numOfTimeRange], maxAllowedOverlapPercent, ref isOverlappedBigEnougth, oldStartTimeInTicks, oldEndTimeInTicks);

                        // if both in the same resolution (in the same method), insert to valid and invalid list.
                        if (isOverlappedBigEnougth == true)
                        {
                            insertToInvalidStartTimeList.Add(startTimeNewList[numOfTimeRange]);
                            insertToInvalidEndTimeList.Add(endTimeNewList[numOfTimeRange]);
                            numberOfCyclesListInValid.Add(numberOfCyclesList[numOfTimeRange]);
                            qualityListInValid.Add(qualityList[numOfTimeRange]);
                            newOverlapedTimeRangeIndex.Add(numOfTimeRange);
                            numOfTimeRange++;

                            return;
                        }
                    }
                }
                else if (numOfTimeRange < (startTimeNewList.Count - 1) && startTimeNewList[numOfTimeRange + 1] < oldEndTimeInTicks && oldStartTimeInTicks < endTimeNewList[numOfTimeRange + 1])
                {
                    isOverlappedBigEnougth = false;
                    IsOverlapAboveLimitExist(startTimeNewList[numOfTimeRange + 1], endTimeNewList[numOfTimeRange + 1], maxAllowedOverlapPercent, ref isOverlappedBigEnougth, oldStartTimeInTicks, oldEndTimeInTicks);

                    // if there is an overlap with the next resolution- split insertion to 2 parts. in this part insert old as valid
                    if (isOverlappedBigEnougth == true)
                    {
                        insertToValidStartTimeList.Add(startTimeNewList[numOfTimeRange]);
                        insertToValidEndTimeList.Add(endTimeNewList[numOfTimeRange]);
                        numberOfCyclesListValid.Add(numberOfCyclesList[numOfTimeRange]);
                        qualityListValid.Add(qualityList[numOfTimeRange]);
                        newOverlapedTimeRangeIndex.Add(numOfTimeRange);
                        // numOfTimeRange + 1 was checked to exist above, so this increment leaves
                        // a valid index for the invalid part.
                        numOfTimeRange++;

                        // in this part insert old as invalid
                        insertToInvalidStartTimeList.Add(startTimeNewList[numOfTimeRange]);
                        insertToInvalidEndTimeList.Add(endTimeNewList[numOfTimeRange]);
                        numberOfCyclesListInValid.Add(numberOfCyclesList[numOfTimeRange]);
                        qualityListInValid.Add(qualityList[numOfTimeRange]);
                        newOverlapedTimeRangeIndex.Add(numOfTimeRange);
                        numOfTimeRange++;
                    }

                }
            }
        }

        /// <summary>
        /// Double-checked build of the binaries cache. The flag is tested again inside the write
        /// lock so that only the first of several concurrent callers builds it. The flag is set
        /// only after BuildBinariesCache returns, so a failed build is retried on the next call.
        /// </summary>
        protected void LoadCache()
        {
            if (_buildBinariesCacheFlag == false)
            {
                _mappingBinariesLock.EnterWriteLock();
                try
                {
                    if (_buildBinariesCacheFlag == false)
                    {
                        // Both dictionaries are replaced, not cleared, before the build.
                        _binariesCache = new Dictionary<uint, TableNameAndColumnName>();
                        _tableNumberOfColumnsBinaryCache = new Dictionary<string, int>();
                        BuildBinariesCache();
                        _buildBinariesCacheFlag = true;
                    }
                }
                finally
                {
                    _mappingBinariesLock.ExitWriteLock();
                }
            }
        }
        /// <summary>
        /// Maps each channel number that already has a table and column to that location. Unknown
        /// channels are skipped, never created, so the result can be smaller than paramList. An
        /// empty list gives an empty dictionary.
        /// </summary>
        protected Dictionary<TableNameAndColumnName, uint> GetBinaryDataMapping(List<uint> paramList)
        {
            LoadCache();
            Dictionary<TableNameAndColumnName, uint> result = new Dictionary<TableNameAndColumnName, uint>();
            _mappingBinariesLock.EnterReadLock();
            try
            {
                TableNameAndColumnName binaryDataTableColumnParameters;
                foreach (uint param in paramList)
                {
                    if (_binariesCache.TryGetValue(param, out binaryDataTableColumnParameters))
                    {
                        result[binaryDataTableColumnParameters] = param;
                    }
                }
            }
            finally
            {
                _mappingBinariesLock.ExitReadLock();
            }
            return result;
        }
        /// <summary>
        /// Returns one table and column per entry of paramList, in the same order, creating tables
        /// or columns for channels not yet mapped. The whole operation runs under the write lock,
        /// so concurrent callers cannot both allocate the same column.
        /// </summary>
        protected List<TableNameAndColumnName> GetAndCreateBinaryDataTableAndColumn(List<uint> paramList)
        {
            LoadCache();
            TableNameAndColumnName binaryDataTableColumnParameters;
            List<TableNameAndColumnName> result = new List<TableNameAndColumnName>();
            Dictionary<uint, TableNameAndColumnName> tempMappingResult = new Dictionary<uint, TableNameAndColumnName>();
            Dictionary<string, int> tableNumberOfColumnsBinarylTempCache = null;
            Dictionary<string, List<DataTableColumn>> tablesToBuildToColumnsNumberDictionary = new Dictionary<string, List<DataTableColumn>>();
            Dictionary<string, List<DataTableColumn>> tablesToAlterToColumnsNumberDictionary = new Dictionary<string, List<DataTableColumn>>();

            _mappingBinariesLock.EnterWriteLock();
            try
            {
                foreach (uint param in paramList)
                {
                    // On a miss TryGetValue sets the out variable to null, which is what the null
                    // check below relies on.
                    if (_binariesCache.TryGetValue(param, out binaryDataTableColumnParameters))
                    {
                        result.Add(binaryDataTableColumnParameters);
                    }
                    if (binaryDataTableColumnParameters == null)
                    {
                        // The same channel may appear more than once in paramList. Reusing the
                        // mapping made earlier in this call stops a second column from being
                        // allocated.
                        if (tempMappingResult.TryGetValue(param, out binaryDataTableColumnParameters))
                        {
                            result.Add(binaryDataTableColumnParameters);
                        }
                        else
                        {
                            // Column counts are changed only on a copy, taken lazily at the first
                            // new channel. The shared cache is left untouched if table creation
                            // throws.
                            if (tableNumberOfColumnsBinarylTempCache == null || tableNumberOfColumnsBinarylTempCache.Count == 0)
                            {
                                tableNumberOfColumnsBinarylTempCache = new Dictionary<string, int>(_tableNumberOfColumnsBinaryCache);
                            }
                            TableNameAndColumnName newBinaryDataTableColumnParameters = CreateBinaryTableAndColumnMapping(param, ref tableNumberOfColumnsBinarylTempCache, ref tablesToBuildToColumnsNumberDictionary, ref tablesToAlterToColumnsNumberDictionary);
                            result.Add(newBinaryDataTableColumnParameters);
                            tempMappingResult.Add(param, newBinaryDataTableColumnParameters);
                        }
                    }
                }
                if (tempMappingResult.Count > 0)
                {
                    // The tables and columns are created or altered in the database before the
                    // caches are updated. If this throws, _binariesCache and
                    // _tableNumberOfColumnsBinaryCache keep their old contents.
                    CreateAndAlterBinaryTables(tempMappingResult, tablesToBuildToColumnsNumberDictionary, tablesToAlterToColumnsNumberDictionary);
                }
                foreach (KeyValuePair<uint, TableNameAndColumnName> par in tempMappingResult)
                {
                    _binariesCache.Add(par.Key, par.Value);
                }
                if (tableNumberOfColumnsBinarylTempCache != null)
                {
                    // Publishes the updated column counts only after the database changes and the
                    // mapping updates have succeeded.
                    _tableNumberOfColumnsBinaryCache = tableNumberOfColumnsBinarylTempCache;
                }
            }
            finally
            {
                _mappingBinariesLock.ExitWriteLock();
            }
            return result;
        }

        /// <summary>
        /// Picks a table and column for one channel, recording any needed schema change in either
        /// the build or the alter dictionary. A table appears in only one of the two. Each table
        /// holds at most 100 byte-array columns, numbered from 1.
        /// </summary>
        protected TableNameAndColumnName CreateBinaryTableAndColumnMapping(uint param, ref Dictionary<string, int> tableNumberOfColumnsBinarylTempCache, ref Dictionary<string, List<DataTableColumn>> tablesToBuildToColumnsNumberDictionary, ref Dictionary<string, List<DataTableColumn>> tablesToAlterToColumnsNumberDictionary)
        {
            TableNameAndColumnName result = null;
            List<DataTableColumn> columnsListOfTable;
            bool isMapped = true;
            string tableName = GetCurrentBinaryTableName(param, tableNumberOfColumnsBinarylTempCache, out isMapped);
            string columnName = string.Empty;
            if (isMapped)
            {
                // The pre-increment names the column after the updated count. A table holding 7
                // columns gets column 8, and its count becomes 8.
                if (tableNumberOfColumnsBinarylTempCache[tableName] < 100)
                {
                    columnName = GetBinaryColumnName(++tableNumberOfColumnsBinarylTempCache[tableName]);
                    result = new TableNameAndColumnName(tableName, columnName);
                    DataTableColumn column = new DataTableColumn(columnName, DBDataType.ByteArray);
                    // A table already queued for creation in this batch gets its new column added
                    // to that list, not to an alter list.
                    if (tablesToBuildToColumnsNumberDictionary.TryGetValue(tableName, out columnsListOfTable) == false && tablesToAlterToColumnsNumberDictionary.TryGetValue(tableName, out columnsListOfTable) == false)
                    {
                        columnsListOfTable = new List<DataTableColumn>();
                        tablesToAlterToColumnsNumberDictionary.Add(tableName, columnsListOfTable);
                    }
                    columnsListOfTable.Add(column);
                }
                else
                {
                    // The current table is full at 100 columns, so a new table is started with
                    // column 1 and queued for creation.
                    string newTableName = GetNextBinaryTableName(tableName);
                    columnName = GetBinaryColumnName(1);
                    result = new TableNameAndColumnName(newTableName, columnName);
                    tableNumberOfColumnsBinarylTempCache.Add(newTableName, 1);

                    DataTableColumn column = new DataTableColumn(columnName, DBDataType.ByteArray);
                    columnsListOfTable = new List<DataTableColumn>();
                    columnsListOfTable.Add(column);
                    tablesToBuildToColumnsNumberDictionary.Add(newTableName, columnsListOfTable);
                }
            }
            else
            {
                // No table is mapped yet, so the returned name is created from scratch with its
                // first column.
                columnName = GetBinaryColumnName(1);
                result = new TableNameAndColumnName(tableName, columnName);
                DataTableColumn column = new DataTableColumn(columnName, DBDataType.ByteArray);
                columnsListOfTable = new List<DataTableColumn>();
                columnsListOfTable.Add(column);
                tablesToBuildToColumnsNumberDictionary.Add(tableName, columnsListOfTable);
                tableNumberOfColumnsBinarylTempCache.Add(tableName, 1);
            }
            return result;
        }

    }
}
