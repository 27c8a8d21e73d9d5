/*
 * Priority kinds with explicit values 1 to 3: SeasonPriority, HolidayPriority and
 * ExceptionPriority. No member is 0.
 */
namespace FENROBEX.Data.TOU.Enums
{
    public enum PriorityType
    {
        SeasonPriority=1,
        HolidayPriority=2,
        ExceptionPriority=3
    }
}
