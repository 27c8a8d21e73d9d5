/*
 * Runs a server component on top of a data access layer and exposes its events, event templates,
 * XML requests and database maintenance, with a start/stop life cycle around a background service
 * manager. The constructor asks the derived class for the data access object, the scheduler
 * globals and the component type, then builds the logger, service manager and scheduler on top of
 * them. Start runs its database checks before the status reaches Running. GetEvent, GetEvents, the
 * template methods and Request refuse to run until then and otherwise pass the work straight to
 * the data access layer. Status changes made through the property run a derived hook and then
 * raise eStatusChanged. Dispose tears down the data access layer, service manager, scheduler and
 * event manager and clears their fields.
 */
namespace FENROBEX.SolsaVel
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using FENROBEX.DAL;
    using FENROBEX.DAL.Request;
    using FENROBEX.DBFramework;
    using FENROBEX.Logger;
    using FENROBEX.Server.Common;
    using FENROBEX.Server.Common.Data.Event;
    using FENROBEX.Server.Common.Data.EventTemplates;
    using FENROBEX.Server.Common.Data.FromStorage;
    using FENROBEX.Server.Common.NotificationMessages;
    using FENROBEX.Server.Common.SolsaVel;
    using FENROBEX.Server.Common.RequestResponse.Common;
    using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
    using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
    using FENROBEX.Server.Common.Threading;
    using FENROBEX.Common.DataComposers;
    using FENROBEX.Scheduler;
    using EventRequest = FENROBEX.Server.Common.RequestResponse.Common.EventRequest;

    /// <summary>
    /// Derived classes supply the data access object, the component type, request handling and
    /// statistics; the base owns the life cycle and forwards data work to the DAL.
    /// </summary>
    public abstract class SolsaVelBase : ISolsaVelBase, IDatabaseMaintenance, IDisposable
    {
        public delegate void NotifyNewNotificationMsg__delegate(NotifyMessage Message, bool IsSyncronized, bool InserAttachmentDataToDB);
        /// <summary>
        /// Raised only by RaiseNewNotificationMsg, which passes its three arguments to subscribers
        /// unchanged.
        /// </summary>
        public event NotifyNewNotificationMsg__delegate eNewNotificationMsg;

        protected EventManager _EventManager;

        public delegate void StatusChangedHandler(SolsaVelBase Sender, SolsaVelStatus NewStatus);
        /// <summary>
        /// Raised by NotifyStatusChanged after OnStatusChanged for every assignment through the
        /// Status property, including one that repeats the current value. Start's direct writes to
        /// _Status for its failure states do not raise it.
        /// </summary>
        public event StatusChangedHandler eStatusChanged;

        protected IDAL _DAL;
        protected BackgroundServiceManager _ServiceManager;
        protected JobsManager _JobsManager;
        protected SolsaVelLog _Logger;
        /// <summary>
        /// This is an instance field initializer, so it is set before the constructor body passes
        /// it to the service manager.
        /// </summary>
        private readonly TimeSpan SERVICE_MANAGER_PERIODIC_DELAY = TimeSpan.FromSeconds(20);
        private readonly string _PhysicalName;
        private readonly string _DataRootDirectory;
        /// <summary>
        /// Backing field. Writing it directly skips the change notification, which is what Start
        /// does when a database check fails.
        /// </summary>
        private SolsaVelStatus _Status;
        private Scheduler _Scheduler;
        /// <summary>
        /// One instance is reused by the public GetComponentDescriptor. ComponentType and Version
        /// are fixed here at construction, and the other fields are rewritten on each call.
        /// </summary>
        private SolsaVelDescriptor _CurrentDescriptor;

        #region CTOR and Dispose

        /// <summary>
        /// Arguments must not be null. Its PhysicalName names the logger, the service manager and
        /// the scheduler.
        /// </summary>
        public SolsaVelBase(SolsaVelArguments Arguments)
        {
            if (Arguments == null)
                throw new ArgumentNullException("Arguments");

            // Assigning through the property runs OnStatusChanged here, before any derived
            // constructor body. It also raises eStatusChanged, which has no handlers yet because
            // no outside code can hold a reference during construction.
            this.Status = SolsaVelStatus.Stopped;
            this._PhysicalName = Arguments.PhysicalName;
            this._DataRootDirectory = Arguments.DataRootDirectory;
            this._Logger = new SolsaVelLog(this._PhysicalName);
            this._CurrentDescriptor = new SolsaVelDescriptor();
            // SolsaVelType, GetDALObject and GetGlobalObjectsForScheduler are virtual calls
            // made from this constructor, so their overrides run before the derived constructor
            // body and must not rely on fields set there.
            this._CurrentDescriptor.ComponentType = this.SolsaVelType;
            this._CurrentDescriptor.Version = FENROBEXGlobal.Version;

            // The DAL is created before the scheduler because the scheduler receives it. Later
            // members dereference _DAL without a null check, so this call must return an object.
            this._DAL = this.GetDALObject(Arguments.DatabaseSourceType, Arguments.DatabaseConnectionString);

            // The service manager gets the 20-second period and CheckIfServiceShouldBeRunning as
            // its callback, so the derived override decides for each service. It is only created
            // here; Start is what starts it.
            this._ServiceManager = new BackgroundServiceManager(Arguments.PhysicalName + " - Service Manager", this.SERVICE_MANAGER_PERIODIC_DELAY,
                this.CheckIfServiceShouldBeRunning);

            // Entries are held through WeakReference, so handing them to the scheduler does not by
            // itself keep those objects alive. The base implementation returns an empty
            // dictionary.
            var globalObjectsForScheduler = this.GetGlobalObjectsForScheduler();
            this._Scheduler = new Scheduler(Arguments.PhysicalName, this._Logger, this._DAL, globalObjectsForScheduler);

        }

        protected virtual Dictionary<string, WeakReference> GetGlobalObjectsForScheduler()
        {
            //Derived classes should implement this method
            return new Dictionary<string, WeakReference>();
        }

        protected virtual Dictionary<string, WeakReference> GetGlobalObjectsForEventManager()
        {
            //Derived classes should implement this method
            return new Dictionary<string, WeakReference>();
        }

        /// <summary>
        /// Runs the virtual Dispose, so a derived override also runs on the finalizer thread.
        /// Dispose does not suppress finalization, so an object already disposed explicitly comes
        /// back here later. The base part's null checks then do nothing, because the fields were
        /// cleared.
        /// </summary>
        ~SolsaVelBase()
        {
            this.Dispose();
        }

        /// <summary>
        /// Tears down in this order: DAL, service manager, scheduler (through Shutdown), event
        /// manager. Each is skipped when null. All four fields are then cleared, so a repeated call
        /// does nothing in the base part.
        /// </summary>
        public virtual void Dispose()
        {
            if (this._DAL != null)
                this._DAL.Dispose();

            if (this._ServiceManager != null)
                this._ServiceManager.Dispose();

            if (this._Scheduler != null)
                this._Scheduler.Shutdown();

            if (this._EventManager!=null)
                this._EventManager.Dispose();

            this._DAL = null;
            this._ServiceManager = null;
            this._Scheduler = null;
            this._EventManager = null;
        }
        #endregion CTOR and Dispose

        #region Public properties

        public SolsaVelStatus Status
        {
            get
            {
                return this._Status;
            }
            // There is no equality check, so every assignment notifies, even when the value does
            // not change.
            private set
            {
                this._Status = value;
                this.NotifyStatusChanged(value);
            }
        }

        /// <summary>
        /// Holds whatever the DAL recorded last. Start reads it right after a failed connection
        /// check to tell a bad connection string from other failures.
        /// </summary>
        public DatabaseStatus LastDatabaseStatus
        {
            get
            {
                return this._DAL.LastDatabaseStatus;
            }
        }

        /// <summary>
        /// Only Running counts. Starting, Stopping and the database error states all read false.
        /// </summary>
        public bool IsRunning
        {
            get { return this.Status == SolsaVelStatus.Running; }
        }

        public string PhysicalName
        {
            get { return this._PhysicalName; }
        }

        /// <summary>
        /// The request and the response are both XML strings. The derived FENROBEXRequest override does
        /// the actual work.
        /// </summary>
        public virtual string Request(string Request)
        {
            // The guard comes before parsing, so a component that is not running rejects even
            // malformed XML with this message rather than with a parse error.
            if (!this.IsRunning)
                throw new Exception("Can't execute a reuqest when the component in not running");

            FENROBEXResponse response = null;

            // Fully qualified because the abstract method called next is also named
            // FENROBEXRequest.
            var fenrobexRequest = FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup.FENROBEXRequest.FromXml(Request);
            response = this.FENROBEXRequest(fenrobexRequest);

            var sresponse = response.ToXml();
            return sresponse;
        }

        public Version DatabaseVersion
        {
            get { return this._DAL.DatabaseVersion; }
        }

        public JobsManager Jobs
        {
            get { return this._JobsManager; }
        }

        public string DatabaseConnectionString 
        {
            get { return this._DAL.ConnectionString; }
        }

        public DataSourceType DataSourceType
        {
            get
            {
                return this._DAL.DataSourceType;
            }
        }

        public Scheduler Scheduler
        {
            get { return this._Scheduler; }
        }

        public EventManager EventManager
        {
            get { return this._EventManager; }
        }

        /// <summary>
        /// Compares only Major.Minor.Build of the database and the software; Revision is ignored.
        /// </summary>
        public bool IsUpgradeRequired
        {
            get
            {
                Version version = null;
                try
                {
                    // The version is read from the DAL. A null result is turned into an exception
                    // so the catch below logs it like a DAL failure and then rethrows it.
                    version = DatabaseVersion;

                    if (version == null)
                        throw new InvalidOperationException("Could not obtain database version");
                }
                catch
                {
                    this._Logger.Report(LogType.Error, "Couldn't get DB version", SolsaVelLog.TagList(LogTag.Database), "system");
                    throw;
                }

                var dbVersionForLater = new Version(version.Major, version.Minor, version.Build);
                var softwareVersionForLater = new Version(FENROBEXGlobal.Version.Major, FENROBEXGlobal.Version.Minor, FENROBEXGlobal.Version.Build);

                // A database newer than the software also returns false here. Start detects that
                // case separately through ValidateDatabaseVersion.
                if (dbVersionForLater < softwareVersionForLater)
                    return true;

                return false;
            }
        }
        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Returns the same shared instance on every call, so a caller holding an earlier result
        /// sees it change. The ISolsaVelBase version below builds a fresh descriptor each time
        /// instead.
        /// </summary>
        public SolsaVelDescriptor GetComponentDescriptor()
        {
            this._CurrentDescriptor.PhysicalName = this.PhysicalName;

            try
            {
                // VirtualName is abstract. Any exception from a derived getter is swallowed and
                // recorded as null.
                this._CurrentDescriptor.VirtualName = this.VirtualName;
            }
            catch
            {
                this._CurrentDescriptor.VirtualName = null;
            }

            try
            {
                this._CurrentDescriptor.Description = "TODO: Description not availavble now";
            }
            catch
            {
                this._CurrentDescriptor.Description = null;
            }

            // The component reports itself as a root: it has no parents, and its full path is just
            // the physical name.
            this._CurrentDescriptor.PhysicalParent = null;
            this._CurrentDescriptor.LogicalParent = null;
            this._CurrentDescriptor.FullPath = this.PhysicalName;
            this._CurrentDescriptor.Status = this.Status;
            // This reads the DAL and is not wrapped in a catch, so a DAL failure here reaches the
            // caller.
            this._CurrentDescriptor.DataSourceType = this.DataSourceType;

            return this._CurrentDescriptor;
        }

        /// <summary>
        /// The start sequence is: connection, then version, then integrity, then DB state
        /// initialisation, and only then services. Each failed check leaves the status at
        /// DatabaseGeneralError, DatabaseOfOlderVersion or DatabaseOfNewerVersion and returns without raising eStatusChanged.
        /// </summary>
        public void Start()
        {
            // Error states pass this guard, so Start can be retried after DatabaseGeneralError or
            // a version mismatch.
            if (this.Status == SolsaVelStatus.Running||this.Status==SolsaVelStatus.Starting)
            {
                this._Logger.Report(LogType.Debug, "Component is already starting\\running.", SolsaVelLog.TagList(LogTag.StartupAndShutdown), "system");
                return;
            }

            // Both branches end in DatabaseGeneralError; the bad connection string case differs
            // only in its trace message.
            if (!this._DAL.CheckDatabaseConnection())
            {
                var dbstatus=this._DAL.LastDatabaseStatus;
                if (dbstatus == DatabaseStatus.BadConnectionString)
                {
                    Trace.WriteLine("Can't start component, Cannot connect to database as of bad conenction string");
                    this._Status = SolsaVelStatus.DatabaseGeneralError;
                    return;
                }

                Trace.WriteLine("Can't start component, Cannot connect to database");
                this._Status = SolsaVelStatus.DatabaseGeneralError;
                return;
            }

            var versionStatus = this._DAL.ValidateDatabaseVersion();
            // The version is checked only after the connection succeeds. DatabaseVersionOK is the
            // only value that continues. Any value not listed reaches default and throws
            // NotSupportedException, leaving the status at its pre-start value.
            switch (versionStatus)
            {
                case DatabaseVersionStatus.DatabaseVerisonOlder:
                    this._Status = SolsaVelStatus.DatabaseOfOlderVersion;
                    Trace.WriteLine("Can't start, Database is of an older version (" + this._DAL.DatabaseVersion + ")");
                    return;
                case DatabaseVersionStatus.DatabaseVersionNewer:
                    this._Status = SolsaVelStatus.DatabaseOfNewerVersion;
                    Trace.WriteLine("Can't start, Database is of an newer version (" + this._DAL.DatabaseVersion + ")");
                    return;
                case DatabaseVersionStatus.CannotRetriveDatabaseVersion:
                case DatabaseVersionStatus.DatabaseVersionNotDefined:
                    this._Status = SolsaVelStatus.DatabaseGeneralError;
                    Trace.WriteLine("Can't start, Can't check database version");
                    return;
                default:
                    throw new NotSupportedException();
                case DatabaseVersionStatus.DatabaseVersionOK:
                    break;//ok
            }

            // Integrity is validated only after the version matches.
            if (!this._DAL.ValidateDataIntegrity())
            {
                this._Status = SolsaVelStatus.DatabaseGeneralError;
                Trace.WriteLine("Can't start, Database integrity problem.");
                return;
            }

            // This runs before the status leaves its pre-start value. An exception here propagates
            // out of Start with the status unchanged.
            this._DAL.InitializeDBState();

            this._Logger.Report(LogType.Debug, "Starting component " + this._PhysicalName, SolsaVelLog.TagList(LogTag.StartupAndShutdown), "system");
            // This is the first notified status of a successful start. OnStarting and a derived
            // OnStatusChanged both see Starting.
            this.Status = SolsaVelStatus.Starting;

            // The service manager starts before the OnStarting hook, and the individual services
            // start only after the status is Running, in StartServices.
            this._ServiceManager.Start();
            OnStarting();
            // Running is set before the services start, so calls guarded by IsRunning are accepted
            // while services are still coming up. StartSync exists to wait for them.
            this.Status = SolsaVelStatus.Running;
            this._Logger.Report(LogType.Info, "Component " + this._PhysicalName + " started successfully", SolsaVelLog.TagList(LogTag.StartupAndShutdown), "system");

            this.StartServices();
        }

        /// <summary>
        /// Returns false without waiting when Start ends in an error state or the status is still
        /// Starting. If the component is already Running, Start returns early and only the wait
        /// runs.
        /// </summary>
        public bool StartSync(TimeSpan Timeout)
        {
            this.Start();
            if (this.Status != SolsaVelStatus.Running)
            {
                return false;
            }

            return this.WaitForAllServicesRunning(Timeout);
        }

        /// <summary>
        /// Waits for the manager first and then for its services, giving each wait the full
        /// Timeout. The call can therefore take up to twice Timeout: a 10-second Timeout can mean
        /// 20 seconds before false.
        /// </summary>
        public bool WaitForAllServicesRunning(TimeSpan Timeout)
        {
            if (!this._ServiceManager.WaitForRunning(Timeout))
            {
                this._Logger.Report(LogType.Error, "Timeout expired while waiting for Service manager to run.", SolsaVelLog.TagList(LogTag.StartupAndShutdown), "system");
                return false;
            }

            if (!this._ServiceManager.AllServicesWaitForRunning(Timeout))
            {
                this._Logger.Report(LogType.Error, "Timeout expired while waiting for Services to run.", SolsaVelLog.TagList(LogTag.StartupAndShutdown), "system");
                return false;
            }

            return true;

        }

        public void Stop()
        {
            // Stop proceeds from error states and from Starting as well as from Running. It always
            // ends in Stopped.
            if (this.Status == SolsaVelStatus.Stopped || this.Status == SolsaVelStatus.Stopping)
            {
                this._Logger.Report(LogType.Debug, "Component is already stopping\\stopped.", SolsaVelLog.TagList(LogTag.StartupAndShutdown), "system");
                return;
            }

            this._Logger.Report(LogType.Debug, "Stopping component " + this._PhysicalName, SolsaVelLog.TagList(LogTag.StartupAndShutdown), "system");
            // Stopping is notified before anything is torn down, so a later Stop call during
            // teardown hits the guard and returns early.
            this.Status = SolsaVelStatus.Stopping;

            // This mirrors Start: the service manager is stopped before the derived OnStopping
            // hook runs.
            this._ServiceManager.Stop();
            OnStopping();
            this._Logger.Report(LogType.Info, "Component " + this._PhysicalName + " has stopped", SolsaVelLog.TagList(LogTag.StartupAndShutdown), "system");
            // After Stop the status is Stopped, which is the same value as before the first
            // Start, so Start can be called again.
            this.Status = SolsaVelStatus.Stopped;
        }

        /// <summary>
        /// Stop always finishes with status Stopped, so this normally returns true without
        /// waiting for the services.
        /// </summary>
        public bool StopSync(TimeSpan Timeout)
        {
            this.Stop();

            if (this.Status == SolsaVelStatus.Stopped)
                return true;

            return this.WaitForAllServicesStopped(Timeout);
        }

        /// <summary>
        /// Waits for the services before their manager, the reverse of WaitForAllServicesRunning,
        /// and gives each wait the full Timeout. After Dispose the manager field is null, both
        /// checks are skipped and the result is true.
        /// </summary>
        public bool WaitForAllServicesStopped(TimeSpan Timeout)
        {
            if (this._ServiceManager != null)
            {
                if (!_ServiceManager.AllServicesWaitForStopped(Timeout))
                {
                    this._Logger.Report(LogType.Warning, "Timeout expired while waiting for services to stop.", SolsaVelLog.TagList(LogTag.StartupAndShutdown), "system");
                    return false;
                }
            }

            if (this._ServiceManager != null)
            {
                if (!this._ServiceManager.WaitForStopped(Timeout))
                {
                    this._Logger.Report(LogType.Warning, "Timeout expired while waiting for service manager to stop.", SolsaVelLog.TagList(LogTag.StartupAndShutdown), "system");
                    return false;
                }
            }


            return true;
        }
        #endregion Public methods

        public override string ToString()
        {
            return this._PhysicalName;
        }

        #region Events

        /// <summary>
        /// Zero is accepted; only negative IDs are rejected. The DAL request carries this single
        /// ID, and the lookup must match exactly one event: no match and duplicate matches both
        /// throw.
        /// </summary>
        public EventBase GetEvent(int EventID)
        {
            if (!this.IsRunning)
                throw new Exception("Can't execute a reuqest when the component in not running");

            if (EventID < 0)
                throw new ArgumentOutOfRangeException("EventID must be non negative");

            EventBase evt = null;
            var eventRequest = new FENROBEX.DAL.Request.EventRequest();
            eventRequest.EventIDs.Add(EventID);

            var events = this._DAL.Events.GetEvents(eventRequest);
            if (events.Count == 0)
                throw new Exception("Event not found");
            if (events.Count > 1)
                throw new Exception("Error in retriving event (*more than one event)");

            evt = events.FirstEvent;

            return evt;
        }

        public List<EventBase> GetEvents(EventRequest Request)
        {
            if (!this.IsRunning)
                throw new Exception("Can't execute a reuqest when the component in not running");

            // The composer builds the DAL request first, and the fields set below are added on top
            // of what it produced.
            var dalRequest = EventComposer.EventRequestToDalRequest(Request);

            //if there is an event
            if (Request.EventID.HasValue)
            {
                // When an ID is given, the time, code, severity, paging and sort fields of Request
                // are not copied.
                dalRequest.EventIDs.Add(Request.EventID.Value);
            }
            else
            {
                //if there is no event id -> use other fields
                dalRequest.StartTime = Request.StartTime.Ticks;
                // Like StartTime above, the end time is passed as DateTime Ticks, a count of
                // 100-nanosecond intervals from DateTime.MinValue.
                dalRequest.EndTime = Request.EndTime.Ticks;
                dalRequest.EventCodes.AddRange(Request.Codes);
                dalRequest.FromSeverity = (int?)Request.MinSeverity;
                dalRequest.ToSeverity = (int?)Request.MaxSeverity;
                dalRequest.MaxNumberOfEvents = Request.MaxNumberOfEvents;
                dalRequest.MaxNumberOfEventsPerEventDef = Request.MaxNumberOfEventsPerEventDef;
                dalRequest.NumberOfEventsToSkip = Request.NumberOfEventsToSkip;
                // EndTime on the request side maps to the DAL's Time field. A value with no case
                // here leaves the DAL sort field as the composer set it.
                if (Request.PrimarySortField.HasValue)
                {
                    switch (Request.PrimarySortField.Value)
                    {
                        case EventRequest.EventSortField.EventType:
                            dalRequest.PrimarySortField = EventSortField.EventType;
                            break;
                        case EventRequest.EventSortField.EndTime:
                            dalRequest.PrimarySortField = EventSortField.Time;
                            break;
                        case EventRequest.EventSortField.Severity:
                            dalRequest.PrimarySortField = EventSortField.Severity;
                            break;
                    }
                }
                // Directions map one to one. As with the sort field, an unmatched value changes
                // nothing.
                if (Request.PrimarySortDirection.HasValue)
                {
                    switch (Request.PrimarySortDirection.Value)
                    {
                        case EventRequest.SortDirection.Ascending:
                            dalRequest.PrimarySortDirection = FENROBEX.DAL.Request.SortDirection.Ascending;
                            break;
                        case EventRequest.SortDirection.Descending:
                            dalRequest.PrimarySortDirection = FENROBEX.DAL.Request.SortDirection.Descending;
                            break;
                    }
                }

                // The secondary sort uses the same mapping as the primary, including EndTime
                // becoming Time.
                if (Request.SecondarySortField.HasValue)
                {
                    switch (Request.SecondarySortField.Value)
                    {
                        case EventRequest.EventSortField.EventType:
                            dalRequest.SecondarySortField = EventSortField.EventType;
                            break;
                        case EventRequest.EventSortField.EndTime:
                            dalRequest.SecondarySortField = EventSortField.Time;
                            break;
                        case EventRequest.EventSortField.Severity:
                            dalRequest.SecondarySortField = EventSortField.Severity;
                            break;
                    }
                }
                if (Request.SecondarySortDirection.HasValue)
                {
                    switch (Request.SecondarySortDirection.Value)
                    {
                        case EventRequest.SortDirection.Ascending:
                            dalRequest.SecondarySortDirection = FENROBEX.DAL.Request.SortDirection.Ascending;
                            break;
                        case EventRequest.SortDirection.Descending:
                            dalRequest.SecondarySortDirection = FENROBEX.DAL.Request.SortDirection.Descending;
                            break;
                    }
                }
            }


            // Checked after the request is built. When the DAL has no event store, the answer is
            // an empty list rather than an exception.
            if (this._DAL.Events == null)
            {
                return new List<EventBase>();
            }

            var events = this._DAL.Events.GetEvents(dalRequest);

            // ToList copies the results into a new list, independent of the collection the DAL
            // returned.
            return events.ToList();
        }

        /// <summary>
        /// LastEventID, LastPQEventID and LastSystemEventID do not check the running state
        /// themselves; the ISolsaVelBase wrappers below add that check.
        /// </summary>
        public int LastEventID
        {
            get
            {
                int id = -1;

                id = this._DAL.Events.GetLastEventID();

                return id;
            }
        }

        public int LastPQEventID
        {
            get
            {
                int id = -1;

                id = this._DAL.Events.GetLastPQEventID();

                return id;
            }
        }

        public int LastSystemEventID
        {
            get
            {
                int id = -1;

                id = this._DAL.Events.GetLastSystemEventID();

                return id;
            }
        }

        #endregion

        #region Events Templates

        /// <summary>
        /// Each template method requires Running and then passes straight to the DAL's template
        /// store. The int returned is whatever InsertTemplate gives back.
        /// </summary>
        public int InsertEventTemplate(EventTemplate Template)
        {
            if (!this.IsRunning)
                throw new Exception("Can't execute a reuqest when the component in not running");

            return this._DAL.EventsTemplates.InsertTemplate(Template);
        }

        public void UpdateEventTemplate(EventTemplate Template)
        {
            if (!this.IsRunning)
                throw new Exception("Can't execute a reuqest when the component in not running");

            this._DAL.EventsTemplates.UpdateTemplate(Template);
        }

        public void DeleteEventTemplate(int TemplateID)
        {
            if (!this.IsRunning)
                throw new Exception("Can't execute a reuqest when the component in not running");

            this._DAL.EventsTemplates.DeleteTemplate(TemplateID);
        }

        public EventTemplate GetEventTemplate(int TemplateID)
        {
            if (!this.IsRunning)
                throw new Exception("Can't execute a reuqest when the component in not running");

            return this._DAL.EventsTemplates.GetTemplate(TemplateID);
        }

        public Dictionary<int, string> GetAllEventsTemplates()
        {
            if (!this.IsRunning)
                throw new Exception("Can't execute a reuqest when the component in not running");

            return this._DAL.EventsTemplates.GetAllTemplates();
        }
        #endregion

        public string DataRootDirectory
        {
            get { return this._DataRootDirectory; }
        }

        /// <summary>
        /// There is no running check, so this can be called while stopped or in an error state.
        /// </summary>
        public void Refresh()
        {
            this.DAL.Refresh();
        }

        #region Protected methods

        /// <summary>
        /// Called with the status at Starting and the service manager already started, before the
        /// status becomes Running. An exception here propagates out of Start and leaves the status
        /// at Starting, which a later Start treats as already starting.
        /// </summary>
        protected virtual void OnStarting()
        {
            //blank - Derived class may use this
        }

        /// <summary>
        /// Called after the service manager is stopped and before the status becomes Stopped.
        /// </summary>
        protected virtual void OnStopping()
        {

        }
        #endregion Protected methods

        #region Protected properties
        protected IDAL DAL
        {
            get
            {
                return this._DAL;
            }
        }

        protected BackgroundServiceManager ServiceManager
        {
            get
            {
                return this._ServiceManager;
            }
        }

        public SolsaVelLog Logger
        {
            get
            {
                return this._Logger;
            }
        }
        #endregion Protected properties

        /// <summary>
        /// Subscribers run synchronously on the caller's thread. With none attached, the call does
        /// nothing.
        /// </summary>
        public void RaiseNewNotificationMsg(NotifyMessage Message, bool IsSyncronized, bool InserAttachmentDataToDB)
        {
            if (this.eNewNotificationMsg != null)
                this.eNewNotificationMsg(Message, IsSyncronized, InserAttachmentDataToDB);
        }

        #region Private methods

        /// <summary>
        /// This is the callback given to the service manager at construction. The base answers
        /// false for every service, and derived classes override it to choose which services should
        /// run.
        /// </summary>
        protected virtual bool CheckIfServiceShouldBeRunning(BackgroundServiceHandler Service)
        {
            return false;
        }

        /// <summary>
        /// The derived hook runs before outside subscribers, so they see any state it sets.
        /// </summary>
        private void NotifyStatusChanged(SolsaVelStatus NewStatus)
        {
            this.OnStatusChanged(NewStatus);
            if (this.eStatusChanged != null)
                this.eStatusChanged(this, NewStatus);
        }

        protected virtual void OnStatusChanged(SolsaVelStatus NewStatus)
        {
            //base implementation does nothing
        }

        /// <summary>
        /// Called last in Start, once the status is already Running.
        /// </summary>
        private void StartServices()
        {
            this._Logger.Report(LogType.Debug, "Starting component services", SolsaVelLog.TagList(LogTag.StartupAndShutdown), "system");
            this._ServiceManager.StartAllServices();
        }

        #endregion Private methods

        #region ISolsaVelBase implementation

        abstract public string VirtualName
        {
            get;
            set;
        }
        /// <summary>
        /// Reads the abstract SolsaVelType property.
        /// </summary>
        SolsaVelType ISolsaVelBase.GetObjectType()
        {
            return this.SolsaVelType;
        }
        SolsaVelStatus ISolsaVelBase.GetStatus()
        {
            return this.Status;
        }
        /// <summary>
        /// Answers in any status, even when stopped or after a database error, so it shows only
        /// that the object responds.
        /// </summary>
        string ISolsaVelBase.Ping()
        {
            return "Pong";
        }
        Version ISolsaVelBase.GetDatabaseVersion()
        {
            return this.DatabaseVersion;
        }

        /// <summary>
        /// Builds a new descriptor on each call, unlike the public GetComponentDescriptor. It adds
        /// DatabaseVersion but leaves DataSourceType, FullPath and the software Version at their
        /// defaults. Each read that reaches derived code or the DAL is wrapped, so a failure
        /// becomes null instead of an exception.
        /// </summary>
        SolsaVelDescriptor ISolsaVelBase.GetComponentDescriptor()
        {
            var descriptor = new SolsaVelDescriptor();
            descriptor.PhysicalName = this.PhysicalName;
            descriptor.ComponentType = this.SolsaVelType;
            descriptor.Status = this.Status;
            try
            {
                descriptor.Description = "TODO: Remove description from base";
            }
            catch
            {
                descriptor.Description = null;
            }
            try
            {
                descriptor.VirtualName = this.VirtualName;
            }
            catch
            {
                descriptor.VirtualName = null;
            }
            try
            {
                descriptor.DatabaseVersion = this.DatabaseVersion;
            }
            catch
            {
                descriptor.DatabaseVersion = null;
            }

            return descriptor;
        }

        string ISolsaVelBase.GetPhysicalName()
        {
            return this.PhysicalName;
        }

        string ISolsaVelBase.GetVirtualName()
        {
            return this.VirtualName;
        }

        /// <summary>
        /// The three last-ID wrappers require Running and throw InvalidOperationException, where
        /// the other guarded methods throw a plain Exception.
        /// </summary>
        int ISolsaVelBase.GetLastEventID()
        {
            if (this.Status != SolsaVelStatus.Running)
                throw new InvalidOperationException("Component is not running");

            return this.LastEventID;
        }

        int ISolsaVelBase.GetLastPQEventID()
        {
            if (this.Status != SolsaVelStatus.Running)
                throw new InvalidOperationException("Component is not running");

            return this.LastPQEventID;
        }

        int ISolsaVelBase.GetLastSystemEventID()
        {
            if (this.Status != SolsaVelStatus.Running)
                throw new InvalidOperationException("Component is not running");

            return this.LastSystemEventID;
        }
        #endregion

        /// <summary>
        /// Request calls this with the parsed XML request and serialises the returned response back
        /// to XML.
        /// </summary>
        public abstract FENROBEXResponse FENROBEXRequest(FENROBEXRequest Request);
        public abstract EventRecord GetTHDImpulseEvents(FENROBEX.DAL.Request.EventRequest Req);
        /// <summary>
        /// Read from the constructor and from both descriptor builders.
        /// </summary>
        public abstract SolsaVelType SolsaVelType { get; }

        #region IDatabaseMaintenance implementation
        /// <summary>
        /// The maintenance calls pass straight to the DAL with no running check, so they work while
        /// the component is stopped or in an error state.
        /// </summary>
        public void RebuildAllIndexes()
        {
            this.DAL.RebuildAllIndexes();
        }

        public bool CheckDatabaseConnection()
        {
            return this.DAL.CheckDatabaseConnection();
        }

        public void TruncateDatabaseLog()
        {
            this.DAL.TruncateDatabaseLog();
        }

        public void ShrinkDatabaseLog()
        {
            this.DAL.ShrinkDatabaseLog();
        }

        public void ReindexTablesIfNeeded()
        {
            this.DAL.ReindexTablesIfNeeded();
        }

        public void ShrinkDatabase()
        {
            this.DAL.ShrinkDatabase();
        }
        #endregion IDatabaseMaintenance implementation

        #region Abstract methods

        //Creates an instance of DAL object (suitable to underlying data provider)
        protected abstract IDAL GetDALObject(DataSourceType SourceType, string ConnectionString);

        //Returns database statistics
        public abstract DatabaseDataStatisticBase GetDatabaseDataStatistics();

        public abstract void ShrinkLogger();

        public abstract void DeleteNullRows();

        /// <summary>
        /// Uses the _DAL field directly; the DAL property returns the same object.
        /// </summary>
        public void SetRecoveryMode(FENROBEX.DBFramework.SqlDataAgent.RecoveryModel Mode)
        {
            _DAL.SetRecoveryMode(Mode);
        }
        #endregion
    }
}
