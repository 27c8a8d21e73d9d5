/*
 * Three monthly recurrence kinds with implicit values 0, 1 and 2.
 */
namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.RecurrencePattern {
    public enum MonthlyRecurrenceTypes
    {
        WeekDayRecurrence,
        SpecificDateRecurrence,
        LastDayEachMonth
    }
}
