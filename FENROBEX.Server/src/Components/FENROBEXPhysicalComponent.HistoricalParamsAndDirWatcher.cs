/*
 * Extends the physical component with parameter lookup for instant, report and historical
 * fetching. It also gives thin pass-throughs to the data access layer for file and directory
 * status rows. GetMeasuerementParams pulls parameter groups from _DAL, expands harmonic ranges,
 * runs each group through CheckPrmsInGatewayMap and merges the converted-to-original map into the
 * shared ConvertedParamsToOriginalsMap. LoadPrmsToHistoricalPrmsFetch merges one fetch map into
 * another, using the sentinel intervals -1, -3 and -2 to choose how. The interval and base lookups
 * answer from the device gateway when _isExternalDB is set, and from _DAL otherwise.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using System.Linq;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using System.Collections.Concurrent;
using static FENROBEX.Server.Components.FENROBEXLocalComponent;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using FENROBEX.Data.File;
using FENROBEX.Server.DataBase.Data;
using System.Collections;
using System.Data.SQLite;
using FENROBEX.Server.DataBase;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.GatewayUtilities;

namespace FENROBEX.Server.Components
{
    public partial class FENROBEXPhysicalComponent : FENROBEXLocalComponent
    {
        #region Properties

        /// <summary>
        /// Chooses the source for GetIntervalListForParamList and GetBaseListForParamList: true
        /// sends the request through DeviceGateway, false asks _DAL. It starts false and nothing in
        /// this file changes it.
        /// </summary>
        private bool _isExternalDB = false;

        /// <summary>
        /// Parameter lists keyed by fetch info; GetMeasuerementParamsForInterval reads from it and
        /// hands out copies of its lists.
        /// </summary>
        public Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> HistoricalDataParams { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Merges historicalDataParams into historicalDataParamsToUpdate, with prmInterval as a
        /// selector. -1 replaces the target after carrying electrical-configuration state over. -3
        /// adds only part-0 entries whose sync case, fetch interval and interval sync are new. Any
        /// other value with a non-empty source replaces one key group. An empty source instead
        /// reshapes one existing list into a Nominal/MedianAverage pair. The target is ref because
        /// several branches assign a new dictionary.
        /// </summary>
        private void LoadPrmsToHistoricalPrmsFetch(ref Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> historicalDataParamsToUpdate, float prmInterval, IntervalSynchronized syncEnum, Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> historicalDataParams)
        {
            SyncCasesEnum syncCasesEnum;
            // In case of electrical configuration.
            if (-1 == prmInterval)
            {
                if (null != historicalDataParamsToUpdate)
                {
                    // Snapshot of the part-0 entries; only part-0 keys are read as the source of
                    // LastElectricalConfTime and IsNeedToLoadPrms.
                    var tempFirstPartsOfMap = historicalDataParamsToUpdate.Where(fetchPrm => fetchPrm.Key.PartNum == 0).ToDictionary(x => x.Key, x => x.Value);
                    foreach (var param in tempFirstPartsOfMap)
                    {
                        var keyToUpdateElectricalConfTime = param.Key;
                        // Every key in the new map with the same sync case, fetch interval and
                        // interval sync gets the part-0 state, so all parts of that group agree
                        // before the new map takes over.
                        var innerFetch = historicalDataParams.Keys.Where(k => k.SyncCase == keyToUpdateElectricalConfTime.SyncCase
                                && k.FetchIntervalInSeconds == keyToUpdateElectricalConfTime.FetchIntervalInSeconds
                                && k.IntervalSync == keyToUpdateElectricalConfTime.IntervalSync);
                        if (null != innerFetch)
                        {
                            foreach (var currParam in innerFetch)
                            {
                                currParam.LastElectricalConfTime = keyToUpdateElectricalConfTime.LastElectricalConfTime;
                                currParam.IsNeedToLoadPrms = keyToUpdateElectricalConfTime.IsNeedToLoadPrms;
                            }
                        }
                    }
                    // The old dictionary is dropped and the caller now holds the same instance as
                    // historicalDataParams, so later changes through one reference show in the
                    // other.
                    historicalDataParamsToUpdate = historicalDataParams;
                }
                else
                {
                    historicalDataParamsToUpdate = historicalDataParams;
                }
            }
            else if (prmInterval == -3)
            {
                // Only part-0 keys are considered, so a new group enters the target with its first
                // part only and groups already present are left as they are.
                // historicalDataParamsToUpdate must not be null here, since its Keys are read.
                var tempFirstPartsOfMap = historicalDataParams.Where(fetchPrm => fetchPrm.Key.PartNum == 0).ToDictionary(x => x.Key, x => x.Value);

                foreach (var param in tempFirstPartsOfMap)
                {
                    var newKeyToUpdateTupple = param.Key;
                    if (!historicalDataParamsToUpdate.Keys.Any(k => k.SyncCase == newKeyToUpdateTupple.SyncCase
                            && k.FetchIntervalInSeconds == newKeyToUpdateTupple.FetchIntervalInSeconds
                            && k.IntervalSync == newKeyToUpdateTupple.IntervalSync))
                    {
                        historicalDataParamsToUpdate.Add(newKeyToUpdateTupple, param.Value);
                    }
                }
            }
            // add changes if the map already updated.
            else if (0 < historicalDataParams.Count)
            {
                // Only the group of the first source key, matched by sync case, fetch interval and
                // interval sync, is removed from the target below.
                FetchParametersInfo key = historicalDataParams.First().Key;
                FetchParametersInfo electricalConfParam = null;
                // Finds the target's part-0 key of that group so its refetch state can survive the
                // replacement; if none exists, electricalConfParam stays null and the source keys
                // keep their own state.
                foreach (var historicalDataParamToUpdate in historicalDataParamsToUpdate)
                {
                    var itemToRemove = historicalDataParamToUpdate.Key;
                    if (itemToRemove.PartNum == 0 && itemToRemove.SyncCase == key.SyncCase
                            && itemToRemove.FetchIntervalInSeconds == key.FetchIntervalInSeconds && itemToRemove.IntervalSync == key.IntervalSync)
                    {
                        electricalConfParam = itemToRemove;
                        break;
                    }
                }
                // Rebuilds the target without the old group; this is a new dictionary, so only the
                // ref assignment makes the change visible to the caller.
                historicalDataParamsToUpdate = historicalDataParamsToUpdate.Where(kv => kv.Key.SyncCase != key.SyncCase
                        || kv.Key.FetchIntervalInSeconds != key.FetchIntervalInSeconds || kv.Key.IntervalSync != key.IntervalSync)
                        .ToDictionary(kv => kv.Key, kv => kv.Value);
                foreach (var kv in historicalDataParams)
                {
                    var kvKey = kv.Key;
                    // The saved state is copied onto every source key, not only those of the
                    // removed group.
                    if (null != electricalConfParam)
                    {
                        kvKey.LastElectricalConfTime = electricalConfParam.LastElectricalConfTime;
                        kvKey.IsNeedToLoadPrms = electricalConfParam.IsNeedToLoadPrms;
                        kvKey.IsFinishedRefetch = electricalConfParam.IsFinishedRefetch;
                    }
                    // Indexer assignment adds or overwrites, so a source key equal to one left in
                    // the target replaces its list where Add would throw.
                    historicalDataParamsToUpdate[kvKey] = kv.Value;
                }

            }
            else
            {
                // Empty source: pick the sync case this interval belongs to, then reshape that
                // group's list.
                syncCasesEnum =  SyncCasesEnum.WithoutSync;
                if (IntervalSynchronized.ISN != syncEnum)
                {
                    var currSync = new SyncInterval(syncEnum);
                    // -2 keeps ISN. Any other interval that differs from the sync period
                    // means only SCADA is synchronized. For example, a prmInterval of 600 with a
                    // 900 s sync interval gives SyncInScadaOnly.
                    if (prmInterval != -2 && prmInterval != currSync.TimeIntervalInSec)
                    {
                        syncCasesEnum =  SyncCasesEnum.SyncInScadaOnly;
                    }
                }
                // Takes the first key with that sync case and interval sync; with no match or an
                // empty list, nothing changes.
                var currFetchPrmInfo = historicalDataParamsToUpdate.Keys.Where(k => k.SyncCase == syncCasesEnum && k.IntervalSync == syncEnum).FirstOrDefault();
                List<MeasurementParameterBase> currParams;
                if (currFetchPrmInfo != null && historicalDataParamsToUpdate.TryGetValue(currFetchPrmInfo, out currParams) && 0 < currParams.Count)
                {
                    // Keeps only the first parameter and adds a clone with the counterpart
                    // quantity, so [Nominal X, Y] becomes [Nominal X, MedianAverage X]. A first
                    // parameter with any other quantity leaves a one-item list.
                    MeasurementParameterBase prm = currParams.First();
                    currParams.Clear();
                    currParams.Add(prm);
                    if (QuantityEnum.Nominal == prm.Quantity)
                    {
                        MeasurementParameterBase measuarementPRW = prm.Clone() as MeasurementParameterBase;
                        measuarementPRW.Quantity = QuantityEnum.MedianAverage;
                        currParams.Add(measuarementPRW);
                    }
                    else if (QuantityEnum.MedianAverage == prm.Quantity)
                    {
                        MeasurementParameterBase measuarementIEV = prm.Clone() as MeasurementParameterBase;
                        measuarementIEV.Quantity = QuantityEnum.Nominal;
                        currParams.Add(measuarementIEV);
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the measuerement parameters according to fetching method. Also, generates the base parameter map.
        /// </summary>
        /// <param name="fetchingMethod">fetching measurement method.</param>
        /// <param name="historicalDataParams">map off the historical measurements parameters according to fetching method.</param>
        /// <param name="instantDataPrmsToAskFromGateway">a map between the  instant measurement parameters and the fetch info. </param>
        /// <param name="msrPrmSetForInitSyncUtill">spacial instat parameters to ask only until first sync.</param>
        public void GetMeasuerementParams(FetchingMethodEnum fetchingMethod, out Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> historicalDataParams,
            out System.Collections.Generic.Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> instantDataPrmsToAskFromGateway,
            out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill)
        {
            // All outputs start null. The Historical case and unknown methods return them that
            // way, and no case assigns historicalDataParams.
            historicalDataParams = null;
            instantDataPrmsToAskFromGateway = null;
            msrPrmSetForInitSyncUtill = null;

            // This map will be loaded only within the scope of this function and return as well.
            HashSet<MeasurementParameterBase> instantMixedPrmsSet = null;
            // Both maps are shared by ref across every group in the loops below, so entries
            // collected for earlier groups are still present when later groups are checked.
            Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> convertedParamsToOriginalsMap = new System.Collections.Generic.Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>>();
            Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> cumulativeParamsToOriginalsMap = new System.Collections.Generic.Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>>();
            HashSet<MeasurementParameterBase> mappedParams = null;

            switch (fetchingMethod)
            {
                case FetchingMethodEnum.Instant: // Instant
                    // Check if there are parameters to be mapped.
                    // Convert the received mapped parameters.
                    instantDataPrmsToAskFromGateway = new Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>>();
                    // _DAL also fills msrPrmSetForInitSyncUtill here; each returned pair is a
                    // fetch key with its parameters.
                    foreach (var prmListWithIndentifierWithoutGateway in _DAL.GetAllMeasurementInstantParameters(out msrPrmSetForInitSyncUtill))
                    {
                        List<MeasurementParameterBase> extendedHarmonicsList = new List<MeasurementParameterBase>();
                        foreach (MeasurementParameterBase mesPrm in prmListWithIndentifierWithoutGateway.Value)
                        {
                            // A parameter with a harmonic range becomes one clone per order from
                            // minimum to maximum inclusive. A range of 3 to 5 gives clones for
                            // orders 3, 4 and 5, each with its range cleared. MaximumHarmonicNum
                            // must have a value whenever MinimumHarmonicNum does.
                            if (null != mesPrm.MinimumHarmonicNum)
                            {
                                for (int harmonicOrder = mesPrm.MinimumHarmonicNum.Value; harmonicOrder <= mesPrm.MaximumHarmonicNum.Value; harmonicOrder++)
                                {
                                    MeasurementParameterBase extendedMesPrm = mesPrm.CloneWithDiffrentHarmonic(harmonicOrder) as MeasurementParameterBase;
                                    extendedMesPrm.MinimumHarmonicNum = null;
                                    extendedMesPrm.MaximumHarmonicNum = null;
                                    extendedHarmonicsList.Add(extendedMesPrm);
                                }
                            }
                            else
                            {
                                extendedHarmonicsList.Add(mesPrm);

                            }
                        }

                        // CheckPrmsInGatewayMap returns in mappedParams the set to ask the gateway
                        // for under this key.
                        CheckPrmsInGatewayMap(extendedHarmonicsList, false, out mappedParams,
                                ref convertedParamsToOriginalsMap, out instantMixedPrmsSet, ref cumulativeParamsToOriginalsMap);
                        // Indexer assignment, so a key returned twice keeps the last group's set.
                        instantDataPrmsToAskFromGateway[prmListWithIndentifierWithoutGateway.Key] = mappedParams;

                        // Copies into the component-wide ConvertedParamsToOriginalsMap. TryAdd
                        // leaves an existing key untouched, so the first originals set stored for
                        // a converted parameter wins, and re-offering earlier entries on later
                        // passes adds nothing.
                        foreach (var groupToConvertedUpdatePair in convertedParamsToOriginalsMap)
                        {
                            ConvertedParamsToOriginalsMap.TryAdd(groupToConvertedUpdatePair.Key,
                                groupToConvertedUpdatePair.Value);
                        }
                    }
                    break;
                // Historical parameters are not built here; all outputs stay null.
                case FetchingMethodEnum.Historical: // historical
                    break;
                case FetchingMethodEnum.Report: // report
                    // Check if there are parameters to be mapped.
                    // Convert the received mapped parameters.
                    instantDataPrmsToAskFromGateway = new Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>>();
                    foreach (var prmListWithIndentifierWithoutGateway in _DAL.GetAllMeasurementReportParameters(out msrPrmSetForInitSyncUtill))
                    {
                        // Report parameters reach the gateway map as they are, with no harmonic
                        // expansion; ToList gives CheckPrmsInGatewayMap the List it takes.
                        var currExtendedHarmonicsList = prmListWithIndentifierWithoutGateway.Value.ToList();

                        CheckPrmsInGatewayMap(currExtendedHarmonicsList, false, out mappedParams,
                                ref convertedParamsToOriginalsMap, out instantMixedPrmsSet, ref cumulativeParamsToOriginalsMap);
                        instantDataPrmsToAskFromGateway[prmListWithIndentifierWithoutGateway.Key] = mappedParams;

                        foreach (var groupToConvertedUpdatePair in convertedParamsToOriginalsMap)
                        {
                            ConvertedParamsToOriginalsMap.TryAdd(groupToConvertedUpdatePair.Key,
                                groupToConvertedUpdatePair.Value);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// timeInterval is expected to be a key of HistoricalDataParams. ToList returns a new list,
        /// so callers can change it without touching the map.
        /// </summary>
        public List<MeasurementParameterBase> GetMeasuerementParamsForInterval(FetchParametersInfo timeInterval)
        {
            List<MeasurementParameterBase> paramList = null;
            HistoricalDataParams.TryGetValue(timeInterval, out paramList);

            return paramList.ToList();
        }

        public override Dictionary<MeasurementParameterBase, List<SyncInterval>> GetIntervalListForParamList(List<MeasurementParameterBase> paramList)
        {
            if (_isExternalDB)
            {
                // Each parameter is sent with a null interval list and the reply is parsed into
                // the returned map; duplicate parameters collapse into one key.
                var retValue = new Dictionary<MeasurementParameterBase, List<SyncInterval>>();
                foreach (var item in paramList)
                {
                    retValue[item] = null;
                }

                var syncMap = MsrPrmToIntervalsUtility.GetXMLMsrPrmSyncIntervalMapString(retValue, true);

                var configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
                // The same OUTPUT_GETINTERVALLISTFORPARAMLIST key carries both the request string
                // and the reply string.
                configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.OUTPUT_GETINTERVALLISTFORPARAMLIST, syncMap);
                configurationParameterAndValueContainer = DeviceGateway.OperationRequest(OperationType.GetIntervalListForParamList, configurationParameterAndValueContainer, true, false);
                syncMap = configurationParameterAndValueContainer.GetConfigurationValue<string>(StandardConfigurationEnum.OUTPUT_GETINTERVALLISTFORPARAMLIST);
                retValue = MsrPrmToIntervalsUtility.ParseMsrPrmSyncMapString(syncMap);
                return retValue;
            }
            else
            {
                return _DAL.GetIntervalListForParamList(paramList);
            }
        }

        public override Dictionary<MeasurementParameterBase, Dictionary<CalculationBase, HashSet<SyncInterval>>> GetBaseListForParamList(List<MeasurementParameterBase> paramList)
        {
            if (_isExternalDB)
            {
                // Parameters travel as codes from BuidCodeFromParameter, in the order of
                // paramList.
                var prms_id = new ListValuesContainer<string>();
                var configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
                foreach (var currprm in paramList)
                {
                    prms_id.Add(currprm.BuidCodeFromParameter());
                }

                configurationParameterAndValueContainer.AddParamWithValue<ListValuesContainer<string>>(StandardConfigurationEnum.INPUT_GETPARAMLISTFORINTERVAL, prms_id);
                var request = new OperationRequestRecord(null, OperationType.GetParamListForInterval, configurationParameterAndValueContainer);
                var responseContainer = new ConfigurationParameterAndValueContainer();
                responseContainer = DeviceGateway.OperationRequest(OperationType.GetParamListForInterval, configurationParameterAndValueContainer, true, false);
                // The request goes under INPUT_GETPARAMLISTFORINTERVAL and the reply is read under
                // OUTPUT_GETPARAMLISTFORINTERVAL, then parsed into per-parameter calculation and
                // interval sets.
                return MsrPrmToIntervalAndBaseUtility.ParseMsrPrmSyncMapString(responseContainer.GetConfigurationValue<string>(StandardConfigurationEnum.OUTPUT_GETPARAMLISTFORINTERVAL));
            }
            return _DAL.GetAllBaseAndIntervalForParam(paramList);
        }

        public override bool IsGroupExistsInHistoricalMapping(Group group)
        {
            return _DAL.IsGroupExistsInHistoricalMapping(group);
        }

        public void UpdateIsServerNeedsToCalculate()
        {
            // Stores the _DAL answer in IsServerNeedsToCalculateParameters; the property keeps it
            // until this method runs again.
            IsServerNeedsToCalculateParameters = _DAL.IsServerNeedsToCalculateParameters();
        }
        #endregion

        #region DirWatcher

        /// <summary>
        /// The status-item methods pass through to _DAL. MappingStatusParameter selects the table,
        /// as the fixed-table helpers below show with "Directories" and FILES_TABLE_NAME.
        /// </summary>
        public void InsertItems(List<StatusItem> statusItems, MappingStatusParameter parameter)
        {
            _DAL.InsertItemsIntoDB(statusItems, parameter);
        }
        public void UpdateItemStatus(StatusItem statusItem, MappingStatusParameter parameter)
        {
            _DAL.UpdateItemStatusInDB(statusItem, parameter);
        }
        public void DeleteItemStatus(StatusItem statusItem, MappingStatusParameter parameter)
        {
            _DAL.DeleteItemStatus(statusItem, parameter);
        }
        /// <summary>
        /// Overload that hands several items to _DAL in one call.
        /// </summary>
        public void DeleteItemStatus(IEnumerable<StatusItem> statusItem, MappingStatusParameter parameter)
        {
            _DAL.DeleteItemStatus(statusItem, parameter);
        }


        public List<StatusItem> GetItemsNotInDB(List<StatusItem> statusItemsList, MappingStatusParameter parameter)
        {
            return _DAL.GetItemsNotInDB(statusItemsList, parameter);
        }

        public List<StatusItem> GetItemsWithSpecificStatus(string status, MappingStatusParameter parameter)
        {
            return _DAL.GetItemsWithSpecificStatus(status, parameter);
        }

        public string GetFilePath(string file, MappingStatusParameter parameter)
        {
            return _DAL.GetFilePath(file, parameter);
        }

        public int GetStatusItemsNumberWithSpecificExtension(string fileExtension, MappingStatusParameter parameter)
        {
            return _DAL.GetStatusItemsNumberWithSpecificExtension(fileExtension, parameter);
        }

        public List<StatusItem> GetStatusItemsByName(List<string> stringList, MappingStatusParameter parameter)
        {
            return _DAL.GetStatusItemsByName(stringList, parameter);
        }

        /// <summary>
        /// Passes the given status on to UpdateToProcessedStatus and returns the _DAL result
        /// unchanged.
        /// </summary>
        public bool UpdateFiledStatus(string file, string status, MappingStatusParameter parameter)
        {
            return _DAL.UpdateToProcessedStatus(file, status, parameter);
        }

        public bool DeleteFileStatus(string file, string status, MappingStatusParameter parameter)
        {
            return _DAL.DeleteFileStatus(file, status, parameter);
        }

        public void RemoveAllFilesStatus(MappingStatusParameter mappingStatusParameter)
        {
            _DAL.ClearStatusItemTable(mappingStatusParameter);
        }

        public void RemoveDirectoriesItems()
        {
            // Targets the "Directories" table rather than FILES_TABLE_NAME.
            _DAL.ClearStatusItemTable(new MappingStatusParameter("Directories"));
        }

        public void RemoveFileItem(StatusItem statusItem)
        {
            // Matches by name only, whereas RemoveFileItemByStatusAndName also matches the status.
            _DAL.RemoveStatusItemByName(statusItem, new MappingStatusParameter(FILES_TABLE_NAME));
        }

        public void RemoveFileItemByStatusAndName(StatusItem statusItem)
        {
            _DAL.RemoveStatusItemByStatusAndName(statusItem, new MappingStatusParameter(FILES_TABLE_NAME));
        }

        public void RemoveFileItemByStatusAndExtension(string fileExtension, string customFolder, bool isRemoveOtherFileExtensions, params string[] statusList)
        {
            // Always targets FILES_TABLE_NAME. statusList is passed on as given, and a call with
            // no statuses passes an empty array.
            _DAL.RemoveStatusItemByStatusAndExtension(fileExtension, customFolder, isRemoveOtherFileExtensions, new MappingStatusParameter(FILES_TABLE_NAME), statusList);
        }
        #endregion

    }
}
