/*
 * Wraps a measurement parameter with its last request time, last arrival time and a status, and
 * works out the parameter's data type from its kind.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Telbetec.Gateway.Models
{
    public class OnlineParameter
    {
        public OnlineParameter(MeasurementParameterBase param)
        {
            Parameter = param;
            var type = GetType();
            Status = (PQZStatus)(400 * 1000 * 10);
        }
        public MeasurementParameterBase Parameter { get; private set; }
        public long LastTimeRequested { get; set; }
        public PQZStatus Status { get; set; }
        public long LastTimeArrived { get; set; }

        /// <summary>
        /// A standard parameter gets its type from its group through the factory; any other
        /// parameter is read as a custom parameter and supplies its own Type.
        /// </summary>
        public FENROBEXType GetType()
        {
            var param = Parameter as StandardMeasurementParameter;
            if (param != null)
            {
                return MeasurementParameterFactory.GetTypeFromGroup(param.Group);
            }
            return (Parameter as CustomMeasurementParameter).Type;
        }
    }
}
