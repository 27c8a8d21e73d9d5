using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.ServiceModel;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Utils;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.DBFramework;
using System.Drawing;
using System.ServiceProcess;
using FENROBEX.Client.Winform.Utils;
using SolsaVel = FENROBEX.Server.Common.SolsaVel;
using RequestResponse = FENROBEX.Server.Common.RequestResponse;

namespace FENROBEX.Client.Winform.Utils
{
    /// <summary>
    /// Client-side record of one remote component. Subclasses supply the proxies and RefreshStatus;
    /// the base versions do nothing or return null.
    /// </summary>
    public abstract class SolsaVelRecord
    {
        public delegate void NotifyComponentDataChanged__delegate(string physicalName);

        public delegate void NotifyComponentStatusChanged__delegate(string physicalName,
                                                                    SolsaVel.SolsaVelStatus oldStatus,
                                                                    SolsaVel.SolsaVelStatus newStatus);

        #region " Constructors/Destructors "

        /// <summary>
        /// Component record built from an URL. Somewhat unusual since we do not know the name of the component
        /// </summary>
        /// <param name="URL"></param>
        public SolsaVelRecord(Uri URL)
        {
            _PhysicalName = string.Empty;
            _LogicalParent = string.Empty;
            _VirtualName = string.Empty;
            _FullAccessPath = string.Empty;
            _Version = null;
            _DatabaseVersion = null;
            _DataSourceType = DataSourceType.Unknown;
            _Status = SolsaVel.SolsaVelStatus.Uninitialized;
            _IsStatusValid = false;
            _IsDataBeingRefreshed = false;
            _IsStateBeingRefreshed = false;
            _Errors = new HashSet<SolsaVelRepository.ServiceModules>();
            _LastRefreshAttemptSW = new Stopwatch();
            _LastSuccessfulRefreshSW = new Stopwatch();
            _GeneralStatusRequestCache = null;
            
            // This constructor alone sets the server URL; the name fields stay empty because the
            // component is known only by its address.
            _ServerURL = URL;
            _Image = null;
            // A coordinate of -1 means no position is known; only records built from a component
            // info carry real coordinates.
            _X1 = -1;
            _Y1 = -1;
            _X2 = -1;
            _Y2 = -1;
        }

        /// <summary>
        /// Component record built from a Descriptor
        /// </summary>
        /// <param name="Descriptor"></param>
        public SolsaVelRecord(SolsaVelDescriptor Descriptor)
        {
            _PhysicalName = Descriptor.PhysicalName;
            _LogicalParent = Descriptor.LogicalParent;
            _VirtualName = Descriptor.VirtualName;
            _FullAccessPath = Descriptor.FullPath;
            _Version = Descriptor.Version;
            _DatabaseVersion = Descriptor.DatabaseVersion;
            // The descriptor's status is taken as is, but IsStatusValid stays false until a
            // refresh confirms it.
            _Status = Descriptor.Status;
            _DataSourceType = Descriptor.DataSourceType;
            _IsStatusValid = false;
            _IsDataBeingRefreshed = false;
            _IsStateBeingRefreshed = false;

            _Errors = new HashSet<SolsaVelRepository.ServiceModules>();
            _LastRefreshAttemptSW = new Stopwatch();
            _LastSuccessfulRefreshSW = new Stopwatch();
            _GeneralStatusRequestCache = null;
            _ServerURL = null;
            _Image = null;
            _X1 = -1;
            _Y1 = -1;
            _X2 = -1;
            _Y2 = -1;
        }

        /// <summary>
        /// Component record. created from a comm. proxy
        /// </summary>
        public SolsaVelRecord(RequestComponentInfo ComponentInfo)
        {
            _PhysicalName = ComponentInfo.PhysicalName;
            _LogicalParent = ComponentInfo.LogicalParent;
            _VirtualName = ComponentInfo.VirtualName;
            _DataSourceType = ComponentInfo.DataSourceType;

            _FullAccessPath = string.Empty;
            _Version = null;
            _DatabaseVersion = null;
            _Status = SolsaVel.SolsaVelStatus.Uninitialized;
            _IsStatusValid = false;
            _Errors = new HashSet<SolsaVelRepository.ServiceModules>();
            _IsDataBeingRefreshed = false;
            _IsStateBeingRefreshed = false;

            _LastRefreshAttemptSW = new Stopwatch();
            _LastSuccessfulRefreshSW = new Stopwatch();
            _GeneralStatusRequestCache = null;
            _ServerURL = null;
            _Image = null;
            _X1 = ComponentInfo.X1;
            _Y1 = ComponentInfo.Y1;
            _X2 = ComponentInfo.X2;
            _Y2 = ComponentInfo.Y2;
        }

