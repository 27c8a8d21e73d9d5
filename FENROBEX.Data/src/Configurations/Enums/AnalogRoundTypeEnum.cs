/*
 * Byte-backed rounding and cycle options; only Round and RoundUp carry a localization key and
 * display text.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Configurations.Enums
{
    public enum AnalogRoundTypeEnum : byte
    {
        [LocalizedDescription("Common_AnalogRoundTypeEnum_NotSet", "Round")]
        Round = 0,
        [LocalizedDescription("Common_AnalogRoundTypeEnum_NotSet", "Round up")]
        RoundUp = 1,
        /// <summary>
        /// Implicit values follow RoundUp, so HALF_CYCLE is 2, CYCLE 3 and RoundDown 4.
        /// </summary>
        HALF_CYCLE,
        CYCLE,
        // Names the server and other parts use.
        RoundDown
    }
}
