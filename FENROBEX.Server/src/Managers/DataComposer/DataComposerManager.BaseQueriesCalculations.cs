/*
 * Sorts the parameters of one base-data request into the collections that later calculations need,
 * in a single pass. Each parameter goes down one if/else chain keyed on its Group. Most end up in
 * originalParameters, which holds what is fetched. Special kinds are either held back in their own
 * list, or replaced by the source parameters they are derived from, with a map from the requested
 * parameter to those sources. The harmonic flag and the Total power phase rewrite run first for
 * every standard parameter, and the rewrite changes the request's own parameter objects. Topology
 * and channel-type lookups on localComponent use the request's StartTime and EndTime.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Service;
namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager : FENROBEXService
    {
        /// <summary>
        /// Every out value is built fresh here and nothing is carried over from earlier calls, so
        /// an empty requestRecord.Parameters gives empty collections and a false harmonic flag. A
        /// request that is held back or replaced by sources is not itself placed in
        /// originalParameters unless its branch adds it. Example: a QAVG PF request adds its
        /// active, reactive and apparent power sources to originalParameters and adds itself only
        /// to powerFactorAVGParametesInfo.
        /// </summary>
        private void SortSpecialCaseParameters(GetBaseDataRecord requestRecord, FENROBEXLocalComponent localComponent,
                                                out Dictionary<MeasurementParameterBase, PowerFactorParameters> powerFactorAVGParametesInfo,
                                                out List<StandardMeasurementParameter> ILParameters,
                                               out HashSet<MeasurementParameterBase> originalParameters,
                                               out Dictionary<StandardMeasurementParameter, StandardMeasurementParameter> TDDToRMSNonFundamentalMapping,
                                                out Dictionary<StandardMeasurementParameter, StandardMeasurementParameter> HDDToHRMSMapping,
                                                out List<StandardMeasurementParameter> angleAndImpAmpParameters,
                                                out List<StandardMeasurementParameter> TifParameters,
                                                out List<StandardMeasurementParameter> freqAndFreqByPhaseParameters,
                                                out List<StandardMeasurementParameter> freq10SecParameters,
                                                out List<MeasurementParameterBase> demandParameters,
                                                out Dictionary<MeasurementParameterBase, UnbalanceBasedOnILParameters> unbalanceBasedOnILParameters,
                                                out Dictionary<MeasurementParameterBase, List<StandardMeasurementParameter>> frequencyCBCParameters,
                                                out Dictionary<StandardMeasurementParameter, StandardMeasurementParameter> DFParameters,
                                                out Dictionary<CalculationBase, MeasurementParameterBase> neededBasesForReferenceStatus,
                                                out bool isExistsHarmonicParam,
                                                out List<ChannelMeasurementParameter> virtualDigitalParameters,
                                                out Dictionary<MeasurementParameterBase, MeasurementParameterBase> powerTriplePhaseParametersToPowerSinglePhase, out HashSet<MeasurementParameterBase> powerTriplePhaseParametersList)
        {

            // The feeder topology is looked up for each Total power or energy parameter, on that
            // parameter's own feeder.
            bool checkTopologyForPowerTriplePhase = false;
            TopologyEnum topologyForPowerTriplePhaseAcooringToTimestamp = TopologyEnum.ThreePh4w;

            // C# requires each out to be assigned on every path, so all of them are set before the
            // loop; results are then only added to these instances.
            ILParameters = new List<StandardMeasurementParameter>();
            originalParameters = new HashSet<MeasurementParameterBase>();
            powerFactorAVGParametesInfo = new Dictionary<MeasurementParameterBase, PowerFactorParameters>();
            TDDToRMSNonFundamentalMapping = new Dictionary<StandardMeasurementParameter, StandardMeasurementParameter>();
            HDDToHRMSMapping = new Dictionary<StandardMeasurementParameter, StandardMeasurementParameter>();
            angleAndImpAmpParameters = new List<StandardMeasurementParameter>();
            virtualDigitalParameters = new List<ChannelMeasurementParameter>();
            TifParameters = new List<StandardMeasurementParameter>();
            freqAndFreqByPhaseParameters = new List<StandardMeasurementParameter>();
            freq10SecParameters = new List<StandardMeasurementParameter>();
            DFParameters = new Dictionary<StandardMeasurementParameter, StandardMeasurementParameter>();
            neededBasesForReferenceStatus = new Dictionary<CalculationBase, MeasurementParameterBase>();
            isExistsHarmonicParam = false;
            frequencyCBCParameters = new Dictionary<MeasurementParameterBase, List<StandardMeasurementParameter>>();
            demandParameters = new List<MeasurementParameterBase>();
            unbalanceBasedOnILParameters = new Dictionary<MeasurementParameterBase, UnbalanceBasedOnILParameters>();
            powerTriplePhaseParametersToPowerSinglePhase = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();
            powerTriplePhaseParametersList = new HashSet<MeasurementParameterBase>();
            // Routing order matters: the first Group branch that matches wins. The harmonic flag
            // and the power phase step run before that branch, so a parameter switched to UP1
            // above is the object the branches below route.
            foreach (var param in requestRecord.Parameters)
            {
                if (param is StandardMeasurementParameter standardParam)
                {
                    // Set when any harmonic parameter is seen and never cleared, so one harmonic
                    // parameter anywhere in the request makes the flag true.
                    if (standardParam.IsHarmonicParameter)
                    {
                        isExistsHarmonicParam = true;
                    }

                    // Power and energy parameters are not diverted here; after this block they go
                    // on to the Group branches below.
                    if (AttributeHelper.IsPowerOrEnergyParam(standardParam.Group))
                    {
                        // Parameters that are not network feeder parameters skip the phase
                        // handling entirely.
                        var netFeederParam = standardParam as NetworkFeederMeasurementParameter;
                        if (netFeederParam != null)
                        {
                            if (netFeederParam.Phase == PhaseMeasurementEnum.UP123)
                            {
                                // The lookup is made on each Total power parameter. When it
                                // fails, the ThreePh4w default is never used, because the check
                                // below also needs checkTopologyForPowerTriplePhase.
                                checkTopologyForPowerTriplePhase = localComponent.TryGetTopologyForFeederInTimeStamp(netFeederParam.FeederNumber, requestRecord.StartTime, requestRecord.EndTime, out topologyForPowerTriplePhaseAcooringToTimestamp);

                                // On single-phase topologies a Total power value is read as
                                // UP1. The request object itself is changed in place, so a
                                // clone keeps the Total version to map the UP1 result back
                                // onto.
                                if (checkTopologyForPowerTriplePhase && (topologyForPowerTriplePhaseAcooringToTimestamp == TopologyEnum.OnePh3w || topologyForPowerTriplePhaseAcooringToTimestamp == TopologyEnum.OnePh2w))
                                {
                                    // The clone is taken before Phase is changed; if the order is
                                    // swapped, the mapped-back parameter would also say UP1.
                                    var orginalPowerTriplePhaseParam = netFeederParam.Clone() as MeasurementParameterBase;
                                    netFeederParam.Phase = PhaseMeasurementEnum.UP1;
                                    // The changed parameter is the dictionary key, so its Phase is
                                    // not changed again after this point. Keying on a mutated
                                    // object relies on its hash matching the UP1 value.
                                    powerTriplePhaseParametersToPowerSinglePhase[netFeederParam] = orginalPowerTriplePhaseParam;
                                }
                            }
                            else
                            {
                                // Power or energy parameters on any phase other than UP123 are
                                // collected here and are still routed below; Total ones are not
                                // added to this set.
                                powerTriplePhaseParametersList.Add(standardParam);
                            }
                        }

                    }
                    // These power factor groups and the two net feeder THD groups are derived from
                    // power and THD sources instead of being fetched directly, but only for QAVG;
                    // other quantities continue down the chain.
                    if (standardParam.Group == Group.NetFeederPFTrueDisplacement || standardParam.Group == Group.NetFeederPFTrueFundamental
                        || standardParam.Group == Group.PFDisplacementDisplayed || standardParam.Group == Group.PFFundamentalDisplayed || standardParam.Group == Group.PFTrueDisplayed
                        || standardParam.Group == Group.NetFeederPFTrueDisplayed || standardParam.Group == Group.NetFeederPFFundamentalDisplayed || standardParam.Group == Group.NetFeederPFDisplacementDisplayed
                        || standardParam.Group == Group.NetFeederTHDU || standardParam.Group == Group.NetFeederTHDI)
                    {
                        if (standardParam.Quantity == QuantityEnum.QAVG)
                        {
                            // The three power sources on the result are queued for fetching
                            // whatever the group.
                            var currentPFParams = BuildPFParameters(standardParam, localComponent, requestRecord.StartTime, requestRecord.EndTime);
                            originalParameters.Add(currentPFParams.ActivePower);
                            originalParameters.Add(currentPFParams.ReactivePower);
                            originalParameters.Add(currentPFParams.ApparentPower);

                            // THD sources are queued only for the two THD groups; for PF groups
                            // any THD list on the result is not queued here.
                            if (standardParam.Group == Group.NetFeederTHDU || standardParam.Group == Group.NetFeederTHDI)
                            {
                                // A null or empty THD list adds nothing.
                                if (currentPFParams.THD != null && currentPFParams.THD.Count > 0)
                                {
                                    foreach (var THDParam in currentPFParams.THD)
                                    {
                                        originalParameters.Add(THDParam);
                                    }
                                }
                            }
                            // Keyed by the requested parameter; the indexer replaces an earlier
                            // entry for an equal key instead of throwing.
                            powerFactorAVGParametesInfo[param] = currentPFParams;
                            // Skips every branch below, so the requested PF or THD parameter
                            // itself never reaches originalParameters.
                            continue;
                        }
                    }

                    if (standardParam.Group == Group.CurrentAverageAtEVcharger)
                    {
                        // Held back only; these parameters are not placed in originalParameters.
                        ILParameters.Add(standardParam);
                    }
                    else if (standardParam.Group == Group.CurrentAverageAtEVchargerNonFundamental)
                    {
                        // When the historical mapping lacks this group, a substitute with
                        // Group.CurrentNonFundamentalAtAnalytics is fetched instead, and the map
                        // lets its result be put back under the requested parameter. Otherwise the
                        // request is fetched as it is.
                        if (localComponent.IsGroupExistsInHistoricalMapping(standardParam.Group) == false)
                        {
                            // Cloned so the requested parameter keeps its own Group as the map
                            // key.
                            var newParam = standardParam.Clone() as StandardMeasurementParameter;
                            newParam.Group = Group.CurrentNonFundamentalAtAnalytics;
                            originalParameters.Add(newParam);
                            TDDToRMSNonFundamentalMapping[standardParam] = newParam;
                        }
                        else
                        {
                            originalParameters.Add(param);
                        }
                    }
                    else if (standardParam.Group == Group.HarmonicDemandDistortionIntolerant)
                    {
                        // Same substitute pattern as the branch above, for harmonic demand
                        // distortion, with the substitute group chosen by calculation base.
                        if (localComponent.IsGroupExistsInHistoricalMapping(standardParam.Group) == false)
                        {
                            var newParam = standardParam.Clone() as StandardMeasurementParameter;
                            // Example: a request on Avg_10Sec_Center becomes
                            // HarmonicMinMaxInclTPN, while one on Avg_10Sec or any other base not
                            // named here becomes HRMSOriginal.
                            if (newParam.CalcultionBase == CalculationBase.t10Points200mSec || newParam.CalcultionBase == CalculationBase.Avg_10Sec_Center)
                            {
                                newParam.Group = Group.HarmonicMinMaxInclTPN;
                            }
                            else
                            {
                                newParam.Group = Group.HRMSOriginal;
                            }

                            originalParameters.Add(newParam);
                            HDDToHRMSMapping[standardParam] = newParam;
                        }
                        else
                        {
                            originalParameters.Add(param);
                        }
                    }
                    else if (CheckIfAngleTypeParamAndImpAmp(standardParam.Group))
                    {
                        // Angle groups listed by CheckIfAngleTypeParamAndImpAmp are held back only
                        // and are not queued in originalParameters.
                        angleAndImpAmpParameters.Add(standardParam);
                    }
                    else if (standardParam.Group == Group.TIF)
                    {
                        // Held back only; TIF requests are not queued in originalParameters.
                        TifParameters.Add(standardParam);
                    }
                    else if (standardParam.Group == Group.VoltageUnbalanceIEEEBased || standardParam.Group == Group.VoltageUnbalanceIEEEOriginal)
                    {
                        // The unbalance is built from five sources: total active power, the three
                        // phase RMS currents and one sequence parameter. The requested unbalance
                        // itself is not queued for fetching.
                        UnbalanceBasedOnILParameters ILBasedUnbalance = new UnbalanceBasedOnILParameters();
                        // Add throws ArgumentException if an equal unbalance parameter was already
                        // added in this call.
                        unbalanceBasedOnILParameters.Add(standardParam, ILBasedUnbalance);

                        // Each source is a clone of the request with Group, base, phase and
                        // quantity set here, cast to NetworkFeederMeasurementParameter. The feeder
                        // ID stored on the holder is read from this clone.
                        var activePowerParam = (standardParam.Clone() as NetworkFeederMeasurementParameter);
                        activePowerParam.Group = Group.NetFeederPower;
                        activePowerParam.CalcultionBase = CalculationBase.t10Points200mSec;
                        activePowerParam.Phase = PhaseMeasurementEnum.UP123;
                        activePowerParam.Quantity = QuantityEnum.QAVG;
                        originalParameters.Add(activePowerParam);
                        ILBasedUnbalance.FeeredID = activePowerParam.FeederNumber;
                        ILBasedUnbalance.ActivePower = activePowerParam;

                        // The three current sources differ only in phase. IA, IB and IC go to
                        // RMSI1, RMSI2 and RMSI3 in that order.
                        var RMSParamIA = (standardParam.Clone() as NetworkFeederMeasurementParameter);
                        RMSParamIA.Group = Group.RMS_OriginalInclTPN;
                        RMSParamIA.CalcultionBase = CalculationBase.Avg_10Sec_Center;
                        RMSParamIA.Phase = PhaseMeasurementEnum.IA;
                        RMSParamIA.Quantity = QuantityEnum.QAVG;
                        originalParameters.Add(RMSParamIA);
                        ILBasedUnbalance.RMSI1 = RMSParamIA;

                        var RMSParamIB = (standardParam.Clone() as NetworkFeederMeasurementParameter);
                        RMSParamIB.Group = Group.RMS_OriginalInclTPN;
                        RMSParamIB.CalcultionBase = CalculationBase.Avg_10Sec_Center;
                        RMSParamIB.Phase = PhaseMeasurementEnum.IB;
                        RMSParamIB.Quantity = QuantityEnum.QAVG;
                        originalParameters.Add(RMSParamIB);
                        ILBasedUnbalance.RMSI2 = RMSParamIB;

                        var RMSParamIC = (standardParam.Clone() as NetworkFeederMeasurementParameter);
                        RMSParamIC.Group = Group.RMS_OriginalInclTPN;
                        RMSParamIC.CalcultionBase = CalculationBase.Avg_10Sec_Center;
                        RMSParamIC.Phase = PhaseMeasurementEnum.IC;
                        RMSParamIC.Quantity = QuantityEnum.QAVG;
                        originalParameters.Add(RMSParamIC);
                        ILBasedUnbalance.RMSI3 = RMSParamIC;

                        // Only Group is set on the sequence clone, so its base, phase and quantity
                        // are those Clone returned from the request. The Original request uses
                        // SequenceIEEEOrgianl and the Based request uses SequenceIECOriginal.
                        if (standardParam.Group == Group.VoltageUnbalanceIEEEOriginal)
                        {
                            var sequenceParam = (standardParam.Clone() as NetworkFeederMeasurementParameter);
                            sequenceParam.Group = Group.SequenceIEEEOrgianl;
                            originalParameters.Add(sequenceParam);
                            ILBasedUnbalance.SequenceParameter = sequenceParam;
                        }
                        else
                        {
                            var sequenceParam = (standardParam.Clone() as NetworkFeederMeasurementParameter);
                            sequenceParam.Group = Group.SequenceIECOriginal;
                            originalParameters.Add(sequenceParam);
                            ILBasedUnbalance.SequenceParameter = sequenceParam;
                        }
                    }
                    else if (standardParam.Group == Group.VirualChannel)
                    {
                        // A virtual channel whose type at the request's EndTime is VirtualDigital
                        // is held back. Any other type, or a failed lookup, sends the parameter to
                        // be fetched as requested.
                        var virtualParam = param as ChannelMeasurementParameter;
                        BaseValue channelType;
                        if (localComponent.TryGetChannelType(virtualParam.ChannelNumber, requestRecord.EndTime, out channelType))
                        {
                            // The channel type value is cast to FENROBEXValue<byte> and compared
                            // as a byte with the enum value.
                            if (((FENROBEXValue<byte>)channelType).Value == (byte)ChannelTypeEnum.VirtualDigital)
                            {
                                virtualDigitalParameters.Add(virtualParam);
                            }
                            else
                            {
                                originalParameters.Add(param);
                            }
                        }
                        else
                        {
                            originalParameters.Add(param);
                        }
                    }
                    else if (standardParam.Group == Group.FundamentalFrequency)
                    {
                        // Frequency on t10Points200mSec is served from a 5-cycle frequency
                        // parameter on a frequency channel. Frequency on other bases is fetched
                        // directly and also listed for later use.
                        if (standardParam.CalcultionBase == CalculationBase.t10Points200mSec)
                        {
                            Dictionary<uint, IDConfigurationsSortedByTime<BaseValue>> channelsFreqDivided;
                            localComponent.GetChannelTypeByTime(ChannelTypeEnum.Frequency, requestRecord.StartTime, requestRecord.EndTime, out channelsFreqDivided);
                            // When there is no frequency channel in the range, the request is
                            // fetched as it is.
                            if (channelsFreqDivided != null && channelsFreqDivided.Count > 0)
                            {
                                // Defaults to the first key in the dictionary's enumeration order.
                                // A channel parameter whose own channel is a frequency channel
                                // uses that channel instead.
                                var channel = channelsFreqDivided.Keys.First();
                                if (standardParam is ChannelMeasurementParameter channelParam && channelsFreqDivided.ContainsKey(channelParam.ChannelNumber))
                                {
                                    channel = channelParam.ChannelNumber;
                                }
                                var channelParamFreq5Cycles = new ChannelMeasurementParameter(channel, Group.FundamentalFrequency5Cycle, standardParam.SyncInterval,
                                                                                          CalculationBase.t10Points200mSec, standardParam.Quantity, AvgCalculationType.Simple);
                                List<StandardMeasurementParameter> frequencyParamsList;
                                // Requests that yield an equal 5-cycle parameter share one list,
                                // so a single fetch serves them all.
                                if (!frequencyCBCParameters.TryGetValue(channelParamFreq5Cycles, out frequencyParamsList))
                                {
                                    frequencyParamsList = new List<StandardMeasurementParameter>();
                                    frequencyCBCParameters.Add(channelParamFreq5Cycles, frequencyParamsList);
                                }
                                frequencyParamsList.Add(standardParam);
                                // originalParameters is a HashSet, so adding a 5-cycle parameter
                                // equal to an earlier one leaves the set unchanged.
                                originalParameters.Add(channelParamFreq5Cycles);
                            }
                            else
                            {
                                originalParameters.Add(standardParam);
                            }

                        }
                        else
                        {
                            freqAndFreqByPhaseParameters.Add(standardParam);
                            // Example: Avg_10Sec_Grid_Sync and Avg_10Sec requests go into both
                            // lists, while other bases go only into freqAndFreqByPhaseParameters.
                            // All of them are fetched as requested.
                            if (standardParam.CalcultionBase == CalculationBase.Avg_10Sec_Grid_Sync || standardParam.CalcultionBase == CalculationBase.Avg_10Sec)
                            {
                                freq10SecParameters.Add(standardParam);
                            }
                            originalParameters.Add(param);
                        }
                    }
                    else if (standardParam.Group == Group.BA_FPhase_Avg_10Sec_Grid_Sync)
                    {
                        freqAndFreqByPhaseParameters.Add(standardParam);
                        originalParameters.Add(param);
                    }
                    else if (standardParam.Group == Group.NetFeederDP_OriginalInclTPN)
                    {
                        // A DF request is answered through a clone with
                        // Group.TransmissionNetDisturbancePower. The clone's phase is mapped from
                        // the voltage phase to a current or power phase by feeder topology, and
                        // DFParameters maps the request to that clone.
                        var DFParam = param as NetworkFeederMeasurementParameter;
                        var DPParam = DFParam.Clone() as NetworkFeederMeasurementParameter;
                        DPParam.Group = Group.TransmissionNetDisturbancePower;
                        // The topology is taken from the first entry for the feeder over the
                        // request's range; First throws InvalidOperationException if that list is
                        // empty.
                        var topologyFeed = localComponent.GetTopologiesListAcoordingToFeederID(DPParam.FeederNumber, requestRecord.StartTime, requestRecord.EndTime).First().Topology;
                        switch (DFParam.Phase)
                        {
                            case PhaseMeasurementEnum.UP1:
                                // ThreePh4w, OnePh2w and TwoPh3w map to current phases, so UP1
                                // becomes IA. Every other topology maps to power phases, so UP1
                                // becomes PA. UP2 and UP3 follow the same rule with B and C.
                                switch (topologyFeed)
                                {
                                    case TopologyEnum.ThreePh4w:
                                    case TopologyEnum.OnePh2w:
                                    case TopologyEnum.TwoPh3w:
                                        DPParam.Phase = PhaseMeasurementEnum.IA;
                                        break;
                                    default:
                                        DPParam.Phase = PhaseMeasurementEnum.PA;
                                        break;
                                }
                                break;
                            case PhaseMeasurementEnum.UP2:
                                switch (topologyFeed)
                                {
                                    case TopologyEnum.ThreePh4w:
                                    case TopologyEnum.OnePh2w:
                                    case TopologyEnum.TwoPh3w:
                                        DPParam.Phase = PhaseMeasurementEnum.IB;
                                        break;
                                    default:
                                        DPParam.Phase = PhaseMeasurementEnum.PB;
                                        break;
                                }
                                break;
                            case PhaseMeasurementEnum.UP3:
                                switch (topologyFeed)
                                {
                                    case TopologyEnum.ThreePh4w:
                                    case TopologyEnum.OnePh2w:
                                    case TopologyEnum.TwoPh3w:
                                        DPParam.Phase = PhaseMeasurementEnum.IC;
                                        break;
                                    default:
                                        DPParam.Phase = PhaseMeasurementEnum.PC;
                                        break;
                                }
                                break;
                            // For a Total request, the DP clone is regrouped to
                            // RMS_OriginalInclTPN before the other four clones are taken, so all
                            // five start with that group. DF2 to DF4 then move to
                            // RMS_FundamentalInclTPN. Example on ThreePh4w: original RMS on IA, IB
                            // and IC, and fundamental RMS on IA, IB and IC.
                            case PhaseMeasurementEnum.UP123:
                                DPParam.Group = Group.RMS_OriginalInclTPN;
                                var DP2Param = DPParam.Clone() as NetworkFeederMeasurementParameter;
                                var DP3Param = DPParam.Clone() as NetworkFeederMeasurementParameter;
                                var DF2Param = DPParam.Clone() as NetworkFeederMeasurementParameter;
                                var DF3Param = DPParam.Clone() as NetworkFeederMeasurementParameter;
                                var DF4Param = DPParam.Clone() as NetworkFeederMeasurementParameter;
                                switch (topologyFeed)
                                {
                                    case TopologyEnum.ThreePh4w:
                                    case TopologyEnum.OnePh2w:
                                    case TopologyEnum.TwoPh3w:
                                        DPParam.Phase = PhaseMeasurementEnum.IA;
                                        DP2Param.Phase = PhaseMeasurementEnum.IB;
                                        DP3Param.Phase = PhaseMeasurementEnum.IC;
                                        DF2Param.Group = Group.RMS_FundamentalInclTPN;
                                        DF3Param.Group = Group.RMS_FundamentalInclTPN;
                                        DF4Param.Group = Group.RMS_FundamentalInclTPN;
                                        DF2Param.Phase = PhaseMeasurementEnum.IA;
                                        DF3Param.Phase = PhaseMeasurementEnum.IB;
                                        DF4Param.Phase = PhaseMeasurementEnum.IC;
                                        break;
                                    default:
                                        DPParam.Phase = PhaseMeasurementEnum.PA;
                                        DP2Param.Phase = PhaseMeasurementEnum.PB;
                                        DP3Param.Phase = PhaseMeasurementEnum.PC;
                                        DF2Param.Group = Group.RMS_FundamentalInclTPN;
                                        DF3Param.Group = Group.RMS_FundamentalInclTPN;
                                        DF4Param.Group = Group.RMS_FundamentalInclTPN;
                                        DF2Param.Phase = PhaseMeasurementEnum.PA;
                                        DF3Param.Phase = PhaseMeasurementEnum.PB;
                                        DF4Param.Phase = PhaseMeasurementEnum.PC;
                                        break;
                                }
                                // Only DPParam is stored in DFParameters; the other four clones
                                // are only queued in originalParameters.
                                originalParameters.Add(DP2Param);
                                originalParameters.Add(DP3Param);
                                originalParameters.Add(DF2Param);
                                originalParameters.Add(DF3Param);
                                originalParameters.Add(DF4Param);
                                break;
                            // Any other phase falls back to the phase A mapping, which gives IA or
                            // PA by topology.
                            default:
                                switch (topologyFeed)
                                {
                                    case TopologyEnum.ThreePh4w:
                                    case TopologyEnum.OnePh2w:
                                    case TopologyEnum.TwoPh3w:
                                        DPParam.Phase = PhaseMeasurementEnum.IA;
                                        break;
                                    default:
                                        DPParam.Phase = PhaseMeasurementEnum.PA;
                                        break;
                                }
                                break;

                        }
                        // Add throws ArgumentException for a second equal request. DPParam is
                        // queued for fetching, not the requested DF parameter.
                        DFParameters.Add(DFParam, DPParam);
                        originalParameters.Add(DPParam);
                    }
                    else if (standardParam.Group.IsDemandParameter())
                    {
                        // Demand parameters are held back only and are not queued in
                        // originalParameters.
                        demandParameters.Add(param);
                    }
                    else
                    {
                        // Every remaining standard group is fetched as requested.
                        originalParameters.Add(param);
                    }
                }
                else
                {
                    // Parameters that are not standard measurement parameters skip all routing and
                    // are fetched as requested.
                    originalParameters.Add(param);
                }
            }
        }

        /// <summary>
        /// Returns true for the twelve current, voltage, impedance and ground-channel angle groups
        /// listed, and false for every other group. SortSpecialCaseParameters uses it to hold those
        /// groups back from direct fetching.
        /// </summary>
        private bool CheckIfAngleTypeParamAndImpAmp(Group group)
        {
            switch (group)
            {
                case Group.CurrentAngle:
                case Group.CurrentInharmonicAngle:
                case Group.CurrentInterHarmonicAngle:
                case Group.CurrentHarmonicAngle:
                case Group.VoltageFundamentalAngle:
                case Group.VoltageHarmonicAngle:
                case Group.ImpedanceAngle:
                case Group.ImpedanceFundamentalAngle:
                case Group.ImpedanceHarmonicAngle:
                case Group.CurrentChannelGroundAngle:
                case Group.CurrentChannelGroundHarmonicAngle:
                case Group.CurrentChannelGroundInharmonicAngle:
                    return true;
                default:
                    return false;
            }
        }
    }
}
