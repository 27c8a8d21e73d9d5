/*
 * Ushort codes for synchronizing compensation: none (0), start and length (1), or start and stop
 * (2), each with a localized label.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    public enum SynchronizedCompensationEnum : ushort
    {
        [LocalizedDescription("Common_G3_SynchronizedCompensation_NoSync", "No Synchronization")]
        NoSync = 0,
        [LocalizedDescription("Common_G3_SynchronizedCompensation_SyncStartLength", "Sync. to start and length")]
        SyncStartLength = 1,
        [LocalizedDescription("Common_G3_SynchronizedCompensation_SyncStartStop", "Sync. to start and stop")]
        SyncStartStop = 2
    }
}
