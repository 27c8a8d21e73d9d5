/*
 * Months numbered 1 to 12, with each label drawn from a task wizard localization key.
 */
namespace FENROBEX.Data.TOU.Enums
{
    using FENROBEX.Translator.Utils;

    /// <summary>
    /// The numbers match DateTime.Month, so (int)MonthNames.March is 3, the same as DateTime.Month
    /// for any March date. No member is 0, so an unset field of this type holds a value that names
    /// no month.
    /// </summary>
    public enum MonthNames
    {
        [LocalizedDescription("Common_AddTaskWizard_ScheduleTimePeriod_January", "January")]
        January =1,
        [LocalizedDescription("Common_AddTaskWizard_ScheduleTimePeriod_February", "February")]
        February = 2,
        [LocalizedDescription("Common_AddTaskWizard_ScheduleTimePeriod_March", "March")]
        March = 3,
        [LocalizedDescription("Common_AddTaskWizard_ScheduleTimePeriod_April", "April")]
        April = 4,
        [LocalizedDescription("Common_AddTaskWizard_ScheduleTimePeriod_May", "May")]
        May = 5,
        [LocalizedDescription("Common_AddTaskWizard_ScheduleTimePeriod_June", "June")]
        June = 6,
        [LocalizedDescription("Common_AddTaskWizard_ScheduleTimePeriod_July", "July")]
        July = 7,
        [LocalizedDescription("Common_AddTaskWizard_ScheduleTimePeriod_August", "August")]
        August = 8,
        [LocalizedDescription("Common_AddTaskWizard_ScheduleTimePeriod_September", "September")]
        September = 9,
        [LocalizedDescription("Common_AddTaskWizard_ScheduleTimePeriod_October", "October")]
        October = 10,
        [LocalizedDescription("Common_AddTaskWizard_ScheduleTimePeriod_November", "November")]
        November = 11,
        [LocalizedDescription("Common_AddTaskWizard_ScheduleTimePeriod_December", "December")]
        December = 12
    }
}
