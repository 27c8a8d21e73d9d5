/*
 * Limit-curve overlays for event charts, such as CBEMA and ITIC. CBEMA (0) and CBEM (4) are
 * separate members, as are NRS and NRS048, so they do not compare equal.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    public enum ChartAreaLayerType
    {
        [LocalizedDescription("Investigation_ChartAreaLayerType_CBEMA", "CBEMA")]
        CBEMA,
        [LocalizedDescription("Investigation_ChartAreaLayerType_NRS", "NRS")]
        NRS,
        [LocalizedDescription("Investigation_ChartAreaLayerType_ITIC", "ITIC")]
        ITIC,
        [LocalizedDescription("Investigation_ChartAreaLayerType_Transparent", "Transparent")]
        Transparent,
        // Names the server and other parts use.
        CBEM,
        NIS048,
        IEEE1668,
        NRS048
    }
}
