using FENROBEX.Data.Common;

namespace FENROBEX.Data.Measurements.Statistics
{
    /// <summary>
    /// The statistics answer for one parameter: the parameter and the status of its calculation.
    /// </summary>
    public class StatisticsParameterValue
    {
        public StatisticsParameterValue(MeasurementParameterBase parameter, PQZStatus status)
        {
            Parameter = parameter;
            Status = status;
        }

        public MeasurementParameterBase Parameter { get; private set; }

        public PQZStatus Status { get; private set; }

        public override bool Equals(object obj)
        {
            StatisticsParameterValue other = obj as StatisticsParameterValue;
            if (other == null)
                return false;
            return Equals(Parameter, other.Parameter) && Status == other.Status;
        }

        public override int GetHashCode()
        {
            return Parameter == null ? 0 : Parameter.GetHashCode();
        }
    }
}
