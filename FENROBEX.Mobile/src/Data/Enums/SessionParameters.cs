using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Mobile.Data.Enums
{
    /// <summary>
    /// The configuration parameters the app sends with a session request and reads from the answer, under the
    /// names the app gives them: the standard parameters the server reads and writes (user name, password,
    /// session id, machine name), and the mobile's own.
    /// </summary>
    public static class ClientConfigurationParameters
    {
        public const StandardConfigurationEnum PUSH_NOTIFICATIONS_SUPPORT = StandardConfigurationEnum.MobilePushNotificationsSupport;
        public const StandardConfigurationEnum USER_NAME = StandardConfigurationEnum.STD_USER_NAME;
        public const StandardConfigurationEnum PASSWORD = StandardConfigurationEnum.STD_PASSWORD;
    }

    public static class GeneralConfigurationParameters
    {
        public const StandardConfigurationEnum LOCAL_URL = StandardConfigurationEnum.MobileLocalURL;
        public const StandardConfigurationEnum MACHINE_NAME = StandardConfigurationEnum.STD_LOCAL_MACHINE_NAME;
        public const StandardConfigurationEnum SERVICE_SESSION_ID = StandardConfigurationEnum.STD_SESSION_ID;
    }

    public static class SessionConfigurationParameters
    {
        public const StandardConfigurationEnum CLIENT_TYPE = StandardConfigurationEnum.MobileClientType;
    }

    public static class SessionSettings
    {
        public const StandardConfigurationEnum SessionID = StandardConfigurationEnum.STD_SESSION_ID;
    }

    /// <summary>
    /// The kind of client that opens a session.
    /// </summary>
    public enum SessionClientType : byte
    {
        Mobile_ANDROID = 1
    }

    /// <summary>
    /// A device's time source as its configuration stores it (one byte). The time sync screen's spinner maps
    /// SYSTEM, GPS_NMEA and NTP from 0, 4 and 5 and shows every other value as VOLTAGE.
    /// </summary>
    public enum PQZTimeSource : byte
    {
        SYSTEM = 0,
        VOLTAGE = 1,
        GPS_NMEA = 4,
        NTP = 5
    }
}
