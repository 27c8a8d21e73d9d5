/*
 * Payload of the time-range selection event: the chosen start and end plus two flags. Both flags
 * start false.
 */
using System;
using TelroLor;

namespace FENROBEX.Client.PQModule.Events
{
    public class SelectTimeRangeArgs : EventArgs
    {
        public SelectTimeRangeArgs(PQZDateTime start, PQZDateTime end)
        {
            StartTime = start;
            EndTime = end;
            IncludeSummaries = false;
        }

        public PQZDateTime StartTime { get; set; }

        public PQZDateTime EndTime { get; set; }

        public bool IncludeSummaries { get; set; }

        public bool ParametersForSlidingWindow { get; set; }
    }
}
