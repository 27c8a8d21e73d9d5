/*
 * Declares the enumerations for time-of-use billing: relational operators, statement parameter
 * types, tariff unit types, week days, week structures, and two name lists for XML attributes and
 * nodes. Three of them start with members that carry a LocalizedDescription, which takes a key
 * string and a display string, followed by plain members that have none. A member's value is
 * implicit unless it is set, counting up by one from the member before it, so inserting or
 * reordering a member shifts the value of every member after it.
 */
namespace FENROBEX.Data.TOU.Enums
{
    using FENROBEX.Translator.Utils;

    /// <summary>
    /// Values start at 0, so EqualTo is 0 and IsNotBetween is 7. The plain members continue from
    /// there, which makes Equal 8, a different value from EqualTo's 0, and InListOfThree 11.
    /// </summary>
    public enum RelationalOperatorEnum
    {
        [LocalizedDescription("RelationalOperator_Equal", "Equal to")]
        EqualTo,

        [LocalizedDescription("RelationalOperator_Greater", "Greater than")]
        GreaterThan,

        [LocalizedDescription("RelationalOperator_GreaterAndEqual", "Greater and equal to")]
        GreaterAndEqualTo,

        [LocalizedDescription("RelationalOperator_Less", "Less than")]
        LessThan,

        [LocalizedDescription("RelationalOperator_LessAndEqual", "Less and equal from")]
        LessAndEqualFrom,

        [LocalizedDescription("RelationalOperator_Between", "Is between")]
        IsBetween,

        [LocalizedDescription("RelationalOperator_BetweenAndEqual", "Is between and equal")]
        IsBetweenAndEqual,

        [LocalizedDescription("RelationalOperator_NotBetween", "Is not between")]
        IsNotBetween,
        // Names the server and other parts use.
        Equal,
        IsInBetween,
        InListOfTwo,
        InListOfThree
    }

    public enum StatementParameterTypeEnum
    {
        /// <summary>
        /// None is 0 and has no description, so default(StatementParameterTypeEnum) is None. Tariff
        /// ends the described members at 9, and Consumption starts the plain ones at 10.
        /// </summary>
        None,

        [LocalizedDescription("System_TOU_GeneralTab_ChargedUnits_KWh", "KWh")]
        KWh,

        [LocalizedDescription("System_TOU_GeneralTab_ChargedUnits_KVAh", "KVAh")]
        KVAh,

        [LocalizedDescription("System_TOU_GeneralTab_ChargedUnits_KVArh", "KVArh")]
        KVArh,

        [LocalizedDescription("System_TOU_GeneralTab_ChargedUnits_KW", "KW")]
        KW,

        [LocalizedDescription("System_TOU_GeneralTab_ChargedUnits_KVA", "KVA")]
        KVA,

        [LocalizedDescription("System_TOU_GeneralTab_ChargedUnits_KVAr", "KVAr")]
        KVAr,

        [LocalizedDescription("System_TOU_ChargeTab_ChargedUnits_PF", "Power Factor")]
        PF,

        [LocalizedDescription("PQ_Events_Value", "Value")]
        Value,

        [LocalizedDescription("System_TOU_Tariff", "Tariff")]
        Tariff,
        // Names the server and other parts use.
        Consumption,
        ConsumptionDifference,
        ReactiveEnergy,
        ReactiveEnergyDiff,
        ApparentEnergy,
        ApparentEnergyDiff,
        Demand
    }

    public enum TariffUnitType
    {
        /// <summary>
        /// Currency is 0, Percentage is 1 and Percent is 2, so Percentage and Percent compare as
        /// unequal.
        /// </summary>
        Currency,
        Percentage,
        // Names the server and other parts use.
        Percent
    };

    public enum WeekDays
    {
        /// <summary>
        /// Setting Day to -1 makes Sunday 0, so Sunday through Saturday run from 0 to 6, the same
        /// numbers System.DayOfWeek uses. Sunday_Saturday continues at 7 and Saturday_Sunday ends
        /// at 12.
        /// </summary>
        Day = -1,
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday_Saturday,
        Sunday_Thursday,
        Friday_Saturday,
        Monday_Sunday,
        Monday_Friday,
        Saturday_Sunday,
        // Names the server and other parts use.
        ALL,
        MonToSun,
        SunToThu,
        FriToSat,
        MonToFri,
        SatToSun,
        Fri,
        Sat,
        Sun,
        Mon,
        Tue,
        Wed,
        Thu,
        WeekDays,
        SundayToThursday,
        FridayToSaturday,
        MondayToSunday,
        MondayToFriday,
        SaturdayToSunday,
        WeekDay,
        Weekend,
        WorkDay,
        NonWorkDay,
        WeekEnd,
        DayOff,
        All,
        Weekdays,
        Weekends,
        Sun_Through_Thu,
        Sun_Through_Fri,
        Fri_Through_Sat
    };

    public enum WeekStructure
    {
        /// <summary>
        /// None is 0, and the eight described members run from 1 to 8. The four Sunday-start
        /// members come first, then the four Monday-start ones.
        /// </summary>
        None,
        [LocalizedDescription("System_TOU_WeekStructure_AllDaysIdentical", "All Days Identical")]
        AllDaysIdenticalWeekStartsAtSunday,

