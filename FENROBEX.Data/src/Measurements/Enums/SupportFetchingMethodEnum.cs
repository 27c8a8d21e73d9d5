/*
 * Holds ways of obtaining a value as byte codes numbered by position, from NONE at 0 to
 * FetchingOnlyWithAvgCalculationType at 31, so all 32 names fit well within a byte.
 */
namespace FENROBEX.Data.Measurements.Enums
{
    public enum SupportFetchingMethodEnum : byte
    {
        NONE,
        CALC,
        FETCH_HISTORICAL,
        FETCH_INSTANCE,
        FETCH_REPORT,
        /// <summary>
        /// Each combined mode has its own code and is not built from OR-ed bits: CALC (1) |
        /// FETCH_HISTORICAL (2) gives 3, which is FETCH_INSTANCE, while CALC_AND_FETCH_HISTORICAL
        /// is 5, so compare whole values.
        /// </summary>
        CALC_AND_FETCH_HISTORICAL,
        CALC_AND_FETCH_INSTANCE,
        CALC_AND_FETCH_REPORT,
        CALC_AND_FETCH_HISTORICAL_AND_FETCH_INSTANCE,
        CALC_AND_FETCH_HISTORICAL_AND_FETCH_REPORT,
        CALC_AND_FETCH_INSTANCE_AND_FETCH_REPORT,
        FETCH_HISTORICAL_AND_FETCH_INSTANCE,
        FETCH_HISTORICAL_AND_FETCH_REPORT,
        FETCH_INSTANCE_AND_FETCH_REPORT,
        AUTO_FETCH,
        CALC_AND_AUTO_FETCH,
        All,
        // Names the server and other parts use.
        NoSupport,
        Fetch4,
        FetchEvents,
        FetchBuffer,
        FetchBinary,
        FetchVersionDependedUnitG5,
        Fetch4AndG4Event,
        FetchEventsAndG4Event,
        FetchBufferAndG4Event,
        FetchBinaryAndG4Event,
        FetchVersionDependedUnitC3,
        Fetch,
        Support,
        IfOtherMethodNotSupported,
        FetchingOnlyWithAvgCalculationType
    }
}
