/*
 * Ways to express angle ranges, in radians or degrees, each with a localized label.
 * From0ToTwoPiRadians is 0, so it is the value of an unset field.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    public enum AngleModeEnum
    {
        [LocalizedDescription("Investigation_AngleModeEnum_From0ToTwoPiRadians", "0 - 2π")]
        From0ToTwoPiRadians,
        [LocalizedDescription("Investigation_AngleModeEnum_FromMinusPiToPiRadians", "-π - π")]
        FromMinusPiToPiRadians,
        [LocalizedDescription("Investigation_AngleModeEnum_From0To360Degrees", "0° - 360°")]
        From0To360Degrees,
        [LocalizedDescription("Investigation_AngleModeEnum_FromMinus180ToPlus180Degrees", "-180° - 180°")]
        FromMinus180ToPlus180Degrees
    }
}
