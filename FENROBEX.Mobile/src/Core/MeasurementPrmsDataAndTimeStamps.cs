/*
 * Pairs a list of timestamps with a list of measurement parameters and their values. The
 * constructor stores both lists exactly as given, and both properties can be replaced later.
 */
using FENROBEX.Data.Measurements;
using TelroLor;
using System.Collections.Generic;

namespace FENROBEX.Mobile.Core
{
    public class MeasurementPrmsDataAndTimeStamps
    {
        public List<PQZDateTime> DataTimeStamps { get; set; }
        public List<MeasurementParameterAndValues> MeasurementPrmsAndValues { get; set; }

        public MeasurementPrmsDataAndTimeStamps(List<PQZDateTime> dataTimeStamps, List<MeasurementParameterAndValues> measurementPrmsAndValues)
        {
            DataTimeStamps = dataTimeStamps;
            MeasurementPrmsAndValues = measurementPrmsAndValues;
        }
    }
}
