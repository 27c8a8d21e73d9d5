namespace FENROBEX.Data.TOU.Utils.XMLStreamer
{
    using Enums;

    /// <summary>
    /// Status of paring xml file
    /// </summary>
    public enum BillingStatus
    {
        /// <summary>
        /// XML file success parse
        /// </summary>
        OK,

        /// <summary>
        /// XML file is empty
        /// </summary>
        FailToParseEntireFile,

        /// <summary>
        /// XML file contains errors
        /// </summary>
        FailToParsePartOfFile,
        // Names the server and other parts use.
        Failed,
        FailedToParseFile
    }

    /// <summary>
    /// Relationship between Appearance of days
    /// </summary>
    public enum WeekStructureEnum
    {
        /// <summary>
        /// WeekStructure isn't set
        /// </summary>
        NotSet,

        /// <summary>
        /// All days are identical from Monday to Sunday
        /// </summary>
        AllDaysIdentical,

        /// <summary>
        /// All days are different from Monday to Sunday
        /// </summary>
        AllDaysDifferent,

        /// <summary>
        /// Weekdays, Friday, Saturday
        /// </summary>
        Weekdays,

        /// <summary>
        /// Saturday, Sunday
        /// </summary>
        Weekends,

        /// <summary>
        /// Weekdays, Weekends
        /// </summary>
        WeekdaysAndWeekends
    }
}
