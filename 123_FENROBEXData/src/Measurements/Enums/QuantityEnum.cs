using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Measurements.Enums
{
    /// <summary>
    /// Values are implicit from zero and stored as a byte. NONE is last and has an empty display
    /// text.
    /// </summary>
    public enum QuantityEnum : byte
    {
        [LocalizedDescriptionAttribute("Common_QuantityEnum_Min", "Min")]
        QMIN,
        [LocalizedDescriptionAttribute("Common_QuantityEnum_Max", "Max")]
        QMAX,
        [LocalizedDescriptionAttribute("Common_QuantityEnum_Avg", "Average")]
        QAVG,
        [LocalizedDescriptionAttribute("Common_QuantityEnum_Sample", "Sample")]
        QSAMPLE,
        [LocalizedDescriptionAttribute("Common_QuantityEnum_Sum", "Sum")]
        QSUM,
        /// <summary>
        /// The empty display text means this member shows as blank wherever the description is
        /// rendered.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_QuantityEnum_NONE", "")]
        NONE,
        QGEN,
        QTOTAL,
        Q_WAVEFORM,
        AT,
        V,
        AGGREGATED,
        ALL,
        ExtremeMax,
        Header,
        MID,
        MIN_MAX,
        Mean95,
        Raw,
        Values,
        e
    }
}
