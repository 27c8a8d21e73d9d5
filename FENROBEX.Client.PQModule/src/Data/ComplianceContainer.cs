/*
 * Holds one compliance standard's result: an overall summary, the summaries for each sliding
 * window, and task details and flags assigned after construction. The full constructor chains to
 * the name-only one. It copies the sliding windows into a new list, so later changes to the
 * caller's sequence have no effect, and a null sequence throws.
 */
using System.Collections.Generic;
using FENROBEX.PowerQuality.Results;

namespace FENROBEX.Client.PQModule.Data
{
    public class ComplianceContainer
    {
        public ComplianceContainer(string complianceName, ComplianceSummary overall, IEnumerable<ComplianceSummary> slidingWindows)
            : this(complianceName)
        {
            OverallCompliance = overall;
            SlidingWindowSummaries = new List<ComplianceSummary>(slidingWindows);
        }

        /// <summary>
        /// This form leaves both summaries null until they are assigned.
        /// </summary>
        public ComplianceContainer(string name)
        {
            ComplianceName = name;
        }

        public ComplianceSummary OverallCompliance { get; set; }

        public IEnumerable<ComplianceSummary> SlidingWindowSummaries { get; set; }

        public string ComplianceName { get; private set; }
        public string TaskCode { get; set; }

        public string TaskVersion { get; set; }

        public bool TimeRangeLongerThanEvaluationPeriod { get; set; }

        /// <summary>
        /// Neither constructor sets this, so it stays null until code in the same assembly assigns
        /// it.
        /// </summary>
        public List<uint> FlaggedEventsIDs { get; internal set; }
    }
}
