/*
 * Static helpers that turn raw channel data into the builders and identifiers the cycle pipeline
 * uses. InitPhysicalChannels walks the physical channels needed by the virtual-channel mapping and
 * finds each channel's formatted data. It skips the frequency channel, fills the stage 2
 * dictionary with PhysicalSignalBuilder objects and frees each raw channel after conversion.
 * BuildVirtualChannelHarmonicsStruct combines one to four of those physical data sets with their
 * mapping factors, so the stage 2 dictionary must be filled first. BuildPowerHarmonicsStruct pairs
 * voltage and current harmonic structs, and BuildSignalIdentifierFromParameter maps a measurement
 * parameter to a network/feeder or channel identifier.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Binary.Chunks.Data.Channels.Digital;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using DataObjects = FENROBEX.Data.MathProcessor;

using Node = FENROBEX.Node;
using MathObject = FENROBEX.Server.MathProcessor;
using FENROBEX.Data.Configurations;
using FENROBEX.Server.MathProcessor.Utils.CycleBuild;

using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.CycleCollections.Collections;

namespace FENROBEX.Server.MathProcessor.Utils
{
    internal static class SignalBuiderUtils
    {
        #region CTOR - .NET and Static
        static SignalBuiderUtils() { }
        #endregion

        #region Functions

        /// <summary>
        /// Precondition: dataObject.FreqChannel must have a value, because .Value is read on every
        /// loop pass and a null nullable throws InvalidOperationException.
        /// </summary>
        public static void InitPhysicalChannels(MathProcessorDataObject dataObject, ref Dictionary<Tuple<uint, Guid>, PhysicalSignalBuilder> stage2PhysicalBuilders, BaseFrequencyEnum freqNominal, bool isSychronizeWithUnit, bool isZeroDc)
        {
            ChannelFormatedDataContainer chanelsData = dataObject.RawData.ChannelFormatedDataContainer;
            List<Tuple<uint, Guid>> neededChannels = dataObject.VirtualChannelToPhisicalChannelsAndFactors.GetAllPhysicalChannels();
            Dictionary<Tuple<uint, Guid>, IFormatedData> channelsToConversion = chanelsData.GetChannelsAndData();

            foreach (Tuple<uint, Guid> chanCompID in neededChannels)
            {
                Tuple<uint, Guid> currChanCompID = chanCompID;
                IFormatedData channelData;
                // Falls back from the exact key to the same channel number with Guid.Empty; e.g.
                // (5, X) with no entry retries (5, Guid.Empty), and throws only if that lookup
                // also misses.
                if (channelsToConversion.TryGetValue(currChanCompID, out channelData) == false)
                {
                    currChanCompID = new Tuple<uint, Guid>(chanCompID.Item1, Guid.Empty);
                    if (channelsToConversion.TryGetValue(currChanCompID, out channelData) == false)
                    {
                        // The message reports the fallback key, so the component id shown is
                        // Guid.Empty rather than the requested one.
                        throw new ArgumentException("must have data for channel : " + currChanCompID.Item1 + " from comp id: " + currChanCompID.Item2);
                    }
                }

                Tuple<uint, Guid> freqIdentifier = new Tuple<uint, Guid>(dataObject.FreqChannel.Value, dataObject.FreqCompID);
                // The comparison uses the original key, not the fallback; a match means the
                // frequency channel gets no physical builder and its raw data is not freed by this
                // method.
                if (chanCompID.Equals(freqIdentifier) == false)
                {
                    Tuple<uint, Guid> freqChannel = new Tuple<uint, Guid>(dataObject.FreqChannel.Value, dataObject.FreqCompID);
                    // The builder is stored under the original key chanCompID, so later lookups by
                    // mapping key find it even when the data came from the fallback entry.
                    BuildPhysicalChannel(chanCompID, channelData, dataObject.ChannelsConfigurations, dataObject.A2DFactor, ref stage2PhysicalBuilders, freqChannel, freqNominal, isSychronizeWithUnit, isZeroDc);
                    // Frees the data under the key it was actually found under (currChanCompID),
                    // once conversion has consumed it.
                    dataObject.RawData.ChannelFormatedDataContainer.FreeChannelData(currChanCompID);
                }
            }
        }

        /// <summary>
        /// Only harmonics-average XY data produces a builder; digital data and 16/32-bit simple
        /// analogue data are accepted but add nothing, and any other data type throws
        /// NotSupportedException.
        /// </summary>
        private static void BuildPhysicalChannel(Tuple<uint, Guid> channelID, IFormatedData channelData, Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> configurationsOfChannels, uint a2dFactor, ref Dictionary<Tuple<uint, Guid>, PhysicalSignalBuilder> stage2PhysicalBuilders, Tuple<uint, Guid> freqChannel, BaseFrequencyEnum freqNominal, bool isSychWithUnit, bool isZeroDC)
        {
            if (channelData is ChannelHarmonicsAverageXYFormatedData)
            {
                ChannelHarmonicsAverageXYFormatedData dataToConversion = channelData as ChannelHarmonicsAverageXYFormatedData;

                ConfigurationsOfChannel currConfiguration;
                // The configuration is looked up by the original channel id, with no Guid.Empty
                // fallback; a missing entry throws a plain Exception.
                if (configurationsOfChannels.TryGetValue(channelID, out currConfiguration) == false)
                {
                    throw new Exception("Can't find channel id in the configurationsOfChannels collection. Channel id : " + channelID.Item1 + " in Comp : " + channelID.Item2);
                }
                // Values carried in the data win, and the channel configuration supplies the
                // multiplier or DC offset only when the data value is null; e.g. data MultFactor
                // null and configuration 2.5 give factor 2.5.
                float? factor = dataToConversion.MultFactor;
                float? DcOffset = dataToConversion.DCOffset;

                if (factor.HasValue == false)
                {
                    factor = currConfiguration.MultFactor;
                }
                if (DcOffset.HasValue == false)
                {
                    DcOffset = currConfiguration.DCOffset;
                }
                bool isZeroDCCurrChan = false;
                // DC zeroing applies to current channels only; with isZeroDC true, a voltage
                // channel still gets false.
                if (isZeroDC && currConfiguration.ChannelType == ChannelTypeEnum.Current)
                {
                    isZeroDCCurrChan = true;
                }
                // The manual DC offset always comes from the configuration, never from the data.
                float manualDcOffsetValToApply = 0;
                manualDcOffsetValToApply = currConfiguration.ManualDCOffset;
                DataObjects.PhysicalData physicalChannel
                    = new DataObjects.PhysicalData((ChannelHarmonicsAverageXYFormatedData)dataToConversion,
                                        factor.Value,
                                        currConfiguration.MainPriFactor, currConfiguration.MainSecFactor,
                                        currConfiguration.AuxPriFactor, currConfiguration.AuxSecFactor,
                                        DcOffset.Value, freqNominal, a2dFactor, currConfiguration.PhaseShift, manualDcOffsetValToApply, isZeroDCCurrChan, null);

                // Indexer assignment replaces any existing builder for the same key instead of
                // throwing as Add would.
                stage2PhysicalBuilders[channelID] = new PhysicalSignalBuilder(channelID, physicalChannel, freqChannel);
            }
            else if (channelData is ChannelDigitalFormatedData || channelData is ChannelSimpleAnalogue16FormatedData || channelData is ChannelSimpleAnalogue32FormatedData)
            {
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The number of mapped physical channels selects the constructor, and zero or more than
        /// four throws NotSupportedException. Each mapped channel must already be in
        /// stage2PhysicalBuilders or the indexer throws KeyNotFoundException. This also applies to
        /// channels InitPhysicalChannels did not add, such as the frequency channel or
        /// non-harmonics data.
        /// </summary>
        public static DataObjects.VirtualChannelHarmonicsStruct BuildVirtualChannelHarmonicsStruct(Tuple<uint, Guid> channel, VirtualToPhysicalChannelsMappingWithStartEndTime neededChannelsAndFactors, Dictionary<Tuple<uint, Guid>, PhysicalSignalBuilder> stage2PhysicalBuilders)
        {
            HashSet<ChannelMappingData> physicalChannelsAndTheirFactors = neededChannelsAndFactors.GetNeededPhysicalChannelsAndFactors(channel);
            int countChannels = physicalChannelsAndTheirFactors.Count;
            // List positions follow the set's enumeration order, but each physical data set is
            // always passed together with its own Factor.
            List<ChannelMappingData> physicalChannelList = physicalChannelsAndTheirFactors.ToList();
            DataObjects.VirtualChannelHarmonicsStruct harmonicStructLeft;
            switch (countChannels)
            {
                case 1:
                    harmonicStructLeft = new DataObjects.VirtualChannelHarmonicsStruct(
                        stage2PhysicalBuilders[physicalChannelList[0].PhysicalChannelAndComp].PhysicalChannelData,
                        physicalChannelList[0].Factor);
                    break;
                case 2:
                    DataObjects.PhysicalData currPhysical = stage2PhysicalBuilders[physicalChannelList[0].PhysicalChannelAndComp].PhysicalChannelData;
                    DataObjects.PhysicalData follPhysical = stage2PhysicalBuilders[physicalChannelList[1].PhysicalChannelAndComp].PhysicalChannelData;
                    harmonicStructLeft = new DataObjects.VirtualChannelHarmonicsStruct(currPhysical, follPhysical, physicalChannelList[0].Factor, physicalChannelList[1].Factor);
                    break;
                case 3:
                    DataObjects.PhysicalData currPhysical0 = stage2PhysicalBuilders[physicalChannelList[0].PhysicalChannelAndComp].PhysicalChannelData;
                    DataObjects.PhysicalData currPhysical1 = stage2PhysicalBuilders[physicalChannelList[1].PhysicalChannelAndComp].PhysicalChannelData;
                    DataObjects.PhysicalData currPhysical2 = stage2PhysicalBuilders[physicalChannelList[2].PhysicalChannelAndComp].PhysicalChannelData;
                    harmonicStructLeft = new DataObjects.VirtualChannelHarmonicsStruct(currPhysical0, currPhysical1, currPhysical2,
                        physicalChannelList[0].Factor, physicalChannelList[1].Factor, physicalChannelList[2].Factor);
                    break;
                case 4:
                    DataObjects.PhysicalData currPhysical10 = stage2PhysicalBuilders[physicalChannelList[0].PhysicalChannelAndComp].PhysicalChannelData;
                    DataObjects.PhysicalData currPhysical11 = stage2PhysicalBuilders[physicalChannelList[1].PhysicalChannelAndComp].PhysicalChannelData;
                    DataObjects.PhysicalData currPhysical12 = stage2PhysicalBuilders[physicalChannelList[2].PhysicalChannelAndComp].PhysicalChannelData;
                    DataObjects.PhysicalData currPhysical13 = stage2PhysicalBuilders[physicalChannelList[3].PhysicalChannelAndComp].PhysicalChannelData;
                    harmonicStructLeft = new DataObjects.VirtualChannelHarmonicsStruct(currPhysical10,
                                                                                        currPhysical11,
                                                                                        currPhysical12,
                                                                                        currPhysical13,
                                                                                        physicalChannelList[0].Factor,
                                                                                        physicalChannelList[1].Factor,
                                                                                        physicalChannelList[2].Factor,
                                                                                        physicalChannelList[3].Factor);
                    break;
                default:
                    throw new NotSupportedException();
            }
            return harmonicStructLeft;
        }

        /// <summary>
        /// Pairs the voltage and current builders' HarmonicsStruct values with the 400 Hz flag into
        /// the struct that HalfCyclePowerSignalBuilder takes in its constructor.
        /// </summary>
        public static MathObject.CycleCollections.Structures.PowerSignalHarmonicsStruct BuildPowerHarmonicsStruct(MathObject.Data.SignalIdentifier signalID, VirtualChannelSignalBuilder voltageBuilder, VirtualChannelSignalBuilder currentBuilder, bool is400HZ)
        {
            return new MathObject.CycleCollections.Structures.PowerSignalHarmonicsStruct(voltageBuilder.HarmonicsStruct, currentBuilder.HarmonicsStruct, is400HZ);
        }

        internal static MathObject.Data.SignalIdentifier BuildSignalIdentifierFromParameter(StandardMeasurementParameter parameter, Guid currComponentID)
        {
            bool isCalculatedChan = false;
            // Only the Calculated base marks the identifier as calculated; every other base gives
            // false.
            if (parameter.CalcultionBase == CalculationBase.Calculated)
            {
                isCalculatedChan = true;
            }

            MathObject.Data.SignalIdentifier signalID;
            // Network/feeder parameters give a NetFeedSignalIdentifier from network, feeder and
            // phase, the type the energy builders cast to. Anything else is cast to
            // ChannelMeasurementParameter and keyed by channel number plus currComponentID. A
            // parameter of neither type makes that cast null and throws NullReferenceException.
            if (parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter currNetFeeParameter = parameter as NetworkFeederMeasurementParameter;
                signalID = new MathObject.Data.NetFeedSignalIdentifier(currNetFeeParameter.NetworkNumber, currNetFeeParameter.FeederNumber, currNetFeeParameter.Phase, isCalculatedChan);
            }
            else
            {
                signalID = new MathObject.Data.ChannelSignalIdentifiear(new System.Tuple<uint, Guid>((parameter as ChannelMeasurementParameter).ChannelNumber, currComponentID), isCalculatedChan);
            }
            return signalID;
        }
        #endregion
    }
}
