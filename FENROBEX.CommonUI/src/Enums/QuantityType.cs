using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Specifies list of the Quantity types
    /// </summary>
    public enum QuantityType
    {
        /// <summary>
        /// Min/Max
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_QuantityType_MinMax", "Min/Max")]
        MinMax = 1,

        /// <summary>
        /// Average
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_QuantityType_Avg", "Average")]
        Avg = 2,

        /// <summary>
        /// Sample
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_QuantityType_Sample", "Sample")]
        Sample = 3,

        /// <summary>
        /// Max
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_QuantityType_Max", "Max")]
        Max = 4,

        /// <summary>
        /// Min/Max/Avg
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_QuantityType_MinMaxAvg", "Min/Max/Avg")]
        MinMaxAvg = 5,

        /// <summary>
        /// Sum
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_QuantityType_Sum", "Sum")]
        Sum = 6,

        /// <summary>
        /// Follows Sum = 6 without an explicit value, so it takes the value 7.
        /// </summary>
        Percentile,
    }
}
