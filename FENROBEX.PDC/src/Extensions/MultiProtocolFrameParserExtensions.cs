/*
 * Applies a connection string to a multi-protocol frame parser and copies the device ID, the
 * defined frame rate and the skipDisableRealTimeData flag into typed parser settings. Playback
 * repeat and automatic start of the parsing sequence are always switched on.
 */
using GSF;
using GSF.PhasorProtocols;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PDC.Concentrators;

namespace FENROBEX.PDC.Extensions
{
    public static class MultiProtocolFrameParserExtensions
    {
        public static void MapConfigurationString(this MultiProtocolFrameParser frameParser, string connectionString)
        {
            frameParser.ConnectionString = connectionString;

            var d = frameParser.ConnectionString?.ParseKeyValuePairs();
            if (d.TryGetValue(StandardConfigurationEnum.DeviceId.ToGsfConnectionString(), out var res))
            {
                // ushort.Parse throws if the value isn't a whole number from 0 to 65535.
                frameParser.DeviceID = ushort.Parse(res);
            }

            if (d.TryGetValue(StandardConfigurationEnum.FramesPerSecond.ToGsfConnectionString(), out res))
            {
                frameParser.DefinedFrameRate = ushort.Parse(res);
            }

            if (d.TryGetValue("skipDisableRealTimeData", out res))
            {
                frameParser.SkipDisableRealTimeData = res.ParseBoolean();
            }

            // Simulator settings
            frameParser.AutoRepeatCapturedPlayback = true;
            frameParser.AutoStartDataParsingSequence = true;
        }
    }
}
