namespace FENROBEX.Data.LocalizationSettings.Enums
{
    /// <summary>
    /// Defines the different types of DateTime Formats
    /// </summary>
    public enum DateTimeFormatOptionEnum
    {
        /// <summary>
        /// Values are explicit from 0 to 16. Each member name lists which fields the format drops
        /// or keeps.
        /// </summary>
        FullDateTime = 0,
        FullDateTimeWithoutNano = 1,
        FullDateTimeOnlyDots = 2,
        WithoutMicroseconds = 3,
        WithoutMilliSecondsMicroseconds = 4,
        WithoutSecondsMilliSecondsMicroseconds = 5,
        WithoutMinuteSecondsMilliSecondsMicroseconds = 6,
        /// <summary>
        /// DayAndMonthOnly is 7 and DateMonthOnly is 16. Both are separate members.
        /// </summary>
        DayAndMonthOnly = 7,
        DateOnly = 8,
        TimeOnly = 9,
        TimeOnlySecondsMicroseconds = 10,
        TimeOnlyMinutesMilliseconds = 11,
        TimeOnlyWithoutMicroseconds = 12,
        TimeOnlyWithoutMilliSecondsMicroseconds = 13,
        HoursOnly = 14,
        MonthYearOnly = 15,
        DateMonthOnly = 16,
        EnglishDate,
        General,
        LongDate,
        ShortTimeControl,
        TimeStamp,
        Year,
        ShortDatesAndLongTimes,
        EventDateTimeFormat,
        PowerQualityFormat,
        ExactDateTime,
        YearWithDateTime,
        ShortNameFormat,
        ShortDateStandard,
        Short,
        // Names the server and other parts use.
        DayAndTime,
        DateTime,
        SummaryTableShort,
        CommonDateTimeWithoutOffsetMSecFormat,
        Full_Medium_Date_Medium_Time_No_Time_Zone,
        WithSeconds,
        TableHeadDate,
        CustomWithMonthDayYear,
        TimeZoneRecorded,
        FullDateMillisecondsMonthNameDay,
        FullDateMilisec,
        DateDivSlashCustomTimeNoSecFullYear,
        ShortWithTime,
        DateFormat,
        Task,
        Mdhms,
        LongDateTime,
        LongSimpleTime,
        ShortDefaultTime,
        DateTimeFormat_SlashNetherX1,
        DateTimeFormat_NetherX1,
        DayMonthYearHoursMinSecMiliSec,
        MMM_dd_yyyy_hh_mm_ss,
        LongTime,
        ShortDate,
        ShortDateAndTime,
        DateAndTime,
        DateAndTimeWithMilliSec,
        TimeWithMiliseconds,
        DayMonthYearHourMinuteSeconds,
        DateTimeExtended,
        VisionPlayer,
        ShortDateTimeFormatMilliseconds,
        Custom_DD_MM_YYYY_HH_mm_ss,
        DateAndTime24,
        Date,
        CrosshairTimeFormat,
        Format5,
        ShortDateTime,
        MonthYearDate,
        D_MM_YYYY_HH_MM_SS_OLD,
        OnlyDateWithOffset,
        ShortDateLongTime,
        ItaylianDateTime,
        Normal
    }
}
