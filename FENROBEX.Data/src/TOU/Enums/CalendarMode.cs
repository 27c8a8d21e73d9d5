/*
 * Two calendar modes with explicit values: Tariff is 0 and Group is 1.
 */
namespace FENROBEX.Data.TOU.Enums
{
    public enum CalendarMode
    {
        Tariff=0,
        Group = 1
    }
}
