/*
 * Pairs a configuration parameter with its value-and-times holder; both are set once in the
 * constructor and cannot be replaced from outside, because their setters are private.
 */
namespace FENROBEX.Data.Configurations
{
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations.ConfigurationValues;
    public class ConfigurationParamAndValueAndTime
    {
        public ConfigurationParameterBase ConfigParameterBase { get; private set; }

        public ConfigurationValueAndTimes<BaseValue> ConfigValueAndTimes { get; private set; }

        public ConfigurationParamAndValueAndTime(ConfigurationParameterBase configParameterBase, ConfigurationValueAndTimes<BaseValue> configValueAndTimes)
        {
            this.ConfigParameterBase = configParameterBase;
            this.ConfigValueAndTimes = configValueAndTimes;
        }

    }
}
