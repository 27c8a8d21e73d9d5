/*
 * Prism event whose args carry a selected start and end time, start and end points, and the
 * previous interval end.
 */
using Microsoft.Practices.Prism.Events;
using TelroLor;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents.TimeRangeMeasure
{
    public class TimeRangeResizeAllEvent : CompositePresentationEvent<TimeRangeResizeAllEventArgs>
    {
    }

    public class TimeRangeResizeAllEventArgs
    {
        public PQZDateTime StartSelectedTime;
        public PQZDateTime EndSelectedTime;

        public double StartPoint;
        public double EndPoint;
        public double EndOldInterval;
    }
}
