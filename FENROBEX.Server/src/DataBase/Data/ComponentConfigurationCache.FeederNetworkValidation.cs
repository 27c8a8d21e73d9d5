/*
 * Checks that each feeder's channels resolve to the same network over time, and merges overlapping
 * time intervals of tag and ID assignments. CheckFeederCollectionAndInitRelatedNetworks walks
 * every feeder's tags. Each tag's channel intervals are turned into network IDs through the
 * channel ID configuration and folded into one list shared by all of that feeder's tags, so the
 * first tag seeds the list and later tags must agree with it. GetStartEndIndexes pairs new
 * intervals with the ranges of old intervals they overlap, and GetCombinedDataTime splits them
 * into pieces that carry the union of their tags and IDs, using the nested IDsAndStartEndTimes
 * type. The temporary collections are cleared under their reader-writer locks, and
 * FindNominalForBasePhases scales a channel's RMS nominal configuration.
 */
using FENROBEX.Compression;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Remoting.Contexts;
using System.Web.UI;
namespace FENROBEX.Server.DataBase.Data
{
    public abstract partial class ComponentConfigurationCache : ConfigurationCacheBase, IDisposable
    {
        /// <summary>
        /// Splits the span of newData against oldReasults[oldStartIndex..oldEndIndex] into
        /// consecutive pieces appended to validTimeOfData. Gaps get only newData's tags, and
        /// overlaps get newData's tags plus that old interval's tags. Each overlap span is also
        /// recorded in oldDataWithOverlapsTimes at the old interval's index. Example: new [0,100]
        /// over old [10,30] and [50,80] yields [0,10] new, [10,30] both, [30,50] new, [50,80] both
        /// and [80,100] new.
        /// </summary>
        private void GetCombinedDataTime(ref List<IDsAndStartEndTimes> validTimeOfData, IDsAndStartEndTimes newData, List<IDsAndStartEndTimes> oldReasults, int oldStartIndex, int oldEndIndex, ref List<List<IDsAndStartEndTimes>> oldDataWithOverlapsTimes)
        {
            //there can be 3 options
            //1 - completely new
            //2 - Overlaps
            //3 - absolutely duplicate

            long curTime;
            int i = oldStartIndex;
            // If newData starts inside or after the first old interval, the first piece begins at
            // newData's start; otherwise the lead-in before that old interval is emitted with only
            // newData's tags.
            if (newData.StartTime >= oldReasults[oldStartIndex].StartTime)
            {
                curTime = newData.StartTime;
            }
            else
            {
                IDsAndStartEndTimes dataToAdd = new IDsAndStartEndTimes(newData.StartTime, oldReasults[oldStartIndex].StartTime);
                dataToAdd.AddChannels(newData.TagsAndIDs);
                validTimeOfData.Add(dataToAdd);
                curTime = oldReasults[oldStartIndex].StartTime;
            }
            long curTimeInChannel = curTime;
            // i starts at oldStartIndex and stays at oldEndIndex after the break below, which the
            // code after the loop relies on when it indexes oldDataWithOverlapsTimes[i].
            for (; i <= oldEndIndex; i++)
            {
                // A gap between the end of the previous old interval and the start of this one is
                // covered by newData alone.
                if (oldReasults[i].StartTime > curTimeInChannel)
                {
                    //add new channel before
                    IDsAndStartEndTimes dataToAdd = new IDsAndStartEndTimes(curTime, oldReasults[i].StartTime);
                    dataToAdd.AddChannels(newData.TagsAndIDs);
                    validTimeOfData.Add(dataToAdd);
                    curTime = oldReasults[i].StartTime;
                }
                // curTimeInChannel now marks where the current old interval ends, which becomes
                // the end of its combined piece.
                curTimeInChannel = oldReasults[i].EndTime;
                // The last old interval is not closed here, because its end depends on whether
                // newData ends before it; that is handled after the loop.
                if (i + 1 > oldEndIndex) break;
                IDsAndStartEndTimes data = new IDsAndStartEndTimes(curTime, curTimeInChannel);
                data.AddChannels(newData.TagsAndIDs);
                data.AddChannels(oldReasults[i].TagsAndIDs);
                validTimeOfData.Add(data);
                // Each old interval's list collects the sub-spans where newData overlapped it.
                oldDataWithOverlapsTimes[i].Add(new IDsAndStartEndTimes(curTime, curTimeInChannel));
                curTime = curTimeInChannel;
            }
            bool addCountinueFromEnd = false;
            // The final combined piece ends at the earlier of newData's end and the last old
            // interval's end; a newData that runs further gets a separate new-only tail below.
            if (newData.EndTime <= oldReasults[oldEndIndex].EndTime)
            {
                curTimeInChannel = newData.EndTime;
            }
            else
            {
                addCountinueFromEnd = true;
                curTimeInChannel = oldReasults[oldEndIndex].EndTime;
            }
            IDsAndStartEndTimes newData2 = new IDsAndStartEndTimes(curTime, curTimeInChannel);
            newData2.AddChannels(newData.TagsAndIDs);
            newData2.AddChannels(oldReasults[oldEndIndex].TagsAndIDs);
            validTimeOfData.Add(newData2);
            oldDataWithOverlapsTimes[i].Add(new IDsAndStartEndTimes(curTime, curTimeInChannel));
            if (addCountinueFromEnd)
            {
                //add end until the end
                IDsAndStartEndTimes dataToAdd = new IDsAndStartEndTimes(oldReasults[oldEndIndex].EndTime, newData.EndTime);
                dataToAdd.AddChannels(newData.TagsAndIDs);
                validTimeOfData.Add(dataToAdd);
            }
        }

