/*
 * Contract that receives stored flicker data: one value list per phase, plus a time list with a
 * FlickeringType beside it.
 */
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using System.Collections.Generic;

namespace FENROBEX.Node.Common.Data.FromStorage
{
    public interface IDALFlickeringRecord
    {
        void SetFlickeringValues(CodesPhase Paramater, List<float> Values);
        void SetTimeVector(List<long> Time, List<FlickeringType> FlickeringType);
    }
}
