/*
 * Enumerates the data resolutions an export task can use. The first twenty members carry a
 * LocalizedDescriptionAttribute giving a resource key and fallback text. The first sixteen also
 * carry a ResolutionGroupAttribute naming their ResolutionTypeGroup, so code can read both display
 * text and group from a value. Members after the energy region carry neither attribute and only
 * extend the numbering from 20 to 58.
 */
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Tasks.ExportDataTask.Enums
{
    /// <summary>
    /// Values are implicit and run on across all groups: the High group is 0 to 5, Low 6 to 12,
    /// Waveform 13 to 15 and Energy 16 to 19. Inserting a member shifts every value after it.
    /// </summary>
    public enum ResolutionTypeData
    {
        #region High resolution type

        /// <summary>
        /// HalfCycle is the zero value, so a default or unset ResolutionTypeData reads as half
        /// cycle in the High group.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_HighResolutionParams_HalfCycle", "Half Cycle"), ResolutionGroupAttribute(ResolutionTypeGroup.HighResolution)]
        HalfCycle,
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_HighResolutionParams_Cycle", "Cycle"), ResolutionGroupAttribute(ResolutionTypeGroup.HighResolution)]
        Cycle,
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_HighResolutionParams_IS50MS", "50 ms"), ResolutionGroupAttribute(ResolutionTypeGroup.HighResolution)]
        IS50MS,
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_HighResolutionParams_Base10_12", "10/12 Cycles"), ResolutionGroupAttribute(ResolutionTypeGroup.HighResolution)]
        Base10_12,
        /// <summary>
        /// OneSecond takes its key from the Measurements resources rather than the
        /// AddDataTaskWizard pattern of the entries above it; keep it matching that resource entry.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS1SEC", "1 Second"), ResolutionGroupAttribute(ResolutionTypeGroup.HighResolution)]
        OneSecond,
        /// <summary>
        /// Base150_180 and IS150180C share the same display text but sit in different groups, so
        /// their text alone cannot tell them apart.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS150180", "150/180 Cycles"), ResolutionGroupAttribute(ResolutionTypeGroup.HighResolution)]
        Base150_180,

        #endregion High resolution type

        #region Low resolution type

        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS150180", "150/180 Cycles"), ResolutionGroupAttribute(ResolutionTypeGroup.LowResolution)]
        IS150180C,
        /// <summary>
        /// OneMinute here is 7, while EnergyResolutionTypeData.OneMinute is 0, although both use
        /// the same resource key.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_LowResolutionParams_OneMinute", "1 Minute"), ResolutionGroupAttribute(ResolutionTypeGroup.LowResolution)]
        OneMinute,
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_LowResolutionParams_FiveMinutes", "5 Minutes"), ResolutionGroupAttribute(ResolutionTypeGroup.LowResolution)]
        FiveMinutes,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS10MIN", "10 Minutes"), ResolutionGroupAttribute(ResolutionTypeGroup.LowResolution)]
        TenMinutes,
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_LowResolutionParams_FifteenMinutes", "15 Minutes"), ResolutionGroupAttribute(ResolutionTypeGroup.LowResolution)]
        FifteenMinutes,
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_LowResolutionParams_ThirtyMinutes", "30 Minutes"), ResolutionGroupAttribute(ResolutionTypeGroup.LowResolution)]
        ThirtyMinutes,
        /// <summary>
        /// IS2HOUR is 12; the Low group has no one-hour entry, because 1 Hour sits in the energy
        /// region as OneHour at 16.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS2HOUR", "2 Hours"), ResolutionGroupAttribute(ResolutionTypeGroup.LowResolution)]
        IS2HOUR,

        #endregion Low resolution type

        #region Waveform resolution type

        /// <summary>
        /// This group counts samples per cycle rather than a time span: 64, 128 and 1024 samples
        /// map to the values 13, 14 and 15.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_WaveformResolutionParams_64SamplePerCycle", "64 Samples Per Cycle"), ResolutionGroupAttribute(ResolutionTypeGroup.WaveformResolution)]
        SamplePerCycle64,
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_WaveformResolutionParams_128SamplePerCycle", "128 Samples Per Cycle"), ResolutionGroupAttribute(ResolutionTypeGroup.WaveformResolution)]
        SamplePerCycle128,
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_WaveformResolutionParams_1024SamplePerCycle", "1024 Samples Per Cycle"), ResolutionGroupAttribute(ResolutionTypeGroup.WaveformResolution)]
        SamplePerCycle1024,

        #endregion Waveform resolution type

        #region Energy resolution type

        /// <summary>
        /// Unlike the other groups, the energy members carry no ResolutionGroupAttribute. Code that
        /// reads the group must handle it being absent.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Measurements_CalculationBase_B1HOUR", "1 Hour")]
        OneHour,
        [LocalizedDescriptionAttribute("Common_Measurements_CalculationBase_B1DAY", "1 Day")]
        OneDay,
        [LocalizedDescriptionAttribute("Common_Measurements_CalculationBase_B1WEEK", "1 Week")]
        OneWeek,
        [LocalizedDescriptionAttribute("Common_Measurements_CalculationBase_B1MONTH", "1 Month")]
        OneMonth,

        #endregion Energy resolution type
        /// <summary>
        /// From Cycle64 (20) on, no member has a LocalizedDescriptionAttribute or a
        /// ResolutionGroupAttribute, so lookups of display text or group find nothing for these
        /// values. Cycle64 is a separate value from SamplePerCycle64 (13).
        /// </summary>
        Cycle64,
        EnergyE10Min_d,
        EnergyE10Min_nd,
        EnergyE10Sec,
        EnergyE1Min,
        EnergyE1hr_d,
        EnergyE2hr_d,
        EnergyE2hr_nd,
        EnergyE2hr_t,
        EnergyE2x5Min,
        HalfCycle_PK_RV_PkTm_5kHz,
        Res10_Cycle,
        Res200ms,
        Res30_Cycle,
        Res3_Sec,
        Res50HzRate,
        ResolutionCustom,
        SecVal_10Cycl_12,
        Waveform,
        fiveMinutesgrid150hz,
        halfHour17364grid150hz,
        hour15876grid150hz,
        minute150grid150hz,
        tenMinutes23172grid150hz,
        threeSeconds450grid150hz,
        twoHours9360grid150hz,
        // Names the server and other parts use.
        Type1,
        /// <summary>
        /// Type2 is 47, counting on from Type1 at 46, which follows twoHours9360grid150hz at 45, so
        /// Type7 is 52.
        /// </summary>
        Type2,
        Type3,
        Type4,
        Type5,
        Type6,
        Type7,
        OneInterval,
        OneCycle,
        One10CyclesSync,
        FundamentalSync,
        FourIntervalSync,
        /// <summary>
        /// EnergyE10Min_t is 58, far from EnergyE10Min_d (21) and EnergyE10Min_nd (22); moving it
        /// next to them would change its value and every value between.
        /// </summary>
        EnergyE10Min_t
    }
}
