/*
 * Turns a service event request into a storage request package, fetches the matching events
 * together with the nominal values at the end of the time range, and gathers them into one list.
 * The constructor only checks and stores its dependencies, so CompileResponse must run before
 * Result and Nominals hold data. CompileResponse checks the database connection and then runs
 * ComposeEvents. ComposeEvents adds the events from GetTHDImpulseEvents first and then the events
 * from every EventRecord in the storage reply. Any exception is logged and not rethrown, so after
 * a failure Result may be empty or only partly filled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using FENROBEX.DAL;
using FENROBEX.DAL.Database;
using FENROBEX.Logger;
using FENROBEX.SolsaVel;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.FromStorage;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Node.DAL.Request;
using DALEventSortField = FENROBEX.DAL.Request.EventSortField;
using DALSortDirection = FENROBEX.DAL.Request.SortDirection;

namespace FENROBEX.Common.DataComposers {

    public class EventComposer {
        private IDAL _DAL;
        private SolsaVelLog _Logger;
        private SolsaVelBase _CompBase;
        private EventRequest _Request;
        private List<EventBase> _Result;
        /// <summary>
        /// Timing figures as text keyed by name; Add throws on a duplicate key, so a second
        /// ComposeEvents on the same instance fails there and CompileResponse logs it.
        /// </summary>
        private Dictionary<string, string> _ComposingStatistics;
        private NominalRecord _Nominals;
        /// <summary>
        /// Request and DAL are required; CompBase is stored unchecked and is called during
        /// ComposeEvents.
        /// </summary>
        public EventComposer(EventRequest Request, IDAL DAL, SolsaVelLog Logger, SolsaVelBase CompBase) {
            if (Request == null) {
                throw new ArgumentNullException("Request");
            }
            if (DAL == null) {
                throw new ArgumentNullException("DAL");
            }
            // A dummy log instance stands in for a missing logger, so Report calls later need no
            // null check.
            if (Logger == null) {
                Logger = SolsaVelLog.GetDummyLogInstance();
            }
            _Request = Request;
            _DAL = DAL;
            _Logger = Logger;
            _CompBase = CompBase;
            _Result = new List<EventBase>();
            _ComposingStatistics = new Dictionary<string, string>();
        }
        /// <summary>
        /// The connection check runs first, so no request is sent when the database is unreachable;
        /// every failure ends in the log under the Database tag, and callers only see what reached
        /// Result.
        /// </summary>
        public void CompileResponse() {
            try {
                if (!_DAL.CheckDatabaseConnection()) {
                    throw new DbDAL.DatabaseConnectionException();
                }
                ComposeEvents();
            } catch (System.Threading.ThreadAbortException TAE) {
                _Logger.Report(LogType.Error, "Composing events was aborted", SolsaVelLog.TagList(LogTag.Database), TAE, "system");

            } catch (Exception EX) {
                _Logger.Report(LogType.Error, "Exception while composing events", SolsaVelLog.TagList(LogTag.Database), EX, "system");
            }
        }
        /// <summary>
        /// The same list instance that CompileResponse fills; it is empty before the call.
        /// </summary>
        public List<EventBase> Result {
            get { return _Result; }
        }
        /// <summary>
        /// Set from the storage reply by CompileResponse; null until then or when none is returned.
        /// </summary>
        public NominalRecord Nominals {
            get {
                return _Nominals;
            }
        }
        /// <summary>
        /// A set EventID takes precedence: only the ID is copied, and the time range, codes,
        /// severity, paging and sorting are all ignored; otherwise Filter picks the request
        /// subclass and the common fields are copied onto it.
        /// </summary>
        internal static FENROBEX.DAL.Request.EventRequest EventRequestToDalRequest(EventRequest Request) {
            FENROBEX.DAL.Request.EventRequest ReqEvResult = null;
            if (Request.EventID != null) {
                ReqEvResult = new FENROBEX.DAL.Request.EventRequest();
                ReqEvResult.EventIDs.Add((int)Request.EventID);
            } else {
                switch (Request.Filter) {
                    case EventRequest.EventsFilterEnum.All:
                        ReqEvResult = new FENROBEX.DAL.Request.EventRequest();
                        break;
                    // Both power quality filters map to the same request type; a null quality
                    // bound stays null.
                    case EventRequest.EventsFilterEnum.G4kPowerQualityOnly:
                    case EventRequest.EventsFilterEnum.SitePowerQualityOnly:
                        ReqEvResult = new FENROBEX.DAL.Request.PQEventRequest();
                        ((FENROBEX.DAL.Request.PQEventRequest)ReqEvResult).FromQuality = (Request.MinQuality == null) ? (int?)null : (int)Request.MinQuality;
                        ((FENROBEX.DAL.Request.PQEventRequest)ReqEvResult).ToQuality = (Request.MaxQuality == null) ? (int?)null : (int)Request.MaxQuality;
                        break;
                    case EventRequest.EventsFilterEnum.G4kSystemOnly:
                    case EventRequest.EventsFilterEnum.SiteSystemOnly:
                        ReqEvResult = new FENROBEX.DAL.Request.SystemEventRequest();
                        break;
                    case EventRequest.EventsFilterEnum.JobsOnly:
                        ReqEvResult = new FENROBEX.DAL.Request.JobEventRequest();
                        // Only job requests set GetParams.
                        ReqEvResult.GetParams = true;
                        // The job name is copied only when it is non-empty, and the instance ID
                        // only when it is present.
                        if (!string.IsNullOrEmpty(Request.JobName)) {
                            ((FENROBEX.DAL.Request.JobEventRequest)ReqEvResult).JobName = Request.JobName;
                        }
                        if (Request.JobInstanceID != null) {
                            ((FENROBEX.DAL.Request.JobEventRequest)ReqEvResult).JobInstanceID = (int)Request.JobInstanceID;
                        }
                        break;
                    // An unknown filter throws here; through CompileResponse it is only logged.
                    default:
                        throw new NotSupportedException();
                }
                // Times travel as ticks, where one second is 10,000,000 ticks.
                ReqEvResult.StartTime = Request.StartTime.Ticks;
                ReqEvResult.EndTime = Request.EndTime.Ticks;
                if (Request.Codes != null) {
                    ReqEvResult.EventCodes.AddRange(Request.Codes);
                }
                ReqEvResult.FromSeverity = (Request.MinSeverity == null) ? (int?)null : (int)Request.MinSeverity;
                ReqEvResult.ToSeverity = (Request.MaxSeverity == null) ? (int?)null : (int)Request.MaxSeverity;
                ReqEvResult.MaxNumberOfEvents = Request.MaxNumberOfEvents;
                ReqEvResult.NumberOfEventsToSkip = Request.NumberOfEventsToSkip;
                ReqEvResult.MaxNumberOfEventsPerEventDef = Request.MaxNumberOfEventsPerEventDef;
                // The enum casts rely on matching underlying values; a sort setting left null
                // keeps the storage request's default.
                if (Request.PrimarySortField != null) {
                    ReqEvResult.PrimarySortField = (DALEventSortField)Request.PrimarySortField;
                }
                if (Request.PrimarySortDirection != null) {
                    ReqEvResult.PrimarySortDirection = (DALSortDirection)Request.PrimarySortDirection;
                }
                if (Request.SecondarySortField != null) {
                    ReqEvResult.SecondarySortField = (DALEventSortField)Request.SecondarySortField;
                }
                if (Request.SecondarySortDirection != null) {
                    ReqEvResult.SecondarySortDirection = (DALSortDirection)Request.SecondarySortDirection;
                }
            }
            return ReqEvResult;
        }
        private void ComposeEvents() {
            FENROBEX.DAL.Request.DALRequestPackage DALPackage = new FENROBEX.DAL.Request.DALRequestPackage();
            // EvReq is also passed to GetTHDImpulseEvents below, so both sources see the same
            // filter.
            FENROBEX.DAL.Request.EventRequest EvReq = EventRequestToDalRequest(_Request);                                              
            // Build nominal request
            NominalRequest NomReq = new NominalRequest();
            // The nominal request is built for the end of the range and added to the
            // package.
            NomReq.Time = _Request.EndTime.Ticks;
            NomReq.AllNominals = true;
            // Both requests travel in one package, so a single RequestData call answers them
            // together.
            DALPackage.AddRequest(EvReq);
            DALPackage.AddRequest(NomReq);
     
            
            // The stopwatch times only the storage round trip, not the merging.
            Stopwatch EventFetchStopWatch = new Stopwatch();
            {
                EventFetchStopWatch.Start();
                FENROBEX.Server.Common.Data.Package DataPackage = _DAL.RequestData(DALPackage);
                EventFetchStopWatch.Stop();
                // The value is stored as text with a unit, e.g. 12.5 becomes "12.5ms".
                _ComposingStatistics.Add("EventsFetchingDuration", EventFetchStopWatch.Elapsed.TotalMilliseconds + "ms");               
                // Impulse events are added before the storage events, so they come first in
                // Result.
                EventRecord ComposedEvents = _CompBase.GetTHDImpulseEvents(EvReq);
                foreach (EventBase ev in ComposedEvents) {
                    _Result.Add(ev);
                }
                
                for (int j = 0; j < DataPackage.Items.Count; j++) {
                    // The package may hold other item types; event records are copied and the
                    // nominal record is kept.
                    if (DataPackage.Items[j] is NominalRecord) {
                        // If the reply holds several nominal records, the last one wins.
                        _Nominals = DataPackage.Items[j] as NominalRecord;
                    }
                    // Event records are appended in package order, each in its own iteration
                    // order.
                    if (DataPackage.Items[j] is EventRecord) {
                        EventRecord Events = DataPackage.Items[j] as EventRecord;
                        foreach (EventBase ev in Events) {
                            _Result.Add(ev);
                        }
                    }
                }               
            }
        }
    }
}