        /// <summary>
        /// Maps each newData entry, in order, to the range of oldData entries it overlaps. It
        /// returns one result per newData entry, with the first and last oldData index stored in
        /// StartTime and EndTime, or -1 and -1 when it overlaps none. Both lists are walked forward
        /// once, so both are expected in time order. Example: new [0,5] and [20,60] against old
        /// [10,30] and [40,50] give (-1,-1) and (0,1).
        /// </summary>
        private List<IDsAndStartEndTimes> GetStartEndIndexes(List<IDsAndStartEndTimes> newData, List<IDsAndStartEndTimes> oldData)
        {
            List<IDsAndStartEndTimes> data = new List<IDsAndStartEndTimes>();
            int newDataIndex = 0;
            int oldDataIndex = 0;
            int oldDataIndexToUse = 0;
            bool needToContinue = false;

            // New entries that end at or before the first old entry starts overlap nothing.
            // oldData[0] is read here, so oldData must hold an entry whenever newData does.
            while (newDataIndex < newData.Count && newData[newDataIndex].EndTime <= oldData[oldDataIndex].StartTime)
            {
                //needToAdd
                data.Add(new IDsAndStartEndTimes(-1, -1));
                newDataIndex++;
            }

            while (newDataIndex < newData.Count && oldDataIndex < oldData.Count)
            {
                // Skips old entries that end at or before this new entry starts. If none remain,
                // or the next one starts after the new entry ends, the new entry falls in a gap
                // and is marked -1,-1.
                while (newData[newDataIndex].StartTime >= oldData[oldDataIndex].EndTime)
                {
                    oldDataIndex++;
                    if (oldDataIndex >= oldData.Count || newData[newDataIndex].EndTime < oldData[oldDataIndex].StartTime)
                    {
                        needToContinue = true;
                        // Steps back so the next new entry resumes from the last valid old index
                        // rather than past the end of oldData.
                        oldDataIndex--;
                        data.Add(new IDsAndStartEndTimes(-1, -1));
                        newDataIndex++;
                        break;
                    }
                }
                // needToContinue carries the gap case out of the inner loop, so the outer loop
                // moves to the next new entry without computing a range for the one already
                // marked.
                if (needToContinue)
                {
                    needToContinue = false;
                    continue;
                }
                oldDataIndexToUse = oldDataIndex;
                // Extends the end index while the new entry reaches past the current old entry's
                // end, stopping at the last old entry that starts before the new entry ends.
                while (newData[newDataIndex].EndTime > oldData[oldDataIndexToUse].EndTime)
                {
                    oldDataIndexToUse++;
                    if (oldDataIndexToUse >= oldData.Count || newData[newDataIndex].EndTime <= oldData[oldDataIndexToUse].StartTime)
                    {
                        oldDataIndexToUse--;
                        break;
                    }
                }
                data.Add(new IDsAndStartEndTimes(oldDataIndex, oldDataIndexToUse));
                newDataIndex++;
            }
            // Enforces exactly one result per newData entry; any mismatch throws.
            if (data.Count != newData.Count)
            {
                throw (new Exception());
            }
            return data;
        }
        /// <summary>
        /// Finds the channel for the requested phase through FindNominalAndFactor, reads that
        /// channel's RmsNominalConfiguration as a double over the requested window, and multiplies
        /// it by the factor returned in nominal. Returns false, with value left as NaN, if the
        /// lookup fails or reading the configuration throws.
        /// </summary>
        bool FindNominalForBasePhases(long startTime, long endTime, NetworkFeederMeasurementParameter electricalParam, PhaseMeasurementEnum tag1Option, out float value)
        {
            double nominal = 1;
            value = float.NaN;

            // The phase is set on a clone rather than on electricalParam itself.
            NetworkFeederMeasurementParameter electricalParamPerTag = electricalParam.Clone() as NetworkFeederMeasurementParameter;
            electricalParamPerTag.Phase = tag1Option;
            List<IDAndStartEndTimes> data;
            if (!FindNominalAndFactor(startTime, endTime, electricalParamPerTag, out nominal, out data)) return false;
            // Only the last returned entry is used, and its span is clipped to the requested
            // window; for example, an entry of [0,500] with a window of [100,300] is read over
            // [100,300].
            IDAndStartEndTimes dataToUse = data[data.Count - 1];
            uint id = dataToUse.ID;
            long voltageStartTimeToUse = dataToUse.StartTime;
            if (voltageStartTimeToUse < startTime)
            {
                voltageStartTimeToUse = startTime;
            }
            long voltageEndTimeToUse = dataToUse.EndTime;
            if (voltageEndTimeToUse > endTime) voltageEndTimeToUse = endTime;
            try
            {
                ChannelConfiguration configToGet = new ChannelConfiguration(StandardConfigurationEnum.RmsNominalConfiguration, FENROBEXType.REAL8, id);
                // If the returned value is not a double, the as-cast yields null, and the
                // resulting exception is turned into false by the catch.
                double voltageValue = (GetConfiguration(configToGet, voltageStartTimeToUse, voltageEndTimeToUse, true).GetMostUpdatedValue().Value as FENROBEXValue<double>).Value;
                voltageValue *= nominal;
                value = (float)voltageValue;
                return true;
            }
            catch
            {
                return false;
            }
        }


