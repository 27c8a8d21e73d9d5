/*
 * Enumerates phase, neutral, auxiliary, total, frequency and regression-line types as int values,
 * from L1N = 0 to RegressionLine = 11.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.CommonUI.ColorDrawingManager
{
    public enum BasePhaseTypeEnum
    {
        [LocalizedDescription("Common_BasePhaseTypeEnum_L1N", "Phase A")]
        L1N,
        [LocalizedDescription("Common_BasePhaseTypeEnum_L2N", "Phase B")]
        L2N,
        [LocalizedDescription("Common_BasePhaseTypeEnum_L3N", "Phase C")]
        L3N,
        L12,
        L23,
        L31,
        [LocalizedDescription("Common_BasePhaseTypeEnum_LN", "Neutral")]
        LN,
        [LocalizedDescription("Common_BasePhaseTypeEnum_Aux", "Aux")]
        Aux,
        [LocalizedDescription("Common_BasePhaseTypeEnum_Total", "Total")]
        Total,
        [LocalizedDescription("Common_BasePhaseTypeEnum_Frequency", "Frequency")]
        Frequency,
        /// <summary>
        /// None is 10, not 0, so an unassigned BasePhaseTypeEnum reads as L1N; L12, L23, L31 and
        /// None carry no LocalizedDescription.
        /// </summary>
        None,
        [LocalizedDescription("Common_BasePhaseTypeEnum_RegressionLine", "Regression line")]
        RegressionLine,
    }
}
