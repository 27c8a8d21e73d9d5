/*
 * Builds and serves a lock-guarded index that maps an electrical line ID to a TagsCollection
 * holding, per tag, the channel time ranges assigned to that line. BuildNetworkCollection and
 * BuildFeederCollection walk channel configuration entries whose value is a line ID. For each
 * entry they find its exact configuration period, fetch the channel's tag configurations inside
 * it, clip the first and last tag to the period and store each range through
 * AddChannelDataToCollection, then finalize every TagsCollection. The query methods take the
 * shared read lock, look up the line's TagsCollection, and either delegate to it or scan its
 * time-ordered lists of related network IDs and topologies; a time matches a period when it lies
 * in [StartTime, EndTime) or in the gap before that period. Channel answers are then cut down to
 * the spans in which the channel's STD_ENABLED setting is true, and Dispose releases the lock
 * after the queries are done.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID
{
    public class ElectricalCollection : IDisposable
    {
        #region private fields
        /// <summary>
        /// Keyed by electrical line ID; each value holds all tag, related-ID and topology data of
        /// that line. Entries are added only in AddChannelDataToCollection and removed only by
        /// Clear, so a second build call adds to what is already here.
        /// </summary>
        private Dictionary<uint, TagsCollection> _configurationsData = null;
        /// <summary>
        /// Guards _configurationsData: AddChannelDataToCollection and Clear take the write lock,
        /// and the getters take the read lock. It is made with the default constructor, so it is
        /// non-recursive and a thread that already holds it cannot enter it again.
        /// </summary>
        private ReaderWriterLockSlim _lock = null;
        #endregion

        #region public methods
        /// <summary>
        /// Empty constractor.
        /// </summary>
        public ElectricalCollection()
        {
            _configurationsData = new Dictionary<uint, TagsCollection>();
            _lock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// Indexes network lines. Each list entry carries a channel ID and a uint line ID as its
        /// value. Entries whose ID is 0, whose exact configuration period cannot be found, or which
        /// have no tags left after the phase filter add nothing. For each remaining tag
        /// configuration, the channel's time range is stored under the line ID and tag, and
        /// InitCollectionsNetworkCase then runs on every TagsCollection in the index, including
        /// ones added by earlier builds.
        /// </summary>
        public void BuildNetworkCollection(List<ChannelConfigurationStruct> networkConfigurationsList, IDConfigurationCollection<BaseValue> channelsConfigurations)
        {

            if (networkConfigurationsList == null)
            {
                throw new ArgumentNullException("electricalConfigurationsList");
            }

            if (channelsConfigurations == null)
            {
                throw new ArgumentNullException("channelsConfigurations");
            }


            // Entries are handled one by one: the empty catch below means that any exception
            // raised for one entry drops the rest of that entry, while ranges it already added
            // stay in the index and later entries still run.
            for (int i = 0; i < networkConfigurationsList.Count; i++)
            {
                try
                {


                    ChannelConfigurationStruct currConfig = networkConfigurationsList[i];

                    // There is no type check here: if the value is not a FENROBEXValue<uint>, the
                    // member access throws and the catch skips the entry.
                    uint electricalID = (currConfig.ValueAndTime.Value as FENROBEXValue<uint>).Value;

                    // Is disabled
                    if (electricalID == 0)
                    {
                        continue;
                    }

                    // Elecrical Config value.
                    ConfigurationValueAndTimes<BaseValue> channelElectricalConfig = null;
                    // The lookup needs a setting of the same channel and configuration type that
                    // starts exactly at this entry's StartTime. Its StartTime and EndTime become
                    // the period in which tags are collected and to which the first and last tag
                    // are clipped.
                    if (FindEndTimeOfElectricalConfiguration(channelsConfigurations, currConfig, out channelElectricalConfig) == false)
                    {
                        continue;
                    }

                    // All tags configurations for current elecrical.
                    List<ConfigurationValueAndTimes<BaseValue>> tagConfigurations = GetTagList(channelsConfigurations, currConfig.ChannelID, channelElectricalConfig.StartTime, channelElectricalConfig.EndTime);

                    List<ConfigurationValueAndTimes<BaseValue>> onlyCurrentTagsConfigurations = new List<ConfigurationValueAndTimes<BaseValue>>();

                    // Keeps only the tags for which TagPhaseUtils.IsTagOfCurrentType returns
                    // false; the other tags of this channel in the period are not stored for
                    // network lines. A tag value that is not a byte value makes GetTagValue throw,
                    // which skips the whole entry.
                    for (int j = 0; j < tagConfigurations.Count; j++)
                    {
                        if (!TagPhaseUtils.IsTagOfCurrentType(GetTagValue(tagConfigurations[j])))
                        {
                            onlyCurrentTagsConfigurations.Add(tagConfigurations[j]);
                        }
                    }

                    // No tags found.
                    if (onlyCurrentTagsConfigurations.Count == 0)
                    {
                        continue;
                    }

                    for (int j = 0; j < onlyCurrentTagsConfigurations.Count; j++)
                    {
                        // Get the tag Value.
                        TagConfigEnum tagValue = GetTagValue(onlyCurrentTagsConfigurations[j]);
                        long channelIDStart;
                        long channelIDEnd;

                        // The first and last flags refer to the filtered list, so only its first
                        // tag's start and its last tag's end can be clipped to the electrical
                        // period, while tags in between keep their own times. With a single tag,
                        // both flags are true.
                        bool isLastConfigInList = false;
                        if (onlyCurrentTagsConfigurations.Count - 1 == j)
                        {
                            isLastConfigInList = true;
                        }
                        bool isFirstTagInList = false;
                        if (j == 0)
                        {
                            isFirstTagInList = true;
                        }
                        // Get the start and end times. to know if we need to duplicate the times start.
                        ConfigStartAndEndTime(channelElectricalConfig, onlyCurrentTagsConfigurations[j], isFirstTagInList, isLastConfigInList, out channelIDStart, out channelIDEnd);

                        // Build out object.
                        IDAndStartEndTimes currDataList = new IDAndStartEndTimes(currConfig.ChannelID, channelIDStart, channelIDEnd);

                        // adding to collection.
                        AddChannelDataToCollection(electricalID, tagValue, currDataList);
                    }
                }
                catch
                {

                }
            }

            // Sort and connect the channels.
            foreach (TagsCollection configCollection in _configurationsData.Values)
            {
                // Called once per TagsCollection after the loop, so each one holds every range
                // added by this call before InitCollectionsNetworkCase works on it.
                configCollection.InitCollectionsNetworkCase();
            }
        }

        /// <summary>
        ///  Build configurations collection as defined by parameter.
        /// </summary>
        /// <param name="feederConfigurationsList">Feeder configurations list.</param>
        /// <param name="channelsConfigurations">Channels configurations.</param>
        public void BuildFeederCollection(List<ChannelConfigurationStruct> feederConfigurationsList, IDConfigurationCollection<BaseValue> channelsConfigurations)
        {

            if (feederConfigurationsList == null)
            {
                throw new ArgumentNullException("electricalConfigurationsList");
            }

            if (channelsConfigurations == null)
            {
                throw new ArgumentNullException("channelsConfigurations");
            }

            // Follows the same per-entry steps as the network build, with two differences: the
            // line ID is type-checked before use, and no tag is filtered out by phase. An
            // exception for one entry is swallowed by the catch and only skips that entry's
            // remaining ranges.
            for (int i = 0; i < feederConfigurationsList.Count; i++)
            {
                try
                {


                    // Get the elecrical id.
                    ChannelConfigurationStruct currConfig = feederConfigurationsList[i];
                    // A value of another type yields null here, and the entry is skipped without
                    // an exception.
                    FENROBEXValue<uint> feederIDValue = currConfig.ValueAndTime.Value as FENROBEXValue<uint>;
                    if (feederIDValue == null)
                    {
                        continue;
                    }
                    uint electricalID = feederIDValue.Value;

                    // Is disabled
                    if (electricalID == 0)
                    {
                        continue;
                    }

                    // Elecrical Config value.
                    ConfigurationValueAndTimes<BaseValue> feederConfig = null;
                    if (FindEndTimeOfElectricalConfiguration(channelsConfigurations, currConfig, out feederConfig) == false)
                    {
                        continue;
                    }

                    // All tags configurations for current elecrical.
                    List<ConfigurationValueAndTimes<BaseValue>> tagConfigurations = GetTagList(channelsConfigurations, currConfig.ChannelID, feederConfig.StartTime, feederConfig.EndTime);

                    // Every tag configuration in the period is stored. For example, a channel
                    // whose tags are [50–200] and [200–600] inside an electrical period of 100–500
                    // adds the ranges 100–200 and 200–500.
                    for (int j = 0; j < tagConfigurations.Count; j++)
                    {
                        // Get the tag Value.
                        TagConfigEnum tagValue = GetTagValue(tagConfigurations[j]);
                        long channelIDStart;
                        long channelIDEnd;

                        bool isLastConfigInList = false;
                        if (tagConfigurations.Count - 1 == j)
                        {
                            isLastConfigInList = true;
                        }
                        bool isFirstTagInList = false;
                        if (j == 0)
                        {
                            isFirstTagInList = true;
                        }
                        // Get the start and end times. to know if we need to duplicate the times start.
                        ConfigStartAndEndTime(feederConfig, tagConfigurations[j], isFirstTagInList, isLastConfigInList, out channelIDStart, out channelIDEnd);

                        // Build out object.
                        IDAndStartEndTimes currDataList = new IDAndStartEndTimes(currConfig.ChannelID, channelIDStart, channelIDEnd);

                        // adding to collection.
                        AddChannelDataToCollection(electricalID, tagValue, currDataList);
                    }
                }
                catch
                {

                }
            }

            // Sort and connect the channels.
            foreach (TagsCollection configCollection in _configurationsData.Values)
            {
                // Unlike the network case, the final step is also given the channel
                // configurations.
                configCollection.InitCollectionsFeederCase(channelsConfigurations);
            }
        }

        /// <summary>
        ///  Get sorted configurations list of specific tag according to electrical id.
        /// </summary>
        /// <param name="electricalID">Electrical ID</param>
        /// <param name="tag">Tag</param>
        /// <param name="startTime">Start time stamp.</param>
        /// <param name="endTime">End time stamp.</param>
        /// <param name="result">Result sorted configurations list.</param>
        /// <returns>true if the times is valid, otherwise false.</returns>
        public bool GetChannels(uint electricalID, TagConfigEnum tag, long startTime, long endTime, IDConfigurationCollection<BaseValue> configurationCacheChannel, out ElectricalChannelDataListSortedByTime result)
        {
            // validation tests.
            if (electricalID < 0)
            {
                throw new ArgumentException("electricalID must be positive value");
            }

            // These range rules are checked before locking: startTime may be 0 and endTime may
            // equal startTime, while a negative start or a reversed range throws instead of
            // returning false.
            if (startTime < 0)
            {
                throw new ArgumentException("Start time must be positive value");
            }

            if (endTime < startTime)
            {
                throw new ArgumentException("End time must be gratter then the start time.");
            }

            // result stays null on both false paths below.
            result = null;

            // All reads of the dictionary and of the TagsCollection happen under the read lock, so
            // a concurrent AddChannelDataToCollection or Clear waits until this lookup ends.
            _lock.EnterReadLock();

            try
            {

                // The electical id not exists.
                if (!_configurationsData.ContainsKey(electricalID))
                {
                    return false;
                }



                ElectricalChannelDataListSortedByTime tmpResult;

                // The elecrical exists, but the times not valid or the tag doesn't exists.
                if (!_configurationsData[electricalID].GetTagConfigurations(tag, startTime, endTime, out tmpResult))
                {
                    return false;
                }

                bool isDisabled;
                // Cuts the tag's channel ranges down to the times the channels are enabled.
                // isDisabled is not read, so the method also returns true when every channel was
                // disabled in the range, with result holding an empty list.
                GetConfigurationsOnlyWhenChannelEnable(configurationCacheChannel, tmpResult, out result, out isDisabled);

                return true;

            }
            finally
            {
                _lock.ExitReadLock();
            }
        }
                /// <summary>
        /// Get list of all the existing tags for the requiered electrical id.
        /// </summary>
        /// <param name="electricalID">Electrical ID.</param>
        /// <returns>List of existing tags.</returns>
        public bool GetMostUpdatedExsitingTag(uint electricalID, out List<TagConfigEnum> res)
        {
            _lock.EnterReadLock();

            try
            {
                // res is set before any return, so callers get an empty list rather than null when
                // the line ID is unknown.
                res = new List<TagConfigEnum>();

                if (electricalID < 0)
                {
                    return false;
                }

                // Is disabled
                if (!_configurationsData.ContainsKey(electricalID))
                {
                    return false;
                }

                // Get the list of tags for the period.
                res = _configurationsData[electricalID].GetMostUpdatedExistingTags();

                return true;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }


        /// <summary>
        ///  Get the most updated channel of specific tag according to electrical id.
        /// </summary>
        /// <param name="electricalID">Electrical ID</param>
        /// <param name="tag">Tag</param>
        /// <param name="channelTimeRange">Result channel and time range.</param>
        /// <returns>true if the channel was found and enabled, otherwise false.</returns>
        public bool TryGetMostUpdatedChannel(uint electricalID, TagConfigEnum tag, IDConfigurationCollection<BaseValue> configurationCacheChannel, out IDAndStartEndTimes channelTimeRange)
        {
            // This is set before locking, so it is null on every false path, including the
            // exception path.
            channelTimeRange = null;
            _lock.EnterReadLock();

            try
            {
                // validation tests.
                if (electricalID < 0)
                {
                    return false;
                }

                // The elecrical id not exists.
                if (!_configurationsData.ContainsKey(electricalID))
                {
                    return false;
                }
                // If GetMostUpdated returns null, reading its ID in the enabled check throws, and
                // the catch turns that into false.
                IDAndStartEndTimes channelIDTimeRangeResult = _configurationsData[electricalID].GetMostUpdated(tag);

                bool isDisabled;
                // Replaces the stored range with the part that overlaps the channel's STD_ENABLED
                // setting. It becomes null when that setting is false, is not a bool, or starts
                // after the range ends.
                GetConfigurationsOnlyWhenChannelEnableMostUpdated(configurationCacheChannel, channelIDTimeRangeResult, out channelTimeRange, out isDisabled);

                // In GetConfigurationsOnlyWhenChannelEnableMostUpdated, a null result and
                // isDisabled true always come together, so this check and the next reject the same
                // cases.
                if (channelTimeRange == null)
                {
                    return false;
                }

                if (isDisabled)
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                // Every exception inside the lock, including ones from the TagsCollection or the
                // channel configuration cache, becomes false, and the finally still releases the
                // lock.
                return false;
            }
            finally
            {
                _lock.ExitReadLock();
            }


        }



        /// <summary>
        /// Returns a new list built from the current keys; changing it does not change the index.
        /// </summary>
        public List<uint> GetListOfElectricalID()
        {
            return _configurationsData.Keys.ToList();
        }

        /// <summary>
        /// Throws for an unknown line ID instead of returning a sentinel value; the earliest time
        /// comes from the line's TagsCollection.
        /// </summary>
        public long GetEariestTimeStamp(uint electricalID)
        {
            // validation tests.
            if (electricalID < 0)
            {
                throw new ArgumentException("electricalID must be positive value");
            }

            if (!_configurationsData.ContainsKey(electricalID))
            {
                throw new Exception("The electricalID not exists in the collection. electricalID = " + electricalID);
            }

            return _configurationsData[electricalID].GetEarliestTimeStamp();

        }

        /// <summary>
        /// An unknown ID throws; the exception passes through the finally, which releases the read
        /// lock, and then reaches the caller.
        /// </summary>
        public List<TagConfigEnum> GetTagsOfElectricalID(uint electricalID)
        {
            // validation tests.
            if (electricalID < 0)
            {
                throw new ArgumentException("electricalID must be positive value");
            }

            List<TagConfigEnum> result = new List<TagConfigEnum>();

            _lock.EnterReadLock();

            try
            {
                if (!_configurationsData.ContainsKey(electricalID))
                {
                    throw new Exception("The electrical id doesn't exists in the collection. electrical id = " + electricalID);
                }

                result = _configurationsData[electricalID].GetListOfTags();


            }
            finally
            {
                _lock.ExitReadLock();
            }

            return result;
        }
        /// <summary>
        /// Uses the same lookup as GetTagsOfElectricalID, but the tag list comes from
        /// GetListOfTagsAccrodingToTime for the given range, and the range is passed on without
        /// checks.
        /// </summary>
        public List<TagConfigEnum> GetTagsOfElectricalIDAcordingToTime(uint electricalID, long startTime, long endTime)
        {
            // validation tests.
            if (electricalID < 0)
            {
                throw new ArgumentException("electricalID must be positive value");
            }

            List<TagConfigEnum> result = new List<TagConfigEnum>();

            _lock.EnterReadLock();

            try
            {
                if (!_configurationsData.ContainsKey(electricalID))
                {
                    throw new Exception("The electrical id doesn't exists in the collection. electrical id = " + electricalID);
                }

                result = _configurationsData[electricalID].GetListOfTagsAccrodingToTime(startTime, endTime);
            }
            finally
            {
                _lock.ExitReadLock();
            }

            return result;
        }

        /// <summary>
        /// Returns the stored TagsCollection itself, so the caller keeps working on the same object
        /// after the read lock is released. An unknown ID gives null.
        /// </summary>
        public TagsCollection GetTagsCollection(uint electricalID)
        {
            // validation tests.
            if (electricalID < 0)
            {
                throw new ArgumentException("electricalID must be positive value");
            }

            _lock.EnterReadLock();
            TagsCollection result;
            try
            {
                if (!_configurationsData.ContainsKey(electricalID))
                {
                    return null ;
                }

                result = _configurationsData[electricalID];
            }
            finally
            {
                _lock.ExitReadLock();
            }

            return result;
        }

                /// <summary>
        /// Get a network id that related to the feeder.
        /// </summary>
        /// <param name="startTime">Start time.</param>
        /// <param name="netID">Network result id.</param>
        /// <returns>true if the network exists, otherwise false.</returns>
        public bool GetFirstNetworkIDOfFeeder(uint feederID, long startTime, out uint netID)
        {
            _lock.EnterReadLock();
            try
            {
                // netID is 0 on the false return. An unknown feeder throws through the finally to
                // the caller, since there is no catch.
                netID = 0;

                if (!_configurationsData.ContainsKey(feederID))
                {
                    throw new Exception("feeder not exists");
                }

                // ReletedElecricalIDS is scanned in list order, and each gap test uses the
                // previous entry's EndTime, so the scan takes the entries as ordered by time.
                List<IDAndStartEndTimes> lst = _configurationsData[feederID].ReletedElecricalIDS;
                // This starts at 0 for the first entry, so a startTime before the first period
                // counts as lying in the gap before it.
                long prevConfigEndTime = 0;

                // Example with periods [100–200) ID 7 and [300–400) ID 9: startTime 150 matches
                // the first period and gives 7. startTime 200 is past the exclusive end and falls
                // in the gap 200–300, giving 9. startTime 50 lies in the gap 0–100 and gives 7.
                // startTime 450 matches nothing and returns false.
                for (int i = 0; i < lst.Count; i++)
                {
                    if(startTime >= lst[i].StartTime && startTime < lst[i].EndTime)
                    {
                        netID = lst[i].ID;
                        return true;
                    }

                    if (startTime >= prevConfigEndTime && startTime < lst[i].StartTime)
                    {
                        netID = lst[i].ID;
                        return true;
                    }
                    prevConfigEndTime = lst[i].EndTime;
                }

                return false;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }
               

                /// <summary>
        /// Get a network id that related to the feeder.
        /// </summary>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <param name="netID">Network result id.</param>
        /// <returns>true if the network exists, otherwise false.</returns>
        public bool GetLastNetworkIDOfFeeder(uint feederID,long startTime, long endTime, out uint netID)
        {
            _lock.EnterReadLock();
            try
            {
                netID = 0;

                if (!_configurationsData.ContainsKey(feederID))
                {
                    throw new Exception("feeder not exists");
                }

                List<IDAndStartEndTimes> lst = _configurationsData[feederID].ReletedElecricalIDS;
                // This pre-check handles a range that starts before the first period and reaches
                // into it: it picks the first network without returning.
                if (lst.Count > 0)
                {
                    if (startTime < lst[0].StartTime && lst[0].StartTime < endTime)
                    {
                        netID = lst[0].ID;
                    }
                }
                long prevConfigEndTime = 0;

                // The loop never breaks: each period that contains startTime, or follows a gap
                // containing it, writes netID. Example with [100–200) ID 7 and [300–400) ID 9:
                // range 150–350 gives 7, range 250–350 gives 9, and range 250–280 returns false
                // because it ends by 300.
                for (int i = 0; i < lst.Count; i++)
                {
                    if (startTime >= lst[i].StartTime && startTime < lst[i].EndTime)
                    {
                        netID = lst[i].ID;
                    }

                    // The range starts in a gap. If it also ends by the start of the next period,
                    // the result is false. Otherwise the answer moves on to that network.
                    if (startTime >= prevConfigEndTime && startTime < lst[i].StartTime)
                    {
                        if (endTime <= lst[i].StartTime)
                        {
                            return false;
                        }
                        netID = lst[i].ID;
                    }
                    prevConfigEndTime = lst[i].EndTime;
                }

                // If netID is still 0, no period or gap matched, for example when startTime is at
                // or after the last period's EndTime.
                if(netID == 0)
                {
                    return false;
                }

                return true;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }




        public bool GetMostUpdatedNetworkIDOfFeeder(uint feederID, out uint netID)
        {
            _lock.EnterReadLock();
            try
            {
                netID = 0;

                if (!_configurationsData.ContainsKey(feederID))
                {
                    throw new Exception("feeder not exists");
                }

                // The last entry of ReletedElecricalIDS is taken as the most updated one. An
                // unknown feeder or an empty list throws inside the try, and the catch turns it
                // into false with netID 0.
                List<IDAndStartEndTimes> lst = _configurationsData[feederID].ReletedElecricalIDS;
                if(lst.Count == 0)
                {
                    throw new Exception("network dont exists");
                }

                netID = lst.Last().ID;

                return true;
            }
            catch (Exception ex)
            {
                netID = 0;
                return false;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }
                /// <summary>
        /// Get list of networkid's according to feeder id.
        /// </summary>
        /// <param name="feederID">Feeder id.</param>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <param name="netIDLists">Network id reslt list.</param>
        /// <returns>true if the network exists, otherwise false.</returns>
        public bool GetNetworkIDOfFeederByTime(uint feederID, long startTime, long endTime, out List<IDAndStartEndTimes> netIDLists)
        {
            netIDLists = null;

            _lock.EnterReadLock();
            try
            {
                // netIDLists is replaced by an empty list inside the lock before any check. Every
                // false return, including the unknown-feeder exception caught below, therefore
                // leaves an empty list rather than null.
                netIDLists = new List<IDAndStartEndTimes>();



                if (!_configurationsData.ContainsKey(feederID))
                {
                    throw new Exception("feeder not exists");
                }

                List<IDAndStartEndTimes> lst = _configurationsData[feederID].ReletedElecricalIDS;
                long prevConfigEndTime = 0;



                // The first pass finds the period that contains startTime, or that follows the gap
                // containing it. A range lying wholly inside a gap, so that endTime is at or
                // before the next StartTime, leaves startIndex at -1 and returns false.
                int startIndex = -1;
                for (int i = 0; i < lst.Count; i++)
                {
                    if (startTime >= lst[i].StartTime && startTime < lst[i].EndTime)
                    {

                        startIndex = i;
                        break;
                    }

                    if (startTime >= prevConfigEndTime && startTime < lst[i].StartTime)
                    {
                        if (endTime <= lst[i].StartTime)
                        {
                            break;
                        }

                        startIndex = i;
                        break;
                    }
                    prevConfigEndTime = lst[i].EndTime;
                }

                if (startIndex == -1)
                {
                    return false;
                }

                // The second pass collects periods from startIndex onward. prevConfigEndTime still
                // holds the EndTime of the period before startIndex (0 if there is none), because
                // the first pass broke before updating it, so the first gap test here checks the
                // right gap.
                for (int i = startIndex; i < lst.Count; i++)
                {
                    // endTime matches a period in (StartTime, EndTime], so a range that ends
                    // exactly at a period's StartTime does not include that period.
                    if (endTime > lst[i].StartTime && endTime <= lst[i].EndTime)
                    {


                        IDAndStartEndTimes resultNetconfig = new IDAndStartEndTimes(lst[i]);
                        netIDLists.Add(resultNetconfig);
                        return true;
                    }


                    // An endTime in the gap before this period stops the collection without adding
                    // this period. Example with A [100–200), B [300–400), C [500–600): range
                    // 150–350 returns A and B, range 150–250 returns only A, and range 150–700
                    // runs off the end and returns A, B and C.
                    if (endTime >= prevConfigEndTime && endTime < lst[i].StartTime)
                    {
                        return true;
                    }
                    prevConfigEndTime = lst[i].EndTime;
                    // Stored entries are not handed out: each result is a new IDAndStartEndTimes
                    // built from the stored one.
                    IDAndStartEndTimes netConfig = new IDAndStartEndTimes(lst[i]);
                    netIDLists.Add(netConfig);
                }

                if (netIDLists.Count > 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Catches the unknown-feeder exception thrown above and any other failure;
                // netIDLists keeps whatever was added before the failure.
                return false;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        /// <summary>
        /// Get a topology object related to a spesific feeder id.
        /// </summary>
        /// <param name="feederID">Feeder id.</param>
        /// <param name="topology">Topology object result.</param>
        /// <returns>true if the topology exists, otherwise false.</returns>
        public bool GetMostUpdatedTopologyOfFeeder(uint feederID, out TopologyAndStartEndTime topology)
        {
            // Uses the same pattern as GetMostUpdatedNetworkIDOfFeeder, but on TopologiesList: the
            // last entry is the answer, and an unknown feeder or an empty list becomes false with
            // topology null through the catch.
            _lock.EnterReadLock();
            try
            {
                if (!_configurationsData.ContainsKey(feederID))
                {
                    throw new Exception("feeder not exists");
                }

                List<TopologyAndStartEndTime> toplogyList = _configurationsData[feederID].TopologiesList;
                if (toplogyList.Count == 0)
                {
                    throw new Exception("topology not exists");
                }

                topology = toplogyList.Last();

                return true;
            }
            catch (Exception ex)
            {
                topology = null;
                return false;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }
        /// <summary>
        /// Finds the topology in force at startTime, or the next one when startTime falls in a gap;
        /// endTime takes no part in the choice. Unlike the network lookups, an unknown feeder
        /// returns false directly instead of throwing.
        /// </summary>
        public bool GetFirstRelevantTopologyOfFeederByTime(uint feedrId, long startTime, long endTime, out TopologyEnum topology)
        {
            _lock.EnterReadLock();
            // Callers also receive WYE on every false return, so only the returned bool tells a
            // match from a miss.
            topology = TopologyEnum.WYE;

            try
            {
                List<TopologyAndStartEndTime> resultTopologyLst = new List<TopologyAndStartEndTime>();


                // The feeder not exists.
                if (!_configurationsData.ContainsKey(feedrId))
                {
                    return false;
                }


                List<TopologyAndStartEndTime> lst = _configurationsData[feedrId].TopologiesList;
                long prevConfigEndTime = 0;



                // With topologies [100–200) and [300–400), startTime 250 picks the second one; a
                // startTime at or after the last EndTime leaves startIndex at -1.
                int startIndex = -1;
                for (int i = 0; i < lst.Count; i++)
                {
                    if (startTime >= lst[i].StartTime && startTime < lst[i].EndTime)
                    {

                        startIndex = i;
                        break;
                    }

                    if (startTime >= prevConfigEndTime && startTime < lst[i].StartTime)
                    {

                        startIndex = i;
                        break;
                    }
                    prevConfigEndTime = lst[i].EndTime;
                }

                if (startIndex == -1)
                {
                    return false;
                }

                topology = lst[startIndex].Topology;
                return true;
              }

            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }
        /// <summary>
        /// Finds the topology in force at endTime by scanning forward from the period chosen for
        /// startTime, using the same first pass as GetFirstRelevantTopologyOfFeederByTime.
        /// </summary>
        public bool GetLastRelevantTopologyOfFeederByTime(uint feedrId, long startTime, long endTime, out TopologyEnum topology)
        {
            _lock.EnterReadLock();
            topology = TopologyEnum.WYE;

            try
            {
                List<TopologyAndStartEndTime> resultTopologyLst = new List<TopologyAndStartEndTime>();


                // The feeder not exists.
                if (!_configurationsData.ContainsKey(feedrId))
                {
                    return false;
                }


                List<TopologyAndStartEndTime> lst = _configurationsData[feedrId].TopologiesList;
                long prevConfigEndTime = 0;



                int startIndex = -1;
                for (int i = 0; i < lst.Count; i++)
                {
                    if (startTime >= lst[i].StartTime && startTime < lst[i].EndTime)
                    {

                        startIndex = i;
                        break;
                    }

                    if (startTime >= prevConfigEndTime && startTime < lst[i].StartTime)
                    {
                        startIndex = i;
                        break;
                    }
                    prevConfigEndTime = lst[i].EndTime;
                }

                if (startIndex == -1)
                {
                    return false;
                }

                // Example with T1 [100–200) and T2 [300–400): range 150–350 gives T2 because 350
                // lies in (300, 400]. Range 150–250 gives T1, the last period passed before the
                // gap holding endTime. Range 250–280 returns false because nothing was collected
                // before that gap. Range 150–900 gives T2 after running off the end.
                for (int i = startIndex; i < lst.Count; i++)
                {
                    if (endTime > lst[i].StartTime && endTime <= lst[i].EndTime)
                    {


                        topology = lst[i].Topology;

                        return true;
                    }


                    // In the gap case, only periods already passed count; the period after the gap
                    // is never chosen.
                    if (endTime >= prevConfigEndTime && endTime < lst[i].StartTime)
                    {
                        if(resultTopologyLst.Count > 0)
                        {
                            topology = resultTopologyLst.Last().Topology;
                            return true;
                        }

                        return false;
                    }
                    prevConfigEndTime = lst[i].EndTime;
                    TopologyAndStartEndTime tmpTopology = new TopologyAndStartEndTime(lst[i]);
                    resultTopologyLst.Add(tmpTopology);
                }

                if (resultTopologyLst.Count > 0)
                {
                    topology = resultTopologyLst.Last().Topology;
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns every topology period that overlaps the range, using the same two passes as
        /// GetNetworkIDOfFeederByTime but without a catch. An unknown feeder throws to the caller
        /// after the finally releases the lock.
        /// </summary>
        public bool GetTopologiesOfFeederByTime(uint feederID, long startTime, long endTime, out List<TopologyAndStartEndTime> topologiesList)
        {
            _lock.EnterReadLock();
            try
            {
                topologiesList = new List<TopologyAndStartEndTime>();

                if (!_configurationsData.ContainsKey(feederID))
                {
                    throw new Exception("feeder not exists");
                }

                List<TopologyAndStartEndTime> lst = _configurationsData[feederID].TopologiesList;
                long prevConfigEndTime = 0;

                int startIndex = -1;
                for (int i = 0; i < lst.Count; i++)
                {
                    if (startTime >= lst[i].StartTime && startTime < lst[i].EndTime)
                    {

                        startIndex = i;
                        break;
                    }

                    if (startTime >= prevConfigEndTime && startTime < lst[i].StartTime)
                    {

                        startIndex = i;
                        break;
                    }
                    prevConfigEndTime = lst[i].EndTime;
                }

                if (startIndex == -1)
                {
                    return false;
                }

                // Each listed entry is a new TopologyAndStartEndTime built from the stored one,
                // and the period holding endTime in (StartTime, EndTime] is the last one added.
                for (int i = startIndex; i < lst.Count; i++)
                {
                    if (endTime > lst[i].StartTime && endTime <= lst[i].EndTime)
                    {


                        TopologyAndStartEndTime resultTopology = new TopologyAndStartEndTime(lst[i]);
                        topologiesList.Add(resultTopology);
                        return true;
                    }


                    if (endTime >= prevConfigEndTime && endTime < lst[i].StartTime)
                    {
                        return true;
                    }
                    prevConfigEndTime = lst[i].EndTime;
                    TopologyAndStartEndTime topology = new TopologyAndStartEndTime(lst[i]);
                    topologiesList.Add(topology);
                }

                if (topologiesList.Count > 0)
                {
                    return true;
                }
                return false;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }





        /// <summary>
        /// Get time stamps sorted array that contains all the valid times stamps from the most updated time period, taking into account the channel configuration.
        /// </summary>
        /// <returns>time stamps sorted array, otherwise null.</returns>
        public void GetLastAvilableTimesOfElectricalID(uint electricalID, out ElectricalAvilableTimeInfo res)
        {
            // The value comes from GetMostUpdatedElectricalValidTime. An unknown line ID throws
            // inside the try, and the catch turns it, like any other failure, into res null.
            _lock.EnterReadLock();

            try
            {
                // The electical id not exists.
                if (!_configurationsData.ContainsKey(electricalID))
                {
                    throw new Exception("The electrical id doesn't exists in the collection. electrical id = " + electricalID);
                }

                res =  _configurationsData[electricalID].GetMostUpdatedElectricalValidTime();

                return;

            }
            catch (Exception ex)
            {
                res = null;
                return;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        /// <summary>
        /// Get time stamps sorted array that contains all the valid times stamps relevant to the time range.
        /// </summary>
        /// <returns>time stamps sorted array, otherwise null.</returns>
        public ElectricalAvilableTimeInfo GetLastAvilableTimesOfElectricalIDByTime(uint electricalID, long startTime, long endTime)
        {
            // Uses the same guard and null-on-failure rule as GetLastAvilableTimesOfElectricalID,
            // and passes the range to GetLastElecticalValidTimes without checks.
            _lock.EnterReadLock();

            try
            {
                // The electical id not exists.
                if (!_configurationsData.ContainsKey(electricalID))
                {
                    throw new Exception("The electrical id doesn't exists in the collection. electrical id = " + electricalID);
                }

                return _configurationsData[electricalID].GetLastElecticalValidTimes(startTime, endTime);

            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }


        /// <summary>
        /// This range overload returns the list from GetElecticalValidTimes, or null when the line
        /// ID is unknown or any call throws.
        /// </summary>
        public List<ElectricalAvilableTimeInfo> GetAvilableTimesOfElectricalIDByTime(uint electricalID, long startTime, long endTime)
        {
            _lock.EnterReadLock();

            try
            {
                // The electical id not exists.
                if (!_configurationsData.ContainsKey(electricalID))
                {
                    throw new Exception("The electrical id doesn't exists in the collection. electrical id = " + electricalID);
                }

                return _configurationsData[electricalID].GetElecticalValidTimes(startTime, endTime);

            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }






        /// <summary>
        /// This single-time-stamp overload uses the same guard and null result on failure, and
        /// delegates to the one-argument GetElecticalValidTimes.
        /// </summary>
        public ElectricalAvilableTimeInfo GetAvilableTimesOfElectricalIDByTime(uint electricalID, long timeStamp)
        {
            _lock.EnterReadLock();

            try
            {
                // The electical id not exists.
                if (!_configurationsData.ContainsKey(electricalID))
                {
                    throw new Exception("The electrical id doesn't exists in the collection. electrical id = " + electricalID);
                }

                return _configurationsData[electricalID].GetElecticalValidTimes(timeStamp);

            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }




        /// <summary>
        /// check existance of a line(feeder or network) in a management system.
        /// </summary>
        /// <param name="electricalID">line id.</param>
        /// <returns>true if the data exsits, false otherwise.</returns>
        public bool isExist(uint electricalID)
        {
            // This is the existence check that reports an unknown line ID as false; the time
            // queries below throw for it instead.
            _lock.EnterReadLock();

            try
            {
                return _configurationsData.ContainsKey(electricalID);
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }


        /// <summary>
        /// check existance of data in a management system.
        /// </summary>
        /// <param name="electricalID">electrical id.</param>
        /// <param name="startTime">start time.</param>
        /// <param name="endTime">end time</param>
        /// <returns>true if the data exsits, false otherwise.</returns>
        public bool IsValidTimesOfElectricalID(uint electricalID, long startTime, long endTime)
        {
            // There is no catch, so an unknown line ID reaches the caller as an exception rather
            // than false; isElecricalIDExistsNow works the same way.
            _lock.EnterReadLock();

            try
            {
                // The electical id not exists.
                if (!_configurationsData.ContainsKey(electricalID))
                {
                    throw new Exception("The electrical id doesn't exists in the collection. electrical id = " + electricalID);
                }

                return _configurationsData[electricalID].isExistsInTimeRange(startTime, endTime);
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        /// <summary>
        /// check if the electrical id exists now.
        /// </summary>
        /// <param name="electricalID">electrical id.</param>
        /// <returns>true if the data exsits, false otherwise.</returns>
        public bool isElecricalIDExistsNow(uint electricalID)
        {
            _lock.EnterReadLock();

            try
            {
                // The electical id not exists.
                if (!_configurationsData.ContainsKey(electricalID))
                {
                    throw new Exception("The electrical id doesn't exists in the collection. electrical id = " + electricalID);
                }

                return _configurationsData[electricalID].isExistsNow();
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }


        /// <summary>
        /// Clear all data from management collection.
        /// </summary>
        public void Clear()
        {
            // The write lock keeps every reader out while the TagsCollections are cleared and
            // removed.
            _lock.EnterWriteLock();
            try
            {
                // clear tags data.
                List<UInt32> lst = _configurationsData.Keys.ToList();
                // Keys are copied first, and each TagsCollection's own Clear runs before the
                // dictionary is emptied, so the call also reaches any instance a caller got
                // earlier from GetTagsCollection.
                foreach (UInt32 item in lst)
                {
                    _configurationsData[item].Clear();
                }

                _configurationsData.Clear();
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }
        /// <summary>
        /// Compares this line's stored data with channel ranges and topologies supplied by the
        /// caller. Null arguments and an unknown line ID throw, and an empty channel list returns
        /// false. The rest of the comparison is done by TagsCollection.ValidateCollection over the
        /// requested range.
        /// </summary>
        public bool ValitadeCollection(uint electricalID, List<IDAndStartEndTimes> v1channelsTimes, IDConfigurationCollection<BaseValue> configurationCacheChannel, List<TopologyAndStartEndTime> v1TopologiesList, long requestedStartTime = 0, long requestedEndTime = long.MaxValue)
        {
            _lock.EnterReadLock();

            try
            {
                if (v1channelsTimes == null)
                {
                    throw new ArgumentNullException("v1channelsTimes");
                }

                if (configurationCacheChannel == null)
                {
                    throw new ArgumentNullException("configurationCacheChannel");
                }

                if (v1TopologiesList == null)
                {
                    throw new ArgumentNullException("v1TopologiesList");
                }

                // The electical id not exists.
                if (!_configurationsData.ContainsKey(electricalID))
                {
                    throw new Exception("the electrical id not exists in the collection");
                }

                if (v1channelsTimes.Count == 0)
                {
                    return false;
                }



                // This is called while this method holds the read lock. GetEariestTimeStamp does
                // not enter the lock itself, so the non-recursive lock is not re-entered.
                long config1EndTime = GetEariestTimeStamp(electricalID);
                // This check applies only when no start was requested (the default 0). Example: if
                // the earliest stored time is 100 and the first supplied channel range starts at
                // 150, the stored data begins earlier and false is returned; with 150 and 100, the
                // call goes on.
                if (requestedStartTime == 0 && config1EndTime < v1channelsTimes[0].StartTime)
                {
                    return false;
                }

                return _configurationsData[electricalID].ValidateCollection(v1channelsTimes, configurationCacheChannel, v1TopologiesList, requestedStartTime, requestedEndTime);
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        /// <summary>
        /// Checks that both objects hold the same number of lines and that every line and tag in
        /// the other object also exists here with an equal tag collection. The other object's
        /// getters take its own lock while this one's read lock is held.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Returning before the lock matters: the loop below calls the other object's locking
            // getters, and if obj were this instance, those calls would try to re-enter this
            // non-recursive lock and throw.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            _lock.EnterReadLock();
            try
            {
                if (obj == null)
                {
                    return false;
                }

                ElectricalCollection currColFunc = obj as ElectricalCollection;

                if (currColFunc == null)
                {
                    return false;
                }

                // Keys are unique, so equal counts plus every other key being found here means
                // both objects hold exactly the same line IDs.
                if (currColFunc.GetListOfElectricalID().Count != _configurationsData.Count)
                {
                    return false;
                }

                // pass all the electrical ID
                foreach (uint electricalID in currColFunc.GetListOfElectricalID())
                {
                    if (!_configurationsData.ContainsKey(electricalID))
                    {
                        return false;
                    }

                    // pass all the tags of electrical ID.
                    foreach (TagConfigEnum tag in currColFunc.GetTagsOfElectricalID(electricalID))
                    {
                        if (!_configurationsData[electricalID].isExist(tag))
                        {
                            return false;
                        }

                        TagsCollection currResTags = currColFunc.GetTagsCollection(electricalID);

                        if (!_configurationsData[electricalID].Equals(currResTags))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        /// <summary>
        /// Builds a new list of channel ranges that holds only the spans in which each channel's
        /// STD_ENABLED value is true, each clipped to its original range. A channel with no
        /// STD_ENABLED setting at all is kept whole. isDisabled is true only when the input had
        /// ranges and none survived; an empty input gives false.
        /// </summary>
        private void GetConfigurationsOnlyWhenChannelEnable(IDConfigurationCollection<BaseValue> configurationCacheChannel, ElectricalChannelDataListSortedByTime neededConfig, out ElectricalChannelDataListSortedByTime finalConfigAndTimeList, out bool isDisabled)
        {
            // Results go into a new ElectricalChannelDataListSortedByTime, and this method does
            // not change neededConfig.
            List<IDAndStartEndTimes> channlLst = neededConfig.SortedDataCopy;
            finalConfigAndTimeList = new ElectricalChannelDataListSortedByTime();


            foreach (IDAndStartEndTimes channel in channlLst)
            {
                uint currChannelID = channel.ID;


                ConfigurationValueAndTimes<BaseValue> tmpConfig;
                //Is there even one setup?
                if (!configurationCacheChannel.TryGetIDConfigurations(currChannelID, StandardConfigurationEnum.STD_ENABLED, out tmpConfig))
                {
                    // A channel with no enable setting at any time is treated as always enabled,
                    // and its range is copied unchanged.
                    finalConfigAndTimeList.Add(new IDAndStartEndTimes(currChannelID, channel.StartTime, channel.EndTime));
                    continue;
                }

                IDConfigurationsSortedByTime<BaseValue> channelEnebledConfigrations;
                // Gets the enable settings that overlap the channel range; each true span among
                // them is added as a separate range.
                configurationCacheChannel.TryGetIDConfigurations(currChannelID, StandardConfigurationEnum.STD_ENABLED, channel.StartTime, channel.EndTime, out channelEnebledConfigrations);
                List<ConfigurationValueAndTimes<BaseValue>> confList = channelEnebledConfigrations.ConfigurationsList;
                for (int i = 0; i < confList.Count; i++)
                {
                    // A setting whose value is not a bool, or is false, adds nothing, so those
                    // stretches drop out of the result.
                    FENROBEXValue<bool> value = confList[i].Value as FENROBEXValue<bool>;
                    if (value == null)
                    {
                        continue;
                    }

                    if (value.Value == false)
                    {
                        continue;
                    }

                    // Clips each span to the channel range. Example: a channel range of 100–500
                    // with settings true 50–200, false 200–300 and true 300–600 gives 100–200 and
                    // 300–500.
                    long startTime = confList[i].StartTime;
                    if (startTime < channel.StartTime)
                    {
                        startTime = channel.StartTime;
                    }
                    long endTime = confList[i].EndTime;

                    if (endTime > channel.EndTime)
                    {
                        endTime = channel.EndTime;
                    }

                    finalConfigAndTimeList.Add(new IDAndStartEndTimes(currChannelID, startTime, endTime));
                }
            }

            // Example: two input ranges that are disabled throughout give an empty result and
            // isDisabled true.
            if (channlLst.Count > 0 && finalConfigAndTimeList.Count == 0)
            {
                isDisabled = true;
                return;
            }

            isDisabled = false;
            return;

        }
        /// <summary>
        /// This single-range form is used by TryGetMostUpdatedChannel. It checks only the one
        /// STD_ENABLED setting returned by the three-argument TryGetIDConfigurations, not every
        /// setting that overlaps the range.
        /// </summary>
        private void GetConfigurationsOnlyWhenChannelEnableMostUpdated(IDConfigurationCollection<BaseValue> configurationCacheChannel, IDAndStartEndTimes neededConfig, out IDAndStartEndTimes finalConfig, out bool isDisabled)
        {
            uint currChannelID = neededConfig.ID;


            ConfigurationValueAndTimes<BaseValue> tmpConfig;
            //Is there even one setup?
            if (!configurationCacheChannel.TryGetIDConfigurations(currChannelID, StandardConfigurationEnum.STD_ENABLED,out tmpConfig))
            {
                // With no enable setting at all, the same IDAndStartEndTimes object is passed back
                // and the channel counts as enabled.
                finalConfig = neededConfig;
                isDisabled = false;
                return;
            }

            FENROBEXValue<bool> value = tmpConfig.Value as FENROBEXValue<bool>;
            if (value != null)
            {
                if (value.Value == true)
                {
                    // A true setting that starts after the range ends does not overlap it.
                    // Example: range 100–500 and a true setting of 300–900 give 300–500, while a
                    // true setting starting at 600 falls through to disabled.
                    if (tmpConfig.StartTime <= neededConfig.EndTime)
                    {
                        long startTime = tmpConfig.StartTime;
                        if (startTime < neededConfig.StartTime)
                        {
                            startTime = neededConfig.StartTime;
                        }
                        long endTime = tmpConfig.EndTime;

                        if (endTime > neededConfig.EndTime)
                        {
                            endTime = neededConfig.EndTime;
                        }

                        finalConfig = new IDAndStartEndTimes(currChannelID, startTime, endTime);
                        isDisabled = false;
                        return;

                    }
                }
            }

             // Reached for a false setting, a non-bool value, or a true setting that starts after
             // the range.
             finalConfig = null;
            isDisabled = true;
            return ;

        }

        #region private methods
        /// <summary>
        /// Tags are stored as byte values and cast to TagConfigEnum. Any other value type makes the
        /// member access throw, which the build loops catch.
        /// </summary>
        private static TagConfigEnum GetTagValue(ConfigurationValueAndTimes<BaseValue> tagConfig)
        {
            return (TagConfigEnum)((tagConfig.Value as FENROBEXValue<byte>).Value);
        }

        /// <summary>
        /// Clips a tag range to the electrical period only at the ends of the tag list: the first
        /// tag's start is raised to the period start, and the last tag's end is lowered to the
        /// period end. Example: period 100–500 with tags 50–200 (first) and 200–600 (last) gives
        /// 100–200 and 200–500. A tag in the middle is never changed, and a lone tag is clipped at
        /// both ends.
        /// </summary>
        private static void ConfigStartAndEndTime(ConfigurationValueAndTimes<BaseValue> channelElectricalConfig, ConfigurationValueAndTimes<BaseValue> tagConfig, bool isFirstTagInList, bool isLastConfigInList, out long startTime, out long endTime)
        {
            // set the tag start time by defult.
            startTime = tagConfig.StartTime;

            // if the current time needs to be the same as the start time, that means the config should not have a gap, so we start with the configuration start time.
            if (isFirstTagInList && channelElectricalConfig.StartTime > tagConfig.StartTime)
            {
                startTime = channelElectricalConfig.StartTime;
            }

            // set the tag end time by defult.
            endTime = tagConfig.EndTime;

            // if the current time needs to be the same as the end time, that means the config should not have a gap.
            if (isLastConfigInList && channelElectricalConfig.EndTime < tagConfig.EndTime)
            {
                endTime = channelElectricalConfig.EndTime;
            }
        }

        /// <summary>
        /// Returns the channel's STD_TAG settings that fall in the given period, in the order
        /// GetIDConfigurations gives them; ConfigStartAndEndTime clips the first and last of that
        /// list.
        /// </summary>
        private static List<ConfigurationValueAndTimes<BaseValue>> GetTagList(IDConfigurationCollection<BaseValue> channelsConfigurations, uint channelID, long startTime, long endTime)
        {
            return channelsConfigurations.GetIDConfigurations(channelID, StandardConfigurationEnum.STD_TAG, startTime, endTime).ConfigurationsList;
        }

        /// <summary>
        /// Looks for the channel setting of the entry's own configuration type whose start equals
        /// the entry's StartTime exactly; a false result makes the build loops skip the entry.
        /// </summary>
        private static bool FindEndTimeOfElectricalConfiguration(IDConfigurationCollection<BaseValue> channelsConfigurations, ChannelConfigurationStruct currConfig, out ConfigurationValueAndTimes<BaseValue> channelElectricalConfig)
        {
            return channelsConfigurations.TryGetIDConfigurationsWithExactTimeStamp(currConfig.ChannelID, currConfig.ConfigType, currConfig.ValueAndTime.StartTime, out channelElectricalConfig);
        }

        /// <summary>
        /// Stores one channel range under a line ID and tag while holding the write lock, so
        /// readers see each added range in one step. The build loops call it once per range without
        /// holding the lock themselves, and they do not use the returned AddTagData flag.
        /// </summary>
        private bool AddChannelDataToCollection(uint electricalID, TagConfigEnum tag, IDAndStartEndTimes channelTimes)
        {
            bool isRes = false;

            _lock.EnterWriteLock();

            try
            {
                // if the electricalID is new, we wil need to allocate a new tag.
                if (!_configurationsData.ContainsKey(electricalID))
                {
                    // On the first range for this line ID, an empty TagsCollection is created, and
                    // it is also visited by the key loop below.
                    _configurationsData.Add(electricalID, new TagsCollection());
                }

                // Before the new range is stored, each line's TagsCollection, in dictionary key
                // order, is given the channel ID and the new StartTime through
                // UpdateEndTimeOfConfigurationInOldPlace. The loop stops at the first one that
                // returns true, so at most one collection reports taking the update.
                foreach (uint electrical in _configurationsData.Keys)
                {
                    if (_configurationsData[electrical].UpdateEndTimeOfConfigurationInOldPlace(channelTimes.ID, channelTimes.StartTime))
                    {
                        break;
                    }
                }


                // adding the data to the object.
                isRes = _configurationsData[electricalID].AddTagData(tag, channelTimes);
            }
            finally
            {
                _lock.ExitWriteLock();
            }

            return isRes;
        }

        /// <summary>
        /// Walks the tag list in order, with prevTime starting at startTime. A tag that starts
        /// after prevTime throws; otherwise prevTime moves to that tag's EndTime, and at the end
        /// the last EndTime must reach endTime. Example: range 100–500 with tags 100–250 and
        /// 300–500 throws at the second tag, while tags 100–300 and 250–500 pass because overlap is
        /// allowed.
        /// </summary>
        private void ValidateTagsTimesWithElectricalConfigurationTime(long startTime, long endTime, List<ConfigurationValueAndTimes<BaseValue>> tagsList)
        {
            // When the Management system requests data, the tag start and end times should suit the electrical config start and end times.
            // This should be validate in the process of finding the electrical.
            long prevTime = startTime;
            for (int i = 0; i < tagsList.Count; i++)
            {
                // if we find a gap, its an internal error, because tags start and end times should suit the current electrical.
                if (tagsList[i].StartTime > prevTime)
                {
                    throw new Exception("There is a gap in the tags configurations times from: " + tagsList[i].StartTime + " To : " + prevTime);
                }

                prevTime = tagsList[i].EndTime;
            }

            if (prevTime < endTime)
            {
                throw new Exception("There is a gap in the tags configurations times from: " + prevTime + " To : " + endTime);
            }
        }
        #endregion
        /// <summary>
        /// Disposes only the lock; any later call that enters _lock throws ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            _lock.Dispose();
        }
    }
}
