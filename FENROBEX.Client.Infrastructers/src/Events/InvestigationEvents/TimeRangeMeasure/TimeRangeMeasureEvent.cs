/*
 * Defines Prism events and payloads for time range measurements on charts.
 * TimeRangeMeasureEventArgs exposes mostly public fields that are set after construction, while
 * its constructor fixes CurrentTimeRangeID. The legend args copy the given measurements and stay
 * read-only afterwards. RangeMeasurement holds one range as chart positions, diagram positions,
 * start and end times and names.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using DevExpress.Xpf.Charts;
using TelroLor;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents.TimeRangeMeasure
{
    public class TimeRangeMeasureEvent : CompositePresentationEvent<TimeRangeMeasureEventArgs>
    {

    }

    public class TimeRangeMeasureDrewLegendEvent : CompositePresentationEvent<TimeRangeMeasureDrewChartLEgendEventArgs> { };

    public class TimeRangeMeasureEventArgs
    {
        public Guid SourceID;
        public Guid InvestigationViewID;
        public ChartDisplayType ChartType;
        public TimeRangeMeasureAction Action;
        public Dictionary<Guid, RangeMeasurement> TimeRangesDict;

        public Guid CurrentTimeRangeID {get; private set;}
        public bool IsTimeRangeRemoved;

        public PQZDateTime RangeStartTime;
        public PQZDateTime RangeEndTime;

        public DualPaneViewType SourceDualPaneType;

        public TimeRangeMeasureEventArgs(Guid id)
        {
            CurrentTimeRangeID = id;
        }
    }

    public class TimeRangeMeasureDrewChartLEgendEventArgs
    {
        public readonly Guid SourceID;
       
        public readonly ChartDisplayType ChartType;
        public readonly IEnumerable<RangeMeasurement> TimeRangesDict;

        public TimeRangeMeasureDrewChartLEgendEventArgs(IEnumerable<RangeMeasurement> measurments, Guid sourceID, ChartDisplayType chartType)
        {
            // Copying into a new list fixes the set of ranges at publish time, and a null sequence
            // makes the List constructor throw.
            TimeRangesDict = new List<RangeMeasurement>(measurments);
            SourceID = sourceID;
            ChartType = chartType;
        }

    }


    public class RangeMeasurement
    {
        public double Start { get; set; }
        public double End { get; set; }
        public Strip Strip { get; set; }
        public Guid ID { get; set; }
        public double DiagramStart { get; set; }
        public double DiagramEnd { get; set; }
        public PQZDateTime StartTime { get; set; }
        public PQZDateTime EndTime { get; set; }
        public DateTime LastTimeResized { get; set; }
        public string OriginalName {get; set;}
        /// <summary>
        /// CustomName starts as an empty string, while OriginalName starts as null.
        /// </summary>
        public string CustomName { get; set; } = string.Empty;

        public RangeMeasurement(PQZDateTime startTime, PQZDateTime endtTime)
        {
            StartTime = startTime;
            EndTime = endtTime;
        }

        /// <summary>
        /// The copy constructor takes only the times and the ID, so Start, End, Strip, the diagram
        /// positions, the resize time and the names keep their defaults.
        /// </summary>
        public RangeMeasurement(RangeMeasurement origin)
        {
            StartTime = origin.StartTime;
            EndTime = origin.EndTime;
            ID = origin.ID;
        }

    }
}
