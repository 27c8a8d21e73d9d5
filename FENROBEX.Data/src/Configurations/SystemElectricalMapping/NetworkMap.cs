/*
 * Network counterpart of the feeder map: an ID from the base type plus a dictionary from tag to
 * voltage channel numbers, with no topology. The list-copying constructor and the content-based
 * Equals follow the same pattern as the feeder map. GetHashCode uses only the ID, which Equals
 * also requires to match.
 */
using FENROBEX.Data.Configurations.Enums;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Configurations.SystemElectricalMapping
{
    public class NetworkMap : ElectricalMapBase
    {
        /// <summary>
        /// ctor
        /// </summary>
        public NetworkMap(uint networkID)
            : base(networkID)
        {
            VoltageTags = new Dictionary<TagConfigEnum, List<uint>>();
        }

        /// <summary>
        /// ctor with the mappings
        /// </summary>
        /// <param name="networkID"></param>
        /// <param name="tagAndChannelsList"></param>
        public NetworkMap(uint networkID, Dictionary<TagConfigEnum, List<uint>> tagAndChannelsList)
            : base(networkID)
        {
            VoltageTags = new Dictionary<TagConfigEnum, List<uint>>();
            foreach (var pair in tagAndChannelsList)
            {
                // Each list is copied, so this map owns its channel lists, and a null source list
                // throws here.
                this.VoltageTags.Add(pair.Key, new List<uint>(pair.Value));
            }
        }

        #region Properties

        /// <summary>
        /// tags and channels for the network
        /// </summary>
        public Dictionary<TagConfigEnum, List<uint>> VoltageTags { get; set; }

        #endregion

        #region Methods

        public override bool Equals(object obj)
        {
            NetworkMap other = obj as NetworkMap;
            if (other == null)
            {
                return false;
            }

            // When the counts are equal, finding each of other's keys in this proves the key sets
            // are the same. For example, {A:[1], B:[2,3]} and {B:[2,3], A:[1]} are equal.
            if (this.VoltageTags.Count != other.VoltageTags.Count)
            {
                return false;
            }

            foreach (var item in other.VoltageTags)
            {

                // Channel lists are compared element by element, so copied lists with the same
                // channels match.
                List<uint> channels;
                if (!this.VoltageTags.TryGetValue(item.Key, out channels)
                    || !(channels == item.Value
                         || (channels != null && item.Value != null && channels.SequenceEqual(item.Value))))
                {
                    return false;
                }

            }

            // The ID is checked last, through the base class.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
