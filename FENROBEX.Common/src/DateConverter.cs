/*
 * Formats a duration as short text together with the unit group that text is in, choosing the
 * group from the duration's size. The Int64 overload reads its argument as TimeSpan ticks and
 * passes the resulting TimeSpan to the main overload. The main overload tests the thresholds from
 * smallest to largest and sets both outputs in whichever branch matches first.
 */
using System;

namespace FENROBEX.Common
{
    public static class DateConverter
    {
        public enum DateTimeGroup
        {
            MicroSeconds,
            MilliSeconds,
            Seconds,
            Minutes,
            Hours,
            Days,
            Months
        }

        public static void Time2String(Int64 Time, out String Text, out DateTimeGroup Group)
        {
            TimeSpan ts = new TimeSpan(Time);
            Time2String(ts, out Text, out Group);
        }

        public static void Time2String(TimeSpan Time, out String Text, out DateTimeGroup Group)
        {
            Text = String.Empty;

            // A zero duration is reported as "0" in Seconds rather than as a fractional value.
            if (Time == TimeSpan.Zero)
            {
                Text = "0";
                Group = DateTimeGroup.Seconds;
            }
            else if (Time.TotalMilliseconds < 1)
            {
                // Durations under 1 ms are scaled to microseconds, so 0.25 ms becomes "250.000".
                double value = Time.TotalMilliseconds*1000;
                Text = value.ToString("F3");
                Group = DateTimeGroup.MicroSeconds;
            }
            else if (Time.TotalMilliseconds < 1000)
            {
                Text = Time.TotalMilliseconds.ToString("F3");
                Group = DateTimeGroup.MilliSeconds;
            }
            else if (Time.TotalSeconds < 60)
            {
                // Only whole seconds and milliseconds are shown, so any fraction below a
                // millisecond is dropped. The suffix appears only when milliseconds are nonzero:
                // 2.05 s gives "2.050", while an exact 2 s gives "2".
                Text = Time.Seconds.ToString("F0");
                if (Time.Milliseconds > 0)
                    Text += "." + Time.Milliseconds.ToString("D3");
                Group = DateTimeGroup.Seconds;
            }
            else if (Time.TotalMinutes < 60)
            {
                // Whole minutes, with seconds appended as ":ss" only when nonzero, so 90 s gives
                // "1:30".
                Text = Time.Minutes.ToString("F0");
                if (Time.Seconds > 0)
                    Text += ":" + Time.Seconds.ToString("D2");
                Group = DateTimeGroup.Minutes;
            }
            else if (Time.TotalHours < 24)
            {
                Text = Time.Hours.ToString("F0");
                if (Time.Minutes > 0)
                    Text += ":" + Time.Minutes.ToString("D2");
                Group = DateTimeGroup.Hours;
            }
            else if (Time.TotalDays < 30)
            {
                Text = Time.TotalDays.ToString("F3");
                Group = DateTimeGroup.Days;
            }
            else
            {
                // Months are counted as 30-day blocks, so 45 days gives "1.500".
                double value = Time.TotalDays/30;
                Text = value.ToString("F3");
                Group = DateTimeGroup.Months;
            }
        }
    }
}
