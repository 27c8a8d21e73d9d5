/*
 * Matches PQ events whose feeder list shares at least one feeder ID with the filter, either by
 * exact ID in a set or by falling in an inclusive min/max range. IDs can be added one at a time,
 * added in bulk or removed, and the set drops duplicates. Unlike the sibling filters, the
 * properties expose the live collections, so changes made through them alter the filter.
 * IsEventPassFilter tests the set before the ranges, while text and byte output write ranges
 * first.
 */
using FENROBEX.Data.Events.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;


namespace FENROBEX.Data.Events.Filters
{
    public class FeederFilter : FilterBase
    {
        /// <summary>
        /// A set rather than a list, so adding an existing ID changes nothing and Equals reduces to
        /// plain set equality.
        /// </summary>
        private HashSet<uint> _feeders;
        private List<MinMaxPair<uint>> _minMaxValuesList;

        public FeederFilter()
            : base(FilterTypeEnum.FEEDERS)
        {
            _feeders = new HashSet<uint>();
            _minMaxValuesList = new List<MinMaxPair<uint>>();
        }

        /// <summary>
        /// The list contains FeederIDs
        /// </summary>
        public HashSet<uint> FeedersSet
        {
            // Returns the filter's own set, not a copy, so adding to it has the same effect as
            // calling AddFeeder.
            get
            {
                return _feeders;
            }
        }

        public List<MinMaxPair<uint>> FeedersMinMaxRanges
        {
            get
            {
                return _minMaxValuesList;
            }
        }

        /// <summary>
        /// New FeederID — if the filter doesn’t contain this FeederID, it will be added.
        /// </summary>
        /// <param name="feederID">New FeederID</param>
        /// <returns></returns>
        public bool AddFeeder(uint feederID)
        {
            // Returns false when the ID was already present, leaving the set unchanged.
            return _feeders.Add(feederID);
        }

        public void AddMinMaxValues(uint minValue, uint maxValue)
        {
            MinMaxPair<uint> tmp = new MinMaxPair<uint>(minValue, maxValue);
            _minMaxValuesList.Add(tmp);
        }

        public void AddListOfValues(List<uint> val)
        {
            // UnionWith skips IDs already present, so adding [1, 2, 2] to {2} leaves {1, 2}.
            _feeders.UnionWith(val);
        }

        /// <summary>
        /// Removes the specified Feeder from the filter. 
        /// </summary>
        /// <param name="feederID">Removes Feeder from the filter</param>
        /// <returns></returns>
        public bool RemoveFeeder(uint feederID)
        {
            // Returns false when the ID was not in the set.
            return _feeders.Remove(feederID);
        }


        /// <summary>
        /// Checks whether the Feeder already exists in the filter.
        /// </summary>
        /// <param name="feederID">FeederID</param>
        /// <returns></returns>
        public bool IsFeederIDExists(uint feederID)
        {
            return _feeders.Contains(feederID);
        }

        public override bool Equals(object obj)
        {
            FeederFilter castObj = (obj as FeederFilter);
            if (castObj == null) { return false; }

            // The other filter's live list is used directly. Ranges must match in count and each
            // one must be found there, in any order.
            List<MinMaxPair<uint>> castObj_minMaxValuesList = castObj.FeedersMinMaxRanges;
            if (this._minMaxValuesList.Count != castObj_minMaxValuesList.Count) { return false; }
            foreach (MinMaxPair<uint> item in this._minMaxValuesList)
            {
                if (!castObj_minMaxValuesList.Contains(item)) { return false; }
            }


            HashSet<uint> castObjFeedersSet = castObj.FeedersSet;
            // Sets hold no duplicates, so equal counts plus containment means the two sets hold
            // the same IDs.
            if (this._feeders.Count != castObjFeedersSet.Count) { return false; }
            foreach (uint item in this._feeders)
            {
                if (!castObjFeedersSet.Contains(item)) { return false; }
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        public override string ValuesToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in _minMaxValuesList)
            {
                uint minVal = item.MinValue;
                uint maxVal = item.MaxValue;
                sb.Append(minVal.ToString() + ":" + maxVal.ToString() + ",");
            }

            // HashSet enumeration order is not defined as insertion order, so IDs may appear in a
            // different order than they were added. Ranges keep their trailing comma, so a filter
            // with only ranges ends in a comma.
            string feeders = string.Join(",", _feeders);

            sb.Append(feeders);

            return sb.ToString();
        }

        public override bool IsEventPassFilter(EventBase ev)
        {
            // Feeders are read from PQEvent, so events of any other type fail.
            PQEvent castEv = ev as PQEvent;
            if (castEv == null) { return false; }

            // An event passes on its first shared feeder: filter {7} and event feeders {3, 7}
            // match on 7. An event with no feeders never passes.
            foreach (uint item in _feeders)
            {
                foreach (uint valFromEvent in castEv.Feeders)
                {
                    if (item == valFromEvent)
                    {
                        return true;
                    }
                }
            }

            for (int i = 0; i < _minMaxValuesList.Count; i++)
            {
                foreach (uint valFromEvent in castEv.Feeders)
                {
                    // Both ends of the range are inclusive, so range 10:20 accepts feeder 20.
                    if (_minMaxValuesList[i].MinValue <= valFromEvent &&
                        valFromEvent <= _minMaxValuesList[i].MaxValue)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A range is flag 1 plus two 4-byte IDs (9 bytes), and a single ID is flag 0 plus one
        /// 4-byte ID (5 bytes). Single IDs follow the set's enumeration order.
        /// </summary>
        public override List<byte> GetFilterFieldsBytes(out int numOfFilterFields)
        {
            List<byte> retList = new List<byte>();
            foreach (MinMaxPair<uint> val in _minMaxValuesList)
            {
                retList.Add((byte)1);
                retList.AddRange(BitConverter.GetBytes(val.MinValue));
                retList.AddRange(BitConverter.GetBytes(val.MaxValue));
            }
            foreach (uint val in _feeders)
            {
                retList.Add((byte)0);
                retList.AddRange(BitConverter.GetBytes(val));
            }
            numOfFilterFields = _minMaxValuesList.Count + _feeders.Count;
            return retList;
        }
    }
}
