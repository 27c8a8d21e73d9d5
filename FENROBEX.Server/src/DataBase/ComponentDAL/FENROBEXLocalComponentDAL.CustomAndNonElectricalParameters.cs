/*
 * Turns rows read from a DbDataReader into measurement parameter objects and groups them into the
 * collections the data fetcher and history queries use. Each Build method reads its reader to the
 * end. It expands a row's keyword template once per supported channel and once per '_'-separated
 * quantity token, and adds the results to maps keyed by fetch info, by group and calculation base,
 * or by support-instant type. The custom-parameter builders instead serialize their results to an
 * XML string through PQZxmlWriter. The remaining helpers group table and column descriptors per
 * table, build column lists from the per-table column-count cache, rewrite harmonic ranges and
 * dispatch group keyword lookups.
 */
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.PQZxml;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using StandardParameter = FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        /// <summary>
        /// Builds the specific channel parameters and requests for fetching.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="channels">The channels.</param>
        /// <param name="fetchingCycleToMeasurementsSet">The fetching cycle to measurements set.</param>
        /// <param name="supportInstantToMsrPrmSetMap">The support instant type to measurement parameters set map.</param>
        /// <param name="parametersGroupBaseForFilterMap">The parameters group base for filter map.</param>
        protected void BuildChannelParametersWithoutElectricalParametersFetching(DbDataReader reader, Dictionary<uint, ChannelTypeEnum> channels, ref Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> fetchingCycleToMeasurementsSet, ref Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> supportInstantToMsrPrmSetMap, ref Dictionary<FetchParametersInfo, Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>> parametersGroupBaseForFilterMap)
        {
            // These two are declared outside the row loop and are only written through the out
            // arguments at the interval branch. calcBase is what the shared SyncInterval is
            // derived from.
            string groupName = null;
            CalculationBase calcBase = default(CalculationBase);
            while (reader.Read())
            {
                string measuremnts = reader.GetString(0);
                byte compositeQuantity = reader.GetByte(1);
                string syncInterval = reader.GetString(2);
                SupportChannelTypeEnum supportChannelType = (SupportChannelTypeEnum)reader.GetByte(3);
                byte supportInstantParmEnumByte = reader.GetByte(4);
                var fetchInterval = reader.GetFloat(5);
                HashSet<MeasurementParameterBase> measurementSet = null;
                SupportInstantParameterEnum supportInstantType = (SupportInstantParameterEnum)supportInstantParmEnumByte;
                CompositeQuantityEnum localCompositeQuantity = (CompositeQuantityEnum)compositeQuantity;
                // The instant family never produces the sample quantity. The interval family
                // produces only the sample quantity, so a composite that includes both is handled
                // from both sides depending on the row's type.
                if(supportInstantType == SupportInstantParameterEnum.Instant || supportInstantType == SupportInstantParameterEnum.InstantCustom)
                {
                    // The result is treated as an underscore-joined list of quantity names. A null
                    // or empty result means the composite holds only the sample quantity, and the
                    // row contributes nothing in this branch.
                    string quantitiesWithoutSample = GetAllQuantitiesExceptSample(localCompositeQuantity);

                    if (!String.IsNullOrEmpty(quantitiesWithoutSample))
                    {
                        // Rows whose sync interval and fetch interval produce an equal key share
                        // one measurement set. That is how parameters with the same fetching cycle
                        // are batched together.
                        FetchParametersInfo fetchParameterInfoKey = GetFetchingInfo(syncInterval, fetchInterval);

                        //Create new list of Measurements
                        if (!fetchingCycleToMeasurementsSet.TryGetValue(fetchParameterInfoKey, out measurementSet))
                        {
                            measurementSet = new HashSet<MeasurementParameterBase>();
                            fetchingCycleToMeasurementsSet[fetchParameterInfoKey] = measurementSet;
                        }

                        // The generated string holds a '#' placeholder for the channel number.
                        // Replace substitutes every occurrence, so for channel key 3 each '#'
                        // becomes "3".
                        string measurementBaseStr = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(measuremnts, syncInterval);
                        // No RemoveEmptyEntries here, so a leading, trailing or doubled underscore
                        // yields an empty token. That token fails to parse below.
                        string[] quantitiesExceptSample = quantitiesWithoutSample.Split(new char[] { '_' });

                        // Collects this row's parameters across all channels so the filter map and
                        // sync map receive exactly the parameters this row produced.
                        List<MeasurementParameterBase> paramsList = new List<MeasurementParameterBase>();
                        foreach (KeyValuePair<uint, ChannelTypeEnum> channel in channels)
                        {
                            string measurementStr = measurementBaseStr.Replace("#", channel.Key.ToString());
                            // Channels whose type the row's support channel type does not accept
                            // are skipped entirely, both for this row and for every quantity.
                            if (SupportChannelTypeUtil.IsChannelSupportType(supportChannelType, channel.Value))
                            {
                                foreach (string quantityStr in quantitiesExceptSample)
                                {
                                    QuantityEnum quantityEnum;
                                    // The TryParse result is ignored. A token that is not a
                                    // QuantityEnum name leaves quantityEnum at its default value,
                                    // and generation proceeds with that value.
                                    Enum.TryParse(quantityStr, out quantityEnum);

                                    List<MeasurementParameterBase> measurements = MeasurementParameterFactory.GenerateNewMesurmentParameter(measurementStr, quantityEnum);

                                    foreach (MeasurementParameterBase parameter in measurements)
                                    {
                                        paramsList.Add(parameter);
                                        // Every generated parameter, standard or not, is added to
                                        // the set.
                                        measurementSet.Add(parameter);
                                    }
                                }
                            }
                        }

                        // A null filter map means the caller does not need filtering, and this
                        // step is skipped without error.
                        if (parametersGroupBaseForFilterMap != null)
                        {
                            AddPrmToFilterMap(parametersGroupBaseForFilterMap, fetchParameterInfoKey, paramsList);
                        }

                        // Only parameters whose fetch key was classified as SyncInScadaOnly are
                        // copied into the sync utility map. Other sync cases leave that map
                        // untouched.
                        if (fetchParameterInfoKey.SyncCase == SyncCasesEnum.SyncInScadaOnly)
                        {
                            AddPrmsForSyncUtil(supportInstantToMsrPrmSetMap, paramsList);
                        }
                    }
                }
                else if(supportInstantType == SupportInstantParameterEnum.Interval || supportInstantType == SupportInstantParameterEnum.InstantAndInterval || supportInstantType == SupportInstantParameterEnum.IntervalCustom)
                {
                    // Interval-type rows whose composite has no sample quantity are dropped. The
                    // non-sample quantities of such rows are only produced for the sync map,
                    // through the overload called further down.
                    if (IsSampleQuantity(localCompositeQuantity))
                    {
                        QuantityEnum quantityEnum;
                        // SAMPLE_QUATNTITY is parsed into the enum, so the generated parameters
                        // below all carry the sample quantity regardless of the composite's other
                        // tokens.
                        Enum.TryParse(SAMPLE_QUATNTITY, out quantityEnum);
                        List<MeasurementParameterBase> paramsList = new List<MeasurementParameterBase>();
                        //Create new list of Measurements
                        FetchParametersInfo fetchParameterInfoKey = GetFetchingInfo(syncInterval, fetchInterval);
                        if (!fetchingCycleToMeasurementsSet.TryGetValue(fetchParameterInfoKey, out measurementSet))
                        {
                            measurementSet = new HashSet<MeasurementParameterBase>();
                            fetchingCycleToMeasurementsSet[fetchParameterInfoKey] = measurementSet;
                        }

                        // The sync interval is computed once, from the first supported channel's
                        // keyword, and the same SyncInterval instance is assigned to every
                        // parameter of the row. It is derived from the calculation base, not from
                        // the row's sync interval string.
                        SyncInterval syncIntervalObj = null;
                        string measurementBaseStr = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(measuremnts, syncInterval);
                        foreach (KeyValuePair<uint, ChannelTypeEnum> channel in channels)
                        {
                            if (SupportChannelTypeUtil.IsChannelSupportType(supportChannelType, channel.Value))
                            {
                                string measurements = measurementBaseStr.Replace("#", channel.Key.ToString());

                                if (syncIntervalObj == null)
                                {
                                    // groupName and calcBase are overwritten here for each row
                                    // that reaches this branch. The values are not reset between
                                    // rows.
                                    MeasurementParameterFactory.GetGroupAndCalculationBaseFromParameter(measurements, out groupName, out calcBase);
                                    syncIntervalObj = GetEqualSyncAndCalcBase.GetSync(calcBase);
                                }

                                foreach (MeasurementParameterBase parameter in MeasurementParameterFactory.GenerateNewMesurmentParameter(measurements, quantityEnum))
                                {
                                    parameter.SyncInterval = syncIntervalObj;
                                    paramsList.Add(parameter);
                                    measurementSet.Add(parameter);
                                }
                            }
                        }

                        if (parametersGroupBaseForFilterMap != null)
                        {
                            AddPrmToFilterMap(parametersGroupBaseForFilterMap, fetchParameterInfoKey, paramsList);
                        }

                        // Passing the composite and the sync string lets the helper create one
                        // clone per non-sample quantity with the row's own interval. The
                        // parameters in measurementSet keep the calculation-base sync.
                        if (fetchParameterInfoKey.SyncCase == SyncCasesEnum.SyncInScadaOnly)
                        {
                            //add all to one set, without duplicate elements by compare operator
                            AddPrmsForSyncUtil(supportInstantToMsrPrmSetMap, paramsList, localCompositeQuantity, syncInterval);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Each parameter is cloned, so the object stored in the sync map is separate from the one
        /// already placed in the fetch set. The map must already contain the Instant key, or the
        /// indexer throws KeyNotFoundException. Duplicates are collapsed by the HashSet's equality.
        /// </summary>
        private void AddPrmsForSyncUtil(Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> supportInstantToMsrPrmSetMap, List<MeasurementParameterBase> parametersList)
        {
            foreach (var p in parametersList)
            {
                MeasurementParameterBase mp = p.Clone() as MeasurementParameterBase;
                supportInstantToMsrPrmSetMap[SupportInstantParameterEnum.Instant].Add(mp);
            }
        }

        /// <summary>
        /// Same as the two-argument overload, except each clone's quantity is forced to Q1SEC
        /// before it is added under the Instant key.
        /// </summary>
        private void AddPrmsForSyncUtilEnergy(Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> supportInstantToMsrPrmSetMap, List<MeasurementParameterBase> parametersList)
        {
            foreach (var p in parametersList)
            {
                MeasurementParameterBase mp = p.Clone() as MeasurementParameterBase;
                mp.Quantity = QuantityEnum.Q1SEC;
                supportInstantToMsrPrmSetMap[SupportInstantParameterEnum.Instant].Add(mp);
            }
        }

        /// <summary>
        /// Expands each sample parameter into clones for the non-sample quantities and adds them
        /// under the Interval key, which must already exist. For example, 2 parameters and a
        /// composite with 3 non-sample tokens give 6 clones, fewer if the set already considers
        /// some equal.
        /// </summary>
        private void AddPrmsForSyncUtil(Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> supportInstantToMsrPrmSetMap, List<MeasurementParameterBase> parametersList, CompositeQuantityEnum compositeQuantityType, string interval)
        {
            IntervalSynchronized syncInterval;
            // If the string is not an IntervalSynchronized name, the enum keeps its default value.
            // One SyncInterval built from it is shared by every clone this call creates.
            Enum.TryParse(interval, out syncInterval);
            SyncInterval sync = new SyncInterval(syncInterval);

            QuantityEnum quantityEnum;

            string quantities = GetAllQuantitiesExceptSample(compositeQuantityType);

            // If only the sample quantity is present, splitting gives no tokens and no clone is
            // added.
            string[] quantitiesExceptSample = quantities.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);

            foreach(MeasurementParameterBase param in parametersList)
            {
                foreach(string quantityStr in quantitiesExceptSample)
                {
                    MeasurementParameterBase mp = param.Clone() as MeasurementParameterBase;
                    // The parse result is ignored, so an unknown token becomes the default
                    // QuantityEnum value on the clone.
                    Enum.TryParse(quantityStr, out quantityEnum);
                    mp.Quantity = quantityEnum;
                    mp.SyncInterval = sync;
                    supportInstantToMsrPrmSetMap[SupportInstantParameterEnum.Interval].Add(mp);
                }
            }
        }

        /// <summary>
        /// Builds the channel parameters.
        /// </summary>
        /// <param name="reader">The reader.</param>
        protected void BuildChannelParametersWithoutElectricalParameters(DbDataReader reader, Dictionary<uint, ChannelTypeEnum> channels, ref Dictionary<Group, Dictionary<CalculationBase, List<StandardParameter.StandardMeasurementParameter>>> parametersGroupBaseMap)
        {
            while (reader.Read())
            {
                string measuremnts = reader.GetString(0);
                byte compositeQuantity = reader.GetByte(1);
                string syncInterval = reader.GetString(2);
                string measurementStr = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(measuremnts, syncInterval);

                // The composite's enum name is split on '_'. A byte with no named member gives its
                // numeric text as a single token, which then fails to parse as a quantity.
                string[] quantities = ((CompositeQuantityEnum)compositeQuantity).ToString().Split(new char[] { '_' });
                SupportChannelTypeEnum supportChannelType = (SupportChannelTypeEnum)reader.GetByte(3);

                foreach (KeyValuePair<uint, ChannelTypeEnum> channel in channels)
                {
                    string measurement = measurementStr.Replace("#", channel.Key.ToString());

                    if (SupportChannelTypeUtil.IsChannelSupportType(supportChannelType, channel.Value))
                    {
                        foreach (string quantity in quantities)
                        {
                            QuantityEnum quantityEnum;
                            Enum.TryParse(quantity, out quantityEnum);
                            List<MeasurementParameterBase> measurements = MeasurementParameterFactory.GenerateNewMesurmentParameter(measurement, quantityEnum);

                            foreach (MeasurementParameterBase parameter in measurements)
                            {
                                // The factory's results must be StandardMeasurementParameter
                                // instances here. The as cast yields null for any other type, and
                                // the Group access below would then throw.
                                StandardParameter.StandardMeasurementParameter parameterRef = parameter as StandardParameter.StandardMeasurementParameter;
                                Dictionary<CalculationBase, List<StandardParameter.StandardMeasurementParameter>> dict;
                                List<StandardParameter.StandardMeasurementParameter> list;
                                // A new group needs both a new inner dictionary and a new list,
                                // created together. An existing group may still lack the
                                // calculation base, handled in the else branch.
                                if (!parametersGroupBaseMap.TryGetValue(parameterRef.Group, out dict))
                                {
                                    dict = new Dictionary<CalculationBase, List<StandardParameter.StandardMeasurementParameter>>();
                                    list = new List<StandardParameter.StandardMeasurementParameter>();
                                    dict.Add(parameterRef.CalcultionBase, list);
                                    list.Add(parameterRef);
                                    parametersGroupBaseMap.Add(parameterRef.Group, dict);
                                }
                                else
                                {
                                    if (!dict.TryGetValue(parameterRef.CalcultionBase, out list))
                                    {
                                        list = new List<StandardParameter.StandardMeasurementParameter>();
                                        dict.Add(parameterRef.CalcultionBase, list);
                                    }
                                    list.Add(parameterRef);
                                }
                            }
                        }


                    }
                }
            }
        }

        /// <summary>
        /// Builds the channel parameters.
        /// </summary>
        /// <param name="reader">The database reader.</param>
        /// <param name="channels">The channels.</param>
        protected void BuildChannelParametersWithoutElectricalParameters(DbDataReader reader, Dictionary<uint, ChannelTypeEnum> channels, ref HashSet<StandardParameter.StandardMeasurementParameter> parameters)
        {
            while (reader.Read())
            {
                string measuremnts = reader.GetString(0);
                byte compositeQuantity = reader.GetByte(1);
                string syncInterval = reader.GetString(2);
                string measurementStr = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(measuremnts, syncInterval);

                string[] quantities = ((CompositeQuantityEnum)compositeQuantity).ToString().Split(new char[] { '_' });
                SupportChannelTypeEnum supportChannelType = (SupportChannelTypeEnum)reader.GetByte(3);

                foreach (KeyValuePair<uint, ChannelTypeEnum> channel in channels)
                {
                    string measurement = measurementStr.Replace("#", channel.Key.ToString());

                    if (SupportChannelTypeUtil.IsChannelSupportType(supportChannelType, channel.Value))
                    {
                        foreach (string quantity in quantities)
                        {
                            QuantityEnum quantityEnum;
                            Enum.TryParse(quantity, out quantityEnum);
                            foreach (MeasurementParameterBase parameter in MeasurementParameterFactory.GenerateNewMesurmentParameter(measurement, quantityEnum))
                            {
                                parameters.Add(parameter as StandardParameter.StandardMeasurementParameter);
                            }


                        }
                    }
                }
            }
        }

        /// <summary>
        /// Columns: 0 keyword, 1 composite quantity byte, 2 FENROBEXType byte, 3 XML metadata
        /// string. Each row yields one custom parameter per quantity token, sample included. All
        /// parameters of a row share the same parsed details object. The collected list is returned
        /// as one XML string. An empty reader gives whatever the writer produces for an empty list.
        /// </summary>
        protected string BuildCustomParameters(DbDataReader reader)
        {
            List<CustomMeasurementParameter> customParams = new List<CustomMeasurementParameter>();
            while (reader.Read())
            {
                string measuremnts = reader.GetString(0);
                byte quantityByte = reader.GetByte(1);
                FENROBEXType fenrobexType = (FENROBEXType)reader.GetByte(2);
                string stringMetaData = reader.GetString(3);
                MeasurmentsParameterDetails meta = PQZxmlReader.ReadMeasurementParameterDetails(stringMetaData);
                CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)quantityByte;
                string[] quantities = compositeQuantity.ToString().Split(new char[] { '_' });

                foreach (string quantit in quantities)
                {
                    // The keyword and token are joined with '_'. For keyword "K" and the sample
                    // token this builds "K_QSAMPLE", which is passed whole to the factory without
                    // further splitting.
                    MeasurementParameterBase mp = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(measuremnts + "_" + quantit, fenrobexType, null, true);
                    mp.Details = meta;
                    customParams.Add(mp as CustomMeasurementParameter);
                }
            }

            return PQZxmlWriter.WriteCustomMeasurmentsParameters(customParams, false);
        }

        /// <summary>
        /// Reads the same four columns as BuildCustomParameters. Only the QSAMPLE token of each
        /// composite becomes a parameter, so a row whose composite lacks the sample token
        /// contributes nothing to the XML.
        /// </summary>
        protected string BuildInstantCustomParameters(DbDataReader reader)
        {
            List<CustomMeasurementParameter> customParams = new List<CustomMeasurementParameter>();
            while (reader.Read())
            {
                string measuremnts = reader.GetString(0);
                byte quantityByte = reader.GetByte(1);
                FENROBEXType fenrobexType = (FENROBEXType)reader.GetByte(2);
                string stringMetaData = reader.GetString(3);
                MeasurmentsParameterDetails meta = PQZxmlReader.ReadMeasurementParameterDetails(stringMetaData);
                CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)quantityByte;
                string[] quantities = compositeQuantity.ToString().Split(new char[] { '_' });

                foreach (string quantit in quantities)
                {
                    string currentKeywordWithQuantity = $"{measuremnts}_{quantit}";
                    if (quantit == CompositeQuantityEnum.QSAMPLE.ToString())
                    {
                        MeasurementParameterBase mp = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(currentKeywordWithQuantity, fenrobexType, null, true);
                        mp.Details = meta;
                        customParams.Add(mp as CustomMeasurementParameter);
                    }
                }
            }

            return PQZxmlWriter.WriteCustomMeasurmentsParameters(customParams, false);
        }

        /// <summary>
        /// Columns: 0 keyword, 1 composite byte, 2 FENROBEXType byte, 3 metadata XML, 4 support
        /// instant type byte, 5 sync interval string, 6 fetch interval float. Only Interval rows
        /// with a sample quantity add parameters to the maps. Rows of other types are read and
        /// parsed, and then the loop moves on.
        /// </summary>
        protected void BuildInstantCustomParameters(DbDataReader reader, float defaultFetchConfig,
            float defaultSyncConfig,
            ref Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> fetchPeriodToMsrPrmSetMap,
            ref Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill)
        {
            HashSet<CustomMeasurementParameter> customParamsList = new HashSet<CustomMeasurementParameter>();
            while (reader.Read())
            {
                string measuremnts = reader.GetString(0);
                byte quantityByte = reader.GetByte(1);
                FENROBEXType fenrobexType = (FENROBEXType)reader.GetByte(2);
                string stringMetaData = reader.GetString(3);
                SupportInstantParameterEnum supportInstantType = (SupportInstantParameterEnum)reader.GetByte(4);
                string syncInterval = reader.GetString(5);
                var fetchInterval = reader.GetFloat(6);
                // Metadata is parsed for every row before the type checks, so malformed metadata
                // affects rows that end up adding nothing.
                MeasurmentsParameterDetails meta = PQZxmlReader.ReadMeasurementParameterDetails(stringMetaData);
                CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)quantityByte;
                string[] quantities = compositeQuantity.ToString().Split(new char[] { '_' });

                if (supportInstantType == SupportInstantParameterEnum.Instant)
                {
                    string quantitiesWithoutSample = GetAllQuantities(compositeQuantity);

                    if (String.IsNullOrEmpty(quantitiesWithoutSample))
                    {
                       // An Instant row ends its iteration here when it has no quantities. When it
                       // has some, nothing further is done for it either, since the remaining code
                       // is in the Interval branch.
                       continue;
                    }
                }
                else if (supportInstantType == SupportInstantParameterEnum.Interval)
                {
                    if (IsSampleQuantity(compositeQuantity))
                    {
                        SyncInterval syncIntObj = new SyncInterval(syncInterval);
                        // The fetch key and sync case come from FindSyncCase. It weighs the row's
                        // sync and fetch intervals against the default sync and fetch
                        // configuration passed in by the caller.
                        FetchParametersInfo fetchParamInfo = FindSyncCase(syncIntObj, fetchInterval, defaultSyncConfig, defaultFetchConfig, false, false);

                        HashSet<MeasurementParameterBase> measurementSet = null;

                        //Create new list of Measurements
                        if (!fetchPeriodToMsrPrmSetMap.TryGetValue(fetchParamInfo, out measurementSet))
                        {
                            measurementSet = new HashSet<MeasurementParameterBase>();
                            fetchPeriodToMsrPrmSetMap[fetchParamInfo] = measurementSet;
                        }

                        // Only the sample form of the keyword goes into the fetch set. Its sync
                        // interval is then replaced by the one matching its calculation base.
                        string currentKeywordWithQuantity = $"{measuremnts}_{CompositeQuantityEnum.QSAMPLE.ToString()}";
                        MeasurementParameterBase currentInterval = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(currentKeywordWithQuantity, fenrobexType, null, true);
                        currentInterval.Details = meta;
                        SyncInterval currentSyncInterval = GetEqualSyncAndCalcBase.GetSync(currentInterval.CalcultionBase);
                        currentInterval.SyncInterval = currentSyncInterval;
                        measurementSet.Add(currentInterval);

                        // In the SCADA-only case the non-sample quantities are also registered for
                        // initial synchronization. These use the row's own interval string rather
                        // than the calculation-base sync.
                        if (fetchParamInfo.SyncCase == SyncCasesEnum.SyncInScadaOnly)
                        {
                            // For a sample-only composite this split gives no tokens, so no
                            // parameter is built.
                            foreach (string quantit in GetAllQuantitiesExceptSample(compositeQuantity).Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                currentKeywordWithQuantity = $"{measuremnts}_{quantit}";
                                currentInterval = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(currentKeywordWithQuantity, fenrobexType, null, true);
                                currentInterval.Details = meta;
                                currentInterval.SyncInterval = new SyncInterval(syncInterval);
                                // Each non-sample parameter is handed over with the default sync
                                // configuration and the row's sync enum, and
                                // UpdateInitSyncCollectionSampleCase decides where it goes in the
                                // init sync map.
                                UpdateInitSyncCollectionSampleCase(
                                    defaultSyncConfig, 
                                    msrPrmSetForInitSyncUtill, 
                                    syncIntObj.SyncIntervalEnum, 
                                    currentInterval);
                            }
                        }
                    }
                    

                }
            }
        }

        /// <summary>
        /// For each auto-calculated keyword that does not contain "_PLT_", the code checks
        /// stdParameters for the same keyword with "_B2HOUR_" rewritten to "_B10MIN_". If that form
        /// is absent, the auto-calc keyword is removed from stdParameters. For example,
        /// "X_B2HOUR_Y" survives only if "X_B10MIN_Y" is present. Keywords without "_B2HOUR_" are
        /// checked against themselves. autoCalcParameters itself is not modified.
        /// </summary>
        protected void RemoveAutoCalcParametersIfBaseParametersDontExists(ref HashSet<string> stdParameters, ref HashSet<string> autoCalcParameters)
        {
            foreach (string autoCalcParam in autoCalcParameters)
            {
                if (!autoCalcParam.Contains("_PLT_"))
                {
                    // Check if it's include THD, 2HOUR that effect the interval to 10 minutes
                    string fundenmentalCheckExistenceParam = autoCalcParam.Replace("_B2HOUR_", "_B10MIN_");
                    if (!stdParameters.Contains(fundenmentalCheckExistenceParam))
                        stdParameters.Remove(autoCalcParam);
                }
            }

        }

        /// <summary>
        /// Groups column names by table name. The index table name is taken from the first entry
        /// seen for each table. Later entries for the same table only append their column, so
        /// differing index names on them are ignored.
        /// </summary>
        protected Dictionary<string, HistoryRegularDataColumnsAndIndexTable> GetTableNameToColumnsMap(List<TableNameAndColumnNameAndIndex> tablesNameAndColumnNameList)
        {
            Dictionary<string, HistoryRegularDataColumnsAndIndexTable> tablesToColumnsAndIndexMap = new Dictionary<string, HistoryRegularDataColumnsAndIndexTable>();
            foreach (var elementTableAndColumn in tablesNameAndColumnNameList)
            {
                HistoryRegularDataColumnsAndIndexTable columnsAndIndexTable = null;
                if (tablesToColumnsAndIndexMap.TryGetValue(elementTableAndColumn.TableNameAndColumnName.TableName, out columnsAndIndexTable))
                {
                    string column = elementTableAndColumn.TableNameAndColumnName.ColumnName;
                    columnsAndIndexTable.AddColumn(column);
                }
                else
                {
                    string columnName = elementTableAndColumn.TableNameAndColumnName.ColumnName;
                    string tableName = elementTableAndColumn.TableNameAndColumnName.TableName;
                    columnsAndIndexTable = new HistoryRegularDataColumnsAndIndexTable(elementTableAndColumn.HistoricalIndexTableName);
                    columnsAndIndexTable.AddColumn(columnName);
                    tablesToColumnsAndIndexMap.Add(tableName, columnsAndIndexTable);
                }
            }

            return tablesToColumnsAndIndexMap;
        }

        /// <summary>
        /// Same grouping as GetTableNameToColumnsMap, but each entry adds a column together with
        /// its harmonic number. A null HarmonicNum is stored as 0.
        /// </summary>
        protected Dictionary<string, HistoryHarmonicDataColumnsAndIndexTable> GetTableNameToColumnAndHarmonicMap(List<TableNameAndColumnNameAndIndex> tablesNameAndColumnNameList)
        {
            Dictionary<string, HistoryHarmonicDataColumnsAndIndexTable> tablesToColumnsAndIndexMap = new Dictionary<string, HistoryHarmonicDataColumnsAndIndexTable>();
            foreach (var elementTableAndColumn in tablesNameAndColumnNameList)
            {
                HistoryHarmonicDataColumnsAndIndexTable columnsAndIndexTable = null;
                string tableName = elementTableAndColumn.TableNameAndColumnName.TableName;
                if (!tablesToColumnsAndIndexMap.TryGetValue(tableName, out columnsAndIndexTable))
                {
                    columnsAndIndexTable = new HistoryHarmonicDataColumnsAndIndexTable(elementTableAndColumn.HistoricalIndexTableName);
                    tablesToColumnsAndIndexMap.Add(tableName, columnsAndIndexTable);
                }
                string columnName = elementTableAndColumn.TableNameAndColumnName.ColumnName;
                short harmonicNumber = elementTableAndColumn.HarmonicNum.GetValueOrDefault();
                columnsAndIndexTable.AddHarmonic(columnName, harmonicNumber);

            }

            return tablesToColumnsAndIndexMap;
        }

        /// <summary>
        /// Like GetTableNameToColumnsMap, but keeps the whole entries per table instead of just
        /// column names. The entry list is created only when a table is first seen. As in that
        /// method, the first entry decides the index table name.
        /// </summary>
        protected Dictionary<string, HistoryRegularDataColumnsAndIndexTable> GetTableNameToPrmMap(List<TableNameAndColumnNameAndIndex> tablesNameAndColumnNameList)
        {
            Dictionary<string, HistoryRegularDataColumnsAndIndexTable> tablesToColumnsAndIndexMap = new Dictionary<string, HistoryRegularDataColumnsAndIndexTable>();
            foreach (var elementTableAndColumn in tablesNameAndColumnNameList)
            {
                HistoryRegularDataColumnsAndIndexTable columnsAndIndexTable = null;
                if (tablesToColumnsAndIndexMap.TryGetValue(elementTableAndColumn.TableNameAndColumnName.TableName, out columnsAndIndexTable))
                {
                    columnsAndIndexTable.tableNameAndColumnNameAndIndexList.Add(elementTableAndColumn);
                }
                else
                {
                    string columnName = elementTableAndColumn.TableNameAndColumnName.ColumnName;
                    string tableName = elementTableAndColumn.TableNameAndColumnName.TableName;
                    columnsAndIndexTable = new HistoryRegularDataColumnsAndIndexTable(elementTableAndColumn.HistoricalIndexTableName);
                    columnsAndIndexTable.tableNameAndColumnNameAndIndexList = new List<TableNameAndColumnNameAndIndex>();
                    columnsAndIndexTable.tableNameAndColumnNameAndIndexList.Add(elementTableAndColumn);
                    tablesToColumnsAndIndexMap.Add(tableName, columnsAndIndexTable);
                }
            }

            return tablesToColumnsAndIndexMap;
        }

        /// <summary>
        /// Builds a comma-separated list of the first N history column names for a table, where N
        /// comes from _tableNumberOfColumnsHistoricalCache. With N = 3 the result is the names for
        /// indices 1, 2 and 3 joined by commas. A table missing from the cache, or cached with zero
        /// columns, gives an empty string.
        /// </summary>
        protected string GetAllTableColumns(string tableName)
        {
            int numOfColumns = 0;
            StringBuilder builder = new StringBuilder();
            if (this._tableNumberOfColumnsHistoricalCache.TryGetValue(tableName, out numOfColumns))
            {
                for (int colToCopyIndex = 1; colToCopyIndex <= numOfColumns; colToCopyIndex++)
                {
                    string columnName = this.GetHistoryColumnName(colToCopyIndex);
                    builder.Append(columnName).Append(",");
                }
            }
            // Removes the trailing comma left by the loop. The guard keeps Remove from being
            // called with a negative index when nothing was appended.
            if (builder.Length > 0)
            {
                builder = builder.Remove(builder.Length - 1, 1);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Rewrites harmonic range tokens so their upper bound is 40: "_1:50_", "_2:50_", "_0:511_"
        /// and "_2:511_" become "_1:40_", "_2:40_", "_0:40_" and "_2:40_". For example "A_1:50_B"
        /// becomes "A_1:40_B". Only the first matching pattern in this order is applied to a
        /// keyword. Keywords that become equal after rewriting collapse into one entry of the new
        /// set.
        /// </summary>
        private HashSet<string> LimitMaxHarmonicNumber(HashSet<string> standardParameters)
        {
            HashSet<string> harmonic40;
            harmonic40 = new HashSet<string>();
            foreach (var param in standardParameters)
            {
                if (param.Contains("_1:50_"))
                {
                    var newParam = param.Replace("_1:50_", "_1:40_");
                    harmonic40.Add(newParam);
                }
                else if (param.Contains("_2:50_"))
                {
                    var newParam = param.Replace("_2:50_", "_2:40_");
                    harmonic40.Add(newParam);
                }
                else if (param.Contains("_0:511_"))
                {
                    var newParam = param.Replace("_0:511_", "_0:40_");
                    harmonic40.Add(newParam);
                }
                else if (param.Contains("_2:511_"))
                {
                    var newParam = param.Replace("_2:511_", "_2:40_");
                    harmonic40.Add(newParam);
                }
                else
                {
                    harmonic40.Add(param);
                }
            }

            return harmonic40;
        }

        private bool CheckChannelTypeToSupportParameter(SupportChannelTypeEnum supportChannel, ChannelTypeEnum channelType)
        {
            // Unsupport accepts any channel type. Any support value not listed returns false, so
            // such parameters match no channel.
            switch (supportChannel)
            {
                case SupportChannelTypeEnum.UAndIChannels:
                    return channelType == ChannelTypeEnum.U;
                case SupportChannelTypeEnum.IChannels:
                    return channelType == ChannelTypeEnum.I;
                case SupportChannelTypeEnum.AllChannels:
                    return channelType == ChannelTypeEnum.U || channelType == ChannelTypeEnum.I;
                case SupportChannelTypeEnum.AuxChannels:
                    return channelType == ChannelTypeEnum.Aux;
                case SupportChannelTypeEnum.Unsupport:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Dispatches on the group code to the CBC or GB200M keyword builders. SMART and any other
        /// code throw NotSupportedException, so callers must pass only those two group types.
        /// </summary>
        private List<ParameterKeywordsAndFetchingMethod> GetParamsKeywordsFromGroup(ParametersGroupData group)
        {
            List<ParameterKeywordsAndFetchingMethod> parameters = new List<ParameterKeywordsAndFetchingMethod>();

            switch (group.GroupCode)
            {
                case ParameterGroupTypeEnum.CBC:
                    parameters.AddRange(this.GetParamsKeywordsFromCBCGroup(group));
                    break;
                case ParameterGroupTypeEnum.GB200M:
                    parameters.AddRange(this.GetParamsKeywordsFromGB200MGroup(group));
                    break;
                case ParameterGroupTypeEnum.SMART:
                    throw new NotSupportedException("Group code not supported");
                default:
                    throw new NotSupportedException("Group code not supported");
            }

            return parameters;
        }
    }
}
