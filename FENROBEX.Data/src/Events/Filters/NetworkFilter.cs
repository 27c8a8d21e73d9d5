/*
 * Filters PQ events by the networks they belong to, using a set of single network IDs and a list
 * of inclusive ranges. An event passes when any of its networks matches a single ID or falls in a
 * range. The same entries feed the text form and the field bytes, ranges first. Equality compares
 * both collections in any order.
 */
using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;
using System;
using System.Text;
using FENROBEX.Data.Common;

namespace FENROBEX.Data.Events.Filters
{
    public class NetworkFilter : FilterBase
    {
        private HashSet<uint> _networks;
        private List<MinMaxPair<uint>> _minMaxValuesList;

        public NetworkFilter() : base(FilterTypeEnum.NETWORKS)
        {
            _networks = new HashSet<uint>();
            _minMaxValuesList = new List<MinMaxPair<uint>>();
        }
                
        /// <summary>
        /// Returns the live set, not a copy, so changes made through it alter the filter.
        /// </summary>
        public HashSet<uint> NetworkSet
        {
            get { return _networks;}
        }

        public List<MinMaxPair<uint>> NetworkMinMaxRanges
        {
            get { return _minMaxValuesList; }
        }

        /// <summary>
        /// Returns false when the ID is already in the set, since duplicates are not stored.
        /// </summary>
        public bool AddNetwork(uint networkID)
        {
            return _networks.Add(networkID);
        }

        /// <summary>
        /// Ranges are kept in a list, so the same range can be added twice and is then written
        /// twice.
        /// </summary>
        public void AddMinMaxValues(uint minValue, uint maxValue)
        {
            MinMaxPair<uint> minMaxValue = new MinMaxPair<uint>(minValue, maxValue);
            _minMaxValuesList.Add(minMaxValue);
        }

        public void AddListOfValues(List<uint> val)
        {
            _networks.UnionWith(val);
        }
        public bool RemoveNetwork(uint network)
        {
            return _networks.Remove(network);
        }
        public bool IsNetworkIDExists(uint network)
        {
            return _networks.Contains(network);
        }

        public override bool Equals(object obj)
        {
            NetworkFilter filter = obj as NetworkFilter;
            if (filter == null)
                return false;
            List<MinMaxPair<uint>> pairs = filter.NetworkMinMaxRanges;
            // compare counts
            if (_minMaxValuesList.Count != pairs.Count)
                return false;
            foreach (MinMaxPair<uint> pairInFilter in _minMaxValuesList)
            {
                // List.Contains uses MinMaxPair.Equals, so ranges match by value, not by
                // reference.
                if (!pairs.Contains(pairInFilter))
                    return false;

            }

            HashSet<uint> singleValuesSet = filter.NetworkSet;
            // compare counts
            if (_networks.Count != singleValuesSet.Count)
                return false;
            foreach (uint networlInFilter in _networks)
            {
                if (!singleValuesSet.Contains(networlInFilter))
                    return false;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ValuesToString()
        {
            StringBuilder str = new StringBuilder();
            foreach (MinMaxPair<uint> pair in _minMaxValuesList)
            {
                uint minValue = pair.MinValue;
                uint maxValue = pair.MaxValue;
                // Each range is followed by a comma and the IDs come after. For example, range 1:5
                // with IDs 7 and 9 can give "1:5,7,9".
                str.Append(minValue.ToString() + ":" + maxValue.ToString() + ",");
            }
            string temp = string.Join(",", _networks);
            str.Append(temp);
            return str.ToString();
        }

        public override bool IsEventPassFilter(EventBase ev)
        {
            // Events that are not PQEvent never pass.
            PQEvent pqEvent = ev as PQEvent;
            if (pqEvent == null)
                return false;

            //loop on single values
            foreach (uint val in _networks)
            {
                foreach (uint eventThreshold in pqEvent.Networks)
                {
                    if (val == eventThreshold)
                        return true;
                }
            }

            //loop on minMax values
            int count = _minMaxValuesList.Count;
            for (int i = 0; i < count; i++)
            {
                foreach (uint eventThreshold in pqEvent.Networks)
                {
                    // Both bounds are inclusive: range 3:6 passes an event with networks {2, 6}
                    // because 6 lies within it. An empty filter passes no event.
                    if (_minMaxValuesList[i].MinValue <= eventThreshold &&
                        eventThreshold <= _minMaxValuesList[i].MaxValue)
                        return true;
                }

            }
            return false;
        }
        public override List<byte> GetFilterFieldsBytes(out int numOfFilterFields)
        {
            List<byte> filterFieldsBytes = new List<byte>();
            foreach (MinMaxPair<uint> pair in _minMaxValuesList)
            {
                filterFieldsBytes.Add((byte)EventsFilterTypeEnum.MIN_MAX_VALUE);
                // A range field is the type byte followed by min and max as 4-byte values in
                // BitConverter's machine byte order, 9 bytes in all. A single ID field takes 5
                // bytes.
                filterFieldsBytes.AddRange(BitConverter.GetBytes(pair.MinValue));
                filterFieldsBytes.AddRange(BitConverter.GetBytes(pair.MaxValue));
            }
            foreach (uint val in _networks)
            {
                filterFieldsBytes.Add((byte)EventsFilterTypeEnum.SINGLE_VALUE);
                filterFieldsBytes.AddRange(BitConverter.GetBytes(val));
            }
            // Counts one field per range plus one per single ID. For example, 2 ranges and 3 IDs
            // give 5 fields and 2*9+3*5 = 33 bytes.
            numOfFilterFields = _minMaxValuesList.Count + _networks.Count;
            return filterFieldsBytes;
        }
    }
}
