namespace FENROBEX.Data.LocalizationSettings
{
    using TelroLor;
    using System;

    /// <summary>
    /// Defines the UTC Settings
    /// </summary>
    public interface IUtcOffsetSettings
    {
        /// <summary>
        /// Return the Local Time to UTC
        /// </summary>
        PQZDateTime ConvertToUTC(PQZDateTime localTime);
        /// <summary>
        /// Returns the UTC to Local Time
        /// </summary>
        PQZDateTime ConvertFromUTC(PQZDateTime utcTime);
        /// <summary>
        /// Returns the DateTime offset from the LocalTime
        /// </summary>
        DateTime ConvertToUTC(DateTime localTime);
        /// <summary>
        /// Returns the localTime from the LocalTime
        /// </summary>
        DateTime ConvertFromUTC(DateTime utcTime);
        /// <summary>
        /// Returns UTC offset
        /// </summary>
        PQZTimeSpan GetUtcOffset();
        /// <summary>
        /// Returns the TimeSpan of the UtcTime
        /// </summary>
        PQZTimeSpan GetUtcOffset(DateTime utcTime);
        /// <summary>
        /// Returns the TimeSpan of the LocalTime
        /// </summary>
        PQZTimeSpan GetUtcOffsetFromLocalTime(DateTime localTime);
        /// <summary>
        /// Return the timeZoneId, When the TimeZone type is not define the value will be null
        /// </summary>
        string GetTimeZoneID();
    }
}
