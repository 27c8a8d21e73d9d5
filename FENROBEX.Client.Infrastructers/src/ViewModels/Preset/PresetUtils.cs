/*
 * Converts between a flat store of per-channel configuration parameters and the channel view
 * models used when editing presets. CreateVirtualChannel, CreatePhysicalChannel and
 * CreateAnalogChannel read one channel's parameters from a
 * ConfigurationParameterAndValueContainer, keyed by parameter enum and channel ID, and build a
 * view model, falling back to defaults when a parameter is absent. The Fill methods go the other
 * way and write a channel's values back into the same container. ExtractVirualChannels and
 * ExtractPhysicalChannels find which channel IDs a preset holds, and GetChannelsAndType lists
 * channels of one type with their names. Static tag sets decide which tags count as logical or
 * feeder tags and which tags each topology allows, and two validators check numeric text input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.ViewModels.Preset
{
    /// <summary>
    /// Stateless helper class: its only state is the constants and the read-only tag sets below,
    /// which are built once and never changed by any method here, so the methods can be called in
    /// any order.
    /// </summary>
    internal static class PresetUtils
    {
        /// <summary>
        /// Default primary and secondary ratios used by CreatePhysicalChannel when the stored ratio
        /// is missing: V channels start from the PT pair (400 and 400) and every other channel type
        /// starts from the CT pair (50 and 50).
        /// </summary>
        public const float PrimaryCTRatio = 50;
        public const float SecondaryCTRatio = 50;
        public const float PrimaryPTRatio = 400;
        public const float SecondaryPTRatio = 400;

        /// <summary>
        /// Default lowest and highest limits that CreateAnalogChannel gives CURRENT_CR_OPEN and
        /// CURRENT_CF_CLOSE channels when no LOWEST_VALUE or HIGHEST_VALUE is stored.
        /// </summary>
        public const float ANALOG_CURRENT_LOWEST_VALUE = 0.004f;
        public const float ANALOG_CURRENT_HIGHEST_VALUE = 0.020f;

        /// <summary>
        /// Default limits for every other analog channel type in CreateAnalogChannel, from -3.0 to
        /// 3.0.
        /// </summary>
        public const float ANALOG_VOLTAGE_LOWEST_VALUE = (float)-3.0f;
        public const float ANALOG_VOLTAGE_HIGHEST_VALUE = 3.0f;

        public const int MAX_NAME_LENGHT = 128;
        

        #region Channels Tags Map
        /// <summary>
        /// Tags that IsLogicalChannel accepts; the Fill methods write channel type V for a virtual
        /// channel whose tag is in this set and type A for any other tag.
        /// </summary>
        private static readonly HashSet<TagConfigEnum> LogicalTagsMap = new HashSet<TagConfigEnum>()
        {
            TagConfigEnum.Event,
            TagConfigEnum.LogicEvent,
            TagConfigEnum.Topology,
            TagConfigEnum.Va_ShortFaultClassification,
            TagConfigEnum.Vb_ShortFaultClassification,
            TagConfigEnum.Vc_ShortFaultClassification,
            TagConfigEnum.Ve_ShortFaultClassification,
            TagConfigEnum.Vr_ShortFaultClassification,
            TagConfigEnum.Vre_ShortFaultClassification,
            TagConfigEnum.Vre_LongFaultClassification,
            TagConfigEnum.Vr_LongFaultClassification,
            TagConfigEnum.Alarm
        };

        /// <summary>
        /// Tags that IsFeederChannel accepts and that GetFeederTags returns as a copy.
        /// ReactivePower is here but in none of the per-topology sets below, so IsTagValid rejects
        /// it under every topology.
        /// </summary>
        private static readonly HashSet<TagConfigEnum> FeederTagsMap = new HashSet<TagConfigEnum>()
        {
            TagConfigEnum.Ia,
            TagConfigEnum.Ib,
            TagConfigEnum.Ic,
            TagConfigEnum.Va,
            TagConfigEnum.Vb,
            TagConfigEnum.Vc,
            TagConfigEnum.Vre,
            TagConfigEnum.ReactivePower,
            TagConfigEnum.Vab,
            TagConfigEnum.ActivePower,
            TagConfigEnum.IR,
        };

        /// <summary>
        /// Allowed tags per topology, used by GetFeederTags(topology) and IsTagValid. Only five
        /// topologies have entries, and any other topology gets an empty list or false. Every value
        /// is built as a HashSet, which IsTagValid relies on when it casts the value back. For
        /// example, Ib and Ic appear only under Trifasico, and Vab is allowed under Monofasico_F_F,
        /// Monofasico_F_N and BifasicoF_F but not under Trifasico.
        /// </summary>
        private static readonly Dictionary<TopologyEnum, IEnumerable<TagConfigEnum>> FeederTopologyTagsMap = new Dictionary<TopologyEnum, IEnumerable<TagConfigEnum>>
        {
            { TopologyEnum.Monofasico_F_F, new HashSet<TagConfigEnum>()
            {
                TagConfigEnum.Va,
                TagConfigEnum.Vb,
                TagConfigEnum.Vc,
                TagConfigEnum.Vab,
                TagConfigEnum.Vre,
                TagConfigEnum.IR,
                TagConfigEnum.ActivePower
            }},
            { TopologyEnum.Trifasico, new HashSet<TagConfigEnum>()
            {
                TagConfigEnum.Va,
                TagConfigEnum.Vb,
                TagConfigEnum.Vc,
                TagConfigEnum.Ia,
                TagConfigEnum.Ib,
                TagConfigEnum.Ic,
                TagConfigEnum.Vre,
                TagConfigEnum.IR,
                TagConfigEnum.ActivePower
            }},
            { TopologyEnum.Monofasico_F_N, new HashSet<TagConfigEnum>()
            {
                TagConfigEnum.Va,
                TagConfigEnum.Vab,
                TagConfigEnum.Vre,
                TagConfigEnum.IR,
                TagConfigEnum.ActivePower
            }},
            { TopologyEnum.BifasicoF_F_N, new HashSet<TagConfigEnum>()
            {
                TagConfigEnum.Va,
                TagConfigEnum.Vb,
                TagConfigEnum.Ia,
                TagConfigEnum.Vre,
                TagConfigEnum.IR,
                TagConfigEnum.ActivePower
            }},
            { TopologyEnum.BifasicoF_F, new HashSet<TagConfigEnum>()
            {
                TagConfigEnum.Va,
                TagConfigEnum.Vb,
                TagConfigEnum.Vab,
                TagConfigEnum.Vre,
                TagConfigEnum.IR,
                TagConfigEnum.ActivePower
            }},
        };
        #endregion

        /// <summary>
        /// Returns true only for tags in LogicalTagsMap; FillVirtualChannelConfiguration and
        /// FillDeleteVirtualChannelConfiguration use the answer to choose between channel type V
        /// and A.
        /// </summary>
        internal static bool IsLogicalChannel(TagConfigEnum tagConfigEnum)
        {
            return LogicalTagsMap.Contains(tagConfigEnum);
        }

        /// <summary>
        /// Builds a VirtualChannel from the parameters stored for channelID, or returns null when
        /// the channel has no TAGS value. Each other parameter is optional and, when it is missing,
        /// the matching property keeps whatever the VirtualChannel constructor gave it. Values
        /// written by FillVirtualChannelConfiguration read back through here, and the zero checks
        /// below treat the zeros it writes for unset factors and unset physical IDs 2 to 4 as "not
        /// set".
        /// </summary>
        internal static VirtualChannel CreateVirtualChannel(uint channelID, ConfigurationParameterAndValueContainer configurations, INetworkDataSource source, bool isEditable)
        {
            ChannelConfiguration TagConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.TAGS, FENROBEXType.ENUM, channelID);

            byte tagValue;

            // The tag is the one required parameter. It is stored as an ENUM but read as a single
            // byte and then cast to TagConfigEnum.
            if(!configurations.TryGetConfigurationValue(TagConfigurationParameter, out tagValue))
            {
                return null;
            }

            TagConfigEnum tag = (TagConfigEnum)tagValue;

            VirtualChannel virtualChannel = new VirtualChannel(source, tag, isEditable);

            // The ID is set through SetID before any other property is filled in.
            virtualChannel.SetID(channelID);

            virtualChannel.Tag = tag;

            float factor;

            ChannelConfiguration PhysicalChannelIDParameter1 = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_PHYSICAL_CHANNEL_ID_1, FENROBEXType.UINT4, channelID);

            uint physicalChannelValue;

            // Slot 1 is taken whenever a VIRTUAL_PHYSICAL_CHANNEL_ID_1 value exists, even 0, while
            // slots 2 to 4 below also need the ID to be non-zero. A factor is read only for a slot
            // whose physical ID was accepted.
            if (configurations.TryGetConfigurationValue(PhysicalChannelIDParameter1, out physicalChannelValue))
            {
                virtualChannel.PhysicalChannel1 = physicalChannelValue;

                ChannelConfiguration FactorParameter1 = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_FACTOR_1, FENROBEXType.REAL4, channelID);

                // A stored factor of 0 is skipped, so Factor1 keeps its initial value. For
                // example, a stored 0 written for an unset factor comes back as unset rather than
                // as 0.
                if (configurations.TryGetConfigurationValue(FactorParameter1, out factor) && factor != 0)
                {
                    virtualChannel.Factor1 = factor;
                }
            }

            ChannelConfiguration PhysicalChannelIDParameter2 = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_PHYSICAL_CHANNEL_ID_2, FENROBEXType.UINT4, channelID);

            // Slots 2 to 4 follow one pattern: an ID of 0 or a missing ID leaves the slot and its
            // factor unset, and a non-zero ID is copied before its non-zero factor is read. For
            // example, with ID_2 = 5 and FACTOR_2 = 0.5, PhysicalChannel2 becomes 5 and Factor2
            // becomes 0.5, but with ID_2 = 0 neither is set, whatever FACTOR_2 holds.
            if (configurations.TryGetConfigurationValue(PhysicalChannelIDParameter2, out physicalChannelValue) && physicalChannelValue != 0)
            {
                virtualChannel.PhysicalChannel2 = physicalChannelValue;

                ChannelConfiguration FactorParameter2 = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_FACTOR_2, FENROBEXType.REAL4, channelID);

                if (configurations.TryGetConfigurationValue(FactorParameter2, out factor) && factor != 0)
                {
                    virtualChannel.Factor2 = factor;
                }
            }

            ChannelConfiguration PhysicalChannelIDParameter3 = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_PHYSICAL_CHANNEL_ID_3, FENROBEXType.UINT4, channelID);

            if (configurations.TryGetConfigurationValue(PhysicalChannelIDParameter3, out physicalChannelValue) && physicalChannelValue != 0)
            {
                virtualChannel.PhysicalChannel3 = physicalChannelValue;

                ChannelConfiguration FactorParameter3 = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_FACTOR_3, FENROBEXType.REAL4, channelID);

                if (configurations.TryGetConfigurationValue(FactorParameter3, out factor) && factor != 0)
                {
                    virtualChannel.Factor3 = factor;
                }
            }

            ChannelConfiguration PhysicalChannelIDParameter4 = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_PHYSICAL_CHANNEL_ID_4, FENROBEXType.UINT4, channelID);

            if (configurations.TryGetConfigurationValue(PhysicalChannelIDParameter4, out physicalChannelValue) && physicalChannelValue != 0)
            {
                virtualChannel.PhysicalChannel4 = physicalChannelValue;

                ChannelConfiguration FactorParameter4 = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_FACTOR_4, FENROBEXType.REAL4, channelID);

                if (configurations.TryGetConfigurationValue(FactorParameter4, out factor) && factor != 0)
                {
                    virtualChannel.Factor4 = factor;
                }
            }

            ChannelConfiguration nominalParameter = new ChannelConfiguration(StandardConfigurationEnum.REF_VALUE, FENROBEXType.REAL8, channelID);

            double nominal;
            // REF_VALUE is stored as REAL8 and narrowed to float for Nominal, so a value with more
            // precision than float holds is rounded on the way in.
            if(configurations.TryGetConfigurationValue(nominalParameter, out nominal))
            {
                virtualChannel.Nominal = (float)nominal;
            }

            ChannelConfiguration networkIDParam = new ChannelConfiguration(StandardConfigurationEnum.NETWORK_ID, FENROBEXType.UINT4, channelID);
            uint networkID;

            // NetworkID and Feeder are copied only when present; a channel without them keeps the
            // constructor's values.
            if (configurations.TryGetConfigurationValue(networkIDParam, out networkID))
            {
                virtualChannel.NetworkID = networkID;
            }

            ChannelConfiguration feederConfigParam = new ChannelConfiguration(StandardConfigurationEnum.STD_FEEDER, FENROBEXType.UINT4, channelID);
            uint feeder;

            if (configurations.TryGetConfigurationValue(feederConfigParam, out feeder))
            {
                virtualChannel.Feeder = feeder;
            }

            ChannelConfiguration topologyParam = new ChannelConfiguration(StandardConfigurationEnum.TOPOLOGY, FENROBEXType.UINT1, channelID);

            byte topologyValue;

            // The topology is stored as one byte and cast to TopologyEnum as is, so a byte with no
            // matching enum member still becomes a TopologyEnum value.
            if (configurations.TryGetConfigurationValue(topologyParam, out topologyValue))
            {
                TopologyEnum topology = (TopologyEnum)topologyValue;

                virtualChannel.Topology = topology;
            }

            ChannelConfiguration channelNameParam = new ChannelConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, channelID);

            string channelName;

            // Without a stored STD_NAME, the name becomes the translated "Common_Channel" text, a
            // space and the channel ID. The fallback text passed here is empty, so with no
            // translation channel 12 is named " 12".
            if (configurations.TryGetConfigurationValue(channelNameParam, out channelName))
            {
                virtualChannel.ChannelName = channelName;
            }
            else
            {
                virtualChannel.ChannelName = $"{TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "")} {channelID}";
            }

            return virtualChannel;
        }

        /// <summary>
        /// Builds a physical channel view model for channelID from its CHANNEL_TYPE, CT or PT
        /// ratios, analog limits and name, or returns null when no CHANNEL_TYPE is stored. The
        /// ratio defaults depend on the channel type, and a stored ratio replaces its default.
        /// </summary>
        internal static PhysicalChannelViewModel CreatePhysicalChannel(uint channelID, ConfigurationParameterAndValueContainer cnt, bool isEditable)
        {
            ChannelConfiguration TypeConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TYPE, FENROBEXType.UINT1, channelID);

            byte value;

            // CHANNEL_TYPE is required: without it nothing else is read and the method returns
            // null.
            if (cnt.TryGetConfigurationValue(TypeConfigurationParameter, out value))
            {
                ChannelTypeEnum type = (ChannelTypeEnum)value;

                ChannelConfiguration CTRelationPrimaryConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.CT_RELATION_PRIMARY, FENROBEXType.REAL4, channelID);
                ChannelConfiguration CTRelationSecondaryConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.CT_RELATION_SECUNDARY, FENROBEXType.REAL4, channelID);
                ChannelConfiguration ChannelConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, channelID);
                ChannelConfiguration AnalogLowestValueConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.ANALOG_LOWEST_VALUE, FENROBEXType.REAL4, channelID);
                ChannelConfiguration AnalogHighestValueConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.ANALOG_HIGHEST_VALUE, FENROBEXType.REAL4, channelID);

                // Defaults are chosen before the stored values are looked up. For example, a V
                // channel with no stored ratios gets 400 and 400, and an A channel with only a
                // primary ratio of 100 stored gets 100 and the default secondary of 50.
                float CTRelationPrimaryFactor = type == ChannelTypeEnum.V ? PrimaryPTRatio : PrimaryCTRatio;
                float CTRelationSecundaryFactor = type == ChannelTypeEnum.V ? SecondaryPTRatio : SecondaryCTRatio;

                float CTRelationPrimaryFactorValue;
                if(cnt.TryGetConfigurationValue(CTRelationPrimaryConfigurationParameter, out CTRelationPrimaryFactorValue))
                {
                    CTRelationPrimaryFactor = CTRelationPrimaryFactorValue;
                }

                float CTRelationSecundaryFactorValue;
                if(cnt.TryGetConfigurationValue(CTRelationSecondaryConfigurationParameter, out CTRelationSecundaryFactorValue))
                {
                    CTRelationSecundaryFactor = CTRelationSecundaryFactorValue;
                }

                // This PHYSICAL_CHANNEL_ID parameter is only built here, not read: it identifies
                // the channel to the view model, and its Channel value supplies the number in the
                // fallback name.
                ChannelConfiguration configuration = new ChannelConfiguration(StandardConfigurationEnum.PHYSICAL_CHANNEL_ID, FENROBEXType.UINT4, channelID);
                string name=String.Empty;

                // Falls back to the translated "Common_Channel" text, or "Channel" when there is
                // no translation, plus the channel number. For example, channel 3 with no STD_NAME
                // becomes "Channel 3".
                if (!cnt.TryGetConfigurationValue(ChannelConfigurationParameter, out name))
                {
                    name = $"{TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel")} {configuration.Channel}";
                }

                float AnalogLowestValueFactor;

                // Missing ANALOG_LOWEST_VALUE and ANALOG_HIGHEST_VALUE both default to 0, unlike
                // CreateAnalogChannel, which uses type-based defaults for its own limit
                // parameters.
                if (!cnt.TryGetConfigurationValue(AnalogLowestValueConfigurationParameter, out AnalogLowestValueFactor))
                {
                    AnalogLowestValueFactor = 0;
                }

                float AnalogHighestValueFactor;

                if (!cnt.TryGetConfigurationValue(AnalogHighestValueConfigurationParameter, out AnalogHighestValueFactor))
                {
                    AnalogHighestValueFactor = 0;
                }

                // The view model gets its arguments in this order: identifying parameter, type,
                // primary ratio, secondary ratio, lowest value, highest value, name, editability.
                return new PhysicalChannelViewModel(configuration, type, CTRelationPrimaryFactor, CTRelationSecundaryFactor, AnalogLowestValueFactor, AnalogHighestValueFactor, name, isEditable);
            }

            return null;
        }

        /// <summary>
        /// Returns the set of virtual channel IDs in a preset. It prefers the VIRTUAL_CHANNELS_ID
        /// list and scans for TAGS parameters only when that list is missing or empty. Any
        /// exception is logged and the IDs gathered so far are returned, so callers get an empty or
        /// partial set rather than an exception.
        /// </summary>
        internal static HashSet<uint> ExtractVirualChannels(ConfigurationParameterAndValueContainer presetConfigurations)
        {
            HashSet<uint> existingVirtualChannels = new HashSet<uint>();

            try
            {
                ListValuesContainer<uint> containerForVirtualChannelsID;

                // IDs from the list go into a HashSet, so an ID that appears twice is kept once.
                if (presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.VIRTUAL_CHANNELS_ID, out containerForVirtualChannelsID))
                {
                    foreach (uint channel in containerForVirtualChannelsID)
                    {
                        existingVirtualChannels.Add(channel);
                    }
                }

                // The fallback runs only when the list gave no IDs, so a channel that has TAGS but
                // is absent from a non-empty list is not returned.
                if(existingVirtualChannels.Count == 0)
                {
                    foreach (ConfigurationParameterBase param in presetConfigurations.GetAllConfigurationsParameter())
                    {
                        ChannelConfiguration channelConfigurationParameter = param as ChannelConfiguration;

                        if (channelConfigurationParameter != null &&
                            channelConfigurationParameter.ParameterEnum == StandardConfigurationEnum.TAGS)
                        {
                            existingVirtualChannels.Add(channelConfigurationParameter.Channel);
                        }
                    }
                }
                
            }
            catch (Exception w)
            {
                // Exceptions are logged and swallowed here; whatever was added to the set before
                // the failure is still returned below.
                UILoggerUtils.LogException(w);
            }

            return existingVirtualChannels;
        }

        /// <summary>
        /// Returns the set of physical channel IDs in a preset as the union of the
        /// RN_PHYSICAL_CHANNELS_ID and EPS_PHYSICAL_CHANNELS_ID lists. Only when both give nothing
        /// does it scan for PHYSICAL_CHANNEL_ID parameters. As with ExtractVirualChannels, an
        /// exception is logged and the partial set is returned.
        /// </summary>
        internal static HashSet<uint> ExtractPhysicalChannels(ConfigurationParameterAndValueContainer presetConfigurations)
        {
            HashSet<uint> existingPhysicalChannels = new HashSet<uint>();

            try
            {
                ListValuesContainer<uint> containerForVirtualChannelsID;

                if (presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.RN_PHYSICAL_CHANNELS_ID, out containerForVirtualChannelsID))
                {
                    foreach (uint channel in containerForVirtualChannelsID)
                    {
                        existingPhysicalChannels.Add(channel);
                    }
                }

                // The same out variable is reused for the second list. Both lists feed one
                // HashSet, so a channel ID in both appears once.
                if (presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.EPS_PHYSICAL_CHANNELS_ID, out containerForVirtualChannelsID))
                {
                    foreach (uint channel in containerForVirtualChannelsID)
                    {
                        existingPhysicalChannels.Add(channel);
                    }
                }

                // The fallback keeps a channel whose stored type is V or A, drops any other stored
                // type, and keeps a channel with no CHANNEL_TYPE at all. For example, a channel of
                // type V is kept, a CURRENT_CR_OPEN channel is dropped, and an untyped channel is
                // kept.
                if (existingPhysicalChannels.Count == 0)
                {
                    foreach (ConfigurationParameterBase param in presetConfigurations.GetAllConfigurationsParameter())
                    {
                        ChannelConfiguration channelConfigurationParameter = param as ChannelConfiguration;

                        if (channelConfigurationParameter != null && channelConfigurationParameter.ParameterEnum == (StandardConfigurationEnum.PHYSICAL_CHANNEL_ID))
                        {
                            ChannelConfiguration typeConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TYPE, FENROBEXType.UINT1, channelConfigurationParameter.Channel);

                            byte TypeValue;

                            if (presetConfigurations.TryGetConfigurationValue(typeConfigurationParameter, out TypeValue))
                            {
                                ChannelTypeEnum type = (ChannelTypeEnum)TypeValue;

                                if (type == ChannelTypeEnum.V || type == ChannelTypeEnum.A)
                                {
                                    existingPhysicalChannels.Add(channelConfigurationParameter.Channel);
                                }
                            }
                            else
                            {
                                // A channel with a PHYSICAL_CHANNEL_ID but no CHANNEL_TYPE is kept
                                // rather than skipped.
                                existingPhysicalChannels.Add(channelConfigurationParameter.Channel);
                            }
                        }
                    }
                }
            }
            catch (Exception w)
            {
                UILoggerUtils.LogException(w);
            }

            return existingPhysicalChannels;
        }

        /// <summary>
        /// Returns a new list copied from LogicalTagsMap, so a caller that changes the result does
        /// not change the shared set; the order is that of HashSet enumeration.
        /// </summary>
        internal static IEnumerable<TagConfigEnum> GetLogicalTags()
        {
            return new List<TagConfigEnum>(LogicalTagsMap);
        }

        /// <summary>
        /// Same copying rule as GetLogicalTags, for the feeder tags.
        /// </summary>
        internal static IEnumerable<TagConfigEnum> GetFeederTags()
        {
            return new List<TagConfigEnum>(FeederTagsMap);
        }

        /// <summary>
        /// Maps each channel whose CHANNEL_TYPE equals channelType to its STD_NAME by scanning
        /// every stored parameter and value. A matching channel with no stored name is left out.
        /// </summary>
        internal static Dictionary<uint, string> GetChannelsAndType(ConfigurationParameterAndValueContainer presetConfigurations, ChannelTypeEnum channelType)
        {
            Dictionary<uint, string> channels = new Dictionary<uint, string>();

            foreach (ConfigurationParameterAndValue param in presetConfigurations.GetAllConfigurationsParameterAndValues())
            {
                ChannelConfiguration channelConfigurationParameter = param.ConfigurationParameter as ChannelConfiguration;

                // The type value is cast to a byte-valued FENROBEXValue and compared with the
                // enum's integer value, so only CHANNEL_TYPE values stored as single bytes are
                // compared here.
                if (channelConfigurationParameter != null &&
                    channelConfigurationParameter.ParameterEnum == (StandardConfigurationEnum.CHANNEL_TYPE) &&
                    (param.ConfigurationValue as FENROBEXValue<byte>).Value == (int)channelType)
                {
                    ChannelConfiguration nameParameterConfiguration = new ChannelConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, channelConfigurationParameter.Channel);

                    string channelName;

                    if (presetConfigurations.TryGetConfigurationValue(nameParameterConfiguration, out channelName))
                    {
                        // Dictionary.Add throws if the same channel ID is added twice.
                        channels.Add(channelConfigurationParameter.Channel, channelName);
                    }
                }
            }

            return channels;
        }

        /// <summary>
        /// Returns true only for tags in FeederTagsMap; unlike IsTagValid it ignores topology.
        /// </summary>
        internal static bool IsFeederChannel(TagConfigEnum tagConfigEnum)
        {
            return FeederTagsMap.Contains(tagConfigEnum);
        }

        /// <summary>
        /// Returns the allowed tags for a topology, or a new empty list for a topology with no
        /// entry. Unlike the parameterless overload, a found entry is returned as the shared set
        /// itself, not as a copy.
        /// </summary>
        internal static IEnumerable<TagConfigEnum> GetFeederTags(TopologyEnum topologyEnum)
        {
            IEnumerable<TagConfigEnum> tagsForTopologicalChannel;

            if (!FeederTopologyTagsMap.TryGetValue(topologyEnum, out tagsForTopologicalChannel))
            {
                tagsForTopologicalChannel = new List<TagConfigEnum>();
            }

            return tagsForTopologicalChannel;
        }

        /// <summary>
        /// Returns false for a topology with no entry; otherwise checks membership in that
        /// topology's set. For example, Ia under BifasicoF_F_N gives true, Ib under BifasicoF_F_N
        /// gives false, and any tag under an unlisted topology gives false.
        /// </summary>
        internal static bool IsTagValid(TagConfigEnum tagConfigEnum, TopologyEnum topologyEnum)
        {
            IEnumerable<TagConfigEnum> tagsForTopology;
            if (!FeederTopologyTagsMap.TryGetValue(topologyEnum, out tagsForTopology))
            {
                return false;
            }

            // The cast to HashSet holds because every value in FeederTopologyTagsMap is built as a
            // HashSet; a value of another type put in that map would make this cast yield null.
            return (tagsForTopology as HashSet<TagConfigEnum>).Contains(tagConfigEnum);
        }

        /// <summary>
        /// Fill missing configuration for auxiliary channels.
        /// </summary>
        /// <param name="configurations"></param>
        /// <param name="channelType"></param>
        /// <param name="name"></param>
        /// <param name="channelID"></param>
        public static void FillAuxilaryChannels(
            ConfigurationParameterAndValueContainer configurations,
            ChannelTypeEnum channelType,
            string name,
            uint channelID)
        {
            // Writes only the STD_NAME parameter for channelID, with the given name. The parameter
            // is built from the shared StandardConfigurationMapping entry rather than from an
            // explicit FENROBEXType as the virtual-channel methods do.
            var paramConfiguration = new ChannelConfiguration(
                StandardConfigurationMapping.Instance
                        .GetParameterBase(StandardConfigurationEnum.STD_NAME) as StandardConfiguration,
                        channelID);

            FENROBEXValue<string> nameConfiguration = new FENROBEXValue<string>(name, FENROBEXType.STRING);

            configurations.Add(paramConfiguration, nameConfiguration);
        }

        /// <summary>
        /// Fill missing configuration for analog channels.
        /// </summary>
        /// <param name="configurations"></param>
        /// <param name="aChannel"></param>
        public static void FillAnalogChannels(
            ConfigurationParameterAndValueContainer configurations,
            AnalogChannelViewModel aChannel)
        {
            // Writes the analog channel's display name as STD_NAME and its units key as UNITS,
            // both keyed by the view model's ID; these are two of the parameters
            // CreateAnalogChannel reads back.
            var paramConfiguration = new ChannelConfiguration(
                StandardConfigurationMapping.Instance
                        .GetParameterBase(StandardConfigurationEnum.STD_NAME) as StandardConfiguration,
                        aChannel.ID);

            FENROBEXValue<string> nameConfiguration = new FENROBEXValue<string>(aChannel.DisplayName, FENROBEXType.STRING);

            configurations.Add(paramConfiguration, nameConfiguration);

            paramConfiguration = new ChannelConfiguration(
                StandardConfigurationMapping.Instance
                        .GetParameterBase(StandardConfigurationEnum.UNITS) as StandardConfiguration,
                        aChannel.ID);

            // A null units key is written as an empty string, so a STRING value is always stored.
            FENROBEXValue<string> unitConfiguration = new FENROBEXValue<string>(
                aChannel.Units.Key == null ? string.Empty : aChannel.Units.Key,
                FENROBEXType.STRING);

            configurations.Add(paramConfiguration, unitConfiguration);
        }
        /// <summary>
        /// Writes every parameter of a virtual channel into the container, in the form
        /// CreateVirtualChannel reads back. Unset factors and nominal are always written as 0.
        /// Unset physical IDs are written as 0 only when ignoreAddingEmptySamplers is false, and
        /// the same flag controls the SAMPLERS entry. Topology comes from the argument, not from
        /// channel.Topology, and is written only when the argument has a value.
        /// </summary>
        internal static void FillVirtualChannelConfiguration(VirtualChannel channel, ConfigurationParameterAndValueContainer configurations, TopologyEnum? topology, bool ignoreAddingEmptySamplers = false)
        {
            ChannelConfiguration TagConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.TAGS, FENROBEXType.ENUM, channel.ID);

            // The tag is written as a single byte, matching the byte that CreateVirtualChannel
            // reads.
            byte value = (byte)channel.Tag;

            configurations.AddParamWithValue(TagConfigurationParameter, value);

            // When ignoreAddingEmptySamplers is false, a SAMPLERS value of 0 is added for the
            // channel.
            if (!ignoreAddingEmptySamplers)
            {
                ChannelConfiguration samplerConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.SAMPLERS, FENROBEXType.UINT1, channel.ID);
                FENROBEXValue<byte> zeroValue = new FENROBEXValue<byte>(0, FENROBEXType.UINT1);
                configurations.Add(samplerConfigurationParameter, zeroValue);
            }

            ChannelConfiguration ChannelTypeConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TYPE, FENROBEXType.UINT1, channel.ID);

            ChannelTypeEnum type;

            // The channel type is derived from the tag rather than stored on the channel: a
            // logical tag gives V and any other tag gives A. For example, a channel tagged Event
            // is written as V and one tagged Ia as A.
            if (IsLogicalChannel(channel.Tag))
            {
                type = ChannelTypeEnum.V;
            }
            else
            {
                type = ChannelTypeEnum.A;
            }

            FENROBEXValue<byte> enumValueForType = new FENROBEXValue<byte>((byte)type, FENROBEXType.UINT1);
            configurations.Add(ChannelTypeConfigurationParameter, enumValueForType);

            // IS_APPLICATION is always written as true here; FillDeleteVirtualChannelConfiguration
            // writes false or removes it.
            ChannelConfiguration ISApplicationConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.IS_APPLICATION, FENROBEXType.BOOL, channel.ID);

            FENROBEXValue<bool> isApplicationConfigurationParameter = new FENROBEXValue<bool>(true, FENROBEXType.BOOL);

            configurations.Add(ISApplicationConfigurationParameter, isApplicationConfigurationParameter);

            // Each factor slot falls back to 0 when unset. CreateVirtualChannel skips a stored
            // factor of 0, so an unset factor round-trips as unset.
            ChannelConfiguration Factor1ConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_FACTOR_1, FENROBEXType.REAL4, channel.ID);

            if (channel.Factor1.HasValue)
            {
                configurations.AddParamWithValue<float>(Factor1ConfigurationParameter, (float)channel.Factor1);
            }
            else
            {
                configurations.AddParamWithValue<float>(Factor1ConfigurationParameter, 0);
            }

            ChannelConfiguration Factor2ConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_FACTOR_2, FENROBEXType.REAL4, channel.ID);
            if (channel.Factor2.HasValue)
            {
                configurations.AddParamWithValue<float>(Factor2ConfigurationParameter, (float)channel.Factor2);
            }
            else
            {
                configurations.AddParamWithValue<float>(Factor2ConfigurationParameter, 0);
            }

            ChannelConfiguration Factor3ConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_FACTOR_3, FENROBEXType.REAL4, channel.ID);
            if (channel.Factor3.HasValue)
            {
                configurations.AddParamWithValue<float>(Factor3ConfigurationParameter, (float)channel.Factor3);
            }
            else
            {
                configurations.AddParamWithValue<float>(Factor3ConfigurationParameter, 0);
            }

            ChannelConfiguration Factor4ConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_FACTOR_4, FENROBEXType.REAL4, channel.ID);
            if (channel.Factor4.HasValue)
            {
                configurations.AddParamWithValue<float>(Factor4ConfigurationParameter, (float)channel.Factor4);
            }
            else
            {
                configurations.AddParamWithValue<float>(Factor4ConfigurationParameter, 0);
            }

            ChannelConfiguration PhysicalChannelIDParameter1 = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_PHYSICAL_CHANNEL_ID_1, FENROBEXType.UINT4, channel.ID);
            // With ignoreAddingEmptySamplers true, an unset physical ID writes nothing, so any
            // value already in the container for that slot is left as it was.
            if (channel.PhysicalChannel1.HasValue)
            {
                configurations.AddParamWithValue<uint>(PhysicalChannelIDParameter1, (uint)channel.PhysicalChannel1);
            }
            else
            {
                if (!ignoreAddingEmptySamplers)
                {
                    configurations.AddParamWithValue<uint>(PhysicalChannelIDParameter1, 0);
                }
            }

            ChannelConfiguration PhysicalChannelIDParameter2 = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_PHYSICAL_CHANNEL_ID_2, FENROBEXType.UINT4, channel.ID);
            if (channel.PhysicalChannel2.HasValue)
            {
                configurations.AddParamWithValue<uint>(PhysicalChannelIDParameter2, (uint)channel.PhysicalChannel2);
            }
            else
            {
                if (!ignoreAddingEmptySamplers)
                {
                    configurations.AddParamWithValue<uint>(PhysicalChannelIDParameter2, 0);
                }
            }

            ChannelConfiguration PhysicalChannelIDParameter3 = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_PHYSICAL_CHANNEL_ID_3, FENROBEXType.UINT4, channel.ID);
            if (channel.PhysicalChannel3.HasValue)
            {
                configurations.AddParamWithValue<uint>(PhysicalChannelIDParameter3, (uint)channel.PhysicalChannel3);
            }
            else
            {
                if (!ignoreAddingEmptySamplers)
                {
                    configurations.AddParamWithValue<uint>(PhysicalChannelIDParameter3, 0);
                }
            }

            ChannelConfiguration PhysicalChannelIDParameter4 = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_PHYSICAL_CHANNEL_ID_4, FENROBEXType.UINT4, channel.ID);
            if (channel.PhysicalChannel4.HasValue)
            {
                configurations.AddParamWithValue<uint>(PhysicalChannelIDParameter4, (uint)channel.PhysicalChannel4);
            }
            else
            {
                if (!ignoreAddingEmptySamplers)
                {
                    configurations.AddParamWithValue<uint>(PhysicalChannelIDParameter4, 0);
                }
            }

            // An unset nominal is written as 0, which CreateVirtualChannel reads back as a Nominal
            // of 0, not as unset.
            ChannelConfiguration nominalParameter = new ChannelConfiguration(StandardConfigurationEnum.REF_VALUE, FENROBEXType.REAL8, channel.ID);

            if (channel.Nominal.HasValue)
            {
                configurations.AddParamWithValue<double>(nominalParameter, channel.Nominal.Value);
            }
            else
            {
                configurations.AddParamWithValue<double>(nominalParameter, 0);
            }

            // NetworkID, Feeder and ChannelName are written without any check, whatever values the
            // channel holds.
            ChannelConfiguration networkIDParam = new ChannelConfiguration(StandardConfigurationEnum.NETWORK_ID, FENROBEXType.UINT4, channel.ID);
            configurations.AddParamWithValue<uint>(networkIDParam, channel.NetworkID);


            ChannelConfiguration feederConfigParam = new ChannelConfiguration(StandardConfigurationEnum.STD_FEEDER, FENROBEXType.UINT4, channel.ID);
            configurations.AddParamWithValue<uint>(feederConfigParam, channel.Feeder);

            ChannelConfiguration channelNameParam = new ChannelConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, channel.ID);
            configurations.AddParamWithValue<string>(channelNameParam, channel.ChannelName);

            // Topology is written only when the caller supplies one, so passing null leaves any
            // stored TOPOLOGY unchanged.
            if (topology.HasValue)
            {
                ChannelConfiguration topologyParam = new ChannelConfiguration(StandardConfigurationEnum.TOPOLOGY, FENROBEXType.UINT1, channel.ID);
                configurations.AddParamWithValue<byte>(topologyParam, (byte)topology.Value);
            }
        }

        /// <summary>
        /// Clears a virtual channel's configuration in one of three ways. With
        /// deleteFromConfigurations it removes the channel's parameters. Otherwise, with resetAll
        /// it writes a reset set of values: not an application, tag 0, a default name, a type
        /// derived from the tag and a REF_VALUE of 0. With neither flag it only rewrites the type
        /// and sets IS_APPLICATION to false. deleteFromConfigurations wins when both flags are
        /// true.
        /// </summary>
        internal static void FillDeleteVirtualChannelConfiguration(VirtualChannel channel, ConfigurationParameterAndValueContainer configurations, bool deleteFromConfigurations = false, bool resetAll = false)
        {
            if (deleteFromConfigurations)
            {
                // TAGS and STD_NAME are not in this list, so after removal the channel keeps its
                // tag and name entries.
                List<ConfigurationParameterBase> parametersToRemove = new List<ConfigurationParameterBase>();

                ChannelConfiguration channelTypeParam = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TYPE, FENROBEXType.UINT1, channel.ID);
                parametersToRemove.Add(channelTypeParam);

                ChannelConfiguration applicationParam = new ChannelConfiguration(StandardConfigurationEnum.IS_APPLICATION, FENROBEXType.BOOL, channel.ID);
                parametersToRemove.Add(applicationParam);

                ChannelConfiguration samplersParam = new ChannelConfiguration(StandardConfigurationEnum.SAMPLERS, FENROBEXType.UINT1, channel.ID);
                parametersToRemove.Add(samplersParam);

                ChannelConfiguration factor1Param = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_FACTOR_1, FENROBEXType.REAL4, channel.ID);
                ChannelConfiguration factor2Param = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_FACTOR_2, FENROBEXType.REAL4, channel.ID);
                ChannelConfiguration factor3Param = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_FACTOR_3, FENROBEXType.REAL4, channel.ID);
                ChannelConfiguration factor4Param = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_FACTOR_4, FENROBEXType.REAL4, channel.ID);

                parametersToRemove.Add(factor1Param);
                parametersToRemove.Add(factor2Param);
                parametersToRemove.Add(factor3Param);
                parametersToRemove.Add(factor4Param);

                ChannelConfiguration physicalChannel1Param = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_PHYSICAL_CHANNEL_ID_1, FENROBEXType.UINT4, channel.ID);
                ChannelConfiguration physicalChannel2Param = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_PHYSICAL_CHANNEL_ID_2, FENROBEXType.UINT4, channel.ID);
                ChannelConfiguration physicalChannel3Param = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_PHYSICAL_CHANNEL_ID_3, FENROBEXType.UINT4, channel.ID);
                ChannelConfiguration physicalChannel4Param = new ChannelConfiguration(StandardConfigurationEnum.VIRTUAL_PHYSICAL_CHANNEL_ID_4, FENROBEXType.UINT4, channel.ID);

                parametersToRemove.Add(physicalChannel1Param);
                parametersToRemove.Add(physicalChannel2Param);
                parametersToRemove.Add(physicalChannel3Param);
                parametersToRemove.Add(physicalChannel4Param);

                ChannelConfiguration refValueParam = new ChannelConfiguration(StandardConfigurationEnum.REF_VALUE, FENROBEXType.REAL8, channel.ID);
                parametersToRemove.Add(refValueParam);

                ChannelConfiguration networkIDParam = new ChannelConfiguration(StandardConfigurationEnum.NETWORK_ID, FENROBEXType.UINT4, channel.ID);
                parametersToRemove.Add(networkIDParam);
                ChannelConfiguration feederConfigParam = new ChannelConfiguration(StandardConfigurationEnum.STD_FEEDER, FENROBEXType.UINT4, channel.ID);
                parametersToRemove.Add(feederConfigParam);

                ChannelConfiguration topologyParam = new ChannelConfiguration(StandardConfigurationEnum.TOPOLOGY, FENROBEXType.UINT1, channel.ID);
                parametersToRemove.Add(topologyParam);

                // All collected parameters are removed in one RemoveRange call; the container
                // decides how it treats parameters it does not hold.
                configurations.RemoveRange(parametersToRemove);
            }
            else
            {
                // In both non-deleting branches IS_APPLICATION becomes false, the opposite of the
                // true written by FillVirtualChannelConfiguration.
                if (resetAll)
                {
                    ChannelConfiguration isApplicationConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.IS_APPLICATION, FENROBEXType.BOOL, channel.ID);
                    FENROBEXValue<bool> isApplicationValue = new FENROBEXValue<bool>(false, FENROBEXType.BOOL);
                    configurations.Add(isApplicationConfigurationParameter, isApplicationValue);

                    ChannelConfiguration typeConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.TAGS, FENROBEXType.UINT1, channel.ID);
                    configurations.Add(typeConfigurationParameter, new FENROBEXValue<byte>(0, FENROBEXType.UINT1));

                    ChannelConfiguration nameConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.UINT1, channel.ID);
                    // The default name is "Virtual " followed by the ID, for example "Virtual 7"
                    // for channel 7.
                    configurations.Add(nameConfigurationParameter, new FENROBEXValue<string>("Virtual " + channel.ID, FENROBEXType.STRING));

                    ChannelConfiguration typeValueConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TYPE, FENROBEXType.UINT1, channel.ID);

                    ChannelTypeEnum type;

                    // The type uses channel.Tag, the tag still on the view model, not the tag of 0
                    // written just above.
                    if (IsLogicalChannel(channel.Tag))
                    {
                        type = ChannelTypeEnum.V;
                    }
                    else
                    {
                        type = ChannelTypeEnum.A;
                    }

                    FENROBEXValue<byte> valueForType = new FENROBEXValue<byte>((byte)type, FENROBEXType.UINT1);
                    configurations.Add(typeValueConfigurationParameter, valueForType);

                    ChannelConfiguration refValueParam = new ChannelConfiguration(StandardConfigurationEnum.REF_VALUE, FENROBEXType.REAL8, channel.ID);
                    configurations.Add(refValueParam, new FENROBEXValue<double>(0, FENROBEXType.REAL8));
                }
                else
                {
                    // Without resetAll, only CHANNEL_TYPE and IS_APPLICATION are written; the tag,
                    // name, factors and physical IDs stay as stored.
                    ChannelConfiguration typeValueConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TYPE, FENROBEXType.UINT1, channel.ID);

                    ChannelTypeEnum type;

                    if (IsLogicalChannel(channel.Tag))
                    {
                        type = ChannelTypeEnum.V;
                    }
                    else
                    {
                        type = ChannelTypeEnum.A;
                    }

                    FENROBEXValue<byte> valueForType = new FENROBEXValue<byte>((byte)type, FENROBEXType.UINT1);
                    configurations.Add(typeValueConfigurationParameter, valueForType);

                    ChannelConfiguration isApplicationConfigurationParameter = new ChannelConfiguration(StandardConfigurationEnum.IS_APPLICATION, FENROBEXType.BOOL, channel.ID);
                    FENROBEXValue<bool> isApplicationValue = new FENROBEXValue<bool>(false, FENROBEXType.BOOL);
                    configurations.Add(isApplicationConfigurationParameter, isApplicationValue);
                }
            }
        }

        /// <summary>
        /// Builds an analog channel view model for id from its limits, alarm close and open values,
        /// units, name, decimal count and rounding type. The defaults for the limits depend on
        /// channelType, and the close and open values fall back to the resolved limits, so the
        /// limits must be read first.
        /// </summary>
        internal static AnalogChannelViewModel CreateAnalogChannel(bool isEditable, uint id, 
            ConfigurationParameterAndValueContainer configurations, 
            ChannelTypeEnum channelType)
        {
            float analogLowerLimit = float.NaN;
            float analogLowerOrCloseLimit = float.NaN;
            float analogUpperOrOpenLimit = float.NaN;
            float analogUpperLimit = float.NaN;
            string analogName = string.Empty;
            string analogUnit = string.Empty;

            // Get the lower limit value from the configurations
            ChannelConfiguration channelConfiguration = new ChannelConfiguration(
                StandardConfigurationMapping.Instance
                        .GetParameterBase(StandardConfigurationEnum.LOWEST_VALUE) as StandardConfiguration,
                        id);

            // For example, a CURRENT_CR_OPEN channel with no LOWEST_VALUE gets 0.004, while any
            // type other than the two current types gets -3.0.
            if (!configurations.TryGetConfigurationValue(channelConfiguration, out analogLowerLimit))
            {
                // if not present use the default
                analogLowerLimit = (channelType == ChannelTypeEnum.CURRENT_CR_OPEN) || (channelType == ChannelTypeEnum.CURRENT_CF_CLOSE) ?
                    ANALOG_CURRENT_LOWEST_VALUE : ANALOG_VOLTAGE_LOWEST_VALUE;
            }

            // Get the upper limit value from the configurations
            channelConfiguration = new ChannelConfiguration(
                StandardConfigurationMapping.Instance
                        .GetParameterBase(StandardConfigurationEnum.HIGHEST_VALUE) as StandardConfiguration,
                        id);

            if (!configurations.TryGetConfigurationValue(channelConfiguration, out analogUpperLimit))
            {
                // if not present use the default
                analogUpperLimit = (channelType == ChannelTypeEnum.CURRENT_CR_OPEN) || (channelType == ChannelTypeEnum.CURRENT_CF_CLOSE) ?
                    ANALOG_CURRENT_HIGHEST_VALUE : ANALOG_VOLTAGE_HIGHEST_VALUE;
            }

            // Get the close or lower limit value from the configurations
            channelConfiguration = new ChannelConfiguration(
                StandardConfigurationMapping.Instance
                        .GetParameterBase(StandardConfigurationEnum.ALRAM_CLOSE_VALUE) as StandardConfiguration,
                        id);

            // Because the lower limit is already resolved, a channel with no stored limits and no
            // close value ends up with a close value equal to the type default. For example, a
            // voltage channel gets -3.0 for both.
            if (!configurations.TryGetConfigurationValue(channelConfiguration, out analogLowerOrCloseLimit))
            {
                // if not present use the analogLower or default
                analogLowerOrCloseLimit = analogLowerLimit;
            }

            // Get the open or upper limit value from the configurations
            channelConfiguration = new ChannelConfiguration(
                StandardConfigurationMapping.Instance
                        .GetParameterBase(StandardConfigurationEnum.ALARM_OPEN_VALUE) as StandardConfiguration,
                        id);

            // The same fallback for the open value: a voltage channel with nothing stored gets 3.0
            // for both the upper limit and the open value.
            if (!configurations.TryGetConfigurationValue(channelConfiguration, out analogUpperOrOpenLimit))
            {
                // if not present use the analogUpper or default
                analogUpperOrOpenLimit = analogUpperLimit;
            }

            // Get the units from the configurations
            channelConfiguration = new ChannelConfiguration(
                StandardConfigurationMapping.Instance
                        .GetParameterBase(StandardConfigurationEnum.UNITS) as StandardConfiguration,
                        id);

            // The lookup results for units and name are not checked, so the view model gets
            // whatever the container's TryGetConfigurationValue leaves in these variables.
            configurations.TryGetConfigurationValue(channelConfiguration, out analogUnit);

            // Get the name from the configurations
            channelConfiguration = new ChannelConfiguration(
                StandardConfigurationMapping.Instance
                        .GetParameterBase(StandardConfigurationEnum.STD_NAME) as StandardConfiguration,
                        id);

            configurations.TryGetConfigurationValue(channelConfiguration, out analogName);

            // Get the number of decimal position 
            uint numberOfDecimalPositions = 0;
            // The decimal count and the rounding type, read next, are optional parameters like the
            // units and name.
            channelConfiguration = new ChannelConfiguration(
                StandardConfigurationMapping.Instance
                        .GetParameterBase(StandardConfigurationEnum.NUMBER_DECIMALS_DISPLAY) as StandardConfiguration,
                        id);
            configurations.TryGetConfigurationValue(channelConfiguration, out numberOfDecimalPositions);

            // Get the rounding method
            byte roundType = 0;
            channelConfiguration = new ChannelConfiguration(
                StandardConfigurationMapping.Instance
                        .GetParameterBase(StandardConfigurationEnum.ROUND_TYPE) as StandardConfiguration,
                        id);
            // The rounding type is read as a byte and cast to AnalogRoundTypeEnum when the view
            // model is built, without a range check.
            configurations.TryGetConfigurationValue(channelConfiguration, out roundType);

            // The limits are passed in the order lower, upper, close, open, which differs from the
            // order they are read in above.
            return new AnalogChannelViewModel(analogName, id, channelType, 
                analogLowerLimit, analogUpperLimit, analogLowerOrCloseLimit, analogUpperOrOpenLimit, 
                analogUnit, numberOfDecimalPositions, (AnalogRoundTypeEnum)roundType, isEditable);
        }

        #region Validation for input

        /// <summary>
        /// Returns null when the text is acceptable, or else a translated error message. Empty or
        /// null text, unparsable text and zero are always rejected, and negatives are rejected only
        /// when negativesAllowed is false. For example, "-2" passes by default but fails with
        /// negativesAllowed false, "0" always fails, and "abc" fails as non-numeric.
        /// </summary>
        public static string ValidateNumericValue(double? value, string stringRepresentation, bool negativesAllowed = true)
        {
            // The check runs on the text, not on the parsed value, so an empty field is caught
            // before parsing.
            if (String.IsNullOrEmpty(stringRepresentation))
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
            }

            double doubleValue;

            // Double.TryParse without a format provider uses the current culture, so which decimal
            // separator is accepted depends on the user's settings.
            if (Double.TryParse(stringRepresentation, out doubleValue))
            {
                // Zero is rejected before the sign check, so with negatives allowed every non-zero
                // number passes.
                if (doubleValue == 0)
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                }

                // A negative number that is not allowed gets the same "greater than 0" message as
                // zero.
                if (!negativesAllowed && doubleValue < 0)
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                }

                return null;
            }
            else
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
            }
        }

        /// <summary>
        /// Same flow as ValidateNumericValue, except that negatives always pass and zero gets a
        /// "different from 0" message. A factor of 0 would not survive a round trip through
        /// FillVirtualChannelConfiguration and CreateVirtualChannel, because the reader treats a
        /// stored factor of 0 as unset.
        /// </summary>
        public static string ValidateFactorNumericValue(double? value, string stringRepresentation)
        {
            if (String.IsNullOrEmpty(stringRepresentation))
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
            }

            double doubleValue;

            if (Double.TryParse(stringRepresentation, out doubleValue))
            {
                // For example, "-1.5" and "2" pass, while "0" and "0.0" both parse to zero and are
                // rejected.
                if (doubleValue == 0)
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeDifferentThanZero", "Value should be different from 0");
                }

                return null;
            }
            else
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
            }
        }

        #endregion
    }
}
