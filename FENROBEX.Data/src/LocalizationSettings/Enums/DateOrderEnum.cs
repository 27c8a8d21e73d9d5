namespace FENROBEX.Data.LocalizationSettings.Enums
{
    using FENROBEX.Translator.Utils;

    /// <summary>
    /// Defines the different types of the Date Order format type.
    /// </summary>
    public enum DateOrderEnum
    {
        #region Values

        /// <summary>
        /// DayFirst is 0 and is the default. The description shows the field order used for
        /// display.
        /// </summary>
        [LocalizedDescription("Common_DateOrderEnum_DayFirst", "dd/mm/yyyy")]
        DayFirst = 0,
        [LocalizedDescription("Common_DateOrderEnum_MonthFirst", "mm/dd/yyyy")]
        MonthFirst = 1,
        [LocalizedDescription("Common_DateOrderEnum_YearFirst", "yyyy/mm/dd")]
        YearFirst = 2,

        #endregion,
        YMD,
        MDY,
        DMY,
        // Names the server and other parts use.
        DayMonthYear,
        MonthDayYear
    }
}
