/*
 * Ties a channel ID and a configuration type to one ConfigurationValueAndTimes<BaseValue>. The
 * three fields are set only by the constructor and exposed through read-only properties. CompareTo
 * orders instances only by the value's StartTime, so sorting a list of them puts them in ascending
 * start time. Two items with the same start compare as 0 whatever their channel or type.
 */
using FENROBEX.Data.Common.Values;

using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using System;




namespace FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID
{
    // This struct is a simple reference to a single configuration.
    public class ChannelConfigurationStruct : IComparable
    {
        // always update these member only inside the class constructor
        private uint _channelID;
        private ConfigurationValueAndTimes<BaseValue> _valueAndTime;
        private StandardConfigurationEnum _configType;
        
        public ChannelConfigurationStruct(uint channelID, StandardConfigurationEnum configType, ConfigurationValueAndTimes<BaseValue> valueAndTime)
        {
            _channelID = channelID;
            _valueAndTime = valueAndTime;
            _configType = configType;
        }

        public uint ChannelID
        {
            get { return _channelID; }
        }

        public ConfigurationValueAndTimes<BaseValue> ValueAndTime
        {
            get { return _valueAndTime; }
        }

        public StandardConfigurationEnum ConfigType
        {
            get { return _configType; }
        }

        /// <summary>
        /// obj must be a ChannelConfigurationStruct; otherwise the as cast gives null and reading
        /// its ValueAndTime throws. Example: start 100 against start 200 gives -1, and 200 against
        /// 200 gives 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            ChannelConfigurationStruct o = obj as ChannelConfigurationStruct;
            if (this._valueAndTime.StartTime < o.ValueAndTime.StartTime)
            {
                return -1;
            }
            if (this._valueAndTime.StartTime > o.ValueAndTime.StartTime)
            {
                return 1;
            }
            return 0;
        }
    }
}
