/*
 * Composes the values of a data request from the raw parameters read from storage. Init first
 * fixes the sync duration, the response time grid and the sync mode; InitMapping then builds one
 * tree per root parameter in _mapping, choosing a calculation base for each requested parameter
 * through FindBestCalcBase and the derived-class hooks. Each chunk of root data goes through
 * BuildParametersForOneRootParameter, which adjusts, aggregates and resamples it into the tree's
 * sync history. ClosePartialSyncData finishes aggregations still holding data, and
 * InitFinalResultsInParameterContainer copies the results into the caller's container. Every later
 * step reads the time lists, sync duration and flags that Init sets.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Synchronize;
using TelroLor;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.DataComposer.Aggregate;
using FENROBEX.Server.MathProcessor;
using FENROBEX.Server.MathProcessor.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Managers.DataComposer.ParametersComposer
{
    /// <summary>
    /// Base for request composers. It keeps the per-request mapping trees, response time grids and
    /// status bookkeeping, and leaves the choice of calculation bases, aggregation and historical
    /// data handling to derived classes through the protected abstract methods below.
    /// </summary>
    public abstract class BaseParametersComposer
    {
        /// <summary>
        /// Limit on the number of harmonics in a harmonics parameter, shared with derived classes.
        /// </summary>
        protected const int MAX_HARMONICS_IN_HARMONICS_PARAM = 30;

        /// <summary>
        /// Trees keyed by Root. Each tree describes how the final (requested) parameters are
        /// derived from one root parameter, whose data is fed in chunk by chunk through
        /// BuildParametersForOneRootParameter.
        /// </summary>
        protected ParametersMappingCollection _mapping;

        /// <summary>
        /// Every parameter placed in a tree, whether root, middle or final, points to that tree's
        /// Root. InitMappingWithFinalParameter reads it to reuse a tree that already holds a needed
        /// parameter instead of building a second tree for it.
        /// </summary>
        protected Dictionary<MeasurementParameterBase, Root> _paramToRoot = new Dictionary<MeasurementParameterBase, Root>();

        /// <summary>
        /// Start time of each response point. The sync routines resample data onto this grid; in
        /// the no-sync mode it is replaced by the timestamps of the data itself.
        /// </summary>
        protected List<long> _finalResponseStartTimeList = new List<long>();
        /// <summary>
        /// Request window after any shift. It is exposed as RequestStartTime and RequestEndTime and
        /// is used for nominal lookups and for building the grid.
        /// </summary>
        protected long _startTimeOfNeededData;
        protected long _endTimeOfNeededData;
        /// <summary>
        /// Shift between the shifted and original windows. SyncParameters subtracts it from the
        /// data timestamps before resampling, so results line up with the original window.
        /// </summary>
        protected long _timeShift;
        /// <summary>
        /// Request window before any shift, stored by InitGeneralMembers.
        /// </summary>
        protected long _startTimeOriginal;
        protected long _endTimeOriginal;

        /// <summary>
        /// Sync that FindBestCalcBase gives ISN parameters when points are wished. InitMapping sets
        /// it to the sync duration in seconds, or keeps ISN when that duration is zero.
        /// </summary>
        SyncInterval _syncIntervalForISN;

        /// <summary>
        /// Filled by GetGMTOffsetAndTimeZoneInfo together with GMTOffsetTS and passed on to the
        /// two-hour grid builder.
        /// </summary>
        protected bool _isCompGMT = false;

        /// <summary>
        /// Set by InitMappingWithFinalParameter as soon as a final choice has any high parameter.
        /// It makes InitMapping add the reference status parameters, and makes
        /// InitFinalResultsInParameterContainer parse the status roots before the other trees.
        /// </summary>
        protected bool _isNeedDataStatusArray;
        /// <summary>
        /// Becomes true the first time a status entry is recorded; harmonic values are corrected
        /// against _dataStatusArray only after that.
        /// </summary>
        protected bool _isSucessToFillDataStatusArray;

        /// <summary>
        /// Key is a parameter in its all-harmonics form (HarmonicNum -1); value is the harmonic
        /// numbers requested for it. A -1 in the set means every harmonic is wanted, and
        /// CheckIfNeededHarmonic then accepts any number.
        /// </summary>
        protected Dictionary<MeasurementParameterBase, HashSet<int>> _parametersAllHarmonicsToHarmonicsList = new Dictionary<MeasurementParameterBase, HashSet<int>>();

        /// <summary>
        /// the sync of all the synchronized parameters from DB.
        /// </summary>
        protected PQZTimeSpan _syncDuration;
        /// <summary>
        /// Passed with _indexOfDayLightForEnergyParam to the energy-case history in SyncParameters.
        /// </summary>
        protected double _syncDuraionForEnergyWithDayLightInSec;
        /// <summary>
        /// When true, data is not resampled onto a grid. Final parameters keep their own
        /// timestamps, trimmed to the request window, and InitFinalResultsInParameterContainer
        /// takes the response times from the data.
        /// </summary>
        protected bool _noSyncNeeded;
        /// <summary>
        /// Set together with _noSyncNeeded. FindBestCalcBase then gives every parameter ISN sync
        /// and DATA quantity, and remembers the requested quantity in
        /// _paramToOriginalQuantityForIgnoreSyncInBinary.
        /// </summary>
        protected bool _ignoreSyncInBinaryCase;

        /// <summary>
        /// Stays -1 until set; handed to the energy history creation in SyncParameters.
        /// </summary>
        protected int _indexOfDayLightForEnergyParam = -1;

        /// <summary>
        /// True when the request uses a cycle-type sync without wished points. The response grid is
        /// then not built up front; it grows as data arrives, through UpdateCycleTypeTimeList.
        /// </summary>
        protected bool _initCycleTypeTimeList;

        /// <summary>
        /// End time of each response point, aligned by index with _finalResponseStartTimeList.
        /// </summary>
        protected List<long> _finalResponseEndTimeList = new List<long>();

        /// <summary>
        /// For each calculation base, one (status, duration in seconds) pair per response point. It
        /// is filled from the reference status parameter and used to correct the statuses of
        /// harmonic values.
        /// </summary>
        protected Dictionary<CalculationBase, List<Tuple<DataValueStatus, double>>> _dataStatusArray = new Dictionary<CalculationBase, List<Tuple<DataValueStatus, double>>>();
        /// <summary>
        /// Roots of the trees that carry a reference status parameter. Their data must be parsed
        /// before the other trees so _dataStatusArray is complete when harmonics are converted.
        /// </summary>
        protected HashSet<MeasurementParameterBase> _rootsOfStatusParameter = new HashSet<MeasurementParameterBase>();

        /// <summary>
        /// Final parameter to the requested parameters it stands for. CheckIfNeededHarmonic and the
        /// no-sync result path read it to decide whether a concrete harmonic was asked for.
        /// </summary>
        protected Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> _convertedParametrsToOriginal = new Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>>();
        /// <summary>
        /// Final frequency parameter to its requested form, kept for derived classes.
        /// </summary>
        protected Dictionary<MeasurementParameterBase, MeasurementParameterBase> _convertedFREQParametrsToOriginal = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();

        /// <summary>
        /// Requested quantity of a parameter whose quantity was forced to DATA in the ignore-sync
        /// case, keyed by a clone that has DATA quantity. CheckIfNeededHarmonic restores the
        /// quantity from here and falls back to DATA.
        /// </summary>
        protected Dictionary<MeasurementParameterBase, QuantityEnum> _paramToOriginalQuantityForIgnoreSyncInBinary = new Dictionary<MeasurementParameterBase, QuantityEnum>();

        /// <summary>
        /// Filled by FindBestCalcBase with one reference status parameter per calculation base.
        /// </summary>
        protected Dictionary<CalculationBase, MeasurementParameterBase> _neededBasesForReferenceStatus = new Dictionary<CalculationBase, MeasurementParameterBase>();
        /// <summary>
        /// Whether each reference status parameter was already a final parameter of the request.
        /// False means it was mapped only to supply statuses.
        /// </summary>
        protected Dictionary<MeasurementParameterBase, bool> _isRefernceParameterForStatusExistsInRequest = new Dictionary<MeasurementParameterBase, bool>();

        /// <summary>
        /// Handed unchanged to SynchronizeUtils.InitSyncActionParameter and to
        /// UnionTreesWithSameRoot.
        /// </summary>
        protected bool _isAvgRMSAllowed;

        /// <summary>
        /// Tells whether a sync needs the cycle-type path; InitGeneralMembers and SyncParameters
        /// both consult it.
        /// </summary>
        protected abstract bool IsInitCycleTypeSync(IntervalSynchronized sync);

        /// <summary>
        /// Called before the non-energy sync duration is computed, with the shifted window.
        /// </summary>
        protected abstract void InitIsIngnorOptionSync1Day(long startTime, long endTime);

        /// <summary>
        /// True when the requested syncs match the calculation base at binary resolution; this is
        /// one of the conditions for the no-sync mode.
        /// </summary>
        protected abstract bool IsSyncEqualToCalcBaseAndBinaryResulotion(List<MeasurementParameterBase> parameters);

        /// <summary>
        /// Gives the requested form of a frequency parameter without the automatic base, so
        /// ParaseDataFromTreeToContainer can compare calculation bases.
        /// </summary>
        protected abstract MeasurementParameterBase GetOriginalFreqParamWithoutAuto(MeasurementParameterBase freqParam);

        /// <summary>
        /// Expands an all-harmonics parameter into parameters for the given harmonics; used by
        /// InitMapping in the automatic-base case.
        /// </summary>
        protected abstract List<MeasurementParameterBase> GetUpdateHarmonicParameters(MeasurementParameterBase param, HashSet<int> harmonicList);

        /// <summary>
        /// Called last in InitMapping, after every parameter, expansion and reference status
        /// parameter is mapped.
        /// </summary>
        protected abstract void DeleteDataCache();

        /// <summary>
        /// Records the final choice for a requested parameter. The second argument may carry a
        /// spectrum sync, while the third keeps the sync used for lookups.
        /// </summary>
        protected abstract void UpdateCollectionsWithFinalChoise(MeasurementParameterBase originalParam, MeasurementParameterBase updatedParam, MeasurementParameterBase updatedParamWithOriginalSync);

        protected abstract Dictionary<MeasurementParameterBase, long> GetLongestIntervalForPrms(long startTimeTicks, long endTimeTicks, List<MeasurementParameterBase> msrPrmList);

        /// <summary>
        /// Returns every requested parameter that a final parameter answers, so one series is added
        /// under several keys.
        /// </summary>
        protected abstract HashSet<MeasurementParameterBase> ConvertFinalParameterToRequestParameter(MeasurementParameterBase parameter);

        /// <summary>
        /// Appends data to a root mapping in the no-sync mode, without resampling.
        /// </summary>
        protected abstract void AddNewDataAndTimeForRootParam(ParamMapping rootMapping, List<BaseValue> newData, List<long> newStartTime, List<long> newEndTime);

        /// <summary>
        /// Aggregates a data chunk for one target parameter. ClosePartialSyncData calls it with
        /// empty lists to flush data still pending in a partial aggregation.
        /// </summary>
        protected abstract void AggregateParameter(List<BaseValue> dataList, List<long> startTimeList, List<long> endTimeList, MeasurementParameterBase parameterToAggregate, Root rootParameter, bool isGapExists,
            Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigs, Dictionary<SignalIdentifier, Tuple<uint, Guid>> electricalToChannels, Dictionary<uint, uint> feederToNetwork,
            out List<long> validAggregatedStartTimes, out List<long> validAggregatedEndTimes, out List<BaseValue> validAggregatedData);

        /// <summary>
        /// Receives the times of data that was added without resampling.
        /// </summary>
        protected abstract void UpdateFinalParametersTimeLists_ForNoSyncCase(List<long> newStartTime, List<long> newEndTime);

        /// <summary>
        /// Marks a parameter that is already mapped as final within its root's tree.
        /// </summary>
        protected abstract void UpdateFinalParameterFlag(MeasurementParameterBase parameter, Root rootOfParam);

        /// <summary>
        /// Checked for each calculation base in FindBestCalcBase. True means the parameter is
        /// already available, so only the final choice is recorded.
        /// </summary>
        protected abstract bool CheckIfExsistParameter(MeasurementParameterBase parameter);

        protected abstract bool TryGetRootParam(MeasurementParameterBase parameter, out Root rootOfParam);

        /// <summary>
        /// Prepares a root chunk before use. The keep-last-value flag is set for the last chunk or
        /// after a critical reset.
        /// </summary>
        protected abstract void AdjustDataAndTimeList(MeasurementParameterBase parameter, List<BaseValue> dataList, List<long> startTimeList, List<long> endTimeList, bool isKeepLastValue,
            out List<BaseValue> adjastedData, out List<long> adjastedStartTime, out List<long> adjastedEndTime);

        /// <summary>
        /// Marks a new root for the 200 ms calculation. The flag is passed as true only for CF
        /// calculation bases.
        /// </summary>
        protected abstract void InitPosibleNotToCalc200msCollection(MeasurementParameterBase parameter, bool notToCalcFlag);

        /// <summary>
        /// First filter in InitOneParamInMapping; a parameter it rejects is not mapped at all.
        /// </summary>
        protected abstract bool IsRelevantParameter(MeasurementParameterBase parameter, bool isGetWaveformFromDB);

        /// <summary>
        /// Decides, for each calculation base, whether the aggregation path with a middle parameter
        /// is needed.
        /// </summary>
        protected abstract bool IsParamNeedAggregation(MeasurementParameterBase parameter);

        /// <summary>
        /// Returns the calculation bases to try, in order. The out flag tells InitOneParamInMapping
        /// whether the parameter stays relevant, and tells InitMapping whether the automatic case
        /// applies.
        /// </summary>
        protected abstract List<CalculationBase> UpdateCalcBaseForAUTOBase(MeasurementParameterBase parameter, HashSet<int> harmonicsNumList, PQZTimeSpan neededSyncDuration, bool isAllowToTakeFromDBInBinaryCase, out bool isRelevantParameterAfterUpdateCalcBase);

        /// <summary>
        /// Gives, for the sync path, parallel lists of high (final) and low (root) parameters plus
        /// root component data. A null low list means the current base cannot be used.
        /// </summary>
        public abstract void GetParameters_SyncCase(MeasurementParameterBase parameter, bool initHighParamAllHarmonicInAllHarmonicCollection, out List<MeasurementParameterBase> highParamList,
            out List<MeasurementParameterBase> originalLowParmaters, out List<List<ParameterDataAndTime>> lowParamComponentsLists, bool isNeedToExpandRequestedTime = false, bool isUpdateNotValidParam = true, SyncInterval syncIntervalToUse = null);

        /// <summary>
        /// Like the sync case, with an extra middle list of aggregated parameters between each low
        /// and high parameter.
        /// </summary>
        protected abstract void GetParameters_AggregationCase(MeasurementParameterBase parameter, out List<MeasurementParameterBase> highParamList, out List<MeasurementParameterBase> middleParamList,
            out List<MeasurementParameterBase> originalLowParmaters, out List<List<ParameterDataAndTime>> lowParamComponentsLists);

        /// <summary>
        /// Called after each sync with whether NaN data turned up, for the parameters built at that
        /// sync.
        /// </summary>
        protected abstract void UpdateAllNaNData(bool isAllNaNData, HashSet<MeasurementParameterBase> parametersToBuild_withSameSync, ParamMappingTree mappingTree);

        /// <summary>
        /// Computes the energy sync duration. A zero result switches the request to the no-sync
        /// mode.
        /// </summary>
        protected abstract PQZTimeSpan InitSyncDurationEnergyCase(MeasurementParameterBase parameter, long requestStartTime, long requestEndTime, int requestWhishedNumOfPoints, bool isAllowDevideOfEnergy = false);

        /// <summary>
        /// Recreates every collection, which the field initializers already created, and gives
        /// IsDataExistsInSomeHarmonic its first dictionary, since that property has no initializer.
        /// </summary>
        public BaseParametersComposer()
        {
            _mapping = new ParametersMappingCollection();

            _paramToRoot = new Dictionary<MeasurementParameterBase, Root>();

            _finalResponseStartTimeList = new List<long>();

            _finalResponseEndTimeList = new List<long>();

            _parametersAllHarmonicsToHarmonicsList = new Dictionary<MeasurementParameterBase, HashSet<int>>();

            _convertedFREQParametrsToOriginal = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();

            IsDataExistsInSomeHarmonic = new Dictionary<MeasurementParameterBase, bool>();

            _convertedParametrsToOriginal = new Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>>();

            _paramToOriginalQuantityForIgnoreSyncInBinary = new Dictionary<MeasurementParameterBase, QuantityEnum>(); 

            _isCompGMT = false;

            _dataStatusArray = new Dictionary<CalculationBase, List<Tuple<DataValueStatus, double>>>();
            _rootsOfStatusParameter = new HashSet<MeasurementParameterBase>();

            _neededBasesForReferenceStatus = new Dictionary<CalculationBase, MeasurementParameterBase>();
            _isRefernceParameterForStatusExistsInRequest = new Dictionary<MeasurementParameterBase, bool>();

        }

        /// <summary>
        /// When true, every energy parameter is added to the container with ServiceUnavailable
        /// instead of OK.
        /// </summary>
        public bool IsNeedToDevideEnergyChunk
        {
            get;
            set;
        }

        /// <summary>
        /// Exposes the map filled at the end of InitMapping.
        /// </summary>
        public Dictionary<MeasurementParameterBase, bool> IsRefernceParameterForStatusExistsInRequest
        {
            get
            {
                return _isRefernceParameterForStatusExistsInRequest;
            }
        }

        /// <summary>
        /// The key = CalculationBase, Value = an updated StandardParameter that represent the reference parameter
        /// </summary>
        public Dictionary<CalculationBase, MeasurementParameterBase> NeededBasesForReferenceStatus
        {
            get
            {
                return _neededBasesForReferenceStatus;
            }
        }

        /// <summary>
        /// The key is the cacl base, the value is the need whished - needed duration in seconds, and the data status in order to convert the harmonic/integration base to RMS/data base.
        /// </summary>
        public Dictionary<CalculationBase, List<Tuple<DataValueStatus, double>>> DataStatusArray
        {
            get
            {
                return _dataStatusArray;
            }
        }

        /// <summary>
        /// Reads _initCycleTypeTimeList, as IsNeededSyncOfCycleType does.
        /// </summary>
        public bool InitCycleTypeTimeList
        {
            get
            {
                return _initCycleTypeTimeList;
            }
        }

        /// <summary>
        /// Source of nominal values in ParaseDataFromTreeToContainer, so it must be set before
        /// results are parsed in the synced mode. The no-sync path uses the component passed to
        /// InitFinalResultsInParameterContainer instead.
        /// </summary>
        public FENROBEXLocalComponent localComp { get; set; }

        /// <summary>
        /// Local GMT offset at the shifted request start, set by InitGeneralMembers.
        /// </summary>
        protected TimeSpan GMTOffsetTS { get; private set; }

        /// <summary>
        /// Set to true for a harmonic whose data arrived but whose number was not among the
        /// requested harmonics.
        /// </summary>
        public Dictionary<MeasurementParameterBase, bool> IsDataExistsInSomeHarmonic { get; set; }

        /// <summary>
        /// Client offset in ticks for two-hour grids: the explicit offset, else the time zone's
        /// offset at the request start, else 0.
        /// </summary>
        public long ClientUTCOffsetFor2HourSync { get; set; }

        public TimeZoneInfo ClientTimeZoneInfo { get; set; }

        /// <summary>
        /// Same field the grid and nominal lookups read, so setting it after Init changes the
        /// window they use.
        /// </summary>
        public long RequestStartTime
        {
            get
            {
                return _startTimeOfNeededData;
            }
            set
            { 
                _startTimeOfNeededData = value;
            }
        }

        public long RequestEndTime
        {
            get
            {
                return _endTimeOfNeededData;
            }
            set
            { 
                _endTimeOfNeededData = value;
            }
        }

        public Dictionary<MeasurementParameterBase, HashSet<int>> ParametersAllHarmonicsToHarmonicsList
        {
            get
            {
                return _parametersAllHarmonicsToHarmonicsList;
            }
        }

        /// <summary>
        /// Roots of every tree: the parameters whose data must be fetched and passed to
        /// BuildParametersForOneRootParameter.
        /// </summary>
        public List<MeasurementParameterBase> BaseParameters
        {
            get
            {
                return _mapping.GetAllRootParameters();
            }
        }

        /// <summary>
        /// The response grid; SyncParameters resamples onto whatever list is held here when a chunk
        /// arrives.
        /// </summary>
        public List<long> FinalTimeList
        {
            get
            {
                return _finalResponseStartTimeList;
            }
            set
            { 
                _finalResponseStartTimeList = value;
            }
        }

        /// <summary>
        /// End times aligned by index with FinalTimeList.
        /// </summary>
        public List<long> FinalResponseEndTimeList
        {
            get
            {
                return _finalResponseEndTimeList;
            }
            set
            { 
                _finalResponseEndTimeList = value;
            }
        }

        /// <summary>
        /// True when the cycle-type grid is built from data; SyncParameters then takes the
        /// cycle-type branch for cycle syncs.
        /// </summary>
        public bool IsNeededSyncOfCycleType
        {
            get
            {
                return _initCycleTypeTimeList;
            }
        }

        /// <summary>
        /// End of the last response point. It comes from the data in the no-sync mode and from the
        /// built grid otherwise.
        /// </summary>
        public long FinalEndTime { get; set; }

        /// <summary>
        /// Read by callers after Init to know whether data is resampled or passed through trimmed.
        /// </summary>
        public bool NoSyncNeeded
        {
            get
            {
                return _noSyncNeeded;
            }
        }

        /// <summary>
        /// Zero in the no-sync mode; otherwise the width of a response point, or the interval of
        /// the requested sync.
        /// </summary>
        public PQZTimeSpan SyncDuration
        {
            get
            {
                return _syncDuration;
            }
        }

        /// <summary>
        /// True when exactly one point is wished and any requested parameter is harmonic; set in
        /// InitMapping.
        /// </summary>
        public bool IsSpectrumRequest { get; private set; }

        /// <summary>
        /// Copies composed series into the container. In the no-sync mode it trims each final
        /// parameter's raw data to the request window and converts it by group. Otherwise it reads
        /// each tree's sync history through ParaseDataFromTreeToContainer, status roots first.
        /// </summary>
        public void InitFinalResultsInParameterContainer(ref MeasurementParameterAndValuesContainer parmatersContainer, FENROBEXLocalComponent localComp, long requestedStartTime, long requestedEndTime)
        {
            // No-sync results are the stored points themselves, so the response timeline is
            // rebuilt here from them.
            if (_noSyncNeeded)
            {
                List<long> newStartTimeList = new List<long>();
                List<long> newEndTimeList = new List<long>();

                foreach (var item in _mapping.Mapping)
                {

                    MeasurementParameterBase rootParam = item.Key.RootOriginalParameter;

                    // Trees whose root is a harmonic without a number, or in the all-harmonics
                    // form -1, are not reported; only trees for a concrete harmonic produce
                    // results.
                    if (rootParam.IsHarmonicParameter)
                    {
                        if (rootParam.HarmonicNum == null)
                            continue;

                        if (rootParam.HarmonicNum.Value == -1)
                            continue;

                    }

                    HashSet<MeasurementParameterBase> allParams;
                    // A concrete harmonic is reported only when it is in the harmonic set of the
                    // all-harmonics form of the first requested parameter it stands for. For
                    // example, harmonic 7 is skipped when that set is {3, 5}.
                    if (rootParam.IsHarmonicParameter && _convertedParametrsToOriginal.TryGetValue(rootParam, out allParams))
                    {
                        var key = allParams.First().CloneWithDiffrentHarmonic(-1) as MeasurementParameterBase;
                        HashSet<int> harmonicsList;
                        if (_parametersAllHarmonicsToHarmonicsList.TryGetValue(key, out harmonicsList))
                        {
                            if (!harmonicsList.Contains(rootParam.HarmonicNum.Value))
                                continue;
                        }
                    }

                    ParamMappingTree currTree = item.Value;

                    foreach (var parameter in currTree.FinalParameters)
                    {
                        // No-sync data is taken as stored, so every final parameter must carry ISN
                        // sync here; any other sync throws.
                        if (parameter.SyncInterval.SyncIntervalEnum != IntervalSynchronized.ISN)
                            throw new Exception("all parameters must have sync ISN in this point.");

                        ParamMapping pMapping = currTree.GetParameterMapping(parameter);
                        List<long> startTimeList, endTimeList;
                        List<BaseValue> dataList;
                        long lastEndTimeData;
                        GetTimeAndDataListsWhenNoSyncNeeded(parameter, pMapping.StartTimeList, pMapping.EndTimeList, pMapping.Data, requestedStartTime, requestedEndTime, out startTimeList, out endTimeList, out dataList, out lastEndTimeData);

                        // The first parameter with data sets the response timeline and
                        // FinalEndTime. Every later one must match it index by index over the
                        // length of that first list, or an exception is thrown.
                        if (newStartTimeList.Count == 0)
                        {
                            newStartTimeList = new List<long>(startTimeList);
                            newEndTimeList = new List<long>(endTimeList);
                            FinalEndTime = lastEndTimeData;
                        }
                        else
                        {
                            for (int i = 0; i < newStartTimeList.Count; i++)
                            {
                                if(startTimeList[i] != newStartTimeList[i])
                                        throw new Exception("not all the parameters have the same time list!");
                            }
                        }

                        List<BaseValue> resultDataList = new List<BaseValue>();
                        StandardMeasurementParameter stndParam = parameter as StandardMeasurementParameter;
                        if (stndParam != null)
                        {
                            // Group ANG, EANG and the group with value 128 keep the whole vector
                            // as floats. I, IN, INCalc, TIF and TIFHCalc keep only the vector's
                            // last element, and EAMP and HPST only its first, NaN when invalid.
                            // Other groups go through the group's value type.
                            if (stndParam.Group == Group.ANG || stndParam.Group == Group.EANG || (int)stndParam.Group == 128)
                            {
                                resultDataList = ConvertDataToListOfBaseValuesForANGCase(dataList, true);
                            }
                            else if (stndParam.Group == Group.I || stndParam.Group == Group.IN || stndParam.Group == Group.INCalc
                                || stndParam.Group == Group.TIF || stndParam.Group == Group.TIFHCalc)
                            {
                                resultDataList = ConvertDataToListOfBaseValuesForANGCase(dataList, false);
                            }
                            else if (stndParam.Group == Group.EAMP || stndParam.Group == Group.HPST)
                            {
                                resultDataList = ConvertDataToListOfBaseValuesForAMPCase(dataList);
                            }
                            else
                            {
                                resultDataList = ConvertDataToListOfBaseValues(stndParam.Group, dataList);
                            }
                        }
                        else if (parameter is CustomMeasurementParameter)
                        {
                            resultDataList = ConvertDataToListOfBaseValues(Group.DATA, dataList);
                        }

                        // A parameter with no points in the window adds nothing to the container.
                        if (resultDataList.Count != 0)
                        {
                            float nominalVal;

                            // For a spectrum the nominal is looked up on a clone set to group FRQ,
                            // leaving the parameter itself unchanged.
                            if (IsSpectrumRequest)
                            {
                                var param = parameter.Clone() as StandardMeasurementParameter;
                                param.Group = Group.FRQ;
                                localComp.TryGetNominalConfig(param, _startTimeOfNeededData, _endTimeOfNeededData, out nominalVal);
                            }
                            else
                            {
                                localComp.TryGetNominalConfig(parameter, _startTimeOfNeededData, _endTimeOfNeededData, out nominalVal);
                            }

                            // One final parameter may answer several requested parameters; each
                            // receives the same list, status and nominal.
                            var paramsToInit = ConvertFinalParameterToRequestParameter(parameter);
                            PQZStatus stt = PQZStatus.OK;
                            if (parameter.IsEnergyParameter() && IsNeedToDevideEnergyChunk)
                                stt = PQZStatus.ServiceUnavailable;
                            
                            foreach (var param in paramsToInit)
                            {
                                parmatersContainer.Add(param, resultDataList, stt, nominalVal);
                            }
                        }
                    }
                }

                // The response timeline is the one from the first parameter with data, or empty if
                // no parameter had any.
                _finalResponseStartTimeList = newStartTimeList;
                _finalResponseEndTimeList = newEndTimeList;
            }
            else
            {
                // Status roots are parsed first so _dataStatusArray is full before harmonic values
                // are converted. Each is then removed from _mapping so the loop below does not
                // parse it a second time.
                if (_isNeedDataStatusArray)
                {
                    foreach (var root in _rootsOfStatusParameter)
                    {
                        ParamMappingTree currTree;
                        if (_mapping.TryGetTree(root, out currTree))
                        {
                            Root removeParamKey;
                            _mapping.TryGetRoot(root, out removeParamKey);
                            ParaseDataFromTreeToContainer(currTree, root, ref parmatersContainer, true);
                            _mapping.Mapping.Remove(removeParamKey);
                        }
                    }
                }

                // Same skip rule for harmonic roots as in the no-sync branch.
                foreach (var item in _mapping.Mapping)
                {

                    MeasurementParameterBase rootParam = item.Key.RootOriginalParameter;
                    if (rootParam.IsHarmonicParameter)
                    {
                        if (rootParam.HarmonicNum == null)
                            continue;

                        if (rootParam.HarmonicNum.Value == -1)
                            continue;
                    }

                    ParamMappingTree currTree = item.Value;

                    ParaseDataFromTreeToContainer(currTree, rootParam, ref parmatersContainer, false);
                }
            }
        }

        /// <summary>
        /// For each parameter with sync history in the tree, reads the resampled values and
        /// converts them for each sync action. The values are added under every final parameter
        /// whose sync, quantity and group match the history parameter, and outside the curve-fix
        /// case its calculation base as well.
        /// </summary>
        private void ParaseDataFromTreeToContainer(ParamMappingTree currTree, MeasurementParameterBase paramRoot, ref MeasurementParameterAndValuesContainer parmatersContainer, bool fillStatusDataArray)
        {
            SyncHistoricalDataCollection histDataCollection = currTree.SyncHistoricalData;

            foreach (var item in histDataCollection.GetExistingParametersList())
            {
                float nominalVal;
                StandardMeasurementParameter stndParameter = null;

                // A harmonic range is looked up with group FRQ. A non-standard parameter is
                // replaced by a network/feeder FRQ parameter built from the root's sync, base,
                // quantity and average type.
                if (IsSpectrumRequest)
                {
                    stndParameter = item.Clone() as StandardMeasurementParameter;
                    if (stndParameter != null)
                    {
                        if (stndParameter.IsHarmonicParameter && stndParameter.MaximumHarmonicNum != null && stndParameter.MinimumHarmonicNum != null)
                            stndParameter.Group = Group.FRQ;
                    }
                    else
                        stndParameter = new NetworkFeederMeasurementParameter(1, 1, 1, PhaseMeasurementEnum.I1, Group.FRQ, paramRoot.SyncInterval, paramRoot.CalcultionBase, paramRoot.Quantity, paramRoot.AvgType);

                    localComp.TryGetNominalConfig(stndParameter, _startTimeOfNeededData, _endTimeOfNeededData, out nominalVal);
                }
                else
                {
                    localComp.TryGetNominalConfig(item, _startTimeOfNeededData, _endTimeOfNeededData, out nominalVal);
                }

                int nextIndexToFill;
                // The history built by SyncParameters is fetched with an empty action list and the
                // request's sync duration, so the actions come from the stored values.
                List<SyncValue> convertedData = histDataCollection.CreateOrGetHistoricalData(item, new List<SyncAction>(), _syncDuration.TotalSeconds, out nextIndexToFill);
                List<SyncAction> syncActions = convertedData[0].Actions;//all the actions are the same so take the actions from the first item.

                // Curve-fix parameters outside spectra get their duplicate runs filled by
                // interpolation in ConvertDataToListOfBaseValuesForCurveFixCase.
                if (item.IsNeedCurveFix && !IsSpectrumRequest)
                {
                    foreach (var action in syncActions)
                    {
                        List<BaseValue> dataList = ConvertDataToListOfBaseValuesForCurveFixCase(convertedData, action);

                        //get quantity according to data type
                        QuantityEnum quantityToUse = SynchronizeUtils.ConvertSyncActionToQuantity(action);

                        if (IsSpectrumRequest)
                            item.SyncInterval = new SyncInterval(IntervalSynchronized.ISN);

                        //fill result all parameters that needed the aggregated param to theirs time list sync.
                        foreach (var parameter in currTree.FinalParameters)
                        {
                            if (parameter.SyncInterval.Equals(item.SyncInterval) && parameter.Quantity == quantityToUse && parameter.GetGroupName().Equals(item.GetGroupName()))
                            {
                                var paramsToInit = ConvertFinalParameterToRequestParameter(parameter);
                                foreach (var param in paramsToInit)
                                {
                                    parmatersContainer.Add(param, dataList, PQZStatus.OK, nominalVal);
                                }
                            }
                        }
                    }
                }
                else
                {
                    StandardMeasurementParameter stndParam = item as StandardMeasurementParameter;

                    // Non-standard parameters are converted as DATA.
                    Group groupToUse;
                    if (stndParam != null)
                    {
                        groupToUse = stndParam.Group;
                    }
                    else
                    {
                        groupToUse = Group.DATA;
                    }

                    foreach (var action in syncActions)
                    {
                        // With fillStatusDataArray true, this call also records the statuses of
                        // the status roots in _dataStatusArray.
                        List<BaseValue> dataList = ConvertDataToListOfBaseValues(groupToUse, convertedData, action, item, fillStatusDataArray);

                        //get quantity according to data type
                        QuantityEnum quantityToUse = SynchronizeUtils.ConvertSyncActionToQuantity(action);

                        // Each action stands for one quantity, so the history parameter is recast
                        // to that quantity before matching.
                        MeasurementParameterBase paramWithNewQuant = MeasurementParamName.GetParamWithDiffrentQuantity(item, quantityToUse);

                        MeasurementParameterBase originalWithNewQuant = paramWithNewQuant;
                        // Frequency histories carry the automatic base, so the requested form
                        // without it gives the base to compare with the final parameters.
                        if (item.GetGroupName() == Group.FRQ.ToString() || item.GetGroupName() == Group.F.ToString())
                        {
                            originalWithNewQuant = GetOriginalFreqParamWithoutAuto(paramWithNewQuant);
                        }

                        //fill result all parameters that needed the aggregated param to theirs time list sync.
                        foreach (var parameter in currTree.FinalParameters)
                        {
                            // Matching on calculation base stops final parameters that share sync,
                            // quantity and group but use another base from receiving this data.
                            if (parameter.SyncInterval.Equals(item.SyncInterval) && parameter.Quantity == quantityToUse && parameter.GetGroupName().Equals(item.GetGroupName()) && parameter.CalcultionBase == originalWithNewQuant.CalcultionBase)
                            {
                                var paramsToInit = ConvertFinalParameterToRequestParameter(parameter);

                                PQZStatus stt = PQZStatus.OK;
                                if (parameter.IsEnergyParameter() && IsNeedToDevideEnergyChunk)
                                    stt = PQZStatus.ServiceUnavailable;

                                foreach (var param in paramsToInit)
                                {
                                    parmatersContainer.Add(param, dataList, stt, nominalVal);
                                }

                            }
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Converts vector values to float. With ampAndAng, each vector is kept whole as VREAL4
        /// with its status. Otherwise only its last element is kept as REAL4, NaN when the status
        /// is Invalid; for example [230.1, 12.5] gives 12.5. Each item must be a BaseDataValue of
        /// ListValuesContainer&lt;double&gt;.
        /// </summary>
        private List<BaseValue> ConvertDataToListOfBaseValuesForANGCase(List<BaseValue> data, bool ampAndAng)
        {
            List<BaseValue> dataList = new List<BaseValue>();
            if (ampAndAng)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    BaseDataValue<ListValuesContainer<double>> origin = data[i] as BaseDataValue<ListValuesContainer<double>>;
                    List<double> valueod = origin.Value.ToList();

                    ListValuesContainer<float> newValue = new ListValuesContainer<float>(new List<float>());
                    var status = origin.Status;


                    for (int j = 0; j < valueod.Count; j++)
                    {
                        newValue.Add((float)valueod[j]);
                    }
                    dataList.Add(new BaseDataValue<ListValuesContainer<float>>(newValue, FENROBEXType.VREAL4, status));
                }
            }
            else
            {
                for (int i = 0; i < data.Count; i++)
                {
                    BaseDataValue<ListValuesContainer<double>> origin = data[i] as BaseDataValue<ListValuesContainer<double>>;

                    if (origin.Status == DataValueStatus.Invalid)
                    {
                        dataList.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, origin.Status));
                    }
                    else
                    {
                        dataList.Add(new BaseDataValue<float>((float)origin.Value.Last(), FENROBEXType.REAL4, origin.Status));
                    }
                }
            }
            return dataList;
        }

        /// <summary>
        /// Keeps the first element of each vector as REAL4, NaN when the status is Invalid; for
        /// example [230.1, 12.5] gives 230.1.
        /// </summary>
        private List<BaseValue> ConvertDataToListOfBaseValuesForAMPCase(List<BaseValue> data)
        {
            List<BaseValue> dataList = new List<BaseValue>();
            for (int i = 0; i < data.Count; i++)
            {
                BaseDataValue<ListValuesContainer<double>> origin = data[i] as BaseDataValue<ListValuesContainer<double>>;

                if (origin.Status == DataValueStatus.Invalid)
                {
                    dataList.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, origin.Status));
                }
                else
                {
                    dataList.Add(new BaseDataValue<float>((float)origin.Value.First(), FENROBEXType.REAL4, origin.Status));
                }
            }
            return dataList;
        }

        /// <summary>
        /// Finishes aggregations that still hold pending data after the last chunk. A start time of
        /// long.MinValue marks an empty partial. Otherwise AggregateParameter runs on empty lists
        /// so only the pending data is aggregated; the result goes to the final mapping and to the
        /// parameters built from it.
        /// </summary>
        public void ClosePartialSyncData()
        {

            foreach (var item in _mapping.Mapping)
            {

                MeasurementParameterBase rootParam = item.Key.RootOriginalParameter;

                // Same harmonic root skip as in the result paths.
                if (rootParam.IsHarmonicParameter)
                {
                    if (rootParam.HarmonicNum == null)
                        continue;

                    if (rootParam.HarmonicNum.Value == -1)
                        continue;
                }

                ParamMappingTree currTree = item.Value;

                foreach (var aggrParamItem in currTree.PartialAggregationCollection)
                {
                    PartialAggregation partialDataAggregation = aggrParamItem.Value;

                    if (partialDataAggregation.PartialData.StartTime != long.MinValue || partialDataAggregation.PartialDataFromPrevSyncTime.StartTime != long.MinValue)
                    {
                        List<long> validAggregatedStartTimes;
                        List<long> validAggregatedEndTimes;
                        List<BaseValue> validAggregatedData;
                        List<BaseValue> emptyData = new List<BaseValue>();
                        List<long> emptyList1 = new List<long>();
                        List<long> emptyList2 = new List<long>();
                        AggregateParameter(emptyData, emptyList1, emptyList2, aggrParamItem.Key, item.Key, false, partialDataAggregation.ChannelsConfigurations, partialDataAggregation.ElectricalToChannels, partialDataAggregation.FeederToNetwork, out validAggregatedStartTimes, out validAggregatedEndTimes, out validAggregatedData);

                        ParamMapping mapping;
                        if (currTree.GetMappingFinalParam(aggrParamItem.Key, out mapping))
                        {
                            mapping.AddNewDataAndTime(validAggregatedData, validAggregatedStartTimes, validAggregatedEndTimes);
                            UpdateFinalParametersTimeLists_ForNoSyncCase(validAggregatedStartTimes, validAggregatedEndTimes);
                        }

                        SyncParametersFromAggregateParameter(aggrParamItem.Key, validAggregatedStartTimes, validAggregatedEndTimes, validAggregatedData, currTree);

                    }
                }
            }
        }

        /// <summary>
        /// Tells whether inputParam's harmonic is wanted under finalParam. The key is finalParam,
        /// rebuilt with calculation-base sync and stored quantity in the ignore-sync case and with
        /// BAUTO in the automatic case. The result is true when the key's set holds -1 or the
        /// number. A set without the number sets IsDataExistsInSomeHarmonic and gives false; a
        /// missing set or mapping gives false. Example: with {3, 5}, harmonic 5 gives true and 7
        /// gives false.
        /// </summary>
        private bool CheckIfNeededHarmonic(MeasurementParameterBase inputParam, MeasurementParameterBase finalParam, bool isAutoCase)
        {
            HashSet<MeasurementParameterBase> cur;

            if (_convertedParametrsToOriginal.TryGetValue(finalParam, out cur))
            {
                // Every path in this loop returns or breaks, so only the first requested parameter
                // in the set decides.
                foreach (var item in cur)
                {
                    MeasurementParameterBase key = finalParam.Clone() as MeasurementParameterBase;

                    // Keys in the ignore-sync case were stored with the sync that equals the
                    // calculation base and with the requested quantity, so the key is rebuilt the
                    // same way.
                    if (_ignoreSyncInBinaryCase)
                    {
                        SyncInterval sameSync = GetEqualSyncAndCalcBase.GetSync(finalParam.CalcultionBase);
                        key.SyncInterval = sameSync;

                        QuantityEnum orgQuant;
                        if (!_paramToOriginalQuantityForIgnoreSyncInBinary.TryGetValue(key, out orgQuant))
                        {
                            orgQuant = QuantityEnum.DATA;
                        }
                        key.Quantity = orgQuant;

                    }

                    // The auto variant is looked up with CalculationBase.BAUTO, because
                    // all-harmonics requests with an automatic base are stored under that key.
                    if (isAutoCase)
                        key.CalcultionBase = CalculationBase.BAUTO;

                    HashSet<int> harmonicList;
                    if (_parametersAllHarmonicsToHarmonicsList.TryGetValue(key, out harmonicList))
                    {
                        if (harmonicList.Contains(-1))
                        {
                            break;
                        }

                        if (harmonicList.Contains(inputParam.HarmonicNum.Value))
                        {
                            break;
                        }
                        IsDataExistsInSomeHarmonic[inputParam] = true;
                        return false;
                    }

                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Links a concrete harmonic to the tree of its all-harmonics form. It returns false when
        /// that tree does not exist. Otherwise the first final parameter decides. If neither the
        /// plain check nor the automatic-base check accepts the harmonic, isNeededParamRes is
        /// false. If one does, the harmonic is merged into its own existing tree or gets a new tree
        /// cloned from the all-harmonics tree. A new tree is registered and returned through the
        /// out values.
        /// </summary>
        private bool CheckAllHarmonicBinaryCase(MeasurementParameterBase parameter, out bool isNeededParamRes, out MeasurementParameterBase rootParameter, out ParamMappingTree mappingTree, out Root root)
        {
            MeasurementParameterBase allParam = parameter.CloneWithDiffrentHarmonic(-1) as MeasurementParameterBase;

            isNeededParamRes = false;
            rootParameter = null;
            mappingTree = null;
            root = null;

            ParamMappingTree allHarmTree;
            if (!_mapping.TryGetTree(allParam, out allHarmTree))
                return false;

            MeasurementParameterBase paramWithMatchCalc = null;
            // Every path in this loop leaves it, so only the first final parameter is checked.
            foreach (var finalParam in allHarmTree.FinalParameters)
            {
                if (!CheckIfNeededHarmonic(parameter, finalParam, false))
                {
                    if (!CheckIfNeededHarmonic(parameter, finalParam, true))
                    {
                        isNeededParamRes = false;
                        return true;
                    }
                    else
                    {
                        paramWithMatchCalc = finalParam;
                        break;
                    }
                }
                else
                {
                    paramWithMatchCalc = finalParam;
                    isNeededParamRes = true;
                    break;
                }
            }

            // Also reached when there are no final parameters; then no tree is created and the out
            // values stay null.
            isNeededParamRes = true;

            if (paramWithMatchCalc == null)
                return true;

            ParamMappingTree currentMapping;
            if (_mapping.TryGetTree(parameter, out currentMapping))
            {
                // With an existing tree only the merge happens, and the out values stay null.
                var mapping = allHarmTree.CloneTreeWithDiffrentHarmonic(parameter);
                currentMapping.UnionTreesWithSameRoot(mapping, _isAvgRMSAllowed);
            }
            else
            {
                ParamMappingTree newMapping = allHarmTree.CloneTreeWithDiffrentHarmonic(parameter);

                Root newRoot = new Root(parameter);
                foreach (var par in newMapping.ParametersList)
                {
                    _paramToRoot.Add(par, newRoot);
                }

                _mapping.AddNewTree(newRoot, newMapping);

                rootParameter = parameter;
                mappingTree = newMapping;
                root = newRoot;

                foreach (var finalParam in newMapping.FinalParameters)
                {
                    MeasurementParameterBase copyparam = finalParam.Clone() as MeasurementParameterBase;
                    // Harmonic sets are keyed by the -1 form, so later checks against this final
                    // parameter accept this harmonic.
                    copyparam.HarmonicNum = -1;
                    HashSet<int> harmonicList;
                    if (!_parametersAllHarmonicsToHarmonicsList.TryGetValue(copyparam, out harmonicList))
                    {
                        harmonicList = new HashSet<int>();
                        _parametersAllHarmonicsToHarmonicsList.Add(copyparam, harmonicList);
                    }

                    harmonicList.Add(parameter.HarmonicNum.Value);
                }
            }

            return true;
        }



        /// <summary>
        /// Entry point for each chunk of root data. If the parameter has its own tree, the
        /// all-harmonics tree is merged in first and then the data is applied. Without a tree, only
        /// a harmonic parameter can go on: it gets a tree cloned from its all-harmonics form, or
        /// its data is dropped when that harmonic was not requested. Any other parameter throws
        /// NotSupportedException.
        /// </summary>
        public void BuildParametersForOneRootParameter(MeasurementParameterBase parameter,
            List<BaseValue> dataList, List<long> startTimeList, List<long> endTimeList, bool isGapExists, bool isLastDataObject,
            Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigs, Dictionary<SignalIdentifier, Tuple<uint, Guid>> electricalToChannels,
            Dictionary<uint, uint> feederToNetwork, bool isCriticalResetInMathProcessor)
        {
            MeasurementParameterBase rootParameter;
            ParamMappingTree mappingTree;
            Root root;

            if (_mapping.TryGetTree(parameter, out mappingTree))
            {
                rootParameter = parameter;
                _paramToRoot.TryGetValue(rootParameter, out root);

                MeasurementParameterBase rootParamx;
                ParamMappingTree mappingTreex;
                Root rootx;
                bool isNeededParamRes;

                bool isCreatedTreeForHarmonicsCase = false;

                // Runs before the data is applied, so final parameters merged in from the
                // all-harmonics tree also receive this chunk.
                if (!CheckAllHarmonicBinaryCase(parameter, out isNeededParamRes, out rootParamx, out mappingTreex, out rootx))
                {
                    isCreatedTreeForHarmonicsCase = false;
                }
                else
                {
                    isCreatedTreeForHarmonicsCase = true;
                }

                UpdateParamTreeWithData(parameter, dataList, startTimeList,
               endTimeList, mappingTree, rootParameter, root, isGapExists, isLastDataObject, isCriticalResetInMathProcessor, channelsConfigs, electricalToChannels, feederToNetwork);

                if (!isNeededParamRes || !isCreatedTreeForHarmonicsCase)
                    return;

                // A second update runs only when the check handed back a new root.
                if (rootx != null)
                {
                    UpdateParamTreeWithData(parameter, dataList, startTimeList,
              endTimeList, mappingTreex, rootParamx, rootx, isGapExists, isLastDataObject, isCriticalResetInMathProcessor, channelsConfigs, electricalToChannels, feederToNetwork);
                }

                return;
            }
            else
            {

                // A harmonic without its own tree must find an all-harmonics tree, or an exception
                // is thrown.
                if (parameter.IsHarmonicParameter)
                {
                    bool isNeededParamRes;

                    if (!CheckAllHarmonicBinaryCase(parameter, out isNeededParamRes, out rootParameter, out mappingTree, out root))
                        throw new Exception("cont find maching parameter with 'all harmonics' to the requested parameter.");

                    if (!isNeededParamRes)
                        return;
                }
                else
                {
                    throw new NotSupportedException("parameter not exists in the mapping of the parameters and it is not harmonic parameter.");
                }
            }

            UpdateParamTreeWithData(parameter, dataList, startTimeList,
                endTimeList, mappingTree, rootParameter, root, isGapExists, isLastDataObject, isCriticalResetInMathProcessor, channelsConfigs, electricalToChannels, feederToNetwork);


        }

        /// <summary>
        /// Applies one chunk to a tree. The chunk is adjusted first. A root that is itself final
        /// gets it appended raw in the no-sync mode, or resampled onto the grid otherwise. Then,
        /// for each sync the root builds, ISN targets are aggregated from the chunk as received and
        /// their results synced onward, while other syncs are resampled straight from the adjusted
        /// chunk.
        /// </summary>
        private void UpdateParamTreeWithData(MeasurementParameterBase parameter,
            List<BaseValue> dataList, List<long> startTimeList, List<long> endTimeList, ParamMappingTree mappingTree,
            MeasurementParameterBase rootParameter, Root root, bool isGapExists, bool isLastDataObject, bool isCriticalResetInMathProcessor, Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigs,
            Dictionary<SignalIdentifier, Tuple<uint, Guid>> electricalToChannels, Dictionary<uint, uint> feederToNetwork)
        {
            ParamMapping rootParamMapping = mappingTree.RootMapping;

            // A null data list means the data already stored in the root mapping is used.
            if (dataList == null)
            {
                dataList = rootParamMapping.Data;
                startTimeList = rootParamMapping.StartTimeList;
                endTimeList = rootParamMapping.EndTimeList;
            }

            #region first run

            List<BaseValue> adjastedData;
            List<long> adjastedStartTime;
            List<long> adjastedEndTime;
            // Keeping the last value is requested on the last chunk or after a critical reset.
            AdjustDataAndTimeList(rootParameter, dataList, startTimeList, endTimeList, isLastDataObject || isCriticalResetInMathProcessor, out adjastedData, out adjastedStartTime, out adjastedEndTime);

            if (rootParamMapping.IsFinalParameter)
            {
                if (_noSyncNeeded)
                {
                    AddNewDataAndTimeForRootParam(rootParamMapping, adjastedData, adjastedStartTime, adjastedEndTime);
                    UpdateFinalParametersTimeLists_ForNoSyncCase(adjastedStartTime, adjastedEndTime);
                }
                else
                {
                    HashSet<MeasurementParameterBase> paramListForSync = new HashSet<MeasurementParameterBase>();

                    paramListForSync.Add(rootParameter);

                    // A final root is synced under its own sync, with only itself to build.
                    SyncParameters(adjastedData, adjastedStartTime, adjastedEndTime, rootParameter.SyncInterval, mappingTree, rootParameter, paramListForSync);
                }
            }

            #endregion

            #region aggregation

            foreach (SyncInterval currSync in GetRelevantSyncIntervalsToBuildFromParamMapping(rootParamMapping))
            {
                // ISN targets are built through aggregation, which is fed the unadjusted lists.
                if (currSync.SyncIntervalEnum == IntervalSynchronized.ISN)
                {
                    HashSet<MeasurementParameterBase> parametersISNToBuild;
                    rootParamMapping.ParametersToBuildCollection.GetParametersToBuildFromThisParmater(currSync, out parametersISNToBuild);

                    foreach (var aggrParameter in parametersISNToBuild)
                    {
                        List<long> validAggregatedStartTimes;
                        List<long> validAggregatedEndTimes;
                        List<BaseValue> validAggregatedData;

                        AggregateParameter(dataList, startTimeList, endTimeList, aggrParameter, root, isGapExists, channelsConfigs, electricalToChannels, feederToNetwork,
                            out validAggregatedStartTimes, out validAggregatedEndTimes, out validAggregatedData);

                        ParamMapping mapping;
                        // When the aggregated parameter is itself final, its values are also kept
                        // raw and added to the no-sync timeline.
                        if (mappingTree.GetMappingFinalParam(aggrParameter, out mapping))
                        {
                            mapping.AddNewDataAndTime(validAggregatedData, validAggregatedStartTimes, validAggregatedEndTimes);
                            UpdateFinalParametersTimeLists_ForNoSyncCase(validAggregatedStartTimes, validAggregatedEndTimes);
                        }

                        // Nothing is synced onward when the aggregation produced no values.
                        if (validAggregatedData.Count > 0)
                            SyncParametersFromAggregateParameter(aggrParameter, validAggregatedStartTimes, validAggregatedEndTimes, validAggregatedData, mappingTree);
                    }
                }
                else
                {
                    HashSet<MeasurementParameterBase> parametersToBuild;
                    rootParamMapping.ParametersToBuildCollection.GetParametersToBuildFromThisParmater(currSync, out parametersToBuild);

                    SyncParameters(adjastedData, adjastedStartTime, adjastedEndTime, currSync, mappingTree, rootParameter, parametersToBuild);

                }
            }

            #endregion

        }

        /// <summary>
        /// A configuration of a given request, the correct params to perform the parameters Compose process from it.
        /// </summary>
        /// <param name="startTimeOriginal">The original request start time (before any shift that made due to psr or burst request).</param>
        /// <param name="endTimeOriginal">The original request end time (before any shift that made due to psr or burst request).</param>
        /// <param name="startTimeAfterShift">The request start time (after any shift that made due to psr or burst request).</param>
        /// <param name="endTimeAfterShift">The request end time (after any shift that made due to psr or burst request).</param>
        /// <param name="timeShift">Psr or burst request time shift (there is shift in the case of psr request with minute sync and in burst request.).</param>
        /// <param name="requestWhishedPoints">number of requested points.</param>
        /// <param name="clientUTCOffset">The client UTC offset in seconds. the client may ask for 20*60 (NWY) but see EST case so it is OK.</param>
        /// <param name="isMondayStartOfWeek">True if the week start on Monday.</param>
        public void Init(FENROBEXPhysicalComponent localComp, List<MeasurementParameterBase> requestedParameters,
            long startTimeOriginal, long endTimeOriginal, long startTimeAfterShift, long endTimeAfterShift, long timeShift, int requestWhishedPoints,
            long clientUTCOffset, bool isMaxNumOfPoints, bool isMondayStartOfWeek, TimeZoneInfo timeZoneInfo = null)
        {
            // General members come first because InitMapping reads the sync duration, the sync
            // flags and the size of the response grid they set.
            InitGeneralMembers(localComp, requestedParameters, startTimeOriginal, endTimeOriginal, startTimeAfterShift, endTimeAfterShift, timeShift, requestWhishedPoints, clientUTCOffset, isMaxNumOfPoints, isMondayStartOfWeek, timeZoneInfo, false);
            InitMapping(requestedParameters, requestWhishedPoints, false, null);
        }

        /// <summary>
        /// Sets the time frame and picks the sync mode. No-sync applies to non-energy requests with
        /// no wished points whose syncs match the calculation base, unless special and regular
        /// parameters are mixed. Cycle-type sync without wished points gets a duration but its grid
        /// is built later. Energy requests get a duration from the derived class and an energy
        /// grid. All others get a duration and a regular grid.
        /// </summary>
        public void InitGeneralMembers(FENROBEXLocalComponent localComp, List<MeasurementParameterBase> parameters,
            long requestStartTime, long requestEndTime, long startTimeAfterShift, long endTimeAfterShift, long timeShift, int requestWhishedPoints,
            long clientUTCOffset, bool isMaxNumOfPoints, bool isMondayStartOfWeek, TimeZoneInfo timeZoneInfo = null, bool isAllowDevideOfEnergy = false)
        {

            DateTime timeStampDT;
            TimeZoneInfo clientTimeZoneInfo;
            long clientUTCOffsetFor2HourSync;
            GMTOffsetTS = GetGMTOffsetAndTimeZoneInfo(localComp, startTimeAfterShift, timeZoneInfo, clientUTCOffset,
                out timeStampDT, out clientTimeZoneInfo, out clientUTCOffsetFor2HourSync, out _isCompGMT);
            ClientTimeZoneInfo = clientTimeZoneInfo;
            ClientUTCOffsetFor2HourSync = clientUTCOffsetFor2HourSync;

            _timeShift = timeShift;

            _startTimeOriginal = requestStartTime;
            _endTimeOriginal = requestEndTime;

            _startTimeOfNeededData = startTimeAfterShift;
            _endTimeOfNeededData = endTimeAfterShift;

            // The first requested parameter alone decides the energy and sync paths. The list must
            // not be empty, and this parameter must be a StandardMeasurementParameter.
            MeasurementParameterBase parameter = parameters.First();

            bool isEnergyParam = (parameter as StandardMeasurementParameter).IsEnergyParameter();
            bool isSyncEqualsCalcBaseAndBinaryRes = IsSyncEqualToCalcBaseAndBinaryResulotion(parameters);

            // All four conditions must hold for no-sync; a single wished point or an energy
            // parameter already rules it out.
            if (!isEnergyParam && requestWhishedPoints < 1 && isSyncEqualsCalcBaseAndBinaryRes && !IsExistsSpecialParameterWithRegularParamAndTheSyncEqualToCalcBase(parameters, isSyncEqualsCalcBaseAndBinaryRes))
            {
                _noSyncNeeded = true;
                _ignoreSyncInBinaryCase = true; //when burst is requested (or wished) every param is sync to 20ms.
                _syncDuration = new PQZTimeSpan(0);
            }
            else
            {
                // The cycle-type branch leaves _noSyncNeeded as it was and builds no grid here.
                if (IsInitCycleTypeSync(parameter.SyncInterval.SyncIntervalEnum) && !isEnergyParam && requestWhishedPoints < 1)
                {
                    _syncDuration = InitSyncDurationNotEnergyCase(parameter, requestStartTime, requestEndTime, requestWhishedPoints);
                    _initCycleTypeTimeList = true;
                }
                else
                {
                    _initCycleTypeTimeList = false;
                    _noSyncNeeded = false;
                    if (isEnergyParam)
                    {
                        _syncDuration = InitSyncDurationEnergyCase(parameter, requestStartTime, requestEndTime, requestWhishedPoints, isAllowDevideOfEnergy);

                        // A zero energy duration switches to no-sync with an empty grid and
                        // returns before any grid is built.
                        if (_syncDuration.TicksTelroLor == PQZTimeSpan.Zero.TicksTelroLor)
                        {
                            _noSyncNeeded = true;
                            _finalResponseStartTimeList = new List<long>();
                        }

                        if (_syncDuration.TicksTelroLor == 0)
                            return;

                        BuildFinalTimeListForEnergyCase(parameter, requestStartTime, requestEndTime, requestWhishedPoints, clientUTCOffset, isMondayStartOfWeek);
                    }
                    else
                    {
                        InitIsIngnorOptionSync1Day(startTimeAfterShift, endTimeAfterShift);

                        _syncDuration = InitSyncDurationNotEnergyCase(parameter, requestStartTime, requestEndTime, requestWhishedPoints);

                        if (_syncDuration.TicksTelroLor == PQZTimeSpan.Zero.TicksTelroLor)
                            _noSyncNeeded = true;

                        // A grid already present is kept, so a repeated call does not rebuild it.
                        if (_finalResponseStartTimeList == null || _finalResponseStartTimeList.Count == 0)
                        {
                            long lastEndTime;
                            BuildTimeListForNotCycleTypeSyncAndNotEnergy(parameter, requestStartTime, requestEndTime, _startTimeOfNeededData, _endTimeOfNeededData, timeShift, requestWhishedPoints, clientUTCOffset, isMondayStartOfWeek, _syncDuration, GMTOffsetTS, _isCompGMT, ClientUTCOffsetFor2HourSync, ClientTimeZoneInfo, out _finalResponseStartTimeList, out _finalResponseEndTimeList, out lastEndTime);

                            FinalEndTime = lastEndTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when the request mixes at least one special parameter (FRQ with CF base, QH,
        /// TIN or TIFH) with at least one other parameter and all syncs match the calculation base.
        /// Non-standard parameters count as regular. Example: [FRQ/CF, V] with matching syncs gives
        /// true, which keeps the request out of the no-sync mode.
        /// </summary>
        private bool IsExistsSpecialParameterWithRegularParamAndTheSyncEqualToCalcBase(List<MeasurementParameterBase> parameters, bool isAllSyncEqualToCalcBase)
        {
            bool isSpecialParameterExists = false;
            bool isRegularParamExists = false;
            foreach (var item in parameters)
            {
                var param = item as StandardMeasurementParameter;
                if (param != null)
                {
                    if (param.Group == Group.FRQ && param.CalcultionBase == CalculationBase.CF)
                    {
                        isSpecialParameterExists = true;
                    }
                    else if (param.Group == Group.QH || param.Group == Group.TIN || param.Group == Group.TIFH)
                    {
                        isSpecialParameterExists = true;
                    }
                    else
                    {
                        isRegularParamExists = true;
                    }
                }
                else
                {
                    isRegularParamExists = true;
                }
            }

            return isSpecialParameterExists && isRegularParamExists && isAllSyncEqualToCalcBase;
        }

        /// <summary>
        /// Gets the local GMT offset at the request start and the client offset for two-hour grids.
        /// An explicit offset wins unless it is long.MinValue. Next comes the time zone's offset at
        /// that instant, converted to ticks through minutes. Otherwise the offset is 0.
        /// clientTimeZoneInfo is set only in the time-zone case.
        /// </summary>
        public static TimeSpan GetGMTOffsetAndTimeZoneInfo(FENROBEXLocalComponent localComp, long startTimeAfterShift, TimeZoneInfo timeZoneInfo, long clientUTCOffset,
                    out DateTime timeStampDT, out TimeZoneInfo clientTimeZoneInfo, out long clientUTCOffsetFor2HourSync, out bool isCompGMT)
        {            
            PQZDateTime syncDateTime = new PQZDateTime(startTimeAfterShift);
            timeStampDT = new DateTime(syncDateTime.TicksDateTimeFormat, DateTimeKind.Utc);

            TimeSpan gmtOffsetTS = localComp.GetLocalGMTOffset(timeStampDT, out isCompGMT);

            clientTimeZoneInfo = null;
            clientUTCOffsetFor2HourSync = long.MinValue;
            if (clientUTCOffset != long.MinValue)
            {
                clientUTCOffsetFor2HourSync = clientUTCOffset;
            }
            else if (timeZoneInfo != null)
            {
                clientTimeZoneInfo = timeZoneInfo;
                clientUTCOffsetFor2HourSync = PQZTimeSpan.FromMinutes(clientTimeZoneInfo.GetUtcOffset(timeStampDT).TotalMinutes).TicksTelroLor;
            }
            else
            {
                clientUTCOffsetFor2HourSync = 0;
            }

            return gmtOffsetTS;
        }

        /// <summary>
        /// Builds the response grid over the original window. ISN sync or any wished points split
        /// the window evenly. ISX, two-hour and other calendar syncs each have their own builder.
        /// The two-hour builder uses the GMT offsets, and the calendar builder uses the client
        /// offset, the week start and the time zone.
        /// </summary>
        public static void BuildTimeListForNotCycleTypeSyncAndNotEnergy(MeasurementParameterBase parameter, long requestStartTime, long requestEndTime,
            long startTimeOfNeededData, long endTimeOfNeededData, long timeShift, int requestWhishedPoints, long clientUTCOffset, bool isMondayStartOfWeek, PQZTimeSpan syncDuration,
            TimeSpan gmtOffsetTS, bool isCompGMT, long ClientUTCOffsetFor2HourSync, TimeZoneInfo clientTimeZoneInfo,
            out List<long> finalResponseStartTimeList, out List<long> finalResponseEndTimeList, out long lastEndTime)
        {
            if (parameter.SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISN || requestWhishedPoints > 0)
            {
                finalResponseStartTimeList = SynchronizeUtils.BuildFinalTimeList(requestStartTime, requestEndTime, requestWhishedPoints, out finalResponseEndTimeList, out lastEndTime);
            }
            else
            {
                if (parameter.SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISX)
                {
                    finalResponseStartTimeList = SynchronizeUtils.BuildFinalTimeListForISX(requestStartTime, requestEndTime, syncDuration, out finalResponseEndTimeList, out lastEndTime);
                }
                else if (parameter.SyncInterval.SyncIntervalEnum == IntervalSynchronized.IS2HOUR)
                {
                    finalResponseStartTimeList = SynchronizeUtils.BuildFinalTimeListForTwoHours(gmtOffsetTS, isCompGMT, requestStartTime, requestEndTime, syncDuration, ClientUTCOffsetFor2HourSync, out finalResponseEndTimeList, out lastEndTime);
                }
                else
                {
                    finalResponseStartTimeList = SynchronizeUtils.BuildFinalTimeList(requestStartTime, requestEndTime, syncDuration, parameter.SyncInterval, clientUTCOffset, isMondayStartOfWeek, out finalResponseEndTimeList, out lastEndTime, clientTimeZoneInfo);
                }
            }
        }

        /// <summary>
        /// ISN energy with no wished points needs no grid and sets no-sync. Otherwise the grid
        /// comes from the energy builders, and FinalEndTime becomes its last end time.
        /// </summary>
        private void BuildFinalTimeListForEnergyCase(MeasurementParameterBase parameter, long requestStartTime, long requestEndTime, int requestWhishedPoints, long clientUTCOffset, bool isMondayStartOfWeek)
        {
            if (parameter.SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISN)
            {
                if (requestWhishedPoints == 0)
                {
                    _noSyncNeeded = true;
                    return;
                }

                SynchronizeUtils.BuildFinalTimeListForEnergyISNParameter(requestStartTime, requestEndTime, _syncDuration, requestWhishedPoints, out _finalResponseStartTimeList, out _finalResponseEndTimeList);

                if(_finalResponseEndTimeList != null)
                    FinalEndTime = _finalResponseEndTimeList.Last();
            }
            else
            {
                SynchronizeUtils.BuildFinalTimeListForEnergy(requestStartTime, requestEndTime, parameter.SyncInterval, _syncDuration, clientUTCOffset, isMondayStartOfWeek, out _finalResponseStartTimeList, out _finalResponseEndTimeList, ClientTimeZoneInfo);

                if (_finalResponseEndTimeList != null && _finalResponseEndTimeList.Count > 0)
                    FinalEndTime = _finalResponseEndTimeList.Last();
            }
        }

        /// <summary>
        /// True for exactly these four cycle-type syncs.
        /// </summary>
        public static bool IsParameterOfCycleTypeSync(IntervalSynchronized sync)
        {
            return sync == IntervalSynchronized.CYCLEDST3 ||
                    sync == IntervalSynchronized.CYCLESTD3 ||
                    sync == IntervalSynchronized.Cycle3AVRBinary ||
                    sync == IntervalSynchronized.Cycle3MINBinary;
        }

        /// <summary>
        /// Extends the cycle-type grid with a chunk's times. After a gap, the hole since the last
        /// saved end is filled with slots of the last slot's length, plus a shorter slot for the
        /// remainder. Cycle3AVRBinary, or a change back to 3 seconds, turns the chunk into 3-second
        /// slots through an aggregation whose state lives in the passed partial aggregation.
        /// Otherwise the chunk's own times are used. Slots outside the window are dropped.
        /// </summary>
        public static void UpdateCycleTypeTimeList(SyncInterval sync, List<long> startTimeList, List<long> endTimeList, 
            bool isExistsGapInData, bool isLastData, bool isChangeBackTo3Sec, long requestedStartTime, long requestedEndTime, ref PartialAggregation initCycleTypeTimePartialAggregation, ref List<long> finalResponseTimeList, ref List<long> finalResponseEndTimeList)
        {
            // Gap filling needs an existing slot to size from, and a chunk that starts inside the
            // window.
            if (isExistsGapInData)
            {
                if (finalResponseEndTimeList.Count > 0 && startTimeList.First() < requestedEndTime)
                {
                    long lastSavedEndTime = finalResponseEndTimeList.Last();
                    long currStartTime = startTimeList.First();
                    // Example: with a last slot of 100–103 and a chunk starting at 111, the slots
                    // 103–106 and 106–109 are added, then 109–111 for the rest.
                    long gapSize = lastSavedEndTime - finalResponseTimeList.Last();

                    for (; currStartTime - lastSavedEndTime >= gapSize; lastSavedEndTime += gapSize)
                    {
                        long startTime = lastSavedEndTime;
                        long endTime = startTime + gapSize;
                        finalResponseTimeList.Add(startTime);
                        finalResponseEndTimeList.Add(endTime);
                    }

                    if (currStartTime != lastSavedEndTime)
                    {
                        finalResponseTimeList.Add(lastSavedEndTime);
                        finalResponseEndTimeList.Add(currStartTime);
                    }
                }
            }

            if (sync.SyncIntervalEnum == IntervalSynchronized.Cycle3AVRBinary || isChangeBackTo3Sec)
            {
                // Only the times matter here, so every point is a valid value of 1.
                List<BaseDataValue<double>> data = new List<BaseDataValue<double>>();
                for (int i = 0; i < startTimeList.Count; i++)
                {
                    data.Add(new BaseDataValue<double>(1, FENROBEXType.REAL8, DataValueStatus.Valid));
                }

                CalculationBase basee = GetEqualSyncAndCalcBase.GetCalcBase(sync);
                // Created on the first call and kept by ref, so a slot split across chunks is
                // completed on a later call.
                if (initCycleTypeTimePartialAggregation == null)
                {
                    MeasurementParameterBase aggregataionChannelParam = new ChannelMeasurementParameter(1, Group.QDD, sync, basee, QuantityEnum.DATA, FENROBEX.Data.Measurements.Enums.AvgCalculationType.None);
                    initCycleTypeTimePartialAggregation = new PartialAggregation(aggregataionChannelParam);
                }

                List<SyncValue> validAgregatedData;
                List<long> validAggregatedStartTimes;
                List<long> validAggregatedEndTimes;

                FENROBEX.Server.Managers.DataComposer.Aggregate.AggregationUtils.AggregateData(data, startTimeList, endTimeList, FENROBEX.Server.Managers.DataComposer.Aggregate.AggregationTypeEnum.ThreeSec, isExistsGapInData,
                    ref initCycleTypeTimePartialAggregation, out validAgregatedData, out validAggregatedStartTimes, out validAggregatedEndTimes);

                AddAndTrimTimeVectors(requestedStartTime, requestedEndTime, validAggregatedStartTimes, validAggregatedEndTimes, ref finalResponseTimeList, ref finalResponseEndTimeList);

                // The last chunk flushes the pending partial slot by aggregating empty lists.
                if (isLastData)
                {
                    data = new List<BaseDataValue<double>>();
                    startTimeList = new List<long>();
                    endTimeList = new List<long>();

                    FENROBEX.Server.Managers.DataComposer.Aggregate.AggregationUtils.AggregateData(data, startTimeList, endTimeList, FENROBEX.Server.Managers.DataComposer.Aggregate.AggregationTypeEnum.ThreeSec, isExistsGapInData,
                    ref initCycleTypeTimePartialAggregation, out validAgregatedData, out validAggregatedStartTimes, out validAggregatedEndTimes);

                    AddAndTrimTimeVectors(requestedStartTime, requestedEndTime, validAggregatedStartTimes, validAggregatedEndTimes, ref finalResponseTimeList, ref finalResponseEndTimeList);
                }
            }
            else
            {
                // Without 3-second aggregation the chunk's own intervals become response points.
                AddAndTrimTimeVectors(requestedStartTime, requestedEndTime, startTimeList, endTimeList, ref finalResponseTimeList, ref finalResponseEndTimeList);
            }
        }

        /// <summary>
        /// Adding to the response time vector the times from data, with trimmed times according to the request start/end time.
        /// in case the request is "first batch" it will start from the first time after the requested start time, in the subsequent requests
        /// the time list already contains the data.
        /// </summary>
        private static void AddAndTrimTimeVectors(long requestedStartTime, long requestedEndTime, List<long> startTime, List<long> endTime,
            ref List<long> finalResponseTimeList, ref List<long> finalResponseEndTimeList)
        {
            for (int i = 0; i < startTime.Count; i++)
            {
                // Keeps intervals that overlap the window. For a window of 10–20, 5–12 is kept
                // while 0–10 and 20–25 are not.
                if (startTime[i] < requestedEndTime && endTime[i] > requestedStartTime)
                {
                    finalResponseTimeList.Add(startTime[i]);
                    finalResponseEndTimeList.Add(endTime[i]);
                }
            }
        }

        /// <param name="isGetWaveformFromDB">True to get waveform from DB in Binary Analysis (i.e. not Investigate Only window).</param>
        public void InitMapping(List<MeasurementParameterBase> requestedParameters, int requestWhishedPoints, bool isGetWaveformFromDB, SyncInterval syncIntervalToUse = null)
        {
            // ISN parameters with wished points are resampled to the sync duration; a zero
            // duration leaves them in ISN.
            _syncIntervalForISN = new SyncInterval(IntervalSynchronized.ISN);
            if (_syncDuration != PQZTimeSpan.Zero)
            {
                _syncIntervalForISN = new SyncInterval(_syncDuration.TotalSeconds);
            }

            List<MeasurementParameterBase> correctedRequestedParameters = new List<MeasurementParameterBase>();

            IsSpectrumRequest = false;

            foreach (var param in requestedParameters)
            {
                // A single wished point with any harmonic parameter makes the whole request a
                // spectrum.
                if(requestWhishedPoints == 1 && param.IsHarmonicParameter)
                    IsSpectrumRequest = true;

                correctedRequestedParameters.Add(param);
            }

            //build the paramer mapping
            foreach (var parameter in correctedRequestedParameters)
            {
                // Each requested parameter is mapped on its own; a failure leaves only that
                // parameter out.
                InitOneParamInMapping(parameter, isGetWaveformFromDB, requestWhishedPoints, true, syncIntervalToUse);
            }

            List<MeasurementParameterBase> paramForFillDataStatusArray = new List<MeasurementParameterBase>();


            // Entries in the all-harmonics table after the loop above are expanded when the
            // automatic base applies, and each concrete harmonic is then mapped on its own.
            foreach (var item in _parametersAllHarmonicsToHarmonicsList)
            {
                MeasurementParameterBase allParam = null;

                bool isAutoCase;

                PQZTimeSpan tempSyncDur;
                // ISN entries use the request's sync duration; others use their own interval.
                if (item.Key.SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISN)
                {
                    tempSyncDur = _syncDuration;
                }
                else
                {
                    tempSyncDur = PQZTimeSpan.FromSeconds(item.Key.SyncInterval.TimeIntervalInSec);
                }

                List<FENROBEX.Data.Measurements.Enums.CalculationBase> calcBaseList = UpdateCalcBaseForAUTOBase(item.Key, item.Value, tempSyncDur, true, out isAutoCase);
                if (isAutoCase)
                {
                    allParam = item.Key.Clone() as MeasurementParameterBase;

                    List<MeasurementParameterBase> updatedParams = GetUpdateHarmonicParameters(allParam, item.Value);

                    foreach (var parameter in updatedParams)
                    {
                        // An exception while mapping one expanded harmonic leaves it out, and the
                        // loop goes on with the next.
                        try
                        {
                            bool isAggregationCase = false;
                            List<MeasurementParameterBase> highParamList = null;
                            List<MeasurementParameterBase> middleParamList = null;
                            List<MeasurementParameterBase> lowParamList = null;
                            List<List<ParameterDataAndTime>> lowParamComponentsList = null;

                            MeasurementParameterBase originalParamToStator = item.Key;

                            // For a concrete harmonic, the parameter recorded as the original
                            // keeps the entry's calculation base.
                            if (parameter.HarmonicNum != -1)
                            {                                                               
                                originalParamToStator = parameter.Clone() as MeasurementParameterBase;
                                originalParamToStator.CalcultionBase = item.Key.CalcultionBase;
                            }

                            FindBestCalcBase(parameter, requestWhishedPoints, calcBaseList,
                                        ref isAggregationCase, ref highParamList, ref middleParamList, ref lowParamList, ref lowParamComponentsList, originalParamToStator, null);

                            InitMappingWithFinalParameter(requestWhishedPoints, originalParamToStator, parameter, isAggregationCase, highParamList, middleParamList, lowParamList, lowParamComponentsList);
                        }
                        catch
                        { }
                    }

                    // For all-harmonics BAUTO ISN requests with wished points, each expanded
                    // parameter is marked with -1 below, so any of its harmonics is accepted.
                    if (item.Key.IsHarmonicParameter && item.Key.HarmonicNum != null && item.Key.HarmonicNum.Value == -1 && item.Key.CalcultionBase == CalculationBase.BAUTO && item.Key.SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISN && requestWhishedPoints > 0)
                    {
                        foreach (var tempItem in updatedParams)
                        {
                            paramForFillDataStatusArray.Add(tempItem);
                        }
                    }

                }
            }

            //update param
            foreach (var parameter in paramForFillDataStatusArray)
            {
                HashSet<int> list;
                // The table is extended only after the loop above has finished enumerating it.
                if (!_parametersAllHarmonicsToHarmonicsList.TryGetValue(parameter, out list))
                {
                    list = new HashSet<int>();
                    _parametersAllHarmonicsToHarmonicsList[parameter] = list;
                }

                list.Add(-1);
            }


            // Each reference status parameter gets an empty status list, and is mapped only when
            // the request lacks it as a final parameter.
            if(_isNeedDataStatusArray)
            {
                foreach (var item in _neededBasesForReferenceStatus)
                {
                    _dataStatusArray[item.Key] = new List<Tuple<DataValueStatus, double>>();

                    bool isExists = IsExistsFinalParameter(item.Value);
                    
                    if(!isExists)
                        InitOneParamInMapping(item.Value, isGetWaveformFromDB, requestWhishedPoints, false, null);

                    _isRefernceParameterForStatusExistsInRequest[item.Value] = isExists;
                }
            }

            // Runs after every mapping step, including the reference status parameters.
            DeleteDataCache();
        }

        /// <summary>
        /// True when the parameter has a root and is final in that root's tree.
        /// </summary>
        private bool IsExistsFinalParameter(MeasurementParameterBase param)
        {
            Root root;
            if (!_paramToRoot.TryGetValue(param, out root))
                return false;

            return _mapping.IsFinalParameter(param, root);
        }

        /// <summary>
        /// Maps one parameter. It checks relevance and gets the bases to try, then lets
        /// FindBestCalcBase mutate a clone while the original stays the key of the final choice. An
        /// exception leaves the parameter unmapped.
        /// </summary>
        private void InitOneParamInMapping(MeasurementParameterBase parameter, bool isGetWaveformFromDB, int requestWhishedPoints, bool isAllowToTakeFromDBInBinaryCase, SyncInterval syncIntervalToUse = null)
        {
            if (IsRelevantParameter(parameter, isGetWaveformFromDB))
            {
                bool isRelevantParameterAfterUpdateCalcBase;

                // ISN uses the request's sync duration; other syncs use their own interval.
                PQZTimeSpan tempSyncDur;
                if (parameter.SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISN)
                {
                    tempSyncDur = _syncDuration;
                }
                else
                {
                    tempSyncDur = PQZTimeSpan.FromSeconds(parameter.SyncInterval.TimeIntervalInSec);
                }

                List<FENROBEX.Data.Measurements.Enums.CalculationBase> calcBaseList = UpdateCalcBaseForAUTOBase(parameter, new HashSet<int>(), tempSyncDur, isAllowToTakeFromDBInBinaryCase, out isRelevantParameterAfterUpdateCalcBase);

                if (!isRelevantParameterAfterUpdateCalcBase)
                    return;

                bool isAggregationCase = false;
                List<MeasurementParameterBase> highParamList = null;
                List<MeasurementParameterBase> middleParamList = null;
                List<MeasurementParameterBase> lowParamList = null;
                List<List<ParameterDataAndTime>> lowParamComponentsList = null;
                MeasurementParameterBase copyParameter = parameter.Clone() as MeasurementParameterBase;

                try
                {
                    FindBestCalcBase(copyParameter, requestWhishedPoints, calcBaseList, ref isAggregationCase, ref highParamList, ref middleParamList, ref lowParamList, ref lowParamComponentsList, parameter, syncIntervalToUse);

                    InitMappingWithFinalParameter(requestWhishedPoints, parameter, copyParameter, isAggregationCase, highParamList, middleParamList, lowParamList, lowParamComponentsList);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Places chosen parameters in trees; the lists are parallel by index. In the aggregation
        /// case, a high parameter already mapped is only flagged final. Otherwise the middle
        /// parameter is added under an existing or new low root with a partial aggregation, and the
        /// high parameter is built from it. In the sync case the high parameter is flagged, becomes
        /// its own root when it equals the low one, or is added under the low root.
        /// </summary>
        private void InitMappingWithFinalParameter(int requestWhishedPoints, MeasurementParameterBase parameter, MeasurementParameterBase updatedParam, bool isAggregationCase,
            List<MeasurementParameterBase> highParamList, List<MeasurementParameterBase> middleParamList, List<MeasurementParameterBase> lowParamList, List<List<ParameterDataAndTime>> lowParamComponentsList)
        {
            if (highParamList != null)
            {
                Root root;

                if (isAggregationCase)
                {
                    for (int i = 0; i < highParamList.Count; i++)
                    {
                        MeasurementParameterBase highParam = highParamList[i];
                        MeasurementParameterBase middleParam = middleParamList[i];
                        MeasurementParameterBase lowParam = lowParamList[i];
                        List<ParameterDataAndTime> compData = lowParamComponentsList[i];

                        if (_paramToRoot.TryGetValue(highParam, out root))
                        {
                            UpdateFinalParameterFlag(updatedParam, root);
                        }
                        else
                        {
                            // A middle parameter that is already mapped keeps its tree; only a
                            // missing one is attached to a low root.
                            if (!_paramToRoot.TryGetValue(middleParam, out root))
                            {
                                if (!_paramToRoot.TryGetValue(lowParam, out root))
                                {
                                    root = new Root(lowParam);
                                    CreateNewTreeInInitStage(root, compData, false);
                                    InitPosibleNotToCalc200msCollection(lowParam, false);
                                }

                                // A middle parameter equal to the high one is itself final.
                                if (highParam == middleParam)
                                {
                                    AddNewParamToMappingInInitStage(root, middleParam, true);
                                }
                                else
                                {
                                    AddNewParamToMappingInInitStage(root, middleParam, false);
                                }

                                // The partial aggregation holds data of the middle parameter that
                                // spans chunk borders.
                                _mapping.AddPartialAggregationInitStage(root, middleParam);
                                _mapping.UpdateParameterToBuildInParameterMapping(root, root.RootOriginalParameter, middleParam);
                            }

                            if (highParam != middleParam)
                            {
                                AddNewParamToMappingInInitStage(root, highParam, true);
                                _mapping.UpdateParameterToBuildInParameterMapping(root, middleParam, highParam);
                            }
                            else if (highParam.SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISN && requestWhishedPoints > 0)
                            {
                                // ISN with wished points still needs the build link, even when
                                // high and middle are the same parameter.
                                _mapping.UpdateParameterToBuildInParameterMapping(root, middleParam, highParam);
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < highParamList.Count; i++)
                    {
                        MeasurementParameterBase highParam = highParamList[i];

                        // Spectrum parameters in ISN get a sync equal to the duration, matching
                        // the one-point grid.
                        if (IsSpectrumRequest && highParam.SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISN && !_noSyncNeeded)
                        {
                            highParam.SyncInterval = new SyncInterval(_syncDuration.TotalSeconds);
                        }

                        MeasurementParameterBase lowParam = lowParamList[i];
                        List<ParameterDataAndTime> compData = lowParamComponentsList[i];

                        if (_paramToRoot.TryGetValue(highParam, out root))
                        {
                            UpdateFinalParameterFlag(highParam,root);
                        }
                        else if (highParam == lowParam)
                        {
                            // A high parameter equal to its low one is read directly, so it
                            // becomes a final root of its own.
                            root = new Root(lowParam.Clone() as MeasurementParameterBase);

                            CreateNewTreeInInitStage(root, compData, true);

                            // Only CF calculation bases set the 200 ms flag.
                            if (highParam.CalcultionBase == CalculationBase.CF)
                            {
                                InitPosibleNotToCalc200msCollection(highParam, true);
                            }
                            else
                            {
                                InitPosibleNotToCalc200msCollection(highParam, false);
                            }
                        }
                        else
                        {
                            if (!_paramToRoot.TryGetValue(lowParam, out root))
                            {
                                root = new Root(lowParam.Clone() as MeasurementParameterBase);

                                CreateNewTreeInInitStage(root, compData, false);

                                if (highParam.CalcultionBase == CalculationBase.CF)
                                {
                                    InitPosibleNotToCalc200msCollection(lowParam, true);
                                }
                                else
                                {
                                    InitPosibleNotToCalc200msCollection(lowParam, false);
                                }
                            }

                            // The high parameter is final, and the link lets the root's data build
                            // it at that sync.
                            AddNewParamToMappingInInitStage(root, highParam, true);
                            _mapping.UpdateParameterToBuildInParameterMapping(root, lowParam, highParam);
                        }
                    }
                }

                MeasurementParameterBase toUpdate = updatedParam;
                // The recorded choice carries the spectrum sync, while the unmodified parameter is
                // passed as well.
                if (IsSpectrumRequest && updatedParam.SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISN && !_noSyncNeeded)
                {
                    toUpdate = updatedParam.Clone() as MeasurementParameterBase;
                    toUpdate.SyncInterval = new SyncInterval(_syncDuration.TotalSeconds);
                }

                UpdateCollectionsWithFinalChoise(parameter, toUpdate, updatedParam);

                // Any chosen high parameter makes the request collect status arrays.
                if (highParamList.Count > 0)
                    _isNeedDataStatusArray = true;

                //this condition is for adding new roots to _rootsOfStatusParameter in case the parameter is not the orignal parameter(i.e. NeededBasesForReferenceStatus contains its converted version)
                if (NeededBasesForReferenceStatus.Values.Contains(parameter) && lowParamList != null && lowParamList.Count > 0)
                {
                    _rootsOfStatusParameter.Add(lowParamList.First());
                }
                

            }
        }

        /// <summary>
        /// Tries calculation bases in list order on updatedParam, which it mutates. The first base
        /// that a path can build (non-null low list) wins. A base already available records the
        /// final choice without leaving the loop, so later bases are still tried. For harmonic,
        /// Unknown or QNOTSUP originals, a reference status parameter is then registered once for
        /// the base left on updatedParam.
        /// </summary>
        private void FindBestCalcBase(MeasurementParameterBase updatedParam, int requestWhishedPoints, List<FENROBEX.Data.Measurements.Enums.CalculationBase> calcBaseList, ref bool isAggregationCase, ref List<MeasurementParameterBase> highParamList,
            ref List<MeasurementParameterBase> middleParamList, ref List<MeasurementParameterBase> lowParamList, ref List<List<ParameterDataAndTime>> lowParamComponentsList, MeasurementParameterBase originalParam, SyncInterval syncIntervalToUse = null)
        {
            // ISN with wished points becomes the sync set up in InitMapping.
            if (updatedParam.SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISN && requestWhishedPoints > 0)
            {
                updatedParam.SyncInterval = _syncIntervalForISN;
            }

            // In the ignore-sync case, every parameter is looked up as ISN data.
            if (_ignoreSyncInBinaryCase)
            {
                if (updatedParam.SyncInterval.SyncIntervalEnum != IntervalSynchronized.ISN)
                {
                    // The requested quantity is stored under a clone with DATA quantity, which is
                    // the key CheckIfNeededHarmonic rebuilds.
                    MeasurementParameterBase copyWithDiffrentSync = updatedParam.Clone() as MeasurementParameterBase;
                    copyWithDiffrentSync.Quantity = QuantityEnum.DATA;
                    _paramToOriginalQuantityForIgnoreSyncInBinary[copyWithDiffrentSync] = updatedParam.Quantity;
                }

                updatedParam.SyncInterval = new SyncInterval(IntervalSynchronized.ISN);
                updatedParam.Quantity = QuantityEnum.DATA;
            }

            bool isAType = false;

            for (var i = 0; i < calcBaseList.Count; i++)
            {
                updatedParam.CalcultionBase = calcBaseList[i];

                if (!CheckIfExsistParameter(updatedParam))
                {
                    isAggregationCase = IsParamNeedAggregation(updatedParam);

                    if (isAggregationCase)
                    {
                        GetParameters_AggregationCase(updatedParam, out highParamList, out middleParamList, out lowParamList, out lowParamComponentsList);

                        // A null low list means this base cannot be built, so the next base is
                        // tried.
                        if (lowParamList == null)
                            continue;

                        isAType = true;
                        break;
                    }

                    GetParameters_SyncCase(updatedParam, true, out highParamList, out lowParamList, out lowParamComponentsList, false, true, syncIntervalToUse);

                    if (lowParamList == null)
                        continue;

                    isAType = true;
                    break;
                }
                else
                {
                    MeasurementParameterBase updatedParamTemp = updatedParam;
                    if (IsSpectrumRequest && updatedParam.SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISN && !_noSyncNeeded)
                    {
                        updatedParamTemp = updatedParam.Clone() as MeasurementParameterBase;
                        updatedParamTemp.SyncInterval = new SyncInterval(_syncDuration.TotalSeconds);
                    }
                    
                    UpdateCollectionsWithFinalChoise(originalParam, updatedParamTemp, updatedParam);

                    isAType = true;
                }
            }

            if (isAType)
            {
                StandardMeasurementParameter stndMeasParam = originalParam as StandardMeasurementParameter;
                if (originalParam.IsHarmonicParameter
                   || (stndMeasParam != null && (stndMeasParam.Group == Group.Unknown || stndMeasParam.Group == Group.QNOTSUP)))
                {
                    if (!_neededBasesForReferenceStatus.ContainsKey(updatedParam.CalcultionBase))
                    {
                        StandardMeasurementParameter tempParam = updatedParam.Clone() as StandardMeasurementParameter;

                        AvgCalculationType newAvg;

                        Group newGroup;
                        // Power groups map to QNOTSUP with no average. Other groups map to the
                        // group named by an HRMSPER code with PER removed, when no low component
                        // has an HRMSPER code and the name parses. Anything else becomes Unknown,
                        // averaged.
                        if (tempParam.Group.IsPowerParameter())
                        {
                            newGroup = Group.QNOTSUP;
                            newAvg = AvgCalculationType.None;
                        }
                        else
                        {
                            if (tempParam.GroupCode.StartsWith("HRMSPER")
                                && !lowParamComponentsList.Any(p => p.Any(s => s.Parameter.GroupCode.StartsWith("HRMSPER")))
                                && Enum.TryParse<Group>(tempParam.GroupCode.Replace("PER", ""), out newGroup))
                            {
                                newAvg = AvgCalculationType.Average;
                            }
                            else
                            {
                                newGroup = Group.Unknown;
                                newAvg = AvgCalculationType.Average;
                            }
                        }

                        // The reference is a plain non-harmonic parameter, so every harmonic field
                        // is cleared.
                        tempParam.HarmonicNum = null;
                        tempParam.MinimumHarmonicNum = null;
                        tempParam.MaximumHarmonicNum = null;
                        tempParam.IsHarmonicParameter = false;
                        tempParam.Group = newGroup;
                        tempParam.AvgType = newAvg;
                        tempParam.HarmonicList = null;

                        _neededBasesForReferenceStatus[updatedParam.CalcultionBase] = tempParam;
                    }
                }
            }
        }

        /// <summary>
        /// Lists what must be read from storage for one parameter. DV is read as hourly VAH
        /// integration data over a window widened to two-hour bounds. VAH and VARH are read as
        /// hourly integration data, and other integration bases as DATA. A composable
        /// network/feeder parameter becomes one channel parameter per channel in the electrical
        /// configuration for the window, or stays as it is when none is configured.
        /// </summary>
        protected static void GetParametersToAskFromDB(MeasurementParameterBase parameter,
            ref HashSet<MeasurementParameterBase> parametersToAskFromDB,
            long startTimeOfNeededData, long endTimeOfNeededData,
            long clientUTCOffsetFor2HourSync, TimeSpan gmtOffsetTS, bool isCompGMT,
            ref List<long> startTimeListForAggregation2Hours,
            FENROBEXLocalComponent localComp)
        {
            bool isNeedToExpandRequestedTime = false;
            StandardMeasurementParameter stndMeasurementParam = parameter as StandardMeasurementParameter;
            MeasurementParameterBase correctedParam = parameter;

            if (stndMeasurementParam != null)
            {

                if (stndMeasurementParam != null && stndMeasurementParam.Group == Group.DV)
                {
                    stndMeasurementParam = parameter.Clone() as StandardMeasurementParameter;
                    stndMeasurementParam.Group = Group.VAH;
                    stndMeasurementParam.Quantity = QuantityEnum.DATA;
                    stndMeasurementParam.CalcultionBase = CalculationBase.Integration;
                    stndMeasurementParam.SyncInterval = new SyncInterval(IntervalSynchronized.IS1HOUR);
                    correctedParam = stndMeasurementParam;
                    // Only DV widens the window, and then the two-hour start list is built.
                    isNeedToExpandRequestedTime = true;
                }
                else if (stndMeasurementParam.Group == Group.VAH || stndMeasurementParam.Group == Group.VARH)
                {
                    stndMeasurementParam = parameter.Clone() as StandardMeasurementParameter;
                    stndMeasurementParam.SyncInterval = new SyncInterval(IntervalSynchronized.IS1HOUR);
                    stndMeasurementParam.Quantity = QuantityEnum.DATA;
                    stndMeasurementParam.CalcultionBase = CalculationBase.Integration;
                    correctedParam = stndMeasurementParam;
                }
                else if (stndMeasurementParam.CalcultionBase == CalculationBase.Integration)
                {
                    stndMeasurementParam = parameter.Clone() as StandardMeasurementParameter;
                    stndMeasurementParam.Quantity = QuantityEnum.DATA;
                    correctedParam = stndMeasurementParam;
                }
            }

            long updatedStartTime, updatedEndTime;
            GetUpdatedStartTimeAndEndTime(isNeedToExpandRequestedTime, startTimeOfNeededData, endTimeOfNeededData,
                clientUTCOffsetFor2HourSync, gmtOffsetTS, isCompGMT, out updatedStartTime, out updatedEndTime);

            if (isNeedToExpandRequestedTime)
            {
                UpdateTimeListFor2HourAggregation(updatedStartTime, updatedEndTime, ref startTimeListForAggregation2Hours);
            }


            if (IsParaemterPossibleToCompsedFromSeveralChannelParameters(correctedParam))
            {
                NetworkFeederMeasurementParameter netwFeedMeasParam = correctedParam as NetworkFeederMeasurementParameter;
                if (netwFeedMeasParam != null)
                {
                    TagConfigEnum tag = TagPhaseUtils.ConvertPhaseToTag(netwFeedMeasParam.Phase);

                    // The channels come from the electrical configuration valid in the possibly
                    // widened window.
                    var listOfChannels = localComp.GetChannelsAccordingToElectricalConfiguration(netwFeedMeasParam.NetworkNumber, netwFeedMeasParam.FeederNumber, tag, updatedStartTime, updatedEndTime);

                    //there are some electrical configurations.
                    if (listOfChannels.Count > 0)
                    {
                        //generate a parameter for each channel in the electrical configuration.
                        foreach (var channelDetails in listOfChannels)
                        {
                            ChannelMeasurementParameter newChannelParameter = null;
                            // The channel parameter copies the harmonic number, or the harmonic
                            // range, when present; the Signal phase uses no average type.
                            if (netwFeedMeasParam.IsHarmonicParameter && netwFeedMeasParam.HarmonicNum != null)
                            {
                                newChannelParameter = new FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter(channelDetails.ID, netwFeedMeasParam.Group, netwFeedMeasParam.SyncInterval, netwFeedMeasParam.CalcultionBase, netwFeedMeasParam.Quantity, netwFeedMeasParam.AvgType, netwFeedMeasParam.HarmonicNum);
                            }
                            else if (netwFeedMeasParam.IsHarmonicParameter && netwFeedMeasParam.HarmonicNum == null)
                            {
                                newChannelParameter = new FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter(channelDetails.ID, netwFeedMeasParam.Group, netwFeedMeasParam.SyncInterval,
                                    netwFeedMeasParam.CalcultionBase, netwFeedMeasParam.Quantity, netwFeedMeasParam.AvgType, netwFeedMeasParam.MinimumHarmonicNum, netwFeedMeasParam.MaximumHarmonicNum);
                            }
                            else if (netwFeedMeasParam.Phase == PhaseMeasurementEnum.Signal)
                            {
                                newChannelParameter = new FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter(channelDetails.ID, netwFeedMeasParam.Group, netwFeedMeasParam.SyncInterval, 
                                    netwFeedMeasParam.CalcultionBase, netwFeedMeasParam.Quantity, AvgCalculationType.None);
                            }
                            else
                            {
                                newChannelParameter = new FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter(channelDetails.ID, netwFeedMeasParam.Group, netwFeedMeasParam.SyncInterval, netwFeedMeasParam.CalcultionBase, netwFeedMeasParam.Quantity, netwFeedMeasParam.AvgType);
                            }
                            parametersToAskFromDB.Add(newChannelParameter);
                        }
                    }
                    else
                    {//there are no electrical configuration defined. ask for parameter to build 
                        parametersToAskFromDB.Add(correctedParam);
                        return;
                    }
                }
            }
            else
            {
                parametersToAskFromDB.Add(correctedParam);
            }
        }

        /// <summary>
        /// Checks whether the specified parameter is possible to be compsed from several channel parameters,
        /// </summary>
        protected static bool IsParaemterPossibleToCompsedFromSeveralChannelParameters(MeasurementParameterBase parameter)
        {
            // Only network/feeder parameters qualify. The listed groups, including the group
            // values 129 to 131, and energy parameters are excluded. After that, the phases from
            // I1 to INH give true, the phases from I1I2I3 to Undefined_255 give false, and any
            // other phase throws NotSupportedException.
            NetworkFeederMeasurementParameter networkParameter = parameter as NetworkFeederMeasurementParameter;
            if (networkParameter != null)
            {
                if (networkParameter.Group == Group.I ||
                    networkParameter.Group == Group.IH ||
                    networkParameter.Group == Group.E || 
                    networkParameter.Group == Group.IN ||
                    networkParameter.Group == Group.INH ||
                    networkParameter.Group == Group.U ||
                    networkParameter.Group == Group.TIF ||
                    networkParameter.Group == Group.V ||
                    networkParameter.Group == Group.VH ||
                    networkParameter.Group == Group.VI ||
                    (int)networkParameter.Group == 129 ||
                    (int)networkParameter.Group == 131 ||
                    (int)networkParameter.Group == 130 ||
                    networkParameter.IsEnergyParameter())
                {
                    return false;
                }

                switch (networkParameter.Phase)
                {
                    case PhaseMeasurementEnum.I1:
                    case PhaseMeasurementEnum.U1:
                    case PhaseMeasurementEnum.V1:
                    case PhaseMeasurementEnum.UI1:
                    case PhaseMeasurementEnum.VI1:
                    case PhaseMeasurementEnum.EL1_E2:
                    case PhaseMeasurementEnum.I2:
                    case PhaseMeasurementEnum.U2:
                    case PhaseMeasurementEnum.V2:
                    case PhaseMeasurementEnum.UI2:
                    case PhaseMeasurementEnum.VI2:
                    case PhaseMeasurementEnum.EL1_E3:
                    case PhaseMeasurementEnum.I3:
                    case PhaseMeasurementEnum.U3:
                    case PhaseMeasurementEnum.V3:
                    case PhaseMeasurementEnum.UI3:
                    case PhaseMeasurementEnum.VI3:
                    case PhaseMeasurementEnum.Signal:
                    case PhaseMeasurementEnum.U12:
                    case PhaseMeasurementEnum.U23:
                    case PhaseMeasurementEnum.U31:
                    case PhaseMeasurementEnum.IN:
                    case PhaseMeasurementEnum.INCALC:
                    case PhaseMeasurementEnum.INH:
                        return true;
                    case PhaseMeasurementEnum.I1I2I3:
                    case PhaseMeasurementEnum.U1U2U3:
                    case PhaseMeasurementEnum.V1V2V3:
                    case PhaseMeasurementEnum.IN1_3:
                    case PhaseMeasurementEnum.UN1_3:
                    case PhaseMeasurementEnum.VN1_3:
                    case PhaseMeasurementEnum.Unbalance:
                    case PhaseMeasurementEnum.UAVG:
                    case PhaseMeasurementEnum.IAVG:
                    case PhaseMeasurementEnum.VAVG:
                    case PhaseMeasurementEnum.U123N:
                    case PhaseMeasurementEnum.I123N:
                    case PhaseMeasurementEnum.Phase_V1_V2:
                    case PhaseMeasurementEnum.Phase_V2_V3:
                    case PhaseMeasurementEnum.Phase_V3_V1:
                    case PhaseMeasurementEnum.Phase_I1_I2:
                    case PhaseMeasurementEnum.Phase_I2_I3:
                    case PhaseMeasurementEnum.Phase_I3_I1:
                    case PhaseMeasurementEnum.U1_U2:
                    case PhaseMeasurementEnum.Undefined_255:
                        return false;
                    default:
                        throw new NotSupportedException(networkParameter.Phase.ToString());
                }
            }
            return false;
        }

        /// <summary>
        /// Calculates the start/end time of parameter request, updated for 2 hour aggregation.
        /// </summary>        
        protected static void GetUpdatedStartTimeAndEndTime(bool isNeedToExpandRequestedTime,
            long startTimeOfNeededData, long endTimeOfNeededData,
            long clientUTCOffsetFor2HourSync, TimeSpan gmtOffsetTS, bool isCompGMT,
            out long updatedStartTime, out long updatedEndTime)
        {
            if (isNeedToExpandRequestedTime)
            {                
                // SyncTwoHours widens the window to two-hour bounds using the GMT and client
                // offsets.
                SynchronizeUtils.SyncTwoHours(gmtOffsetTS, isCompGMT, startTimeOfNeededData, endTimeOfNeededData, clientUTCOffsetFor2HourSync, out updatedStartTime, out updatedEndTime);
            }
            else
            {
                updatedStartTime = startTimeOfNeededData;
                updatedEndTime = endTimeOfNeededData;
            }
        }

        protected static void UpdateTimeListFor2HourAggregation(long updatedStartTime, long updatedEndTime, ref List<long> startTimeListForAggregation2Hours)
        {
            // Built only while still null, so later parameters reuse the first list. Example: a
            // window from 0 to 5 hours gives starts at 0, 2 and 4 hours.
            if (startTimeListForAggregation2Hours == null)
            {
                //aggregate by 2 hour, is expensive, in terms of perofrmance. 
                //therefore I want to reduce number of aggregation by 2 hours to maximum one time in the request.

                //generate a list of times to perform aggregation by 2 hour.
                long syncOffsetTicksIn2Hour = PQZTimeSpan.FromHours(2).TicksTelroLor;
                long currStartTimeFor2HourAggregation = updatedStartTime;
                startTimeListForAggregation2Hours = new List<long>();
                while (currStartTimeFor2HourAggregation < updatedEndTime)
                {
                    startTimeListForAggregation2Hours.Add(currStartTimeFor2HourAggregation);
                    currStartTimeFor2HourAggregation += syncOffsetTicksIn2Hour;
                }
            }

        }

        /// <summary>
        /// Delegates to InitSyncDurationNotEnergyCase whatever isEnergyParam says.
        /// </summary>
        private PQZTimeSpan InitSyncDuration(MeasurementParameterBase parameter, long requestStartTime, long requestEndTime, int requestWhishedNumOfPoints, bool isEnergyParam)
        {
            return InitSyncDurationNotEnergyCase(parameter, requestStartTime, requestEndTime, requestWhishedNumOfPoints);
        }

        /// <summary>
        /// Wished points split the window evenly with integer division; for example a span of 1000
        /// ticks over 3 points gives 333. Without points, ISN gets zero and other syncs get their
        /// interval at 1e9 ticks per second, so 600 seconds gives 6e11.
        /// </summary>
        public static PQZTimeSpan InitSyncDurationNotEnergyCase(MeasurementParameterBase parameter, long requestStartTime, long requestEndTime, int requestWhishedNumOfPoints)
        {
            if (requestWhishedNumOfPoints != 0)
                return new PQZTimeSpan((requestEndTime - requestStartTime) / requestWhishedNumOfPoints);
            else
            {
                if (parameter.SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISN)
                {
                    return new PQZTimeSpan(0);
                }

                return new PQZTimeSpan((long)(parameter.SyncInterval.TimeIntervalInSec * 1e9));
            }
        }


        /// <summary>
        /// The new tree is sized with the current number of response points, so the grid must be
        /// built before mapping starts.
        /// </summary>
        private void CreateNewTreeInInitStage(Root root, List<ParameterDataAndTime> rootComponentsData, bool isFinalParam)
        {
            _mapping.AddNewTree(root, rootComponentsData, isFinalParam, _finalResponseStartTimeList.Count);
            _paramToRoot[root.RootOriginalParameter] = root;
        }

        /// <summary>
        /// Registers the parameter under the root so later choices can find and reuse it.
        /// </summary>
        private void AddNewParamToMappingInInitStage(Root root, MeasurementParameterBase newParameter, bool isFinalParameter)
        {
            _mapping.AddNewParamToMappingInitStage(root, newParameter, isFinalParameter);
            _paramToRoot[newParameter] = root;
        }

        /// <summary>
        /// Reads each aggregated sync value's final value for one action as a double value.
        /// </summary>
        protected List<BaseValue> ConvertValidAggregatedDataToDataList(List<SyncValue> validAgregatedData, SyncAction syncAction)
        {
            List<BaseValue> validAggregatedDataList = new List<BaseValue>();
            for (int i = 0; i < validAgregatedData.Count; i++)
            {
                var toSave = validAgregatedData[i].FinalValue(syncAction) as BaseDataValue<double>;
                validAggregatedDataList.Add(toSave);
            }
            return validAggregatedDataList;
        }

        /// <summary>
        /// Treats an aggregated parameter as a new source. For each sync it builds, the parameters
        /// that depend on it are resampled from the aggregated values.
        /// </summary>
        private void SyncParametersFromAggregateParameter(MeasurementParameterBase parameterAggregated,
            List<long> validAggregatedStartTimes, List<long> validAggregatedEndTimes, List<BaseValue> validAggregatedDataList, ParamMappingTree mappingTree)
        {
            ParamMapping mapping = mappingTree.GetParameterMapping(parameterAggregated);

            foreach (var currSync in GetRelevantSyncIntervalsToBuildFromParamMapping(mapping))
            {
                HashSet<MeasurementParameterBase> ispParametersToBuild;
                mappingTree.GetParametersToBuildFromParamMapping(parameterAggregated, currSync, out ispParametersToBuild);

                SyncParameters(validAggregatedDataList, validAggregatedStartTimes, validAggregatedEndTimes, currSync, mappingTree, parameterAggregated, ispParametersToBuild);
            }
        }

        /// <summary>
        /// Resamples one source's chunk into the tree history of the parameters built at one sync.
        /// The history and the resampler depend on the case: curve-fix, energy, spectrum,
        /// cycle-type grid, or the general overlap case. NaN results are reported to
        /// UpdateAllNaNData.
        /// </summary>
        private void SyncParameters(List<BaseValue> dataList, List<long> startTimeList, List<long> endTimeList, SyncInterval currSync, ParamMappingTree mappingTree,
            MeasurementParameterBase generalParameter, HashSet<MeasurementParameterBase> parametersToBuild_withSameSync)
        {
            bool isNanDataExists = false;

            //update (in the decrement way) all the sync data history time stamps, according to the shift created because in the "minute" sync of psr request.
            if (_timeShift != 0)
            {
                // Copies keep the caller's lists unshifted. For example, a start of 1000 with a
                // shift of 60 becomes 940.
                startTimeList = new List<long>(startTimeList);
                endTimeList = new List<long>(endTimeList);
                for (int i = 0; i < startTimeList.Count; i++)
                {
                    startTimeList[i] -= _timeShift;
                    endTimeList[i] -= _timeShift;
                }
            }

            List<SyncAction> actionsToSyncData = new List<SyncAction>();

            // One sync action for each built parameter.
            foreach (var item in parametersToBuild_withSameSync)
            {
                actionsToSyncData.Add(SynchronizeUtils.InitSyncActionParameter(item, this._isAvgRMSAllowed, true));
            }

            if (generalParameter.IsNeedCurveFix && !IsSpectrumRequest)
            {
                MeasurementParameterBase generalSycnParam = mappingTree.SyncHistoricalData.CreateGeneralSyncParameter(generalParameter, currSync);
                List<CurveSyncValue> convertedData = mappingTree.SyncHistoricalData.CreateOrGetHistoricalDataForWaveParametersInInvestigationOnly(generalSycnParam, actionsToSyncData, _syncDuration.TotalSeconds);

                SynchronizeUtils.SyncDataCurveType(dataList, startTimeList, endTimeList, _syncDuration, _finalResponseStartTimeList,
                    ref convertedData, out isNanDataExists);
            }
            else if ((generalParameter as StandardMeasurementParameter).IsEnergyParameter())
            {
                // Energy history also takes the daylight duration and index fields.
                MeasurementParameterBase generalSycnParam = mappingTree.SyncHistoricalData.CreateGeneralSyncParameter(generalParameter, currSync);
                List<SyncValue> convertedData = mappingTree.SyncHistoricalData.CreateOrGetHistoricalDataEnergyCase(generalSycnParam, actionsToSyncData, _syncDuration.TotalSeconds, _syncDuraionForEnergyWithDayLightInSec, _indexOfDayLightForEnergyParam);

                SynchronizeUtils.SyncDataOverlapCase(dataList, startTimeList, endTimeList, _syncDuration,
                    _finalResponseStartTimeList, _finalResponseEndTimeList, ref convertedData, out isNanDataExists);
            }
            else if (IsSpectrumRequest)
            {
                MeasurementParameterBase generalSycnParam = mappingTree.SyncHistoricalData.CreateGeneralSyncParameter(generalParameter, currSync);

                int nextIndexToFill;
                List<SyncValue> convertedData = mappingTree.SyncHistoricalData.CreateOrGetHistoricalData(generalSycnParam, actionsToSyncData, _syncDuration.TotalSeconds, out nextIndexToFill);

                // A spectrum has a single point, from the first start to the first start plus the
                // sync duration.
                var updateStartTimeInSpectrum = new List<long>() { _finalResponseStartTimeList.First() + _syncDuration.TicksTelroLor };
                SynchronizeUtils.SyncDataOverlapCase(dataList, startTimeList, endTimeList, _syncDuration,
                    _finalResponseStartTimeList, updateStartTimeInSpectrum, ref convertedData, out isNanDataExists);
            }
            else if (IsInitCycleTypeSync(currSync.SyncIntervalEnum) && IsNeededSyncOfCycleType)
            {
                MeasurementParameterBase generalSycnParam = mappingTree.SyncHistoricalData.CreateGeneralSyncParameter(generalParameter, currSync);
                int nextIndexToFill;
                List<SyncValue> convertedData = mappingTree.SyncHistoricalData.CreateOrGetHistoricalDataForSyncCycleType(generalSycnParam, actionsToSyncData, _finalResponseStartTimeList, _finalResponseEndTimeList, out nextIndexToFill);

                // The cycle grid grows over calls, so the next index to fill is stored back in the
                // history.
                SynchronizeUtils.SyncDataForCycleTypeSync(dataList, startTimeList, endTimeList, _finalResponseStartTimeList, _finalResponseEndTimeList,
                    ref nextIndexToFill, ref convertedData, out isNanDataExists);

                mappingTree.SyncHistoricalData.UpdateSyncDataIndex(generalSycnParam, nextIndexToFill);
            }
            else
            {
                MeasurementParameterBase generalSycnParam = mappingTree.SyncHistoricalData.CreateGeneralSyncParameter(generalParameter, currSync);
                int nextIndexToFill;
                List<SyncValue> convertedData = mappingTree.SyncHistoricalData.CreateOrGetHistoricalData(generalSycnParam, actionsToSyncData, _syncDuration.TotalSeconds, out nextIndexToFill);

                SynchronizeUtils.SyncDataOverlapCase(dataList, startTimeList, endTimeList, _syncDuration,
                    _finalResponseStartTimeList, _finalResponseEndTimeList, ref convertedData, out isNanDataExists);
            }

            // Runs after every branch, so NaN handling sees the outcome of whichever resampler
            // ran.
            UpdateAllNaNData(isNanDataExists, parametersToBuild_withSameSync, mappingTree);
        }

        private List<SyncInterval> GetRelevantSyncIntervalsToBuildFromParamMapping(ParamMapping paramMapping)
        {
            return paramMapping.ParametersToBuildCollection.GetListOfSupportedSync();
        }

        /// <summary>
        /// Trims raw data to the window without resampling. Leading points that end at or before
        /// the start are dropped, and so are trailing points that start at or after the end. The
        /// point at the first kept index always stays. Example: starts 0,10,20,30 and ends
        /// 10,20,30,40 with a window of 12–25 keep the points at 10 and 20, with a last end of 30.
        /// </summary>
        public static void GetTimeAndDataListsWhenNoSyncNeeded(MeasurementParameterBase finalParam, List<long> startTime, List<long> endTime, List<BaseValue> data, long startTimeRequested, long endTimeRequested, out List<long> newStartTimeList, out List<long> newEndTimeList, out List<BaseValue> newDataList, out long lastEndTimeData)
        {
            lastEndTimeData = 0;

            //find start index
            if (startTime.Count == 0)
            {
                // Empty input gives PQZDateTime.MinValue ticks as the last end. Data lying
                // entirely before the window gives empty lists and 0.
                newStartTimeList = new List<long>();
                newDataList = new List<BaseValue>();
                lastEndTimeData = PQZDateTime.MinValue.TicksTelroLor;
                newEndTimeList = new List<long>();
                return;
            }

            int startIndex = 0;
            while (startIndex < startTime.Count && endTime[startIndex] <= startTimeRequested)
            {
                startIndex++;
            }

            //find end index.
            int endIndex = startTime.Count;
            while ((endIndex - 1) > startIndex && startTime[endIndex - 1] >= endTimeRequested)
            {
                endIndex--;
            }

            newStartTimeList = startTime.GetRange(startIndex, endIndex - startIndex);
            newEndTimeList = endTime.GetRange(startIndex, endIndex - startIndex);
            if (newEndTimeList.Count > 0)
                lastEndTimeData = newEndTimeList.Last();
            newDataList = data.GetRange(startIndex, endIndex - startIndex);
        }

        /// <summary>
        /// Converts one action's sync values to the group's value type through a string. Vector
        /// actions give float vectors. With isFillStatusDataArray, the statuses and durations of
        /// the reference parameter are recorded for each calculation base. Later harmonic values of
        /// that base take the recorded statuses when the counts match, after the shorter duration
        /// is padded with a valid zero; invalid values become 0 except for PF and CosPhi.
        /// </summary>
        public List<BaseValue> ConvertDataToListOfBaseValues(Group group, List<SyncValue> syncValues, SyncAction action, MeasurementParameterBase param, bool isFillStatusDataArray)
        {
            FENROBEXType type = MeasurementParameterFactory.GetTypeFromGroup(group);
            List<BaseValue> dataList = new List<BaseValue>();

            if (action == SyncAction.VMAXTime || action == SyncAction.FREQTimeSynced || action == SyncAction.FREQTimeSyncedAdv)
            {
                for (int i = 0; i < syncValues.Count; i++)
                {
                    BaseDataValue<ListValuesContainer<double>> origin = syncValues[i].FinalValue(action) as BaseDataValue<ListValuesContainer<double>>;
                    List<double> valueod = origin.Value.ToList();

                    ListValuesContainer<float> newValue = new ListValuesContainer<float>(new List<float>());
                    var status = origin.Status;

                    for (int j = 0; j < valueod.Count; j++)
                    {
                        newValue.Add((float)valueod[j]);
                    }
                    dataList.Add(new BaseDataValue<ListValuesContainer<float>>(newValue, FENROBEXType.VREAL4, status));
                }
                return dataList;
            }

            //update who is count by status. RMS does not counted.
            if (isFillStatusDataArray)
            {
                bool isExistsStatusValid = false;
                List<Tuple<DataValueStatus, double>> currentDataStatusArray;
                // Nothing is recorded for a base that did not get a list in InitMapping.
                if (_dataStatusArray.TryGetValue(param.CalcultionBase, out currentDataStatusArray))
                {
                    for (int i = 0; i < syncValues.Count; i++)
                    {
                        BaseDataValue<double> origin = syncValues[i].FinalValue(action) as BaseDataValue<double>;
                        currentDataStatusArray.Add(new Tuple<DataValueStatus, double>(origin.Status, syncValues[i].DurationInSeconds));

                        if (origin.Status != DataValueStatus.Invalid)
                        {
                            isExistsStatusValid = true;
                        }

                        _isSucessToFillDataStatusArray = true;
                        BaseValue convertedData = GetBaseValueAccordingToType.ConvertStringToBaseDataValue(type, origin.Value.ToString(), origin.Status);
                        dataList.Add(convertedData);

                    }

                    // An all-invalid status list is cleared, so its count no longer matches and
                    // harmonics are then converted without correction.
                    if (!isExistsStatusValid)
                    {
                        currentDataStatusArray.Clear();
                    }
                }
            }
            else
            {
                if (param.IsHarmonicParameter && _isSucessToFillDataStatusArray)
                {
                    List<Tuple<DataValueStatus, double>> currentDataStatusArray = _dataStatusArray[param.CalcultionBase];
                    // Corrections need one status per value; otherwise values are converted as
                    // they are.
                    if (currentDataStatusArray.Count == syncValues.Count)
                    {
                        for (int i = 0; i < syncValues.Count; i++)
                        {
                            // P2Cal data covering less time than the reference point is rebuilt as
                            // a P2 value. It is fed this value for its own duration, then a valid
                            // zero for the missing seconds. For example, 2 s of data against a 3 s
                            // reference adds 1 s of zero.
                            if (syncValues[i].Actions.Contains(SyncAction.P2Cal) && currentDataStatusArray[i].Item2 > syncValues[i].DurationInSeconds)
                            {
                                BaseValue convertedData;
                                if (action == SyncAction.P2Cal)
                                {
                                    BaseValue p2CalValue = syncValues[i].FinalValue(action);

                                    SyncValue convertedValue = new SyncValue(new List<SyncAction>() { SyncAction.P2 }, syncValues[i].NeededDuration);
                                    convertedValue.UpdateValue(p2CalValue, syncValues[i].DurationInSeconds, 0, 1);

                                    double val = currentDataStatusArray[i].Item2 - syncValues[i].DurationInSeconds;
                                    convertedValue.UpdateValue(new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.Valid), val, 0, 1);
                                    convertedData = convertedValue.FinalValue(SyncAction.P2);
                                }
                                else
                                {
                                    // Other actions of such a value get a valid zero with a
                                    // duration argument of 0 before the final value is read.
                                    syncValues[i].UpdateValue(new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.Valid), 0, 0, 1);
                                    convertedData = syncValues[i].FinalValue(action);
                                }

                                BaseDataValue<double> convertedDataBaseDataDoubleValue = convertedData as BaseDataValue<double>;

                                // The reference status overrides the value's own. An invalid value
                                // becomes 0 unless the group is PF or CosPhi.
                                if (convertedDataBaseDataDoubleValue.Status != currentDataStatusArray[i].Item1)
                                {
                                    //in this case there is not need of NaN, data arrives valid and it is valid.
                                    
                                    if (group != Group.PF && group != Group.CosPhi && convertedDataBaseDataDoubleValue.Status == DataValueStatus.Invalid)
                                        convertedDataBaseDataDoubleValue.Value = 0;

                                    convertedDataBaseDataDoubleValue.Status = currentDataStatusArray[i].Item1;
                                }

                                BaseValue dataWithCorrectedStatus = GetBaseValueAccordingToType.ConvertStringToBaseDataValue(type, convertedDataBaseDataDoubleValue.Value.ToString(), convertedDataBaseDataDoubleValue.Status);
                                dataList.Add(dataWithCorrectedStatus);
                            }
                            else
                            {
                                //don't use it on the angle parameters
                                if (!group.IsAngleParameter() && currentDataStatusArray[i].Item2 > syncValues[i].DurationInSeconds)
                                {
                                    // Angle groups are not padded. For other groups, a reference
                                    // of 3 s against 2 s of data adds 1 s of valid zero.
                                    double val = currentDataStatusArray[i].Item2 - syncValues[i].DurationInSeconds;
                                    syncValues[i].UpdateValue(new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.Valid), val, 0, 1);
                                }

                                BaseDataValue<double> item = syncValues[i].FinalValue(action) as BaseDataValue<double>;

                                if (item.Status != currentDataStatusArray[i].Item1)
                                {
                                    //in this case there is not need of NaN, data arrives valid and it is valid.
                                    if (group != Group.PF && group != Group.CosPhi)
                                    {
                                        if (item.Status == DataValueStatus.Invalid)
                                            item.Value = 0;
                                    }

                                    item.Status = currentDataStatusArray[i].Item1;
                                }

                                BaseValue convertedData = GetBaseValueAccordingToType.ConvertStringToBaseDataValue(type, item.Value.ToString(), item.Status);
                                dataList.Add(convertedData);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < syncValues.Count; i++)
                        {
                            var item = syncValues[i].FinalValue(action) as BaseDataValue<double>;
                            BaseValue convertedData = GetBaseValueAccordingToType.ConvertStringToBaseDataValue(type, item.Value.ToString(), item.Status);
                            dataList.Add(convertedData);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < syncValues.Count; i++)
                    {
                        var item = syncValues[i].FinalValue(action) as BaseDataValue<double>;
                        BaseValue convertedData = GetBaseValueAccordingToType.ConvertStringToBaseDataValue(type, item.Value.ToString(), item.Status);
                        dataList.Add(convertedData);
                    }
                }
            }
            return dataList;
        }

        /// <summary>
        /// Same status correction as the instance overload, but with a given status list and no
        /// duration padding. The counts must match, or values pass through unchanged.
        /// </summary>
        public static List<BaseValue> ConvertDataToListOfBaseValues(Group group, List<SyncValue> syncValues, SyncAction action, MeasurementParameterBase param, List<Tuple<DataValueStatus, double>> dataStatusArray)
        {
            FENROBEXType type = MeasurementParameterFactory.GetTypeFromGroup(group);
            List<BaseValue> dataList = new List<BaseValue>();

            if (param.IsHarmonicParameter)
            {
                if (dataStatusArray.Count == syncValues.Count)
                {
                    for (int i = 0; i < syncValues.Count; i++)
                    {
                        BaseDataValue<double> origin = syncValues[i].FinalValue(action) as BaseDataValue<double>;
                        if (origin.Status != dataStatusArray[i].Item1)
                        {
                            //in this case there is not need of NaN, data arrives valid and it is valid.
                            if (group != Group.PF && group != Group.CosPhi)
                            {
                                if (origin.Status == DataValueStatus.Invalid)
                                    origin.Value = 0;
                            }


                            origin.Status = dataStatusArray[i].Item1;
                        }

                        BaseValue convertedData = GetBaseValueAccordingToType.ConvertStringToBaseDataValue(type, origin.Value.ToString(), origin.Status);
                        dataList.Add(convertedData);
                    }
                }
                else
                {
                    for (int i = 0; i < syncValues.Count; i++)
                    {
                        var origin = syncValues[i].FinalValue(action) as BaseDataValue<double>;
                        BaseValue convertedData = GetBaseValueAccordingToType.ConvertStringToBaseDataValue(type, origin.Value.ToString(), origin.Status);
                        dataList.Add(convertedData);
                    }
                }
            }
            else
            {
                for (int i = 0; i < syncValues.Count; i++)
                {
                    var origin = syncValues[i].FinalValue(action) as BaseDataValue<double>;
                    BaseValue convertedData = GetBaseValueAccordingToType.ConvertStringToBaseDataValue(type, origin.Value.ToString(), origin.Status);
                    dataList.Add(convertedData);
                }
            }
            return dataList;
        }

        /// <summary>
        /// Fills runs of duplicate points with straight lines. A run inside the data goes from the
        /// last real value to the next one: 10, two duplicates, then 16 gives 10, 12, 14, 16. An
        /// invalid next value repeats the last value as Invalid. When the data ends in duplicates,
        /// a final line is drawn to the last value.
        /// </summary>
        public List<BaseValue> ConvertDataToListOfBaseValuesForCurveFixCase(List<SyncValue> syncValues, SyncAction action)
        {
            List<BaseValue> dataList = new List<BaseValue>();

            double currValue = double.NaN;
            double nextValue = double.NaN;

            int numOfSucessDuplactes = 0;

            int indexOfValidDataAfterDuplicate = -1;
            int numOfPointsToFill = 0;
            // Trailing duplicates are handled only when a real point other than the first precedes
            // them; otherwise values pass unchanged.
            if (syncValues.Count > 0 && (syncValues.Last() as CurveSyncValue).IsDuplicate)
            {
                int j = syncValues.Count - 1;
                for (; j >= 0 && (syncValues[j] as CurveSyncValue).IsDuplicate; j--)
                { }

                if (j <= 0)
                {
                    for (int k = 0; k < syncValues.Count; k++)
                    {
                        BaseDataValue<double> g = (syncValues[k] as CurveSyncValue).FinalValue(action) as BaseDataValue<double>;
                        dataList.Add(new BaseDataValue<float>((float)g.Value, FENROBEXType.REAL4, g.Status));
                    }
                    return dataList;
                }

                j--;

                for (; j >= 0 && (syncValues[j] as CurveSyncValue).IsDuplicate; j--) { }

                // The final line starts at the last real point before the duplicate run that
                // precedes the final real point. For flags real, real, dup, real, dup, dup, it
                // runs from point 1 to the last value over points 2 to 5: from 10 to 18 that gives
                // 12, 14, 16, 18.
                numOfPointsToFill = syncValues.Count - 1 - j;

                indexOfValidDataAfterDuplicate = j;
            }

            for (int i = 0; i < syncValues.Count; i++)
            {
                CurveSyncValue currentData = syncValues[i] as CurveSyncValue;
                BaseDataValue<double> d = currentData.FinalValue(action) as BaseDataValue<double>;

                if (i == indexOfValidDataAfterDuplicate)
                {
                    // An invalid start point is kept together with the invalid points after it,
                    // and the line starts at the next valid one. If no valid point follows, the
                    // list ends there.
                    if (d.Status == DataValueStatus.Invalid)
                    {
                        dataList.Add(new BaseDataValue<float>((float)d.Value, FENROBEXType.REAL4, d.Status));
                        currValue = double.NaN;

                        while (i < syncValues.Count - 1)
                        {
                            i++;
                            currentData = syncValues[i] as CurveSyncValue;
                            d = currentData.FinalValue(action) as BaseDataValue<double>;
                            if (d.Status != DataValueStatus.Invalid)
                            {
                                break;
                            }

                            dataList.Add(new BaseDataValue<float>((float)d.Value, FENROBEXType.REAL4, d.Status));
                        }

                        if (d.Status == DataValueStatus.Invalid)
                            return dataList;
                    }

                    currValue = d.Value;
                    nextValue = ((syncValues.Last() as CurveSyncValue).FinalValue(action) as BaseDataValue<double>).Value;

                    dataList.Add(new BaseDataValue<float>((float)currValue, FENROBEXType.REAL4, d.Status));

                    double inc = (nextValue - currValue) / numOfPointsToFill;

                    for (int j = 1; j <= numOfPointsToFill; j++)
                    {
                        double newVal = currValue + (j) * inc;
                        dataList.Add(new BaseDataValue<float>((float)newVal, FENROBEXType.REAL4, DataValueStatus.Valid));
                    }

                    break;
                }
                else
                {
                    if (d.Status == DataValueStatus.Invalid)
                    {
                        dataList.Add(new BaseDataValue<float>((float)d.Value, FENROBEXType.REAL4, d.Status));
                        // An invalid point resets currValue, so a duplicate run right after it
                        // interpolates from NaN.
                        currValue = double.NaN;
                    }
                    else
                    {
                        if (currentData.IsDuplicate)
                        {
                            for (; i < syncValues.Count && currentData.IsDuplicate; i++, currentData = syncValues[i] as CurveSyncValue)
                            {
                                numOfSucessDuplactes++;
                            }

                            currentData = syncValues[i] as CurveSyncValue;

                            d = currentData.FinalValue(action) as BaseDataValue<double>;

                            nextValue = d.Value;

                            numOfSucessDuplactes++;

                            DataValueStatus newStatus = DataValueStatus.Valid;

                            double inc = (nextValue - currValue) / numOfSucessDuplactes;

                            if (d.Status == DataValueStatus.Invalid)
                            {
                                inc = 0;
                                newStatus = DataValueStatus.Invalid;
                            }

                            // j stops below the count because the next real value itself is added
                            // after this block.
                            for (int j = 1; j < numOfSucessDuplactes; j++)
                            {
                                double newVal = currValue + (j) * inc;
                                dataList.Add(new BaseDataValue<float>((float)newVal, FENROBEXType.REAL4, newStatus));
                            }

                            currValue = nextValue;
                            nextValue = double.NaN;
                            numOfSucessDuplactes = 0;

                            // Reaching the trailing run's start just after a duplicate run
                            // switches to the final line.
                            if (i == indexOfValidDataAfterDuplicate)
                            {
                                currValue = d.Value;
                                nextValue = ((syncValues.Last() as CurveSyncValue).FinalValue(action) as BaseDataValue<double>).Value;
                                dataList.Add(new BaseDataValue<float>((float)currValue, FENROBEXType.REAL4, d.Status));
                                inc = (nextValue - currValue) / numOfPointsToFill;

                                for (int j = 1; j <= numOfPointsToFill; j++)
                                {
                                    double newVal = currValue + (j) * inc;
                                    dataList.Add(new BaseDataValue<float>((float)newVal, FENROBEXType.REAL4, DataValueStatus.Valid));
                                }

                                break;
                            }
                        }
                        else
                        {
                            currValue = d.Value;
                        }

                        dataList.Add(new BaseDataValue<float>((float)d.Value, FENROBEXType.REAL4, d.Status));
                    }
                }
            }
            return dataList;
        }

        /// <summary>
        /// Converts double values to the group's value type through their string form. Each item
        /// must be a BaseDataValue&lt;double&gt;.
        /// </summary>
        public List<BaseValue> ConvertDataToListOfBaseValues(Group group, List<BaseValue> data)
        {
            FENROBEXType type = MeasurementParameterFactory.GetTypeFromGroup(group);
            List<BaseValue> dataList = new List<BaseValue>();

            for (int i = 0; i < data.Count; i++)
            {
                var origin = data[i] as BaseDataValue<double>;
                BaseValue convertedData = GetBaseValueAccordingToType.ConvertStringToBaseDataValue(type, origin.Value.ToString(), origin.Status);
                dataList.Add(convertedData);
            }
            return dataList;
        }
    }
}
