/*
 * Lists the outcomes a unit maintenance step can report, each paired through LocalizedDescription
 * with a lookup key and a default English label, such as "Fail To Connect", for display.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Tasks.UnitMaintenanceTask.Data
{
    public enum MaintenanceStatus
    {
        [LocalizedDescription("UnitMaintenanceTask_RESULT_Success", "Success")]
        Success,

        [LocalizedDescription("UnitMaintenanceTask_RESULT_Fail", "Fail")]
        Fail,

        [LocalizedDescription("UnitMaintenanceTask_RESULT_NotNeeded", "Not Needed")]
        NotNeeded,

        [LocalizedDescription("UnitMaintenanceTask_RESULT_FailToConnect", "Fail To Connect")]
        FailToConnect,

        [LocalizedDescription("UnitMaintenanceTask_RESULT_Skipped", "Skipped")]
        Skipped
    }
}
