/*
 * Pairs a configuration parameter with its list of values, for use as one node of a tag hierarchy.
 */
using FENROBEX.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Translator;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Data.Tags
{
    public class HierarchyTag
    {
        public HierarchyTag(ConfigurationParameterBase tag, IEnumerable<BaseValue> values)
        {
            Tag = tag;
            // Copies the values into a new list so later changes to the caller's sequence don't
            // show up here; a null sequence makes the List constructor throw.
            TagValues = new List<BaseValue>(values);
        }

        public ConfigurationParameterBase Tag
        {
            set;
            get;
        }

        public List<BaseValue> TagValues
        {
            get;
            set;
        }
    }
}
