/*
 * Turns each requested measurement parameter into the calculated-data collections it needs by
 * picking a builder method from its Group. A static map from Group to builder delegate is filled
 * once, when the type initializes. BuildCalculatedParametersAccordingToGroup looks up the
 * parameter's group and forwards every by-ref collection and flag to the chosen builder. Builders
 * register their output in the container's TempCalculatedParameters, keyed by parameter, and raise
 * flags that tell the caller which time series to compute. IsParameterNeedDcInCalculation
 * separately decides from a parameter's phase whether its calculation keeps the DC component.
 */
using MathNet.Numerics;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Node.MathTools.ClassACalculation.Collections;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.CalculatedData.Collections;
using FENROBEX.Server.MathProcessor.CycleCollections.Collections;
using FENROBEX.Server.MathProcessor.Data;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace FENROBEX.Server.MathProcessor.Utils
{
    internal static partial class ParameterBuilderUtils
    {
        #region PrivateMembers
        /// <summary>
        /// Maps each supported Group to the builder that sets up its collections. Several groups
        /// share one builder: the three impedance groups, the three admittance groups, both
        /// interharmonic-angle groups and both phasor groups. A Group with no entry makes the
        /// dispatcher return false.
        /// </summary>
        static Dictionary<Group, RefAction> _BuildCalculatedParametersDelegateMap;
        #endregion //PrivateMembers



        /// <summary>
        /// The runtime runs this once, before the first use of any static member, so the map is
        /// always filled before the dispatcher reads it. If filling it threw, every later use of
        /// this type would fail with a TypeInitializationException.
        /// </summary>
        static ParameterBuilderUtils()
        {
            // Must run before any dispatch, because the dispatcher reads the map without a null
            // check.
            InitBuildCalculatedParametersDelegateMap();
        }



        /// <summary>
        /// Returns true when the parameter's calculation must keep the DC component. It uses one of
        /// two sources. A NetworkFeederMeasurementParameter is judged by its own Phase. Any other
        /// parameter is treated as a ChannelMeasurementParameter and judged by the phase stored in
        /// its channel configuration. That configuration is found under the key (channel number,
        /// compID). Callers must therefore pass a ChannelMeasurementParameter whenever the
        /// parameter is not a feeder parameter.
        /// </summary>
        internal static bool IsParameterNeedDcInCalculation(StandardMeasurementParameter parameter, Guid compID, Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigurations)
        {
            //在计算物理参数时，有些参数需要使用直流分量发起计算
            //  网分参数的V1/V2/V3/I1/I2/I3部分
            //  相间电压部分
            var networkFeederParam = parameter as NetworkFeederMeasurementParameter;
            // The feeder branch never consults channelsConfigurations, so compID only matters for
            // channel parameters.
            if (networkFeederParam != null)
            {
                // The feeder rule accepts three phases: V_ABC, V_ABC_AVG and I. Any other feeder
                // phase returns false.
                if (networkFeederParam.Phase == PhaseMeasurementEnum.V_ABC ||
                    networkFeederParam.Phase == PhaseMeasurementEnum.V_ABC_AVG ||
                    networkFeederParam.Phase == PhaseMeasurementEnum.I)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else //普通的任意参数Quantity + Phase
            {
                ConfigurationsOfChannel cfg;
                // The key pairs the channel number with the component id, so the same channel
                // number on two components maps to two separate configurations.
                Tuple<uint, Guid> key = new Tuple<uint, Guid>((parameter as ChannelMeasurementParameter).ChannelNumber, compID);
                // A channel with no stored configuration is treated as not needing DC rather than
                // raising an error.
                if (channelsConfigurations.TryGetValue(key, out cfg))
                {
                    if (cfg.Phase == PhaseMeasurementEnum.V_ABC || cfg.Phase == PhaseMeasurementEnum.V_ABC_AVG)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Dispatches one parameter to the builder registered for its Group. Returns true only when
        /// a builder exists and finishes without throwing. Returns false when the group is unmapped
        /// or the builder throws. A builder can throw NotSupportedException for an unsupported
        /// calculation base, or ArgumentException when the parameter is already in
        /// TempCalculatedParameters. Anything the builder changed before the throw stays changed.
        /// Examples are a per-signal Do flag already set, or a collection already created in
        /// groupCollection.
        /// </summary>
        internal static bool BuildCalculatedParametersAccordingToGroup(BuildParameterFunctionContainer functionParametersContainer,
                                                                       ref CalculatedParametersCollections calculateParametersCollections,
                                                                       ref SignalCollection signalCollection,
                                                                       ref SignalGroupsCollection groupCollection,
                                                                       int sumNumberCycles,
                                                                       bool isExistsLastCycleFromPrevDataObject,
                                                                       ref bool isCycleWaveformTimeIntervalNeeded,
                                                                       ref bool isCBCTimeIntervalNeeded,
                                                                       ref bool isGroupTimeIntervalNeeded,
                                                                       ref bool isGroupWaveformTimeIntervalNeeded,
                                                                       ref bool isHalfCycleTimeIntervalNeeded,
                                                                       ref bool isRMSRWTimeIntervalNeeded)
        {
            // Every exception from the lookup or the builder is caught below. The caller only ever
            // receives a bool, never the reason for the failure.
            try
            {
                // The key is the parameter's Group alone. Calculation base and phase are left for
                // the chosen builder to handle.
                if (_BuildCalculatedParametersDelegateMap.ContainsKey(functionParametersContainer.Parameter.Group))
                {
                    // Collections and flags are passed by ref, so a builder can set a flag such as
                    // isGroupTimeIntervalNeeded and the caller sees it. The flags are only ever
                    // raised here, never reset. Across several calls they therefore accumulate the
                    // union of what every parameter needed.
                    _BuildCalculatedParametersDelegateMap[functionParametersContainer.Parameter.Group].Invoke(functionParametersContainer,
                                                                                                              ref calculateParametersCollections,
                                                                                                              ref signalCollection,
                                                                                                              ref groupCollection,
                                                                                                              sumNumberCycles,
                                                                                                              isExistsLastCycleFromPrevDataObject,
                                                                                                              ref isCycleWaveformTimeIntervalNeeded,
                                                                                                              ref isCBCTimeIntervalNeeded,
                                                                                                              ref isGroupTimeIntervalNeeded,
                                                                                                              ref isGroupWaveformTimeIntervalNeeded,
                                                                                                              ref isHalfCycleTimeIntervalNeeded,
                                                                                                              ref isRMSRWTimeIntervalNeeded);
                }
                else
                {
                    // Only this unmapped-group path is free of side effects: no argument or
                    // collection is touched.
                    return false;
                }


                // Reached only after the builder returned normally.
                return true;
            }
            catch (Exception)
            {
                // The exception is discarded. A failed parameter therefore looks the same to the
                // caller as an unmapped one.
                return false;
            }
        }







        #region PrivateMethods_BuildCalculatedParametersDelegateMap

        /// <summary>
        /// Fills the map from scratch. Entries are assigned through the indexer, so a Group listed
        /// twice would keep its last builder instead of throwing.
        /// </summary>
        private static void InitBuildCalculatedParametersDelegateMap()
        {
            // A fresh dictionary is created on each call. Because the static constructor is the
            // only caller shown, it is built exactly once.
            _BuildCalculatedParametersDelegateMap = new Dictionary<Group, RefAction>();

            //RMS
            _BuildCalculatedParametersDelegateMap[Group.RMS] = BuildRMSParameter;

            //RMS Fundamental
            _BuildCalculatedParametersDelegateMap[Group.RMSF] = BuildRMSFundamentalParameter;

            //RMS Harmonic
            _BuildCalculatedParametersDelegateMap[Group.RMSH] = BuildRMSNonFundamentalParameter;

            //RMS Rolling Window
            _BuildCalculatedParametersDelegateMap[Group.RMSRW] = BuildRMSRollingWindowParameter;

            //THD
            _BuildCalculatedParametersDelegateMap[Group.THD] = BuildTHDParameter;


            //THDO
            _BuildCalculatedParametersDelegateMap[Group.THDODD] = BuildTHDOddParameter;

            //THDE
            _BuildCalculatedParametersDelegateMap[Group.THDEVEN] = BuildTHDEvenParameter;

            //THDI
            _BuildCalculatedParametersDelegateMap[Group.THDI] = BuildTHDIParameter;

            //CrestFactor
            _BuildCalculatedParametersDelegateMap[Group.CRESTF] = BuildCrestFactorParameter;

            //KFactor
            _BuildCalculatedParametersDelegateMap[Group.KF] = BuildKFactorParameter;


            //Waveform
            _BuildCalculatedParametersDelegateMap[Group.WAVE] = BuildWaveformParameter;


            //WaveformFundamental
            _BuildCalculatedParametersDelegateMap[Group.WAVEF] = BuildWaveformFundamentalParameter;


            //WaveformHarmonicsOnly
            _BuildCalculatedParametersDelegateMap[Group.WAVEH] = BuildWaveformHarmonicsParameter;


            //WaveformCycle
            _BuildCalculatedParametersDelegateMap[Group.WAVECYCSTAT] = BuildWafeformCycleStatisticsParameter;


            //Peak
            _BuildCalculatedParametersDelegateMap[Group.PEAK] = BuildPeakParameter;


            //Peak Fundamental
            _BuildCalculatedParametersDelegateMap[Group.PEAKF] = BuildPeakFundamentalParameter;


            //Peak Harmonics
            _BuildCalculatedParametersDelegateMap[Group.PEAKH] = BuildPeakHarmonicsParameter;


            //Frequency
            _BuildCalculatedParametersDelegateMap[Group.FREQ] = BuildFrequencyParameter;

            //FrequencyByPhase
            _BuildCalculatedParametersDelegateMap[Group.FREQBYPHASE] = BuildFrequencyByPhaseParameter;



            //Unbalance
            _BuildCalculatedParametersDelegateMap[Group.UNBAL] = BuildUnbalanceParameter;


            //ZeroUnbalance
            _BuildCalculatedParametersDelegateMap[Group.ZUNBAL] = BuildZeroUnbalanceParameter;


            //ZeroSequence
            _BuildCalculatedParametersDelegateMap[Group.ZSEQ] = BuildZeroSequenceParameter;


            //NegativeSequence
            _BuildCalculatedParametersDelegateMap[Group.NSEQ] = BuildNegativeSequenceParameter;


            //PositiveSequence
            _BuildCalculatedParametersDelegateMap[Group.PSEQ] = BuildPositiveSequenceParameter;



            //ActivePower
            _BuildCalculatedParametersDelegateMap[Group.ACTPWR] = BuildActivePowerParameter;


            //ActivePowerFundamental
            _BuildCalculatedParametersDelegateMap[Group.ACTPWRF] = BuildActivePowerFundamentalParameter;

            //ActivePowerHarmonicss
            _BuildCalculatedParametersDelegateMap[Group.ACTPWRH] = BuildActivePowerHarmonicsOnlyParameter; ;


            //ReactivePower
            _BuildCalculatedParametersDelegateMap[Group.REAPWR] = BuildReactivePowerParameter;
            // Fundamental and harmonics-only variants get separate builders, in the same pattern
            // used for active power.
            _BuildCalculatedParametersDelegateMap[Group.REAPWRF] = BuildReactivePowerFundamentalParameter;
            _BuildCalculatedParametersDelegateMap[Group.REAPWRH] = BuildReactivePowerHarmonicsOnlyParameter;


            //ApparentPower
            _BuildCalculatedParametersDelegateMap[Group.APPPWR] = BuildApparentPowerParameter;
            // Same fundamental and harmonics split as for active and reactive power.
            _BuildCalculatedParametersDelegateMap[Group.APPPWRF] = BuildApparentPowerFundamentalParameter;
            _BuildCalculatedParametersDelegateMap[Group.APPPWRH] = BuildApparentPowerHarmonicsOnlyParameter;


            //PowerFactor
            _BuildCalculatedParametersDelegateMap[Group.PF] = BuildPowerFactorParameter;
            // Power factor has four separate builders: plain, true, fundamental and
            // harmonics-only.
            _BuildCalculatedParametersDelegateMap[Group.PFTRUE] = BuildPowerFactorTrueParameter;
            _BuildCalculatedParametersDelegateMap[Group.PFF] = BuildPowerFactorFundamentalParameter;
            _BuildCalculatedParametersDelegateMap[Group.PFH] = BuildPowerFactorHarmonicsOnlyParameter;


            //PowerFactorSource
            _BuildCalculatedParametersDelegateMap[Group.PFSOURCE] = BuildPowerFactorSourceParameter;
            // The source-side power factor groups mirror the four power factor groups above, each
            // with its own builder.
            _BuildCalculatedParametersDelegateMap[Group.PFTRUESOURCE] = BuildPowerFactorTrueSourceParameter;
            _BuildCalculatedParametersDelegateMap[Group.PFFSOURCE] = BuildPowerFactorSourceFundamentalParameter;
            _BuildCalculatedParametersDelegateMap[Group.PFHSOURCE] = BuildPowerFactorSourceHarmonicsOnlyParameter;


            //HarmonicsActivePower
            _BuildCalculatedParametersDelegateMap[Group.PWRHRMSACT] = BuildHarmonicsActivePowerParameter;


            //HarmonicsReactivePower
            _BuildCalculatedParametersDelegateMap[Group.PWRHRMSREACT] = BuildHarmonicsReactivePowerParameter;


            //HarmonicsApparentPower
            _BuildCalculatedParametersDelegateMap[Group.PWRHRMSAPP] = BuildHarmonicsApparentPowerParameter;


            //HarmonicsPowerFactor
            _BuildCalculatedParametersDelegateMap[Group.PWRHRMSPF] = BuildHarmonicsPowerFactorParameter;
            // The source variant of harmonic power factor gets a builder separate from the
            // non-source variant.
            _BuildCalculatedParametersDelegateMap[Group.PWRHRMSPFSOURCE] = BuildHarmonicsPowerFactorSourceParameter;




            //Resistance
            _BuildCalculatedParametersDelegateMap[Group.R] = BuildResistanceParameter;


            //ResistanceFundamental
            _BuildCalculatedParametersDelegateMap[Group.RF] = BuildResistanceFundamentalParameter;


            //ResistanceHarmonicsOnly
            _BuildCalculatedParametersDelegateMap[Group.RH] = BuildResistanceHarmonicsOnlyParameter;



            //Impedance
            _BuildCalculatedParametersDelegateMap[Group.ImpedanceFundamentalAndHarmonic] = BuildImpedanceAngleAndAmpParameter;
            // All three impedance groups share one builder. Any difference between the
            // fundamental, harmonic and combined outputs must therefore come from the parameter
            // that builder receives.
            _BuildCalculatedParametersDelegateMap[Group.ImpedanceFundamental] = BuildImpedanceAngleAndAmpParameter;
            _BuildCalculatedParametersDelegateMap[Group.ImpedanceHarmonic] = BuildImpedanceAngleAndAmpParameter;
            _BuildCalculatedParametersDelegateMap[Group.IMPIMG] = BuildImpedanceImaginaryParameter;
            // The imaginary and real parts of impedance have their own builders, unlike the
            // amplitude-and-angle groups above.
            _BuildCalculatedParametersDelegateMap[Group.IMPREAL] = BuildImpedanceRealParameter;



            //Admittance
            _BuildCalculatedParametersDelegateMap[Group.AdmittanceFundamentalAndHarmonic] = BuildAdmittanceAngleAndAmpParameter;
            // Same shared-builder arrangement as impedance: one builder serves all three
            // admittance groups.
            _BuildCalculatedParametersDelegateMap[Group.AdmittanceFundamental] = BuildAdmittanceAngleAndAmpParameter;
            _BuildCalculatedParametersDelegateMap[Group.AdmittanceHarmonic] = BuildAdmittanceAngleAndAmpParameter;
            _BuildCalculatedParametersDelegateMap[Group.ADMIMG] = BuildAdmittanceImaginaryParameter;
            // The imaginary and real parts of admittance have their own builders, as for
            // impedance.
            _BuildCalculatedParametersDelegateMap[Group.ADMREAL] = BuildAdmittanceRealParameter;






            //OverDeviation
            _BuildCalculatedParametersDelegateMap[Group.OVERDEV] = BuildOverDeviationParameter;


            //UnderDeviation
            _BuildCalculatedParametersDelegateMap[Group.UNDERDEV] = BuildUnderDeviationParameter;


            //HRMS
            _BuildCalculatedParametersDelegateMap[Group.HRMS] = BuildHRMSParameter;


            //HRMSINCYC
            _BuildCalculatedParametersDelegateMap[Group.HRMSINCYC] = BuildHRMSINCYCParameter;


            //HRMSG
            _BuildCalculatedParametersDelegateMap[Group.HRMSG] = BuildHRMSGParameter;
            // The percentage variants (plain, in-cycle and group) each have a dedicated builder
            // beside the plain HRMS ones.
            _BuildCalculatedParametersDelegateMap[Group.HRMSPER] = BuildHRMSPresentageParameter;
            _BuildCalculatedParametersDelegateMap[Group.HRMSPERINCYC] = BuildHRMSPresentageInCYCParameter;
            _BuildCalculatedParametersDelegateMap[Group.HRMSPERG] = BuildHRMSPresentageGroupParameter;


            //IHRMS
            _BuildCalculatedParametersDelegateMap[Group.IHRMS] = BuildIHRMSParameter;


            //IHRMSG
            _BuildCalculatedParametersDelegateMap[Group.IHRMSG] = BuildIHRMSGParameter;


            //IHRMS_B
            _BuildCalculatedParametersDelegateMap[Group.IHRMSB] = BuildIHRMSBParameter;


            //InterHarmonicAngle
            _BuildCalculatedParametersDelegateMap[Group.INTHARMAngle] = BuildInterHarmonicAngleParameter;
            // The absolute angle group and the angle relative to V1 share one builder, which has
            // to tell them apart from the parameter it is given.
            _BuildCalculatedParametersDelegateMap[Group.INTHARMAngleRelativeToV1] = BuildInterHarmonicAngleParameter;


            //Phasor
            _BuildCalculatedParametersDelegateMap[Group.Phasor] = BuildPhasorParameter;
            // As with interharmonic angles, the plain and relative-to-V1 phasor groups share one
            // builder.
            _BuildCalculatedParametersDelegateMap[Group.PhasorRelativeToV1] = BuildPhasorParameter;


            //Pinst_maxHold
            _BuildCalculatedParametersDelegateMap[Group.PINSTMAX] = BuildPinstMaxParameter;


            //PST
            _BuildCalculatedParametersDelegateMap[Group.PST] = BuildPSTParameter;


            //Time
            _BuildCalculatedParametersDelegateMap[Group.Time] = BuildTimeParameter;


            //HarmonicsAngle
            _BuildCalculatedParametersDelegateMap[Group.HRMSANG] = BuildHarmonicsAngleParameter;


            //HarmonicsAngleRelativeToV1
            _BuildCalculatedParametersDelegateMap[Group.HRMSANGREV1] = BuildHarmonicsAngleRelativeToV1Parameter;


            //ActiveEnergyIn
            _BuildCalculatedParametersDelegateMap[Group.ENERGYINACT] = BuildActiveEnergyInParameter;


            //ActiveEnergyOut
            _BuildCalculatedParametersDelegateMap[Group.ENERGYOUTACT] = BuildActiveEnergyOutParameter;


            //ReactiveEnergyIn
            _BuildCalculatedParametersDelegateMap[Group.ENERGYINREA] = BuildReactiveEnergyInParameter;


            //ReactiveEnergyOut
            _BuildCalculatedParametersDelegateMap[Group.ENERGYOUTREA] = BuildReactiveEnergyOutParameter;


            //ApparentEnergy
            _BuildCalculatedParametersDelegateMap[Group.ENERGYAPP] = BuildApparentEnergyParameter;

        }

        #endregion



        #region for Over/UnderDeviation - BuildFunctions Implementation
        /// <summary>
        /// Sets up under-deviation output for one signal, for one of three calculation bases. For
        /// Cycle200MS, work is done only when the data object has not already initialized
        /// collections for this parameter. When it has, the method returns without changing
        /// anything. For the 3-second and 10-minute aggregations, collections are always created
        /// and registered, and no time-interval flag is raised. Any other base throws
        /// NotSupportedException, which the dispatcher turns into false.
        /// </summary>
        private static void BuildUnderDeviationParameter(BuildParameterFunctionContainer functionParametersContainer, 
                                                         ref CalculatedParametersCollections calculateParametersCollections,
                                                         ref SignalCollection signalCollection,
                                                         ref SignalGroupsCollection groupCollection,
                                                         int sumNumberCycles,
                                                         bool isExistsLastCycleFromPrevDataObject,
                                                         ref bool isCycleWaveformTimeIntervalNeeded,
                                                         ref bool isCBCTimeIntervalNeeded,
                                                         ref bool isGroupTimeIntervalNeeded,
                                                         ref bool isGroupWaveformTimeIntervalNeeded,
                                                         ref bool isHalfCycleTimeIntervalNeeded,
                                                         ref bool isRMSRWTimeIntervalNeeded)
        {
            // The container supplies the parameter, the signal id, the shared results dictionary
            // and the data object. The shown builders read only these four.
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier sigID = functionParametersContainer.SignalID;
            // This is the same dictionary the caller passed in the container. Whatever is added
            // here is visible to the caller once the method returns.
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            // CalcultionBase is the property's name as declared. Each case below creates a
            // different collection, but every case sets the same per-signal flag.
            switch (parameter.CalcultionBase)
            {
                case CalculationBase.Cycle200MS:
                    {
                        // The indexer throws KeyNotFoundException when the parameter has no entry
                        // in InitCollectionsBeforeCalculations, and the dispatcher reports that as
                        // false. A true value means collections already exist, so this case does
                        // nothing at all.
                        if (dataObject.InitCollectionsBeforeCalculations[parameter] == false)
                        {
                            //设置具体的参数属性
                            calculateParametersCollections.ClassAParametersPerSignal[sigID].DoUnderDeviation = true;

                            //为每一个参数设置CalculatedParameterCollection
                            var calculateParametersCollection = groupCollection.InitiateCalculatedDataUnderDeviation(sigID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            // Dictionary.Add throws if this parameter is already registered.
                            // Registering the same parameter twice therefore fails after the
                            // per-signal flag is set and the collection has already been created.
                            tempCalculatedParameters.Add(parameter, calculateParametersCollection.UnderDeviationCalculation);

                            //此时需要计算时间序列
                            isGroupTimeIntervalNeeded = true;
                        }
                        // Only the 200 ms path raises isGroupTimeIntervalNeeded. The aggregation
                        // paths below leave every flag as it was.
                        break;
                    }
                case CalculationBase.Aggregation3Sec:
                    {
                        // The per-signal under-deviation switch is turned on for aggregation bases
                        // too, not only for 200 ms. Unlike the 200 ms case, this path does not
                        // check InitCollectionsBeforeCalculations.
                        calculateParametersCollections.ClassAParametersPerSignal[sigID].DoUnderDeviation = true;
                        // The 3-second collection is requested with the same signal id, cycle
                        // count, quantity and averaging type as the 200 ms one.
                        var collection = groupCollection.InitiateAggregation3SecUnderDeviation(sigID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        // Registers the 3-second aggregated result under the parameter, with the
                        // same duplicate-key rule as the 200 ms case.
                        tempCalculatedParameters.Add(parameter, collection.CalculatedDataUnderDeviation3SecAggregation);
                        break;
                    }
                case CalculationBase.Aggregation10Min:
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[sigID].DoUnderDeviation = true;
                        // Same pattern as the 3-second case, but requesting the 10-minute
                        // aggregation.
                        var collection = groupCollection.InitiateAggregation10MinUnderDeviation(sigID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, collection.CalculatedDataUnderDeviation10MinAggregation);
                        break;
                    }
                default:
                    // Reached for every base except Cycle200MS, Aggregation3Sec and
                    // Aggregation10Min. Nothing has been modified by that point, so this path
                    // leaves no partial state behind.
                    throw new NotSupportedException("Parameter must be calculate with class A 200 ms");
            }
        }



        /// <summary>
        /// Mirrors BuildUnderDeviationParameter step for step. It sets DoOverDeviation instead and
        /// requests the over-deviation collections from groupCollection. The same rules hold: the
        /// 200 ms case is skipped when collections are already initialized, aggregations always
        /// register, and unsupported bases throw.
        /// </summary>
        private static void BuildOverDeviationParameter(BuildParameterFunctionContainer functionParametersContainer, 
                                                        ref CalculatedParametersCollections calculateParametersCollections,
                                                        ref SignalCollection signalCollection,
                                                        ref SignalGroupsCollection groupCollection,
                                                        int sumNumberCycles,
                                                        bool isExistsLastCycleFromPrevDataObject,
                                                        ref bool isCycleWaveformTimeIntervalNeeded,
                                                        ref bool isCBCTimeIntervalNeeded,
                                                        ref bool isGroupTimeIntervalNeeded,
                                                        ref bool isGroupWaveformTimeIntervalNeeded,
                                                        ref bool isHalfCycleTimeIntervalNeeded,
                                                        ref bool isRMSRWTimeIntervalNeeded)
        {
            // Unpacks the container exactly as the under-deviation builder does.
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier sigID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            // Same three accepted bases as the under-deviation builder.
            switch (parameter.CalcultionBase)
            {
                case CalculationBase.Cycle200MS:
                    {
                        // As in the under-deviation case, a missing key throws and a true value
                        // skips all work for this parameter.
                        if (dataObject.InitCollectionsBeforeCalculations[parameter] == false)
                        {
                            //设置具体的参数属性
                            calculateParametersCollections.ClassAParametersPerSignal[sigID].DoOverDeviation = true;

                            //为每一个参数设置CalculatedParameterCollection
                            var calculateParametersCollection = groupCollection.InitiateCalculatedDataOverDeviation(sigID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            // A second registration of the same parameter throws here, after the
                            // flag and the collection are already set up.
                            tempCalculatedParameters.Add(parameter, calculateParametersCollection.OverDeviationCalculation);

                            //此时需要计算时间序列
                            isGroupTimeIntervalNeeded = true;
                        }
                        // Only this 200 ms path asks the caller for the group time series.
                        break;
                    }
                case CalculationBase.Aggregation3Sec:
                    {
                        // Set for aggregation bases as well, without the initialization check used
                        // by the 200 ms case.
                        calculateParametersCollections.ClassAParametersPerSignal[sigID].DoOverDeviation = true;
                        var collection = groupCollection.InitiateAggregation3SecOverDeviation(sigID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        // Registers the 3-second over-deviation result under the parameter.
                        tempCalculatedParameters.Add(parameter, collection.CalculatedDataOverDeviation3SecAggregation);
                        break;
                    }
                case CalculationBase.Aggregation10Min:
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[sigID].DoOverDeviation = true;
                        var collection = groupCollection.InitiateAggregation10MinOverDeviation(sigID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        // Registers the 10-minute over-deviation result under the parameter.
                        tempCalculatedParameters.Add(parameter, collection.CalculatedDataOverDeviation10MinAggregation);
                        break;
                    }
                default:
                    // Thrown before any state change, so the dispatcher's false leaves nothing
                    // partly built for this parameter.
                    throw new NotSupportedException("Parameter must be calculate with class A 200 ms");
            }
        }
        #endregion


    }
}
