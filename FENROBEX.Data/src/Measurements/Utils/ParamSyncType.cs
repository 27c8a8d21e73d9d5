/*
 * Sync-mode codes stored as int, numbered by position from Sync at 0 to InstantAndAlso at 16.
 */
namespace FENROBEX.Data.Measurements.Utils
{
    public enum ParamSyncType
    {
        Sync,
        NoSync,
        /// <summary>
        /// SyncAndNoSync is 2, a code of its own and not Sync | NoSync, which would be 1.
        /// </summary>
        SyncAndNoSync,
        // Names the server and other parts use.
        AllCycle,
        Ar,
        AllCyclePlusAr,
        Origin,
        NoneSync,
        AlwaysSend,
        OnlyWithSync,
        SendInstantAndWithSyncInterval,
        NotSyncToRMS,
        NotSyncRMS,
        SyncRMSAndNotSync,
        InstantAndAdd,
        OtherAndAdd,
        InstantAndAlso
    }
}
