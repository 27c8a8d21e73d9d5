/*
 * Months numbered 1 to 12, the same numbers DateTime.Month gives, so a cast maps between them; 0
 * names no month.
 */
namespace FENROBEX.Data.Triggers.Schedule.Enums
{
    public enum MonthEnum
    {
        JAN = 1,
        FEB = 2,
        MAR = 3,
        APR = 4,
        MAY = 5,
        JUN = 6,
        JUL = 7,
        AUG = 8,
        SEP = 9,
        OCT = 10,
        NOV = 11,
        DEC = 12
    }
}
