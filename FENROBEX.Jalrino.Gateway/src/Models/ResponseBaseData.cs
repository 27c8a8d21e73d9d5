using FENROBEX.Data.Measurements;
using FENROBEX.Jalrino.Gateway.Enums;

using TelroLor;

using System.Collections.Generic;

namespace FENROBEX.Jalrino.Gateway.Models
{
    /// <summary>
    /// Model of proper containing time stamps and measure parameters container
    /// </summary>
    public class ResponseBaseData
    {
        /// <summary>
        /// A list of time stamps of measurements.
        /// </summary>
        public List<PQZDateTime> TimeStamps { get; set; }
        /// <summary>
        /// Contains measured parameters and values.
        /// </summary>
        public MeasurementParameterAndValuesContainer MeasurementParameterAndValues { get; set; }

        /// <summary>
        /// The device error code parsed from offset 22 of the response header.
        /// </summary>
        public JalrinoErrorEnum Status { get; set; }
    }
}
