using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.Infrastructers
{
    /// <summary>
    /// Standard configurations that exist once per network or feeder, each with its value type;
    /// GetNetworkConfiguration gives the configuration of one feeder.
    /// </summary>
    public static class EnumValueTypes
    {
        public static class NetworkFeederConfiguration
        {
            /// <summary>How the demand load current (IL) of a feeder is found: an ILCalcTypeEnum byte.</summary>
            public static readonly NetworkFeederValueType CalculateType = new NetworkFeederValueType(StandardConfigurationEnum.STD_IL_CALC_TYPE, FENROBEXType.UINT1);

            /// <summary>The demand load current (IL) entered by hand.</summary>
            public static readonly NetworkFeederValueType ILVA = new NetworkFeederValueType(StandardConfigurationEnum.STD_IL_MANUAL_VALUE, FENROBEXType.REAL4);
        }
    }

    public class NetworkFeederValueType
    {
        private readonly StandardConfigurationEnum _configuration;
        private readonly FENROBEXType _type;

        public NetworkFeederValueType(StandardConfigurationEnum configuration, FENROBEXType type)
        {
            _configuration = configuration;
            _type = type;
        }

        public FENROBEX.Data.Configurations.NetworkFeederConfiguration GetNetworkConfiguration(uint feederID)
        {
            return new FENROBEX.Data.Configurations.NetworkFeederConfiguration(_configuration, _type, feederID, false);
        }
    }
}
