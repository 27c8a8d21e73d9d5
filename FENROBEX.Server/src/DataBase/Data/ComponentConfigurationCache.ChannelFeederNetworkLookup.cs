using Common.Logging;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Data.SQLite;

namespace FENROBEX.Server.DataBase.Data
{/// <summary>
 /// time in ToUniversalTime. contains configuration between dates
 /// </summary>
    public abstract partial class ComponentConfigurationCache:ConfigurationCacheBase, IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(ComponentConfigurationCache));

        /// <summary>
        /// get channels for electrical configuration.
        /// input:
        /// networkId,feederId,tag,startTime,endTime.
        /// output:
        /// success: if is success.
        /// result: list of channels by dates.
        /// out value Time is time in universal time.
        /// </summary>
        /// <param name="networkID"></param>
        /// <param name="feederID"></param>
        /// <param name="tag"></param>
        /// <param name="startTime">in UTC </param>
        /// <param name="endTime">in UTC </param>
        /// <param name="result"> </param>
        /// <returns></returns>
        public virtual bool GetChannelsAccordingToElectricalConfiguration(uint networkID, uint feederID, TagConfigEnum tag, long startTime, long endTime,
                                                                            out List<IDAndStartEndTimes> result, bool lockUpdateLock = true)
        {
            if (networkID < 0)
            {
                throw new Exception("for valid network id insert number bigger then 0. for not relevant network id insert '0'");
            }

            if (feederID < 0)
            {
                throw new Exception("for valid feeder id insert number bigger then 0. for not relevant feeder insert '0'");
            }

            result = new List<IDAndStartEndTimes>();
            try
            {
                if (TagPhaseUtils.IsTagOfCurrentType(tag))
                {
                    //in feeder or both network and feeder
                    //if only network returns null
                    //if only feeder return tag.
                    ElectricalChannelDataListSortedByTime dataList;
                    if (!_feederMappingCache.GetChannels(feederID, tag, startTime, endTime, _configurationCacheChannel, out dataList)) { return false; }
                    // result is a copy taken through SortedDataCopy. Removing and inserting
                    // entries in it leaves the cache list unchanged, but UpdateEndTime acts on the
                    // element objects themselves.
                    result = dataList.SortedDataCopy;
                    if (result.Count > 0)
                    {
                        IDAndStartEndTimes firstStartEnd = result.First();
                        // Current tags are looked up through the feeder mapping. Only the first
                        // start and the last end are clipped here; intervals lying wholly outside
                        // the range are not removed in this branch.
                        if (firstStartEnd.StartTime < startTime)
                        {
                            var cidAndStartEnd = new IDAndStartEndTimes(firstStartEnd.ID, startTime, firstStartEnd.EndTime);
                            result.RemoveAt(0);
                            result.Insert(0, cidAndStartEnd);
                        }
                        IDAndStartEndTimes lastStartEnd = result.Last();
                        if (lastStartEnd.EndTime > endTime)
                        {
                            lastStartEnd.UpdateEndTime(endTime);
                        }
                    }
                }
                else if (tag !=  TagConfigEnum.INSTANTANEOUS_FREQUENCY)
                {
                    // A non-current tag needs a network. When only a feeder is given, the network
                    // is taken from the first entry the feeder mapping returns for the range. If
                    // that lookup fails, networkID stays 0 and the method returns false below.
                    if (networkID == 0 && feederID != 0)
                    {
                        //if no network but feeder exists.
                        List<IDAndStartEndTimes> networksOfFeeder;
                        if (GetNetworkIDOfFeeder(feederID, startTime, endTime, out networksOfFeeder))
                        {
                            // Only the first network in the list is used, even when the feeder
                            // moved between networks within the range.
                            networkID = networksOfFeeder.First().ID;
                        }
                    }
                    if (networkID == 0 || !_networkMappingCache.GetChannels(networkID, tag, startTime, endTime, _configurationCacheChannel, out ElectricalChannelDataListSortedByTime dataList))
                    {
                        return false;
                    }
                    result = dataList.SortedDataCopy;
                    if (result.Count > 0)
                    {
                        IDAndStartEndTimes firstStartEnd = result.First();
                        // Drops leading intervals that end before the requested start, so the
                        // first remaining interval is the one covering or following startTime. An
                        // interval ending exactly at startTime is kept.
                        while (startTime > firstStartEnd.EndTime && result.Count > 0)
                        {
                            //next values.
                            result.RemoveAt(0); //PopFront;
                            if (result.Count > 0) { firstStartEnd = result.First(); }
                        }
                        if (result.Count > 0)
                        {
                            //update start time if it is before the requested start time.
                            firstStartEnd = result.First();
                            if (firstStartEnd.StartTime < startTime)
                            {
                                // The first interval is rebuilt rather than edited, so its start
                                // is clipped to startTime. For example, an interval of 100..500
                                // asked for from 300 becomes 300..500.
                                var cidAndStartEnd = new IDAndStartEndTimes(firstStartEnd.ID, startTime, firstStartEnd.EndTime);
                                result.RemoveAt(0);
                                result.Insert(0, cidAndStartEnd);
                            }


                            IDAndStartEndTimes lastStartEnd = result.Last();
                            // Drops trailing intervals that start after the requested end, so the
                            // last remaining interval is the one covering or preceding endTime.
                            while (result.Count > 0 && lastStartEnd.StartTime > endTime)
                            {
                                //update end time.
                                result.RemoveAt(result.Count - 1);
                                if (result.Count > 0) { lastStartEnd = result.Last(); }
                            }
                            // Only the end is clipped, in place, through UpdateEndTime. For
                            // example, an interval of 100..900 asked for up to 600 becomes
                            // 100..600.
                            if (result.Count > 0 && lastStartEnd.EndTime > endTime)
                            {
                                lastStartEnd.UpdateEndTime(endTime);
                            }
                        }
                    }
                }
                else
                {
                    // Frequency channels come from their own time-sorted list and are not tied to
                    // a network or feeder. Each frequency interval is crossed with that channel's
                    // own configuration intervals.
                    IDConfigurationsSortedByTime<BaseValue> channelForFrequencyList = _frequencyChannelByTime.Get(startTime, endTime);
                    if (channelForFrequencyList == null || channelForFrequencyList.Count == 0) { return false; }

                    foreach (var item in channelForFrequencyList.ConfigurationsList)
                    {
                        FENROBEXValue<uint> valueOfChannel = item.Value as FENROBEXValue<uint>;
                        // Any frequency channel that has no type configuration makes the whole
                        // call fail, even if other channels were already added to result.
                        if (!_channelToType.TryGetValue(valueOfChannel.Value, out IDConfigurationsSortedByTime<BaseValue> idConfigurations))
                        { return false; }
                        var existsConfigurationTimesForFrequency = idConfigurations.Get(item.StartTime, item.EndTime);
                        foreach (var subItem in existsConfigurationTimesForFrequency.ConfigurationsList)
                        {
                            // Skips sub-intervals that only touch or miss the range, because the
                            // bounds are compared as half-open.
                            if (subItem.EndTime <= startTime || subItem.StartTime >= endTime) { continue; }
                            long end;
                            long start;
                            // Each emitted interval is the overlap of three spans: the frequency
                            // entry, the channel configuration and the request. For example, a
                            // frequency entry of 0..1000, a configuration of 200..1200 and a
                            // request of 100..800 give 200..800.
                            if (subItem.StartTime < item.StartTime) { start = item.StartTime; }
                            else { start = subItem.StartTime; }
                            if (start < startTime) { start = startTime; }
                            if (subItem.EndTime > item.EndTime) { end = item.EndTime; }
                            else { end = subItem.EndTime; }
                            if (end > endTime) { end = endTime; }
                            var idAndConfigTimes = new IDAndStartEndTimes(valueOfChannel.Value, start, end);
                            result.Add(idAndConfigTimes);
                        }
                    }
                }

                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// return the channels mapped to given network feeder ant tag. according similarity of tag and phase
        /// input:
        /// networkID,feederId, tag, 
        /// output:
        /// success.
        /// channelNum - the most updated channel according channel configuration.
        /// configStartTime - the first time for given config 
        /// output configEndTime - last time for given config.
        /// out value Time is time in universal time.
        /// </summary>
        /// <param name="networkID"></param>
        /// <param name="feederID"></param>
        /// <param name="tag"></param>
        /// <param name="channelNum"></param>
        /// <param name="channelConfigStartTime"></param>
        /// <param name="channelConfigEndTime"> </param>
        /// <returns></returns>
        public virtual bool GetMostUpdateChannelAccordingToElectricalConfigurationIfExists(uint networkID, uint feederID, TagConfigEnum tag,
                                                                            out uint channelNum, out long channelConfigStartTime, out long channelConfigEndTime)
        {
            if (networkID < 0)
            {
                throw new Exception("for valid network id insert number bigger then 0. for not relevant network id insert '0'");
            }

            if (feederID < 0)
            {
                throw new Exception("for valid feeder id insert number bigger then 0. for not relevant feeder insert '0'");
            }
            IDAndStartEndTimes channelInfoFromElectricalToChannelMapping = null;
            channelNum = 0;
            channelConfigStartTime = 0;
            channelConfigEndTime = 0;
            try
            {
                if (TagPhaseUtils.IsTagOfCurrentType(tag))
                {
                    //in feeder or both network and feeder
                    //if only network returns null
                    //if only feeder return tag.

                    if (!_feederMappingCache.TryGetMostUpdatedChannel(feederID, tag, _configurationCacheChannel, out channelInfoFromElectricalToChannelMapping)) { return false; }

                    channelNum = channelInfoFromElectricalToChannelMapping.ID;
                    channelConfigStartTime = channelInfoFromElectricalToChannelMapping.StartTime;
                    channelConfigEndTime = channelInfoFromElectricalToChannelMapping.EndTime;

                }
                else if (tag != TagConfigEnum.INSTANTANEOUS_FREQUENCY)
                {

                    //if no network but feeder exists.
                    if (networkID == 0 && feederID != 0)
                    {
                        // If the feeder has no mapped network, networkID stays 0 and the method
                        // returns false on the next check.
                        GetNetworkIdOfFeederMostUpdated(feederID, out networkID);
                    }

                    if (networkID == 0 || !_networkMappingCache.TryGetMostUpdatedChannel(networkID, tag, _configurationCacheChannel, out channelInfoFromElectricalToChannelMapping)) { return false; }

                    channelNum = channelInfoFromElectricalToChannelMapping.ID;
                    channelConfigStartTime = channelInfoFromElectricalToChannelMapping.StartTime;
                    channelConfigEndTime = channelInfoFromElectricalToChannelMapping.EndTime;
                }
                else
                {

                    //We take the most updated channel only
                    channelNum = (_frequencyChannelByTime.GetMostUpdatedValue().Value as FENROBEXValue<uint>).Value; //there would be only 1 frequency channel for the entire archive
                    channelConfigStartTime = 0;
                    channelConfigEndTime = long.MaxValue;
                }
                return true;
            }
            catch
            {
                // On any failure the bounds are reset to the full range, but channelNum may still
                // hold a value assigned before the exception.
                channelConfigStartTime = 0;
                channelConfigEndTime = long.MaxValue;
                return false;
            }
        }

        /// <summary>
        /// return for given channel the matched network feeder and phase
        /// input:
        /// channel
        /// output:
        /// success.
        /// networkID.
        /// feederId.
        /// phase.
        /// out value Time is time in universal time.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="networkID"></param>
        /// <param name="feederID"></param>
        /// <param name="phase"></param>
        /// <param name="source"> </param>
        /// <returns></returns>
        public virtual bool GetMostUpdateFeederNetworkPhaseAccordingToChannelConfigurationIfExists(uint channel, out uint networkID, out uint feederID, out uint source, out PhaseMeasurementEnum phase)
        {
            if (channel < 0)
            {
                throw new Exception("for valid channel id insert number bigger then 0. ");
            }
            networkID = 0;
            feederID = 0;
            phase = PhaseMeasurementEnum.None;
            source = 0;
            try
            {
                // The phase comes from the latest NETWORK_TAG value, read as a byte and cast to
                // the tag enum. A channel without a tag entry fails at once. Source 1 marks an
                // average phase, and every other phase leaves source at 0.
                if (_configurationCacheChannel.TryGetMostUpdatedConfigurationData(channel, StandardConfigurationEnum.NETWORK_TAG, out IDConfigurationsSortedByTime<BaseValue> networkTag))
                {
                    var lastItem = networkTag.GetLastItem();
                    if (lastItem != null)
                    {
                        var lastTag = lastItem.Value as FENROBEXValue<byte>;
                        if (lastTag != null)
                        {
                            TagConfigEnum lastTagEnum = (TagConfigEnum)lastTag.Value;
                            phase = TagPhaseUtils.ConvertTagToPhase(lastTagEnum);
                            if (phase == PhaseMeasurementEnum.AVG) { source = 1; }
                        }
                    }
                }
                else { return false; }

                // A missing NETWORK_ID or FEEDER_ID entry does not fail the call. The matching
                // output simply stays 0.
                if (_configurationCacheChannel.TryGetMostUpdatedConfigurationData(channel, StandardConfigurationEnum.NETWORK_ID, out IDConfigurationsSortedByTime<BaseValue> networkIdList))
                {
                    var lastItem = networkIdList.GetLastItem();
                    if (lastItem != null)
                    {
                        var lastNetworkId = lastItem.Value as FENROBEXValue<uint>;
                        if (lastNetworkId != null)
                        {
                            networkID = lastNetworkId.Value;
                        }
                    }
                }
                if (_configurationCacheChannel.TryGetMostUpdatedConfigurationData(channel, StandardConfigurationEnum.FEEDER_ID, out IDConfigurationsSortedByTime<BaseValue> feederIdList))
                {
                    var lastItem = feederIdList.GetLastItem();
                    if (lastItem != null)
                    {
                        var lastFeederId = lastItem.Value as FENROBEXValue<uint>;
                        if (lastFeederId != null)
                        {
                            feederID = lastFeederId.Value;
                        }
                    }
                }
                else if (networkID != 0)
                {
                    //find feeder id by network id

                    GetFeedersToNetworksOfElectricalMapping(out Dictionary<uint, uint> feederToNetwork);

                    //make the opposite direction with sets
                    var networksToFeeders = new Dictionary<uint, HashSet<uint>>();
                    foreach (var item in feederToNetwork)
                    {
                        if (!networksToFeeders.TryGetValue(item.Value, out HashSet<uint> feedersOfNetwork))
                        {
                            feedersOfNetwork = new HashSet<uint>();
                            networksToFeeders[item.Value] = feedersOfNetwork;
                        }
                        feedersOfNetwork.Add(item.Key);
                    }

                    if (networksToFeeders.TryGetValue(networkID, out HashSet<uint> feedersOfNetwork2) && feedersOfNetwork2.Count > 0)
                    {
                        // The HashSet has no defined order. With several feeders on one network,
                        // the feeder returned is arbitrary.
                        feederID = feedersOfNetwork2.First();
                    }
                }
                return true;
            }
            catch { return false; }
        }


        /// <summary>
        /// return if given feeder has mapped a network
        /// input:
        /// feederID.
        /// out network id.
        /// output:
        /// success.
        /// out value Time is time in universal time.
        /// </summary>
        /// <param name="feederID"></param>
        /// <param name="networkID"></param>
        /// <returns></returns>
        public virtual bool GetNetworkIdOfFeederMostUpdated(uint feederID, out uint networkID)
        {
            networkID = 0;
            try
            {
                // Any exception is swallowed and reported as false with networkID 0.
                return _feederMappingCache.GetMostUpdatedNetworkIDOfFeeder(feederID, out networkID);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// return if given feeder has mapped a network
        /// input:
        /// feederID.
        /// out network id.
        /// output:
        /// success.
        /// sorted dictanary start time - end times and netowork id.
        /// out value Time is time in universal time.
        /// </summary>
        /// <param name="feederID"></param>
        /// <param name="startTime"> time in ticks</param>
        /// <param name="endTime"> time in ticks</param>
        /// <param name="networksAndTimes"></param>
        /// <returns></returns>
        public virtual bool GetNetworkIDOfFeeder(uint feederID, long startTime, long endTime, out List<IDAndStartEndTimes> networksAndTimes)
        {
            // Feeder 0 means "not relevant" elsewhere, so it is rejected here. An inverted range
            // is rejected before the cache is queried.
            if (feederID <= 0)
            {
                throw new Exception("for valid feeder id insert number bigger then 0.");
            }
            if(startTime > endTime)
            {
                throw new Exception("start time need to be before end time.");
            }
            return _feederMappingCache.GetNetworkIDOfFeederByTime(feederID, startTime, endTime, out networksAndTimes); ;
        }

        /// <summary>
        /// returns most updated network for given feeder. it there is no time return 0.
        /// </summary>
        /// <param name="startTime">utc</param>
        /// <param name="endTime">utc</param>
        /// <param name="feederID"></param>
        /// <returns></returns>
        public virtual uint GetLastNetworkForFeeder(long startTime, long endTime, uint feederID)
        {
            try
            {
                uint networkID = 0;
                var lastTimes = _feederMappingCache.GetLastAvilableTimesOfElectricalIDByTime(feederID, startTime, endTime);
                // A feeder whose last times carry a CURRENT tag type has no network, so the result
                // is 0.
                if (lastTimes != null && lastTimes.TagType != ElectricalTagType.Current)
                {
                    var startTime2 = lastTimes.StartTime;
                    // The feeder's last available span is clipped to the requested range before
                    // the network lookup. For example, a span of 50..2000 with a request of
                    // 100..900 gives 100..900.
                    if (startTime2 < startTime) { startTime2 = startTime; } 
                    var endTime2 = lastTimes.EndTime;
                    if (endTime2 > endTime) { endTime2 = endTime; }

                    if (_feederMappingCache.GetLastNetworkIDOfFeeder(feederID, startTime2, endTime2, out networkID))
                    {
                        return networkID;
                    }
                }
            }
            catch { }
            // 0 doubles as "no network" and "lookup failed"; exceptions are swallowed.
            return 0;
        }

        /// <summary>
        /// return dectionry contain key as feeder id and value as last network id. if no netowkr was set return 0. 
        /// if no time was found return 0.
        /// </summary>
        /// <param name="feederToNetwork"></param>
        public virtual void GetElectricalMappingFeederToNetwork(long startTime, long endTime, out Dictionary<uint, uint> feederToNetwork)
        {
            feederToNetwork = new Dictionary<uint, uint>();
            try
            {
                foreach (uint feeder in _feederMappingCache.GetListOfElectricalID())
                {

                    uint network = GetLastNetworkForFeeder(startTime, endTime, feeder);
                    // Add throws on a duplicate feeder id. The catch then returns the map filled
                    // only up to that point.
                    feederToNetwork.Add(feeder, network);
                }
            }
            catch { }
        }

        /// <summary>
        /// returns list of feeders that mathcing to the given network.
        /// </summary>
        /// <param name="networkId"></param>
        /// <param name="startTime">utc</param>
        /// <param name="endTime">utc</param>
        /// <param name="feeders"></param>
        public virtual void GetNetworkToFeeders(uint networkId, long startTime, long endTime, out List<uint> feeders)
        {
            feeders = new List<uint>();
            try
            {
                // The feeder list is derived from the time-ranged map, so a feeder counts only if
                // its last entry in the range points to networkId.
                GetFeedersToNetworksOfElectricalMappingByTime(startTime, endTime, out Dictionary<uint, uint> feederToNetwork);
                foreach (var item in feederToNetwork)
                {
                    if (item.Value == networkId)
                    {
                        feeders.Add(item.Key);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// return only the most updated network to feeders  mapping.
        /// feeder with no network permutation return 0.
        /// </summary>
        /// <param name="feederToNetwork"></param>
        public virtual void GetFeedersToNetworksOfElectricalMapping(out Dictionary<uint, uint> feederToNetwork)
        {
            ElectricalAvilableTimeInfo lastTimes = null;
            uint networkID = 0;
            try
            {
                feederToNetwork = new Dictionary<uint, uint>();

                // Only feeders whose last span is still open, ending at long.MaxValue, are
                // included. Feeders that ended earlier are left out entirely rather than mapped to
                // 0.
                foreach (uint feeder in _feederMappingCache.GetListOfElectricalID())
                {

                    // return last times of feeder
                    _feederMappingCache.GetLastAvilableTimesOfElectricalID(feeder, out lastTimes);
                    if (lastTimes != null && lastTimes.EndTime == long.MaxValue)
                    {
                        if (lastTimes.TagType != ElectricalTagType.Current)
                        {

                            // networkID is shared across iterations and passed by ref. The else
                            // branch writes 0 explicitly so that a value left from an earlier
                            // feeder is not used.
                            if (_feederMappingCache.GetMostUpdatedNetworkIDOfFeeder(feeder, out networkID))
                            {
                                feederToNetwork[feeder] = networkID; //there is only 1 network for the most updated feeder
                            }
                            else
                            {
                                feederToNetwork[feeder] = 0; //there is no network for the most updated feeder
                            }
                        }
                        else
                        {
                            feederToNetwork[feeder] = 0;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// return only the most updated network to feeders  mapping.
        /// feeder with no network permutation return 0.
        /// </summary>
        /// <param name="feederToNetwork"></param>
        public virtual void GetFeedersToNetworksOfElectricalMappingByTime(long startTime, long endTime, out Dictionary<uint, uint> feederToNetwork)
        {
            ElectricalAvilableTimeInfo lastTimes;
            long start;
            long end;
            uint networkID = 0;
            try
            {
                feederToNetwork = new Dictionary<uint, uint>();

                foreach (uint feeder in _feederMappingCache.GetListOfElectricalID())
                {

                    // return last times of feeder
                    lastTimes = _feederMappingCache.GetLastAvilableTimesOfElectricalIDByTime(feeder, startTime, endTime);
                    // Feeders with no times in the range are omitted. So are non-current feeders
                    // whose network lookup fails, which means the map may hold fewer feeders than
                    // the cache.
                    if (lastTimes != null)
                    {
                        start = lastTimes.StartTime;
                        // The start is clipped up to startTime. The end is clipped down to
                        // endTime.
                        if (startTime > start) { start = startTime; }
                        end = lastTimes.EndTime;
                        if (end > endTime) { end = endTime; }

                        if (lastTimes.TagType == ElectricalTagType.Current)
                        {
                            // Feeders with only current tags map to 0 rather than being omitted.
                            feederToNetwork[feeder] = 0; //no network there is only current.
                        }
                        else if (_feederMappingCache.GetLastNetworkIDOfFeeder(feeder, start, end, out networkID))
                        {
                            feederToNetwork[feeder] = networkID; //there is only 1 network for the most updated feeder
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
