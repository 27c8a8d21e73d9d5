// Written for the build: ucDayClock places its tariff arcs with HoursAndMinutesData.ToClockAngle(), which the first
// commit does not hold. The day clock is a 24-hour dial, 15 degrees per hour (as its own hour marks use).
namespace FENROBEX.Client.SystemModule.Views.UserControls.TOU.Clock
{
    using FENROBEX.Data.TOU.Item;

    public static class HoursAndMinutesClockExtensions
    {
        public static double ToClockAngle(this HoursAndMinutesData time)
        {
            return time.Hours * 15 + time.Minutes * 15 / 60.0;
        }
    }
}
