/*
 * Lists the steps of the export wizard starting at 1. NotificationsConfigurations is pinned to 12,
 * so no member has value 11.
 */
using System.Windows;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.Enums
{
    public enum ExportComtradeWizardState
    {
        SelectTaskName = 1,
        SelectTriggerType,
        SingleEventTriggerConfiguration,
        ScheduleTriggerConfiguration,
        DataTimeIntervalConfiguration,
        ComponentsSelection,
        RecordsTypeSelection,
        WaveformParametersEventBaseConfiguration,
        WaveformParametersPeriodicBaseConfiguration,
        EventRecordsSelection,
        NotificationsConfigurations = 12,
        Summery,
        NewTaskCreated
    }
}
