/*
 * Lists harmonic selection choices for data export; each member carries a LocalizedDescription
 * pairing a lookup key with display text.
 */
namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums {
    public enum HarmonicSelectionType
    {
        [FENROBEX.Translator.Utils.LocalizedDescription("Common_AddDataTaskWizard_HarmonicSelectionType_All", "All")] All,
        [FENROBEX.Translator.Utils.LocalizedDescription("Common_AddDataTaskWizard_HarmonicSelectionType_Odd", "Odd")] Odd,
        [FENROBEX.Translator.Utils.LocalizedDescription("Common_AddDataTaskWizard_HarmonicSelectionType_Even", "Even")] Even,
        /// <summary>
        /// Values are implicit: All 0, Odd 1, Even 2, MultipleThree 3.
        /// </summary>
        [FENROBEX.Translator.Utils.LocalizedDescription("Common_AddDataTaskWizard_HarmonicSelectionType_MultipleThree", "Multiple 3")] MultipleThree
    }
}
