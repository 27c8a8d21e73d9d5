/*
 * Narrows a feeder category to one measurement parameter. The display name is rebuilt from the
 * feeder name and the parameter's display name, and equality adds the parameter to the feeder
 * checks of the base class.
 */
using System;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.EnergyModule.Utils;

namespace FENROBEX.Data.EnergyModule
{
    public class AggregationByFeederParameter : AggregationByFeeder
    {
        public AggregationByFeederParameter(FeederIdObject feeder, MeasurementParameterBase parameter, string units) : base(feeder, units)
        {
            Parameter = parameter;
            string parameterName = EnergyCommonUtils.GetParameterDisplayName(parameter, true);
            // Replaces the feeder name the base constructor set. For example, feeder "F1" with a
            // parameter shown as "Voltage" gives "F1: Voltage", and base Equals compares this
            // combined name.
            Name = string.Format("{0}: {1}", feeder.GetFeederName(), parameterName);
        }

        public MeasurementParameterBase Parameter { get; }

        public override bool Equals(CategoryBase other)
        {
            AggregationByFeederParameter otherAsAggregationByFeederParameter = other as AggregationByFeederParameter;
            if (otherAsAggregationByFeederParameter == null)
                return false;
            // Parameter.Equals is called on this instance's parameter, so Parameter must be
            // non-null when comparing.
            return Parameter.Equals(otherAsAggregationByFeederParameter.Parameter) && base.Equals(other);
        }
        public override int GetHashCode()
        {
            return Parameter.GetHashCode() ^ base.GetHashCode();
        }
    }
}
