/*
 * Holds a compliance data object fixed at construction alongside a separately assigned list of end
 * times.
 */
using FENROBEX.PowerQuality.Rules;
using TelroLor;
using System.Collections.Generic;

namespace FENROBEX.Server.Managers.Compliance
{
    public class ComplianceRunningData
    {
        public ComplianceData ComplianceClass { get; private set; }

        /// <summary>
        /// Null until a caller assigns it; the constructor never sets it.
        /// </summary>
        public List<PQZDateTime> ComplianceEndTimeList { get; set; }

        public ComplianceRunningData(ComplianceData complianceclass)
        {
            ComplianceClass = complianceclass;
        }
    }
}
