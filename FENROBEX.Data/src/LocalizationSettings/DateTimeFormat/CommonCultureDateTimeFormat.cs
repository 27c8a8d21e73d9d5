/*
 * Turns a culture's date order, clock style and separator strings into .NET custom format strings
 * for DateTime and TimeSpan values. Derived culture classes set the five protected fields, and
 * both builder methods read those fields directly on every call, not the abstract getters declared
 * at the end. GetDateTimeFormat switches first on the requested option, then on the date order,
 * and then on whether the clock is AM_PM. Each branch writes one complete pattern into a new
 * StringBuilder. GetTimeSpanFormat uses only the time separator and escapes it with a backslash,
 * because TimeSpan patterns need separators to be escaped.
 */
using System;
using System.Text;
using FENROBEX.Data.LocalizationSettings.Enums;

namespace FENROBEX.Data.LocalizationSettings.DateTimeFormat
{
    /// <summary>
    /// Locale dependent base class for DateTimeFormat enum
    /// </summary>
    public abstract class CommonCultureDateTimeFormat : IDateTimeFormat
    {
        /// <summary>
        /// Date order, clock style and separators are set by each derived culture class and are
        /// read every time a pattern is built.
        /// </summary>
        protected DateOrderEnum _dateOrder;
        /// <summary>
        /// Only the value AM_PM is tested anywhere in this class, so every other value, including
        /// one outside the enum, produces the 24-hour "HH" patterns with no "tt".
        /// </summary>
        protected TimeFormatEnum _timeFormat;
        /// <summary>
        /// Appended without escaping, so characters that mean something in a DateTime format keep
        /// that meaning: "/" becomes the date separator of the culture used at formatting time, and
        /// a letter such as "d" would be read as a day specifier.
        /// </summary>
        protected string _dateSeparator;
        /// <summary>
        /// Placed between hours, minutes and seconds in every time pattern, and before the fraction
        /// in FullDateTimeOnlyDots and the time-only options; in GetTimeSpanFormat it is written
        /// straight after a backslash.
        /// </summary>
        protected string _timeSeparator;
        /// <summary>
        /// Appended between seconds and fractions in most patterns, so a value like "." or ","
        /// decides how fractions are separated.
        /// </summary>
        protected string _milliscondsSeparator;

