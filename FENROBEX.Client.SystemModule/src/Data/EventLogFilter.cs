/*
 * Holds the event log filter settings and turns them into a time window. Preset periods are
 * measured back from NowTelroLor each time the window is read, while CustomRange returns the
 * stored custom bounds as they are.
 */
using FENROBEX.Client.SystemModule.Enums;
using FENROBEX.Data.Events.Enums;
using TelroLor;
using System.Collections.Generic;

namespace FENROBEX.Client.SystemModule.Data
{
    public class EventLogFilter
    {
        public EventLogFilter()
        {
            PeriodType = LoggedPeriodType.AnyTime;
            LogEntriesNumber = 1000;
            LogSeverityFilter = new HashSet<EventLogSeverity>();
            // The custom range defaults to the last day in UTC, while the preset periods use
            // NowTelroLor.
            this.CustomStartTime = PQZDateTime.UtcNowTelroLor.AddDays(-1);
            this.CustomEndTime = PQZDateTime.UtcNowTelroLor;
        }
        public LoggedPeriodType PeriodType { get; set; }

        public PQZDateTime CustomStartTime { get; set; }
        public PQZDateTime CustomEndTime { get; set; }
        public int LogEntriesNumber { get; set; }
        public HashSet<EventLogSeverity> LogSeverityFilter { get; set; }

        internal PQZDateTime ActualStartTime
        {
            get
            {
                // AnyTime gives MinValue, so the window has no start limit. LastDay steps back 24
                // hours and Last7Day seven days from the moment of the read.
                switch (PeriodType)
                {
                    case LoggedPeriodType.AnyTime:
                        return PQZDateTime.MinValue;
                        
                    case LoggedPeriodType.LastHour:
                        return PQZDateTime.NowTelroLor.AddHours(-1);
                    case LoggedPeriodType.Last12Hour:
                        return PQZDateTime.NowTelroLor.AddHours(-12);
                    case LoggedPeriodType.LastDay:
                        return PQZDateTime.NowTelroLor.AddHours(-24);
                    case LoggedPeriodType.Last7Day:
                        return PQZDateTime.NowTelroLor.AddDays(-7);
                    case LoggedPeriodType.Last30Day:
                        return PQZDateTime.NowTelroLor.AddDays(-30);
                    case LoggedPeriodType.CustomRange:
                        return CustomStartTime;
                }

                // Reached only when PeriodType is not one of the cases above; it falls back to one
                // day before now.
                return PQZDateTime.NowTelroLor.AddDays(-1);
            }
        }

        internal PQZDateTime ActualEndTime
        {
            get
            {
                // Only CustomRange has a stored end. Every preset ends at the moment of the read,
                // so two reads one minute apart give windows one minute apart.
                if (PeriodType == LoggedPeriodType.CustomRange)
                {
                    return CustomEndTime;
                }

                return PQZDateTime.NowTelroLor;
            }
        }
    }
}
