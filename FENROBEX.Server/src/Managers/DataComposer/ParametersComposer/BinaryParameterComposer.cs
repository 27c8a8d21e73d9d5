using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.DataComposer.Aggregate;
using FENROBEX.Server.MathProcessor.Data;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
namespace FENROBEX.Server.Managers.DataComposer.ParametersComposer
{
    /// <summary>
    /// The purpose of binary mode Parameter composing is to choose the parmaeters that will be calculated on FENROBEXAnalyzeFile.
    /// This is a different from DB Parameters case as here there are no parameters that are obtain from other components or localy.
    /// We have only to choose which are the parameters requested that need to be and which can be replaced with other parmaeters.
    /// </summary>
    public class BinaryParameterComposer : BaseParametersComposer
    {
        #region Variables

        private string RMS_VDC = "RMS.VDC";
        /// <summary>
        /// Per standard 200 ms parameter, whether it may be skipped. Once an entry is false it
        /// stays false, because InitPosibleNotToCalc200msCollection only overwrites entries that
        /// are still true.
        /// </summary>
        private Dictionary<StandardMeasurementParameter, bool> _possibleNotToCalcParameters200ms = new Dictionary<StandardMeasurementParameter, bool>();
        /// <summary>
        /// Requests this composer will not compute. IsRelevantParameter adds to it, and so does
        /// UpdateCalcBaseForAUTOBase when no base fits or the data already exists in history. It is
        /// read out only through copies made by UnHandledParameters.
        /// </summary>
        private List<MeasurementParameterBase> _unHandledParameters = new List<MeasurementParameterBase>();

        /// <summary>
        /// List of times in the case when there is no sync and there is only one parameter, so we can not create list of time after all calculation.
        /// This because the time of the sync parameters can not affect.
        /// </summary>
        private List<long> _finalStartTimeListNoSyncCase = null;
        /// <summary>
        /// Runs parallel to the start list: both are created together and appended together, always
        /// shifted by the same _timeShift, so index i in both lists describes one interval.
        /// </summary>
        private List<long> _finalEndTimeListNoSyncCase = null;

        /// <summary>
        /// Special collection for tolerance, required in order to separate the parameters to 2 groups when Sync=Binary,CalcBase=200ms(Binary),
        /// and the same requsted parameter also with Sync=Binary, CalcBase=Auto
        /// In this case we drop the Data which the paramert will valculate from FENROBEXAnalyzeFile (base of 200ms Binary), and we will build
        /// the parameter as Sync=Binary, CalcBase=Auto but with additional time condition list which is the list of all times we received
        /// from the tolerance parameter.
        /// </summary>
        private List<MeasurementParameterBase> _toleranceParameters = new List<MeasurementParameterBase>();

        /// <summary>
        /// In Harmonic Parameter case when the harmonic case=-1, we need to find all harmonic parameters that where requested in non-harmonic case (-1)
        /// from the FENROBEXAnalyzeFile.
        /// We need this collectiond when , after the calculation is done, we will build the all harmonics data to  _convertedParametrsToOriginal collection.
        /// </summary>
        private Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> _allHarmonicParametersConvertedToOriginal = new Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>>();

        #endregion //Variables


        /// <summary>
        /// c'tor
        /// </summary>
        public BinaryParameterComposer() : base()
        {
            _isAvgRMSAllowed = true;
        }


        #region Properties

        /// <summary>
        /// Returns the live dictionary rather than a copy, so callers see later updates and any
        /// change they make reaches this composer.
        /// </summary>
        public Dictionary<StandardMeasurementParameter, bool> PossibleNotToCalcParameters200ms
        {
            get
            {
                return _possibleNotToCalcParameters200ms;
            }
        }

        /// <summary>
        /// Builds a new list on each call, so adding to or removing from the result leaves
        /// _unHandledParameters unchanged. The parameter objects themselves are shared, not cloned.
        /// </summary>
        public List<MeasurementParameterBase> UnHandledParameters
        {
            get
            {
                List<MeasurementParameterBase> unHandledParamsList = new List<MeasurementParameterBase>();
                foreach (MeasurementParameterBase item in _unHandledParameters)
                {
                    unHandledParamsList.Add(item);
                }
                return unHandledParamsList;
            }
        }

        /// <summary>
        /// Returns the live list that GetParameters_SyncCase fills, not a copy.
        /// </summary>
        public List<MeasurementParameterBase> ToleranceParameters
        {
            get { return _toleranceParameters; }
        }


        #endregion //Properties

        #region Public Methods

