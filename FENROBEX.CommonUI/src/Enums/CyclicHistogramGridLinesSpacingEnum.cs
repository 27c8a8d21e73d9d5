/*
 * Grid-line spacing for cyclic histograms, as a percentage. The underlying type is uint and each
 * value equals its percentage, so (uint)Percentage_20 is 20. No member is zero, so an unset field
 * holds an undefined value.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    public enum CyclicHistogramGridLinesSpacingEnum : uint
    {
        [LocalizedDescription("Investigation_CyclicHistogramGridSpacingEnum_Percentage_10", "10%")]
        Percentage_10 = 10,
        [LocalizedDescription("Investigation_CyclicHistogramGridSpacingEnum_Percentage_15", "15%")]
        Percentage_15 = 15,
        [LocalizedDescription("Investigation_CyclicHistogramGridSpacingEnum_Percentage_20", "20%")]
        Percentage_20 = 20,
        [LocalizedDescription("Investigation_CyclicHistogramGridSpacingEnum_Percentage_25", "25%")]
        Percentage_25 = 25,
        [LocalizedDescription("Investigation_CyclicHistogramGridSpacingEnum_Percentage_30", "30%")]
        Percentage_30 = 30
    }
}
