/*
 * Polls the site's components on a periodic background Refresh operation and records each new
 * event as a pending event through the DAL. DoRefresh walks the component names held by the parent
 * site and asks each reachable proxy for its last event ID. When that ID is ahead of the stored
 * LastEventID, it fetches only the next event, queues it, and saves the advanced ID both in the
 * component data and through the DAL. Run lets callers trigger Refresh directly, and GetHandlers
 * binds the operation number to DoRefresh for the base handler. A separate name-keyed dictionary
 * holds the components registered through the Add, Remove and IsComponentBeingTracked methods.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Threading;
using FENROBEX.Site.DAL;
using System.Globalization;

namespace FENROBEX.Site
{
    /// <summary>
    /// All the events that exist in the relevant site, including all the components whose
    /// existence was registered in this site.
    /// </summary>
    public class EventTracker : BackgroundServiceHandler
    {
        /// <summary>
        /// Operation numbers for the background handler; the int value of each member is the key
        /// used in GetHandlers and SetPeriodicOperation.
        /// </summary>
        public enum EventTrackerOperation
        {
            /// <summary>
            /// Checks the components for new events
            /// </summary>
            Refresh
        }

        /// <summary>
        /// Response time for when the Event Tracker should check pending events in the components 
        /// </summary>
        private readonly TimeSpan PERIODIC_TIME_CHECK_NEW_EVENTS = TimeSpan.FromSeconds(5);
        /// <summary>
        /// The site that owns the Event Tracker
        /// </summary>
        private FENROBEX.Server.Common.WeakReference<FENROBEXSite> _Parent;

        /// <summary>
        /// The logger of the Event tracker
        /// </summary>
        private readonly SolsaVelLog _Logger;

        /// <summary>
        /// The DAL
        /// </summary>
        private ISiteDAL _DAL;

        /// <summary>
        /// The components being tracked, by name
        /// </summary>
        private Dictionary<string, TrackedComponent> _TrackedComponents;

        /// <summary>
        /// The service name is built from the site's physical name, and the base handler gets a
        /// one-second interval. Refresh is scheduled every five seconds, and DoRefresh reuses the
        /// same span as the minimum gap between checks of one component.
        /// </summary>
        public EventTracker(FENROBEXSite Site, SolsaVelLog Logger, DAL.ISiteDAL DAL)
            : base(Site.PhysicalName + " - Event Tracker", TimeSpan.FromSeconds(1))
        {
            _Logger =  Logger;
            _DAL = DAL;
            _TrackedComponents = new Dictionary<string, TrackedComponent>();
            // The site is stored in the weak-reference field, and DoRefresh reads it back through
            // Target on every pass.
            _Parent = Site;

            SetPeriodicOperation((int)EventTrackerOperation.Refresh, PERIODIC_TIME_CHECK_NEW_EVENTS, false);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the name is already tracked, so check
        /// IsComponentBeingTracked first when the name may already be present.
        /// </summary>
        public void AddComponentToTrack(string name)
        {
            _TrackedComponents.Add(name, new TrackedComponent(name));
        }

        /// <summary>
        /// Removing a name that is not tracked does nothing.
        /// </summary>
        public void RemoveTrackedComponent(string name)
        {
            _TrackedComponents.Remove(name);
        }

        public bool IsComponentBeingTracked(string name)
        {
            return _TrackedComponents.ContainsKey(name);
        }

        public void Run(EventTrackerOperation Op)
        {
            // An undefined value, such as a cast from an unlisted integer, is rejected before the
            // try block, so that ArgumentOutOfRangeException reaches the caller; failures inside
            // the handler run are logged as errors instead.
            if (Enum.IsDefined(Op.GetType(), Op) == false)
                throw new ArgumentOutOfRangeException("Op doesn't exists in the Enum");

            try
            {
                Run((int)Op);
            }
            catch (Exception ex)
            {
                string Msg = "Could not run operation: " + Op.ToString();
                _Logger.Report(LogType.Error, Msg , SolsaVelLog.TagList(LogTag.Error), ex, "system");
            }
        }

        protected override BackgroundServiceHandler.HandlersCollection GetHandlers()
        {
          // Refresh is the only entry, so no other operation number has a handler here.
          HandlersCollection handlers = new HandlersCollection(1);

          handlers.Add((int) EventTrackerOperation.Refresh, new BackgroundMethodHandler(DoRefresh));

          return handlers;
        }

        /// <summary>
        /// Checks the last events of all the components in the site
        /// </summary>
        private void DoRefresh()
        {
            // The names come from the parent site's component registry, not from
            // _TrackedComponents.
            List<string> ComponentsNames = _Parent.Target._Components.GetComponentsNames();

            if (ComponentsNames.Count == 0)
                return;

            foreach (string name in ComponentsNames)
            {
                FENROBEX.Server.Common.SolsaVel.ISolsaVelBase ComponentProxy;

                // Components whose proxy cannot be found, or is null, are skipped on this pass.
                if (_Parent.Target._Components.TryGetComponentProxy(name, out ComponentProxy)
                      && ComponentProxy != null)
                {
                    Server.Common.FENROBEXSiteComponentData ComponentData = _Parent.Target._Components.GetComponentData(name);

                    int LastEventID = ComponentData.LastEventID;

                    DateTime LastEventIDCheck = ComponentData.LastEventIDCheck;
                    // Each component is checked at most once per five seconds: a check stamped 3 s
                    // ago is skipped and one stamped 6 s ago proceeds. The stamp is renewed only
                    // when a newer event is found.
                    TimeSpan Elasped = DateTime.UtcNow - LastEventIDCheck;
                    if (Elasped > PERIODIC_TIME_CHECK_NEW_EVENTS)
                    {
                        // -1 means no new ID has been chosen yet; the outer catch saves an ID only
                        // when this has changed.
                        int freshLastEventID = -1;
                        try
                        {
                            int EventID;
                            try
                            {
                                EventID = ComponentProxy.GetLastEventID();
                            }
                            catch
                            {
                                // A proxy that throws on GetLastEventID is skipped until the next
                                // pass, and a negative ID is treated the same way.
                                continue;
                            }

                            if (EventID < 0)
                                continue;

                            if (LastEventID < EventID)
                            {
                                // Only one event is taken per pass: with stored ID 7 and component
                                // ID 10, event 8 is fetched and 8 becomes the stored ID, while 9
                                // and 10 wait for later passes.
                                freshLastEventID = LastEventID + 1;

                                ComponentData.LastEventIDCheck = DateTime.UtcNow;

                                EventBase TheEvent;
                                try
                                {
                                    TheEvent = ComponentProxy.GetEvent(freshLastEventID);
                                }
                                catch
                                {
                                    // A failed fetch still advances the stored ID below, so that
                                    // event is not requested again.
                                    TheEvent = null;
                                }
                                if (TheEvent != null)
                                {
                                    _DAL.EventTriggeredJobs.InsertPendingEvent(ComponentData.PhysicalName, TheEvent.ID, TheEvent.Code);
                                }

                                ComponentData.LastEventID = freshLastEventID;
                                ComponentData.LastEventIDUpdate = DateTime.UtcNow;

                                Dictionary<string, string> Changes = new Dictionary<string, string>();

                                Changes.Add("LastEventID", freshLastEventID.ToString());
                                // The invariant culture keeps the stored date text the same
                                // whatever the thread's culture.
                                Changes.Add("LastEventIDUpdate", ComponentData.LastEventIDUpdate.ToString(CultureInfo.InvariantCulture));
                                try
                                {
                                    // A DAL failure here is only logged as a warning; the
                                    // in-memory ComponentData has already been advanced.
                                    _DAL.Components.InsertComponentsParameters(ComponentData.PhysicalName, Changes);
                                }
                                catch (Exception dalEx)
                                {
                                    string Msg = "Cannot update LastEventID";
                                    _Logger.Report(LogType.Warning, Msg, SolsaVelLog.TagList(LogTag.Database), dalEx, "system");
                                }

                                // Requests another Refresh through Run, which logs failures rather
                                // than throwing them.
                                Run(EventTrackerOperation.Refresh);
                            }
                        }
                        catch
                        {
                            // Reached when a step after choosing the new ID throws, such as
                            // InsertPendingEvent. The chosen ID is then written through the DAL,
                            // keyed by the loop's component name and stamped with the current UTC
                            // time.
                            if (freshLastEventID != -1)
                            {
                                try
                                {
                                    Dictionary<string, string> Changes = new Dictionary<string, string>();
                                    Changes.Add("LastEventID", freshLastEventID.ToString());
                                    Changes.Add("LastEventIDUpdate", DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
                                    _DAL.Components.InsertComponentsParameters(name, Changes);
                                }
                                catch (Exception dalEx)
                                {
                                    string Msg = "Cannot update LastEventID";
                                    _Logger.Report(LogType.Warning, Msg, SolsaVelLog.TagList(LogTag.Database), dalEx, "system");
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void OnStatusChanged(BackgroundServiceHandler.BackgroundServiceStatus NewStatus, BackgroundServiceHandler.BackgroundServiceStatus OldStatus)
        {
            base.OnStatusChanged(NewStatus, OldStatus);
        }

        protected override void OnException(int Op, Exception ex)
        {
            // Failures the base handler reports for any operation are logged as warnings, with the
            // operation's name resolved from the enum.
            string OpName = GetOpName(Op, typeof(EventTrackerOperation));
            string Msg = "Event Tracker could not execute operation " + OpName;
            _Logger.Report(LogType.Warning, Msg, SolsaVelLog.TagList(LogTag.Database), ex, "system");
        }

        /// <summary>
        /// Per-name record created by AddComponentToTrack; a new entry starts with LastEvent -1,
        /// LastChecked at DateTime.MinValue and the last check marked unsuccessful.
        /// </summary>
        private class TrackedComponent
        {
            public string Name;
            public int LastEvent;
            public DateTime LastChecked;
            public bool IsLastCheckSuccessful;

            public TrackedComponent(string name)
            {
                Name = name;
                LastEvent = -1;
                LastChecked = DateTime.MinValue;
                LastChecked = DateTime.MinValue;
                IsLastCheckSuccessful = false;
            }
        }
    }
}
