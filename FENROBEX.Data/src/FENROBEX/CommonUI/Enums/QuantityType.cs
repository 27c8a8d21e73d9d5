/*
 * Lists kinds of measured quantity; the six members from MinMax to Sum carry a localized
 * description key with fallback text, and the rest are bare names.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Values start at 1 and are explicit, so numbering is kept when members are reordered;
    /// Percentile has no localized description.
    /// </summary>
    public enum QuantityType
    {
        [LocalizedDescription("Investigation_QuantityType_MinMax", "Min/Max")]
        MinMax = 0x01,
        [LocalizedDescription("Investigation_QuantityType_Avg", "Average")]
        Avg = 0x02,
        [LocalizedDescription("Investigation_QuantityType_Sample", "Sample")]
        Sample = 0x03,
        [LocalizedDescription("Investigation_QuantityType_Max", "Max")]
        Max = 0x04,
        [LocalizedDescription("Investigation_QuantityType_MinMaxAvg", "Min/Max/Avg")]
        MinMaxAvg = 0x05,
        [LocalizedDescription("Investigation_QuantityType_Sum", "Sum")]
        Sum = 0x06, 
        Percentile = 0x07,
        /// <summary>
        /// Current takes 8 implicitly and each later member counts up by one, so inserting a member
        /// here shifts the value of every member after it.
        /// </summary>
        Current,
        Power,
        Energy,
        PowerFactor,
        VoltageAndCurrent,
        values,
        // Names the server and other parts use.
        TM95,
        ValueMinMaxAverage,
        Minimum,
        /// <summary>
        /// Maximum is 17 and Min is 18 by that count, both distinct from Max, which is 4.
        /// </summary>
        Maximum,
        Min,
        Magnitude,
        FlickerSpectrum,
        InterharmonicSpectrum,
        Plot,
        Voltage,
        TotalHarmonicRMS,
        MeasurementData,
        PercentileInterval,
        Peak,
        PeakPos,
        Trough,
        Aggregated,
        Default,
        HarmonicSum,
        Value,
        Measurement,
        Total,
        Generic,
        ApparentPowerImpAndExpPerFeeder,
        ActiveReactivePower,
        ApperentPower,
        PF,
        PowerFactorDisplayMode,
        RMS,
        IEImpORIEExpPerFeeder,
        Resultant,
        Vector,
        Floating,
        Actual,
        Percent,
        Phasor,
        Instantaneous,
        /// <summary>
        /// None ends the count at 51, so the enum's default value 0 matches no member.
        /// </summary>
        None
    }
}
