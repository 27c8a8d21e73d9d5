/*
 * Whether a chart curve is shown. Enable is 0 and so the default; Curve and Segment have no
 * localized label.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    public enum ChartCurveMode
    {
        [LocalizedDescription("Investigation_ChartCurveMode_Enable", "Enable")]
        Enable,
        [LocalizedDescription("Investigation_ChartCurveMode_Disable", "Disable")]
        Disable,
        // Names the server and other parts use.
        Curve,
        Segment
    }
}