        /// <summary>
        /// Identifies the culture this format belongs to; each derived class returns its own id.
        /// </summary>
        public abstract string GetCultureID();
        /// <summary>
        /// Builds a .NET custom date/time format string from the culture settings. For DayFirst,
        /// 24-hour clock, "/" and ":" separators and WithoutMicroseconds the result is "dd/MM/yyyy
        /// HH:mm:ss.fff" when the milliseconds separator is ".". An option not listed in the switch
        /// returns an empty string, while an unknown date order throws NotSupportedException.
        /// </summary>
        public string GetDateTimeFormat(DateTimeFormatOptionEnum dateTimeFormatOption, bool spaceBetweenAMPM = true)
        {
            // Exactly one branch assigns this per call, and each branch assigns the full ToString
            // of the builder, so what is returned is always the last pattern built.
            var dateTimeFormat = string.Empty;
            // A new builder on each call keeps text from earlier calls out of the pattern; reusing
            // one across calls would concatenate patterns.
            var sb = new StringBuilder();
            // With spaceBetweenAMPM the AM/PM designator is written as " tt", otherwise "tt"
            // directly follows the last time field.
            var textForAmpm = string.Empty;
            // The flag only has an effect where textForAmpm is appended; the hour-only option
            // never writes the space, TimeOnlySecondsMicroseconds always writes it, and the
            // date-only options have no designator.
            if (spaceBetweenAMPM)
            textForAmpm = " ";
            // Each case builds the whole pattern in the fresh StringBuilder, so every branch must
            // append in full; nothing is shared between cases.
            switch (dateTimeFormatOption)
            {
                //y: Year, M:Month, d:Day, h:hour, H:Hour(24hour), m:minute, s:second, f:fraction of a second
                case DateTimeFormatOptionEnum.FullDateTime:
                    // Only the order of day, month and year changes between these branches; the
                    // time part is the same in all of them.
                    switch (_dateOrder)
                    {
                        // With "/", ":" and "." as separators and spaceBetweenAMPM true, the AM_PM
                        // branch gives "dd/MM/yyyy hh:mm:ss.fffffff tt"; seven "f" digits show
                        // ten-millionths of a second, which is DateTime's full tick precision.
                        case DateOrderEnum.DayFirst:
                            // AM_PM uses "hh" (1 to 12) plus "tt"; any other value of the time
                            // format falls back to the 24-hour "HH" with no designator.
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("fffffff").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("fffffff").ToString();
                            break;
                        // Same fields as DayFirst with month and day swapped, for example
                        // "MM/dd/yyyy HH:mm:ss.fffffff" in 24-hour mode.
                        case DateOrderEnum.MonthFirst:
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("fffffff").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("fffffff").ToString();
                            break;
                        // The year leads and the day comes last, for example "yyyy-MM-dd
                        // HH:mm:ss.fffffff" with "-" as the date separator.
                        case DateOrderEnum.YearFirst:
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("fffffff").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("fffffff").ToString();
                            break;
                        // Reached when _dateOrder holds none of the three named values, for
                        // example an integer cast to the enum; the call then throws instead of
                        // returning a pattern.
                        default:
                            throw new NotSupportedException();
                    }
                    break;
                // The same layout as FullDateTime, but with six fraction digits instead of seven.
                case DateTimeFormatOptionEnum.FullDateTimeWithoutNano:
                    // Six "f" digits show microseconds, so a time of 10:05:30.1234567 is written
                    // with the fraction 123456; the seventh digit is truncated rather than
                    // rounded.
                    switch (_dateOrder)
                    {
                        case DateOrderEnum.DayFirst:
                            // Example with ".", ":" and "," as separators: "dd.MM.yyyy
                            // hh:mm:ss,ffffff tt".
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("ffffff").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("ffffff").ToString();
                            break;
                        case DateOrderEnum.MonthFirst:
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("ffffff").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("ffffff").ToString();
                            break;
                        case DateOrderEnum.YearFirst:
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("ffffff").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("ffffff").ToString();
                            break;
                        // The unknown date order handling is the same in every full date/time
                        // option.
                        default:
                            throw new NotSupportedException();
                    }
                    break;
                // Here the time separator, not the milliseconds separator, sits between seconds
                // and fractions, so with ":" the fraction appears as "ss:ffffff".
                case DateTimeFormatOptionEnum.FullDateTimeOnlyDots:
                    // _milliscondsSeparator is never read in this option; with "." as both date
                    // and time separator the YearFirst 24-hour result is "yyyy.MM.dd
                    // HH.mm.ss.ffffff".
                    switch (_dateOrder)
                    {
                        case DateOrderEnum.DayFirst:
                            // With "/" and ":" the AM_PM result is "dd/MM/yyyy hh:mm:ss:ffffff
                            // tt", in which the fraction follows a colon.
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_timeSeparator).Append("ffffff").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_timeSeparator).Append("ffffff").ToString();
                            break;
                        case DateOrderEnum.MonthFirst:
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_timeSeparator).Append("ffffff").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_timeSeparator).Append("ffffff").ToString();
                            break;
                        case DateOrderEnum.YearFirst:
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_timeSeparator).Append("ffffff").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_timeSeparator).Append("ffffff").ToString();
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    break;
                // The fraction is cut to three digits, i.e. milliseconds.
                case DateTimeFormatOptionEnum.WithoutMicroseconds:
                    // Three "f" digits show milliseconds only; sub-millisecond ticks are dropped,
                    // not rounded.
                    switch (_dateOrder)
                    {
                        case DateOrderEnum.DayFirst:
                            // AM_PM example with "/", ":" and ".": "dd/MM/yyyy hh:mm:ss.fff tt".
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("fff").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("fff").ToString();
                            break;
                        case DateOrderEnum.MonthFirst:
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("fff").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("fff").ToString();
                            break;
                        case DateOrderEnum.YearFirst:
                            // YearFirst AM_PM example: "yyyy/MM/dd hh:mm:ss.fff tt".
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("fff").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_milliscondsSeparator).Append("fff").ToString();
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    break;
                // Ends at seconds; no separator or fraction is appended.
                case DateTimeFormatOptionEnum.WithoutMilliSecondsMicroseconds:
                    // The pattern stops at "ss", so neither _milliscondsSeparator nor any fraction
                    // specifier appears, for example "yyyy-MM-dd HH:mm:ss".
                    switch (_dateOrder)
                    {
                        case DateOrderEnum.DayFirst:
                            // With spaceBetweenAMPM false the designator is attached to the
                            // seconds: "dd/MM/yyyy hh:mm:sstt".
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").ToString();
                            break;
                        case DateOrderEnum.MonthFirst:
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").ToString();
                            break;
                        case DateOrderEnum.YearFirst:
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").Append(" hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").Append(" HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").ToString();
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    break;
                // The pattern stops at minutes, for example "MM/dd/yyyy hh:mm tt" in AM_PM mode or
                // "MM/dd/yyyy HH:mm" otherwise.
                case DateTimeFormatOptionEnum.WithoutSecondsMilliSecondsMicroseconds:
                    switch (_dateOrder)
                    {
                        case DateOrderEnum.DayFirst:
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").Append(" hh").Append(_timeSeparator).Append("mm").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").Append(" HH").Append(_timeSeparator).Append("mm").ToString();
                            break;
                        case DateOrderEnum.MonthFirst:
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").Append(" hh").Append(_timeSeparator).Append("mm").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").Append(" HH").Append(_timeSeparator).Append("mm").ToString();
                            break;
                        case DateOrderEnum.YearFirst:
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").Append(" hh").Append(_timeSeparator).Append("mm").Append(textForAmpm).Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").Append(" HH").Append(_timeSeparator).Append("mm").ToString();
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    break;

                // Only the hour is kept, and in AM_PM mode "tt" follows "hh" without any space,
                // whatever spaceBetweenAMPM says.
                case DateTimeFormatOptionEnum.WithoutMinuteSecondsMilliSecondsMicroseconds:
                    // No time separator is read in this option, because only one time field is
                    // written.
                    switch (_dateOrder)
                    {
                        case DateOrderEnum.DayFirst:
                            // With "/" as date separator this yields "dd/MM/yyyy hhtt", so 3 PM
                            // appears as "03PM" after the date in a culture whose designators are
                            // AM and PM.
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").Append(" hh").Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").Append(" HH").ToString();
                            break;
                        case DateOrderEnum.MonthFirst:
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").Append(" hh").Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").Append(" HH").ToString();
                            break;
                        case DateOrderEnum.YearFirst:
                            if (_timeFormat == TimeFormatEnum.AM_PM)
                                dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").Append(" hh").Append("tt").ToString();
                            else
                                dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").Append(" HH").ToString();
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    break;
                // The date order is the only setting used; the time format and separators for time
                // are ignored.
                case DateTimeFormatOptionEnum.DateOnly:
                    switch (_dateOrder)
                    {
                        case DateOrderEnum.DayFirst:
                            // With "." as date separator this gives "dd.MM.yyyy"; in this option
                            // no pattern contains a time field.
                            dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("yyyy").ToString();
                            break;
                        case DateOrderEnum.MonthFirst:
                            dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").Append(_dateSeparator).Append("yyyy").ToString();
                            break;
                        case DateOrderEnum.YearFirst:
                            dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").Append(_dateSeparator).Append("dd").ToString();
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    break;
                // Unlike the full date/time options, the time separator also precedes the fraction
                // here.
                case DateTimeFormatOptionEnum.TimeOnly:
                    // Uses the 12-hour "hh" plus "tt", for example "hh:mm:ss:ffffff tt", and with
                    // any other clock style "HH:mm:ss:ffffff".
                    if (_timeFormat == TimeFormatEnum.AM_PM)
                        dateTimeFormat = sb.Append("hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_timeSeparator).Append("ffffff").Append(textForAmpm).Append("tt").ToString();
                    else
                        dateTimeFormat = sb.Append("HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_timeSeparator).Append("ffffff").ToString();
                    break;
                // In AM_PM mode the space before "tt" is always present, because it is part of the
                // literal "ffffff "; spaceBetweenAMPM has no effect here.
                case DateTimeFormatOptionEnum.TimeOnlySecondsMicroseconds:
                    // With ":" the AM_PM pattern is "ss:ffffff tt", a designator with no hour
                    // field before it.
                    if (_timeFormat == TimeFormatEnum.AM_PM)
                        dateTimeFormat = sb.Append("ss").Append(_timeSeparator).Append("ffffff ").Append("tt").ToString();
                    else
                        dateTimeFormat = sb.Append("ss").Append(_timeSeparator).Append("ffffff").ToString();
                    break;
                // There is no hour field, so in AM_PM mode "tt" still reports AM or PM for a value
                // whose hour is not shown; example "mm:ss:fff tt" with ":".
                case DateTimeFormatOptionEnum.TimeOnlyMinutesMilliseconds:
                    if (_timeFormat == TimeFormatEnum.AM_PM)
                        dateTimeFormat = sb.Append("mm").Append(_timeSeparator).Append("ss").Append(_timeSeparator).Append("fff").Append(textForAmpm).Append("tt").ToString();
                    else
                        dateTimeFormat = sb.Append("mm").Append(_timeSeparator).Append("ss").Append(_timeSeparator).Append("fff").ToString();
                    break;
                // Same layout as TimeOnly but with three fraction digits, for example
                // "HH:mm:ss:fff".
                case DateTimeFormatOptionEnum.TimeOnlyWithoutMicroseconds:
                    if (_timeFormat == TimeFormatEnum.AM_PM)
                        dateTimeFormat = sb.Append("hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_timeSeparator).Append("fff").Append(textForAmpm).Append("tt").ToString();
                    else
                        dateTimeFormat = sb.Append("HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(_timeSeparator).Append("fff").ToString();
                    break;
                // Stops at seconds with no fraction, for example "hh:mm:ss tt" or "HH:mm:ss".
                case DateTimeFormatOptionEnum.TimeOnlyWithoutMilliSecondsMicroseconds:
                    if (_timeFormat == TimeFormatEnum.AM_PM)
                        dateTimeFormat = sb.Append("hh").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").Append(textForAmpm).Append("tt").ToString();
                    else
                        dateTimeFormat = sb.Append("HH").Append(_timeSeparator).Append("mm").Append(_timeSeparator).Append("ss").ToString();
                    break;
                // YearFirst cultures get month before day, the same as MonthFirst; only DayFirst
                // puts the day first.
                case DateTimeFormatOptionEnum.DayAndMonthOnly:
                    // A date order outside the three named values takes the day-first branch here
                    // instead of throwing: "dd/MM" rather than "MM/dd" with "/".
                    if (_dateOrder == DateOrderEnum.MonthFirst || _dateOrder == DateOrderEnum.YearFirst)
                        dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("dd").ToString();
                    else
                        dateTimeFormat = sb.Append("dd").Append(_dateSeparator).Append("MM").ToString();
                    break;
                // Despite the option name, the pattern includes minutes, for example "HH:mm".
                case DateTimeFormatOptionEnum.HoursOnly:
                    // Example with ":": "hh:mm tt" in AM_PM mode and "HH:mm" otherwise.
                    if (_timeFormat == TimeFormatEnum.AM_PM)
                        dateTimeFormat = sb.Append("hh").Append(_timeSeparator).Append("mm").Append(textForAmpm).Append("tt").ToString().ToString();
                    else
                        dateTimeFormat = sb.Append("HH").Append(_timeSeparator).Append("mm").ToString();
                    break;
                // Only YearFirst puts the year first; DayFirst and MonthFirst both give "MM" +
                // separator + "yyyy".
                case DateTimeFormatOptionEnum.MonthYearOnly:
                    // A date order outside the enum values falls to the month-first branch here
                    // instead of throwing; for example "yyyy/MM" for YearFirst and "MM/yyyy" for
                    // everything else.
                    if (_dateOrder == DateOrderEnum.YearFirst)
                        dateTimeFormat = sb.Append("yyyy").Append(_dateSeparator).Append("MM").ToString();
                    else
                        dateTimeFormat = sb.Append("MM").Append(_dateSeparator).Append("yyyy").ToString();
                    break;
            }
            return dateTimeFormat;
        }

        /// <summary>
        /// Builds a TimeSpan custom format string. An option that is not listed returns an empty
        /// string.
        /// </summary>
        public string GetTimeSpanFormat(TimeSpanFormatOptionEnum timeSpanFormatOptionEnum)
        {
            // Stays empty when no case matches; unlike GetDateTimeFormat, this method has no path
            // that throws.
            string timeSpanFormatOption = string.Empty;
            var sb = new StringBuilder();
            // The date order, the clock style and the date and milliseconds separators have no
            // effect on TimeSpan patterns.
            switch (timeSpanFormatOptionEnum)
            {
                case TimeSpanFormatOptionEnum.HourMinutes:
                    // TimeSpan custom formats treat separators as literals only when escaped, so
                    // each separator is preceded by a backslash. With ":" this gives "hh\:mm".
                    timeSpanFormatOption = sb.Append(@"hh\").Append(_timeSeparator).Append("mm").ToString();
                    break;
                // TimeSpan "mm" is the minutes component (0 to 59) and hours are not shown, so 1
                // hour 2 minutes 3.5 seconds prints as "02:03:500000" with ":".
                case TimeSpanFormatOptionEnum.MinutesSecondsMillisec:
                    timeSpanFormatOption = sb.Append(@"mm\").Append(_timeSeparator).Append(@"ss\").Append(_timeSeparator).Append("ffffff").ToString();
                    break;
                // TimeSpan "hh" is the hours component (0 to 23), not a 12-hour clock, and days
                // are not shown; a span of 1 day 2 hours therefore prints its hours as "02". With
                // ":" the pattern is "hh\:mm\:ss\:ffffff".
                case TimeSpanFormatOptionEnum.TimeOnly:
                    timeSpanFormatOption = sb.Append(@"hh\").Append(_timeSeparator).Append(@"mm\").Append(_timeSeparator).Append(@"ss\").Append(_timeSeparator).Append("ffffff").ToString();
                    break;
            }
            // Returns the empty string for any option not listed in the switch.
            return timeSpanFormatOption;
        }

        /// <summary>
        /// The getters are separate from the protected fields; the builders above read only the
        /// fields, so a derived class must keep each getter returning the same value as its field
        /// for callers to see the setting that the patterns use.
        /// </summary>
        public abstract string GetDateSeparator();
        /// <summary>
        /// Reports the culture's date order; the format builders read _dateOrder instead of calling
        /// this.
        /// </summary>
        public abstract DateOrderEnum GetDayMonthYearOrder();
        /// <summary>
        /// Reports the clock style; patterns switch to "hh" and "tt" only when _timeFormat itself
        /// is AM_PM.
        /// </summary>
        public abstract TimeFormatEnum GetTimeFormat();
        /// <summary>
        /// Reports the time separator; GetTimeSpanFormat and the time parts of GetDateTimeFormat
        /// use _timeSeparator instead.
        /// </summary>
        public abstract string GetTimeSeparator();
    }
}
