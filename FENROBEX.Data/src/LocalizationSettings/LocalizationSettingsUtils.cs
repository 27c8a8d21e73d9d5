namespace FENROBEX.Data.LocalizationSettings
{
    using FENROBEX.Data.Configurations.MappingFiles;

    /// <summary>
    /// Helpers over the process-wide LocalizationSettings.
    /// </summary>
    public static class LocalizationSettingsUtils
    {
        /// <summary>
        /// The time zone of the current UTC offset settings, as its index in the time zone map, and
        /// the current UTC offset in PQZ ticks. The index is null for a manual offset or a time zone
        /// the map does not hold.
        /// </summary>
        public static void GetTimeZoneIDAndUTCOffset(out uint? timeZoneID, out long utcOffset)
        {
            IUtcOffsetSettings utcOffsetSettings = LocalizationSettings.Instance.UtcOffset;
            utcOffset = utcOffsetSettings.GetUtcOffset().TicksTelroLor;

            timeZoneID = null;
            string timeZoneName = utcOffsetSettings.GetTimeZoneID();
            uint index;
            if (timeZoneName != null && TimeZoneMapping.Instance.TryGetTimeZoneIndex(timeZoneName, out index))
            {
                timeZoneID = index;
            }
        }
    }
}
