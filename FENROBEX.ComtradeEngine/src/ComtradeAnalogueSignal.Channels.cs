using System;
using FENROBEX.ComtradeEngine.Emuns;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.ComtradeEngine
{
    /// <summary>
    /// Written for the build: the channel numbering that AddConfigurationsToContainer calls.
    /// </summary>
    internal partial class ComtradeAnalogueSignal
    {
        /// <summary>
        /// The tag of the signal's identifier and its physical and calculated channel numbers on the
        /// signal's feeder (feeder 1 without a NetworkFeeder), numbered as the custom mapping
        /// components number them. An identifier with no tag throws ArgumentException, as the caller
        /// expects of a channel it cannot map.
        /// </summary>
        private void GetTagAndChannelNumberFromIdentifier(ComtradeSignalsTags identifier, bool isVoltage, out uint physicalChannelNumber, out uint virtualChannelNumber, out TagConfigEnum channelTag, out ChannelTypeEnum channelType)
        {
            if (!FENROBEXComtradeEngine.TryGetTagFromIdentifier(identifier, out channelTag))
                throw new ArgumentException("Unknown Channel identifier " + identifier + (isVoltage ? " (voltage)" : " (current)"));

            uint feeder = NetworkFeeder != null ? NetworkFeeder.Feeder : 1;
            BuildConfigurationForCustomMappingComponnents.GetTagAndChannelNumberFromIdentifier(channelTag, feeder, out physicalChannelNumber, out virtualChannelNumber, out channelType);
        }
    }
}
