/*
 * Builds the processing objects and per-chunk settings for the math processor. The voltage/current
 * initializer resolves a signal's voltage channel at network level and its current channel at
 * feeder level. It then fetches or creates a stage 3 virtual channel builder for each one. The
 * power initializer takes those two builders as inputs, so they must be obtained first, and
 * registers either a stage 6 half-cycle power builder or a stage 4 single power builder. Every
 * step mutates the shared BuildersCollections and CalculatedParametersCollections in place, giving
 * each new builder a fresh CalculateParameters entry. The remaining helpers resolve network and
 * topology for a signal, pick samples per cycle for a waveform parameter, and load a chunk's
 * channel configurations, frequency nominal, A2D factor and frequency channel range.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.MathProcessor.FFT;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.UnionDataByTimeUtil;
using FENROBEX.Server.Components;
using FENROBEX.Server.MathProcessor.CycleCollections.Structures;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.Utils.CycleBuild;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Configurations.ElectricalMapping;

namespace FENROBEX.Server.MathProcessor.Utils
{
    public static partial class DataObjectBuilderUtils
    {
        private static void InitPowerBuilders(MathProcessorDataObject dataObject, BuildersCollections buildersCollections, CalculatedParametersCollections calculatedParametersCollections, NetFeedSignalIdentifier signalID, bool isHalfCycle,
       VirtualChannelSignalBuilder voltageBuilder,
        VirtualChannelSignalBuilder currentBuilder)
        {
            // The ContainsKey guards keep the Add calls below from throwing on a signal that is
            // already registered. When isHalfCycle is true but stage 6 already holds the signal,
            // control falls to the else branch, which registers a stage 4 builder if none exists
            // yet.
            if (isHalfCycle && !buildersCollections.Stage6HalfCycleBuilders.ContainsKey(signalID))
            {
                // The 60 Hz flag is true only for Base60Freq, so any other nominal enum is passed
                // as not 60 Hz.
                PowerSignalHarmonicsStruct powerHarmonicStruct = SignalBuiderUtils.BuildPowerHarmonicsStruct(signalID, voltageBuilder, currentBuilder, dataObject.FreqNominalEnum == BaseFrequencyEnum.Base60Freq);

                // The builder starts with an empty list of change listeners.
                HalfCyclePowerSignalBuilder builder = new HalfCyclePowerSignalBuilder(signalID, powerHarmonicStruct, voltageBuilder, currentBuilder, new List<IsSignalChanged>(),dataObject.IsForceHalfCycleWaveformCalculation);
                buildersCollections.Stage6HalfCycleBuilders.Add(signalID, builder);
                // The indexer replaces any earlier parameters entry for this signal, so each new
                // builder starts with empty calculated parameters.
                calculatedParametersCollections.HalfCyclePowerParameters[signalID] = new CalculateParameters();
            }
            else if (!buildersCollections.Stage4Builders.ContainsKey(signalID))
            {
                PowerSignalHarmonicsStruct powerHarmonicStruct = SignalBuiderUtils.BuildPowerHarmonicsStruct(signalID, voltageBuilder, currentBuilder, dataObject.FreqNominalEnum == BaseFrequencyEnum.Base60Freq);

                var builder = new PowerSingleSignalBuilder(signalID, powerHarmonicStruct, voltageBuilder, currentBuilder, new List<IsSignalChanged>());
                buildersCollections.Stage4Builders.Add(signalID, builder);
                calculatedParametersCollections.PowerSingleParameters[signalID] = new CalculateParameters();
            }


        }
        /// <summary>
        /// The voltage signal is looked up with the passed networkID and feeder 0, while the
        /// current signal uses signalID's own network and feeder. When a signal has no channel in
        /// NetFeedToChannels, the matching ref builder keeps the value the caller passed in.
        /// </summary>
        private static void InitVoltageCurrentBuilders(MathProcessorDataObject dataObject, BuildersCollections buildersCollections, CalculatedParametersCollections calculatedParametersCollections, NetFeedSignalIdentifier signalID, uint networkID,
     PhaseMeasurementEnum voltagePhase, PhaseMeasurementEnum currentPhase,
  ref VirtualChannelSignalBuilder voltageBuilder, ref VirtualChannelSignalBuilder currentBuilder)
        {


            // Feeder 0 marks a network-level signal, so the voltage is shared by all feeders of
            // the network.
            NetFeedSignalIdentifier volSigID = new NetFeedSignalIdentifier(networkID, 0, voltagePhase, false);
            Tuple<uint, Guid> withGuid;

            if (dataObject.NetFeedToChannels.TryGetValue(volSigID, out withGuid))
            {
                ChannelSignalIdentifiear channelvoltageSigID = new ChannelSignalIdentifiear(withGuid, false);
                // The stage 3 dictionary is passed by ref and gains an entry when the builder is
                // created, so later calls for the same channel reuse it.
                voltageBuilder = GetOrBuildVirtualChannelSignalBuilder(channelvoltageSigID, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                // Each call resets the parameters of this channel to a fresh CalculateParameters,
                // even when the builder already existed.
                calculatedParametersCollections.SimpleVirtualParameters[channelvoltageSigID] = new CalculateParameters(); 
            }


            NetFeedSignalIdentifier curSigID = new NetFeedSignalIdentifier(signalID.NetworkID, signalID.FeederID, currentPhase, false);
            if (dataObject.NetFeedToChannels.TryGetValue(curSigID, out withGuid))
            {
                ChannelSignalIdentifiear channelcurrentSigID = new ChannelSignalIdentifiear(withGuid, false);
                currentBuilder = GetOrBuildVirtualChannelSignalBuilder(channelcurrentSigID, dataObject, buildersCollections.Stage2PhysicalBuilders, ref buildersCollections.Stage3VirtualChannelBuilders);
                calculatedParametersCollections.SimpleVirtualParameters[channelcurrentSigID] = new CalculateParameters();
            }


        }

        /// <summary>
        /// Returns the cached stage 3 builder for the channel or creates one from its physical
        /// sources. Stage 2 must already hold a PhysicalSignalBuilder for every physical channel
        /// this virtual channel depends on, because those are read with the indexer, which throws
        /// KeyNotFoundException for a missing key.
        /// </summary>
        private static VirtualChannelSignalBuilder GetOrBuildVirtualChannelSignalBuilder(ChannelSignalIdentifiear sigID, MathProcessorDataObject dataObject, Dictionary<Tuple<uint, Guid>, PhysicalSignalBuilder> stage2PhysicalBuilders, ref Dictionary<SignalIdentifier, IBuilder> stage3VirtualChannelBuilders)
        {
            VirtualToPhysicalChannelsMappingWithStartEndTime mapping = dataObject.VirtualChannelToPhisicalChannelsAndFactors;
            IBuilder builder;

            if (!stage3VirtualChannelBuilders.TryGetValue(sigID, out builder))
            {
                //build VirtualChannelBuilder
                var neededChannelsAndFactors = mapping.GetNeededPhysicalChannelsAndFactors(sigID.Channel);
                // The physical data is collected in mapping order, and its count is passed with it
                // to the virtual builder.
                List<PhysicalData> physicalData = new List<PhysicalData>();
                foreach (var neededChannelAndFactor in neededChannelsAndFactors)
                {
                    var neededChannelKey = new Tuple<uint, Guid>(neededChannelAndFactor.PhysicalChannel, neededChannelAndFactor.CompGuid);
                    physicalData.Add(stage2PhysicalBuilders[neededChannelKey].PhysicalChannelData);
                }
                VirtualChannelHarmonicsStruct harmonicsStruct = SignalBuiderUtils.BuildVirtualChannelHarmonicsStruct(sigID.Channel, mapping,  stage2PhysicalBuilders);

                ConfigurationsOfChannel conf = null;
                // A configuration entry for the channel is required, since conf.Nominal is read
                // below without a null check.
                dataObject.ChannelsConfigurations.TryGetValue(sigID.Channel, out conf);

                builder = new VirtualChannelSignalBuilder(sigID, neededChannelsAndFactors.Count, physicalData, harmonicsStruct, conf.Nominal, new List<IsSignalChanged>());
                stage3VirtualChannelBuilders.Add(sigID, builder);
            }

            // The as cast gives null if the cached entry under this key is some other IBuilder
            // type.
            return builder as VirtualChannelSignalBuilder;
        }
      
        /// <summary>
        /// A NetworkID of 0 means the network must be found through the feeder map. For example,
        /// network 0 and feeder 3 with the map {3 → 1} give 1, while a nonzero NetworkID is
        /// returned unchanged. An unmapped feeder throws.
        /// </summary>
        private static uint GetNetworkID(NetFeedSignalIdentifier signalID, Dictionary<uint, uint> feederToNetwork)
        {
            uint networkID = signalID.NetworkID;

            if (signalID.NetworkID == 0)
            {
                if (!feederToNetwork.ContainsKey(signalID.FeederID))
                    throw new Exception("can't find network for Feeder ID :" + signalID.FeederID);
                networkID = feederToNetwork[signalID.FeederID];
            }
            return networkID;
        }
        /// <summary>
        /// Feeder 0 returns DELTA without any lookup. Any other feeder must be in the collection,
        /// or an exception is thrown.
        /// </summary>
        private static TopologyEnum GetTopology(NetFeedSignalIdentifier signalID, Dictionary<uint, TopologyEnum> topologyCollection)
        {
            TopologyEnum top = TopologyEnum.DELTA;
            if (signalID.FeederID != 0)
            {
                if (!topologyCollection.ContainsKey(signalID.FeederID))


                    throw new Exception("can't find topology for Feeder ID :" + signalID.FeederID);
                top = topologyCollection[signalID.FeederID];
            }
            return top;

        }
        /// <summary>
        /// Maps the parameter's calculation base to a samples-per-cycle count. Only MAX_NUMBER
        /// depends on the data, and it is derived from the highest harmonic index found on the
        /// physical channels behind the parameter.
        /// </summary>
        private static int GetSamplesPerCycleForWaveformParameter(StandardMeasurementParameter param, Guid localCompGuid, MathProcessorDataObject dataObject)
        {
            CalculationBase waveformCalculationBase = param.CalcultionBase;
            switch (waveformCalculationBase)
            {
                case CalculationBase.MAX_NUMBER:
                    int maxNUmber = 0;
                    ChannelMeasurementParameter cParam = param as ChannelMeasurementParameter;
                    if (cParam != null)
                    {
                       // Channel parameters are keyed by their channel number under the local
                       // component's GUID.
                       Tuple<uint, Guid> key = new Tuple<uint, Guid>(cParam.ChannelNumber, localCompGuid);

                        foreach (ChannelMappingData mapp in dataObject.VirtualChannelToPhisicalChannelsAndFactors.GetNeededPhysicalChannelsAndFactors(key))
                        {
                            IFormatedData currentChannel;
                            dataObject.RawData.ChannelFormatedDataContainer.TryGetChannel(mapp.PhysicalChannel, out currentChannel, mapp.CompGuid);

                            // Each mapped physical channel is expected to hold harmonic-average XY
                            // data. Max throws on an empty index list.
                            int max = (currentChannel as ChannelHarmonicsAverageXYFormatedData).GetHarmonicsIndexes().Max();
                            if (max > maxNUmber)
                                maxNUmber = max;

                        }
                    }
                    else
                    {
                        var fcParam = param as NetworkFeederMeasurementParameter;
                        NetFeedSignalIdentifier sigID = new NetFeedSignalIdentifier(fcParam.NetworkNumber, fcParam.FeederNumber, fcParam.Phase, false);
                        // Outside feeder-type parameters, a network-0 signal is resolved to its
                        // network and its feeder is reset to 0, so it matches the network-level
                        // key used in NetFeedToChannels.
                        if (sigID.NetworkID == 0 && !TagPhaseUtils.IsFeederTypeParameter(fcParam.Phase, fcParam.Group))
                        {
                            sigID = new NetFeedSignalIdentifier(GetNetworkID(sigID, dataObject.FeederToNetwork), 0, fcParam.Phase, false);

                        }
                        Tuple<uint, Guid> tagChannel;
                        // If the signal has no channel, maxNUmber stays 0 and the result falls
                        // back to the minimum below.
                        if (dataObject.NetFeedToChannels.TryGetValue(sigID, out tagChannel))
                        {

                            foreach (ChannelMappingData mapp in dataObject.VirtualChannelToPhisicalChannelsAndFactors.GetNeededPhysicalChannelsAndFactors(tagChannel))
                            {
                                IFormatedData currentChannel;
                                dataObject.RawData.ChannelFormatedDataContainer.TryGetChannel(mapp.PhysicalChannel, out currentChannel, mapp.CompGuid);
                                int max = (currentChannel as ChannelHarmonicsAverageXYFormatedData).GetHarmonicsIndexes().Max();
                                if (max > maxNUmber)
                                    maxNUmber = max;

                            }
                        }
                    }
                    // An exact power of two is bumped by one before the Log2 step, and the value
                    // is floored at 32. A maximum of 0 or 10 both become 32, giving 2^5 * 2 = 64.
                    if (FourierUtils.IsPowerOf2(maxNUmber))
                        maxNUmber++;

                    if (maxNUmber < 32)
                        maxNUmber = 32;
                    return (int)Math.Pow(2, FourierUtils.Log2(maxNUmber)) * 2;

                // The other bases return fixed counts, and any unlisted base falls to the default
                // of 1024.
                case CalculationBase.SIXTY_FOUR_PPC:
                    return 16;
                case CalculationBase.ONE_HUNDRED_TWENTY_EIGHT_PPC:
                    return 32;
                case CalculationBase.TWO_HUNDRED_FIFTY_SIX_PPC:
                    return MINIMUM_SAMPELS_FOR_WAVE_PER_CYCLE;
                case CalculationBase.FIVE_HUNDRED_TWELVE_PPC:
                    return 128;
                case CalculationBase.HALF_CYCLE:
                    return 256;
                case CalculationBase.TEN_AND_TWELVE_CYCLES:
                    return 512;
                case CalculationBase.THREE_SCUNDS_WITH_TEN_CYCLES_OVERLAP:
                    return 1024;

                default:
                    return 1024;
            }
        }

        /// <summary>
        /// For each key, the scan takes the first topology entry whose EndTime is not before
        /// startTime, so each list is expected to be in time order. For example, entries ending at
        /// 100 and 200 with a start of 150 select the second. If every entry ends before the start,
        /// an exception is thrown.
        /// </summary>
        private static void InitTopologiesForDataObject(Dictionary<uint, List<TopologyAndStartEndTime>> topologiesCollection, long startTime, long endTime, out Dictionary<uint, TopologyEnum> topologies)
        {
            topologies = new Dictionary<uint, TopologyEnum>();
            foreach (var topologyPair in topologiesCollection)
            {
                int j = 0;
                while (j < topologyPair.Value.Count && topologyPair.Value[j].EndTime  < startTime)
                    j++;

                if (j == topologyPair.Value.Count)
                {
                    throw new Exception("cont find topology to the data object.");
                }
                topologies.Add(topologyPair.Key, topologyPair.Value[j].Topology);
            }
        }
        /// <summary>
        /// Fills the ref dictionaries and out values for one chunk, with every time lookup bounded
        /// by the chunk's start and end ticks. Virtual channels are handled first, then physical
        /// ones, then frequency signals, and finally the scalar settings with their defaults.
        /// </summary>
        private static void InitConfigurationsCollectionsOfTheDataObject(FENROBEXLocalComponent localComp, Dictionary<Tuple<uint, Guid>, IDConfigurationCollectionByTime<BaseValue>> channelsConfigurations_Temp, VirtualToPhysicalChannelsMappingWithStartEndTime virtualToPhisicalChannelsMapping, List<NetworkFeederMeasurementParameter> freqParametersOfNetFeedType, uint freqChannel, Guid freqCompID, List<ConfigurationValueAndTimes<BaseValue>> freqConfigs, List<ConfigurationValueAndTimes<BaseValue>> A2DconfigsDataByTime, ref Dictionary<SignalIdentifier, Tuple<uint, Guid>> electricalToChannel, ref Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> channelsConfigurations, ChunkData chunkData, out uint a2dFactor, out float minRangeFreqCh, out float maxRangeFreqCh, out double freqSystemNominal, out  HashSet<StandardMeasurementParameter> parametersWithoutNetFeedConfigurations)
        {
            long startTimeLong = chunkData.StartTime.TicksTelroLor;
            long endTimeLong = chunkData.EndTime.TicksTelroLor;

            parametersWithoutNetFeedConfigurations = new HashSet<StandardMeasurementParameter>();
            // collect all VIRTUAL channels.
            foreach (Tuple<uint, Guid> virtualChannel in virtualToPhisicalChannelsMapping.GetVirtualChannels())
            {

                // Virtual channels have no formatted data of their own, so null is passed.
                ConfigurationsOfChannel conf = InitConfigurationsOfChannel(channelsConfigurations_Temp, virtualChannel, null, startTimeLong, endTimeLong);

                if (conf != null)
                {
                    
                    // Add throws if the caller's dictionary already holds this key. The same
                    // applies to physical keys added later that collide with a virtual key.
                    channelsConfigurations.Add(virtualChannel, conf);
                    // only virtual tags
                    NetFeedSignalIdentifier sigID = new NetFeedSignalIdentifier(conf.NetworkID, (uint)conf.FeederID, conf.Phase, false);


                    // A configuration with network 0, feeder 0 and phase NOT_SET has no electrical
                    // placement. Every network/feeder parameter fed by its physical channels is
                    // then reported as lacking a configuration, and the channel is left out of
                    // electricalToChannel.
                    if (sigID.NetworkID == 0 && sigID.FeederID == 0 && sigID.Phase == PhaseMeasurementEnum.NOT_SET)
                    {
                        foreach (var neededChannel in virtualToPhisicalChannelsMapping.GetNeededPhysicalChannelsAndFactors(virtualChannel))
                        {
                            var neededChannelKey = new Tuple<uint, Guid>(neededChannel.PhysicalChannel, neededChannel.CompGuid);
                            foreach (var neededParam in virtualToPhisicalChannelsMapping.GetNeededParameters(neededChannelKey))
                            {
                                if (neededParam as NetworkFeederMeasurementParameter != null)
                                    parametersWithoutNetFeedConfigurations.Add(neededParam);
                            }
                        }
                        continue;
                    }
                    // Add throws if two virtual channels resolve to the same signal identifier.
                    electricalToChannel.Add(sigID, virtualChannel);

                }

            }
            //collect all PHYSICAL channels.
            foreach (KeyValuePair<Tuple<uint, Guid>, IFormatedData> pair in chunkData.ChannelFormatedDataContainer.GetChannelsAndData())
            {
                Tuple<uint, Guid> actualKey = pair.Key;
                // Keys with an empty GUID belong to the local component, so they are rewritten to
                // its GUID to match the key form used elsewhere.
                if (pair.Key.Item2.Equals(Guid.Empty))
                    actualKey = new Tuple<uint, Guid>(pair.Key.Item1, localComp.CompGuid);

                ConfigurationsOfChannel conf = InitConfigurationsOfChannel(channelsConfigurations_Temp, actualKey, pair.Value, startTimeLong, endTimeLong);
                if (conf != null)
                {
                    channelsConfigurations.Add(actualKey, conf);
                }

            }


            Tuple<uint, Guid> freqScrChannel = new Tuple<uint, Guid>(freqChannel, freqCompID);

            foreach (NetworkFeederMeasurementParameter param in freqParametersOfNetFeedType)
            {
                SignalIdentifier freqSigID = new NetFeedSignalIdentifier(param.SRCNumber, param.NetworkNumber, param.FeederNumber, param.Phase, false);
                // The indexer overwrites, so a frequency signal always maps to the frequency
                // source channel, even over a virtual channel mapping with the same identifier.
                electricalToChannel[freqSigID] = freqScrChannel;
            }

            //get Frequnciy nominal for the chunk
            //load the system nominal 50 or 60
            freqSystemNominal = 50;
            // The first configuration whose interval overlaps the chunk wins. An entry is skipped
            // when the chunk starts at or after its end, or ends at or before its start; for
            // example, a config over [0,100) is skipped for a chunk over [100,200). The value is
            // used only if it is a double, otherwise the nominal stays at 50.
            if (freqConfigs != null &&
                      freqConfigs.Count > 0)
            {
                ConfigurationValueAndTimes<BaseValue> val = null;
                int j = 0;

                while (j < freqConfigs.Count && (chunkData.StartTime.TicksTelroLor >= freqConfigs[j].EndTime
                    || chunkData.EndTime.TicksTelroLor <= freqConfigs[j].StartTime))
                    j++;
                if (j < freqConfigs.Count)
                    val = freqConfigs[j];
                if (val != null && val.Value != null)
                {
                    FENROBEXValue<double> valD = val.Value as FENROBEXValue<double>;
                    if (valD != null)
                        freqSystemNominal = valD.Value;
                }
            }

            ////////////////////A2D FACTORS
            a2dFactor = A_2_D_FACOR_DEFAULT;
            // This uses the same overlap search as the frequency nominal. The default factor stays
            // when no entry overlaps the chunk or the value is not a uint.
            if (A2DconfigsDataByTime != null &&
                                 A2DconfigsDataByTime.Count > 0)
            {
                ConfigurationValueAndTimes<BaseValue> val = null;
                int j = 0;

                while (j < A2DconfigsDataByTime.Count && (chunkData.StartTime.TicksTelroLor >= A2DconfigsDataByTime[j].EndTime
                    || chunkData.EndTime.TicksTelroLor <= A2DconfigsDataByTime[j].StartTime))
                    j++;

                if (j < A2DconfigsDataByTime.Count)
                    val = A2DconfigsDataByTime[j];

                if (val != null && val.Value != null)
                {

                    FENROBEXValue<uint> valUint = val.Value as FENROBEXValue<uint>;
                    if (valUint != null)
                        a2dFactor = valUint.Value;

                }
            }
            // These defaults of 0 and 100 stay when no float map value covers the chunk.
            minRangeFreqCh = 0;
            maxRangeFreqCh = 100;

            // Min max Frequency MAP VALUES
            bool hasTimeGap;
            // The indexer throws if the frequency source channel has no configuration history.
            // Only the most recently updated value within the chunk's range is used.
            IDConfigurationsSortedByTime<BaseValue> confList = channelsConfigurations_Temp[freqScrChannel].GetInTimeRange(StandardConfigurationEnum.MAP_CHANNEL_F_MIN, startTimeLong, endTimeLong, out hasTimeGap);
            if (confList != null && confList.Count > 0)
            {
                FENROBEXValue<float> v = confList.GetMostUpdatedValue().Value as FENROBEXValue<float>;
                if (v != null)
                    minRangeFreqCh = v.Value;
            }
            // The maximum is read the same way as the minimum, from its own configuration enum.
            confList = channelsConfigurations_Temp[freqScrChannel].GetInTimeRange(StandardConfigurationEnum.MAP_CHANNEL_F_MAX, startTimeLong, endTimeLong, out hasTimeGap);
            if (confList != null && confList.Count > 0)
            {
                FENROBEXValue<float> v = confList.GetMostUpdatedValue().Value as FENROBEXValue<float>;
                if (v != null)
                    maxRangeFreqCh = v.Value;
            }
        }

    }




}
