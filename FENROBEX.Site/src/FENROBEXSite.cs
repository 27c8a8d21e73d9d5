/*
 * Hosts a site-level SolsaVel component that builds its event tracker, request manager, components
 * manager, event manager and jobs manager at construction, and keeps its settings (virtual name,
 * map, service start states) in the DAL configuration store. Most public calls first check that
 * the component is running, then pass the work to one of these managers, to the request handlers
 * or to the report proxy. Incoming FENROBEX requests are turned into WCF faults on failure.
 * Background services are allowed to run only while the database answers and their stored
 * initialization status is a start state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using FENROBEX.DAL;
using FENROBEX.DAL.Database;
using FENROBEX.DAL.Request;
using FENROBEX.DBFramework;
using FENROBEX.SolsaVel;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common.RequestResponse.Site;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.FromStorage;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Reports;
using FENROBEX.Server.Common.Site;
using FENROBEX.Server.Common.Threading;
using FENROBEX.Site.Common.Configuration;
using FENROBEX.Site.DataComposers;
using FENROBEX.Site.DAL;
using FENROBEX.Site.DAL.Database;
using FENROBEX.Site.DAL.Database.Sql;
using FENROBEX.Site.Requests;

namespace FENROBEX.Site
{
    public class FENROBEXSite : SolsaVelBase, IPQSSite
    {
        #region Members

        /// <summary>
        /// Local component collection passed in at construction, held through the project's
        /// WeakReference type rather than as a direct reference.
        /// </summary>
        internal FENROBEX.Server.Common.WeakReference<SolsaVelCollection> _LocalComponents;
        /// <summary>
        /// Owns the site's local components; loaded from the database in OnStarting and raises the
        /// change event that this class forwards.
        /// </summary>
        internal ComponentsManager _Components;
        /// <summary>
        /// Receives every request accepted by FENROBEXRequest.
        /// </summary>
        internal SiteRequestManager _RequestManager;
        internal EventTracker _EventTracker;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Order matters here: DAL must already be usable, because the tracker, components manager,
        /// event manager and jobs manager all receive it. Both the tracker and the event manager
        /// are registered with the service manager, so CheckIfServiceShouldBeRunning is asked about
        /// each of them.
        /// </summary>
        public FENROBEXSite(SolsaVelArguments Arguments, SolsaVelCollection LocalComponents)
            : base(Arguments)
        {
            _EventTracker = new EventTracker(this, base.Logger, DAL);
            base.ServiceManager.AddService(new BackgroundServiceData(_EventTracker));

            _RequestManager = new SiteRequestManager(this, base.Logger);

            _Components = new ComponentsManager(DAL, base.PhysicalName, Arguments.Version, base.Logger, LocalComponents);
            _Components.eLocalComponentsChanged += new ComponentsManager.NotifyLocalComponentsChanged__delegate(Components_eLocalComponentsChanged);
            // Not given to the components manager by this field; that manager receives the
            // collection directly on the line above.
            _LocalComponents = (FENROBEX.Server.Common.WeakReference<SolsaVelCollection>)LocalComponents;

            // Calls the override below, so the event manager's global objects include this site
            // under the key "Site".
            Dictionary<string, WeakReference> GlobalObjects = GetGlobalObjectsForEventManager();
            _EventManager = new SiteEventManager(this, _Logger, DAL, Arguments.DataRootDirectory, GlobalObjects);
            _ServiceManager.AddService(new BackgroundServiceData(_EventManager));

            // Built after the event manager, which it receives through base.EventManager.
            _JobsManager = new JobsManager(base.PhysicalName, base.Logger, base.Scheduler, base.EventManager, DAL, base.DataRootDirectory);
        }

        #endregion Constructor

        #region Overrides

        protected override void OnStarting()
        {
            // Base start-up runs first; the scheduler is then started and the components are
            // loaded from the database last.
            base.OnStarting();
            base.Scheduler.Start();
            _Components.LoadComponentsFromDB();
        }

        protected override Dictionary<string, WeakReference> GetGlobalObjectsForEventManager()
        {
            Dictionary<string, WeakReference> GlobalObjects = base.GetGlobalObjectsForEventManager();
            // Held as a WeakReference, so the event manager's globals do not keep the site alive
            // by themselves.
            GlobalObjects.Add("Site", new WeakReference(this));
            return GlobalObjects;
        }

        protected override Dictionary<string, WeakReference> GetGlobalObjectsForScheduler()
        {
            Dictionary<string, WeakReference> GlobalObjects = base.GetGlobalObjectsForScheduler();
            GlobalObjects.Add("Site", new WeakReference(this));
            return GlobalObjects;
        }

        #endregion Overrides

        #region Properties

        /// <summary>
        /// Hides the base DAL with its site-specific interface; yields null rather than throwing if
        /// the base DAL does not implement ISiteDAL.
        /// </summary>
        public new ISiteDAL DAL
        {
            get { return base.DAL as ISiteDAL; }
        }

        /// <summary>
        /// Same pattern as DAL: null if base.Jobs is not a JobsManager.
        /// </summary>
        public new JobsManager Jobs
        {
            get { return base.Jobs as JobsManager; }
        }

        /// <summary>
        /// Reading needs no running check, but writing goes through SetConfiguration and so throws
        /// InvalidOperationException when the component is not running.
        /// </summary>
        public override string VirtualName
        {
            get
            {
                return GetConfiguration<string>(ConfigParams.SITE_VIRTUAL_NAME);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("VirtualName");

                SetConfiguration<string>(ConfigParams.SITE_VIRTUAL_NAME, value);
            }
        }

        /// <summary>
        /// Stored in configuration as a Base64 string; for example the bytes {1, 2, 3} are saved as
        /// "AQID" and read back as the same three bytes.
        /// </summary>
        public byte[] Map
        {
            get
            {
                if (!base.IsRunning)
                    throw new InvalidOperationException("Component is not running");

                string MapString = GetConfiguration<string>(ConfigParams.SITE_MAP);
                // An unset or empty stored value reads back as null, matching the setter, which
                // stores null when given null.
                if (string.IsNullOrEmpty(MapString))
                    return null;

                return Convert.FromBase64String(MapString);
            }
            set
            {
                if (!base.IsRunning)
                    throw new InvalidOperationException("Component is not running");

                string MapString;
                if (value == null)
                    MapString = null;
                else
                    MapString = Convert.ToBase64String(value);

                SetConfiguration<string>(ConfigParams.SITE_MAP, MapString);
            }
        }

        public override SolsaVelType SolsaVelType
        {
            get { return SolsaVelType.Site; }
        }

        #endregion Properties

        #region Configuration

        [DebuggerStepThrough]
        public T GetConfiguration<T>(ConfigParams Param)
        {
            // No running check, so configuration can be read in any status.
            return DAL.Configuration.GetConfiguration<T>(Param);
        }

        [DebuggerStepThrough]
        public bool SetConfiguration<T>(ConfigParams Param, T Value)
        {
            // Returns whatever the DAL reports for the write; writes are refused outright when the
            // component is not running.
            if (!base.IsRunning)
                throw new InvalidOperationException("Component is not running");

            return DAL.Configuration.SetConfiguration<T>(Param, Value);
        }

        #endregion Configuration

        public override void ShrinkLogger()
        {
            //not relevant for fenrobex
        }

        public override void DeleteNullRows()
        {
            //not relevant for fenrobex
        }

        #region ISolsaVelBase Members

        /// <summary>
        /// Explicit interface member: callers reach it only through an ISolsaVelBase reference, and
        /// it reports the base status unchanged.
        /// </summary>
        SolsaVelStatus ISolsaVelBase.GetStatus()
        {
            return base.Status;
        }

        #endregion ISolsaVelBase Members

        #region Events

        #region LocalComponentsChanged event

        public delegate void NotifyLocalComponentsChanged__delegate();

        public event NotifyLocalComponentsChanged__delegate eLocalComponentsChanged;

        private void NotifyLocalComponentsChanged()
        {
            // The handler list is copied into a local first so that an unsubscribe between the
            // null check and the call cannot leave d null.
            NotifyLocalComponentsChanged__delegate d = eLocalComponentsChanged;
            if (d != null)
                d();
        }

        // Event handlers

        private void Components_eLocalComponentsChanged()
        {
            // Subscribed in the constructor, so every change reported by the components manager is
            // passed on to this site's own subscribers.
            NotifyLocalComponentsChanged();
        }

        #endregion LocalComponentsChanged event

        #endregion Events

        #region Public Methods

        #region Local Components

        public List<ISolsaVelBase> GetComponents()
        {
            if (!base.IsRunning)
                throw new InvalidOperationException("Component is not running");

            List<ISolsaVelBase> Components = new List<ISolsaVelBase>();
            // Names are taken first and proxies looked up one by one; a name whose proxy cannot be
            // obtained, for example one removed in between, is skipped without error.
            List<string> _ComponentsNames = _Components.GetComponentsNames();
            ISolsaVelBase _Component;
            foreach (string name in _ComponentsNames)
                if (_Components.TryGetComponentProxy(name, out _Component))
                    Components.Add(_Component);

            return Components;
        }

        public void RemoveComponent(string PhysicalName)
        {
            if (!base.IsRunning)
                throw new InvalidOperationException("Component is not running");

            _Components.RemoveComponent(PhysicalName);
        }

        public string GetComponentLogicalParent(string PhysicalName)
        {
            if (!base.IsRunning)
                throw new InvalidOperationException("Component is not running");

            // Unknown physical names give null rather than throwing.
            FENROBEXSiteComponentData ComponentData = _Components.GetComponentData(PhysicalName);
            if (ComponentData == null)
                return null;

            return ComponentData.LogicalParent;
        }

        #endregion Local Components

        #region Requests

        public override FENROBEXResponse FENROBEXRequest(FENROBEXRequest Request)
        {
            // Checks for Running exactly, and before the null check, so a stopped site reports a
            // status fault even for an empty request.
            if (base.Status != SolsaVelStatus.Running)
            {
                FENROBEXFault NotRunningFault = new FENROBEXFault("Can't execute a reuqest when the component is not running", FENROBEXFaultCode.StatusException);
                throw new FaultException<FENROBEXFault>(NotRunningFault);
            }

            if (Request == null)
            {
                FENROBEXFault EmptyRequestFault = new FENROBEXFault("Empty request", FENROBEXFaultCode.EmptyRequest);
                throw new FaultException<FENROBEXFault>(EmptyRequestFault);
            }

            try
            {
                // The catch blocks below mean a caller only ever receives
                // FaultException<FENROBEXFault>: any exception escaping the handler, including a
                // FaultException, is rewrapped with GeneralError and its message.
                return _RequestManager.HandleRequest(Request);
            }
            catch (DbDAL.DatabaseConnectionException ex)
            {
                // Database connection failures get their own fault code, with the exception
                // message carried in ConnectionError details.
                FENROBEXFault DatabaseFault = new FENROBEXFault("Error while request", FENROBEXFaultCode.DatabaseError);
                DatabaseFault.Details = new FENROBEXFaultDatabaseDetails(FENROBEXFaultDatabaseCode.ConnectionError, ex.Message);
                throw new FaultException<FENROBEXFault>(DatabaseFault);
            }
            catch (Exception ex)
            {
                FENROBEXFault GeneralFault = new FENROBEXFault(ex.Message, FENROBEXFaultCode.GeneralError);
                throw new FaultException<FENROBEXFault>(GeneralFault);
            }
        }

        public override EventRecord GetTHDImpulseEvents(FENROBEX.DAL.Request.EventRequest Req)
        {
            // Always returns a new, empty EventRecord without reading Req.
            EventRecord Record = new EventRecord();
            return Record;
        }

        #endregion Requests

        #region Operations & Parameters

        /// <summary>
        /// Parameters
        /// </summary>
        public object GetParameter(SiteParameter Parameter)
        {
            if (!base.IsRunning)
                throw new InvalidOperationException("Component is not running");

            // Wraps the single parameter in a one-item list and reuses GetParameters; if the
            // handler's result lacks this key, the dictionary lookup below throws
            // KeyNotFoundException.
            List<SiteParameter> Params = new List<SiteParameter>(1);
            Params.Add(Parameter);

            Dictionary<SiteParameter, object> Res = GetParameters(Params);
            return Res[Parameter];
        }

        public Dictionary<SiteParameter, object> GetParameters(List<SiteParameter> Parameters)
        {
            if (!base.IsRunning)
                throw new InvalidOperationException("Component is not running");

            // Built with Guid.Empty and handled in-process by ParametersRequestHandler rather than
            // by the request manager; a null list makes ForEach throw NullReferenceException.
            SiteGetParametersRequest Request = new SiteGetParametersRequest(Guid.Empty);
            Parameters.ForEach(param => Request.Parameters.Add(param));

            SiteGetParametersResponse Response = ParametersRequestHandler.GetParameters(Request, this);
            return Response.Parameters;
        }

        public object SetParameter(SiteParameter Parameter, object Value)
        {
            if (!base.IsRunning)
                throw new InvalidOperationException("Component is not running");

            // Same one-item wrapping as GetParameter, so the returned object is the handler's
            // result for this single key.
            Dictionary<SiteParameter, object> Params = new Dictionary<SiteParameter, object>(1);
            Params.Add(Parameter, Value);

            Dictionary<SiteParameter, object> Res = SetParameters(Params);
            return Res[Parameter];
        }

        public Dictionary<SiteParameter, object> SetParameters(Dictionary<SiteParameter, object> Parameters)
        {
            if (!base.IsRunning)
                throw new InvalidOperationException("Component is not running");

            SiteSetParametersRequest Request = new SiteSetParametersRequest(Guid.Empty);
            foreach (KeyValuePair<SiteParameter, object> param in Parameters)
                Request.Parameters.Add(param.Key, param.Value);

            SiteSetParametersResponse Response = ParametersRequestHandler.SetParameters(Request, this);
            return Response.Parameters;
        }

        /// <summary>
        /// Operations
        /// </summary>
        public object RequestOperation(OperationRequestType OperationType, Dictionary<string, object> Parameters)
        {
            if (!base.IsRunning)
                throw new InvalidOperationException("Component is not running");

            // Exactly one operation is added, so the result read at index 0 below is that
            // operation's response.
            SiteOperationRequest Request = new SiteOperationRequest(Guid.Empty);
            Request.Operations.Add(new OperationRequest<OperationRequestType>.Operation(OperationType, Parameters));

            SiteOperationResponse OperationResponse = OperationRequestHandler.DoOperation(Request, this);
            return OperationResponse.OperationsResults[0].Response;
        }

        #endregion Operations & Parameters

        #region DB Statistics

        public override DatabaseDataStatisticBase GetDatabaseDataStatistics()
        {
            // Every table adds to the four totals; the switch then puts it either in the event
            // group or in the other-tables group. For example a table "Ev_Events" with
            // UsedDataSize 10 adds 10 to both TotalUsedSize and EventSizeInMB.
            List<TableDataInfo> TablesInfo = DAL.GetTableInfo();
            DatabaseDataStatisticsSite DBStatistics = new DatabaseDataStatisticsSite();
            foreach (TableDataInfo TableInfo in TablesInfo)
            {
                DBStatistics.TotalReservedSize += TableInfo.ReservedSize;
                DBStatistics.TotalUsedSize += TableInfo.UsedDataSize;
                DBStatistics.TotalUnusedSize += TableInfo.UnusedSize;
                DBStatistics.TotalIndexSize += TableInfo.IndexSize;
                switch (TableInfo.Name)
                {
                    case "Ev_Events":
                    case "Ev_EventsDefinitions":
                    case "Ev_EventParamValues":
                    case "EvTrig_TriggeredJobs":
                    case "EvTrig_Triggers":
                    case "EvTrig_JobDetails":
                    case "EvTrig_JobParameters":
                    case "EvTrig_PendingEvents":
                    case "Ev_ComponentIDs":
                    case "Ev_PQEvents":
                    case "Ev_SystemEvents":
                    case "Ev_JobsEvents":
                    case "EvTemplate_Events":
                    case "EvTemplate_Header":
                    case "EvTemplate_Parameters":
                        DBStatistics.EventSizeInMB += TableInfo.UsedDataSize;
                        DBStatistics.EventIndexSizeInMB += TableInfo.IndexSize;
                        DBStatistics.EventUnusedInMB += TableInfo.UnusedSize;
                        DBStatistics.EventReservedInMB += TableInfo.ReservedSize;
                        break;
                    // The listed names and the default branch add to the same other-tables fields,
                    // so any name outside the event list ends up there.
                    case "Scd_FiredTriggers":
                    case "Scd_Triggers_Simple":
                    case "Conf_DatabaseInfo":
                    case "Scd_JobDetails":
                    case "Ev_EventParams":
                    case "Scd_JobParameters":
                    case "Comp_ComponentParams":
                    case "Scd_Triggers":
                    case "Scd_Triggers_Blob":
                    case "Scd_Triggers_Cron":
                    case "Scd_JobListeners":
                    case "Scd_PausedTriggerGroups":
                    case "Scd_TriggerListeners":
                    case "Scd_Calendars":
                    case "Conf_Configurations":
                    case "Comp_Components":
                        DBStatistics.OtherTablesSizeInMB += TableInfo.UsedDataSize;
                        DBStatistics.OtherTablesIndexSizeInMB += TableInfo.IndexSize;
                        DBStatistics.OtherTablesUnusedInMB += TableInfo.UnusedSize;
                        DBStatistics.OtherTablesReservedInMB += TableInfo.ReservedSize;
                        break;
                    default:
                        DBStatistics.OtherTablesSizeInMB += TableInfo.UsedDataSize;
                        DBStatistics.OtherTablesIndexSizeInMB += TableInfo.IndexSize;
                        DBStatistics.OtherTablesUnusedInMB += TableInfo.UnusedSize;
                        DBStatistics.OtherTablesReservedInMB += TableInfo.ReservedSize;
                        break;
                }
            }

            return DBStatistics;
        }

        #endregion DB Statistics

        #region Jobs

        public OutputFileData GetOutputFile(int EventID)
        {
            // Needs DAL to be a DbSiteDAL; any other type makes this cast throw
            // InvalidCastException.
            string outputFilePath = ((DbSiteDAL)DAL).GetOutputFullName(EventID);
            return Jobs.GetJobOutputFile(outputFilePath);
        }

        /// <summary>
        /// Reads a slice of the output file, DataLength bytes starting at Offset, through the jobs
        /// manager.
        /// </summary>
        public OutputFileData GetOutputFile(int EventID, long Offset, int DataLength)
        {
            string outputFilePath = ((DbSiteDAL)DAL).GetOutputFullName(EventID);
            return Jobs.GetJobOutputFile(outputFilePath, Offset, DataLength);
        }

        public string GetOutputFullName(int EventID)
        {
            return ((DbSiteDAL)DAL).GetOutputFullName(EventID);
        }

        public OutputFileData GetOutputFileSize(int EventID)
        {
            string outputFilePath = ((DbSiteDAL)DAL).GetOutputFullName(EventID);
            // FileInfo is read from disk here, so a missing file makes Length throw
            // FileNotFoundException.
            System.IO.FileInfo fi = new System.IO.FileInfo(outputFilePath);

            OutputFileData data = new OutputFileData(fi.Name, fi.Length);
            return data;
        }

        #endregion Jobs

        #region Reports

        public ICollection<ReportInfo> GetAllReports()
        {
            if (!base.IsRunning)
                throw new InvalidOperationException("Component is not running");

            // Scans the path that ReportProxy derives from the logger and returns every report it
            // finds.
            return ReportProxy.Instance.Scan(ReportProxy.GetInvestigatorPath(_Logger));
        }

        public ICollection<ReportParameter> GetReportParameters(string physicalName, ReportInfo report)
        {
            if (!base.IsRunning)
                throw new InvalidOperationException("Component is not running");

            return ReportProxy.Instance.GetUserDefinedParams(report);
        }

        public string GetDefaultOutputFormat(string physicalName, ReportInfo report)
        {
            if (!base.IsRunning)
                throw new InvalidOperationException("Component is not running");

            return ReportProxy.Instance.GetDefaultOutputFormat(report);
        }

        public List<string> GetAllSupportedOutputFormats(string physicalName, ReportInfo report)
        {
            if (!base.IsRunning)
                throw new InvalidOperationException("Component is not running");

            return ReportProxy.Instance.GetAllSupportedOutputFormats(report);
        }

        #endregion Reports

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Compare-and-set on a stored service status; for example with ConditionStatus Auto_Start
        /// and NewStatus Auto_Stopped, only a stored Auto_Start is replaced, and an unreadable
        /// status leaves everything unchanged.
        /// </summary>
        internal void ChangeServiceInitializationStatus(SolsaVelServiceInitializationStatus ConditionStatus, SolsaVelServiceInitializationStatus NewStatus, ConfigParams ConfigParam)
        {
            SolsaVelServiceInitializationStatus? status = GetServiceInitializationStatus(ConfigParam);

            if (status.HasValue && status.Value == ConditionStatus)
            {
                SaveServiceInitializationStatus(ConfigParam, NewStatus);
            }
        }

        internal SolsaVelServiceInitializationStatus? GetServiceInitializationStatus(ConfigParams ConfigParam)
        {
            try
            {
                // Reads the stored status name; a value that is not an enum name falls back to the
                // configured default.
                string value = GetConfiguration<string>(ConfigParam);
                if (!Enum.IsDefined(typeof(SolsaVelServiceInitializationStatus), value))
                {
                    value = ConfigDefaults.GetDefaultValue<string>(ConfigParam);
                    // The throw is caught below, so a default that is also invalid yields null, as
                    // does any other failure, including a null stored value.
                    if (!Enum.IsDefined(typeof(SolsaVelServiceInitializationStatus), value))
                        throw new InvalidOperationException(string.Format("the value '{0}' is not a valid value for ServiceInitializationStatus", value));
                }
                // Enum.IsDefined has already confirmed value is an exact member name, so this
                // parse succeeds.
                return (SolsaVelServiceInitializationStatus?)Enum.Parse(typeof(SolsaVelServiceInitializationStatus), value);
            }
            catch
            {
                return null;
            }
        }

        internal void SaveServiceInitializationStatus(ConfigParams ConfigParam, SolsaVelServiceInitializationStatus Status)
        {
            // Saved as the enum name, which is the form GetServiceInitializationStatus checks with
            // Enum.IsDefined; the write throws if the component is not running.
            SetConfiguration<string>(ConfigParam, (Status).ToString());
        }

        #endregion Internal Methods

        protected override bool CheckIfServiceShouldBeRunning(BackgroundServiceHandler Service)
        {
            // A failed database check stops every service before its status is read.
            if (!DAL.CheckDatabaseConnection())
                return false;

            ConfigParams relevantConfigParam;
            // Only EventManager and EventTracker services are mapped to a status parameter; any
            // other service throws NotSupportedException.
            if (Service is EventManager)
                relevantConfigParam = ConfigParams.SERVICE_INITIALIZATION_STATUS__EVENT_MANAGER;
            else if (Service is EventTracker)
                relevantConfigParam = ConfigParams.SERVICE_INITIALIZATION_STATUS__EVENT_TRACKER;
            else
                throw new NotSupportedException();

            SolsaVelServiceInitializationStatus? status = GetServiceInitializationStatus(relevantConfigParam);
            // An unreadable status keeps the service stopped.
            if (!status.HasValue)
                return false;

            switch (status.Value)
            {
                // Both stopped states return false and both start states return true, whether
                // automatic or manual.
                case SolsaVelServiceInitializationStatus.Auto_Stopped:
                    return false;

                case SolsaVelServiceInitializationStatus.Auto_Start:
                    return true;

                case SolsaVelServiceInitializationStatus.Manual_Start:
                    return true;

                case SolsaVelServiceInitializationStatus.Manual_Stopped:
                    return false;

                default:
                    throw new NotSupportedException();
            }
        }

        protected override IDAL GetDALObject(DataSourceType DataSourceType, string DataConnectionString)
        {
            // SqlServer is the only supported source type; any other throws NotSupportedException
            // naming the type.
            switch (DataSourceType)
            {
                case DataSourceType.SqlServer:
                    return new SqlSiteDAL(DataConnectionString);

                default:
                    throw new NotSupportedException(string.Format("DataSourceType {0} is not supported", DataSourceType.ToString()));
            }
        }
    }
}
