/*
 * Groups three power measurements and a list of THD measurements into one mutable object; all four
 * properties stay null until a caller sets them.
 */
using FENROBEX.Data.Measurements;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor.Data
{
    public class PowerFactorParameters
    {
        public MeasurementParameterBase ActivePower { get; set; }

        public MeasurementParameterBase ReactivePower { get; set; }

        public MeasurementParameterBase ApparentPower { get; set; }

        public List<MeasurementParameterBase> THD { get; set; }
    }

}
