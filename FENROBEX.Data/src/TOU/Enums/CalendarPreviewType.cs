namespace FENROBEX.Data.TOU.Enums
{
    /// <summary>
    /// The numbering starts at 1, so 0 is not a defined preview type.
    /// </summary>
    public enum CalendarPreviewType
    {
        Year = 1,
        Month = 2,
        Day = 3,
        // Names the server and other parts use.
        LargeDayItem = 4,
        SmallDayItem = 5
    }
}
