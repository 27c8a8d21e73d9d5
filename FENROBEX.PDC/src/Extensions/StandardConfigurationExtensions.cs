/*
 * Translates a configuration option into its key name in a GSF connection string. The three
 * transport options share "transportProtocol", and any unlisted option yields an empty string.
 */
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.PDC.Extensions
{
    /// <summary>
    /// Extension methods for prewritten configuration options
    /// </summary>
    public static class StandardConfigurationExtensions
    {
        public static string ToGsfConnectionString(this StandardConfigurationEnum config)
        {
            // The DeviceId and FramesPerSecond names returned here are the keys that
            // MapConfigurationString looks up.
            switch (config)
            {
                case StandardConfigurationEnum.STD_DEVICE_IP:
                    return "server";
                case StandardConfigurationEnum.DeviceId:
                    return "accessID";
                case StandardConfigurationEnum.ConnectionPort:
                    return "localport";
                case StandardConfigurationEnum.FramesPerSecond:
                    return "definedFrameRate";
                case StandardConfigurationEnum.SupportsTCP:
                case StandardConfigurationEnum.SupportsUDP:
                case StandardConfigurationEnum.SupportsSerial:
                    return "transportProtocol";
                case StandardConfigurationEnum.ProtocolType:
                    return "phasorProtocol";
            }

            return string.Empty;
        }
    }
}
