/*
 * Implements the database-backed part of a measurement component as an abstract base. Most storage
 * work is passed to the FENROBEXLocalComponentDAL held in _DAL, and derived classes supply the
 * abstract configuration queries, binary-data access and history-time calculation. The class also
 * has logic of its own. It scales values by PT/CT and V-to-I ratios chosen per measurement group,
 * converts IO channel readings through calibration, a linear range and step rounding, prunes a
 * backup folder to its quota, and turns a recalculation request into calculation-table records
 * keyed by resolution and group number. Several values are cached in fields and refreshed on
 * demand: the history start and end times, the parameter-to-fetch-method map, the database size
 * and the backup folder size. Initiate resets the history-time cache, the compliance map and the
 * calculation state.
 */
namespace FENROBEX.Server.Components
{
    using FENROBEX.CommonTask;
    using FENROBEX.Data;
    using FENROBEX.Data.Binary;
    using FENROBEX.Data.Binary.Chunks.Data;
    using FENROBEX.Data.Binary.Chunks.Data.Channels;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.ConfigurationValues;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Configurations.ElectricalMapping;
    using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
    using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
    using FENROBEX.Data.Configurations.MappingFiles;
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Events.Enums;
    using FENROBEX.Data.Events.Log;
    using FENROBEX.Data.FileProcess;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Data.Measurements.ParameterOfUnit;
    using FENROBEX.Data.Measurements.StandardParameter;
    using FENROBEX.Data.Measurements.Utils;
    using FENROBEX.Data.Permissions;
    using FENROBEX.PowerQuality;
    using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
    using FENROBEX.Server.DataBase.ComponentDAL;
    using FENROBEX.Server.DataBase.Data;
    using FENROBEX.Server.Managers.Compliance;
    using FENROBEX.Server.Managers.Configurations;
    using FENROBEX.Server.Managers.DataBase;
    using FENROBEX.Server.Managers.DataFetcher;
    using FENROBEX.Server.Managers.Events;
    using FENROBEX.Server.Managers.HistoryCalc;
    using FENROBEX.Server.Managers.Security;
    using FENROBEX.Server.MathProcessor.Utils;
    using TelroLor;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Abstract component base. It keeps component status, history-calculation flags and cached
    /// configuration handles, and routes almost every data operation through _DAL. Derived classes
    /// provide the abstract queries; the methods here combine those queries with DAL calls.
    /// </summary>
    public abstract class FENROBEXLocalComponent : SolsaVel
    {
        #region counts
        /// <summary>
        /// Used in three ways in this class. It is the chunk size when InsertEventContainer splits
        /// large containers. It is the resolution number 1000 given to refetch records in
        /// DoRecalculateDataForResolution1. Divided by 10, it gives the resolution number 100 used
        /// for compliance records there.
        /// </summary>
        private const int MAX_NUMBER_OF_EVENTS_TO_INSERT_DB = 1000;
        private const int ANALOG_16_FACTOR = 16;

        protected const string FILES_TABLE_NAME = "Files";
        /// <summary>
        /// Minimum age, in minutes, of the cached database size before GetDBSizeInUseINMB asks the
        /// DAL again.
        /// </summary>
        private const int NUMBER_OF_MINUTES_TO_REQUEST_DB_SIZE = 5;
        /// <summary>
        /// Goes between the start and end ticks in the text DoRecalculateDataForResolution1 builds
        /// for refetch records, for example "1000@#2000" for a request from 1000 to 2000 ticks.
        /// </summary>
        private const string TIME_RANGE_SEPERATOR_FOR_REFETCH = "@#";
        /// <summary>
        /// Goes between the time-range text and the comma-joined list in InsertCalcTable&lt;T&gt;,
        /// for example "1000@#2000%#3,7".
        /// </summary>
        private const string SEPERATOR_BETWEEN_TIME_RANGE_AND_CONF_FOR_REFETCH = "%#";

        #endregion

        #region Members

        /// <summary>
        /// Performance tracker for history calculation. Its RecalculatePerformanceRatioSummary1 is
        /// the divisor in GetEstimatedTimeToFinishInSeconds.
        /// </summary>
        protected FENROBEX.Server.Managers.HistoryCalc.HistoryCalcPerformance _historyPerformance;
        protected FENROBEXLocalComponentDAL _DAL;
        /// <summary>
        /// Starts as Started. SetComponentOnStopMode switches it to Stoped.
        /// ManageFilesInBackupFolder and UpdateRecordForCalculation refuse work unless it is
        /// Started.
        /// </summary>
        protected ComponentStatus _componentStatus;
        /// <summary>
        /// The twelve ratio configuration handles, all fetched together by one GetLastConfiguration
        /// call in GetPTAndCTAndVtoIRatio.
        /// </summary>
        private List<ConfigurationParameterBase> _configurationForPostCalculations;
        /// <summary>
        /// These handles are resolved once in the constructor and reused as dictionary keys when
        /// the fetched configuration is read, so the lookup keys match the keys that were
        /// requested.
        /// </summary>
        private ConfigurationParameterBase _std_res_pt_pri;
        private ConfigurationParameterBase _std_res_pt_sec;
        private ConfigurationParameterBase _std_res_ct_pri;
        private ConfigurationParameterBase _std_res_ct_sec;
        private ConfigurationParameterBase _std_res_ct_n_pri;
        private ConfigurationParameterBase _std_res_ct_n_sec;
        private ConfigurationParameterBase _std_res_pt_n_pri;
        private ConfigurationParameterBase _std_res_pt_n_sec;
        private ConfigurationParameterBase _std_res_ratio_v;
        private ConfigurationParameterBase _std_res_ratio_i;
        private ConfigurationParameterBase _std_res_ratio_n_v;
        private ConfigurationParameterBase _std_res_ratio_n_i;
        /// <summary>
        /// Last database size returned by the DAL, reported by GetDBSizeInUseINMB between
        /// refreshes.
        /// </summary>
        private double _lstDBSIze = 0;
        /// <summary>
        /// Starting at DateTime.MinValue makes the first GetDBSizeInUseINMB call exceed the refresh
        /// interval and query the DAL.
        /// </summary>
        private DateTime _lastRequestDBSize = DateTime.MinValue;
        /// <summary>
        /// Running estimate of the backup folder size in bytes. Zero means it has not been
        /// measured, and the next ManageFilesInBackupFolder call sums the folder's files again.
        /// </summary>
        private ulong _backupFolderSizeInBytes = 0;
        /// <summary>
        /// Set true by the constructor. Initiate clears it when STD_RES_VALUE already has a numeric
        /// value.
        /// </summary>
        protected bool _isVoltageLevelNeeded;
        /// <summary>
        /// Cached earliest history time. Null means unknown; the InsertHistoricalData overloads and
        /// GetHistoricalStartTime call CalculateHistoryTimes to fill it before reading .Value.
        /// </summary>
        protected PQZDateTime? _historyStartTime;
        /// <summary>
        /// Cached latest history time, handled the same way as _historyStartTime.
        /// </summary>
        protected PQZDateTime? _historyEndTime;

        /// <summary>
        /// Guards the building and replacing of _parameterToFetchType in ParameterToFetchType and
        /// UpdateParameterAndCalcToFetchType.
        /// </summary>
        private object _parameterToFetchTypeLock = new object();
        /// <summary>
        /// Map from parameter-and-calculation key to fetching method. Null until first read, then
        /// built from the DAL's component parameters.
        /// </summary>
        private Dictionary<ParameterAndCalcBase, FetchingMethodEnum> _parameterToFetchType;

        #endregion Members

        #region  abstract methods

        public abstract void InitiateDB();

        public abstract void InitiateUnitType();

        /// <summary>
        /// Returns every value change of each listed parameter within [start, end], with the times
        /// it applied.
        /// </summary>
        public abstract Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetConfigurationByTime(List<ConfigurationParameterBase> paramList, long start, long end);

        /// <summary>
        /// Gets last configuration.
        /// </summary>
        /// <param name="confParamList">Configuration parameter list.</param>
        /// <returns>Last configuration from component database.</returns>
        public abstract Dictionary<ConfigurationParameterBase, BaseValue> GetLastConfiguration(IEnumerable<ConfigurationParameterBase> confParamList);

        /// <summary>
        /// Like GetLastConfiguration, but each entry also carries the time its value was set.
        /// </summary>
        public abstract Dictionary<ConfigurationParameterAndValue, long> GetLastConfigurationAndTime(IEnumerable<ConfigurationParameterBase> confParamList);

        /// <summary>
        /// Tries to receive the last configuration.
        /// </summary>
        /// <param name="confParameter">Configuration parameter.</param>
        /// <param name="value">the last configuration parameter.</param>
        /// <returns>Returns true if receive the last configuration and false in other case.</returns>
        public abstract bool TryGetLastConfiguration<T>(ConfigurationParameterBase confParameter, out T value);

        /// <summary>
        /// Tries to receive the last configuration.
        /// </summary>
        /// <param name="confParameter">Configuration parameter.</param>
        /// <param name="value">the last configuration parameter.</param>
        /// <returns>Returns true if receive the last configuration and false in other case.</returns>
        public abstract bool TryGetLastConfiguration<T>(StandardConfigurationEnum confParameter, out T value);

        /// <summary>
        /// Returns each parameter's value history up to endTimestamp.
        /// </summary>
        public abstract Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetAllConfigurationUntillTimeStamp(long endTimestamp);

        /// <summary>
        /// Resolves configurations that are computed rather than stored. The sessionID is there for
        /// lookups that depend on the caller.
        /// </summary>
        public abstract bool TryGetSpecialConfiguration(StandardConfiguration config, Guid? sessionID, out ConfigurationParameterAndValue value, long startTime = 0, long endTime = 0);

        public abstract List<ConfigurationValueAndTimes<BaseValue>> GetMasterComponentsByTime(long startTime, long endTime);

        /// <summary>
        /// Gets All Last Compliances.
        /// </summary>
        /// <returns>list of All Last Compliances</returns>
        public abstract Dictionary<ComplianceAndMeasurePoint, PQZDateTime> GetAllLastCompliances();

        /// <summary>
        /// Returns the latest compliance for one measure point, identified by source, feeder and
        /// network.
        /// </summary>
        public abstract string GetLastComplianceInMsrPoint(string complianceName, uint source, uint feeder, uint network);

        /// <summary>
        /// Gets list of all compliance XMLs that exists in DB.
        /// </summary>
        /// <returns>list of compliance XMLs.</returns>
        public abstract List<string> GetLastComplianceInAllMsrPoint();

        /// <summary>
        /// Returns the newest compliance strings that fall in the tick range for the given
        /// compliance and measure-point pairs.
        /// </summary>
        public abstract List<string> GetLastRelevantComplianceInTimeRange(long startTimeTicks, long endTimeTicks, List<ComplianceAndMeasurePoint> complianceAndMeasurePointList);

        /// <summary>
        /// Gets the compliance, if exists, in exact time range.
        /// </summary>
        /// <param name="complianceName">Name of the compliance.</param>
        /// <param name="startTime">start time of time range.</param>
        /// <param name="endTime">end time of time range.</param>
        /// <param name="source">The source.</param>
        /// <param name="network">The network.</param>
        /// <param name="feeder">The feeder.</param>
        /// <param name="complianceSummaryXML">The compliance summary XML.</param>
        /// <returns>Returns if compliance in exact time range exists in this component.</returns>
        public abstract bool TryGetComplianceInExactTimeRangeInMeasurePoint(string complianceName, long startTime, long endTime, uint source, uint network, uint feeder, out byte[] complianceSummaryXML);

        /// <summary>
        /// Gets the compliance in time range.
        /// </summary>
        /// <param name="complianceType">Type of the compliance.</param>
        /// <param name="startTimeTicks">The start time ticks.</param>
        /// <param name="endTimeTicks">The end time ticks.</param>
        /// <param name="sourceID">Measure point source id.</param>
        /// <param name="networkID">Measure point network id.</param>
        /// <param name="feederID">Measure point feeder id.</param>
        /// <param name="isOnlyPartialSummary">if set to <c>true</c> [is only partial summary].</param>
        /// <param name="partialSummaryXML">XML of chapter summary.</param>
        /// <param name="fullSummaryXML">XML of full summary.</param>
        public abstract void GetComplianceSummaryAtMsrPointInTimeRange(string complianceType, long startTimeTicks, long endTimeTicks, uint sourceID, uint networkID, uint feederID, bool isOnlyPartialSummary, out List<string> partialSummaryXML, out List<string> fullSummaryXML);

        /// <summary>
        /// get the compliance Data Percentag.
        /// </summary>
        /// <param name="compliancePrmStartTimeTicks">the actual start time.</param>
        /// <param name="compliancePrmEndTimeTicks">the actual end time.</param>
        /// <returns>Relevant data  Availability of this compliancec.</returns>
        public abstract double GetDataAvalilablePercentage(long compliancePrmStartTimeTicks, long compliancePrmEndTimeTicks);

        /// <summary>
        /// Returns the measure points whose compliance data was updated most recently.
        /// </summary>
        public abstract List<ComplianceMsrPointData> GetMostUpdatedMeasurementPoints();

        /// <summary>
        /// Deletes compliance records in the tick range, with the same overlap handling as the
        /// event and history removals.
        /// </summary>
        public abstract void RemoveComplianceInTimeRange(long startTimeTicks, long endTimeTicks, List<string> complianceStringContainer, bool isDeleteOverlapCompliance);

        #region Binary data

        /// <summary>
        /// Reads binary channel data for the requested parameter ids. The out lists give the time
        /// ranges found, and minStartTime and maxEndTime give their outer bounds.
        /// </summary>
        public abstract Dictionary<uint, List<ChannelDataBase>> GetBinaryData(long startTime, long endTime, List<uint> parameters, out List<long> startTimeList, out List<long> endTimeList, out long minStartTime, out long maxEndTime);

        /// <summary>
        /// Gets the supported parameters in a specific time range.
        /// </summary>
        /// <param name="startTime">start time of time range.</param>
        /// <param name="endTime">end time of time range.</param>
        /// <param name="standardParameters">standard parameters.</param>
        /// <param name="customParameters">custom parameters.</param>
        /// <param name="networkToFeederXMLMapping">network-to-feeder Mapping XML.</param>
        public abstract void GetAllSupportedParameters(long startTime, long endTime, out HashSet<string> standardParameters, out string customParameters, out string networkToFeederXMLMapping);

        /// <summary>
        /// Gets all instant electrical parameters.
        /// </summary>
        /// <param name="isRealTimeOperation">If True, gets only the parameters supposed to be fetched in real-time. If False (default), gets all instant parameters.</param>
        /// <param name="standardParameters">standard parameters.</param>
        /// <param name="customParameters">custom parameters.</param>
        public abstract void GetAllInstantElectricalParameters(bool isRealTimeOperation, out HashSet<string> standardParameters, out string customParameters, out string networkToFeederXMLMapping);

        /// <summary>
        /// Returns the channels of the feeder's Vdc configuration in the range, each with its start
        /// and end time.
        /// </summary>
        public abstract void GetChannelsOfVdc(uint feederID, long startTime, long endTime, out List<IDAndStartEndTimes> result);

        /// <summary>
        /// Lists the standard and custom parameters that have stored data.
        /// </summary>
        public abstract void GetAllMeasurementParametersThatHaveData(out List<string> standardParameters, out string customParameters);

        /// <summary>
        /// Determines whether if time threshold in range is in binary tables using file that processed already.
        /// </summary>
        /// <param name="startTime">Start time to check.</param>
        /// <param name="endTime">End time to check.</param>
        /// <param name="threshold">threshold.</param>
        /// <param name="isExistData">return if data is exist in DB.</param>
        /// <returns>Returns if time range period is in binary tables.</returns>
        public abstract bool IsEnoughBinaryData(long startTime, long endTime, double threshold, out bool isExistData);

        /// <summary>
        /// Returns how much of the range is covered by data, as a percentage.
        /// </summary>
        public abstract double GetDataPercentageTimeRange(long startTime, long endTime);

        /// <summary>
        /// Get the Data Avilability In Time Range in PQZDateTime
        /// </summary>
        /// <param name="startTime">start time to check</param>
        /// <param name="endTime">end time to check.</param>
        /// <returns>return the data Percentage as double ,if it's fail return -1.</returns>
        public abstract double GetDataAvilabiltyInTimeRange(long startTime, long endTime);

        /// <summary>
        /// Expected to set _historyStartTime and _historyEndTime. The InsertHistoricalData
        /// overloads and GetHistoricalStartTime and GetHistoricalEndTime read .Value right after
        /// calling it.
        /// </summary>
        public abstract void CalculateHistoryTimes();

        /// <summary>
        /// Returns, per parameter, the sync intervals stored for it.
        /// </summary>
        public abstract Dictionary<MeasurementParameterBase, List<SyncInterval>> GetIntervalListForParamList(List<MeasurementParameterBase> paramList);

        /// <summary>
        /// Returns, per parameter, its calculation bases and the intervals stored for each.
        /// </summary>
        public abstract Dictionary<MeasurementParameterBase, Dictionary<CalculationBase, HashSet<SyncInterval>>> GetBaseListForParamList(List<MeasurementParameterBase> paramList);

        /// <summary>
        /// Tells whether the group appears in the historical parameter mapping.
        /// </summary>
        public abstract bool IsGroupExistsInHistoricalMapping(Group group);

        /// <summary>
        /// Public entry point for recalculation. It takes the same arguments that
        /// DoRecalculateDataForResolution1 expects.
        /// </summary>
        public abstract void RecalculateDataForResolution1(long startTime, long endTime, bool isResolution1Recalc, bool isEventRecalc, bool isComplianceRecalc, ConfigurationParameterAndValueContainer operationConfiguration);

        /// <summary>
        /// Supplies the overlap ranges DoRecalculateDataForResolution1 uses when
        /// CLIENT_DATA_CHECK_DATA_FLAG_ON_FETCH is off.
        /// </summary>
        protected abstract void GetSyncedOverlapedTimeForResolution1(long startTime, long endTime, out List<long> overlapStartTimeList, out List<long> overlapEndTimeList);

        /// <summary>
        /// Returns the share of the requested range that has parameter data.
        /// </summary>
        public abstract double GetPrmDataPercentage(PQZDateTime reqStartTime, PQZDateTime reqEndTime);

        #endregion Binary data

        /// <summary>
        /// Removes the component's storage, given its database folder.
        /// </summary>
        public abstract void DeleteComponent(string dbFolder);

        /// <summary>
        /// Recomputes the time bounds of the binary data that GetBinaryDataStartTime and
        /// GetBinaryDataEndTime return.
        /// </summary>
        public abstract void CalculateBinaryTimes();

        /// <summary>
        /// Null when no binary data start time is known.
        /// </summary>
        public abstract PQZDateTime? GetBinaryDataStartTime();

        public abstract PQZDateTime? GetBinaryDataEndTime();

        #endregion  abstract methods  

        /// <summary>
        /// Start at PQZDateTime.MinValue, meaning not yet set.
        /// </summary>
        public PQZDateTime LastTimeCalcCompliance { get; set; } = PQZDateTime.MinValue;
        public PQZDateTime DataTimeFromPushedFile { get; set; } = PQZDateTime.MinValue;
        public PQZDateTime EndTimeForEventCalcFastPushMode { get; set; } = PQZDateTime.MinValue;
        protected object _setConfigurationLock = new object();

