/*
 * Roles in an XY series: X, Y or Filter, each with a localized label for display.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Investigation.Enums {
    public enum SeriesXYType {
        [LocalizedDescription("Investigation_SeriesXYType_X", "X")]
        X,
        [LocalizedDescription("Investigation_SeriesXYType_Y", "Y")]
        Y,
        [LocalizedDescription("Investigation_SeriesXYType_Filter", "Filter")]
        Filter
    }
}