        protected void ClearTempNetworkCollection()
        {
            // Clearing happens under the write lock so that no reader sees the list mid-clear.
            _tempNetworkLock.EnterWriteLock();
            _tempNetworkConfigurationsList.Clear();
            _tempNetworkLock.ExitWriteLock();
        }
        protected void ClearTempfeederCollection()
        {
            _tempFeederLock.EnterWriteLock();
            _tempFeederConfigurationsList.Clear();
            _tempFeederLock.ExitWriteLock();
        }
        /// <summary>
        /// For each feeder, builds one time-ordered list of network IDs from the channels of all
        /// its tags, starting at the feeder's earliest timestamp, and attaches it to the feeder's
        /// tags collection as related electrical IDs. Returns false at the first feeder whose tags
        /// disagree; feeders handled before that keep the IDs already attached.
        /// </summary>
        private bool CheckFeederCollectionAndInitRelatedNetworks()
        {
            foreach (uint feederID in _feederMappingCache.GetListOfElectricalID())
            {
                long startTime = _feederMappingCache.GetEariestTimeStamp(feederID);
                List<IDAndStartEndTimes> timesList = new List<IDAndStartEndTimes>();
                if (!CheckSameNetworkInOneFeeder(feederID, startTime, ref timesList)) return false;
                _feederMappingCache.GetTagsCollection(feederID).AddRelatedElectricalID(timesList, _networkMappingCache);
            }
            return true;
        }
        /// <summary>
        /// The same networksTimes list is passed for every tag. The first tag with channels seeds
        /// it, and each later tag is checked against it and may extend it where it has no entry
        /// yet.
        /// </summary>
        private bool CheckSameNetworkInOneFeeder(uint feederID, long startTime, ref List<IDAndStartEndTimes> networksTimes)
        {
            foreach (TagConfigEnum tag in _feederMappingCache.GetTagsOfElectricalID(feederID))
            {
                ElectricalChannelDataListSortedByTime listOfChannels;
                // Channels are requested from startTime with no upper bound.
                _feederMappingCache.GetChannels(feederID, tag, startTime, long.MaxValue, _configurationCacheChannel, out listOfChannels);
                List<IDAndStartEndTimes> channelTimes = listOfChannels.SortedDataCopy;
                if (!CheckSameNetworkInOneFeederPerTag(ref networksTimes, channelTimes)) return false;
            }
            return true;
        }
        /// <summary>
        /// Walks the tag's channel intervals and the shared network list in step. Channel spans
        /// before or between network entries are resolved to networks and inserted. Spans that
        /// overlap a network entry must resolve only to that entry's ID, otherwise false is
        /// returned. Channel spans left after the last network entry are appended, and an empty
        /// channelTimes changes nothing.
        /// </summary>
        private bool CheckSameNetworkInOneFeederPerTag(ref List<IDAndStartEndTimes> allChannelsNetworksTimes, List<IDAndStartEndTimes> channelTimes)
        {
            int channelIndex = 0;
            int networkIndex = 0;
            if (channelTimes.Count == 0)
            {
                return true;
            }
            long channelStartTime = channelTimes[channelIndex].StartTime;
            long channelEndTime = channelTimes[channelIndex].EndTime;
            // When the shared list is empty this loop is skipped, and the tail loop below seeds
            // the list from this tag alone.
            while (channelIndex < channelTimes.Count && networkIndex < allChannelsNetworksTimes.Count)
            {
                // Channels that end before the current network entry starts are wholly new, so
                // their networks are inserted before that entry.
                while (channelIndex < channelTimes.Count && channelEndTime < allChannelsNetworksTimes[networkIndex].StartTime)
                {
                    List<IDAndStartEndTimes> channelNetworkList = FindNetworkListForOneChannelTime(channelTimes[channelIndex].ID, channelStartTime, channelEndTime);
                    // A first network that starts exactly where the previous entry ends and has
                    // the same ID extends that entry instead of being added, which keeps a
                    // contiguous run as a single interval.
                    if (networkIndex > 0 && channelNetworkList.Count > 0 && channelNetworkList[0].StartTime == allChannelsNetworksTimes[networkIndex - 1].EndTime && channelNetworkList[0].ID == allChannelsNetworksTimes[networkIndex - 1].ID)
                    {
                        allChannelsNetworksTimes[networkIndex - 1].UpdateEndTime(channelNetworkList[0].EndTime);
                        channelNetworkList.RemoveAt(0);
                    }
                    // networkIndex advances by the number of entries inserted, so it keeps
                    // pointing at the same network entry after sorting.
                    AddNetworksToList(ref allChannelsNetworksTimes, channelNetworkList, ref networkIndex);
                    channelIndex++;
                    if (channelIndex < channelTimes.Count)
                    {
                        channelStartTime = channelTimes[channelIndex].StartTime;
                        channelEndTime = channelTimes[channelIndex].EndTime;
                    }
                }
                // Channels that start before the current network entry ends overlap it, at least
                // in part.
                while (channelIndex < channelTimes.Count && channelStartTime < allChannelsNetworksTimes[networkIndex].EndTime)
                {
                    // The part of the channel before the network entry starts is new ground and is
                    // inserted like a wholly new span.
                    if (channelStartTime < allChannelsNetworksTimes[networkIndex].StartTime)
                    {
                        //first part is diffrent
                        List<IDAndStartEndTimes> channelNetworkList = FindNetworkListForOneChannelTime(channelTimes[channelIndex].ID, channelStartTime, allChannelsNetworksTimes[networkIndex].StartTime);
                        if (networkIndex > 0 && channelNetworkList.Count > 0 && channelNetworkList[0].StartTime == allChannelsNetworksTimes[networkIndex - 1].EndTime && channelNetworkList[0].ID == allChannelsNetworksTimes[networkIndex - 1].ID)
                        {
                            allChannelsNetworksTimes[networkIndex - 1].UpdateEndTime(channelNetworkList[0].EndTime);
                            channelNetworkList.RemoveAt(0);
                        }
                        if (channelNetworkList.Count > 0)
                        {
                            IDAndStartEndTimes lastNetwork = channelNetworkList[channelNetworkList.Count - 1];
                            // If the inserted span ends with the same ID as the current entry,
                            // both are replaced by one entry running from that span's start to the
                            // current entry's end.
                            if (lastNetwork.ID == allChannelsNetworksTimes[networkIndex].ID)
                            {
                                //It means that we have channel that has changed twice in a different times but the last channel value is the same as allnetwprk lest value
                                IDAndStartEndTimes sameTwoIDs = new IDAndStartEndTimes(lastNetwork.ID, lastNetwork.StartTime, allChannelsNetworksTimes[networkIndex].EndTime);
                                allChannelsNetworksTimes.RemoveAt(networkIndex);
                                allChannelsNetworksTimes.Add(sameTwoIDs);
                                allChannelsNetworksTimes.Sort();
                                channelNetworkList.Remove(lastNetwork);
                            }
                            AddNetworksToList(ref allChannelsNetworksTimes, channelNetworkList, ref networkIndex);
                        }
                        // Processing resumes at the network entry's start. A channel that ended by
                        // then has nothing left to check, so the next channel is taken.
                        channelStartTime = allChannelsNetworksTimes[networkIndex].StartTime;
                        if (channelStartTime >= channelEndTime)
                        {
                            channelIndex++;
                            if (channelIndex >= channelTimes.Count)
                            {
                                break;
                            }
                            channelStartTime = channelTimes[channelIndex].StartTime;
                            channelEndTime = channelTimes[channelIndex].EndTime;
                        }

                    }
                    // A channel that reaches past the current network entry is checked only up to
                    // that entry's end.
                    if (channelTimes[channelIndex].EndTime > allChannelsNetworksTimes[networkIndex].EndTime)
                    {
                        //We have part of the channel that need to be check in the next networks
                        channelEndTime = allChannelsNetworksTimes[networkIndex].EndTime;
                    }
                    List<IDAndStartEndTimes> networkList = FindNetworkListForOneChannelTime(channelTimes[channelIndex].ID, channelStartTime, channelEndTime);
                    // Every network found for the overlapping span must carry the current entry's
                    // ID; any other ID fails the whole check.
                    if (!CheckTheSameNetworkValues(networkList, allChannelsNetworksTimes[networkIndex])) return false;
                    // The rest of the channel is kept in channelStartTime and channelEndTime and
                    // carried over to the next network entry.
                    if (channelTimes[channelIndex].EndTime > allChannelsNetworksTimes[networkIndex].EndTime)
                    {
                        channelStartTime = allChannelsNetworksTimes[networkIndex].EndTime;
                        channelEndTime = channelTimes[channelIndex].EndTime;
                        break;
                    }
                    channelIndex++;
                    if (channelIndex < channelTimes.Count)
                    {
                        channelStartTime = channelTimes[channelIndex].StartTime;
                        channelEndTime = channelTimes[channelIndex].EndTime;
                    }
                }
                networkIndex++;
            }
            // Channels left after the last network entry are appended, extending the previous
            // entry where the run is contiguous. A channel with no networks, or one whose lookup
            // throws, is skipped.
            while (channelIndex < channelTimes.Count)
            {
                try
                {
                    List<IDAndStartEndTimes> channelNetworkList = FindNetworkListForOneChannelTime(channelTimes[channelIndex].ID, channelStartTime, channelEndTime);
                    if (channelNetworkList.Count == 0)
                    {
                        channelIndex++;
                        if (channelIndex < channelTimes.Count)
                        {
                            channelStartTime = channelTimes[channelIndex].StartTime;
                            channelEndTime = channelTimes[channelIndex].EndTime;
                        }
                        continue;
                    }
                    if (networkIndex > 0 && channelNetworkList[0].StartTime == allChannelsNetworksTimes[networkIndex - 1].EndTime && channelNetworkList[0].ID == allChannelsNetworksTimes[networkIndex - 1].ID)
                    {
                        allChannelsNetworksTimes[networkIndex - 1].UpdateEndTime(channelNetworkList[0].EndTime);
                        channelNetworkList.RemoveAt(0);
                    }
                    AddNetworksToList(ref allChannelsNetworksTimes, channelNetworkList, ref networkIndex);
                    channelIndex++;
                    if (channelIndex < channelTimes.Count)
                    {
                        channelStartTime = channelTimes[channelIndex].StartTime;
                        channelEndTime = channelTimes[channelIndex].EndTime;
                    }

                }
                catch
                {
                    channelIndex++;
                    if (channelIndex < channelTimes.Count)
                    {
                        channelStartTime = channelTimes[channelIndex].StartTime;
                        channelEndTime = channelTimes[channelIndex].EndTime;
                    }
                    continue;
                }
            }
            return true;
        }
        /// <summary>
        /// Appends the found networks, advances networkCount by their number, and re-sorts the
        /// whole list with the element type's own ordering.
        /// </summary>
        private void AddNetworksToList(ref List<IDAndStartEndTimes> allChannelsNetworksTimes, List<IDAndStartEndTimes> channelNetworkList, ref int networkCount)
        {
            allChannelsNetworksTimes.AddRange(channelNetworkList);
            networkCount = networkCount + channelNetworkList.Count;
            allChannelsNetworksTimes.Sort();
        }
        /// <summary>
        /// Returns true only when every entry has the given entry's ID; an empty list passes.
        /// </summary>
        private bool CheckTheSameNetworkValues(List<IDAndStartEndTimes> channelNetworkList, IDAndStartEndTimes allChannelsNetworksTimes)
        {
            foreach (IDAndStartEndTimes item in channelNetworkList)
            {
                if (item.ID != allChannelsNetworksTimes.ID) return false;
            }
            return true;
        }
        /// <summary>
        /// Turns the channel's ID configuration changes within [startTime, endTime] into
        /// consecutive intervals, each holding one network ID until the next change. The first
        /// interval starts at startTime and the last ends at endTime. Example: value 7, then a
        /// change to 9 at 20, queried over [10,30], give 7 for [10,20] and 9 for [20,30].
        /// </summary>
        private List<IDAndStartEndTimes> FindNetworkListForOneChannelTime(uint channelID, long startTime, long endTime)
        {
 
            IDConfigurationsSortedByTime<BaseValue> channelNetworkData = _configurationCacheChannel.GetIDConfigurations(channelID, StandardConfigurationEnum.IDConfiguration, startTime, endTime);
            // No configuration data yields an empty list, which the checks above treat as nothing
            // to insert and nothing to contradict.
            if (channelNetworkData == null) return new List<IDAndStartEndTimes>();
            List<ConfigurationValueAndTimes<BaseValue>> listOfConfiguration = channelNetworkData.ConfigurationsList;
            List<IDAndStartEndTimes> list = new List<IDAndStartEndTimes>();

            uint networkId;
            long tempStartTime = startTime;
            for (int i = 1; i < listOfConfiguration.Count; i++)
            {
                networkId = (listOfConfiguration[i - 1].Value as FENROBEXValue<uint>).Value;
                list.Add(new IDAndStartEndTimes(networkId, tempStartTime, listOfConfiguration[i].StartTime));
                tempStartTime = listOfConfiguration[i].StartTime;

            }
            if (listOfConfiguration.Count > 0)
            {
                networkId = (listOfConfiguration[listOfConfiguration.Count - 1].Value as FENROBEXValue<uint>).Value;
                // With a single value, the whole window gets that ID.
                if (listOfConfiguration.Count == 1)
                {
                    tempStartTime = startTime;
                }
                else
                {
                    tempStartTime = listOfConfiguration[listOfConfiguration.Count - 1].StartTime;
                }
                // If building the closing interval throws, it is left out and the list ends at the
                // last change.
                try
                {
                    IDAndStartEndTimes withEnd = new IDAndStartEndTimes(networkId, tempStartTime, endTime);
                    list.Add(withEnd);
                }
                catch { }

            }

            return list;
        }

