/*
 * Holds a time span, with StartTime and EndTime from ElementWithStartEndTime, plus a set of (tag,
 * channel) pairs. Merging from another instance adds its pairs to this set. Duplicates collapse
 * because System.Tuple compares by value. The copy constructor and Clone build a fresh set of
 * fresh tuples, so a copy's set can change without touching the source. Equals and GetHashCode
 * combine the two times with the set contents, ignoring the order of the pairs.
 */
using FENROBEX.Data.UnionDataByTimeUtil;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID
{
    public class ChannelAndTagListStartEndTime : ElementWithStartEndTime
    {
        public HashSet<Tuple<FENROBEX.Data.Configurations.Enums.TagConfigEnum, uint>> TagAndChannelList { get; set; }

        /// <summary>
        /// True when there are no pairs, whatever the time span is.
        /// </summary>
        public bool IsEmpty { get { return (this.TagAndChannelList.Count == 0); } }

        public ChannelAndTagListStartEndTime() : base()
        {
            this.TagAndChannelList = new HashSet<Tuple<Enums.TagConfigEnum, uint>>();
        }

        public ChannelAndTagListStartEndTime(long startTime, long endTime, FENROBEX.Data.Configurations.Enums.TagConfigEnum tag, uint channel)
            : base(startTime, endTime)
        {
            this.TagAndChannelList = new HashSet<Tuple<Enums.TagConfigEnum, uint>>();
            this.TagAndChannelList.Add(new Tuple<FENROBEX.Data.Configurations.Enums.TagConfigEnum, uint>(tag, channel));
        }

        /// <summary>
        /// Sets StartTime and EndTime directly instead of through the base constructor, then copies
        /// every pair into a new set.
        /// </summary>
        public ChannelAndTagListStartEndTime(ChannelAndTagListStartEndTime obj)
        {
            this.StartTime = obj.StartTime;
            this.EndTime = obj.EndTime;
            this.TagAndChannelList = new HashSet<Tuple<Enums.TagConfigEnum, uint>>();
            foreach (Tuple<Enums.TagConfigEnum, uint> tagIdTuple in obj.TagAndChannelList)
            {
                this.TagAndChannelList.Add(new Tuple<FENROBEX.Data.Configurations.Enums.TagConfigEnum, uint>(tagIdTuple.Item1, tagIdTuple.Item2));
            }
        }

        public override object Clone()
        {
            return new ChannelAndTagListStartEndTime(this);
        }

        /// <summary>
        /// newData must be a ChannelAndTagListStartEndTime: for any other type the as cast gives
        /// null and the foreach throws. Only the pairs are merged; this instance's times stay
        /// unchanged. Example: {(A,1)} merged with {(A,1),(B,2)} gives {(A,1),(B,2)}.
        /// </summary>
        public override void AddData(ElementWithStartEndTime newData)
        {
            foreach (Tuple<Enums.TagConfigEnum, uint> tagIdTuple in (newData as ChannelAndTagListStartEndTime).TagAndChannelList)
            {
                this.TagAndChannelList.Add(new Tuple<FENROBEX.Data.Configurations.Enums.TagConfigEnum, uint>(tagIdTuple.Item1, tagIdTuple.Item2));
            }
        }

        /// <summary>
        /// Same merge as AddData: pairs are unioned by value, and StartTime and EndTime are left as
        /// they are.
        /// </summary>
        public override void AddOnlyDataList(ElementWithStartEndTime newData)
        {
            foreach (Tuple<Enums.TagConfigEnum, uint> tagIdTuple in (newData as ChannelAndTagListStartEndTime).TagAndChannelList)
            {
                this.TagAndChannelList.Add(new Tuple<FENROBEX.Data.Configurations.Enums.TagConfigEnum, uint>(tagIdTuple.Item1, tagIdTuple.Item2));
            }
        }

        public override bool Equals(object obj)
        {
            ChannelAndTagListStartEndTime other = obj as ChannelAndTagListStartEndTime;

            if (other == null)
            {
                return false;
            }

            if (!StartTime.Equals(other.StartTime))
            {
                return false;
            }

            if (!EndTime.Equals(other.EndTime))
            {
                return false;
            }

            // Equal counts plus every pair of other being found here means the two sets hold
            // exactly the same pairs.
            if (!this.TagAndChannelList.Count.Equals(other.TagAndChannelList.Count))
            {
                return false;
            }

            foreach (Tuple<Enums.TagConfigEnum, uint> tagIdTuple in other.TagAndChannelList)
            {
                if (!this.TagAndChannelList.Contains(tagIdTuple))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            // XOR does not depend on order, so two equal sets give the same hash whatever their
            // enumeration order. A set holds no duplicates, so no pair cancels itself out. An
            // empty set returns only the combined time hashes.
            int channelsHashcode = 0;

            if (this.TagAndChannelList.Count > 0)
            {
                foreach (Tuple<Enums.TagConfigEnum, uint> tagIdTuple in this.TagAndChannelList)
                {
                    channelsHashcode = channelsHashcode ^ tagIdTuple.GetHashCode();
                }

                return channelsHashcode ^ StartTime.GetHashCode() ^ EndTime.GetHashCode();
            }
            else
            {
                return StartTime.GetHashCode() ^ EndTime.GetHashCode();
            }
        }
    }
}
