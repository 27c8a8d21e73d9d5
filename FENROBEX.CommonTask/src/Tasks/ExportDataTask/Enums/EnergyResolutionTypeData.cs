/*
 * Lists energy resolutions from one minute to one month for export tasks, each tagged with a
 * resource key and fallback display text, followed by untagged names; values are implicit, running
 * from 0 to 22.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Tasks.ExportDataTask.Enums
{
    /// <summary>
    /// A separate enum from ResolutionTypeData. OneHour is 5 here but 16 there, so convert between
    /// them by name, not by number.
    /// </summary>
    public enum EnergyResolutionTypeData
    {
        /// <summary>
        /// Every key in the tagged part matches the key of the same-named ResolutionTypeData
        /// member, so a name shows the same text in both enums.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_LowResolutionParams_OneMinute", "1 Minute")]
        OneMinute,
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_LowResolutionParams_FiveMinutes", "5 Minutes")]
        FiveMinutes,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS10MIN", "10 Minutes")]
        TenMinutes,
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_LowResolutionParams_FifteenMinutes", "15 Minutes")]
        FifteenMinutes,
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_LowResolutionParams_ThirtyMinutes", "30 Minutes")]
        ThirtyMinutes,
        [LocalizedDescriptionAttribute("Common_Measurements_CalculationBase_B1HOUR", "1 Hour")]
        OneHour,
        [LocalizedDescriptionAttribute("Common_Measurements_CalculationBase_B1DAY", "1 Day")]
        OneDay,
        [LocalizedDescriptionAttribute("Common_Measurements_CalculationBase_B1WEEK", "1 Week")]
        OneWeek,
        [LocalizedDescriptionAttribute("Common_Measurements_CalculationBase_B1MONTH", "1 Month")]
        OneMonth,
        /// <summary>
        /// GR10s (9) through _2hr_t (22) carry no LocalizedDescriptionAttribute, so a description
        /// lookup finds no key or fallback text for them.
        /// </summary>
        GR10s,
        GR15s,
        GR1s,
        GR30s,
        GR5s,
        GR60s,
        _10min_d,
        _10min_nd,
        _10min_t,
        _10sec,
        _2_5_min,
        _2hr_d,
        _2hr_nd,
        _2hr_t
    }
}
