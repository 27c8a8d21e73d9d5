/*
 * Registers, for one network or feeder measurement parameter, the signal builders and the
 * CalculateParameters slots that the math processor later fills. The calculation base decides
 * between half-cycle, cycle-based and class A registration. The phase decides which
 * NetFeedToChannels keys are looked up and which stage collections get builders: stage 3 virtual
 * channel builders from GetOrBuildVirtualChannelSignalBuilder, stage 4 triple and per-phase power
 * builders, stage 5 three-phase power and stage 6 half-cycle wrappers. Every collection arrives by
 * ref and is shared across parameters, so a later stage finds an earlier builder by its key. Power
 * phases go through InitVoltageCurrentBuilders and InitPowerBuilders, and UP123 recurses into this
 * same method once per phase.
 */
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.Components;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.Utils.CycleBuild;
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor.Utils
{
    public static partial class DataObjectBuilderUtils
    {
        /// <summary>
        /// Registers the builders and calculation slots one network or feeder measurement parameter
        /// needs, dispatching on its phase. All collections are shared across parameters, so every
        /// step either adds only when a key is missing or overwrites a slot by indexer. That makes
        /// a repeated parameter harmless. isExistsClassAParam is always assigned, including when
        /// the method returns early.
        /// </summary>
        private static void InitSignalsBuildersForNetFeedParam(FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter parameter, MathProcessorDataObject dataObject, FENROBEXLocalComponent localComp, Guid freqCompID,
            ref System.Collections.Generic.HashSet<FENROBEX.Server.MathProcessor.Data.SignalIdentifier> neededVirtualChannelSignalsClassA, ref System.Collections.Generic.HashSet<FENROBEX.Server.MathProcessor.Data.SignalIdentifier> neededNetFeedSignalsBasedOnVirtualChannelsClassA,
            ref System.Collections.Generic.Dictionary<FENROBEX.Server.MathProcessor.Data.SignalIdentifier, VirtualSignalInfo> netfeedSignalsInfoClassA, ref Dictionary<uint, uint> feederToNetwork, ref CycleBuild.BuildersCollections buildersCollections,
            ref CalculatedParametersCollections calculatedParametersCollections, out bool isExistsClassAParam)
        {
            // isHalfCycle is local to this call. Every key built below either carries this value
            // directly or has it cleared to false, and the value decides whether stage 6 wrappers
            // are registered on top of the plain builders.
            bool isHalfCycle = false;
            // Assigning the out flag before any branch is what lets the early return in the UP123
            // case compile. Each exit that does not throw then reports the flag computed from this
            // parameter's base.
            isExistsClassAParam = false;
            // Only CalculationBase.Half selects half-cycle processing. Every other base, class A
            // included, is treated as cycle based.
            if (parameter.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.Half)
            {
                // This is set before netFeederIdentifier is built, so the flag becomes part of the
                // identifier that the UV123, UI123, power and UP123 cases keep and use as their
                // key.
                isHalfCycle = true;
            }

            // All three PQZip class A variants count as class A. The PLT and PQZip distinctions
            // are not used in this method.
            if (parameter.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.PQZipClassA || parameter.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.PQZipClassA_Without_PLT
                    || parameter.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.PQZipClassA_Without_PQZip)
            {
                // A Half base never sets this flag, and the class A bases never set isHalfCycle.
                // At most one of the two flags is therefore true, so in every place where
                // half-cycle is tested first, the class A branch is still reached for class A
                // bases.
                isExistsClassAParam = true;
            }

            // The half-cycle flag is part of the identifier. Cycle and half-cycle requests for the
            // same phase are therefore different keys. Several cases rebuild the key with the flag
            // cleared.
            var netFeederIdentifier = new FENROBEX.Server.MathProcessor.Data.NetFeedSignalIdentifier(parameter.NetworkNumber, parameter.FeederNumber, parameter.Phase, isHalfCycle);
            // Each case below registers and breaks, returns early, or throws. No code follows the
            // switch, so a case that breaks without registering anything leaves all shared
            // collections exactly as they were.
            switch (parameter.Phase)
            {
                // Every single voltage phase shares one path: phase-to-neutral, neutral,
                // phase-to-ground, line-to-line, the fundamental Uan and DC voltage. That path is
                // one channel lookup, one plain virtual builder, then an optional half-cycle
                // wrapper or class A entry.
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV1N:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV2N:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV3N:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UVN:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV1G:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV2G:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV3G:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV12:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV23:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV31:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.FeederFund50_60_Uan:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.DC_V:
                    {
                        // A network ID of 0 means the voltage was requested through a feeder. The
                        // feeder is resolved to its network, and the key is rebuilt with feeder 0
                        // and the half-cycle flag cleared. This key form is the one
                        // NetFeedToChannels must use for voltage channels.
                        if (netFeederIdentifier.NetworkID == 0)
                        {
                            // Because the rebuilt key has the flag cleared, the half-cycle choice
                            // below comes only from isHalfCycle, not from this identifier.
                            netFeederIdentifier = new Data.NetFeedSignalIdentifier(GetNetworkID(netFeederIdentifier, feederToNetwork), 0, parameter.Phase, false);
                        }
                        else
                        {
                            // A request that names a feeder next to a network is collapsed to
                            // feeder 0 as well. For example, network 2, feeder 5, UV1N with a Half
                            // base becomes the lookup key (2, 0, UV1N, false).
                            netFeederIdentifier = new Data.NetFeedSignalIdentifier(netFeederIdentifier.NetworkID, 0, parameter.Phase, false);
                        }

                        // The channel info pairs a uint channel number with a Guid. This is the
                        // same shape that the frequency case builds from FreqChannel and
                        // freqCompID.
                        Tuple<uint, Guid> channelInfo;
                        // When no channel is mapped for this key, nothing is registered and no
                        // error is raised. The parameter simply yields no signal.
                        if (dataObject.NetFeedToChannels.TryGetValue(netFeederIdentifier, out channelInfo))
                        {
                            // The plain, non-half-cycle channel signal is registered even for
                            // half-cycle parameters, because the half-cycle builder below is fed
                            // by it.
                            var clearChannelSignalIdentifiear = new Data.ChannelSignalIdentifiear(channelInfo, false);
                            // The stage 2 physical builders are passed as the source.
                            // Stage3VirtualChannelBuilders is passed by ref because this call may
                            // add to it. The builder it returns is the input that the half-cycle
                            // wrapper below takes.
                            var clearChannelVirtualBuilder = DataObjectBuilderUtils.GetOrBuildVirtualChannelSignalBuilder(clearChannelSignalIdentifiear, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                            // The indexer overwrites instead of throwing. A second parameter on
                            // the same channel resets the slot to a fresh CalculateParameters.
                            calculatedParametersCollections.SimpleVirtualParameters[clearChannelSignalIdentifiear] = new CalculateParameters();
                            // Half-cycle is tested first. The flags are never both true, so the
                            // class A branch only decides anything for the PQZip class A bases.
                            if (isHalfCycle)
                            {
                                // The half-cycle key reuses the same channel tuple as the plain
                                // key. Cycle and half-cycle results for one channel therefore sit
                                // under keys that differ only by the flag.
                                SignalIdentifier halfCycleidentifier = new Data.ChannelSignalIdentifiear(channelInfo, true);
                                // The half-cycle builder and its slot are created only for the
                                // first parameter on this channel. Later ones keep the existing
                                // builder and slot.
                                if (!(buildersCollections.Stage6HalfCycleBuilders.ContainsKey(halfCycleidentifier)))
                                {
                                    // Wraps the stage 3 virtual channel builder. The half-cycle
                                    // identifier differs from the plain one only by its half-cycle
                                    // flag.
                                    var halfBuilder = new HalfCycleSingleSignalBuilder(halfCycleidentifier,
                                                                                        clearChannelVirtualBuilder,
                                                                                        dataObject.IsForceHalfCycleWaveformCalculation,
                                                                                        dataObject.IsTake2CycleForFrequencyToSync);

                                    // The key was just found absent, so the indexer acts like Add
                                    // here. The wrapper goes into stage 6 while its input stays in
                                    // stage 3.
                                    buildersCollections.Stage6HalfCycleBuilders[halfCycleidentifier] = halfBuilder;
                                    // This slot lives in HalfCycleSingleParameters. It is separate
                                    // from the SimpleVirtualParameters slot set above for the
                                    // plain form of the same channel.
                                    calculatedParametersCollections.HalfCycleSingleParameters[halfCycleidentifier] = new CalculateParameters();
                                }
                            }
                            else if (isExistsClassAParam)
                            {
                                // HashSet.Add ignores duplicates, so repeated parameters on one
                                // channel list it only once.
                                neededVirtualChannelSignalsClassA.Add(clearChannelSignalIdentifiear);
                                // Unlike the half-cycle branch, this slot is replaced with a fresh
                                // CalculateParameters on every class A parameter for the channel,
                                // not only on the first one.
                                calculatedParametersCollections.ClassAParametersPerSignal[clearChannelSignalIdentifiear] = new CalculateParameters();
                            }
                        }
                        break;
                    }
                // Single current phases follow the voltage path above step for step. This covers
                // per-phase, neutral, ground and line currents, the fundamental Ia and In, and DC
                // current. Only the lookup key is formed differently.
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI1:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI2:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI3:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UIN:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UIG:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI12:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI23:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI31:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.FeederFund50_60_Ia:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.FeederFund50_60_In:
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.DC_A:
                    {
                        // Currents keep their own network and feeder numbers. Only the half-cycle
                        // flag is cleared, so the lookup matches the plain channel key in
                        // NetFeedToChannels.
                        netFeederIdentifier = new Data.NetFeedSignalIdentifier(parameter.NetworkNumber, parameter.FeederNumber, parameter.Phase, false);
                        // On a miss TryGetValue leaves the tuple at its default, but the tuple is
                        // only read inside the success branch.
                        Tuple<uint, Guid> channelInfo;
                        // As with voltages, an unmapped current channel registers nothing and
                        // raises no error.
                        if (dataObject.NetFeedToChannels.TryGetValue(netFeederIdentifier, out channelInfo))
                        {
                            // The plain, flag-false channel identifier is the one recorded in
                            // SimpleVirtualParameters and in the class A set, whatever the
                            // calculation base is.
                            var clearChannelSignalIdentifiear = new Data.ChannelSignalIdentifiear(channelInfo, false);
                            // As for voltages, the plain stage 3 builder is created even for
                            // half-cycle parameters, because the half-cycle wrapper below needs it
                            // as its input.
                            VirtualChannelSignalBuilder clearChannelVirtualBuilder = GetOrBuildVirtualChannelSignalBuilder(clearChannelSignalIdentifiear, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                            calculatedParametersCollections.SimpleVirtualParameters[clearChannelSignalIdentifiear] = new CalculateParameters();
                            // For example, network 1, feeder 3, UI2 with a Half base yields the
                            // plain channel slot, a stage 3 builder and a stage 6
                            // HalfCycleSingleSignalBuilder. The stage 6 builder uses the same
                            // channel tuple with the flag set to true.
                            if (isHalfCycle)
                            {
                                SignalIdentifier halfCycleidentifier = new Data.ChannelSignalIdentifiear(channelInfo, true);
                                // The guard makes only the first half-cycle parameter on this
                                // channel create the wrapper and its slot. Later ones leave both
                                // untouched.
                                if (!(buildersCollections.Stage6HalfCycleBuilders.ContainsKey(halfCycleidentifier)))
                                {
                                    // The waveform-forcing and two-cycle frequency sync options
                                    // are taken from the data object, not from the parameter. All
                                    // half-cycle single builders therefore share the same
                                    // settings.
                                    var halfBuilder = new HalfCycleSingleSignalBuilder(halfCycleidentifier, clearChannelVirtualBuilder, dataObject.IsForceHalfCycleWaveformCalculation, dataObject.IsTake2CycleForFrequencyToSync);
                                    buildersCollections.Stage6HalfCycleBuilders[halfCycleidentifier] = halfBuilder;
                                    calculatedParametersCollections.HalfCycleSingleParameters[halfCycleidentifier] = new CalculateParameters();
                                }
                            }
                            else if (isExistsClassAParam)
                            {
                                // Class A registers the plain channel signal only. No stage 4 or
                                // stage 6 builder is created for a class A current here.
                                neededVirtualChannelSignalsClassA.Add(clearChannelSignalIdentifiear);
                                calculatedParametersCollections.ClassAParametersPerSignal[clearChannelSignalIdentifiear] = new CalculateParameters();
                            }
                        }
                        break;
                    }
                // Frequency ignores the network, feeder, half-cycle and class A flags. No builder
                // is created here and no other collection is touched, only the single frequency
                // slot.
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UFREQUENCY:
                    {
                        // FreqChannel is nullable. Reading .Value throws InvalidOperationException
                        // when no frequency channel is set. The channel is paired with freqCompID,
                        // not with a component looked up from the parameter.
                        Data.SignalIdentifier signalIdentifier = new Data.ChannelSignalIdentifiear(new Tuple<uint, Guid>(dataObject.FreqChannel.Value, freqCompID), false);

                        // Only one frequency slot exists. A later fa parameter replaces the
                        // earlier one.
                        calculatedParametersCollections.FreqParameters = new KeyValuePair<Data.SignalIdentifier, CalculateParameters>(signalIdentifier, new CalculateParameters());
                        break;
                    }
                // Per-phase power resolves the topology and network from the parameter's own
                // identifier, which still carries the half-cycle flag. It lets
                // InitVoltageCurrentBuilders fill the two ref builders, then hands them to
                // InitPowerBuilders.
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP1:
                    {
                        // UP1 takes phase-to-neutral voltage and current on star-like
                        // topologies. It takes the line-to-line pair, Uab with Iab, on delta
                        // topologies.
                        FENROBEX.Data.Configurations.Enums.TopologyEnum topology = GetTopology(netFeederIdentifier, dataObject.TopologyDictionary);


                        // Voltage channels are keyed by network, so the network ID is resolved
                        // even when the parameter names only a feeder.
                        uint networkId = GetNetworkID(netFeederIdentifier, feederToNetwork);

                        // Both builders start null and are set only through the ref arguments of
                        // InitVoltageCurrentBuilders. On a topology that is not listed, the throw
                        // happens before they are read.
                        VirtualChannelSignalBuilder UaBuilder = null;
                        VirtualChannelSignalBuilder IaBuilder = null;

                        switch (topology)
                        {
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SinglePhase:
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SplitPhase:
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.ThreePhaseStar:
                                // Star-like topologies pair phase A voltage to neutral, UV1N, with
                                // phase A current, UI1. The resolved networkId is passed next to
                                // the identifier because the identifier may still hold network 0.
                                InitVoltageCurrentBuilders(dataObject, buildersCollections, calculatedParametersCollections, netFeederIdentifier, networkId, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV1N, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI1, ref UaBuilder, ref IaBuilder);
                                break;
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SinglePhaseDelta:
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.ThreePhaseDelta:
                                // Delta topologies have no neutral, so phase A power is built from
                                // the Uab line voltage, UV12, and the matching line current, UI12.
                                InitVoltageCurrentBuilders(dataObject, buildersCollections, calculatedParametersCollections, netFeederIdentifier, networkId, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV12, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI12, ref UaBuilder, ref IaBuilder);
                                break;
                            default:
                                // Topologies outside the listed five stop setup with
                                // NotSupportedException.
                                throw new NotSupportedException($"topology : {topology.ToString()}");
                        }

                        // isHalfCycle is passed explicitly. UP123 below reads the result under the
                        // key (network, feeder, phase, flag): from Stage6HalfCycleBuilders when
                        // the flag is true, and from Stage4Builders when it is false.
                        InitPowerBuilders(dataObject, buildersCollections, calculatedParametersCollections, netFeederIdentifier, isHalfCycle, UaBuilder, IaBuilder);
                        break;
                    }
                // UP2 has the same shape as UP1. Only the accepted topologies and the phase B
                // channel pair differ.
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP2:
                    {
                        FENROBEX.Data.Configurations.Enums.TopologyEnum topology = GetTopology(netFeederIdentifier, dataObject.TopologyDictionary);


                        uint networkId = GetNetworkID(netFeederIdentifier, feederToNetwork);

                        VirtualChannelSignalBuilder UaBuilder = null;
                        VirtualChannelSignalBuilder IaBuilder = null;

                        // UP2 exists only from split phase upward. Single-phase and
                        // single-phase delta leave both builders null. InitPowerBuilders is still
                        // called, with those null builders.
                        switch (topology)
                        {
                            // Listing these two makes them break instead of reaching the default
                            // throw. Only topologies outside the five named here still raise
                            // NotSupportedException.
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SinglePhase:
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SinglePhaseDelta:
                                break;
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SplitPhase:
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.ThreePhaseStar:
                                // Split phase and three-phase star both pair the phase B voltage
                                // to neutral, UV2N, with phase B current, UI2.
                                InitVoltageCurrentBuilders(dataObject, buildersCollections, calculatedParametersCollections, netFeederIdentifier, networkId, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV2N, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI2, ref UaBuilder, ref IaBuilder);
                                break;
                            // On delta topologies phase B power uses the Ubc and Ibc pair.
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.ThreePhaseDelta:
                                InitVoltageCurrentBuilders(dataObject, buildersCollections, calculatedParametersCollections, netFeederIdentifier, networkId, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV23, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI23, ref UaBuilder, ref IaBuilder);
                                break;
                            default:
                                throw new NotSupportedException($"topology : {topology.ToString()}");
                        }

                        InitPowerBuilders(dataObject, buildersCollections, calculatedParametersCollections, netFeederIdentifier, isHalfCycle, UaBuilder, IaBuilder);
                        break;
                    }
                // UP3 has the same shape as UP1. Only the three-phase topologies produce channels
                // for it.
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP3:
                    {
                        FENROBEX.Data.Configurations.Enums.TopologyEnum topology = GetTopology(netFeederIdentifier, dataObject.TopologyDictionary);


                        uint networkId = GetNetworkID(netFeederIdentifier, feederToNetwork);
                        VirtualChannelSignalBuilder UaBuilder = null;
                        VirtualChannelSignalBuilder IaBuilder = null;

                        // UP3 exists only on three-phase topologies. The other known
                        // topologies pass null builders to InitPowerBuilders.
                        switch (topology)
                        {
                            // These three topologies have no phase C, so they break with both
                            // builders still null instead of throwing.
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SinglePhase:
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SplitPhase:
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SinglePhaseDelta:
                                break;
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.ThreePhaseStar:
                                // Three-phase star pairs the phase C voltage to neutral, UV3N,
                                // with phase C current, UI3.
                                InitVoltageCurrentBuilders(dataObject, buildersCollections, calculatedParametersCollections, netFeederIdentifier, networkId, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV3N, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI3, ref UaBuilder, ref IaBuilder);
                                break;
                            // On delta topologies phase C power uses the Uca and Ica pair.
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.ThreePhaseDelta:
                                InitVoltageCurrentBuilders(dataObject, buildersCollections, calculatedParametersCollections, netFeederIdentifier, networkId, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV31, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI31, ref UaBuilder, ref IaBuilder);
                                break;
                            default:
                                throw new NotSupportedException($"topology : {topology.ToString()}");
                        }

                        InitPowerBuilders(dataObject, buildersCollections, calculatedParametersCollections, netFeederIdentifier, isHalfCycle, UaBuilder, IaBuilder);
                        break;
                    }
                // No topology is read, so neutral power can never hit the NotSupportedException
                // that the UP1, UP2 and UP3 cases raise for unlisted topologies.
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UPN:
                    {
                        VirtualChannelSignalBuilder UnBuilder = null;
                        VirtualChannelSignalBuilder InBuilder = null;
                        // The network is resolved here, exactly as in the per-phase power cases,
                        // so that a feeder-only parameter still finds its network's neutral
                        // voltage channel.
                        var networkId = GetNetworkID(netFeederIdentifier, feederToNetwork);

                        // Neutral power uses the Un and In channels no matter what the topology
                        // is. No topology lookup is done.
                        InitVoltageCurrentBuilders(dataObject, buildersCollections, calculatedParametersCollections, netFeederIdentifier, networkId, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UVN, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UIN, ref UnBuilder, ref InBuilder);
                        InitPowerBuilders(dataObject, buildersCollections, calculatedParametersCollections, netFeederIdentifier, isHalfCycle, UnBuilder, InBuilder);
                        break;
                    }
                // The fundamental power factor goes through the same two helpers as per-phase
                // power. InitPowerBuilders receives the parameter's own identifier, whose phase is
                // Fundamental_PF.
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.Fundamental_PF:
                    {
                        VirtualChannelSignalBuilder UaBuilder = null;
                        VirtualChannelSignalBuilder IaBuilder = null;
                        var networkId = GetNetworkID(netFeederIdentifier, feederToNetwork);

                        // Fundamental power factor is built from the fundamental (50/60 Hz) Uan
                        // and Ia channels, whatever the topology.
                        InitVoltageCurrentBuilders(dataObject, buildersCollections, calculatedParametersCollections, netFeederIdentifier, networkId, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.FeederFund50_60_Uan, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.FeederFund50_60_Ia, ref UaBuilder, ref IaBuilder);
                        InitPowerBuilders(dataObject, buildersCollections, calculatedParametersCollections, netFeederIdentifier, isHalfCycle, UaBuilder, IaBuilder);
                        break;
                    }

                // Three-phase voltage collects up to three channel builders first. It then
                // registers either a class A record, or a stage 4 triple builder with an optional
                // stage 6 half-cycle wrapper.
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV123:
                    {
                        // UV123 picks line-to-line channels for delta and
                        // phase-to-neutral channels for star. Single-phase and split-phase fall
                        // through with all three builders null. Any other topology also falls
                        // through, without an exception.
                        FENROBEX.Data.Configurations.Enums.TopologyEnum topology = GetTopology(netFeederIdentifier, dataObject.TopologyDictionary);


                        // Each of these builders stays null when its channel is not mapped or the
                        // topology is not handled. They are passed to TripleVoltageCurrentBuilder
                        // as they are.
                        VirtualChannelSignalBuilder UaBuilder = null;
                        VirtualChannelSignalBuilder UbBuilder = null;
                        VirtualChannelSignalBuilder UcBuilder = null;
                        // networkId is used only to form the per-phase voltage lookup keys. The
                        // builders themselves are keyed by netFeederIdentifier, which keeps the
                        // feeder and the half-cycle flag.
                        var networkId = GetNetworkID(netFeederIdentifier, feederToNetwork);
                        // The identifiers are kept next to the builders because the class A branch
                        // records identifiers, while the other branches record builders.
                        Data.ChannelSignalIdentifiear UaChannelIdentifier = null;
                        Data.ChannelSignalIdentifiear UbChannelIdentifier = null;
                        Data.ChannelSignalIdentifiear UcChannelIdentifier = null;
                        switch (topology)
                        {
                            // Delta voltage uses the three line-to-line channels, Uab, Ubc and
                            // Uca, in that order, stored in the Ua, Ub and Uc variables.
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.ThreePhaseDelta:
                                {
                                    // Voltage channels are looked up by network with feeder 0,
                                    // matching the key form used for single voltage channels
                                    // above.
                                    var UaNetIdentifier = new Data.NetFeedSignalIdentifier(networkId, 0, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV12, false);
                                    // One tuple variable is reused for all three lookups. Each
                                    // success branch reads it right after its own TryGetValue, so
                                    // a value from an earlier phase never leaks into the next one.
                                    Tuple<uint, Guid> clearChannelInfo;
                                    // An unmapped phase leaves its builder and identifier null.
                                    // The other phases are still registered.
                                    if (dataObject.NetFeedToChannels.TryGetValue(UaNetIdentifier, out clearChannelInfo))
                                    {
                                        UaChannelIdentifier = new Data.ChannelSignalIdentifiear(clearChannelInfo, false);
                                        UaBuilder = GetOrBuildVirtualChannelSignalBuilder(UaChannelIdentifier, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                                        calculatedParametersCollections.SimpleVirtualParameters[UaChannelIdentifier] = new CalculateParameters();
                                        // Class A needs each phase's plain channel signal, so each
                                        // mapped phase is added to the per-signal class A set.
                                        if (isExistsClassAParam)
                                        {
                                            neededVirtualChannelSignalsClassA.Add(UaChannelIdentifier);
                                        }
                                    }

                                    // The phase B lookup uses the same network and feeder 0 form,
                                    // with phase UV23.
                                    var UbNetIdentifier = new Data.NetFeedSignalIdentifier(networkId, 0, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV23, false);
                                    if (dataObject.NetFeedToChannels.TryGetValue(UbNetIdentifier, out clearChannelInfo))
                                    {
                                        UbChannelIdentifier = new Data.ChannelSignalIdentifiear(clearChannelInfo, false);
                                        UbBuilder = GetOrBuildVirtualChannelSignalBuilder(UbChannelIdentifier, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                                        calculatedParametersCollections.SimpleVirtualParameters[UbChannelIdentifier] = new CalculateParameters();
                                        if (isExistsClassAParam)
                                        {
                                            neededVirtualChannelSignalsClassA.Add(UbChannelIdentifier);
                                        }
                                    }


                                    // The phase C lookup uses UV31. A miss here still leaves
                                    // phases A and B registered.
                                    var UcNetIdentifier = new Data.NetFeedSignalIdentifier(networkId, 0, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV31, false);
                                    if (dataObject.NetFeedToChannels.TryGetValue(UcNetIdentifier, out clearChannelInfo))
                                    {
                                        UcChannelIdentifier = new Data.ChannelSignalIdentifiear(clearChannelInfo, false);
                                        UcBuilder = GetOrBuildVirtualChannelSignalBuilder(UcChannelIdentifier, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                                        calculatedParametersCollections.SimpleVirtualParameters[UcChannelIdentifier] = new CalculateParameters();
                                        if (isExistsClassAParam)
                                        {
                                            neededVirtualChannelSignalsClassA.Add(UcChannelIdentifier);
                                        }
                                    }
                                    break;
                                }
                            // Star voltage uses the three phase-to-neutral channels UV1N, UV2N and
                            // UV3N, again keyed by network with feeder 0.
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.ThreePhaseStar:
                                {
                                    var UaNetIdentifier = new Data.NetFeedSignalIdentifier(networkId, 0, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV1N, false);
                                    Tuple<uint, Guid> clearChannelInfo;
                                    if (dataObject.NetFeedToChannels.TryGetValue(UaNetIdentifier, out clearChannelInfo))
                                    {
                                        UaChannelIdentifier = new Data.ChannelSignalIdentifiear(clearChannelInfo, false);
                                        UaBuilder = GetOrBuildVirtualChannelSignalBuilder(UaChannelIdentifier, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                                        calculatedParametersCollections.SimpleVirtualParameters[UaChannelIdentifier] = new CalculateParameters();
                                        if (isExistsClassAParam)
                                        {
                                            neededVirtualChannelSignalsClassA.Add(UaChannelIdentifier);
                                        }
                                    }

                                    var UbNetIdentifier = new Data.NetFeedSignalIdentifier(networkId, 0, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV2N, false);
                                    if (dataObject.NetFeedToChannels.TryGetValue(UbNetIdentifier, out clearChannelInfo))
                                    {
                                        UbChannelIdentifier = new Data.ChannelSignalIdentifiear(clearChannelInfo, false);
                                        UbBuilder = GetOrBuildVirtualChannelSignalBuilder(UbChannelIdentifier, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                                        calculatedParametersCollections.SimpleVirtualParameters[UbChannelIdentifier] = new CalculateParameters();
                                        if (isExistsClassAParam)
                                        {
                                            neededVirtualChannelSignalsClassA.Add(UbChannelIdentifier);
                                        }
                                    }


                                    // The phase C lookup for star uses UV3N. The same miss
                                    // behaviour applies as for delta.
                                    var UcNetIdentifier = new Data.NetFeedSignalIdentifier(networkId, 0, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UV3N, false);
                                    if (dataObject.NetFeedToChannels.TryGetValue(UcNetIdentifier, out clearChannelInfo))
                                    {
                                        UcChannelIdentifier = new Data.ChannelSignalIdentifiear(clearChannelInfo, false);
                                        UcBuilder = GetOrBuildVirtualChannelSignalBuilder(UcChannelIdentifier, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                                        calculatedParametersCollections.SimpleVirtualParameters[UcChannelIdentifier] = new CalculateParameters();
                                        if (isExistsClassAParam)
                                        {
                                            neededVirtualChannelSignalsClassA.Add(UcChannelIdentifier);
                                        }
                                    }


                                    break;
                                }
                            // Single-phase and split-phase break with all three builders null.
                            // SinglePhaseDelta is not listed, so it takes the same route through
                            // the switch.
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SinglePhase:
                                break;
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SplitPhase:
                                break;
                        }

                        // This variable holds either the builder just created or the one already
                        // stored under the stage 4 key.
                        IBuilder volatageBuilder = null;
                        // The class A branch is tested first. A class A UV123 never creates stage
                        // 4 or stage 6 builders.
                        if (isExistsClassAParam)
                        {
                            // The list of input signals is stored only the first time this
                            // identifier appears. It holds all three phase identifiers, including
                            // any left null by a missing channel.
                            if (!netfeedSignalsInfoClassA.ContainsKey(netFeederIdentifier))
                            {
                                // The three identifiers are added in phase order A, B, C, so a
                                // consumer can match list positions to phases. Nulls keep their
                                // positions.
                                VirtualSignalInfo virtualInfo = new VirtualSignalInfo();
                                virtualInfo.NeededSignalsToBuildVirtualSignal.Add(UaChannelIdentifier);
                                virtualInfo.NeededSignalsToBuildVirtualSignal.Add(UbChannelIdentifier);
                                virtualInfo.NeededSignalsToBuildVirtualSignal.Add(UcChannelIdentifier);
                                // Because of the ContainsKey guard, a second class A UV123
                                // parameter for the same identifier cannot change the recorded
                                // inputs, even if the channels it would find differ.
                                netfeedSignalsInfoClassA[netFeederIdentifier] = virtualInfo;
                            }
                            // In class A mode the three-phase voltage is built later from the
                            // virtual channel signals. No stage 4 triple builder is created here.
                            neededNetFeedSignalsBasedOnVirtualChannelsClassA.Add(netFeederIdentifier);
                            // Class A slots keyed by network or feeder identifiers share
                            // ClassAParametersPerSignal with the per-channel slots, so the
                            // dictionary holds both kinds of key.
                            calculatedParametersCollections.ClassAParametersPerSignal[netFeederIdentifier] = new CalculateParameters();
                        }
                        else
                        {
                            // Half-cycle mode needs both the stage 4 builder and a stage 6 wrapper
                            // around it. Cycle mode needs only the stage 4 builder.
                            if (isHalfCycle)
                            {
                                volatageBuilder = null;

                                // The cycle-based triple builder is needed in half-cycle mode as
                                // well, because the half-cycle triple builder wraps it. It is
                                // created once per identifier.
                                if (!buildersCollections.Stage4Builders.TryGetValue(netFeederIdentifier, out volatageBuilder))
                                {
                                    // Each new triple builder gets its own empty IsSignalChanged
                                    // list.
                                    volatageBuilder = new TripleVoltageCurrentBuilder(netFeederIdentifier, UaBuilder, UbBuilder, UcBuilder, topology, new List<IsSignalChanged>());
                                    // Add cannot throw for a duplicate here, because the
                                    // TryGetValue guard has just shown that the key is absent.
                                    buildersCollections.Stage4Builders.Add(netFeederIdentifier, volatageBuilder);
                                    // The slot is created together with the builder, so a repeated
                                    // parameter keeps the existing slot instead of getting a fresh
                                    // one.
                                    calculatedParametersCollections.TripleSignalParameters[netFeederIdentifier] = new CalculateParameters();
                                }

                                // The half-cycle triple key keeps the network ID, feeder ID,
                                // phase and half-cycle flag.
                                var halfVolatageBuilder = new NetFeedSignalIdentifier(netFeederIdentifier.NetworkID, netFeederIdentifier.FeederID, netFeederIdentifier.Phase, isHalfCycle);

                                // netFeederIdentifier was built with isHalfCycle and is not
                                // rebuilt in this case, so this key holds the same four values as
                                // the stage 4 key. For example, (1, 0, UV123, true) goes into both
                                // Stage4Builders and Stage6HalfCycleBuilders, which are separate
                                // dictionaries.
                                if (!(buildersCollections.Stage6HalfCycleBuilders.ContainsKey(halfVolatageBuilder)))
                                {
                                    // The 'as' cast yields null if a non-triple builder was
                                    // already stored under the stage 4 key.
                                    var halfBuilder = new HalfCycleTripleSignalBuilder(halfVolatageBuilder, volatageBuilder as TripleVoltageCurrentBuilder, topology, dataObject.IsForceHalfCycleWaveformCalculation);
                                    buildersCollections.Stage6HalfCycleBuilders.Add(halfVolatageBuilder, halfBuilder);
                                    // This slot lives in HalfCycleTripleParameters, separate from
                                    // the TripleSignalParameters slot of the wrapped stage 4
                                    // builder.
                                    calculatedParametersCollections.HalfCycleTripleParameters[halfVolatageBuilder] = new CalculateParameters();
                                }
                            }
                            else
                            {
                                // Cycle-based mode registers only the stage 4 triple builder and
                                // its slot.
                                if (!buildersCollections.Stage4Builders.TryGetValue(netFeederIdentifier, out volatageBuilder))
                                {
                                    // In cycle mode the identifier carries a false flag. The stage
                                    // 4 key therefore differs from the half-cycle stage 4 key for
                                    // the same network, feeder and phase.
                                    volatageBuilder = new TripleVoltageCurrentBuilder(netFeederIdentifier, UaBuilder, UbBuilder, UcBuilder, topology, new List<IsSignalChanged>());
                                    buildersCollections.Stage4Builders.Add(netFeederIdentifier, volatageBuilder);
                                    calculatedParametersCollections.TripleSignalParameters[netFeederIdentifier] = new CalculateParameters();
                                }
                            }
                        }
                        break;
                    }
                // Three-phase current collects up to three current channel builders, then
                // registers class A, half-cycle or cycle-based builders in the same way as UV123.
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI123:
                    {
                        // UI123 follows the same structure as UV123. The
                        // difference is that currents keep the parameter's own network and feeder
                        // numbers instead of a resolved network with feeder 0.
                        FENROBEX.Data.Configurations.Enums.TopologyEnum topology = GetTopology(netFeederIdentifier, dataObject.TopologyDictionary);


                        // As for voltages, each builder and identifier stays null when its channel
                        // is missing or the topology is not handled.
                        VirtualChannelSignalBuilder IaBuilder = null;
                        VirtualChannelSignalBuilder IbBuilder = null;
                        VirtualChannelSignalBuilder IcBuilder = null;
                        Data.ChannelSignalIdentifiear IaChannelIdentifier = null;
                        Data.ChannelSignalIdentifiear IbChannelIdentifier = null;
                        Data.ChannelSignalIdentifiear IcChannelIdentifier = null;
                        switch (topology)
                        {
                            // In star topology the current lookups keep the parameter's own
                            // network and feeder, with phases UI1, UI2 and UI3.
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.ThreePhaseStar:
                                {
                                    // Star topology uses the per-phase currents Ia, Ib and Ic.
                                    var IaNetIdentifier = new Data.NetFeedSignalIdentifier(netFeederIdentifier.NetworkID, netFeederIdentifier.FeederID, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI1, false);
                                    // The tuple is reused for all three lookups, as in the voltage
                                    // case.
                                    Tuple<uint, Guid> clearChannelInfo;
                                    if (dataObject.NetFeedToChannels.TryGetValue(IaNetIdentifier, out clearChannelInfo))
                                    {
                                        IaChannelIdentifier = new Data.ChannelSignalIdentifiear(clearChannelInfo, false);
                                        IaBuilder = GetOrBuildVirtualChannelSignalBuilder(IaChannelIdentifier, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                                        calculatedParametersCollections.SimpleVirtualParameters[IaChannelIdentifier] = new CalculateParameters();
                                        if (isExistsClassAParam)
                                        {
                                            neededVirtualChannelSignalsClassA.Add(IaChannelIdentifier);
                                        }
                                    }

                                    // The phase B current lookup uses UI2 with the same network
                                    // and feeder.
                                    var IbNetIdentifier = new Data.NetFeedSignalIdentifier(netFeederIdentifier.NetworkID, netFeederIdentifier.FeederID, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI2, false);
                                    if (dataObject.NetFeedToChannels.TryGetValue(IbNetIdentifier, out clearChannelInfo))
                                    {
                                        IbChannelIdentifier = new Data.ChannelSignalIdentifiear(clearChannelInfo, false);
                                        IbBuilder = GetOrBuildVirtualChannelSignalBuilder(IbChannelIdentifier, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                                        calculatedParametersCollections.SimpleVirtualParameters[IbChannelIdentifier] = new CalculateParameters();
                                        if (isExistsClassAParam)
                                        {
                                            neededVirtualChannelSignalsClassA.Add(IbChannelIdentifier);
                                        }
                                    }

                                    // The phase C current lookup uses UI3. A miss leaves only
                                    // IcBuilder and IcChannelIdentifier null.
                                    var IcNetIdentifier = new Data.NetFeedSignalIdentifier(netFeederIdentifier.NetworkID, netFeederIdentifier.FeederID, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI3, false);
                                    if (dataObject.NetFeedToChannels.TryGetValue(IcNetIdentifier, out clearChannelInfo))
                                    {
                                        IcChannelIdentifier = new Data.ChannelSignalIdentifiear(clearChannelInfo, false);
                                        IcBuilder = GetOrBuildVirtualChannelSignalBuilder(IcChannelIdentifier, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                                        calculatedParametersCollections.SimpleVirtualParameters[IcChannelIdentifier] = new CalculateParameters();
                                        if (isExistsClassAParam)
                                        {
                                            neededVirtualChannelSignalsClassA.Add(IcChannelIdentifier);
                                        }
                                    }
                                    break;
                                }
                            // In delta topology the lookups keep the same network and feeder but
                            // switch to the line-current phases UI12, UI23 and UI31.
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.ThreePhaseDelta:
                                {
                                    // Delta topology uses the line currents Iab, Ibc and Ica,
                                    // still stored in the Ia, Ib and Ic variables.
                                    var IaNetIdentifier = new Data.NetFeedSignalIdentifier(netFeederIdentifier.NetworkID, netFeederIdentifier.FeederID, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI12, false);
                                    Tuple<uint, Guid> clearChannelInfo;
                                    // An unmapped current phase leaves its builder and identifier
                                    // null without an error.
                                    if (dataObject.NetFeedToChannels.TryGetValue(IaNetIdentifier, out clearChannelInfo))
                                    {
                                        IaChannelIdentifier = new Data.ChannelSignalIdentifiear(clearChannelInfo, false);
                                        IaBuilder = GetOrBuildVirtualChannelSignalBuilder(IaChannelIdentifier, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                                        calculatedParametersCollections.SimpleVirtualParameters[IaChannelIdentifier] = new CalculateParameters();
                                        if (isExistsClassAParam)
                                        {
                                            neededVirtualChannelSignalsClassA.Add(IaChannelIdentifier);
                                        }
                                    }

                                    // The phase B delta lookup uses UI23.
                                    var IbNetIdentifier = new Data.NetFeedSignalIdentifier(netFeederIdentifier.NetworkID, netFeederIdentifier.FeederID, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI23, false);
                                    if (dataObject.NetFeedToChannels.TryGetValue(IbNetIdentifier, out clearChannelInfo))
                                    {
                                        IbChannelIdentifier = new Data.ChannelSignalIdentifiear(clearChannelInfo, false);
                                        IbBuilder = GetOrBuildVirtualChannelSignalBuilder(IbChannelIdentifier, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                                        calculatedParametersCollections.SimpleVirtualParameters[IbChannelIdentifier] = new CalculateParameters();
                                        if (isExistsClassAParam)
                                        {
                                            neededVirtualChannelSignalsClassA.Add(IbChannelIdentifier);
                                        }
                                    }

                                    // The phase C delta lookup uses UI31.
                                    var IcNetIdentifier = new Data.NetFeedSignalIdentifier(netFeederIdentifier.NetworkID, netFeederIdentifier.FeederID, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UI31, false);
                                    if (dataObject.NetFeedToChannels.TryGetValue(IcNetIdentifier, out clearChannelInfo))
                                    {
                                        IcChannelIdentifier = new Data.ChannelSignalIdentifiear(clearChannelInfo, false);
                                        IcBuilder = GetOrBuildVirtualChannelSignalBuilder(IcChannelIdentifier, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                                        calculatedParametersCollections.SimpleVirtualParameters[IcChannelIdentifier] = new CalculateParameters();
                                        if (isExistsClassAParam)
                                        {
                                            neededVirtualChannelSignalsClassA.Add(IcChannelIdentifier);
                                        }
                                    }
                                    break;
                                }
                            // Single-phase and split-phase break with all builders null.
                            // SinglePhaseDelta is not listed and takes the same route.
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SinglePhase:
                                break;
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SplitPhase:
                                break;
                        }

                        // This variable holds either the stage 4 triple current builder created
                        // here or the one already registered under the identifier.
                        IBuilder currentBuilder = null;
                        if (isExistsClassAParam)
                        {
                            // As for voltages, the input list is recorded once per identifier, and
                            // the class A slot is reset on each call.
                            if (!netfeedSignalsInfoClassA.ContainsKey(netFeederIdentifier))
                            {
                                VirtualSignalInfo virtualInfo = new VirtualSignalInfo();
                                // The order is A, B, C, with nulls kept in place, matching the
                                // voltage record.
                                virtualInfo.NeededSignalsToBuildVirtualSignal.Add(IaChannelIdentifier);
                                virtualInfo.NeededSignalsToBuildVirtualSignal.Add(IbChannelIdentifier);
                                virtualInfo.NeededSignalsToBuildVirtualSignal.Add(IcChannelIdentifier);
                                netfeedSignalsInfoClassA[netFeederIdentifier] = virtualInfo;
                            }
                            neededNetFeedSignalsBasedOnVirtualChannelsClassA.Add(netFeederIdentifier);
                            calculatedParametersCollections.ClassAParametersPerSignal[netFeederIdentifier] = new CalculateParameters();
                        }
                        else
                        {
                            // As for voltages, the half-cycle flag is checked only after class A
                            // has been ruled out.
                            if (isHalfCycle)
                            {
                                // The half-cycle current builder depends on the stage 4 triple
                                // builder, so that builder is ensured first.
                                if (!buildersCollections.Stage4Builders.TryGetValue(netFeederIdentifier, out currentBuilder))
                                {
                                    // In half-cycle mode the stage 4 key is netFeederIdentifier
                                    // with its flag true, as in the voltage case.
                                    currentBuilder = new TripleVoltageCurrentBuilder(netFeederIdentifier, IaBuilder, IbBuilder, IcBuilder, topology, new List<IsSignalChanged>());
                                    buildersCollections.Stage4Builders.Add(netFeederIdentifier, currentBuilder);
                                    calculatedParametersCollections.TripleSignalParameters[netFeederIdentifier] = new CalculateParameters();
                                }

                                // The key uses network 0 and the feeder ID.
                                var halfCurrentIdentifier = new NetFeedSignalIdentifier(0, netFeederIdentifier.FeederID, netFeederIdentifier.Phase, isHalfCycle);

                                // The stage 6 key differs from the stage 4 key in its network
                                // value. For example, a parameter on network 1, feeder 3 gives the
                                // stage 4 key (1, 3, UI123, true) and the stage 6 key (0, 3,
                                // UI123, true).
                                if (!(buildersCollections.Stage6HalfCycleBuilders.ContainsKey(halfCurrentIdentifier)))
                                {
                                    // The wrapper receives the stage 4 builder through an 'as'
                                    // cast, so any non-triple builder under that key would reach
                                    // it as null.
                                    var halfBuilder = new HalfCycleTripleSignalBuilder(halfCurrentIdentifier, currentBuilder as TripleVoltageCurrentBuilder, topology, dataObject.IsForceHalfCycleWaveformCalculation);
                                    buildersCollections.Stage6HalfCycleBuilders.Add(halfCurrentIdentifier, halfBuilder);
                                    // The slot uses the same network 0 key as the stage 6 builder,
                                    // not the stage 4 key.
                                    calculatedParametersCollections.HalfCycleTripleParameters[halfCurrentIdentifier] = new CalculateParameters();
                                }
                            }
                            else
                            {
                                // Cycle-based mode registers only the stage 4 triple current
                                // builder.
                                if (!buildersCollections.Stage4Builders.TryGetValue(netFeederIdentifier, out currentBuilder))
                                {
                                    // Cycle mode uses the identifier with a false flag, so it
                                    // never collides with the half-cycle stage 4 entry for the
                                    // same feeder.
                                    currentBuilder = new TripleVoltageCurrentBuilder(netFeederIdentifier, IaBuilder, IbBuilder, IcBuilder, topology, new List<IsSignalChanged>());
                                    buildersCollections.Stage4Builders.Add(netFeederIdentifier, currentBuilder);
                                    calculatedParametersCollections.TripleSignalParameters[netFeederIdentifier] = new CalculateParameters();
                                }
                            }
                        }
                        break;
                    }
                // Three-phase power is assembled from three per-phase power builders. This case
                // creates them by calling this method again for UP1, UP2 and UP3, then combines
                // their results.
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP123:
                    {

                        // The topology is read from the parameter's own identifier and passed to
                        // the combined builder, so all three phases and the combined builder share
                        // one topology.
                        FENROBEX.Data.Configurations.Enums.TopologyEnum topology = GetTopology(netFeederIdentifier, dataObject.TopologyDictionary);
                        // Only three-phase topologies produce a UP123 builder.
                        switch (topology)
                        {
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.ThreePhaseStar:
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.ThreePhaseDelta:
                                // Half-cycle mode combines stage 6 per-phase power builders into a
                                // stage 6 triple. Cycle mode combines stage 4 per-phase builders
                                // into a stage 5 triple.
                                if (isHalfCycle)
                                {
                                    // UP123 has no builder of its own inputs. It reuses
                                    // this method recursively, once per phase, on a clone whose
                                    // Phase is set to UP1, UP2 or UP3. Cloning keeps
                                    // the caller's parameter unchanged, so its Phase stays
                                    // UP123 after the calls.
                                    FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter newParameterWithHeaderPos_0 = parameter.Clone() as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                                    // The clone's phase is UP1, so the recursive call takes the
                                    // UP1 case and cannot re-enter UP123. The recursion is
                                    // therefore exactly one level deep.
                                    newParameterWithHeaderPos_0.Phase = FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP1;
                                    // Each recursive call reassigns isExistsClassAParam. The clone
                                    // keeps the same CalcultionBase, so the value it returns
                                    // matches the one computed above.
                                    InitSignalsBuildersForNetFeedParam(newParameterWithHeaderPos_0, dataObject, localComp, freqCompID, ref neededVirtualChannelSignalsClassA, ref neededNetFeedSignalsBasedOnVirtualChannelsClassA, ref netfeedSignalsInfoClassA, ref feederToNetwork, ref buildersCollections, ref calculatedParametersCollections, out isExistsClassAParam);

                                    // The clone keeps the parameter's network and feeder numbers.
                                    // This key therefore has the same values as the identifier the
                                    // UP1 call built for itself.
                                    var halfNetFeederIdentifier0 = new Data.NetFeedSignalIdentifier(newParameterWithHeaderPos_0.NetworkNumber, newParameterWithHeaderPos_0.FeederNumber, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP1, isHalfCycle);
                                    // The indexer throws KeyNotFoundException unless the UP1
                                    // call stored a half-cycle builder under exactly this key:
                                    // network, feeder, UP1 and the half-cycle flag. The 'as'
                                    // cast yields null for any other builder type.
                                    var PosPhase_0Builder = buildersCollections.Stage6HalfCycleBuilders[halfNetFeederIdentifier0] as HalfCyclePowerSignalBuilder;
                                    // The per-phase power slot is replaced on every UP123 call,
                                    // even when the triple builder below already exists.
                                    calculatedParametersCollections.HalfCyclePowerParameters[halfNetFeederIdentifier0] = new CalculateParameters();


                                    // The clone for phase B is set to UP2. The recursive call runs
                                    // the UP2 topology switch, which accepts split phase and both
                                    // three-phase topologies.
                                    FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter newParameterWithHeaderPos_2 = parameter.Clone() as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                                    newParameterWithHeaderPos_2.Phase = FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP2;
                                    InitSignalsBuildersForNetFeedParam(newParameterWithHeaderPos_2, dataObject, localComp, freqCompID, ref neededVirtualChannelSignalsClassA, ref neededNetFeedSignalsBasedOnVirtualChannelsClassA, ref netfeedSignalsInfoClassA, ref feederToNetwork, ref buildersCollections, ref calculatedParametersCollections, out isExistsClassAParam);

                                    var halfNetFeederIdentifier2 = new Data.NetFeedSignalIdentifier(newParameterWithHeaderPos_2.NetworkNumber, newParameterWithHeaderPos_2.FeederNumber, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP2, isHalfCycle);
                                    // Same precondition for UP2: its half-cycle power builder
                                    // must already sit in Stage6HalfCycleBuilders under this key.
                                    var PosPhase_2Builder = buildersCollections.Stage6HalfCycleBuilders[halfNetFeederIdentifier2] as HalfCyclePowerSignalBuilder;
                                    calculatedParametersCollections.HalfCyclePowerParameters[halfNetFeederIdentifier2] = new CalculateParameters();


                                    // The clone for phase C is set to UP3. For a three-phase
                                    // topology the UP3 case looks up the channel pair for phase C.
                                    FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter newParameterWithHeaderPos_3 = parameter.Clone() as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                                    newParameterWithHeaderPos_3.Phase = FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP3;
                                    InitSignalsBuildersForNetFeedParam(newParameterWithHeaderPos_3, dataObject, localComp, freqCompID, ref neededVirtualChannelSignalsClassA, ref neededNetFeedSignalsBasedOnVirtualChannelsClassA, ref netfeedSignalsInfoClassA, ref feederToNetwork, ref buildersCollections, ref calculatedParametersCollections, out isExistsClassAParam);

                                    var halfNetFeederIdentifier3 = new Data.NetFeedSignalIdentifier(newParameterWithHeaderPos_3.NetworkNumber, newParameterWithHeaderPos_3.FeederNumber, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP3, isHalfCycle);
                                    // Same precondition for UP3.
                                    var PosPhase_3Builder = buildersCollections.Stage6HalfCycleBuilders[halfNetFeederIdentifier3] as HalfCyclePowerSignalBuilder;
                                    calculatedParametersCollections.HalfCyclePowerParameters[halfNetFeederIdentifier3] = new CalculateParameters();

                                    // The three-phase half-cycle builder is created once per
                                    // identifier. A repeated UP123 parameter still re-runs
                                    // the per-phase calls and resets their slots, but keeps the
                                    // existing triple builder.
                                    if (!(buildersCollections.Stage6HalfCycleBuilders.ContainsKey(netFeederIdentifier)))
                                    {
                                        // The triple builder takes the three per-phase builders in
                                        // A, B, C order. A failed cast leaves a null in the
                                        // matching position.
                                        var halfBuilder = new HalfCyclePowerSignalTripleBuilder(netFeederIdentifier, PosPhase_0Builder, PosPhase_2Builder, PosPhase_3Builder, topology);
                                        buildersCollections.Stage6HalfCycleBuilders.Add(netFeederIdentifier, halfBuilder);
                                        calculatedParametersCollections.HalfCyclePowerTripleParameters[netFeederIdentifier] = new CalculateParameters();
                                    }
                                }
                                else
                                {
                                    // Cycle-based mode repeats the same three recursive calls.
                                    // Here isHalfCycle is false, so each call takes the
                                    // non-half-cycle route inside its power case.
                                    FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter newParameterWithHeaderPos_0 = parameter.Clone() as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                                    newParameterWithHeaderPos_0.Phase = FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP1;
                                    InitSignalsBuildersForNetFeedParam(newParameterWithHeaderPos_0, dataObject, localComp, freqCompID, ref neededVirtualChannelSignalsClassA, ref neededNetFeedSignalsBasedOnVirtualChannelsClassA, ref netfeedSignalsInfoClassA, ref feederToNetwork, ref buildersCollections, ref calculatedParametersCollections, out isExistsClassAParam);

                                    // With the flag false, the key has the form (network, feeder,
                                    // UP1, false). For example, network 1, feeder 2 gives (1, 2,
                                    // UP1, false).
                                    var netFeederIdentifier0 = new Data.NetFeedSignalIdentifier(newParameterWithHeaderPos_0.NetworkNumber, newParameterWithHeaderPos_0.FeederNumber, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP1, isHalfCycle);
                                    // The cycle-based path reads the per-phase power builder from
                                    // Stage4Builders rather than the half-cycle stage. The key
                                    // must match what the UP1 call registered, otherwise the
                                    // indexer throws.
                                    var PosPhase_0Builder = buildersCollections.Stage4Builders[netFeederIdentifier0] as PowerSingleSignalBuilder;
                                    // The cycle-based per-phase slot lives in
                                    // PowerSingleParameters, not in HalfCyclePowerParameters.
                                    calculatedParametersCollections.PowerSingleParameters[netFeederIdentifier0] = new CalculateParameters();


                                    // Phase B is set to UP2 on a fresh clone, so the UP1 clone
                                    // above is left unchanged.
                                    FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter newParameterWithHeaderPos_1 = parameter.Clone() as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                                    newParameterWithHeaderPos_1.Phase = FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP2;
                                    InitSignalsBuildersForNetFeedParam(newParameterWithHeaderPos_1, dataObject, localComp, freqCompID, ref neededVirtualChannelSignalsClassA, ref neededNetFeedSignalsBasedOnVirtualChannelsClassA, ref netfeedSignalsInfoClassA, ref feederToNetwork, ref buildersCollections, ref calculatedParametersCollections, out isExistsClassAParam);

                                    var netFeederIdentifier1 = new Data.NetFeedSignalIdentifier(newParameterWithHeaderPos_1.NetworkNumber, newParameterWithHeaderPos_1.FeederNumber, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP2, isHalfCycle);
                                    // Same precondition for the UP2 per-phase builder in
                                    // Stage4Builders.
                                    var PosPhase_1Builder = buildersCollections.Stage4Builders[netFeederIdentifier1] as PowerSingleSignalBuilder;
                                    calculatedParametersCollections.PowerSingleParameters[netFeederIdentifier1] = new CalculateParameters();


                                    // Phase C is set to UP3 on its own clone. The variable suffix
                                    // _2 here refers to the third position.
                                    FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter newParameterWithHeaderPos_2 = parameter.Clone() as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                                    newParameterWithHeaderPos_2.Phase = FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP3;
                                    InitSignalsBuildersForNetFeedParam(newParameterWithHeaderPos_2, dataObject, localComp, freqCompID, ref neededVirtualChannelSignalsClassA, ref neededNetFeedSignalsBasedOnVirtualChannelsClassA, ref netfeedSignalsInfoClassA, ref feederToNetwork, ref buildersCollections, ref calculatedParametersCollections, out isExistsClassAParam);

                                    var netFeederIdentifier2 = new Data.NetFeedSignalIdentifier(newParameterWithHeaderPos_2.NetworkNumber, newParameterWithHeaderPos_2.FeederNumber, FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.UP3, isHalfCycle);
                                    // Same precondition for the UP3 per-phase builder in
                                    // Stage4Builders.
                                    var PosPhase_2Builder = buildersCollections.Stage4Builders[netFeederIdentifier2] as PowerSingleSignalBuilder;
                                    calculatedParametersCollections.PowerSingleParameters[netFeederIdentifier2] = new CalculateParameters();


                                    // The combined three-phase power builder lives one stage
                                    // later, in Stage5, because it consumes the stage 4 per-phase
                                    // builders fetched above. It is created only once per
                                    // identifier.
                                    if (!(buildersCollections.Stage5Builders.ContainsKey(netFeederIdentifier)))
                                    {
                                        // PowerTripleSignalBuilder takes the three stage 4
                                        // per-phase builders in A, B, C order, together with the
                                        // topology read above.
                                        var PosBuilder = new PowerTripleSignalBuilder(netFeederIdentifier, PosPhase_0Builder, PosPhase_1Builder, PosPhase_2Builder, topology);
                                        buildersCollections.Stage5Builders.Add(netFeederIdentifier, PosBuilder);
                                        // The triple slot is created together with the stage 5
                                        // builder, so a repeated UP123 keeps the existing slot.
                                        calculatedParametersCollections.PowerTripleParameters[netFeederIdentifier] = new CalculateParameters();
                                    }
                                }
                                // Both the half-cycle and the cycle-based branches exit here after
                                // registering their builders.
                                break;
                            // Single-phase, split-phase and single-phase delta feeders get no
                            // three-phase power at all. No per-phase builders are created for them
                            // either.
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SinglePhase:
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SplitPhase:
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SinglePhaseDelta:
                                // These topologies break before any recursive call, so no
                                // per-phase power is registered for UP123 on them.
                                break;
                            default:
                                // Any other topology leaves the method at once. Like the break
                                // above, this registers nothing, but it does not throw.
                                return;
                        }

                        // This break is reached after the inner switch for every handled topology,
                        // and after its own break statements.
                        break;
                    }
                // A Complex phase throws before anything is registered.
                case FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.Complex:
                    {
                        // Complex measurements are rejected outright and cannot be configured.
                        throw new NotSupportedException();
                    }
                // A phase value reaching this point throws before any collection is changed.
                default:
                    {
                        // Any phase value not handled above stops setup with a plain Exception.
                        throw new Exception("Not valid measurement phase enum");
                    }

            }

        }
    }
}
