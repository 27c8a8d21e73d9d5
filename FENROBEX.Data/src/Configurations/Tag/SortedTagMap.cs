/*
 * Stores tag configurations in the base TagMap and keeps a private list of the order in which tags
 * were added, so callers can read tags by position. Additions go to the base first and then to the
 * list, and removals take the tag from the list first. Lookups and counts answer from the list.
 * Two maps are equal only when they hold the same tags in the same order and the base maps are
 * also equal.
 */
using FENROBEX.Data.Configurations.ConfigurationValues;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Configurations.Tag
{
    public class SortedTagMap : TagMap
    {
        /// <summary>
        /// Insertion order of tags; AddTagConfiguration skips a tag that is already here, so each
        /// tag appears at most once.
        /// </summary>
        List<ConfigurationParameterBase> _tags;

        public SortedTagMap() : base()
        {
            _tags = new List<ConfigurationParameterBase>();
        }
        
        /// <summary>
        /// Copies the order list, so later adds or removes on either map leave the other unchanged;
        /// a null source gives an empty list.
        /// </summary>
        public SortedTagMap(SortedTagMap tagMap) : base(tagMap?._map)
        {
            if (tagMap?._tags != null)
            {
                _tags = new List<ConfigurationParameterBase>(tagMap._tags);
            }
            else
            {
                _tags = new List<ConfigurationParameterBase>();
            }
        }

        /// <summary>
        /// Takes sortedTags as the order exactly as given; nothing here checks it against the keys
        /// of the map.
        /// </summary>
        public SortedTagMap(TagMap map, IEnumerable<ConfigurationParameterBase> sortedTags) : base(map.GetTagsDictionary())
        {
            _tags = new List<ConfigurationParameterBase>(sortedTags);
        }

        public override void AddTagConfiguration(ConfigurationParameterBase tag, ConfigurationValuesAndComponents valuesAndComponent)
        {
            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag));
            }
            // The order list takes the tag only after the base call succeeds, and only once, so
            // the two stay in step.
            base.AddTagConfiguration(tag, valuesAndComponent);
            if (!_tags.Contains(tag))
            {
                _tags.Add(tag);
            }
        }

        public override void RemoveTag(ConfigurationParameterBase tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag));
            }
            // List.Remove drops only the first match and does nothing if the tag is absent.
            _tags.Remove(tag);
            base.RemoveTag(tag);
        }

        public override IEnumerable<ConfigurationParameterBase> GetTags()
        {
            // Returns a copy, so callers cannot reorder or change the internal list.
            return new List<ConfigurationParameterBase>(_tags);
        }

        public override bool IsTagExist(ConfigurationParameterBase tag)
        {
            return _tags.Contains(tag);
        }

        public int IndexOf(ConfigurationParameterBase confParam)
        {
            return _tags.IndexOf(confParam);
        }
        
        public int Count()
        {
            return _tags.Count;
        }

        public ConfigurationParameterBase GetTag(int index)
        {
            ConfigurationParameterBase tag = null;
            // An index at or past Count gives null instead of throwing; for example, with 3 tags
            // GetTag(3) returns null.
            if (index < _tags.Count)
            {
                tag = _tags[index];
            }
            return tag;
        }

        public override bool Equals(object obj)
        {
            SortedTagMap sortedTagMap = obj as SortedTagMap;
            if (sortedTagMap == null)
            {
                return false;
            }
            // Checks the count first, then the tag at each position, so [A, B] and [B, A] are not
            // equal.
            if (_tags.Count != sortedTagMap.GetTags().Count())
            {
                return false;
            }
            for (int i = 0; i < _tags.Count; i++)
            {
                if(!_tags[i].Equals(sortedTagMap.GetTag(i)))
                {
                    return false;
                }
            }
            // The base comparison runs only after the order has matched.
            return base.Equals(sortedTagMap);
        }

        public override int GetHashCode()
        {
            // The hash follows the tags in order, so two equal maps give the same hash.
            int hash = 17;
            foreach (ConfigurationParameterBase t in _tags)
            {
                hash = unchecked(hash * 31 + (t?.GetHashCode() ?? 0));
            }
            return hash;
        }
    }
}
