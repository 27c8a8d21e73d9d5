namespace FENROBEX.Data.LocalizationSettings
{
    using System;
    using TelroLor;

    /// <summary>
    /// Local time is the time of a time zone, daylight saving included. The offsets are applied to
    /// PQZDateTime values directly, so their nanoseconds are kept.
    /// </summary>
    public class TimeZoneUtcOffsetSettings : IUtcOffsetSettings
    {
        private readonly TimeZoneInfo _timeZone;

        /// <summary>
        /// An id the system does not know throws TimeZoneNotFoundException.
        /// </summary>
        public TimeZoneUtcOffsetSettings(string timeZoneId)
        {
            _timeZone = timeZoneId == TimeZoneInfo.Local.Id ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
        }

        public PQZDateTime ConvertToUTC(PQZDateTime localTime)
        {
            return localTime - GetUtcOffsetFromLocalTime(localTime.DateTime);
        }

        public PQZDateTime ConvertFromUTC(PQZDateTime utcTime)
        {
            return utcTime + GetUtcOffset(utcTime.DateTime);
        }

        public DateTime ConvertToUTC(DateTime localTime)
        {
            return DateTime.SpecifyKind(localTime - _timeZone.GetUtcOffset(DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified)), DateTimeKind.Utc);
        }

        public DateTime ConvertFromUTC(DateTime utcTime)
        {
            return DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utcTime, DateTimeKind.Utc), _timeZone), DateTimeKind.Unspecified);
        }

        public PQZTimeSpan GetUtcOffset()
        {
            return GetUtcOffset(DateTime.UtcNow);
        }

        public PQZTimeSpan GetUtcOffset(DateTime utcTime)
        {
            return PQZTimeSpan.FromDateTimeTicks(_timeZone.GetUtcOffset(DateTime.SpecifyKind(utcTime, DateTimeKind.Utc)).Ticks);
        }

        public PQZTimeSpan GetUtcOffsetFromLocalTime(DateTime localTime)
        {
            return PQZTimeSpan.FromDateTimeTicks(_timeZone.GetUtcOffset(DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified)).Ticks);
        }

        public string GetTimeZoneID()
        {
            return _timeZone.Id;
        }
    }

    /// <summary>
    /// Local time is UTC plus a fixed offset, with no daylight saving.
    /// </summary>
    public class ManualUtcOffsetSettings : IUtcOffsetSettings
    {
        private readonly PQZTimeSpan _offset;

        /// <param name="offsetInPQZTicks">The offset in PQZ ticks (nanoseconds).</param>
        public ManualUtcOffsetSettings(long offsetInPQZTicks)
        {
            _offset = new PQZTimeSpan(offsetInPQZTicks);
        }

        public PQZDateTime ConvertToUTC(PQZDateTime localTime)
        {
            return localTime - _offset;
        }

        public PQZDateTime ConvertFromUTC(PQZDateTime utcTime)
        {
            return utcTime + _offset;
        }

        public DateTime ConvertToUTC(DateTime localTime)
        {
            return DateTime.SpecifyKind(localTime - _offset.TimeSpanDateTimeFormat, DateTimeKind.Utc);
        }

        public DateTime ConvertFromUTC(DateTime utcTime)
        {
            return DateTime.SpecifyKind(utcTime + _offset.TimeSpanDateTimeFormat, DateTimeKind.Unspecified);
        }

        public PQZTimeSpan GetUtcOffset()
        {
            return _offset;
        }

        public PQZTimeSpan GetUtcOffset(DateTime utcTime)
        {
            return _offset;
        }

        public PQZTimeSpan GetUtcOffsetFromLocalTime(DateTime localTime)
        {
            return _offset;
        }

        /// <summary>
        /// Null: a manual offset has no time zone.
        /// </summary>
        public string GetTimeZoneID()
        {
            return null;
        }
    }
}
