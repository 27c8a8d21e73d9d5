/*
 * Turns a duration into a short display string and the unit it is expressed in. It picks the first
 * tier the magnitude falls below: microseconds, milliseconds, seconds, minutes, hours, days, then
 * 30-day months. The long overload reads its argument as TimeSpan ticks and forwards to the
 * TimeSpan overload. The fractional tiers format with the current culture.
 */
using System;

namespace FENROBEX.Server.Common
{
    public static class DateConverter
    {
        public enum DateTimeGroup
        {
            MicroSeconds, MilliSeconds, Seconds, Minutes, Hours, Days, Months
        }

        public static void Time2String(long Time, out string Text, out DateTimeGroup Group)
        {
            TimeSpan TS = new TimeSpan(Time);
            Time2String(TS, out Text, out Group);
        }

        public static void Time2String(TimeSpan Time, out string Text, out DateTimeGroup Group)
        {
            Text = string.Empty;
            if (Time == TimeSpan.Zero)
            {
                Text = "0";
                Group = DateTimeGroup.Seconds;
                return;
            }
            // Any negative span also lands here, since its TotalMilliseconds is below 1, and it is
            // reported as microseconds.
            if (Time.TotalMilliseconds < 1.0)
            {
                double MicroSeconds = Time.TotalMilliseconds * 1000.0;
                Text = MicroSeconds.ToString("F3");
                Group = DateTimeGroup.MicroSeconds;
                return;
            }
            if (Time.TotalMilliseconds < 1000.0)
            {
                Text = Time.TotalMilliseconds.ToString("F3");
                Group = DateTimeGroup.MilliSeconds;
                return;
            }
            if (Time.TotalSeconds < 60.0)
            {
                // The seconds, minutes and hours tiers print the whole unit and append the next
                // smaller part only when it is nonzero: 2.5 s gives "2.500", 90 s gives "1:30" in
                // Minutes, and 2 h gives "2".
                Text = Time.Seconds.ToString("F0");
                if (Time.Milliseconds > 0)
                    Text += String.Format(".{0}", Time.Milliseconds.ToString("D3"));
                Group = DateTimeGroup.Seconds;
                return;
            }
            if (Time.TotalMinutes < 60.0)
            {
                Text = Time.Minutes.ToString("F0");
                if (Time.Seconds > 0)
                    Text += String.Format(":{0}", Time.Seconds.ToString("D2"));
                Group = DateTimeGroup.Minutes;
                return;
            }
            if (Time.TotalHours < 24.0)
            {
                Text = Time.Hours.ToString("F0");
                if (Time.Minutes > 0)
                    Text += String.Format(":{0}", Time.Minutes.ToString("D2"));
                Group = DateTimeGroup.Hours;
                return;
            }
            if (Time.TotalDays < 30.0)
            {
                Text = Time.TotalDays.ToString("F3");
                Group = DateTimeGroup.Days;
                return;
            }
            // A month is fixed at 30 days here, so 45 days gives "1.500" Months.
            double Months = Time.TotalDays / 30.0;
            Text = Months.ToString("F3");
            Group = DateTimeGroup.Months;
        }
    }
}
