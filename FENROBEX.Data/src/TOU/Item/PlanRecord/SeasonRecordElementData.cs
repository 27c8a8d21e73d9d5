using FENROBEX.Data.TOU.Enums;

namespace FENROBEX.Data.TOU.Item.PlanRecord
{
    /// <summary>
    /// How a season's start or end day is given: a calendar date, or "the DayAppearance
    /// SelectedWeektDay of SelectedMonthName" (for example the last Sunday of March). Fields,
    /// because the reader parses straight into them.
    /// </summary>
    public class SeasonRecordElementData
    {
        public DateTypeEnum DateType = DateTypeEnum.CalendarDate;
        public DayAppearance DayAppearance = DayAppearance.First;
        public DaysOfWeek SelectedWeektDay = DaysOfWeek.Day;
        public MonthNames SelectedMonthName = MonthNames.January;
    }
}
