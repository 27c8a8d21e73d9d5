using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Specifies list of the statistic chart states
    /// </summary>
    public enum StatisticsChartStateEnum
    {
        /// <summary>
        /// Range
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_StatisticsChartStateEnum_Range", "Range")]
        Range = 0,

        /// <summary>
        /// Global
        /// </summary>
        [LocalizedDescriptionAttribute("Investigation_StatisticsChartStateEnum_Global", "Global")]
        Global = 1,
        // Names the server and other parts use.
        Cumulative = 2,
        Relative = 3,
        Period = 4,
    }

    /// <summary>
    /// Specifies list of the statistics DataGrid column types
    /// </summary>
    public enum StatisticsDataGridColumnType
    {
        /// <summary>
        /// Parameter name
        /// </summary>
        [LocalizedDescription("Investigation_StatisticsDataGridColumnType_ParameterName", "Parameter")]
        ParameterName,

        /// <summary>
        /// Statistic type
        /// </summary>
        [LocalizedDescription("Investigation_StatisticsDataGridColumnType_StatisticType", "Statistic Type")]
        StatisticType,

        /// <summary>
        /// Count
        /// </summary>
        [LocalizedDescription("Investigation_StatisticsDataGridColumnType_Count", "Count")]
        Count,

        /// <summary>
        /// Flagged Data Count
        /// </summary>
        [LocalizedDescription("Investigation_StatisticsDataGridColumnType_CountFlagged", "Flagged Data Count")]
        CountFlagged,

        /// <summary>
        /// Average value
        /// </summary>
        [LocalizedDescription("Investigation_StatisticsDataGridColumnType_AvgValue", "Average")]
        AvgValue,

        /// <summary>
        /// Minimal value
        /// </summary>
        [LocalizedDescription("Investigation_StatisticsDataGridColumnType_MinValue", "Min")]
        MinValue,

        /// <summary>
        /// Maximum value
        /// </summary>
        [LocalizedDescription("Investigation_StatisticsDataGridColumnType_MaxValue", "Max")]
        MaxValue,

        /// <summary>
        /// Standard deviation
        /// </summary>
        [LocalizedDescription("Investigation_StatisticsDataGridColumnType_StdDeviation", "Standard Deviation")]
        StdDeviation,

        /// <summary>
        /// Percentage low
        /// </summary>
        [LocalizedDescription("Investigation_StatisticsDataGridColumnType_PercentageLowValue", "Percentage Low")]
        PercentageLowValue,

        /// <summary>
        /// Percentage high
        /// </summary>
        [LocalizedDescription("Investigation_StatisticsDataGridColumnType_PercentageHighValue", "Percentage High")]
        PercentageHighValue,
        // Names the server and other parts use.
        Parameter,
        Units,
        Phase,
        LowRange,
        HighRange,
        NumberOfRanges,
        Nominal,
        TotalItems,
        PercentageLow,
        PercentageHigh,
        ParameterDisplayName,
        Mean,
        Median,
        Min,
        Max,
        NetworkCategoryLow,
        NetworkCategoryHigh,
    }

    /// <summary>
    /// Specifies summary chart columns types
    /// </summary>
    public enum SummaryChartColumnType
    {
        /// <summary>
        /// Component
        /// </summary>
        [LocalizedDescription("Investigation_SummaryChartColumnType_Component", "Component")]
        Component = 0,

        /// <summary>
        /// Parameter
        /// </summary>
        [LocalizedDescription("Investigation_SummaryChartColumnType_Parameter", "Parameter")]
        Parameter = 1,

        /// <summary>
        /// Min
        /// </summary>
        [LocalizedDescription("Investigation_SummaryChartColumnType_Min", "Min")]
        Min = 2,

        /// <summary>
        /// Max
        /// </summary>
        [LocalizedDescription("Investigation_SummaryChartColumnType_Max", "Max")]
        Max = 3,

        /// <summary>
        /// Average
        /// </summary>
        [LocalizedDescription("Investigation_SummaryChartColumnType_Average", "Average")]
        Average = 4,
        // Names the server and other parts use.
        Name = 5,
        Value = 6,
        Avg = 7,
    }
}
