/*
 * Holds a time-bounded mapping made of two dictionaries keyed by (uint, Guid) tuples: one from
 * each virtual channel to the physical channels and factors it needs, and one from each physical
 * channel to the measurement parameters it needs. Mappings are built up either through the
 * single-key Add methods or by merging another mapping with AddData or AddOnlyDataList, which
 * union the other mapping's sets into this one key by key. Removing a physical channel also drops
 * every virtual channel that uses it. The copy constructor, which Clone uses, rebuilds both
 * dictionaries so the copy does not share sets with the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.UnionDataByTimeUtil;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Server.MathProcessor.Utils
{
    public class VirtualToPhysicalChannelsMappingWithStartEndTime : ElementWithStartEndTime
    {
        /// <summary>
        /// Keys are Tuple instances, which compare by value, so separately built tuples with the
        /// same channel number and Guid find the same entry.
        /// </summary>
        private Dictionary<Tuple<uint, Guid>, HashSet<ChannelMappingData>> _virtualToPhysicalMap;

        /// <summary>
        /// Keyed by (physical channel number, component Guid), the same pairing that
        /// RemoveAllVirtualChMappingThatContainsPhyCh matches against
        /// ChannelMappingData.PhysicalChannel and CompGuid.
        /// </summary>
        private Dictionary<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>> _phChannelsToParameters;


        /// <summary>
        /// Copies keep the tuple keys but build new ChannelMappingData objects and clone every
        /// parameter, so editing the sets of one mapping never changes the other.
        /// </summary>
        public VirtualToPhysicalChannelsMappingWithStartEndTime(VirtualToPhysicalChannelsMappingWithStartEndTime mapping)
            : base(mapping.StartTime, mapping.EndTime)
        {
            _virtualToPhysicalMap = new Dictionary<Tuple<uint, Guid>, HashSet<ChannelMappingData>>();
            foreach (Tuple<uint, Guid> virtualCh in mapping.GetVirtualChannels())
            {
                HashSet<ChannelMappingData> newGroupChannels = new HashSet<ChannelMappingData>();
                // The key comes from the source's own key list, so this lookup never returns null
                // here.
                foreach (ChannelMappingData channelData in mapping.GetNeededPhysicalChannelsAndFactors(virtualCh))
                {
                    newGroupChannels.Add(new ChannelMappingData(channelData.PhysicalChannel, channelData.Factor, channelData.CompGuid));
                }
                _virtualToPhysicalMap.Add(virtualCh, newGroupChannels);
            }

            _phChannelsToParameters = new Dictionary<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>>();
            foreach(KeyValuePair<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>> phCh in mapping.PhChannelsToParameters)
            {
                HashSet<StandardMeasurementParameter> newParameters = new HashSet<StandardMeasurementParameter>();
                foreach (StandardMeasurementParameter param in phCh.Value)
                {
                    StandardMeasurementParameter clonedParam = param.Clone() as StandardMeasurementParameter;
                    newParameters.Add(clonedParam);
                }
                // Source keys are unique, so the indexer behaves the same as Add would.
                _phChannelsToParameters[phCh.Key] = newParameters;
            }
        }

        public VirtualToPhysicalChannelsMappingWithStartEndTime(long startTime, long endTime)
            : base(startTime, endTime)
        {
            _virtualToPhysicalMap = new Dictionary<Tuple<uint, Guid>, HashSet<ChannelMappingData>>();
            _phChannelsToParameters = new Dictionary<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>>();
        }

        /// <summary>
        /// Start and end times are left to the base class's parameterless constructor.
        /// </summary>
        public VirtualToPhysicalChannelsMappingWithStartEndTime()
        {
            _virtualToPhysicalMap = new Dictionary<Tuple<uint, Guid>, HashSet<ChannelMappingData>>();
            _phChannelsToParameters = new Dictionary<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>>();
        }


        public Dictionary<Tuple<uint, Guid>, HashSet<StandardMeasurementParameter>> PhChannelsToParameters
        { 
            get
            {
                return _phChannelsToParameters;
            }
        }


        /// <summary>
        /// Creates the virtual channel's set if it is missing and unions new entries into it. An
        /// entry whose CompGuid is Guid.Empty takes the compGuid argument: for example, (channel 3,
        /// factor 2, Guid.Empty) with compGuid G is stored as (3, 2, G). Entries are stored as new
        /// objects, not as the caller's instances.
        /// </summary>
        public void AddVirtualChannelData(Tuple<uint, Guid> virtualChannel, Guid compGuid, HashSet<ChannelMappingData> newPhysicalChannelsAndFactors)
        {
            HashSet<ChannelMappingData> originalPhysicalChannels;
            if (!_virtualToPhysicalMap.TryGetValue(virtualChannel, out originalPhysicalChannels))
            {
                originalPhysicalChannels = new HashSet<ChannelMappingData>();
                _virtualToPhysicalMap.Add(virtualChannel, originalPhysicalChannels);
            }
            foreach(ChannelMappingData channelData in newPhysicalChannelsAndFactors)
            {
                Guid newCompGuid = channelData.CompGuid;
                if (newCompGuid.Equals(Guid.Empty))
                {
                    newCompGuid = compGuid;
                }
                originalPhysicalChannels.Add(new ChannelMappingData(channelData.PhysicalChannel, channelData.Factor, newCompGuid));
            }
        }

        /// <summary>
        /// The key is built from physicalChannel and compID. Each parameter is cloned before being
        /// added, so the caller's set and objects stay separate from this mapping.
        /// </summary>
        public void AddPhysicalChannelParametersData(uint physicalChannel, Guid compID, HashSet<StandardMeasurementParameter> newParameters)
        {
            HashSet<StandardMeasurementParameter> originalParameters;
            Tuple<uint, Guid> physicalChannelTuple = new Tuple<uint, Guid>(physicalChannel, compID);
            if (!_phChannelsToParameters.TryGetValue(physicalChannelTuple, out originalParameters))
            {
                originalParameters = new HashSet<StandardMeasurementParameter>();
                _phChannelsToParameters.Add(physicalChannelTuple, originalParameters);
            }
            foreach (StandardMeasurementParameter newParam in newParameters)
            {
                originalParameters.Add(newParam.Clone() as StandardMeasurementParameter);
            }
        }

        /// <summary>
        /// newData must be a VirtualToPhysicalChannelsMappingWithStartEndTime. Otherwise the cast
        /// yields null and the first merge step fails on it.
        /// </summary>
        public override void AddData(ElementWithStartEndTime newData)
        {
            VirtualToPhysicalChannelsMappingWithStartEndTime mappingData = newData as VirtualToPhysicalChannelsMappingWithStartEndTime;
            AddChannelsAndFactorsData(mappingData);
            AddPhysicalChannelsAndParametersData(mappingData);
        }

        /// <summary>
        /// Performs the same two merges as AddData.
        /// </summary>
        public override void AddOnlyDataList(ElementWithStartEndTime newData)
        {
            VirtualToPhysicalChannelsMappingWithStartEndTime mappingData = newData as VirtualToPhysicalChannelsMappingWithStartEndTime;
            AddChannelsAndFactorsData(mappingData);
            AddPhysicalChannelsAndParametersData(mappingData);
        }

        /// <summary>
        /// Unions the other mapping's sets into this one for each virtual channel. Unlike
        /// AddVirtualChannelData, it stores the other mapping's ChannelMappingData instances
        /// themselves and does not fill in empty component Guids.
        /// </summary>
        public void AddChannelsAndFactorsData(VirtualToPhysicalChannelsMappingWithStartEndTime mapping)
        {
            foreach (Tuple<uint, Guid> virtualCh in mapping.GetVirtualChannels())
            {
                HashSet<ChannelMappingData> newPhyChannelsAndFactors = mapping.GetNeededPhysicalChannelsAndFactors(virtualCh);
                HashSet<ChannelMappingData> originalPhyChannelsAndFactors;
                if (!_virtualToPhysicalMap.TryGetValue(virtualCh, out originalPhyChannelsAndFactors))
                {
                    originalPhyChannelsAndFactors = new HashSet<ChannelMappingData>();
                    _virtualToPhysicalMap.Add(virtualCh, originalPhyChannelsAndFactors);
                }
                foreach(ChannelMappingData phyChannnelData in newPhyChannelsAndFactors)
                {
                    originalPhyChannelsAndFactors.Add(phyChannnelData);
                }
            }
        }

        /// <summary>
        /// Unions parameter sets per physical channel. The other mapping's parameter instances are
        /// added as they are, not cloned, so both mappings then refer to the same objects.
        /// </summary>
        public void AddPhysicalChannelsAndParametersData(VirtualToPhysicalChannelsMappingWithStartEndTime mapping)
        {
            foreach (Tuple<uint,Guid> phyCh in mapping.GetPhysicalChannels())
            {
                HashSet<StandardMeasurementParameter> newParameters = mapping.GetNeededParameters(phyCh);
                HashSet<StandardMeasurementParameter> originalParameters;
                if (!_phChannelsToParameters.TryGetValue(phyCh, out originalParameters))
                {
                    originalParameters = new HashSet<StandardMeasurementParameter>();
                    _phChannelsToParameters.Add(phyCh, originalParameters);
                }
                foreach(StandardMeasurementParameter newParam in newParameters)
                {
                    originalParameters.Add(newParam);
                }
            }
        }

        /// <summary>
        /// Lists only the physical channels that have a parameter entry. GetAllPhysicalChannels
        /// instead derives them from the virtual-channel mappings, so the two lists can differ. The
        /// list is a snapshot of the keys.
        /// </summary>
        public List<Tuple<uint, Guid>> GetPhysicalChannels()
        {
            return _phChannelsToParameters.Keys.ToList();
        }

        public bool IsVirtualChannelExists(Tuple<uint, Guid> virtualChannel)
        {
            return _virtualToPhysicalMap.ContainsKey(virtualChannel);
        }

        /// <summary>
        /// Returns the keys of the virtual channels that were removed, which is an empty set if
        /// none used the channel.
        /// </summary>
        public HashSet<Tuple<uint, Guid>> RemoveAllVirtualChMappingThatContainsPhyCh(Tuple<uint, Guid> phyChToRemove)
        { 
            HashSet<Tuple<uint, Guid>> chTuplesToRemove = new HashSet<Tuple<uint, Guid>>();
            // Matching keys are gathered first and removed afterwards, because removing from a
            // Dictionary while enumerating it throws InvalidOperationException.
            foreach(KeyValuePair<Tuple<uint, Guid>, HashSet<ChannelMappingData>> virtualChToMappingData in _virtualToPhysicalMap)
            {
                foreach(ChannelMappingData phyChData in virtualChToMappingData.Value)
                {
                    if((phyChData.PhysicalChannel == phyChToRemove.Item1) && (phyChData.CompGuid == phyChToRemove.Item2))
                    {
                        // A virtual channel that lists the same physical channel more than once is
                        // still recorded only once, because the result is a set.
                        chTuplesToRemove.Add(virtualChToMappingData.Key);
                    }
                }

            }
            foreach(Tuple<uint,Guid> chTuple in chTuplesToRemove)
            {
                _virtualToPhysicalMap.Remove(chTuple);
            }

            if(_phChannelsToParameters.ContainsKey(phyChToRemove))
            {
                _phChannelsToParameters.Remove(phyChToRemove);
            }

            return chTuplesToRemove;
        }

        /// <summary>
        /// Returns null for an unknown virtual channel. Otherwise it returns the stored set itself,
        /// so changes the caller makes to it alter this mapping.
        /// </summary>
        public HashSet<ChannelMappingData> GetNeededPhysicalChannelsAndFactors(Tuple<uint, Guid> virtualChannel)
        {
            HashSet<ChannelMappingData> channelsData;
            _virtualToPhysicalMap.TryGetValue(virtualChannel, out channelsData);
            return channelsData;
        }

        /// <summary>
        /// Returns null for an unknown physical channel. Otherwise it returns the live stored set.
        /// </summary>
        public HashSet<StandardMeasurementParameter> GetNeededParameters(Tuple<uint, Guid> physicalCh)
        {
            HashSet<StandardMeasurementParameter> parameters;
            _phChannelsToParameters.TryGetValue(physicalCh, out parameters);
            return parameters;
        }

        /// <summary>
        /// Builds a new union over all physical channels, so a parameter that several channels need
        /// appears once, as far as StandardMeasurementParameter equality decides.
        /// </summary>
        public HashSet<StandardMeasurementParameter> GetAllNeededParameters()
        {
            HashSet<StandardMeasurementParameter> retVal = new HashSet<StandardMeasurementParameter>();
            foreach(HashSet<StandardMeasurementParameter> paramSet in _phChannelsToParameters.Values)
            {
                foreach(StandardMeasurementParameter param in paramSet)
                {
                    retVal.Add(param);
                }
            }
            return retVal;
        }


        public List<Tuple<uint, Guid>> GetVirtualChannels()
        {
            return _virtualToPhysicalMap.Keys.ToList();
        }


        /// <summary>
        /// Collects (PhysicalChannel, CompGuid) pairs from every virtual channel's entries into a
        /// set first, so a physical channel shared by several virtual channels is listed once.
        /// </summary>
        public List<Tuple<uint, Guid>> GetAllPhysicalChannels()
        {
            HashSet<Tuple<uint, Guid>> physicalChannels = new HashSet<Tuple<uint, Guid>>();
            foreach(HashSet<ChannelMappingData> chData in _virtualToPhysicalMap.Values)
            {
                foreach(ChannelMappingData channel in chData)
                {
                    physicalChannels.Add(new Tuple<uint, Guid>(channel.PhysicalChannel, channel.CompGuid));
                }
            }
            return physicalChannels.ToList();
        }


        /// <summary>
        /// Two mappings are equal when both dictionaries have the same keys and, for each key, sets
        /// of the same size where every element of the other set is found in this one. That amounts
        /// to set equality under the element types' own Equals. The result then depends on
        /// base.Equals as well.
        /// </summary>
        public override bool Equals(object obj)
        {
            VirtualToPhysicalChannelsMappingWithStartEndTime mapping = obj as VirtualToPhysicalChannelsMappingWithStartEndTime;
            if (mapping == null)
            {
                return false;
            }
            List<Tuple<uint, Guid>> vChannels = mapping.GetVirtualChannels();
            // With the counts equal, finding every key of the other map here means the two key
            // sets are identical.
            if (vChannels.Count != _virtualToPhysicalMap.Count())
                return false;
            foreach (Tuple<uint, Guid> vCh in vChannels)
            {
                HashSet<ChannelMappingData> origPhyChannels;
                if(!_virtualToPhysicalMap.TryGetValue(vCh, out origPhyChannels))
                {
                    return false;
                }
                // The key came from the other mapping's own list, so this lookup is not null.
                HashSet<ChannelMappingData> newPhyChannels = mapping.GetNeededPhysicalChannelsAndFactors(vCh);
                if(origPhyChannels.Count != newPhyChannels.Count)
                    return false;
                foreach(ChannelMappingData phyChannel in newPhyChannels)
                {
                    if(!origPhyChannels.Contains(phyChannel))
                        return false;
                }
            }
            List<Tuple<uint, Guid>> phChannels = mapping.GetPhysicalChannels();
            if (phChannels.Count != _phChannelsToParameters.Count())
                return false;
            foreach (Tuple<uint, Guid> phCh in phChannels)
            {
                HashSet<StandardMeasurementParameter> origPhyChannels;
                if (!_phChannelsToParameters.TryGetValue(phCh, out origPhyChannels))
                {
                    return false;
                }
                HashSet<StandardMeasurementParameter> newPhyChannels = mapping.GetNeededParameters(phCh);
                if (origPhyChannels.Count != newPhyChannels.Count)
                    return false;
                foreach (StandardMeasurementParameter phyChannel in newPhyChannels)
                {
                    if (!origPhyChannels.Contains(phyChannel))
                        return false;
                }
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// The hash comes only from the base class. Because Equals finishes with base.Equals, two
        /// mappings that are equal here also pass the base comparison.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Goes through the copy constructor, so the clone gets new sets, new ChannelMappingData
        /// objects and cloned parameters.
        /// </summary>
        public override object Clone()
        {
            return new VirtualToPhysicalChannelsMappingWithStartEndTime((VirtualToPhysicalChannelsMappingWithStartEndTime)this);
        }

    }
}
