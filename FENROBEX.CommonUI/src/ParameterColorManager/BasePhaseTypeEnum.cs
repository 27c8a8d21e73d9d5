/*
 * Lists base phase types; most members carry a LocalizedDescription with a lookup key and display
 * text, while L12, L23, L31 and None carry none.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.ParameterColorManager
{
    /// <summary>
    /// Base Phase types
    /// </summary>
    public enum BasePhaseTypeEnum
    {
        [LocalizedDescription("Common_BasePhaseTypeEnum_L1N","Phase A")] L1N,
        [LocalizedDescription("Common_BasePhaseTypeEnum_L2N","Phase B")] L2N,
        [LocalizedDescription("Common_BasePhaseTypeEnum_L3N","Phase C")] L3N,
        L12,
        L23,
        L31,
        [LocalizedDescription("Common_BasePhaseTypeEnum_LN","Neutral")]LN,
        [LocalizedDescription("Common_BasePhaseTypeEnum_Aux","Aux")]Aux,
        [LocalizedDescription("Common_BasePhaseTypeEnum_Total","Total")]Total,
        [LocalizedDescription("Common_BasePhaseTypeEnum_Frequency","Frequency")] Frequency,
        /// <summary>
        /// Values are implicit, so None is 10 and RegressionLine 11; inserting a member earlier
        /// shifts both.
        /// </summary>
        None,
        [LocalizedDescription("Common_BasePhaseTypeEnum_RegressionLine", "Regression line")] RegressionLine
    }
}
