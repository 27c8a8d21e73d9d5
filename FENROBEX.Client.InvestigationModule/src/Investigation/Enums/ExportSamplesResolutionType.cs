/*
 * Resolutions offered for exported samples, each with a LocalizedDescription key and display text.
 * Members run from shortest to longest span: a millisecond, one 60 Hz cycle of about 16.7 ms, one
 * 50 Hz cycle of 20 ms, then second, minute, hour and day.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Investigation.Enums {
    public enum ExportSamplesResolutionType {
        [LocalizedDescription("Investigation_ExportSamplesResolutionType_Millisecond", "Millisecond")]
        Millisecond,
        [LocalizedDescription("Investigation_ExportSamplesResolutionType_Cycle_60", "Cycle (60 Hz)")]
        Cycle_60,
        [LocalizedDescription("Investigation_ExportSamplesResolutionType_Cycle_50", "Cycle (50 Hz)")]
        Cycle_50,
        [LocalizedDescription("Investigation_ExportSamplesResolutionType_Second", "Second")]
        Second,
        [LocalizedDescription("Investigation_ExportSamplesResolutionType_Minute", "Minute")]
        Minute,
        [LocalizedDescription("Investigation_ExportSamplesResolutionType_Hour", "Hour")]
        Hour,
        [LocalizedDescription("Investigation_ExportSamplesResolutionType_Day", "Day")]
        Day,
    }
}
