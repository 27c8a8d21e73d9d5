/*
 * Turns calendar rules such as "the second Tuesday" or "the last day" of a month into concrete
 * dates. It also tests whether a time falls within a period that may cross a year end, counts the
 * days in a month, and adjusts February 29 for non-leap years. It maps the configured week start
 * to a weekday and to day indexes. GetDateOfDayOfWeekOfMonth starts from the first of the month
 * and passes that date to either the plain-day helper or the weekday helpers. The week-start
 * lookups read the shared localization settings.
 */
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.LocalizationSettings.Enums;
using System;
using System.Threading;

namespace FENROBEX.Data.TOU.Utils
{
    public static class DateTimeManipulations
    {
        public static DateTime GetDateOfDayOfWeekOfMonth(int year, DayAppearance dayApperiance, DaysOfWeek dayOfWeek, MonthNames monthName)
        {
            DateTime finalDate = DateTime.MinValue;
            // The enum value is used directly as the month number, so MonthNames must be numbered
            // 1 to 12.
            var month = (int)monthName;
            // Any dayOfWeek value outside the listed cases returns this first day of the month
            // unchanged.
            finalDate = new DateTime(year, month, 1);
            switch (dayOfWeek)
            {
                case DaysOfWeek.Day:
                    finalDate = SetDateForDay(dayApperiance, year, finalDate, month);
                    break;
                case DaysOfWeek.Sunday:
                case DaysOfWeek.Monday:
                case DaysOfWeek.Tuesday:
                case DaysOfWeek.Wednesday:
                case DaysOfWeek.Thursday:
                case DaysOfWeek.Friday:
                case DaysOfWeek.Saturday:
                    finalDate = GetDayOfWeek(dayApperiance, dayOfWeek, finalDate);
                    break;
            }
            return finalDate;
        }

        private static DateTime GetDayOfWeek(DayAppearance dayApperiance, DaysOfWeek dayOfWeek, DateTime dt)
        {
            switch (dayApperiance)
            {
                case DayAppearance.Last:
                    // The cast requires DaysOfWeek's numeric values to line up with
                    // System.DayOfWeek.
                    dt = FindLastDayOfMonth(dt, (DayOfWeek)dayOfWeek);
                    break;
                case DayAppearance.First:
                case DayAppearance.Second:
                case DayAppearance.Third:
                case DayAppearance.Fourth:
                    dt = SetDateForDayOfWeek(dayApperiance, dayOfWeek, dt);
                    break;
            }
            return dt;
        }

        private static DateTime FindLastDayOfMonth(DateTime dt, DayOfWeek dow)
        {
            // dt is the first of the month, so one month later minus a day is its last day. The
            // loop walks back from there and stops within seven steps at the latest matching
            // weekday.
            DateTime endMonthDt = dt.AddMonths(1);
            DateTime retDate = endMonthDt.AddDays(-1);
            while (retDate >= dt)
            {
                if (retDate.DayOfWeek == dow)
                    break;
                retDate = retDate.AddDays(-1);
            }
 
            return retDate;
        }

        private static DateTime SetDateForDayOfWeek(DayAppearance dayApperiance, DaysOfWeek dayOfWeek, DateTime dt)
        {
            DateTime endMonthDt = dt.AddMonths(1);
            // Each date whose weekday number equals this value is counted, and the loop stops when
            // the count reaches the DayAppearance number. For example, for Third and Tuesday it
            // stops on the third Tuesday of the month.
            int dowInt = (int)dayOfWeek;
            int counter = 0;
            while (dt < endMonthDt)
            {
                if ((int)dt.DayOfWeek == dowInt)
                {
                    counter++;
                    if (counter == (int)dayApperiance)
                        break;
                }
                dt = dt.AddDays(1);
            }
            return dt;
        }

