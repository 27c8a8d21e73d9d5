/*
 * Holds one filter condition: a measurement parameter, a comparison operator, two numeric
 * deviations and a component identifier.
 */
using System;

namespace FENROBEX.CommonUI.Data.Investigation.DataSource.Items
{
    public class FilterParameterDataSource 
    {
        public MeasurementParameterDataSource Parameter { get; set; }

        public FENROBEX.Data.Events.Enums.CustomEventOperatorEnum Operator { get; set; }

        public float DeviationA { get; set; }

        public float DeviationB { get; set; }

        public Guid CompID { set; get; }

        public FilterParameterDataSource(MeasurementParameterDataSource param, FENROBEX.Data.Events.Enums.CustomEventOperatorEnum logicOperator, string deviationA, string deviationB, Guid compId)
        {
            // Builds a new MeasurementParameterDataSource from param instead of storing the
            // reference that was passed in.
            this.Parameter = new MeasurementParameterDataSource(param);
            this.Operator = logicOperator;
            // A null or empty string leaves the deviation at its default of 0. Any other text goes
            // through Single.Parse, which uses the current culture and throws FormatException on
            // non-numeric text, so the same string can parse differently by locale.
            if (!string.IsNullOrEmpty(deviationA))
            {
                this.DeviationA = Single.Parse(deviationA);
            }
            if (!string.IsNullOrEmpty(deviationB))
            {
                this.DeviationB = Single.Parse(deviationB);
            }
            this.CompID = compId;
        }
    }
}
