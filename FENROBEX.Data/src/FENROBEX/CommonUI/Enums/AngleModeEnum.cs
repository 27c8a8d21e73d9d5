/*
 * Angle range and unit choices. The first four carry a localization key and default display text,
 * such as 0 - 2π.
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
        FromMinus180ToPlus180Degrees,
        /// <summary>
        /// Members from Degrees on carry no LocalizedDescription attribute.
        /// </summary>
        Degrees,
        // Names the server and other parts use.
        Radians,
        PiRadians,
        RadOnly,
        AbsRadOnly,
        DegOnly,
        AbsDegOnly
    }
}
