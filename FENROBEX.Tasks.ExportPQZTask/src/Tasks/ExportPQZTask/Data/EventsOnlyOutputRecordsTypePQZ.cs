/*
 * Describes an export that writes events only. It holds which event classes to log and how far to
 * extend the window before and after each event, and it adds no measurement parameters. The
 * constructor marks the record type as events only.
 */
using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.ExportDataTask.Data;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;

namespace FENROBEX.Tasks.ExportPQZTask.Data {
    public class EventsOnlyOutputRecordsTypePQZ : OutputRecordsTypeData {

        public List<EventClass> RequestedEventsRecordsForEventLog {
            get;
            set;
        }
        /// <summary>
        /// Both margins are stored as passed in, with no conversion or range check.
        /// </summary>
        public long PreEventMargin { get; set; }
        public long PostEventMargin { get; set; }

        public EventsOnlyOutputRecordsTypePQZ(List<EventClass> requestedEventsRecordsForEventLog, long preEventMarginPQZTimeSpanTicks, long postEventMarginPQZTimeSpanTicks) {
            PreEventMargin = preEventMarginPQZTimeSpanTicks;
            PostEventMargin = postEventMarginPQZTimeSpanTicks;
            RequestedEventsRecordsForEventLog = requestedEventsRecordsForEventLog;
            TypeOfExportDataRecords = ExportDataRecordsType.EventsOnly;
        }

        public override HashSet<MeasurementParameterBase> GetAllParameters() {
            // A new empty set is returned on every call. A caller can therefore add to it without
            // changing any state kept here.
            return new HashSet<MeasurementParameterBase>();
        }
    }
}
