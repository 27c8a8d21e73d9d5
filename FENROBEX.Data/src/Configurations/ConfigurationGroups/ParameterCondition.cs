/*
 * Leaf condition that pairs a configuration parameter with a value.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Data.Configurations.ConfigurationGroups
{
    public class ParameterCondition : ConditionBase
    {
        public ConfigurationParameterBase Parameter { get; set; }
        public BaseValue Value { get; set; }
    }
}
