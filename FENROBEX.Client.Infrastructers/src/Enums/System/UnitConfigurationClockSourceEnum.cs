using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums.System
{
    /// <summary>
    /// Enumeration for clock sources (engine and firmware will try to synchronize on following a selected clock source).
    /// </summary>
    public enum UnitConfigurationClockSourceEnum : byte
    {
        /// <summary>
        /// This option will configure the clock (to a proper source) based on communication link.
        /// This option is same as SNTP1 for Ethernet connection, SerialGPS for Serial connection and SelfClock for anything else.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSourceEnum_Auto", "Auto")]
        Auto = 255,
        
        /// <summary>
        /// Timed synchronization using SNTP protocol, destination number 1.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSourceEnum_SNTP1", "SNTP 1")]
        SNTP1 = 4,
        
        /// <summary>
        /// Timed synchronization using SNTP protocol, destination number 2.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSourceEnum_SNTP2", "SNTP 2")]
        SNTP2 = 5,
        
        /// <summary>
        /// Synchronization based on NMEA 0183 protocol via Serial port.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSourceEnum_GPS", "GPS")]
        GPS = 2,
        
        /// <summary>
        /// Local clock only, no any kind of synchronization.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSourceEnum_Self", "Self")]
        Self = 0,
        
        /// <summary>
        /// Synchronization using external PPS impulse train (CH1 analog input multiplexed with client connector)
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSourceEnum_SyncIn", "Sync In")]
        SyncIn = 1,
        
        /// <summary>
        /// Synchronization using TTL digital level signal (IRIG-B) for wiring terminal connection through MC5 shield plugin module.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSourceEnum_IRIGB", "IRIGB")]
        IRIGB = 3,
        
        /// <summary>
        /// Synchronization using precision time protocol.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSourceEnum_IEEE1588", "IEEE1588")]
        IEEE1588 = 7,
        
        /// <summary>
        /// Synchronization using GPS sentence containing valid time. The sentence is parsed over Serial communication link that have to be connected and baud rate should be properly set.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSourceEnum_GPSNoPPS", "GPS (No PPS)")]
        GPSNOPPS = 8,
        NA,
        G5A,
        G5B,
        G5Ebyte,
        G5EPPS
    }
}
