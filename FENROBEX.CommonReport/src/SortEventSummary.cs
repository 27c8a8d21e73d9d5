/*
 * Orders event summaries by maximum deviation limit, descending with NaN first, then by maximum
 * duration, ascending with NaN last.
 */
using FENROBEX.PowerQuality.Results;
using System.Collections.Generic;

namespace FENROBEX.CommonReport
{
    public class SortEventSummary : IComparer<EventSummary>
    {
        public int Compare(EventSummary a, EventSummary b)
        {
            // When both deviation limits are NaN, no branch matches, so the pair falls through to
            // the duration keys.
            if (float.IsNaN(a.MaxDeviationLimit) && !float.IsNaN(b.MaxDeviationLimit))
                return -1;
            if (!float.IsNaN(a.MaxDeviationLimit) && float.IsNaN(b.MaxDeviationLimit))
                return 1;

            if (a.MaxDeviationLimit < b.MaxDeviationLimit)
                return 1;
            if (a.MaxDeviationLimit > b.MaxDeviationLimit)
                return -1;

            // Unlike deviation, a NaN duration sorts after any number.
            if (float.IsNaN(a.MaxDurationMilliSec) && !float.IsNaN(b.MaxDurationMilliSec))
                return 1;
            if (!float.IsNaN(a.MaxDurationMilliSec) && float.IsNaN(b.MaxDurationMilliSec))
                return -1;

            if (a.MaxDurationMilliSec > b.MaxDurationMilliSec)
                return 1;
            if (a.MaxDurationMilliSec < b.MaxDurationMilliSec)
                return -1;

            return 0;
        }
    }
}
