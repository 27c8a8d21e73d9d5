/*
 * Turns rows of instant-parameter configuration, read from a database reader, into
 * MeasurementParameterBase objects for one feeder or network, or for every matching channel. The
 * grouped overloads file each parameter under a FetchParametersInfo key from FindSyncCase, which
 * holds the effective fetch period and a sync case. When that case is SyncInScadaOnly, they also
 * put parameters with resolved sync intervals into an init-sync map, under the
 * IsSupport_FetchValue or IsSupport_Sample entry. The flat overloads add everything to one HashSet
 * using the row's own sync interval. Callers own the collections, and the init-sync map must
 * already contain both entries.
 */
namespace FENROBEX.Server.DataBase.ComponentDAL
{
    using System;
    using System.Data.Common;
    using System.Collections.Generic;
    using System.Linq;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Server.DataBase.DAL;
    using FENROBEX.Server.Managers.DataFetcher;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Measurements.Utils;
    using FENROBEX.Server.Managers.DataFetcher.Enum;

    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        /// <summary>
        /// Grouped electrical overload: each row becomes one or more parameters for the feeder or
        /// network number, filed by fetch period and sync case. The string '#' is replaced first,
        /// then the optional replaceStr pair. isEnergyWithoutCounters only matters for sum-energy
        /// rows, because that is the only branch that calls FindSyncCase with isEnergy set to true.
        /// </summary>
        protected void BuildInstantElectricalParameters(DbDataReader reader, UInt32 networkOrFeeder, float defaultFetchConfig, float defaultSyncConfig, Boolean isEnergyWithoutCounters, ref Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> fetchPeriodToMsrPrmSetMap, ref Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill, String replaceStr = "", String newSTR = "")
        {
            // Reads the reader to its end. Columns are read by position: parameter text, group
            // byte, sync interval text, support byte, then fetch period as a float, so the query
            // must return exactly those types in that order.
            while (reader.Read())
            {
                String parameter = reader.GetString(0);
                Byte group = reader.GetByte(1);
                String syncInterval = reader.GetString(2);
                // The byte is cast with no range check. A value that matches none of the three
                // branches below makes the row add nothing.
                SupportInstantParameterEnum instantSupport = (SupportInstantParameterEnum)reader.GetByte(3);
                float fetchingPeriod = reader.GetFloat(4);

                // The group byte is taken as a CompositeQuantityEnum. It decides which quantities
                // each row expands into.
                CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)group;
                if (instantSupport == SupportInstantParameterEnum.IsSupport_FetchValue || instantSupport == SupportInstantParameterEnum.IsSupport_Energy)
                {
                    // Non-sample quantities come back joined by '_'. If the string is empty or
                    // null, the row is skipped before any fetch map entry is created.
                    String restQuanntities = GetAllQuantitiesExceptSample(compositeQuantity);
                    if (String.IsNullOrEmpty(restQuanntities) == false)
                    {
                        SyncInterval currentSyncInterval = new SyncInterval(syncInterval);

                        // isEnergy is false here, so IsSupport_Energy rows get the same sync-case
                        // logic as plain fetch rows and never get EnergyCase.
                        FetchParametersInfo fetchSyncCase = this.FindSyncCase(currentSyncInterval, fetchingPeriod, defaultSyncConfig, defaultFetchConfig, false, isEnergyWithoutCounters);
                        HashSet<MeasurementParameterBase> formulas;
                        // Gets or creates the set. Rows whose FindSyncCase results compare equal
                        // as keys share one set, so every parameter with the same effective fetch
                        // period and sync case ends up together.
                        if (!fetchPeriodToMsrPrmSetMap.TryGetValue(fetchSyncCase, out formulas))
                        {
                            formulas = new HashSet<MeasurementParameterBase>();
                            fetchPeriodToMsrPrmSetMap[fetchSyncCase] = formulas;
                        }


                        String[] restQuanntitiesArr = restQuanntities.Split('_');
                        // Puts the feeder or network number in place of each '#'. For example, a
                        // parameter "X#Y" with networkOrFeeder 2 becomes "X2Y".
                        String feederParameter = parameter.Replace("#", networkOrFeeder.ToString());
                        // The extra replacement runs after the '#' substitution, so replaceStr can
                        // also match the digits just inserted. An empty replaceStr skips it.
                        if (!String.IsNullOrEmpty(replaceStr))
                            feederParameter = feederParameter.Replace(replaceStr, newSTR);
                        // The formula string is built once per row with the row's own sync
                        // interval, then reused for each quantity below.
                        String strFormula = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(feederParameter, syncInterval);
                        foreach (String q in restQuanntitiesArr)
                        {
                            QuantityEnum currentQuantityEnum;
                            // The return value is ignored. If q does not parse,
                            // currentQuantityEnum holds the enum's zero value and the parameter is
                            // still generated with it.
                            Enum.TryParse(q, out currentQuantityEnum);

                            // Only the first generated parameter goes into the fetch set. An empty
                            // list would make First throw InvalidOperationException.
                            List<MeasurementParameterBase> param = MeasurementParameterFactory.GenerateNewMesurmentParameter(strFormula, currentQuantityEnum);
                            formulas.Add(param.First());

                            // The init-sync map is filled only when syncing is done in SCADA. The
                            // helper receives the whole list but stores a clone of its first item.
                            if (fetchSyncCase.SyncCase == SyncCasesEnum.SyncInScadaOnly)
                                UpdateInitSyncCollectionAllQuantitiesCase(defaultSyncConfig, msrPrmSetForInitSyncUtill, currentSyncInterval.SyncIntervalEnum, param);


                        }
                    }
                }
                else if (instantSupport == SupportInstantParameterEnum.IsSupport_Sample || instantSupport == SupportInstantParameterEnum.IsSupport_ActiveEnergy)
                {
                    // A sample or active-energy row adds nothing unless its group includes the
                    // sample quantity.
                    if (IsSampleQuantity(compositeQuantity))
                    {
                        SyncInterval currentSyncInterval = new SyncInterval(syncInterval);
                        FetchParametersInfo fetchSyncCase = this.FindSyncCase(currentSyncInterval, fetchingPeriod, defaultSyncConfig, defaultFetchConfig, false, isEnergyWithoutCounters);
                        HashSet<MeasurementParameterBase> formulas;
                        if (!fetchPeriodToMsrPrmSetMap.TryGetValue(fetchSyncCase, out formulas))
                        {
                            formulas = new HashSet<MeasurementParameterBase>();
                            fetchPeriodToMsrPrmSetMap[fetchSyncCase] = formulas;
                        }
                        String feederParameter = parameter.Replace("#", networkOrFeeder.ToString());
                        if (!String.IsNullOrEmpty(replaceStr))
                            feederParameter = feederParameter.Replace(replaceStr, newSTR);

                        String group1 = null;
                        CalculationBase calculationBaseFromParameter = default(CalculationBase);
                        // Only the calculation base is used. The group output is discarded.
                        MeasurementParameterFactory.GetGroupAndCalculationBaseFromParameter(feederParameter, out group1, out calculationBaseFromParameter);
                        // The stored sample parameter uses the sync interval that matches its
                        // calculation base, not the row's sync column. The row's interval still
                        // decides the sync case through FindSyncCase.
                        SyncInterval fixSync = GetEqualSyncAndCalcBase.GetSync(calculationBaseFromParameter);
                        // Unlike the fetch branch, the formula string carries the fixed sync
                        // derived from the calculation base.
                        String strFormulaOriginalSampleAndFixSync = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(feederParameter, fixSync.ToString());
                        QuantityEnum currentQuantityEnum;
                        Enum.TryParse(SAMPLE_QUATNTITY, out currentQuantityEnum);

                        List<MeasurementParameterBase> param = MeasurementParameterFactory.GenerateNewMesurmentParameter(strFormulaOriginalSampleAndFixSync, currentQuantityEnum);
                        formulas.Add(param.First());

                        // In the SCADA-sync case, the non-sample quantities of the same group go
                        // only into the init-sync map under IsSupport_Sample. They are never added
                        // to the fetch set.
                        if (fetchSyncCase.SyncCase == SyncCasesEnum.SyncInScadaOnly)
                        {
                            // Rebuilt with the row's original sync interval, so init-sync entries
                            // keep the interval configured for the row rather than the fixed one.
                            strFormulaOriginalSampleAndFixSync = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(feederParameter, syncInterval);
                            String[] restQuanntitiesArr = GetAllQuantitiesExceptSample(compositeQuantity).Split('_');
                            foreach (String q in restQuanntitiesArr)
                            {
                                Enum.TryParse(q, out currentQuantityEnum);
                                // The factory is called with a third argument of true here, unlike
                                // the call that produces the fetch-set entries. The whole returned
                                // list goes to the helper.
                                List<MeasurementParameterBase> paramList = MeasurementParameterFactory.GenerateNewMesurmentParameter(strFormulaOriginalSampleAndFixSync, currentQuantityEnum, true);
                                UpdateInitSyncCollectionSampleCase(defaultSyncConfig, msrPrmSetForInitSyncUtill, currentSyncInterval.SyncIntervalEnum, paramList);
                            }
                        }
                    }
                }
                else if (instantSupport == SupportInstantParameterEnum.IsSupport_SumEnergy && compositeQuantity == CompositeQuantityEnum.EnergyOnly)
                {
                    SyncInterval currentSyncInterval = new SyncInterval(syncInterval);
                    // isEnergy is true, so FindSyncCase returns EnergyCase unless
                    // isEnergyWithoutCounters is set. EnergyCase never equals SyncInScadaOnly, so
                    // the init-sync update below can only run when isEnergyWithoutCounters is
                    // true.
                    FetchParametersInfo fetchSyncCase = this.FindSyncCase(currentSyncInterval, fetchingPeriod, defaultSyncConfig, defaultFetchConfig, true, isEnergyWithoutCounters);
                    HashSet<MeasurementParameterBase> formulas;
                    if (!fetchPeriodToMsrPrmSetMap.TryGetValue(fetchSyncCase, out formulas))
                    {
                        formulas = new HashSet<MeasurementParameterBase>();
                        fetchPeriodToMsrPrmSetMap[fetchSyncCase] = formulas;
                    }
                    String feederParameter = parameter.Replace("#", networkOrFeeder.ToString());
                    if (!String.IsNullOrEmpty(replaceStr))
                        feederParameter = feederParameter.Replace(replaceStr, newSTR);

                    String group1 = null;
                    CalculationBase calculationBaseFromParameter = default(CalculationBase);
                    MeasurementParameterFactory.GetGroupAndCalculationBaseFromParameter(feederParameter, out group1, out calculationBaseFromParameter);
                    // Whatever base was parsed is overwritten with EnergySum. The parse call above
                    // only needs to succeed, and its outputs are discarded.
                    calculationBaseFromParameter = CalculationBase.EnergySum;
                    // The sync is derived from EnergySum rather than from the row, so every
                    // sum-energy parameter of a feeder uses the same fixed interval.
                    SyncInterval fixSync = GetEqualSyncAndCalcBase.GetSync(calculationBaseFromParameter);

                    String strFormulaOriginalSampleAndFixSync = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(feederParameter, fixSync.ToString());
                    QuantityEnum currentQuantityEnum;
                    Enum.TryParse(SUM_QUATNTITY, out currentQuantityEnum);
                    
                    List<MeasurementParameterBase> param = MeasurementParameterFactory.GenerateNewMesurmentParameter(strFormulaOriginalSampleAndFixSync, currentQuantityEnum);
                    MeasurementParameterBase targetParam = param.First();
                    // The EnergySum base is also stored on the parameter itself before it is
                    // added, so it is set on the object that enters the fetch set.
                    targetParam.CalcultionBase = calculationBaseFromParameter;
                    formulas.Add(targetParam);

                    // Receives the list whose first item was already added to the fetch set. The
                    // helper clones that item before it may change its sync interval.
                    if (fetchSyncCase.SyncCase == SyncCasesEnum.SyncInScadaOnly)
                        UpdateInitSyncCollectionAllQuantitiesCase(defaultSyncConfig, msrPrmSetForInitSyncUtill, currentSyncInterval.SyncIntervalEnum, param);
                }
            }
        }

        /// <summary>
        /// Builds the instant electrical parameters.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="networkOrFeeder">Value that replaces the # mark.</param>
        /// <param name="msrPrmSetMap">The measurement parameters set.</param>
        /// <param name="replaceStr">The string to replace.</param>
        /// <param name="newSTR">The replacement string.</param>
        protected void BuildInstantElectricalParameters(DbDataReader reader, UInt32 networkOrFeeder, ref HashSet<MeasurementParameterBase> msrPrmSetMap, String replaceStr = "", String newSTR = "")
        {
            // Flat overload with the same row layout and the same three branches. It uses no sync
            // cases and no init-sync map, and every parameter keeps the row's own sync interval,
            // including sample and sum-energy rows.
            while (reader.Read())
            {
                String parameter = reader.GetString(0);
                Byte group = reader.GetByte(1);
                String syncInterval = reader.GetString(2);
                SupportInstantParameterEnum instantSupport = (SupportInstantParameterEnum)reader.GetByte(3);
                float fetchingPeriod = reader.GetFloat(4);

                CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)group;

                if (instantSupport == SupportInstantParameterEnum.IsSupport_FetchValue || instantSupport == SupportInstantParameterEnum.IsSupport_Energy)
                {
                    String restQuanntities = GetAllQuantitiesExceptSample(compositeQuantity);
                    if (String.IsNullOrEmpty(restQuanntities) == false)
                    {
                        String[] restQuanntitiesArr = restQuanntities.Split('_');
                        String feederParameter = parameter.Replace("#", networkOrFeeder.ToString());
                        if (!String.IsNullOrEmpty(replaceStr))
                            feederParameter = feederParameter.Replace(replaceStr, newSTR);

                        String strFormula = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(feederParameter, syncInterval);
                        foreach (String q in restQuanntitiesArr)
                        {
                            QuantityEnum currentQuantityEnum;
                            Enum.TryParse(q, out currentQuantityEnum);

                            List<MeasurementParameterBase> param = MeasurementParameterFactory.GenerateNewMesurmentParameter(strFormula, currentQuantityEnum);
                            // Only the first generated parameter is kept, as in the grouped
                            // overload.
                            msrPrmSetMap.Add(param.First());
                        }
                    }
                }
                else if (instantSupport == SupportInstantParameterEnum.IsSupport_Sample || instantSupport == SupportInstantParameterEnum.IsSupport_ActiveEnergy)
                {
                    if (IsSampleQuantity(compositeQuantity))
                    {
                        SyncInterval currentSyncInterval = new SyncInterval(syncInterval);
                        String feederParameter = parameter.Replace("#", networkOrFeeder.ToString());
                        if (!String.IsNullOrEmpty(replaceStr))
                            feederParameter = feederParameter.Replace(replaceStr, newSTR);

                        // Unlike the grouped overload, the row's sync interval goes into the
                        // formula string, not a fixed sync derived from the calculation base.
                        String strFormulaOriginalSampleAndFixSync = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(feederParameter, syncInterval);
                        QuantityEnum currentQuantityEnum;
                        Enum.TryParse(SAMPLE_QUATNTITY, out currentQuantityEnum);

                        List<MeasurementParameterBase> param = MeasurementParameterFactory.GenerateNewMesurmentParameter(strFormulaOriginalSampleAndFixSync, currentQuantityEnum);
                        // Here every parameter the factory returns is added, not only the first.
                        // Items already equal to a set member are not duplicated.
                        msrPrmSetMap.UnionWith( param);
                    }
                }
                else if (instantSupport == SupportInstantParameterEnum.IsSupport_SumEnergy && compositeQuantity == CompositeQuantityEnum.EnergyOnly)
                {
                    SyncInterval currentSyncInterval = new SyncInterval(syncInterval);
                    String feederParameter = parameter.Replace("#", networkOrFeeder.ToString());
                    if (!String.IsNullOrEmpty(replaceStr))
                        feederParameter = feederParameter.Replace(replaceStr, newSTR);

                    String strFormulaOriginalSampleAndFixSync = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(feederParameter, syncInterval);
                    QuantityEnum currentQuantityEnum;
                    // For a row that does not parse, the zero value of QuantityEnum is used, as
                    // with the other TryParse calls.
                    Enum.TryParse(SUM_QUATNTITY, out currentQuantityEnum);
                    List<MeasurementParameterBase> paramList = MeasurementParameterFactory.GenerateNewMesurmentParameter(strFormulaOriginalSampleAndFixSync, currentQuantityEnum);
                    MeasurementParameterBase param = paramList.First();
                    // The calculation base is not forced to EnergySum here. The parameter keeps
                    // whatever the factory set from the formula string.
                    msrPrmSetMap.Add(param);
                }
            }
        }

        /// <summary>
        /// Works out the effective fetch period and sync case for a row. Tracing the logic:
        /// fetchingPeriod 0, defaultFetchConfig 60, an interval equal to DefaultFetchConfigValue
        /// and defaultSyncConfig 900 give fetch period 60 and sync period 900, which differ, so the
        /// result is SyncInScadaOnly. With both periods at 60 the result is WithoutSync. With a
        /// sync period of 0 it is WithoutSync_SaveByFetchConfig.
        /// </summary>
        private FetchParametersInfo FindSyncCase(SyncInterval syncInterval, float fetchingPeriod, float defaultSyncConfig, float defaultFetchConfig, Boolean isEnergy, Boolean isEnergyWithoutCounters)
        {
            SyncCasesEnum syncCase;
            float syncPeriod;
            float fetchPeriod = fetchingPeriod;
            // A zero fetch period from the row means it falls back to the configured default.
            if (fetchPeriod == 0)
                fetchPeriod = defaultFetchConfig;

            //No Fetch, error.
            if (fetchPeriod == 0)
                syncCase = SyncCasesEnum.NoFetchPeriodError;
            else if (isEnergy & !isEnergyWithoutCounters)
            {
                // Returns early, so the sync interval is never examined for energy rows. The
                // zero-fetch check above takes priority over this case.
                syncCase = SyncCasesEnum.EnergyCase;
                return new FetchParametersInfo(fetchPeriod, syncCase);

            }
            else
            {
                // The DefaultFetchConfigValue marker means the configured default sync period is
                // used. Any other interval contributes its length in seconds.
                if (syncInterval.SyncIntervalEnum == IntervalSynchronized.DefaultFetchConfigValue)
                    syncPeriod = defaultSyncConfig;
                else
                    syncPeriod = (float)syncInterval.TimeIntervalInSec;

                //No sync period, scada will save without sync.
                if (syncPeriod == 0)
                {
                    // A sync period of zero means no sync, and values are saved by fetch config.
                    // This is checked before comparing periods.
                    syncCase = SyncCasesEnum.WithoutSync_SaveByFetchConfig;
                }
                else
                {
                    //Sync period == fetch period, no need to sync.
                    if (fetchPeriod == syncPeriod)
                    {
                        // Uses exact float equality. For example, 60 and 60 match, but 60 and 60.5
                        // fall to SyncInScadaOnly.
                        syncCase = SyncCasesEnum.WithoutSync;
                    }
                    else
                    {
                        syncCase = SyncCasesEnum.SyncInScadaOnly;
                    }
                }
            }

            // NoFetchPeriodError is returned with fetch period 0, so all such rows share one key
            // in the fetch map.
            return new FetchParametersInfo(fetchPeriod, syncCase);

        }

        /// <summary>
        /// Builds the instant channel parameters.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="channels">The channels, pair of number and type.</param>
        /// <param name="defaultFetchConfig">The default fetch configuration.</param>
        /// <param name="defaultSyncConfig">The default synchronize configuration.</param>
        /// <param name="fetchPeriodToMsrPrmSetMap">The fetchPeriodToMsrPrmSetMap map.</param>
        /// <param name="msrPrmSetForInitSyncUtill">The formulas for init synchronize utill.</param>
        protected void BuildInstantChannelParameters(DbDataReader reader, Dictionary<UInt32, ChannelTypeEnum> channels, float defaultFetchConfig, float defaultSyncConfig,
            ref Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> fetchPeriodToMsrPrmSetMap, ref Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill)
        {
            // Reads the channel support byte at column 4, which moves the fetch period to column
            // 5. Each row is expanded once per channel, and only for channels whose type passes
            // IsChannelSupportType. There is no sum-energy branch, so such rows add nothing, and
            // isEnergyWithoutCounters is always passed as false.
            while (reader.Read())
            {
                String parameter = reader.GetString(0);
                Byte group = reader.GetByte(1);
                String syncInterval = reader.GetString(2);
                SupportInstantParameterEnum instantSupport = (SupportInstantParameterEnum)reader.GetByte(3);
                SupportChannelTypeEnum chSupport = (SupportChannelTypeEnum)reader.GetByte(4);
                float fetchingPeriod = reader.GetFloat(5);

                CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)group;
                foreach (var i in channels)
                {
                    // The channel number replaces '#' before the type check. No second replacement
                    // is available in the channel overloads.
                    String channelParameter = parameter.Replace("#", i.Key.ToString());

                    if (SupportChannelTypeUtil.IsChannelSupportType(chSupport, i.Value))
                    {
                        if (instantSupport == SupportInstantParameterEnum.IsSupport_FetchValue || instantSupport == SupportInstantParameterEnum.IsSupport_Energy)
                        {
                            String restQuanntities = GetAllQuantitiesExceptSample(compositeQuantity);
                            if (String.IsNullOrEmpty(restQuanntities) == false)
                            {
                                SyncInterval currentSyncInterval = new SyncInterval(syncInterval);
                                // Both energy flags are false, so channel rows never get
                                // EnergyCase.
                                FetchParametersInfo fetchSyncCase = this.FindSyncCase(currentSyncInterval, fetchingPeriod, defaultSyncConfig, defaultFetchConfig, false, false);

                                HashSet<MeasurementParameterBase> formulas;
                                if (!fetchPeriodToMsrPrmSetMap.TryGetValue(fetchSyncCase, out formulas))
                                {
                                    formulas = new HashSet<MeasurementParameterBase>();
                                    fetchPeriodToMsrPrmSetMap[fetchSyncCase] = formulas;
                                }


                                // Each quantity gets its own parameter built from the shared
                                // formula string below, exactly as in the electrical version.
                                String[] restQuanntitiesArr = restQuanntities.Split('_');

                                String strFormula = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(channelParameter, syncInterval);
                                foreach (String q in restQuanntitiesArr)
                                {
                                    QuantityEnum currentQuantityEnum;
                                    Enum.TryParse(q, out currentQuantityEnum);

                                    List<MeasurementParameterBase> param = MeasurementParameterFactory.GenerateNewMesurmentParameter(strFormula, currentQuantityEnum);
                                    formulas.Add(param.First());

                                    if (fetchSyncCase.SyncCase == SyncCasesEnum.SyncInScadaOnly)
                                        UpdateInitSyncCollectionAllQuantitiesCase(defaultSyncConfig, msrPrmSetForInitSyncUtill, currentSyncInterval.SyncIntervalEnum, param);


                                }
                            }
                        }
                        else if (instantSupport == SupportInstantParameterEnum.IsSupport_Sample || instantSupport == SupportInstantParameterEnum.IsSupport_ActiveEnergy)
                        {
                            if (IsSampleQuantity(compositeQuantity))
                            {
                                SyncInterval currentSyncInterval = new SyncInterval(syncInterval);
                                FetchParametersInfo fetchSyncCase = this.FindSyncCase(currentSyncInterval, fetchingPeriod, defaultSyncConfig, defaultFetchConfig, false, false);
                                HashSet<MeasurementParameterBase> formulas;
                                if (!fetchPeriodToMsrPrmSetMap.TryGetValue(fetchSyncCase, out formulas))
                                {
                                    formulas = new HashSet<MeasurementParameterBase>();
                                    fetchPeriodToMsrPrmSetMap[fetchSyncCase] = formulas;
                                }

                                // The string is built with the DefaultFetchConfigValue marker as a
                                // placeholder sync, so the calculation base can be extracted from
                                // it. The generated parameter's sync is then overwritten with
                                // fixSync, rather than being built into the string as the
                                // electrical version does.
                                String str2CalculatBase = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(channelParameter, IntervalSynchronized.DefaultFetchConfigValue.ToString());
                                String group1 = null;
                                CalculationBase calculationBaseFromParameter = default(CalculationBase);
                                MeasurementParameterFactory.GetGroupAndCalculationBaseFromParameter(str2CalculatBase, out group1, out calculationBaseFromParameter);
                                SyncInterval fixSync = GetEqualSyncAndCalcBase.GetSync(calculationBaseFromParameter);
                                QuantityEnum currentQuantityEnum;
                                Enum.TryParse(SAMPLE_QUATNTITY, out currentQuantityEnum);

                                MeasurementParameterBase param = MeasurementParameterFactory.GenerateNewMesurmentParameter(str2CalculatBase, currentQuantityEnum).First();
                                // This assignment is what gives the stored sample parameter its
                                // calculation-base sync. Without it, the parameter would keep the
                                // placeholder from the string.
                                param.SyncInterval = fixSync;
                                formulas.Add(param);

                                if (fetchSyncCase.SyncCase == SyncCasesEnum.SyncInScadaOnly)
                                {
                                    // Calling ToString on the string returns the same text. It
                                    // restores the row's configured interval for the init-sync
                                    // entries.
                                    str2CalculatBase = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(channelParameter, syncInterval.ToString());
                                    String[] restQuanntitiesArr = GetAllQuantitiesExceptSample(compositeQuantity).Split('_');
                                    foreach (String q in restQuanntitiesArr)
                                    {
                                        Enum.TryParse(q, out currentQuantityEnum);
                                        List<MeasurementParameterBase> paramList = MeasurementParameterFactory.GenerateNewMesurmentParameter(str2CalculatBase, currentQuantityEnum, true);
                                        // As in the electrical sample branch, these go only to the
                                        // IsSupport_Sample init-sync entry, with the factory's
                                        // third argument set to true.
                                        UpdateInitSyncCollectionSampleCase(defaultSyncConfig, msrPrmSetForInitSyncUtill, currentSyncInterval.SyncIntervalEnum, paramList);
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }


        /// <summary>
        /// Builds the instant channel parameters.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="channels">The channels, pair of number and type.</param>
        /// <param name="fetchPeriodToMsrPrmSetMap">The measurement parameters set.</param>
        protected void BuildInstantChannelParameters(DbDataReader reader, Dictionary<UInt32, ChannelTypeEnum> channels, ref HashSet<MeasurementParameterBase> fetchPeriodToMsrPrmSetMap)
        {
            // Flat channel overload: same columns and channel filtering as the grouped one, but
            // every parameter goes into one set with the row's own sync interval, and no sync case
            // is computed.
            while (reader.Read())
            {
                String parameter = reader.GetString(0);
                Byte group = reader.GetByte(1);
                String syncInterval = reader.GetString(2);
                SupportInstantParameterEnum instantSupport = (SupportInstantParameterEnum)reader.GetByte(3);
                SupportChannelTypeEnum chSupport = (SupportChannelTypeEnum)reader.GetByte(4);
                float fetchingPeriod = reader.GetFloat(5);

                CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)group;
                foreach (var i in channels)
                {
                    String channelParameter = parameter.Replace("#", i.Key.ToString());

                    if (SupportChannelTypeUtil.IsChannelSupportType(chSupport, i.Value))
                    {
                        if (instantSupport == SupportInstantParameterEnum.IsSupport_FetchValue || instantSupport == SupportInstantParameterEnum.IsSupport_Energy)
                        {
                            String restQuanntities = GetAllQuantitiesExceptSample(compositeQuantity);
                            if (String.IsNullOrEmpty(restQuanntities) == false)
                            {
                                SyncInterval currentSyncInterval = new SyncInterval(syncInterval);

                                String[] restQuanntitiesArr = restQuanntities.Split('_');

                                String strFormula = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(channelParameter, syncInterval);
                                foreach (String q in restQuanntitiesArr)
                                {
                                    QuantityEnum currentQuantityEnum;
                                    Enum.TryParse(q, out currentQuantityEnum);

                                    List<MeasurementParameterBase> param = MeasurementParameterFactory.GenerateNewMesurmentParameter(strFormula, currentQuantityEnum);
                                    fetchPeriodToMsrPrmSetMap.Add(param.First());
                                }
                            }
                        }
                        else if (instantSupport == SupportInstantParameterEnum.IsSupport_Sample || instantSupport == SupportInstantParameterEnum.IsSupport_ActiveEnergy)
                        {
                            if (IsSampleQuantity(compositeQuantity))
                            {
                                // Sample parameters keep the row's interval here. No
                                // calculation-base fixing is done.
                                String strFormulaOriginalSampleAndFixSync = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(channelParameter, syncInterval);
                                QuantityEnum currentQuantityEnum;
                                Enum.TryParse(SAMPLE_QUATNTITY, out currentQuantityEnum);

                                MeasurementParameterBase param = MeasurementParameterFactory.GenerateNewMesurmentParameter(strFormulaOriginalSampleAndFixSync, currentQuantityEnum).First();
                                fetchPeriodToMsrPrmSetMap.Add(param);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Precondition: the map must already hold an IsSupport_FetchValue entry, because the
        /// Dictionary indexer throws KeyNotFoundException when the key is missing. The helper works
        /// on the clone from Clone rather than the first list item itself, so the SyncInterval
        /// change is made on the object it stores. Only the first list item is used.
        /// </summary>
        private static void UpdateInitSyncCollectionAllQuantitiesCase(float defaultSyncConfig, Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill, IntervalSynchronized syncEnum, List<MeasurementParameterBase> paramBaseList)
        {
            MeasurementParameterBase param = paramBaseList.First().Clone() as MeasurementParameterBase;
            if (syncEnum == IntervalSynchronized.DefaultFetchConfigValue)
            {
                // Replaces the marker with the concrete interval that GetSyncEnum derives from
                // defaultSyncConfig, so stored init-sync entries never carry the marker value.
                SyncInterval syncFixed = SyncInterval.GetSyncEnum(defaultSyncConfig);
                param.SyncInterval = syncFixed;
            }
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.IsSupport_FetchValue].Add(param);
        }

        /// <summary>
        /// Single-parameter variant: it sets SyncInterval directly on the object passed in, with no
        /// clone, then adds it under IsSupport_Sample. That entry must already exist in the map.
        /// </summary>
        private static void UpdateInitSyncCollectionSampleCase(float defaultSyncConfig, Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill, IntervalSynchronized syncEnum, MeasurementParameterBase parameter)
        {
            if (syncEnum == IntervalSynchronized.DefaultFetchConfigValue)
            {
                SyncInterval syncFixed = SyncInterval.GetSyncEnum(defaultSyncConfig);
                parameter.SyncInterval = syncFixed;
            }
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.IsSupport_Sample].Add(parameter);
        }


        /// <summary>
        /// List variant used by the sample branches. When the interval is the marker, each
        /// parameter's SyncInterval is overwritten in place on the objects passed in. These are the
        /// objects generated with the third argument true, not the ones already in the fetch sets.
        /// </summary>
        private static void UpdateInitSyncCollectionSampleCase(float defaultSyncConfig, Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill, IntervalSynchronized syncEnum, List<MeasurementParameterBase> parameterBaseList)
        {
            List<MeasurementParameterBase> repairedParameterBaseList = new List<MeasurementParameterBase>();
            if (syncEnum == IntervalSynchronized.DefaultFetchConfigValue)
            {
                SyncInterval syncFixed = SyncInterval.GetSyncEnum(defaultSyncConfig);

                foreach (MeasurementParameterBase parameter in parameterBaseList)
                {
                    parameter.SyncInterval = syncFixed;
                    repairedParameterBaseList.Add(parameter);
                }
            }
            else
            {
                repairedParameterBaseList.AddRange(parameterBaseList);
            }
            // UnionWith adds only parameters not already equal to a set member, so repeated rows
            // or channels do not produce duplicates. The IsSupport_Sample key must already exist.
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.IsSupport_Sample].UnionWith(repairedParameterBaseList);

        }
    }
}
