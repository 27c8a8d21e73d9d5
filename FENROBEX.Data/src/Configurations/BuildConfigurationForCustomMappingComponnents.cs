/*
 * Turns measurement parameters into channel configuration entries and adds them to a container the
 * caller passes by ref. Each entry pairs a ChannelConfiguration key (setting, wire type, channel
 * number) with a typed FENROBEXValue. For a network feeder parameter, the feeder's network is
 * looked up first and the phase is converted to a tag. Physical and virtual channel numbers are
 * then computed from the tag and feeder number, and entries are written under both numbers.
 * Channel parameters are routed by group to an analog or digital builder keyed by their own
 * channel number, and frequency has its own builder on a fixed channel. All members are static, so
 * the only shared state is the container each caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Networks;

namespace FENROBEX.Data.Configurations
{
    /// <summary>
    /// Stateless static helper. Every builder appends entries to the supplied container and returns
    /// nothing, apart from the virtual channel number given back by the feeder path.
    /// </summary>
    public class BuildConfigurationForCustomMappingComponnents
    {
        #region Constants

        /// <summary>
        /// Stride between consecutive feeders' channel blocks. Feeder 3 gets an offset of (3 - 1) *
        /// 50 = 100, so its I1 lands on physical 137 and virtual 105. Each feeder uses 15 numbers
        /// per block, so blocks never overlap.
        /// </summary>
        private const uint FEEDER_JUMP = 50;
        private const uint PHYSICAl_CHANNEL_DIF = 1000;

        /// <summary>
        /// Name prefixes for analog and digital channels; the builders append the channel number,
        /// so channel 3 in group DI is named "Digital input 3".
        /// </summary>
        private const string DIGITAL_INPUT = "Digital input ";
        private const string DIGITAL_OUTPUT = "Digital output ";
        private const string RELAY = "Relay ";
        private const string ANALOG_INPUT = "Analog Input ";
        private const string ANALOG_OUTPUT = "Analog output ";
        /// <summary>
        /// The same MIN_VALUE/MAX_VALUE pair is written as both the raw range and the
        /// converted-units range of analog channels. Conversion between them is therefore
        /// one-to-one.
        /// </summary>
        private const float MIN_VALUE = 0.004f;
        private const float MAX_VALUE = 0.020f;
        /// <summary>
        /// Fixed physical channel shared by the FREQUENCY tag mapping and
        /// BuildFrequencyConfigurations; it does not depend on any feeder number.
        /// </summary>
        private const uint FREQUENCY_CHANNEL = 209;
        #endregion

        #region Public Methods
        /// <summary>
        /// Runs the feeder pipeline: find the feeder, map phase to tag, compute the channel
        /// numbers, then write the current/voltage entries. The out value is assigned only after
        /// the entries are built, so a throw in any step leaves it unset and the caller sees the
        /// exception instead.
        /// </summary>
        public static void BuildConfigurationsFromNetFedderParam(NetworkFeederMeasurementParameter netFedParam, ref ConfigurationParameterAndValueContainer configurations, out uint virtualChannel, List<Networks.Network> NetworkList)
        {
            uint ZXfeederId = netFedParam.FeederNumber;
            // Throws if no network in NetworkList holds a feeder with this ID, before any entry is
            // added to the container. Item1 of the result is the owning network and Item2 the
            // feeder itself.
            var feederData = FindNetworkFeeder(ZXfeederId, NetworkList);

            // Phases that map to a tag outside the switch in GetTagAndChannelNumberFromIdentifier
            // make it throw ArgumentException. That also happens before the container is touched.
            TagConfigEnum tag = TagPhaseUtils.ConvertPhaseToTag(netFedParam.Phase);
            uint physicalChannelNumber;
            uint virtualChannelNumber;
            ChannelTypeEnum channelType;
            //Find the correct channel number based on the Param ID/Channel & feeder ID 
            GetTagAndChannelNumberFromIdentifier(tag, ZXfeederId, out physicalChannelNumber, out virtualChannelNumber, out channelType);

            //Build Current/Voltage Configuration for the given channel
            BuildCurrentVoltageConfiguration(ref configurations, tag, feederData.Item2.Topology, channelType, feederData.Item1.ID, ZXfeederId, physicalChannelNumber, virtualChannelNumber);

            //Return virtual channel number to define ParamZXNetworkFeederMappingConfig
            virtualChannel = virtualChannelNumber;
        }

        /// <summary>
        /// Groups other than AI, AO, DI, DO and RELAY fall through both branches and add nothing,
        /// without any error.
        /// </summary>
        public static void BuildConfigurationsFromChannelParam(ChannelMeasurementParameter channelParam, ref ConfigurationParameterAndValueContainer configurations)
        {
            if (channelParam.Group == Group.AI || channelParam.Group == Group.AO)
            {
                BuildConfigurationsForAnalogChannels(channelParam, ref configurations);
            }
            else if (channelParam.Group == Group.DI || channelParam.Group == Group.DO || channelParam.Group == Group.RELAY)
            {
                BuildConfigurationsForDigitalChannels(channelParam, ref configurations);
            }
        }

        /// <summary>
        /// Walks the networks in list order and returns the first one owning a feeder with the
        /// given ID. If the same ID appears in two networks, the earlier network wins. An empty
        /// list reaches the throw at the end.
        /// </summary>
        public static Tuple<Networks.Network, Feeder> FindNetworkFeeder(uint feederID, List<Networks.Network> NetworkList)
        {
            foreach (var network in NetworkList)
            {
                // The LINQ query is deferred, so it is re-evaluated by each of the two calls
                // below. Within one network, the first matching feeder is the one returned.
                var netFeeders =
                    from feeder in network.Feeders
                    where feeder.ID == feederID
                    select feeder;

                // Because FirstOrDefault has just returned a feeder, First() on the same sequence
                // cannot throw here.
                if (netFeeders.FirstOrDefault() != null)
                {
                    return new Tuple<Networks.Network, Feeder>(network, netFeeders.First());
                }
            }
            // Thrown as a plain Exception, not a more specific type, so callers can only catch it
            // generically.
            throw new Exception("Feeder not found");
        }

        /// <summary>
        /// Relation between Feeder ID/TagConfigEnum and channel mapping (values for feeder 1)
        ///
        /// Tag       | Physical ID | Virtual ID
        /// V1N/V1G          33             1
        /// V2N/V2G          34             2
        /// V3N/V3G          35             3
        /// VN               36             4
        /// I1               37             5
        /// I2               38             6
        /// I3               39             7
        /// IN               40             8
        /// V12              41             9
        /// V23              42            10
        /// V31              43            11
        /// I12              44            12
        /// I23              45            13
        /// I31              46            14
        /// VDC              47            15
        ///
        /// Every following feeder adds (FeederID - 1) * 50 to both numbers.
        /// </summary>
        public static void GetTagAndChannelNumberFromIdentifier(TagConfigEnum tag, uint feederID, out uint physicalChannelNumber, out uint virtualChannelNumber, out ChannelTypeEnum channelType)
        {
            // Each electrical tag adds a fixed base to (feederID - 1) * FEEDER_JUMP. Feeder 2, V12
            // gives physical 41 + 50 = 91 and virtual 9 + 50 = 59. feederID must be at least 1:
            // with 0, the uint subtraction wraps around in the default unchecked context.
            switch (tag)
            {
                // The N and G variants of each phase voltage share the same physical and virtual
                // channels, so only one of them can be configured per feeder.
                case TagConfigEnum.V1N:
                case TagConfigEnum.V1G:

                    physicalChannelNumber = 33 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 1 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.ElectricalVoltage;
                    break;
                case TagConfigEnum.V2N:
                case TagConfigEnum.V2G:

                    physicalChannelNumber = 34 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 2 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.ElectricalVoltage;
                    break;
                case TagConfigEnum.V3N:
                case TagConfigEnum.V3G:

                    physicalChannelNumber = 35 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 3 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.ElectricalVoltage;
                    break;
                case TagConfigEnum.VN:

                    physicalChannelNumber = 36 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 4 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.ElectricalVoltage;
                    break;
                case TagConfigEnum.I1:

                    physicalChannelNumber = 37 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 5 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.ElectricalCurrent;
                    break;
                case TagConfigEnum.I2:

                    physicalChannelNumber = 38 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 6 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.ElectricalCurrent;
                    break;
                case TagConfigEnum.I3:

                    physicalChannelNumber = 39 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 7 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.ElectricalCurrent;
                    break;
                case TagConfigEnum.IN:

                    physicalChannelNumber = 40 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 8 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.ElectricalCurrent;
                    break;
                case TagConfigEnum.V12:

                    physicalChannelNumber = 41 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 9 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.ElectricalVoltage;
                    break;
                case TagConfigEnum.V23:

                    physicalChannelNumber = 42 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 10 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.ElectricalVoltage;
                    break;
                case TagConfigEnum.V31:

                    physicalChannelNumber = 43 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 11 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.ElectricalVoltage;
                    break;
                // Phase-to-phase currents use the same feeder offset as the other tags and are
                // typed as ElectricalCurrent, so they receive the current nominal later.
                case TagConfigEnum.I12:
                    physicalChannelNumber = 44 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 12 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.ElectricalCurrent;
                    break;
                case TagConfigEnum.I23:

                    physicalChannelNumber = 45 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 13 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.ElectricalCurrent;
                    break;
                case TagConfigEnum.I31:

                    physicalChannelNumber = 46 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 14 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.ElectricalCurrent;
                    break;
                // VDC is the only tag typed ChannelTypeEnum.Vdc. It takes the last slot of the
                // 15-number block.
                case TagConfigEnum.VDC:

                    physicalChannelNumber = 47 + (feederID - 1) * FEEDER_JUMP;
                    virtualChannelNumber = 15 + (feederID - 1) * FEEDER_JUMP;
                    channelType = ChannelTypeEnum.Vdc;
                    break;

                // FREQUENCY ignores feederID: it always yields physical channel 209 and virtual
                // channel 0, whichever feeder was requested.
                case TagConfigEnum.FREQUENCY:
                    physicalChannelNumber = FREQUENCY_CHANNEL;
                    virtualChannelNumber = 0;
                    channelType = ChannelTypeEnum.ElectricalFrequency;
                    break;
                // Any tag not listed, such as one returned for an unmapped phase, is rejected
                // here.
                default:
                    throw new ArgumentException("Unknown Channel Tag");
            }
        }

        /// <summary>
        /// Writes two groups of entries. Those keyed by the physical number carry id, name, type,
        /// PQZIP type and main ratios. Those keyed by the virtual number carry enable, tag, name,
        /// network, feeder, topology, type, the single source link A and the nominal. The link A
        /// entry is what ties the virtual channel back to the physical one.
        /// </summary>
        public static void BuildCurrentVoltageConfiguration(ref ConfigurationParameterAndValueContainer configurationContianer, TagConfigEnum channelTag, TopologyEnum topology, ChannelTypeEnum channelType, uint networkID, uint feederID, uint physicalChannelNumber, uint virtualChannelNumber)
        {
            //Physical ID
            var physicalLogicalMapping = new ChannelConfiguration(StandardConfigurationEnum.STD_PHY_ID, FENROBEXType.UINT2, physicalChannelNumber);
            // Cast to ushort to fit the UINT2 wire type. Values above 65535 would be truncated,
            // which the 50-per-feeder stride first reaches at feeder 1311.
            var physicalChannel = new FENROBEXValue<ushort>((ushort)physicalChannelNumber, FENROBEXType.UINT2);
            configurationContianer.Add(physicalLogicalMapping, physicalChannel);

            //Name
            var name = new ChannelConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, physicalChannelNumber);
            // The name is the enum member's name, e.g. "I1", so renaming a TagConfigEnum member
            // changes the stored channel name.
            var value = new FENROBEXValue<string>(channelTag.ToString(), FENROBEXType.STRING);
            configurationContianer.Add(name, value);

            //Type
            var type = new ChannelConfiguration(StandardConfigurationEnum.STD_TYPE, FENROBEXType.INT1, physicalChannelNumber);
            // Channel type and, below, tag and topology are written as byte casts of the enum
            // values. The enum numbering must therefore stay within 0–255.
            var typeValue = new FENROBEXValue<byte>((byte)channelType, FENROBEXType.INT1);
            configurationContianer.Add(type, typeValue);

            //PQZIP Type
            var pqZipType = new ChannelConfiguration(StandardConfigurationEnum.STD_PQZIP_TYPE, FENROBEXType.INT1, physicalChannelNumber);
            // Feeder channels always get PQZIP type 0, unlike the frequency channel (4) and
            // digital channels (2) built elsewhere in this class.
            var pqZipValue = new FENROBEXValue<byte>(0, FENROBEXType.INT1);
            configurationContianer.Add(pqZipType, pqZipValue);

            //MainPrimary Ratio
            var mainPri = new ChannelConfiguration(StandardConfigurationEnum.STD_MAIN_RATIO_PRI, FENROBEXType.REAL4, physicalChannelNumber);
            // Primary and secondary ratios are both 1, so no transformer scaling is applied to the
            // physical channel.
            var mainPriValue = new FENROBEXValue<float>(1, FENROBEXType.REAL4);
            configurationContianer.Add(mainPri, mainPriValue);

            //Main Secondary Ratio
            var mainSec = new ChannelConfiguration(StandardConfigurationEnum.STD_MAIN_RATIO_SEC, FENROBEXType.REAL4, physicalChannelNumber);
            var mainSecValue = new FENROBEXValue<float>(1, FENROBEXType.REAL4);
            configurationContianer.Add(mainSec, mainSecValue);

            //Channel Enable
            var chEnable = new ChannelConfiguration(StandardConfigurationEnum.STD_ENABLED, FENROBEXType.BOOL, virtualChannelNumber);
            var chEnableValue = new FENROBEXValue<bool>(true, FENROBEXType.BOOL);
            configurationContianer.Add(chEnable, chEnableValue);

            //Channel Tag
            var tag = new ChannelConfiguration(StandardConfigurationEnum.STD_TAG, FENROBEXType.INT1, virtualChannelNumber);
            var tagValue = new FENROBEXValue<byte>((byte)channelTag, FENROBEXType.INT1);
            configurationContianer.Add(tag, tagValue);

            //FENROBEX.Name
            var fenrobexName = new ChannelConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, virtualChannelNumber);
            var fenrobexNameValue = new FENROBEXValue<string>(channelTag.ToString(), FENROBEXType.STRING);
            configurationContianer.Add(fenrobexName, fenrobexNameValue);

            //Network
            var network = new ChannelConfiguration(StandardConfigurationEnum.STD_NETWORK, FENROBEXType.UINT4, virtualChannelNumber);
            var networkValue = new FENROBEXValue<uint>(networkID, FENROBEXType.UINT4);
            configurationContianer.Add(network, networkValue);

            //Feeder
            var feeder = new ChannelConfiguration(StandardConfigurationEnum.STD_FEEDER, FENROBEXType.UINT4, virtualChannelNumber);
            var feederValue = new FENROBEXValue<uint>(feederID, FENROBEXType.UINT4);
            configurationContianer.Add(feeder, feederValue);

            //Feeder Topology
            var feederTopology = new ChannelConfiguration(StandardConfigurationEnum.STD_FEEDER_TOPOLOGY, FENROBEXType.INT1, virtualChannelNumber);
            var feederTopologyValue = new FENROBEXValue<byte>((byte)topology, FENROBEXType.INT1);
            configurationContianer.Add(feederTopology, feederTopologyValue);

            //Type
            var type1 = new ChannelConfiguration(StandardConfigurationEnum.STD_TYPE, FENROBEXType.INT1, virtualChannelNumber);
            var typeValue1 = new FENROBEXValue<byte>((byte)channelType, FENROBEXType.INT1);
            configurationContianer.Add(type1, typeValue1);

            //Virtual ID A(for the Virtual Group now I put only one Channel but for future implementations for virtual channel we need more than one physical channel)
            var channelIDA = new ChannelConfiguration(StandardConfigurationEnum.STD_VIR_ID_A, FENROBEXType.UINT4, virtualChannelNumber);
            // Coefficient 1 makes the virtual channel an unscaled copy of its one physical source.
            var channelCOEFA = new ChannelConfiguration(StandardConfigurationEnum.STD_VIR_COEF_A, FENROBEXType.REAL4, virtualChannelNumber);
            var channelIDAValue = new FENROBEXValue<uint>(physicalChannelNumber, FENROBEXType.UINT4);
            var channelCOEFAValue = new FENROBEXValue<float>(1, FENROBEXType.REAL4);
            configurationContianer.Add(channelIDA, channelIDAValue);
            configurationContianer.Add(channelCOEFA, channelCOEFAValue);

            //Nominal
            var nominal = new ChannelConfiguration(StandardConfigurationEnum.STD_NOMINAL, FENROBEXType.REAL8, virtualChannelNumber);
            // Current channels end with nominal 5. Every other type, including Vdc and frequency,
            // ends with 230, because the byte-zero branch assigns the same value as the default.
            var nominalValue = new FENROBEXValue<double>(230, FENROBEXType.REAL8);
            if (channelType == ChannelTypeEnum.ElectricalCurrent)
            {
                nominalValue = new FENROBEXValue<double>(5, FENROBEXType.REAL8);
            }
            else if ((byte)channelType == 0)
            {
                nominalValue = new FENROBEXValue<double>(230, FENROBEXType.REAL8);
            }
            configurationContianer.Add(nominal, nominalValue);
        }

        /// <summary>
        /// Configures the fixed frequency channel with literal codes where the feeder path uses
        /// enum values, and stores the caller's nominal frequency. Every entry except the nominal
        /// is keyed by FREQUENCY_CHANNEL.
        /// </summary>
        public static void BuildFrequencyConfigurations(ref ConfigurationParameterAndValueContainer configurationContainer, double frequencyNominal)
        {
            //Channel Type
            var chType = new ChannelConfiguration(StandardConfigurationEnum.STD_PQZIP_TYPE, FENROBEXType.INT1, FREQUENCY_CHANNEL);
            // Two type settings are written for this channel: STD_PQZIP_TYPE here and STD_TYPE
            // further down, with different literal codes.
            var chTypeValue = new FENROBEXValue<byte>(4, FENROBEXType.INT1);
            configurationContainer.Add(chType, chTypeValue);

            //Channel Enable
            var chEnable = new ChannelConfiguration(StandardConfigurationEnum.STD_ENABLED, FENROBEXType.BOOL, FREQUENCY_CHANNEL);
            var chEnableValue = new FENROBEXValue<bool>(true, FENROBEXType.BOOL);
            configurationContainer.Add(chEnable, chEnableValue);

            //Channel Tag
            var tag = new ChannelConfiguration(StandardConfigurationEnum.STD_TAG, FENROBEXType.INT1, FREQUENCY_CHANNEL);
            var tagValue = new FENROBEXValue<byte>(19, FENROBEXType.INT1);
            configurationContainer.Add(tag, tagValue);

            //Nominal
            var nominal = new StandardConfiguration(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, FENROBEXType.REAL8);
            var nominalValue = new FENROBEXValue<double>(frequencyNominal, FENROBEXType.REAL8);
            configurationContainer.Add(nominal, nominalValue);

            //Feeder Topology
            var feederTopology = new ChannelConfiguration(StandardConfigurationEnum.STD_FEEDER_TOPOLOGY, FENROBEXType.INT1, FREQUENCY_CHANNEL);
            var feederTopologyValue = new FENROBEXValue<byte>(3, FENROBEXType.INT1);
            configurationContainer.Add(feederTopology, feederTopologyValue);

            //Channel Type
            var chType2 = new ChannelConfiguration(StandardConfigurationEnum.STD_TYPE, FENROBEXType.INT1, FREQUENCY_CHANNEL);
            var chTypeValue2 = new FENROBEXValue<byte>(2, FENROBEXType.INT1);
            configurationContainer.Add(chType2, chTypeValue2);

            //Physical ID
            var chPhyId = new ChannelConfiguration(StandardConfigurationEnum.STD_PHY_ID, FENROBEXType.UINT2, FREQUENCY_CHANNEL);
            // The physical id equals the channel's own number; 209 fits within UINT2 without
            // truncation.
            var chPhyIdValue = new FENROBEXValue<ushort>((ushort)FREQUENCY_CHANNEL, FENROBEXType.UINT2);
            configurationContainer.Add(chPhyId, chPhyIdValue);
        }

        /// <summary>
        /// Writes analog settings keyed directly by the parameter's ChannelNumber, with no feeder
        /// offset. Type is 5 for AI and 6 for AO. If called directly with any other group,
        /// typeValue stays null and the name stays empty, and both are still added.
        /// </summary>
        public static void BuildConfigurationsForAnalogChannels(ChannelMeasurementParameter channelParam, ref ConfigurationParameterAndValueContainer configurations)
        {
            string name = String.Empty;
            //Type
            var type = new ChannelConfiguration(StandardConfigurationEnum.STD_TYPE, FENROBEXType.INT1, channelParam.ChannelNumber);
            FENROBEXValue<byte> typeValue = null;
            if (channelParam.Group == Group.AI)
            {
                typeValue = new FENROBEXValue<byte>(5, FENROBEXType.INT1);
                name = ANALOG_INPUT + channelParam.ChannelNumber.ToString();
            }
            else if (channelParam.Group == Group.AO)
            {
                typeValue = new FENROBEXValue<byte>(6, FENROBEXType.INT1);
                name = ANALOG_OUTPUT + channelParam.ChannelNumber.ToString();
            }
            configurations.Add(type, typeValue);

            //Name
            var fenrobexName = new ChannelConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, channelParam.ChannelNumber);
            var fenrobexNameValue = new FENROBEXValue<string>(name, FENROBEXType.STRING);
            configurations.Add(fenrobexName, fenrobexNameValue);

            //STD_AN_CONV_UNITS_NAME
            var formula = new ChannelConfiguration(StandardConfigurationEnum.STD_AN_CONV_UNITS_NAME, FENROBEXType.STRING, channelParam.ChannelNumber);
            // The converted-units name is the enum member name of UnitsEnum.STD_AMP for every
            // analog channel, inputs and outputs alike.
            var formulaValue = new FENROBEXValue<string>(UnitsEnum.STD_AMP.ToString(), FENROBEXType.STRING);
            configurations.Add(formula, formulaValue);

            //STD_AN_MIN
            var stdAnMin = new ChannelConfiguration(StandardConfigurationEnum.STD_AN_MIN, FENROBEXType.REAL4, channelParam.ChannelNumber);
            // The raw minimum and maximum below match the converted-units pair, so a reading maps
            // to itself.
            var stdAnMinValue = new FENROBEXValue<float>(MIN_VALUE, FENROBEXType.REAL4);
            configurations.Add(stdAnMin, stdAnMinValue);

            //STD_AN_MAX
            var stdAnMax = new ChannelConfiguration(StandardConfigurationEnum.STD_AN_MAX, FENROBEXType.REAL4, channelParam.ChannelNumber);
            var stdAnMaxValue = new FENROBEXValue<float>(MAX_VALUE, FENROBEXType.REAL4);
            configurations.Add(stdAnMax, stdAnMaxValue);

            //STD_AN_CONV_UNITS_MIN
            var stdAnConvUnitsMin = new ChannelConfiguration(StandardConfigurationEnum.STD_AN_CONV_UNITS_MIN, FENROBEXType.REAL4, channelParam.ChannelNumber);
            var stdAnConvUnitsMinValue = new FENROBEXValue<float>(MIN_VALUE, FENROBEXType.REAL4);
            configurations.Add(stdAnConvUnitsMin, stdAnConvUnitsMinValue);

            //STD_AN_CONV_UNITS_MAX
            var stdAnConvUnitsMax = new ChannelConfiguration(StandardConfigurationEnum.STD_AN_CONV_UNITS_MAX, FENROBEXType.REAL4, channelParam.ChannelNumber);
            var stdAnConvUnitsMaxValue = new FENROBEXValue<float>(MAX_VALUE, FENROBEXType.REAL4);
            configurations.Add(stdAnConvUnitsMax, stdAnConvUnitsMaxValue);

            //Physical ID
            var physicalLogicalMapping = new ChannelConfiguration(StandardConfigurationEnum.STD_PHY_ID, FENROBEXType.UINT2, channelParam.ChannelNumber);
            // The physical id is the channel number cast to ushort, so the channel is its own
            // physical mapping. Numbers above 65535 would be truncated.
            var physicalChannel = new FENROBEXValue<ushort>((ushort)channelParam.ChannelNumber, FENROBEXType.UINT2);
            configurations.Add(physicalLogicalMapping, physicalChannel);
        }

        /// <summary>
        /// Every digital group gets PQZIP type 2. STD_TYPE separates them: 3 for DI, 4 for DO, 7
        /// for RELAY. Entries are keyed by ChannelNumber as in the analog builder.
        /// </summary>
        public static void BuildConfigurationsForDigitalChannels(ChannelMeasurementParameter channelParam, ref ConfigurationParameterAndValueContainer configurations)
        {
            //Type
            var type = new ChannelConfiguration(StandardConfigurationEnum.STD_PQZIP_TYPE, FENROBEXType.INT1, channelParam.ChannelNumber);
            var value = new FENROBEXValue<byte>(2, FENROBEXType.INT1);
            configurations.Add(type, value);

            //MechType
            var mechType = new ChannelConfiguration(StandardConfigurationEnum.STD_TYPE, FENROBEXType.INT1, channelParam.ChannelNumber);
            // This stays null, and name stays empty, for any group other than DI, DO or RELAY.
            // Routing from BuildConfigurationsFromChannelParam only sends those three here.
            FENROBEXValue<byte> mechTypeValue = null;
            string name = String.Empty;
            if (channelParam.Group == Group.DI)
            {
                mechTypeValue = new FENROBEXValue<byte>(3, FENROBEXType.INT1);
                name = DIGITAL_INPUT + channelParam.ChannelNumber.ToString();
            }
            else if (channelParam.Group == Group.DO)
            {
                mechTypeValue = new FENROBEXValue<byte>(4, FENROBEXType.INT1);
                name = DIGITAL_OUTPUT + channelParam.ChannelNumber.ToString();
            }
            else if (channelParam.Group == Group.RELAY)
            {
                mechTypeValue = new FENROBEXValue<byte>(7, FENROBEXType.INT1);
                name = RELAY + channelParam.ChannelNumber.ToString();
            }
            configurations.Add(mechType, mechTypeValue);

            //Name
            var fenrobexName = new ChannelConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, channelParam.ChannelNumber);
            var fenrobexNameValue = new FENROBEXValue<string>(name, FENROBEXType.STRING);
            configurations.Add(fenrobexName, fenrobexNameValue);

            //Physical ID
            var physicalLogicalMapping = new ChannelConfiguration(StandardConfigurationEnum.STD_PHY_ID, FENROBEXType.UINT2, channelParam.ChannelNumber);
            var physicalChannel = new FENROBEXValue<ushort>((ushort)channelParam.ChannelNumber, FENROBEXType.UINT2);
            configurations.Add(physicalLogicalMapping, physicalChannel);
        }

        /// <summary>
        /// Returns true only when the phase's byte value is 1 through 22, 80 or 81. For example, 22
        /// gives true and 23 gives false. Enum values above 255 wrap in the byte cast before the
        /// test.
        /// </summary>
        public static bool ConvertParamToChannel(PhaseMeasurementEnum phase)
        {
            byte phaseValue = (byte)phase;
            if ((phaseValue >= 1 && phaseValue <= 22) || phaseValue == 80 || phaseValue == 81)
            {
                return true;
            }
            return false;
        }

        #endregion Public Methods
    }
}