        [LocalizedDescription("System_TOU_WeekStructure_WeekdaysFriAndSat", "Weekdays/Weekends")]
        BusinessDaysAndWeekEndWeekStartsAtSunday,

        [LocalizedDescription("System_TOU_WeekStructure_WeekdaysFriSat", "Weekdays, Fridat, Saturday")]
        BusinessDaysFriSat,

        [LocalizedDescription("System_TOU_WeekStructure_AllDaysDifferent", "All Days Different")]
        AllDaysDifferentWeekStartsAtSunday,

        /// <summary>
        /// This member uses the same description key and text as
        /// AllDaysIdenticalWeekStartsAtSunday, and the AllDaysDifferent pair also shares one. Only
        /// the enum value tells the week start apart.
        /// </summary>
        [LocalizedDescription("System_TOU_WeekStructure_AllDaysIdentical", "All Days Identical")]
        AllDaysIdenticalWeekStartsAtMonday,

        [LocalizedDescription("System_TOU_WeekStructure_WeekdaysSatAndSun", "Weekdays/Weekends")]
        BusinessDaysAndWeekEndWeekStartsAtMonday,

        [LocalizedDescription("System_TOU_WeekStructure_WeekdaysSatSun", "Weekdays, Saturday, Sunday")]
        BusinessDaysSatSun,

        [LocalizedDescription("System_TOU_WeekStructure_AllDaysDifferent", "All Days Different")]
        AllDaysDifferentWeekStartsAtMonday,
        // Names the server and other parts use.
        OneSet,
        SunAllDays,
        MonAllDays,
        SunWeekdayWeekend,
        MonWeekdayWeekend,
        SunWeekdayFriSat,
        MonWeekdaySatSun,
        SevenDays,
        MonSevenDays,
        oneSet_Business,
        twoSets_BusinessWE,
        threeSets_BusinessSatSun,
        oneSet,
        twoSets_WE,
        threeSets_SatSun,
        workHolidayFridaySat,
        holidayWEM_SatSun,
        fourSets_BusinessSatSunWorkHoliday,
        fourSets_SatSunWorkHoliday
    };

    public enum XmlAttributes
    {
        /// <summary>
        /// Numbering starts at 1, so ArithmeticOperatorBetweenStatements is 30. No member has the
        /// value 0, which means default(XmlAttributes) matches no name.
        /// </summary>
        ID = 1,
        Name,
        Color,
        StartDateTime,
        Enable,
        Version,
        Type,
        Size,
        StartHour,
        StartMinute,
        Duration,
        Price,
        Units,
        CalculationMethod,
        WeekStructure,
        DemandCalculation,
        TariffID,
        PenaltyParameter,
        Parameter,
        ArithmeticOperator,
        RelationalOperator,
        Value,
        SecondValue,
        FirstParamenterType,
        FirstParameter,
        SecondParamenter,
        FirstValue,
        SecondParameterType,
        RoloverMonths,
        ArithmeticOperatorBetweenStatements
    }

    public enum XmlNodes
    {
        /// <summary>
        /// Numbering starts at 1, so the value 0 has no name here either. None is not the zero
        /// value but 13, coming right after Holidays at 12.
        /// </summary>
        Configuration = 1,
        Plan,
        BillingDateCollection,
        Binary,
        Group,
        Category,
        DaylightSaving,
        GMT,
        SeasonAndSpecialDays,
        BillingDate,
        Seasons,
        Holidays,
        None,
        Calendar,
        TariffElement,
        Tariff,
        Begin,
        End,
        TariffID,
        Priority,
        Deviation,
        Hold,
        Time,
        Color,
        DaylightSavingRecord,
        Decription,
        UtilityCompanyName,
        EffectiveStartDate,
        EffectiveEndDate,
        CalendarName,
        WeekStartsAt,
        Season,
        SpecialDaysSingle,
        SpecialDaysMonthly,
        SpecialDaysYearly,
        MonthlyRecurrenceType,
        DayNumber,
        MonthRecurrency,
        DayAppearance,
        ReccuranceDayType,
        StartTimeDuration,
        YearlyRecurrnceType,
        MonthType,
        YearlyRecurrence,
        ShiftElement,
        Shift,
        ChargeUnits,
        Currency,
        StartDay,
        EndDay,
        DateType,
        Ticks,
        WeekDayType,
        TemplateElement,
        Templates,
        Prices,
        PriceElement,
        Charges,
        ChargeElement,
        ChargeConsumption,
        ChargeSeasons,
        ChargeSpecials,
        SpecialDays,
        From,
        To,
        ChargeDemand,
        ChargeFix,
        ChargeTax,
        ChargePenalties,
        Charge,
        StepsRecord,
        BillingDay,
        Condition,
        Formulas,
        Statements,
        Statement,
        Formula,
        RangePart,
        /// <summary>
        /// Enum.ToString() returns a member name exactly as it is spelled here, so any text built
        /// from these names carries that spelling.
        /// </summary>
        DayPart
    }
}
