/*
 * Records, for one start-to-end span, which measurement parameters apply to each channel, where a
 * channel is a pair of a physical channel number and a component Guid. Two maps are kept in step:
 * one from each pair to its parameter set, and an index from each component to its channel
 * numbers. Every constructor and add method that inserts a pair also files its number under its
 * Guid in the index. The union-by-time code merges these elements through AddData or
 * AddOnlyDataList, splits them with Clone and compares them with Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Data.UnionDataByTimeUtil
{
    public class ChannelsWithStartEndTime : ElementWithStartEndTime
    {
        /// <summary>
        /// Key Item1 is the channel number and Item2 the component Guid; Tuple compares by value,
        /// so a freshly built pair finds an existing key.
        /// </summary>
        private Dictionary<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>> _channelsToParameters;
        /// <summary>
        /// This index is derived from the keys of _channelsToParameters, so it must be updated
        /// whenever a key is added.
        /// </summary>
        private Dictionary<Guid, HashSet<uint>> _componentToPhysicalChannels;

        public ChannelsWithStartEndTime(Int64 startTime, Int64 endTime) :
            base(startTime, endTime)
        {
            this._channelsToParameters = new Dictionary<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>>();
            this._componentToPhysicalChannels = new Dictionary<Guid, HashSet<uint>>();
            
        }

        public ChannelsWithStartEndTime(ChannelsWithStartEndTime toCopy) :
            base(toCopy.StartTime, toCopy.EndTime)
        {
            this._channelsToParameters = new Dictionary<Tuple<uint,Guid>,HashSet<StandardMeasurementParameter>>();
            this._componentToPhysicalChannels = new Dictionary<Guid,HashSet<uint>>();
            foreach (KeyValuePair<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>> pair in toCopy.ChannelsToParameters)
            {
                HashSet<StandardMeasurementParameter> prmSet = new HashSet<StandardMeasurementParameter>();
                foreach (StandardMeasurementParameter prm in pair.Value)
                    prmSet.Add(prm.Clone() as StandardMeasurementParameter);
                this._channelsToParameters.Add(pair.Key, prmSet);

                HashSet<uint> physicalChannels;
                // The component index is rebuilt from the copied keys rather than copied from the
                // source.
                if (!this._componentToPhysicalChannels.TryGetValue(pair.Key.Item2, out physicalChannels))
                {
                    physicalChannels = new HashSet<uint>();
                    this._componentToPhysicalChannels[pair.Key.Item2] = physicalChannels;
                }

                physicalChannels.Add(pair.Key.Item1);
            }
        }

        public ChannelsWithStartEndTime(uint channel, Guid compID, Int64 startTime, Int64 endTime) :
            base(startTime, endTime)
        {
            this._channelsToParameters = new Dictionary<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>>();
            this._channelsToParameters.Add(new Tuple<uint,Guid>(channel, compID), new HashSet<StandardMeasurementParameter>());
            this._componentToPhysicalChannels = new Dictionary<Guid, HashSet<uint>>();
            // The element starts with one channel and an empty parameter set.
            this._componentToPhysicalChannels[compID] = new HashSet<uint>() { channel };
        }

        public ChannelsWithStartEndTime(uint channel, Guid compID, StandardMeasurementParameter parameter, Int64 startTime, Int64 endTime) :
    base(startTime, endTime)
        {
            this._channelsToParameters = new Dictionary<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>>();
            
            HashSet<StandardMeasurementParameter> paramList = new HashSet<StandardMeasurementParameter>();
            paramList.Add(parameter);
            
            this._channelsToParameters.Add(new Tuple<uint, Guid>(channel, compID), paramList);
            this._componentToPhysicalChannels = new Dictionary<Guid, HashSet<uint>>();
            this._componentToPhysicalChannels[compID] = new HashSet<uint>() { channel };
        }

        public int Count
        {
            get
            {
                return this._channelsToParameters.Count;
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy; a caller that adds keys through it must also
        /// update ComponentToPhysicalChannels.
        /// </summary>
        public Dictionary<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>> ChannelsToParameters
        {
            get
            {
                return this._channelsToParameters;
            }
        }

        public Dictionary<Guid, HashSet<uint>> ComponentToPhysicalChannels
        {
            get
            {
                return this._componentToPhysicalChannels;
            }
        }

        public override void AddData(ElementWithStartEndTime newData)
        {
            ChannelsWithStartEndTime channelsWithStartEndTime = newData as ChannelsWithStartEndTime;
            // Both merge hooks do the same thing here. A newData of another type is null after the
            // as-cast, and the call then throws NullReferenceException.
            this.AddChannels(channelsWithStartEndTime.ChannelsToParameters);
        }

        public override void AddOnlyDataList(ElementWithStartEndTime newData)
        {
            ChannelsWithStartEndTime channelsWithStartEndTime = newData as ChannelsWithStartEndTime;
            this.AddChannels(channelsWithStartEndTime.ChannelsToParameters);
        }

        public void AddParameterToAllChannels(StandardMeasurementParameter param)
        {
            // Only the parameter sets change; the channels and the component index stay as they
            // are, and a set that already holds an equal parameter keeps just one.
            foreach (var prmList in this._channelsToParameters.Values)
            {
                prmList.Add(param);
            }
        }


        public void AddChannel(uint channel, Guid compID, HashSet<StandardMeasurementParameter> paramList)
        {
            Tuple<uint, Guid> chan = new Tuple<uint, Guid>(channel, compID);
            // An existing pair is left unchanged and paramList is ignored. For a new pair the set
            // is copied, so later edits to paramList do not reach it, though the parameter objects
            // are shared.
            if (!this._channelsToParameters.ContainsKey(chan))
            {
                this._channelsToParameters.Add(chan, new HashSet<StandardMeasurementParameter>(paramList));
                HashSet<uint> physicalChannels;
                if (!this._componentToPhysicalChannels.TryGetValue(compID, out physicalChannels))
                {
                    physicalChannels = new HashSet<uint>();
                    this._componentToPhysicalChannels[compID] = physicalChannels;
                }

                physicalChannels.Add(channel);
            }
        }

        public void AddChannels(Dictionary<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>> channelsAndParameters)
        {
            foreach (KeyValuePair<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>> pair in channelsAndParameters)
            {
                HashSet<StandardMeasurementParameter> prmSet;
                // Unlike AddChannel, an existing pair is merged: the incoming parameters join its
                // set, and the parameter objects are shared by reference rather than cloned.
                if (!this._channelsToParameters.TryGetValue(pair.Key, out prmSet))
                {
                    this._channelsToParameters.Add(pair.Key, new HashSet<StandardMeasurementParameter>(pair.Value));
                }
                else
                {
                    foreach (StandardMeasurementParameter prm in pair.Value)
                        prmSet.Add(prm);
                }

                HashSet<uint> physicalChannels;
                // This runs for new and existing pairs alike; the HashSet ignores a channel number
                // that is already listed.
                if (!this._componentToPhysicalChannels.TryGetValue(pair.Key.Item2, out physicalChannels))
                {
                    physicalChannels = new HashSet<uint>();
                    this._componentToPhysicalChannels[pair.Key.Item2] = physicalChannels;
                }

                physicalChannels.Add(pair.Key.Item1);
            }
        }

        public List<Tuple<uint, Guid>> GetChannels()
        {
            // Returns a new list, so the caller can edit it without changing the element.
            return this._channelsToParameters.Keys.ToList<Tuple<uint, Guid>>();
        }

        public bool IsChannelExists(uint channel, Guid compID)
        {
            Tuple<uint, Guid> chan = new Tuple<uint, Guid>(channel, compID);
            return this._channelsToParameters.ContainsKey(chan); 
           
        }

        /// <summary>
        /// The check confirms that both objects hold the same number of entries and that every
        /// entry here exists in the other object. The times are then compared by the base class.
        /// </summary>
        public override bool Equals(object obj)
        {
            ChannelsWithStartEndTime channelsWithStartEndTime = obj as ChannelsWithStartEndTime;
            if (channelsWithStartEndTime == null)
                return false;

            // Checking both maps' sizes first lets the one-way lookups below prove that the key
            // sets are equal.
            if (this._channelsToParameters.Count != channelsWithStartEndTime.ChannelsToParameters.Count ||
                this._componentToPhysicalChannels.Count != channelsWithStartEndTime.ComponentToPhysicalChannels.Count)
                return false;

            foreach (KeyValuePair<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>> parameterList in this._channelsToParameters)
            {
                HashSet<StandardMeasurementParameter> outParameterList;
                if (!channelsWithStartEndTime.ChannelsToParameters.TryGetValue(parameterList.Key, out outParameterList))
                    return false; 

                if(outParameterList.Count != parameterList.Value.Count)
                    return false; 

                foreach(StandardMeasurementParameter prm in parameterList.Value)
                {
                    // Membership uses the parameter type's own equality and hash code.
                    if(!outParameterList.Contains(prm))
                        return false;
                }
            }

            foreach (KeyValuePair<Guid, HashSet<uint>> channelList in this._componentToPhysicalChannels)
            {
                HashSet<uint> outChannelList;
                if (!channelsWithStartEndTime.ComponentToPhysicalChannels.TryGetValue(channelList.Key, out outChannelList))
                    return false;

                if (outChannelList.Count != channelList.Value.Count)
                    return false;

                foreach (uint chan in channelList.Value)
                {
                    if (!outChannelList.Contains(chan))
                        return false;
                }
            }

            // Once both maps match, the result rests on the start and end times.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Hashing only the times agrees with Equals, because equal objects also have equal
            // times.
            return base.GetHashCode();
        }
        public override object Clone()
        {
            // Goes through the copy constructor, so clones used for splitting get their own sets
            // and cloned parameters.
            return new ChannelsWithStartEndTime(this);
        }
    }
}
