/*
 * Two-value byte enum, AllData = 0 and OnlyEVents = 1; an unassigned field holds AllData.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Component.Enum
{
    public enum ComponentDownloadModeEnum : byte
    {
        [LocalizedDescription("Common_ComponentDownloadModeEnum_AllData", "All data")]
        AllData = 0,

        [LocalizedDescription("Common_ComponentDownloadModeEnum_OnlyEVents", "Only events")]
        OnlyEVents = 1
    }
}
