using System.Collections.Generic;
using FENROBEX.Data.Common;

namespace FENROBEX.Data.Measurements.Statistics
{
    /// <summary>
    /// Regular (trend) statistics of one parameter: the statistics of all values and of the values
    /// inside LowRange..HighRange, and Values, the count of values in each sub range.
    /// </summary>
    public class RegularStatisticParameterValue : StatisticsParameterValue
    {
        public RegularStatisticParameterValue(MeasurementParameterBase parameter, PQZStatus status)
            : base(parameter, status)
        {
        }

        public RegularStatisticParameterValue(MeasurementParameterBase parameter, PQZStatus status, List<uint> values, float lowRange, float highRange,
            StatisticsMeasurementInfo globalStatistics, StatisticsMeasurementInfo rangeStatistics)
            : base(parameter, status)
        {
            Values = values;
            LowRange = lowRange;
            HighRange = highRange;
            GlobalStatistics = globalStatistics;
            RangeStatistics = rangeStatistics;
        }

        public List<uint> Values { get; private set; }

        public float LowRange { get; private set; }

        public float HighRange { get; private set; }

        public StatisticsMeasurementInfo GlobalStatistics { get; private set; }

        public StatisticsMeasurementInfo RangeStatistics { get; private set; }
    }
}