        private static DateTime SetDateForDay(DayAppearance dayApperiance, int year, DateTime dt, int month)
        {
            // With DaysOfWeek.Day the rule means a calendar day: First keeps the 1st, Second to
            // Fourth give the 2nd to 4th, and Last gives the final day, for example the 29th in a
            // leap-year February.
            switch (dayApperiance)
            {
                case DayAppearance.First:
                    break;
                case DayAppearance.Second:
                    dt = new DateTime(year, month, 2);
                    break;
                case DayAppearance.Third:
                    dt = new DateTime(year, month, 3);
                    break;
                case DayAppearance.Fourth:
                    dt = new DateTime(year, month, 4);
                    break;
                case DayAppearance.Last:
                    int numberOfDaysInMonth = DateTimeManipulations.GetNumberOfDaysInMonth(month, year);
                    dt = new DateTime(year, month, numberOfDaysInMonth);
                    break;
            }

            return dt;
        }

        public static bool IsTimeBetweenPeriodDateTime(DateTime time, DateTime start, DateTime end)
        {
            bool isBetween = false;
            //If all Period including start date
            if ((time >= start) && (time < end))
            {
                isBetween = true;
            }
            else
            {
                // Shifting the time one year forward catches periods that cross a year end. For a
                // period from November 1 to March 1 of the next year, February 10 of the first
                // year becomes February 10 of the next and falls inside. This second test excludes
                // the start itself.
                time = time.AddYears(1);
                if ((time > start) && (time < end))
                {
                    isBetween = true;
                }
            }
            return isBetween;
        }

        public static int GetNumberOfDaysInMonth(int month, int year)
        {
            switch (month)
            {
                case 2:
                    {
                        if (DateTime.IsLeapYear(year))
                            return 29;
                        else
                            return 28;
                    }
                case 1:
                case 3:
                case 5:
                case 7:
                case 8:
                case 10:
                case 12:
                    return 31;
                case 4:
                case 6:
                case 9:
                case 11:
                    return 30;
            }
            // Any month number outside 1 to 12 gives 0.
            return 0;
        }

        public static DateTime GetDateAccordinLeapYear(int year, int month, int day, bool isStartDate) // PQPLN-34
        {
            DateTime date = new DateTime();

            // Only February 29 needs adjusting. In a non-leap year a start date moves forward to
            // March 1, the day taken from Monday's enum value of 1, and an end date moves back to
            // February 28. All other dates are built as given and throw if invalid.
            if (month == (int)MonthNames.February && day == 29)
            {
                if (!DateTime.IsLeapYear(year))
                {
                    if (isStartDate)
                    {
                        date = new DateTime(year, (int)MonthNames.March, (int)DayOfWeek.Monday);
                    }
                    else
                    {
                        date = new DateTime(year, (int)MonthNames.February, 28);
                    }
                }
                else
                {
                    date = new DateTime(year, month, day);
                }
            }
            else
            {
                date = new DateTime(year, month, day);
            }
            return date;

        }

        public static DayOfWeek GetStartOfLocalizationSettingsWeek()
        {
            DayOfWeek startOfWeek;
            switch (LocalizationSettings.LocalizationSettings.Instance.WeekStartsAt)
            {
                // Auto follows the current thread's culture, so the result can differ between
                // threads.
                case WeekStartsAtEnum.Auto:
                    startOfWeek = Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                    break;
                case WeekStartsAtEnum.Sunday:
                    startOfWeek = DayOfWeek.Sunday;
                    break;
                case WeekStartsAtEnum.Monday:
                // Monday is also the fallback for any unlisted setting.
                default:
                    startOfWeek = DayOfWeek.Monday;
                    break;
            }
            return startOfWeek;
        }

        public static int GetIndexOfDay(DayOfWeek day, DayType weekStartsAt)
        {
            int index = -1;
            switch (weekStartsAt)
            {
                case DayType.Sunday:
                    // With a Sunday start the System.DayOfWeek number is already the index, Sunday
                    // 0 to Saturday 6.
                    return (int)day;
                case DayType.Monday:
                    // A Monday start shifts every day back by one. Sunday gives Mod(-1, 7) = 6,
                    // and Monday gives 0. Any other DayType returns -1.
                    return Mod((int)day - 1, 7);
            }
            return index;
        }

        public static int Mod(int num, int mod)
        {
            // Floor-based modulo, so the result is never negative for a positive mod. For example,
            // Mod(-1, 7) = -1 - 7 * floor(-1/7) = -1 - 7 * (-1) = 6, where C#'s % would give -1.
            return num - (mod * (int)Math.Floor((double)num / mod));
        }
    }
}