        /// <summary>
        /// The DAL passed in is the component's only storage path; nearly every method below
        /// forwards to it.
        /// </summary>
        public FENROBEXLocalComponent(Guid guid, string unitType, FENROBEXLocalComponentDAL dal)
            : base(guid)
        {
            UnitType = unitType;
            _historyPerformance = new FENROBEX.Server.Managers.HistoryCalc.HistoryCalcPerformance();
            _isVoltageLevelNeeded = true;
            _DAL = dal;
            IsNewInTimeCalcRecordExist = false;
            _componentStatus = ComponentStatus.Started;
            IsComponentCalcHistorical = false;
            IsCalcComplianceOnData = false;
            // Progress starts at 100. GetHistoricalDataCalculationProgress reports 100 unless
            // historical processing is enabled.
            CalculateHistoricalDataProgress = 100;
            // PQZTimeSpan.MaxValue marks the real-time GMT offset as not yet known.
            LastGMTOffsetOnRealTime = PQZTimeSpan.MaxValue;
            IsInsertingDataToDB = false;
            // ManualResetEventSlim's parameterless constructor creates the event unsignaled.
            InsertDBResetEvent = new ManualResetEventSlim();
            IDToCalculationDataInMsrPointMap = new Dictionary<uint, Dictionary<MeasurePoint, CalculationEventDetails>>();
            IsShowSummaryWhenBinaryExists = false;
            // Left null so the first read of ParameterToFetchType builds the map from the DAL.
            _parameterToFetchType = null;

            // The twelve handles are looked up once from the standard mapping and added to one
            // list. GetPTAndCTAndVtoIRatio then needs a single configuration fetch, and it reads
            // the results back with these same handle objects as keys.
            _configurationForPostCalculations = new List<ConfigurationParameterBase>();
            _std_res_pt_pri = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_RES_PT_PRI);
            _std_res_pt_sec = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_RES_PT_SEC);
            _std_res_ct_pri = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_RES_CT_PRI);
            _std_res_ct_sec = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_RES_CT_SEC);
            _std_res_ct_n_pri = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_RES_CT_N_PRI);
            _std_res_ct_n_sec = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_RES_CT_N_SEC);
            _std_res_pt_n_pri = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_RES_PT_N_PRI);
            _std_res_pt_n_sec = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_RES_PT_N_SEC);
            _std_res_ratio_v = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_RES_RATIO_V);
            _std_res_ratio_i = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_RES_RATIO_I);
            _std_res_ratio_n_v = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_RES_RATIO_N_V);
            _std_res_ratio_n_i = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_RES_RATIO_N_I);
            _configurationForPostCalculations.Add(_std_res_pt_pri);
            _configurationForPostCalculations.Add(_std_res_pt_sec);
            _configurationForPostCalculations.Add(_std_res_ct_pri);
            _configurationForPostCalculations.Add(_std_res_ct_sec);
            _configurationForPostCalculations.Add(_std_res_ct_n_pri);
            _configurationForPostCalculations.Add(_std_res_ct_n_sec);
            _configurationForPostCalculations.Add(_std_res_pt_n_pri);
            _configurationForPostCalculations.Add(_std_res_pt_n_sec);
            _configurationForPostCalculations.Add(_std_res_ratio_v);
            _configurationForPostCalculations.Add(_std_res_ratio_i);
            _configurationForPostCalculations.Add(_std_res_ratio_n_v);
            _configurationForPostCalculations.Add(_std_res_ratio_n_i);

        }

        public FENROBEXLocalComponentDAL DAL
        {
            get
            {
                // Exposes the same DAL instance the component uses, so callers share its
                // connection and state.
                return _DAL;
            }
        }

        public string RootFolder { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is inner brand.
        /// </summary>
        /// <value>
        /// <c>True</c> if this instance is inner brand; otherwise, <c>false</c>.
        /// </value>
        public bool IsInnerBrand { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is investigation.
        /// </summary>
        /// <value>
        /// <c>True</c> if this instance is investigation; otherwise, <c>false</c>.
        /// </value>
        public bool IsInvestigation { get; protected set; }

        /// <summary>
        /// Set by the constructor. GetComponentTreeIcon and GetComponentMapIcon use it to choose
        /// icons.
        /// </summary>
        public string UnitType { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether [is new in time calc records exist].
        /// Is new in time calc records exist is true if and only if system fetch new history data in real time.
        /// </summary>
        public bool IsNewInTimeCalcRecordExist { get; set; }

        public bool IsShowSummaryWhenBinaryExists { get; set; } //false if there are summarys values and binary files.

        /// <summary>
        /// Determine if measure point is in BlackList, if yes no calculations are done and we are shutdown.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is in black list; otherwise, <c>false</c>.
        /// </value>
        public override bool IsInBlackList
        {
            // Reading this property can write configuration. When FENROBEX_CONFIG_IS_BLACK_LIST is
            // missing, false is stored with the current time, so later reads find a value.
            get
            {
                bool isInBlackList;

                if (TryGetLastConfiguration(StandardConfigurationEnum.FENROBEX_CONFIG_IS_BLACK_LIST, out isInBlackList))
                {
                    return isInBlackList;
                }
                else
                {
                    SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.FENROBEX_CONFIG_IS_BLACK_LIST, new FENROBEXValue<bool>(false, FENROBEXType.Bool), null), PQZDateTime.NowTelroLor, "");
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the history performance w. Getting percentage per hour of work.
        /// </summary>
        public HistoryCalcPerformance HistoryPerformance
        {
            get
            {
                return _historyPerformance;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is need not to update delete status.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this instance is need to update delete status; otherwise, <c>false</c>.
        /// </value>
        public bool IsNeedNotToUpdateDeleteStatus { get; set; }

        /// <summary>
        /// if we start to delete the data from the tables
        /// this bool will be true.
        /// </summary>
        public bool IsInDeleteDataStatus { get; set; }

        public string ConnectionString
        {
            // Read from the DAL on each access; nothing is cached here.
            get { return _DAL.ConnectionString; }
        }

        public ComponentStatus CompStatus
        {
            get
            {
                return _componentStatus;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [need to stop fetch].
        /// </summary>
        public bool IsNeedToStopHistoricalDataFetch { get; set; }

        public int LastHistoricalGroupNum { get; set; }

        /// <summary>
        /// Gives derived code the separator used between start and end ticks in refetch
        /// configuration text.
        /// </summary>
        public string TimeRangeSeperatorForRefetch
        {
            get { return TIME_RANGE_SEPERATOR_FOR_REFETCH; }
        }

        /// <summary>
        /// Gives derived code the separator used between the time range and the value list in
        /// calculation-record configuration text.
        /// </summary>
        public string SeperatorBetweenTimeRangeAndConfForRefetch
        {
            get { return SEPERATOR_BETWEEN_TIME_RANGE_AND_CONF_FOR_REFETCH; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is component calc historical.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this instance is component calc historical; otherwise, <c>false</c>.
        /// </value>
        public bool IsComponentCalcHistorical { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is calc compliance on fetch historical data.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this instance is calc compliance on fetch historical data; otherwise, <c>false</c>.
        /// </value>
        public bool IsCalcComplianceOnData { get; set; }

        public CalculationStateEnum CalculationState { get; set; }

        /// <summary>
        /// False when FENROBEX_CONFIG_FETCHING_HISTORICAL_DATA_ENABLED is not set.
        /// GetHistoricalDataCalculationProgress uses it to decide whether to report real progress.
        /// </summary>
        public bool IsComponentHistoricalProcessEnable
        {
            get
            {
                bool isUse;

                if (!TryGetLastConfiguration(StandardConfigurationEnum.FENROBEX_CONFIG_FETCHING_HISTORICAL_DATA_ENABLED, out isUse))
                {
                    isUse = false;
                }

                return isUse;
            }
        }

        /// <summary>
        /// False when FENROBEX_CONFIG_BINARY_DATA_FETCH_ENABLED is not set.
        /// </summary>
        public bool IsComponentEnableFetchData
        {
            get
            {
                bool isUse;

                if (!TryGetLastConfiguration(StandardConfigurationEnum.FENROBEX_CONFIG_BINARY_DATA_FETCH_ENABLED, out isUse))
                {
                    isUse = false;
                }

                return isUse;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is historical progress Data.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this instance is Calculate Historical Data Progress; otherwise, <c>false</c>.
        /// </value>
        public float CalculateHistoricalDataProgress { get; set; }

        /// <summary>
        /// The base version returns false; derived classes that process files override it.
        /// </summary>
        public virtual bool IsComponentFileProcessEnable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is component processing file.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this instance is component processing file; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsComponentProcessingFile
        {
            // The base version returns false and its setter discards the value, so setting it here
            // has no effect unless a derived class overrides it.
            get
            {
                return false;
            }

            set
            {
            }
        }

        /// <summary>
        /// False when FENROBEX_CONFIG_USE_COMPONENT_FILES_PROCESSING_ING is not set.
        /// </summary>
        public bool IsCalculateHistoricalWhileProcessinFiles
        {
            get
            {
                bool isCalculateWhileProcessingFile;
                if (!TryGetLastConfiguration(StandardConfigurationEnum.FENROBEX_CONFIG_USE_COMPONENT_FILES_PROCESSING_ING, out isCalculateWhileProcessingFile))
                {
                    isCalculateWhileProcessingFile = false;
                }

                return isCalculateWhileProcessingFile;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is inserting data to DB.
        /// </summary>
        public bool IsInsertingDataToDB { get; set; }

        /// <summary>
        /// Gets or sets the number of records at resolution 1 in the history calc table;
        /// </summary>
        public long NumOfRecalcRecordsInLastCheck { get; set; }

        /// <summary>
        /// Gets or sets the last time that we check the NumOfRecalcRecordsInLastCheck.
        /// </summary>
        public PQZDateTime LastTimeCheckForNumOfRecalcRecords { get; set; }

        /// <summary>
        /// Gets the manual reset event that indicates if inserting DB finished.
        /// </summary>
        public ManualResetEventSlim InsertDBResetEvent { get; private set; }

        /// <summary>
        /// dictionary of compliance to lastupdatetime of compliance test
        /// we sav it in order to vheck if new High resolution data insertd since last check
        /// sometimes (like when test is HarmonicFlickerChange test we need to check average - grouping during the test)=. (for example - we want to know flicker 10min of 
        /// after the test ends - when we do the check of complaince.
        /// </summary>
        public Dictionary<ComplianceAndMeasurePoint, PQZDateTime> ComplianceToLastTimeComplianceTest { get; set; }

        /// <summary>
        /// Gets or sets last TimeSpan between GMT and OS_time on realtimeOperation.
        /// We save it because it requested by HyperView on realtime, and every run on history files no need to recalculate this value.
        /// </summary>
        public PQZTimeSpan LastGMTOffsetOnRealTime { get; set; }

        /// <summary>
        /// Nested map from id to measure point to calculation event details. It starts empty in the
        /// constructor.
        /// </summary>
        public Dictionary<uint, Dictionary<MeasurePoint, CalculationEventDetails>> IDToCalculationDataInMsrPointMap { get; set; }

        public PQZDateTime EarliestEventStartTimeInChunk { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is file was pushed since last fetch historical update].
        /// </summary>
        public bool IsFileWasPushedSinceLastFetchHistoricalUpdate { get; set; }

        /// <summary>
        /// Public method for initialize the unit in DB.
        /// </summary>
        public virtual void Initiate()
        {
            // Resets the calculation state so the history is treated as not yet calculated.
            this.CalculationState = CalculationStateEnum.HistoricalNotCalculated;
            double std_res_value = Double.NaN;
            // NaN marks "no voltage level". It is reset after a failed read so the check below can
            // test one value.
            if (!this.TryGetLastConfiguration(StandardConfigurationEnum.STD_RES_VALUE, out std_res_value))
            {
                std_res_value = Double.NaN;
            }
            // A configured STD_RES_VALUE means the voltage level is already known. SetVoltageLevel
            // writes this same setting when every voltage channel has the same full-wave value.
            if (!Double.IsNaN(std_res_value))
            {
                this._isVoltageLevelNeeded = false;
            }
            // Clears the compliance timing map and both history-time caches. The next history read
            // then calls CalculateHistoryTimes again.
            ComplianceToLastTimeComplianceTest = null;
            _historyStartTime = null;
            _historyEndTime = null;
        }

        public void CleareHistoricalTime()
        {
            // Clears only the cached history bounds; the next InsertHistoricalData or
            // GetHistorical* call recomputes them through CalculateHistoryTimes.
            _historyStartTime = null;
            _historyEndTime = null;
        }

        /// <summary>
        ///  set the component in stop modr- no fetch is allowed
        /// </summary>
        public void SetComponentOnStopMode()
        {
            // After this, ManageFilesInBackupFolder returns false and UpdateRecordForCalculation
            // returns 0.
            _componentStatus = ComponentStatus.Stoped;
        }

        /// <summary>
        /// Manages the files in folder.
        /// </summary>
        /// <param name="backupFolder"> the folder to check.</param>
        /// <param name="newFileSizeInBytes">size of file that we add to folder.</param>
        /// <returns>True if we have capacity to add file; otherwise, False. </returns>
        public bool ManageFilesInBackupFolder(string backupFolder, long newFileSizeInBytes)
        {
            // Checks whether a file of newFileSizeInBytes fits in the backup folder quota,
            // deleting the oldest files if needed. It returns false when the component is not
            // Started or when deleting every file still cannot reach the target size.
            if (CompStatus != ComponentStatus.Started)
            {
                return false;
            }

            // The size estimate changes only when the folder exists. For a missing folder the
            // quota check below runs against the old estimate.
            if (!string.IsNullOrEmpty(backupFolder) && Directory.Exists(backupFolder))
            {
                // Files are summed only once, while the estimate is zero. After that the estimate
                // is kept up to date by adding each new file's size. DirectoryInfo.GetFiles()
                // lists only the top level, so subfolders are not counted.
                if (_backupFolderSizeInBytes == 0)
                {
                    DirectoryInfo di = new DirectoryInfo(backupFolder);
                    FileInfo[] Files = di.GetFiles();

                    long usedSize = 0;
                    foreach (FileInfo file in Files)
                    {
                        usedSize += (long)file.Length;
                    }

                    _backupFolderSizeInBytes = (ulong)usedSize;
                }

                // The new file is added before the quota check, so the check covers the folder as
                // it will be after the file is added.
                _backupFolderSizeInBytes += (ulong)newFileSizeInBytes;
            }

            ulong backupFolderMaxQuota;
            // With no quota configured there is no limit, and the method returns true.
            if (TryGetLastConfiguration(StandardConfigurationEnum.FENROBEX_CONFIG_COMPONENT_BACKUP_FOLDER_QUOTA_MB, out backupFolderMaxQuota))
            {
                ulong usedSizeInByte = _backupFolderSizeInBytes;
                // The quota is in megabytes. For example, 100 becomes 104,857,600 bytes.
                ulong maxSizeInBytes = backupFolderMaxQuota * 1024 * 1024;
                if (maxSizeInBytes < usedSizeInByte)
                {
                    //clear space - delete from the oldest file.
                    if (!string.IsNullOrEmpty(backupFolder) && Directory.Exists(backupFolder))
                    {
                        DirectoryInfo di = new DirectoryInfo(backupFolder);
                        // Sorted newest first by last write time, so files.Last() is the oldest
                        // file.
                        List<FileInfo> files = di.GetFiles().OrderByDescending(x => x.LastWriteTime).ToList();

                        ulong maxSizeTohave = (ulong)(maxSizeInBytes * 0.9); //for not constantly going to such check clear space we delete issues so 10% of the files of max capacity will be removed.
                        // Deletes oldest files until usage is at or below 90 percent of the quota.
                        // For a 100 MB quota that is 94,371,840 bytes. Each deleted file's length
                        // is subtracted from the running total.
                        while (usedSizeInByte > maxSizeTohave)
                        {
                            if (files.Count > 0)
                            {
                                //delete oldestFile
                                FileInfo newFile = files.Last();
                                System.IO.File.Delete(newFile.FullName);
                                usedSizeInByte -= (ulong)newFile.Length;
                                files.Remove(newFile);
                            }
                            else
                            {
                                // No files are left but the total is still above the target. The
                                // estimate is zeroed so the next call measures the folder again,
                                // and the new file is refused.
                                _backupFolderSizeInBytes = 0;
                                return false;
                            }
                        }
                    }

                    //backup folder can be full by interfare from outside.
                    _backupFolderSizeInBytes = usedSizeInByte;
                }
            }

            // Reached when there is no quota, the quota is not exceeded, or trimming brought usage
            // under the target.
            return true;
        }

        #region Events-RelatedMethods

        public override long InsertEvent(EventBase eventBase, bool insertAdditionalData = true)
        {
            // Returns the id the DAL assigns to the stored event.
            return _DAL.InsertEvent(eventBase, insertAdditionalData);
        }

        public override void InsertEventContainer(ref EventsContainer eventsContainer)
        {
            // A large container is split into chunks of at most MAX_NUMBER_OF_EVENTS_TO_INSERT_DB,
            // and each chunk is inserted by a separate DAL call. For example, 2,500 events go
            // through as the containers SplitEventsContainer returns for a chunk size of 1,000.
            if (eventsContainer.Count > MAX_NUMBER_OF_EVENTS_TO_INSERT_DB)
            {
                List<EventsContainer> eventListContainer = eventsContainer.SplitEventsContainer(MAX_NUMBER_OF_EVENTS_TO_INSERT_DB);
                for (int i = 0; i < eventListContainer.Count; i++)
                {
                    EventsContainer epqContainer = eventListContainer[i];
                    // Each chunk is copied into a local before being passed by ref. Any change the
                    // DAL makes to it is not written back to eventsContainer.
                    this._DAL.InsertEventContainer(ref epqContainer);
                }

            }
            else
            {
                // A container at or under the limit is passed by ref, so any change the DAL makes
                // to it reaches the caller.
                this._DAL.InsertEventContainer(ref eventsContainer);
            }
        }

        public override void UpdateEventStatus(long systemID, EventStatusEnum eventStatus)
        {
            _DAL.UpdateEventStatus(systemID, eventStatus);
        }

        public void UpdateToCancelPQEvent(List<uint> confsID)
        {
            // Passes the configuration ids whose PQ events the DAL should cancel.
            _DAL.UpdateToCancelPQEvent(confsID);
        }

        public void UpdateToCancelStartPQEvent(long startTimeInTicks, uint confID, uint feederA, int chA, int chaB, int chC)
        {
            // Cancels the PQ event start at the given time for one configuration, feeder and
            // channel set; all values are passed to the DAL unchanged.
            _DAL.UpdateToCancelStartPQEvent(startTimeInTicks, confID, feederA, chA, chaB, chC);
        }

        public override void UpdateEventMask(long systemID, bool isMasked)
        {
            _DAL.UpdateEventMask(systemID, isMasked);
        }

        public override void UpdateEventMask(List<long> systemIDList, bool isMasked)
        {
            _DAL.UpdateEventMask(systemIDList, isMasked);
        }

        public override void UpdateEventAttachment(long systemID, string attachment)
        {
            _DAL.UpdateEventAttachment(systemID, attachment);
        }

        public override void UpdateEventAdditionalData(long systemID, string additionalData)
        {
            _DAL.UpdateEventAdditionalData(systemID, additionalData);
        }

        public override void UpdateEvent(long systemID, EventStatusEnum eventStatus, string generatedBy, string note, string attachment)
        {
            _DAL.UpdateEvent(systemID, eventStatus, generatedBy, note, attachment);
        }

        public void UpdatePQEvent(List<PQEvent> pqEventCollection)
        {
            _DAL.UpdatePQEvent(pqEventCollection);
        }

        /// <summary>
        /// Removes the events in time range.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="isDeleteSystemEvents">if set to <c>true</c> [is delete system events].</param>
        /// <param name="isDeleteOverlapEvents">New compliance can overlap few compliance records. Pass overlap records inside.</param>
        public void RemoveEventsInTimeRange(long startTime, long endTime, bool isDeleteSystemEvents, bool isDeleteOverlapEvents = false)
        {
            // Calls the DAL's RemoveAllEventsInTimeRange, which can also remove system events when
            // isDeleteSystemEvents is set.
            _DAL.RemoveAllEventsInTimeRange(startTime, endTime, isDeleteSystemEvents, isDeleteOverlapEvents);
        }

        /// <summary>
        /// Removes all pq events in time range. (base on Events_Index)
        /// </summary>
        /// <param name="startTime">The start time (Ticks).</param>
        /// <param name="endTime">The end time (Ticks).</param>
        /// <param name="eventConfigIDList">List of Events ID we want to delete.</param>
        /// <param name="isDeleteOverlapEvents">New compliance can overlap few compliance records. Pass overlap records inside.</param>
        public void RemoveEventsInTimeRange(long startTime, long endTime, List<uint> eventConfigIDList, bool isDeleteOverlapEvents = false)
        {
            // Calls the DAL's PQ-only removal, limited to the listed event configuration ids. Note
            // that the DAL takes the overlap flag before the id list.
            _DAL.RemovePQEventsInTimeRange(startTime, endTime, isDeleteOverlapEvents, eventConfigIDList);
        }

        public void DeletePQEvent(List<PQEvent> pqEventList)
        {
            _DAL.DeletePQEvent(pqEventList);
        }

        public void RemoveAllSingleAggPQEventsInTimeRange()
        {
            // No range is passed even though the name mentions one; the DAL chooses which single
            // aggregated PQ events to remove.
            _DAL.RemoveAllSingleAggPQEventsInTimeRange();
        }

        public void RemoveSystemEventRecordsAboveThreshold(int maxRecordsInTable, int safeMargin)
        {
            // Both limits go to the DAL as given. The DAL decides how safeMargin is applied
            // against maxRecordsInTable.
            _DAL.RemoveSystemEventRecordsAboveThreshold(maxRecordsInTable, safeMargin);
        }

        public void RemoveAllEvents()
        {
            _DAL.RemoveAllEvents();
        }

        #endregion Events-RelatedMethods

        #region Logging
        /// <summary>
        /// Handler signature for the Log event, using the Windows event-log entry types.
        /// </summary>
        public delegate void LogHandler(string message, EventLogEntryType eventType);

        public event LogHandler Log;

        /// <summary>
        /// Raises Log only when at least one handler is subscribed; with none, the message is
        /// dropped.
        /// </summary>
        public void OnLog(string message, EventLogEntryType eventType)
        {
            if (Log != null)
            {
                Log(message, eventType);
            }
        }

        #endregion Logging

        /// <summary>
        /// Sets the configurations by updating to new value.
        /// </summary>
        /// <param name="confAndValues">Configuration list.</param>
        /// <param name="timeStamp">HyperView DateTime.</param>
        /// <param name="isChannelCacheBuilded">is channel cache need to be builded in here.</param>
        /// <param name="isElectricalConfsChanged">is Electrical confs changed.</param>
        /// <returns>Final List of Confs + Values that changed</returns>
        public ConfigurationParameterAndValueContainer SetConfigurationByUpdatingToNewValue(ConfigurationParameterAndValueContainer confAndValues, long timeStamp, out bool isChannelCacheBuilded, out bool isElectricalConfsChanged)
        {
            // Returns the settings that actually changed. The out flags tell the caller whether
            // the channel cache was rebuilt and whether electrical settings changed.
            return _DAL.SetConfigurationByUpdatingToNewValue(confAndValues, timeStamp, out isChannelCacheBuilded, out isElectricalConfsChanged);
        }

        public override ConfigurationParameterAndValueContainer GetAllConfiguration()
        {
            // Builds a new container on each call from the DAL's latest values, so callers can
            // modify it without affecting other callers.
            ConfigurationParameterAndValueContainer allConfs = new ConfigurationParameterAndValueContainer();
            allConfs.AddRange(_DAL.GetAllLastConfiguration());
            return allConfs;
        }

        /// <summary>
        /// Gets the CT and PT ratios.
        /// </summary>
        /// <param name="isNeedToMultWithPT">if set to <c>true</c> [is need to mult with PrimaryVoltageFull].</param>
        /// <param name="isNeedToMultWithCT">if set to <c>true</c> [is need to mult with PrimaryCurrentFull].</param>
        /// <param name="isNeedToMultWithPTN">if set to <c>true</c> [is need to mult with PrimaryVoltageFullN].</param>
        /// <param name="isNeedToMultWithCTN">if set to <c>true</c> [is need to mult with PrimaryCurrentFullN].</param>
        /// <param name="isValidCTPT">if set to <c>true</c> [is Valid CT and PT for ratio].</param>
        /// <param name="isValidCTPTN">if set to <c>true</c> [is Valid CTN and PTN for ratio].</param>
        /// <param name="isValidVtoI">if set to <c>true</c> [is Valid VtoI for ratio].</param>
        /// <param name="isValidVtoIN">if set to <c>true</c> [is Valid VtoIN for ratio].</param>
        /// <param name="ptRatio">The ptRatio.</param>
        /// <param name="ctRatio">The ctRatio.</param>
        /// <param name="ptNRatio">The ptNRatio.</param>
        /// <param name="ctNRatio">The ctNRatio</param>
        /// <param name="ctPtRatio">The ctPtRatio</param>
        /// <param name="ctPtNRatio">The ctPtNRatio</param>
        /// <param name="VtoIRatio">The VtoIRatio</param>
        /// <param name="VtoIRatioN">The VtoIRatioN</param>
        public void GetPTAndCTAndVtoIRatio(out bool isNeedToMultWithPT, out bool isNeedToMultWithCT, out bool isNeedToMultWithPTN, out bool isNeedToMultWithCTN,
                                           out bool isValidCTPT, out bool isValidCTPTN, out bool isValidVtoI, out bool isValidVtoIN,
                                           out double ptRatio, out double ctRatio, out double ptNRatio, out double ctNRatio, out double ctPtRatio, out double ctPtNRatio,
                                           out double VtoIRatio, out double VtoIRatioN)
        {
            // Fetches all twelve ratio settings in one call. A setting that is missing or not
            // stored as FENROBEXValue<double> leaves the matching ratio at 1.
            Dictionary<ConfigurationParameterBase, BaseValue> confDict = GetLastConfiguration(_configurationForPostCalculations);

            BaseValue pt_pri = null;
            BaseValue pt_sec = null;
            BaseValue ct_pri = null;
            BaseValue ct_sec = null;
            BaseValue ctn_pri = null;
            BaseValue ctn_sec = null;
            BaseValue ptn_pri = null;
            BaseValue ptn_sec = null;
            BaseValue ratio_v = null;
            BaseValue ratio_i = null;
            BaseValue ratio_n_v = null;
            BaseValue ratio_n_i = null;

            confDict.TryGetValue(_std_res_pt_pri, out pt_pri);
            confDict.TryGetValue(_std_res_pt_sec, out pt_sec);
            confDict.TryGetValue(_std_res_ct_pri, out ct_pri);
            confDict.TryGetValue(_std_res_ct_sec, out ct_sec);
            confDict.TryGetValue(_std_res_ct_n_pri, out ctn_pri);
            confDict.TryGetValue(_std_res_ct_n_sec, out ctn_sec);
            confDict.TryGetValue(_std_res_pt_n_pri, out ptn_pri);
            confDict.TryGetValue(_std_res_pt_n_sec, out ptn_sec);
            confDict.TryGetValue(_std_res_ratio_v, out ratio_v);
            confDict.TryGetValue(_std_res_ratio_i, out ratio_i);
            confDict.TryGetValue(_std_res_ratio_n_v, out ratio_n_v);
            confDict.TryGetValue(_std_res_ratio_n_i, out ratio_n_i);

            // All flags start false and all ratios start at 1, so a component with no ratio
            // settings leaves values unscaled.
            isNeedToMultWithPT = false;
            isNeedToMultWithCT = false;
            isNeedToMultWithPTN = false;
            isNeedToMultWithCTN = false;
            isValidCTPT = false;
            isValidCTPTN = false;
            isValidVtoI = false;
            isValidVtoIN = false;

            ptRatio = 1;
            ctRatio = 1;
            ptNRatio = 1;
            ctNRatio = 1;
            ctPtRatio = 1;
            ctPtNRatio = 1;

            VtoIRatio = 1;
            VtoIRatioN = 1;

            // Each transformer ratio is primary divided by secondary. For example, PT 11,000 over
            // 110 gives ptRatio 100, and CT 400 over 5 gives ctRatio 80.
            if (pt_pri != null && pt_sec != null)
            {
                FENROBEXValue<double> pt_pri_doubleVal = pt_pri as FENROBEXValue<double>;
                FENROBEXValue<double> pt_sec_doubleVal = pt_sec as FENROBEXValue<double>;

                if (pt_pri_doubleVal != null && pt_sec_doubleVal != null)
                {
                    ptRatio = pt_pri_doubleVal.Value / pt_sec_doubleVal.Value;
                }
            }

            if (ct_pri != null && ct_sec != null)
            {
                FENROBEXValue<double> ct_pri_doubleVal = ct_pri as FENROBEXValue<double>;
                FENROBEXValue<double> ct_sec_doubleVal = ct_sec as FENROBEXValue<double>;
                if (ct_pri_doubleVal != null && ct_sec_doubleVal != null)
                {
                    ctRatio = ct_pri_doubleVal.Value / ct_sec_doubleVal.Value;
                }
            }

            if (ctn_pri != null && ctn_sec != null)
            {
                FENROBEXValue<double> ctn_pri_doubleVal = ctn_pri as FENROBEXValue<double>;
                FENROBEXValue<double> ctn_sec_doubleVal = ctn_sec as FENROBEXValue<double>;
                if (ctn_pri_doubleVal != null && ctn_sec_doubleVal != null)
                {
                    ctNRatio = ctn_pri_doubleVal.Value / ctn_sec_doubleVal.Value;
                }
            }

            if (ptn_pri != null && ptn_sec != null)
            {
                FENROBEXValue<double> ptn_pri_doubleVal = ptn_pri as FENROBEXValue<double>;
                FENROBEXValue<double> ptn_sec_doubleVal = ptn_sec as FENROBEXValue<double>;
                if (ptn_pri_doubleVal != null && ptn_sec_doubleVal != null)
                {
                    ptNRatio = ptn_pri_doubleVal.Value / ptn_sec_doubleVal.Value;
                }
            }

            // The PT, CT and neutral PT flags report whether their ratio differs from 1.
            if (ptRatio != 1)
            {
                isNeedToMultWithPT = true;
            }

            if (ctRatio != 1)
            {
                isNeedToMultWithCT = true;
            }

            if (ptNRatio != 1)
            {
                isNeedToMultWithPTN = true;
            }

            // The neutral CT flag is compared with the phase CT ratio rather than with 1. With
            // both ratios at 80 it stays false; with 80 and 40 it becomes true.
            if (ctNRatio != ctRatio)
            {
                isNeedToMultWithCTN = true;
            }

            // Combined ratio used for power-like groups. Using the example above, 100 × 80 =
            // 8,000, which sets isValidCTPT. Reciprocal ratios such as 0.5 and 2 multiply to 1 and
            // leave it false.
            ctPtRatio = ptRatio * ctRatio;
            if (ctPtRatio != 1)
            {
                isValidCTPT = true;
            }

            // Neutral combined ratio, built the same way from the neutral PT and CT ratios.
            ctPtNRatio = ptNRatio * ctNRatio;
            if (ctPtNRatio != 1)
            {
                isValidCTPTN = true;
            }

            // The V-to-I ratio is the current setting divided by the voltage setting. For example,
            // ratio_i 10 and ratio_v 5 give 2. It is set only when both settings exist.
            if (ratio_v != null && ratio_i != null)
            {
                FENROBEXValue<double> ratioV = ratio_v as FENROBEXValue<double>;
                FENROBEXValue<double> ratioI = ratio_i as FENROBEXValue<double>;
                VtoIRatio = ratioI.Value / ratioV.Value;
                isValidVtoI = VtoIRatio != 1;
            }

            if (ratio_n_v != null && ratio_n_i != null)
            {
                FENROBEXValue<double> ratio_n_v_val = ratio_n_v as FENROBEXValue<double>;
                FENROBEXValue<double> ratio_n_i_val = ratio_n_i as FENROBEXValue<double>;
                // Neutral V-to-I ratio, built the same way from the neutral settings.
                VtoIRatioN = ratio_n_i_val.Value / ratio_n_v_val.Value;
                isValidVtoIN = (VtoIRatioN != 1);
            }
        }

        /// <summary>
        /// Gets the Ratio of PTAndCT multipled with data according to group.
        /// </summary>
        /// <param name="isNeedToMultWithPT">if set to <c>true</c> [is need to mult with PrimaryVoltageFull].</param>
        /// <param name="isNeedToMultWithCT">if set to <c>true</c> [is need to mult with PrimaryCurrentFull].</param>
        /// <param name="isNeedToMultWithPTN">if set to <c>true</c> [is need to mult with PrimaryVoltageFullN].</param>
        /// <param name="isNeedToMultWithCTN">if set to <c>true</c> [is need to mult with PrimaryCurrentFullN].</param>
        /// <returns>retuns true need to use ratio otherwise false</returns>
        public bool GetRatioOfPTCTToMultDataAccordingToGroup(Group group, PhaseMeasurementEnum phase, bool isValidPT, bool isValidCT, bool isValidPTN, bool isValidCTN, bool isValidPTAndCT, bool isValidPTAndCTN, bool isValidVtoI, bool isValidVtoIN, double ptRatio,
            double ctRatio, double ptRatioN, double ctRatioN, double ptctRatio, double ptctRatioN, double VtoIRatio, double VtoIRatioN, out double ratioToMult)
        {
            // Picks the factor that converts a stored value of this group and phase. The flags and
            // ratios have the same shape as the outputs of GetPTAndCTAndVtoIRatio. ratioToMult
            // stays 1 on every false path.
            ratioToMult = 1;
            // Groups fall into four branches: current-like groups scaled by CT or PT, current
            // impedance, voltage and power groups scaled by combined ratios, and everything else,
            // which is left unscaled.
            switch (group)
            {
                case Group.CURRENT_AGG:
                case Group.CURRENT_FUND:
                case Group.CURRENT_INSTANT:
                case Group.CURRENT_MIN:
                case Group.Q_SET:
                case Group.CURRENT_OVER_100_FUND:
                case Group.CURRENT_OVER_100_MIN:
                case Group.CURRENT_OVER_100_MAX:
                case Group.CURRENT_OVER_100_HARM:
                case Group.CURRENT_OVER_100_INTER:
                case Group.VOLTAGE_AV:
                case Group.CURRENT_OVER_100_SUB:
                case Group.NORMAL_IEC_TEST_CURRENT:
                case Group.VOLTAGE_AV_MIN:
                case Group.VOLTAGE_AV_MAX:
                case Group.CURRENT_HARM_PQZ:
                case Group.I_AMP_HARM_GROUP:
                case Group.CTD:
                case Group.X_CTD:
                case Group.TRANSIENT_ITHD:
                case Group.WAVE_SHAPE_IX:
                case Group.CURRENT_INSTANT_L:
                case Group.MULTI_Q_SET:
                    // A phase of Inapplicable cannot be scaled in this branch, so the method
                    // returns false with a ratio of 1.
                    if (phase != PhaseMeasurementEnum.Inapplicable)
                    {
                        TagConfigEnum phaseTag = TagPhaseUtils.ConvertPhaseToTag(phase);
                        // A phase whose tag is a current tag, or phase R, takes the CT path. Any
                        // other phase, including voltage phases of the VOLTAGE_AV groups in this
                        // list, takes the PT path below.
                        if (TagPhaseUtils.IsTagOfCurrentType(phaseTag) || phase == PhaseMeasurementEnum.R)
                        {
                            // The neutral current uses its own CT ratio when that ratio is flagged
                            // as different, and the phase CT ratio otherwise.
                            if (phaseTag == TagConfigEnum.CURRENT_N)
                            {
                                if (isValidCTN)
                                {
                                    ratioToMult = ctRatioN;
                                }
                                else
                                {
                                    ratioToMult = ctRatio;
                                }

                                // The neutral V-to-I factor is multiplied in without checking
                                // isValidVtoIN. When that ratio is 1 the value is unchanged.
                                ratioToMult *= VtoIRatioN;
                            }
                            else
                            {
                                // Phase currents use ctRatio, and the V-to-I factor only when
                                // flagged. For example, ctRatio 80 with VtoIRatio 2 flagged gives
                                // 160; unflagged gives 80.
                                ratioToMult = ctRatio;

                                if (isValidVtoI)
                                {
                                    ratioToMult *= VtoIRatio;
                                }
                            }

                            // Returns true even when the selected ratio is 1.
                            return true;
                        }
                        else if (phaseTag == TagConfigEnum.VOLTAGE_N && isValidPTN)
                        {
                            // A neutral voltage with a flagged neutral PT ratio uses that ratio;
                            // every other voltage phase uses ptRatio.
                            ratioToMult = ptRatioN;
                        }
                        else
                        {
                            ratioToMult = ptRatio;
                        }

                        // As in the current path, true is returned for any applicable phase
                        // whatever the ratio's value.
                        return true;
                    }

                    return false;

                // Current impedance starts from 1 and multiplies in only the flagged factors. It
                // returns true only if at least one factor was applied.
                case Group.CURRENT_IMPEDANCE:
                    {
                        bool multSet = false;
                        // For the neutral, the neutral CT ratio is preferred over the phase CT
                        // ratio, and the neutral V-to-I ratio over the phase one. For example,
                        // with CTN unflagged, CT 80 flagged, VtoIN 2 flagged: 1 × 80 × 2 = 160.
                        if (TagPhaseUtils.ConvertPhaseToTag(phase) == TagConfigEnum.CURRENT_N)
                        {
                            if (isValidCTN)
                            {
                                ratioToMult *= ctRatioN;
                                multSet = true;
                            }
                            else if (isValidCT)
                            {
                                ratioToMult *= ctRatio;
                                multSet = true;
                            }

                            if (isValidVtoIN)
                            {
                                ratioToMult *= VtoIRatioN;
                                multSet = true;
                            }
                            else if (isValidVtoI)
                            {
                                ratioToMult *= VtoIRatio;
                                multSet = true;
                            }
                        }
                        else
                        {
                            // Non-neutral phases use only the phase CT ratio and the phase V-to-I
                            // ratio.
                            if (isValidCT)
                            {
                                ratioToMult *= ctRatio;
                                multSet = true;
                            }

                            if (isValidVtoI)
                            {
                                ratioToMult *= VtoIRatio;
                                multSet = true;
                            }
                        }

                        return multSet;
                    }

                // Voltage, flicker, transient and power groups are scaled by the combined PT×CT
                // ratio and the V-to-I ratio rather than by PT alone.
                case Group.VOLTAGE_AV_HARM:
                case Group.VOLTAGE_AV_INTER:
                case Group.VOLTAGE_AV_SUB:
                case Group.VOLTAGE_AV_ABOVE_1000:
                case Group.VOLTAGE_BASE_PERCENT_15SEC_AND_1MIN:
                case Group.VOLTAGE_BASE_PERCENT_182_CYCLE:
                case Group.VOLTAGE_BASE_PERCENT_10MIN:
                case Group.VOLTAGE_BASE_PERCENT_10MIN_INVERSE:
                case Group.FLICKER:
                case Group.FLUCUATION_MIN:
                case Group.FLUCUATION_MAX:
                case Group.ST_RST_RATE_OF_VOLTAGE_CHANG:
                case Group.STEADY_STATE_VOLTAGE_RATE_CHANG:
                case Group.TRANSIENT_VOLTAGE_VRMS_X:
                case Group.TRANSIENT_VOLTAGE_U10MS:
                case Group.TRANSIENT_VOLTAGE_DENT_TIME:
                case Group.TRANSIENT_SURGE:
                case Group.STD_EN_50160_MAINS_SIGNALLING_MAX:
                case Group.STD_EN_50160_MAINS_SIGNALLING_98TH_PERCENTILE:
                case Group.TRANSIENT_VTHD:
                case Group.CTD_VOLTAGE_G4:
                case Group.X_CTD_VOLTAGE_G4:
                case Group.STEADY_STATE_VOLTAGE_X0:
                case Group.WAVE_SHAPE_VX:
                case Group.TRANSIENT_INSTANTANEOUS_FULL_WAVEFORM:
                case Group.TRANSIENT_INSTANTANEOUS_HALF_WAVEFORM:
                case Group.TRANSIENT_RMS_50MS:
                case Group.PURE_ACTIVE_POWER:
                    {
                        bool multSet = false;
                        // The neutral path is used only for phase N with at least one neutral flag
                        // set. Otherwise phase N falls through to the phase ratios in the else
                        // branch.
                        if (phase == PhaseMeasurementEnum.N && (isValidPTAndCTN || isValidVtoIN))
                        {
                            if (isValidPTAndCTN)
                            {
                                ratioToMult *= ptctRatioN;
                                multSet = true;
                            }

                            if (isValidVtoIN)
                            {
                                ratioToMult *= VtoIRatioN;
                                multSet = true;
                            }
                        }
                        else
                        {
                            // For example, isValidPTAndCT with ptctRatio 8,000 and VtoI unflagged
                            // gives 8,000 and returns true.
                            if (isValidPTAndCT)
                            {
                                ratioToMult *= ptctRatio;
                                multSet = true;
                            }

                            if (isValidVtoI)
                            {
                                ratioToMult *= VtoIRatio;
                                multSet = true;
                            }
                        }

                        return multSet;
                    }

                default:

                    // Not a voltage or a current parameter
                    return false;
            }
        }

        /// <summary>
        /// get all channels for a specific equipment
        /// </summary>
        /// <param name="startTimeRequest"></param>
        /// <param name="endTimeRequest"></param>
        /// <param name="useClibConfigurationsd"></param>
        /// <param name="parmatersContainer"></param>
        public void UpdateDataOfIOPArameters(long startTimeRequest, long endTimeRequest, bool useClibConfigurationsd, ref MeasurementParameterAndValuesContainer parmatersContainer)
        {
            // go over all analog channels we need
            IEnumerable<MeasurementParameterAndValues> analogChannels =
                parmatersContainer
                .GetAllMeasurementsParameterAndValues()
                .Where(p => p.MeasurementParameter is StandardMeasurementParameter
                && (((StandardMeasurementParameter)p.MeasurementParameter).Group == Group.IO_INPUT || ((StandardMeasurementParameter)p.MeasurementParameter).Group == Group.IO_OUTPUT));
            // Converts IO readings for every IO_INPUT or IO_OUTPUT standard parameter in the
            // container. Each value has optional calibration applied, is mapped linearly from the
            // voltage range to the current range, and is optionally snapped to a step table. The
            // dictionary caches, per channel number, the slope (Item1), intercept (Item2), round
            // type (Item3) and step table (Item4, null when no step count is set), so parameters
            // on the same channel read their configuration once per call.
            Dictionary<uint, Tuple<float, float, AnalogRoundTypeEnum, float[]>> channelToV_iDicWasCalculated = new Dictionary<uint, Tuple<float, float, AnalogRoundTypeEnum, float[]>>();
            // channelType is declared outside the loop. A channel whose mapping is already cached
            // uses the type remembered for that channel, and a channel with no type configuration
            // keeps the previous value.
            ChannelTypeEnum channelType = ChannelTypeEnum.ANALOG_INPUT; ;
            // Remembers the channel type read for each channel, so a channel met again restores
            // its own type instead of the last one read.
            Dictionary<uint, ChannelTypeEnum> channelToType = new Dictionary<uint, ChannelTypeEnum>();
            // The Where query is lazy and runs as this loop enumerates it. Because the values are
            // replaced without changing the container's parameter set, it is enumerated only once.
            foreach (MeasurementParameterAndValues channelPravamAndVal in analogChannels)
            {
                // IO parameters must be ChannelMeasurementParameter instances, because
                // channelMSRPrm is dereferenced on the next line.
                ChannelMeasurementParameter channelMSRPrm = channelPravamAndVal.MeasurementParameter as ChannelMeasurementParameter;
                Tuple<float, float, AnalogRoundTypeEnum, float[]> channelData = null;
                uint channelNum = channelMSRPrm.ChannelNumber;
                //check if we calc this channel or we need to calc
                if (!channelToV_iDicWasCalculated.TryGetValue(channelNum, out channelData)) //if there is no res of this channel value needed.
                {
                    // One ChannelConfiguration object is reused for the four range reads by
                    // changing ParameterEnum between calls. Each read covers the requested time
                    // range.
                    ChannelConfiguration VminCh = new ChannelConfiguration(StandardConfigurationEnum.ELECTRICAL_CHANNEL_VMIN, FENROBEXType.REAL4, channelNum);
                    List<ConfigurationValueAndTimes<BaseValue>> VminRes = GetConfigurationByTime(VminCh, startTimeRequest, endTimeRequest);
                    VminCh.ParameterEnum = StandardConfigurationEnum.ELECTRICAL_CHANNEL_VMAX; ;
                    List<ConfigurationValueAndTimes<BaseValue>> VmaxRes = GetConfigurationByTime(VminCh, startTimeRequest, endTimeRequest);
                    VminCh.ParameterEnum = StandardConfigurationEnum.ELECTRICAL_CHANNEL_IMIN;
                    List<ConfigurationValueAndTimes<BaseValue>> IminRes = GetConfigurationByTime(VminCh, startTimeRequest, endTimeRequest);
                    VminCh.ParameterEnum = StandardConfigurationEnum.ELECTRICAL_CHANNEL_IMAX;
                    List<ConfigurationValueAndTimes<BaseValue>> ImaxRes = GetConfigurationByTime(VminCh, startTimeRequest, endTimeRequest);

                    // Step count for the step table. A missing setting or a value of 0 means no
                    // snapping.
                    ChannelConfiguration analogRoundForPrecesion = new ChannelConfiguration(StandardConfigurationEnum.ELECTRICAL_CHANNEL_ANALOG_TENTH_STEP_COUNT, FENROBEXType.UINT4, channelNum);
                    List<ConfigurationValueAndTimes<BaseValue>> analogRoundForPrecesionRes = GetConfigurationByTime(analogRoundForPrecesion, startTimeRequest, endTimeRequest);

                    // The round type is stored as UINT1 and read back as FENROBEXValue<byte>
                    // below.
                    analogRoundForPrecesion = new ChannelConfiguration(StandardConfigurationEnum.ANALOG_ROUND_TYPE, FENROBEXType.UINT1, channelNum);
                    List<ConfigurationValueAndTimes<BaseValue>> analogRoundTypeRes = GetConfigurationByTime(analogRoundForPrecesion, startTimeRequest, endTimeRequest);
                    // All four range settings must exist. If any is missing, nothing is cached,
                    // channelData stays null, and this parameter's values are left as stored.
                    if (VminRes != null && VminRes.Count > 0 && VmaxRes != null && VmaxRes.Count > 0 && IminRes != null && IminRes.Count > 0 && ImaxRes != null && ImaxRes.Count > 0)
                    {
                        // Only the first value found in the range is used for each setting, so a
                        // change inside the requested range is not applied to later samples.
                        var vMinconfigAndVal = VminRes.First().Value as FENROBEXValue<float>;
                        var vMAXconfigAndVal = VmaxRes.First().Value as FENROBEXValue<float>;
                        var IminconfigAndVal = IminRes.First().Value as FENROBEXValue<float>;
                        var ImaxconfigAndVal = ImaxRes.First().Value as FENROBEXValue<float>;
                        float vMin = vMinconfigAndVal.Value;
                        float vMax = vMAXconfigAndVal.Value;
                        float iMin = IminconfigAndVal.Value;
                        float iMax = ImaxconfigAndVal.Value;
                        // Straight-line mapping through (vMin, iMin) and (vMax, iMax). For
                        // example, vMin 0, vMax 10, iMin 4, iMax 20 gives slope 1.6.
                        float v_i_slope = (float)(iMax - iMin) / (float)(vMax - vMin);
                        // The intercept is chosen so that vMax maps to iMax. With the same
                        // numbers, -1.6 × 10 + 20 = 4, so an input of 5 becomes 12.
                        float v_i_interception = (-v_i_slope) * vMax + iMax;
                        float[] precisons = null;
                        // RoundDown is only the initial value. PrecisionAnalogValue treats every
                        // type other than RoundUp as nearest-step rounding.
                        AnalogRoundTypeEnum analogRoundType = AnalogRoundTypeEnum.RoundDown;
                        if (analogRoundForPrecesionRes != null && analogRoundForPrecesionRes.Count > 0)
                        {
                            var analogRoundConfigAndVal = analogRoundForPrecesionRes.First().Value as FENROBEXValue<uint>;
                            uint analogRound = analogRoundConfigAndVal.Value;
                            // A step count of 0 leaves the step table null, and values are not
                            // snapped.
                            if (analogRound != 0)
                            {
                                // The step size is the current span divided by the count. For iMin
                                // 4, iMax 20 and count 4 the step is 4, giving the table {4, 8,
                                // 12, 16, 20}.
                                float precision = (float)(iMax - iMin) / (float)analogRound;
                                // The count is incremented so the table holds both endpoints: four
                                // steps need five entries.
                                analogRound++;
                                precisons = new float[analogRound];
                                float curPrecsion = iMin;
                                for (int i = 0; i < (long)analogRound; i++)
                                {
                                    precisons[i] = curPrecsion;
                                    curPrecsion += precision;
                                }
                            }
                        }

                        if (analogRoundTypeRes != null && analogRoundTypeRes.Count > 0)
                        {
                            var analogRoundTypeAndVal = analogRoundTypeRes.First().Value as FENROBEXValue<byte>;
                            analogRoundType = (AnalogRoundTypeEnum)analogRoundTypeAndVal.Value;
                        }

                        // Cached so that later parameters on this channel skip the configuration
                        // reads.
                        channelData = new Tuple<float, float, AnalogRoundTypeEnum, float[]>(v_i_slope, v_i_interception, analogRoundType, precisons);
                        channelToV_iDicWasCalculated[channelNum] = channelData;
                    }

                    // The channel type is read only on a cache miss. If it is not set in the
                    // range, channelType keeps the value from the previous channel or its initial
                    // ANALOG_INPUT.
                    ChannelConfiguration channelTypeConf = new ChannelConfiguration(StandardConfigurationEnum.ELECTRICAL_CHANNEL_TYPE, FENROBEXType.UINT1, channelNum);
                    List<ConfigurationValueAndTimes<BaseValue>> channelTypeRes = GetConfigurationByTime(channelTypeConf, startTimeRequest, endTimeRequest);
                    if (channelTypeRes != null && channelTypeRes.Count > 0)
                    {
                        channelType = (ChannelTypeEnum)((channelTypeRes.First().Value as FENROBEXValue<byte>).Value);
                    }

                    // Recorded even when the range settings were missing, so channelToType has an
                    // entry for every channel seen.
                    channelToType[channelNum] = channelType;
                }//not need of ELSE since its initilzile at the start
                // This lookup always finds an entry. A cached channel got its type recorded on the
                // miss that cached it, and an uncached channel was recorded just above.
                channelToType.TryGetValue(channelNum, out channelType);
                float channel_clib_mult = 1;
                float channel_clib_plus = 0;
                bool needTo_clib = false;

                // Calibration is applied only when the caller asks for it and the channel type is
                // one of the analog types handled below.
                if (useClibConfigurationsd)
                {
                    // Primary analog inputs and outputs use the ELECTRICAL_CHANNEL_CLIB settings;
                    // the secondary types use the CHANNEL_SECOND_CLIB settings.
                    if (channelType == ChannelTypeEnum.ANALOG_INPUT || channelType == ChannelTypeEnum.ANALOG_OUTPUT)
                    {
                        ChannelConfiguration ClibMul = new ChannelConfiguration(StandardConfigurationEnum.ELECTRICAL_CHANNEL_CLIB_MUL, FENROBEXType.REAL4, channelNum);
                        ChannelConfiguration ClibPlus = new ChannelConfiguration(StandardConfigurationEnum.ELECTRICAL_CHANNEL_CLIB_PLUS, FENROBEXType.REAL4, channelNum);
                        // Only the multiplier decides whether calibration runs. An offset without
                        // a multiplier is read but never applied.
                        if (!TryGetLastConfiguration(ClibMul, out channel_clib_mult))
                        {
                            channel_clib_mult = 1;//no correction
                        }
                        else
                        {
                            needTo_clib = true;
                        }

                        if (!TryGetLastConfiguration(ClibPlus, out channel_clib_plus))
                        {
                            channel_clib_plus = 0;//no correction
                        }
                    }

                    else if (channelType == ChannelTypeEnum.ANALOG_INPUT_SECONDARY || channelType == ChannelTypeEnum.ANALOG_OUTPUT_SECONDARY)
                    {
                        ChannelConfiguration clibMulIoSecondery = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_SECOND_CLIB_MUL, FENROBEXType.REAL4, channelNum);
                        ChannelConfiguration clibPlusIoSecondery = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_SECOND_CLIB_PLUS, FENROBEXType.REAL4, channelNum);
                        if (!TryGetLastConfiguration(clibMulIoSecondery, out channel_clib_mult))
                        {
                            channel_clib_mult = 1;//no correction
                        }
                        else
                        {
                            needTo_clib = true;

                        }

                        if (!TryGetLastConfiguration(clibPlusIoSecondery, out channel_clib_plus))
                        {
                            channel_clib_plus = 0;//no correction
                        }
                    }
                }
                // Values are converted only when a linear mapping exists for the channel;
                // otherwise the stored readings pass through unchanged.
                if (channelData != null)
                {
                    // A new value list is built and then swapped in, so the original value objects
                    // are not modified.
                    MeasurementParameterAndValues V_or_I_Value = new MeasurementParameterAndValues(channelPravamAndVal.MeasurementParameter, PQZStatus.OK) { MeasurementValues = new List<BaseValue>() };
                    for (int index = 0; index < channelPravamAndVal.MeasurementValues.Count; index++)
                    {
                        //for output and intuput there is SHIFT in calculation (clib)

                        BaseDataValue<float> orignialVal = channelPravamAndVal.MeasurementValues[index] as BaseDataValue<float>;
                        float originalValToConvert = orignialVal.Value;
                        // Calibration first scales the raw reading by 1/32767, then applies
                        // multiplier and offset. For example, raw 16,383 gives about 0.5; with
                        // multiplier 10 and offset 2 this becomes 7.
                        if (useClibConfigurationsd)
                        {
                            if (needTo_clib)
                            {
                                originalValToConvert = (float)(originalValToConvert / (Math.Pow(2, 15) - 1));
                                originalValToConvert = (originalValToConvert * channel_clib_mult) + channel_clib_plus;
                            }
                        }

                        // The calibrated or raw value then goes through the channel's linear
                        // mapping.
                        float newVal = originalValToConvert * channelToV_iDicWasCalculated[channelNum].Item1 + channelToV_iDicWasCalculated[channelNum].Item2;
                        // Snapping happens only when a step table was built.
                        if (channelToV_iDicWasCalculated[channelNum].Item4 != null)
                        {
                            newVal = PrecisionAnalogValue(channelToV_iDicWasCalculated[channelNum].Item4, channelToV_iDicWasCalculated[channelNum].Item3, newVal);
                        }

                        // Each new value keeps the original's type and status.
                        V_or_I_Value.MeasurementValues.Add(new BaseDataValue<float>(newVal, orignialVal.Type, orignialVal.Status));
                    }

                    // The converted list replaces the parameter's values in the caller's
                    // container.
                    channelPravamAndVal.MeasurementValues = V_or_I_Value.MeasurementValues;
                }
            }
        }

        /// <summary>
        /// get all channels for a specific equipment
        /// </summary>
        /// <param name="startTimeRequest"></param>
        /// <param name="endTimeRequest"></param>
        /// <param name="parmatersContainer"></param>
        public void UpdateDataOfIOPArameters(long startTimeRequest, long endTimeRequest, ref MeasurementParameterAndValueContainer parmatersContainer)
        {
            // go over all analog channels we need
            IEnumerable<MeasurementParameterAndValue> analogChannels =
                parmatersContainer
                .GetAllMeasurementsParameterAndValues()
                .Where(p => p.MeasurementParameter is StandardMeasurementParameter
                && (((StandardMeasurementParameter)p.MeasurementParameter).Group == Group.IO_INPUT || ((StandardMeasurementParameter)p.MeasurementParameter).Group == Group.IO_OUTPUT));
            // Variant for containers with one value per parameter. Unlike the list overload,
            // calibration here is not controlled by a flag, the channel type is read for every
            // parameter, and values are changed in place.
            Dictionary<uint, Tuple<float, float, AnalogRoundTypeEnum, float[]>> channelToV_iDicWasCalculated = new Dictionary<uint, Tuple<float, float, AnalogRoundTypeEnum, float[]>>();
            // As in the list overload, IO parameters must be ChannelMeasurementParameter
            // instances, because ChannelNumber is read right after the cast.
            foreach (MeasurementParameterAndValue channelPravamAndVal in analogChannels)
            {
                ChannelMeasurementParameter channelMSRPrm = channelPravamAndVal.MeasurementParameter as ChannelMeasurementParameter;
                Tuple<float, float, AnalogRoundTypeEnum, float[]> channelData = null;
                uint channelNum = channelMSRPrm.ChannelNumber;
                //check if we calc this channel or we need to calc
                if (!channelToV_iDicWasCalculated.TryGetValue(channelNum, out channelData)) //if there is no res of this channel value needed.
                {
                    ChannelConfiguration VminCh = new ChannelConfiguration(StandardConfigurationEnum.ELECTRICAL_CHANNEL_VMIN, FENROBEXType.REAL4, channelNum);
                    List<ConfigurationValueAndTimes<BaseValue>> VminRes = GetConfigurationByTime(VminCh, startTimeRequest, endTimeRequest);
                    VminCh.ParameterEnum = StandardConfigurationEnum.ELECTRICAL_CHANNEL_VMAX; ;
                    List<ConfigurationValueAndTimes<BaseValue>> VmaxRes = GetConfigurationByTime(VminCh, startTimeRequest, endTimeRequest);
                    VminCh.ParameterEnum = StandardConfigurationEnum.ELECTRICAL_CHANNEL_IMIN;
                    List<ConfigurationValueAndTimes<BaseValue>> IminRes = GetConfigurationByTime(VminCh, startTimeRequest, endTimeRequest);
                    VminCh.ParameterEnum = StandardConfigurationEnum.ELECTRICAL_CHANNEL_IMAX;
                    List<ConfigurationValueAndTimes<BaseValue>> ImaxRes = GetConfigurationByTime(VminCh, startTimeRequest, endTimeRequest);

                    ChannelConfiguration analogRoundForPrecesion = new ChannelConfiguration(StandardConfigurationEnum.ELECTRICAL_CHANNEL_ANALOG_TENTH_STEP_COUNT, FENROBEXType.UINT4, channelNum);
                    List<ConfigurationValueAndTimes<BaseValue>> analogRoundForPrecesionRes = GetConfigurationByTime(analogRoundForPrecesion, startTimeRequest, endTimeRequest);

                    analogRoundForPrecesion = new ChannelConfiguration(StandardConfigurationEnum.ANALOG_ROUND_TYPE, FENROBEXType.UINT1, channelNum);
                    List<ConfigurationValueAndTimes<BaseValue>> analogRoundTypeRes = GetConfigurationByTime(analogRoundForPrecesion, startTimeRequest, endTimeRequest);
                    // As in the list overload, all four range settings must exist before a mapping
                    // is cached; the first value in the range is used for each.
                    if (VminRes != null && VminRes.Count > 0 && VmaxRes != null && VmaxRes.Count > 0 && IminRes != null && IminRes.Count > 0 && ImaxRes != null && ImaxRes.Count > 0)
                    {
                        var vMinconfigAndVal = VminRes.First().Value as FENROBEXValue<float>;
                        var vMAXconfigAndVal = VmaxRes.First().Value as FENROBEXValue<float>;
                        var IminconfigAndVal = IminRes.First().Value as FENROBEXValue<float>;
                        var ImaxconfigAndVal = ImaxRes.First().Value as FENROBEXValue<float>;
                        float vMin = vMinconfigAndVal.Value;
                        float vMax = vMAXconfigAndVal.Value;
                        float iMin = IminconfigAndVal.Value;
                        float iMax = ImaxconfigAndVal.Value;
                        float v_i_slope = (float)(iMax - iMin) / (float)(vMax - vMin);
                        float v_i_interception = (-v_i_slope) * vMax + iMax;
                        float[] precisons = null;
                        AnalogRoundTypeEnum analogRoundType = AnalogRoundTypeEnum.RoundDown;
                        if (analogRoundForPrecesionRes != null && analogRoundForPrecesionRes.Count > 0)
                        {
                            var analogRoundConfigAndVal = analogRoundForPrecesionRes.First().Value as FENROBEXValue<uint>;
                            uint analogRound = analogRoundConfigAndVal.Value;
                            if (analogRound != 0)
                            {
                                float precision = (float)(iMax - iMin) / (float)analogRound;
                                analogRound++;
                                precisons = new float[analogRound];
                                float curPrecsion = iMin;
                                for (int i = 0; i < (long)analogRound; i++)
                                {
                                    precisons[i] = curPrecsion;
                                    curPrecsion += precision;
                                }
                            }
                        }

                        if (analogRoundTypeRes != null && analogRoundTypeRes.Count > 0)
                        {
                            var analogRoundTypeAndVal = analogRoundTypeRes.First().Value as FENROBEXValue<byte>;
                            analogRoundType = (AnalogRoundTypeEnum)analogRoundTypeAndVal.Value;
                        }

                        channelData = new Tuple<float, float, AnalogRoundTypeEnum, float[]>(v_i_slope, v_i_interception, analogRoundType, precisons);
                        channelToV_iDicWasCalculated[channelNum] = channelData;
                    }

                    
                }//not need of ELSE since its initilzile at the start
                // The channel type comes from the latest configuration, not from the requested
                // time range.
                ChannelConfiguration channelTypeConf = new ChannelConfiguration(StandardConfigurationEnum.ELECTRICAL_CHANNEL_TYPE, FENROBEXType.UINT1, channelNum);
                byte channelTypeConfigVal;
                // The return value is ignored. When the setting is missing, the type used is
                // whatever value the call left in channelTypeConfigVal.
                this.TryGetLastConfiguration(channelTypeConf, out channelTypeConfigVal);
                ChannelTypeEnum channelType =(ChannelTypeEnum)channelTypeConfigVal;
                float channel_clib_mult = 1;
                float channel_clib_plus = 0;
                bool needTo_clib = false;
                // The calibration source follows the same primary and secondary split as the list
                // overload. Again, only a configured multiplier turns calibration on.
                if (channelType == ChannelTypeEnum.ANALOG_INPUT || channelType == ChannelTypeEnum.ANALOG_OUTPUT)
                {
                    ChannelConfiguration ClibMul = new ChannelConfiguration(StandardConfigurationEnum.ELECTRICAL_CHANNEL_CLIB_MUL, FENROBEXType.REAL4, channelNum);
                    ChannelConfiguration ClibPlus = new ChannelConfiguration(StandardConfigurationEnum.ELECTRICAL_CHANNEL_CLIB_PLUS, FENROBEXType.REAL4, channelNum);
                    if (!TryGetLastConfiguration(ClibMul, out channel_clib_mult))
                    {
                        channel_clib_mult = 1;//no correction
                    }
                    else
                    {
                        needTo_clib = true;
                    }

                    if (!TryGetLastConfiguration(ClibPlus, out channel_clib_plus))
                    {
                        channel_clib_plus = 0;//no correction
                    }
                }

                else if (channelType == ChannelTypeEnum.ANALOG_INPUT_SECONDARY || channelType == ChannelTypeEnum.ANALOG_OUTPUT_SECONDARY)
                {
                    ChannelConfiguration clibMulIoSecondery = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_SECOND_CLIB_MUL, FENROBEXType.REAL4, channelNum);
                    ChannelConfiguration clibPlusIoSecondery = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_SECOND_CLIB_PLUS, FENROBEXType.REAL4, channelNum);
                    if (!TryGetLastConfiguration(clibMulIoSecondery, out channel_clib_mult))
                    {
                        channel_clib_mult = 1;//no correction
                    }
                    else
                    {
                        needTo_clib = true;
                    }

                    if (!TryGetLastConfiguration(clibPlusIoSecondery, out channel_clib_plus))
                    {
                        channel_clib_plus = 0;//no correction
                    }
                }
                // A parameter with no value, or with no linear mapping for its channel, is
                // skipped.
                if (channelData != null && channelPravamAndVal.MeasurementValue != null)
                {
                    FENROBEXValue<float> orignialVal = channelPravamAndVal.MeasurementValue as FENROBEXValue<float>;
                    float originalValToConvert = orignialVal.Value;
                    // Same calibration as the list overload: divide by 32767, then multiply and
                    // add.
                    if (needTo_clib)
                    {
                        originalValToConvert = (float)(originalValToConvert / (Math.Pow(2, 15) - 1));
                        originalValToConvert = (originalValToConvert * channel_clib_mult) + channel_clib_plus;
                    }

                    float newVal = originalValToConvert * channelToV_iDicWasCalculated[channelNum].Item1 + channelToV_iDicWasCalculated[channelNum].Item2;
                    if (channelToV_iDicWasCalculated[channelNum].Item4 != null)
                    {
                        newVal = PrecisionAnalogValue(channelToV_iDicWasCalculated[channelNum].Item4, channelToV_iDicWasCalculated[channelNum].Item3, newVal);
                    }

                    // Writes the converted value into the existing value object, so every holder
                    // of that object sees the change.
                    orignialVal.Value = newVal;
                }
            }
        }

        /// <summary>
        /// Converts a single IO parameter value in place. The value goes through the linear mapping
        /// and optional step snapping, with no calibration step.
        /// </summary>
        public void UpdateDataOfIOPArameters(long startTimeRequest, long endTimeRequest, ref MeasurementParameterAndValue IoParamAndValues)
        {
            // go over all analog channels we need
            StandardMeasurementParameter stdMSRPrm = IoParamAndValues.MeasurementParameter as StandardMeasurementParameter;
            // Anything that is not a standard parameter in an IO group is left as it is.
            if (stdMSRPrm == null)
            {
                return;
            }

            if (stdMSRPrm.Group != Group.IO_INPUT && stdMSRPrm.Group != Group.IO_OUTPUT)
            {
                return;
            }

            // A new dictionary is created on each call, so the lookup below never finds a cached
            // entry and the channel's configuration is read every time.
            Dictionary<uint, Tuple<float, float, AnalogRoundTypeEnum, float[]>> channelToV_iDicWasCalculated = new Dictionary<uint, Tuple<float, float, AnalogRoundTypeEnum, float[]>>();

            ChannelMeasurementParameter channelMSRPrm = IoParamAndValues.MeasurementParameter as ChannelMeasurementParameter;
            Tuple<float, float, AnalogRoundTypeEnum, float[]> channelData = null;
            uint channelNum = channelMSRPrm.ChannelNumber;
            //check if we calc this channel or we need to calc
            if (!channelToV_iDicWasCalculated.TryGetValue(channelNum, out channelData)) //if there is no res of this channel value needed.
            {
                ChannelConfiguration VminCh = new ChannelConfiguration(StandardConfigurationEnum.ELECTRICAL_CHANNEL_VMIN, FENROBEXType.REAL4, channelNum);
                List<ConfigurationValueAndTimes<BaseValue>> VminRes = GetConfigurationByTime(VminCh, startTimeRequest, endTimeRequest);
                VminCh.ParameterEnum = StandardConfigurationEnum.ELECTRICAL_CHANNEL_VMAX; ;
                List<ConfigurationValueAndTimes<BaseValue>> VmaxRes = GetConfigurationByTime(VminCh, startTimeRequest, endTimeRequest);
                VminCh.ParameterEnum = StandardConfigurationEnum.ELECTRICAL_CHANNEL_IMIN;
                List<ConfigurationValueAndTimes<BaseValue>> IminRes = GetConfigurationByTime(VminCh, startTimeRequest, endTimeRequest);
                VminCh.ParameterEnum = StandardConfigurationEnum.ELECTRICAL_CHANNEL_IMAX;
                List<ConfigurationValueAndTimes<BaseValue>> ImaxRes = GetConfigurationByTime(VminCh, startTimeRequest, endTimeRequest);

                ChannelConfiguration analogRoundForPrecesion = new ChannelConfiguration(StandardConfigurationEnum.ELECTRICAL_CHANNEL_ANALOG_TENTH_STEP_COUNT, FENROBEXType.UINT4, channelNum);
                List<ConfigurationValueAndTimes<BaseValue>> analogRoundForPrecesionRes = GetConfigurationByTime(analogRoundForPrecesion, startTimeRequest, endTimeRequest);

                analogRoundForPrecesion = new ChannelConfiguration(StandardConfigurationEnum.ANALOG_ROUND_TYPE, FENROBEXType.UINT1, channelNum);
                List<ConfigurationValueAndTimes<BaseValue>> analogRoundTypeRes = GetConfigurationByTime(analogRoundForPrecesion, startTimeRequest, endTimeRequest);
                // Same rule as the other overloads: without all four range settings no mapping is
                // made and the value is left unchanged.
                if (VminRes != null && VminRes.Count > 0 && VmaxRes != null && VmaxRes.Count > 0 && IminRes != null && IminRes.Count > 0 && ImaxRes != null && ImaxRes.Count > 0)
                {
                    var vMinconfigAndVal = VminRes.First().Value as FENROBEXValue<float>;
                    var vMAXconfigAndVal = VmaxRes.First().Value as FENROBEXValue<float>;
                    var IminconfigAndVal = IminRes.First().Value as FENROBEXValue<float>;
                    var ImaxconfigAndVal = ImaxRes.First().Value as FENROBEXValue<float>;
                    float vMin = vMinconfigAndVal.Value;
                    float vMax = vMAXconfigAndVal.Value;
                    float iMin = IminconfigAndVal.Value;
                    float iMax = ImaxconfigAndVal.Value;
                    float v_i_slope = (float)(iMax - iMin) / (float)(vMax - vMin);
                    float v_i_interception = (-v_i_slope) * vMax + iMax;
                    float[] precisons = null;
                    AnalogRoundTypeEnum analogRoundType = AnalogRoundTypeEnum.RoundDown;
                    if (analogRoundForPrecesionRes != null && analogRoundForPrecesionRes.Count > 0)
                    {
                        var analogRoundConfigAndVal = analogRoundForPrecesionRes.First().Value as FENROBEXValue<uint>;
                        uint analogRound = analogRoundConfigAndVal.Value;
                        if (analogRound != 0)
                        {
                            float precision = (float)(iMax - iMin) / (float)analogRound;
                            analogRound++;
                            precisons = new float[analogRound];
                            float curPrecsion = iMin;
                            for (int i = 0; i < (long)analogRound; i++)
                            {
                                precisons[i] = curPrecsion;
                                curPrecsion += precision;
                            }
                        }
                    }

                    if (analogRoundTypeRes != null && analogRoundTypeRes.Count > 0)
                    {
                        var analogRoundTypeAndVal = analogRoundTypeRes.First().Value as FENROBEXValue<byte>;
                        analogRoundType = (AnalogRoundTypeEnum)analogRoundTypeAndVal.Value;
                    }

                    channelData = new Tuple<float, float, AnalogRoundTypeEnum, float[]>(v_i_slope, v_i_interception, analogRoundType, precisons);
                    channelToV_iDicWasCalculated[channelNum] = channelData;
                }

            }//not need of ELSE since its initilzile at the start
            if (channelData != null)
            {
                FENROBEXValue<float> orignialVal = IoParamAndValues.MeasurementValue as FENROBEXValue<float>;
                // A value is converted only when its channel has all four range settings.
                float newVal = orignialVal.Value * channelToV_iDicWasCalculated[channelNum].Item1 + channelToV_iDicWasCalculated[channelNum].Item2;
                if (channelToV_iDicWasCalculated[channelNum].Item4 != null)
                {
                    newVal = PrecisionAnalogValue(channelToV_iDicWasCalculated[channelNum].Item4, channelToV_iDicWasCalculated[channelNum].Item3, newVal);
                }

                // Modifies the caller's value object rather than replacing it.
                orignialVal.Value = newVal;
            }
        }

        /// <summary>
        /// Snaps a value to an ascending step table built from iMin to iMax. With {4, 8, 12, 16,
        /// 20}: 13 becomes 16 under RoundUp and 12 under any other type (nearest step); 3 becomes
        /// 4; 25 becomes 20.
        /// </summary>
        private float PrecisionAnalogValue(float[] precisions, AnalogRoundTypeEnum roundType, float value)
        {
            int i = 0;
            // Scans forward to the first step that is not below the value. For 13 this stops at
            // index 3 (step 16).
            for (; i < precisions.Length && value > precisions[i]; i++) ;
            // i is moved back to the step at or below the value. A value below the first step
            // returns the first step.
            if (i == precisions.Length || value < precisions[i])
            {
                i--; //to be equal or smaller then value.
            }

            // The value is below the first step, so the lowest step is returned.
            if (i < 0)
            {
                return precisions[0];
            }

            // RoundUp moves to the next step, but is capped at the last step, so values above iMax
            // stay at iMax.
            if (roundType == AnalogRoundTypeEnum.RoundUp)
            {
                if (i == precisions.Length - 1) // last one
                {
                    return precisions[precisions.Length - 1];
                }

                i++;
                return precisions[i];
            }

            // The last step cannot be compared with a next step, so it is returned as is.
            if (i == precisions.Length - 1) // last one
            {
                return precisions[precisions.Length - 1];
            }

            // Chooses the nearer of the two neighbouring steps, and the upper step on a tie. For
            // example, 14 between 12 and 16 is 2 from each and becomes 16.
            return (Math.Abs(precisions[i + 1] - value) > Math.Abs(value - precisions[i])) ? (precisions[i]) : precisions[i + 1];
        }

        /// <summary>
        /// Tries the type of the get channel.
        /// </summary>
        /// <param name="channelID">The channel ID.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="value">The value.</param>
        /// <returns>bool result.</returns>
        public bool TryGetChannelType(uint channelID, long startTime, out BaseValue value)
        {
            // Returns the channel type in effect at startTime, as found by the DAL.
            return this._DAL.TryGetChannelType(channelID, startTime, out value);
        }

        /// <summary>
        /// Converts network feeder measurement param to channel param to support backward compatbility.
        /// </summary>
        /// <param name="netFedParam">measurment parameter.</param>
        /// <param name="startTime">start time.</param>
        /// <param name="endTime">end time.</param>
        /// <returns>Channel measurment parameter that matches netwotk feeder parameter configuration.</returns>
        public ChannelMeasurementParameter ConvertNetworkFeederParamToChannelParam(FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter netFedParam, long startTime, long endTime)
        {
            // Builds a channel parameter that stands in for a network and feeder parameter, using
            // the channels mapped to the feeder phase's tag in the time range.
            ChannelMeasurementParameter chParam = null;
            TagConfigEnum feederPhaseTag = TagPhaseUtils.ConvertPhaseToTag(netFedParam.Phase);
            // The phase is turned into a tag first, because the electrical mapping stores channels
            // by network, feeder and tag.
            IDAndStartEndTimes[] channelIDList = GetChannelsAccordingToElectricalConfiguration(netFedParam.NetworkNumber, netFedParam.FeederNumber, feederPhaseTag, startTime, endTime).ToArray();
            // No mapped channel in the range leaves the result null.
            if (channelIDList.Length != 0)
            {
                // Each pass replaces chParam, so the returned parameter uses the last channel the
                // DAL listed for the range.
                foreach (var feederConfigChannelIDStartEnd in channelIDList)
                {
                    // Harmonic parameters copy either the single harmonic number or the minimum
                    // and maximum, and also the harmonic list. Other parameters copy only group,
                    // interval, base, quantity and average type.
                    if (netFedParam.IsHarmonicParameter)
                    {
                        if (netFedParam.HarmonicNum != null)
                        {
                            chParam = new ChannelMeasurementParameter(feederConfigChannelIDStartEnd.ID, netFedParam.Group, netFedParam.SyncInterval, netFedParam.CalcultionBase, netFedParam.Quantity, netFedParam.AvgType, netFedParam.HarmonicNum);
                        }
                        else
                        {
                            chParam = new ChannelMeasurementParameter(feederConfigChannelIDStartEnd.ID, netFedParam.Group, netFedParam.SyncInterval, netFedParam.CalcultionBase, netFedParam.Quantity, netFedParam.AvgType, netFedParam.MinimumHarmonicNum, netFedParam.MaximumHarmonicNum);
                        }

                        chParam.HarmonicList = netFedParam.HarmonicList;
                    }
                    else
                    {
                        chParam = new ChannelMeasurementParameter(feederConfigChannelIDStartEnd.ID, netFedParam.Group, netFedParam.SyncInterval, netFedParam.CalcultionBase, netFedParam.Quantity, netFedParam.AvgType);
                    }
                }
            }

            // Null when no channel was mapped.
            return chParam;
        }

        public ConfigurationParameterAndValue ShiftTimeUsingConfIfNeeded(ref PQZDateTime startTime, ref PQZDateTime endTime, ref FENROBEXValue<long> timeShiftFENROBEXValue)
        {
            // Reads the history time shift. A missing setting, a status other than OK, or a
            // missing value leaves both times and timeShiftFENROBEXValue unchanged.
            var timeShiftConfAndValue = this.GetLastConfiguration(StandardConfigurationEnum.MISC_HISTORY_OR_HOUR_SHIFT_FROM_TIME_TAG);
            if (timeShiftConfAndValue != null && timeShiftConfAndValue.Status == PQZStatus.OK && timeShiftConfAndValue.ConfigurationValue != null)
            {
                // If the stored value is not a FENROBEXValue<long>, the as-cast gives null and
                // ShiftTimeIfNeeded then leaves the times unchanged.
                timeShiftFENROBEXValue = timeShiftConfAndValue.ConfigurationValue as FENROBEXValue<long>;
                ShiftTimeIfNeeded(ref startTime, ref endTime, timeShiftFENROBEXValue);
            }

            // Returns the setting itself so the caller can tell whether a shift was configured.
            return timeShiftConfAndValue;
        }

        public void ShiftTimeIfNeeded(ref PQZDateTime startTime, ref PQZDateTime endTime, FENROBEXValue<long> timeShiftFENROBEXValue)
        {
            if (timeShiftFENROBEXValue != null)
            {
                // Both ends move by the same span, built from the configured long, so the range
                // keeps its length. GetHistoricalStartTime and GetHistoricalEndTime apply the
                // opposite shift.
                PQZTimeSpan timeShiftInTimeSpan = new PQZTimeSpan(timeShiftFENROBEXValue.Value);
                startTime = startTime + timeShiftInTimeSpan;
                endTime = endTime + timeShiftInTimeSpan;
            }
        }

        #region Phases in Network

        /// <summary>
        /// Gets the network identifier of feeder.
        /// </summary>
        /// <param name="feederID">The feeder identifier.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="networksAndTimes">The networks.</param>
        /// <returns>bool result.</returns>
        public override bool GetNetworkIDOfFeeder(uint feederID, long startTime, long endTime, out List<IDAndStartEndTimes> networksAndTimes)
        {
            // Returns every network the feeder belonged to in the range, with the time span of
            // each.
            return this._DAL.GetNetworkIDOfFeederByTime(feederID, startTime, endTime, out networksAndTimes);
        }

        public override bool GetNetworkIDOfFeeder(uint feederID, out uint networkID)
        {
            // Returns only the feeder's most recent network.
            return this._DAL.GetNetworkIdOfFeederMostUpdated(feederID, out networkID);
        }

        public virtual bool TryGetNetworkNominalAndTopologyForNetworkInTimeStamp(uint networkID, uint feederID, long startTimeTicks, long endTimeTicks, out double networkNominal, out TopologyEnum complianceTopologyType, bool isPreferLineToLine = false)
        {
            // isPreferLineToLine is passed to the DAL, which chooses the nominal form.
            return this._DAL.TryGetNetworkNominalAndTopologyForNetworkInTimeStamp(networkID, feederID, startTimeTicks, endTimeTicks, out networkNominal, out complianceTopologyType, isPreferLineToLine);
        }

        public virtual bool TryGetTopologyForFeederInTimeStamp(uint feederID, long startTimeTicks, long endTimeTicks, out TopologyEnum complianceTopologyType)
        {
            return this._DAL.TryGetTopologyOfFeederInTimeStamp(feederID, startTimeTicks, endTimeTicks, out complianceTopologyType);
        }

        public virtual bool TryGetNetworkNominalOfNetworkInTimeStamp(uint networkID, uint feederID, long startTimeTicks, long endTimeTicks, out double networkNominal, bool isPreferLineToLine = false)
        {
            return this._DAL.TryGetNetworkNominalOfNetworkInTimeStamp(networkID, feederID, startTimeTicks, endTimeTicks, out networkNominal, isPreferLineToLine);
        }

        #endregion Phases in Network

        /// <summary>
        /// Gets the channel configurations.
        /// </summary>
        /// <param name="channelID">The channel ID.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="channelConfig">The channel configuration.</param>
        /// <returns>bool result.</returns>
        public virtual bool GetChannelConfigurations(uint channelID, long startTime, long endTime, out IDConfigurationCollectionByTime<BaseValue> channelConfig)
        {
            // Returns the channel's settings over the range, grouped by time.
            return this._DAL.GetChannelConfigurations(channelID, startTime, endTime, out channelConfig);
        }

        public List<TopologyAndStartEndTime> GetTopologiesListAcoordingToFeederID(uint feederID, long startTime, long endTime)
        {
            return _DAL.GetTopologiesListAcoordingToFeederID(feederID, startTime, endTime);
        }

        public IDConfigurationsSortedByTime<BaseValue> GetChannelConfigurationByTime(uint channel, StandardConfigurationEnum configurationName, FENROBEXType type, long startTime, long endTime)
        {
            // Returns the values of one channel setting in the range, in time order.
            return this._DAL.GetChannelConfigurationByTime(channel, configurationName, type, startTime, endTime);
        }

        public void GetNetworkToFeeders(uint networkId, long startTime, long endTime, out List<uint> feeders)
        {
            this._DAL.GetNetworkToFeeders(networkId, startTime, endTime, out feeders);
        }

        public List<IDAndStartEndTimes> GetChannelsAccordingToElectricalConfiguration(uint networkID, uint feederID, TagConfigEnum tag, long startTime, long endTime)
        {
            // Returns the channels tagged for the network and feeder in the range, each with its
            // validity times.
            return this._DAL.GetChannelsAccordingToElectricalConfiguration(networkID, feederID, tag, startTime, endTime);
        }

        public bool GetLastChannelsAccordingToElectricalConfiguration(uint networkID, uint feederID, TagConfigEnum tag, out uint result)
        {
            // Returns only the most recent channel for the tag; the result is false when none
            // exists.
            return this._DAL.GetMostUpdateChannelAccordingToElectricalConfigurationIfExists(networkID, feederID, tag, out result);
        }

        public List<IDAndStartEndTimes> GetChannelsAccordingToElectricalConfiguration(MeasurementParameterBase parameter, long startTime, long endTime)
        {
            // Works from a measurement parameter instead of explicit ids, through
            // DataObjectBuilderUtils, which receives this component.
            return DataObjectBuilderUtils.GetListOfChannelsFromParameter(this, parameter, startTime, endTime);
        }

        /// <summary>
        /// Try gets channel mapping by time.
        /// </summary>
        /// <param name="startTime">start time.</param>
        /// <param name="endTime">end time.</param>
        /// <param name="virtualChannel">virtual channel.</param>
        /// <param name="physicalChannelsByTime">physical channels.</param>
        /// <returns>True if virtual channel exists and false in all other cases.</returns>
        public bool TryGetChannelMappingByTime(long startTime, long endTime, uint virtualChannel, out ChannelMappingSortedByTime physicalChannelsByTime)
        {
            // Returns false when the virtual channel does not exist.
            return _DAL.TryGetChannelsMappingByTime(startTime, endTime, virtualChannel, out physicalChannelsByTime);
        }

        public HashSet<uint> GetVoltageCurrentChannelsForStage1(long startTime, long endTime)
        {
            return this._DAL.GetVoltageCurrentChannelsForStage1(startTime, endTime);
        }

        public uint GetFrequncyChannelTypeByTime(long startTime, long endTime, out long freqStartTime, out long freqEndTime)
        {
            // The out times give the span during which the returned frequency channel type
            // applies.
            return this._DAL.GetFrequncyChannelTypeByTime(startTime, endTime, out freqStartTime, out freqEndTime);
        }

        public void GetChannelTypeByTime(ChannelTypeEnum channelType, long startTime, long endTime, out Dictionary<uint, IDConfigurationsSortedByTime<BaseValue>> res)
        {
            this._DAL.GetChannelTypeByTime(channelType, startTime, endTime, out res);
        }

        /// <summary>
        /// Gets the current nominal.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="feederID">The feeder identifier.</param>
        /// <param name="nominalConfigsByTime">The nominal configs by time.</param>
        /// <returns>bool result.</returns>
        public bool GetCurrentNominal(long startTime, long endTime, uint feederID, out List<ConfigurationValueAndTimes<BaseValue>> nominalConfigsByTime)
        {
            // Returns the current nominal values of the feeder over the range, with their times.
            return this._DAL.GetCurrentNominal(startTime, endTime, feederID, out nominalConfigsByTime);
        }

        public void GetElectricalMappingInTimeRange(long startTime, long endTime, out Dictionary<uint, ChannelTypeEnum> electricalChannels, out Dictionary<uint, TopologyEnum> feederToTopology, out Dictionary<uint, uint> feederToNetwork)
        {
            // The physical and virtual channel lists are discarded. The DAL's out order puts
            // feederToNetwork before feederToTopology, the reverse of this method's order.
            this._DAL.GetElectricalMappingInTimeRange(startTime, endTime, out electricalChannels, out feederToNetwork, out feederToTopology, out _, out _);
        }

        public override void GetElectricalMappingFeederToNetwork(long startTime, long endTime, out Dictionary<uint, uint> feederToNetwork)
        {
            this._DAL.GetElectricalMappingFeederToNetwork(startTime, endTime, out feederToNetwork);
        }

        public IEnumerable<uint> GetAllEnabledVirtualChannelsByTime(long timestamp)
        {
            // Returns the virtual channels enabled at the given time.
            return _DAL.GetAllEnabledVirtualChannelsByTime(timestamp);
        }

        public override uint GetLastNetworkForFeeder(long startTime, long endTime, uint feederID)
        {
            // Returns the network last assigned to the feeder within the range.
            return _DAL.GetLastNetworkForFeeder(startTime, endTime, feederID);
        }

        #region Compliances

        public void InsertOrUpdateCompliance(string complianceName, List<long> startComplianceTimeTicksList,
            List<long> endComplianceTimeTicksList, uint source, uint feeder, uint network, List<string> XMLOnlyChapterSummaryList, List<byte[]> complianceFullDataList)
        {
            // The start, end, summary and data lists are passed through unchanged for the DAL to
            // store as separate ranges of one compliance at one measure point.
            _DAL.InsertOrUpdateCompliance(complianceName, startComplianceTimeTicksList,
            endComplianceTimeTicksList, source, feeder, network, XMLOnlyChapterSummaryList, complianceFullDataList);
        }

        #endregion Compliances

        #region ParameterOfUnit ParamtersDataFetching

        public virtual void InsertParameters(IEnumerable<ParameterOfUnit> paramList)
        {
            // Virtual so derived components can add steps around storing parameters.
            _DAL.InsertParameters(paramList);
        }

        public string GetAllComponentParametersStr()
        {
            // Serialises the component's parameters to text with ParameterOfUnitUtils.
            return ParameterOfUnitUtils.WriteParammeterOfUnits(_DAL.GetAllComponentParameters());
        }

        public List<ParameterOfUnit> GetAllComponentParameters()
        {
            return _DAL.GetAllComponentParameters();
        }

        public void UpdateDataFetchMethod(ParameterOfUnit paramOfUnit)
        {
            // After a fetch method changes, ParameterToFetchType keeps its old map until
            // UpdateParameterAndCalcToFetchType rebuilds it.
            _DAL.UpdateDataFetchMethod(paramOfUnit);
        }

        #endregion ParameterOfUnit ParamtersDataFetching

        #region Nominals
        public float GetNominalForParameter(MeasurementParameterBase param)
        {
            // Searches from tick 0 to PQZDateTime.MaxValue and ignores the success flag. On
            // failure the result is -1, or 0 when a harmonic-current frequency lookup found
            // nothing.
            float nominal;
            TryGetNominalConfig(param, 0, PQZDateTime.MaxValue.TicksTelroLor, out nominal);
            return nominal;
        }

        /// <summary>
        /// Tries to receive the nominal configuration value.
        /// </summary>
        /// <param name="parameter">Measurement parameter.</param>
        /// <param name="startTime">Start time in PQZ format.</param>
        /// <param name="endTime">End time in PQZ format.</param>
        /// <param name="value">resulted nominal configuration value.</param>
        /// <returns>Returns true if receive the nominal configuration value and false in other case.</returns>
        public virtual bool TryGetNominalConfig(MeasurementParameterBase parameter, long startTime, long endTime, out float value)
        {
            // Starts at -1 so a failed lookup returns -1, except where a branch sets another
            // value.
            value = -1;
            try
            {
                var stdParam = parameter as StandardMeasurementParameter;
                if (stdParam != null)
                {
                    // For harmonic current groups the nominal frequency is returned instead of a
                    // level nominal.
                    if (stdParam.Group == Group.CURRENT_HARM || stdParam.Group == Group.CURRENT_HARM_MIN)//take frequency band (50/60Hz)
                    {
                        ConfigurationParameterBase frequncyBandConfig = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ELECTRICAL_NOMINAL_FREQUENCY);
                        // When the frequency changed within the range, the last entry is used.
                        List<ConfigurationValueAndTimes<BaseValue>> frequncyBandRes = this._DAL.GetConfigurationByTime(frequncyBandConfig, startTime, endTime);
                        if (frequncyBandRes != null && frequncyBandRes.Count > 0)
                        {
                            var freqConfigAndVal = frequncyBandRes.Last().Value as FENROBEXValue<double>;
                            if (freqConfigAndVal != null)
                            {
                                value = (float)freqConfigAndVal.Value;
                                return true;
                            }
                        }

                        // A harmonic group without a usable frequency returns 0 and false, not -1.
                        value = 0;
                        return false;
                    }
                }

                // Every other parameter, including non-standard ones, gets its nominal from the
                // DAL.
                return this._DAL.TryGetLastNominalValue(parameter, startTime, endTime, out value);
            }
            catch
            {
                // Any exception gives false, with value at -1 or whatever was set before the
                // failure.
                return false;
            }
        }

        /// <summary>
        /// Tries to receive the specific nominal configuration.
        /// </summary>
        /// <param name="parameter">Measurement parameter.</param>
        /// <param name="startTime">Starting time in ticks.</param>
        /// <param name="endTime">End time in ticks.</param>
        /// <param name="value">resulted value.</param>
        /// <returns>return if succeded to get nominal value</returns>
        public virtual bool TryGetNominalConfig(StandardMeasurementParameter parameter, long startTime, long endTime, out double value)
        {
            // Double-precision variant for standard parameters, with the same harmonic-frequency
            // substitution.
            value = -1;
            try
            {
                if (parameter.Group == Group.CURRENT_HARM || parameter.Group == Group.CURRENT_HARM_MIN)//take frequency band (50/60Hz)
                {
                    ConfigurationParameterBase frequncyBandConfig = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ELECTRICAL_NOMINAL_FREQUENCY);
                    List<ConfigurationValueAndTimes<BaseValue>> frequncyBandRes = this._DAL.GetConfigurationByTime(frequncyBandConfig, startTime, endTime);
                    // An empty frequency history returns false with value -1.
                    if (frequncyBandRes.Count == 0)
                    {
                        return false;
                    }

                    FENROBEXValue<double> freqConfigAndVal = frequncyBandRes.Last().Value as FENROBEXValue<double>;
                    if (freqConfigAndVal != null)
                    {
                        value = freqConfigAndVal.Value;
                        return true;
                    }

                    return false;
                }
                else
                {
                    // Non-harmonic groups use the DAL's nominal configuration lookup.
                    return this._DAL.TryGetNominalConfig(parameter, startTime, endTime, out value);
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Tries to receive the specific nominal configuration.
        /// </summary>
        /// <param name="parameter">Measurement parameter.</param>
        /// <param name="startTime">Starting time in ticks.</param>
        /// <param name="endTime">End time in ticks.</param>
        /// <param name="valueList">resulted values .</param>
        /// <returns>return if succeded to get nominal value</returns>
        public bool TryGetNominalConfigListInTimeRange(StandardMeasurementParameter parameter, long startTime, long endTime, out List<long> startTimeList, out List<long> endTimeList, out List<float> valueList)
        {
            // All three outputs stay null on failure or exception.
            valueList = null;
            startTimeList = null;
            endTimeList = null;
            try
            {
                // Nominals for VOLTAGE_AV and its minimum and maximum groups are multiplied by √2.
                // For example, 230 becomes about 325.27.
                if (parameter.Group == Group.VOLTAGE_AV || parameter.Group == Group.VOLTAGE_AV_MIN || parameter.Group == Group.VOLTAGE_AV_MAX)
                {
                    if (this._DAL.TryGetNominalConfigList(parameter, startTime, endTime, out startTimeList, out endTimeList, out valueList))
                    {
                        for (int i = 0; i < valueList.Count; i++)
                        {
                            // The multiplication changes the list the DAL returned, in place.
                            valueList[i] *= (float)Math.Sqrt(2);
                        }

                        return true;
                    }

                    return false;
                }
                else
                {
                    // Other groups get the DAL's list unchanged.
                    return this._DAL.TryGetNominalConfigList(parameter, startTime, endTime, out startTimeList, out endTimeList, out valueList);
                }
            }
            catch
            {
                return false;
            }
        }

        #endregion Nominals

        #region Fetch type for component
        /// <summary>
        /// Builds the map lazily with double-checked locking. The second null test inside the lock
        /// stops two threads from both building it. The map is filled completely before it is
        /// assigned, so a reader sees either null or a finished map.
        /// </summary>
        public Dictionary<ParameterAndCalcBase, FetchingMethodEnum> ParameterToFetchType
        {
            get
            {
                if (_parameterToFetchType == null)
                {
                    lock (_parameterToFetchTypeLock)
                    {
                        if (_parameterToFetchType == null)
                        {
                            Dictionary<ParameterAndCalcBase, FetchingMethodEnum> newMap = new Dictionary<ParameterAndCalcBase, FetchingMethodEnum>();
                            foreach (ParameterOfUnit paramOfUnit in _DAL.GetAllComponentParameters())
                            {
                                // When two parameters give the same key, the later one's fetching
                                // method overwrites the earlier.
                                newMap[paramOfUnit.GetParameter().GetParameterAndCalc()] = paramOfUnit.FetchingMethod;
                            }

                            _parameterToFetchType = newMap;
                        }
                    }
                }

                return _parameterToFetchType;
            }
        }

        public void UpdateParameterAndCalcToFetchType()
        {
            lock (_parameterToFetchTypeLock)
            {
                // Rebuilds from the DAL and replaces the reference in one step. Readers that
                // already hold the old map keep using it.
                Dictionary<ParameterAndCalcBase, FetchingMethodEnum> newMap = new Dictionary<ParameterAndCalcBase, FetchingMethodEnum>();
                foreach (ParameterOfUnit paramOfUnit in _DAL.GetAllComponentParameters())
                {
                    newMap[paramOfUnit.GetParameter().GetParameterAndCalc()] = paramOfUnit.FetchingMethod;
                }

                _parameterToFetchType = newMap;
            }
        }
        #endregion

        /// <summary>
        /// Syncs the time  and convert it ToPQZDateTime for recalc resolution 1.
        /// </summary>
        /// <param name="startTimeInTicks">The start time ticks list.</param>
        /// <param name="endTimeInTicks">The end time ticks  list.</param>
        public void SyncTimeForResolution1(List<long> startTimeList, List<long> endTimeList, out HashSet<long> roundedStartTimeList, out HashSet<long> roundedEndTimeList)
        {
            // Rounds each start and end pair through the DAL helper. The hash sets drop repeated
            // rounded times, so overlapping inputs produce each boundary once. The two input lists
            // must have the same length.
            roundedStartTimeList = new HashSet<long>();
            roundedEndTimeList = new HashSet<long>();
            for (int i = 0; i < startTimeList.Count; i++)
            {
                FENROBEXLocalComponentDAL.CreateTimeListsForRecalcSummary(startTimeList[i], endTimeList[i], ref roundedStartTimeList, ref roundedEndTimeList);
            }
        }

        /// <summary>
        /// Try to change status of Files Table fot all the respective files. 
        /// running a query :
        /// update files set status = status+100 where (status %100) = status;
        /// </summary>
        /// <returns> True: if succeeded. False: otherwise </returns>
        public bool ChangeStatusProcessedToProcessedAlredy()
        {
            // Passes the Files table name; the DAL runs the status update.
            return _DAL.ChangeStatusProcessedToProcessedAlredy(FILES_TABLE_NAME);
        }

        public int GetNumberOfRecordsInHistoriCalc()
        {
            // Returns the number of records in the history calculation table.
            return _DAL.GetNumberOfRecordInHistoryCalc();
        }

        /// <summary>
        /// Gets the estimated time to finish in seconds.
        /// </summary>
        /// <returns>estimated time left in seconds.</returns>
        public double GetEstimatedTimeToFinishInSeconds()
        {
            // Records waiting at resolution 1, times 60, divided by the measured ratio. For
            // example, 1,200 records at ratio 600 gives 120 seconds. A zero ratio gives infinity
            // or NaN through double division.
            return (this._DAL.NumberOfRecordsResultion1 * 60d) / _historyPerformance.RecalculatePerformanceRatioSummary1;
        }

        /// <summary>
        /// Gets the is it regular hours.
        /// </summary>
        /// <returns>bool value</returns>
        public List<int> GetNumberOfCalcGroups(bool isRegularHistoricalResolutions)
        {
            // Returns the calculation group numbers in use, for regular or other historical
            // resolutions.
            return _DAL.GetNumberOfCalcGroups(isRegularHistoricalResolutions);
        }

        /// <summary>
        /// Inserts the historical data.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="values">The values.</param>
        public void InsertHistoricalData(List<MeasurementParameterBase> parameter, long startTime, long endTime, List<float> values, bool calculateHistoricalTime = true)
        {
            // Writes only when there are parameters. The history bounds below are widened even
            // when nothing was written.
            if (parameter.Count > 0)
            {
                 _DAL.InsertHistoricalData(parameter, startTime, endTime, values);
            }

            // Callers that are re-inserting recalculated data pass false so the cached bounds stay
            // as they are.
            if (calculateHistoricalTime)
            {
                // If either bound is unknown, CalculateHistoryTimes must fill both, because both
                // are read through .Value next.
                if (!_historyStartTime.HasValue || !_historyEndTime.HasValue)
                {
                    CalculateHistoryTimes();
                }

                // The cached bounds only widen. A start of 500 with cached bounds 1,000 to 2,000
                // gives 500 to 2,000.
                if (_historyStartTime.Value.TicksTelroLor > startTime)
                {
                    _historyStartTime = new PQZDateTime(startTime);
                }

                if (_historyEndTime.Value.TicksTelroLor < endTime)
                {
                    _historyEndTime = new PQZDateTime(endTime);
                }
            }
        }

        public void InsertHistoricalData(List<MeasurementParameterBase> parameter, List<long> startTime, List<long> endTime, List<List<float>> values, bool calculateHistoricalTime = true, bool insertRecalcForSummariesEventsAndCompliance = false)
        {
            // Writes only when there are both parameters and ranges; the values are indexed per
            // range.
            if (parameter.Count > 0 && startTime.Count > 0)
            {
                 _DAL.InsertHistoricalData(parameter, startTime, endTime, values);
            }

            if (calculateHistoricalTime)
            {
                if (!_historyStartTime.HasValue || !_historyEndTime.HasValue)
                {
                    CalculateHistoryTimes();
                }

                // Each range can extend either bound, so the cache ends up spanning the earliest
                // start and latest end of the batch.
                for (int i = 0; i < startTime.Count; i++)
                {
                    long curStartTime = startTime[i];
                    long curEndTime = endTime[i];
                    if (_historyStartTime.Value.TicksTelroLor > curStartTime)
                    {
                        _historyStartTime = new PQZDateTime(curStartTime);
                    }

                    if (_historyEndTime.Value.TicksTelroLor < curEndTime)
                    {
                        _historyEndTime = new PQZDateTime(curEndTime);
                    }
                }
            }
        }

        public void GetRoundedTimeRangeList(List<long> startTimeList, List<long> endTimeList, out List<long> roundedStartTimeList, out List<long> roundedEndTimeList)
        {
            // Rounding is done by a static DAL helper, so no database is involved.
            FENROBEXLocalComponentDAL.GetRoundedTimeRangeList(startTimeList,endTimeList, out roundedStartTimeList, out roundedEndTimeList);
        }

        /// <summary>
        /// Inserts record to history calc table for resolution 1
        /// </summary>
        /// <param name="startTime">The start time ticks list.</param>
        /// <param name="endTime">The end time ticks  list.</param>
        /// <param name="isSummaryExists">if set to true it's mean that summary of this range already exists, otherwise false</param>
        /// <param name="calculateEvents">if set to true events will calculate on this range, otherwise false.</param>
        public void InsertResolutionRecordToCalcTable(List<long> startTime, List<long> endTime, bool isSummaryExists, bool calculateEvents, ref bool isNewInTimeCalcRecordExist, ref long lastCalcRecordTime)
        {
            // The DAL can set isNewInTimeCalcRecordExist and lastCalcRecordTime through the ref
            // arguments.
            this._DAL.InsertResolutionRecordToCalcTable(startTime, endTime, isSummaryExists, calculateEvents, ref isNewInTimeCalcRecordExist, ref lastCalcRecordTime);
        }

        public Dictionary<MeasurementParameterBase, long> GetLongestIntervalForPrms(long startTimeTicks, long endTimeTicks, List<MeasurementParameterBase> msrPrmList)
        {
            // Returns, per parameter, the longest stored interval in the range.
            return this._DAL.GetLongestIntervalForPrms(startTimeTicks, endTimeTicks, msrPrmList);
        }

        /// <summary>
        /// Inserts the historical data.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="values">The values.</param>
        public void InsertHistoricalData(List<MeasurementParameterBase> parameter, List<long> startTime, List<long> endTime, List<List<List<float>>> values, bool calculateHistoricalTime = true)
        {
            // Overload whose values have one more list level, passed to the DAL unchanged. The
            // history bounds are widened as in the other overloads.
            if (parameter.Count > 0 && startTime.Count > 0)
            {
                this._DAL.InsertHistoricalData(parameter, startTime, endTime, values);
            }

            if (calculateHistoricalTime)
            {
                if (!_historyStartTime.HasValue || !_historyEndTime.HasValue)
                {
                    CalculateHistoryTimes();
                }

                for (int i = 0; i < startTime.Count; i++)
                {
                    long curStartTime = startTime[i];
                    long curEndTime = endTime[i];
                    if (_historyStartTime.Value.TicksTelroLor > curStartTime)
                    {
                        _historyStartTime = new PQZDateTime(curStartTime);
                    }

                    if (_historyEndTime.Value.TicksTelroLor < curEndTime)
                    {
                        _historyEndTime = new PQZDateTime(curEndTime);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the time ticks for specific sync interval.
        /// </summary>
        /// <param name="minTimeID">minimal time id.</param>
        /// <param name="sync">The sync.</param>
        /// <returns>time in ticks.</returns>
        public void GetTimeInTicks(long minTimeID, string sync, out long startTimeInTicks)
        {
            // Turns a time id and sync interval into start ticks.
            _DAL.GetTimeInTicks(minTimeID, sync, out startTimeInTicks);
        }

        /// <summary>
        /// Gets first start time and last end time.
        /// </summary>
        /// <param name="minTimeID">The minimum time id.</param>
        /// <param name="maxTimeID">The maximum time id.</param>
        /// <returns>First start time and last end time</returns>
        public void GetTimeInTicks(long minTimeID, long maxTimeID, out long startTimeInTicks, out long endTimeInTicks)
        {
            _DAL.GetTimeInTicks(minTimeID, maxTimeID, out startTimeInTicks, out endTimeInTicks);
        }

        public Dictionary<MeasurementParameterBase, float> GetHistoricalPrmDataPercentage(long startTimeInTicks, long endTimeInTicks, List<MeasurementParameterBase> paramList)
        {
            // Returns per-parameter availability percentages for the range.
            return _DAL.GetHistoricalPrmDataPercentage(startTimeInTicks, endTimeInTicks, paramList);
        }

        /// <summary>
        /// Gets the availabilty percentage of historical data in a given time range.
        /// </summary>
        /// <param name="startTimeInTicks">The start time inticks.</param>
        /// <param name="endTimeInTicks">The end time inticks.</param>
        /// <returns>the availabilty percentage</returns>
        public float GetHistoricalDataPercentageInTimeRange(long startTimeInTicks, long endTimeInTicks)
        {
            // Returns one availability percentage for all historical data in the range.
            return this._DAL.GetHistoricalDataPercentageInTimeRange(startTimeInTicks, endTimeInTicks);
        }

        /// <summary>
        /// Gets the historical data.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="parameterList">The parameter list.</param>
        /// <returns>parameter data and time range</returns>
        public virtual Dictionary<MeasurementParameterBase, ParameterDataAndTimeRange<T>> GetHistoricalData<T>(long startTime, long endTime, List<MeasurementParameterBase> parameterList)
        {
            // Virtual so derived components can change how historical data is read.
            return this._DAL.GetHistoricalData<T>(startTime, endTime, parameterList);
        }

        /// <summary>
        /// Gets the historical data for all existing prms of the given sync interval.
        /// </summary>
        /// <param name="syncIntervalString">sync interval time.</param>
        /// <param name="startTimeInTicks">startTime.</param>
        /// <param name="endTimeInTicks">endtime.</param>
        /// <param name="includeHarmonics">include harmonics.</param>
        /// <returns>dictionary of params to it's data.</returns>
        public Dictionary<MeasurementParameterBase, ParameterDataAndTimeRange<T>> GetHistoricalDataOfSyncInterval<T>(
            string syncIntervalString,
            long startTimeInTicks,
            long endTimeInTicks,
            bool includeHarmonics)
        {
            // Asks the DAL which parameters are stored for the sync interval, then reads their
            // data for the requested range.
            List<MeasurementParameterBase> dbPrms;
            this._DAL.GetPrmsAndTimeRangeOfSyncInterval(syncIntervalString, out dbPrms);
            List<MeasurementParameterBase> prmsToRetreive;
            // With harmonics included, every stored parameter is read.
            if (includeHarmonics)
            {
                prmsToRetreive = dbPrms;
            }
            else
            {
                prmsToRetreive = new List<MeasurementParameterBase>();
                // Otherwise harmonic parameters are filtered out before the read.
                foreach (MeasurementParameterBase parameter in dbPrms)
                {
                    if (!parameter.IsHarmonicParameter)
                    {
                        prmsToRetreive.Add(parameter);
                    }
                }
            }

            return this._DAL.GetHistoricalData<T>(startTimeInTicks, endTimeInTicks, prmsToRetreive);
        }

        /// <summary>
        /// Gets the historical parameters time range.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="param">The param.</param>
        /// <returns>time range</returns>
        public List<Tuple<long, long>> GetHistoricalParametersTime(long startTime, long endTime, MeasurementParameterBase param)
        {
            // Returns the time ranges in which the parameter has data.
            return _DAL.GetHistoricalParametersTime(startTime, endTime, param);
        }

        public Dictionary<MeasurementParameterBase, bool> GetHistoryDataMappingExistance(List<MeasurementParameterBase> paramList, QuantityEnum originalQuantity)
        {
            Dictionary<MeasurementParameterBase, bool> result;
            // Reports, per parameter, whether a history mapping exists for it with the given
            // original quantity.
            _DAL.GetHistoryDataMappingExistance(paramList, out result, originalQuantity);
            return result;
        }


        /// <summary>
        /// Gets the lowest ID in base history index table.
        /// </summary>
        /// <returns>lowest ID and hist sync string.</returns>
        public Tuple<long, string> GetLowestTimeIDInBaseHistoryIndexTable()
        {
            // Returns the lowest time id in the base history index, with its sync text.
            return _DAL.GetLowestTimeIDInBaseHistoryIndexTable();
        }

        /// <summary>
        /// Gets the total num of records in base history index.
        /// </summary>
        /// <returns>Total num of records in base history index.</returns>
        public long GetTotalNumOfRecordsInBaseHistoryIndex()
        {
            // Returns the total record count of the base history index.
            return _DAL.GetTotalNumOfRecordsInBaseHistoryIndex();
        }

        /// <summary>
        /// Gets the total duration base history index.
        /// </summary>
        /// <param name="intervalOptions">The interval options.</param>
        /// <returns>Time span with time range.</returns>
        public PQZTimeSpan GetTotalDurationBaseHistoryIndex(List<string> intervalOptions)
        {
            // Sums durations over the given interval options.
            return _DAL.GetTotalDurationBaseHistoryIndex(intervalOptions);
        }

        /// <summary>
        /// Determines whether [is MSRPRM exists in summary data] [the specified MSR PRM].
        /// </summary>
        /// <param name="msrPrm">The MSR PRM.</param>
        /// <param name="isILExists">is I+L Exists.</param>
        /// <returns>
        ///   <c>true</c> if [is MSRPRM exists in summary data] [the specified MSR PRM]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsMsrPrmExistsInSummary(MeasurementParameterBase msrPrm, bool isILExists)
        {
            // Checks summary existence by parameter-code prefix. The code without harmonics is cut
            // off right after the first occurrence of the quantity's text, so any suffix after the
            // quantity is ignored in the lookup.
            string measurePrmAsStr = msrPrm.BuidCodeWithoutHarmonicFromParameter();
            string quantityToCut = msrPrm.Quantity.ToString();
            int indexOfQuantity = measurePrmAsStr.IndexOf(quantityToCut);
            indexOfQuantity += quantityToCut.Length;
            measurePrmAsStr = measurePrmAsStr.Remove(indexOfQuantity);

            // CURRENT_INSTANT_L is looked up under CURRENT_INSTANT, and only when the caller says
            // the I+L data exists.
            if (msrPrm.GroupCode == Group.CURRENT_INSTANT_L.ToString()) // I+L GROUP we want to check I:
            {
                if (!isILExists)
                {
                    return false;
                }

                measurePrmAsStr = measurePrmAsStr.Replace(Group.CURRENT_INSTANT_L.ToString(), Group.CURRENT_INSTANT.ToString());
            }
            else if (msrPrm.GroupCode == Group.MULTI_Q_SET.ToString()) // multi q_set group we want to check Q_set:
            {
                if (!isILExists) // Check if I+L exists only
                {
                    return false; // Because Group.MULTI_Q_SET = I+L
                }

                // MULTI_Q_SET becomes Q_SET, and "MULTI_" is then added at the front of the code,
                // so the lookup key starts with that prefix.
                measurePrmAsStr = measurePrmAsStr.Replace(Group.MULTI_Q_SET.ToString(), Group.Q_SET.ToString());
                measurePrmAsStr = measurePrmAsStr.Insert(0, "MULTI_");
            }

            // False asks the DAL for a prefix-style match, unlike IsExcectParamExistsInSummary.
            return _DAL.IsMsrPrmExistsInSummary(measurePrmAsStr, false);
        }

        /// <summary>
        /// Determines whether [is excect params exists in summary] [the specified MSR PRM].
        /// </summary>
        /// <param name="msrPrm">The MSR PRM.</param>
        /// <returns>
        ///   <c>true</c> if [is excect params exists in summary] [the specified MSR PRM]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsExcectParamExistsInSummary(MeasurementParameterBase msrPrm)
        {
            // Passes the full parameter text and true, so the DAL compares the exact code.
            return _DAL.IsMsrPrmExistsInSummary(msrPrm.ToString(), true);
        }

        public void NoneAndDeleteHistoricalData(long startTimeTicks, long endTimeTicks, List<MeasurementParameterBase> msrPrmList)
        {
            // Passes the parameter list and range to the DAL's combined none-and-delete operation.
            this._DAL.HistoricalDataNoneAndDelete(startTimeTicks, endTimeTicks, msrPrmList);
        }

        public void RemoveHistoricalData(long startTime, long endTime, bool isDeleteOverlapHistoricalData = false)
        {
            // With isDeleteOverlapHistoricalData set, the DAL may also remove records that only
            // partly overlap the range.
            this._DAL.RemoveHistoricalData(startTime, endTime, isDeleteOverlapHistoricalData);
        }

        public void RemoveHistoricalData(long maxTimeIDToDeleteFromBaseTable)
        {
            // Removes base-table history up to the given time id.
            this._DAL.RemoveHistoricalData(maxTimeIDToDeleteFromBaseTable);
        }

        /// <summary>
        /// Writes the math processor events.
        /// </summary>
        /// <param name="eventClass">The event class.</param>
        /// <param name="sevirity">The sevirity.</param>
        /// <param name="message">The message.</param>

        public void WriteMathProcessorEvents(EventClass eventClass, EventSeverity sevirity, string message)
        {
            // Builds an in-progress system event for this component, stamped with the current UTC
            // time, and stores it through the event manager.
            SystemEvent sysEvent = new SystemEvent(CompGuid, eventClass, PQZDateTime.UtcNowTelroLor, (byte)sevirity, message, "", "", "", EventStatusEnum.Inprogress);
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(sysEvent);
        }

        #region HistoricalCrossCalculation

        /// <summary>
        /// Inserts one calculation record per range. The record's configuration text is null for a
        /// null or empty list; otherwise it is the list joined with commas, prefixed by the
        /// time-range text and the %# separator when one is given. For example, {3, 7} with
        /// "1000@#2000" gives "1000@#2000%#3,7".
        /// </summary>
        public void InsertCalcTable<T>(int resolutionNum, ListValuesContainer<T> fenrobexValueList, int calcGroupNum, List<long> overlapStartTimeList, List<long> overlapEndTimeList, string timeRangeInString = null)
        {
            //all Grouping count only on the regular records becaus thr regular records are the base for the upper resolution and the base for the groupes
            string groupConf = null;
            if (fenrobexValueList == null)
            {
                // A null list yields a record with no configuration text, meaning no specific
                // items are listed.
                this._DAL.InsertNewRecordForCalculation(resolutionNum, overlapStartTimeList, overlapEndTimeList, (byte)calcGroupNum, groupConf, CalcEnum.NeedToCalc);
            }
            else
            {
                List<T> confToRecalc = fenrobexValueList.ToList();
                // An empty list falls through to the else branch below and gets the same null
                // configuration text as a null list.
                if (confToRecalc.Count > 0)
                {
                    if (timeRangeInString == null)
                    {
                        // String.Join calls ToString on each item, so numbers and strings join the
                        // same way.
                        groupConf = String.Join(",", confToRecalc);
                    }
                    else
                    {
                        groupConf = timeRangeInString + SeperatorBetweenTimeRangeAndConfForRefetch + String.Join(",", confToRecalc);
                    }

                    this._DAL.InsertNewRecordForCalculation(resolutionNum, overlapStartTimeList, overlapEndTimeList, (byte)calcGroupNum, groupConf, CalcEnum.NeedToCalc);
                }
                else
                {
                    this._DAL.InsertNewRecordForCalculation(resolutionNum, overlapStartTimeList, overlapEndTimeList, (byte)calcGroupNum, groupConf, CalcEnum.NeedToCalc);
                }
            }
        }

        /// <summary>
        /// Turns a recalculation request for [startTime, endTime] into calculation records under a
        /// group number taken from the DAL. Resolution 1 holds parameter recalculation, 1000 holds
        /// refetch, 200 holds the event configuration list, 100 holds the compliance list, and 300
        /// holds parameters to none-and-delete. The flags and operationConfiguration decide which
        /// are written and over which ranges.
        /// </summary>
        protected void DoRecalculateDataForResolution1(long startTime, long endTime, bool isResolution1Recalc, bool isEventRecalc, bool isComplianceRecalc, ConfigurationParameterAndValueContainer operationConfiguration)
        {
            List<long> overlapSyncedStartTimeList;
            List<long> overlapSyncedEndTimeList;

            ListValuesContainer<string> parameterInput;
            ListValuesContainer<string> eventParameters;
            ListValuesContainer<uint> configurationToRecalc;
            ListValuesContainer<string> complainceToRecalc;
            ListValuesContainer<string> parametersToNoneAndDelete;

            bool recalcWhileFetch = false;
            // Fetching during recalculation is on unless FENROBEX_CONFIG_FETCH_ON_RECALC is stored
            // as false.
            bool tryGet = TryGetLastConfiguration(StandardConfigurationEnum.FENROBEX_CONFIG_FETCH_ON_RECALC, out recalcWhileFetch);
            if (!tryGet)
            {
                recalcWhileFetch = true;
            }

            bool isEventOnRecalc;
            // Event recalculation is allowed unless FENROBEX_CONFIG_IS_RECALC_EVENT is stored as
            // false. When it is false, the caller's isEventRecalc is overridden.
            if (!TryGetLastConfiguration(StandardConfigurationEnum.FENROBEX_CONFIG_IS_RECALC_EVENT, out isEventOnRecalc))
            {
                isEventOnRecalc = true;
            }

            if (!isEventOnRecalc) // Do not recalculate events in recalculation mode.
            {
                isEventRecalc = false;
            }

            bool isDetectLog;
            // This flag picks where the overlap ranges come from: the derived
            // GetSyncedOverlapedTimeForResolution1 when it is off, or the DAL's summary overlaps
            // when it is on.
            if (!TryGetLastConfiguration(StandardConfigurationEnum.CLIENT_DATA_CHECK_DATA_FLAG_ON_FETCH, out isDetectLog))
            {
                isDetectLog = false;
            }

            // Every record this call writes for recalculation uses this group number.
            int recalcGroupNum = this._DAL.GetNextRecalcGroupNum();
            // Recalc and refetch records.
            string recalcConfigurationAndTime = null;
            int recalcAndRefetch = 0;
            // When fetching during recalculation, refetch records go in the next group number and
            // carry the request range as text. For example, group 5 with ticks 1000 to 2000 gives
            // group 6 and "1000@#2000".
            if (recalcWhileFetch)
            {
                recalcAndRefetch = recalcGroupNum + 1;
                recalcConfigurationAndTime = string.Format("{0}{1}{2}", startTime, TimeRangeSeperatorForRefetch, endTime);
            }

            int refetchGroupNum = 0;
            bool isParametersInserted = false;
            // Resolution number used for none-and-delete records.
            int resolutionForCalculateDataForPrms = 300;
            bool needToNoneAndDelete = false;

            if (!isDetectLog)
            {
                GetSyncedOverlapedTimeForResolution1(startTime, endTime, out overlapSyncedStartTimeList, out overlapSyncedEndTimeList);
            }
            else
            {
                this._DAL.GetSummaryOverlapedTimeRanges(startTime, endTime, false, out overlapSyncedStartTimeList, out overlapSyncedEndTimeList);
            }

            if (isResolution1Recalc)
            {
                // Three lists come from the request configuration. Empty parameter and refetch
                // lists are treated as null, so an empty list counts as "none".
                operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_PARAMETER_GROUP_TO_RECALCULATE, out parameterInput);
                operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.CLIENT_DATA_REFETCH_PARAMETERS, out eventParameters);
                operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_PARAMTERS_TO_NONE_AND_DELETE, out parametersToNoneAndDelete);

                if (parameterInput != null && parameterInput.Count == 0)
                {
                    parameterInput = null;
                }

                if (eventParameters != null && eventParameters.Count == 0)
                {
                    eventParameters = null;
                }

                if (parametersToNoneAndDelete != null && parametersToNoneAndDelete.Count > 0)
                {
                    needToNoneAndDelete = true;
                }

                // Neither list was given. All parameters are recalculated over the overlap ranges
                // with null configuration text, and a refetch of the whole request is queued only
                // when fetching during recalculation.
                if (parameterInput == null && eventParameters == null) //no parameters to recalc and refetch (insert history<Empty)
                {
                    isParametersInserted = true;
                    this.InsertCalcTable<string>(1, parameterInput, recalcGroupNum, overlapSyncedStartTimeList, overlapSyncedEndTimeList);

                    if (recalcWhileFetch)
                    {
                        refetchGroupNum = recalcAndRefetch;
                        // The flag stays set while the refetch record is written and the data
                        // fetcher is stopped. It is cleared once the stop has finished.
                        IsNeedToStopHistoricalDataFetch = true;
                        // Refetch records cover the whole requested range, not the overlap ranges,
                        // at resolution 1000.
                        this.InsertCalcTable<string>(MAX_NUMBER_OF_EVENTS_TO_INSERT_DB, eventParameters, recalcAndRefetch, new List<long>() { startTime }, new List<long>() { endTime });
                        // Wait blocks this thread until the fetcher's stop task completes.
                        FENROBEXDataFetcherManager.Instance.StopFetchHistoricalData(this as FENROBEXPhysicalComponent).Wait();
                        IsNeedToStopHistoricalDataFetch = false;
                    }
                }
                else if (parameterInput == null && eventParameters != null) //only refetch
                {
                    // Refetch only: the refetch record uses the recalculation group itself, and no
                    // resolution-1 record is written.
                    refetchGroupNum = recalcGroupNum;

                    IsNeedToStopHistoricalDataFetch = true;
                    this.InsertCalcTable<string>(MAX_NUMBER_OF_EVENTS_TO_INSERT_DB, eventParameters, recalcGroupNum, new List<long>() { startTime }, new List<long>() { endTime });
                    FENROBEXDataFetcherManager.Instance.StopFetchHistoricalData(this as FENROBEXPhysicalComponent).Wait();
                    IsNeedToStopHistoricalDataFetch = false;
                }
                else if (parameterInput != null && eventParameters == null) // insert (recalc all + just recalc)
                {
                    // Recalculation only: the listed parameters are recalculated over the overlap
                    // ranges, and refetchGroupNum points at the same group.
                    refetchGroupNum = recalcGroupNum;
                    this.InsertCalcTable<string>(1, parameterInput, recalcGroupNum, overlapSyncedStartTimeList, overlapSyncedEndTimeList);
                }
                else if (parameterInput != null && eventParameters != null) //both refetch and recalc
                {
                    // Both lists given: the parameters are recalculated in recalcGroupNum. The
                    // refetch record is written in the next group only when fetching during
                    // recalculation; otherwise refetchGroupNum stays 0 and no refetch is queued.
                    this.InsertCalcTable<string>(1, parameterInput, recalcGroupNum, overlapSyncedStartTimeList, overlapSyncedEndTimeList);

                    if (recalcWhileFetch)
                    {
                        refetchGroupNum = recalcAndRefetch;
                        IsNeedToStopHistoricalDataFetch = true;
                        this.InsertCalcTable<string>(MAX_NUMBER_OF_EVENTS_TO_INSERT_DB, eventParameters, recalcAndRefetch, new List<long>() { startTime }, new List<long>() { endTime });
                        FENROBEXDataFetcherManager.Instance.StopFetchHistoricalData(this as FENROBEXPhysicalComponent).Wait();
                        IsNeedToStopHistoricalDataFetch = false;
                    }
                }

                if (!isEventOnRecalc)
                {
                    isEventRecalc = false;
                }

                // The overlap ranges are clamped to the request so the event and compliance
                // records do not reach past it.
                Tuple<List<long>, List<long>> updatedTimeRanges = CutEdges(startTime, endTime, overlapSyncedStartTimeList, overlapSyncedEndTimeList);
                List<long> updatedCalcStartTime = updatedTimeRanges.Item1;
                List<long> updatedCalcEndTime = updatedTimeRanges.Item2;

                if (isParametersInserted) // only if recalc above 1 hour.
                {
                    // All parameters are being recalculated. Without fetching, event and
                    // compliance records with null lists cover the clamped ranges. With fetching,
                    // they go in the refetch group with empty range lists and carry the request
                    // range in their text.
                    if (!recalcWhileFetch)
                    {
                        if (updatedCalcStartTime.Count > 0)
                        {
                            this.InsertCalcTable<uint>(200, null, recalcGroupNum, updatedCalcStartTime, updatedCalcEndTime);
                            this.InsertCalcTable<string>(MAX_NUMBER_OF_EVENTS_TO_INSERT_DB / 10, null, recalcGroupNum, updatedCalcStartTime, updatedCalcEndTime);
                        }
                    }
                    else
                    {
                        List<long> updatedCalcStartTimeTemp = new List<long>();
                        List<long> updatedCalcEndTimeTemp = new List<long>();

                        // Single-item placeholder lists, so InsertCalcTable builds configuration
                        // text with the time-range prefix instead of null. For example, the int
                        // record's text is "1000@#2000%#-1".
                        ListValuesContainer<int> emptyIntList = new ListValuesContainer<int>() { -1 };
                        ListValuesContainer<string> emptyStrList = new ListValuesContainer<string>() { "##" };

                        this.InsertCalcTable<int>(200, emptyIntList, refetchGroupNum, updatedCalcStartTimeTemp, updatedCalcEndTimeTemp, recalcConfigurationAndTime);
                        this.InsertCalcTable<string>(MAX_NUMBER_OF_EVENTS_TO_INSERT_DB / 10, emptyStrList, refetchGroupNum, updatedCalcStartTimeTemp, updatedCalcEndTimeTemp, recalcConfigurationAndTime);
                    }
                }
                else
                {
                    // Only specific parameters or a refetch were asked for. Event and compliance
                    // records follow the two flags, using the lists from the request
                    // configuration.
                    if (isEventRecalc && isComplianceRecalc)
                    {
                        // Marks that new calculation records exist for the event recalculation
                        // just scheduled.
                        IsNewInTimeCalcRecordExist = true;
                        // Without a refetch, records cover the clamped ranges in the recalculation
                        // group. With a refetch, they go in refetchGroupNum with empty range lists
                        // and carry the request range as text.
                        if (eventParameters == null)
                        {
                            if (updatedCalcStartTime.Count > 0)
                            {
                                operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_EVENTS_TO_RECALCULATE, out configurationToRecalc);
                                operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_COMPLIANCE_TO_RECALCULATE, out complainceToRecalc);
                                this.InsertCalcTable<uint>(200, configurationToRecalc, recalcGroupNum, updatedCalcStartTime, updatedCalcEndTime);
                                this.InsertCalcTable<string>(MAX_NUMBER_OF_EVENTS_TO_INSERT_DB / 10, complainceToRecalc, recalcGroupNum, updatedCalcStartTime, updatedCalcEndTime);
                            }
                        }
                        else
                        {
                            List<long> updatedCalcStartTimeTemp = new List<long>();
                            List<long> updatedCalcEndTimeTemp = new List<long>();

                            operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_EVENTS_TO_RECALCULATE, out configurationToRecalc);
                            operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_COMPLIANCE_TO_RECALCULATE, out complainceToRecalc);
                            this.InsertCalcTable<uint>(200, configurationToRecalc, refetchGroupNum, updatedCalcStartTimeTemp, updatedCalcEndTimeTemp, recalcConfigurationAndTime);
                            this.InsertCalcTable<string>(MAX_NUMBER_OF_EVENTS_TO_INSERT_DB / 10, complainceToRecalc, refetchGroupNum, updatedCalcStartTimeTemp, updatedCalcEndTimeTemp, recalcConfigurationAndTime);
                        }
                    }
                    else if (isEventRecalc)
                    {
                        IsNewInTimeCalcRecordExist = true;
                        if (eventParameters == null)
                        {
                            if (updatedCalcStartTime.Count > 0)
                            {
                                operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_EVENTS_TO_RECALCULATE, out configurationToRecalc);
                                this.InsertCalcTable<uint>(200, configurationToRecalc, recalcGroupNum, updatedCalcStartTime, updatedCalcEndTime);
                            }
                        }
                        else
                        {
                            List<long> updatedCalcStartTimeTemp = new List<long>();
                            List<long> updatedCalcEndTimeTemp = new List<long>();

                            operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_EVENTS_TO_RECALCULATE, out configurationToRecalc);
                            this.InsertCalcTable<uint>(200, configurationToRecalc, refetchGroupNum, updatedCalcStartTimeTemp, updatedCalcEndTimeTemp, recalcConfigurationAndTime);
                        }
                    }
                    else if (isComplianceRecalc)
                    {
                        if (eventParameters == null)
                        {
                            if (updatedCalcStartTime.Count > 0)
                            {
                                operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_COMPLIANCE_TO_RECALCULATE, out complainceToRecalc);
                                this.InsertCalcTable<string>(MAX_NUMBER_OF_EVENTS_TO_INSERT_DB / 10, complainceToRecalc, recalcGroupNum, updatedCalcStartTime, updatedCalcEndTime);
                            }
                        }
                        else
                        {
                            List<long> updatedCalcStartTimeTemp = new List<long>();
                            List<long> updatedCalcEndTimeTemp = new List<long>();

                            operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_COMPLIANCE_TO_RECALCULATE, out complainceToRecalc);
                            this.InsertCalcTable<string>(MAX_NUMBER_OF_EVENTS_TO_INSERT_DB / 10, complainceToRecalc, refetchGroupNum, updatedCalcStartTimeTemp, updatedCalcEndTimeTemp, recalcConfigurationAndTime);
                        }
                    }
                }

                // None-and-delete records use the overlap ranges before clamping.
                if (needToNoneAndDelete)
                {
                    this.InsertCalcTable<string>(resolutionForCalculateDataForPrms, parametersToNoneAndDelete, recalcGroupNum, overlapSyncedStartTimeList, overlapSyncedEndTimeList);
                }
            }
            else // not update for resolution 1, only refetch or events or compliance.
            {
                // Resolution 1 is not recalculated, so only event, compliance and none-and-delete
                // records are scheduled, all in recalcGroupNum.
                Tuple<List<long>, List<long>> updatedTimeRanges = CutEdges(startTime, endTime, overlapSyncedStartTimeList, overlapSyncedEndTimeList);
                List<long> updatedCalcStartTime = updatedTimeRanges.Item1;
                List<long> updatedCalcEndTime = updatedTimeRanges.Item2;
                if (isEventRecalc && isComplianceRecalc)
                {
                    if (updatedCalcStartTime.Count > 0)
                    {
                        IsNewInTimeCalcRecordExist = true;
                        operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_EVENTS_TO_RECALCULATE, out configurationToRecalc);
                        operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_COMPLIANCE_TO_RECALCULATE, out complainceToRecalc);
                        this.InsertCalcTable<uint>(200, configurationToRecalc, recalcGroupNum, updatedCalcStartTime, updatedCalcEndTime);
                        this.InsertCalcTable<string>(MAX_NUMBER_OF_EVENTS_TO_INSERT_DB / 10, complainceToRecalc, recalcGroupNum, updatedCalcStartTime, updatedCalcEndTime);
                    }
                }
                else if (isEventRecalc)
                {
                    if (updatedCalcStartTime.Count > 0)
                    {
                        IsNewInTimeCalcRecordExist = true;
                        operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_EVENTS_TO_RECALCULATE, out configurationToRecalc);
                        this.InsertCalcTable<uint>(200, configurationToRecalc, recalcGroupNum, updatedCalcStartTime, updatedCalcEndTime);
                    }
                }
                else if (isComplianceRecalc)
                {
                    if (updatedCalcStartTime.Count > 0)
                    {
                        operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_COMPLIANCE_TO_RECALCULATE, out complainceToRecalc);
                        this.InsertCalcTable<string>(MAX_NUMBER_OF_EVENTS_TO_INSERT_DB / 10, complainceToRecalc, recalcGroupNum, updatedCalcStartTime, updatedCalcEndTime);
                    }
                }

                // In this branch the none-and-delete list is read here, because the resolution-1
                // branch above did not run.
                operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEX_CONFIG_PARAMTERS_TO_NONE_AND_DELETE, out parametersToNoneAndDelete);
                if (parametersToNoneAndDelete != null && parametersToNoneAndDelete.Count > 0)
                {
                    needToNoneAndDelete = true;
                }

                if (needToNoneAndDelete)
                {
                    this.InsertCalcTable<string>(resolutionForCalculateDataForPrms, parametersToNoneAndDelete, recalcGroupNum, overlapSyncedStartTimeList, overlapSyncedEndTimeList);
                }
            }

            // Empty, but not null, overlap lists mean no summary data overlapped the request. A
            // ClientRequestForRecalc system event is raised with the requested start and end as
            // text.
            if (overlapSyncedStartTimeList != null && overlapSyncedEndTimeList != null && overlapSyncedStartTimeList.Count == 0 && overlapSyncedEndTimeList.Count == 0)
            {
                SystemEvent recalcEvent = new SystemEvent(this.CompGuid, EventClass.ClientRequestForRecalc, PQZDateTime.UtcNowTelroLor,
                    new List<string>() { (new PQZDateTime(startTime)).ToString(), (new PQZDateTime(endTime)).ToString() }, (byte)30, string.Empty);
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(recalcEvent);
            }
        }

        /// <summary>
        /// Returns copies in which only the first start and the last end are clamped to the
        /// request. For example, ranges [0, 3600] and [3600, 7200] with request 1800 to 5400 become
        /// [1800, 3600] and [3600, 5400].
        /// </summary>
        private Tuple<List<long>, List<long>> CutEdges(long startTime, long endTime, List<long> startTimeList, List<long> endTimeList)
        {
            if (startTimeList != null && startTimeList.Count > 0)
            {
                List<long> tempStartTimeList = new List<long>(startTimeList);
                List<long> tempEndTimeList = new List<long>(endTimeList);
                if (tempStartTimeList.First() < startTime) //Cut start of first element
                {
                    tempStartTimeList[0] = startTime;
                }

                if (endTime < tempEndTimeList.Last()) //Cut end of last element
                {
                    tempEndTimeList[tempEndTimeList.Count - 1] = endTime;
                }

                return new Tuple<List<long>, List<long>>(tempStartTimeList, tempEndTimeList);
            }
            else
            {
                // Null or empty input is returned as it is, without copying.
                return new Tuple<List<long>, List<long>>(startTimeList, endTimeList);
            }
        }

        public Tuple<long, long> GetFirstRecordForCalculation(byte recalcGroupNum)
        {
            // Returns the start and end of the first record in the group.
            return _DAL.GetFirstRecordForCalculation(recalcGroupNum);
        }

        public void GetSummaryOverlapedTimeRanges(long requestStartTime, long requestEndTime, bool isNeedToUseSyncWithMaxOverlapTime, out List<long> overlapedSyncedStartTimeList, out List<long> overlapedSyncedEndTimeList)
        {
            // The flag is passed to the DAL, which uses it when syncing the overlap ranges.
            _DAL.GetSummaryOverlapedTimeRanges(requestStartTime, requestEndTime, isNeedToUseSyncWithMaxOverlapTime, out overlapedSyncedStartTimeList, out overlapedSyncedEndTimeList);
        }

        public long LastCalcRecordTime { get; set; }

        /// <summary>
        /// Gets the parameters for none and delete.
        /// </summary>
        /// <param name="prmSelectedForRecalc">The PRM selected for recalc (mainly for reclac mode).</param>
        /// <returns>Only from parameters that exists in component, because the param maybe comes from object that includes network around components</returns>
        public HashSet<StandardMeasurementParameter> GetParametersForNoneAndDelete(long startTime, long endTime, ConfigSelectedForRecalc<string> prmSelectedForRecalc)
        {
            // Reads the electrical mapping for the range, then asks the DAL for parameters based
            // on it. In recalculation mode with a selection, the parameters are filtered to the
            // selected groups and bases.
            Dictionary<uint, ChannelTypeEnum> allElectrical;
            Dictionary<uint, TopologyEnum> feederToTopology;
            Dictionary<uint, uint> feederToNetwork;
            List<uint> physicalChannels;
            List<uint> virtualChannels;
            this._DAL.GetElectricalMappingInTimeRange(startTime, endTime, out allElectrical, out feederToNetwork, out feederToTopology, out physicalChannels, out virtualChannels);
            if (prmSelectedForRecalc.IsReclacMode && prmSelectedForRecalc.SelectedConfigList != null)
            {
                List<Group> msrPrmGroupList;
                List<CalculationBase> msrPrmCalcBaseList;
                GetFilteredGroupAndBaseOfPrms(prmSelectedForRecalc, out msrPrmGroupList, out msrPrmCalcBaseList);

                return this._DAL.GetParametersForRecalcRes1(allElectrical, virtualChannels, feederToTopology, feederToNetwork, msrPrmGroupList, msrPrmCalcBaseList);
            }

            // Differs from GetParametersForRecalcRes1 only in this final true, which is passed to
            // the DAL when there is no selection.
            return this._DAL.GetParametersForRecalcRes1(allElectrical, virtualChannels, feederToTopology, feederToNetwork, true);
        }

        public HashSet<StandardMeasurementParameter> GetParametersForRecalcRes1(long startTime, long endTime, ConfigSelectedForRecalc<string> prmSelectedForRecalc)
        {
            Dictionary<uint, ChannelTypeEnum> allElectrical;
            Dictionary<uint, TopologyEnum> feederToTopology;
            Dictionary<uint, uint> feederToNetwork;
            List<uint> physicalChannels;
            List<uint> virtualChannels;
            this._DAL.GetElectricalMappingInTimeRange(startTime, endTime, out allElectrical, out feederToNetwork, out feederToTopology, out physicalChannels, out virtualChannels);
            if (prmSelectedForRecalc.IsReclacMode && prmSelectedForRecalc.SelectedConfigList != null)
            {
                List<Group> msrPrmGroupList;
                List<CalculationBase> msrPrmCalcBaseList;
                GetFilteredGroupAndBaseOfPrms(prmSelectedForRecalc, out msrPrmGroupList, out msrPrmCalcBaseList);

                return this._DAL.GetParametersForRecalcRes1(allElectrical, virtualChannels, feederToTopology, feederToNetwork, msrPrmGroupList, msrPrmCalcBaseList);
            }

            // Passes false where GetParametersForNoneAndDelete passes true; everything else is the
            // same.
            return this._DAL.GetParametersForRecalcRes1(allElectrical, virtualChannels, feederToTopology, feederToNetwork, false);
        }

        public ICollection<string> GetParametersForRecalc(int resolution, long startTime, long endTime, ConfigSelectedForRecalc<string> prmSelectedForRecalc,
                    IntervalSynchronized intervalSynchronized = IntervalSynchronized.OnTimeMask)
        {
            Dictionary<uint, ChannelTypeEnum> allElectrical;
            Dictionary<uint, TopologyEnum> feederToTopology;
            Dictionary<uint, uint> feederToNetwork;
            List<uint> physicalChannels;
            List<uint> virtualChannels;

            // Only resolutions 2 and 3 are handled. Any other resolution returns null after the
            // mapping has been read.
            this._DAL.GetElectricalMappingInTimeRange(startTime, endTime, out allElectrical, out feederToNetwork, out feederToTopology, out physicalChannels, out virtualChannels);
            if (prmSelectedForRecalc.IsReclacMode && prmSelectedForRecalc.SelectedConfigList != null)
            {
                List<Group> msrPrmGroupList;
                List<CalculationBase> msrPrmCalcBaseList;
                GetFilteredGroupAndBaseOfPrms(prmSelectedForRecalc, out msrPrmGroupList, out msrPrmCalcBaseList);

                // Include hourly and daily resolution
                switch (resolution)
                {
                    // Resolution 2 with a selection is filtered by the selected groups and
                    // calculation bases.
                    case 2:
                        return this._DAL.GetParametersForRecalcRes(allElectrical, virtualChannels, feederToTopology, feederToNetwork, 
                                                                   (byte)2, msrPrmGroupList, msrPrmCalcBaseList, 
                                                                   IntervalSynchronized.OnTimeMask);
                    case 3:
                        return this._DAL.GetParametersForRecalcRes(allElectrical, virtualChannels, feederToTopology, feederToNetwork, 
                                                                   (byte)3, msrPrmGroupList, msrPrmCalcBaseList, 
                                                                   IntervalSynchronized.OnTimeMask);
                    default:
                        return null;
                }
            }
            else
            {
                // Include hourly and daily resolution
                switch (resolution)
                {
                    // Without a selection, all parameters of the mapping are used for the
                    // resolution.
                    case 2:
                        return this._DAL.GetParametersForRecalcRes(allElectrical, virtualChannels, feederToTopology, feederToNetwork, 
                                                                   (byte)2, 
                                                                   IntervalSynchronized.OnTimeMask);
                    case 3:
                        return this._DAL.GetParametersForRecalcRes(allElectrical, 
                                                                   virtualChannels, 
                                                                   feederToTopology, 
                                                                   feederToNetwork, 
                                                                   (byte)3, 
                                                                   IntervalSynchronized.OnTimeMask);
                    default:
                        return null;
                }
            }
        }

        public int UpdateRecordForCalculation(int resolution, int recalcGroupNum)
        {
            // A component that is not Started reports 0 and leaves the records untouched.
            if (this.CompStatus != ComponentStatus.Started)
            {
                return 0;
            }
            // The group number is narrowed to a byte here, as in the other calls that pass group
            // numbers to the DAL.
            return this._DAL.UpdateRecordForCalculation(resolution, (byte)recalcGroupNum);
        }

        public void UpdateRecordStartTimeForCalculation(long startTime, int resolution, byte recalcGroupNum)
        {
            this._DAL.UpdateRecordStartTimeForCalculation(startTime, resolution, recalcGroupNum);
        }

        public TimeRangeContainer GetCalcTimeRange(int resolution, int recalcGroupNum, CalcEnum calcStatusEnum = CalcEnum.InCalc)
        {
            // By default returns ranges whose status is InCalc.
            return _DAL.GetCalcTimeRange(resolution, recalcGroupNum, calcStatusEnum);
        }

        public string GetConfiguratioForRecalcGroup(int recalcGroup, int resolution, CalcEnum calcEnum)
        {
            // Returns the configuration text stored on the group's records at that resolution and
            // status.
            return _DAL.GetConfiguratioForRecalcGroup(recalcGroup, resolution, calcEnum);
        }

        public void SetRecalcGroupNum(int recalcGroupNum)
        {
            // Sets the DAL's current group. The group number is narrowed to a byte.
            this._DAL.CalculatedGroupNum = (byte)recalcGroupNum;
        }

        /// <summary>
        /// if this.RefetchGroupNum !=0 we will save all data from the Refetch from this group!
        /// or else we will save the data to all groups.
        /// </summary>
        public byte RefetchGroupNum { get; set; }

        /// <summary>
        /// Recalculates stored history in batches of numberOfRowsToRecalcTogether rows taken from
        /// the front of the container's time lists. The results are written back without touching
        /// the cached history bounds. For resolution 2, the written time ranges are also collected
        /// per table in the out lists.
        /// </summary>
        public void RecalcHistoricalDataAndReturnTimeRange(int historyResolution, int numberOfRowsToRecalcTogether,
            int numberOfUpdatesRows, double resolutionInSeconds, double lowerResolutionInSec, string intervalStr, TimeRangeContainer timeRangeContainer,
            ICollection<string> parameterCollection, ConfigSelectedForRecalc<string> prmSelectedForRecalc,
            out List<List<long>> startTimeListOfLists, out List<List<long>> endTimeListOfLists)
        {
            // The out lists stay null when there is no parameter mapping.
            startTimeListOfLists = null;
            endTimeListOfLists = null;

            // Get parameter mapping for recalculated parameters
            List<string> listOfIgnoredPrms;
            // Parameters the DAL leaves out of the mapping are returned in listOfIgnoredPrms and
            // passed back to RecalcGivenParameters.
            Dictionary<string, Dictionary<string, HistoryDataColumns>> paramMapping =
                _DAL.GetParamMappingRes(parameterCollection, prmSelectedForRecalc, out listOfIgnoredPrms);

            if (paramMapping != null && paramMapping.Count != 0)
            {
                List<List<MeasurementParameterBase>> paramOutList;
                List<List<List<float>>> valueOutList;

                // Upper bound on passes. For example, 250 rows at 100 per pass gives 3 passes of
                // 100, 100 and 50 rows.
                double timeSegmentCount = Math.Ceiling(numberOfUpdatesRows / (double)numberOfRowsToRecalcTogether);

                startTimeListOfLists = new List<List<long>>();
                endTimeListOfLists = new List<List<long>>();

                // Loop over the containers - each container contain "numberOfRowsToRecalcTogether" and after we
                // iterrate over the first container we get a new one from DB
                for (int loopCounter = 0; loopCounter < timeSegmentCount; loopCounter++)
                {
                    List<List<long>> raiseUpStartTimeListOfLists;
                    List<List<long>> raiseUpEndTimeListOfLists;

                    // Select the recalculated time ranges
                    List<long> rawTimeStart = timeRangeContainer.StartTimeList;
                    // The start and end lists are read from the container again on each pass,
                    // because processed rows are removed from their front below.
                    List<long> rawTimeEnd = timeRangeContainer.EndTimeList;

                    // In case we don't have new rows to update
                    if (rawTimeStart.Count == 0)
                    {
                        // Stops early when no rows remain.
                        break;
                    }
                    
                    // Temporary time range list
                    TimeRangeContainer tempTimeRangeContainer = new TimeRangeContainer();
                    // Run over the selected "numberOfRowsToRecalcTogether" rows
                    int currentCounter = 0;
                    // Collects up to numberOfRowsToRecalcTogether ranges from index 0, stopping
                    // early when fewer rows are left.
                    for (; currentCounter < numberOfRowsToRecalcTogether; currentCounter++)
                    {
                        if (currentCounter == timeRangeContainer.StartTimeList.Count)
                        {
                            break;
                        }

                        long startTime = timeRangeContainer.StartTimeList[currentCounter];
                        long endTime = timeRangeContainer.EndTimeList[currentCounter];

                        tempTimeRangeContainer.AddTimeRange(startTime, endTime);
                    }

                    // A true return skips writing for this batch; its rows are still removed
                    // below.
                    bool isPrmNotEmptyAnymore = _DAL.RecalcGivenParameters(historyResolution, tempTimeRangeContainer, intervalStr, listOfIgnoredPrms, paramMapping,
                        out paramOutList, out raiseUpStartTimeListOfLists, out raiseUpEndTimeListOfLists, out valueOutList);

                    // Update the segment for the next pass
                    rawTimeStart.RemoveRange(0, currentCounter);
                    // The processed rows are removed from the front of the start and end lists, so
                    // the next pass starts at the next unprocessed row.
                    rawTimeEnd.RemoveRange(0, currentCounter);

                    int lengthOfList = valueOutList.Count;
                    // Results come back per table: a parameter list, time lists and value lists
                    // that share one index.
                    if (!isPrmNotEmptyAnymore)
                    {
                        // Loop over all tables
                        for (int parameterGroupCounter = 0; parameterGroupCounter < lengthOfList; parameterGroupCounter++)
                        {
                            List<MeasurementParameterBase> updatedParamCollection = paramOutList[parameterGroupCounter];
                            List<long> rawStartTimeCollection = raiseUpStartTimeListOfLists[parameterGroupCounter];
                            List<long> rawEndTimeCollection = raiseUpEndTimeListOfLists[parameterGroupCounter];
                            // Only resolution 2 collects the written ranges. The per-table lists
                            // are created on first use and extended on later passes.
                            if (historyResolution == 2)
                            {
                                if (startTimeListOfLists.Count < (parameterGroupCounter + 1)) // first time
                                {
                                    List<long> temp = new List<long>();
                                    temp.AddRange(rawStartTimeCollection);
                                    startTimeListOfLists.Add(temp);
                                }
                                else
                                {
                                    startTimeListOfLists[parameterGroupCounter].AddRange(rawStartTimeCollection);
                                }

                                if (endTimeListOfLists.Count < (parameterGroupCounter + 1)) // first time
                                {
                                    List<long> temp = new List<long>();
                                    temp.AddRange(rawEndTimeCollection);
                                    endTimeListOfLists.Add(temp);
                                }
                                else
                                {
                                    endTimeListOfLists[parameterGroupCounter].AddRange(rawEndTimeCollection);
                                }
                            }

                            List<List<float>> updatedValueList = valueOutList[parameterGroupCounter];

                            // False keeps the cached history bounds unchanged, because this
                            // rewrites data that already exists.
                            this.InsertHistoricalData(updatedParamCollection, rawStartTimeCollection, rawEndTimeCollection, updatedValueList, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Non-generic form that lets the caller choose the status and supply the configuration
        /// text directly.
        /// </summary>
        public void InsertCalcTable(int resolution, List<long> startTimeList, List<long> endTimeList, byte calcGroupNum, CalcEnum calcType = CalcEnum.NeedToCalc, string groupConf = null)
        {
            this._DAL.InsertNewRecordForCalculation(resolution, startTimeList, endTimeList, calcGroupNum, groupConf, calcType);
        }
        public void UpdateRecordGroup(int oldGroup, int newCalcGroup)
        {
            this._DAL.UpdateRecordGroup(oldGroup, newCalcGroup);
        }

        public void UpdateRecordConf(int calcGroup, int resolution, string groupConf)
        {
            this._DAL.UpdateRecordConf(calcGroup, resolution, groupConf);
        }

        public int UpdateRecordsResolution(int oldResolution, int newResolution, int calcGroup, int oldResolutionForRecalcPrms)
        {
            // Returns the count the DAL reports after moving records to the new resolution.
            return this._DAL.UpdateRecordResolution(oldResolution, newResolution, calcGroup, oldResolutionForRecalcPrms);
        }

        public void UpdateRecordTimeRangeAndResolution(int oldResolution, int newResolution, long newStartTimeinTicks, long newEndTimeInTicks, int calcGroup)
        {
            this._DAL.UpdateRecordTimeRangeAndResolution(oldResolution, newResolution, newStartTimeinTicks, newEndTimeInTicks, calcGroup);
        }

        public int UpdateRecordResolutionInTimeRange(int oldResolution, int newResolution, int calcGroup, long endTimeInTicks, bool isRelatedToStart, bool isRemoveDuplicateStatus)
        {
            // Returns the count the DAL reports; the two flags control how the DAL matches records
            // against endTimeInTicks.
            return this._DAL.UpdateRecordResolutionInTimeRange(oldResolution, newResolution, calcGroup, endTimeInTicks, isRelatedToStart, isRemoveDuplicateStatus);
        }

        public void UpdateRecordGroupAndResolution(int oldResolution, int newResolution, int oldGroup, int newCalcGroup)
        {
            this._DAL.UpdateRecordGroupAndResolution(oldResolution, newResolution, oldGroup, newCalcGroup);
        }

        public bool IsResolutionExistsInGroup(int resolution, int calcGroup)
        {
            return this._DAL.IsResolutionExistsInGroup(resolution, calcGroup);
        }

        public bool IsRecordsExistsInGroupAtTimeRange(long startTimeInTicks, long endTimeInTicks, int calcGroup)
        {
            return this._DAL.IsRecordsExistsInGroupAtTimeRange(startTimeInTicks, endTimeInTicks, calcGroup);
        }

        public double GetCalcPercentAtTimeRange(long startTimeInTicks, long endTimeInTicks, int calcGroup, params int[] res)
        {
            // Percentage of the range covered by calculation records of the given resolutions in
            // the group. For example, 250 covered ticks of a 1,000-tick range gives 25.
            double calcTimeSpanInTicks = this._DAL.GetTotalCalcDurationAtTimeRange(startTimeInTicks, endTimeInTicks, calcGroup, res);
            long rangeFilter = endTimeInTicks - startTimeInTicks;

            double calcPercentage = calcTimeSpanInTicks / rangeFilter * 100;

            // Capped at 100, since overlapping records can sum to more than the range length.
            if (calcPercentage > 100d)
            {
                calcPercentage = 100d;
            }

            return calcPercentage;
        }

        public bool IsSomeOfResolutionsExistsInGroup(System.Collections.Generic.HashSet<int> resolutions, int calcGroup)
        {
            return this._DAL.IsSomeOfResolutionsExistsInGroup(resolutions, calcGroup);
        }

        public bool IsExistsInRecalc(int resolution, int calcGroup)
        {
            return this._DAL.IsExistsInRecalcTable(resolution, calcGroup);
        }

        public void RemoveAllNeedToRecalcRecords()
        {
            this._DAL.RemoveAllNeedToRecalcRecords();
        }

        public void RemoveMultipleRecordsForCalculation(long startTime, long endTime, int resolution,
            byte recalcGroupNum, CalcEnum recalcEnum = CalcEnum.InCalc)
        {
            // The status enum goes to the DAL as an int, and the DAL argument order differs from
            // this method's.
            this._DAL.RemoveMultipleRecordsForCalculation(startTime, endTime, resolution, (int)recalcEnum, recalcGroupNum);
        }

        public void RemoveRecalcRecords(int resolution, int recalcGroupNum, CalcEnum recalcEnum = CalcEnum.InCalc)
        {
            // Removes the group's records at that resolution with the given status, InCalc by
            // default.
            this._DAL.RemoveRecordForCalculation(resolution, (int)recalcEnum, (byte)recalcGroupNum);
        }
        #endregion HistoricalCrossCalculation

        #region Logging

        public override List<LogEventRecord> GetLogEventRecords(string owner, LogEventLevelEnum logEventEnum, long startTime, long endTime, int maxNumLogs)
        {
            // Returns at most maxNumLogs records of the given owner and level in the range.
            return this._DAL.GetLogEventRecords(owner, logEventEnum, startTime, endTime, maxNumLogs);
        }

        public override void RemoveAllLogEventRecords()
        {
            this._DAL.RemoveAllEventsRecords();
        }
        #endregion Logging

        #region Utils

        public bool TryOpenConnection()
        {
            // Tries to open the DAL connection and reports whether it succeeded.
            return this.DAL.TryOpenConnection();
        }

        public void GetDBSizeAndLimitation(out double DBSizeInMegaByte, out double freeDBSizeInMegaByte)
        {
            // Returns the database size and the free space, in megabytes.
            this._DAL.GetDBSizeAndLimitation(out DBSizeInMegaByte, out freeDBSizeInMegaByte);
        }

        /// <summary>
        /// Gets the free size in database in For test only - percentage only
        /// </summary>
        /// <param name="freeSizeInDBInMB">Size in MB.</param>
        public void GetFreeSizeInDB(out double freeSizeInDBInMB)
        {
            // Returns the free database space in megabytes.
            this._DAL.GetFreeSizeInDB(out freeSizeInDBInMB);
        }

        public bool IsNeedToUpdateDBNeedToDeleteSize()
        {
            return this._DAL.IsNeedToUpdateDBNeedToDeleteSize();
        }

        public TimeSpan GetLocalGMTOffset(DateTime dateTime, out bool isComponentUseComponentTimeZone)
        {
            // The OS time zone is used when GENERAL_USE_LOCAL_OS_TIME_ZONE is set. Otherwise the
            // stored zone id is used, and the local zone is the fallback if anything throws, such
            // as an unknown id.
            bool isUseLocal = this.GetLastConfiguration<bool>(StandardConfigurationEnum.GENERAL_USE_LOCAL_OS_TIME_ZONE);
            TimeSpan timeSpanDifference;
            try
            {
                if (isUseLocal)
                {
                    timeSpanDifference = TimeZoneInfo.Local.GetUtcOffset(dateTime);
                }
                else
                {
                    var zoneFromDB = this.GetLastConfiguration<string>(StandardConfigurationEnum.GENERAL_COMPONENT_TIMEZONE_STRING);
                    // TimeZoneInfo.GetUtcOffset applies that zone's daylight-saving rule at
                    // dateTime, so the result can differ within one year.
                    timeSpanDifference = TimeZoneInfo.FindSystemTimeZoneById(zoneFromDB).GetUtcOffset(dateTime);
                }
            }
            catch
            {
                timeSpanDifference = TimeZoneInfo.Local.GetUtcOffset(dateTime);
            }

            // The flag reflects only the setting. It is true even when a bad stored id forced the
            // local offset above.
            isComponentUseComponentTimeZone = !isUseLocal;
            return timeSpanDifference;
        }

        public uint GetComponentTimeZoneID()
        {
            uint ID = 0;
            // Returns the index the time-zone mapping gives for the zone id, either the local zone
            // or the stored one.
            if (this.GetLastConfiguration<bool>(StandardConfigurationEnum.GENERAL_USE_LOCAL_OS_TIME_ZONE))
            {
                TimeZoneMapping.Instance.TryGetTimeZoneIndex(TimeZoneInfo.Local.Id, out ID);
            }
            else
            {
                TimeZoneInfo ZoneInfo;
                try
                {
                    ZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(this.GetLastConfiguration<string>(StandardConfigurationEnum.GENERAL_COMPONENT_TIMEZONE_STRING));
                }
                catch
                {
                    // An unknown stored id falls back to the local zone before the index is looked
                    // up.
                    ZoneInfo = TimeZoneInfo.Local;
                }

                TimeZoneMapping.Instance.TryGetTimeZoneIndex(ZoneInfo.Id, out ID);
            }

            return ID;
        }

        public string GetComponentTimeZoneStr()
        {
            if (this.GetLastConfiguration<bool>(StandardConfigurationEnum.GENERAL_USE_LOCAL_OS_TIME_ZONE))
            {
                return TimeZoneInfo.Local.Id;
            }
            else
            {
                String gmtStr = this.GetLastConfiguration<string>(StandardConfigurationEnum.GENERAL_COMPONENT_TIMEZONE_STRING);
                // With no stored zone string, the local OS zone id is returned.
                if (gmtStr == null)
                {
                    return TimeZoneInfo.Local.Id;
                }
                else
                {
                    return gmtStr;
                }
            }
        }

        public string GetComponentSerial()
        {
            // Returns the stored device serial setting as a string.
            return this.GetLastConfiguration<string>(StandardConfigurationEnum.CHANNEL_MODULE_DEVICE_SERIAL);
        }

        /// <summary>
        /// Determines whether component type is push.
        /// </summary>
        /// <returns>
        ///   <c>True</c> if it is push componenet flaged via configuration; otherwise, <c>false</c>.
        /// </returns>
        internal bool IsPushComponent()
        {
            byte isPush;
            // True only when GENERAL_COMPONENT_TYPE exists and equals the Push value; a missing
            // setting gives false.
            return _DAL.TryGetLastConfiguration<byte>(StandardConfigurationEnum.GENERAL_COMPONENT_TYPE, out isPush) && isPush == (byte)ComponentTypeEnum.Push;
        }

        #endregion Utils

        #region Configurations
        /// <summary>
        /// Derived classes apply a changed setting to the running system.
        /// </summary>
        protected abstract void UpdateConfigurationChangesInSystem(ConfigurationParameterAndValue configAndVal);

        protected bool GetHistoricalStartTime(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // The cached start is recomputed when it is unknown or still at either PQZDateTime
            // extreme.
            if (!this._historyStartTime.HasValue || this._historyStartTime.Value == PQZDateTime.MaxValue || this._historyStartTime.Value == PQZDateTime.MinValue)
            {
                CalculateHistoryTimes();
            }

            PQZDateTime retVal = this._historyStartTime.Value;
            // The stored start is shifted back by the configured history time shift, undoing the
            // shift ShiftTimeIfNeeded applies. With no valid shift setting the cached value is
            // returned unchanged.
            var timeShiftConfAndValue = this.GetLastConfiguration(StandardConfigurationEnum.MISC_HISTORY_OR_HOUR_SHIFT_FROM_TIME_TAG);
            if (timeShiftConfAndValue != null && timeShiftConfAndValue.Status == PQZStatus.OK && timeShiftConfAndValue.ConfigurationValue != null)
            {
                FENROBEXValue<long> timeShiftFENROBEXValue = timeShiftConfAndValue.ConfigurationValue as FENROBEXValue<long>;
                if (timeShiftFENROBEXValue != null)
                {
                    long timeShift = timeShiftFENROBEXValue.Value;
                    retVal += new PQZTimeSpan(-timeShift);
                }
            }

            // Returns true on every path, with status OK.
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<PQZDateTime>(retVal, config.ParameterType), PQZStatus.OK);
            return true;
        }

        public bool GetHistoricalEndTime(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Unlike the start time, only a missing or MinValue end triggers recomputation;
            // MaxValue is returned as it is.
            if (!this._historyEndTime.HasValue || this._historyEndTime.Value == PQZDateTime.MinValue)
            {
                CalculateHistoryTimes();
            }

            PQZDateTime retVal = this._historyEndTime.Value;
            var timeShiftConfAndValue = this.GetLastConfiguration(StandardConfigurationEnum.MISC_HISTORY_OR_HOUR_SHIFT_FROM_TIME_TAG);
            if (timeShiftConfAndValue != null && timeShiftConfAndValue.Status == PQZStatus.OK && timeShiftConfAndValue.ConfigurationValue != null)
            {
                FENROBEXValue<long> timeShiftFENROBEXValue = timeShiftConfAndValue.ConfigurationValue as FENROBEXValue<long>;
                if (timeShiftFENROBEXValue != null)
                {
                    long timeShift = timeShiftFENROBEXValue.Value;
                    // The same reverse shift as for the start time.
                    retVal += new PQZTimeSpan(-timeShift);
                }
            }

            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<PQZDateTime>(retVal, config.ParameterType), PQZStatus.OK);
            return true;
        }

        protected bool GetHistoricalDataCalculationState(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Reports the current CalculationState as a byte.
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<byte>((byte)this.CalculationState, config.ParameterType), PQZStatus.OK);
            return true;
        }

        /// <summary>
        /// Gets the size of the DBin MB.
        /// </summary>
        /// <value>
        /// The size of the DBin MB.
        /// </value>
        public double GetDBSizeInUseInMB()
        {
            // Asks the DAL on every call, unlike GetDBSizeInUseINMB, which caches the size.
            double sizeOfDB;

            this._DAL.GetDBSize(out sizeOfDB);
            return sizeOfDB;
        }

        protected bool GetDBSizeInUseINMB(out ConfigurationParameterAndValue value)
        {
            // Asks the DAL for the size only when the last request is more than
            // NUMBER_OF_MINUTES_TO_REQUEST_DB_SIZE minutes old. The first call always asks,
            // because _lastRequestDBSize starts at MinValue.
            if ((DateTime.Now - this._lastRequestDBSize).TotalMinutes > NUMBER_OF_MINUTES_TO_REQUEST_DB_SIZE)
            {
                this._DAL.GetDBSize(out _lstDBSIze);
                this._lastRequestDBSize = DateTime.Now;
            }

            // The cached size is reported as a REAL8 value.
            FENROBEXValue<double> retVal = new FENROBEXValue<double>(this._lstDBSIze, FENROBEXType.REAL8);

            value = new ConfigurationParameterAndValue(StandardConfigurationEnum.FENROBEX_CONFIG_DB_SIZE_IN_USE_INMB, retVal);
            // Marked Pending rather than OK.
            value.Status = PQZStatus.Pending;

            return true;
        }

        /// <summary>
        /// Reads the size limit from the DAL on each call.
        /// </summary>
        protected bool IsDBSizeLimited(out ConfigurationParameterAndValue value)
        {
            double sizeLimitation;
            this._DAL.GetDBSizeLimit(out sizeLimitation);
            FENROBEXValue<double> MBLimit = new FENROBEXValue<double>(sizeLimitation, FENROBEXType.REAL8);
            value = new ConfigurationParameterAndValue(StandardConfigurationEnum.FENROBEX_CONFIG_LIMIT_DB_SIZE_INMB, MBLimit);

            return true;
        }
        /// <summary>
        /// Public equivalent of IsDBSizeLimited, returning the same configuration.
        /// </summary>
        public bool GetDBLimitSizeInMB(out ConfigurationParameterAndValue value)
        {
            double sizeLimitation;
            this._DAL.GetDBSizeLimit(out sizeLimitation);
            FENROBEXValue<double> MBLimit = new FENROBEXValue<double>(sizeLimitation, FENROBEXType.REAL8);
            value = new ConfigurationParameterAndValue(StandardConfigurationEnum.FENROBEX_CONFIG_LIMIT_DB_SIZE_INMB, MBLimit);

            return true;
        }

        protected bool GetLicenseDataDurationLimitInMonths(out ConfigurationParameterAndValue value)
        {
            // Reports the DAL's duration limit as an INT4 value.
            FENROBEXValue<int> durationLimit = new FENROBEXValue<int>(this._DAL.DBLicenseLimitByDuration(), FENROBEXType.INT4);
            value = new ConfigurationParameterAndValue(StandardConfigurationEnum.DB_LICENSE_DURATION_MONTHS, durationLimit);

            return true;
        }

        protected bool GetGuid(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Reports the component id as text.
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<String>(this._compID.ToString(), config.ParameterType), PQZStatus.OK);
            return true;
        }

        protected bool GetLastEventID(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Reports the newest event id the DAL has stored.
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<long>(this._DAL.GetLastEventID(), config.ParameterType), PQZStatus.OK);
            return true;
        }

        protected bool GetDBType(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Reports the DAL's database type name as text.
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<String>(this._DAL.DBType.ToString(), config.ParameterType), PQZStatus.OK);
            return true;
        }

        protected bool GetDBURL(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Reports the data source string the DAL returns.
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<String>(this._DAL.GetDataBaseSource(), config.ParameterType), PQZStatus.OK);
            return true;
        }

        protected bool GetDBUserName(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Reports the user name string the DAL returns.
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<String>(this._DAL.GetDatBaseUserName(), config.ParameterType), PQZStatus.OK);
            return true;
        }

        protected bool GetDBPassword(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Reports the password string the DAL returns, typed as the configuration requests.
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<String>(this._DAL.GetDataBasePassword(), config.ParameterType), PQZStatus.OK);
            return true;
        }

        /// <summary>
        /// Gets the icon that matches the tree background.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="value">Returns icon file in 32x32 - one byte at a time.</param>
        /// <returns>True, always.</returns>
        protected bool GetComponentTreeIcon(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // The icon bytes come from the configuration manager for this component's UnitType.
            string unitType = this.UnitType;
            List<byte> netIdentityInfo = FENROBEXConfigurationManager.Instance.GetTreeIconByUnitType(unitType);

            ListValuesContainer<byte> iconList = new ListValuesContainer<byte>();
            iconList.AddRange(netIdentityInfo);

            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<ListValuesContainer<byte>>(iconList, FENROBEXType.VINT1), PQZStatus.OK);
            return true;
        }

        /// <summary>
        /// Gets the icon that matches the mapping tree background.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="value">Returns icon file in 48x48 - one byte at a time.</param>
        /// <returns>True, always.</returns>
        protected bool GetComponentMapIcon(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Same as GetComponentTreeIcon, but for the map icon.
            string unitType = this.UnitType;
            List<byte> netIdentityInfo = FENROBEXConfigurationManager.Instance.GetMapIconByUnitType(unitType);

            ListValuesContainer<byte> iconList = new ListValuesContainer<byte>();
            iconList.AddRange(netIdentityInfo);

            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<ListValuesContainer<byte>>(iconList, FENROBEXType.VINT1), PQZStatus.OK);
            return true;
        }

        protected bool GetIsInDeleteDataStatus(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Reports the IsInDeleteDataStatus flag.
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<bool>(this.IsInDeleteDataStatus, config.ParameterType), PQZStatus.OK);
            return true;
        }

        protected bool GetComplainceSupported(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Lists every compliance the compliance manager makes available; nothing here is
            // specific to this component.
            List<string> complianceSupportedList = new List<string>(FENROBEXComplianceManager.Instance.GetAllAvailableCompliances());
            ListValuesContainer<string> complianceSupporteContainer = new ListValuesContainer<string>();
            complianceSupporteContainer.AddRange(complianceSupportedList);
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<ListValuesContainer<string>>(complianceSupporteContainer, FENROBEXType.VSTRING), PQZStatus.OK);
            return true;
        }

        protected bool GetLastComplaincesChapterSummary(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Returns the latest compliance summaries for this component's measure points, through
            // the compliance manager.
            List<string> complainceLastSummaryList = new List<string>(FENROBEXComplianceManager.Instance.GetLastComplianceInAllMsrPoint(this));

            ListValuesContainer<string> complianceLastSummaryContainer = new ListValuesContainer<string>();
            complianceLastSummaryContainer.AddRange(complainceLastSummaryList);
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<ListValuesContainer<string>>(complianceLastSummaryContainer, FENROBEXType.VSTRING), PQZStatus.OK);
            return true;
        }

        #region HistoricalCrossCalculation

        protected bool GetHistoricalDataCalculationProgress(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            float datProgress = 100;
            // Real progress is reported only when historical processing is enabled; otherwise 100.
            if (this.IsComponentHistoricalProcessEnable)
            {
                datProgress = this.CalculateHistoricalDataProgress;
            }

            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<float>(datProgress, config.ParameterType), PQZStatus.OK);
            return true;
        }

        protected bool GetIsHistoricalDataCalculating(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Reports the IsComponentCalcHistorical flag as it stands.
            bool isHistoricalCal = this.IsComponentCalcHistorical;
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<bool>(isHistoricalCal, config.ParameterType), PQZStatus.OK);
            return true;
        }

        protected bool GetHistoricalDataEstimatedTimeLeftInSec(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // The value is computed by GetEstimatedTimeToFinishInSeconds, so a zero performance
            // ratio passes through as infinity or NaN.
            double estimatedTimeLeftInSec = this.GetEstimatedTimeToFinishInSeconds();
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<double>(estimatedTimeLeftInSec, config.ParameterType), PQZStatus.OK);
            return true;
        }

        protected bool GetDataBaseStatus(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Reports the DAL connection status as a byte.
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<byte>((byte)this._DAL.ConnectionStatus, config.ParameterType), PQZStatus.OK);
            return true;
        }

        protected bool GetIsComponentFinisedCalculate(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            bool isFinishCalc = false;
            PQZDateTime firstConfTime = this._DAL.GetHistoricalDataStartTime();
            int numOfRecordsToCalc = this.GetNumberOfRecordsInHistoriCalc();

            // Finished means history has started (a start time other than MaxValue) and no records
            // are waiting in the history calculation table.
            if (firstConfTime != PQZDateTime.MaxValue && numOfRecordsToCalc == 0)
            {
                isFinishCalc = true;
            }

            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<bool>(isFinishCalc, config.ParameterType), PQZStatus.OK);
            return true;
        }

        /// <summary>
        /// Looser than GetIsComponentFinisedCalculate: only the presence of a history start time is
        /// checked.
        /// </summary>
        protected bool GetIsComponentFinisedCalculateFirstTime(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // COMPLIANCE_FINISHED_CALC option indicates the end of calc ASAP.
            // We just want to ahve some history data to do this. So an existance of few records for every parameter is enough.
            // No need to wait for the update to finish.
            bool isFinishCalc = false;
            if (this._DAL.GetHistoricalDataStartTime() != PQZDateTime.MaxValue)
            {
                isFinishCalc = true;
            }

            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<bool>(isFinishCalc, config.ParameterType), PQZStatus.OK);
            return true;
        }
        #endregion HistoricalCrossCalculation

        #region Security

        protected bool GetPermissionLevel(StandardConfiguration config, Guid? sessionID, out ConfigurationParameterAndValue value)
        {
            value = null;
            PermissionLevel level;
            // Needs a session id and a permission level known to the security manager; otherwise
            // the result is false with a null value.
            if (sessionID.HasValue && FENROBEXSecurityManager.Instance.TryGetComponentPermissionLevel(sessionID.Value, this._compID, out level))
            {
                // A Blocked level also returns false with a null value, the same as when no level
                // is known.
                if (level == PermissionLevel.Blocked)
                {
                    return false;
                }

                value = new ConfigurationParameterAndValue(config, new FENROBEXValue<byte>((byte)level, config.ParameterType), PQZStatus.OK);
                return true;
            }

            return false;
        }

        #endregion Security
        #region Parameters

        protected bool GetSupportedSyncIntervals(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Lists every sync interval that has data in the database.
            List<string> syncIntervals = _DAL.GetAllSyncIntervalsInDB();
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(syncIntervals), config.ParameterType), PQZStatus.OK);
            return true;
        }

        protected bool GetParametersNotCalculateByServer(StandardConfiguration config, out ConfigurationParameterAndValue value)
        {
            // Lists the parameters the server does not calculate.
            List<string> prms = _DAL.GetParametersNotCalculateByServer();
            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(prms), config.ParameterType), PQZStatus.OK);
            return true;
        }
        #endregion

        #endregion Configurations

        protected void WriteLog(string msg, EventLogEntryType type)
        {
            // Writes straight to the Windows Application log with a fixed event id, separately
            // from the Log event.
            EventLog.WriteEntry("Application", msg, type, 888);
        }

        /// <summary>
        /// Checks whether every voltage channel reports the same full-wave value. If so, that
        /// value, truncated to an integer, is stored as STD_RES_VALUE and the method returns false.
        /// It returns true when no common value was found.
        /// </summary>
        protected bool SetVoltageLevel(ConfigurationParameterAndValueContainer confParams, PQZDateTime timeStamp)
        {
            // One channel-tag configuration object is reused for each lookup by changing its
            // Channel. The channel of 1 passed here is overwritten before the first use.
            ChannelConfiguration channelTag = new ChannelConfiguration(StandardConfigurationEnum.ELECTRICAL_CHANNEL_TAG, FENROBEXType.UINT1, 1); //get channel tag
            double voltageLevel = -1;
            bool baseValueForAll = false;
            // Exceptions raised while handling an entry are caught, and that entry is skipped.
            foreach (var configAndValue in confParams)
            {
                try
                {
                    ChannelConfiguration newConfChannel = configAndValue.ConfigurationParameter as ChannelConfiguration;
                    // Only per-channel MISC_VOLTAGE_FULL_WAVE entries are considered.
                    if (newConfChannel == null || newConfChannel.ParameterEnum != StandardConfigurationEnum.MISC_VOLTAGE_FULL_WAVE)
                    {
                        continue;
                    }

                    channelTag.Channel = newConfChannel.Channel;
                    ConfigurationParameterAndValue channelTagConfAndVal = this.GetLastConfiguration(channelTag);
                    // A channel with no stored tag is skipped.
                    if (channelTagConfAndVal.ConfigurationValue == null || channelTagConfAndVal.ConfigurationValue is NoValue)
                    {
                        continue;
                    }

                    TagConfigEnum tagConf = (TagConfigEnum)((channelTagConfAndVal.ConfigurationValue as FENROBEXValue<byte>).Value);
                    //only V values tags.
                    if ((int)tagConf >= 1 && (int)tagConf <= 7)
                    {
                        // The first voltage channel sets the reference level. -1 marks the level
                        // as not yet set.
                        if (voltageLevel == -1)
                        {
                            voltageLevel = (configAndValue.ConfigurationValue as FENROBEXValue<double>).Value;
                            baseValueForAll = true;
                            continue;
                        }

                        // Each later voltage channel is compared with the reference, and
                        // baseValueForAll is overwritten with the result of that comparison.
                        if (voltageLevel == (configAndValue.ConfigurationValue as FENROBEXValue<double>).Value)
                        {
                            baseValueForAll = true;
                        }
                        else
                        {
                            baseValueForAll = false;
                        }
                    }
                }
                catch
                {
                }
            }

            // With a single voltage channel the flag is already true, and its value is stored.
            if (baseValueForAll)
            {
                bool isNewValue;
                // Truncated to an integer before storing. For example, 230.7 is stored as 230.
                int value = (int)voltageLevel;
                this._DAL.SetConfiguration(new StandardConfiguration(StandardConfigurationEnum.STD_RES_VALUE, FENROBEXType.REAL8), new FENROBEXValue<double>((double)value, FENROBEXType.REAL8), timeStamp.TicksTelroLor, out isNewValue);
                // Returns false after storing a common level.
                return false;
            }

            // Returns true when no voltage channel was found or the last comparison found a
            // different value.
            return true;
        }

        internal void GetFilteredGroupAndBaseOfPrms(ConfigSelectedForRecalc<string> prmSelectedForRecalc, out List<Group> msrPrmGroupList, out List<CalculationBase> msrPrmCalcBaseList)
        {
            // Fills two lists that share an index, one group and one calculation base per selected
            // parameter, in selection order.
            msrPrmGroupList = new List<Group>();
            msrPrmCalcBaseList = new List<CalculationBase>();
            Group group;
            string groupStr = null;
            CalculationBase calcBase = default(CalculationBase);
            for (int i = 0; i < prmSelectedForRecalc.SelectedConfigList.Count; i++)
            {
                // The group is returned as text and the calculation base as a value.
                MeasurementParameterFactory.GetGroupAndCalculationBaseFromParameter(prmSelectedForRecalc.SelectedConfigList[i], out groupStr, out calcBase);
                // Enum.TryParse sets group to its default value on failure, so an unknown group
                // name is still added, as the enum's default.
                Enum.TryParse(groupStr, out group);
                msrPrmGroupList.Add(group);
                msrPrmCalcBaseList.Add(calcBase);
            }
        }
    }
}
