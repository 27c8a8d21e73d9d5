/*
 * Result of a measurement-parameter request: a time vector with the matching parameter values, or
 * just a status. The data constructor sets Status to OK. The status-only constructor leaves the
 * time vector and parameters null, so Status tells whether data is present.
 */
using System.Collections.Generic;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using TelroLor;

namespace FENROBEX.Client.PQModule.Data
{
    public class MeasurementParametersData
    {
        public MeasurementParametersData(List<PQZDateTime> timeVector, MeasurementParameterAndValuesContainer parameters)
        {
            TimeVector = timeVector;
            Parameters = parameters;
            Status = PQZStatus.OK;
        }

        public MeasurementParametersData(PQZStatus s)
        {
            Status = s;
        }

        public List<PQZDateTime> TimeVector { get; set; }

        public MeasurementParameterAndValuesContainer Parameters { get; set; }

        public PQZStatus Status { get; set; }

    }
}
