/*
 * Expands parameter definition rows from a DbDataReader into concrete measurement parameters for
 * each network, feeder or channel id, and files parameters under their fetch timing. Every builder
 * calls Read until it returns false, so each reader is used up by one call. Each builder turns the
 * composite quantity byte into its enum name, splits that name or rewrites it on '_', replaces
 * each '#' in the row's code with an id, and passes the result to MeasurementParameterFactory.
 * Results go either into a caller-owned HashSet, which drops duplicates, or into a caller-owned
 * Group → CalculationBase → list map, which keeps them. GetFetchingInfo builds FetchParametersInfo
 * values, which are the outer key type of the map that AddPrmToFilterMap fills.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.Managers.DataFetcher;

using FENROBEX.Data.Configurations.Enums;

using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Security;
using FENROBEX.Server.Managers.DataFetcher.Enum;


namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL
    {
        /// <summary>
        /// Files one parameter under a three-level map: fetch info, then Group, then
        /// CalculationBase. Each missing level is created on demand, so a new key at any level
        /// never throws on Add. Only the first element of msrPrmList is used, and the rest of the
        /// list is ignored.
        /// </summary>
        private static void AddPrmToFilterMap(Dictionary<FetchParametersInfo, Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>> parametersGroupBaseForFilterMap, FetchParametersInfo fetchingPrmInfo, List<MeasurementParameterBase> msrPrmList)
        {
            // First() throws on an empty list. If the element is not a
            // StandardMeasurementParameter, the cast gives null and the later Group read throws.
            StandardMeasurementParameter prmComponents = msrPrmList.First() as StandardMeasurementParameter;

            Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>> parameterGrpDictonary;
            List<MeasurementParameterBase> lstCalcBasePrms;
            Dictionary<CalculationBase, List<MeasurementParameterBase>> calcPrmsDict;

            // When the fetch info is unseen, all three levels are new, so the whole chain is built
            // and the parameter becomes the only entry of its list.
            if (!parametersGroupBaseForFilterMap.TryGetValue(fetchingPrmInfo, out parameterGrpDictonary))
            {
                parameterGrpDictonary = new Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>();
                parametersGroupBaseForFilterMap.Add(fetchingPrmInfo, parameterGrpDictonary);

                calcPrmsDict = new Dictionary<CalculationBase, List<MeasurementParameterBase>>();
                parameterGrpDictonary.Add(prmComponents.Group, calcPrmsDict);

                lstCalcBasePrms = new List<MeasurementParameterBase>();
                calcPrmsDict.Add(prmComponents.CalcultionBase, lstCalcBasePrms);
                lstCalcBasePrms.Add(prmComponents);
            }
            else
            {
                // The fetch info exists but the group does not, so the group's calc-base
                // dictionary and its first list are built together.
                if (!parameterGrpDictonary.TryGetValue(prmComponents.Group, out calcPrmsDict))
                {
                    calcPrmsDict = new Dictionary<CalculationBase, List<MeasurementParameterBase>>();
                    parameterGrpDictonary.Add(prmComponents.Group, calcPrmsDict);

                    lstCalcBasePrms = new List<MeasurementParameterBase>();
                    calcPrmsDict.Add(prmComponents.CalcultionBase, lstCalcBasePrms);
                    lstCalcBasePrms.Add(prmComponents);
                }
                else
                {
                    // Both outer levels exist, so only the list for this CalculationBase may be
                    // missing. Either way, the parameter is appended below, and a repeated
                    // parameter is stored twice.
                    if (!calcPrmsDict.TryGetValue(prmComponents.CalcultionBase, out lstCalcBasePrms))
                    {
                        lstCalcBasePrms = new List<MeasurementParameterBase>();
                        calcPrmsDict.Add(prmComponents.CalcultionBase, lstCalcBasePrms);
                    }
                    lstCalcBasePrms.Add(prmComponents);
                }
            }
        }

        /// <summary>
        /// Turns a stored sync-interval name and a historical period in seconds into fetch timing.
        /// Any name that does not parse falls back to ISN instead of throwing.
        /// </summary>
        private FetchParametersInfo GetFetchingInfo(string syncIntervalString, float fetchingHistoricalPeriod)
        {
            // An empty, null or unknown name makes TryParse fail, which selects ISN rather than
            // raising an error.
            if (!Enum.TryParse<IntervalSynchronized>(syncIntervalString, out var syncInterval))
            {
                syncInterval = IntervalSynchronized.ISN;
            }

            // ISN has no fixed interval, so the historical period is used both as the interval and
            // as the period, and no sync is requested.
            if (syncInterval == IntervalSynchronized.ISN)
            {
                return new FetchParametersInfo(fetchingHistoricalPeriod, fetchingHistoricalPeriod, SyncCasesEnum.WithoutSync, syncInterval);
            }

            // For any other interval, its length in seconds becomes the first argument of every
            // FetchParametersInfo returned below.
            SyncInterval interval = new SyncInterval(syncInterval);
            float intervalValue = (float)interval.TimeIntervalInSec;

            // A period of 0, or one equal to the interval, needs no sync. For example, with a
            // 900-second interval, a period of 0 gives (900, 0, WithoutSync) and a period of 900
            // gives (900, 900, WithoutSync). The comparison is exact float equality.
            if (fetchingHistoricalPeriod == 0 || fetchingHistoricalPeriod == intervalValue)
            {
                return new FetchParametersInfo(intervalValue, fetchingHistoricalPeriod, SyncCasesEnum.WithoutSync, syncInterval);
            }

            // Any other period, such as 3600 against a 900-second interval, gives (900, 3600,
            // SyncInScadaOnly).
            return new FetchParametersInfo(intervalValue, fetchingHistoricalPeriod, SyncCasesEnum.SyncInScadaOnly, syncInterval);
        }

        /// <summary>
        /// Reads rows of parameter code (column 0), composite quantity byte (column 1) and channel
        /// type string (column 2). Each row becomes parameters for every id in netwroksOrFeeders
        /// and every quantity part, and all of them are added to the set, so duplicates collapse
        /// under the set's equality.
        /// </summary>
        protected void BuildElectericalParameters(DbDataReader reader, List<uint> netwroksOrFeeders, ref HashSet<StandardMeasurementParameter> parameters)
        {
            while (reader.Read())
            {
                string paramCode = reader.GetString(0);
                byte quantity = reader.GetByte(1);
                string typeChannel = reader.GetString(2);

                // The code template is built once per row, not once per id, because only the '#'
                // placeholder differs between ids.
                var parameterCode = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(paramCode, typeChannel);
                // The enum name of the composite value is split on '_' into single quantity names.
                // For example, a name with two '_'-separated parts gives two factory calls per id,
                // so three ids give six calls for that row.
                string[] qualitiesSeparated = ((CompositeQuantityEnum)quantity).ToString().Split('_');

                foreach (uint networkOrFeeder in netwroksOrFeeders)
                {
                    // Replace swaps every '#' occurrence. A template without '#' yields the same
                    // code for every id.
                    string computedParameterCode = parameterCode.Replace("#", networkOrFeeder.ToString());
                    foreach (var quan in qualitiesSeparated)
                    {
                        Enum.TryParse<QuantityEnum>(quan, out var qEnum);
                        // The factory can return several parameters for one code and quantity, and
                        // each of them is kept.
                        var curParams = MeasurementParameterFactory.GenerateNewMesurmentParameter(computedParameterCode, qEnum, false);
                        foreach (MeasurementParameterBase parameter in curParams)
                        {
                            // The 'as' cast adds null for any non-standard parameter.
                            parameters.Add(parameter as StandardMeasurementParameter);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// update parametersGroupBaseMap by fecth from reader 
        /// </summary>
        /// <param name="parametersGroupBaseMap"> key=Group ->value[ key =CalculationBase]-> value(list fo parameter )</param>
        protected void BuildElectericalParameters(DbDataReader reader, List<uint> netwroksOrFeeders,
            ref Dictionary<Group, Dictionary<CalculationBase, List<StandardMeasurementParameter>>> parametersGroupBaseMap)
        {
            // Same row layout and expansion as the set overload, but each parameter is appended to
            // parametersGroupBaseMap by its Group and CalculationBase. Lists are not deduplicated,
            // so a parameter repeated across rows or ids appears more than once.
            while (reader.Read())
            {
                string paramCode = reader.GetString(0);
                byte quantity = reader.GetByte(1);
                string typeChannel = reader.GetString(2);

                var parameterCode = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(paramCode, typeChannel);
                string[] qualitiesSeparated = ((CompositeQuantityEnum)quantity).ToString().Split('_');


                foreach (uint networkOrFeeder in netwroksOrFeeders)
                {
                    string computedParameterCode = parameterCode.Replace("#", networkOrFeeder.ToString());
                    foreach (var quan in qualitiesSeparated)
                    {
                        Enum.TryParse<QuantityEnum>(quan, out var qEnum);
                        var curParams = MeasurementParameterFactory.GenerateNewMesurmentParameter(computedParameterCode, qEnum, false);
                        foreach (MeasurementParameterBase parameter in curParams)
                        {
                            // A non-standard parameter becomes null here, and reading its Group
                            // then throws.
                            StandardMeasurementParameter parameterComponent = parameter as StandardMeasurementParameter;

                            List<StandardMeasurementParameter> lstCalcBasePrms = null;
                            Dictionary<CalculationBase, List<StandardMeasurementParameter>> calcPrmsDict = null;
                            // A missing group gets a new calc-base dictionary and list, seeded
                            // with this parameter, before the group is inserted into the map.
                            if (!parametersGroupBaseMap.TryGetValue(parameterComponent.Group, out calcPrmsDict))
                            {
                                calcPrmsDict = new Dictionary<CalculationBase, List<StandardMeasurementParameter>>();
                                lstCalcBasePrms = new List<StandardMeasurementParameter>();
                                calcPrmsDict.Add(parameterComponent.CalcultionBase, lstCalcBasePrms);
                                lstCalcBasePrms.Add(parameterComponent);
                                parametersGroupBaseMap.Add(parameterComponent.Group, calcPrmsDict);
                            }
                            else
                            {
                                // An existing group may still lack this CalculationBase, so its
                                // list is created on demand before the append below.
                                if (!calcPrmsDict.TryGetValue(parameterComponent.CalcultionBase, out lstCalcBasePrms))
                                {
                                    lstCalcBasePrms = new List<StandardMeasurementParameter>();
                                    calcPrmsDict.Add(parameterComponent.CalcultionBase, lstCalcBasePrms);
                                }

                                lstCalcBasePrms.Add(parameterComponent);
                            }

                        }

                    }
                }
            }
        }
        /// <summary>
        /// add all parameters(std) in reader to parameters
        /// </summary>
        protected void BuildElectericalParameters(DbDataReader reader, List<uint> sourceNetworkOrFeederList, int resolutionNum, IntervalSynchronized intervalSynchronized,
           ref HashSet<string> paramSet)
        {
            // Reads code (column 0) and composite quantity (column 1), and builds a harmonic-free
            // code string for each id and quantity part. The string is added to paramSet, so
            // identical strings collapse.
            while (reader.Read())
            {
                string paramCode = reader.GetString(0);
                byte quantity = reader.GetByte(1);
                string resolution;

                // Column 2 is read only for Day resolution. Readers for other resolutions need
                // only two columns, and the caller's interval name is used as the resolution text
                // instead.
                if (resolutionNum == (int)ResolutionEnum.Day)
                {
                    resolution = reader.GetString(2);
                }
                else
                {
                    resolution = intervalSynchronized.ToString();
                }
                string[] qualitiesSeparated = ((CompositeQuantityEnum)quantity).ToString().Split('_');

                foreach (uint feederOrNetwork in sourceNetworkOrFeederList)
                {
                    // The raw row code is used here, unlike the overloads that first pass the code
                    // through GenerateNewMesurmentParameterStr.
                    string computedParameterCode = paramCode.Replace("#", feederOrNetwork.ToString());
                    foreach (var quan in qualitiesSeparated)
                    {
                        Enum.TryParse<QuantityEnum>(quan, out var qEnum);
                        // Only the first generated parameter is kept, and First() throws if the
                        // factory returns none.
                        var parameterstring = MeasurementParameterFactory.GenerateNewMesurmentParameter(computedParameterCode, qEnum, resolution, false)
                          .First().BuidCodeWithoutHarmonicFromParameter();
                        paramSet.Add(parameterstring);
                    }

                }


            }

        }
        /// <summary>
        /// update parametersGroupBaseMap by fecth from reader 
        /// </summary>
        /// <param name="parametersGroupBaseMap"> key=Group ->value[ key =CalculationBase]-> value(list fo parameter )</param>
        protected void BuildElectericalParameters(DbDataReader reader, List<uint> sourceNetworkOrFeederList, int resolutionNum, IntervalSynchronized intervalSynchronized,
            ref Dictionary<Group, Dictionary<CalculationBase, List<string>>> parametersGroupBaseMap)
        {
            // Same expansion as the string-set overload, but each harmonic-free code is appended
            // under its parameter's Group and CalculationBase, and duplicates are kept.
            while (reader.Read())
            {
                string paramCode = reader.GetString(0);
                byte quantity = reader.GetByte(1);
                string resolution;

                if (resolutionNum == (int)ResolutionEnum.Day)
                {
                    resolution = reader.GetString(2);
                }
                else
                {
                    resolution = intervalSynchronized.ToString();
                }
                string[] qualitiesSeparated = ((CompositeQuantityEnum)quantity).ToString().Split('_');
                foreach (uint feederOrNetwork in sourceNetworkOrFeederList)
                {
                    string computedParameterCode = paramCode.Replace("#", feederOrNetwork.ToString());
                    foreach (var quan in qualitiesSeparated)
                    {
                        Enum.TryParse<QuantityEnum>(quan, out var qEnum);
                        // The first generated parameter is cast to the standard type so that Group
                        // and CalculationBase can be read. A non-standard result gives null and
                        // throws on the Group lookup.
                        var parameter = MeasurementParameterFactory
                            .GenerateNewMesurmentParameter(computedParameterCode, qEnum, resolution, false).First() as StandardMeasurementParameter;

                        List<string> lstCalcBasePrms;
                        Dictionary<CalculationBase, List<string>> calcPrmsDict;
                        // New group: the map is seeded with this CalculationBase and a one-item
                        // list holding the code.
                        if (!parametersGroupBaseMap.TryGetValue(parameter.Group, out calcPrmsDict))
                        {
                            calcPrmsDict = new Dictionary<CalculationBase, List<string>>();
                            lstCalcBasePrms = new List<string>();
                            calcPrmsDict.Add(parameter.CalcultionBase, lstCalcBasePrms);
                            lstCalcBasePrms.Add(parameter.BuidCodeWithoutHarmonicFromParameter());
                            parametersGroupBaseMap.Add(parameter.Group, calcPrmsDict);
                        }
                        else
                        {
                            if (!calcPrmsDict.TryGetValue(parameter.CalcultionBase, out lstCalcBasePrms))
                            {
                                lstCalcBasePrms = new List<string>();
                                calcPrmsDict.Add(parameter.CalcultionBase, lstCalcBasePrms);
                            }

                            // The code string is rebuilt from the parameter itself, so it matches
                            // the string-set overload for the same row and id.
                            lstCalcBasePrms.Add(parameter.BuidCodeWithoutHarmonicFromParameter());
                        }

                    }

                }

            }

        }
        /// <summary>
        ///  add For all type of channel  add parameters in reader in List
        /// </summary>
        protected void BuildChannelParameters(DbDataReader reader, Dictionary<uint, ChannelTypeEnum> channels, int resolutionNum, IntervalSynchronized intervalSynchronized,
            ref HashSet<string> paramSet)
        {
            // Reads code (column 0), composite quantity (column 1), resolution (column 2, read
            // only when resolutionNum is 2) and supported channel type (column 3). Codes are
            // produced only for channels whose type the row supports.
            while (reader.Read())
            {
                string paramCode = reader.GetString(0);
                byte quantity = reader.GetByte(1);
                string resolution;

                if (resolutionNum == 2)
                {
                    resolution = reader.GetString(2);
                }
                else
                {
                    resolution = intervalSynchronized.ToString();
                }

                string[] qualitiesSeparated = ((CompositeQuantityEnum)quantity).ToString().Split('_');
                // The support flag is read from the row before the channel loop, because each
                // channel's type is checked against it.
                var supportChannelType = (SupportChannelTypeEnum)reader.GetByte(3);
                // The template is built from the code and the resolution, and '#' is then replaced
                // by each channel key.
                var parameterWithoutChannelCodeId = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(paramCode, resolution);

                foreach (var channel in channels)
                {
                    string parameterCode = parameterWithoutChannelCodeId.Replace("#", channel.Key.ToString());

                    // Channels whose type fails this check contribute nothing for this row.
                    if (SupportChannelTypeUtil.IsChannelSupportType(supportChannelType, channel.Value))
                    {
                        foreach (var quan in qualitiesSeparated)
                        {
                            Enum.TryParse<QuantityEnum>(quan, out var qEnum);
                            foreach (var measurementParameter in MeasurementParameterFactory.GenerateNewMesurmentParameter(parameterCode, qEnum, false))
                            {
                                // Every parameter the factory returns is reduced to its
                                // harmonic-free code, and the set keeps only one copy of each.
                                paramSet.Add(measurementParameter.BuidCodeWithoutHarmonicFromParameter());
                            }
                        }
                    }
                }
            }


        }
        /// <summary>
        ///  add For all type of channel parameters in reader in parametersGroupBaseMap
        /// </summary>
        /// <param name="parametersGroupBaseMap"> key=Group ->value[ key =CalculationBase]-> value(list fo parameter )</param>
        protected void BuildChannelParameters(DbDataReader reader, Dictionary<uint, ChannelTypeEnum> channels, int resolutionNum, IntervalSynchronized intervalSynchronized,
             ref Dictionary<Group, Dictionary<CalculationBase, List<string>>> parametersGroupBaseMap)
        {
            // Same filtering as the set overload, but the codes are grouped by each parameter's
            // Group and CalculationBase, with duplicates kept.
            while (reader.Read())
            {
                string paramCode = reader.GetString(0);
                byte quantity = reader.GetByte(1);
                string resolution;

                if (resolutionNum == 2)
                {
                    resolution = reader.GetString(2);
                }
                else
                {
                    resolution = intervalSynchronized.ToString();
                }


                string[] qualitiesSeparated = ((CompositeQuantityEnum)quantity).ToString().Split('_');
                var supportChannelType = (SupportChannelTypeEnum)reader.GetByte(3);
                var parameterWithoutChannelCodeId = MeasurementParameterFactory.GenerateNewMesurmentParameterStr(paramCode, resolution);

                foreach (var channel in channels)
                {
                    string parameterCode = parameterWithoutChannelCodeId.Replace("#", channel.Key.ToString());

                    if (SupportChannelTypeUtil.IsChannelSupportType(supportChannelType, channel.Value))
                    {
                        foreach (var quan in qualitiesSeparated)
                        {
                            Enum.TryParse<QuantityEnum>(quan, out var qEnum);
                            // Grouping uses the standard-parameter view, while the stored code is
                            // built from the original parameter object.
                            foreach (var measurementParameter in MeasurementParameterFactory.GenerateNewMesurmentParameter(parameterCode, qEnum, false))
                            {
                                StandardMeasurementParameter parameterComponent = measurementParameter as StandardMeasurementParameter;

                                List<string> lstCalcBasePrms;
                                Dictionary<CalculationBase, List<string>> calcPrmsDict;
                                // A missing group is created with this CalculationBase and a
                                // one-code list before insertion into the map.
                                if (!parametersGroupBaseMap.TryGetValue(parameterComponent.Group, out calcPrmsDict))
                                {
                                    calcPrmsDict = new Dictionary<CalculationBase, List<string>>();
                                    lstCalcBasePrms = new List<string>();
                                    calcPrmsDict.Add(parameterComponent.CalcultionBase, lstCalcBasePrms);
                                    lstCalcBasePrms.Add(measurementParameter.BuidCodeWithoutHarmonicFromParameter());
                                    parametersGroupBaseMap.Add(parameterComponent.Group, calcPrmsDict);
                                }
                                else
                                {
                                    if (!calcPrmsDict.TryGetValue(parameterComponent.CalcultionBase, out lstCalcBasePrms))
                                    {
                                        lstCalcBasePrms = new List<string>();
                                        calcPrmsDict.Add(parameterComponent.CalcultionBase, lstCalcBasePrms);
                                    }

                                    lstCalcBasePrms.Add(measurementParameter.BuidCodeWithoutHarmonicFromParameter());
                                }
                            }

                        }
                    }
                }

            }

        }
        /// <summary>
        /// Reads code (column 0), composite quantity (column 1), supported channel type (column 2)
        /// and measurement group (column 3). For each channel accepted by
        /// GetNetworkFeederParameter, it adds channel and network/feeder codes with a quantity
        /// suffix to parameters. Codes whose measurement group is AUTO_FETCH also go to
        /// autoCalcParameters.
        /// </summary>
        protected void BuildChannelParameters(DbDataReader reader, long timeStamp, Dictionary<uint, ChannelTypeEnum> channels, uint feederID, uint networkID, TopologyEnum topology
              , ref Dictionary<Tuple<uint, uint>, Tuple<TagConfigEnum, string>> channelConfig,
              ref HashSet<string> parameters, ref HashSet<string> autoCalcParameters)
        {
            while (reader.Read())
            {
                string paramCode = reader.GetString(0);
                // Quantity parts are kept in one suffix with '#' in place of '_'. For example, a
                // composite name with parts X and Y turns code C into "C#X#Y".
                string quantity = ((CompositeQuantityEnum)reader.GetByte(1)).ToString().Replace('_', '#');
                SupportChannelTypeEnum supportChannelType = (SupportChannelTypeEnum)reader.GetByte(2);
                // This byte is later compared with FetchingMethodEnum.AUTO_FETCH to choose
                // auto-calculated parameters.
                byte measurementGroup = reader.GetByte(3);

                foreach (var channel in channels)
                {
                    string channelParameterCode = paramCode.Replace("#", channel.Key.ToString());

                    // When the helper returns false, the channel is skipped. When it returns true,
                    // it also reports whether the result is a feeder case, plus an optional
                    // network/feeder code and any feeder-computed codes.
                    if (GetNetworkFeederParameter(paramCode, channel.Key, supportChannelType, timeStamp, feederID, networkID, topology, ref channelConfig, out string networkFeederCode,
                        out bool isFeeder, out IEnumerable<string> feederComputedParameters))
                    {
                        // In the feeder case, only the helper's computed codes are added, and the
                        // channel's own code is not.
                        if (isFeeder)
                        {
                            foreach (string computedParameter in feederComputedParameters)
                            {
                                parameters.Add(computedParameter + "#" + quantity);
                            }

                            // The feeder case never adds to autoCalcParameters, whatever the
                            // measurement group is.
                            continue;
                        }

                        // The channel code is added to parameters in every non-feeder case, and
                        // also to autoCalcParameters when this flag is true.
                        bool isAutoCalculated = measurementGroup == (byte)FetchingMethodEnum.AUTO_FETCH;

                        parameters.Add(channelParameterCode + "#" + quantity);

                        if (isAutoCalculated)
                        {
                            autoCalcParameters.Add(channelParameterCode + "#" + quantity);
                        }

                        // The extra network/feeder code is added only when the helper returned a
                        // non-empty one, and it gets the same auto-calc treatment as the channel
                        // code.
                        if (!string.IsNullOrEmpty(networkFeederCode))
                        {
                            parameters.Add(networkFeederCode + "#" + quantity);

                            if (isAutoCalculated)
                            {
                                autoCalcParameters.Add(networkFeederCode + "#" + quantity);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds codes for instant values. Each row's SupportInstantParameterEnum (column 3), the
        /// feeder flag from GetMostUpdateNetworkFeederParameter and isRealTimeOperation together
        /// decide which codes are added and with which quantity suffix.
        /// </summary>
        protected void BuildInstantChannelParameters(DbDataReader reader, Dictionary<uint, ChannelTypeEnum> channels, uint feederID, uint networkID, TopologyEnum topology
             , bool isRealTimeOperation, ref Dictionary<Tuple<uint, uint>, Tuple<TagConfigEnum, string>> channelConfig, ref HashSet<string> parameters)
        {
            while (reader.Read())
            {
                string parameterCode = reader.GetString(0);
                byte quantity = reader.GetByte(1);
                SupportChannelTypeEnum supportChannelType = (SupportChannelTypeEnum)reader.GetByte(2);
                // Column 2 holds the channel-type support flag and column 3 holds the
                // instant-support level, which is the reverse of the order used in the channel
                // builder above.
                SupportInstantParameterEnum supported = (SupportInstantParameterEnum)reader.GetByte(3);

                // Rows marked No add nothing for any channel.
                if (supported != SupportInstantParameterEnum.No)
                {
                    foreach (var channel in channels)
                    {
                        string channelParameterCode = parameterCode.Replace("#", channel.Key.ToString());

                        // This helper takes no timestamp, unlike GetNetworkFeederParameter, and
                        // channels it rejects are skipped.
                        if (GetMostUpdateNetworkFeederParameter(parameterCode, channel.Key, supportChannelType, feederID, networkID, topology, ref channelConfig, out string networkFeederCode,
                            out bool isFeeder, out IEnumerable<string> feederComputedParameters))
                        {
                            // Feeder case: the helper's computed codes are added and the channel
                            // code is not. Only the suffix changes with the operation mode and
                            // support level.
                            if (isFeeder)
                            {
                                if (isRealTimeOperation)
                                {
                                    // In real time, Active rows add nothing in the feeder case.
                                    // Every other level adds every quantity part of the composite,
                                    // joined with '#'.
                                    if (supported != SupportInstantParameterEnum.Active)
                                    {
                                        CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)quantity;
                                        string quantitiesText = GetAllQuantities(compositeQuantity).Replace("_", "#");

                                        foreach (string computedParameter in feederComputedParameters)
                                        {
                                            parameters.Add(computedParameter + "#" + quantitiesText);
                                        }
                                    }
                                }
                                else
                                {
                                    // Outside real time, the suffix is the single sample quantity,
                                    // unless the row is Cumulative, in which case all quantity
                                    // parts are used.
                                    string quantitiesText = SAMPLE_QUATNTITY;

                                    if (supported == SupportInstantParameterEnum.Cumulative)
                                    {
                                        CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)quantity;
                                        quantitiesText = GetAllQuantities(compositeQuantity).Replace("_", "#");
                                    }

                                    foreach (string computedParameter in feederComputedParameters)
                                    {
                                        parameters.Add(computedParameter + "#" + quantitiesText);
                                    }
                                }
                            }
                            else
                            {
                                // Non-feeder case: the channel code and any non-empty
                                // network/feeder code are added together with the same suffix.
                                if (isRealTimeOperation)
                                {
                                    if (supported != SupportInstantParameterEnum.Active)
                                    {
                                        CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)quantity;
                                        string quantitiesText = GetAllQuantities(compositeQuantity).Replace("_", "#");

                                        parameters.Add(channelParameterCode + "#" + quantitiesText);

                                        if (!string.IsNullOrEmpty(networkFeederCode))
                                        {
                                            parameters.Add(networkFeederCode + "#" + quantitiesText);
                                        }
                                    }
                                }
                                else if (supported == SupportInstantParameterEnum.Cumulative)
                                {
                                    // Outside real time, Cumulative rows get every quantity part
                                    // as their suffix.
                                    CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)quantity;
                                    string quantitiesText = GetAllQuantities(compositeQuantity).Replace("_", "#");

                                    parameters.Add(channelParameterCode + "#" + quantitiesText);

                                    if (!string.IsNullOrEmpty(networkFeederCode))
                                    {
                                        parameters.Add(networkFeederCode + "#" + quantitiesText);
                                    }
                                }
                                else if (supported == SupportInstantParameterEnum.SampleOnly)
                                {
                                    // SampleOnly rows add codes only when IsSampleQuantity accepts
                                    // the composite, and then use the sample quantity as the
                                    // suffix.
                                    CompositeQuantityEnum compositeQuantity = (CompositeQuantityEnum)quantity;

                                    if (IsSampleQuantity(compositeQuantity))
                                    {
                                        parameters.Add(channelParameterCode + "#" + SAMPLE_QUATNTITY);

                                        if (!string.IsNullOrEmpty(networkFeederCode))
                                        {
                                            parameters.Add(networkFeederCode + "#" + SAMPLE_QUATNTITY);
                                        }
                                    }
                                }
                                else
                                {
                                    // The remaining levels add one code only: an Active row whose
                                    // quantity is exactly ACTIVE and which has a network/feeder
                                    // code adds that code with the QSUM suffix. The channel code
                                    // itself is not added in this case.
                                    if (supported == SupportInstantParameterEnum.Active && quantity == (byte)CompositeQuantityEnum.ACTIVE && !string.IsNullOrEmpty(networkFeederCode))
                                    {
                                        parameters.Add(networkFeederCode + "#" + QuantityEnum.QSUM.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

    }
}
