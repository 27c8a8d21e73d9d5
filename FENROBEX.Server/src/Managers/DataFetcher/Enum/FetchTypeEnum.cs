namespace FENROBEX.Server.Managers.DataFetcher.Enum
{
    /// <summary>
    /// Explicit byte codes 0 to 8. An unassigned value reads as
    /// Instant_WithoutSync_SaveByFetchConfig. The summaries mark which kinds go to files instead of
    /// the database.
    /// </summary>
    public enum FetchTypeEnum : byte
    {
        /// <summary>
        /// sync interval: 1 minuta, with UTCInsertToDBTime, save by fetch configuration
        /// </summary>
        Instant_WithoutSync_SaveByFetchConfig = 0,

        /// <summary>
        /// Used for events fetch, device fetch with only: fetch min, max, avg and wf (not energy). During time shift this data is not saved to DB, but serialized to files!
        /// </summary>
        InstantSyncInScadaOnly = 1,

        /// <summary>
        /// used for device energy fetching, its never saved to DB, but serialized to files!
        /// </summary>
        InstantEnergyCase = 2,

        /// <summary>
        /// sync interval: 1 minuta, without UTCInsertToDBTime, saved depending on fetch configuration
        /// </summary>
        InstantWithoutSync = 3,

        /// <summary>
        /// Used for historical energy fetching & regular sync fetching
        /// </summary>
        Historical = 4,

        /// <summary>
        /// Same as Historical, but during time shift this data is not saved to DB, but serialized to files!
        /// </summary>
        HistoricalSyncInScada = 5,

        /// <summary>
        /// SC, DC: config from SECM
        /// </summary>
        Configurations = 6,

        /// <summary>
        /// Events from SECM
        /// </summary>
        Events = 7,

        /// <summary>
        /// This is the highest code, 8.
        /// </summary>
        HistoricalLastUpdateToCalc = 8,
        // Names the server and other parts use.
        HistoricalBase = 9,
        HistoricalStatisticsAndWave = 10

    }
}
