namespace FENROBEX.Data.Measurements.Statistics
{
    /// <summary>
    /// A parameter to get trend statistics for, with the value range (low to high) to spread it
    /// over; 0 and 0 leave the range to the server.
    /// </summary>
    public class StatisticsMeasurementParameter
    {
        public StatisticsMeasurementParameter(MeasurementParameterBase parameter, float lowRange, float highRange)
        {
            Parameter = parameter;
            LowRange = lowRange;
            HighRange = highRange;
        }

        public MeasurementParameterBase Parameter { get; private set; }

        public float LowRange { get; private set; }

        public float HighRange { get; private set; }

        public override bool Equals(object obj)
        {
            StatisticsMeasurementParameter other = obj as StatisticsMeasurementParameter;
            if (other == null)
                return false;
            return Equals(Parameter, other.Parameter) && LowRange.Equals(other.LowRange) && HighRange.Equals(other.HighRange);
        }

        public override int GetHashCode()
        {
            return Parameter == null ? 0 : Parameter.GetHashCode();
        }
    }
}