        #endregion

        protected SolsaVelServerRecord _Server;
        public SolsaVelServerRecord RelatedServer
        {
            get
            {
                return _Server;
            }
            set
            {
                _Server = value;
            }
        }

        public bool IsUpgradeRequired
        {
            get
            {
                return _Status == SolsaVel.SolsaVelStatus.UpgradeRequired;
            }
        }

        protected double _X1;
        protected double _Y1;
        protected double _X2;
        protected double _Y2;
        public double X1
        {
            get { return _X1; }
            set { _X1 = value; }
        }

        public double Y1
        {
            get { return _Y1; }
            set { _Y1 = value; }
        }

        public double X2
        {
            get { return _X2; }
            set { _X2 = value; }
        }

        public double Y2
        {
            get { return _Y2; }
            set { _Y2 = value; }
        }

        protected Image _Image;

        /// <summary>
        /// Represents the Image modeling the component, as a Thumbnail.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public Image ComponentImage
        {
            get
            {
                return _Image;
            }
            set
            {
                _Image = value;
            }
        }

        protected Uri _ServerURL;

        /// <summary>
        /// Represents the URL of the server to which the component belongs. Indicated only for servers.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public Uri ServerURL
        {
            get
            {
                return _ServerURL;
            }
            set
            {
                _ServerURL = value;
            }
        }

        protected string _LogicalParent;

        /// <summary>
        /// Represents the Parent (logical parent) of the component. 
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string LogicalParent { get { return _LogicalParent; } set { _LogicalParent = value; } }

        protected string _PhysicalParent;

        /// <summary>
        /// Represents the Parent (Physical parent) of the component. 
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string PhysicalParent { get { return _PhysicalParent; } set { _PhysicalParent = value; } }

        protected string _VirtualName;

        /// <summary>
        /// Represents the virtual name of the component
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string VirtualName
        {
            get
            {
                return _VirtualName;
            }
        }

        protected string _FullAccessPath;

        /// <summary>
        /// Contains the full path to access the shared object.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string FullAccessPath
        {
            get { return _FullAccessPath; }
            set { _FullAccessPath = value; }
        }

        
        protected DataSourceType  _DataSourceType;
        public DataSourceType DataSourceType
        {
            get { return _DataSourceType; }
            set { _DataSourceType = value; }
        }

