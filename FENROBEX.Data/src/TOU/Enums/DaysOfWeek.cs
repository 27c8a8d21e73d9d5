/*
 * Days of the week, with Sunday at 0 through Saturday at 6, plus Day at -1 and UnKnown at 7
 * outside that range. For 0 to 6 the numbers match System.DayOfWeek, so a cast between the two
 * keeps the day. Day and UnKnown have no counterpart there.
 */
namespace FENROBEX.Data.TOU.Enums
{
    using FENROBEX.Translator.Utils;

    public enum DaysOfWeek
    {
        /// <summary>
        /// Day is -1 and takes its label from the day-and-month picker keys. The seven weekdays use
        /// recurrence wizard keys instead.
        /// </summary>
        [LocalizedDescription("System_TOU_DayMonthPicker_Day", "Day")]
		Day = -1,
		[LocalizedDescription("Common_AddTaskWizard_RangeofRecurrence_Sunday", "Sunday")]
        Sunday = 0,
		[LocalizedDescription("Common_AddTaskWizard_RangeofRecurrence_Monday", "Monday")]
        Monday = 1,
		[LocalizedDescription("Common_AddTaskWizard_RangeofRecurrence_Tuesday", "Tuesday")]
        Tuesday = 2,
		[LocalizedDescription("Common_AddTaskWizard_RangeofRecurrence_Wednesday", "Wednesday")]
        Wednesday = 3, 
		[LocalizedDescription("Common_AddTaskWizard_RangeofRecurrence_Thursday", "Thursday")]
        Thursday = 4, 
		[LocalizedDescription("Common_AddTaskWizard_RangeofRecurrence_Friday", "Friday")]
        Friday = 5, 
		/// <summary>
		/// Saturday at 6 is the last real weekday. UnKnown follows at 7 and has no localized
		/// description.
		/// </summary>
		[LocalizedDescription("Common_AddTaskWizard_RangeofRecurrence_Saturday", "Saturday")]
        Saturday = 6,
        // Names the server and other parts use.
        UnKnown = 7,
    }
}
