/*
 * Aggregates the result of one power-quality fetch: wrapped compliance containers and a list of
 * events, each paired with its own result status, plus the total event count. Everything stays
 * null or zero until assigned.
 */
using System.Collections.Generic;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Client.PQModule.Data
{
    public class PQData
    {
        public PQData()
        {
        }

        public FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, ComplianceContainer>>> Compliances
        {
            get;
            set;
        }

        public FENROBEXResultStatusPair<IEnumerable<PQEvent>> Events
        {
            get;
            set;
        }

        public uint TotalNumberOfEvents { get; set; }
    }
}