        /// <summary>
        /// For a component: refresh the Status values and Version from the server
        /// For a database: refresh the Status values and Version + statistics from the server
        /// </summary>
        /// <remarks></remarks>
        public void RefreshData()
        {
            #region "Common fields retrieval"
            // The check and the set are done under one lock so that two callers cannot both start
            // a refresh. Note the flag is cleared by the subclass's RefreshStatus, or below when
            // no refresh is queued.
            lock (_RefreshLock)
            {
                if (_IsDataBeingRefreshed)
                {
                    return;
                }
                _IsDataBeingRefreshed = true;
            }

            // If status updates are turned off, no refresh is queued and the flag is cleared so
            // later refreshes can run.
            if (Globals.ActivateStatusUpdate)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(RefreshStatus));
            }
            else
            {
                _IsDataBeingRefreshed = false;
            }
            #endregion
        }

        /// <summary>
        /// Refresh the general status of the component
        /// </summary>
        /// <remarks></remarks>
        public void RefreshGeneralStatus()
        {
            if (Globals.ActivateStatusUpdate == true)
            {
                // Unlike RefreshData, this has no in-progress guard, so repeated calls can run
                // several status requests at once.
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.RefreshComponentStatus));
            }
        }


        protected string _PhysicalName;

        /// <summary>
        /// Represent the physical name of the component
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string PhysicalName
        {
            get { return _PhysicalName; }
        }


        protected volatile bool _IsStatusValid;

        /// <summary>
        /// Indicate if the status as retrieved from the internal data is valid
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool IsStatusValid
        {
            get { return _IsStatusValid; }
        }

        /// <summary>
        /// Indicates if the component is running
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool IsRunning
        {
            get
            {
                return _Status == SolsaVel.SolsaVelStatus.Running;
            }
        }

        /// <summary>
        /// Indicates if the component is loading
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool IsLoading
        {
            get
            {
                return _Status == SolsaVel.SolsaVelStatus.Loading;
            }
        }


        // The next group of field define a common set of basic properties for all monitored components
        protected HashSet<SolsaVelRepository.ServiceModules> _Errors;

        /// <summary>
        /// Status of the last validation process according to the type
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool HasError
        {
            get { return _Errors.Count > 0; }
        }

        protected volatile bool _IsDataBeingRefreshed;
        protected volatile bool _IsStateBeingRefreshed;

        /// <summary>
        /// Indicates that the data is being refresh
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool IsDataBeingRefreshed
        {
            get { return _IsDataBeingRefreshed; }
        }

        protected object _RefreshLock = new object();
        protected object _RefreshStateLock = new object();
        protected Stopwatch _LastRefreshAttemptSW;

        /// <summary>
        /// Represent the duration of the last refresh attempt
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public TimeSpan LastRefreshAttemptDuration
        {
            get { return _LastRefreshAttemptSW.Elapsed; }
        }

        protected Stopwatch _LastSuccessfulRefreshSW;

        /// <summary>
        /// Indicate the duration since successful refresh
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public Stopwatch LastSuccessfulRefreshSW
        {
            get { return _LastSuccessfulRefreshSW; }
        }

        protected Version _Version;

        /// <summary>
        /// Represent the version of the component
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public Version Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        /// <summary>
        /// Verify if the database version is compatitble with the application.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks>There is no concept of DB version for the Device Server ex d4. Hence the COM needs to accomodate for that.
        /// It has been done for the Device Server because we know that d4 as not set a dbversion in the FF. If the deviceserver type on the Manager
        /// is changed to MSSQL or SQLite with that 'standalone' component, we will receive a NotSpecifiedDatabasVersion meaning that the com will fail to update
        /// the side of the WPS.(Added because DBVersion is null in general status response of the DS).
        /// </remarks>
        protected Version _DatabaseVersion;

        public Version DatabaseVersion
        {
            get { return _DatabaseVersion; }
        }


        #region "Service Status Code"

        protected volatile SolsaVel.SolsaVelStatus _Status;


        /// <summary>
        /// Represent the status of the component
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public SolsaVel.SolsaVelStatus Status
        {
            get { return _Status; }
            // The setter is private and raises the change event only on a real change, so setting
            // the same status twice notifies nobody.
            private set
            {
                SolsaVel.SolsaVelStatus OldStatus = _Status;

                if (_Status != value)
                {
                    _Status = value;
                    // The handler runs on the thread that set the status, often a pool thread, so
                    // subscribers must marshal to the UI themselves.
                    NotifyComponentStatusChanged(_PhysicalName, OldStatus, _Status);
                }
            }
        }
        
        protected RequestResponse.FENROBEXRequestGroup.FENROBEXRequest _GeneralStatusRequestCache;

        #endregion

        #region "SERVER/COMPONENT/DATABASE Status Retrieval Methods"

        /// <summary>
        /// Get the status of the parameter of the component from the server and return the results in the dictionary.
        /// </summary>
        /// <typeparam name="TStatusParameter"></typeparam>
        /// <param name="Param"></param>
        /// <param name="Timeout"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public Dictionary<TStatusParameter, object> GetStatus<TStatusParameter>(TStatusParameter Param, int Timeout)
        {
            // A single parameter is wrapped in a set so it can reuse the request builder that
            // takes many.
            HashSet<TStatusParameter> ParamsList = new HashSet<TStatusParameter>();
            ParamsList.Add(Param);

            RequestResponse.FENROBEXRequestGroup.FENROBEXRequest FENROBEXRequest = BuildStatusRequest<TStatusParameter>(ParamsList);

            RequestResponse.FENROBEXResponseGroup.FENROBEXResponse FENROBEXResponse;
            try
            {
                // Needs _Server set; a null server throws NullReferenceException, which the
                // handler below treats the same as an offline server.
                using (FENROBEXServerProxy Proxy = new FENROBEXServerProxy(_ServerURL, _Server.Binding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    FENROBEXResponse = Proxy.FENROBEXRequest(FENROBEXRequest);
                }
            }
            catch (NullReferenceException)
            {
                //Server is offline. Return an empty dictionary.
                return new Dictionary<TStatusParameter, object>();
            }
            catch (InvalidOperationException)
            {
                //Server is offline. Return an empty dictionary.
                return new Dictionary<TStatusParameter, object>();
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                //Handle communications issue.
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "A communication error occurred while trying to retrieve status from server.", "system");
                // Communication failures are logged and then rethrown, unlike the offline cases
                // above which return empty.
                throw;
            }
            catch (ServerException)
            {
                //Handle server-side issues.
                throw;
            }

            //The response should contain all the status data we need.
            if (FENROBEXResponse.ResponseItems.Count > 0)
            {
                //If the (first and only) response is an error message report that to the user.
                if (FENROBEXResponse.ResponseItems[0].ResponseData is ErrorResponse)
                {
                    return new Dictionary<TStatusParameter, object>();
                }
                else
                {
                    //Received the response to our status request. Cast it into
                    //our object and return the dictionary to the caller.
                    RequestResponse.Common.GetParametersResponse<TStatusParameter> Response = FENROBEXResponse.ResponseItems[0].ResponseData as RequestResponse.Common.GetParametersResponse<TStatusParameter>;
                    return Response.Parameters;
                }
            }
            else
            {
                //...this should not happen
                return new Dictionary<TStatusParameter, object>();
            }
        }

        #endregion

        /// <summary>
        /// Contains the database statistics. Must te redefined by the child objects.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public virtual DatabaseDataStatisticBase GetDatabaseStatistics()
        {
            return null;
        }

        /// <summary>
        /// Refresh the status of the component/server from the internal data. Must be redefined by the various child objects.
        /// </summary>
        /// <param name="Obj"></param>
        /// <remarks></remarks>
        virtual protected void RefreshStatus(object Obj)
        {
            //NOTE: If the child object does not redefine this routine, the child may be invalid.
        }

        #region " Status Retrieval Functions "

        /// <summary>
        /// Build a request using the parameter set of the object.
        /// </summary>
        /// <typeparam name="TCompParameter"></typeparam>
        /// <param name="ParamsList"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        protected RequestResponse.FENROBEXRequestGroup.FENROBEXRequest BuildStatusRequest<TCompParameter>(HashSet<TCompParameter> ParamsList)
        {
            //Create the GetParameterRequest with the params we want.
            RequestResponse.Common.GetParametersRequest<TCompParameter> GetParamsRequest = new
                    RequestResponse.Common.GetParametersRequest<TCompParameter>(Guid.Empty);

            foreach (TCompParameter p in ParamsList)
            {
                GetParamsRequest.Parameters.Add(p);
            }

            //Place the request in the request wrapper --nested beans FTW!--
            RequestResponse.FENROBEXRequestGroup.FENROBEXRequest FENROBEXRequest = new RequestResponse.FENROBEXRequestGroup.FENROBEXRequest();
            RequestResponse.FENROBEXRequestGroup.RequestItem Item = new RequestResponse.FENROBEXRequestGroup.RequestItem();
            // The request targets this component by physical name; an empty name, as from the URL
            // constructor, targets none.
            Item.TargetComponents.Add(_PhysicalName);
            Item.RequestData = GetParamsRequest;
            FENROBEXRequest.RequestItems.Add(Item);

            return FENROBEXRequest;
        }

        private void RefreshComponentStatus(object obj)
        {
            // Naming a pool thread carries over to later work items on that thread; a second
            // assignment to a thread's name throws, so the name is set only when none is set.
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "RefreshComponentStatus";
            }
            SolsaVel.SolsaVelStatus ComponentStatus;

            try
            {
                ISolsaVelBase ComponentStatusProxy = GetComponentStatusProxy();
                if (ComponentStatusProxy == null)
                {
                    // A subclass with no status proxy leaves the status unchanged.
                    return;
                }
                else
                {
                    ComponentStatus = ComponentStatusProxy.GetStatus();

                }
                this.Status = ComponentStatus;
            }
            catch
            {
            }
        }

        #endregion

        #region " Proxy Functions "

        virtual protected ISolsaVelBase GetProxy()
        {
            return null;
        }
        virtual protected ISolsaVelBase GetStatusProxy()
        {
            return null;
        }

        virtual protected ISolsaVelBase GetComponentStatusProxy()
        {
            return null;
        }

        #endregion

        virtual protected void CheckHasError()
        {
        }

        #region " Notification Events "

        public event NotifyComponentDataChanged__delegate eComponentDataChanged;

        protected void NotifyComponentDataChanged()
        {
            if (eComponentDataChanged != null)
            {
                eComponentDataChanged(_PhysicalName);
            }
        }

        public event NotifyComponentStatusChanged__delegate eComponentStatusChanged;

        protected void NotifyComponentStatusChanged(string physicalName, SolsaVel.SolsaVelStatus oldStatus, SolsaVel.SolsaVelStatus newStatus)
        {
            if (eComponentStatusChanged != null)
            {
                // The event is read twice, so a handler removed between the null check and the
                // call can cause a NullReferenceException.
                eComponentStatusChanged(_PhysicalName, oldStatus, newStatus);
            }
        }
        #endregion

    }
}
