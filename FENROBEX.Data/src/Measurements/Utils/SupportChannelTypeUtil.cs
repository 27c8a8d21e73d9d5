/*
 * Decides whether a channel type fits a support type, as one switch over the support type.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.Measurements.Utils
{
    public static class SupportChannelTypeUtil
    {
        /// <summary>
        /// Voltage, Current and Frequency each accept a single channel type, and VoltageCurrent
        /// accepts either voltage or current.
        /// </summary>
        public static bool IsChannelSupportType(SupportChannelTypeEnum supportType, ChannelTypeEnum channelType)
        {
            bool result;
            switch (supportType)
            {
                case SupportChannelTypeEnum.Voltage:
                    result = (channelType == ChannelTypeEnum.ElectricalVoltage);
                    break;

                case SupportChannelTypeEnum.Current:
                    result = (channelType == ChannelTypeEnum.ElectricalCurrent);
                    break;

                case SupportChannelTypeEnum.VoltageCurrent:
                    result = (channelType == ChannelTypeEnum.ElectricalVoltage || channelType == ChannelTypeEnum.ElectricalCurrent);
                    break;

                case SupportChannelTypeEnum.Frequency:
                    result = (channelType == ChannelTypeEnum.ElectricalFrequency);
                    break;

                // Any support type without its own case matches no channel type.
                default:
                    result = false;
                    break;
            }
            return result;
        }
    }
}
