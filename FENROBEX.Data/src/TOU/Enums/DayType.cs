namespace FENROBEX.Data.TOU.Enums
{
    /// <summary>
    /// Sunday through Saturday use the same numbers, 0–6, as System.DayOfWeek, so casting between
    /// the two keeps the day. NotSet = -1 has no DayOfWeek counterpart.
    /// </summary>
    public enum DayType
    {
        NotSet = -1,
        Sunday = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3, 
        Thursday = 4, 
        Friday = 5, 
        Saturday = 6,
        // Names the server and other parts use.
        Sun = 7,
    }
}
