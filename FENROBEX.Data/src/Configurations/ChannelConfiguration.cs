/*
 * Extends a standard configuration parameter with a channel number, so the same parameter on
 * different channels is told apart in its text form, in equality and in hashing.
 */
namespace FENROBEX.Data.Configurations
{
    using FENROBEX.Data.Configurations.Enums;
    public class ChannelConfiguration : StandardConfiguration
    {
        public ChannelConfiguration(StandardConfigurationEnum standardEnum, FENROBEXType type, uint channel)
            : base(standardEnum, type)
        {
            this.Channel = channel;
        }

        /// <summary>
        /// Builds the per-channel form of an existing standard configuration by passing on its
        /// enum, type and details.
        /// </summary>
        public ChannelConfiguration(StandardConfiguration configuration, uint channel)
            : base(configuration.ParameterEnum, configuration.ParameterType, configuration.Details)
        {
            this.Channel = channel;
        }

        public uint Channel { get; set; }

        public override string ToString()
        {
            // For channel 3 the text is the enum name followed by "_CH_3".
            return this.ParameterEnum.ToString() + "_CH_" + this.Channel.ToString();
        }

        /// <summary>
        /// Not read by ToString, Equals or GetHashCode here.
        /// </summary>
        public bool IgnoreChannelNumberInTranslation { get; set; }

        public override bool Equals(object obj)
        {
            ChannelConfiguration other = obj as ChannelConfiguration;
            if (other == null)
            {
                return false;
            }

            // The channel and the base comparison must both match, so one parameter on two
            // channels compares unequal.
            return other.Channel.Equals(this.Channel) && base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Adding the channel hash spreads the channels of one parameter across different hash
            // values.
            return this.Channel.GetHashCode() + base.GetHashCode();
        }
    }
}
