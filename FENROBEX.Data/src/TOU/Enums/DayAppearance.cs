/*
 * Ordinal choices First to Fourth, valued 1 to 4, plus Last. Each takes its label from the
 * day-and-month picker localization keys.
 */
namespace FENROBEX.Data.TOU.Enums
{
    using FENROBEX.Translator.Utils;

    public enum DayAppearance
    {
        [LocalizedDescription("System_TOU_DayMonthPicker_First", "First")]
        First = 1,
        [LocalizedDescription("System_TOU_DayMonthPicker_Second", "Second")]
        Second = 2,
        [LocalizedDescription("System_TOU_DayMonthPicker_Third", "Third")]
        Third = 3,
        [LocalizedDescription("System_TOU_DayMonthPicker_Fourth", "Fourth")]
        Fourth = 4,
        /// <summary>
        /// Last is 999, not 5. Code that treats these values as a plain 1-based count or range must
        /// handle it separately.
        /// </summary>
        [LocalizedDescription("System_TOU_DayMonthPicker_Last", "Last")]
        Last = 999
    }
}
