/*
 * Describes an export that writes both periodic records and events by holding one of each
 * single-purpose description. The first constructor builds both parts from raw settings and marks
 * this object as combined. The second constructor adopts parts built elsewhere. A parameter query
 * merges the two parts' sets.
 */
using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.ExportDataTask.Data;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;

namespace FENROBEX.Tasks.ExportPQZTask.Data {
    class PeriodicAndEventsOutputRecordsTypePQZ : OutputRecordsTypeData {
       

       
        public EventsOnlyOutputRecordsTypePQZ EventsPart { get; set; }

        public PeriodOnlyOutputRecordsTypePQZ PeriodicPart { get; set; }

        public PeriodicAndEventsOutputRecordsTypePQZ(
            HashSet<MeasurementParameterBase> lowResolutionParameters,
            ResolutionTypeData lowResolutionType,
            List<EventClass> requestedEventsRecordsToEventLog, 
            long preEventMarginPQZTimeSpanTicks, 
            long postEventMarginPQZTimeSpanTicks ) {

            // Each part sets its own record type. This object then overwrites only its own type,
            // to combined.
            PeriodicPart = new PeriodOnlyOutputRecordsTypePQZ(lowResolutionParameters, lowResolutionType);
            EventsPart = new EventsOnlyOutputRecordsTypePQZ(requestedEventsRecordsToEventLog, preEventMarginPQZTimeSpanTicks, postEventMarginPQZTimeSpanTicks);
            TypeOfExportDataRecords = ExportDataRecordsType.PeriodicAndEvents;

        }
		
		public PeriodicAndEventsOutputRecordsTypePQZ(PeriodOnlyOutputRecordsTypePQZ periodicPart, EventsOnlyOutputRecordsTypePQZ eventsPart) {
			PeriodicPart = periodicPart;
			EventsPart = eventsPart;
		}

        public override HashSet<MeasurementParameterBase> GetAllParameters()
        {
            // The events part builds a fresh set on each call, so the union below never modifies
            // the periodic part's stored set.
            var parameters = EventsPart.GetAllParameters();
            var periodicParameters = PeriodicPart.GetAllParameters();
            // A null periodic set is skipped, and the events part's set is returned as it is.
            if( periodicParameters != null ) {
                parameters.UnionWith( periodicParameters );
            }
            return parameters;
        }
    }
}
