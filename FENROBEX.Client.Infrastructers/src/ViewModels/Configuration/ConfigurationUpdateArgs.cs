/*
 * Event data for UpdateValueEvent: the parameter and value, fixed when the args are built, and
 * flags that listeners read. FireErrorUpdateValue sets IsInvalid, and IgnoreUpdateForDevice
 * defaults to false.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class ConfigurationUpdateArgs : EventArgs
    {
        public readonly ConfigurationParameterBase Parameter;
        public readonly BaseValue Value;
        public bool IsInvalid { get; set; }
        /// <summary>
        /// Specific parameter can be updated but will not be send to the device
        /// </summary>
        public bool IgnoreUpdateForDevice { get; set; }
        public ConfigurationUpdateArgs(ConfigurationParameterBase parameter, BaseValue value, bool ignoreUpdateForDevice = false)
        {
            Parameter = parameter;
            Value = value;
            IgnoreUpdateForDevice = ignoreUpdateForDevice;
        }
    }
}
