/*
 * Lists export data types; only the first three carry LocalizedDescription labels, with implicit
 * values PQDIF 0, Excel 1, CSV 2.
 */
namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums {
    public enum TaskExportDataType
    {
        [FENROBEX.Translator.Utils.LocalizedDescription("Common_AddDataTaskWizard_TaskExportDataType_PQDIF", "PQDIF")] PQDIF,
        [FENROBEX.Translator.Utils.LocalizedDescription("Common_AddDataTaskWizard_TaskExportDataType_Excel", "Excel")] Excel,
        [FENROBEX.Translator.Utils.LocalizedDescription("Common_AddDataTaskWizard_TaskExportDataType_CSV", "CSV")] CSV,
        // Names the server and other parts use.
        InSE_StoragePQDIFExport,
        /// <summary>
        /// InSE_StoragePQDIFExport is 3, and AbsoluteTime through NumberOfSeconds continue
        /// implicitly as 4 to 6.
        /// </summary>
        AbsoluteTime,
        RelativeTime,
        NumberOfSeconds
    }
}
