/*
 * Two ushort codes for sampling frequency setup, Standard (0) and Special (1), each with a
 * localization key and default label.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    /// <summary>
    /// Sampling Frequency Configuration
    /// </summary>
    public enum SamplingConfigurationEnum : ushort
    {
        [LocalizedDescription("Common_G3_SamplingConfiguration_Standard", "Standard")]
        Standard = 0,
        [LocalizedDescription("Common_G3_SamplingConfiguration_Special", "Special")]
        Special = 1
    }
}
