namespace FENROBEX.Data.TOU.Enums
{
    /// <summary>
    /// Group and Tariff here are 1 and 2, while CalendarMode uses 0 and 1 for the same names. Do
    /// not cast between the two enums.
    /// </summary>
    public enum CalendarDayType
    {
        Group = 1,
        Tariff = 2,
        Empty = 3,
        // Names the server and other parts use.
        Plan = 4
    }
}
