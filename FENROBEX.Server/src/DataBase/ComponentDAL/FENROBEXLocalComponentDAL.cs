using Common.Logging;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.File;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;

namespace FENROBEX.Server.DataBase.ComponentDAL {
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable {
        protected const string STATUS_MAP_TABLE = "StatusMapTable";

        //binary declares
        protected const string BINARY_MAP_TABLE = "Binary_DataChannelMapping";

        //historical declares
        protected const string HISTORY_MAP_TABLE = "Historicaly_DataMapping";

        //interval declares
        protected const string TIME_INTERVAL_TABLE = "LastTimeReceivedDataForInterval";

        //historical recalc declares
        protected const string INDEX_MAP_TABLE = "IndexMappingTable";


        /// <summary>
        /// Historical values are stored as single-precision reals, which matches the float lists
        /// taken by InsertHistoricalData.
        /// </summary>
        protected const DBDataType TYPE_OF_HISTORICAL_COLUMN_VALUE = DBDataType.Real;

        //binary declares
        protected const string BINARY_INDEX = "Binary_Index";
        /// <summary>
        /// Binary waveform channels are stored as byte arrays, one array per table and column.
        /// </summary>
        protected const DBDataType TYPE_OF_BINARY_COLUMN_VALUE = DBDataType.ByteArray;
        protected const string PQ_EVENT_TABLE = "Ev_PQEvents";
        protected const string SYSTEM_EVENT_TABLE = "Ev_SystemEvents";

        protected const string BINARY_DATA_TABLE = "Binary_Data";
        protected const string EVENTS_CONF = "EventsConfiguration";
        protected const string HISTORICAL_CALC = "HistoricalCalc";
        // Columns of HistoricalCalc.
        protected const string HISTORICAL_CALC_STRATTIME_COL = "StartTime";
        protected const string HISTORICAL_CALC_ENDTIME_COL = "EndTime";
        protected const string HISTORICAL_CALC_RESOLUTION_COL = "Resolution";
        protected const string HISTORICAL_CALC_STATUS = "Status";
        protected const string HISTORICAL_CALC_RECALC_GROUP_COL = "RecalcGroup";
        protected const string HISTORICAL_RECALC_PRMS = "HistoricalRecalcPrms";
        protected const string MEASUREMENT_PARAMS = "MeasurementParameters";
        protected const string COMPLIANCE = "Compliance";

        /// <summary>
        /// Overlap allowance for binary records, given as a whole percentage: 10 means one tenth.
        /// </summary>
        protected const int BINARY_MAX_OVERLAP_PERCNTAGE = 10;
        /// <summary>
        /// Upper bound on configuration entries sent in one insert; larger sets have to be split
        /// into several inserts of at most 400.
        /// </summary>
        protected const int MAX_CONF_NUM_IN_SINGLE_INSERT = 400;


        /// <summary>
        /// Column limit per binary data table; once a table holds this many columns, further
        /// channels need another table.
        /// </summary>
        private const int MAX_NUMBER_OF_COLUMNS_IN_BINARY_TABLE = 100;
        /// <summary>
        /// Column limit per historical data table; once a table holds this many columns, further
        /// parameters need another table.
        /// </summary>
        private const int MAX_NUMBER_OF_COLUMNS_IN_HISTORICAL_TABLE = 100;
        /// <summary>
        /// Data columns start at index 1, so index 0 is never used for a parameter value.
        /// </summary>
        private const int FIRST_HISTORICAL_COLUMN_INDEX = 1;
        private const int FIRST_BINARIES_COLUMN_INDEX = 1;

        //string
        private const string SAMPLE_QUATNTITY = "QSAMPLE";
        private const string SUM_QUATNTITY = "QSUM";
        private const string MIN_MAX_QUTNTITY = "#QMIN#QMAX";
        /// <summary>
        /// Built by appending to the min/max list, so it reads "#QMIN#QMAX#QSAMPLE".
        /// </summary>
        private const string MIN_MAX_SAMPLE_QUTNTITY = MIN_MAX_QUTNTITY + "#QSAMPLE";
        private const string MIN_MAX_AVG_QUTNTITY = "#QMIN#QMAX#AVG";
        /// <summary>
        /// Built by appending to the min/max list, so it reads "#QMIN#QMAX#QAVG#QSAMPLE", unlike
        /// MIN_MAX_AVG_QUTNTITY, whose average token is "#AVG".
        /// </summary>
        private const string MIN_MAX_AVG_SAMPLE_QUTNTITY = MIN_MAX_QUTNTITY + "#QAVG#QSAMPLE";


        protected const string NETWORK_STR = "_NET_";
        protected const string FEEDER_STR = "_FEEDER_";
        protected const string FEEDER_HEADER = "Feeder ";
        /// <summary>
        /// Networks and feeders share the same header text, so the header alone does not tell them
        /// apart; NETWORK_STR and FEEDER_STR differ.
        /// </summary>
        protected const string NETWORK_HEADER = FEEDER_HEADER;


        // PWRHRMSPF -> power factor harmonics
        protected const string POWER_FACTOR_HARMONIC_GROUP_NAME = "PWRHRMSPF";
        /// <summary>
        /// Instant parameters cover harmonics up to order 40.
        /// </summary>
        private const int MAX_HARMONIC_NBUMBER_FOR_INSTANT_PARAMETERS = 40;

        protected DataBaseType _DBType;

        //binary cache
        protected Dictionary<uint, TableNameAndColumnName> _binariesCache;
        /// <summary>
        /// Number of columns already in each binary table, by table name, used when deciding
        /// whether a table is full.
        /// </summary>
        protected Dictionary<string, int> _tableNumberOfColumnsBinaryCache;
        private bool _buildBinariesCacheFlag;
        /// <summary>
        /// Guards _binariesCache and _tableNumberOfColumnsBinaryCache, which are read by many
        /// threads and rebuilt by BuildBinariesCache.
        /// </summary>
        protected ReaderWriterLockSlim _mappingBinariesLock;

        //historical cache
        protected Dictionary<MeasurementParameterBase, TableNameAndColumnNameAndIndex> _historicalCache;
        /// <summary>
        /// Maps an index table name to a number, filled together with _historicalCache.
        /// </summary>
        protected Dictionary<string, int> _indexMappingCache;
        protected Dictionary<string, int> _tableNumberOfColumnsHistoricalCache;
        /// <summary>
        /// Guards the historical caches, which are rebuilt by BuildHistoryDataCache.
        /// </summary>
        protected ReaderWriterLockSlim _mappingHistoricalLock;
        private bool _buildHistoricalCacheFlag;

        //configuration cache
        protected ReaderWriterLockSlim _configurationCacheLock;

        protected ComponentType _compType;

        /// <summary>
        /// Databases created from this version on are the ones subject to the size limit.
        /// </summary>
        public readonly Version LIMIT_DB_FROM_VERSION = new Version("1.0.3.15");

        protected int? _numberOfRecordsResultion1;
        protected int? _numberOfRecordsResultion2;
        protected int? _numberOfRecordsResultion3;

        /// <summary>
        /// Count of connections handed out by this instance.
        /// </summary>
        protected int _connectionCounter;

        protected DataBaseStatus _connectionStatus;

        #region Ctor & Dtor

        /// <summary>
        /// Initializes a new instance of the <see cref="FENROBEXLocalComponentDAL" /> class.
        /// </summary>
        /// <param name="dbType">The database type.</param>
        /// <param name="connectionString">The connection string.</param>
        public FENROBEXLocalComponentDAL(DataBaseType dbType, string connectionString)
            : base(connectionString) {
            _DBType = dbType;
        }

        public DataBaseType DBType {
            get { return _DBType; }
        }

        /// <summary>
        /// Each of these accessors parses the whole connection string again through
        /// DisassembleConnectionString, using the database type given to the constructor, and
        /// returns one of its parts.
        /// </summary>
        public string GetDataBaseName() {
            string dbName;
            string dataSource;
            string userName;
            string password;
            FENROBEXDataBaseManager.DisassembleConnectionString(_DBType, _connectionString, out dbName, out dataSource,
                out userName, out password);
            return dbName;
        }

        public string GetDataBaseSource() {
            string dbName;
            string dataSource;
            string userName;
            string password;
            FENROBEXDataBaseManager.DisassembleConnectionString(_DBType, _connectionString, out dbName, out dataSource,
                out userName, out password);
            return dataSource;
        }

        public string GetDatBaseUserName() {
            string dbName;
            string dataSource;
            string userName;
            string password;
            FENROBEXDataBaseManager.DisassembleConnectionString(_DBType, _connectionString, out dbName, out dataSource,
                out userName, out password);
            return userName;
        }

        /// <summary>
        /// Returns the password part of the connection string as parsed for this database type.
        /// </summary>
        public string GetDataBasePassword() {
            string dbName;
            string dataSource;
            string userName;
            string password;
            FENROBEXDataBaseManager.DisassembleConnectionString(_DBType, _connectionString, out dbName, out dataSource,
                out userName, out password);
            return password;
        }

        #endregion

        public abstract string GetAllCustomParameters(long startTime, long endTime);

        #region Configuration

        public abstract void DeleteComponent(string dbFolder);

        /// <summary>
        /// The value in force at timeStamp (the last one set at or before it), with the time it was
        /// set; null when the setting had no value yet.
        /// </summary>
        public virtual ConfigurationParameterAndValue GetConfiguration(ConfigurationParameterBase confName, long timeStamp)
        {
            var values = GetConfigurationByTime(confName, timeStamp, timeStamp);
            if (values.Count == 0)
            {
                return null;
            }
            var last = values[values.Count - 1];
            return new ConfigurationParameterAndValue(confName, last.Value, PQZStatus.OK, last.StartTime);
        }

        public abstract List<ConfigurationParamAndValueAndTime> GetAllChannelConfiguration();

        public abstract List<ConfigurationParamAndValueAndTime> GetAllNetworkOrFeederConfiguration(bool isNetwork);

        public abstract ConfigurationParameterAndValueContainer GetAllLastConfiguration();

        public abstract void RemoveAllConfigurations();

        #endregion Configuration

        #region Binary

        //can cause to Overlaping data
        protected abstract void InsertBinariesData(long startTime, long endTime, string quality, int numberOfCycles, List<byte[]> dataList,
            List<TableNameAndColumnName> tableNameAndColumnNameList, bool useNewestIfOverlap);

        /// <summary>
        /// Batch form: each position across the time, quality, cycle and data lists is one record.
        /// When isChannelsOfAllChunksAreSame is set, every chunk uses the same column list.
        /// </summary>
        protected abstract void InsertBinariesData(List<long> startTimeList, List<long> endTimeList, List<string> qualityList,
            List<int> numberOfCyclesList, List<List<byte[]>> dataMatrix, List<TableNameAndColumnName> tableNameAndColumnNameList, bool useNewestIfOverlap, bool isChannelsOfAllChunksAreSame);

        /// <summary>
        /// Returns the byte arrays for each column, with the start and end time of each record in
        /// the output lists, in the same order.
        /// </summary>
        protected abstract Dictionary<TableNameAndColumnName, List<byte[]>> GetBinary(
            long startTime, long endTime,
            List<TableNameAndColumnName> tableNameAndColumnNameList,
            out List<long> startTimeList, out List<long> endTimeList);

        protected abstract Dictionary<TableNameAndColumnName, List<byte[]>> GetBinaryWithQuality(
                long startTime, long endTime,
                List<TableNameAndColumnName> tableNameAndColumnNameList,
                out List<long> startTimeList, out List<long> endTimeList, out List<string> qualityList);
        public abstract long GetLowestTimeIDInBinaryTable();

        public abstract long GetTotalNumOfRecordsInBinaryIndex();
        /// <summary>
        /// By default only records fully inside the range and marked valid are removed;
        /// isDeleteOverlapBinaries also removes records that cross the range edges.
        /// </summary>
        public abstract void RemoveBinariesData(long startTime, long endTime, bool isDeleteOverlapBinaries = false, bool isDeleteOnlyValidBinaries = true);

        protected abstract void GetBinariesParametersDuration(ref List<DurationOfSelectedPrmInDataTable> durationOfSelectedPrmInDataTableList,
           long reqStartTimeTicks, long reqEndTimeTicks);

        public abstract PQZDateTime? GetBinaryDataStartTime();

        public abstract PQZDateTime? GetBinaryDataEndTime();

        protected abstract void CreateAndAlterBinaryTables(Dictionary<uint, TableNameAndColumnName> parameterMapping,
            Dictionary<string, List<DataTableColumn>> newTableMapping, Dictionary<string, List<DataTableColumn>> alterTableMapping);

        protected abstract void BuildBinariesCache();

        #endregion Binary

        #region Historical

        /// <summary>
        /// values and mapList are matched by position, so both lists must have the same length.
        /// </summary>
        protected abstract void InsertHistoricalData(long startTime, long endTime, List<float> values,
            List<TableNameAndColumnNameAndIndex> mapList);

        /// <summary>
        /// Batch form: each index across startTime, endTime and values is one record, and each
        /// inner value list follows the order of mapList.
        /// </summary>
        protected abstract void InsertHistoricalData(List<long> startTime, List<long> endTime, List<List<float>> values, List<TableNameAndColumnNameAndIndex> mapList);

        /// <summary>
        /// Harmonic values go in as packed byte arrays; IDList and SQLParamTypeList are matched by
        /// position with the arrays.
        /// </summary>
        protected abstract void InsertHarmonicHistoricalData(long startTime, long endTime,
            List<byte[]> harmonicByteArrayData, List<short> IDList, List<string> SQLParamTypeList,
            List<TableNameAndColumnNameAndIndex> mapList);

        protected abstract void InsertHarmonicHistoricalData(
            List<long> startTime, List<long> endTime,
            List<List<byte[]>> values, List<TableNameAndColumnNameAndIndex> mapList);

        /// <summary>
        /// Gets the historical data for regular parameters.
        /// There is no intersection between parameters on the same msr point that works on historical resolution 1.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="mapList">The table name and column name list.</param>
        /// <returns>List of matrices that contian the parameters, along with the start-time and the end-item</returns>
        protected abstract Dictionary<TableNameAndColumnNameAndIndex, ParameterDataAndTimeRange<T>> GetHistoricalDataForRegularParams<T>(
            long startTime, long endTime,
            List<TableNameAndColumnNameAndIndex> mapList);

        /// <summary>
        /// Gets the historical data for harmonic parameters.
        /// no intersection between parameters on the same msr point that works on historical resolution 1
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="mapList">The table name and column name list.</param>
        /// <returns></returns>
        protected abstract Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<T>> GetHistoricalDataForHarmonicParams<T>(
            long startTime, long endTime,
            List<TableNameAndColumnNameAndIndex> mapList);

        protected abstract Dictionary<TableNameAndColumnNameAndIndex, long> GetLongestIntervalForPrms(
                long startTimeTicks, long endTimeTicks, List<TableNameAndColumnNameAndIndex> msrPrmMapList);

        #region Remove|Delete

        /// <summary>
        /// isDeleteOverlapHistoricalData also removes records that only partly fall inside the
        /// range.
        /// </summary>
        public abstract void RemoveHistoricalData(long startTime, long endTime, bool isDeleteOverlapHistoricalData);

        /// <summary>
        /// remove all records in calc db the has time stamp lower than maxTimeIDToDeleteFromBaseTable
        /// </summary>
        /// <param name="maxTimeIDToDeleteFromBaseTable">Max time stamp to delete</param>
        public abstract void RemoveHistoricalData(long maxTimeIDToDeleteFromBaseTable);

        protected abstract void GetHistoricalParametersDuration(
            ref Dictionary<IndexTableAndSync, List<DurationOfSelectedPrmInDataTable>> indexTableToListOfStatisticInDataTables,
            long reqStartTimeTicks, long reqEndTimeTicks);

        protected abstract Dictionary<MeasurementParameterBase, TimeRangeInTicks>
            GetHistoricalParameterTimeRange(
                Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramMap);

        public abstract PQZDateTime GetHistoricalDataIntervalStartTime(double TimeIntervalInSec);

        public abstract PQZDateTime GetHistoricalDataIntervalEndTime(double TimeIntervalInSec);

        /// <summary>  Inserts count data about if the params has empty fields in the given time</summary>
        /// <param name="timeInterval">LastTime interval</param>
        /// <param name="lastTimeInInterval">lastTime of the record in milliseconds</param>
        /// <param name="fetchingType">The fetching type.</param>
        public abstract void InsertHistoricalDataLastTimeInInterval(float timeInterval, long lastTimeInInterval,
            FetchTypeEnum fetchingType);

        /// <summary>
        /// Gets the minimum last calc proccess history time that if there would be missing data in the calc,
        /// it would've been because of the resolution we sumup parameters in, such as input resolution of 200ms
        /// and then we sum up 200-3000 we'll get to 3000=200*15, but since we do it sync we take just a few matching components
        /// and we do the calculation only on them that are the lastTime items are all greater than the last calc.
        /// </summary>
        /// <returns>The minimum last history fetch time.</returns>
        /// <param name="fetchingTypeList">Fetching type list.</param>
        public abstract long GetMinLastFetchHistoricalTime(List<FetchTypeEnum> fetchingTypeList);

        /// <summary>  Gets the Interval statistics of the given parameter
        /// <para>
        /// This method gets all time-ranges for the given param, that we've received data each time-point.
        /// its usefull when we want to analyze all time-ranges we've on data on that param
        /// for example, if we'll call this on 'range' param that has empty-field inside,
        /// we will get (#empty-fields + 1) jumps of time-ranges.
        /// </para></summary>
        /// <param name="param">parameter</param>
        /// <returns></returns>
        public abstract List<SyncInterval> GetIntervalForParameter(MeasurementParameterBase param);

        /// <summary>
        /// Gets the minimum startTime in the given h db.
        /// </summary>
        /// <returns>The historical data start time.</returns>
        public abstract PQZDateTime GetHistoricalDataStartTime();

        /// <summary>
        /// Gets the minimum endTime in the given h db.
        /// </summary>
        /// <returns>The historical data end time.</returns>
        public abstract PQZDateTime GetHistoricalDataEndTime();

        public abstract PQZDateTime GetHistoricalDataStartTimeFromRmsFunParameter(string paramName);

        public abstract PQZDateTime GetHistoricalDataEndTimeFromRmsFunParameter(string paramName);

        #endregion
        #endregion Historical

        #region HistoricalCalc

        /// <summary>
        /// each component calculate also for his child components if he has any.
        /// if the component does not number "HistoricalCalc" tables, we don't need to do any calc.
        /// we search in "HistoricalCalc" tabel is resultion 1 has any records.
        /// </summary>
        /// <returns></returns>
        public abstract bool IsServerNeedsToCalculateParameters();



        public abstract void FindIndexTablesAndPrepareMapping(
            Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramsToCalcDictionary,
            string lowerIntervalStr,
            out Dictionary<string, Dictionary<string, HistoryDataColumns>> indexTableToHistoricalDataTable,
            out List<string> tableIndexNameList);



        /// <summary>
        /// Returns false when nothing was recalculated; the output lists of lists are matched by
        /// position, with one inner list per index table.
        /// </summary>
        public abstract bool RecalcGivenParameters(
            int historyResolution,
            TimeRangeContainer timeRangeContainer,
            string intervalStr,
            List<string> tableIndexNameList,
            Dictionary<string, Dictionary<string, HistoryDataColumns>> indexTableToHistoricalDataTable,
            out List<List<MeasurementParameterBase>> paramListOfLists,
            out List<List<long>> startTimeListOfLists,
            out List<List<long>> endTimeListOfLists,
            out List<List<List<float>>> paramsValueMetricsList);

        /// <summary>
        /// Gets the index name to data table name dictionary.
        /// </summary>
        /// <returns>The index name to data table name dictionary.</returns>
        /// <param name="paramsToCalcDictionary">Parameters to calc dictionary.</param>
        public abstract Dictionary<string, Dictionary<string, HistoryDataColumns>> GetIndexNameToDataTableDictionary(
            Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramsToCalcDictionary);

        /// <summary>  Given a recalc group to calc, returns the startTime and EndTime in ticks
        /// (when start-time<end-time this calc is over (there are no more things to calc))
        /// </summary>
        public abstract Tuple<long, long> GetFirstRecordForCalculation(byte recalcGroupNum);

        /// <summary>
        /// get number of record in the table "HistoricalCalc"
        /// this table will contain all records that initiat a calc in h server.
        /// </summary>
        /// <returns></returns>
        public abstract int GetNumberOfRecordInHistoryCalc();

        /// <summary>
        /// the max recalc group num in the table is the first
        /// thread that can be see a new table "CalcFetchCommand"
        /// </summary>
        /// <returns></returns>
        public abstract int GetNextRecalcGroupNum();

        /// <summary>
        /// for example, regular Historical resolutions
        /// </summary>
        /// <param name="isRegularHistoricalResolutions"></param>
        /// <returns></returns>
        public abstract List<int> GetNumberOfCalcGroups(bool isRegularHistoricalResolutions);

        /// <summary>
        /// insert new record to historyCalc
        /// </summary>
        /// <param name="resolution"></param>
        /// <param name="startTimeList"></param>
        /// <param name="endTimeList"></param>
        /// <param name="calcGroupNum"></param>
        /// <param name="calcType"></param>
        /// <returns>Return the rows that were deleted from the HistoricalCalc table</returns>
        public abstract int InsertNewRecordForCalculation(int resolution,
            List<long> startTimeList,
            List<long> endTimeList,
            byte calcGroupNum,
            string groupConf = null,
            CalcEnum calcType = CalcEnum.NeedToCalc);

        /// <summary>
        /// This metod return number of ticks the has been calculated for the given time range in the given resolution
        /// </summary>
        /// <param name="startTimeInTicks"></param>
        /// <param name="endTimeInTicks"></param>
        /// <param name="calcGroup"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public abstract double GetTotalCalcDurationAtTimeRange(long startTimeInTicks, long endTimeInTicks, int calcGroup, params int[] res);

        /// <summary>
        /// True when any of the given resolutions has a record in the given calculation group.
        /// </summary>
        public abstract bool IsSomeOfResolutionsExistsInGroup(HashSet<int> resolutions, int calcGroup);

        #endregion HistoricalCalc

        #region internalClalcCode

        protected abstract void CreateAndAlterHistoricalTables(
            Dictionary<MeasurementParameterBase, TableNameAndColumnNameAndIndex> historicalTempCache,
            Dictionary<string, IndexTableAndColumnsOfDataTable> tablesToBuildToColumnsNumberDictionary,
            Dictionary<string, IndexTableAndColumnsOfDataTable> tablesToAlterToColumnsNumberDictionary,
            Dictionary<string, int> indexMappingTempCache, List<string> historyIndexTableToBuildList);

        protected abstract void BuildHistoryDataCache();

        #endregion internalClalcCode

        /// <summary>
        /// Inserts the calc parameters.
        /// </summary>
        /// <param name="paramList">Param list, if given null, the method does nothing</param>
        /// <exception cref="Data.Exceptions.NoSearchedParamsException"></exception>
        public abstract void InsertParameters(IEnumerable<ParameterOfUnit> paramList);

        /// <summary>
        /// Updates the data fetch method all parameters list.
        /// this method updates only the all params! The rest are automatically updated by registerU.
        /// </summary>
        /// <param name="groupsOfParameters">Groups of parameters.</param>
        public abstract void UpdateDataFetchMethodAllParametersList(List<ParametersGroupData> groupsOfParameters);

        /// <summary>
        /// get the measurement parameters that are needed for the fetch command in the history dataFetcher,
        /// after this we will populate into this lists.
        /// </summary>
        public abstract Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> GetHistoricalMeasuerementParams(
            Dictionary<uint, ChannelTypeEnum> channels,
            List<uint> notEmptyFeeders,
            Dictionary<uint, TopologyEnum> feederToTopology,
            Dictionary<uint, uint> feederToNetworkMap,
            float prmInterval,
            IntervalSynchronized syncEnum,
            out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill);

        /// <summary>
        /// get the measurement parameters that are needed for the fetch command in the history dataFetcher,
        /// after this we will populate into this lists.
        /// </summary>
        public abstract Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> GetHistoricalMeasuerementParams(
            Dictionary<uint, ChannelTypeEnum> channels,
            List<uint> notEmptyFeeders,
            Dictionary<uint, TopologyEnum> feederToTopology,
            Dictionary<uint, uint> feederToNetworkMap,
            float prmInterval,
            IntervalSynchronized syncEnum,
            List<Group> groupList,
            List<CalculationBase> calcBaseList,
            out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill);

        public abstract HashSet<StandardMeasurementParameter> GetParametersForRecalcRes1(
            Dictionary<uint, ChannelTypeEnum> channels,
            List<uint> notEmptyFeeders,
            Dictionary<uint, TopologyEnum> feederToTopology,
            Dictionary<uint, uint> feederToNetworkMap,
            bool isNoneAndDelete = false);

        public abstract HashSet<StandardMeasurementParameter> GetParametersForRecalcRes1(
            Dictionary<uint, ChannelTypeEnum> channels,
            List<uint> notEmptyFeeders,
            Dictionary<uint, TopologyEnum> feederToTopology,
            Dictionary<uint, uint> feederToNetworkMap,
            List<Group>groupList,
            List<CalculationBase>calcBaseList);

        public abstract HashSet<string> GetParametersForRecalcRes(Dictionary<uint, ChannelTypeEnum> channels,
            List<uint> notEmptyFeeders,
            Dictionary<uint, TopologyEnum> feederToTopology,
            Dictionary<uint, uint> feederToNetworkMap,
            byte resolutionNum,
            IntervalSynchronized intervalSynchronized = IntervalSynchronized.ISN);

        public abstract HashSet<string> GetParametersForRecalcRes(Dictionary<uint, ChannelTypeEnum> channels,
            List<uint> notEmptyFeeders,
            Dictionary<uint, TopologyEnum> feederToTopology,
            Dictionary<uint, uint> feederToNetworkMap,
            byte resolutionNum,
            List<Group>groupList,
            List<CalculationBase>calcBaseList,
            IntervalSynchronized intervalSynchronized = IntervalSynchronized.ISN);
        /// <summary>
        /// get the measurement parameters that are needed for the fetch command in the real-time dataFetcher,
        /// after this we will populate into this lists.
        /// </summary>
        public abstract Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> GetInstantMeasuerementPrm(
            Dictionary<uint, ChannelTypeEnum> channels,
            List<uint> notEmptyFeeders,
            Dictionary<uint, TopologyEnum> feederToTopology,
            Dictionary<uint, uint> feederToNetworkMap,
            bool isReportPrmReq,
            float defaultFetchConfig,
            float defaultSyncConfig,
            bool isEnergyWithoutCounters,
            out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill);

        #region Parameters
        public abstract HashSet<MeasurementParameterBase> GetMeasuerementPrm(
            Dictionary<uint, ChannelTypeEnum> channels,
            List<uint> notEmptyFeeders,
            Dictionary<uint, TopologyEnum> feederToTopology,
            Dictionary<uint, uint> feederToNetworkMap,
            FetchingMethodEnum fetchingMethodEnum, out string customPrmsString);

        public abstract void GetSupportedMeasurementParameters(Dictionary<uint, ChannelTypeEnum> channels,
            List<uint> notEmptyFeeders,
            Dictionary<uint, TopologyEnum> feederToTopology,
            Dictionary<uint, uint> feederToNetworkMap,
            bool isInstant, long strartTime, long endTime,
            bool isIgnoreParameterCalculationStatus, bool isRealTimeOperation,
            ref HashSet<string> standardParameters, out string customParameters);

        public abstract void GetAllMeasurementParametersThatHaveData(
            out List<string> standardParameters, out string customParameters);

        public abstract List<ParameterOfUnit> GetAllComponentParameters();




        #endregion Parameters

        #region Event

        public abstract PQEvent GetPQEventByID(uint id);

        /// <summary>
        /// remove all aggrigated (and not complex) pqevents in the h datetime,
        /// since we can't insert aggDetection complex pqEvents before wee davide them.
        /// this method is called before we insert these rules.
        /// </summary>
        public abstract void RemoveAllSingleAggPQEventsInTimeRange();

        /// <summary>
        /// Removes the system event records above threshold.
        /// </summary>
        /// <param name="maxRecordsInTable">The max records in table.</param>
        /// <param name="safeMargin">The safe margin.</param>
        public abstract void RemoveSystemEventRecordsAboveThreshold(int maxRecordsInTable, int safeMargin);

        #endregion Event

        #region Status

        #region StatusServices

        /// <summary>
        /// Insert or update a status item in the item table
        /// If the item already exists it will update its value from time and checksum column
        /// </summary>
        /// <param name="statusItemsList">List of status items to insert</param>
        /// <param name="tableNameAndColumnName">mapping of th etable parameter</param>
        /// <returns>items that already exists and need to be updated</returns>
        /// <remarks>Status item names are case sensitive</remarks>
        protected abstract List<StatusItem> InsertStatusItemsIntoItemsTable(List<StatusItem> statusItemsList, TableNameAndColumnName tableNameAndColumnName);

        protected abstract List<string> GetItemsThatDoNotExist(List<string> statusItemsList, TableNameAndColumnName tableNameAndColumnName);

        protected abstract List<StatusItem> GetStatusItemsByName(List<string> statusItemsNames, TableNameAndColumnName tableNameAndColumnName);

        protected abstract List<StatusItem> GetItemsThatDoNotExist(List<StatusItem> statusItemsList, TableNameAndColumnName tableNameAndColumnName);
        #endregion stateMap

        #region Error

        protected abstract void ClearStatusItemTable(TableNameAndColumnName tableNameAndColumnName);

        #endregion

        #endregion Status

        #region Admin

        public abstract void ClearStatusItemTables(List<MappingStatusParameter> mappingStatusParameterList);

        /// <summary>
        /// Sizes are reported in megabytes through out parameters.
        /// </summary>
        public abstract void GetDBSize(out double DBSizeInMegaByte);

        /// <summary>
        /// return true if size of all DB files is smaller than user-limit.
        /// </summary>
        /// <returns></returns>
        public abstract bool IsNeedToUpdateDBNeedToDeleteSize();

        public abstract void GetDBSizeLimit(out double dbSizeLimitInMegaByte);

        public abstract void GetDBDefinedSizeLimit(out double dbSizeLimitInMegaByte);

        public abstract void GetFreeSizeInDB(out double freeSizeInDBInMB);

        public abstract void GetDBFreeSpace(out double freeDBSizeInMegaByte);

        /// <summary>
        /// Returns the size and the free space in one call, both in megabytes.
        /// </summary>
        public abstract void GetDBSizeAndLimitation(out double DBSizeInMegaByte, out double freeDBSizeInMegaByte);

        public abstract void ShrinkLogFile();

        #endregion Admin


        #region Compliance

        /// <summary>
        /// The start-time, end-time, summary and full-data lists are matched by position, one
        /// compliance record each, for a single source, feeder and network.
        /// </summary>
        public abstract void InsertOrUpdateCompliance(string complianceName, List<long> startComplianceTimeTicksList, List<long> endComplianceTimeTicksList,
            uint source, uint feeder, uint network, List<string> XMLOnlyChapterSummaryList, List<byte[]> complianceFullDataList);


        public abstract Dictionary<ComplianceAndMeasurePoint, PQZDateTime> GetAllLastCompliances();

        public abstract string GetLastComplianceInMsrPoint(string complianceName, uint source, uint feeder, uint network);

        public abstract List<string> GetLastComplianceInAllMsrPoint();
        /// <summary>
        /// Gets the last relevant compliance in time range.
        /// </summary>
        /// <returns>The last relevant compliance in time range.</returns>
        /// <param name="startTimeTicks">Start time in ticks.</param>
        /// <param name="endTimeTicks">End time in ticks.</param>
        /// <param name="complianceAndMeasurePointList">Name of the compliance and measure point list.</param>
        public abstract List<string> GetLastRelevantComplianceInTimeRange(long startTimeTicks, long endTimeTicks,
            List<ComplianceAndMeasurePoint> complianceAndMeasurePointList);

        /// <summary>
        /// Each tuple in sourceFeederNetworkList is read as source, feeder and network, in that
        /// order.
        /// </summary>
        public abstract Dictionary<ComplianceAndMeasurePoint, PQZDateTime> GetLastCompliances(
            ListValuesContainer<string> complianceNameList, List<Tuple<uint, uint, uint>> sourceFeederNetworkList);


        /// <summary>  remove compliance in the given o db
        /// compliance with time stamp such that reqStartTimeTicks <compliance time stamp<=reqEndTimeTicks will be removed
        /// </summary>
        /// <param name="startTimeTicks">Minimum start time.</param>
        /// <param name="endTimeTicks">Maxmimum time stamp to be removed.</param>
        /// <param name="complianceStringContainer">Filter of compliances containers to be removed, null if none.</param>
        /// <param name="isDeleteOverlapCompliance">True if to remove also compliance that are not inside the range of [startTime; endTime].</param>
        public abstract void RemoveComplianceInTimeRange(long startTimeTicks, long endTimeTicks, List<string> complianceStringContainer, bool isDeleteOverlapCompliance);

        #endregion compliance

        #region connection

        /// <summary>
        /// Returns false instead of throwing when the connection cannot be opened.
        /// </summary>
        public abstract bool TryOpenConnection();

        public abstract string GetSQLParamStr();

        #endregion connection

        /// <summary>  Gets the data agent.
        /// </summary>
        /// <returns>The data agent.</returns>
        protected abstract DataAgent GetDataAgent();



        #region Calculate
        /// <summary>
        /// Counts records still in the NeedToCalc state for historical resolution 1 in the group
        /// given by CalculatedGroupNum, so that group number must be set before the first read.
        /// </summary>
        public int NumberOfRecordsResultion1 {
            get {
                if (!_numberOfRecordsResultion1.HasValue) {
                    // The count is fetched once and cached; later changes to the calculation queue
                    // or to CalculatedGroupNum are not reflected until the backing field is reset
                    // to null.
                    _numberOfRecordsResultion1 = GetNumberOfRecordForCalculation(1, CalculatedGroupNum, CalcEnum.NeedToCalc);
                }
                return _numberOfRecordsResultion1.Value;
            }
        }

        /// <summary>
        /// Same lazy count as resolution 1, for resolution 2; the first read fixes the value for
        /// the group current at that moment.
        /// </summary>
        public int NumberOfRecordsResultion2 {
            get {
                if (!_numberOfRecordsResultion2.HasValue) {
                    _numberOfRecordsResultion2 = GetNumberOfRecordForCalculation(2, CalculatedGroupNum, CalcEnum.NeedToCalc);
                }
                return _numberOfRecordsResultion2.Value;
            }
        }

        /// <summary>
        /// Same lazy count as resolution 1, for resolution 3; reset the backing field to null to
        /// force a fresh query.
        /// </summary>
        public int NumberOfRecordsResultion3 {
            get {
                if (!_numberOfRecordsResultion3.HasValue) {
                    _numberOfRecordsResultion3 = GetNumberOfRecordForCalculation(3, CalculatedGroupNum, CalcEnum.NeedToCalc);
                }
                return _numberOfRecordsResultion3.Value;
            }
        }

        /// <summary>
        /// Group used by the NumberOfRecordsResultion properties; changing it after they have been
        /// read does not refresh their cached values.
        /// </summary>
        public byte CalculatedGroupNum { get; set; }
        public byte FetchGroupNum { get; set; }

        #endregion

        /// <summary>
        /// Settable from outside, so the stored status reflects whatever a caller last wrote and is
        /// not checked against the live connection.
        /// </summary>
        public DataBaseStatus ConnectionStatus {
            get { return _connectionStatus; }
            set { _connectionStatus = value; }
        }
    }
}
