/*
 * Keeps the time history of one network. Its network maps sit in a list sorted by start time, and
 * each feeder ID has a FeederMappingSortedByTime holding that feeder's maps. AddNetworkMap and
 * AddFeederMap are the entry points that keep both stores ordered and drop entries whose start
 * time is already held. A feeder's collection is created on its first add. Equals compares the
 * network list position by position and the feeder collections key by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Configurations.SystemElectricalMapping
{
    public class NetworkMappingSortedByTime
    {
        /// <summary>
        /// Kept in ascending StartTime order through MappingWithTimes.CompareTo and re-sorted after
        /// each add.
        /// </summary>
        private List<MappingWithTimes> _sortedNetworkMapList;
        /// <summary>
        /// Keyed by the feeder map's Mapping.ID, not by any network ID.
        /// </summary>
        private Dictionary<uint, FeederMappingSortedByTime> _feedersCollections;

        public NetworkMappingSortedByTime()
        {
            _sortedNetworkMapList = new List<MappingWithTimes>();
            _feedersCollections = new Dictionary<uint, FeederMappingSortedByTime>();

        }

        /// <summary>
        /// get the network map and time collection for network
        /// </summary>
        public List<MappingWithTimes> SortedNetworkMapList
        {
            // This is the live list, so items added through it skip the start-time check and
            // sorting done in AddNetworkMap.
            get { return _sortedNetworkMapList; }
        }

        /// <summary>
        /// get the feeder maps and time collection for each feeder
        /// </summary>
        public Dictionary<uint, FeederMappingSortedByTime> FeederCollection
        {
            get { return _feedersCollections; }
        }
        /// <summary>
        /// add network to sorted list
        /// </summary>
        /// <param name="networkMapAndTime"></param>
        public void AddNetworkMap(MappingWithTimes networkMapAndTime)
        {
            if (networkMapAndTime == null)
            {
                throw new ArgumentNullException();
            }
            // A map whose start time is already present is dropped without notice, even if its end
            // time or mapping differs. For example, with an entry starting at 100, a new one
            // starting at 100 is ignored.
            if (!IsNetworkMapExists(networkMapAndTime))
            {
                _sortedNetworkMapList.Add(networkMapAndTime);
                _sortedNetworkMapList.Sort();
            }
        }

        /// <summary>
        /// add feeder map with its id
        /// </summary>
        /// <param name="feederMapAndTime"></param>
        public void AddFeederMap(MappingWithTimes feederMapAndTime)
        {
            // The argument and its Mapping must be non-null, because Mapping.ID is read before any
            // check. The per-feeder collection then drops an entry whose start time it already
            // holds.
            if (!_feedersCollections.ContainsKey(feederMapAndTime.Mapping.ID))
            {
                _feedersCollections.Add(feederMapAndTime.Mapping.ID, new FeederMappingSortedByTime());
            }
            _feedersCollections[feederMapAndTime.Mapping.ID].Add(feederMapAndTime);
        }

        /// <summary>
        /// if there is network map in this time
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool IsNetworkMapExists(MappingWithTimes data)
        {
            foreach (var item in _sortedNetworkMapList)
            {
                if (item.StartTime == data.StartTime)
                {
                    return true;
                }
            }
            return false;
        }


        public override bool Equals(object obj)
        {
            NetworkMappingSortedByTime other = obj as NetworkMappingSortedByTime;
            if (other == null)
            {
                return false;
            }
            List<MappingWithTimes> otherMapping = other.SortedNetworkMapList;
            if (this._sortedNetworkMapList.Count != otherMapping.Count)
            {
                return false;
            }
            // Comparing by position works because lists filled through AddNetworkMap are sorted by
            // start time and hold no repeated start times.
            for (int i = 0; i < this._sortedNetworkMapList.Count; i++)
            {
                if (!this._sortedNetworkMapList[i].Equals(otherMapping[i]))
                {
                    return false;
                }

            }

            if (this._feedersCollections.Count != other.FeederCollection.Count)
            {
                return false;
            }
            var otherFeedersCollections = other.FeederCollection;
            // Once the counts are equal, finding each of other's feeder IDs in this confirms both
            // hold the same feeders, and each pair is then compared through its own Equals.
            foreach (uint feederKey in otherFeedersCollections.Keys.ToList())
            {
                if (!this._feedersCollections.ContainsKey(feederKey))
                {
                    return false;
                }

                if (!this._feedersCollections[feederKey].Equals
                    (otherFeedersCollections[feederKey]))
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



    }
}
