/*
 * Implements a data node on top of SolsaVelBase. The constructor builds a request manager, a
 * parameter tree, three background services (a file fetcher, a data coordinator and an event
 * manager), a real-time data controller and a jobs manager, and all of them share the DAL,
 * PhysicalName and Logger that the base prepares. Protocol requests enter through FENROBEXRequest
 * and go to the request manager, and any failure comes back as a FaultException<FENROBEXFault>.
 * In-process callers use GetParameters, SetParameters and RequestOperation instead, which build
 * requests with an empty Guid and call static handlers directly. Most public members throw
 * InvalidOperationException unless the component is running, and CheckIfServiceShouldBeRunning
 * answers per service from initialization statuses kept in the DAL's configuration store.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using FENROBEX.Logger;
using FENROBEX.Node.Common.Configuration;
using FENROBEX.Node.DAL;
using FENROBEX.SolsaVel;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Node.PQZIP;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common.Threading;

namespace FENROBEX.Node
{
    /// <summary>
    /// The node is one concrete SolsaVelBase component. It supplies its own data-access object
    /// through GetDALObject, its own global-object dictionaries for the event manager and
    /// scheduler, and the service start rules in CheckIfServiceShouldBeRunning. It also exposes
    /// configuration, parameter, operation and storage-statistics calls on top of the DAL. It
    /// implements ISolsaVelBase and IPQSNode. GetStatus is the one member implemented explicitly
    /// for ISolsaVelBase.
    /// </summary>
    public class FENROBEXNode : 
        SolsaVelBase,
        FENROBEX.Server.Common.SolsaVel.IPQSNode,
        FENROBEX.Server.Common.SolsaVel.ISolsaVelBase
    {
        /// <summary>
        /// Created in the constructor and registered with the service manager.
        /// CheckIfServiceShouldBeRunning recognizes it by its type and maps it to the FTP file
        /// fetcher initialization setting.
        /// </summary>
        internal FENROBEX.Node.FTPAutoFileFetcher.FTPAutoFileFetcher _Comp_FTPAutoFileFetcher;
        /// <summary>
        /// Created in the constructor with the summary bin durations and registered as the second
        /// background service. Its run decision is read from the data coordinator initialization
        /// setting.
        /// </summary>
        internal FENROBEX.Node.DataCoordinator.DataCoordinator _Comp_DataCoordinator;        
        /// <summary>
        /// Handles every request that passes the checks in FENROBEXRequest. It is built first in
        /// the constructor, before any service exists.
        /// </summary>
        internal FENROBEX.Node.NodeRequestManager _Comp_RequestManager;
        /// <summary>
        /// Built once from the DAL and PhysicalName. The ParameterTree and ParameterTreeID
        /// properties read it only while the component is running.
        /// </summary>
        FENROBEX.Node.DataComposers.ParameterTree _ParameterTree;
        /// <summary>
        /// Assigned in the constructor after the event manager is created. It is not registered as
        /// a background service. GetRealTimeData reads from it without a running check.
        /// </summary>
        FENROBEX.Node.RealTimeData.RealTimeDataController _RealTimeDataController;

        /// <summary>
        /// Background services are registered in this order: file fetcher, data coordinator, then
        /// event manager.
        /// </summary>
        public FENROBEXNode(FENROBEXNodeArguments Arguments) :
            base(Arguments)
        {
            // The request manager and parameter tree are created before the services, using DAL
            // and PhysicalName, which the base constructor has already set up from Arguments.
            _Comp_RequestManager = new NodeRequestManager(this, Logger);
            // The tree is given the node's DAL and PhysicalName, so it reads from the same store
            // as the rest of the node.
            _ParameterTree = new FENROBEX.Node.DataComposers.ParameterTree(DAL, PhysicalName);

            // The fetcher arguments carry the shared DAL, PhysicalName and Logger, plus the data
            // root directory taken from the constructor arguments rather than from a property of
            // the node.
            FENROBEX.Node.FTPAutoFileFetcher.FTPAutoFileFetcher.FTPAutoFileFetcherServiceArguments2 FTPAutoFetcherServiceArguments = new FENROBEX.Node.FTPAutoFileFetcher.FTPAutoFileFetcher.FTPAutoFileFetcherServiceArguments2
            {
                DAL = this.DAL,
                DataRootDirectory = Arguments.DataRootDirectory,
                PhysicalName = this.PhysicalName,
                Logger = this.Logger
            };
            // The fetcher is built from the argument object alone and holds no reference to the
            // node itself.
            _Comp_FTPAutoFileFetcher = new FENROBEX.Node.FTPAutoFileFetcher.FTPAutoFileFetcher(FTPAutoFetcherServiceArguments);
            // Adding a service here does not start it. Whether it runs is decided per service by
            // CheckIfServiceShouldBeRunning, which throws NotSupportedException for any service
            // type it does not recognize.
            this.ServiceManager.AddService(new BackgroundServiceData(_Comp_FTPAutoFileFetcher));

            // TimeSpan(0, 30, 0) is hours, minutes and seconds, so each Summary2 bin lasts 1800
            // seconds. TimeSpan(24, 0, 0) is one day, so one Summary3 bin spans 24 hours / 30
            // minutes = 48 Summary2 bins. The harmonics bins use the same two values as the base
            // bins.
            var CoordinatorArgs = new FENROBEX.Node.DataCoordinator.DataCoordinator.DataCoordinatorServiceArguments
            {
                DAL = this.DAL,
                DataRootDirectory = Arguments.DataRootDirectory,
                Summary2BinDuration = new TimeSpan(0, 30, 0), //30 Minutes by default
                Summary2HarmonicsBinDuration = new TimeSpan(0, 30, 0), //30 Minutes by default
                Summary3BinDuration = new TimeSpan(24, 0, 0), //24 Hours by default
                Summary3HarmonicsBinDuration = new TimeSpan(24, 0, 0), //24 Hours by default
                PhysicalName = this.PhysicalName,
                Logger = this.Logger
            };
            // The coordinator receives the same DAL, data root, PhysicalName and Logger as the
            // fetcher, plus the four bin durations set just above.
            _Comp_DataCoordinator = new FENROBEX.Node.DataCoordinator.DataCoordinator(CoordinatorArgs);
            // Registered after the fetcher. CheckIfServiceShouldBeRunning maps it to the data
            // coordinator initialization setting.
            this.ServiceManager.AddService(new BackgroundServiceData(_Comp_DataCoordinator));
            // The event manager receives the global objects list, which includes the weak
            // reference to this node added in GetGlobalObjectsForEventManager.
            var re = this.GetGlobalObjectsForEventManager();
            // The event manager is given this node, the logger, the DAL, the data root and the
            // dictionary just built, so it can reach the node through the "Node" weak reference.
            _EventManager = new NodeEventManager(this, _Logger, DAL, Arguments.DataRootDirectory, re);
            _ServiceManager.AddService(new BackgroundServiceData(_EventManager));

            // The controller is built from the DAL only and is not added to the service manager,
            // so CheckIfServiceShouldBeRunning never receives it.
            _RealTimeDataController = new FENROBEX.Node.RealTimeData.RealTimeDataController(DAL);

            // The jobs manager is handed the event manager that was just created, so it has to be
            // built after it.
            _JobsManager = new JobsManager(this.PhysicalName, Logger, Scheduler, EventManager, DAL, DataRootDirectory);
        }

        /// <summary>
        /// Chooses the data-access implementation for the configured data source type. The
        /// constructor relies on the result through the DAL property, which casts it to INodeDAL.
        /// </summary>
        protected override FENROBEX.DAL.IDAL GetDALObject(FENROBEX.DBFramework.DataSourceType DataSourceType, string DataConnectionString)
        {
            // The choice depends only on the data source type. The connection string is handed to
            // the chosen DAL unchanged.
            switch (DataSourceType)
            {
                // For SQL Server the node uses its SQL-specific DAL, built directly from the
                // connection string.
                case FENROBEX.DBFramework.DataSourceType.SqlServer: return new FENROBEX.Node.DAL.Database.Sql.SqlNodeDAL(DataConnectionString);
                case FENROBEX.DBFramework.DataSourceType.Oracle:
                    {
                        var b = new FENROBEX.Node.DAL.Database.Oracle.OracleNodeDAL(DataConnectionString);
                        throw new NotImplementedException();
                    }
                // Any type without its own case ends here, and the exception message names the
                // enum value, for example "DataSourceType X is not supported".
                default: throw new NotSupportedException(string.Format("DataSourceType {0} is not supported", DataSourceType.ToString()));
            }
        }

        /// <summary>
        /// The node is exposed to the event manager through a weak reference under the key "Node",
        /// so holding it there does not keep the node alive. Dictionary.Add throws if the base
        /// already supplies that key.
        /// </summary>
        protected override Dictionary<string, WeakReference> GetGlobalObjectsForEventManager()
        {
            // The base supplies the starting dictionary. The node adds its entry to that same
            // dictionary and returns it.
            Dictionary<string, WeakReference> re = base.GetGlobalObjectsForEventManager();
            re.Add("Node", new WeakReference(this));
            return re;
        }

        /// <summary>
        /// Gives the scheduler the same "Node" weak reference that the event manager gets.
        /// </summary>
        protected override Dictionary<string, WeakReference> GetGlobalObjectsForScheduler()
        {
            // Same pattern as the event-manager version. Each call creates a new WeakReference to
            // this node, so the two consumers do not share a reference object.
            Dictionary<string, WeakReference> re = base.GetGlobalObjectsForScheduler();
            re.Add("Node", new WeakReference(this));

            return re;
        }

        /// <summary>
        /// The virtual name is stored in configuration, so reading or writing it throws while the
        /// component is not running. A null or empty name throws ArgumentNullException.
        /// </summary>
        public override string VirtualName
        {
            // Reads the stored string under NODE_VIRTUAL_NAME through GetConfiguration, which
            // makes the running check.
            get { return GetConfiguration<string>(ConfigParams.NODE_VIRTUAL_NAME); }
            set 
            {
                // Validation comes before the running check inside SetConfiguration, so an empty
                // name throws ArgumentNullException even when the component is stopped.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("VirtualName");
                }

                // SetConfiguration returns whether the write succeeded, but the setter ignores
                // that value. A failed write shows up only as an error entry in the log.
                SetConfiguration(ConfigParams.NODE_VIRTUAL_NAME, value); 
            }
        }

        /// <summary>
        /// Reading this throws unless the component is running. It returns null if the base jobs
        /// object is not a JobsManager.
        /// </summary>
        public JobsManager Jobs
        {
            get
            {
                // This property checks Status against Running directly, while the configuration
                // helpers test IsRunning. Both guards throw the same InvalidOperationException
                // message.
                if (Status != SolsaVelStatus.Running)
                {
                    throw new InvalidOperationException("component is not running");
                }
                return base.Jobs as JobsManager;
            }
        }

        public override SolsaVelType SolsaVelType
        {
            // The node reports a fixed component type. It does not depend on configuration or
            // status.
            get { return SolsaVelType.PNode; }
        }

        public string ParameterTree
        {
            get
            {
                if (Status != SolsaVelStatus.Running)
                {
                    throw new InvalidOperationException("component is not running");
                }
                // Returns the tree serialized as XML text produced by the parameter tree object
                // built in the constructor.
                return _ParameterTree.GetTreeXML();
            }
        }

        public Guid ParameterTreeID
        {
            get
            {
                if (Status != SolsaVelStatus.Running)
                {
                    throw new InvalidOperationException("component is not running");
                }
                // Returns the tree's identifier rather than its XML, so callers can compare tree
                // identity without the serialized text.
                return _ParameterTree.TreeID;
            }
        }

        /// <summary>
        /// DebuggerStepThrough makes the debugger step over this method. A debugger stepping into a
        /// configuration read lands in the DAL call, not here.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public T GetConfiguration<T>(ConfigParams Param)
        {
            // Every configuration read made by this class, including those from VirtualName and
            // GetServiceInitializationStatus, passes this check first.
            if (!IsRunning)
            {
                throw new InvalidOperationException("component is not running");
            }
            // T is passed straight to the configuration store. Converting the stored value to T is
            // left to that call.
            return DAL.Configuration.GetConfiguration<T>(Param);
        }
        
        /// <summary>
        /// Returns the result of the data-access call. True is logged as a user-visible change and
        /// false is logged as an error. Value.ToString() throws when Value is null.
        /// </summary>
        public bool SetConfiguration<T>(ConfigParams Param, T Value)
        {
            if (!IsRunning)
            {
                throw new InvalidOperationException("component is not running");
            }
            // The variable holds the DAL's success result: true means the value was changed. For
            // example, writing "A" to NODE_VIRTUAL_NAME with a true result logs the info line
            // "Parameter NODE_VIRTUAL_NAME was changed to: A".
            bool _problem = false;
            _problem = DAL.Configuration.SetConfiguration(Param, Value);
            // Both log lines use the Configuration tag and the user "system". Only the log type
            // and the wording differ between success and failure.
            if (_problem)
                this.Logger.Report(LogType.Info, "Parameter " + Param.ToString() + " was changed to: " + Value.ToString(), SolsaVelLog.TagList(LogTag.Configuration), "system");
            else
                this.Logger.Report(LogType.Error, "Parameter " + Param.ToString() + " failed to change to: " + Value.ToString(), SolsaVelLog.TagList(LogTag.Configuration), "system");

            // The same DAL result is returned, so callers that check it get the success flag.
            // Callers that ignore it rely on the log alone.
            return _problem;
        }

        /// <summary>
        /// Returns null if the base data-access object does not implement INodeDAL.
        /// </summary>
        public INodeDAL DAL
        {
            // This hides the base DAL with the narrower INodeDAL type. Each DAL call in this class
            // goes through this cast, except the explicit IDAL cast in GetDatabaseDataStatistics.
            get { return base.DAL as INodeDAL; }
        }

        /// <summary>
        /// The root function of the FENROBEX protocol
        /// </summary>
        /// <param name="Request">The request to execute</param>
        /// <returns>The result of the request</returns>
        public override FENROBEXResponse FENROBEXRequest(FENROBEXRequest Request)
        {
            // The status check comes before the null check. A null request sent to a stopped node
            // therefore gets a StatusException fault, not an ArgumentException fault.
            if (Status != SolsaVelStatus.Running)
            {
                var fault = new FENROBEXFault("Can't execute a reuqest when the component in not running", FENROBEXFaultCode.StatusException);
                throw new FaultException<FENROBEXFault>(fault);
            }

            // A null request is reported as a protocol fault with ArgumentException code, not as a
            // .NET ArgumentNullException, so callers receive a typed fault.
            if (Request == null)
            {
                var fault = new FENROBEXFault("Empty request", FENROBEXFaultCode.ArgumentException);
                throw new FaultException<FENROBEXFault>(fault);
            }

            try
            {
                // The request manager produces the whole response. This method adds only the entry
                // checks and the translation of exceptions into faults.
                return _Comp_RequestManager.HandleRequest(Request);
            }
            catch (FENROBEX.DAL.Database.DbDAL.DatabaseConnectionException dce)
            {
                // A lost database connection is reported with the DatabaseException code and
                // details marking it as a recoverable connection problem, with the original
                // message kept. This catch has to stay above the general one, because C# rejects a
                // more specific catch placed after a catch for Exception.
                throw new FaultException<FENROBEXFault>(new FENROBEXFault("Error while request", FENROBEXFaultCode.DatabaseException) { Details = new FENROBEXFaultDatabaseDetails(FENROBEXFaultDatabaseCode.ERROR_RECOVERABLE_CONNECTION_PROBLEM, dce.Message) });
            }
            catch (Exception e)
            {
                // Every other exception keeps only its message under GeneralError; its type and
                // stack trace are dropped. A FaultException thrown by the handler is also caught
                // here and wrapped again as GeneralError with its message.
                var fault = new FENROBEXFault(e.Message, FENROBEXFaultCode.GeneralError);
                throw new FaultException<FENROBEXFault>(fault);
            }
        }

        /// <summary>
        /// Returns an empty record unless ImpulseTHD is among the requested codes. In that case
        /// StartTime and EndTime must both have values, or .Value throws.
        /// </summary>
        public override FENROBEX.Server.Common.Data.FromStorage.EventRecord GetTHDImpulseEvents(FENROBEX.DAL.Request.EventRequest Req)
        {
            // The method starts from a new, empty record, so a request without ImpulseTHD among
            // its codes gets that empty record back instead of null.
            FENROBEX.Server.Common.Data.FromStorage.EventRecord Eve = new FENROBEX.Server.Common.Data.FromStorage.EventRecord();
            if (Req.EventCodes.Contains(FENROBEX.Server.Common.Data.Event.EventCode.ImpulseTHD))
            {
                // The composer receives this node and the two times. It reads the data itself
                // through the node.
                Eve = FENROBEX.Node.DataComposers.ImpulseTHDEventComposer.GetImpulseEvents(this, Req.StartTime.Value, Req.EndTime.Value);
            }

            return Eve;
        }

        /// <summary>
        /// Never returns null: a null result or any exception from storage yields an empty list, so
        /// callers cannot tell a failure from a lack of files.
        /// </summary>
        public List<PQZIPFileInfo> GetPQZIPFilesInfo(bool InsertedSuccessfully, bool NotInsertedSuccessfully, int? TotalResults)
        {
            // The running check sits outside the try, so a stopped component throws
            // InvalidOperationException here instead of returning an empty list.
            if (!IsRunning)
            {
                throw new InvalidOperationException("component is not running");
            }
            List<PQZIPFileInfo> _FilesInfo = null;
            try
            {
                // The three filters go to storage unchanged, and a null TotalResults is passed on
                // as null. How the two booleans combine is decided by the DAL.
                _FilesInfo = DAL.PQZipFiles.GetFileInfo(InsertedSuccessfully, NotInsertedSuccessfully, TotalResults);
                if (_FilesInfo == null)
                {
                    _FilesInfo = new List<PQZIPFileInfo>();
                }
            }
            catch { _FilesInfo = new List<PQZIPFileInfo>(); }
            return _FilesInfo;
        }

        /// <summary>
        /// A null or empty filename counts as success without touching storage. A failure to remove
        /// is reported as false instead of being thrown.
        /// </summary>
        public bool DeletePQZIPFileInfo(string Filename)
        {
            // The running check comes before the filename check, so even an empty filename throws
            // while the component is stopped.
            if (!IsRunning)
            {
                throw new InvalidOperationException("component is not running");
            }
            if (string.IsNullOrEmpty(Filename))
            { return true; }

            try
            {
                // Success is assumed when RemoveFile returns without throwing. No result from
                // storage is inspected.
                DAL.PQZipFiles.RemoveFile(Filename);

                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// This method reads table information without a running check, unlike the members guarded
        /// by IsRunning. It sorts every table's sizes into named groups.
        /// </summary>
        public override DatabaseDataStatisticBase GetDatabaseDataStatistics()
        {
            // The cast picks the table-information method of the general data-access interface
            // rather than any member of the same name on the node interface.
            var data = ((FENROBEX.DAL.IDAL)DAL).GetTableInfo();
            // The result object collects both the grand totals and the per-group totals. The loop
            // only adds to its fields and never resets them.
            var total = new FENROBEX.Server.Common.Data.DatabaseDataStatisticsNode();
            // The four grand totals are accumulated for every table before the switch, so they
            // cover every table whatever group it lands in.
            foreach (var tableData in data)
            {
                total.TotalReservedSize += tableData.ReservedSize;
                total.TotalUsedSize += tableData.UsedDataSize;
                total.TotalUnusedSize += tableData.UnusedSize;
                total.TotalIndexSize += tableData.IndexSize;

                // Each table name is matched exactly and case-sensitively, so a table that is
                // renamed or newly added falls through to the default branch and is counted under
                // other tables. Every branch still adds its sizes to exactly one group, so the
                // group sums add up to the grand totals gathered just above. For example, a
                // Sig_Summary2_RMS_Avg table with 12 MB used and 3 MB index adds 12 to the
                // cycle-by-cycle base used size and 3 to its index size, as well as to the overall
                // used and index totals.
                switch (tableData.Name)
                {
                    // This list is the base (non-harmonic) tables of summary levels 1, 2 and 3,
                    // including the per-level cycle-by-cycle frequency tables. A level-1 or
                    // level-3 name missing from it, such as a new measurement table, falls through
                    // to the other-tables group.
                    case "Sig_Summary3_VOLTAGE_SEQUENCE": case "Sig_Summary3_UserValues": case "Sig_Summary3_UNBALANCE_Avg": case "Sig_Summary3_UNBALANCE": case "Sig_Summary3_THD_Pxy_MinMax": case "Sig_Summary3_THD_Px_MinMax": case "Sig_Summary3_THD_Avg": case "Sig_Summary3_RMS_Pxy_MinMax": case "Sig_Summary3_RMS_Px_MinMax": case "Sig_Summary3_RMS_Avg": case "Sig_Summary3_POWER_REACTIVE_Pxy": case "Sig_Summary3_POWER_REACTIVE_Px": case "Sig_Summary3_POWER_REACT_FUND_Pxy": case "Sig_Summary3_POWER_REACT_FUND_Px": case "Sig_Summary3_POWER_REACT_HARM_Px": case "Sig_Summary3_POWER_REACT_HARM_Pxy": case "Sig_Summary3_POWER_FACTOR_Pxy": case "Sig_Summary3_POWER_FACTOR_Px": case "Sig_Summary3_POWER_FACT_FUND_Pxy": case "Sig_Summary3_POWER_FACT_FUND_Px": case "Sig_Summary3_POWER_FACT_HARM_Pxy": case "Sig_Summary3_POWER_FACT_HARM_Px": case "Sig_Summary3_POWER_APPARENT_Pxy": case "Sig_Summary3_POWER_APPARENT_Px": case "Sig_Summary3_POWER_APP_FUND_Pxy": case "Sig_Summary3_POWER_APP_FUND_Px": case "Sig_Summary3_POWER_APP_HARM_Px": case "Sig_Summary3_POWER_APP_HARM_Pxy": case "Sig_Summary3_POWER_ACTIVE_Pxy": case "Sig_Summary3_POWER_ACTIVE_Px": case "Sig_Summary3_POWER_ACT_FUND_Pxy": case "Sig_Summary3_POWER_ACT_FUND_Px": case "Sig_Summary3_POWER_ACT_HARM_Pxy": case "Sig_Summary3_POWER_ACT_HARM_Px": case "Sig_Summary3_PEAK_Pxy": case "Sig_Summary3_PEAK_Px": case "Sig_Summary3_PEAK_FUND_Px": case "Sig_Summary3_PEAK_FUND_Pxy": case "Sig_Summary3_KFACTOR_Pxy": case "Sig_Summary3_KFACTOR_Px": case "Sig_Summary3_IO_DIGITAL": case "Sig_Summary3_HRMS_Pxy_MinMax": case "Sig_Summary3_HRMS_Px_MinMax": case "Sig_Summary3_HRMS_Avg": case "Sig_Summary3_Frequency_CycleByCycle": case "Sig_Summary3_FREQUENCY": case "Sig_Summary3_CURRENT_SEQUENCE": case "Sig_Summary3_CREST_Pxy_MinMax": case "Sig_Summary3_CREST_Px_MinMax": case "Sig_Summary3_CREST_Avg": case "Sig_Summary3_AnalogOutput": case "Sig_Summary3_AnalogInput":
                    case "Sig_Summary2_VOLTAGE_SEQUENCE": case "Sig_Summary2_UserValues": case "Sig_Summary2_UNBALANCE_Avg": case "Sig_Summary2_UNBALANCE": case "Sig_Summary2_THD_Pxy_MinMax": case "Sig_Summary2_THD_Px_MinMax": case "Sig_Summary2_THD_Avg": case "Sig_Summary2_RMS_Pxy_MinMax": case "Sig_Summary2_RMS_Px_MinMax": case "Sig_Summary2_RMS_Avg": case "Sig_Summary2_POWER_REACTIVE_Pxy": case "Sig_Summary2_POWER_REACTIVE_Px": case "Sig_Summary2_POWER_REACT_FUND_Pxy": case "Sig_Summary2_POWER_REACT_FUND_Px": case "Sig_Summary2_POWER_REACT_HARM_Px": case "Sig_Summary2_POWER_REACT_HARM_Pxy": case "Sig_Summary2_POWER_FACTOR_Pxy": case "Sig_Summary2_POWER_FACTOR_Px": case "Sig_Summary2_POWER_FACT_FUND_Pxy": case "Sig_Summary2_POWER_FACT_FUND_Px": case "Sig_Summary2_POWER_FACT_HARM_Pxy": case "Sig_Summary2_POWER_FACT_HARM_Px": case "Sig_Summary2_POWER_APPARENT_Pxy": case "Sig_Summary2_POWER_APPARENT_Px": case "Sig_Summary2_POWER_APP_FUND_Pxy": case "Sig_Summary2_POWER_APP_FUND_Px": case "Sig_Summary2_POWER_APP_HARM_Px": case "Sig_Summary2_POWER_APP_HARM_Pxy": case "Sig_Summary2_POWER_ACTIVE_Pxy": case "Sig_Summary2_POWER_ACTIVE_Px": case "Sig_Summary2_POWER_ACT_FUND_Pxy": case "Sig_Summary2_POWER_ACT_FUND_Px": case "Sig_Summary2_POWER_ACT_HARM_Pxy": case "Sig_Summary2_POWER_ACT_HARM_Px": case "Sig_Summary2_PEAK_Pxy": case "Sig_Summary2_PEAK_Px": case "Sig_Summary2_PEAK_FUND_Px": case "Sig_Summary2_PEAK_FUND_Pxy": case "Sig_Summary2_KFACTOR_Pxy": case "Sig_Summary2_KFACTOR_Px": case "Sig_Summary2_IO_DIGITAL": case "Sig_Summary2_HRMS_Pxy_MinMax": case "Sig_Summary2_HRMS_Px_MinMax": case "Sig_Summary2_HRMS_Avg": case "Sig_Summary2_Frequency_CycleByCycle": case "Sig_Summary2_Frequency_10_Sec": case "Sig_Summary2_FREQUENCY": case "Sig_Summary2_CURRENT_SEQUENCE": case "Sig_Summary2_CREST_Pxy_MinMax": case "Sig_Summary2_CREST_Px_MinMax": case "Sig_Summary2_CREST_Avg": case "Sig_Summary2_AnalogOutput": case "Sig_Summary2_AnalogInput":
                    case "Sig_Summary1_VOLTAGE_SEQUENCE": case "Sig_Summary1_UserValues": case "Sig_Summary1_UNBALANCE_Avg": case "Sig_Summary1_UNBALANCE": case "Sig_Summary1_RMS_Pxy_MinMax": case "Sig_Summary1_RMS_Px_MinMax": case "Sig_Summary1_RMS_Avg": case "Sig_Summary1_POWER_REACTIVE_Pxy": case "Sig_Summary1_POWER_REACTIVE_Px": case "Sig_Summary1_POWER_REACT_FUND_Pxy": case "Sig_Summary1_POWER_REACT_FUND_Px": case "Sig_Summary1_POWER_REACT_HARM_Px": case "Sig_Summary1_POWER_REACT_HARM_Pxy": case "Sig_Summary1_POWER_FACTOR_Pxy": case "Sig_Summary1_POWER_FACTOR_Px": case "Sig_Summary1_POWER_FACT_FUND_Pxy": case "Sig_Summary1_POWER_FACT_FUND_Px": case "Sig_Summary1_POWER_FACT_HARM_Pxy": case "Sig_Summary1_POWER_FACT_HARM_Px": case "Sig_Summary1_POWER_APPARENT_Pxy": case "Sig_Summary1_POWER_APPARENT_Px": case "Sig_Summary1_POWER_APP_FUND_Pxy": case "Sig_Summary1_POWER_APP_FUND_Px": case "Sig_Summary1_POWER_APP_HARM_Px": case "Sig_Summary1_POWER_APP_HARM_Pxy": case "Sig_Summary1_POWER_ACTIVE_Pxy": case "Sig_Summary1_POWER_ACTIVE_Px": case "Sig_Summary1_POWER_ACT_FUND_Pxy": case "Sig_Summary1_POWER_ACT_FUND_Px": case "Sig_Summary1_POWER_ACT_HARM_Pxy": case "Sig_Summary1_POWER_ACT_HARM_Px": case "Sig_Summary1_PEAK_Pxy": case "Sig_Summary1_PEAK_Px": case "Sig_Summary1_PEAK_FUND_Px": case "Sig_Summary1_PEAK_FUND_Pxy": case "Sig_Summary1_KFACTOR_Pxy": case "Sig_Summary1_KFACTOR_Px": case "Sig_Summary1_IO_DIGITAL": case "Sig_Summary1_THD_Pxy_MinMax": case "Sig_Summary1_THD_Px_MinMax": case "Sig_Summary1_THD_Avg": case "Sig_Summary1_HRMS_Pxy_MinMax": case "Sig_Summary1_HRMS_Px_MinMax": case "Sig_Summary1_HRMS_Avg": case "Sig_Summary1_Frequency_CycleByCycle": case "Sig_Summary1_FREQUENCY": case "Sig_Summary1_CURRENT_SEQUENCE": case "Sig_Summary1_CREST_Pxy_MinMax": case "Sig_Summary1_CREST_Px_MinMax": case "Sig_Summary1_CREST_Avg": case "Sig_Summary1_AnalogOutput": case "Sig_Summary1_AnalogInput":
                        total.CycleByCycleBaseSummariesUsedSizeInMB += tableData.UsedDataSize;
                        total.CycleByCycleBaseSummariesIndexInMB += tableData.IndexSize;
                        total.CycleByCycleBaseSummariesUnusedInMB += tableData.UnusedSize;
                        total.CycleByCycleBaseSummariesReservedInMB += tableData.ReservedSize;
                        // Each branch ends with continue, which moves on to the next table. No
                        // code follows the switch inside the loop, so break would behave the same
                        // way.
                        continue;

                    // Harmonics tables of every summary level are kept in their own group, apart
                    // from the base summary tables of the same resolution, so their usually larger
                    // size can be reported separately.
                    case "Sig_Summary3_Harmonics": case "Sig_Summary2_Harmonics": case "Sig_Summary1_Harmonics":
                        total.CycleByCycleHarmonicsSummariesUsedSizeInMB += tableData.UsedDataSize;
                        total.CycleByCycleHarmonicsSummariesIndexInMB += tableData.IndexSize;
                        total.CycleByCycleHarmonicsSummariesUnusedInMB += tableData.UnusedSize;
                        total.CycleByCycleHarmonicsSummariesReservedInMB += tableData.ReservedSize;
                        continue;

                    // The three-second lists include under-deviation, over-deviation and
                    // phasor-angle tables, which the cycle-by-cycle lists do not. They omit PEAK,
                    // IO_DIGITAL, UserValues, FREQUENCY and the analog tables, so a name such as
                    // Sig_Summary1_ThreeSec_PEAK_Px would be counted under other tables.
                    case "Sig_Summary3_ThreeSec_VOLTAGE_SEQUENCE": case "Sig_Summary3_ThreeSec_UNDER_DEVIATION_Pxy_MinMax": case "Sig_Summary3_ThreeSec_UNDER_DEVIATION_Px_MinMax": case "Sig_Summary3_ThreeSec_UNDER_DEVIATION_Avg": case "Sig_Summary3_ThreeSec_UNBALANCE_Avg": case "Sig_Summary3_ThreeSec_UNBALANCE": case "Sig_Summary3_ThreeSec_THD_Pxy_MinMax": case "Sig_Summary3_ThreeSec_THD_Px_MinMax": case "Sig_Summary3_ThreeSec_THD_Avg": case "Sig_Summary3_ThreeSec_RMS_Pxy_MinMax": case "Sig_Summary3_ThreeSec_RMS_Px_MinMax": case "Sig_Summary3_ThreeSec_RMS_Avg": case "Sig_Summary3_ThreeSec_POWER_REACTIVE_Pxy": case "Sig_Summary3_ThreeSec_POWER_REACTIVE_Px": case "Sig_Summary3_ThreeSec_POWER_REACT_FUND_Pxy": case "Sig_Summary3_ThreeSec_POWER_REACT_FUND_Px": case "Sig_Summary3_ThreeSec_POWER_REACT_HARM_Pxy": case "Sig_Summary3_ThreeSec_POWER_REACT_HARM_Px": case "Sig_Summary3_ThreeSec_POWER_FACTOR_Pxy": case "Sig_Summary3_ThreeSec_POWER_FACTOR_Px": case "Sig_Summary3_ThreeSec_POWER_FACT_FUND_Pxy": case "Sig_Summary3_ThreeSec_POWER_FACT_FUND_Px": case "Sig_Summary3_ThreeSec_POWER_FACT_HARM_Pxy": case "Sig_Summary3_ThreeSec_POWER_FACT_HARM_Px": case "Sig_Summary3_ThreeSec_POWER_APPARENT_Pxy": case "Sig_Summary3_ThreeSec_POWER_APPARENT_Px": case "Sig_Summary3_ThreeSec_POWER_APP_FUND_Pxy": case "Sig_Summary3_ThreeSec_POWER_APP_FUND_Px": case "Sig_Summary3_ThreeSec_POWER_APP_HARM_Pxy": case "Sig_Summary3_ThreeSec_POWER_APP_HARM_Px": case "Sig_Summary3_ThreeSec_POWER_ACTIVE_Pxy": case "Sig_Summary3_ThreeSec_POWER_ACTIVE_Px": case "Sig_Summary3_ThreeSec_POWER_ACT_FUND_Pxy": case "Sig_Summary3_ThreeSec_POWER_ACT_FUND_Px": case "Sig_Summary3_ThreeSec_POWER_ACT_HARM_Pxy": case "Sig_Summary3_ThreeSec_POWER_ACT_HARM_Px": case "Sig_Summary3_ThreeSec_OVER_DEVIATION_Pxy_MinMax": case "Sig_Summary3_ThreeSec_OVER_DEVIATION_Px_MinMax": case "Sig_Summary3_ThreeSec_OVER_DEVIATION_Avg": case "Sig_Summary3_ThreeSec_KFACTOR_Pxy": case "Sig_Summary3_ThreeSec_KFACTOR_Px": case "Sig_Summary3_ThreeSec_HRMS_Pxy_MinMax": case "Sig_Summary3_ThreeSec_HRMS_Px_MinMax": case "Sig_Summary3_ThreeSec_HRMS_Avg": case "Sig_Summary3_ThreeSec_CURRENT_SEQUENCE": case "Sig_Summary3_ThreeSec_CREST_Pxy_MinMax": case "Sig_Summary3_ThreeSec_CREST_Px_MinMax": case "Sig_Summary3_ThreeSec_CREST_Avg": case "Sig_Summary3_ThreeSec_PHASORS_ANGLE_Px_MinMax": case "Sig_Summary3_ThreeSec_PHASORS_ANGLE_Pxy_MinMax": case "Sig_Summary3_ThreeSec_PHASORS_ANGLE_Avg":
                    case "Sig_Summary2_ThreeSec_VOLTAGE_SEQUENCE": case "Sig_Summary2_ThreeSec_UNDER_DEVIATION_Pxy_MinMax": case "Sig_Summary2_ThreeSec_UNDER_DEVIATION_Px_MinMax": case "Sig_Summary2_ThreeSec_UNDER_DEVIATION_Avg": case "Sig_Summary2_ThreeSec_UNBALANCE_Avg": case "Sig_Summary2_ThreeSec_UNBALANCE": case "Sig_Summary2_ThreeSec_THD_Pxy_MinMax": case "Sig_Summary2_ThreeSec_THD_Px_MinMax": case "Sig_Summary2_ThreeSec_THD_Avg": case "Sig_Summary2_ThreeSec_RMS_Pxy_MinMax": case "Sig_Summary2_ThreeSec_RMS_Px_MinMax": case "Sig_Summary2_ThreeSec_RMS_Avg": case "Sig_Summary2_ThreeSec_POWER_REACTIVE_Pxy": case "Sig_Summary2_ThreeSec_POWER_REACTIVE_Px": case "Sig_Summary2_ThreeSec_POWER_REACT_FUND_Pxy": case "Sig_Summary2_ThreeSec_POWER_REACT_FUND_Px": case "Sig_Summary2_ThreeSec_POWER_REACT_HARM_Pxy": case "Sig_Summary2_ThreeSec_POWER_REACT_HARM_Px": case "Sig_Summary2_ThreeSec_POWER_FACTOR_Pxy": case "Sig_Summary2_ThreeSec_POWER_FACTOR_Px": case "Sig_Summary2_ThreeSec_POWER_FACT_FUND_Pxy": case "Sig_Summary2_ThreeSec_POWER_FACT_FUND_Px": case "Sig_Summary2_ThreeSec_POWER_FACT_HARM_Pxy": case "Sig_Summary2_ThreeSec_POWER_FACT_HARM_Px": case "Sig_Summary2_ThreeSec_POWER_APPARENT_Pxy": case "Sig_Summary2_ThreeSec_POWER_APPARENT_Px": case "Sig_Summary2_ThreeSec_POWER_APP_FUND_Pxy": case "Sig_Summary2_ThreeSec_POWER_APP_FUND_Px": case "Sig_Summary2_ThreeSec_POWER_APP_HARM_Pxy": case "Sig_Summary2_ThreeSec_POWER_APP_HARM_Px": case "Sig_Summary2_ThreeSec_POWER_ACTIVE_Pxy": case "Sig_Summary2_ThreeSec_POWER_ACTIVE_Px": case "Sig_Summary2_ThreeSec_POWER_ACT_FUND_Pxy": case "Sig_Summary2_ThreeSec_POWER_ACT_FUND_Px": case "Sig_Summary2_ThreeSec_POWER_ACT_HARM_Pxy": case "Sig_Summary2_ThreeSec_POWER_ACT_HARM_Px": case "Sig_Summary2_ThreeSec_OVER_DEVIATION_Pxy_MinMax": case "Sig_Summary2_ThreeSec_OVER_DEVIATION_Px_MinMax": case "Sig_Summary2_ThreeSec_OVER_DEVIATION_Avg": case "Sig_Summary2_ThreeSec_KFACTOR_Pxy": case "Sig_Summary2_ThreeSec_KFACTOR_Px": case "Sig_Summary2_ThreeSec_HRMS_Pxy_MinMax": case "Sig_Summary2_ThreeSec_HRMS_Px_MinMax": case "Sig_Summary2_ThreeSec_HRMS_Avg": case "Sig_Summary2_ThreeSec_CURRENT_SEQUENCE": case "Sig_Summary2_ThreeSec_CREST_Pxy_MinMax": case "Sig_Summary2_ThreeSec_CREST_Px_MinMax": case "Sig_Summary2_ThreeSec_CREST_Avg": case "Sig_Summary2_ThreeSec_PHASORS_ANGLE_Px_MinMax": case "Sig_Summary2_ThreeSec_PHASORS_ANGLE_Pxy_MinMax": case "Sig_Summary2_ThreeSec_PHASORS_ANGLE_Avg":
                    case "Sig_Summary1_ThreeSec_VOLTAGE_SEQUENCE": case "Sig_Summary1_ThreeSec_UNDER_DEVIATION_Pxy_MinMax": case "Sig_Summary1_ThreeSec_UNDER_DEVIATION_Px_MinMax": case "Sig_Summary1_ThreeSec_UNDER_DEVIATION_Avg": case "Sig_Summary1_ThreeSec_UNBALANCE_Avg": case "Sig_Summary1_ThreeSec_UNBALANCE": case "Sig_Summary1_ThreeSec_THD_Pxy_MinMax": case "Sig_Summary1_ThreeSec_THD_Px_MinMax": case "Sig_Summary1_ThreeSec_THD_Avg": case "Sig_Summary1_ThreeSec_RMS_Pxy_MinMax": case "Sig_Summary1_ThreeSec_RMS_Px_MinMax": case "Sig_Summary1_ThreeSec_RMS_Avg": case "Sig_Summary1_ThreeSec_POWER_REACTIVE_Pxy": case "Sig_Summary1_ThreeSec_POWER_REACTIVE_Px": case "Sig_Summary1_ThreeSec_POWER_REACT_FUND_Pxy": case "Sig_Summary1_ThreeSec_POWER_REACT_FUND_Px": case "Sig_Summary1_ThreeSec_POWER_REACT_HARM_Pxy": case "Sig_Summary1_ThreeSec_POWER_REACT_HARM_Px": case "Sig_Summary1_ThreeSec_POWER_FACTOR_Pxy": case "Sig_Summary1_ThreeSec_POWER_FACTOR_Px": case "Sig_Summary1_ThreeSec_POWER_FACT_FUND_Pxy": case "Sig_Summary1_ThreeSec_POWER_FACT_FUND_Px": case "Sig_Summary1_ThreeSec_POWER_FACT_HARM_Pxy": case "Sig_Summary1_ThreeSec_POWER_FACT_HARM_Px": case "Sig_Summary1_ThreeSec_POWER_APPARENT_Pxy": case "Sig_Summary1_ThreeSec_POWER_APPARENT_Px": case "Sig_Summary1_ThreeSec_POWER_APP_FUND_Pxy": case "Sig_Summary1_ThreeSec_POWER_APP_FUND_Px": case "Sig_Summary1_ThreeSec_POWER_APP_HARM_Pxy": case "Sig_Summary1_ThreeSec_POWER_APP_HARM_Px": case "Sig_Summary1_ThreeSec_POWER_ACTIVE_Pxy": case "Sig_Summary1_ThreeSec_POWER_ACTIVE_Px": case "Sig_Summary1_ThreeSec_POWER_ACT_FUND_Pxy": case "Sig_Summary1_ThreeSec_POWER_ACT_FUND_Px": case "Sig_Summary1_ThreeSec_POWER_ACT_HARM_Pxy": case "Sig_Summary1_ThreeSec_POWER_ACT_HARM_Px": case "Sig_Summary1_ThreeSec_OVER_DEVIATION_Pxy_MinMax": case "Sig_Summary1_ThreeSec_OVER_DEVIATION_Px_MinMax": case "Sig_Summary1_ThreeSec_OVER_DEVIATION_Avg": case "Sig_Summary1_ThreeSec_KFACTOR_Pxy": case "Sig_Summary1_ThreeSec_KFACTOR_Px": case "Sig_Summary1_ThreeSec_HRMS_Pxy_MinMax": case "Sig_Summary1_ThreeSec_HRMS_Px_MinMax": case "Sig_Summary1_ThreeSec_HRMS_Avg": case "Sig_Summary1_ThreeSec_CURRENT_SEQUENCE": case "Sig_Summary1_ThreeSec_CREST_Pxy_MinMax": case "Sig_Summary1_ThreeSec_CREST_Px_MinMax": case "Sig_Summary1_ThreeSec_CREST_Avg": case "Sig_Summary1_ThreeSec_PHASORS_ANGLE_Px_MinMax": case "Sig_Summary1_ThreeSec_PHASORS_ANGLE_Pxy_MinMax": case "Sig_Summary1_ThreeSec_PHASORS_ANGLE_Avg":
                        total.ClassA3SecBaseSummariesUsedSizeInMB += tableData.UsedDataSize;
                        // Index size goes to the three-second base group on its own field, apart
                        // from the used size on the previous line, so the four group fields stay
                        // parallel to the four grand totals.
                        total.ClassA3SecBaseSummariesIndexInMB += tableData.IndexSize;
                        total.ClassA3SecBaseSummariesUnusedInMB += tableData.UnusedSize;
                        total.ClassA3SecBaseSummariesReservedInMB += tableData.ReservedSize;
                        continue;

                    // Only the three harmonics tables named here, one per summary level, feed the
                    // three-second harmonics group.
                    case "Sig_Summary3_ThreeSec_Harmonics": case "Sig_Summary2_ThreeSec_Harmonics": case "Sig_Summary1_ThreeSec_Harmonics":
                        total.ClassA3SecHarmonicsSummariesUsedSizeInMB += tableData.UsedDataSize;
                        total.ClassA3SecHarmonicsSummariesIndexInMB += tableData.IndexSize;
                        total.ClassA3SecHarmonicsSummariesUnusedInMB += tableData.UnusedSize;
                        total.ClassA3SecHarmonicsSummariesReservedInMB += tableData.ReservedSize;
                        continue;

                    // The ten-minute lists use the same measurement set as the three-second lists,
                    // with TenMin in place of ThreeSec, so the two groups cover matching tables at
                    // different time steps.
                    case "Sig_Summary3_TenMin_VOLTAGE_SEQUENCE": case "Sig_Summary3_TenMin_UNDER_DEVIATION_Pxy_MinMax": case "Sig_Summary3_TenMin_UNDER_DEVIATION_Px_MinMax": case "Sig_Summary3_TenMin_UNDER_DEVIATION_Avg": case "Sig_Summary3_TenMin_UNBALANCE_Avg": case "Sig_Summary3_TenMin_UNBALANCE": case "Sig_Summary3_TenMin_THD_Pxy_MinMax": case "Sig_Summary3_TenMin_THD_Px_MinMax": case "Sig_Summary3_TenMin_THD_Avg": case "Sig_Summary3_TenMin_RMS_Pxy_MinMax": case "Sig_Summary3_TenMin_RMS_Px_MinMax": case "Sig_Summary3_TenMin_RMS_Avg": case "Sig_Summary3_TenMin_POWER_REACTIVE_Pxy": case "Sig_Summary3_TenMin_POWER_REACTIVE_Px": case "Sig_Summary3_TenMin_POWER_REACT_FUND_Pxy": case "Sig_Summary3_TenMin_POWER_REACT_FUND_Px": case "Sig_Summary3_TenMin_POWER_REACT_HARM_Pxy": case "Sig_Summary3_TenMin_POWER_REACT_HARM_Px": case "Sig_Summary3_TenMin_POWER_FACTOR_Pxy": case "Sig_Summary3_TenMin_POWER_FACTOR_Px": case "Sig_Summary3_TenMin_POWER_FACT_FUND_Pxy": case "Sig_Summary3_TenMin_POWER_FACT_FUND_Px": case "Sig_Summary3_TenMin_POWER_FACT_HARM_Pxy": case "Sig_Summary3_TenMin_POWER_FACT_HARM_Px": case "Sig_Summary3_TenMin_POWER_APPARENT_Pxy": case "Sig_Summary3_TenMin_POWER_APPARENT_Px": case "Sig_Summary3_TenMin_POWER_APP_FUND_Pxy": case "Sig_Summary3_TenMin_POWER_APP_FUND_Px": case "Sig_Summary3_TenMin_POWER_APP_HARM_Pxy": case "Sig_Summary3_TenMin_POWER_APP_HARM_Px": case "Sig_Summary3_TenMin_POWER_ACTIVE_Pxy": case "Sig_Summary3_TenMin_POWER_ACTIVE_Px": case "Sig_Summary3_TenMin_POWER_ACT_FUND_Pxy": case "Sig_Summary3_TenMin_POWER_ACT_FUND_Px": case "Sig_Summary3_TenMin_POWER_ACT_HARM_Pxy": case "Sig_Summary3_TenMin_POWER_ACT_HARM_Px": case "Sig_Summary3_TenMin_OVER_DEVIATION_Pxy_MinMax": case "Sig_Summary3_TenMin_OVER_DEVIATION_Px_MinMax": case "Sig_Summary3_TenMin_OVER_DEVIATION_Avg": case "Sig_Summary3_TenMin_KFACTOR_Pxy": case "Sig_Summary3_TenMin_KFACTOR_Px": case "Sig_Summary3_TenMin_HRMS_Pxy_MinMax": case "Sig_Summary3_TenMin_HRMS_Px_MinMax": case "Sig_Summary3_TenMin_HRMS_Avg": case "Sig_Summary3_TenMin_CURRENT_SEQUENCE": case "Sig_Summary3_TenMin_CREST_Pxy_MinMax": case "Sig_Summary3_TenMin_CREST_Px_MinMax": case "Sig_Summary3_TenMin_CREST_Avg": case "Sig_Summary3_TenMin_PHASORS_ANGLE_Px_MinMax": case "Sig_Summary3_TenMin_PHASORS_ANGLE_Pxy_MinMax": case "Sig_Summary3_TenMin_PHASORS_ANGLE_Avg":
                    case "Sig_Summary2_TenMin_VOLTAGE_SEQUENCE": case "Sig_Summary2_TenMin_UNDER_DEVIATION_Pxy_MinMax": case "Sig_Summary2_TenMin_UNDER_DEVIATION_Px_MinMax": case "Sig_Summary2_TenMin_UNDER_DEVIATION_Avg": case "Sig_Summary2_TenMin_UNBALANCE_Avg": case "Sig_Summary2_TenMin_UNBALANCE": case "Sig_Summary2_TenMin_THD_Pxy_MinMax": case "Sig_Summary2_TenMin_THD_Px_MinMax": case "Sig_Summary2_TenMin_THD_Avg": case "Sig_Summary2_TenMin_RMS_Pxy_MinMax": case "Sig_Summary2_TenMin_RMS_Px_MinMax": case "Sig_Summary2_TenMin_RMS_Avg": case "Sig_Summary2_TenMin_POWER_REACTIVE_Pxy": case "Sig_Summary2_TenMin_POWER_REACTIVE_Px": case "Sig_Summary2_TenMin_POWER_REACT_FUND_Pxy": case "Sig_Summary2_TenMin_POWER_REACT_FUND_Px": case "Sig_Summary2_TenMin_POWER_REACT_HARM_Pxy": case "Sig_Summary2_TenMin_POWER_REACT_HARM_Px": case "Sig_Summary2_TenMin_POWER_FACTOR_Pxy": case "Sig_Summary2_TenMin_POWER_FACTOR_Px": case "Sig_Summary2_TenMin_POWER_FACT_FUND_Pxy": case "Sig_Summary2_TenMin_POWER_FACT_FUND_Px": case "Sig_Summary2_TenMin_POWER_FACT_HARM_Pxy": case "Sig_Summary2_TenMin_POWER_FACT_HARM_Px": case "Sig_Summary2_TenMin_POWER_APPARENT_Pxy": case "Sig_Summary2_TenMin_POWER_APPARENT_Px": case "Sig_Summary2_TenMin_POWER_APP_FUND_Pxy": case "Sig_Summary2_TenMin_POWER_APP_FUND_Px": case "Sig_Summary2_TenMin_POWER_APP_HARM_Pxy": case "Sig_Summary2_TenMin_POWER_APP_HARM_Px": case "Sig_Summary2_TenMin_POWER_ACTIVE_Pxy": case "Sig_Summary2_TenMin_POWER_ACTIVE_Px": case "Sig_Summary2_TenMin_POWER_ACT_FUND_Pxy": case "Sig_Summary2_TenMin_POWER_ACT_FUND_Px": case "Sig_Summary2_TenMin_POWER_ACT_HARM_Pxy": case "Sig_Summary2_TenMin_POWER_ACT_HARM_Px": case "Sig_Summary2_TenMin_OVER_DEVIATION_Pxy_MinMax": case "Sig_Summary2_TenMin_OVER_DEVIATION_Px_MinMax": case "Sig_Summary2_TenMin_OVER_DEVIATION_Avg": case "Sig_Summary2_TenMin_KFACTOR_Pxy": case "Sig_Summary2_TenMin_KFACTOR_Px": case "Sig_Summary2_TenMin_HRMS_Pxy_MinMax": case "Sig_Summary2_TenMin_HRMS_Px_MinMax": case "Sig_Summary2_TenMin_HRMS_Avg": case "Sig_Summary2_TenMin_CURRENT_SEQUENCE": case "Sig_Summary2_TenMin_CREST_Pxy_MinMax": case "Sig_Summary2_TenMin_CREST_Px_MinMax": case "Sig_Summary2_TenMin_CREST_Avg": case "Sig_Summary2_TenMin_PHASORS_ANGLE_Px_MinMax": case "Sig_Summary2_TenMin_PHASORS_ANGLE_Pxy_MinMax": case "Sig_Summary2_TenMin_PHASORS_ANGLE_Avg":
                    case "Sig_Summary1_TenMin_VOLTAGE_SEQUENCE": case "Sig_Summary1_TenMin_UNDER_DEVIATION_Pxy_MinMax": case "Sig_Summary1_TenMin_UNDER_DEVIATION_Px_MinMax": case "Sig_Summary1_TenMin_UNDER_DEVIATION_Avg": case "Sig_Summary1_TenMin_UNBALANCE_Avg": case "Sig_Summary1_TenMin_UNBALANCE": case "Sig_Summary1_TenMin_THD_Pxy_MinMax": case "Sig_Summary1_TenMin_THD_Px_MinMax": case "Sig_Summary1_TenMin_THD_Avg": case "Sig_Summary1_TenMin_RMS_Pxy_MinMax": case "Sig_Summary1_TenMin_RMS_Px_MinMax": case "Sig_Summary1_TenMin_RMS_Avg": case "Sig_Summary1_TenMin_POWER_REACTIVE_Pxy": case "Sig_Summary1_TenMin_POWER_REACTIVE_Px": case "Sig_Summary1_TenMin_POWER_REACT_FUND_Pxy": case "Sig_Summary1_TenMin_POWER_REACT_FUND_Px": case "Sig_Summary1_TenMin_POWER_REACT_HARM_Pxy": case "Sig_Summary1_TenMin_POWER_REACT_HARM_Px": case "Sig_Summary1_TenMin_POWER_FACTOR_Pxy": case "Sig_Summary1_TenMin_POWER_FACTOR_Px": case "Sig_Summary1_TenMin_POWER_FACT_FUND_Pxy": case "Sig_Summary1_TenMin_POWER_FACT_FUND_Px": case "Sig_Summary1_TenMin_POWER_FACT_HARM_Pxy": case "Sig_Summary1_TenMin_POWER_FACT_HARM_Px": case "Sig_Summary1_TenMin_POWER_APPARENT_Pxy": case "Sig_Summary1_TenMin_POWER_APPARENT_Px": case "Sig_Summary1_TenMin_POWER_APP_FUND_Pxy": case "Sig_Summary1_TenMin_POWER_APP_FUND_Px": case "Sig_Summary1_TenMin_POWER_APP_HARM_Pxy": case "Sig_Summary1_TenMin_POWER_APP_HARM_Px": case "Sig_Summary1_TenMin_POWER_ACTIVE_Pxy": case "Sig_Summary1_TenMin_POWER_ACTIVE_Px": case "Sig_Summary1_TenMin_POWER_ACT_FUND_Pxy": case "Sig_Summary1_TenMin_POWER_ACT_FUND_Px": case "Sig_Summary1_TenMin_POWER_ACT_HARM_Pxy": case "Sig_Summary1_TenMin_POWER_ACT_HARM_Px": case "Sig_Summary1_TenMin_OVER_DEVIATION_Pxy_MinMax": case "Sig_Summary1_TenMin_OVER_DEVIATION_Px_MinMax": case "Sig_Summary1_TenMin_OVER_DEVIATION_Avg": case "Sig_Summary1_TenMin_KFACTOR_Pxy": case "Sig_Summary1_TenMin_KFACTOR_Px": case "Sig_Summary1_TenMin_HRMS_Pxy_MinMax": case "Sig_Summary1_TenMin_HRMS_Px_MinMax": case "Sig_Summary1_TenMin_HRMS_Avg": case "Sig_Summary1_TenMin_CURRENT_SEQUENCE": case "Sig_Summary1_TenMin_CREST_Pxy_MinMax": case "Sig_Summary1_TenMin_CREST_Px_MinMax": case "Sig_Summary1_TenMin_CREST_Avg": case "Sig_Summary1_TenMin_PHASORS_ANGLE_Px_MinMax": case "Sig_Summary1_TenMin_PHASORS_ANGLE_Pxy_MinMax": case "Sig_Summary1_TenMin_PHASORS_ANGLE_Avg":
                        total.ClassA10MinBaseSummariesUsedSizeInMB += tableData.UsedDataSize;
                        // Same four-field pattern as the other groups: used, index, unused and
                        // reserved sizes are each added to the ten-minute base totals.
                        total.ClassA10MinBaseSummariesIndexInMB += tableData.IndexSize;
                        total.ClassA10MinBaseSummariesUnusedInMB += tableData.UnusedSize;
                        total.ClassA10MinBaseSummariesReservedInMB += tableData.ReservedSize;
                        continue;
                        
                    // The ten-minute harmonics tables of the three levels form their own group,
                    // separate from the ten-minute base tables.
                    case "Sig_Summary3_TenMin_Harmonics": case "Sig_Summary2_TenMin_Harmonics": case "Sig_Summary1_TenMin_Harmonics":
                        total.ClassA10MinHarmonicsSummariesUsedSizeInMB += tableData.UsedDataSize;
                        total.ClassA10MinHarmonicsSummariesIndexInMB += tableData.IndexSize;
                        total.ClassA10MinHarmonicsSummariesUnusedInMB += tableData.UnusedSize;
                        total.ClassA10MinHarmonicsSummariesReservedInMB += tableData.ReservedSize;
                        continue;

                    // The 10-second frequency tables of levels 3 and 1 are counted with the class
                    // A 10/12 group here, while the level-2 10-second frequency table matches the
                    // cycle-by-cycle base group above. Moving a name between lists shifts its size
                    // from one group to the other.
                    case "Sig_Summary3_Frequency_10_Sec": case "Sig_Summary3_ClsA_VOLTAGE_SEQUENCE": case "Sig_Summary3_ClsA_UNDER_DEVIATION_Pxy_MinMax": case "Sig_Summary3_ClsA_UNDER_DEVIATION_Px_MinMax": case "Sig_Summary3_ClsA_UNDER_DEVIATION_Avg": case "Sig_Summary3_ClsA_UNBALANCE_Avg": case "Sig_Summary3_ClsA_UNBALANCE": case "Sig_Summary3_ClsA_THD_Pxy_MinMax": case "Sig_Summary3_ClsA_THD_Px_MinMax": case "Sig_Summary3_ClsA_THD_Avg": case "Sig_Summary3_ClsA_RMS_Pxy_MinMax": case "Sig_Summary3_ClsA_RMS_Px_MinMax": case "Sig_Summary3_ClsA_RMS_Avg": case "Sig_Summary3_ClsA_POWER_REACTIVE_Pxy": case "Sig_Summary3_ClsA_POWER_REACTIVE_Px": case "Sig_Summary3_ClsA_POWER_REACT_FUND_Pxy": case "Sig_Summary3_ClsA_POWER_REACT_FUND_Px": case "Sig_Summary3_ClsA_POWER_REACT_HARM_Px": case "Sig_Summary3_ClsA_POWER_REACT_HARM_Pxy": case "Sig_Summary3_ClsA_POWER_FACTOR_Pxy": case "Sig_Summary3_ClsA_POWER_FACTOR_Px": case "Sig_Summary3_ClsA_POWER_FACT_FUND_Pxy": case "Sig_Summary3_ClsA_POWER_FACT_FUND_Px": case "Sig_Summary3_ClsA_POWER_FACT_HARM_Pxy": case "Sig_Summary3_ClsA_POWER_FACT_HARM_Px": case "Sig_Summary3_ClsA_POWER_APPARENT_Pxy": case "Sig_Summary3_ClsA_POWER_APPARENT_Px": case "Sig_Summary3_ClsA_POWER_APP_FUND_Pxy": case "Sig_Summary3_ClsA_POWER_APP_FUND_Px": case "Sig_Summary3_ClsA_POWER_APP_HARM_Px": case "Sig_Summary3_ClsA_POWER_APP_HARM_Pxy": case "Sig_Summary3_ClsA_POWER_ACTIVE_Pxy": case "Sig_Summary3_ClsA_POWER_ACTIVE_Px": case "Sig_Summary3_ClsA_POWER_ACT_FUND_Pxy": case "Sig_Summary3_ClsA_POWER_ACT_FUND_Px": case "Sig_Summary3_ClsA_POWER_ACT_HARM_Pxy": case "Sig_Summary3_ClsA_POWER_ACT_HARM_Px": case "Sig_Summary3_ClsA_OVER_DEVIATION_Pxy_MinMax": case "Sig_Summary3_ClsA_OVER_DEVIATION_Px_MinMax": case "Sig_Summary3_ClsA_OVER_DEVIATION_Avg": case "Sig_Summary3_ClsA_KFACTOR_Pxy": case "Sig_Summary3_ClsA_KFACTOR_Px": case "Sig_Summary3_ClsA_HRMS_Pxy_MinMax": case "Sig_Summary3_ClsA_HRMS_Px_MinMax": case "Sig_Summary3_ClsA_HRMS_Avg": case "Sig_Summary3_ClsA_CURRENT_SEQUENCE": case "Sig_Summary3_ClsA_CREST_Pxy_MinMax": case "Sig_Summary3_ClsA_CREST_Px_MinMax": case "Sig_Summary3_ClsA_CREST_Avg": case "Sig_Summary3_ClsA_PHASORS_ANGLE_Px_MinMax": case "Sig_Summary3_ClsA_PHASORS_ANGLE_Pxy_MinMax": case "Sig_Summary3_ClsA_PHASORS_ANGLE_Avg":
                    case "Sig_Summary2_ClsA_VOLTAGE_SEQUENCE": case "Sig_Summary2_ClsA_UNDER_DEVIATION_Pxy_MinMax": case "Sig_Summary2_ClsA_UNDER_DEVIATION_Px_MinMax": case "Sig_Summary2_ClsA_UNDER_DEVIATION_Avg": case "Sig_Summary2_ClsA_UNBALANCE_Avg": case "Sig_Summary2_ClsA_UNBALANCE": case "Sig_Summary2_ClsA_THD_Pxy_MinMax": case "Sig_Summary2_ClsA_THD_Px_MinMax": case "Sig_Summary2_ClsA_THD_Avg": case "Sig_Summary2_ClsA_RMS_Pxy_MinMax": case "Sig_Summary2_ClsA_RMS_Px_MinMax": case "Sig_Summary2_ClsA_RMS_Avg": case "Sig_Summary2_ClsA_POWER_REACTIVE_Pxy": case "Sig_Summary2_ClsA_POWER_REACTIVE_Px": case "Sig_Summary2_ClsA_POWER_REACT_FUND_Pxy": case "Sig_Summary2_ClsA_POWER_REACT_FUND_Px": case "Sig_Summary2_ClsA_POWER_REACT_HARM_Px": case "Sig_Summary2_ClsA_POWER_REACT_HARM_Pxy": case "Sig_Summary2_ClsA_POWER_FACTOR_Pxy": case "Sig_Summary2_ClsA_POWER_FACTOR_Px": case "Sig_Summary2_ClsA_POWER_FACT_FUND_Pxy": case "Sig_Summary2_ClsA_POWER_FACT_FUND_Px": case "Sig_Summary2_ClsA_POWER_FACT_HARM_Pxy": case "Sig_Summary2_ClsA_POWER_FACT_HARM_Px": case "Sig_Summary2_ClsA_POWER_APPARENT_Pxy": case "Sig_Summary2_ClsA_POWER_APPARENT_Px": case "Sig_Summary2_ClsA_POWER_APP_FUND_Pxy": case "Sig_Summary2_ClsA_POWER_APP_FUND_Px": case "Sig_Summary2_ClsA_POWER_APP_HARM_Px": case "Sig_Summary2_ClsA_POWER_APP_HARM_Pxy": case "Sig_Summary2_ClsA_POWER_ACTIVE_Pxy": case "Sig_Summary2_ClsA_POWER_ACTIVE_Px": case "Sig_Summary2_ClsA_POWER_ACT_FUND_Pxy": case "Sig_Summary2_ClsA_POWER_ACT_FUND_Px": case "Sig_Summary2_ClsA_POWER_ACT_HARM_Pxy": case "Sig_Summary2_ClsA_POWER_ACT_HARM_Px": case "Sig_Summary2_ClsA_OVER_DEVIATION_Pxy_MinMax": case "Sig_Summary2_ClsA_OVER_DEVIATION_Px_MinMax": case "Sig_Summary2_ClsA_OVER_DEVIATION_Avg": case "Sig_Summary2_ClsA_KFACTOR_Pxy": case "Sig_Summary2_ClsA_KFACTOR_Px": case "Sig_Summary2_ClsA_HRMS_Pxy_MinMax": case "Sig_Summary2_ClsA_HRMS_Px_MinMax": case "Sig_Summary2_ClsA_HRMS_Avg": case "Sig_Summary2_ClsA_CURRENT_SEQUENCE": case "Sig_Summary2_ClsA_CREST_Pxy_MinMax": case "Sig_Summary2_ClsA_CREST_Px_MinMax": case "Sig_Summary2_ClsA_CREST_Avg": case "Sig_Summary2_ClsA_PHASORS_ANGLE_Px_MinMax": case "Sig_Summary2_ClsA_PHASORS_ANGLE_Pxy_MinMax": case "Sig_Summary2_ClsA_PHASORS_ANGLE_Avg":
                    case "Sig_Summary1_Frequency_10_Sec": case "Sig_Summary1_ClsA_VOLTAGE_SEQUENCE": case "Sig_Summary1_ClsA_UNDER_DEVIATION_Pxy_MinMax": case "Sig_Summary1_ClsA_UNDER_DEVIATION_Px_MinMax": case "Sig_Summary1_ClsA_UNDER_DEVIATION_Avg": case "Sig_Summary1_ClsA_UNBALANCE_Avg": case "Sig_Summary1_ClsA_UNBALANCE": case "Sig_Summary1_ClsA_THD_Pxy_MinMax": case "Sig_Summary1_ClsA_THD_Px_MinMax": case "Sig_Summary1_ClsA_THD_Avg": case "Sig_Summary1_ClsA_RMS_Pxy_MinMax": case "Sig_Summary1_ClsA_RMS_Px_MinMax": case "Sig_Summary1_ClsA_RMS_Avg": case "Sig_Summary1_ClsA_POWER_REACTIVE_Pxy": case "Sig_Summary1_ClsA_POWER_REACTIVE_Px": case "Sig_Summary1_ClsA_POWER_REACT_FUND_Pxy": case "Sig_Summary1_ClsA_POWER_REACT_FUND_Px": case "Sig_Summary1_ClsA_POWER_REACT_HARM_Px": case "Sig_Summary1_ClsA_POWER_REACT_HARM_Pxy": case "Sig_Summary1_ClsA_POWER_FACTOR_Pxy": case "Sig_Summary1_ClsA_POWER_FACTOR_Px": case "Sig_Summary1_ClsA_POWER_FACT_FUND_Pxy": case "Sig_Summary1_ClsA_POWER_FACT_FUND_Px": case "Sig_Summary1_ClsA_POWER_FACT_HARM_Pxy": case "Sig_Summary1_ClsA_POWER_FACT_HARM_Px": case "Sig_Summary1_ClsA_POWER_APPARENT_Pxy": case "Sig_Summary1_ClsA_POWER_APPARENT_Px": case "Sig_Summary1_ClsA_POWER_APP_FUND_Pxy": case "Sig_Summary1_ClsA_POWER_APP_FUND_Px": case "Sig_Summary1_ClsA_POWER_APP_HARM_Pxy": case "Sig_Summary1_ClsA_POWER_APP_HARM_Px": case "Sig_Summary1_ClsA_POWER_ACTIVE_Pxy": case "Sig_Summary1_ClsA_POWER_ACTIVE_Px": case "Sig_Summary1_ClsA_POWER_ACT_FUND_Pxy": case "Sig_Summary1_ClsA_POWER_ACT_FUND_Px": case "Sig_Summary1_ClsA_POWER_ACT_HARM_Px": case "Sig_Summary1_ClsA_POWER_ACT_HARM_Pxy": case "Sig_Summary1_ClsA_OVER_DEVIATION_Pxy_MinMax": case "Sig_Summary1_ClsA_OVER_DEVIATION_Px_MinMax": case "Sig_Summary1_ClsA_OVER_DEVIATION_Avg": case "Sig_Summary1_ClsA_KFACTOR_Pxy": case "Sig_Summary1_ClsA_KFACTOR_Px": case "Sig_Summary1_ClsA_HRMS_Pxy_MinMax": case "Sig_Summary1_ClsA_HRMS_Px_MinMax": case "Sig_Summary1_ClsA_HRMS_Avg": case "Sig_Summary1_ClsA_CURRENT_SEQUENCE": case "Sig_Summary1_ClsA_CREST_Pxy_MinMax": case "Sig_Summary1_ClsA_CREST_Px_MinMax": case "Sig_Summary1_ClsA_CREST_Avg": case "Sig_Summary1_ClsA_PHASORS_ANGLE_Px_MinMax": case "Sig_Summary1_ClsA_PHASORS_ANGLE_Pxy_MinMax": case "Sig_Summary1_ClsA_PHASORS_ANGLE_Avg":
                        total.ClassA1012BaseSummariesUsedSizeInMB += tableData.UsedDataSize;
                        // The ClsA tables of the three levels, plus the level-1 and level-3
                        // ten-second frequency tables, share this group. Its index, unused and
                        // reserved sizes are added here after the used size on the line above.
                        total.ClassA1012BaseSummariesIndexInMB += tableData.IndexSize;
                        total.ClassA1012BaseSummariesUnusedInMB += tableData.UnusedSize;
                        total.ClassA1012BaseSummariesReservedInMB += tableData.ReservedSize;
                        continue;

                    // The three ClsA harmonics names are listed one per line, but they share one
                    // branch just like the single-line lists above.
                    case "Sig_Summary3_ClsA_Harmonics":
                    case "Sig_Summary2_ClsA_Harmonics":
                    case "Sig_Summary1_ClsA_Harmonics":
                        total.ClassA1012HarmonicsSummariesUsedSizeInMB += tableData.UsedDataSize;
                        total.ClassA1012HarmonicsSummariesIndexInMB += tableData.IndexSize;
                        total.ClassA1012HarmonicsSummariesUnusedInMB += tableData.UnusedSize;
                        total.ClassA1012HarmonicsSummariesReservedInMB += tableData.ReservedSize;
                        continue;

                    // Summary index tables are not given a group of their own; they are added to
                    // the other-tables totals, the same as the default branch.
                    case "Sig_Summary3_Index2": case "Sig_Summary3_Index1":
                    // Level 2 lists Index1 and Index2 only. A Sig_Summary2_Index3 table would
                    // still reach the other-tables totals through the default branch, so the
                    // result would not change.
                    case "Sig_Summary2_Index2": case "Sig_Summary2_Index1":
                    // Level 1 also lists Index3. All seven index names add to the same four
                    // other-tables fields as the default branch.
                    case "Sig_Summary1_Index3": case "Sig_Summary1_Index2": case "Sig_Summary1_Index1":
                        total.OtherTablesSizeInMB += tableData.UsedDataSize;
                        total.OtherTablesIndexSizeInMB += tableData.IndexSize;
                        total.OtherTablesUnusedInMB += tableData.UnusedSize;
                        total.OtherTablesReservedInMB += tableData.ReservedSize;
                        continue;

                    // Only the level-1 statistics table has a name here. A statistics table for
                    // another level would be counted under other tables.
                    case "Sig_Summary1_Statistics":
                        total.StatisticsParametersUsedSizeInMB += tableData.UsedDataSize;
                        total.StatisticsParametersIndexInMB += tableData.IndexSize;
                        total.StatisticsParametersUnusedInMB += tableData.UnusedSize;
                        total.StatisticsParametersReservedInMB += tableData.ReservedSize;
                        continue;

                    // Raw binary tables and the recalculation table share the binaries group.
                    case "Sig_Binary_ToleranceValues": case "Sig_Binary_NormalValues": case "Sig_Binary_MultiplierValues": case "Sig_Binary_FactorValues": case "Sig_Binary": case "Sig_Binary_IODigitalInputDescriptorGroup": case "Sig_Binary_IODigitalInputDescriptor": case "Sig_Recalc":
                        // These sizes go to the binaries group only. Their index, unused and
                        // reserved parts are kept apart from the summary groups, as in the other
                        // branches.
                        total.BinariesUsedSizeInMB += tableData.UsedDataSize;
                        total.BinariesIndexSizeInMB += tableData.IndexSize;
                        total.BinariesUnusedInMB += tableData.UnusedSize;
                        total.BinariesReservedInMB += tableData.ReservedSize;
                        continue;

                    // Event, event-template and event-trigger tables are gathered into the event
                    // group.
                    case "EvTrig_Triggers": case "EvTrig_TriggeredJobs": case "EvTrig_PendingEvents": case "EvTrig_JobParameters": case "EvTrig_JobDetails": case "EvTemplate_Parameters": case "EvTemplate_Header": case "EvTemplate_Events": case "Ev_SystemEvents": case "Ev_PQEvents": case "Ev_JobsEvents": case "Ev_EventsDefinitions": case "Ev_Events": case "Ev_EventParamValues": case "Ev_EventParams": case "Ev_ComponentIDs":
                        // Event-related tables add their sizes to the four event totals, which
                        // have no further split by event kind.
                        total.EventSizeInMB += tableData.UsedDataSize;
                        total.EventIndexSizeInMB += tableData.IndexSize;
                        total.EventUnusedInMB += tableData.UnusedSize;
                        total.EventReservedInMB += tableData.ReservedSize;
                        continue;

                    // This explicit list adds to the same four fields as the default branch, so
                    // removing a name from it would leave every total unchanged. It records which
                    // scheduler, data and configuration tables are expected to land here.
                    case "Sig_SupportedParameters": case "Scd_Triggers_Simple": case "Scd_Triggers_Cron": case "Scd_Triggers_Blob": case "Scd_Triggers": case "Scd_TriggerListeners": case "Scd_PausedTriggerGroups": case "Scd_JobParameters": case "Scd_JobListeners": case "Scd_JobDetails": case "Scd_FiredTriggers": case "Scd_Calendars": case "Dat_Temperature": case "Dat_PQZipFiles": case "Dat_PQZipDirectories": case "Dat_ParameterClasses": case "Dat_Flickering": case "Dat_Energy": case "Dat_DeviceInfo": case "Dat_Compliance": case "Dat_Attributes": case "Conf_DatabaseInfo": case "Conf_Configurations": case "info.Name": case "Dat_Params":
                        total.OtherTablesSizeInMB += tableData.UsedDataSize;
                        total.OtherTablesIndexSizeInMB += tableData.IndexSize;
                        total.OtherTablesUnusedInMB += tableData.UnusedSize;
                        total.OtherTablesReservedInMB += tableData.ReservedSize;
                        continue;

                    default:
                        // The default branch takes every unmatched name, including any that
                        // differs from a listed name only by letter case.
                        total.OtherTablesSizeInMB += tableData.UsedDataSize;
                        total.OtherTablesIndexSizeInMB += tableData.IndexSize;
                        total.OtherTablesUnusedInMB += tableData.UnusedSize;
                        total.OtherTablesReservedInMB += tableData.ReservedSize;
                        continue;
                }
            }

            // The returned object holds the grand totals and every group sum for this single pass
            // over the table list.
            return total;
        }
        
        public FENROBEX.Node.RealTimeData.RealTimeDataController RealTimeDataController
        {
            // Returns the controller created in the constructor, without a running check.
            get { return _RealTimeDataController; }
        }

        /// <summary>
        /// Returns whatever the real-time controller holds as the last value for the parameter.
        /// Unlike most members here, it does not check whether the component is running.
        /// </summary>
        public FENROBEX.Node.RealTimeData.ValueAndTimeObject GetRealTimeData(FENROBEX.Server.Common.Node.RealTimeDataParameterCode ParameterName)
        {
            // Delegates to the controller. What comes back for a parameter that has no stored
            // value yet is decided by the controller.
            return _RealTimeDataController.GetLastParameterValue(ParameterName);
        }

        /// <summary>
        /// The code translator of the data-access layer is initialized when the component is
        /// starting.
        /// </summary>
        protected override void OnStarting()
        {
            // Runs through the INodeDAL cast, the same DAL instance the rest of the node uses.
            this.DAL.InitCodeTranslator();
        }

        #region Service Initialization methods

        /// <summary>
        /// Works as a compare-and-set: the new status is written only when the stored status
        /// currently equals ConditionStatus. When the stored status cannot be read, nothing is
        /// written.
        /// </summary>
        internal void ChangeServiceInitializationStatus(
            SolsaVelServiceInitializationStatus ConditionStatus,
            SolsaVelServiceInitializationStatus NewStatus,
            ConfigParams ConfigParam)
        {
            // The read swallows all errors and returns null, for example when the component is not
            // running. In that case nothing is written.
            SolsaVelServiceInitializationStatus? ActualStatus = GetServiceInitializationStatus(ConfigParam);
            if (ActualStatus.HasValue && ActualStatus.Value == ConditionStatus)
            {
                // Example: with ConditionStatus Auto_Start and NewStatus Manual_Stopped, a stored
                // "Auto_Start" is replaced by "Manual_Stopped", while a stored "Manual_Start" is
                // left alone.
                SaveServiceInitializationStatus(ConfigParam, NewStatus);
            }
        }

        /// <summary>
        /// Returns the stored status, falling back to the configured default when the stored string
        /// is not a name in the enum. It returns null whenever no valid status can be found.
        /// Enum.IsDefined is case-sensitive and needs an exact member name.
        /// </summary>
        internal SolsaVelServiceInitializationStatus? GetServiceInitializationStatus(ConfigParams ConfigParam)
        {
            try
            {
                // GetConfiguration throws while the component is stopped. The catch below turns
                // that into a null result.
                string arg = GetConfiguration<string>(ConfigParam);

                // Enum.IsDefined with a string checks member names only. A stored numeric string
                // such as "1" fails here and triggers the default fallback. A null string makes
                // IsDefined throw, which yields null without the default being tried.
                if (!Enum.IsDefined(typeof(SolsaVelServiceInitializationStatus), arg))
                {
                    // The default is looked up for the same configuration key and must pass the
                    // same name check to be used.
                    arg = ConfigDefaults.GetDefaultValue<string>(ConfigParam);
                    if (!Enum.IsDefined(typeof(SolsaVelServiceInitializationStatus), arg))
                    {
                        // This exception is caught by the catch of this same method, so callers
                        // never see it. They only get null.
                        throw new InvalidOperationException(string.Format("the value '{0}' is not a valid value for ServiceInitializationStatus", arg));
                    }
                }
                // Parse cannot fail at this point, because the name has just passed IsDefined.
                return (SolsaVelServiceInitializationStatus)Enum.Parse(typeof(SolsaVelServiceInitializationStatus), arg);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The status is stored as the enum member name, which is the form
        /// GetServiceInitializationStatus parses back.
        /// </summary>
        internal void SaveServiceInitializationStatus(ConfigParams ConfigParam, SolsaVelServiceInitializationStatus Status)
        {
            // Goes through SetConfiguration, so it throws while the component is stopped and logs
            // the change or failure. The returned success flag is discarded.
            SetConfiguration(ConfigParam, Status.ToString());
        }

        #endregion

        /// <summary>
        /// Decides whether a background service should run. If the database cannot be reached, it
        /// returns false before any configuration is read, because the initialization status itself
        /// is stored in the database.
        /// </summary>
        protected override bool CheckIfServiceShouldBeRunning(BackgroundServiceHandler Service)
        {
            // The connection check comes before the type check, so with no database even an
            // unrecognized service type returns false instead of throwing.
            if (!DAL.CheckDatabaseConnection())
            {
                return false;
            }
            ConfigParams ConfigParam;
            // Each of the three registered services maps to its own initialization setting. Any
            // other service type throws, so a new background service must be added here as well as
            // in the constructor.
            if (Service is FTPAutoFileFetcher.FTPAutoFileFetcher) ConfigParam = ConfigParams.SERVICE_INITIALIZATION_STATUS__FTP_FILE_FETCHER;
            else if (Service is FENROBEX.Node.DataCoordinator.DataCoordinator) ConfigParam = ConfigParams.SERVICE_INITIALIZATION_STATUS__DATA_COORDINATOR;
            else if (Service is FENROBEX.SolsaVel.EventManager) ConfigParam = ConfigParams.SERVICE_INITIALIZATION_STATUS__EVENT_MANAGER;
            else throw new NotSupportedException();

            // A null status means the stored value and its default could not be read or parsed,
            // and the service is then kept stopped rather than started.
            var status = GetServiceInitializationStatus(ConfigParam);
            if (!status.HasValue)
            {
                return false;
            }

            // Both start and startOnce run the service, while disable and requestStart keep it
            // stopped. Any value added to the enum later reaches the default branch and throws.
            switch (status.Value)
            {
                // The Auto or Manual prefix does not affect the result; only the suffix does. Both
                // Start members return true and both Stopped members return false.
                case SolsaVelServiceInitializationStatus.Auto_Start:
                    return true;
                case SolsaVelServiceInitializationStatus.Auto_Stopped:
                    return false;
                case SolsaVelServiceInitializationStatus.Manual_Start:
                    return true;
                case SolsaVelServiceInitializationStatus.Manual_Stopped:
                    return false;
                default:
                    throw new NotSupportedException();
            }
        }
        
        /// <summary>
        /// Checks for integrity holes in the storage for signals.
        /// </summary>
        /// <param name="StartTime">Start date and time</param>
        /// <param name="EndTime">End of time to look for integrity holes in</param>
        /// <returns>
        /// The consistency value reported by the storage for the period.
        /// </returns>
        public double CheckDataConsistency(DateTime StartTime, DateTime EndTime)
        {
            // The storage check is run at millisecond summary resolution.
            if (!IsRunning)
            {
                throw new InvalidOperationException("Component is not running");
            }
            // The two times are passed unchanged with the Binary summary resolution. Nothing here
            // checks that StartTime precedes EndTime.
            return DAL.CheckDataConsistency(StartTime, EndTime, FENROBEX.Node.Common.Data.SummaryResolution.Binary);
        }

        /// <summary>
        /// Checks how much time it will take to recalculate signals under a given period.
        /// </summary>
        /// <param name="StartTime">Start date and time</param>
        /// <param name="EndTime">The end of the period in question</param>
        /// <returns>
        /// The time it should take to recalculate signals under a given period
        /// </returns>
        public long CheckRecalcDuraion(DateTime StartTime, DateTime EndTime)
        {
            if (!IsRunning)
            {
                throw new InvalidOperationException("Component is not running");
            }
            // The start and end go to the DAL as given, and the returned long is whatever the DAL
            // computes for that period.
            return DAL.CheckRecalcDuraion(StartTime, EndTime);
        }

        /// <summary>
        /// Wraps the single parameter in a list and reads its entry from the result. The indexer
        /// throws if the handler leaves that parameter out of its response.
        /// </summary>
        public object GetParameter(FENROBEX.Server.Common.Node.NodeParameter Parameter)
        {
            if (!IsRunning)
            {
                throw new InvalidOperationException("Component is not running");
            }
            // The list is sized for one entry, because only the single requested parameter is
            // added.
            var parameters = new List<FENROBEX.Server.Common.Node.NodeParameter>(1);
            parameters.Add(Parameter);
            // GetParameters checks the running state again, so the guard runs twice on this path.
            var result = GetParameters(parameters);
            return result[Parameter];
        }

        public Dictionary<FENROBEX.Server.Common.Node.NodeParameter, object> GetParameters(List<FENROBEX.Server.Common.Node.NodeParameter> Parameters)
        {
            if (!IsRunning)
            {
                throw new InvalidOperationException("Component is not running");
            }
            // The request is built with an empty Guid for calls made inside the process, and it
            // goes straight to the handler instead of through the protocol entry point.
            var Request = new FENROBEX.Server.Common.RequestResponse.Node.NodeGetParametersRequest(Guid.Empty);
            // A null list throws NullReferenceException at the foreach. An empty list sends a
            // request with no parameters.
            foreach (var param in Parameters)
            {
                Request.Parameters.Add(param);
            }
            // The handler receives this node and fills the response. The returned dictionary is
            // the response's own Parameters, passed back as is.
            var response = FENROBEX.Node.DataComposers.ParametersRequestHandler.GetParameters(Request, this);
            return response.Parameters;
        }

        /// <summary>
        /// Wraps the single parameter and value in a dictionary and returns that parameter's entry
        /// from the result. The indexer throws if the entry is missing.
        /// </summary>
        public object SetParameter(FENROBEX.Server.Common.Node.NodeParameter Parameter, object Value)
        {
            if (!IsRunning)
            {
                throw new InvalidOperationException("Component is not running");
            }
            // The dictionary holds exactly one entry, so SetParameters sends a one-parameter
            // request.
            var parameters = new Dictionary<FENROBEX.Server.Common.Node.NodeParameter, object>(1);
            parameters.Add(Parameter, Value);
            var result = SetParameters(parameters);
            return result[Parameter];
        }

        public Dictionary<FENROBEX.Server.Common.Node.NodeParameter, object> SetParameters(Dictionary<FENROBEX.Server.Common.Node.NodeParameter, object> Parameters)
        {
            if (!IsRunning)
            {
                throw new InvalidOperationException("Component is not running");
            }
            var Request = new FENROBEX.Server.Common.RequestResponse.Node.NodeSetParametersRequest(Guid.Empty);
            foreach (var param in Parameters)
            {
                // Keys come from a dictionary, so the source itself holds no duplicate parameters.
                Request.Parameters.Add(param.Key, param.Value);
            }
            // Values are applied by the static handler, which receives this node. The result
            // dictionary comes straight from the response.
            var response = FENROBEX.Node.DataComposers.ParametersRequestHandler.SetParameters(Request, this);
            return response.Parameters;
        }

        /// <summary>
        /// Sends exactly one operation and returns the response of the first result.
        /// </summary>
        public object RequestOperation(FENROBEX.Server.Common.Node.OperationRequestType OperationType, Dictionary<string, object> Parameters)
        {
            if (!IsRunning)
            {
                throw new InvalidOperationException("Component is not running");
            }
            var Request = new FENROBEX.Server.Common.RequestResponse.Node.NodeOperationRequest(Guid.Empty);
            // Exactly one operation is added, carrying the given type and the parameter dictionary
            // unchanged.
            Request.Operations.Add(new FENROBEX.Server.Common.RequestResponse.Common.OperationRequest<FENROBEX.Server.Common.Node.OperationRequestType>.Operation(OperationType, Parameters));
            var response = FENROBEX.Node.DataComposers.OperationRequestHandler.DoOperation(Request, this);
            // Only the first result is read. The call throws if the handler returns no results.
            return response.OperationsResults[0].Response;
        }

        /// <summary>
        /// This is an explicit interface implementation, so the status is reachable only through an
        /// ISolsaVelBase reference.
        /// </summary>
        FENROBEX.Server.Common.SolsaVel.SolsaVelStatus FENROBEX.Server.Common.SolsaVel.ISolsaVelBase.GetStatus()
        {
            // Returns the base Status without a running check, so it works in every state.
            return Status;
        }

        public override void ShrinkLogger()
        {
        }

        /// <summary>
        /// Any failure is rethrown as a plain Exception that does not wrap the original one, so its
        /// details are lost to the caller.
        /// </summary>
        public override void DeleteNullRows()
        {
            // The running check happens before the try, so a stopped component gets the specific
            // InvalidOperationException rather than the generic failure message.
            if (!IsRunning)
            {
                throw new InvalidOperationException("component is not running");
            }
            try
            {
                ((FENROBEX.Node.DAL.Database.DbNodeDAL)DAL).DeleteNullRows(null);
            }
            catch
            {
                // A DAL that is not DbNodeDAL fails the cast inside the try, and that
                // InvalidCastException is also reported through this same generic message.
                throw new Exception("Fail to delete null rows");
            }
        }
    }

}
