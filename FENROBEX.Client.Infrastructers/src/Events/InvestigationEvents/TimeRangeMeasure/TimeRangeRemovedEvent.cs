/*
 * Prism event for removing time ranges from a chart: the args list the IDs to remove alongside the
 * full range dictionary, the source ID and the chart type, all as public fields.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents.TimeRangeMeasure
{
    public class TimeRangeRemovedEvent : CompositePresentationEvent<TimeRangeRemovedEventArgs>
    {

    }

    public class TimeRangeRemovedEventArgs
    {
        public Guid SourceID;
        public ChartDisplayType ChartType;
        public List<Guid> TimeRangesToRemove;
        public Dictionary<Guid, RangeMeasurement> TimeRangesDict;
        public double XEndIntervalValue; //equivalent of end of whole plot diagram.
    }
}