        /// <summary>
        /// Aligns every final parameter's data to the master no-sync time list by inserting zero
        /// values where the parameter has no samples. It handles two cases: samples missing at the
        /// end, and samples missing at the start or no samples at all. Each case fills the gap with
        /// entries taken from the master list.
        /// </summary>
        public void PadParametersWithZeros()
        {
            // Padding only applies when no sync is needed. With sync the method returns without
            // touching any mapping.
            if (_noSyncNeeded)
            {
                if (_finalStartTimeListNoSyncCase == null) // No record, sync type is none
                    return;

                foreach (KeyValuePair<Root, ParamMappingTree> item in _mapping.Mapping)
                {
                    MeasurementParameterBase originalParameter = item.Key.RootOriginalParameter;
                    // Roots requested for all harmonics are left as they are.
                    if (originalParameter.IsHarmonicParameter)
                    {
                        if (originalParameter.HarmonicNum == Constants.ALL_HARMONICS_NUM)
                        {
                            continue;
                        }
                    }
                    ParamMappingTree currentTree = item.Value;

                    // Each final parameter of the tree is aligned to the master list on its own,
                    // so parameters of one root can receive different amounts of padding.
                    foreach (MeasurementParameterBase parameter in currentTree.FinalParameters)
                    {
                        ParamMapping paramMapping = currentTree.GetParameterMapping(parameter);

                        // Tail case. With master starts [0,10,20,30] and parameter starts [0,10],
                        // count is 2 and GetRange(2,2) yields [20,30]. This assumes the
                        // parameter's existing samples line up with the first entries of the
                        // master list.
                        if (paramMapping.StartTimeList.Count > 0 && paramMapping.StartTimeList.Last() < _finalStartTimeListNoSyncCase.Last())
                        {
                            // The end times are taken from the same positions as the start times,
                            // which relies on the two master lists having equal length.
                            int count = _finalStartTimeListNoSyncCase.Count - paramMapping.StartTimeList.Count;

                            List<long> startTimeToAdd = _finalStartTimeListNoSyncCase.GetRange(paramMapping.StartTimeList.Count, count);
                            List<long> endTimeToAdd = _finalEndTimeListNoSyncCase.GetRange(paramMapping.EndTimeList.Count, count);

                            List<BaseValue> dataToAdd = new List<BaseValue>();
                            StandardMeasurementParameter cloneStandardParamMesuPramToPad = parameter as StandardMeasurementParameter;

                            // PCC_RVC and UNBALANCE_VSYM values are pairs, so their padding is a
                            // two-element VREAL8 list {0, NaN}. Every other group gets a single
                            // REAL4 zero. All padded values are marked Valid.
                            if (cloneStandardParamMesuPramToPad.Group == Group.PCC_RVC || cloneStandardParamMesuPramToPad.Group == Group.UNBALANCE_VSYM)
                            {
                                for (int i = 0; i < startTimeToAdd.Count; i++)
                                {
                                    ListValuesContainer<double> container = new ListValuesContainer<double>(new List<double>() { 0.0, double.NaN });
                                    dataToAdd.Add(new BaseDataValue<ListValuesContainer<double>>(container, FENROBEXType.VREAL8, DataValueStatus.Valid));
                                }
                            }
                            else
                            {
                                for (int i = 0; i < startTimeToAdd.Count; i++)
                                {
                                    dataToAdd.Add(new BaseDataValue<double>(0.0, FENROBEXType.REAL4, DataValueStatus.Valid));
                                }
                            }
                            // The mapping receives the tail padding through its own
                            // AddNewDataAndTime, not by direct list assignment.
                            paramMapping.AddNewDataAndTime(dataToAdd, startTimeToAdd, endTimeToAdd);
                        }
                        else if (paramMapping.StartTimeList.Count == 0 && _finalStartTimeListNoSyncCase.Count > 0 || paramMapping.StartTimeList.First() > _finalStartTimeListNoSyncCase.First())
                        {
                            // Head case. With master starts [0,10,20,30] and parameter starts
                            // [20,30], count is 2 and GetRange(0,2) yields [0,10]. For an empty
                            // parameter, count covers the whole master list.
                            int count = _finalStartTimeListNoSyncCase.Count - paramMapping.StartTimeList.Count;

                            List<long> startTimeToAdd = _finalStartTimeListNoSyncCase.GetRange(0, count);
                            List<long> endTimeToAdd = _finalEndTimeListNoSyncCase.GetRange(0, count);

                            List<BaseValue> dataToAdd = new List<BaseValue>();
                            StandardMeasurementParameter cloneStandardParamMesuPramToPad = parameter as StandardMeasurementParameter;

                            if (cloneStandardParamMesuPramToPad.Group == Group.PCC_RVC || cloneStandardParamMesuPramToPad.Group == Group.UNBALANCE_VSYM)
                            {
                                for (int i = 0; i < startTimeToAdd.Count; i++)
                                {
                                    ListValuesContainer<double> container = new ListValuesContainer<double>(new List<double>() { 0.0, double.NaN });
                                    dataToAdd.Add(new BaseDataValue<ListValuesContainer<double>>(container, FENROBEXType.VREAL8, DataValueStatus.Valid));
                                }
                            }
                            else
                            {
                                for (int i = 0; i < startTimeToAdd.Count; i++)
                                {
                                    dataToAdd.Add(new BaseDataValue<double>(0.0, FENROBEXType.REAL4, DataValueStatus.Valid));
                                }
                            }
                            // The existing samples are appended after the padding, giving
                            // [0,10,20,30] in the example, with data in the same order.
                            startTimeToAdd.AddRange(paramMapping.StartTimeList);
                            endTimeToAdd.AddRange(paramMapping.EndTimeList);
                            dataToAdd.AddRange(paramMapping.Data);

                            // All three lists are replaced at once, because new items must come
                            // before the existing ones and the start, end and data lists must stay
                            // the same length.
                            paramMapping.StartTimeList = startTimeToAdd;
                            paramMapping.EndTimeList = endTimeToAdd;
                            paramMapping.Data = dataToAdd;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For all harmonics, AllHarmonicParameterList was built temporary only to know how many harmonics
        /// we need to calculate and what is the minimum needed calculation base after aggregation(For auto calc base).
        /// Now the "Real" requested params (which are added to _allHarmonicParametersConvertedToOriginal)
        /// and the response will be build with the exact harmonics for all the parameters
        /// (and not all of them with the exact harmonic as these parameters where calculated)
        /// </summary>
        public void UpdateCollectionsWithFinalChoiseForAllHarmonicCase()
        {
            // Expands each all-harmonics parameter into one entry per requested harmonic. The
            // harmonic numbers come from _parametersAllHarmonicsToHarmonicsList (filled by
            // IsRelevantParameter) and the requested parameters from
            // _allHarmonicParametersConvertedToOriginal (filled by
            // UpdateCollectionsWithFinalChoise). Example: a key with harmonics {3,5} and two
            // requested parameters yields keys for harmonics 3 and 5, each holding both requested
            // parameters cloned to that harmonic. Keys without recorded requests are skipped.
            foreach (KeyValuePair<MeasurementParameterBase, HashSet<int>> item in _parametersAllHarmonicsToHarmonicsList)
            {
                MeasurementParameterBase individualParameter = item.Key;
                HashSet<MeasurementParameterBase> parametres_forAllHarmonicCase;
                if (_allHarmonicParametersConvertedToOriginal.TryGetValue(individualParameter, out parametres_forAllHarmonicCase))
                {
                    foreach (int harmonic in item.Value)
                    {
                        foreach (MeasurementParameterBase requestedParam in parametres_forAllHarmonicCase)
                        {
                            MeasurementParameterBase requestedParamOfCurrHarmonic = requestedParam.CloneWithDiffrentHarmonic(harmonic) as MeasurementParameterBase;
                            // This clone is rebuilt for every requested parameter. It is only used
                            // as a dictionary key, so an entry already created for the same
                            // harmonic is found and extended rather than replaced.
                            MeasurementParameterBase individualParamOfCurrHarmonic = individualParameter.CloneWithDiffrentHarmonic(harmonic) as MeasurementParameterBase;

                            HashSet<MeasurementParameterBase> originalParameters;
                            if (!_convertedParametrsToOriginal.TryGetValue(individualParamOfCurrHarmonic, out originalParameters))
                            {
                                originalParameters = new HashSet<MeasurementParameterBase>();
                                _convertedParametrsToOriginal[individualParamOfCurrHarmonic] = originalParameters;
                            }
                            originalParameters.Add(requestedParamOfCurrHarmonic);
                        }
                    }
                }
            }
        }

        #endregion //Public Methods


        #region Abstract Methods Implementation

        /// <summary>
        /// Checks every parameter without stopping early. The result is true only if each one has
        /// sync equal to its calculation base, and an empty list also gives true.
        /// </summary>
        protected override bool IsSyncEqualToCalcBaseAndBinaryResulotion(List<MeasurementParameterBase> parameters)
        {
            bool result = true;
            foreach (MeasurementParameterBase item in parameters)
            {
                if (!GetEqualSyncAndCalcBase.IsSyncEqualToCalcBase(item))
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the shared static test from BaseParametersComposer, so this composer has no
        /// cycle-type rule of its own.
        /// </summary>
        protected override bool IsInitCycleTypeSync(IntervalSynchronized sync)
        {
            return BaseParametersComposer.IsParameterOfCycleTypeSync(sync);
        }

        /// <summary>
        /// Expands a harmonic request into the parameters to compute, along one of three paths.
        /// With up to 30 specific harmonics, it returns one clone per harmonic and records nothing.
        /// With more than 30, it returns a single parameter and registers each specific harmonic
        /// clone under it in _convertedParametrsToOriginal, so results can be filtered back to
        /// those harmonics. When the set holds ALL_HARMONICS_NUM, it returns the parameter object
        /// itself.
        /// </summary>
        protected override List<MeasurementParameterBase> GetUpdateHarmonicParameters(MeasurementParameterBase param, HashSet<int> harmonicList)
        {
            List<MeasurementParameterBase> paramList = new List<MeasurementParameterBase>();
            if (!harmonicList.Contains(Constants.ALL_HARMONICS_NUM))
            {
                //Need specific harmonicWe can enter all harmonics case
                if (harmonicList.Count <= 30)
                {
                    foreach (int harmonic in harmonicList)
                    {
                        MeasurementParameterBase param_updateHarmonic = param.CloneWithDiffrentHarmonic(harmonic) as MeasurementParameterBase;

                        paramList.Add(param_updateHarmonic);
                    }

                    return paramList;
                }

                //Put all harmonics (also raising flag  to know to open all the parametre and filter after) in case of binary
                HashSet<MeasurementParameterBase> originalParameters;

                // In ignore-sync mode the parameter itself is mutated to ISN and
                // CalcGetFromDB. The clone registered in the quantity map holds CalcGetFromDB but
                // keeps the original sync, so the original quantity can be restored.
                if (_ignoreSyncInBinaryCase)
                {
                    // The clone is taken before param is changed, so it keeps the original sync.
                    // The original quantity is read into the map before the assignments below
                    // overwrite param.Quantity.
                    MeasurementParameterBase clonedParam = param.Clone() as MeasurementParameterBase;
                    clonedParam.Quantity = QuantityEnum.CalcGetFromDB;
                    _paramToOriginalQuantityForIgnoreSyncInBinary[clonedParam] = param.Quantity;
                    param.SyncInterval = new SyncInterval(IntervalSynchronized.ISN);
                    param.Quantity = QuantityEnum.CalcGetFromDB;
                }

                // In ignore-sync mode param has already been changed at this point, so the key
                // carries ISN sync and CalcGetFromDB.
                if (!_convertedParametrsToOriginal.TryGetValue(param, out originalParameters))
                {
                    originalParameters = new HashSet<MeasurementParameterBase>();
                    _convertedParametrsToOriginal[param] = originalParameters;
                }
                foreach (int harmonic in harmonicList)
                {
                    // The harmonic clones come from param as it now stands, so in ignore-sync mode
                    // they also carry ISN and CalcGetFromDB.
                    MeasurementParameterBase param_updateHarmonic = param.CloneWithDiffrentHarmonic(harmonic) as MeasurementParameterBase;
                    originalParameters.Add(param_updateHarmonic);
                }

                // The caller gets a clone, while param itself stays the dictionary key. Changes
                // made to the returned parameter therefore do not alter the key.
                paramList.Add(param.Clone() as MeasurementParameterBase);

                return paramList;
            }
            else
            {
                // Registers an empty set if the key is absent.
                // ConvertFinalParameterToRequestParameter then returns that empty set for the
                // parameter instead of a set holding the parameter itself.
                if (!_convertedParametrsToOriginal.ContainsKey(param))
                {
                    HashSet<MeasurementParameterBase> newHashSetParams = new HashSet<MeasurementParameterBase>();
                    _convertedParametrsToOriginal[param] = newHashSetParams;
                }
                paramList.Add(param);
                return paramList;
            }
        }

        /// <summary>
        /// Does nothing in this composer.
        /// </summary>
        protected override void DeleteDataCache()
        {
            return;
        }

        /// <summary>
        /// Ignores the all-NaN flag; the trees are left unchanged.
        /// </summary>
        protected override void UpdateAllNaNData(bool isAllNaNData, HashSet<MeasurementParameterBase> parametersToBuild_withSameSync, ParamMappingTree mappingTree)
        {
            return;
        }

        /// <summary>
        /// Returns an empty map for any input, so no parameter gets a longest-interval entry here.
        /// </summary>
        protected override Dictionary<MeasurementParameterBase, long> GetLongestIntervalForPrms(long startTimeTicks, long endTimeTicks, List<MeasurementParameterBase> msrPrmList)
        {
            return new Dictionary<MeasurementParameterBase, long>();
        }

        /// <summary>
        /// Reverses the calculation-base substitution recorded in GetParameters_SyncCase. A
        /// parameter that was never substituted is returned unchanged.
        /// </summary>
        protected override MeasurementParameterBase GetOriginalFreqParamWithoutAuto(MeasurementParameterBase freqParam)
        {
            MeasurementParameterBase originalParam;
            if (_convertedFREQParametrsToOriginal.TryGetValue(freqParam, out originalParam))
            {
                return originalParam;
            }
            return freqParam;
        }

        /// <summary>
        /// Maps a computed parameter back to the requests it serves, in two steps. First, any
        /// calculation-base substitution is undone. Example: a Clase_A_Flags result at SingleEvent
        /// becomes its PQZ_pqZwin request. Second, that parameter is looked up in
        /// _convertedParametrsToOriginal. If it has no entry, the result is a one-item set holding
        /// the parameter from the first step.
        /// </summary>
        protected override HashSet<MeasurementParameterBase> ConvertFinalParameterToRequestParameter(MeasurementParameterBase parameter)
        {
            HashSet<MeasurementParameterBase> originalParameters;
            MeasurementParameterBase tempParam;
            if (_convertedFREQParametrsToOriginal.TryGetValue(parameter, out tempParam))//For auto handling in freq
            {
                parameter = tempParam;
            }
            if (_convertedParametrsToOriginal.TryGetValue(parameter, out originalParameters))
            {
                return originalParameters;
            }

            return new HashSet<MeasurementParameterBase>() { parameter };
        }

        /// <summary>
        /// Adds the new data directly to the root mapping, with no filtering or adjustment.
        /// </summary>
        protected override void AddNewDataAndTimeForRootParam(ParamMapping rootMapping, List<BaseValue> newData, List<long> newStartTime, List<long> newEndTime)
        {
            rootMapping.AddNewDataAndTime(newData, newStartTime, newEndTime);
        }

        /// <summary>
        /// Aggregates one parameter's incoming samples into its target interval. The partial state
        /// kept in the mapping for this root and parameter pair lets aggregation continue across
        /// successive calls. The aggregated sync values are turned into data, and deviation groups
        /// are then rescaled to percent. The configuration dictionaries are stored on the partial
        /// state at the end, after they have been used.
        /// </summary>
        protected override void AggregateParameter(List<BaseValue> dataList, List<long> startTimeList, List<long> endTimeList, MeasurementParameterBase parameterToAggregate, Root rootParameter, bool isGapExists,
            Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigs, Dictionary<SignalIdentifier, Tuple<uint, Guid>> electricalToChannels, Dictionary<uint, uint> feederToNetwork,
            out List<long> validAggregatedStartTimes, out List<long> validAggregatedEndTimes, out List<BaseValue> validAggregatedData)
        {

            List<SyncValue> agregatedData;
            // Passed by ref so the aggregation can update or replace the state that the mapping
            // carries into the next call.
            PartialAggregation partialAggregation = _mapping.GetPartialAggregation(rootParameter, parameterToAggregate);

            CalcAggerationForParameter(parameterToAggregate, startTimeList, endTimeList, dataList, ref partialAggregation, isGapExists,
                out agregatedData, out validAggregatedStartTimes, out validAggregatedEndTimes);

            // Picks which value of a sync interval becomes the output: the minimum for
            // GifOfMes_FreqNom, the best value for every other base.
            SyncAction syncAction = SyncAction.BestInSync;
            if (parameterToAggregate.CalcultionBase == CalculationBase.GifOfMes_FreqNom)
            {
                syncAction = SyncAction.MinInSync;
            }

            validAggregatedData = ConvertValidAggregatedDataToDataList(agregatedData, syncAction);

            //Handle frequency under / over deviation
            validAggregatedData = AjastDataForOverUnderDeviation(parameterToAggregate, validAggregatedData, channelsConfigs, electricalToChannels, feederToNetwork);

            partialAggregation.ChannelsConfigurations = channelsConfigs;
            partialAggregation.ElectricalToChannels = electricalToChannels;
            partialAggregation.FeederToNetwork = feederToNetwork;
        }

        /// <summary>
        /// Builds the master time lists that PadParametersWithZeros aligns to. Each time is shifted
        /// back by _timeShift. Example: with _timeShift 5, starts [105,115] are stored as
        /// [100,110]. An empty batch is ignored, and the first non-empty batch creates both lists.
        /// </summary>
        protected override void UpdateFinalParametersTimeLists_ForNoSyncCase(List<long> newStartTime, List<long> newEndTime)
        {
            if (newStartTime.Count > 0)
            {
                if (_finalStartTimeListNoSyncCase == null)
                {
                    _finalStartTimeListNoSyncCase = new List<long>();
                    _finalEndTimeListNoSyncCase = new List<long>();
                    for (int i = 0; i < newStartTime.Count; i++)
                    {
                        _finalStartTimeListNoSyncCase.Add(newStartTime[i] - _timeShift);
                        _finalEndTimeListNoSyncCase.Add(newEndTime[i] - _timeShift);
                    }
                }
                else
                {
                    // A batch is appended only if its last start differs from the stored last
                    // start, which skips repeats of the same batch. The stored value is shifted,
                    // so newStartTime is shifted the same way before the two are compared.
                    if (_finalStartTimeListNoSyncCase.Last() != newStartTime.Last() - _timeShift)
                    {
                        for (int i = 0; i < newStartTime.Count; i++)
                        {
                            _finalStartTimeListNoSyncCase.Add(newStartTime[i] - _timeShift);
                            _finalEndTimeListNoSyncCase.Add(newEndTime[i] - _timeShift);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Besides answering whether a root exists, a found parameter is marked as final in the
        /// mapping as a side effect.
        /// </summary>
        protected override bool CheckIfExsistParameter(MeasurementParameterBase parameter)
        {
            Root rootOfParam;
            if (TryGetRootParam(parameter, out rootOfParam))
            {
                UpdateFinalParameterFlag(parameter, rootOfParam);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Records which requested parameter a chosen parameter answers, in one of three cases.
        /// All-harmonics requests go to _allHarmonicParametersConvertedToOriginal to be expanded
        /// per harmonic later. Range requests are split into one entry per harmonic, with the
        /// min/max bounds cleared. Example: range 2..4 yields three keys. All other requests are
        /// added directly under updatedParam.
        /// </summary>
        protected override void UpdateCollectionsWithFinalChoise(MeasurementParameterBase originalParam, MeasurementParameterBase updatedParam, MeasurementParameterBase updatedParamWithOriginalSync)
        {
            if (originalParam.HarmonicNum != null && originalParam.HarmonicNum == Constants.ALL_HARMONICS_NUM)
            {
                HashSet<MeasurementParameterBase> originalParameters;
                if (!_allHarmonicParametersConvertedToOriginal.TryGetValue(updatedParam, out originalParameters))
                {
                    originalParameters = new HashSet<MeasurementParameterBase>();
                    _allHarmonicParametersConvertedToOriginal[updatedParam] = originalParameters;
                }
                originalParameters.Add(originalParam);

                // An Auto-base request with ISN sync is also registered directly in
                // _convertedParametrsToOriginal, so it can be resolved before the per-harmonic
                // expansion.
                if (originalParam.CalcultionBase == CalculationBase.BAUTO && originalParam.SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISN)
                {
                    HashSet<MeasurementParameterBase> originalParameters_withSync;
                    if (!_convertedParametrsToOriginal.TryGetValue(updatedParam, out originalParameters_withSync))
                    {
                        originalParameters_withSync = new HashSet<MeasurementParameterBase>();
                        _convertedParametrsToOriginal[updatedParam] = originalParameters_withSync;
                    }
                    originalParameters_withSync.Add(originalParam);
                }
            }
            else if (originalParam.MinimumHarmonicNum != null && originalParam.MaximumHarmonicNum != null)
            {
                // The range is inclusive. If MinimumHarmonicNum exceeds MaximumHarmonicNum,
                // nothing is recorded.
                for (int harmonic = originalParam.MinimumHarmonicNum.Value; harmonic <= originalParam.MaximumHarmonicNum.Value; harmonic++)
                {
                    MeasurementParameterBase param_updateHarmonicRootToCopy = updatedParam.Clone() as MeasurementParameterBase;
                    param_updateHarmonicRootToCopy.MinimumHarmonicNum = null;
                    param_updateHarmonicRootToCopy.MaximumHarmonicNum = null;
                    param_updateHarmonicRootToCopy.HarmonicNum = harmonic;

                    MeasurementParameterBase param_updateHarmonicCopy = originalParam.Clone() as MeasurementParameterBase;
                    param_updateHarmonicCopy.MinimumHarmonicNum = null;
                    param_updateHarmonicCopy.MaximumHarmonicNum = null;
                    param_updateHarmonicCopy.HarmonicNum = harmonic;

                    HashSet<MeasurementParameterBase> originalParameters;
                    if (!_convertedParametrsToOriginal.TryGetValue(param_updateHarmonicRootToCopy, out originalParameters))
                    {
                        originalParameters = new HashSet<MeasurementParameterBase>();
                        _convertedParametrsToOriginal[param_updateHarmonicRootToCopy] = originalParameters;
                    }
                    originalParameters.Add(param_updateHarmonicCopy);
                }
            }
            else
            {
                HashSet<MeasurementParameterBase> originalParameters;
                if (!_convertedParametrsToOriginal.TryGetValue(updatedParam, out originalParameters))
                {
                    originalParameters = new HashSet<MeasurementParameterBase>();
                    _convertedParametrsToOriginal[updatedParam] = originalParameters;
                }
                originalParameters.Add(originalParam);
            }
        }
        /// <summary>
        /// For a harmonic range, the incoming rootOfParam is not used. Each harmonic's own root is
        /// looked up from _paramToRoot, and one reused clone is marked per harmonic with only its
        /// HarmonicNum changed. A failed lookup leaves rootOfParam at its default value for that
        /// call.
        /// </summary>
        protected override void UpdateFinalParameterFlag(MeasurementParameterBase parameter, Root rootOfParam)
        {
            if (parameter.MinimumHarmonicNum != null && parameter.MaximumHarmonicNum != null)
            {
                MeasurementParameterBase clonedParam = parameter.Clone() as MeasurementParameterBase;
                clonedParam.MinimumHarmonicNum = null;
                clonedParam.MaximumHarmonicNum = null;
                for (int i = parameter.MinimumHarmonicNum.Value; i <= parameter.MaximumHarmonicNum.Value; i++)
                {
                    clonedParam.HarmonicNum = i;
                    _paramToRoot.TryGetValue(clonedParam, out rootOfParam);
                    _mapping.UpdateFinalParam(clonedParam, rootOfParam);
                }
            }
            else
            {
                _mapping.UpdateFinalParam(parameter, rootOfParam);
            }
        }

        /// <summary>
        /// A harmonic range counts as existing only if every harmonic in it has a root. Example:
        /// range 2..4 fails as soon as harmonic 3 is absent. On success it returns a placeholder
        /// root rather than any one harmonic's root.
        /// </summary>
        protected override bool TryGetRootParam(MeasurementParameterBase parameter, out Root rootOfParam)
        {
            if (parameter.MinimumHarmonicNum != null && parameter.MaximumHarmonicNum != null)
            {
                MeasurementParameterBase clonedParam = parameter.Clone() as MeasurementParameterBase;
                clonedParam.MinimumHarmonicNum = null;
                clonedParam.MaximumHarmonicNum = null;
                for (int i = parameter.MinimumHarmonicNum.Value; i <= parameter.MaximumHarmonicNum.Value; i++)
                {
                    clonedParam.HarmonicNum = i;
                    if (!_paramToRoot.TryGetValue(clonedParam, out rootOfParam))
                    {
                        return false;
                    }
                }
                // The placeholder is enough because UpdateFinalParameterFlag looks up each
                // harmonic's own root in the range case.
                rootOfParam = new Root(null);
                return true;
            }
            else
            {
                return _paramToRoot.TryGetValue(parameter, out rootOfParam);
            }
        }

        /// <summary>
        /// For pqZwin10ms data that is not kept-last, the final sample is dropped. Example: [a,b,c]
        /// becomes [a,b]. Standard parameters in Clase_A_Flags, INTER_HARMONIC_FREQUENCY and
        /// ELECTRICITY are exempt, and a parameter that is not standard is trimmed. In every other
        /// case the caller's own list objects are passed back, not copies.
        /// </summary>
        protected override void AdjustDataAndTimeList(MeasurementParameterBase parameter, List<BaseValue> dataList, List<long> startTimeList, List<long> endTimeList, bool isKeepLastValue,
            out List<BaseValue> adjastedData, out List<long> adjastedStartTime, out List<long> adjastedEndTime)
        {
            StandardMeasurementParameter standardParameterToAggregate = parameter as StandardMeasurementParameter;
            //Algo choise
            if (parameter.CalcultionBase == CalculationBase.pqZwin10ms && (!isKeepLastValue))
            {
                if (standardParameterToAggregate == null || (standardParameterToAggregate.Group != Group.Clase_A_Flags && standardParameterToAggregate.Group != Group.INTER_HARMONIC_FREQUENCY && standardParameterToAggregate.Group != Group.ELECTRICITY))
                {

                    // Copies are trimmed so the caller's lists keep their last sample. The lists
                    // must hold at least one item on this path.
                    adjastedData = new List<BaseValue>(dataList);
                    adjastedStartTime = new List<long>(startTimeList);
                    adjastedEndTime = new List<long>(endTimeList);

                    adjastedData.RemoveAt(adjastedData.Count - 1);
                    adjastedStartTime.RemoveAt(adjastedStartTime.Count - 1);
                    adjastedEndTime.RemoveAt(adjastedEndTime.Count - 1);

                    return;
                }
            }

            adjastedData = dataList;
            adjastedStartTime = startTimeList;
            adjastedEndTime = endTimeList;
        }

        /// <summary>
        /// Keeps one skip flag per standard parameter. The first call stores the flag, and later
        /// calls can only lower a true to the new value. Example: flags true, false, true leave
        /// false. Clase_A_Flags parameters never get an entry.
        /// </summary>
        protected override void InitPosibleNotToCalc200msCollection(MeasurementParameterBase parameter, bool notToCalcFlag)
        {
            StandardMeasurementParameter standardParameter = parameter as StandardMeasurementParameter;
            if (standardParameter.Group == Group.Clase_A_Flags)
            {
                return; //Need to remain true in order to calculate
            }

            // The cast assumes a standard parameter. Its Group is read above, before this check.
            if (!_possibleNotToCalcParameters200ms.ContainsKey(standardParameter))
            {
                _possibleNotToCalcParameters200ms.Add(standardParameter, notToCalcFlag);
            }
            else
            {
                if (_possibleNotToCalcParameters200ms[standardParameter])
                {
                    _possibleNotToCalcParameters200ms[standardParameter] = notToCalcFlag;
                }
            }
        }

        /// <summary>
        /// Reuses the sync case to get the high and middle lists, and discards that case's
        /// component lists. Each middle parameter then gets a lower-base counterpart, SingleEvent
        /// for GifOfMes_FreqNom and PQZ_pqZwin otherwise, each with its own component list. The
        /// three output lists stay index-aligned with middleParamList.
        /// </summary>
        protected override void GetParameters_AggregationCase(MeasurementParameterBase parameter, out List<MeasurementParameterBase> highParamList, out List<MeasurementParameterBase> middleParamList,
            out List<MeasurementParameterBase> originalLowParmaters, out List<List<ParameterDataAndTime>> lowParamComponentsLists)
        {
            List<List<ParameterDataAndTime>> litleParamComponentsLists; //Do not contains translated parameters
            GetParameters_SyncCase(parameter, false, out highParamList, out middleParamList, out litleParamComponentsLists);
            originalLowParmaters = new List<MeasurementParameterBase>();
            lowParamComponentsLists = new List<List<ParameterDataAndTime>>();
            for (int i = 0; i < middleParamList.Count; i++)
            {
                MeasurementParameterBase lowParam = GetParamWithChangedCalcBase(middleParamList[i]);

                originalLowParmaters.Add(lowParam);
                lowParamComponentsLists.Add(new List<ParameterDataAndTime>());
                lowParamComponentsLists[i].Add(new ParameterDataAndTime(lowParam));
            }
        }

        /// <summary>
        /// Splits a request into a low parameter, which is read, and a high parameter, which is
        /// reported. For non-ISN requests the low clone switches to ISN with CalcGetFromDB, and the
        /// high stays the request. For ISN requests the low keeps the sync, and any
        /// calculation-base substitution is applied to the high as well. Substitutions are recorded
        /// in _convertedFREQParametrsToOriginal so results can be mapped back.
        /// </summary>
        public override void GetParameters_SyncCase(MeasurementParameterBase parameter, bool initHighParamAllHarmonicInAllHarmonicCollection, out List<MeasurementParameterBase> highParamList,
            out List<MeasurementParameterBase> originalLowParmaters, out List<List<ParameterDataAndTime>> lowParamComponentsLists, bool isNeedToExpandRequestedTime = false,
            bool isUpdateNotValidParam = true, SyncInterval syncIntervalToUse = null)
        {
            highParamList = new List<MeasurementParameterBase>();
            originalLowParmaters = new List<MeasurementParameterBase>();
            lowParamComponentsLists = new List<List<ParameterDataAndTime>>();

            StandardMeasurementParameter lowParam;
            MeasurementParameterBase highParam = parameter;


            if (parameter.SyncInterval.SyncIntervalEnum != IntervalSynchronized.ISN)
            {
                // The clone keeps the request's calculation base, harmonic and identity. Only sync
                // and quantity are changed below.
                lowParam = parameter.Clone() as StandardMeasurementParameter;
                lowParam.SyncInterval = new SyncInterval(IntervalSynchronized.ISN); //Calcuate the lower calc base, need to build all the requested harmonics and all of them as same sync
                lowParam.Quantity = QuantityEnum.CalcGetFromDB;

                #region Param Changing

                // Tolerance low parameters are collected for ToleranceParameters and are not
                // otherwise changed.
                if (lowParam.Group == Group.Tolerance)
                {
                    _toleranceParameters.Add(lowParam);
                }

                else if (lowParam.Group == Group.Clase_A_Flags)
                {
                    if (lowParam.CalcultionBase == CalculationBase.PQZ_pqZwin)
                    {
                        lowParam.CalcultionBase = CalculationBase.SingleEvent;
                        StandardMeasurementParameter convertedParamFromLower = parameter.Clone() as StandardMeasurementParameter;
                        convertedParamFromLower.CalcultionBase = CalculationBase.SingleEvent;
                        // The key is a clone of the request with only the base changed, and it
                        // keeps the request's non-ISN sync. The value is the request, so
                        // GetOriginalFreqParamWithoutAuto and
                        // ConvertFinalParameterToRequestParameter can restore the PQZ_pqZwin base.
                        _convertedFREQParametrsToOriginal[convertedParamFromLower] = parameter;
                    }
                }
                else if (lowParam.Group == Group.INTER_HARMONIC_FREQUENCY)
                {
                    if (lowParam.CalcultionBase == CalculationBase.SingleEvent)
                    {
                        lowParam.CalcultionBase = CalculationBase.pqZwin10ms;
                        StandardMeasurementParameter convertedParamFromLower = parameter.Clone() as StandardMeasurementParameter;
                        convertedParamFromLower.CalcultionBase = CalculationBase.pqZwin10ms;
                        _convertedFREQParametrsToOriginal[convertedParamFromLower] = parameter;
                    }
                }
                highParam = parameter;

                #endregion //Param Changing
            }
            else
            {
                // ISN requests keep their sync and quantity on the low clone. Only the
                // group-specific base substitutions below apply.
                lowParam = parameter.Clone() as StandardMeasurementParameter;
                if (lowParam.Group == Group.Clase_A_Flags)
                {
                    if (lowParam.CalcultionBase == CalculationBase.PQZ_pqZwin)
                    {
                        lowParam.CalcultionBase = CalculationBase.SingleEvent;
                        StandardMeasurementParameter convertedParamFromLower = parameter.Clone() as StandardMeasurementParameter;
                        convertedParamFromLower.CalcultionBase = CalculationBase.SingleEvent;
                        _convertedFREQParametrsToOriginal[convertedParamFromLower] = parameter;
                        // Here the high parameter is substituted too, so it is reported at
                        // SingleEvent and mapped back to the request through the dictionary entry
                        // above.
                        highParam = parameter.Clone() as MeasurementParameterBase;
                        highParam.CalcultionBase = CalculationBase.SingleEvent;
                    }
                    else
                    {
                        highParam = parameter;
                    }
                }
                else if (lowParam.Group == Group.INTER_HARMONIC_FREQUENCY)
                {
                    if (lowParam.CalcultionBase == CalculationBase.SingleEvent)
                    {
                        lowParam.CalcultionBase = CalculationBase.pqZwin10ms;
                        StandardMeasurementParameter convertedParamFromLower = parameter.Clone() as StandardMeasurementParameter;
                        convertedParamFromLower.CalcultionBase = CalculationBase.pqZwin10ms;
                        _convertedFREQParametrsToOriginal[convertedParamFromLower] = parameter;

                        highParam = parameter.Clone() as MeasurementParameterBase;
                        highParam.CalcultionBase = CalculationBase.pqZwin10ms;
                    }
                    else
                    {
                        highParam = parameter;
                    }
                }
                else if (lowParam.Group == Group.Tolerance)
                {
                    _toleranceParameters.Add(lowParam);
                    highParam = parameter;
                }
            }

            if (parameter.MinimumHarmonicNum != null && parameter.MaximumHarmonicNum != null)
            {
                // Example: range 2..4 gives low parameters for harmonics 2, 3 and 4, each with its
                // own component list. The high list receives the request cloned to the same
                // harmonic, at the same index.
                for (int i = parameter.MinimumHarmonicNum.Value; i <= parameter.MaximumHarmonicNum.Value; i++)
                {
                    MeasurementParameterBase updateHarmonicParam = lowParam.CloneWithDiffrentHarmonic(i) as MeasurementParameterBase;
                    originalLowParmaters.Add(updateHarmonicParam);
                }
                for (int i = 0; i < originalLowParmaters.Count; i++)
                {
                    lowParamComponentsLists.Add(new List<ParameterDataAndTime>());
                    lowParamComponentsLists[i].Add(new ParameterDataAndTime(originalLowParmaters[i]));

                    MeasurementParameterBase allHarmonicsParam = parameter.CloneWithDiffrentHarmonic(originalLowParmaters[i].HarmonicNum) as MeasurementParameterBase;
                    highParamList.Add(allHarmonicsParam);
                }
            }
            else
            {
                // A request without a range yields exactly one entry in each list, so the
                // component list is at index 0.
                highParamList.Add(highParam);
                originalLowParmaters.Add(lowParam);
                lowParamComponentsLists.Add(new List<ParameterDataAndTime>());
                lowParamComponentsLists[0].Add(new ParameterDataAndTime(lowParam));
            }
        }

        /// <summary>
        /// Returns true only for standard, non-harmonic requests that this composer computes
        /// directly. Groups and calculation bases it cannot compute go to _unHandledParameters.
        /// Harmonic requests only record their harmonic numbers and return false. Any request that
        /// is not a standard parameter is unhandled.
        /// </summary>
        protected override bool IsRelevantParameter(MeasurementParameterBase parameter, bool IsRelevantParameter)
        {
            StandardMeasurementParameter standardParam = parameter as StandardMeasurementParameter;
            if (standardParam != null)
            {
                #region Unhandlend Parameters

                // Avg_2h, NoDataCalcBase, spectrum, raw data, waveform, energy and Tolerance
                // requests are never computed by this composer.
                if (parameter.CalcultionBase == CalculationBase.Avg_2h || parameter.CalcultionBase == CalculationBase.NoDataCalcBase ||
                    standardParam.Group == Group.VOLTAGE_SPECTRUM || standardParam.Group == Group.CURRENT_SPECTRUM_BIN ||
                    standardParam.Group == Group.CURRENT_SPECTRUM || standardParam.Group == Group.RAW_DATA ||
                    standardParam.Group == Group.WAVE_FORM_SHAPE || standardParam.Group == Group.WAVE_FORM_MAGNITUDE ||
                    IsGroupTypeUtil.IsEnergyParameter(standardParam) || standardParam.Group == Group.Tolerance)

                {
                    _unHandledParameters.Add(parameter);
                    return false;
                }
                #endregion //Unhandlend Parameters


                #region Filter clase A flags

                // Flagging requests at SingleEvent or BAUTO are checked against the summary as an
                // ISN, CalcGetFromDB channel parameter. They are relevant only if that exact
                // parameter is not already there.
                if (IsRelevantParameter && standardParam.Group == Group.Flagging)
                {
                    if (standardParam.CalcultionBase == CalculationBase.SingleEvent || standardParam.CalcultionBase == CalculationBase.BAUTO)
                    {
                        // When the request is already a channel parameter, clone1 refers to the
                        // request object itself rather than a copy, so the assignments below
                        // change the request.
                        ChannelMeasurementParameter clone1 = parameter as ChannelMeasurementParameter;
                        if (clone1 == null)
                        {
                            NetworkFeederMeasurementParameter clone2 = parameter as NetworkFeederMeasurementParameter;
                            if (clone2 != null)
                            {
                                // A network/feeder request is converted to its channel form over
                                // the full time range, from MinValue to MaxValue.
                                clone1 = localComp.ConvertNetworkFeederParamToChannelParam(clone2, PQZDateTime.MinValue.TicksTelroLor, PQZDateTime.MaxValue.TicksTelroLor);
                            }
                        }

                        if (clone1 != null)
                        {
                            clone1.Quantity = QuantityEnum.CalcGetFromDB;
                            clone1.SyncInterval = new SyncInterval(IntervalSynchronized.ISN);

                            if (localComp.IsExcectParamExistsInSummary(clone1))
                            {
                                _unHandledParameters.Add(parameter);
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                }
                #endregion //Filter clase A flags

                // Example: HarmonicNum 5 adds 5 to the set kept under the request cloned with
                // ALL_HARMONICS_NUM, and a range 2..4 adds 2, 3 and 4. Several requests differing
                // only in harmonic share one set.
                if (parameter.IsHarmonicParameter)
                {
                    MeasurementParameterBase allHarmonicsParameter = parameter.CloneWithDiffrentHarmonic(Constants.ALL_HARMONICS_NUM) as MeasurementParameterBase;
                    HashSet<int> harmonicsNumsList;
                    if (!_parametersAllHarmonicsToHarmonicsList.TryGetValue(allHarmonicsParameter, out harmonicsNumsList))
                    {
                        harmonicsNumsList = new HashSet<int>();
                        _parametersAllHarmonicsToHarmonicsList[allHarmonicsParameter] = harmonicsNumsList;
                    }

                    if (parameter.MinimumHarmonicNum != null && parameter.MaximumHarmonicNum != null)
                    {
                        for (int i = parameter.MinimumHarmonicNum.Value; i <= parameter.MaximumHarmonicNum.Value; i++)
                        {
                            harmonicsNumsList.Add(i);
                        }
                    }
                    else
                    {
                        harmonicsNumsList.Add(parameter.HarmonicNum.Value);
                    }
                    return false;
                }
                return true;
            }
            else
            {
                _unHandledParameters.Add(parameter);
                return false;
            }
        }





        /// <summary>
        /// Resolves the calculation bases for a request and returns a list with at most one entry.
        /// An Auto request gets a concrete base on a clone, which is registered as answering the
        /// request, or it is marked unhandled when no base fits. A non-Auto request keeps its own
        /// base. When DB use is allowed, a request whose data already exists in history is also
        /// marked unhandled and made not relevant.
        /// </summary>
        protected override List<CalculationBase> UpdateCalcBaseForAUTOBase(MeasurementParameterBase parameter, HashSet<int> harmonicsNumList, PQZTimeSpan neededSyncDuration,
            bool isAllowToTakeFromDBInBinaryCase, out bool isRelevantParameterAfterUpdateCalcBase)
        {
            isRelevantParameterAfterUpdateCalcBase = true;
            List<CalculationBase> currCalcBaseList = new List<CalculationBase>();
            if (parameter.CalcultionBase == CalculationBase.BAUTO)
            {
                isRelevantParameterAfterUpdateCalcBase = false;
                MeasurementParameterBase cloneParam = parameter.Clone() as MeasurementParameterBase;
                StandardMeasurementParameter cloneStandardParam = cloneParam as StandardMeasurementParameter;
                Group parameterGroup = cloneStandardParam.Group;
                // aaa and AGGREGATED quantities take the smallest base for the group. Any other
                // quantity needs an average and takes the biggest base below the needed sync
                // duration.
                if (parameter.Quantity == QuantityEnum.aaa || parameter.Quantity == QuantityEnum.AGGREGATED)
                {
                    FindSmallestCalcBaseForAutoParameterBinaryCase(ref cloneParam, parameterGroup);
                    isRelevantParameterAfterUpdateCalcBase = true;
                }
                else//Need Avg
                {
                    bool isIgnoreClassAParameters = false;
                    NetworkFeederMeasurementParameter cloneParamNetFeed = cloneStandardParam as NetworkFeederMeasurementParameter;
                    if (cloneParamNetFeed != null)
                    {
                        // Network/feeder requests on a class A flag phase exclude the class A
                        // bases.
                        isIgnoreClassAParameters = cloneParamNetFeed.Phase == PhaseMeasurementEnum.FastClassAFlags || cloneParamNetFeed.Phase == PhaseMeasurementEnum.AvgClassAFlags;
                    }
                    else
                    {
                        ChannelMeasurementParameter cloneParamChannel = cloneStandardParam as ChannelMeasurementParameter;
                        if (cloneParamChannel != null)
                        {
                            // For channel requests, the flicker-method history over all time is
                            // scanned. If any period uses BlocksMethod or AvgBlocksMethod, the
                            // class A bases are excluded.
                            foreach (ConfigurationValueAndTimes<BaseValue> item in localComp.GetChannelConfigurationByTime(cloneParamChannel.ChannelNumber,
                                StandardConfigurationEnum.ClassA_FlickerMethod, FENROBEXType.UINT1, 0, long.MaxValue).ConfigurationsList)
                            {
                                if (((item.Value as FENROBEXValue<byte>).Value == (byte)ClassAFlickerMethod.BlocksMethod || (item.Value as FENROBEXValue<byte>).Value == (byte)ClassAFlickerMethod.AvgBlocksMethod))
                                {
                                    isIgnoreClassAParameters = true;
                                    break;
                                }
                            }
                        }
                    }
                    FindBiggestCalcBaseForAutoParameterBinaryCase(ref cloneParam, parameterGroup, neededSyncDuration, isIgnoreClassAParameters, out isRelevantParameterAfterUpdateCalcBase);
                }

                // A harmonic request is marked unhandled once per harmonic in harmonicsNumList, so
                // each harmonic can be reported separately.
                if (!isRelevantParameterAfterUpdateCalcBase)
                {
                    if (parameter.IsHarmonicParameter)
                    {
                        foreach (int harmonic in harmonicsNumList)
                        {
                            MeasurementParameterBase harmonicParam = parameter.CloneWithDiffrentHarmonic(harmonic) as MeasurementParameterBase;
                            _unHandledParameters.Add(harmonicParam);
                        }
                    }
                    else
                    {
                        _unHandledParameters.Add(parameter);
                    }

                }
                else
                {
                    // The clone with the chosen base becomes the key that answers this request.
                    // Several Auto requests resolving to the same clone share one set.
                    HashSet<MeasurementParameterBase> originalParameters;

                    if (!_convertedParametrsToOriginal.TryGetValue(cloneParam, out originalParameters))
                    {
                        originalParameters = new HashSet<MeasurementParameterBase>();
                        _convertedParametrsToOriginal[cloneParam] = originalParameters;
                    }
                    originalParameters.Add(parameter);
                    currCalcBaseList.Add(cloneParam.CalcultionBase);
                }
            }
            else
            {
                currCalcBaseList.Add(parameter.CalcultionBase);
            }

            if (isAllowToTakeFromDBInBinaryCase && isRelevantParameterAfterUpdateCalcBase)
            {
                MeasurementParameterBase clonedParamToCheck = parameter.Clone() as MeasurementParameterBase;
                // An Auto request that was unhandled above is not checked here, so
                // currCalcBaseList is never empty at this point.
                clonedParamToCheck.CalcultionBase = currCalcBaseList.First();
                // The sync is derived from the chosen base, so the history probe asks for data
                // whose sync equals its calculation base.
                clonedParamToCheck.SyncInterval = GetEqualSyncAndCalcBase.GetSync(clonedParamToCheck.CalcultionBase);
                clonedParamToCheck.Quantity = QuantityEnum.CalcGetFromDB; //Only previous calculations, not from DSP and not from GIF.

                HashSet<MeasurementParameterBase> paramsToCheck = new HashSet<MeasurementParameterBase>();
                List<long> gapList = new List<long>();//Does not metter in this case
                BaseParametersComposer.GetParametersToAskFromDB(clonedParamToCheck, ref paramsToCheck, _startTimeOfNeededData, _endTimeOfNeededData, ClientUTCOffsetFor2HourSync, GMTOffsetTS, _isCompGMT,
                    ref gapList, localComp);

                // The existence check uses the request's own quantity, not the CalcGetFromDB set
                // on the probe.
                Dictionary<MeasurementParameterBase, bool> arrangementExistanceResult = localComp.GetHistoryDataMappingExistance(paramsToCheck.ToList(), parameter.Quantity);

                bool isAllParametersExists = true;
                foreach (KeyValuePair<MeasurementParameterBase, bool> item in arrangementExistanceResult)
                {
                    // All results are combined with AND. An empty result leaves the flag true, so
                    // the request counts as existing.
                    isAllParametersExists &= item.Value;
                }

                // When everything is already in history, the request is not computed here and is
                // reported as unhandled.
                if (isAllParametersExists)
                {
                    if (parameter.IsHarmonicParameter)
                    {
                        foreach (int harmonic in harmonicsNumList)
                        {
                            MeasurementParameterBase harmonicParam = parameter.CloneWithDiffrentHarmonic(harmonic) as MeasurementParameterBase;
                            _unHandledParameters.Add(harmonicParam);
                        }
                    }
                    else
                    {
                        _unHandledParameters.Add(parameter);
                    }
                    isRelevantParameterAfterUpdateCalcBase = false;
                }
            }
            return currCalcBaseList;
        }

        /// <summary>
        /// Exactly these three bases need aggregation. They match the bases
        /// CalcAggerationForParameter accepts, and that method throws for any other base.
        /// </summary>
        protected override bool IsParamNeedAggregation(MeasurementParameterBase parameter)
        {
            if (parameter.CalcultionBase == CalculationBase.GifOfMes10min || parameter.CalcultionBase == CalculationBase.Avg_3sec || parameter.CalcultionBase == CalculationBase.GifOfMes_FreqNom)
            {
                return true;
            }
            return false;
        }

        #endregion //Abstract Methods Implementation


        #region Private Methods
        /// <summary>
        /// Builds the candidate bases allowed for the group, each with its duration, plus the
        /// smallest allowed base. FindCalculationBaseForAVGParameterAutoBase then picks one, and a
        /// request that lands in the 2 h aggregation case is reported as not relevant. A group not
        /// listed throws NotSupportedException. Group.Tolerance is one of them, but
        /// IsRelevantParameter already sends it to the unhandled list.
        /// </summary>
        private void FindBiggestCalcBaseForAutoParameterBinaryCase(ref MeasurementParameterBase cloneParam, Group group, PQZTimeSpan neededSyncDuration, bool isIgnoreClassAParameters, out bool isRelevantParameter)
        {
            Tuple<PQZTimeSpan, CalculationBase> minimumCalcBase;
            List<Tuple<PQZTimeSpan, CalculationBase>> optionalCalcBaseList = new List<Tuple<PQZTimeSpan, CalculationBase>>();
            switch (group)
            {
                case Group.AC_INJECTION:
                case Group.DC:
                case Group.FRACTIONAL_MAINS_VOLTAGE:
                case Group.Power:
                case Group.PQZ:
                case Group.FREQUENCY:
                case Group.RAPID_VOLTAGE_CHANGE:
                case Group.RINGING:
                case Group.DIPS:
                case Group.OVER_VOLTAGE:
                case Group.SWELLS:
                case Group.UNDER_VOLTAGE:
                    optionalCalcBaseList.Add(new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(10), CalculationBase.pqZwin10ms));
                    // With class A excluded, this group keeps only the 10 ms candidate, so the
                    // choice is always pqZwin10ms.
                    if (!isIgnoreClassAParameters)
                    {
                        optionalCalcBaseList.Add(new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(200), CalculationBase.PQZ_pqZwin));
                        optionalCalcBaseList.Add(new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromSeconds(3), CalculationBase.Avg_3sec));
                        optionalCalcBaseList.Add(new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMinutes(10), CalculationBase.GifOfMes10min));
                    }
                    minimumCalcBase = new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(10), CalculationBase.pqZwin10ms);
                    break;
                case Group.FLAG:
                    optionalCalcBaseList.Add(new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(20), CalculationBase.SingleEvent));
                    optionalCalcBaseList.Add(new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(200), CalculationBase.PQZ_pqZwin));
                    minimumCalcBase = new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(20), CalculationBase.SingleEvent);
                    break;
                case Group.INTER_HARMONIC_FREQUENCY:
                case Group.Flagging:
                case Group.RVC_CYCLE:
                case Group.NUMBER_OF_RVC_CYCLE:
                case Group.DIPS_DURATION:
                case Group.OVER_DEVIATION_DURATION:
                case Group.SWELLS_DURATION:
                case Group.UNDER_DEVIATION_DURATION:
                    optionalCalcBaseList.Add(new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(20), CalculationBase.SingleEvent));
                    minimumCalcBase = new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(20), CalculationBase.SingleEvent);
                    break;

                case Group.Current_Angle:
                case Group.Current_THD:
                case Group.Current_RMS:
                case Group.Current_THD_Expanded:
                case Group.HUMIDITY:
                case Group.INTER_HARMONIC:
                case Group.MEASURED_DC:
                case Group.MEASURED_SAMPLING_FREQUENCY:
                case Group.PREF_POWER_INSTANTANEOS_A:
                case Group.PREF_POWER_INSTANTANEOS_B:
                case Group.PREF_VOLTAGE_INSTANTANEOS:
                case Group.PQZ_Magnitude:
                case Group.PQZ_THD:
                case Group.TEMPERATURE:
                case Group.Voltage_Angle:
                case Group.Voltage_RMS:
                case Group.Voltage_THD:
                case Group.Voltage_THD_Expanded:
                case Group.NEUTRAL_RMS:
                case Group.OVER_DEVIATION:
                case Group.UNDER_DEVIATION:
                    optionalCalcBaseList.Add(new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(200), CalculationBase.PQZ_pqZwin));
                    optionalCalcBaseList.Add(new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromSeconds(3), CalculationBase.Avg_3sec));
                    optionalCalcBaseList.Add(new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMinutes(10), CalculationBase.GifOfMes10min));
                    minimumCalcBase = new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(200), CalculationBase.PQZ_pqZwin);
                    break;
                case Group.Energy:
                case Group.AVAILABLE_CAPACITY_CURRENT:
                case Group.AVAILABLE_CAPACITY_VOLTAGE:
                case Group.SELDETIX_PRESSURE_GROUP:
                case Group.CAPACITY_CURRENT:
                case Group.CAPACITY_VOLTAGE:
                case Group.EXCURSION_RISK:
                case Group.FREQUENCY_VARIATIONS_EXCURSION_RISK:
                case Group.INTER_HARMONIC_SUB_GROUP:
                case Group.PRESSURE_AVG:
                case Group.PRESSURE_MIN:
                case Group.TOLERANCE:
                case Group.VOLTAGE_VARIATIONS_EXCURSION_RISK:
                case Group.PCC_RVC:
                case Group.UNBALANCE_VSYM:
                    optionalCalcBaseList.Add(new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(200), CalculationBase.PQZ_pqZwin));
                    minimumCalcBase = new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(200), CalculationBase.PQZ_pqZwin);
                    break;
                case Group.Clase_A_Flags:
                    optionalCalcBaseList.Add(new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(200), CalculationBase.PQZ_pqZwin));
                    optionalCalcBaseList.Add(new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromSeconds(10), CalculationBase.GifOfMes_FreqNom));
                    minimumCalcBase = new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(200), CalculationBase.PQZ_pqZwin);
                    break;
                case Group.TOLERANCE_CONFIGURATION:
                case Group.FREQ_NOMINAL:
                case Group.FREQ_VARIATION_UNDER_OR_OVER_DEVIATION:
                case Group.PST:
                case Group.VOLTAGE_TOLERANCE:
                case Group.ELECTRICITY:
                    optionalCalcBaseList.Add(new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(10), CalculationBase.pqZwin10ms));
                    minimumCalcBase = new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromMilliseconds(10), CalculationBase.pqZwin10ms);
                    break;
                // Any group outside the lists above ends the selection with an exception instead
                // of falling back to a base.
                default:
                    throw new NotSupportedException();
            }
            bool isAggregationCaseForBAUTO;
            // The clone's calculation base is set inside this call; the flag reports whether the 2
            // h aggregation case was taken.
            FindCalculationBaseForAVGParameterAutoBase(ref cloneParam, neededSyncDuration, optionalCalcBaseList, minimumCalcBase, out isAggregationCaseForBAUTO);


            // The 2 h case is not computed by this composer, so the request becomes not relevant.
            isRelevantParameter = !isAggregationCaseForBAUTO;
        }

        /// <summary>
        /// Sets the smallest base each group supports. Unlike the biggest-base search, this switch
        /// includes Group.Tolerance (as SingleEvent) and Clase_A_Flags. Any other group throws
        /// NotSupportedException.
        /// </summary>
        private static void FindSmallestCalcBaseForAutoParameterBinaryCase(ref MeasurementParameterBase cloneParam, Group group)
        {
            switch (group)
            {
                case Group.AC_INJECTION:
                case Group.DC:
                case Group.FRACTIONAL_MAINS_VOLTAGE:
                case Group.Power:
                case Group.PQZ:
                case Group.FREQUENCY:
                case Group.RAPID_VOLTAGE_CHANGE:
                case Group.RINGING:
                case Group.DIPS:
                case Group.OVER_VOLTAGE:
                case Group.SWELLS:
                case Group.UNDER_VOLTAGE:
                case Group.TOLERANCE_CONFIGURATION:
                case Group.FREQ_NOMINAL:
                case Group.FREQ_VARIATION_UNDER_OR_OVER_DEVIATION:
                case Group.PST:
                case Group.VOLTAGE_TOLERANCE:
                case Group.ELECTRICITY:
                    cloneParam.CalcultionBase = CalculationBase.pqZwin10ms;
                    break;
                case Group.FLAG:
                case Group.INTER_HARMONIC_FREQUENCY:
                case Group.Flagging:
                case Group.RVC_CYCLE:
                case Group.NUMBER_OF_RVC_CYCLE:
                case Group.DIPS_DURATION:
                case Group.OVER_DEVIATION_DURATION:
                case Group.SWELLS_DURATION:
                case Group.UNDER_DEVIATION_DURATION:
                case Group.Tolerance:
                    cloneParam.CalcultionBase = CalculationBase.SingleEvent;
                    break;
                case Group.Current_Angle:
                case Group.Current_THD:
                case Group.Current_RMS:
                case Group.Current_THD_Expanded:
                case Group.HUMIDITY:
                case Group.INTER_HARMONIC:
                case Group.MEASURED_DC:
                case Group.MEASURED_SAMPLING_FREQUENCY:
                case Group.PREF_POWER_INSTANTANEOS_A:
                case Group.PREF_POWER_INSTANTANEOS_B:
                case Group.PREF_VOLTAGE_INSTANTANEOS:
                case Group.PQZ_Magnitude:
                case Group.PQZ_THD:
                case Group.TEMPERATURE:
                case Group.Voltage_Angle:
                case Group.Voltage_RMS:
                case Group.Voltage_THD:
                case Group.Voltage_THD_Expanded:
                case Group.NEUTRAL_RMS:
                case Group.OVER_DEVIATION:
                case Group.UNDER_DEVIATION:
                case Group.Energy:
                case Group.AVAILABLE_CAPACITY_CURRENT:
                case Group.AVAILABLE_CAPACITY_VOLTAGE:
                case Group.SELDETIX_PRESSURE_GROUP:
                case Group.CAPACITY_CURRENT:
                case Group.CAPACITY_VOLTAGE:
                case Group.EXCURSION_RISK:
                case Group.FREQUENCY_VARIATIONS_EXCURSION_RISK:
                case Group.INTER_HARMONIC_SUB_GROUP:
                case Group.PRESSURE_AVG:
                case Group.PRESSURE_MIN:
                case Group.TOLERANCE:
                case Group.VOLTAGE_VARIATIONS_EXCURSION_RISK:
                case Group.PCC_RVC:
                case Group.UNBALANCE_VSYM:
                case Group.Clase_A_Flags:
                    cloneParam.CalcultionBase = CalculationBase.PQZ_pqZwin;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns a zero span for any input in this composer.
        /// </summary>
        protected override PQZTimeSpan InitSyncDurationEnergyCase(MeasurementParameterBase parameter, long requestStartTime, long requestEndTime, int requestWhishedNumOfPoints, bool isAllowDevideOfEnergy = false)
        {
            return new PQZTimeSpan(0);
        }

        /// <summary>
        /// Does nothing in this composer.
        /// </summary>
        protected override void InitIsIngnorOptionSync1Day(long startTime, long endTime)
        {
        }

        /// <summary>
        /// Picks the largest candidate strictly shorter than neededSyncDuration, never going below
        /// minimumCalcBase. Example: candidates 200 ms, 3 s and 10 min with minimum 200 ms and a
        /// needed duration of 5 s give Avg_3sec. A needed duration of 100 ms finds nothing larger,
        /// so the minimum stays. The result is written into cloneParam's calculation base.
        /// </summary>
        protected void FindCalculationBaseForAVGParameterAutoBase(ref MeasurementParameterBase cloneParam, PQZTimeSpan neededSyncDuration, List<Tuple<PQZTimeSpan, CalculationBase>> optionalCalcBaseList, 
            Tuple<PQZTimeSpan, CalculationBase> minimumCalcBase, out bool isAggregationCaseForBAUTO)
        {
            Tuple<PQZTimeSpan, CalculationBase> minimumOptionalCalcBase = minimumCalcBase; // Start in minimum param calc base
            bool isDsp10MilFridCalcBase = false;
            bool isMes10minCalcBase = false;
            bool isFound = false;
            isAggregationCaseForBAUTO = false;

            //First check if we have a dsp parameters
            foreach (Tuple<PQZTimeSpan, CalculationBase> item in optionalCalcBaseList)
            {
                // A NoDataCalcBase candidate is only noted, not measured. It is used as a fallback
                // when no sized candidate fits.
                if (item.Item2 == CalculationBase.NoDataCalcBase)
                {
                    isDsp10MilFridCalcBase = true;
                    continue;
                }
                if (item.Item2 == CalculationBase.GifOfMes10min)
                {
                    isMes10minCalcBase = true;
                }

                // The comparison is strict, so a candidate equal to the needed duration is not
                // taken. Example: needed exactly 3 s still selects 200 ms.
                if (item.Item1.TotalMilliseconds < neededSyncDuration.TotalMilliseconds)
                {
                    if (item.Item1.TotalMilliseconds > minimumOptionalCalcBase.Item1.TotalMilliseconds)
                    {
                        minimumOptionalCalcBase = item; //found the biggest smaller than Avg
                        isFound = true;
                    }
                }
            }

            //FIX: 2h
            if (isMes10minCalcBase) 
            {
                Tuple<PQZTimeSpan, CalculationBase> twoHourCalc = new Tuple<PQZTimeSpan, CalculationBase>(PQZTimeSpan.FromHours(2), CalculationBase.Avg_2h);
                // When a 10 min candidate exists and the needed duration exceeds 2 h, the clone is
                // set to GifOfMes10min and marked as the aggregation case. Example: needed 3 h.
                // The earlier choice is at most 10 min, so the inner check holds whenever the
                // outer one does.
                if (twoHourCalc.Item1.TotalMilliseconds < neededSyncDuration.TotalMilliseconds)
                {
                    if (twoHourCalc.Item1.TotalMilliseconds > minimumOptionalCalcBase.Item1.TotalMilliseconds)
                    {
                        cloneParam.CalcultionBase = CalculationBase.GifOfMes10min;
                        isAggregationCaseForBAUTO = true;
                        return;
                    }
                }
            }
            //END FIX: 2h

            if (isFound || (!isFound && !isDsp10MilFridCalcBase))//Found regular value in FENROBEXAnalyzeFile or Witout DSP
            {
                // This is reached whenever something was found or there is no NoData candidate, so
                // the choice is either the found candidate or the minimum.
                cloneParam.CalcultionBase = minimumOptionalCalcBase.Item2;
                return;
            }
            else if (isDsp10MilFridCalcBase)
            {
                // Only reached when nothing larger than the minimum fit and a NoDataCalcBase
                // candidate was listed.
                cloneParam.CalcultionBase = CalculationBase.NoDataCalcBase;
            }
        }

        #region Aggregation

        /// <summary>
        /// Maps the calculation base to an aggregation window (10 min, 3 s or 10 s) and passes
        /// double values to AggregationUtils. Any other base throws. The partial state is passed
        /// through by ref, so a window that ends in a later batch can be completed then.
        /// </summary>
        private void CalcAggerationForParameter(MeasurementParameterBase parameter, List<long> startTimeList, List<long> endTimeList, List<BaseValue> dataList,
            ref PartialAggregation partialAggregation, bool isGapExists, out List<SyncValue> validAgregatedData, out List<long> validAggregatedStartTimes, out List<long> validAggregatedEndTimes)
        {
            AggregationTypeEnum aggregationType;
            switch (parameter.CalcultionBase)
            {
                case CalculationBase.GifOfMes10min:
                    aggregationType = AggregationTypeEnum.TenMin;
                    break;
                case CalculationBase.Avg_3sec:
                    aggregationType = AggregationTypeEnum.ThreeSec;
                    break;
                case CalculationBase.GifOfMes_FreqNom:
                    aggregationType = AggregationTypeEnum.TenSec;
                    break;
                default:
                    throw new NotSupportedException();
            }
            List<BaseDataValue<double>> dataCasted = new List<BaseDataValue<double>>();
            for (int i = 0; i < dataList.Count; i++)
            {
                // The as-cast yields null for any entry that is not a BaseDataValue<double>, so
                // the vector values used for PCC_RVC and UNBALANCE_VSYM would not pass through as
                // data.
                dataCasted.Add(dataList[i] as BaseDataValue<double>);
            }

            // Gap information is passed on as well, so the aggregation can take missing samples
            // into account when forming windows.
            AggregationUtils.AggregateData(dataCasted, startTimeList, endTimeList, aggregationType, isGapExists, ref partialAggregation,
                out validAgregatedData, out validAggregatedStartTimes, out validAggregatedEndTimes);
        }

        #endregion //Aggregation

        #region Freq under/over deviation

        /// <summary>
        /// For OVER_DEVIATION and UNDER_DEVIATION, rewrites each aggregated value as a percent of
        /// nominal, kept between 0 and 100. Each value keeps its status and is stored as REAL4.
        /// Other groups and non-standard parameters are returned unchanged, in the same list.
        /// </summary>
        private List<BaseValue> AjastDataForOverUnderDeviation(MeasurementParameterBase parameterToAggregate, List<BaseValue> validAggregatedData,
            Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigs, Dictionary<SignalIdentifier, Tuple<uint, Guid>> electricalToChannels,
            Dictionary<uint, uint> feederToNetwork)
        {
            StandardMeasurementParameter standardParam = parameterToAggregate as StandardMeasurementParameter;

            if (standardParam != null)
            {
                if (standardParam.Group == Group.OVER_DEVIATION)
                {
                    double nominal = GetNominal(parameterToAggregate, channelsConfigs, electricalToChannels, feederToNetwork);

                    List<BaseValue> dataRes = new List<BaseValue>();
                    for (int i = 0; i < validAggregatedData.Count; i++)
                    {
                        BaseDataValue<double> newData = validAggregatedData[i] as BaseDataValue<double>;

                        // Example: nominal 50 and value 51 give 2. A value of 49 gives -2, which
                        // becomes 0 below.
                        double newValue = (newData.Value - nominal) / nominal * 100;
                        // Values under 1e-7, including every negative deviation, become exactly 0,
                        // and values above 100 are clamped to 100.
                        if (newValue < 0.0000001)
                        {
                            newValue = 0;
                        }
                        else if (newValue > 100)
                        {
                            newValue = 100;
                        }

                        dataRes.Add(new BaseDataValue<double>(newValue, FENROBEXType.REAL4, newData.Status));
                    }
                    return dataRes;
                }
                else if (standardParam.Group == Group.UNDER_DEVIATION)
                {
                    double nominal = GetNominal(parameterToAggregate, channelsConfigs, electricalToChannels, feederToNetwork);

                    List<BaseValue> dataRes = new List<BaseValue>();
                    for (int i = 0; i < validAggregatedData.Count; i++)
                    {
                        BaseDataValue<double> newData = validAggregatedData[i] as BaseDataValue<double>;

                        // Example: nominal 50 and value 48 give 4. Any value above nominal gives a
                        // negative deviation, which is set to 0.
                        double newValue = (nominal - newData.Value) / nominal * 100;
                        if (newValue < 0.0000001)
                        {
                            newValue = 0;
                        }
                        else if (newValue > 100)
                        {
                            newValue = 100;
                        }
                        dataRes.Add(new BaseDataValue<double>(newValue, FENROBEXType.REAL4, newData.Status));
                    }
                    return dataRes;
                }
            }
            return validAggregatedData;
        }

        /// <summary>
        /// Finds the nominal value for a parameter. A channel parameter is keyed by its channel
        /// number and this component's guid. A network/feeder parameter first resolves its signal
        /// to a channel through electricalToChannels. Each failed lookup throws instead of
        /// returning a default.
        /// </summary>
        private double GetNominal(MeasurementParameterBase parameterToAggregate, Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigs, Dictionary<SignalIdentifier, Tuple<uint, Guid>> electricalToChannels, Dictionary<uint, uint> feederToNetwork)
        {
            // A parameter that is not a channel parameter is treated as a network/feeder parameter
            // in the other branch.
            if (parameterToAggregate is ChannelMeasurementParameter)
            {
                Tuple<uint, Guid> channelID = new Tuple<uint, Guid>((parameterToAggregate as ChannelMeasurementParameter).ChannelNumber, localComp.CompGuid);
                ConfigurationsOfChannel channelConfigurations;
                if (!channelsConfigs.TryGetValue(channelID, out channelConfigurations))
                {
                    throw new Exception("cont find channel configurations");
                }
                return channelConfigurations.Nominal;
            }
            else
            {
                NetworkFeederMeasurementParameter networkFeederMeasurment = parameterToAggregate as NetworkFeederMeasurementParameter;
                bool isDiffSide = false;
                // A 10 ms base marks the signal as the difference side, which selects a different
                // entry in electricalToChannels.
                if (networkFeederMeasurment.CalcultionBase == CalculationBase.pqZwin10ms)
                {
                    isDiffSide = true;
                }

                uint networkNumber = networkFeederMeasurment.NetworkNumber;
                uint feederNumber = networkFeederMeasurment.FeederNumber;
                // A non-current phase with network number 0 is resolved through feederToNetwork.
                // Example: feeder 3 mapped to network 1 becomes network 1, feeder 0. If the feeder
                // is not in the map, both numbers are kept.
                if (!TagPhaseUtils.IsPhaseOfCurrentType(networkFeederMeasurment.Phase) && networkFeederMeasurment.NetworkNumber == 0)
                {
                    uint network;
                    if (feederToNetwork.TryGetValue(networkFeederMeasurment.FeederNumber, out network))
                    {
                        networkNumber = network;
                        feederNumber = 0;
                    }
                }

                // This identifier must equal a key in electricalToChannels for the lookup below to
                // succeed.
                SignalIdentifier signalIdentifier = new NetFeedSignalIdentifier((uint)networkNumber, (uint)feederNumber, networkFeederMeasurment.Phase, isDiffSide);

                Tuple<uint, Guid> channelID;
                if (electricalToChannels.TryGetValue(signalIdentifier, out channelID))
                {
                    ConfigurationsOfChannel channelConfigurations;
                    if (!channelsConfigs.TryGetValue(channelID, out channelConfigurations))
                    {
                        throw new Exception("cont find channel configurations");
                    }
                    return channelConfigurations.Nominal;
                }
                else
                {
                    throw new Exception("cont find nominal");
                }
            }
        }

        #endregion //Freq under/over deviation

        /// <summary>
        /// Returns a clone whose calculation base is one step lower, so the input parameter is left
        /// unchanged. GifOfMes_FreqNom goes down to SingleEvent, and every other base goes to
        /// PQZ_pqZwin.
        /// </summary>
        private MeasurementParameterBase GetParamWithChangedCalcBase(MeasurementParameterBase parameter)
        {
            MeasurementParameterBase lowParam = parameter.Clone() as MeasurementParameterBase;
            if (parameter.CalcultionBase == CalculationBase.GifOfMes_FreqNom)
            {
                lowParam.CalcultionBase = CalculationBase.SingleEvent;
            }
            else
            {
                lowParam.CalcultionBase = CalculationBase.PQZ_pqZwin;
            }

            return lowParam;
        }
        #endregion //Private Methods


    }
}