        private bool CheckNetworkCollection()
        {
            foreach (uint id in _networkMappingCache.GetListOfElectricalID())
            {
            }
            return true;
        }

        /// <summary>
        /// A time interval that carries a set of IDs per tag. GetCombinedDataTime unions tags into
        /// it, and GetStartEndIndexes reuses its two times to hold an index pair.
        /// </summary>
        internal class IDsAndStartEndTimes : IComparable
        {
            public long StartTime { get; private set; }
            public long EndTime { get; set; }
            public Dictionary<TagConfigEnum, HashSet<uint>> TagsAndIDs { get; private set; }

            /// <summary>
            /// An open-ended interval running to long.MaxValue.
            /// </summary>
            public IDsAndStartEndTimes(long startTime)
            {
                StartTime = startTime;
                EndTime = long.MaxValue;
                TagsAndIDs = new Dictionary<TagConfigEnum, HashSet<uint>>();
            }
            public IDsAndStartEndTimes(long startTime, long endTime)
            {
                StartTime = startTime;
                EndTime = endTime;
                TagsAndIDs = new Dictionary<TagConfigEnum, HashSet<uint>>();
            }
            /// <summary>
            /// Copies each tag's set into a new set, so later additions do not touch the passed
            /// dictionary.
            /// </summary>
            public IDsAndStartEndTimes(long startTime, long endTime, Dictionary<TagConfigEnum, HashSet<uint>> tagsAndIDs)
            {
                StartTime = startTime;
                EndTime = endTime;
                TagsAndIDs = new Dictionary<TagConfigEnum, HashSet<uint>>();
                foreach (KeyValuePair<TagConfigEnum, HashSet<uint>> item in tagsAndIDs)
                {
                    TagsAndIDs.Add(item.Key, new HashSet<uint>());
                    foreach (uint id in item.Value)
                    {
                        TagsAndIDs[item.Key].Add(id);
                    }
                }
            }
            /// <summary>
            /// Each AddChannels overload unions IDs into the tag's set and creates the set on first
            /// use; duplicate IDs are absorbed by the HashSet.
            /// </summary>
            public void AddChannels(TagConfigEnum tag, uint id)
            {
                if (!TagsAndIDs.ContainsKey(tag))
                {
                    TagsAndIDs.Add(tag, new HashSet<uint>());
                }
                TagsAndIDs[tag].Add(id);
            }
            public void AddChannels(TagConfigEnum tag, HashSet<uint> ids)
            {
                if (!TagsAndIDs.ContainsKey(tag))
                {
                    TagsAndIDs.Add(tag, new HashSet<uint>());
                }
                foreach (uint id in ids)
                {
                    TagsAndIDs[tag].Add(id);
                }
            }
            public void AddChannels(Dictionary<TagConfigEnum, HashSet<uint>> tagsAndIds)
            {
                foreach (TagConfigEnum tag in tagsAndIds.Keys)
                {
                    if (!TagsAndIDs.ContainsKey(tag))
                    {
                        TagsAndIDs.Add(tag, new HashSet<uint>());
                    }
                    foreach (uint id in tagsAndIds[tag])
                    {
                        TagsAndIDs[tag].Add(id);
                    }
                }
            }
            /// <summary>
            /// Two instances are equal when both times match, both have the same number of tags,
            /// and each of other's IDs is present under the same tag here.
            /// </summary>
            public override bool Equals(object obj)
            {
                IDsAndStartEndTimes other = obj as IDsAndStartEndTimes;
                if (other == null) return false;
                if (!StartTime.Equals(other.StartTime)) return false;
                if (!EndTime.Equals(other.EndTime)) return false;
                if (TagsAndIDs.Keys.Count != other.TagsAndIDs.Keys.Count) return false;
                foreach (TagConfigEnum tag in other.TagsAndIDs.Keys)
                {
                    if (!TagsAndIDs.ContainsKey(tag)) return false;
                    foreach (uint id in other.TagsAndIDs[tag])
                    {
                        if (!TagsAndIDs[tag].Contains(id)) return false;
                    }
                }
                return true;
            }
            /// <summary>
            /// Hashing on StartTime alone stays consistent with Equals, since equal instances share
            /// StartTime.
            /// </summary>
            public override int GetHashCode()
            {
                return StartTime.GetHashCode();
            }
            /// <summary>
            /// Orders by StartTime only; instances with equal starts compare as 0 whatever their
            /// ends.
            /// </summary>
            public int CompareTo(object obj)
            {
                IDsAndStartEndTimes other = obj as IDsAndStartEndTimes;
                if (StartTime < other.StartTime) return -1;
                if (StartTime > other.StartTime) return 1;
                return 0;
            }
        }
    }
}
