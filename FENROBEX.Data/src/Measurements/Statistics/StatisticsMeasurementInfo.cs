namespace FENROBEX.Data.Measurements.Statistics
{
    /// <summary>
    /// Summary statistics of a parameter's values over a time range (all values, or only those
    /// inside the requested range). Min and max start at the opposite extremes so that the first
    /// value added sets both.
    /// </summary>
    public class StatisticsMeasurementInfo
    {
        public StatisticsMeasurementInfo()
        {
            MinValue = float.MaxValue;
            MaxValue = float.MinValue;
        }

        public uint Count { get; set; }

        public float AvgValue { get; set; }

        public float MinValue { get; set; }

        public float MaxValue { get; set; }

        public float StdDeviation { get; set; }

        public float PercentageLowValue { get; set; }

        public float PercentageHighValue { get; set; }

        public uint CountFlagged { get; set; }

        public uint CountPreviousValues { get; set; }
    }
}
