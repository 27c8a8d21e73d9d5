/*
 * Contract that receives stored temperature readings: one value list per temperature parameter and
 * a single time list.
 */
using FENROBEX.Server.Common.Data.Enums;
using System.Collections.Generic;

namespace FENROBEX.Node.Common.Data.FromStorage
{
    public interface IDALTemperatureRecord
    {
        void SetTemperatureValues(TemperatureParameter prmParamater, List<float> prmValues);
        void SetTimeVector(List<long> prmTime);
    }
}
