/*
 * Manages this server's components as a lazily created singleton service. It keeps local
 * components, remote components, directly connected remote servers and the servers reached through
 * them in separate Guid-keyed dictionaries, each guarded by its own ReaderWriterLockSlim. The
 * constructor registers the periodic refresh and whitelist operations with the base service. Init
 * then prepares the server and sets the service status. AddComponent routes a configuration to the
 * virtual or physical creation path. AddComponentToRemoteServer forwards an add request to a known
 * remote server and caches the component it reports, and AddVirtualComponent builds a new virtual
 * component with its own folders and database. All three add methods throw until _serverDAL has
 * been set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceModel.Security;
using System.Threading;
using System.Timers;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components.VirtualComponent;
using FENROBEX.Server.DataBase.ComponentDAL;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Notifications;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Service;
using FENROBEX.Server.Components;
using System.IO.Compression;
using myFileInfo = System.IO.FileInfo;
using TelroLor;
using FENROBEX.Compression;
using Convert = System.Convert;


namespace FENROBEX.Server.Managers.Components
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class SolsaVelsManager : FENROBEX.Service.FENROBEXService
    {      
		#region const

        /// <summary>
        /// Fixed folder names for the server's on-disk layout; only the names are defined here.
        /// </summary>
        private const
            string SERVERS_FOLDER = "FENROBEXServers";

        private const
             string COMPONENTS_FOLDER = "SolsaVels";

		private const
            string INCOMING_FOLDER = "Incoming";

		private const
	        string INCOMING2_FOLDER = "Incoming2";

		private const
            string BAD_FILES_FOLDER = "BadFiles";

		private const
            string BACKUP_FOLDER = "Backup";

		private const
            string TEMP_FOLDER = "Temp";

		private const
			string LINE_DIAGRAMS_FOLDER = "Line Diagrams";

		private const
			string ELECTRIC_DIAGRAMS_FOLDER = "Electric Diagrams";

        private const
            string DB_FOLDER = "DB";

		private const
	        string REPORTS_FOLDER = "Reports";

		/// <summary>
		/// Default values for a new component's name and for standard device login and download
		/// path, as plain text literals.
		/// </summary>
		private const
            string COMPONENT_DEFAULT_NAME = "FENROBEX Component";

		private const
			string STD_DEVICE_USERNAME_DEFAULT = "PQZ";

		private const 
			string STD_DEVICE_PASSWORD_DEFAULT = "PQZPQZ";

        private const
            string STD_FILE_DOWNLOAD_DIRECTORY_PATH_DEFAULT = "/PQZDA_";

        /// <summary>
        /// Network settings and identification strings kept as compile-time constants, so changing
        /// them means rebuilding.
        /// </summary>
        private const
            int PORT = 885;

        private const
            int SEND_TIMEOUT = 2000;

        private const
            int RECEIVE_TIMEOUT = 2000;

        private const
            string SIGNATURE = "ElG4BPro";

		private const
			string PQZ_PROTOCOL_DEFAULT_NAME = "PQZ_V1";

		/// <summary>
		/// Unit model identifiers grouped by family: the G4 fixed models, the portable models and
		/// the gateway.
		/// </summary>
		private const string G4_FIX = "G4_Fix";
		private const string G4_FIX_00 = "G4400";
		private const string G4_FIX_10 = "G4410";
		private const string G4_FIX_20 = "G4420";
		private const string G4_FIX_30 = "G4430";

		private const string G4_PORTABLE = "G4_Portable";
		private const string G4_PORTABLE_3 = "G3500";
		private const string G4_PORTABLE_4 = "G4500";
		private const string TELBETEC_GATEWAY = "Telbetec";

		/// <summary>
		/// The unit type key for pure three-phase units, with two device name spellings that are
		/// matched to it.
		/// </summary>
		private const string PURE_3_PHASE_UNIT_TYPE = "Pure_3_Phase";
		private const string PURE_3_PHASE_DEVICE = "Pure 3ph";
		private const string PURE_3_PHASE_DEVICE_2 = "Pure 3phase";
		private const char UNIT_TYPE_SEPARATOR = '$';

		private const string G3_CONFIGURATION_FOLDER = "G3Extensions";
		private const string AUTO_COPMLIANCE = "AUTO";

		private const string STANDARD_HEADER = "STD_";

		private const string HARMONIC_HEADER = "MULTI_STD_";

	    /// <summary>
	    /// Holds two entries separated by a semicolon, each written as key type, bit size and
	    /// fingerprint.
	    /// </summary>
	    private const string
		    DEFAULT_SSHFINGERSRINTS = "ssh-rsa 2048 +j3eH5XNwA8L4OEa21VXkH2mZvcSvLFwkob3s+6hLig=;ssh-rsa 2048 dPxZsW7CauE2W5lcHny0aR16sbd6OhiI6V/DQ+fPAo0=";

        #endregion

        #region FENROBEXManager's operations

        /// <summary>
        /// Intervals passed to AddOperation in the constructor. They are instance fields rather
        /// than constants, and only the whitelist interval is readonly.
        /// </summary>
        private PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_REMOTE_COMPONENTS_LIST = PQZTimeSpan.FromSeconds(30);
        private PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_REMOTE_COMPONENTS_DATA = PQZTimeSpan.FromSeconds(30);
        private PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_REMOTE_SERVERS_LIST = PQZTimeSpan.FromSeconds(30);
        private PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_REMOTE_SERVERS_STATUS = PQZTimeSpan.FromMinutes(5);
        private PQZTimeSpan PERIODIC_TIME_FOR_UPDATE_REMOTE_EVENTS = PQZTimeSpan.FromSeconds(20);
        private PQZTimeSpan PERIODIC_TIME_FOR_DELETE_BACKUP_FOLDERS = PQZTimeSpan.FromMinutes(5);
		private PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_SERVER_DAL = PQZTimeSpan.FromMinutes(1);
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_WHITELIST = PQZTimeSpan.FromMinutes(60);


        #endregion //FENROBEXManager's operations
		#region Version

		/// <summary>
		/// The component version is written into each new virtual component's configuration as
		/// STD_DB_VERSION by AddVirtualComponent.
		/// </summary>
		private readonly Version SERVER_DB_VERSION = new Version(1, 0, 0, 17);//Change this version after changing server DB 

		private readonly Version COMPONENT_DB_VERSION = new Version(1, 0, 0, 48);  //Change this version after changing component DB 

		#endregion //Version
		#region var
		/// <summary>
		/// Local components keyed by component Guid; read and write through _localComponentsLock.
		/// </summary>
		private Dictionary<Guid, FENROBEXLocalComponent> _localComponents;
        private System.Threading.ReaderWriterLockSlim _localComponentsLock;

        /// <summary>
        /// Cancellation source for the refresh of non-connected components.
        /// </summary>
        private CancellationTokenSource _refreshNonConnectedCts;


        /// <summary>
        /// Servers this server talks to directly. AddComponentToRemoteServer looks here before it
        /// falls back to _remoteServersOfRemoteServers.
        /// </summary>
        private Dictionary<Guid, FENROBEXRemoteServer> _remoteServersDirectlyConnected;
        private System.Threading.ReaderWriterLockSlim _remoteServerOfDirectlyConnectedLock;


        /// <summary>
        /// Cache of components hosted on remote servers. AddComponentToRemoteServer adds entries
        /// here under the write lock.
        /// </summary>
        private Dictionary<Guid, FENROBEXRemoteComponent> _remoteComponents;
        private System.Threading.ReaderWriterLockSlim _remoteComponentsLock;


        /// <summary>
        /// Servers known only through a directly connected server, with their own lock.
        /// </summary>
        private Dictionary<Guid, FENROBEXRemoteServer> _remoteServersOfRemoteServers;
        private System.Threading.ReaderWriterLockSlim _remoteServersOfRemoteServersLock;

        /// <summary>
        /// Maps a component database name to its component Guid. It is guarded by a plain monitor
        /// object, not a reader-writer lock.
        /// </summary>
        private Dictionary<string, Guid> _componentDBNameToComponentGuid;
        private object _componentDBNameToComponentGuidLock;
        private FENROBEXManager _manager;
		private FENROBEXServerDAL _serverDAL;

	    /// <summary>
	    /// Request flags for the periodic operations; the constructor starts all of them as false.
	    /// </summary>
	    private bool _doRefreshRemoteComponentsListNow;

		private bool _doRefreshRemoteComponentsDataNow;

		private bool _doRefreshRemoteServerListNow;

		private bool _doRefreshRemoteServerStatusNow;

		private bool _doUpdateRemoteEventsNow;

		private bool _doCheckBackupDirectoryNow;

	    private bool _isServerExists;

	    /// <summary>
	    /// Components held separately for upgrade, keyed by Guid.
	    /// </summary>
	    private Dictionary<Guid, FENROBEXLocalComponent> _needToUpgradeComponents;

	    /// <summary>
	    /// Guids of components recorded as having no database.
	    /// </summary>
	    private HashSet<Guid> _componentsNoDataBase;
	    private bool _serverDBWasDeleted;
	    public bool IsPhysicalAndVirtualComponentsLoaded { get; private set; }
	    public bool IsRemoteServersLoaded { get; private set; }

        /// <summary>
        /// Retry counters and timers for reconnecting a server or components that have no database.
        /// The byte counters wrap past 255.
        /// </summary>
        private byte _numOfTimesTriedToRefreshNoDBServer = 0;
	    private byte _numOfTimesTriedToRefreshNoDBComps = 0;
	    private readonly TimeSpan NO_COMP_REFRESH_TIME_INTERVAL = TimeSpan.FromMinutes(1);
		private byte NUM_OF_TIMES_TRY_RECONNECT_NO_DB_COMPS = 6;
        private object _lockObj = new object();
        private System.Timers.Timer _tryReconnecthNoDBServerTimer = new System.Timers.Timer();
		private System.Timers.Timer _tryReconnecthNoDBCompTimer = new System.Timers.Timer();

        #endregion //var

		#region Constructors
		/// <summary>
		/// The constructor is private, so instances come only from Instance. It registers six
		/// operations, each identified by its SolsaVelsManagerOperation value cast to int and
		/// paired with its interval.
		/// </summary>
		private SolsaVelsManager(): base(FENROBEXServiceType.ComponentsManager.ToString())
        {
            _localComponents = new Dictionary<Guid, FENROBEXLocalComponent>();
            _localComponentsLock = new System.Threading.ReaderWriterLockSlim();

            _remoteServersDirectlyConnected = new Dictionary<Guid, FENROBEXRemoteServer>();
            _remoteServerOfDirectlyConnectedLock = new System.Threading.ReaderWriterLockSlim();

            _remoteComponents = new Dictionary<Guid, FENROBEXRemoteComponent>();
            _remoteComponentsLock = new System.Threading.ReaderWriterLockSlim();

            _remoteServersOfRemoteServers = new Dictionary<Guid, FENROBEXRemoteServer>();
            _remoteServersOfRemoteServersLock = new System.Threading.ReaderWriterLockSlim();

		    _componentsNoDataBase = new HashSet<Guid>();

            _componentDBNameToComponentGuid = new Dictionary<string, Guid>();
            _componentDBNameToComponentGuidLock = new object();

	        _needToUpgradeComponents = new Dictionary<Guid, FENROBEXLocalComponent>();
            

		    _doRefreshRemoteComponentsListNow = false;
		    _doRefreshRemoteComponentsDataNow = false;
		    _doRefreshRemoteServerListNow = false;
		    _doRefreshRemoteServerStatusNow = false;
		    _doUpdateRemoteEventsNow = false;
		    _doCheckBackupDirectoryNow = false;

		    _isServerExists = false;
		    _serverDBWasDeleted = false;
		    AddOperation((int) SolsaVelsManagerOperation.RefreshRemoteComponentsList, RefreshRemoteComponentsListOp, PERIODIC_TIME_FOR_REFRESH_REMOTE_COMPONENTS_LIST, false);
            AddOperation((int)SolsaVelsManagerOperation.RefreshRemoteComponentsData, RefreshRemoteComponentsConfigurationOp, PERIODIC_TIME_FOR_REFRESH_REMOTE_COMPONENTS_DATA, false);
            AddOperation((int)SolsaVelsManagerOperation.RefreshRemoteServerList, RefreshRemoteServersListOp, PERIODIC_TIME_FOR_REFRESH_REMOTE_SERVERS_LIST, true);
            AddOperation((int)SolsaVelsManagerOperation.RefreshRemoteServerStatus, RefreshRemoteServersStatus, PERIODIC_TIME_FOR_REFRESH_REMOTE_SERVERS_STATUS, true);
            AddOperation((int)SolsaVelsManagerOperation.RefreshServerDAL, RefreshServerDAL, PERIODIC_TIME_FOR_REFRESH_SERVER_DAL, true);
            AddOperation((int)SolsaVelsManagerOperation.RefreshServerWhiteList, CheckComponentsAgainstWhiteListOperation, PERIODIC_TIME_FOR_REFRESH_WHITELIST, false);
        }

        /// <summary>
        /// Double-checked locking: the outer null check skips the lock once the instance exists,
        /// and the inner check stops two threads that both saw null from each building an instance.
        /// </summary>
        public static SolsaVelsManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (_Lock)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new SolsaVelsManager();
                        }
                    }
                }

                return _Instance;
            }
        }
		#endregion //Constructors

		#region function

		/// <summary>
		/// InitializeServer runs first because the status decision reads whatever it left in
		/// _serviceStatus. A failed license check wins over everything. Otherwise NoConnectionToDB
		/// is kept, and any other status becomes NotReady. For example, a valid license plus a
		/// NoConnectionToDB status from InitializeServer leaves NoConnectionToDB in place.
		/// </summary>
		public override void Init()
        {
	        IsPhysicalAndVirtualComponentsLoaded = false;
	        InitializeServer(true, true);
	        if (FENROBEXGlobalConfigurations.Instance.IsServerIsLocalOrLicenseIsValid() == false)
		        _serviceStatus = FENROBEXServiceStatusEnum.LicenseNotFound;
	        else if (_serviceStatus != FENROBEXServiceStatusEnum.NoConnectionToDB)
		        _serviceStatus = FENROBEXServiceStatusEnum.NotReady;
            LoadWhiteList();
        }

        /// <summary>
        /// Stores the manager reference; nothing else here reads it.
        /// </summary>
        public void InitiateWithFENROBEXManager(FENROBEXManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// Validates the input, then chooses a creation path. If STD_COMPONENT_TYPE is absent,
        /// STD_UNIT_TYPE must be present and the component is treated as Physical. Only the
        /// presence of the unit type matters here; its value is not used.
        /// </summary>
        public FENROBEXLocalComponent AddComponent(ConfigurationParameterAndValueContainer compConfigurations, Guid session)
        {
			if (_serverDAL == null)
				throw new Exception("Server does not exist");
		    if (compConfigurations == null)
		        throw new ArgumentNullException("must initiate parameters");

		    WriteMessageLog("AddLocalComponent: Passed validation", EventLogEntryType.Information);

		    ComponentType compTYpe;
		    string unitType;
		    if (compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_TYPE, out compTYpe) == false)
		    {
			    if (compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_UNIT_TYPE, out unitType) == false)
				    throw new ErrorException(PQZStatus.InvalidConfig, "Must set unit type");
			    compTYpe = ComponentType.Physical;
		    }

		    // Every component type other than Virtual goes to the physical path.
		    if (compTYpe == ComponentType.Virtual)
			    return AddVirtualComponent(compConfigurations,session);

			else
			    return AddPhysicalComponent(compConfigurations,session);
        }

		/// <summary>
		/// Sends an AddComponent operation to a remote server and returns that server's first
		/// response record unchanged. The server can be either a directly connected one or one
		/// reached through another server.
		/// </summary>
		public FENROBEXRecordBase AddComponentToRemoteServer(ConfigurationParameterAndValueContainer compConfigurations, Guid remoteServerID, Guid sessionID)
		{
			if (_serverDAL == null)
				throw new Exception("Server does not exist");
			if (compConfigurations == null)
				throw new ArgumentNullException("must initiate parameters");

			// Locks are taken in a fixed order, with the directly-connected lock outside and the
			// remote-of-remote lock inside. Other code that holds both should nest them in the
			// same order.
			_remoteServerOfDirectlyConnectedLock.EnterReadLock();
			FENROBEXRemoteServer remoteServer;
			try
			{
				if (_remoteServersDirectlyConnected.TryGetValue(remoteServerID, out remoteServer) == false)
				{
					_remoteServersOfRemoteServersLock.EnterReadLock();
					try
					{
						// A server Guid that is in neither dictionary ends the call with an
						// exception before any request is sent.
						if (_remoteServersOfRemoteServers.TryGetValue(remoteServerID, out remoteServer) == false)
							throw new ArgumentNullException("Fail to find remote server");
					}
					finally
					{
						_remoteServersOfRemoteServersLock.ExitReadLock();
					}
				}
			}
			finally
			{
				_remoteServerOfDirectlyConnectedLock.ExitReadLock();
			}

			WriteMessageLog("AddLocalComponent: Passed validation", EventLogEntryType.Information);

			string unitType;
			// The unit type must be present, but the whole configuration container is what gets
			// forwarded.
			if (compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_UNIT_TYPE, out unitType) == false)
				throw new ErrorException(PQZStatus.InvalidConfig, "Must set unit type");


			// The request carries one operation record, so the reply is read only at index 0.
			FENROBEXRequest request = new FENROBEXRequest();
			OperationRequestRecord operationRecord = new OperationRequestRecord(null, OperationType.AddComponent, compConfigurations);
			request.AddRecord(operationRecord);

			FENROBEXResponse resPonse = remoteServer.Request(request);

			OperationResponseRecord record;
			// An ErrorRecord in place of an OperationResponseRecord is turned into an
			// ErrorException carrying the remote status.
			if ((record = resPonse.GetRecord(0) as OperationResponseRecord) == null)
			{
				ErrorRecord errorResult;
				if ((errorResult = resPonse.GetRecord(0) as ErrorRecord) != null)
					throw new ErrorException(errorResult.Status, "");
			}
			// The remote server's list is refreshed first, so TryGetComponent below can see the
			// component that was just created.
			remoteServer.RefreshRemoteComponentsList();

			string compIDString;
			// The new component's Guid comes from the result configuration. When it parses, the
			// component is cached only if it is not already known. The event is written whenever
			// the CompGuid string exists, even if it fails to parse.
			if (record.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.CompGuid, out compIDString))
			{
				Guid compID;
				string userName;
				if (Guid.TryParse(compIDString, out compID))
				{
					_remoteComponentsLock.EnterWriteLock();
					try
					{
						FENROBEXRemoteComponent remoteComponent;
						if (_remoteComponents.TryGetValue(compID, out remoteComponent) == false)
						{
							if (remoteServer.TryGetComponent(compID, out remoteComponent))
								_remoteComponents[compID] = remoteComponent;

						}
					}
					finally
					{
						_remoteComponentsLock.ExitWriteLock();
					}
				}

				userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
				Instance.WriteNewEventOnComponent(compIDString, EventClass.NewComponentWasAdded, userName);
			}

			return resPonse.GetRecord(0);
		}
        

		/// <summary>
		/// Creates a local virtual component that groups existing components. The steps run in this
		/// order: fill defaults, extract database settings, create folders and database, configure
		/// the component, then register it.
		/// </summary>
		public FENROBEXLocalComponent AddVirtualComponent(ConfigurationParameterAndValueContainer compConfigurations, Guid session)
		{
			if (_serverDAL == null)
				throw new Exception("Server does not exist");
			if (compConfigurations == null)
				throw new ArgumentNullException("must initiate parameters");

			WriteMessageLog("AddLocalComponent: Passed validation", EventLogEntryType.Information);

			// The component type is read as a byte only to prove the key exists; its value is not
			// used afterwards.
			byte compType;
			if (
				compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_TYPE, out compType) == false)
				throw new ErrorException(PQZStatus.InvalidConfig, "Must set component type");

			// Fills gaps from the Virtual33 unit defaults. A default is skipped if it has no value
			// itself. Otherwise it is added when the caller omitted the parameter or gave NoValue,
			// null or the NO_VALUE_STRING text. For example, a caller value of NoValue for a
			// parameter whose default is 10 leads to the default entry being added.
			var configManager = FENROBEXConfigurationManager.Instance;
			var unitTypeName = ComponentUnitTypeEnum.Virtual33.ToString();
			List<ConfigurationParameterAndValue> unitTypeParamList = configManager.GetAllUnitConfiguration(unitTypeName).ToList();

			foreach (ConfigurationParameterAndValue unitTypeParam in unitTypeParamList)
			{
				if (unitTypeParam.ConfigurationValue is NoValue || unitTypeParam.ConfigurationValue == null)
					continue;

				ConfigurationParameterAndValue configTypeParam;
				if (!compConfigurations.TryGetValue(unitTypeParam.ConfigurationParameter, out configTypeParam))
				{
					compConfigurations.Add(unitTypeParam);
				}
				else if (configTypeParam.ConfigurationValue is NoValue ||
						 configTypeParam.ConfigurationValue == null ||
						 configTypeParam.ConfigurationValue.ToString().Equals(NoValue.NO_VALUE_STRING))
				{
					compConfigurations.Add(unitTypeParam);
				}
			}
			
			//Create data base
			var dataBaseType = DataBaseType.SQLite;
			var dataSource = "source";
			var username = "user";
			var password = "pass";
			string dataBaseFileName = string.Empty;
			bool integratedSecurity = false;
			var masterCredentials = false;
			var noEncrypt = false;

			var dataBaseParam = StandardConfigurationMapping.Instance[StandardConfigurationEnum.DataBaseType];
			// If parsing fails, Enum.TryParse sets dataBaseType to the enum's default value,
			// replacing the SQLite initializer. The parameter is then removed so it is not kept in
			// the component's configuration.
			Enum.TryParse(compConfigurations.GetConfigurationValue<string>(dataBaseParam), out dataBaseType);
			compConfigurations.Remove(dataBaseParam);
			try
			{
				// Server credentials are read only when the type is not SQLite and the license
				// allows SQL servers; otherwise the placeholders stay. The three optional flags
				// are removed only when present.
				if (dataBaseType != DataBaseType.SQLite)
				{
					if (FENROBEXLicenseManager.Instance.SupportSQLServers)
					{
						var dataSourceParam =
							StandardConfigurationMapping.Instance[StandardConfigurationEnum.DataBaseServer];
						dataSource = compConfigurations.GetConfigurationValue<string>(dataSourceParam);
						compConfigurations.Remove(dataSourceParam);

						var usernameParam = StandardConfigurationMapping.Instance[StandardConfigurationEnum.DataBaseUsername];
						username = compConfigurations.GetConfigurationValue<string>(usernameParam);
						compConfigurations.Remove(usernameParam);

						var passwordParam = StandardConfigurationMapping.Instance[StandardConfigurationEnum.DataBasePassword];
						password = compConfigurations.GetConfigurationValue<string>(passwordParam);
						compConfigurations.Remove(passwordParam);

						var integratedSecurityParam =
							StandardConfigurationMapping.Instance[StandardConfigurationEnum.IntegratedSecurity];
						if (compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.IntegratedSecurity,
																		out integratedSecurity))
						{
							compConfigurations.Remove(integratedSecurityParam);
						}


						var masterCredentialsParam =
							StandardConfigurationMapping.Instance[StandardConfigurationEnum.IsMasterCredentialsDB];
						if (compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.IsMasterCredentialsDB,
																		out masterCredentials))
						{
							compConfigurations.Remove(masterCredentialsParam);
						}

						var noEncryptParam = StandardConfigurationMapping.Instance[StandardConfigurationEnum.NoEncryptDB];
						if (compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.NoEncryptDB, out noEncrypt))
						{
							compConfigurations.Remove(noEncryptParam);
						}
					}
				}
				else
				{
					// For SQLite the file name is optional and stays empty when absent.
					compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.DataBaseFileName, out dataBaseFileName);
				}
			}
			catch (Exception ex)
			{
				throw new ErrorException(PQZStatus.InvalidConfig, ex.Message);
			}


			// The default start ticks come from the local time zone's current UTC offset. For
			// example, at UTC+2 that offset is two hours. The value is added only when the caller
			// supplied none.
			var pqzStartTimeTicks = PQZTimeSpan.FromDateTimeTicks(TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.UtcNow).Ticks).TicksTelroLor;
			long suppliedStartTimeTicks;
			if (compConfigurations.TryGetConfigurationValue<long>(StandardConfigurationEnum.PQZStartTimeTicks, out suppliedStartTimeTicks) == false)
			{
				compConfigurations.AddParamWithValue(StandardConfigurationEnum.PQZStartTimeTicks, pqzStartTimeTicks);
			}
			string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(session);


			// ComponentsList is required. Each entry is parsed with new Guid, which throws
			// FormatException on malformed text.
			ListValuesContainer<string> compLists;
			if (compConfigurations.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.ComponentsList, out compLists) == false)
				throw new ErrorException(PQZStatus.InvalidConfig, "Must set component type");

			List<string> compIDList = compLists.ToList();

			List<SolsaVel> components = new List<SolsaVel>();
			List<Guid> componentIDs = new List<Guid>();
			// Every parsed Guid goes into componentIDs, but only components that TryGetComponent
			// finds go into components. The virtual component therefore keeps IDs of members that
			// are not loaded.
			foreach (string compIDString in compIDList)
			{
				Guid compID = new Guid(compIDString);
				componentIDs.Add(compID);
				SolsaVel comp;
				if (TryGetComponent(compID, true, true, out comp))
					components.Add(comp);
			}
			

			bool showSummary =
						FENROBEXConfigurationManager.Instance.IsUnitUseSummaryIfBinaryExists(ComponentUnitTypeEnum.Virtual33.ToString());
			

			WriteMessageLog("AddVirtualComponent: Parsed configuration", EventLogEntryType.Information);
			// A fresh Guid names the folders and the database. dataBaseFileName is passed by ref
			// so folder creation can supply the SQLite file path.
			Guid compIDValue = Guid.NewGuid();

			CreateVirtualComponentFolders(compIDValue, ref dataBaseFileName);
			WriteMessageLog("AddVirtualComponent: Folder is created", EventLogEntryType.Information);

			FENROBEXLocalComponentDAL compDAL;
			// If database creation fails, the folders just created are deleted and the original
			// exception is rethrown with its stack trace intact.
			try
			{
				compDAL = FENROBEXDataBaseManager.Instance.CreateComponentDB(dataBaseType, dataBaseFileName
						, GetComponentDataBaseName(compIDValue)
						, dataSource,
						username,
						password,
						false,
						integratedSecurity,
						masterCredentials,
						noEncrypt
														);
			}
			catch
			{
				DeleteComponentFolders(compIDValue);
				throw;
			}
			WriteMessageLog("AddLocalComponent: Database is created", EventLogEntryType.Information);

			FENROBEXVirtualComponent comp1 = new FENROBEXVirtualComponent(compIDValue, compDAL, componentIDs);
			comp1.InitComponentsInVirtualComp(components);
			comp1.IsShowSummaryWhenBinaryExists = showSummary;
			// Identity and version values are stamped into the configuration before it is applied,
			// so they become part of the component's stored settings.
			compConfigurations.AddParamWithValue(StandardConfigurationEnum.CompGuid, compIDValue.ToString());
			compConfigurations.AddParamWithValue(StandardConfigurationEnum.STD_DB_VERSION,
												 COMPONENT_DB_VERSION.ToString());
			compConfigurations.AddParamWithValue(StandardConfigurationEnum.PQZVersion,
												 Assembly.GetExecutingAssembly().GetName().Version.ToString());

			// Database server, username and password are removed again by base parameter. This
			// covers the SQLite path, where they were never extracted and removed above.
			compConfigurations.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseServer));
			compConfigurations.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseUsername));
			compConfigurations.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBasePassword));

			var detailsList = FENROBEXConfigurationManager.Instance.GetParameterDetailsList(ComponentUnitTypeEnum.Virtual33.ToString());
			// Parameter details for Virtual33 are inserted before the configuration is applied.
			if (detailsList != null && detailsList.Count > 0)
				comp1.InsertParameters(detailsList);

			bool isChangeAddOnAddress;
			comp1.SetConfigurationWithoutIsValidChange(compConfigurations, PQZDateTime.MinValue, out isChangeAddOnAddress);

			// The component is initiated and wired to the log and its root folder before being
			// registered with the server, tag map and security. The creation event is written
			// last, with the session's user name.
			comp1.Initiate();
			comp1.Log += WriteMessageLog;
			comp1.RootFolder = GetComponentRootFolder(compIDValue);
			AddComponentToServer(dataBaseType, comp1);
			AddComponentToTagMap(comp1);
			AddComponentToSecurity(comp1);

			Instance.WriteNewEventOnComponent(comp1.CompGuid.ToString(), EventClass.NewComponentWasAdded, userName);
			WriteMessageLog("AddVirtualComponent: Finished creating component", EventLogEntryType.Information);
			return comp1;


		}
		#endregion
	}
}
