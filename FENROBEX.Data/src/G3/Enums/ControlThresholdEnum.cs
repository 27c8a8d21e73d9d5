/*
 * Ushort codes for which threshold value control uses, each with a localization key and default
 * label.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    /// <summary>
    /// ControlThresholdEnum
    /// </summary>
    public enum ControlThresholdEnum : ushort
    {
        [LocalizedDescription("Common_G3_ControlThreshold_Average", "Average Value")]
        Average = 0,
        /// <summary>
        /// Labels differ from names: InPriority (1) displays as Minimum Value and OutPriority (2)
        /// as Maximum Value.
        /// </summary>
        [LocalizedDescription("Common_G3_ControlThreshold_InPriority", "Minimum Value")]
        InPriority = 1,
        [LocalizedDescription("Common_G3_ControlThreshold_OutPriority", "Maximum Value")]
        OutPriority = 2
    }
}
