/*
 * Turns database rows that describe electrical parameters into parameter keys and
 * measurement-parameter objects, and narrows those parameters by fetching cycle. The quantity
 * helpers expand a composite quantity code into its parts, joined by '_'. The builders read rows
 * from a DbDataReader, put each network or feeder id in place of the '#' placeholder in the
 * parameter template, and add the results to sets and maps that the caller supplies.
 * BuildElectericalParametersFetching groups the generated parameters by the FetchParametersInfo
 * derived from each row's interval and period, and can also record them in a
 * group/calculation-base map of the shape GetFilteredPrms consumes.
 * FilterHistoricalPrmsByFetchingPeriod appends a SQL condition fragment for a fetching period and
 * an interval.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Numerics;
using System.Text;
using FENROBEX.Data.Events;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL: PQSDAL, IDisposable
    {
        #region helpers functions
        /// <summary>
        /// Expands a composite quantity into its component names joined by '_', in the order
        /// SAMPLE, MAX, MEAN, MIN, SUM. For example MAX_MEAN_MIN gives "MAX_MEAN_MIN" and SUM_SIGN
        /// gives "SAMPLE_SUM". Any value not listed, including the Q-prefixed ones and SUM, yields
        /// an empty string, which the caller treats as nothing to add.
        /// </summary>
        protected string GetAllQuantities(CompositeQuantityEnum quantity)
        {
            string ret = string.Empty;
            switch (quantity)
            {
                case CompositeQuantityEnum.MEAN:
                    ret = CompositeQuantityEnum.MEAN.ToString();
                    break;
                case CompositeQuantityEnum.MAX:
                    ret = CompositeQuantityEnum.MAX.ToString();
                    break;
                case CompositeQuantityEnum.MIN:
                    ret = CompositeQuantityEnum.MIN.ToString();
                    break;
                case CompositeQuantityEnum.MAX_MEAN:
                    ret = CompositeQuantityEnum.MAX.ToString();
                    ret += "_" + CompositeQuantityEnum.MEAN.ToString();
                    break;
                case CompositeQuantityEnum.MAX_MIN:
                    ret = CompositeQuantityEnum.MAX.ToString();
                    ret += "_" + CompositeQuantityEnum.MIN.ToString();
                    break;
                case CompositeQuantityEnum.MEAN_MIN:
                    ret = CompositeQuantityEnum.MEAN.ToString();
                    ret += "_" + CompositeQuantityEnum.MIN.ToString();
                    break;
                case CompositeQuantityEnum.MAX_MEAN_MIN:
                    ret = CompositeQuantityEnum.MAX.ToString();
                    ret += "_" + CompositeQuantityEnum.MEAN.ToString();
                    ret += "_" + CompositeQuantityEnum.MIN.ToString();
                    break;
                case CompositeQuantityEnum.SAMPLE:
                    ret = CompositeQuantityEnum.SAMPLE.ToString();
                    break;
                case CompositeQuantityEnum.SAMPLE_MAX_MEAN:
                    ret = CompositeQuantityEnum.SAMPLE.ToString();
                    ret += "_" + CompositeQuantityEnum.MAX.ToString();
                    ret += "_" + CompositeQuantityEnum.MEAN.ToString();
                    break;
                case CompositeQuantityEnum.SAMPLE_MAX_MEAN_MIN:
                    ret = CompositeQuantityEnum.SAMPLE.ToString();
                    ret += "_" + CompositeQuantityEnum.MAX.ToString();
                    ret += "_" + CompositeQuantityEnum.MEAN.ToString();
                    ret += "_" + CompositeQuantityEnum.MIN.ToString();
                    break;
                case CompositeQuantityEnum.SAMPLE_MIN:
                    ret = CompositeQuantityEnum.SAMPLE.ToString();
                    ret += "_" + CompositeQuantityEnum.MIN.ToString();
                    break;
                // SUM_SIGN does not expand to its own name but to SAMPLE plus SUM.
                case CompositeQuantityEnum.SUM_SIGN:
                    ret = CompositeQuantityEnum.SAMPLE.ToString();
                    ret += "_" + CompositeQuantityEnum.SUM.ToString();
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Performs the same expansion for the fetching path, but drops SAMPLE: SAMPLE_MAX_MEAN
        /// gives "MAX_MEAN", SAMPLE_MIN gives "MIN", and plain SAMPLE gives an empty string.
        /// Q-prefixed composites split into single Q names. Plain MEAN, MAX and MIN, their
        /// non-sample combinations and the SUM values fall through to an empty string.
        /// </summary>
        protected string GetAllQuantitiesExceptSample(CompositeQuantityEnum quantity)
        {
            string ret = string.Empty;
            switch (quantity)
            {
                case CompositeQuantityEnum.QAVG:
                    ret = CompositeQuantityEnum.QAVG.ToString();
                    break;
                case CompositeQuantityEnum.QMAX:
                    ret = CompositeQuantityEnum.QMAX.ToString();
                    break;
                case CompositeQuantityEnum.QMIN:
                    ret = CompositeQuantityEnum.QMIN.ToString();
                    break;
                case CompositeQuantityEnum.QMAX_QAVG:
                    ret = CompositeQuantityEnum.QMAX.ToString();
                    ret += "_" + CompositeQuantityEnum.QAVG.ToString();
                    break;
                // The output order can differ from the enum name: QMIN_QMAX gives "QMAX_QMIN" and
                // QMIN_QAVG gives "QAVG_QMIN". The callers split the string, so only which names
                // appear matters.
                case CompositeQuantityEnum.QMIN_QMAX:
                    ret = CompositeQuantityEnum.QMAX.ToString();
                    ret += "_" + CompositeQuantityEnum.QMIN.ToString();
                    break;
                case CompositeQuantityEnum.QMIN_QAVG:
                    ret = CompositeQuantityEnum.QAVG.ToString();
                    ret += "_" + CompositeQuantityEnum.QMIN.ToString();
                    break;
                case CompositeQuantityEnum.QMIN_QMAX_QAVG:
                    ret = CompositeQuantityEnum.QMAX.ToString();
                    ret += "_" + CompositeQuantityEnum.QAVG.ToString();
                    ret += "_" + CompositeQuantityEnum.QMIN.ToString();
                    break;
                // A sample-only input leaves ret empty, so callers that need a non-empty result
                // skip it.
                case CompositeQuantityEnum.SAMPLE:
                    break;
                case CompositeQuantityEnum.SAMPLE_MAX_MEAN:
                    ret = CompositeQuantityEnum.MAX.ToString();
                    ret += "_" + CompositeQuantityEnum.MEAN.ToString();
                    break;
                case CompositeQuantityEnum.SAMPLE_MAX_MEAN_MIN:
                    ret = CompositeQuantityEnum.MAX.ToString();
                    ret += "_" + CompositeQuantityEnum.MEAN.ToString();
                    ret += "_" + CompositeQuantityEnum.MIN.ToString();
                    break;
                case CompositeQuantityEnum.SAMPLE_MIN:
                    ret = CompositeQuantityEnum.MIN.ToString();
                    break;
            }
            return ret;
        }

        /// <summary>
        /// True for exactly the four composites that start with SAMPLE. SUM_SIGN is not counted
        /// here, even though GetAllQuantities expands it with SAMPLE.
        /// </summary>
        protected bool IsSampleQuantity(CompositeQuantityEnum quantity)
        {
            bool ret= false;
            switch (quantity)
            {
                case CompositeQuantityEnum.SAMPLE:
                    ret = true;
                    break;
                case CompositeQuantityEnum.SAMPLE_MAX_MEAN:
                    ret = true;
                    break;
                case CompositeQuantityEnum.SAMPLE_MAX_MEAN_MIN:
                    ret = true;
                    break;
                case CompositeQuantityEnum.SAMPLE_MIN:
                    ret = true;
                    break;
            }
            return ret;
        }


        /// <summary>
        /// Reads rows of (parameter template, composite quantity byte, fetching method byte) and
        /// adds one key per row to parameters; when the row's method is AUTO_FETCH it adds the same
        /// key to autoCalcParameters. The key is the template with '#' replaced by the id, then the
        /// optional replaceStr to newSTR substitution, then '#' and the composite's enum name with
        /// '_' turned into '#'. For example, template "V#" with id 2 and MAX_MEAN gives
        /// "V2#MAX#MEAN". Duplicate keys collapse in the sets.
        /// </summary>
        protected void BuildElectericalParameters(DbDataReader reader, uint networkOrFeeder, ref HashSet<string> parameters, ref HashSet<string> autoCalcParameters, string replaceStr = "", string newSTR="")
        {
            while (reader.Read())
            {
                string mainParameter = reader.GetString(0);
                byte calculatin = reader.GetByte(1);
                byte prameterType = reader.GetByte(2);

                // The placeholder is filled before the '#' separators are appended; doing it
                // afterwards would replace the separators with the id as well.
                string parameterStr = mainParameter.Replace("#", networkOrFeeder.ToString());
                // An empty replaceStr means no second substitution; string.Replace throws on an
                // empty search string.
                if (!string.IsNullOrEmpty(replaceStr))
                {
                    parameterStr = parameterStr.Replace(replaceStr, newSTR);
                }
                parameters.Add(parameterStr + "#" + ((CompositeQuantityEnum)calculatin).ToString().Replace("_", "#"));

                if (prameterType == (byte)FetchingMethodEnum.AUTO_FETCH)
                {
                    autoCalcParameters.Add(parameterStr + "#" + ((CompositeQuantityEnum)calculatin).ToString().Replace("_", "#"));
                }
            }
        }

        /// <summary>
        /// Builds instant-value keys from rows of (template, composite quantity byte,
        /// SupportInstantParameterEnum byte). Unlike BuildElectericalParameters, it expands the
        /// quantity through GetAllQuantities, and the row type decides which quantities are kept.
        /// Rows of any other type add nothing.
        /// </summary>
        protected void BuildInstantElectricalParameters(DbDataReader reader, uint networkOrFeeder,
                                                        ref HashSet<string> parameters, bool isRealTimeOperation, string replaceStr="", string newSTR = "")
        {
            while (reader.Read())
            {
                string mainParameter = reader.GetString(0);
                byte calculatin = reader.GetByte(1);
                byte parameterType = reader.GetByte(2);
                // Plain instant rows take the full expansion, and so do sample rows during
                // real-time operation. So in real time a SAMPLE_MAX_MEAN row yields a key ending
                // "#SAMPLE#MAX#MEAN".
                if (parameterType == (byte)FENROBEX.Data.Measurements.Enums.SupportInstantParameterEnum.INSTANT_VALUE || (isRealTimeOperation && parameterType == (byte)FENROBEX.Data.Measurements.Enums.SupportInstantParameterEnum.INSTANT_VALUE_WITH_SAMPLE))
                {
                    CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)calculatin;
                    string quantities = GetAllQuantities(compositeQuantity);
                    // A composite that GetAllQuantities doesn't list gives an empty string, and
                    // the row is skipped.
                    if (!string.IsNullOrEmpty(quantities))
                    {
                        string parameterStr = mainParameter.Replace("#", networkOrFeeder.ToString());
                        if (!string.IsNullOrEmpty(replaceStr))
                        {
                            parameterStr = parameterStr.Replace(replaceStr, newSTR);
                        }
                        parameters.Add(parameterStr + "#" + quantities.Replace("_", "#"));
                    }
                    // The continue keeps a real-time sample row from also reaching the sample-only
                    // branch below.
                    continue;
                }
                // Reached only outside real-time operation. Sample rows keep just the
                // SAMPLE_QUATNTITY suffix, and only when the composite starts with SAMPLE.
                if (parameterType == (byte)FENROBEX.Data.Measurements.Enums.SupportInstantParameterEnum.INSTANT_VALUE_WITH_SAMPLE)
                {
                    CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)calculatin;
                    if (IsSampleQuantity(compositeQuantity))
                    {
                        string parameterStr = mainParameter.Replace("#", networkOrFeeder.ToString());
                        if (!string.IsNullOrEmpty(replaceStr))
                        {
                            parameterStr = parameterStr.Replace(replaceStr, newSTR);
                        }
                        parameters.Add(parameterStr + "#" + SAMPLE_QUATNTITY);
                    }
                    continue;
                }
                // For energy rows, SUM adds one key with SUM_QUATNTITY. SUM_SIGN adds two keys for
                // the same parameter, one with SAMPLE_QUATNTITY and one with SUM_QUATNTITY. Any
                // other composite adds nothing.
                if (parameterType == (byte)FENROBEX.Data.Measurements.Enums.SupportInstantParameterEnum.INSTANT_ENERGY_SUM_VALUES)
                {
                    CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)calculatin;
                    if (compositeQuantity == CompositeQuantityEnum.SUM || compositeQuantity==CompositeQuantityEnum.SUM_SIGN)
                    {
                        if (compositeQuantity == CompositeQuantityEnum.SUM)
                        {
                            string parameterStr = mainParameter.Replace("#", networkOrFeeder.ToString());
                            if (!string.IsNullOrEmpty(replaceStr))
                            {
                                parameterStr = parameterStr.Replace(replaceStr, newSTR);
                            }
                            parameters.Add(parameterStr + "#" +SUM_QUATNTITY);
                        }
                        else if (compositeQuantity == CompositeQuantityEnum.SUM_SIGN)
                        {
                            string parameterStr = mainParameter.Replace("#", networkOrFeeder.ToString());
                            if (!string.IsNullOrEmpty(replaceStr))
                            {
                                parameterStr = parameterStr.Replace(replaceStr, newSTR);
                            }
                            parameters.Add(parameterStr + "#" + SAMPLE_QUATNTITY);
                            parameters.Add(parameterStr + "#" + SUM_QUATNTITY);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends " AND (FetchingHistoricalPeriod = p AND Interval = 'name')" to groupStrBuilder.
        /// A prmInterval of -3 or -1 appends nothing. With a sync value other than SystemDelivery,
        /// -2 is written as period 0 and any other period as itself, with syncEnum's name. With
        /// SystemDelivery the period is written as given. Example: 15 with a non-SystemDelivery
        /// value X gives " AND (FetchingHistoricalPeriod = 15 AND Interval = 'X')".
        /// </summary>
        protected void FilterHistoricalPrmsByFetchingPeriod(StringBuilder groupStrBuilder,float prmInterval, IntervalSynchronized syncEnum) {
            if (prmInterval == -3f) { return; }
            if (prmInterval != -1f && syncEnum != IntervalSynchronized.SystemDelivery)
            {
                if (prmInterval == -2f)
                {
                    groupStrBuilder.Append(" AND (");
                    groupStrBuilder.Append("FetchingHistoricalPeriod = ").Append(0).Append(" AND ");
                    groupStrBuilder.Append("Interval = '").Append(syncEnum.ToString()).Append("')");
                }
                else
                {
                    groupStrBuilder.Append(" AND (");
                    groupStrBuilder.Append("FetchingHistoricalPeriod = ").Append(prmInterval).Append(" AND ");
                    groupStrBuilder.Append("Interval = '").Append(syncEnum.ToString()).Append("')");
                }
            }
            else if (prmInterval!= -1f) {
                groupStrBuilder.Append(" AND (");
                groupStrBuilder.Append("FetchingHistoricalPeriod = ").Append(prmInterval).Append(" AND ");
                groupStrBuilder.Append("Interval = '").Append(IntervalSynchronized.SystemDelivery.ToString()).Append("')");
            }
        }

        /// <summary>
        /// Narrows fetchingCycleToMeasurementsSet to the parameters selected by two parallel lists:
        /// groupList[i] and calcBaseList[i] form one pair, so calcBaseList must be at least as long
        /// as groupList. When isFilteredParametersInQuery is true, the input dictionary is returned
        /// as is. Otherwise a new dictionary is built and returned, and the argument itself is not
        /// modified.
        /// </summary>
        protected Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> GetFilteredPrms(List<Group> groupList, List<CalculationBase> calcBaseList, Dictionary<FetchParametersInfo, Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>> parametersGroupBaseForFilterMap, Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> fetchingCycleToMeasurementsSet, bool isFilteredParametersInQuery)
        {
            if (!isFilteredParametersInQuery) {
                List<MeasurementParameterBase> scMeasurementParameterBases;
                Dictionary<CalculationBase, List<MeasurementParameterBase>> calculationBaseToSCPrmListMap;
                Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> filteredFetchingCycleToMeasurementsSet = new Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>>();
                foreach (KeyValuePair<FetchParametersInfo, HashSet<MeasurementParameterBase>> fechingCycleToMeasumrentSet in fetchingCycleToMeasurementsSet)
                {
                    // Each fetch info starts with an empty set so that matches can be unioned in.
                    // The indexer below also relies on every key of the filter map being present
                    // here; a missing key throws KeyNotFoundException.
                    filteredFetchingCycleToMeasurementsSet.Add(fechingCycleToMeasumrentSet.Key, new HashSet<MeasurementParameterBase>());
                }

                for (int i = 0; i < groupList.Count; i++)
                {
                    // Fetch infos are searched in dictionary enumeration order. Because of the
                    // break, a pair found under several fetch infos is added only to the first one
                    // found.
                    foreach (KeyValuePair<FetchParametersInfo, Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>> parameterGroupBaseMap in parametersGroupBaseForFilterMap)
                    {
                        if (parameterGroupBaseMap.Value.TryGetValue(groupList[i], out calculationBaseToSCPrmListMap)
                            && calculationBaseToSCPrmListMap.TryGetValue(calcBaseList[i], out scMeasurementParameterBases))
                        {
                            filteredFetchingCycleToMeasurementsSet[parameterGroupBaseMap.Key].UnionWith(scMeasurementParameterBases);
                            break;
                        }
                    }
                }

                // Fetch infos that matched nothing are dropped. For example, with two fetch infos
                // of which only one holds a listed pair, the result has one entry.
                fetchingCycleToMeasurementsSet = filteredFetchingCycleToMeasurementsSet.Where(fetchPrmInfoToPrms => 0 < fetchPrmInfoToPrms.Value.Count).
                    ToDictionary(x => x.Key, x => x.Value);
            }
            return fetchingCycleToMeasurementsSet;
        }

        /// <summary>
        /// Reads rows of (template, composite quantity byte, interval string,
        /// SupportInstantParameterEnum byte, fetching period float) and generates measurement
        /// parameters for every id in netwroksOrFeeders. It adds them to the set keyed by the
        /// FetchParametersInfo that GetFetchingInfo derives from the interval and period. Depending
        /// on the row type, it also records them in parametersGroupBaseForFilterMap when that map
        /// is not null, and feeds sync sets in supportEnumToPrmSetMap. Rows that match none of the
        /// three branches are ignored, including energy rows with SUM_SIGN.
        /// </summary>
        protected void BuildElectericalParametersFetching(DbDataReader reader, List<uint> netwroksOrFeeders,
                                                                ref Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> fetchingCycleToMeasurementsSet,
                                                                ref Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> supportEnumToPrmSetMap,
                                                                ref Dictionary<FetchParametersInfo, Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>> parametersGroupBaseForFilterMap)
        {
            string mainParameter;
            string intervalStr;
            float fetchingPeriod;
            HashSet<MeasurementParameterBase> measurementsParameterbase;
            SupportInstantParameterEnum PrameterType;
            CompositeQuantityEnum compositeQuantity;
            while (reader.Read())
            {
                mainParameter = reader.GetString(0);
                byte calculationByte = reader.GetByte(1);
                intervalStr = reader.GetString(2);
                byte parameterTypeByte = reader.GetByte(3);
                fetchingPeriod = reader.GetFloat(4);
                measurementsParameterbase = null;
                PrameterType = (SupportInstantParameterEnum)parameterTypeByte;
                compositeQuantity = (CompositeQuantityEnum)calculationByte;
                // Instant and real-time rows use every quantity except SAMPLE, producing one
                // factory call per id and quantity. For example, QMIN_QMAX_QAVG with two ids makes
                // 2 x 3 calls.
                if (PrameterType == SupportInstantParameterEnum.INSTANT_VALUE || PrameterType == SupportInstantParameterEnum.REALTIME_VALUE)
                {
                    
                    string quantities = GetAllQuantitiesExceptSample(compositeQuantity);
                    // If nothing is left after dropping SAMPLE, no fetch-info entry is created for
                    // the row.
                    if (!string.IsNullOrEmpty(quantities))
                    {
                        FetchParametersInfo fetchPrmInfo = GetFetchingInfo(intervalStr, fetchingPeriod);
                        // Getting or creating the set keeps the parameters from all rows with an
                        // equal fetch info in one set.
                        if (!fetchingCycleToMeasurementsSet.TryGetValue(fetchPrmInfo, out measurementsParameterbase))
                        {
                            measurementsParameterbase = new HashSet<MeasurementParameterBase>();
                            fetchingCycleToMeasurementsSet[fetchPrmInfo] = measurementsParameterbase;
                        }

                        //for sync
                        List<MeasurementParameterBase> scMeasurementParameterBaseList = new List<MeasurementParameterBase>();

                        // The factory builds the template string once per row, and each id is then
                        // substituted for '#' in a copy of it.
                        string mainMeasurementParameterStr = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(mainParameter, intervalStr);
                        string[] multTypes = quantities.Split('_');
                        foreach (uint networkId in netwroksOrFeeders)
                        {
                            string filledMeasurementParameterStr = mainMeasurementParameterStr.Replace("#", networkId.ToString());

                            foreach (string measurement in multTypes)
                            {
                                QuantityEnum quantity;
                                // The TryParse result is ignored; a name that doesn't parse leaves
                                // quantity at the enum's default value.
                                Enum.TryParse<QuantityEnum>(measurement, out quantity);
                                
                                foreach (MeasurementParameterBase prm in MeasurementParameterFactory.GenerateNewMesurmentParameter(filledMeasurementParameterStr, quantity, false))
                                {
                                    scMeasurementParameterBaseList.Add(prm);//base class

                                    // The set receives the parameter cast with as, which gives
                                    // null for a parameter that is not a
                                    // StandardMeasurementParameter. The list keeps the uncast
                                    // object.
                                    measurementsParameterbase.Add(prm as StandardMeasurementParameter); //generated class
                                }
                            }
                        }

                        if (parametersGroupBaseForFilterMap != null)
                        {
                            AddPrmToFilterMap(parametersGroupBaseForFilterMap, fetchPrmInfo, scMeasurementParameterBaseList);
                        }

                        // This row's parameters reach the sync helper only when the fetch info is
                        // in the SyncInScadaOnly case.
                        if(fetchPrmInfo.SyncCase==SyncCasesEnum.SyncInScadaOnly)
                        {
                            AddPrmsForSyncUtil(supportEnumToPrmSetMap, scMeasurementParameterBaseList);
                        }
                    }

                }
                else if (PrameterType == SupportInstantParameterEnum.INSTANT_VALUE_WITH_SAMPLE || PrameterType==SupportInstantParameterEnum.SAMPLE_CURRENT_PERIOD)
                {
                    if (IsSampleQuantity(compositeQuantity))
                    {
                        FetchParametersInfo fetchPrmInfo = GetFetchingInfo(intervalStr, fetchingPeriod);
                        if (!fetchingCycleToMeasurementsSet.TryGetValue(fetchPrmInfo, out measurementsParameterbase))
                        {
                            measurementsParameterbase = new HashSet<MeasurementParameterBase>();
                            fetchingCycleToMeasurementsSet[fetchPrmInfo] = measurementsParameterbase;
                        }
                        
                        QuantityEnum sampleQuantity;
                        // If SAMPLE_QUATNTITY does not parse, sampleQuantity is left at the enum
                        // default.
                        Enum.TryParse<QuantityEnum>(SAMPLE_QUATNTITY, out sampleQuantity);
                        List<MeasurementParameterBase> scMeasurementParameterBaseList = new List<MeasurementParameterBase>(); //for each serial
                        SyncInterval equalSyncInterval = null;
                        string mainMeasurementParameterStr = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(mainParameter, intervalStr);
                        foreach (uint networkId in netwroksOrFeeders)
                        {
                            string filledMeasurementParameterStr = mainMeasurementParameterStr.Replace("#", networkId.ToString());

                            //all the samples share the same sync, so it is calculated only once
                            if (equalSyncInterval == null) {
                                string group = null;
                                CalculationBase calcBase = default(CalculationBase);
                                MeasurementParameterFactory.GetGroupAndCalculationBaseFromParameter(filledMeasurementParameterStr, out group, out calcBase);
                                equalSyncInterval = GetEqualSyncAndCalcBase.GetSync(calcBase); //for sample
                            }

                            foreach (MeasurementParameterBase prm in MeasurementParameterFactory.GenerateNewMesurmentParameter(filledMeasurementParameterStr, sampleQuantity, false))
                            {
                                // Every generated sample parameter of the row receives the same
                                // SyncInterval object.
                                prm.SyncInterval = equalSyncInterval;
                                scMeasurementParameterBaseList.Add(prm);
                                measurementsParameterbase.Add(prm);
                            }
                        }

                        if (parametersGroupBaseForFilterMap != null)
                        {
                            AddPrmToFilterMap(parametersGroupBaseForFilterMap, fetchPrmInfo, scMeasurementParameterBaseList);
                        }
                        
                        //for sync
                        if (fetchPrmInfo.SyncCase == SyncCasesEnum.SyncInScadaOnly)
                        {
                            // Each sample parameter is cloned once per non-sample quantity of the
                            // composite, with the row's own interval as sync. For example,
                            // SAMPLE_MAX_MEAN_MIN with 3 sample parameters adds 3 x 3 = 9 clones.
                            // Plain SAMPLE splits into no names, so it makes no clones.
                            List<QuantityEnum> multQuantities = new List<QuantityEnum>();
                            string[] quantities = GetAllQuantitiesExceptSample(compositeQuantity).Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string quantity in quantities)
                            {
                                // sampleQuantity is reused here. It is an enum value already
                                // passed to the factory above, so overwriting it leaves the
                                // generated parameters unchanged.
                                Enum.TryParse<QuantityEnum>(quantity, out sampleQuantity);
                                multQuantities.Add(sampleQuantity);
                            }

                            IntervalSynchronized syncInterval;
                            // An interval string that doesn't parse leaves syncInterval at the
                            // enum default.
                            Enum.TryParse<IntervalSynchronized>(intervalStr, out syncInterval);
                            SyncInterval actualSyncInterval = new SyncInterval(syncInterval);

                            // The indexer throws KeyNotFoundException unless the caller has
                            // already put an INSTANT_VALUE_WITH_SAMPLE entry into the map.
                            HashSet<MeasurementParameterBase> measurementParameterBases = supportEnumToPrmSetMap[SupportInstantParameterEnum.INSTANT_VALUE_WITH_SAMPLE];
                            foreach (MeasurementParameterBase comulativeSCMeasurementParameterBase in scMeasurementParameterBaseList)
                            {
                                foreach (QuantityEnum multQuantity in multQuantities)
                                {
                                    // Each clone gets the row's interval and one of the
                                    // quantities, and goes only to the sync set, never to the
                                    // fetch-cycle set.
                                    MeasurementParameterBase clonedPrm = comulativeSCMeasurementParameterBase.Clone() as MeasurementParameterBase;
                                    clonedPrm.SyncInterval = actualSyncInterval;
                                    clonedPrm.Quantity = multQuantity; 
                                    measurementParameterBases.Add(clonedPrm);
                                }
                            }
                        }
                    }
                }
                else if (PrameterType == SupportInstantParameterEnum.INSTANT_ENERGY_SUM_VALUES && compositeQuantity == CompositeQuantityEnum.SUM)
                {
                    List<MeasurementParameterBase> scMeasurementParameterBaseList = new List<MeasurementParameterBase>(); //for each serial

                    FetchParametersInfo fetchPrmInfo = GetFetchingInfo(intervalStr, fetchingPeriod);
                    // SyncCase is set to EnergyCase before the fetch info is used for the lookup
                    // and stored as a key, so the stored key carries the energy case.
                    fetchPrmInfo.SyncCase = FENROBEX.Server.Managers.DataFetcher.Enum.SyncCasesEnum.EnergyCase;//for sync
                    if (!fetchingCycleToMeasurementsSet.TryGetValue(fetchPrmInfo, out measurementsParameterbase))
                    {
                        measurementsParameterbase = new HashSet<MeasurementParameterBase>();
                        fetchingCycleToMeasurementsSet[fetchPrmInfo] = measurementsParameterbase;
                    }

                    QuantityEnum sampleQuantity;
                    Enum.TryParse<QuantityEnum>(SUM_QUATNTITY, out sampleQuantity);

                    // One SyncInterval for the SUM_VALUES base is shared by every parameter of the
                    // row.
                    SyncInterval equalSyncInterval = GetEqualSyncAndCalcBase.GetSync(CalculationBase.SUM_VALUES);//for energy

                    string mainMeasurementParameterStr = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(mainParameter, intervalStr);
                    foreach (uint networkId in netwroksOrFeeders)
                    {
                        string filledMeasurementParameterStr = mainMeasurementParameterStr.Replace("#", networkId.ToString());

                        foreach (MeasurementParameterBase prm in MeasurementParameterFactory.GenerateNewMesurmentParameter(filledMeasurementParameterStr, sampleQuantity, false))
                        {
                            // The calculation base is forced to SUM_VALUES on every generated
                            // parameter, which matches the sync taken above.
                            prm.CalcultionBase = CalculationBase.SUM_VALUES;
                            prm.SyncInterval = equalSyncInterval;
                            scMeasurementParameterBaseList.Add(prm);
                            measurementsParameterbase.Add(prm);
                        }
                    }

                    // The filter map entry is optional. After it, the energy sync helper is called
                    // for every row of this kind, without the SyncCase check that the other
                    // branches apply.
                    if (parametersGroupBaseForFilterMap != null)
                    {
                        AddPrmToFilterMap(parametersGroupBaseForFilterMap, fetchPrmInfo, scMeasurementParameterBaseList);
                    }

                    //for sync
                    AddPrmsForSyncUtilEnergy(supportEnumToPrmSetMap, scMeasurementParameterBaseList);
                }
            }
        }
        #endregion

    }
}
