/*
 * Works out which of the requested measurement parameters the gateway can serve, and maps the
 * gateway's results back to the parameters that were asked for. CheckPrmsInGatewayMap first holds
 * the read lock and sorts each request three ways: answered from the shared
 * RequestedParamToSupportedParam cache, already known to be unsupported, or needing a gateway
 * query. Phasor angles are swapped for harmonic, fundamental or ten-minute substitutes at this
 * step. It then holds the write lock, asks IsParamSupportedInGatewayMapping, caches the answers,
 * converts refused parameters between channel and network-feeder form and asks once more. The
 * BuildOrignialPrmsFromReturnedGatewayMsrPrms overloads use the converted-to-original maps to put
 * returned values back under the original parameters.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Components
{
    public partial class FENROBEXPhysicalComponent : FENROBEXLocalComponent
    {
        #region Members and fields      
        /// <summary>
        /// Resolves the requested parameters against the gateway mapping, converting the ones the gateway does not support directly when possible
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="isRealTimeParameters"></param>
        public void CheckPrmsInGatewayMap(List<MeasurementParameterBase> parameters, bool isRealTimeParameters, out HashSet<MeasurementParameterBase> requestParameterList,
            ref Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> convertedParamsToOriginals, out HashSet<MeasurementParameterBase> notSupportedParameters,
            ref Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> phasorAndAmpParamTpOriginalMapping)
        {
            // Maps each parameter that needs a second gateway query to the replacement actually
            // sent. Its values feed the second query; because it is keyed by the original, a
            // repeated original keeps only its last replacement.
            Dictionary<MeasurementParameterBase, MeasurementParameterBase> outPrms = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();
            // Both out sets are created new on every call, so an empty parameter list gives empty
            // sets and nothing is asked of the gateway.
            notSupportedParameters = new HashSet<MeasurementParameterBase>();
            requestParameterList = new HashSet<MeasurementParameterBase>();

            // Parameters the cache cannot answer and that must go to the first gateway query.
            // Being a HashSet, parameters that compare equal are asked for only once, even when
            // several originals produce the same substitute.
            HashSet<MeasurementParameterBase> convertedPrmsTmp = new HashSet<MeasurementParameterBase>();
            // Get the parameter list from the last fetched gateway configuration  
            prmsInGatewayMapLock.EnterReadLock();
            try
            {
                foreach (MeasurementParameterBase parameter in parameters)
                {
                    // A cache hit skips all conversion work; the cached supported list is used in
                    // the final else branch.
                    if (!RequestedParamToSupportedParam.TryGetValue(parameter, out List<MeasurementParameterBase> supportedPrms))
                    {
                        // A parameter that an earlier call recorded as unsupported is reported
                        // again straight away, without a new gateway query.
                        if (NotSupportedParametersForInstanceData.Contains(parameter))
                        {
                            notSupportedParameters.Add(parameter);
                            continue;
                        }
                        var paramAsStd = parameter as StandardMeasurementParameter;
                        // The cast to object makes this a plain reference null check, so any
                        // overloaded == operator on the parameter type is bypassed.
                        if ((object)paramAsStd != null && paramAsStd.Group == Group.PhasorAngles)
                        {
                            // The gateway's phasor-angle mode comes from its last fetched
                            // configuration. When that entry or its value is missing,
                            // fifty_sixty_hz is used.
                            var angleMode = GetLastConfiguration(StandardConfigurationEnum.GatwaySupportPhasorAngle) as ConfigurationParameterAndValue;
                            GatwaySupportPhasorAngleEnum angleSupport = GatwaySupportPhasorAngleEnum.fifty_sixty_hz;
                            // If the string does not parse, Enum.TryParse leaves angleSupport at
                            // the enum's zero value, not at the fifty_sixty_hz default set above.
                            if (angleMode != null && angleMode.ConfigurationValue != null)
                                Enum.TryParse<GatwaySupportPhasorAngleEnum>((angleMode.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<string>).Value, out angleSupport);

                            switch (angleSupport)
                            {

                                // The angle is queried unchanged and gets no entry in the
                                // substitute map, so any result stays under its own name.
                                case GatwaySupportPhasorAngleEnum.none:
                                    //Just treat it as if it does not support any angle
                                    convertedPrmsTmp.Add(parameter);
                                    break;
                                // The angle is replaced by two substitutes: an instantaneous first
                                // harmonic in the Harmonics_Interharmonics group, and a ten-minute
                                // average in the TenMinutePhasor group. Each substitute is
                                // recorded in phasorAndAmpParamTpOriginalMapping against this
                                // angle so its results can be routed back.
                                case GatwaySupportPhasorAngleEnum.fifty_sixty_hz:
                                    //Use Harmonic angle with avg type instantaneous and 10 minutes avg type(Special group only for this)
                                    var handledParamInstantaneous = parameter.Clone() as StandardMeasurementParameter;
                                    handledParamInstantaneous.Group = Group.Harmonics_Interharmonics;
                                    handledParamInstantaneous.HarmonicNum = 1;
                                    handledParamInstantaneous.AvgType = AvgCalculationType.Instantaneous;
                                    handledParamInstantaneous.IsHarmonicParameter = true;
                                    var new10MinutesParam = parameter.Clone() as StandardMeasurementParameter;
                                    new10MinutesParam.Group = Group.TenMinutePhasor;
                                    new10MinutesParam.AvgType = AvgCalculationType.Avg10minuts;
                                    convertedPrmsTmp.Add(new10MinutesParam);
                                    convertedPrmsTmp.Add(handledParamInstantaneous);
                                    // Get-or-create, so one substitute can collect several
                                    // original angles when their clones compare equal. Plain
                                    // assignment would lose the earlier originals.
                                    if (!phasorAndAmpParamTpOriginalMapping.TryGetValue(handledParamInstantaneous, out HashSet<MeasurementParameterBase> originalTmp))
                                    {
                                        originalTmp = new HashSet<MeasurementParameterBase>();
                                        phasorAndAmpParamTpOriginalMapping[handledParamInstantaneous] = originalTmp;
                                    }
                                    originalTmp.Add(parameter);
                                    if (!phasorAndAmpParamTpOriginalMapping.TryGetValue(new10MinutesParam, out HashSet<MeasurementParameterBase> originalTmp1))
                                    {
                                        originalTmp1 = new HashSet<MeasurementParameterBase>();
                                        phasorAndAmpParamTpOriginalMapping[new10MinutesParam] = originalTmp1;
                                    }
                                    originalTmp1.Add(parameter);

                                    break;
                                // Same pair of substitutes as the previous case, except the
                                // instantaneous one is in the Fundamental group instead of the
                                // harmonic group.
                                case GatwaySupportPhasorAngleEnum.fifty_60_Hz:
                                    //Here add fundamental 
                                    var fundamentalParamInstantaneous = parameter.Clone() as StandardMeasurementParameter;
                                    fundamentalParamInstantaneous.Group = Group.Fundamental;
                                    fundamentalParamInstantaneous.HarmonicNum = 1;
                                    fundamentalParamInstantaneous.AvgType = AvgCalculationType.Instantaneous;
                                    fundamentalParamInstantaneous.IsHarmonicParameter = true;
                                    // Only start-of-interval and end-of-interval bases are
                                    // changed, to ad hoc with sync after message. Any other base
                                    // is kept as cloned, and the ten-minute substitute keeps the
                                    // original base.
                                    if (fundamentalParamInstantaneous.CalcultionBase == CalculationBase.At_Start_of_Time_interval || fundamentalParamInstantaneous.CalcultionBase == CalculationBase.At_End_of_Time_interval)
                                    {
                                        fundamentalParamInstantaneous.CalcultionBase = CalculationBase.Ad_Hoc;
                                        fundamentalParamInstantaneous.SyncInterval = new SyncInterval(IntervalSynchronized.Sync_After_Message);
                                    }
                                    var newFundamentalMinutesParam = parameter.Clone() as StandardMeasurementParameter;
                                    newFundamentalMinutesParam.Group = Group.TenMinutePhasor;
                                    newFundamentalMinutesParam.AvgType = AvgCalculationType.Avg10minuts;
                                    convertedPrmsTmp.Add(newFundamentalMinutesParam);
                                    convertedPrmsTmp.Add(fundamentalParamInstantaneous);
                                    if (!phasorAndAmpParamTpOriginalMapping.TryGetValue(fundamentalParamInstantaneous, out HashSet<MeasurementParameterBase> originalTmp2))
                                    {
                                        originalTmp2 = new HashSet<MeasurementParameterBase>();
                                        phasorAndAmpParamTpOriginalMapping[fundamentalParamInstantaneous] = originalTmp2;
                                    }
                                    originalTmp2.Add(parameter);
                                    if (!phasorAndAmpParamTpOriginalMapping.TryGetValue(newFundamentalMinutesParam, out HashSet<MeasurementParameterBase> originalTmp3))
                                    {
                                        originalTmp3 = new HashSet<MeasurementParameterBase>();
                                        phasorAndAmpParamTpOriginalMapping[newFundamentalMinutesParam] = originalTmp3;
                                    }
                                    originalTmp3.Add(parameter);
                                    break;
                                // Asks for an instantaneous fundamental and a ten-minute
                                // fundamental at harmonic 1, both with the same interval-base
                                // replacement. A network-feeder angle on a single phase also gets
                                // an average-phase ten-minute request, so one angle can map to
                                // three substitutes.
                                case GatwaySupportPhasorAngleEnum.hz50_60Hz_special_Set:
                                    {
                                        var fundamentalParamInstantaneousSpecial = parameter.Clone() as StandardMeasurementParameter;
                                        fundamentalParamInstantaneousSpecial.Group = Group.Fundamental;
                                        fundamentalParamInstantaneousSpecial.HarmonicNum = 1;
                                        fundamentalParamInstantaneousSpecial.AvgType = AvgCalculationType.Instantaneous;
                                        fundamentalParamInstantaneousSpecial.IsHarmonicParameter = true;
                                        if (fundamentalParamInstantaneousSpecial.CalcultionBase == CalculationBase.At_Start_of_Time_interval || fundamentalParamInstantaneousSpecial.CalcultionBase == CalculationBase.At_End_of_Time_interval)
                                        {
                                            fundamentalParamInstantaneousSpecial.CalcultionBase = CalculationBase.Ad_Hoc;
                                            fundamentalParamInstantaneousSpecial.SyncInterval = new SyncInterval(IntervalSynchronized.Sync_After_Message);
                                        }
                                        var new10MinutesParamFundamentalSpecial = parameter.Clone() as StandardMeasurementParameter;
                                        new10MinutesParamFundamentalSpecial.Group = Group.TenMinuteFundamental;
                                        new10MinutesParamFundamentalSpecial.HarmonicNum = 1;
                                        new10MinutesParamFundamentalSpecial.AvgType = AvgCalculationType.Avg10minuts;
                                        new10MinutesParamFundamentalSpecial.IsHarmonicParameter = true;

                                        if (new10MinutesParamFundamentalSpecial.CalcultionBase == CalculationBase.At_Start_of_Time_interval || new10MinutesParamFundamentalSpecial.CalcultionBase == CalculationBase.At_End_of_Time_interval)
                                        {
                                            new10MinutesParamFundamentalSpecial.CalcultionBase = CalculationBase.Ad_Hoc;
                                            new10MinutesParamFundamentalSpecial.SyncInterval = new SyncInterval(IntervalSynchronized.Sync_After_Message);
                                        }
                                        // Only a network feeder parameter carries a phase here;
                                        // any other type skips the average-phase request.
                                        if (parameter is NetworkFeederMeasurementParameter && (parameter as NetworkFeederMeasurementParameter).Phase != PhaseMeasurementEnum.Average)
                                        {
                                            var averagePhase10MinutesParam = parameter.Clone() as NetworkFeederMeasurementParameter;
                                            averagePhase10MinutesParam = parameter.Clone() as NetworkFeederMeasurementParameter;
                                            averagePhase10MinutesParam.Group = Group.TenMinuteFundamental;
                                            averagePhase10MinutesParam.Phase = PhaseMeasurementEnum.Average;
                                            averagePhase10MinutesParam.HarmonicNum = 1;
                                            averagePhase10MinutesParam.AvgType = AvgCalculationType.Avg10minuts;
                                            averagePhase10MinutesParam.IsHarmonicParameter = true;
                                            convertedPrmsTmp.Add(averagePhase10MinutesParam);
                                            if (!phasorAndAmpParamTpOriginalMapping.TryGetValue(averagePhase10MinutesParam, out HashSet<MeasurementParameterBase> originalsTmp4))
                                            {
                                                originalsTmp4 = new HashSet<MeasurementParameterBase>();
                                                phasorAndAmpParamTpOriginalMapping[averagePhase10MinutesParam] = originalsTmp4;
                                            }
                                            originalsTmp4.Add(parameter);
                                        }
                                        // All substitutes of this case point back to the same
                                        // original angle. When the angle is rebuilt from results,
                                        // every one of them contributes.
                                        convertedPrmsTmp.Add(new10MinutesParamFundamentalSpecial);
                                        convertedPrmsTmp.Add(fundamentalParamInstantaneousSpecial);
                                        if (!phasorAndAmpParamTpOriginalMapping.TryGetValue(fundamentalParamInstantaneousSpecial, out HashSet<MeasurementParameterBase> originalTmp5))
                                        {
                                            originalTmp5 = new HashSet<MeasurementParameterBase>();
                                            phasorAndAmpParamTpOriginalMapping[fundamentalParamInstantaneousSpecial] = originalTmp5;
                                        }
                                        originalTmp5.Add(parameter);
                                        if (!phasorAndAmpParamTpOriginalMapping.TryGetValue(new10MinutesParamFundamentalSpecial, out HashSet<MeasurementParameterBase> originalTmp6))
                                        {
                                            originalTmp6 = new HashSet<MeasurementParameterBase>();
                                            phasorAndAmpParamTpOriginalMapping[new10MinutesParamFundamentalSpecial] = originalTmp6;
                                        }
                                        originalTmp6.Add(parameter);

                                    }
                                    break;
                                // Any other mode adds nothing. The angle is then neither queried,
                                // nor answered, nor reported as unsupported.
                                default:
                                    break;
                            }
                        }
                        else if ((object)paramAsStd != null && paramAsStd.Group == Group.TenMinutePhasor)
                        {
                            var StandardSarameterpramsInGatewayMapLock = parameter.Clone() as StandardMeasurementParameter;
                            StandardSarameterpramsInGatewayMapLock.Quantity = QuantityEnum.Polar_rectangular;
                            StandardSarameterpramsInGatewayMapLock.SyncInterval = new SyncInterval(IntervalSynchronized.Sync_Immediately);
                            outPrms[parameter] = StandardSarameterpramsInGatewayMapLock;
                            // Entries in the caller's ref dictionary are added to and never
                            // cleared here. If the caller passes the same dictionary again,
                            // entries from earlier calls remain.
                            if (!convertedParamsToOriginals.TryGetValue(StandardSarameterpramsInGatewayMapLock, out var tmpo))
                            {
                                tmpo = new HashSet<MeasurementParameterBase>();
                                convertedParamsToOriginals[StandardSarameterpramsInGatewayMapLock] = tmpo;
                            }
                            tmpo.Add(parameter);
                            convertedPrmsTmp.Add(StandardSarameterpramsInGatewayMapLock);
                        }
                        else
                        {
                            //Supported but configuration not here yet
                            convertedPrmsTmp.Add(parameter);
                        }
                    }
                    else
                    {
                        // Cache hit. Every cached supported parameter joins the request. When the
                        // list does not contain the requested parameter itself, it was a
                        // substitute or conversion, so each entry is mapped back to the requested
                        // parameter. Example: an angle cached as [harmonic-1 instantaneous,
                        // ten-minute] adds both and maps both to the angle.
                        requestParameterList.UnionWith(supportedPrms);
                        if (!supportedPrms.Contains(parameter))
                            foreach (var item in supportedPrms)
                            {
                                if (!convertedParamsToOriginals.TryGetValue(item, out HashSet<MeasurementParameterBase> parmPairs))
                                {
                                    parmPairs = new HashSet<MeasurementParameterBase>();
                                    convertedParamsToOriginals[item] = parmPairs;
                                }
                                parmPairs.Add(parameter);
                            }
                    }
                }
            }
            finally
            {
                prmsInGatewayMapLock.ExitReadLock();
            }

            // Parameters the gateway refuses in the first query. Each of them gets one
            // channel/network-feeder conversion attempt before it is reported as unsupported.
            List<MeasurementParameterBase> languageNotSupported = new List<MeasurementParameterBase>();
            // The write lock is taken only when something has to be queried. The read lock was
            // released first, so the two phases do not run under one continuous lock.
            if (convertedPrmsTmp.Count > 0)
            {
                // Exclusive access is needed because this phase adds to
                // RequestedParamToSupportedParam and NotSupportedParametersForInstanceData.
                prmsInGatewayMapLock.EnterWriteLock();
                try
                {
                    // Each reply group is a flat string list with one record per parameter. A
                    // record is name and support flag, plus the calculation base for real-time
                    // requests. Example: a real-time list [p1, "true", base, p2, "false", base] is
                    // read at indices 0 and 3.
                    foreach (var groupOfParams in IsParamSupportedInGatewayMapping(convertedPrmsTmp.ToList(), isRealTimeParameters).GetAllConfigurationsParameterAndValues())
                    {
                        var parmsStep = 2;
                        if (isRealTimeParameters)
                        {
                            parmsStep = 3;
                        }
                        var parmStringList = (groupOfParams.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<FENROBEX.Data.Common.Values.ListValuesContainer<string>>).Value.ToList();

                        for (int i = 0; i < parmStringList.Count; i = i + parmsStep)
                        {
                            // The parameter is rebuilt from its name string. Lookups in the maps
                            // filled earlier depend on the rebuilt object comparing equal to the
                            // clone that was sent.
                            var paramOutMPB = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(parmStringList[i], FENROBEXType.REAL4, null, true);
                            bool supportsIt;
                            // A flag that cannot be parsed leaves supportsIt false, so that
                            // parameter is treated as refused.
                            bool.TryParse(parmStringList[i + 1], out supportsIt);
                            if (supportsIt)
                            {
                                if (isRealTimeParameters)
                                {
                                    CalculationBase baseTmp;
                                    // For real-time data, the gateway-reported calculation base
                                    // replaces the requested one on a clone. An unparseable base
                                    // gives the enum's zero value.
                                    Enum.TryParse<CalculationBase>(parmStringList[i + 2], out baseTmp);
                                    var paramOutMPBTmp = paramOutMPB.Clone() as MeasurementParameterBase;
                                    //Instantaneous parameter can change base
                                    paramOutMPBTmp.CalcultionBase = baseTmp;
                                    requestParameterList.Add(paramOutMPBTmp);
                                    // A phasor substitute is cached under its original angles.
                                    // Entries are appended because one angle has several
                                    // substitutes. Any other parameter is cached under itself, and
                                    // its entry is replaced.
                                    if (phasorAndAmpParamTpOriginalMapping.TryGetValue(paramOutMPB, out HashSet<MeasurementParameterBase> orginalsTmp))
                                    {
                                        foreach (var item in orginalsTmp)
                                        {
                                            if (!RequestedParamToSupportedParam.TryGetValue(item, out var tmpList))
                                            {
                                                tmpList = new List<MeasurementParameterBase>();
                                                RequestedParamToSupportedParam[item] = tmpList;
                                            }
                                            tmpList.Add(paramOutMPBTmp);
                                        }
                                    }
                                    else
                                        RequestedParamToSupportedParam[paramOutMPB] = new List<MeasurementParameterBase>() { paramOutMPBTmp };
                                }
                                else
                                {
                                    // Non-real-time results carry no base, so the rebuilt
                                    // parameter is both requested and cached as its own supported
                                    // form.
                                    requestParameterList.Add(paramOutMPB);
                                    RequestedParamToSupportedParam[paramOutMPB] = new List<MeasurementParameterBase>() { paramOutMPB };
                                }
                            }
                            else
                            {
                                //here should be go for the conversions check
                                languageNotSupported.Add(paramOutMPB);
                            }
                        }
                    }

                    if (languageNotSupported.Count > 0)
                    {
                        // A channel parameter is tried as a network-feeder parameter and the
                        // reverse. Any other type, or a failed conversion (null), is reported as
                        // unsupported.
                        foreach (var scannedPrm in languageNotSupported)
                        {
                            var paramAsChannel = scannedPrm as FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter;

                            if (paramAsChannel != null)
                            {
                                var convertedParam = ConvertChannelToNetwrokFeeder(paramAsChannel);
                                if (convertedParam != null)
                                {
                                    outPrms[scannedPrm] = convertedParam;

                                    if (!convertedParamsToOriginals.TryGetValue(convertedParam, out var tmpo))
                                    {
                                        tmpo = new HashSet<MeasurementParameterBase>();
                                        convertedParamsToOriginals[convertedParam] = tmpo;
                                    }
                                    // For a real-time phasor substitute, the converted parameter
                                    // maps straight to the original angles rather than to the
                                    // substitute. Returned values then reach the angle in one
                                    // lookup.
                                    if (isRealTimeParameters && phasorAndAmpParamTpOriginalMapping.TryGetValue(scannedPrm, out HashSet<MeasurementParameterBase> originalsTmp))
                                    {
                                        foreach (var item in originalsTmp)
                                        { 
                                            tmpo.Add(item);
                                        }
                                    }
                                    else
                                        tmpo.Add(scannedPrm);
                                }
                                else
                                    UpdateNotSupportedParameter(isRealTimeParameters, notSupportedParameters, phasorAndAmpParamTpOriginalMapping, scannedPrm);

                            }
                            else
                            {
                                var paramAsNetworkFeeder = scannedPrm as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                                if (paramAsNetworkFeeder != null)
                                {
                                    var convertedParam = ConvertNetwrokFeederToChannel(paramAsNetworkFeeder);
                                    if (convertedParam != null)
                                    {
                                        outPrms[scannedPrm] = convertedParam;

                                        if (!convertedParamsToOriginals.TryGetValue(convertedParam, out var tmpo))
                                        {
                                            tmpo = new HashSet<MeasurementParameterBase>();
                                            convertedParamsToOriginals[convertedParam] = tmpo;
                                        }
                                        if (isRealTimeParameters && phasorAndAmpParamTpOriginalMapping.TryGetValue(scannedPrm, out HashSet<MeasurementParameterBase> originalsTmp))
                                        {
                                            foreach (var item in originalsTmp)
                                            {
                                                tmpo.Add(item);
                                            }
                                        }
                                        else
                                            tmpo.Add(scannedPrm);
                                    }
                                    else
                                        UpdateNotSupportedParameter(isRealTimeParameters, notSupportedParameters, phasorAndAmpParamTpOriginalMapping, scannedPrm);
                                }
                                else
                                    UpdateNotSupportedParameter(isRealTimeParameters, notSupportedParameters, phasorAndAmpParamTpOriginalMapping, scannedPrm);
                            }
                        }
                        // The second query covers every replacement in outPrms. This includes the
                        // ten-minute phasor clones from phase one along with the conversions just
                        // made.
                        if (outPrms.Count > 0)
                        {
                            foreach (var groupOfParams in IsParamSupportedInGatewayMapping(outPrms.Values.ToList(), isRealTimeParameters).GetAllConfigurationsParameterAndValues())
                            {
                                var parmStringList = (groupOfParams.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<FENROBEX.Data.Common.Values.ListValuesContainer<string>>).Value.ToList();
                                var parmsStep = 2;
                                if (isRealTimeParameters)
                                {
                                    parmsStep = 3;
                                }
                                // Records have the same layout as in the first query: step 2, or
                                // step 3 with a calculation base for real-time requests.
                                for (int i = 0; i < parmStringList.Count; i = i + parmsStep)
                                {
                                    var paramOutMPB = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(parmStringList[i], FENROBEXType.REAL4, null, true);
                                    bool supportsIt;
                                    bool.TryParse(parmStringList[i + 1], out supportsIt);
                                    if (supportsIt)
                                    {
                                        // Only parameters that have recorded originals are used
                                        // here. Anything else in the reply is skipped.
                                        if (convertedParamsToOriginals.TryGetValue(paramOutMPB, out HashSet<MeasurementParameterBase> originals))
                                        {
                                            if (isRealTimeParameters)
                                            {
                                                CalculationBase roundedbase;
                                                Enum.TryParse<CalculationBase>(parmStringList[i + 2], out roundedbase);
                                                foreach (var item in originals)
                                                {
                                                    // Each original gets its own clone, carrying that
                                                    // original's sync interval and the reported base.
                                                    // Originals that share one converted parameter
                                                    // therefore keep their own sync settings.
                                                    var paramOutMPBTmp = paramOutMPB.Clone() as MeasurementParameterBase;
                                                    paramOutMPBTmp.SyncInterval = item.SyncInterval;
                                                    //Instantaneous parameter can change base
                                                    paramOutMPBTmp.CalcultionBase = roundedbase;

                                                    requestParameterList.Add(paramOutMPBTmp);
                                                    // A phasor-angle original collects several supported
                                                    // parameters, so its list is appended to. Any other
                                                    // original is cached with just this one.
                                                    if (item.GetGroupName().Equals(Group.PhasorAngles.ToString()))
                                                    {
                                                        if (!RequestedParamToSupportedParam.TryGetValue(item, out var tmpList))
                                                        {
                                                            tmpList = new List<MeasurementParameterBase>();
                                                            RequestedParamToSupportedParam[item] = tmpList;
                                                        }
                                                        tmpList.Add(paramOutMPBTmp);
                                                    }
                                                    else
                                                        RequestedParamToSupportedParam[item] = new List<MeasurementParameterBase>() { paramOutMPBTmp };
                                                }
                                            }
                                            else
                                            {
                                                // Non-real-time: one converted parameter is
                                                // requested, and every original it stands for is
                                                // cached against it.
                                                requestParameterList.Add(paramOutMPB);
                                                foreach (var item in originals)
                                                    RequestedParamToSupportedParam[item] = new List<MeasurementParameterBase>() { paramOutMPB };
                                            }
                                        }
                                        else
                                            continue;
                                    }
                                    else
                                    {
                                        // Still refused after conversion. Each original is
                                        // reported; for real-time requests a phasor substitute is
                                        // expanded to its angles inside
                                        // UpdateNotSupportedParameter.
                                        if (convertedParamsToOriginals.TryGetValue(paramOutMPB, out HashSet<MeasurementParameterBase> originals))
                                        {
                                            foreach (var item in originals)
                                            {
                                                UpdateNotSupportedParameter(isRealTimeParameters, notSupportedParameters, phasorAndAmpParamTpOriginalMapping, item);
                                            }
                                            continue;
                                        }
                                        else
                                            continue;

                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    prmsInGatewayMapLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Adds a refused parameter to this call's out set and to the shared
        /// NotSupportedParametersForInstanceData. The shared set makes later calls report the
        /// parameter without querying. For real-time requests, a phasor substitute is replaced by
        /// the original angles it stands for; for non-real-time requests, the parameter is added as
        /// given.
        /// </summary>
        private void UpdateNotSupportedParameter(bool isRealTimeParameters, HashSet<MeasurementParameterBase> notSupportedParameters, Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> phasorAndAmpParamTpOriginalMapping, MeasurementParameterBase paramToConvert)
        {
            if (isRealTimeParameters)
            {
                if (phasorAndAmpParamTpOriginalMapping.TryGetValue(paramToConvert, out HashSet<MeasurementParameterBase> originalsTmp))
                {
                    foreach (var item in originalsTmp)
                    {
                        NotSupportedParametersForInstanceData.Add(item);
                        notSupportedParameters.Add(item);
                    }
                }
                else
                {
                    NotSupportedParametersForInstanceData.Add(paramToConvert);
                    notSupportedParameters.Add(paramToConvert);
                }
            }
            else
            {
                NotSupportedParametersForInstanceData.Add(paramToConvert);
                notSupportedParameters.Add(paramToConvert);
            }
        }

        /// <summary>
        /// Puts each returned value back under the parameters that were requested. A converted
        /// parameter yields one entry per original, with the same value, status OK and the returned
        /// timestamp. A parameter cached as requested is passed through unchanged, and any other is
        /// dropped. The loop runs backwards, so output order is the reverse of input order; an
        /// empty list gives an empty result.
        /// </summary>
        public List<MeasurementParameterAndValue> BuildOrignialPrmsFromReturnedGatewayMsrPrms(List<MeasurementParameterAndValue> measurementParameterAndValueList)
        {
            List<MeasurementParameterAndValue> returnList = new List<MeasurementParameterAndValue>();
            for (int i = measurementParameterAndValueList.Count - 1; 0 <= i; i--)
            {
                if (ConvertedParamsToOriginalsMap.TryGetValue(measurementParameterAndValueList[i].MeasurementParameter, out HashSet<MeasurementParameterBase> originalsTmp))
                {
                    foreach (var item in originalsTmp)
                    {
                        // The status is always set to OK here, whatever status came back with the
                        // gateway value.
                        MeasurementParameterAndValue tmpPrmAndVal = new MeasurementParameterAndValue(item, measurementParameterAndValueList[i].MeasurementValue, PQZStatus.OK);
                        tmpPrmAndVal.MeasurementParameter.TimeStamp = measurementParameterAndValueList[i].MeasurementParameter.TimeStamp;
                        returnList.Add(tmpPrmAndVal);
                    }
                }
                else if (RequestedParamToSupportedParam.ContainsKey(measurementParameterAndValueList[i].MeasurementParameter))// it is as its as cached from another call from system
                    returnList.Add(measurementParameterAndValueList[i]);
            }

            return returnList;
        }

        /// <summary>
        /// Same mapping as the single-value overload, for parameters carrying several values each.
        /// Results go into a MeasurementParameterAndValuesContainer, in reverse input order.
        /// </summary>
        public MeasurementParameterAndValuesContainer BuildOrignialPrmsFromReturnedGatewayMsrPrms(List<MeasurementParameterAndValues> measurementParameterAndValueList)
        {
            MeasurementParameterAndValuesContainer returnList = new MeasurementParameterAndValuesContainer();
            for (int i = measurementParameterAndValueList.Count - 1; 0 <= i; i--)
            {
                if (ConvertedParamsToOriginalsMap.TryGetValue(measurementParameterAndValueList[i].MeasurementParameter, out HashSet<MeasurementParameterBase> originalsTmp))
                {
                    foreach (var item in originalsTmp)
                    {
                        // Every original that a converted parameter stands for receives the same
                        // returned value collection and the status OK.
                        MeasurementParameterAndValues tmpPrmAndVal = new MeasurementParameterAndValues(item, measurementParameterAndValueList[i].MeasurementValues, PQZStatus.OK);
                        tmpPrmAndVal.MeasurementParameter.TimeStamp = measurementParameterAndValueList[i].MeasurementParameter.TimeStamp;
                        returnList.Add(tmpPrmAndVal);
                    }
                }
                else if (RequestedParamToSupportedParam.ContainsKey(measurementParameterAndValueList[i].MeasurementParameter))// it is as its as cached from another call from system
                    returnList.Add(measurementParameterAndValueList[i]);
            }

            return returnList;
        }

        #endregion
    }
}
