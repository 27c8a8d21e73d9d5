/*
 * Maps measurement parameters to storage slots in history tables (a data table name, a column
 * name, and an index table with its number), and plans new tables and columns for parameters that
 * have no slot yet. GetAndCreateHistoryDataTableAndColumn holds the write side of
 * _mappingHistoricalLock throughout. It looks each parameter up first in the shared
 * _historicalCache, then in a per-call temporary cache, and otherwise asks
 * CreateHistoricalTableAndColumnMapping for a new slot. New slots gather in temporary dictionaries
 * and the tables are created or altered in one step; only after that succeeds are the temporaries
 * merged into the shared caches. Alongside, it collects ParameterOfUnit entries whose composite
 * quantity is merged through GetFirstQuantity and GetNewQuantity, and inserts them at the end.
 */
using Common.Logging;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.PQZxml;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.DataBase.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.ParameterOfUnit;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        /// <summary>
        /// Create datatables and columns of the given paramList, then performs insert
        /// </summary>
        protected List<TableNameAndColumnNameAndIndex> GetAndCreateHistoryDataTableAndColumn(List<MeasurementParameterBase> paramList, DBDataType DBType = DBDataType.Real)
        {
            // When the configuration lookup fails, harmonic grouping is treated as off, so
            // standard parameters get no device entries; custom parameters are still registered.
            bool createHarmonicParameter;
            if (!TryGetLastConfiguration(StandardConfigurationEnum.IsServerSupportHarmonicWithGroup, out createHarmonicParameter))
            {
                createHarmonicParameter = false;
            }

            // Together with createHistoryCounter this allows two passes. The first failure of
            // table creation rebuilds the shared caches and retries; the second failure (2 <= 2)
            // is rethrown.
            int retryCount = 2;
            List<TableNameAndColumnNameAndIndex> tableNameAndColumnNameAndIndexList = null;
            // The write lock covers the lazy cache build, every read of the shared caches and the
            // final merge, so other callers never see a half-merged cache. It is released in the
            // finally block even when creation throws.
            _mappingHistoricalLock.EnterWriteLock();
            try
            {
                int createHistoryCounter = 1;
                Dictionary<MeasurementParameterBase, TableNameAndColumnNameAndIndex> historicalTempCache;
                Dictionary<string, int> indexMappingTempCache;
                Dictionary<string, int> tableNumberOfColumnsHistoricalTempCache;
                Dictionary<ParameterOfUnit, CompositeQuantityEnum> paramOfDeviceList;
                while (true)
                {
                    // All per-pass state is recreated at the top of each pass, so a retry re-maps
                    // every parameter against the freshly rebuilt caches rather than reusing slots
                    // planned against the old ones.
                    tableNameAndColumnNameAndIndexList = new List<TableNameAndColumnNameAndIndex>();
                    // First use builds the shared caches from stored tables. LoadHistoryCache does
                    // the same build, and the flag keeps it from running again.
                    if (!_buildHistoricalCacheFlag)
                    {
                        _historicalCache = new Dictionary<MeasurementParameterBase, TableNameAndColumnNameAndIndex>();
                        _tableNumberOfColumnsHistoricalCache = new Dictionary<string, int>();
                        _indexMappingCache = new Dictionary<string, int>();

                        BuildHistoryDataCache();
                        _buildHistoricalCacheFlag = true;
                    }

                    historicalTempCache = new Dictionary<MeasurementParameterBase, TableNameAndColumnNameAndIndex>();
                    indexMappingTempCache = new Dictionary<string, int>();
                    // Stays null until a new slot is needed; if it is still null after the loop,
                    // the shared column counts are left as they are.
                    tableNumberOfColumnsHistoricalTempCache = null;
                    var tablesToBuildToColumnsNumberDictionary = new Dictionary<string, IndexTableAndColumnsOfDataTable>();
                    var tablesToAlterToColumnsNumberDictionary = new Dictionary<string, IndexTableAndColumnsOfDataTable>();
                    var historyIndexTableToBuildList = new List<string>();
                    paramOfDeviceList = new Dictionary<ParameterOfUnit, CompositeQuantityEnum>();
                    Dictionary<StandardMeasurementParameter, ParameterOfUnit> harmonicsParameters = new Dictionary<StandardMeasurementParameter, ParameterOfUnit>();
                    foreach (MeasurementParameterBase param in paramList)
                    {
                        MeasurementParameterBase origParam = param;
                        TableNameAndColumnNameAndIndex tableAndColumnIndexMapping = null;
                        var currentHarmonicNumOfParameter = origParam.HarmonicNum;

                        // All harmonics of one parameter share one cached mapping, so the lookup
                        // key is a clone with HarmonicNum cleared, and the caller's object is not
                        // changed.
                        if (origParam.IsHarmonicParameter)
                        {
                            origParam = param.Clone() as MeasurementParameterBase;
                            origParam.HarmonicNum = null;
                        }

                        if (_historicalCache.TryGetValue(origParam, out tableAndColumnIndexMapping))
                        {
                            if (origParam.IsHarmonicParameter)
                            {
                                // The stored mapping carries no harmonic, so cloning it with the
                                // incoming harmonic number gives this entry its own copy; for
                                // example, harmonic 5 gets Clone(5). The .Value throws if the
                                // incoming parameter carried no harmonic number.
                                tableAndColumnIndexMapping = tableAndColumnIndexMapping.Clone((short)currentHarmonicNumOfParameter.Value);
                            }

                            tableNameAndColumnNameAndIndexList.Add(tableAndColumnIndexMapping);
                        }

                        // On a miss in the shared cache, try the slots already planned earlier in
                        // this pass, which catches duplicates and other harmonics of the same
                        // parameter within paramList. Each path adds one result entry, so the
                        // returned list lines up with paramList by position.
                        if (tableAndColumnIndexMapping == null)
                        {
                            MeasurementParameterBase fetchTempParam = origParam.Clone() as MeasurementParameterBase;
                            if (historicalTempCache.TryGetValue(fetchTempParam, out tableAndColumnIndexMapping))
                            {
                                if (fetchTempParam.IsHarmonicParameter)
                                {
                                    tableAndColumnIndexMapping = tableAndColumnIndexMapping.Clone((short)currentHarmonicNumOfParameter.Value);

                                    // The harmonic number is set only for the AddHarmonicParameter
                                    // call and cleared afterwards. fetchTempParam here is a
                                    // throwaway clone, which matters because AddHarmonicParameter
                                    // also rewrites its quantity and channel.
                                    if (createHarmonicParameter)
                                    {
                                        fetchTempParam.HarmonicNum = currentHarmonicNumOfParameter;
                                        this.AddHarmonicParameter(paramOfDeviceList, harmonicsParameters, fetchTempParam as StandardMeasurementParameter);
                                        fetchTempParam.HarmonicNum = null;
                                    }
                                }

                                tableNameAndColumnNameAndIndexList.Add(tableAndColumnIndexMapping);
                            }
                            else
                            {
                                // The working copy of the column counts is taken from the shared
                                // counts on the first new slot of a pass, so counts raised for
                                // earlier parameters in the same pass are kept.
                                if (tableNumberOfColumnsHistoricalTempCache == null || tableNumberOfColumnsHistoricalTempCache.Count == 0)
                                {
                                    tableNumberOfColumnsHistoricalTempCache = new Dictionary<string, int>(_tableNumberOfColumnsHistoricalCache);
                                }

                                // With the default Real request, harmonic parameters get a
                                // ByteArray column and all others Real. A ByteArray request gives
                                // ByteArray for every parameter, and any other request falls back
                                // to Real.
                                DBDataType columnType = DBDataType.Real;
                                if (DBType == DBDataType.Real)
                                {
                                    columnType = DBDataType.Real;
                                    if (fetchTempParam.IsHarmonicParameter)
                                    {
                                        columnType = DBDataType.ByteArray;
                                    }
                                }
                                else if (DBType == DBDataType.ByteArray)
                                {
                                    columnType = DBDataType.ByteArray;
                                }

                                // The ref arguments collect tables to create, existing tables to
                                // alter and new index tables; CreateAndAlterHistoricalTables
                                // applies all of them after the loop.
                                tableAndColumnIndexMapping = CreateHistoricalTableAndColumnMapping(fetchTempParam, columnType,
                                    ref tableNumberOfColumnsHistoricalTempCache, ref indexMappingTempCache,
                                    ref historyIndexTableToBuildList, ref tablesToBuildToColumnsNumberDictionary, ref tablesToAlterToColumnsNumberDictionary);

                                // The stored key keeps HarmonicNum cleared so that later harmonics
                                // of the same parameter hit this entry; the code below works on
                                // further clones rather than changing this key.
                                historicalTempCache.Add(fetchTempParam, tableAndColumnIndexMapping);

                                TableNameAndColumnNameAndIndex tableColInd = tableAndColumnIndexMapping;
                                if (fetchTempParam.IsHarmonicParameter)
                                {
                                    tableColInd = tableAndColumnIndexMapping.Clone((short)currentHarmonicNumOfParameter.Value);
                                }

                                tableNameAndColumnNameAndIndexList.Add(tableColInd);

                                // A custom parameter becomes a device entry keyed by its
                                // BuidCodeWithCalcBase code and carrying its serialized details.
                                // Assigning through the indexer lets a later equal entry overwrite
                                // an earlier one instead of throwing.
                                if (fetchTempParam is CustomMeasurementParameter)
                                {
                                    CustomMeasurementParameter customParam = fetchTempParam as CustomMeasurementParameter;
                                    string parameterStringDetails = PQZxmlWriter.WriteMeasurementsParameterDetails(customParam.Details, false);
                                    CompositeQuantityEnum firstQuantity = this.GetFirstQuantity(fetchTempParam.Quantity);
                                    // A zero result from GetFirstQuantity is stored as All.
                                    if (firstQuantity == 0)
                                    {
                                        firstQuantity = CompositeQuantityEnum.All;
                                    }
                                    ParameterOfUnit newParamForFENROBEXDevice = new ParameterOfUnit(fetchTempParam.BuidCodeWithCalcBase(), (byte)firstQuantity,
                                        fetchTempParam.SyncInterval.ToString(), customParam.Details.SupportInstantParam, FetchingMethodEnum.NONE,
                                        SupportFetchingMethodEnum.NONE, 0, 0, false, false, SupportChannelTypeEnum.STATION, parameterStringDetails);
                                    paramOfDeviceList[newParamForFENROBEXDevice] = firstQuantity;
                                }
                                else if (createHarmonicParameter)
                                {

                                    // Standard parameters are registered only when harmonic
                                    // grouping is on. The clone keeps the key just added to
                                    // historicalTempCache unmodified.
                                    StandardMeasurementParameter standardParam = fetchTempParam.Clone() as StandardMeasurementParameter;
                                    if (standardParam.IsHarmonicParameter)
                                    {
                                        standardParam.HarmonicNum = currentHarmonicNumOfParameter;
                                        AddHarmonicParameter(paramOfDeviceList, harmonicsParameters, standardParam);
                                    }
                                    else
                                    {
                                        // Keeps the code up to and including its last underscore,
                                        // then appends '#'. For "A_B_7", lastIndex is 3 and
                                        // Remove(4) leaves "A_B_", giving "A_B_#". With no
                                        // underscore, lastIndex is -1 and only "#" remains.
                                        string paramWithoutHarmonicStr = standardParam.BuildCodeStrWithoutQuantity();
                                        int lastIndex = paramWithoutHarmonicStr.LastIndexOf('_');
                                        paramWithoutHarmonicStr = paramWithoutHarmonicStr.Remove(paramWithoutHarmonicStr.Length - (paramWithoutHarmonicStr.Length - lastIndex - 1));
                                        paramWithoutHarmonicStr += "#";

                                        SupportChannelTypeEnum chanelType = this.GetChannelTypeFromGroup(standardParam.Group);
                                        CompositeQuantityEnum firstQuantity = this.GetFirstQuantity(fetchTempParam.Quantity);
                                        ParameterOfUnit newParamForFENROBEXDevice = null;
                                        newParamForFENROBEXDevice = new ParameterOfUnit(paramWithoutHarmonicStr, (byte)firstQuantity,
                                                fetchTempParam.SyncInterval.ToString(), SupportInstantParameterEnum.NONE, FetchingMethodEnum.NONE,
                                                SupportFetchingMethodEnum.NONE, 0, 0, false, false, chanelType, "");
                                        CompositeQuantityEnum outquantity;
                                        // An equal entry already collected (by ParameterOfUnit
                                        // equality) has its quantity widened with GetNewQuantity.
                                        // The indexer updates the stored value, and that value is
                                        // copied onto the key before insertion.
                                        if (paramOfDeviceList.TryGetValue(newParamForFENROBEXDevice, out outquantity))
                                        {
                                            CompositeQuantityEnum quantity = GetNewQuantity(fetchTempParam.Quantity, outquantity);
                                            newParamForFENROBEXDevice.Quantity = (byte)quantity;
                                            paramOfDeviceList[newParamForFENROBEXDevice] = quantity;
                                        }
                                        else
                                        {
                                            // On the first sighting, a zero starting quantity is
                                            // recorded as All; otherwise the starting composite
                                            // from GetFirstQuantity is kept.
                                            if (firstQuantity == 0)
                                            {
                                                newParamForFENROBEXDevice.Quantity = (byte)CompositeQuantityEnum.All;
                                                paramOfDeviceList[newParamForFENROBEXDevice] = CompositeQuantityEnum.All;
                                            }
                                            else
                                            {
                                                paramOfDeviceList.Add(newParamForFENROBEXDevice, firstQuantity);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Puts the harmonic number back on the working copy. Keys stored in
                        // historicalTempCache are separate clones and keep it cleared.
                        origParam.HarmonicNum = currentHarmonicNumOfParameter;
                    }

                    // Tables are touched only if this pass planned new slots. When every parameter
                    // was already cached, nothing is created and the loop ends.
                    try
                    {
                        if (historicalTempCache.Count > 0)
                        {
                            CreateAndAlterHistoricalTables(historicalTempCache, tablesToBuildToColumnsNumberDictionary, tablesToAlterToColumnsNumberDictionary, indexMappingTempCache, historyIndexTableToBuildList);
                        }

                        break;
                    }
                    catch (Exception ex)
                    {
                        // After the first failure the counter is 1 < 2, so the shared caches are
                        // rebuilt from storage and the whole pass repeats. A second failure
                        // reaches 2 <= 2 and is rethrown to the caller.
                        if (retryCount <= createHistoryCounter)
                        {
                            throw ex;
                        }

                        createHistoryCounter++;
                        _historicalCache = new Dictionary<MeasurementParameterBase, TableNameAndColumnNameAndIndex>();
                        _tableNumberOfColumnsHistoricalCache = new Dictionary<string, int>();
                        _indexMappingCache = new Dictionary<string, int>();

                        BuildHistoryDataCache();
                    }
                }

                // The merge runs only after table creation succeeded, so the shared caches gain
                // only slots whose tables were handled in this pass. Temporary keys were added
                // only for entries the shared caches lacked.
                foreach (var temp in historicalTempCache)
                {
                    _historicalCache.Add(temp.Key, temp.Value);
                }
                foreach (var temp in indexMappingTempCache)
                {
                    _indexMappingCache.Add(temp.Key, temp.Value);
                }

                // The working copy started as a copy of the shared counts and only grew, so it
                // replaces them wholesale.
                if (tableNumberOfColumnsHistoricalTempCache != null)
                {
                    _tableNumberOfColumnsHistoricalCache = tableNumberOfColumnsHistoricalTempCache;
                }
                // Each device entry takes its accumulated composite quantity from the dictionary
                // value, then InsertParameters stores the batch. This runs inside the lock, after
                // the tables exist.
                if (paramOfDeviceList.Count > 0)
                {
                    List<ParameterOfUnit> paramOfDeviceListTemp = new List<ParameterOfUnit>();
                    foreach (var item in paramOfDeviceList)
                    {
                        var param = item.Key;
                        param.Quantity = (byte)item.Value;
                        paramOfDeviceListTemp.Add(param);
                    }
                    this.InsertParameters(paramOfDeviceListTemp);
                }

            }
            finally
            {
                _mappingHistoricalLock.ExitWriteLock();
            }
            return tableNameAndColumnNameAndIndexList;
        }

        /// <summary>
        /// Folds one harmonic of a standard parameter into a single grouped device entry that
        /// covers a harmonic range. The argument is normalized in place (harmonic 1, channel 1 for
        /// channel parameters, quantity P) and used as the key in harmonicsParameters, so all
        /// harmonics, channels and quantities of one parameter meet in one entry; callers therefore
        /// pass a clone. The entry's name carries the range as "_min:max_", and its quantity
        /// accumulates through GetNewQuantity from the argument's original quantity.
        /// </summary>
        private void AddHarmonicParameter(Dictionary<ParameterOfUnit, CompositeQuantityEnum> paramOfDeviceList, Dictionary<StandardMeasurementParameter, ParameterOfUnit> harmonicsParameters, StandardMeasurementParameter standardParam)
        {
            QuantityEnum paramQuantity = standardParam.Quantity;
            string paramWithoutHarmonicStr = standardParam.BuildCodeStrWithoutQuantity();
            int lastIndex = paramWithoutHarmonicStr.LastIndexOf('_');
            paramWithoutHarmonicStr = paramWithoutHarmonicStr.Remove(paramWithoutHarmonicStr.Length - (paramWithoutHarmonicStr.Length - lastIndex - 1));
            paramWithoutHarmonicStr += "#";
            SupportChannelTypeEnum chanelType = this.GetChannelTypeFromGroup(standardParam.Group);

            ParameterOfUnit newParamForFENROBEXDevice = null;
            // Read before normalization; this throws if the argument carries no harmonic number.
            int harmonicNum = standardParam.HarmonicNum.Value;

            standardParam.HarmonicNum = 1;
            if (standardParam is ChannelMeasurementParameter)
            {
                (standardParam as ChannelMeasurementParameter).ChannelNumber = 1;
            }
            standardParam.Quantity = QuantityEnum.P;
            if (harmonicsParameters.TryGetValue(standardParam, out newParamForFENROBEXDevice))
            {
                // Widens the range and patches the name to match. An entry for 3:3 that receives
                // harmonic 7 becomes 3:7, and "_3:3_" in ParameterName is replaced by "_3:7_". A
                // harmonic already inside the range leaves the name unchanged.
                string oldQuantityNameAndHarmonic = "_" + (newParamForFENROBEXDevice.STDParam.MinimumHarmonicNum + ":" + newParamForFENROBEXDevice.STDParam.MaximumHarmonicNum) + "_";
                if (harmonicNum < newParamForFENROBEXDevice.STDParam.MinimumHarmonicNum)
                {
                    newParamForFENROBEXDevice.STDParam.MinimumHarmonicNum = harmonicNum;
                }
                if (harmonicNum > newParamForFENROBEXDevice.STDParam.MaximumHarmonicNum)
                {
                    newParamForFENROBEXDevice.STDParam.MaximumHarmonicNum = harmonicNum;
                }
                string newQuantityNameAndHarmonic = "_" + (newParamForFENROBEXDevice.STDParam.MinimumHarmonicNum + ":" + newParamForFENROBEXDevice.STDParam.MaximumHarmonicNum) + "_";
                newParamForFENROBEXDevice.ParameterName = newParamForFENROBEXDevice.ParameterName.Replace(oldQuantityNameAndHarmonic, newQuantityNameAndHarmonic);

                // Combines the argument's original quantity with the entry's current one (for
                // example, U onto UI gives UIP) and stores the result on both the entry and the
                // dictionary value.
                CompositeQuantityEnum quantity = this.GetNewQuantity(paramQuantity, (CompositeQuantityEnum)newParamForFENROBEXDevice.Quantity);
                newParamForFENROBEXDevice.Quantity = (byte)quantity;
                paramOfDeviceList[newParamForFENROBEXDevice] = quantity;
            }
            else
            {
                // For a new group, the range starts at this single harmonic and the name gets a
                // "MULTI_" prefix. Every "_h_" segment becomes "_h:h_" (harmonic 5 turns "_5_"
                // into "_5:5_"), so a later widening can find and replace that segment.
                CompositeQuantityEnum firstQuantity = this.GetFirstQuantity(paramQuantity);

                StandardMeasurementParameter newParamForStandard = standardParam.Clone() as StandardMeasurementParameter;
                newParamForStandard.MinimumHarmonicNum = harmonicNum;
                newParamForStandard.MaximumHarmonicNum = harmonicNum;

                paramWithoutHarmonicStr = "MULTI_" + paramWithoutHarmonicStr;
                paramWithoutHarmonicStr = paramWithoutHarmonicStr.Replace("_" + harmonicNum + "_", "_" + harmonicNum + ":" + harmonicNum + "_");

                newParamForFENROBEXDevice = new ParameterOfUnit(paramWithoutHarmonicStr, (byte)firstQuantity,
                        standardParam.SyncInterval.ToString(), SupportInstantParameterEnum.NONE, FetchingMethodEnum.NONE,
                        SupportFetchingMethodEnum.NONE, 0, 0, false, false, chanelType, "");

                newParamForFENROBEXDevice.STDParam = newParamForStandard;
                harmonicsParameters.Add(standardParam, newParamForFENROBEXDevice);
                // A zero starting quantity is stored as All on both the entry and the dictionary
                // value.
                if (firstQuantity == 0)
                {
                    newParamForFENROBEXDevice.Quantity = (byte)CompositeQuantityEnum.All;
                    firstQuantity = CompositeQuantityEnum.All;
                }

                paramOfDeviceList.Add(newParamForFENROBEXDevice, firstQuantity);
            }
        }

        /// <summary>
        /// Merges the quantity of one more parameter into the composite quantity already collected
        /// for a device entry, using a fixed table for each incoming quantity. Only U, I, P and V
        /// have rows; any other incoming quantity, and any composite not listed, gives All.
        /// Examples: U onto None gives UIV, P onto UI stays UI, V onto UI gives Binary, and V onto
        /// None stays None.
        /// </summary>
        private CompositeQuantityEnum GetNewQuantity(QuantityEnum paramQuantity, CompositeQuantityEnum aramDeviceQuamtity)
        {
            switch (paramQuantity)
            {
                case QuantityEnum.U:
                case QuantityEnum.I:
                    switch (aramDeviceQuamtity)
                    {
                        case CompositeQuantityEnum.None:
                            return CompositeQuantityEnum.UIV;
                        case CompositeQuantityEnum.UCV:
                        case CompositeQuantityEnum.UCR:
                            return CompositeQuantityEnum.UIR;
                        case CompositeQuantityEnum.UI:
                            return CompositeQuantityEnum.UIP;
                        case CompositeQuantityEnum.UIR:
                            return CompositeQuantityEnum.UIR;
                        case CompositeQuantityEnum.P:
                            return CompositeQuantityEnum.UIP;
                        case CompositeQuantityEnum.V:
                            return CompositeQuantityEnum.UIP;
                        case CompositeQuantityEnum.UIP:
                            return CompositeQuantityEnum.UIP;
                        case CompositeQuantityEnum.All:
                            return CompositeQuantityEnum.All;
                        case CompositeQuantityEnum.UIV:
                            return CompositeQuantityEnum.UIV;
                        case CompositeQuantityEnum.Binary:
                            return CompositeQuantityEnum.All;
                        default:
                            return CompositeQuantityEnum.All;
                    }
                    break;
                case QuantityEnum.P:
                    switch (aramDeviceQuamtity)
                    {
                        case CompositeQuantityEnum.None:
                            return CompositeQuantityEnum.Binary;
                        case CompositeQuantityEnum.UCV:
                        case CompositeQuantityEnum.UCR:
                            return CompositeQuantityEnum.UIP;
                        case CompositeQuantityEnum.UI:
                            return CompositeQuantityEnum.UI;
                        case CompositeQuantityEnum.UIR:
                            return CompositeQuantityEnum.UIP;
                        case CompositeQuantityEnum.P:
                            return CompositeQuantityEnum.UIP;
                        case CompositeQuantityEnum.V:
                            return CompositeQuantityEnum.UIP;
                        case CompositeQuantityEnum.UIP:
                            return CompositeQuantityEnum.UIP;
                        case CompositeQuantityEnum.All:
                            return CompositeQuantityEnum.All;
                        case CompositeQuantityEnum.UIV:
                            return CompositeQuantityEnum.All;
                        case CompositeQuantityEnum.Binary:
                            return CompositeQuantityEnum.Binary;
                        default:
                            return CompositeQuantityEnum.All;
                    }
                    break;
                case QuantityEnum.V:
                    switch (aramDeviceQuamtity)
                    {
                        case CompositeQuantityEnum.None:
                            return CompositeQuantityEnum.None;
                        case CompositeQuantityEnum.UCV:
                        case CompositeQuantityEnum.UCR:
                            return CompositeQuantityEnum.UIV;
                        case CompositeQuantityEnum.UI:
                            return CompositeQuantityEnum.Binary;
                        case CompositeQuantityEnum.UIR:
                            return CompositeQuantityEnum.UIV;
                        case CompositeQuantityEnum.P:
                        case CompositeQuantityEnum.V:
                            return CompositeQuantityEnum.All;
                        case CompositeQuantityEnum.UIP:
                            return CompositeQuantityEnum.All;
                        case CompositeQuantityEnum.All:
                            return CompositeQuantityEnum.All;
                        case CompositeQuantityEnum.UIV:
                            return CompositeQuantityEnum.All;
                        case CompositeQuantityEnum.Binary:
                            return CompositeQuantityEnum.Binary;
                        default:
                            return CompositeQuantityEnum.All;
                    }
                    break;
                default:
                    return CompositeQuantityEnum.All;
            }
        }

        private CompositeQuantityEnum GetFirstQuantity(QuantityEnum paramQuantity)
        {
            switch (paramQuantity)
            {
                case QuantityEnum.U:
                case QuantityEnum.I:
                    return CompositeQuantityEnum.UIR;
                case QuantityEnum.P:
                    return CompositeQuantityEnum.UI;
                case QuantityEnum.V:
                    return CompositeQuantityEnum.None;
                case QuantityEnum.NONE:
                    return CompositeQuantityEnum.Custom;
                default:
                    return CompositeQuantityEnum.All;
            }
        }

        /// <summary>
        /// Plans a slot for one parameter that has none. It finds the highest-numbered table for
        /// the parameter's group and interval, then takes the next column there while fewer than
        /// 100 are used, or else plans a new table. Nothing is written to storage: new tables are
        /// recorded in the build dictionary and existing ones in the alter dictionary, while column
        /// counts and index numbers go into the working copies passed by ref.
        /// </summary>
        protected TableNameAndColumnNameAndIndex CreateHistoricalTableAndColumnMapping(MeasurementParameterBase param, DBDataType dbDataType, ref Dictionary<string, int> tableNumberOfColumnsHistoricalTempCache, ref Dictionary<string, int> indexMappingTempCache,
           ref List<string> historyIndexTableToBuildList, ref Dictionary<string, IndexTableAndColumnsOfDataTable> tablesToBuildToColumnsNumberDictionary, ref Dictionary<string, IndexTableAndColumnsOfDataTable> tablesToAlterToColumnsNumberDictionary)
        {
            TableNameAndColumnNameAndIndex histTableNameAndColumnNameAndIndex = null;
            bool dataTableExist = true;
            try
            {
                int colIndex;
                string paramTableName, historyTableName, indexTableName;
                IndexTableAndColumnsOfDataTable tempIndexTableAndColumnsOfDataTable;
                string columnName;

                // historyTableName receives the sync-interval text, so the index mapping below is
                // keyed by interval and all groups with the same interval share one index number.
                // paramTableName is the latest existing table, or the _1 name when none exists.
                bool tableIndex = GetCurrentHistoryTableNameAndTimeInterval(param, tableNumberOfColumnsHistoricalTempCache, out historyTableName, out paramTableName);

                if (tableIndex)
                {
                    // Takes the index number from this pass's new assignments first, then from the
                    // shared cache; the indexer throws if neither holds the interval.
                    if (!indexMappingTempCache.TryGetValue(historyTableName, out colIndex))
                    {
                        colIndex = _indexMappingCache[historyTableName];
                    }

                    indexTableName = GetIndexTableName(colIndex);

                    // A table holds up to 100 columns. With 42 used, the count becomes 43 and the
                    // slot is "Col_43"; at 100 a new table is started.
                    if (tableNumberOfColumnsHistoricalTempCache[paramTableName] < 100)
                    {
                        int columnNumber = ++tableNumberOfColumnsHistoricalTempCache[paramTableName];
                        columnName = GetHistoryColumnName(columnNumber);

                        histTableNameAndColumnNameAndIndex = new TableNameAndColumnNameAndIndex(paramTableName, columnName, indexTableName, colIndex);

                        // A table being created in this pass gets the column added to its build
                        // definition. Otherwise the existing table is altered, and one alter entry
                        // per table gathers all of its new columns.
                        if (!tablesToBuildToColumnsNumberDictionary.TryGetValue(paramTableName, out tempIndexTableAndColumnsOfDataTable))
                        {
                            if (!tablesToAlterToColumnsNumberDictionary.TryGetValue(paramTableName, out tempIndexTableAndColumnsOfDataTable))
                            {
                                tempIndexTableAndColumnsOfDataTable = new IndexTableAndColumnsOfDataTable(indexTableName, columnName, dbDataType);
                                tablesToAlterToColumnsNumberDictionary.Add(paramTableName, tempIndexTableAndColumnsOfDataTable);
                            }
                            else
                            {
                                tablesToAlterToColumnsNumberDictionary[paramTableName].AddColumn(columnName, dbDataType);
                            }
                        }
                        else
                        {
                            tablesToBuildToColumnsNumberDictionary[paramTableName].AddColumn(columnName, dbDataType);
                        }
                    }
                    else
                    {
                        // For a full table, the table named by GetNextHistoryTableName takes
                        // Col_1. It is registered with count 1 in the working counts, which
                        // GetCurrentHistoryTableNameAndTimeInterval consults on the next call.
                        string newParamTable = GetNextHistoryTableName(paramTableName);
                        var columnNumber = 1;
                        columnName = GetHistoryColumnName(columnNumber);
                        histTableNameAndColumnNameAndIndex = new TableNameAndColumnNameAndIndex(newParamTable, columnName, indexTableName, colIndex);
                        tableNumberOfColumnsHistoricalTempCache.Add(newParamTable, columnNumber);
                        tempIndexTableAndColumnsOfDataTable = new IndexTableAndColumnsOfDataTable(indexTableName, columnName, dbDataType);
                        tablesToBuildToColumnsNumberDictionary.Add(newParamTable, tempIndexTableAndColumnsOfDataTable);
                    }
                }
                else
                {
                    // When no table exists yet, reuse the interval's index number if it is known;
                    // otherwise assign the next free number, counting both shared and new entries
                    // (3 shared plus 1 new gives 5). Only a freshly assigned number queues its
                    // index table for creation.
                    if (!_indexMappingCache.ContainsKey(historyTableName))
                    {
                        if (!indexMappingTempCache.ContainsKey(historyTableName))
                        {
                            colIndex = _indexMappingCache.Count() + indexMappingTempCache.Count();
                            colIndex++;
                            indexMappingTempCache.Add(historyTableName, colIndex);
                            dataTableExist = false;
                        }
                        else
                        {
                            colIndex = indexMappingTempCache[historyTableName];
                        }
                    }
                    else
                    {
                        colIndex = _indexMappingCache[historyTableName];
                    }

                    indexTableName = GetIndexTableName(colIndex);
                    if (!dataTableExist)
                    {
                        historyIndexTableToBuildList.Add(indexTableName);
                    }

                    // The first table of a group and interval starts at Col_1 with count 1.
                    // Because it is now in the working counts, the next parameter of the same
                    // group and interval takes the existing-table branch and gets Col_2.
                    columnName = GetHistoryColumnName(1);
                    tempIndexTableAndColumnsOfDataTable = new IndexTableAndColumnsOfDataTable(indexTableName, columnName, dbDataType);
                    tablesToBuildToColumnsNumberDictionary.Add(paramTableName, tempIndexTableAndColumnsOfDataTable);
                    histTableNameAndColumnNameAndIndex = new TableNameAndColumnNameAndIndex(paramTableName, columnName, indexTableName, colIndex);
                    tableNumberOfColumnsHistoricalTempCache.Add(paramTableName, 1);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return histTableNameAndColumnNameAndIndex;
        }

        #region Protected Methods

        #region History Methods

        /// <summary>
        /// Builds the shared caches once. A check outside the lock skips locking when they are
        /// already built, and a second check inside the lock makes two concurrent first callers
        /// build only once.
        /// </summary>
        protected void LoadHistoryCache()
        {
            if (!_buildHistoricalCacheFlag)
            {

                _mappingHistoricalLock.EnterWriteLock();
                try
                {
                    if (!_buildHistoricalCacheFlag)
                    {
                        _historicalCache = new Dictionary<MeasurementParameterBase, TableNameAndColumnNameAndIndex>();
                        _tableNumberOfColumnsHistoricalCache = new Dictionary<string, int>();
                        _indexMappingCache = new Dictionary<string, int>();
                        BuildHistoryDataCache();
                        _buildHistoricalCacheFlag = true;
                    }
                }
                finally
                {
                    _mappingHistoricalLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Reports whether any table exists for the parameter's base name by scanning suffixes _1,
        /// _2, ... in both the shared and the working column counts until the first free one. With
        /// _1 and _2 known, _3 is free, fileNumber ends at 4, and the result is _2 with true; with
        /// _1 unknown, fileNumber ends at 2 and the result is _1 with false. The scan stops at the
        /// first gap in the numbering. The first out value is the sync-interval text.
        /// </summary>
        protected bool GetCurrentHistoryTableNameAndTimeInterval(MeasurementParameterBase param,
            Dictionary<string, int> tableNumberOfColumnsHistoricalTempCache, out string timeInterval, out string tableName)
        {
            timeInterval = param.SyncInterval.ToString();
            string parameterFileName = GetHistoryTableBaseName(param, timeInterval);
            string newIndexTableName = string.Empty;
            bool alreadyExist = true;
            int fileNumber = 1;
            do
            {
                newIndexTableName = parameterFileName + "_" + fileNumber.ToString();
                fileNumber++;

            }
            while (_tableNumberOfColumnsHistoricalCache.ContainsKey(newIndexTableName) || tableNumberOfColumnsHistoricalTempCache.ContainsKey(newIndexTableName));

            if (fileNumber == 2)
            {
                fileNumber--;
                alreadyExist = false;
            }
            else
            {
                fileNumber = fileNumber - 2;
            }

            tableName = parameterFileName + "_" + fileNumber.ToString();
            return alreadyExist;
        }

        /// <summary>
        /// Joins the group name and interval with an underscore, then removes every dot from the
        /// whole string, so an interval text of "0.5" contributes "05".
        /// </summary>
        protected string GetHistoryTableBaseName(MeasurementParameterBase param, string timeInterval)
        {
            return (param.GetGroupName() + "_" + timeInterval).Replace(".", "");
        }

        /// <summary>
        /// Columns are numbered from 1; for example, 3 gives "Col_3".
        /// </summary>
        protected string GetHistoryColumnName(int columnNumber)
        {
            return "Col_" + columnNumber.ToString();
        }
        #endregion

        #endregion
    }
}
