/*
 * Ways a chart presents its values. Normalized is 0 and so the default, and only Normalized and
 * Regular carry localized labels.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    public enum ChartDisplayMode
    {
        [LocalizedDescription("Investigation_ChartDisplayMode_Normalized", "Normalized")]
        Normalized,
        [LocalizedDescription("Investigation_ChartDisplayMode_Regular", "Regular")]
        Regular,
        Parameter,
        FENROBEX,
        // Names the server and other parts use.
        Percentage,
        IndividualComponents,
        View,
        PerPhaseMultiGraph
    }
}
