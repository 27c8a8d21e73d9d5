/*
 * Describes one feeder as an electrical map: an ID from the base type, a topology, and a
 * dictionary from tag to a list of channel numbers. Both constructors build a fresh dictionary.
 * The second one copies each channel list, so later changes to the caller's lists do not reach
 * this map. Equals checks the tag dictionary first, then the topology, then the ID through the
 * base class.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Data.Configurations.SystemElectricalMapping
{
    /// <summary>
    /// electrical map for feeder
    /// </summary>
    public class FeederMap : ElectricalMapBase
    {
        /// <summary>
        /// long constructor
        /// </summary>
        /// <param name="feederID"></param>
        public FeederMap(uint feederID)
            : base(feederID)
        {
            CurrentTagList = new Dictionary<TagConfigEnum, List<uint>>();
            // A feeder built from the ID alone starts with no tags and a WYE topology.
            FeederTopology = TopologyEnum.WYE;
        }



        /// <summary>
        /// ctor with mappings
        /// </summary>
        /// <param name="feederID"></param>
        /// <param name="tagAndchannelsList"></param>
        public FeederMap(uint feederID, Dictionary<TagConfigEnum, List<uint>> tagAndchannelsList, TopologyEnum topology)
            : base(feederID)
        {
            CurrentTagList = new Dictionary<TagConfigEnum, List<uint>>();
            this.FeederTopology = topology;
            foreach (var pair in tagAndchannelsList)
            {
                // new List<uint>(pair.Value) throws if a value is null, so every source list must
                // be non-null.
                CurrentTagList.Add(pair.Key, new List<uint>(pair.Value));
            }
        }

        #region Properties

        public Dictionary<TagConfigEnum, List<uint>> CurrentTagList { get; set; }

        public TopologyEnum FeederTopology { get; set; }

        #endregion



        #region Methods

        public override bool Equals(object obj)
        {
            FeederMap other = obj as FeederMap;
            if (other == null)
            {
                return false;
            }

            // If the counts are equal and every key of other is found in this, both hold the same
            // key set whatever the insertion order. For example, {A:[1,2], B:[3]} matches {B:[3],
            // A:[1,2]}, but A:[2,1] against A:[1,2] does not match.
            if (this.CurrentTagList.Count != other.CurrentTagList.Count)
            {
                return false;
            }

            foreach (var item in other.CurrentTagList)
            {

                // The key is looked up and the List<uint> values are compared by content, since
                // each constructor copies the lists into separate instances.
                List<uint> channels;
                if (!this.CurrentTagList.TryGetValue(item.Key, out channels)
                    || !(channels == item.Value
                         || (channels != null && item.Value != null && channels.SequenceEqual(item.Value))))
                {
                    return false;
                }

            }

            // Topology is compared after the tags, so two feeders with identical channel lists but
            // different topologies are unequal.
            if (!this.FeederTopology.Equals(other.FeederTopology)) 
            {
                return false;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Only the ID feeds the hash, which stays consistent with Equals because Equals also
            // requires equal IDs.
            return base.GetHashCode();
        }

        #endregion
    }
}
