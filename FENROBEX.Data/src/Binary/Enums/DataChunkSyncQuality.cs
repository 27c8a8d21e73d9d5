/*
 * Byte-coded time sync states of a data chunk, numbered in declaration order from NoTimeSync at 0.
 */
namespace FENROBEX.Data.Binary.Enums
{
    public enum DataChunkSyncQuality: byte
    {
        NoTimeSync = 0,
        Bad,
        Poor,
        Moderate,
        Fine,
        Good,
        Excellent,
        Perfect,
        /// <summary>
        /// NotSet is 8 and DSPSyncToPoorClock is 21; inserting a member shifts every later byte
        /// value.
        /// </summary>
        NotSet,
        AtSyncLock,
        FailureSyncError,
        FailureNoSync,
        WarningHeapOfSyncLost,
        WarningLeapSecond,
        WarningSyncHeapIsOff,
        WarningFaultClockOscillator,
        ClockFail,
        ClockLocked,
        // Names the server and other parts use.
        DSPSyncToEstPrecise,
        DSPSyncToEstCoarse,
        DSPSyncToGoodClock,
        DSPSyncToPoorClock
    }
}
