/*
 * Tracks a tag state for one configuration parameter plus a state for each tagged value, with a
 * changed flag that starts false. TagValuesMap lookups rely on BaseValue's Equals and GetHashCode.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
    public class TagConfigurationContainer
    {
        public TagConfigurationContainer(ConfigurationParameterBase parameter, TagConfigurationState state)
        {
            this.TagValuesMap = new Dictionary<BaseValue, TagConfigurationState>();
            this.Parameter = parameter;
            this.State = state;
            this.IsConfigurationChanged = false;
        }

        public ConfigurationParameterBase Parameter { get; set; }
        public TagConfigurationState State { get; set; }
        public Dictionary<BaseValue, TagConfigurationState> TagValuesMap { get; set; }
        public Boolean IsConfigurationChanged {get;set;}
    }
}
