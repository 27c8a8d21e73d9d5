/*
 * Kinds of records an export task writes. The first four members, numbered 0 to 3, carry a
 * resource key and fallback text for display, and the members after them carry none. Values follow
 * declaration order, so PeriodicAndEvents is 0, which is also the value of any unset field of this
 * type.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Tasks.ExportDataTask.Enums
{
    public enum ExportDataRecordsType
    {
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_PeriodicAndEvents", "Periodic and Events")]
        PeriodicAndEvents,
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_PeriodicOnly", "Periodic Only")]
        PeriodicOnly,
        [LocalizedDescriptionAttribute("Common_AddDataTaskWizard_EventsOnly", "Events Only")]
        EventsOnly,
        [LocalizedDescriptionAttribute("Common_Wizard_TaskType_None", "None")]
        None,
        FullWaveformWavelet,
        RMSValues,
        // Names the server and other parts use.
        PeriodOnly,
        ALL,
        StatisticRecords,
        EventRecords,
        WaveformRecords,
        AllRecordsMixed,
        PeriodicRecordsOnly,
        EventBaseRecordsOnly,
        NotDefinedYet,
        Periodic,
        Events,
        Invalid_Parameter,
        EventsOnlyWithoutWaveform,
        WaveformOnly,
        SummaryStatistics200ms,
        EventsRecords,
        PeriodicAndEventRecords,
        PeriodicRecords,
        EventAndTriggeredTimeRangeRecords,
        EventsAndPeriodic,
        Unknown

    }
}
