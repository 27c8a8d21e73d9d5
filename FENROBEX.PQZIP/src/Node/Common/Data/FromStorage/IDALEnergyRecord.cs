/*
 * Contract that receives stored energy data: one value list per energy type, plus start and end
 * time lists.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data.FromStorage
{
    public interface IDALEnergyRecord
    {
        void SetEnergyValues(EnergyType Paramater, List<float> Values);
        void SetTimeVector(List<long> StartTime, List<long> EndTime);
    }
}
