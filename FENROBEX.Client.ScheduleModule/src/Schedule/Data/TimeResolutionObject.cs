/*
 * Pairs a start and end time with the resolution they were chosen at. The resolution is private,
 * so only this class can read it.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Schedule.Enums;
using System;

namespace FENROBEX.Client.Schedule.Data
{
    public class TimeResolutionObject
    {
        public TimeResolutionObject(DateTime start, DateTime end, DateTimeResolution timeResolution)
        {
            Start = start;
            End = end;
            TimeResolution = timeResolution;
        }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        private DateTimeResolution TimeResolution { get; set; }
    }
}
