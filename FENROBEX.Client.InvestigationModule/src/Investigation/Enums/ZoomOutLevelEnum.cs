/*
 * Zoom-out factors from 1.5 to 10, each with a localized label such as "X1.5". The member X1_5
 * uses an underscore where the label shows the decimal point, since identifiers cannot contain
 * one.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Investigation.Enums {
    public enum ZoomOutLevelEnum {
        [LocalizedDescription("Investigation_ZoomOutLevelEnum_X1_5", "X1.5")]
        X1_5,

        [LocalizedDescription("Investigation_ZoomOutLevelEnum_X2", "X2")]
        X2,

        [LocalizedDescription("Investigation_ZoomOutLevelEnum_X3", "X3")]
        X3,

        [LocalizedDescription("Investigation_ZoomOutLevelEnum_X4", "X4")]
        X4,

        [LocalizedDescription("Investigation_ZoomOutLevelEnum_X5", "X5")]
        X5,

        [LocalizedDescription("Investigation_ZoomOutLevelEnum_X10", "X10")]
        X10,
    }
}
