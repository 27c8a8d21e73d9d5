/*
 * Carries a compliance code with a sliding-window flag and a time-range flag; the constructor sets
 * all three, and each stays writable through its public setter.
 */
using System;

namespace FENROBEX.Client.PQModule.Data
{
    public class ComplianceSettings
    {
        /// <summary>
        /// The time-range flag defaults to false when omitted.
        /// </summary>
        public ComplianceSettings(String complianceCode, bool isSlidingWindow, bool timeRangeIsLongerThanTimeWindow = false)
        {
            // The code is stored unchecked, so a null or empty value passes through.
            CompliaceCode = complianceCode;
            IsSlidingWindow = isSlidingWindow;
            TimeRangeIsLongerThanEvaluationWindow = timeRangeIsLongerThanTimeWindow;
        }

        public string CompliaceCode { get; set; }

        public bool IsSlidingWindow { get; set; }

        public bool TimeRangeIsLongerThanEvaluationWindow { get; set; }
    }
}
