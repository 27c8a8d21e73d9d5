/*
 * Converts between GSF Ticks or Time and PQZDateTime, going through DateTime ticks in both
 * directions.
 */
using GSF;
using GSF.Units;
using TelroLor;
using System;

namespace FENROBEX.PDC.Extensions
{
    public static class GsfFenrobexTimeExtensions
    {
        public static PQZDateTime ToPQZDateTime(this Ticks ticks) => new(new DateTime(ticks));
        public static Ticks ToGsfTicks(this PQZDateTime dateTime) => new(dateTime.TicksDateTimeFormat);

        public static PQZDateTime ToPQZDateTime(this Time time) => ToPQZDateTime(time.ToTicks());
        /// <summary>
        /// Time counts seconds, so ticks are divided by Ticks.PerSecond; e.g. 15,000,000 ticks
        /// gives 1.5 s.
        /// </summary>
        public static Time ToGsfTime(this PQZDateTime time) => new(ToGsfTicks(time) / (double)Ticks.PerSecond);
    }
}
