/*
 * Records which topology holds during a time interval and, for each topology, which channel and
 * tag pairs it involves. Start and end times come from ElementWithStartEndTime, and the class
 * overrides its merge, equality and cloning members. AddData and AddOnlyDataList merge another
 * instance's channel-tag sets into this one. GetTopologyBasedOn classifies each topology as
 * resting on voltages, currents or both, and Clone goes through the copy constructor so the sets
 * are not shared.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.UnionDataByTimeUtil;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Configurations.ElectricalMapping
{
    public class TopologyAndStartEndTime : ElementWithStartEndTime
    {
        /// <summary>
        /// Each topology maps to its (channel, tag) pairs; Tuple compares by value, so a pair is
        /// held once per topology. Keys may include topologies other than _topology.
        /// </summary>
        private Dictionary<TopologyEnum, HashSet<Tuple<uint, TagConfigEnum>>> _topologiesList;
        private TopologyEnum _topology;

        public TopologyEnum Topology
        {
            get
            {
                return _topology;
            }
        }

        public Dictionary<TopologyEnum, HashSet<Tuple<uint, TagConfigEnum>>> TopologiesList
        {
            get
            {
                return _topologiesList;
            }
        }
        /// <summary>
        /// Copies the times and topology and builds new sets, so a later merge or removal on either
        /// instance leaves the other unchanged; the Tuple items are shared, which is harmless
        /// because Tuple is immutable.
        /// </summary>
        public TopologyAndStartEndTime(TopologyAndStartEndTime obj) : base(obj.StartTime, obj.EndTime)
        {
            _topology = obj.Topology;
            _topologiesList = new Dictionary<FENROBEX.Data.Configurations.Enums.TopologyEnum, HashSet<Tuple<uint, TagConfigEnum>>>();
            foreach (KeyValuePair<TopologyEnum, HashSet<Tuple<uint, TagConfigEnum>>> kvp in obj.TopologiesList)
            {
                _topologiesList[kvp.Key] = new HashSet<Tuple<uint, TagConfigEnum>>(kvp.Value);
            }
        }

        /// <summary>
        /// Open-ended interval: the end is long.MaxValue until UpdateEndTime sets it.
        /// </summary>
        public TopologyAndStartEndTime(TopologyEnum topology, long startTime) :
               base(startTime, long.MaxValue)
        {
            _topology = topology;
            _topologiesList = new Dictionary<TopologyEnum, HashSet<Tuple<uint, TagConfigEnum>>>();
        }

        public TopologyAndStartEndTime(TopologyEnum topology, long startTime, long endTime) :
               base(startTime, endTime)
        {
            _topology = topology;
            _topologiesList = new Dictionary<TopologyEnum, HashSet<Tuple<uint, TagConfigEnum>>>();
        }

        public TopologyAndStartEndTime(TopologyEnum topology, uint channel, TagConfigEnum tag, long startTime, long endTime) :
               base(startTime, endTime)
        {
            _topology = topology;
            _topologiesList = new Dictionary<TopologyEnum, HashSet<Tuple<uint, TagConfigEnum>>>();
            // Starts the map with the single pair under the given topology.
            _topologiesList[topology] = new HashSet<Tuple<uint, TagConfigEnum>> { new Tuple<uint, TagConfigEnum>(channel, tag) };
        }

        /// <summary>
        /// Update the end time of this object.
        /// </summary>
        public bool UpdateEndTime(long endTime)
        {
            // Sets the end without checking it against the start time; the result is always true.
            _endTime = endTime;
            return (true);
        }

        /// <summary>
        /// Add data of the same version.
        /// </summary>
        public override void AddData(ElementWithStartEndTime newData)
        {
            // newData must be a TopologyAndStartEndTime, since any other type makes the as-cast
            // null and the loop throws. A topology not yet present gets a new set, and pairs
            // already present are skipped by the set.
            foreach (KeyValuePair<TopologyEnum, HashSet<Tuple<uint, TagConfigEnum>>> kvpTypology in (newData as TopologyAndStartEndTime).TopologiesList)
            {
                HashSet<Tuple<uint, TagConfigEnum>> listChannelTag;
                if (!_topologiesList.TryGetValue(kvpTypology.Key, out listChannelTag))
                {
                    listChannelTag = new HashSet<Tuple<uint, TagConfigEnum>>();
                    _topologiesList[kvpTypology.Key] = listChannelTag;
                }
                foreach (Tuple<uint, TagConfigEnum> kvpChannelTag in kvpTypology.Value)
                {
                    listChannelTag.Add(new Tuple<uint, TagConfigEnum>(kvpChannelTag.Item1, kvpChannelTag.Item2));
                }
            }
        }

        /// <summary>
        /// Add only data of different version (updating the data).
        /// </summary>
        public override void AddOnlyDataList(ElementWithStartEndTime newData)
        {
            // Does the same merge as AddData, with the same requirement on newData's type.
            foreach (KeyValuePair<TopologyEnum, HashSet<Tuple<uint, TagConfigEnum>>> kvpTypology in (newData as TopologyAndStartEndTime).TopologiesList)
            {
                HashSet<Tuple<uint, TagConfigEnum>> listChannelTag;
                if (!_topologiesList.TryGetValue(kvpTypology.Key, out listChannelTag))
                {
                    listChannelTag = new HashSet<Tuple<uint, TagConfigEnum>>();
                    _topologiesList[kvpTypology.Key] = listChannelTag;
                }
                foreach (Tuple<uint, TagConfigEnum> kvpChannelTag in kvpTypology.Value)
                {
                    listChannelTag.Add(new Tuple<uint, TagConfigEnum>(kvpChannelTag.Item1, kvpChannelTag.Item2));
                }
            }
        }

        /// <summary>
        /// Removing an absent topology does nothing, and _topology itself is not changed.
        /// </summary>
        public void RemoveTopolopgy(TopologyEnum topology)
        {
            _topologiesList.Remove(topology);
        }

        public Dictionary<TopologyEnum, TopologyBaseChannelType> GetTopologyBasedOn()
        {
            Dictionary < TopologyEnum,TopologyBaseChannelType > returnValue = new Dictionary<TopologyEnum, TopologyBaseChannelType>();

            foreach (KeyValuePair<TopologyEnum, HashSet<Tuple<uint, TagConfigEnum>>> kvp in _topologiesList)
            {
                // Topologies whose sets are empty are left out of the result.
                if (kvp.Value.Count > 0)
                {
                    // Any tag not of current type counts as voltage. The first pair sets the
                    // starting class, and any later pair of the other kind moves it to mixed, so
                    // set order does not matter: tags current, voltage, current give
                    // BasedOnVoltagesAndCurrents, while three current tags give
                    // BasedOnCurrentsOnly.
                    TopologyBaseChannelType type = TopologyBaseChannelType.BasedOnVolagesOnly;
                    List<Tuple<uint, TagConfigEnum>> listOfChannelsTage = kvp.Value.ToList();
                    // Get the first type
                    if(FENROBEX.Data.Measurements.Utils.TagPhaseUtils.IsTagOfCurrentType(listOfChannelsTage[0].Item2))
                    {
                        type = TopologyBaseChannelType.BasedOnCurrentsOnly;
                    }
                    for(int i=1; i<listOfChannelsTage.Count(); i++)
                    {
                        if (FENROBEX.Data.Measurements.Utils.TagPhaseUtils.IsTagOfCurrentType(listOfChannelsTage[i].Item2))
                        {
                            if(type == TopologyBaseChannelType.BasedOnVolagesOnly)
                            {
                                type = TopologyBaseChannelType.BasedOnVoltagesAndCurrents;
                            }
                        }
                        else
                        {
                            if(type == TopologyBaseChannelType.BasedOnCurrentsOnly)
                            {
                                type = TopologyBaseChannelType.BasedOnVoltagesAndCurrents;
                            }
                        }
                    }

                    returnValue.Add(kvp.Key, type);
                }
            }
            return (returnValue);
        }
        /// <summary>
        /// Note: we do not compare the version here.
        /// </summary>
        public override bool Equals(object obj)
        {
            TopologyAndStartEndTime other = obj as TopologyAndStartEndTime;
            if (other == null)
            {
                return false;
            }
            // Equal only when the primary topology, the topology keys with their pair sets, and
            // both times all match.
            if (!_topology.Equals(other.Topology))
            {
                return false;
            }

            // Equal key counts plus every key of other found here prove both maps have the same
            // keys.
            if (_topologiesList.Count != other._topologiesList.Count)
            {
                return false;
            }
            foreach (KeyValuePair<TopologyEnum, HashSet<Tuple<uint, TagConfigEnum>>> kvpCurrentTopology in other._topologiesList)
            {
                HashSet<Tuple<uint, TagConfigEnum>> listChannelTagCurrent;
                if (!_topologiesList.TryGetValue(kvpCurrentTopology.Key, out listChannelTagCurrent))
                {
                    return false;
                }
                HashSet<Tuple<uint, TagConfigEnum>> listChannelOther = kvpCurrentTopology.Value;

                // Equal sizes plus every pair of this set found in the other prove the two sets
                // are equal.
                if (listChannelOther.Count != listChannelTagCurrent.Count)
                {
                    return false;
                }
                foreach (Tuple<uint, TagConfigEnum> kvpChannelTagCurrent in listChannelTagCurrent)
                {
                    if (!listChannelOther.Contains(kvpChannelTagCurrent))
                    {
                        return false;
                    }
                }
            }

            if (!_startTime.Equals(other.StartTime))
            {
                return false;
            }
            if (!_endTime.Equals(other.EndTime))
            {
                return false;
            }
            return (true);
        }

        public override int GetHashCode()
        {
            // Uses only values that Equals also compares, so equal instances always get the same
            // hash code.
            return _topology.GetHashCode() ^ _startTime.GetHashCode();
        }

        public override object Clone()
        {
            // Returns a separate copy with its own sets.
            return new TopologyAndStartEndTime(this);
        }
    }
}
