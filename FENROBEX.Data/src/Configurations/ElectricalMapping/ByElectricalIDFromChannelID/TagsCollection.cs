/*
 * Keeps, for each tag, a time-sorted list of channel IDs with start and end times, and from these
 * builds merged time slices, availability periods and topology periods. Callers fill the tag lists
 * with AddTagData and then run one build path. InitCollectionsFeederCase merges every tag entry
 * into slices and works out a topology per slice, queuing enable and disable updates that it
 * writes back into the channel configurations. InitCollectionsNetworkCase merges slices and
 * records each one as a voltage period. AddRelatedElectricalID pulls clipped slices from other
 * collections by ID. The availability queries read _availableTimes, which is filled only by the
 * network path and by AddRelatedElectricalID, so those paths must run before the queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.UnionDataByTimeUtil;

namespace FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID
{
	/// <summary>
	/// A collection of channels tagged by time ranges.
	/// Each channel is represented with type and starttime and endtime.
	/// </summary>
	public class TagsCollection
	{
		/// <summary>
		/// Electrical IDs gathered by AddRelatedElectricalID, each with the time range it was
		/// requested for; entries with ID 0 are never added.
		/// </summary>
		private List<IDAndStartEndTimes> _reletedElecricalIDS;
		/// <summary>
		/// Maps each tag to its channel entries sorted by time; Count reports the number of tags
		/// here, not the number of entries.
		/// </summary>
		private Dictionary<TagConfigEnum, ElectricalChannelDataListSortedByTime> _tagMapping;
		/// <summary>
		/// Availability periods in the order of the merged slices they came from; entries are
		/// appended, never replaced.
		/// </summary>
		private List<ElectricalAvilableTimeInfo> _availableTimes;
		/// <summary>
		/// Topology periods; InitTopologyList replaces the whole list.
		/// </summary>
		private List<TopologyAndStartEndTime> _topologiesList;
		/// <summary>
		/// Merged slices, each listing the tag and channel pairs active across its range;
		/// GetChannelsAndTagsListByTime reads it and AddRelatedElectricalID extends it.
		/// </summary>
		private List<ChannelAndTagListStartEndTime> _tempChannelsCombineList;

		public TagsCollection()
		{
			_reletedElecricalIDS = new List<IDAndStartEndTimes>();
			_tagMapping = new Dictionary<TagConfigEnum, ElectricalChannelDataListSortedByTime>();
			_availableTimes = new List<ElectricalAvilableTimeInfo>();
			_topologiesList = new List<TopologyAndStartEndTime>();
			_tempChannelsCombineList = new List<ChannelAndTagListStartEndTime>();
		}

		public int Count
		{
			get { return _tagMapping.Count; }
		}

		/// <summary>
		/// Returns the internal list itself, so changes made by a caller show up in this
		/// collection.
		/// </summary>
		public List<IDAndStartEndTimes> ReletedElecricalIDS
		{
			get { return _reletedElecricalIDS; }
		}

		public List<TopologyAndStartEndTime> TopologiesList
		{
			get { return _topologiesList; }
		}

		#region public methods

		/// <summary>
		/// Creates the sorted list for a tag the first time the tag is seen. The result is whatever
		/// the sorted list's Add returns. A null entry is rejected before the dictionary is
		/// touched.
		/// </summary>
		public bool AddTagData(TagConfigEnum tag, IDAndStartEndTimes channelTimes)
		{
			if (channelTimes == null)
			{
				throw new ArgumentNullException("channelTimes");
			}


			if (!_tagMapping.ContainsKey(tag))
			{
				_tagMapping.Add(tag, new ElectricalChannelDataListSortedByTime());
			}

			return _tagMapping[tag].Add(channelTimes);
		}


		/// <summary>
		/// Starts from the current merged slices. For each non-zero ID, it records the ID with its
		/// range and fetches that ID's collection from networksCollection. It clips that
		/// collection's slices to the range and merges them in. Finally it stores the result and
		/// appends one availability entry for every slice in the new merged list.
		/// </summary>
		public void AddRelatedElectricalID(List<IDAndStartEndTimes> networkByTimeList, ElectricalCollection networksCollection)
		{
			if (networkByTimeList == null)
			{
				throw new ArgumentNullException("networkByTimeList");
			}

			// The merge helper takes a ref list of the base element type, so the slices are cast
			// into a new base-typed list here and cast back afterwards, which expects every merged
			// element to be a ChannelAndTagListStartEndTime.
			List<ElementWithStartEndTime> tempCombineList = _tempChannelsCombineList.Cast<ElementWithStartEndTime>().ToList();

			foreach (var network in networkByTimeList)
			{
				if (network.ID != 0)
				{
					_reletedElecricalIDS.Add(new IDAndStartEndTimes(network.ID, network.StartTime, network.EndTime));
					// When no collection exists for the ID, the ID is still recorded in the
					// related list but adds no slices.
					TagsCollection networkCollection = networksCollection.GetTagsCollection(network.ID);
					if (networkCollection != null)
					{
						List<ElementWithStartEndTime> tempNetworkCombineList = networkCollection.GetChannelsAndTagsListByTime(network.StartTime, network.EndTime).Cast<ElementWithStartEndTime>().ToList();
						UnionDataListsByTimeUtil.AddNewItemsToFinalList(ref tempCombineList, tempNetworkCombineList);
					}
				}
			}

			_tempChannelsCombineList = tempCombineList.Cast<ChannelAndTagListStartEndTime>().ToList();

			InitAvilableTimesList(_tempChannelsCombineList);
		}


		/// <summary>
		/// Flattens every tag's entries into one element per tag, channel and range, merges them
		/// into slices, and derives the topology list from those slices. This path does not fill
		/// _availableTimes.
		/// </summary>
		public void InitCollectionsFeederCase(IDConfigurationCollection<BaseValue> channelsConfigurations)
		{
			List<ElementWithStartEndTime> tempChannelsTimesList = new List<ElementWithStartEndTime>();
			foreach (var tagMapping in _tagMapping)
			{
				List<IDAndStartEndTimes> sortedIDStartEndTimes = tagMapping.Value.SortedDataCopy;
				for (int i = 0; i < sortedIDStartEndTimes.Count; i++)
				{
					ChannelAndTagListStartEndTime tempNetworkCombineElement = new ChannelAndTagListStartEndTime(sortedIDStartEndTimes[i].StartTime, sortedIDStartEndTimes[i].EndTime, tagMapping.Key, sortedIDStartEndTimes[i].ID);
					tempChannelsTimesList.Add(tempNetworkCombineElement);
					// Re-sorting after every insertion leaves the flat list in sort order before
					// it reaches the merge.
					tempChannelsTimesList.Sort();
				}
			}

			List<ElementWithStartEndTime> tempCombineList = new List<ElementWithStartEndTime>();


			// Merging into an empty final list turns the flat elements into the combined slice
			// list that later steps read.
			UnionDataListsByTimeUtil.AddNewItemsToFinalList(ref tempCombineList,
				tempChannelsTimesList);

			_tempChannelsCombineList = tempCombineList.Cast<ChannelAndTagListStartEndTime>().ToList();

			// Must run after the slices are stored; it can write STD_ENABLED updates into
			// channelsConfigurations.
			InitTopologyList(channelsConfigurations, _tempChannelsCombineList);
		}


		/// <summary>
		/// Builds the same merged slices as the feeder path but skips topology, and records every
		/// slice as available.
		/// </summary>
		public void InitCollectionsNetworkCase()
		{
			List<ElementWithStartEndTime> tempChannelsTimesList = new List<ElementWithStartEndTime>();
			foreach (var tagMapping in _tagMapping)
			{
				List<IDAndStartEndTimes> sortedIDStartEndTimes = tagMapping.Value.SortedDataCopy;
				for (int i = 0; i < sortedIDStartEndTimes.Count; i++)
				{
					ChannelAndTagListStartEndTime tempNetworkCombineElement = new ChannelAndTagListStartEndTime(sortedIDStartEndTimes[i].StartTime, sortedIDStartEndTimes[i].EndTime, tagMapping.Key, sortedIDStartEndTimes[i].ID);
					tempChannelsTimesList.Add(tempNetworkCombineElement);
					tempChannelsTimesList.Sort();
				}
			}

			List<ElementWithStartEndTime> tempCombineList = new List<ElementWithStartEndTime>();


			UnionDataListsByTimeUtil.AddNewItemsToFinalList(ref tempCombineList,
				tempChannelsTimesList);

			_tempChannelsCombineList = tempCombineList.Cast<ChannelAndTagListStartEndTime>().ToList();

			// Each slice is recorded as Voltage whatever tags it holds, unlike
			// InitAvilableTimesList, which inspects the tags.
			for (int i = 0; i < _tempChannelsCombineList.Count; i++)
			{
				_availableTimes.Add(new ElectricalAvilableTimeInfo(_tempChannelsCombineList[i].StartTime,
					_tempChannelsCombineList[i].EndTime, ElectricalTagType.Voltage));
			}
		}


		/// <summary>
		/// Empties each tag list and then the tag dictionary; the related IDs, slices, availability
		/// and topology lists keep their contents.
		/// </summary>
		public void Clear()
		{
			foreach (var tagMapping in _tagMapping.Keys)
			{
				_tagMapping[tagMapping].Clear();
			}
			_tagMapping.Clear();
		}

		/// <summary>
		/// Uses a strict overlap test, so a slice [10,20) and a request [20,30) do not match. A
		/// slice [5,50) with a request [10,30) yields a new element with [10,30), which leaves the
		/// stored slice unchanged.
		/// </summary>
		public List<ChannelAndTagListStartEndTime> GetChannelsAndTagsListByTime(long startTime, long endTime)
		{
			List<ChannelAndTagListStartEndTime> result = new List<ChannelAndTagListStartEndTime>();
			for (int i = 0; i < _tempChannelsCombineList.Count; i++)
			{
				if (endTime > _tempChannelsCombineList[i].StartTime && startTime < _tempChannelsCombineList[i].EndTime)
				{
					long newStartTime = _tempChannelsCombineList[i].StartTime;
					if (startTime > newStartTime)
					{
						newStartTime = startTime;
					}
					long newEndTime = _tempChannelsCombineList[i].EndTime;
					if (newEndTime > endTime)
					{
						newEndTime = endTime;
					}
					ChannelAndTagListStartEndTime newElement = new ChannelAndTagListStartEndTime(_tempChannelsCombineList[i]);
					newElement.StartTime = newStartTime;
					newElement.EndTime = newEndTime;
					result.Add(newElement);
				}
			}

			return result;
		}


		/// <summary>
		/// Negative times and an end before the start throw, while equal start and end pass. On
		/// false, result is null when the tag is absent; otherwise it holds whatever Get returned,
		/// which may be null or empty.
		/// </summary>
		public bool GetTagConfigurations(TagConfigEnum tag, long startTime, long endTime, out ElectricalChannelDataListSortedByTime result)
		{
			if (startTime < 0 || endTime < 0)
			{
				throw new ArgumentException("start time and end time must be positive values.");
			}

			if (endTime < startTime)
			{
				throw new ArgumentException("end time must be bigger then start time.");
			}

			result = null;
			if (!_tagMapping.ContainsKey(tag))
			{
				return false;
			}

			result = _tagMapping[tag].Get(startTime, endTime);

			if (result == null || result.Count == 0)
			{
				return false;
			}


			return true;
		}


		/// <summary>
		/// Throws when the tag is absent or when its list has no most recent entry.
		/// </summary>
		public IDAndStartEndTimes GetMostUpdated(TagConfigEnum tag)
		{
			if (!_tagMapping.ContainsKey(tag))
			{
				throw new Exception("The tag doesn't exists in the collection. tag = " + tag);
			}

			IDAndStartEndTimes result = _tagMapping[tag].GetMostUpdated();
			if (result == null)
			{
				throw new Exception("Parameter does not exist");
			}

			return result;
		}


		/// <summary>
		/// Collects the tags whose latest entry is open-ended, with an end of Int64.MaxValue; an
		/// exception from GetMostUpdated propagates.
		/// </summary>
		public List<TagConfigEnum> GetMostUpdatedExistingTags()
		{
			List<TagConfigEnum> result = new List<TagConfigEnum>();
			foreach (var entry in _tagMapping)
			{
				if (GetMostUpdated(entry.Key).EndTime == Int64.MaxValue)
				{
					result.Add(entry.Key);
				}
			}

			return result;
		}

		public List<TagConfigEnum> GetListOfTags()
		{
			return _tagMapping.Keys.ToList();
		}


		/// <summary>
		/// A tag is included when its list has at least one entry matched by Get for the range.
		/// </summary>
		public List<TagConfigEnum> GetListOfTagsAccrodingToTime(long startTime, long endTime)
		{
			List<TagConfigEnum> result = new List<TagConfigEnum>();
			foreach (var tagMapping in _tagMapping)
			{
				if (tagMapping.Value.Get(startTime, endTime).Count > 0)
				{
					result.Add(tagMapping.Key);
				}
			}

			return result;
		}


		/// <summary>
		/// Returns Int64.MaxValue when there are no tags.
		/// </summary>
		public long GetEarliestTimeStamp()
		{
			long earliesTime = Int64.MaxValue;
			foreach (var tag in _tagMapping.Keys)
			{
				long time = _tagMapping[tag].GetEarliestTimeStamp();
				if (time < earliesTime)
				{
					earliesTime = time;
				}
			}
			return earliesTime;
		}

		/// <summary>
		/// Returns the available channels with their time periods
		/// </summary>
		public List<ElectricalAvilableTimeInfo> GetElecticalValidTimes()
		{
			// Returns the internal list, not a copy.
			return _availableTimes;
		}

		/// <summary>
		/// Returns the last entry in list order, or null when nothing has been built yet.
		/// </summary>
		public ElectricalAvilableTimeInfo GetMostUpdatedElectricalValidTime()
		{
			if (_availableTimes.Count == 0)
			{
				return null;
			}
			return _availableTimes.Last();
		}

		/// <summary>
		/// Uses the same strict overlap test as GetChannelsAndTagsListByTime, but returns the
		/// stored entries unclipped.
		/// </summary>
		public List<ElectricalAvilableTimeInfo> GetElecticalValidTimes(long startTime, long endTime)
		{
			List<ElectricalAvilableTimeInfo> result = new List<ElectricalAvilableTimeInfo>();
			for (int i = 0; i < _availableTimes.Count; i++)
			{
				if (endTime > _availableTimes[i].StartTime && startTime < _availableTimes[i].EndTime)
				{
					result.Add(_availableTimes[i]);
				}
			}

			return result;
		}

		/// <summary>
		/// Ranges are half-open: a timestamp equal to StartTime matches and one equal to EndTime
		/// does not. The first match in list order wins.
		/// </summary>
		public ElectricalAvilableTimeInfo GetElecticalValidTimes(long timestamp)
		{
			for (int i = 0; i < _availableTimes.Count; i++)
			{
				if (timestamp >= _availableTimes[i].StartTime && timestamp < _availableTimes[i].EndTime)
				{
					return _availableTimes[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Keeps overwriting the result, so the last overlapping entry in list order is returned,
		/// or null when none overlaps.
		/// </summary>
		public ElectricalAvilableTimeInfo GetLastElecticalValidTimes(long startTime, long endTime)
		{
			ElectricalAvilableTimeInfo result = null;
			for (int i = 0; i < _availableTimes.Count; i++)
			{
				if (endTime > _availableTimes[i].StartTime && startTime < _availableTimes[i].EndTime)
				{
					result = _availableTimes[i];
				}
			}

			return result;
		}


		/// <summary>
		/// Update the data in _tagMapping depend on the last confgurations that can be configure only in this format 
		/// the channels that we have only time stamps in the config beginin (one second).
		/// </summary>
		public bool UpdateEndTimeOfConfigurationInOldPlace(uint channelID, long endTimeToUpdate)
		{
			if (channelID < 1)
			{
				throw new ArgumentException("channel must be positive value.");
			}

			if (endTimeToUpdate < 0)
			{
				throw new ArgumentException("end time must be positive value.");
			}

			foreach (var tag in _tagMapping.Keys)
			{
				List<IDAndStartEndTimes> sortedStartEndTimes = _tagMapping[tag].SortedDataCopy;
				if (sortedStartEndTimes.Count > 0 && sortedStartEndTimes[sortedStartEndTimes.Count - 1].EndTime == long.MaxValue && sortedStartEndTimes[sortedStartEndTimes.Count - 1].ID == channelID)
				{
					_tagMapping[tag].CheckOverlapTimeWithPrevConfig(endTimeToUpdate);
					return true;
				}
			}

			return false;
		}


		public bool isExist(TagConfigEnum tag)
		{
			return _tagMapping.ContainsKey(tag);
		}


		/// <summary>
		/// Reads the first and last availability entries directly, so it needs a non-empty list
		/// sorted by time with no overlaps. Example with [10,20) and [30,40): the query [22,28)
		/// passes both edge checks, then matches nothing at index 0 and falls into the gap before
		/// index 1 with end 28 &lt;= 30, so it returns false. The query [15,35) returns true at
		/// index 0.
		/// </summary>
		public bool isExistsInTimeRange(long startTime, long endTime)
		{

			// A query that starts before the first period exists only if it ends after that
			// period's start.
			if (startTime < _availableTimes[0].StartTime)
			{
				if (endTime <= _availableTimes[0].StartTime)
				{
					return false;
				}

				return true;
			}

			// A query that reaches the last period's end exists only if it starts before that end.
			if (endTime >= _availableTimes[_availableTimes.Count - 1].EndTime)
			{
				if (startTime >= _availableTimes[_availableTimes.Count - 1].EndTime)
				{
					return false;
				}

				return true;
			}

			long prevEndTime = 0;
			for (int i = 0; i < _availableTimes.Count; i++)
			{

				if (startTime >= _availableTimes[i].StartTime && startTime < _availableTimes[i].EndTime)
				{
					return true;
				}

				if (endTime > _availableTimes[i].StartTime && endTime <= _availableTimes[i].EndTime)
				{
					return true;
				}

				// The query starts in the gap between the previous period's end and this period's
				// start; it exists only if it reaches past this start.
				if (startTime >= prevEndTime && startTime < _availableTimes[i].StartTime)
				{
					if (endTime <= _availableTimes[i].StartTime)
					{
						return false;
					}

					return true;
				}
				prevEndTime = _availableTimes[i].EndTime;
			}

			// Reached when no branch above decides, and reported as existing.
			return true;
		}


		public bool isExistsNow()
		{
			// Open-ended latest period means the channels are available now; the list must not be
			// empty.
			return _availableTimes.Last().EndTime == long.MaxValue;
		}

		/// <summary>
		/// For each tag, takes its entries within the window and clamps the first start and last
		/// end to the window. It then walks these entries against the merged reference periods.
		/// Each entry must lie inside one reference period, and its channel's STD_FEEDER_TOPOLOGY
		/// values must match the reference topologies over that span. It returns false if entries
		/// remain once the reference periods run out, or if there are no reference periods while
		/// the tag has entries.
		/// </summary>
		public bool ValidateCollection(List<IDAndStartEndTimes> V1channelsTimes, IDConfigurationCollection<BaseValue> configurationCacheChannel, List<TopologyAndStartEndTime> topologiesListV1, long startTime = 0, long endTime = long.MaxValue)
		{
			if (V1channelsTimes == null)
			{
				throw new ArgumentNullException("V1channelsTimes");
			}
			if (configurationCacheChannel == null)
			{
				throw new ArgumentNullException("configurationCacheChannel");
			}
			if (topologiesListV1 == null)
			{
				throw new ArgumentNullException("topologiesListV1");
			}
			if (topologiesListV1.Count == 0)
			{
				throw new ArgumentException("need to be at list one topology in the topologiesListV1");
			}

			// UnionTimes merges only consecutive periods that touch, so V1channelsTimes must
			// already be in time order.
			List<IDAndStartEndTimes> v1ChannelsTimesUnion = UnionTimes(V1channelsTimes);
			foreach (var item in _tagMapping.Keys)
			{
				int numberOfV1Times = 0;
				int numberOfTagTimes = 0;

				List<IDAndStartEndTimes> TagTimes = _tagMapping[item].Get(startTime, endTime).SortedDataCopy;
				if (v1ChannelsTimesUnion.Count == 0 && TagTimes.Count > 0)
				{
					return false;
				}
				if (TagTimes.Count == 0)
				{
					continue;
				}
				
				// An entry starting before the window is replaced by one starting at startTime
				// with the same ID and end, and the list is re-sorted to keep it in order.
				if (TagTimes[0].StartTime < startTime)
				{
					uint newID = TagTimes[0].ID;
					long newEndTime = TagTimes[0].EndTime;
					TagTimes.RemoveAt(0);
					TagTimes.Add(new IDAndStartEndTimes(newID, startTime, newEndTime));
					TagTimes.Sort();
				}
				if (TagTimes[TagTimes.Count - 1].EndTime > endTime)
				{
					TagTimes[TagTimes.Count - 1].UpdateEndTime(endTime);
				}
				// Skips reference periods that end at or before the first tag entry starts.
				while (numberOfV1Times < v1ChannelsTimesUnion.Count && v1ChannelsTimesUnion[numberOfV1Times].EndTime <= TagTimes[numberOfTagTimes].StartTime)
				{
					numberOfV1Times++;
				}
				while (numberOfV1Times < v1ChannelsTimesUnion.Count && numberOfTagTimes < TagTimes.Count)
				{
					if (!CheckTheTagExistsOnlyWhenV1Exists(v1ChannelsTimesUnion[numberOfV1Times],
							TagTimes[numberOfTagTimes]))
					{
						return false;
					}

					if (!CheckTheTagChannelsHaveTheSameTopologyAsV1(TagTimes[numberOfTagTimes],
							topologiesListV1, configurationCacheChannel))
					{
						return false;
					}

					numberOfTagTimes++;
					// The reference index moves at most one step per tag entry. Example: reference
					// [0,50), [60,100) and tag entries [10,40), [70,90); after [10,40) is checked,
					// 70 >= 50 moves to [60,100), and [70,90) is checked there.
					if (numberOfTagTimes < TagTimes.Count && TagTimes[numberOfTagTimes].StartTime >= v1ChannelsTimesUnion[numberOfV1Times].EndTime)
					{
						numberOfV1Times++;
					}
				}

				// Tag entries left after the reference periods are used up cannot be covered.
				if (numberOfTagTimes < TagTimes.Count && numberOfV1Times == v1ChannelsTimesUnion.Count)
				{
					return false;
				}
			}

			return true;
		}


		/// <summary>
		/// Checks that both hold the same number of tags and that every tag of obj exists here
		/// with equal entries.
		/// </summary>
		public override bool Equals(object obj)
		{ 
			TagsCollection checkObj = obj as TagsCollection;
			if (checkObj == null)
			{
				return false;
			}

			if (checkObj.GetListOfTags().Count != _tagMapping.Count)
			{
				return false;
			}

			foreach (var tag in checkObj.GetListOfTags())
			{
				if (!_tagMapping.ContainsKey(tag))
				{
					return false;
				}
				ElectricalChannelDataListSortedByTime entries;
				// Reads the other collection's entries over [0, Int64.MaxValue] and compares them
				// with this collection's stored list; slices, availability and topologies are not
				// compared.
				checkObj.GetTagConfigurations(tag, 0, Int64.MaxValue, out entries);
				if (!_tagMapping[tag].Equals(entries))
				{
					return false;
				}
			}
			return true;
		}


        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
        #region private methods

        /// <summary>
        /// Sorts each slice by its tags. Only current tags gives Current, current with any other
        /// tag gives VoltageAndCurrent, and anything else, including a slice with no tags, gives
        /// Voltage. Entries are appended after any already present.
        /// </summary>
        private void InitAvilableTimesList(List<ChannelAndTagListStartEndTime> channelsCombineList)
		{
			for (int i = 0; i < channelsCombineList.Count; i++)
			{
				bool currentExists = false;
				bool voltageExists = false;
				ElectricalTagType elecType;
				foreach (var item in channelsCombineList[i].TagAndChannelList)
				{
					if (TagPhaseUtils.IsTagOfCurrentType(item.Item1))
					{
						currentExists = true;
					}
					else
					{
						voltageExists = true;
					}
				}
				if (voltageExists && currentExists)
				{
					elecType = ElectricalTagType.VoltageAndCurrent;
				}
				else if (currentExists)
				{
					elecType = ElectricalTagType.Current;
				}
				else
				{
					elecType = ElectricalTagType.Voltage;
				}

				_availableTimes.Add(new ElectricalAvilableTimeInfo(channelsCombineList[i].StartTime,
					channelsCombineList[i].EndTime, elecType));
			}
		}

		/// <summary>
		/// First, for each non-empty slice, clips each channel's STD_FEEDER_TOPOLOGY values to the
		/// slice and merges them into topology elements. Next, it drops candidate topologies whose
		/// basis is NONE when several remain, and drops elements left with none. Then it picks one
		/// topology per element while queuing STD_ENABLED updates per channel. Last, it writes the
		/// updates and replaces _topologiesList.
		/// </summary>
		private void InitTopologyList(IDConfigurationCollection<BaseValue> channelsConfigurations, List<ChannelAndTagListStartEndTime> tagAndChannelListByTime)
		{
			List<TopologyAndStartEndTime> tempTopologyListCases = new List<TopologyAndStartEndTime>();
			for (int i = 0; i < tagAndChannelListByTime.Count; i++)
			{
				ChannelAndTagListStartEndTime tempTagAndChannelList = tagAndChannelListByTime[i];
				if (tempTagAndChannelList.IsEmpty)
				{
					continue;
				}

				List<ElementWithStartEndTime> tempUnionTopologyList = new List<ElementWithStartEndTime>();

				foreach (var innerTagChannel in tempTagAndChannelList.TagAndChannelList)
				{
					uint channelIDInserted = innerTagChannel.Item2;
					List<ElementWithStartEndTime> tempTopologyList = new List<ElementWithStartEndTime>();
					IDConfigurationsSortedByTime<BaseValue> idConfigurationsSortedByTime;
					// When the lookup fails, the channel contributes an empty list to the merge.
					if (channelsConfigurations.TryGetIDConfigurations(channelIDInserted, StandardConfigurationEnum.STD_FEEDER_TOPOLOGY, tempTagAndChannelList.StartTime, tempTagAndChannelList.EndTime, out idConfigurationsSortedByTime))
					{
						List<ConfigurationValues.ConfigurationValueAndTimes<BaseValue>> tempTopologyConfigurationList = idConfigurationsSortedByTime.ConfigurationsList;

						for (int j = 0; j < tempTopologyConfigurationList.Count; j++)
						{
							long tempStartTime = tempTopologyConfigurationList[j].StartTime;
							long tempEndTime = tempTopologyConfigurationList[j].EndTime;
							// Clips the configuration to the slice; for example, [0,
							// Int64.MaxValue) inside slice [100,200) becomes [100,200).
							if (tempStartTime < tempTagAndChannelList.StartTime)
							{
								tempStartTime = tempTagAndChannelList.StartTime;
							}

							if (tempEndTime > tempTagAndChannelList.EndTime)
							{
								tempEndTime = tempTagAndChannelList.EndTime;
							}
							if (tempTopologyConfigurationList[j].Value == null)
							{
								continue;
							}
							// The topology value is stored as a byte-wrapped value and cast to
							// TopologyEnum.
							TopologyEnum tempTopology = (TopologyEnum)(tempTopologyConfigurationList[j].Value as FENROBEXValue<byte>).Value;

							tempTopologyList.Add(new TopologyAndStartEndTime(tempTopology, channelIDInserted, innerTagChannel.Item1, tempStartTime, tempEndTime));
						}
					}

					UnionDataListsByTimeUtil.AddNewItemsToFinalList(ref tempUnionTopologyList,
						tempTopologyList);
				}

				List<TopologyAndStartEndTime> tempUnion = tempUnionTopologyList.Cast<TopologyAndStartEndTime>().ToList();

				tempTopologyListCases.AddRange(tempUnion);
			}

			// Removals are collected first because removing from a List while enumerating it with
			// foreach throws InvalidOperationException.
			List<TopologyAndStartEndTime> elementsToRemove = new List<TopologyAndStartEndTime>();
			foreach (var item in tempTopologyListCases)
			{

				if (item.TopologiesList.Count > 1)
				{
					Dictionary<TopologyEnum, TopologyBaseChannelType> topologiesAndChannelsType = item.GetTopologyBasedOn();
					foreach (var pair in topologiesAndChannelsType)
					{
						if (pair.Value == TopologyBaseChannelType.NONE)
						{

							item.RemoveTopolopgy(pair.Key);
						}
					}
				}

				if (item.TopologiesList.Count == 0)
				{
					elementsToRemove.Add(item);
				}
			}

			foreach (var item in elementsToRemove)
			{
				tempTopologyListCases.Remove(item);
			}

			List<TopologyAndStartEndTime> topologyExplicitList = new List<TopologyAndStartEndTime>();

			Dictionary<uint, List<ConfigurationValues.ConfigurationValueAndTimes<BaseValue>>> updatesForEnabledConfigurations = new Dictionary<uint, List<ConfigurationValues.ConfigurationValueAndTimes<BaseValue>>>();

			for (int i = 0; i < tempTopologyListCases.Count; i++)
			{
				long startTime = tempTopologyListCases[i].StartTime;
				long endTime = tempTopologyListCases[i].EndTime;
				// Stays WYE for a multi-candidate element unless a candidate differs from the
				// previous element's chosen topology.
				TopologyEnum inferenceTopology = TopologyEnum.WYE;
				if (tempTopologyListCases[i].TopologiesList.Count > 1) //Undefined
				{
					bool wasTopologyFromPrevCase = false;
					KeyValuePair<TopologyEnum, HashSet<Tuple<uint, TagConfigEnum>>> inferenceTopologyChannels = new KeyValuePair<TopologyEnum, HashSet<Tuple<uint, TagConfigEnum>>>();
					foreach (var item in tempTopologyListCases[i].TopologiesList)
					{
						if (topologyExplicitList.Count > 0)
						{
							// One entry is added to topologyExplicitList per element, so its count
							// equals i and index i - 1 is the previous element's choice.
							if (item.Key != topologyExplicitList[i - 1].Topology)//two different topologies between cases
							{
								// The first candidate that differs from the previous choice wins.
								// Its channels whose tag it does not support are queued to be
								// disabled at startTime if enabled, and current-type channels
								// whose tag it supports are queued to be enabled if disabled. The
								// break ends the candidate loop.
								inferenceTopology = item.Key;
								foreach (var checkTag in item.Value)
								{
									if (!IsTopologySupportPhaseOrTag.CheckTagWithTopology(checkTag.Item2, item.Key))
									{
                                        if (channelsConfigurations.IsChannelEnabled(checkTag.Item1, startTime, endTime))
										{
											ConfigurationValues.ConfigurationValueAndTimes<BaseValue> enabledUpdate =
												new ConfigurationValues.ConfigurationValueAndTimes<BaseValue>(
													new FENROBEXValue<bool>(false, FENROBEXType.BOOL), startTime);

											List<ConfigurationValues.ConfigurationValueAndTimes<BaseValue>>
												enabledUpdatesList;

											if (!updatesForEnabledConfigurations.TryGetValue(checkTag.Item1,
												out enabledUpdatesList))
											{
												enabledUpdatesList =
													new List<ConfigurationValues.ConfigurationValueAndTimes<BaseValue>>();
												updatesForEnabledConfigurations.Add(checkTag.Item1, enabledUpdatesList);
											}
											enabledUpdatesList.Add(enabledUpdate);
										}
									}
								}

								foreach (var channelID in channelsConfigurations.GetIDs())
								{
									IDConfigurationsSortedByTime<BaseValue> idConfigurationsSortedByTime;
									if (channelsConfigurations.TryGetIDConfigurations(channelID, StandardConfigurationEnum.STD_TAG, startTime, endTime, out idConfigurationsSortedByTime))
									{
										TagConfigEnum tag =
												(TagConfigEnum)
														(idConfigurationsSortedByTime.GetMostUpdatedValue().Value as
															FENROBEXValue<byte>).Value;
										if (TagPhaseUtils.IsTagOfCurrentType(tag))
										{
											if (IsTopologySupportPhaseOrTag.CheckTagWithTopology(tag, item.Key))
											{
                                                if (!channelsConfigurations.IsChannelEnabled(channelID, startTime, endTime))
												{
													ConfigurationValues.ConfigurationValueAndTimes<BaseValue> enabledUpdate =
														new ConfigurationValues.ConfigurationValueAndTimes
														<BaseValue>(
															new FENROBEXValue<bool>(true,
																FENROBEXType.BOOL), startTime);

													List<ConfigurationValues.ConfigurationValueAndTimes<BaseValue>>
														enabledUpdatesList;

													if (!updatesForEnabledConfigurations.TryGetValue(channelID, out enabledUpdatesList))
													{
														enabledUpdatesList = new List<ConfigurationValues.ConfigurationValueAndTimes<BaseValue>>();
														updatesForEnabledConfigurations.Add(channelID, enabledUpdatesList);
													}
													enabledUpdatesList.Add(enabledUpdate);
												}
											}
										}
									}
								}
								break;
							}
						}

						// Reached only by candidates that did not trigger the break, so this ends
						// up as the last candidate matching the previous choice, or the last
						// candidate when there is no previous element.
						inferenceTopologyChannels = item;
						wasTopologyFromPrevCase = true;
					}

					// The channels of that candidate whose tags the chosen topology does not
					// support are queued for disabling; for the first element, the chosen topology
					// is WYE.
					if (wasTopologyFromPrevCase )
					{
						foreach (var checkTag in inferenceTopologyChannels.Value)
						{
							if (!IsTopologySupportPhaseOrTag.CheckTagWithTopology(checkTag.Item2, inferenceTopology))
							{
                                if (channelsConfigurations.IsChannelEnabled(checkTag.Item1, startTime, endTime))
								{
									ConfigurationValues.ConfigurationValueAndTimes<BaseValue> enabledUpdate =
										new ConfigurationValues.ConfigurationValueAndTimes<BaseValue>(
											new FENROBEXValue<bool>(false, FENROBEXType.BOOL), startTime);

									List<ConfigurationValues.ConfigurationValueAndTimes<BaseValue>>
										enabledUpdatesList;

									if (!updatesForEnabledConfigurations.TryGetValue(checkTag.Item1,
										out enabledUpdatesList))
									{
										enabledUpdatesList =
											new List<ConfigurationValues.ConfigurationValueAndTimes<BaseValue>>();
										updatesForEnabledConfigurations.Add(checkTag.Item1, enabledUpdatesList);
									}
									enabledUpdatesList.Add(enabledUpdate);
								}
							}
						}
					}
				}
				else //Explicit
				{
					// A single candidate is taken as is. If it differs from the previous choice,
					// each channel whose STD_TAG supports it and whose last queued update is false
					// gets a true queued at startTime. Channels with no queued updates are left
					// alone.
					inferenceTopology = tempTopologyListCases[i].TopologiesList.First().Key;
					if (topologyExplicitList.Count > 0 && inferenceTopology != topologyExplicitList[topologyExplicitList.Count - 1].Topology)
					{
						foreach (var channelID in channelsConfigurations.GetIDs())
						{
							IDConfigurationsSortedByTime<BaseValue> idConfigurationsSortedByTime;
							if (channelsConfigurations.TryGetIDConfigurations(channelID, StandardConfigurationEnum.STD_TAG, startTime, endTime, out idConfigurationsSortedByTime))
							{
								if (IsTopologySupportPhaseOrTag.CheckTagWithTopology((TagConfigEnum)(idConfigurationsSortedByTime.GetMostUpdatedValue().Value as FENROBEXValue<byte>).Value, inferenceTopology))
								{
									List<ConfigurationValues.ConfigurationValueAndTimes<BaseValue>> enabledConfigurationList;
									if (updatesForEnabledConfigurations.TryGetValue(channelID, out enabledConfigurationList))
									{
										FENROBEXValue<bool> lastValue = enabledConfigurationList.Last().Value as FENROBEXValue<bool>;
										if (lastValue != null && lastValue.Value == false)
										{
											ConfigurationValues.ConfigurationValueAndTimes<BaseValue> enabledUpdate =
												new ConfigurationValues.ConfigurationValueAndTimes
												<BaseValue>(
													new FENROBEXValue<bool>(true,
														FENROBEXType.BOOL), startTime);
											enabledConfigurationList.Add(enabledUpdate);
										}


									}
								}
							}
						}
					}
				}

				topologyExplicitList.Add(new TopologyAndStartEndTime(inferenceTopology, tempTopologyListCases[i].StartTime, tempTopologyListCases[i].EndTime));
			}

			foreach (var enableConfigurationList in updatesForEnabledConfigurations)
			{
				foreach (var item in enableConfigurationList.Value)
				{
					// Each channel's updates are applied in the order they were queued.
					channelsConfigurations.AddIDData(enableConfigurationList.Key, StandardConfigurationEnum.STD_ENABLED, item);
				}
			}

			_topologiesList = topologyExplicitList;
		}


		/// <summary>
		/// Only in a config beginin (one second), need to change the end config time of the last configuration to the start time of the new configuration.
		/// </summary>
		private void CheckOverlapsConfigurationsTime(TagConfigEnum tag, long endTimeToUpdate)
		{
			if (_tagMapping.ContainsKey(tag))
			{
				_tagMapping[tag].CheckOverlapTimeWithPrevConfig(endTimeToUpdate);
			}
		}

		/// <summary>
		/// The channel range must lie within the reference range, with both ends inclusive; for
		/// example, reference [0,50) accepts channel [10,50).
		/// </summary>
		private bool CheckTheTagExistsOnlyWhenV1Exists(IDAndStartEndTimes v1Time, IDAndStartEndTimes channelTime)
		{
			if (v1Time.StartTime > channelTime.StartTime)
			{
				return false;
			}
			if (v1Time.EndTime < channelTime.EndTime)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Skips topology periods that end at or before the channel starts, then checks each
		/// following period clipped to the channel range. startTime takes the clipped end, which
		/// ends the loop once it reaches the channel's end. Example: periods [0,100) and [100,300)
		/// with channel [50,150) check [50,100) and then [100,150).
		/// </summary>
		private bool CheckTheTagChannelsHaveTheSameTopologyAsV1(IDAndStartEndTimes timeOfChannelToCheck, List<TopologyAndStartEndTime> v1TopologiesList, IDConfigurationCollection<BaseValue> configurationCacheChannel)
		{
			int v1TopologiesListIndex = 0;
			long startTime = 0; 
			long endTime = 0;  

			while (v1TopologiesListIndex < v1TopologiesList.Count && v1TopologiesList[v1TopologiesListIndex].EndTime <=timeOfChannelToCheck.StartTime)
			{
				v1TopologiesListIndex++;
			}

			while (v1TopologiesListIndex < v1TopologiesList.Count &&  startTime < timeOfChannelToCheck.EndTime) //In average it will be one check only
			{
				startTime = v1TopologiesList[v1TopologiesListIndex].StartTime;
				endTime = v1TopologiesList[v1TopologiesListIndex].EndTime;
				if (timeOfChannelToCheck.StartTime > startTime)
				{
					startTime = timeOfChannelToCheck.StartTime;
				}
				if (timeOfChannelToCheck.EndTime < v1TopologiesList[v1TopologiesListIndex].EndTime)
				{
					endTime = timeOfChannelToCheck.EndTime;
				}
				if (! CheckOneTopologyWithOnePartOfChannel(v1TopologiesList[v1TopologiesListIndex].Topology, startTime,
					endTime, timeOfChannelToCheck.ID, configurationCacheChannel))
				{
					return false;
				}
				startTime = endTime;
				v1TopologiesListIndex++;
			}

			return true;
		}

		/// <summary>
		/// Every topology value in the range must equal the expected one; an empty list passes.
		/// </summary>
		private bool CheckOneTopologyWithOnePartOfChannel(TopologyEnum expectedTopology, long startTime, long endTime, uint channelToCheck, IDConfigurationCollection<BaseValue> configurationCacheChannel)
		{
			List<ConfigurationValues.ConfigurationValueAndTimes<BaseValue>> conList =
				configurationCacheChannel.GetIDConfigurations(channelToCheck,
					StandardConfigurationEnum.STD_FEEDER_TOPOLOGY, startTime, endTime).ConfigurationsList;

			foreach (var item in conList)
			{
				if (!((TopologyEnum)(item.Value as FENROBEXValue<byte>).Value).Equals(expectedTopology))
				{
					return false;
				}
			}

			return true;
		}


		/// <summary>
		/// Joins consecutive periods only when one starts exactly where the merged one ends; gaps
		/// and overlaps start a new entry, and every merged entry has ID 0. For example, [0,10),
		/// [10,20), [25,30) gives [0,20), [25,30), while [0,10), [5,20) stays as two entries.
		/// </summary>
		private List<IDAndStartEndTimes> UnionTimes(List<IDAndStartEndTimes> V1channelsTimes)
		{
			List<IDAndStartEndTimes> result = new List<IDAndStartEndTimes>();
			if (V1channelsTimes.Count == 0)
			{
				return result;
			}
			long startTimeUnion = V1channelsTimes[0].StartTime;
			long endTimeUnion = V1channelsTimes[0].EndTime;
			for (int i = 1; i < V1channelsTimes.Count; i++)
			{
				IDAndStartEndTimes current = V1channelsTimes[i];
				if (current.StartTime == endTimeUnion)
				{
					endTimeUnion = current.EndTime;
				}
				else
				{
					result.Add(new IDAndStartEndTimes(0, startTimeUnion, endTimeUnion));
					startTimeUnion = current.StartTime;
					endTimeUnion = current.EndTime;
				}
			}
			result.Add(new IDAndStartEndTimes(0, startTimeUnion, endTimeUnion));
			return result;
		}

		#endregion
	}
}
