/*
 * Keeps the component configuration cache in step with incoming configuration values, removes or
 * promotes matching power-quality events held in an EventsContainer, and rewrites measurement
 * parameter names into per-phase network/feeder forms. UpdateNeededConfigurationInCache sorts
 * incoming values by parameter kind. It writes plain ones to _configurationCache through
 * InsertConfigurationToCahce and hands the rest to GetLastConfigurationAndTime as one batch. The
 * two event helpers match events on start time, class, configuration ID, user tag, aggregation
 * flag, phases, and up to three feeders, three networks and four channels, where a zero ID matches
 * anything. GetNetworkFeederParameter works from the configuration in force at a given time and
 * GetMostUpdateNetworkFeederParameter from the latest configuration; both fill a caller-owned
 * (channel, feeder) dictionary and both use CheckIfTopologyFitTagConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Data.Events.Utility;
using FENROBEX.Data.Common.Values;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.CommonTask;
using FENROBEX.Data.Events;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Measurements;
using TelroLor;


namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        #region - Protected Methods -

        /// <summary>
        /// Channel configurations other than CHANNEL_TYPE and MeasurementSource, and every
        /// network/feeder configuration, are not written to the cache here; they only raise the
        /// matching out flag. Channel configurations of those two kinds are neither cached nor
        /// flagged. All other parameters go through InsertConfigurationToCahce.
        /// GetLastConfigurationAndTime is called once after the loop, even when its list is empty.
        /// Both flags stay false when the container has no entries.
        /// </summary>
        protected void UpdateNeededConfigurationInCache(long timeStamp, ConfigurationParameterAndValueContainer needToUpdateCacheWithConf, ConfigurationParameterAndValueContainer confsNotInDB,
                                                        out bool isChannelConfigInserted, out bool isNetworkFeederConfigInserted)
        {
            isChannelConfigInserted = false;
            isNetworkFeederConfigInserted = false;

            // Collects parameters that have no cache entry and are not listed in confsNotInDB, so
            // they can be looked up together after the loop.
            List<ConfigurationParameterBase> regularConfToUpdateCacheList = new List<ConfigurationParameterBase>();

            foreach (ConfigurationParameterAndValue paramAndValue in needToUpdateCacheWithConf)
            {
                // Both casts use as, so each yields null for other parameter types; a parameter
                // that is neither type falls to the last branch.
                ChannelConfiguration channelConfiguration = paramAndValue.ConfigurationParameter as ChannelConfiguration;
                NetworkFeederConfiguration networkFeederConfiguration = paramAndValue.ConfigurationParameter as NetworkFeederConfiguration;

                if (channelConfiguration != null)
                {
                    if ((channelConfiguration.ParameterEnum != StandardConfigurationEnum.CHANNEL_TYPE) && (channelConfiguration.ParameterEnum != StandardConfigurationEnum.MeasurementSource))
                    {
                        isChannelConfigInserted = true;
                    }
                }
                else if (networkFeederConfiguration != null)
                {
                    isNetworkFeederConfigInserted = true;
                }
                else
                {
                    InsertConfigurationToCahce(timeStamp, paramAndValue, confsNotInDB, ref regularConfToUpdateCacheList);
                }
            }
            GetLastConfigurationAndTime(regularConfToUpdateCacheList);
        }

        /// <summary>
        /// Decides per parameter whether the cache entry is replaced by the incoming value stamped
        /// with timeStamp. With no cache entry, the value is written only if confsNotInDB lists the
        /// parameter; otherwise the parameter is queued for the batch lookup. A cached null value
        /// is always overwritten. A cached value is overwritten when its time is not later than
        /// timeStamp and it differs. For example, with cached value 5 at time 100, an incoming 7 at
        /// time 120 is written, while an incoming 7 at time 90, or an incoming 5 at time 120,
        /// leaves the cache unchanged.
        /// </summary>
        private void InsertConfigurationToCahce(long timeStamp, ConfigurationParameterAndValue paramAndValue, ConfigurationParameterAndValueContainer confsNotInDB, ref List<ConfigurationParameterBase> regularConfToUpdateCacheList)
        {
            BaseValue dbValue;
            long dbValueTime;
            if (!_configurationCache.TryGetConfiguration(paramAndValue.ConfigurationParameter, out dbValue, out dbValueTime))
            {
                if (confsNotInDB.Contains(paramAndValue.ConfigurationParameter))
                {
                    _configurationCache.SetConfiguration(paramAndValue.ConfigurationParameter, paramAndValue.ConfigurationValue, timeStamp);
                }
                else
                {
                    regularConfToUpdateCacheList.Add(paramAndValue.ConfigurationParameter);
                }
            }
            else if (dbValue == null)
            {
                _configurationCache.SetConfiguration(paramAndValue.ConfigurationParameter, paramAndValue.ConfigurationValue, timeStamp);
            }
            else if ((dbValueTime <= timeStamp) && (!dbValue.Equals(paramAndValue.ConfigurationValue)))
            {
                _configurationCache.SetConfiguration(paramAndValue.ConfigurationParameter, paramAndValue.ConfigurationValue, timeStamp);
            }
        }

        /// <summary>
        /// The function searches for existing event. via merging criteria and removes it from the list and the container. 
        /// </summary>
        protected bool RemoveEqualEventsFromCollection(List<PQEvent> pqEventList, uint classType, bool isAgg, int configurationID, byte userTag, long duration, long startTimeTicks, long endTimeTicks, uint feederA, uint feederB, uint feederC, uint networkA,
                                                       uint networkB, uint networkC, short voltagePhases, short currentPhases, int channelA, int channelB, int channelC, int channelD, ref EventsContainer eventsContainer)
        {
            // Only the first match is removed; i keeps its value after the break, so the list
            // removal below uses the matched index.
            bool isRemovedFromCachedEvents = false;

            PQEvent rmEvent = null;
            int i;

            for (i = 0; i < pqEventList.Count; i++)
            {
                rmEvent = pqEventList[i];

                // Start and end ticks, class, duration, configuration ID, user tag and aggregation
                // flag must be equal. A feeder, network or channel argument of zero is a wildcard;
                // a nonzero one must be contained in the event's collection. Phase masks are
                // compared only when the event has phases set, so an event with null VoltagePhases
                // or CurrentPhases matches any mask given.
                if (rmEvent.StartTime.TicksTelroLor == startTimeTicks && rmEvent.EndTime.TicksTelroLor == endTimeTicks && (uint)rmEvent.Class == classType
                    && rmEvent.Duration.TicksTelroLor == duration && rmEvent.ConfigurationID == configurationID && rmEvent.UserTag == userTag && rmEvent.IsAggregated == isAgg
                    && (feederA == 0 || rmEvent.Feeders.Contains(feederA)) && (feederB == 0 || rmEvent.Feeders.Contains(feederB))
                    && (feederC == 0 || rmEvent.Feeders.Contains(feederC)) && (rmEvent.VoltagePhases == null || rmEvent.VoltagePhases.BytePhases == voltagePhases)
                    && (rmEvent.CurrentPhases == null || rmEvent.CurrentPhases.BytePhases == currentPhases)
                    && (networkA == 0 || rmEvent.Networks.Contains(networkA)) && (networkB == 0 || rmEvent.Networks.Contains(networkB))
                    && (networkC == 0 || rmEvent.Networks.Contains(networkC)) && (channelA == 0 || rmEvent.Channels.Contains(channelA))
                    && (channelB == 0 || rmEvent.Channels.Contains(channelB)) && (channelC == 0 || rmEvent.Channels.Contains(channelC))
                    && (channelD == 0 || rmEvent.Channels.Contains(channelD)))
                {
                    isRemovedFromCachedEvents = true;
                    break;
                }
            }

            //remove if true.
            if (isRemovedFromCachedEvents)
            {
                // The event leaves both the container and the list. With no match nothing changes
                // and the method returns false.
                eventsContainer.RemoveEvent(rmEvent);
                pqEventList.RemoveAt(i);
            }

            return isRemovedFromCachedEvents;
        }

        /// <summary>
        /// The function updates the existing start event with the new systemIndex.
        /// </summary>
        protected static void AddStartEventMatchingFullEvent(EventsContainer eventsContainer, List<PQEvent> pqEventsToUpdate, long systemIndex, uint classType, int configurationID, byte userTag,
                                                             long startTimeTicks, uint feederA, uint feederB, uint feederC, uint networkA, uint networkB, uint networkC,
                                                             int channelA, int channelB, int channelC, int channelD, short voltagePhases, short currentPhases, bool isAggregated)
        {
            // Unlike RemoveEqualEventsFromCollection, this match ignores duration and does not
            // require an equal end time; only startTimeTicks is given.
            PQEvent startEvent = FindEqualToStartEvent(classType, isAggregated, configurationID, userTag, startTimeTicks, feederA,
                                                    feederB, feederC, networkA, networkB, networkC, voltagePhases, currentPhases,
                                                    channelA, channelB, channelC, channelD, ref eventsContainer);

            // A found event leaves the container, takes the given systemIndex and is queued in
            // pqEventsToUpdate. With no match, both collections are untouched.
            if (startEvent != null)
            {
                eventsContainer.RemoveEvent(startEvent);
                startEvent.SystemIndex = systemIndex;
                pqEventsToUpdate.Add(startEvent);
            }
        }

        /// <summary>
        /// Scans the container in its enumeration order and returns the first event that meets the
        /// criteria, or null if none does.
        /// </summary>
        private static PQEvent FindEqualToStartEvent(uint classType, bool isAgg, int configurationID, byte userTag, long startTimeTicks, uint feederA, uint feederB, uint feederC, uint networkA,
                                                       uint networkB, uint networkC, short voltagePhases, short currentPhases, int channelA, int channelB, int channelC, int channelD,
                                                       ref EventsContainer eventsContainer)
        {
            foreach (EventBase eventBase in eventsContainer)
            {
                // The start-time, end-time and class tests run on EventBase before the cast. The
                // longer PQEvent test is reached only for events with the same start ticks, an end
                // time different from EventsDataUtility.StartEventEndTime(), and the requested
                // class.
                if (eventBase.StartTime.TicksTelroLor == startTimeTicks && eventBase.EndTime != EventsDataUtility.StartEventEndTime() && (uint)eventBase.Class == classType)
                {
                    PQEvent pqe = eventBase as PQEvent;

                    // Same wildcard rules as in RemoveEqualEventsFromCollection: zero IDs match
                    // anything, and null phase sets match any mask.
                    if (pqe.ConfigurationID == configurationID && pqe.UserTag == userTag && pqe.IsAggregated == isAgg
                        && (feederA == 0 || pqe.Feeders.Contains(feederA)) && (feederB == 0 || pqe.Feeders.Contains(feederB))
                        && (feederC == 0 || pqe.Feeders.Contains(feederC)) && (pqe.VoltagePhases == null || pqe.VoltagePhases.BytePhases == voltagePhases)
                        && (pqe.CurrentPhases == null || pqe.CurrentPhases.BytePhases == currentPhases)
                        && (networkA == 0 || pqe.Networks.Contains(networkA)) && (networkB == 0 || pqe.Networks.Contains(networkB))
                        && (networkC == 0 || pqe.Networks.Contains(networkC)) && (channelA == 0 || pqe.Channels.Contains(channelA))
                        && (channelB == 0 || pqe.Channels.Contains(channelB)) && (channelC == 0 || pqe.Channels.Contains(channelC))
                        && (channelD == 0 || pqe.Channels.Contains(channelD)))
                    {

                        return pqe;

                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the channel number that follows the first "_CH_" in a parameter name. For
        /// "V_RMS_CH_3" the marker is at index 5, so the text from index 9 to the end, "3", is
        /// parsed and channel becomes 3.
        /// </summary>
        protected bool TryGetChannelFromParameterName(string paramName, out int channel)
        {
            channel = -1;
            const string CHANNEL_STRING = "_CH_";
            int index = paramName.IndexOf(CHANNEL_STRING);
            // A name without the marker returns false with channel still at -1.
            if (index == -1)
            {
                return false;
            }

            // The offset 4 is the length of "_CH_". Everything after the marker must be a number.
            // For a name like "X_CH_3_Y" the parse fails, the method returns false, and
            // int.TryParse leaves channel at 0, not -1.
            if (int.TryParse(paramName.Substring(index + 4, paramName.Length - index - 4), out channel))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the phase- and feeder-qualified name of a measurement parameter for one channel,
        /// using the configuration in force at timeStamp. Returns false when the channel type is
        /// unknown or does not fit supportedChannelType. Returns true with netFeedParam empty when
        /// there is no usable tag, the tag does not fit the topology, or the phase does not suit
        /// the group. Returns true with netFeedParam set otherwise. Frequency parameters take a
        /// separate path that fills frequencyParams instead.
        /// </summary>
        protected bool GetNetworkFeederParameter(string param, uint channel, SupportChannelTypeEnum supportedChannelType,
                                                 long timeStamp, uint feederID, uint networkID, TopologyEnum topology, ref Dictionary<Tuple<uint, uint>, Tuple<TagConfigEnum, string>> channelConfig,
                                                 out string netFeedParam, out bool isFrequencyParameters, out IEnumerable<string> frequencyParams)
        {
            netFeedParam = string.Empty;
            frequencyParams = null;

            ComponentConfigurationCache _fenrobexLocalComponentConfigurationCache = _configurationCache as ComponentConfigurationCache;

            Group eGroup;
            // The second '_'-separated token of param names the group, so param must contain at
            // least one underscore or the indexing throws. If the token is not a Group name,
            // TryParse leaves eGroup at its default value and the method goes on with it.
            Enum.TryParse<Group>(param.Split('_')[1], out eGroup);
            Tuple<TagConfigEnum, string> tagFeeder;
            BaseValue val;
            ChannelTypeEnum channelType;
            Tuple<uint, uint> channelFeederTuple;
            PhaseMeasurementEnum phase;
            isFrequencyParameters = false;

            // Frequency templates are expanded only when supportedChannelType is All. Each
            // uChannel channel at timeStamp gets one copy with every '#' replaced by its number,
            // and one more copy replaces "CH_#" with "UFREQUENCY_SRC_1". With template
            // "P_FREQUENCY_CH_#" and channels 1 and 2, the list is "P_FREQUENCY_CH_1",
            // "P_FREQUENCY_CH_2", "P_FREQUENCY_UFREQUENCY_SRC_1".
            if (eGroup == Group.FREQUENCY && supportedChannelType == SupportChannelTypeEnum.All)
            {
                isFrequencyParameters = true;
                frequencyParams = new List<string>();
                foreach (var chan in _fenrobexLocalComponentConfigurationCache.GetChannelByType(ChannelTypeEnum.uChannel, timeStamp))
                {
                    var pqQualityChanneParam = param.Replace("#", chan.ToString());
                    (frequencyParams as List<string>).Add(pqQualityChanneParam);
                }

                var voltageQualityChanneParam = param.Replace("CH_#", "UFREQUENCY_SRC_1");
                (frequencyParams as List<string>).Add(voltageQualityChanneParam);

                return true;
            }

            // The channel type is read from the cache at timeStamp as a byte value. A channel with
            // no type entry is rejected before any tag lookup.
            if (_fenrobexLocalComponentConfigurationCache.TryGetChannelType(channel, timeStamp, out val))
            {
                channelType = (ChannelTypeEnum)((val as FENROBEXValue<byte>).Value);

                if (!CheckChannelTypeToSupportParameter(supportedChannelType, channelType))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // channelConfig remembers the tag and feeder label per (channel, feederID) pair across
            // calls. An entry is added only when the channel belongs to the feeder or network, so
            // unmatched pairs are looked up again on every call.
            channelFeederTuple = new Tuple<uint, uint>(channel, feederID);

            if (!channelConfig.TryGetValue(channelFeederTuple, out tagFeeder))
            {
                var meterType = _fenrobexLocalComponentConfigurationCache.GetChannelConfigurationByTime<byte>(channel, StandardConfigurationEnum.MeterType, timeStamp);
                TagConfigEnum tag = (TagConfigEnum)_fenrobexLocalComponentConfigurationCache.GetChannelConfigurationByTime<byte>(channel, StandardConfigurationEnum.InstrumentTransformerTag, timeStamp);
                string feeder = string.Empty;
                // A current-type tag ties the channel to feederID through FeederForChannel; any
                // other tag ties it to networkID through NetworkForChannel. In both branches the
                // label is built from feederID, for example "FEEDER_7" for feederID 7.
                if (TagPhaseUtils.IsTagOfCurrentType(tag))
                {
                    if (_fenrobexLocalComponentConfigurationCache.GetChannelConfigurationByTime<uint>(channel, StandardConfigurationEnum.FeederForChannel, timeStamp) == feederID)
                    {
                        feeder = "FEEDER_" + feederID.ToString();
                    }
                }
                else
                {
                    if (_fenrobexLocalComponentConfigurationCache.GetChannelConfigurationByTime<uint>(channel, StandardConfigurationEnum.NetworkForChannel, timeStamp) == networkID)
                    {
                        feeder = "FEEDER_" + feederID.ToString();
                    }
                }

                if (!string.IsNullOrEmpty(feeder))
                {
                    tagFeeder = new Tuple<TagConfigEnum, string>(tag, feeder);
                    channelConfig.Add(channelFeederTuple, tagFeeder);
                }
                else
                {
                    tagFeeder = null;
                }
            }

            // Current channels need CurrentChannels or VoltageAndCurrentChannels; every other
            // channel type needs NoSupport or VoltageAndCurrentChannels. Any other value,
            // including All for a non-frequency group, returns false here.
            if (channelType == ChannelTypeEnum.iChannel)
            {
                if (!((supportedChannelType == SupportChannelTypeEnum.CurrentChannels) || (supportedChannelType == SupportChannelTypeEnum.VoltageAndCurrentChannels)))
                {
                    return false;
                }
            }
            else
            {
                switch (supportedChannelType)
                {
                    case SupportChannelTypeEnum.NoSupport:
                    case SupportChannelTypeEnum.VoltageAndCurrentChannels:
                        break;
                    default:
                        return false;
                }
            }

            // These early returns give the caller true with an empty netFeedParam. This covers a
            // channel outside the feeder or network, a NoConfig tag, or a tag that does not fit
            // the topology.
            if (tagFeeder == null || tagFeeder.Item1 == TagConfigEnum.NoConfig)
            {
                return true;
            }

            if (tagFeeder != null)
            {
                if (!CheckIfTopologyFitTagConfiguration(tagFeeder.Item1, topology))
                {
                    return true;
                }
            }

            // tagFeeder is non-null here because the null case has already returned.
            phase = TagPhaseUtils.ConvertTagToPhase(tagFeeder.Item1);

            // Feeder RMS, THD and harmonics groups reject the N and G phases with false. Every
            // other case that leaves the name empty returns true.
            if ((eGroup == Group.FEDERS_RMS) || (eGroup == Group.FEEDERS_THD) || (eGroup == Group.FEEDERS_HARMONICS))
            {
                if ((phase == PhaseMeasurementEnum.N) || (phase == PhaseMeasurementEnum.G))
                {
                    return false;
                }
            }


            // The new name keeps param up to two characters before its last underscore, then
            // appends the phase, '_' and the feeder label. For "P_GRP_CH_5" the last underscore is
            // at index 8, so the kept prefix is "P_GRP_", followed by the phase name, '_' and a
            // label such as "FEEDER_2". A param whose last underscore is before index 2 makes
            // Substring throw.
            if (MeasurementParameterFactory.CheckPhaseWithGroup(phase, eGroup))
            {
                int index = param.LastIndexOf("_");
                string subName1 = param.Substring(0, index - 2);
                netFeedParam = subName1 + phase.ToString() + '_' + tagFeeder.Item2;
            }

            return true;
        }

        /// <summary>
        /// The function extra tags with "the last updated" algorithm leading support for fetching the network/feeader for parameters
        /// </summary>
        protected bool GetMostUpdateNetworkFeederParameter(string param, uint channel, SupportChannelTypeEnum supportChannelType, uint feederID, uint networkID, TopologyEnum topology, ref Dictionary<Tuple<uint, uint>, Tuple<TagConfigEnum, string>> channelConfig,
                                                            out string netFeedParam, out bool isFrequencyParameters, out IEnumerable<string> frequencyParams)
        {
            // Follows GetNetworkFeederParameter but reads each channel's latest configuration
            // rather than the one in force at a given time. The frequency path runs for any
            // supportChannelType and uses only the single latest uChannel channel. A missing tag
            // or a topology mismatch returns false instead of true. The current/voltage support
            // check follows the tag type rather than the channel type. The phase text is the tag
            // name with "U" in front.
            netFeedParam = string.Empty;

            ComponentConfigurationCache _fenrobexLocalComponentConfigurationCache = _configurationCache as ComponentConfigurationCache;

            Group eGroup;

            Enum.TryParse<Group>(param.Split('_')[1], out eGroup);
            isFrequencyParameters = false;
            frequencyParams = null;

            if (eGroup == Group.FREQUENCY)
            {
                isFrequencyParameters = true;
                frequencyParams = new List<string>();
                uint freqchannel;
                // If no uChannel channel is found, the method still returns true, with an empty
                // frequencyParams list.
                if (_fenrobexLocalComponentConfigurationCache.TryGetMostUpdateChannelByType(ChannelTypeEnum.uChannel, out freqchannel))
                {
                    var pqQualityChanneParam = param.Replace("#", freqchannel.ToString());
                    var voltageQualityChanneParam = param.Replace("CH_#", "UFREQUENCY_SRC_1");
                    (frequencyParams as List<string>).Add(pqQualityChanneParam);
                    (frequencyParams as List<string>).Add(voltageQualityChanneParam);
                }

                return true;
            }

            Tuple<TagConfigEnum, string> tagFeeder;
            BaseValue val;

            // The channel type is read at the current UTC time, while the tag and channel links
            // below come from the latest configuration.
            if (_fenrobexLocalComponentConfigurationCache.TryGetChannelType(channel, PQZDateTime.UtcNowTelroLor.TicksTelroLor, out val))
            {
                ChannelTypeEnum eType = (ChannelTypeEnum)((val as FENROBEXValue<byte>).Value);

                if (!CheckChannelTypeToSupportParameter(supportChannelType, eType))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            Tuple<uint, uint> channelFeederTuple = new Tuple<uint, uint>(channel, feederID);
            // Entries are keyed and added under the same rule as in GetNetworkFeederParameter, but
            // from the latest configuration. A dictionary passed to both methods holds entries
            // from both sources.
            if (!channelConfig.TryGetValue(channelFeederTuple, out tagFeeder))
            {
                TagConfigEnum tag = (TagConfigEnum)_fenrobexLocalComponentConfigurationCache.GetChannelMostUpdateConfiguration<byte>(channel, StandardConfigurationEnum.InstrumentTransformerTag);
                string feeder = string.Empty;
                if (TagPhaseUtils.IsTagOfCurrentType(tag))
                {
                    if (_fenrobexLocalComponentConfigurationCache.GetChannelMostUpdateConfiguration<uint>(channel, StandardConfigurationEnum.FeederForChannel) == feederID)
                    {
                        feeder = "FEEDER_" + feederID.ToString();
                    }
                }
                else
                {
                    if (_fenrobexLocalComponentConfigurationCache.GetChannelMostUpdateConfiguration<uint>(channel, StandardConfigurationEnum.NetworkForChannel) == networkID)
                    {
                        feeder = "FEEDER_" + feederID.ToString();
                    }
                }

                if (!string.IsNullOrEmpty(feeder))
                {
                    tagFeeder = new Tuple<TagConfigEnum, string>(tag, feeder);
                    channelConfig.Add(channelFeederTuple, tagFeeder);
                }
                else
                {
                    tagFeeder = null;
                }
            }

            if (tagFeeder == null)
            {
                return false;
            }

            if (!CheckIfTopologyFitTagConfiguration(tagFeeder.Item1, topology))
            {
                return false;
            }

            // Current-type tags require CurrentChannels or VoltageAndCurrentChannels; any other
            // tag requires NoSupport or VoltageAndCurrentChannels.
            if (TagPhaseUtils.IsTagOfCurrentType(tagFeeder.Item1))
            {
                if (!((supportChannelType == SupportChannelTypeEnum.CurrentChannels) || (supportChannelType == SupportChannelTypeEnum.VoltageAndCurrentChannels)))
                {
                    return false;
                }
            }
            else
            {
                switch (supportChannelType)
                {
                    case SupportChannelTypeEnum.NoSupport:
                    case SupportChannelTypeEnum.VoltageAndCurrentChannels:
                        break;
                    default:
                        return false;
                }
            }

            //no phase to add to the parameter
            if (tagFeeder == null || tagFeeder.Item1 == TagConfigEnum.NoConfig)
            {
                return true;
            }

            // The tag name with "U" in front must match a PhaseMeasurementEnum member name,
            // case-sensitively. For tag Ib the text "UIb" is tried; if no such member exists,
            // netFeedParam stays empty and the method still returns true.
            string ph = "U" + tagFeeder.Item1.ToString();
            PhaseMeasurementEnum phase;

            if (Enum.TryParse<PhaseMeasurementEnum>(ph, out phase))
            {
                if (MeasurementParameterFactory.CheckPhaseWithGroup(phase, eGroup))
                {
                    // Same prefix rule as in GetNetworkFeederParameter, but the inserted phase
                    // text is ph. The result is the prefix, then "UIb" for tag Ib, then '_' and
                    // the feeder label.
                    int index = param.LastIndexOf("_");
                    string subName1 = param.Substring(0, index - 2);
                    netFeedParam = subName1 + ph + '_' + tagFeeder.Item2;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets whether the tag configuration fits the given topology.
        /// </summary>
        protected bool CheckIfTopologyFitTagConfiguration(TagConfigEnum tag, TopologyEnum topology)
        {
            // Each case lists the topologies in which the tag cannot occur and returns false for
            // them; any other topology gives true. Ib, IL4 through IL10, and any tag without a
            // case fit every topology. For example, Uc with Three_Wire_Delta gives false, while Uc
            // with _3LNOr4LLN gives true.
            switch (tag)
            {
                case TagConfigEnum.Ua:
                    {
                        if (topology == TopologyEnum.IT || topology == TopologyEnum.Three_Wire_Delta)
                        {
                            return false;
                        }
                    }
                    break;
                case TagConfigEnum.Uab:
                    {
                        switch (topology)
                        {
                            case TopologyEnum.SinglePhase:
                            case TopologyEnum._3LNOr4LLN:
                            case TopologyEnum.Ito_Or_3LL:
                                {
                                    return false;
                                }
                        }
                    }
                    break;
                case TagConfigEnum.Ub:
                    {
                        switch (topology)
                        {
                            case TopologyEnum.SinglePhase:
                            case TopologyEnum.IT:
                            case TopologyEnum.Three_Wire_Delta:
                                {
                                    return false;
                                }
                        }
                    }
                    break;
                case TagConfigEnum.Ubc:
                    {
                        switch (topology)
                        {
                            case TopologyEnum.SinglePhase:
                            case TopologyEnum._3LNOr4LLN:
                            case TopologyEnum.Ito_Or_3LL:
                                {
                                    return false;
                                }
                        }
                    }
                    break;
                case TagConfigEnum.Uc:
                    {
                        switch (topology)
                        {
                            case TopologyEnum.SinglePhase:
                            case TopologyEnum.IT:
                            case TopologyEnum.Three_Wire_Delta:
                            case TopologyEnum.Ito_Or_3LL:
                                {
                                    return false;
                                }
                        }
                    }
                    break;
                case TagConfigEnum.Uca:
                    {
                        switch (topology)
                        {
                            case TopologyEnum.SinglePhase:
                            case TopologyEnum.Three_Wire_Delta:
                            case TopologyEnum.Ito_Or_3LL:
                            case TopologyEnum._3LNOr4LLN:
                                {
                                    return false;
                                }
                        }
                    }
                    break;
                case TagConfigEnum.UNREF:
                    {
                        if (topology == TopologyEnum.Three_Wire_Delta || topology == TopologyEnum.IT)
                        {
                            return false;
                        }
                    }
                    break;
                case TagConfigEnum.IG:
                    {
                        if (topology == TopologyEnum.SinglePhase)
                        {
                            return false;
                        }
                    }
                    break;
                case TagConfigEnum.I_ND:
                    {
                        switch (topology)
                        {
                            case TopologyEnum.SinglePhase:
                            case TopologyEnum.Three_Wire_Delta:
                            case TopologyEnum.Ito_Or_3LL:
                                {
                                    return false;
                                }
                        }
                    }
                    break;
                case TagConfigEnum.Ia:
                    {
                        switch (topology)
                        {
                            case TopologyEnum.SinglePhase:
                            case TopologyEnum.Three_Wire_Delta:
                            case TopologyEnum.Ito_Or_3LL:
                                {
                                    return false;
                                }
                        }
                    }
                    break;
                case TagConfigEnum.Ib:
                    return true;
                case TagConfigEnum.Ic:
                    {
                        if (topology == TopologyEnum.SinglePhase)
                        {
                            return false;
                        }
                    }
                    break;
                case TagConfigEnum.IN:
                    {
                        switch (topology)
                        {
                            case TopologyEnum.SinglePhase:
                            case TopologyEnum.Three_Wire_Delta:
                            case TopologyEnum.Ito_Or_3LL:
                                {
                                    return false;
                                }
                        }
                    }
                    break;
                case TagConfigEnum.II:
                    {
                        if (topology == TopologyEnum.Three_Wire_Delta || topology == TopologyEnum.IT)
                        {
                            return false;
                        }
                    }
                    break;
                case TagConfigEnum.IL4:
                case TagConfigEnum.IL5:
                case TagConfigEnum.IL6:
                case TagConfigEnum.IL7:
                case TagConfigEnum.IL8:
                case TagConfigEnum.IL9:
                case TagConfigEnum.IL10:
                    break;
                // UAB rejects the same topologies as Uab and UCA the same as Uca, while UBC also
                // rejects Three_Wire_Delta, which Ubc accepts.
                case TagConfigEnum.UAB:
                    {
                        switch (topology)
                        {
                            case TopologyEnum.SinglePhase:
                            case TopologyEnum._3LNOr4LLN:
                            case TopologyEnum.Ito_Or_3LL:
                                {
                                    return false;
                                }
                        }
                    }
                    break;
                case TagConfigEnum.UBC:
                    {
                        switch (topology)
                        {
                            case TopologyEnum.SinglePhase:
                            case TopologyEnum._3LNOr4LLN:
                            case TopologyEnum.Three_Wire_Delta:
                            case TopologyEnum.Ito_Or_3LL:
                                {
                                    return false;
                                }
                        }
                    }
                    break;
                case TagConfigEnum.UCA:
                    {
                        switch (topology)
                        {
                            case TopologyEnum.SinglePhase:
                            case TopologyEnum._3LNOr4LLN:
                            case TopologyEnum.Three_Wire_Delta:
                            case TopologyEnum.Ito_Or_3LL:
                                {
                                    return false;
                                }
                        }
                    }
                    break;
            }

            return true;
        }

        #endregion   
    }
}
