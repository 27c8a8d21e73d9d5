/*
 * Acts as a client for one remote server reached over HTTP or HTTPS. It opens a session with the
 * stored user name and password, then sends batches of records and turns the replies into cached
 * component and child-server lists, event containers, configuration values and status. The shared
 * state is _sessionID and _serverStatus. OpenSession sets both; Request and RequestAsync send
 * nothing unless the status is OK and stamp the session onto each request; transport failures set
 * the status to Unreachable. Because a new instance starts as Unreachable, Start (OpenSession)
 * must succeed before the refresh and update methods can reach the server. The component and
 * child-server dictionaries each have their own reader-writer lock, and the refresh methods diff
 * the remote lists against those caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Data.Events;
using System.Threading.Tasks;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Events;
using System.IO;
using System.Threading.Tasks.Dataflow;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Configurations;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Common.Events;
using FENROBEX.Server.Managers.Security;
using System.ServiceModel.Security;
using TelroLor;
using FENROBEX.Data.Network;
using System.ServiceModel.Channels;

namespace FENROBEX.Server.Components
{
	public class FENROBEXRemoteServer
	{
        #region members
        /// <summary>
        /// Used only as the cap on the server's own events in GetRemoteEvents; the per-component
        /// and per-child-server records ask for uint.MaxValue events.
        /// </summary>
        private const uint MAX_NUMBER_OF_EVENTS_FROM_EACH_COMPONENT = 100;
        private const int DEFAULT_TIME_FOR_EVENT_TIME_OUT_IN_MILLISECONDS = 20000;
        /// <summary>
        /// Used when no timeOut is passed: Request and RequestAsync apply it to all four binding
        /// timeouts, while the other senders set only SendTimeout from it.
        /// </summary>
        private const double DEFAULT_TIME_TO_WAIT_FOR_REQUEST_IN_MINUTES = 1;
        /// <summary>
        /// Names of binding configurations that WCF resolves from the application configuration
        /// file: the HTTP name goes with BasicHttpBinding and the HTTPS name with WSHttpBinding,
        /// chosen by the URI scheme.
        /// </summary>
        private const string BINDING_STRING_HTTP = @"FENROBEXServerBasicHttpBinding";
        private const string BINDING_STRING_HTTPS = @"FENROBEXServerSecureHttpBinding";
        /// <summary>
        /// Passes TLS certificate checks to FENROBEXSecurityManager.
        /// </summary>
        private static bool ServicePointManager_ServerCertificateValidationCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return FENROBEXSecurityManager.Instance.ServerCertificateValidationCallback(sender, certificate, chain, sslPolicyErrors);
        }

        /// <summary>
        /// Object ID for server-level records such as event, operation and configuration requests.
        /// It stays Guid.Empty after the three-argument constructor until SetServerGuid is called.
        /// </summary>
        private Guid _serverGuid;		
		/// <summary>
		/// Read on every call to build the endpoint; its scheme picks the binding, so changing it
		/// through the URI property affects the next request.
		/// </summary>
		private string _URI;
        /// <summary>
        /// Sent in OpenSession and IsMasterAdmin, and copied into every child server that
        /// RefreshRemoteServersList creates.
        /// </summary>
        private string _userName;
        private string _password;
		/// <summary>
		/// Guid.Empty until OpenSession parses the id the server returns; the request methods copy
		/// it onto each outgoing request.
		/// </summary>
		private Guid _sessionID;
		/// <summary>
		/// Gates Request and RequestAsync: any value other than OK makes them answer locally with
		/// error records, without any network call.
		/// </summary>
		private ServerStatus _serverStatus;

		/// <summary>
		/// Keyed by component GUID. Only RefreshRemoteComponentsList adds entries; RemoveComponent,
		/// the list diff and CleanUpComponentsOnDisconnect remove them. Guarded by _componentsLock.
		/// </summary>
		private Dictionary<Guid, FENROBEXRemoteComponent> _components;
		private ReaderWriterLockSlim _componentsLock;

		/// <summary>
		/// Child servers, each a separate FENROBEXRemoteServer sharing this URI, these credentials
		/// and the session id current when it was created. Guarded by _remoteServerssLock.
		/// </summary>
		private Dictionary<Guid, FENROBEXRemoteServer> _remoteServers;
		private ReaderWriterLockSlim _remoteServerssLock;

        public static List<string> CertificatesWhiteList = new List<string>();

        /// <summary>
        /// Counts successful SubscribeOnEvent calls per subscriber, so that only the matching last
        /// UnsubscribeOnEvent sends an unsubscribe to the server. It is not guarded by a lock.
        /// </summary>
        private Dictionary<EventsSubscriber, int> _eventsSubscriberCounter;
        public static HashSet<string> UpdateCedrtificate = new HashSet<string>();
        #endregion

        #region Constructors
        /// <summary>
        /// _serverGuid stays Guid.Empty here. The status starts as Unreachable, so requests are
        /// answered locally until OpenSession succeeds.
        /// </summary>
        public FENROBEXRemoteServer(string url, string userName, string password)
        {
			_URI = url;
            _userName = userName;
            _password = password;

			_sessionID = Guid.Empty;

			_components = new Dictionary<Guid, FENROBEXRemoteComponent>();
			_componentsLock = new ReaderWriterLockSlim();

			_remoteServers = new Dictionary<Guid, FENROBEXRemoteServer>();
			_remoteServerssLock = new ReaderWriterLockSlim();

			_eventsSubscriberCounter = new Dictionary<EventsSubscriber, int>();

			_serverStatus = ServerStatus.Unreachable;
		}

        
		/// <summary>
		/// Used by RefreshRemoteServersList to create child servers under a known GUID; otherwise
		/// it matches the three-argument constructor.
		/// </summary>
		public FENROBEXRemoteServer(Guid serverGuid, string url, string userName, string password)
        {            
            _serverGuid = serverGuid;
			_URI = url;
            _userName = userName;
            _password = password;

			_sessionID = Guid.Empty;

			_components = new Dictionary<Guid, FENROBEXRemoteComponent>();
			_componentsLock = new ReaderWriterLockSlim();

			_remoteServers = new Dictionary<Guid, FENROBEXRemoteServer>();
			_remoteServerssLock = new ReaderWriterLockSlim();

			_eventsSubscriberCounter = new Dictionary<EventsSubscriber, int>();

			_serverStatus = ServerStatus.Unreachable;
		}
		#endregion

		#region Properties
		public Guid ServerGuid
		{
			get { return _serverGuid; }
		}

		public string URI
		{
			get { return _URI; }
			set { _URI = value; }
		}

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }


		/// <summary>
		/// The setter lets UpdateServerStatus write each child's status. Whatever is set here
		/// decides whether Request will send anything.
		/// </summary>
		public ServerStatus Status
		{
			get
			{
				return _serverStatus;
			}
			set
			{
				_serverStatus = value;
			}
		}
		#endregion

		#region methods
		/// <summary>
		/// The PQZStatus returned by OpenSession is dropped, so callers see the outcome only
		/// through Status: OK, LoginFailed, or unchanged when the open threw.
		/// </summary>
		public void Start()
        {
			OpenSession();
        }

		/// <summary>
		/// Changes local state only and sends no SessionClose. Later Request calls answer locally
		/// with ServerIsNotConnected records until a new OpenSession sets the status back to OK.
		/// </summary>
		public void Stop()
		{
			_serverStatus = ServerStatus.Disconnected;
		}

		public void SetServerGuid(Guid serverGuid)
		{
			_serverGuid = serverGuid;
		}

		/// <summary>
		/// The lookup runs under the read lock. When the GUID is absent, component is null and the
		/// result is false.
		/// </summary>
		public bool TryGetComponent(Guid compGuid, out FENROBEXRemoteComponent component)
		{
			bool foundComp = false;

			_componentsLock.EnterReadLock();
			try
			{
				if (_components.TryGetValue(compGuid, out component))
				{
					foundComp = true;
				}
			}
			finally
			{
				_componentsLock.ExitReadLock();
			}

			return foundComp;
		}

		/// <summary>
		/// Runs a ContainsKey under the component read lock; the answer may be stale as soon as the
		/// lock is released.
		/// </summary>
		public bool IsComponentExist(Guid copmGuid)
		{
			bool isExist = false;

			_componentsLock.EnterReadLock();
			try
			{
				isExist = _components.ContainsKey(copmGuid);
			}
			finally
			{
				_componentsLock.ExitReadLock();
			}

			return isExist;
		}

		/// <summary>
		/// Same check as IsComponentExist, but against the child-server dictionary and its own
		/// lock.
		/// </summary>
		public bool IsServerExist(Guid servGuid)
		{
			bool isExist = false;

			_remoteServerssLock.EnterReadLock();
			try
			{
				isExist = _remoteServers.ContainsKey(servGuid);
			}
			finally
			{
				_remoteServerssLock.ExitReadLock();
			}

			return isExist;
		}

		/// <summary>
		/// Returns a list copied under the read lock. Later refreshes do not change that list, but
		/// the component objects in it are the cached instances.
		/// </summary>
		public List<FENROBEXRemoteComponent> GetComponents()
		{
			List<FENROBEXRemoteComponent> components = null;

			_componentsLock.EnterReadLock();
			try
			{
				components = _components.Values.ToList();
			}
			finally
			{
				_componentsLock.ExitReadLock();
			}

			return components;
		}

		/// <summary>
		/// Snapshot copy of the child servers, taken under the read lock like GetComponents.
		/// </summary>
		public List<FENROBEXRemoteServer> GetAllRemoteServers()
		{
			List<FENROBEXRemoteServer> servs = null;

			_remoteServerssLock.EnterReadLock();
			try
			{
				servs = _remoteServers.Values.ToList();
			}
			finally
			{
				_remoteServerssLock.ExitReadLock();
			}

			return servs;
		}

		public int RemoteServerCount
		{
			get
			{
				return _remoteServers.Count;
			}
		}

		/// <summary>
		/// Asks this server for a single parameter. Any exception from Request is swallowed and
		/// gives null. Null is also returned when the first reply record is not an
		/// InstantConfigurationRecord, for example the ErrorRecord Request produces while
		/// disconnected.
		/// </summary>
		public BaseValue GetLastConfiguration(ConfigurationParameterBase confParameter)
		{
			List<ConfigurationParameterBase> confParametersRequested = new List<ConfigurationParameterBase>();
			confParametersRequested.Add(confParameter);

			GetInstantConfigurationRecord getConfiguraionRecord = new GetInstantConfigurationRecord(ServerGuid, confParametersRequested);

			// The parameterless constructor is enough here because Request overwrites the session
			// id before sending.
			FENROBEXRequest req = new FENROBEXRequest();
			req.AddRecord(getConfiguraionRecord);

			FENROBEXResponse resp = null;

			try
			{
				resp = Request(req);
			}
			catch (Exception)
			{
			}

			if (resp == null)
			{
				return null;
			}
			else
			{
				// Only record 0 is read because exactly one record was sent.
				InstantConfigurationRecord instConfgRecord = resp.GetRecord(0) as InstantConfigurationRecord;
				if (instConfgRecord != null)
				{
					return instConfgRecord.Configuration.GetConfigurationValue(confParameter).ConfigurationValue;
				}
			}

			return null;
		}

		/// <summary>
		/// Unlike GetLastConfiguration, exceptions from Request propagate here. An error reply
		/// gives null with numberOfEntireEvents set to 0.
		/// </summary>
		public EventsContainer GetEvents(long startTime, long endTime, EventRequestTypeEnum requestType, FiltersGroupContainer filter, uint maxNumOfEvents, LimitTypeEnum limitType, SegmentationTypeEnum separationType, string userName, out uint numberOfEntireEvents)
		{
			GetEventsRecord getEventsRecord = new GetEventsRecord(ServerGuid, startTime, endTime, requestType, maxNumOfEvents, limitType, separationType, filter);
			getEventsRecord.UserName = userName;

			FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), _sessionID);
			req.AddRecord(getEventsRecord);

			FENROBEXResponse resp = Request(req);
			EventsRecord eventsRecord = resp.GetRecord(0) as EventsRecord;

			numberOfEntireEvents = 0;

			if (eventsRecord != null)
			{
				// NumberOfEntireEvents comes from the server record and can be larger than the
				// number of events in the container when maxNumOfEvents and limitType cut the
				// result.
				numberOfEntireEvents = eventsRecord.NumberOfEntireEvents;
				return eventsRecord.GetEventsContainer();
			}

			return null;
		}

		/// <summary>
		/// Sends one ObjectsRequestRecord for single components with configuration. If the reply is
		/// not an objects list, it reopens the session when the error says ServerDisconnected and
		/// retries once. A second ServerDisconnected clears the cache. A successful list is diffed
		/// against the cached keys.
		/// </summary>
		public void RefreshRemoteComponentsList()
		{
			FENROBEX.Data.RecordsContainer.Records.ObjectsRequestRecord getObjectsRecord = new FENROBEX.Data.RecordsContainer.Records.ObjectsRequestRecord(_serverGuid, ObjectType.SingleComponent, ObjectFilterType.ObjectsWithConfiguration, null, null);
			
			FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), _sessionID);
			req.AddRecord(getObjectsRecord);

			ObjectsResponseRecord objRecord = null;

			try
			{
				FENROBEXResponse resp = Request(req);

				objRecord = resp.GetRecord(0) as ObjectsResponseRecord;

				if (objRecord == null) // in case the server has disconnected, we need to open a new session.
				{
					// The retry below is sent whenever the first reply was not an objects list;
					// reopening the session happens only for the ServerDisconnected error.
					ErrorRecord errrecordForCheckingServerDisconnect = resp.GetRecord(0) as ErrorRecord;

					if (errrecordForCheckingServerDisconnect != null && errrecordForCheckingServerDisconnect.Status == PQZStatus.ServerDisconnected)
					{
						OpenSession();
					}

					// Reusing req works because Request stamps the current _sessionID on each
					// send, so after OpenSession the retry carries the new session.
					resp = Request(req);

					objRecord = resp.GetRecord(0) as ObjectsResponseRecord;
					errrecordForCheckingServerDisconnect = resp.GetRecord(0) as ErrorRecord;
					if (errrecordForCheckingServerDisconnect != null && errrecordForCheckingServerDisconnect.Status == PQZStatus.ServerDisconnected)
					{
						//remove all the remote components of this server
						CleanUpComponentsOnDisconnect();

						return;
					}
				}
			}
			catch (Exception)
			{
				// A thrown exception leaves the component cache exactly as it was.
				return;
			}

            
			// Reached when the retry also returned a record that is neither an objects list nor a
			// disconnect error; the cache is left unchanged.
			if (objRecord == null)
			{				
				return;
			}

			//checking what are the removed and added components down here
			IEnumerable<Guid> newCompList = new List<Guid>(objRecord.ObjectsAndConfigurations.Keys);

			IEnumerable<Guid> oldCompList = null;

			_componentsLock.EnterReadLock();
			try
			{
				oldCompList = _components.Keys.ToList();
			}
			finally
			{
				_componentsLock.ExitReadLock();
			}

			// Except is deferred, so both differences are computed when the foreach loops run
			// under the write lock below, against the oldCompList snapshot.
			IEnumerable<Guid> compRemovedlist = oldCompList.Except(newCompList);
			IEnumerable<Guid> compAdddedlist = newCompList.Except(oldCompList);
			
			_componentsLock.EnterWriteLock();
			try
			{
				foreach (Guid key in compRemovedlist)
				{
					_components.Remove(key);
				}

				foreach (Guid key in compAdddedlist)
				{
					// Each new component gets this server as its owner, which is how its own
					// requests reach the remote side.
					FENROBEXRemoteComponent newComponent = new FENROBEXRemoteComponent(key, this);
					_components.Add(key, newComponent);					
				}
			}
			finally
			{
				_componentsLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Keys are copied into a list first, because removing entries while enumerating
		/// Dictionary.Keys would throw InvalidOperationException. The net effect is an emptied
		/// cache under the write lock.
		/// </summary>
		private void CleanUpComponentsOnDisconnect()
		{
			_componentsLock.EnterWriteLock();
			try
			{
				//deleting component
				IEnumerable<Guid> allOldComponents = _components.Keys.ToList();
				foreach (Guid key in allOldComponents)
				{
					_components.Remove(key);
				}
			}
			finally
			{
				_componentsLock.ExitWriteLock();
			}			
		}

		/// <summary>
		/// Builds one request holding a GetInstantConfigurationRecord for each cached component.
		/// Each record asks for the union of neededConfiguration and the parameters that component
		/// last requested. Example: needed {P1} and last {P2} gives a request for {P1, P2}. Replies
		/// are matched back to components by the record's ObjectID.
		/// </summary>
		public void RefreshRemoteComponentsConfiguration(HashSet<ConfigurationParameterBase> neededConfiguration)
		{
			// The component list is snapshotted so the network call below runs without holding the
			// lock.
			_componentsLock.EnterReadLock();
			List<FENROBEXRemoteComponent> componentsList = null;
			try
			{
				componentsList = _components.Values.ToList();
			}
			finally
			{
				_componentsLock.ExitReadLock();
			}

			FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), _sessionID);

			foreach (FENROBEXRemoteComponent comp in componentsList)
			{
				ICollection<ConfigurationParameterBase> lastRequestedConfigurations = comp.GetLastRequestedConfigurations();

				// Copied for each component so that adding that component's own parameters never
				// changes neededConfiguration for the next component.
				HashSet<ConfigurationParameterBase> confElements = new HashSet<ConfigurationParameterBase>(neededConfiguration);

				foreach (ConfigurationParameterBase compConfPar in lastRequestedConfigurations)
				{
					confElements.Add(compConfPar);
				}

				GetInstantConfigurationRecord instConfRecord = new GetInstantConfigurationRecord(comp.CompGuid, confElements);
				req.AddRecord(instConfRecord);
				
			}
						
			try
			{
				// Any exception here ends the refresh silently. Components already updated in the
				// loop keep their new values, and the rest keep their old ones.
				FENROBEXResponse resp = Request(req);
				foreach (FENROBEXRecordBase recordConf in resp.GetRecords())
				{
					InstantConfigurationRecord instConfRecord = recordConf as InstantConfigurationRecord;

					if (instConfRecord != null)
					{
						FENROBEXRemoteComponent comp = _components[instConfRecord.ObjectID.Value];

						if (comp != null)
						{
							comp.UpdateConfigurations(instConfRecord.Configuration);
						}
					}
				}
			}
			catch (Exception )
			{
				return;
			}
		}

        /// <summary>
        /// Requests new events for every cached component and child server, plus this server
        /// itself, all in one batched request. Each container is then tagged with the object it
        /// came from. Transport failures become ErrorRecords that the final loop skips, so an
        /// unreachable server yields an empty collection.
        /// </summary>
        public ICollection<EventsContainer> GetRemoteEvents()
        {
            // Components and child servers are read under their separate locks one after the
            // other, so the combined list is not an atomic snapshot of both.
            List<Guid> objectsID = new List<Guid>();
            _componentsLock.EnterReadLock();
            try
            {
                objectsID.AddRange(_components.Keys.ToList());
            }
            finally
            {
                _componentsLock.ExitReadLock();
            }

            _remoteServerssLock.EnterReadLock();
            try
            {
                objectsID.AddRange(_remoteServers.Keys.ToList());
            }
            finally
            {
                _remoteServerssLock.ExitReadLock();
            }
            

            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), _sessionID);

            foreach (Guid compGuid in objectsID)
            {
                // The stored value plus one becomes the lower bound of the system-index filter.
                // Example: 41 gives the range 42 to long.MaxValue.
                long eventId = SolsaVelsManager.Instance.ServerDAL.GetRemoteEvent(compGuid);
                    eventId++;
                SystemIndexFilter eventIDFilter = new SystemIndexFilter();
                eventIDFilter.AddMinMaxValues(eventId, long.MaxValue);                
                FiltersGroup fg = new FiltersGroup();                
                fg.AddFilter(eventIDFilter);

                FiltersGroupContainer lastHour = new FiltersGroupContainer();
                lastHour.AddFilterGroup(fg);

                // The time range is 0 to long.MaxValue, so only the index filter restricts the
                // result, and uint.MaxValue lets each component or child server return everything
                // past that index.
                GetEventsRecord eventRecord = new GetEventsRecord(compGuid, 0, long.MaxValue, EventRequestTypeEnum.GetLastEvents, uint.MaxValue, LimitTypeEnum.Amount, SegmentationTypeEnum.Compress, lastHour);
                req.AddRecord(eventRecord);
            }

            #region getSelfEvents
            long selfEventId = SolsaVelsManager.Instance.ServerDAL.GetRemoteEvent(_serverGuid);
                selfEventId++;
            SystemIndexFilter selfEventIDFilter = new SystemIndexFilter();
            selfEventIDFilter.AddMinMaxValues(selfEventId, long.MaxValue);            
            FiltersGroup selffg = new FiltersGroup();            
            selffg.AddFilter(selfEventIDFilter);

            FiltersGroupContainer selflastHour = new FiltersGroupContainer();
            selflastHour.AddFilterGroup(selffg);

            // The server's own events are capped at MAX_NUMBER_OF_EVENTS_FROM_EACH_COMPONENT (100)
            // rather than uint.MaxValue.
            GetEventsRecord selfEventRecord = new GetEventsRecord(_serverGuid, 0, long.MaxValue, EventRequestTypeEnum.GetLastEvents, MAX_NUMBER_OF_EVENTS_FROM_EACH_COMPONENT, LimitTypeEnum.Amount, SegmentationTypeEnum.Compress, selflastHour);
            req.AddRecord(selfEventRecord);
            #endregion


            FENROBEXResponse allEventsResponse = null;
            try
            {
                // Request turns transport failures into ErrorRecords instead of throwing, so this
                // catch sees only exceptions raised outside that handling, and it passes them on.
                allEventsResponse = Request(req);
            }
            catch (Exception e)
            {
                throw e;
            }

            List<EventsContainer> allrelevantEvents = new List<EventsContainer>();
            foreach (FENROBEXRecordBase rec in allEventsResponse.GetRecords())
            {
                EventsRecord evRec = rec as EventsRecord;

                if (evRec != null)
                {
                    EventsContainer container = evRec.GetEventsContainer();
                    // Stamps every event in the container with the record's ObjectID, so the
                    // merged result tells which component or server produced each event.
                    container.UpdateEventsSource(rec.ObjectID.Value);
                    allrelevantEvents.Add(container);
                }
            }

            return allrelevantEvents;
        }


		/// <summary>
		/// Same diff as RefreshRemoteComponentsList, but for site objects and the child-server
		/// dictionary. An ErrorRecord reply is thrown as ErrorException with its status, and the
		/// cache stays untouched. When anything was added, UpdateServerStatus refreshes the status
		/// of this server and all its children.
		/// </summary>
		public void RefreshRemoteServersList()
		{
			FENROBEX.Data.RecordsContainer.Records.ObjectsRequestRecord getObjectsRecord = new FENROBEX.Data.RecordsContainer.Records.ObjectsRequestRecord(_serverGuid, ObjectType.Site, ObjectFilterType.ObjectsWithConfiguration, null, null);
			bool isAnyAdded = false;

			FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), _sessionID);
			req.AddRecord(getObjectsRecord);

			ObjectsResponseRecord objRecord = null;

			try
			{
				FENROBEXResponse resp = Request(req);
                if (resp.GetRecord(0) is ErrorRecord)
                {
                    // The empty message means callers must read the status carried by
                    // ErrorException to learn why the list could not be fetched.
                    throw new ErrorException(((ErrorRecord)resp.GetRecord(0)).Status,"");
                }

				
                objRecord = resp.GetRecord(0) as ObjectsResponseRecord;
			}
			catch
			{
				throw;
			}


            // Example: cached {S1} and remote {S1, S2}. S2 gets a new FENROBEXRemoteServer, and S1
            // keeps its object and status.
            IEnumerable<Guid> newCompList = new List<Guid>(objRecord.ObjectsAndConfigurations.Keys);

            IEnumerable<Guid> oldCompList = null;

            _remoteServerssLock.EnterReadLock();
            try
            {
                oldCompList = _remoteServers.Keys.ToList();
            }
            finally
            {
                _remoteServerssLock.ExitReadLock();
            }

            IEnumerable<Guid> compRemovedlist = oldCompList.Except(newCompList);
            IEnumerable<Guid> compAdddedlist = newCompList.Except(oldCompList);

            _remoteServerssLock.EnterWriteLock();
            try
            {
                foreach (Guid key in compRemovedlist)
                {
                    _remoteServers.Remove(key);
                }

                foreach (Guid key in compAdddedlist)
                {
                    FENROBEXRemoteServer newComponent = new FENROBEXRemoteServer(key, _URI, _userName, _password);
                    // A child takes the parent's session id only at creation; a later OpenSession
                    // on the parent does not update existing children.
                    newComponent.SessionID = _sessionID;
                    _remoteServers.Add(key, newComponent);
                    isAnyAdded = true;
                }
            }
            finally
            {
                _remoteServerssLock.ExitWriteLock();
            }

            if (isAnyAdded)
            {
                UpdateServerStatus();
            }
		}

		/// <summary>
		/// Sends IsMasterAdmin with the stored credentials. The result is true only when the reply
		/// is an OperationResponseRecord whose MasterAdminPassword value is true; any other record
		/// gives false. Exceptions from RequestWithoutSession propagate.
		/// </summary>
		public bool CheckMasterAdminPassword(Guid objectID)
		{
			bool isMasterPassCorrect = false;
			OperationResponseRecord operationResponse = GetIsMasterAdmin(objectID) as OperationResponseRecord;
			if (operationResponse != null)
			{
				ConfigurationParameterBase cnfPar = Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MasterAdminPassword);
				isMasterPassCorrect = operationResponse.OperationConfigurationResult.GetConfigurationValue<bool>(cnfPar);
			}

			return isMasterPassCorrect;
		}

        /// <summary>
        /// Returns false only for an ErrorRecord carrying ServerLicenseIsNotInstaled. Any other
        /// reply, including other error statuses, counts as installed.
        /// </summary>
        public bool CheckLicenseInstalled()
        {			
			ErrorRecord response = GetIsLicenseInstaled(_serverGuid) as ErrorRecord;

            if (response != null && response.Status == PQZStatus.ServerLicenseIsNotInstaled)
            {
                return false;
            }

			return true;
        }

		/// <summary>
		/// Returns false only for an ErrorRecord with ServerDataBaseIsNotExist; other errors and
		/// normal replies count as existing.
		/// </summary>
		public bool CheckDataBaseExists()
		{
			ErrorRecord response = GetIsDataBaseExist(_serverGuid) as ErrorRecord;

			if (response != null && response.Status == PQZStatus.ServerDataBaseIsNotExist)
			{
				return false;
			}
            
			return true;
		}

        /// <summary>
        /// Asks the server to delete the component, passing its GUID as a string in
        /// StringParameter0. The cache entry is removed only after an OK OperationResponseRecord,
        /// so a failure throws and leaves the cache unchanged.
        /// </summary>
        public void RemoveComponent(Guid compeGuid,bool deleteDB)
        {
            ConfigurationParameterAndValueContainer opContainer = new ConfigurationParameterAndValueContainer();
            opContainer.AddParamWithValue<string>(StandardConfigurationEnum.StringParameter0, compeGuid.ToString());
            opContainer.AddParamWithValue<bool>(StandardConfigurationEnum.DeleteDBWithComponent, deleteDB);

            OperationRequestRecord opRecord = new OperationRequestRecord(_serverGuid, OperationType.ComponentDelete, opContainer);

            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), _sessionID);
            req.AddRecord(opRecord);

            FENROBEXResponse resp = Request(req);

            OperationResponseRecord opResp = resp.GetRecord(0) as OperationResponseRecord;

            if (opResp == null)
            {
                throw new Exception("Fail to request operation");
            }
            else if (opResp.Status != PQZStatus.OK)
            {
                throw new Exception("Fail to request operation");
            }

            _componentsLock.EnterWriteLock();
            try
            {
                // Dictionary.Remove returns false without throwing when the GUID is already gone,
                // for example after a concurrent refresh.
                _components.Remove(compeGuid);
            }
            finally
            {
                _componentsLock.ExitWriteLock();
            }
        }

		/// <summary>
		/// First sets this server's own status through GetServerStatus, which makes three round
		/// trips. Then it sends one batched request with a GetServerStatus operation per child.
		/// Reply record i is mapped back to the i-th child added, so this relies on the server
		/// keeping record order.
		/// </summary>
		public void UpdateServerStatus()
		{
			_serverStatus = GetServerStatus(_serverGuid);
			
			FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), _sessionID);

			Dictionary<int, FENROBEXRemoteServer> responseMapping = new Dictionary<int, FENROBEXRemoteServer>();

			// The read lock is held across the network call, so a RefreshRemoteServersList write
			// on another thread waits until every status is written.
			_remoteServerssLock.EnterReadLock();
			try
			{
				int recordIndex = 0;
				foreach (var server in _remoteServers)
				{
					FENROBEXRecordBase remoteServerStatusRecord = GetRemoteServerStatusRequest(server.Key);
					req.AddRecord(remoteServerStatusRecord);
					responseMapping.Add(recordIndex, server.Value);
					recordIndex++;
				}

				// If GetServerStatus left this server at anything other than OK, Request answers
				// locally with ErrorRecords. Those are not OperationResponseRecords, so the
				// children's statuses stay as they were.
				FENROBEXResponse resp = Request(req);

				foreach (var recordToRemoteServerMapping in responseMapping)
				{
					FENROBEXRecordBase retrievedRecord = resp.GetRecord(recordToRemoteServerMapping.Key);

					if (retrievedRecord != null)
					{
						OperationResponseRecord operationResult = retrievedRecord as OperationResponseRecord;

						if (operationResult != null)
						{
							byte serverStatusAsByte;
							operationResult.OperationConfigurationResult.TryGetConfigurationValue<byte>(StandardConfigurationEnum.Uint8Value0, out serverStatusAsByte);
							// The byte is cast directly to ServerStatus, so the remote side must
							// number its statuses the same way as the local enum.
							recordToRemoteServerMapping.Value.Status = (ServerStatus)serverStatusAsByte;
						}
					}
				}
			}
			finally
			{
				_remoteServerssLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Checks run in a fixed order: database, then license, then master admin; the first
		/// failing check decides the status. Example: the database exists but no license is
		/// installed, so the result is NoLicense and the admin check is never sent. Every probe
		/// uses RequestWithoutSession, so it works while _serverStatus is not OK. Any exception
		/// maps to Unreachable.
		/// </summary>
		public ServerStatus GetServerStatus(Guid serverID)
		{
			try
			{				
				ErrorRecord retrievedRecord = GetIsDataBaseExist(serverID) as ErrorRecord;

				if (retrievedRecord != null)
				{
					if (retrievedRecord.Status == PQZStatus.ServerDataBaseIsNotExist)
						return ServerStatus.NoDataBase;
				}

				ErrorRecord record = GetIsLicenseInstaled(serverID) as ErrorRecord;
				if (record != null)
				{
					if (record.Status == PQZStatus.ServerLicenseIsNotInstaled)
						return ServerStatus.NoLicense;
				}

                if (!CheckMasterAdminPassword(serverID))
					return ServerStatus.NoPassword;

				return ServerStatus.OK;
			}
			catch
			{
				return ServerStatus.Unreachable;
			}
		}

		public FENROBEXRecordBase GetRemoteServerStatusRequest(Guid serverID)
		{
			// Only builds the record, with no options container. UpdateServerStatus batches these
			// into one request.
			return new OperationRequestRecord(serverID ,OperationType.GetServerStatus, null);
		}

		/// <summary>
		/// Settable so RefreshRemoteServersList can hand the parent's session to new child servers.
		/// </summary>
		public Guid SessionID { get { return _sessionID; } set { _sessionID = value; } }

		
		#region alarm events
		/// <summary>
		/// The alarm update methods below throw a plain Exception when the reply is not an
		/// operation response or its status is not a success; they send what the request
		/// manager's UPDATE_EVENT_* handlers read (EVENT_ID, EVENT_STATUS, ...).
		/// </summary>
		public void UpdateEventStatus(long systemID, EventStatusEnum eventStatus)
		{
			// The event is addressed by its system ID on this server, and the status enum is sent
			// as a single byte.
			ConfigurationParameterAndValueContainer opContainer = new ConfigurationParameterAndValueContainer();
			opContainer.AddParamWithValue<long>(StandardConfigurationEnum.EVENT_ID, systemID);
			opContainer.AddParamWithValue<byte>(StandardConfigurationEnum.EVENT_STATUS, (byte)eventStatus);
			OperationRequestRecord updateEventStatusRequest = new OperationRequestRecord(_serverGuid, OperationType.UPDATE_EVENT_STATUS, opContainer);

			FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), _sessionID);
			req.AddRecord(updateEventStatusRequest);

			FENROBEXResponse resp = Request(req);

			OperationResponseRecord opResp = resp.GetRecord(0) as OperationResponseRecord;

			if (opResp == null)
			{
				throw new Exception("Fail to request operation");
			}
			else if (opResp.Status != PQZStatus.OK)
			{
				throw new Exception("Fail to request operation");
			}
		}

        /// <summary>
        /// Only the event ID and attachment string are sent. The reply gets the same OK-or-throw
        /// check as UpdateEventStatus.
        /// </summary>
        public void UpdateEventAttachment(long systemID,string eventAttachments)
        {
            ConfigurationParameterAndValueContainer opContainer = new ConfigurationParameterAndValueContainer();
			opContainer.AddParamWithValue<long>(StandardConfigurationEnum.EVENT_ID, systemID);			
            opContainer.AddParamWithValue<string>(StandardConfigurationEnum.EVENT_ATTACHMENT, eventAttachments);
            OperationRequestRecord updateEventStatusRequest = new OperationRequestRecord(_serverGuid, OperationType.UPDATE_EVENT_ATTACHMENT, opContainer);

            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), _sessionID);
            req.AddRecord(updateEventStatusRequest);

            FENROBEXResponse resp = Request(req);

            OperationResponseRecord opResp = resp.GetRecord(0) as OperationResponseRecord;

            if (opResp == null)
            {
                throw new Exception("Fail to request operation");
            }
            else if (opResp.Status != PQZStatus.OK)
            {
                throw new Exception("Fail to request operation");
            }
        }

        /// <summary>
        /// Sends the event ID and additional-data string, with the same success check as the other
        /// update methods.
        /// </summary>
        public void UpdateEventAddionalData(long systemID, string additionalData)
        {
            ConfigurationParameterAndValueContainer opContainer = new ConfigurationParameterAndValueContainer();
            opContainer.AddParamWithValue<long>(StandardConfigurationEnum.EVENT_ID, systemID);            
            opContainer.AddParamWithValue<string>(StandardConfigurationEnum.STD_EVENT_ADDITIONAL_DATA, additionalData);
            OperationRequestRecord updateEventAddDataRequest = new OperationRequestRecord(_serverGuid, OperationType.UPDATE_EVENT_ADDITIONALDATA, opContainer);

            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), _sessionID);
            req.AddRecord(updateEventAddDataRequest);

            FENROBEXResponse resp = Request(req);

            OperationResponseRecord opResp = resp.GetRecord(0) as OperationResponseRecord;

            if (opResp == null)
            {
                throw new Exception("Fail to request operation");
            }
            else if (opResp.Status != PQZStatus.OK)
            {
                throw new Exception("Fail to request operation");
            }
        }

		/// <summary>
		/// Sends every field in one operation. generatedBy travels under EVENT_DESCRIPTION and note
		/// under EVENT_CLASSIFICATION, so the receiving side reads them under those keys.
		/// </summary>
		public void UpdateEvent(long systemID, EventStatusEnum eventStatus, string generatedBy, string note, string attachment)
		{
			ConfigurationParameterAndValueContainer opContainer = new ConfigurationParameterAndValueContainer();
			opContainer.AddParamWithValue<long>(StandardConfigurationEnum.EVENT_ID, systemID);
			opContainer.AddParamWithValue<byte>(StandardConfigurationEnum.EVENT_STATUS, (byte)eventStatus);
			opContainer.AddParamWithValue<string>(StandardConfigurationEnum.EVENT_ATTACHMENT, attachment);
			opContainer.AddParamWithValue<string>(StandardConfigurationEnum.EVENT_DESCRIPTION, generatedBy);
			opContainer.AddParamWithValue<string>(StandardConfigurationEnum.EVENT_CLASSIFICATION, note);
			OperationRequestRecord updateEventRequest = new OperationRequestRecord(_serverGuid, OperationType.UPDATE_EVENT_PARAMS, opContainer);

			FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), _sessionID);
			req.AddRecord(updateEventRequest);

			FENROBEXResponse resp = Request(req);

			OperationResponseRecord opResp = resp.GetRecord(0) as OperationResponseRecord;

			if (opResp == null)
			{
				throw new Exception("Fail to request operation");
			}
			else if (opResp.Status != PQZStatus.OK)
			{
				throw new Exception("Fail to request operation");
			}
		}


		/// <summary>
		/// Identifies this local server through the global ServerGuid, plus the subscriber's
		/// component, event kind and PQ/system flags. The record has a null ObjectID. The counter
		/// is raised only after the reply passes the check below.
		/// </summary>
		public void SubscribeOnEvent(EventsSubscriber evSubscriber)
		{					
			ConfigurationParameterAndValueContainer opContainer = new ConfigurationParameterAndValueContainer();
			opContainer.AddParamWithValue<string>(StandardConfigurationEnum.StringParameter1, FENROBEXGlobalConfigurations.Instance.ServerGuid.ToString());
			opContainer.AddParamWithValue<string>(StandardConfigurationEnum.StringParameter2, evSubscriber.Component.ToString());
			opContainer.AddParamWithValue<bool>(StandardConfigurationEnum.IsPQEventsParameter, evSubscriber.IsPQ);
			opContainer.AddParamWithValue<bool>(StandardConfigurationEnum.IsSystemEventsParameter, evSubscriber.IsSystem);
			opContainer.AddParamWithValue<int>(StandardConfigurationEnum.Int32Value0, (int)evSubscriber.Event);
			OperationRequestRecord updateEventRequest = new OperationRequestRecord(null, OperationType.EventsSubscribeOnGenearion, opContainer);

			FENROBEXRequest req = new FENROBEXRequest();
			req.AddRecord(updateEventRequest);

			FENROBEXResponse resp = Request(req);

			// Only the record type is checked: an OperationResponseRecord counts as success
			// whatever its Status.
			if (!(resp.GetRecords()[0] is OperationResponseRecord))
			{
				throw new Exception("faile to subscribe");
			}

			// Example: two subscribes leave the counter at 2. The first unsubscribe drops it to 1
			// and sends nothing; the second drops it to 0 and sends the unsubscribe. Keys match
			// through EventsSubscriber's own equality.
			int counterValue;
			if (!_eventsSubscriberCounter.TryGetValue(evSubscriber, out counterValue))
			{
				_eventsSubscriberCounter.Add(evSubscriber, 0);
			}
			_eventsSubscriberCounter[evSubscriber]++;
		}


		/// <summary>
		/// A subscriber that was never counted is ignored. The counter is decremented before the
		/// request is sent, and an entry that reaches zero stays in the dictionary with value 0.
		/// </summary>
		public void UnsubscribeOnEvent(EventsSubscriber evSubscriber)
		{
			int counterValue;
			if (!_eventsSubscriberCounter.TryGetValue(evSubscriber, out counterValue))
			{
				return;
			}

			_eventsSubscriberCounter[evSubscriber]--;

			if (_eventsSubscriberCounter[evSubscriber] == 0)
			{				
				ConfigurationParameterAndValueContainer opContainer = new ConfigurationParameterAndValueContainer();
				// The options mirror SubscribeOnEvent exactly, so the server can match this
				// unsubscribe to the earlier subscription.
				opContainer.AddParamWithValue<string>(StandardConfigurationEnum.StringParameter1, FENROBEXGlobalConfigurations.Instance.ServerGuid.ToString());
				opContainer.AddParamWithValue<string>(StandardConfigurationEnum.StringParameter2, evSubscriber.Component.ToString());
				opContainer.AddParamWithValue<bool>(StandardConfigurationEnum.IsPQEventsParameter, evSubscriber.IsPQ);
				opContainer.AddParamWithValue<bool>(StandardConfigurationEnum.IsSystemEventsParameter, evSubscriber.IsSystem);
				opContainer.AddParamWithValue<int>(StandardConfigurationEnum.Int32Value0, (int)evSubscriber.Event);
				OperationRequestRecord updateEventRequest = new OperationRequestRecord(null, OperationType.EventsUnsubscribeOnGenearion, opContainer);

				FENROBEXRequest req = new FENROBEXRequest();
				req.AddRecord(updateEventRequest);

				FENROBEXResponse resp = Request(req);

				if (!(resp.GetRecord(0) is OperationResponseRecord))
				{
					throw new Exception("faile to subscribe");
				}
			}
		}
		#endregion

		#region Requests

        /// <summary>
        /// Asynchronous twin of Request. It keeps the same status gate, session stamping, binding
        /// choice, per-call client and error-record mapping, but awaits the service call instead of
        /// blocking on Result.
        /// </summary>
        public async Task<FENROBEXResponse> RequestAsync(FENROBEXRequest req, PQZTimeSpan? timeOut = null)
        {            
			FENROBEXResponse resp = null;
            PQZStatus serverConnectionStatus = PQZStatus.OK;

            if (_serverStatus != ServerStatus.OK)
            {
                // These locally built error records carry a null ObjectID, unlike the
                // transport-failure path at the end, which keeps each record's ObjectID.
                resp = new FENROBEXResponse(req.ID);

                foreach (FENROBEXRecordBase record in req.GetRecords())
                {
                    resp.AddRecord(new ErrorRecord(null, PQZStatus.ServerIsNotConnected));
                }
                return resp;
            }

			req.SessionID = _sessionID;

			TimeSpan timeSpan;
			if (timeOut != null)
			{
				timeSpan = timeOut.Value.TimeSpanDateTimeFormat;
			}
			else
			{
				timeSpan = TimeSpan.FromMinutes(DEFAULT_TIME_TO_WAIT_FOR_REQUEST_IN_MINUTES);
			}

            FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient proxy = null;
			try
			{
                Uri uriprtocol = new Uri(_URI);
                EndpointAddress ea = new EndpointAddress(_URI);
                if (uriprtocol.Scheme == Uri.UriSchemeHttps)
                {
                    WSHttpBinding binding = new WSHttpBinding(BINDING_STRING_HTTPS);
                    binding.OpenTimeout = timeSpan;
                    binding.CloseTimeout = timeSpan;        
					binding.SendTimeout = timeSpan;                    
					binding.ReceiveTimeout = timeSpan;

                    proxy = new FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient(binding, ea);
                }
                else
                {
                    BasicHttpBinding binding = new BasicHttpBinding(BINDING_STRING_HTTP);
                    binding.OpenTimeout = timeSpan;
                    binding.CloseTimeout = timeSpan;
                    binding.SendTimeout = timeSpan;                    
					binding.ReceiveTimeout = timeSpan;

                    proxy = new FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient(binding, ea);
                }

                byte[] messageBuffer = PQZBinaryWriter.WriteMessage(req);
                using (MemoryStream msReq = new MemoryStream(messageBuffer))
                {
                    Stream msResp = await proxy.TaskRequestBinaryAsync(msReq);

                    using (MemoryStream memoryStreamResp = new MemoryStream())
                    {
                        msResp.CopyTo(memoryStreamResp);
                        byte[] messageResponseBytes = memoryStreamResp.ToArray();

                        resp = PQZBinaryReader.ReadMessage(messageResponseBytes, null) as FENROBEXResponse;
                    }
                }

				//in case as response, status reset to OK
				if (_serverStatus == ServerStatus.Unreachable)
					_serverStatus = ServerStatus.OK;
            }
			catch (CommunicationException)
			{
				//server is not connected
				_serverStatus = ServerStatus.Unreachable;

                serverConnectionStatus = PQZStatus.ServerCommunicationFailed;
			}
			catch (TimeoutException)
			{
				_serverStatus = ServerStatus.Unreachable;
                serverConnectionStatus = PQZStatus.ServerConnectionTimeout;
			}
            catch (AggregateException ag)
            {
                _serverStatus = ServerStatus.Unreachable;

                if (ag.InnerException is SecurityNegotiationException)
                {
                    serverConnectionStatus = PQZStatus.BindingSecurityNegotiationFail;
                }
                
                else if (ag.InnerException is FaultException)
                {
                    if ((ag.InnerException as FaultException).Message.Contains("The server was unable to"))
                    {
                        _serverStatus = ServerStatus.OK;
                        serverConnectionStatus = PQZStatus.ServerSessionIDUnvalid;
                    }                    
                    
                }
                else
                {
                    serverConnectionStatus = PQZStatus.ServerCommunicationFailed;
                }
            }
            catch (Exception)
            {
                _serverStatus = ServerStatus.Unreachable;
                serverConnectionStatus = PQZStatus.ServerCommunicationFailed;
            }
			finally
			{
                if (proxy != null)
                {
                    try
                    {
                        var state = proxy.State;
                        switch (state)
                        {
                            case CommunicationState.Closed:
                                break;
                            case CommunicationState.Closing:
                                proxy.Close();
                                break;
                            case CommunicationState.Opened:
                                proxy.Close();
                                break;
                            case CommunicationState.Opening:
                                proxy.Close();
                                break;
                            case CommunicationState.Faulted:
                                proxy.Abort();
                                break;
                            default:
                                proxy.Close();
                                break;
                        }
                    }
                    catch (Exception)
                    { }
                }
			}

            //in fail case (ex. server disconnected).
            if (serverConnectionStatus != PQZStatus.OK)
			{
                resp = new FENROBEXResponse(req.ID);

                foreach (FENROBEXRecordBase record in req.GetRecords())
                {
                    resp.AddRecord(new ErrorRecord(record.ObjectID, serverConnectionStatus));
                }
			}

			return resp;
		}

        /// <summary>
        /// Main synchronous path for session requests. When the status is not OK it answers
        /// locally; otherwise it builds a new client for this call, serialises the request, blocks
        /// for the reply and parses it. Any transport failure is turned into one ErrorRecord per
        /// request record, so callers can still index the response by position. The result can be
        /// null when the reply bytes do not parse as a FENROBEXResponse.
        /// </summary>
        public FENROBEXResponse Request(FENROBEXRequest req, PQZTimeSpan? timeOut = null)
        {
            FENROBEXResponse resp = null;

            PQZStatus serverConnectionStatus = PQZStatus.OK;

            if (_serverStatus != ServerStatus.OK)
            {
                // Local answer with no network call. Each record becomes ServerIsNotConnected with
                // a null ObjectID, in request order.
                resp = new FENROBEXResponse(req.ID);

                foreach (FENROBEXRecordBase record in req.GetRecords())
                {
                    resp.AddRecord(new ErrorRecord(null, PQZStatus.ServerIsNotConnected));
                }
                return resp;
            }
            
            // The current session is stamped onto every request here, overriding whatever session
            // the caller built the request with; requests made with the parameterless
            // FENROBEXRequest constructor rely on this.
            req.SessionID = _sessionID;

            TimeSpan timeSpan;
            // The PQZTimeSpan is converted through TimeSpanDateTimeFormat and applied to open,
            // close, send and receive alike. Example: no timeOut gives one minute for each.
            if (timeOut != null)
            {
                timeSpan = timeOut.Value.TimeSpanDateTimeFormat;
            }
            else
            {
                timeSpan = TimeSpan.FromMinutes(DEFAULT_TIME_TO_WAIT_FOR_REQUEST_IN_MINUTES);
            }

            FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient proxy = null;
            try
            {
                Uri uriprtocol = new Uri(_URI);
                EndpointAddress ea = new EndpointAddress(_URI);
                // Only the https scheme selects the secure WSHttpBinding; every other scheme is
                // sent through the BasicHttpBinding configuration.
                if (uriprtocol.Scheme == Uri.UriSchemeHttps)
                {
                    WSHttpBinding binding = new WSHttpBinding(BINDING_STRING_HTTPS)
                    {
                        OpenTimeout = timeSpan,
                        CloseTimeout = timeSpan,
                        SendTimeout = timeSpan,
                        ReceiveTimeout = timeSpan
                    };             
                    
                    proxy = new FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient(binding, ea);
                }
                else
                {
                    BasicHttpBinding binding = new BasicHttpBinding(BINDING_STRING_HTTP)
                    {
                        OpenTimeout = timeSpan,
                        CloseTimeout = timeSpan,
                        SendTimeout = timeSpan,
                        ReceiveTimeout = timeSpan
                    };                                        

                    proxy = new FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient(binding, ea);
                }

                byte[] messageBuffer = PQZBinaryWriter.WriteMessage(req);
                using (MemoryStream msReq = new MemoryStream(messageBuffer))
                {
                    // Result blocks the calling thread and wraps service failures in
                    // AggregateException, which is why the AggregateException branch below handles
                    // most service errors.
                    Stream msResp = proxy.TaskRequestBinaryAsync(msReq).Result;

                    using (MemoryStream memoryStreamResp = new MemoryStream())
                    {
                        msResp.CopyTo(memoryStreamResp);
                        byte[] messageResponseBytes = memoryStreamResp.ToArray();

                        resp = PQZBinaryReader.ReadMessage(messageResponseBytes, null) as FENROBEXResponse;
                    }
                }

                //in case as response, status reset to OK
                if (_serverStatus == ServerStatus.Unreachable)
                    _serverStatus = ServerStatus.OK;
            }
            catch (CommunicationException)
            {
                //server is not connected
                _serverStatus = ServerStatus.Unreachable;

                serverConnectionStatus = PQZStatus.ServerCommunicationFailed;
            }
            catch (TimeoutException)
            {
                _serverStatus = ServerStatus.Unreachable;

                serverConnectionStatus = PQZStatus.ServerConnectionTimeout;
            }
            catch (AggregateException ag)
            {
                _serverStatus = ServerStatus.Unreachable;

                if (ag.InnerException is SecurityNegotiationException)
                {
                    serverConnectionStatus = PQZStatus.BindingSecurityNegotiationFail;
                }
                
                else if (ag.InnerException is FaultException)
                {
                    // A fault whose message contains this phrase is treated as the server being
                    // reachable but rejecting the session. The status goes back to OK and the
                    // records become ServerSessionIDUnvalid, so callers can reopen a session.
                    // Other faults count as communication failures.
                    if ((ag.InnerException as FaultException).Message.Contains("The server was unable to"))
                    {
                        _serverStatus = ServerStatus.OK;
                        serverConnectionStatus = PQZStatus.ServerSessionIDUnvalid;
                    }
                    else
                    {
                        serverConnectionStatus = PQZStatus.ServerCommunicationFailed;
                    }

                }
                else
                {
                    serverConnectionStatus = PQZStatus.ServerCommunicationFailed;
                }
            }
            catch (Exception)
            {
                _serverStatus = ServerStatus.Unreachable;

                serverConnectionStatus = PQZStatus.ServerCommunicationFailed;
            }
            finally
            {
                // The client is closed according to its state. A Faulted channel must be aborted
                // because Close throws on it, and Closed needs nothing. Exceptions from cleanup
                // are swallowed so they never replace the result.
                if (proxy != null)
                {
                    try
                    {
                        var state = proxy.State;
                        switch (state)
                        {
                            case CommunicationState.Closed:
                                break;
                            case CommunicationState.Closing:
                                proxy.Close();
                                break;
                            case CommunicationState.Opened:
                                proxy.Close();
                                break;
                            case CommunicationState.Opening:
                                proxy.Close();
                                break;
                            case CommunicationState.Faulted:
                                proxy.Abort();
                                break;
                            default:
                                proxy.Close();
                                break;
                        }
                    }
                    catch (Exception)
                    { }
                }
            }

            //in fail case (ex. server disconnected).
            if (serverConnectionStatus != PQZStatus.OK)
            {
                // Replaces any partial reply. Example: three records and a timeout give three
                // ErrorRecords with ServerConnectionTimeout, each keeping its request record's
                // ObjectID.
                resp = new FENROBEXResponse(req.ID);

                foreach (FENROBEXRecordBase record in req.GetRecords())
                {
                    resp.AddRecord(new ErrorRecord(record.ObjectID, serverConnectionStatus));
                }
            }

            return resp;
        }

        /// <summary>
        /// Sends even when _serverStatus is not OK, which is what lets GetServerStatus probe a
        /// server before it is marked OK. Only SendTimeout is set, the call goes through
        /// RequestBinaryAsync, and failures are thrown to the caller instead of becoming error
        /// records.
        /// </summary>
        public FENROBEXResponse RequestWithoutSession(FENROBEXRequest req, PQZTimeSpan? timeOut = null)
        {
            FENROBEXResponse resp = null;

            // The session id is still stamped, so a request sent after OpenSession carries the
            // session even though none is required here.
            req.SessionID = _sessionID;

            FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient proxy = null;
            try
            {
                Uri uriprtocol = new Uri(_URI);
                EndpointAddress ea = new EndpointAddress(_URI);
                if (uriprtocol.Scheme == Uri.UriSchemeHttps)
                {
                    proxy = new FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient(new WSHttpBinding(BINDING_STRING_HTTPS) { SendTimeout = TimeSpan.FromMinutes(DEFAULT_TIME_TO_WAIT_FOR_REQUEST_IN_MINUTES) }, ea);
                }
                else
                {
                    proxy = new FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient(new BasicHttpBinding(BINDING_STRING_HTTP) { SendTimeout = TimeSpan.FromMinutes(DEFAULT_TIME_TO_WAIT_FOR_REQUEST_IN_MINUTES) }, ea);
                }

                byte[] messageBuffer = PQZBinaryWriter.WriteMessage(req);
                using (MemoryStream msReq = new MemoryStream(messageBuffer))
                {
                    Stream msResp = proxy.RequestBinaryAsync(msReq).Result;

                    using (MemoryStream memoryStreamResp = new MemoryStream())
                    {
                        msResp.CopyTo(memoryStreamResp);
                        byte[] messageResponseBytes = memoryStreamResp.ToArray();

                        resp = PQZBinaryReader.ReadMessage(messageResponseBytes, null) as FENROBEXResponse;
                    }
                }
            }
            catch (CommunicationException e)
            {
                // Marks the server Unreachable before rethrowing, so later Request calls answer
                // locally until a session is opened again.
                _serverStatus = ServerStatus.Unreachable;
                throw e;
            }
            catch
            {
                throw;
            }
            finally
            {
                if (proxy != null)
                {
                    var state = proxy.State;
                    switch (state)
                    {
                        case CommunicationState.Closed:
                            break;
                        case CommunicationState.Closing:
                            proxy.Close();
                            break;
                        case CommunicationState.Opened:
                            proxy.Close();
                            break;
                        case CommunicationState.Opening:
                            proxy.Close();
                            break;
                        case CommunicationState.Faulted:
                            proxy.Abort();
                            break;
                        default:
                            proxy.Close();
                            break;
                    }
                }
            }

            return resp;
        }

        /// <summary>
        /// Calls the XML identify operation, which needs no session or status check, and parses the
        /// reply with PQZxmlReader. Transport errors become ErrorException with a matching
        /// PQZStatus and also mark the server Unreachable.
        /// </summary>
        public IdentifyResponse RequestIdentify()
        {
            IdentifyResponse resp = null;
			Guid requestID = Guid.NewGuid();
			IdentifyRequest req = new IdentifyRequest(requestID);
            FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient proxy = null;
            try
            {
                Uri uriprtocol = new Uri(_URI);
                EndpointAddress ea = new EndpointAddress(_URI);
                if (uriprtocol.Scheme == Uri.UriSchemeHttps)
                {
                    proxy = new FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient(new WSHttpBinding(BINDING_STRING_HTTPS) { SendTimeout = TimeSpan.FromMinutes(DEFAULT_TIME_TO_WAIT_FOR_REQUEST_IN_MINUTES) }, ea);
                }
                else
                {
                    proxy = new FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient(new BasicHttpBinding(BINDING_STRING_HTTP) { SendTimeout = TimeSpan.FromMinutes(DEFAULT_TIME_TO_WAIT_FOR_REQUEST_IN_MINUTES) }, ea);
                }

                string message = proxy.IdentifyRequestXML();
				// The cast throws InvalidCastException if the reader yields another message type,
				// and the final catch passes that on unchanged.
				resp = (IdentifyResponse)PQZxmlReader.ReadIdentifyMessage(message);
            }
            catch (SecurityNegotiationException se)
            {
                _serverStatus = ServerStatus.Unreachable;
                throw new ErrorException(PQZStatus.BindingSecurityNegotiationFail, se.Message) { URI = _URI };
            }
            catch (CommunicationException e)
            {
				_serverStatus = ServerStatus.Unreachable;
                throw new ErrorException(PQZStatus.ServerCommunicationFailed, e.Message);
            }
            catch (TimeoutException e1)
            {
                _serverStatus = ServerStatus.Unreachable;
                throw new ErrorException(PQZStatus.RequestTimeout, e1.Message);
            }
            catch
            {
                throw;
            }
            finally
            {
                if (proxy != null)
                {
                    var state = proxy.State;
                    switch (state)
                    {
                        case CommunicationState.Closed:
                            break;
                        case CommunicationState.Closing:
                            proxy.Close();
                            break;
                        case CommunicationState.Opened:
                            proxy.Close();
                            break;
                        case CommunicationState.Opening:
                            proxy.Close();
                            break;
                        case CommunicationState.Faulted:
                            proxy.Abort();
                            break;
                        default:
                            proxy.Close();
                            break;
                    }
                }
            }

            return resp;
        }



        /// <summary>
        /// Sends a SessionOpen operation with keep-alive, the user name, the password, this
        /// machine's URL and name, and the LocalHostClient provider type. On an OK reply it stores
        /// the returned session id and sets the status to OK. A rejected reply sets LoginFailed,
        /// raises a stored system event naming the URI and returns the reply status. Any exception
        /// returns ServerIsNotConnected without changing the status.
        /// </summary>
        public PQZStatus OpenSession()
		{                                                            
			ConfigurationParameterAndValueContainer opContainer = new ConfigurationParameterAndValueContainer();
            opContainer.AddParamWithValue<bool>(StandardConfigurationEnum.KeepAlive, true);
            // The user name travels under the EventsSystemWizardPassword key, and the receiving
            // side reads it there.
            opContainer.AddParamWithValue<string>(StandardConfigurationEnum.EventsSystemWizardPassword, _userName);

            opContainer.AddParamWithValue<string>(StandardConfigurationEnum.LoginPassword, _password);

            string uri = NetworkUtils.GetLocalURL();
            string computerName = System.Environment.MachineName;

            opContainer.AddParamWithValue<string>(StandardConfigurationEnum.ProviderInterfaceMachineInternetAddress, uri);
            opContainer.AddParamWithValue<string>(StandardConfigurationEnum.ProviderInterfaceMachineName, computerName);
            // set type here      
            opContainer.AddParamWithValue<byte>(StandardConfigurationEnum.Uint8Value0, (byte)(ProviderInterfaceType.LocalHostClient));

            OperationRequestRecord openSessionRecord = new OperationRequestRecord(null, OperationType.SessionOpen, opContainer);
                        
            // The session is Guid.Empty because none exists yet. The request is sent directly
            // rather than through Request, which would refuse while the status is not OK and would
            // overwrite the session field.
            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
			req.AddRecord(openSessionRecord);

			FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient proxy = null;
			try
			{
                Uri uriprtocol = new Uri(_URI);
                EndpointAddress ea = new EndpointAddress(_URI);
                if (uriprtocol.Scheme == Uri.UriSchemeHttps)
                {
                    proxy = new FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient(new WSHttpBinding(BINDING_STRING_HTTPS) { SendTimeout = TimeSpan.FromMinutes(DEFAULT_TIME_TO_WAIT_FOR_REQUEST_IN_MINUTES) }, ea);                
                }
                else
                {
                    proxy = new FENROBEX.Server.FENROBEXProxy.FENROBEXServerClient(new BasicHttpBinding(BINDING_STRING_HTTP) { SendTimeout = TimeSpan.FromMinutes(DEFAULT_TIME_TO_WAIT_FOR_REQUEST_IN_MINUTES) }, ea);
                }

                byte[] messageBuffer = PQZBinaryWriter.WriteMessage(req);
                FENROBEXResponse resp;
                using (MemoryStream msReq = new MemoryStream(messageBuffer))
                {
                    // Uses the synchronous RequestBinary operation, so there is no
                    // AggregateException wrapping on this path.
                    Stream msResp = proxy.RequestBinary(msReq);

                    using (MemoryStream memoryStreamResp = new MemoryStream())
                    {
                        msResp.CopyTo(memoryStreamResp);
                        byte[] messageResponseBytes = memoryStreamResp.ToArray();

                        resp = PQZBinaryReader.ReadMessage(messageResponseBytes, null) as FENROBEXResponse;
                    }
                }

				OperationResponseRecord opResp = resp.GetRecord(0) as OperationResponseRecord;
				// A missing record and a non-OK status are treated the same: both mean login
				// failed.
				if (opResp == null || opResp.Status != PQZStatus.OK)
				{
					//not success --> need to retry
					_serverStatus = ServerStatus.LoginFailed;

					FENROBEXEventManager.Instance.RaiseAndStoreEvent(new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.CantOpenSessionWithServerLogin, PQZDateTime.UtcNowTelroLor, new List<string>() { _URI }, 30));

                    if (opResp != null)
                    {
                        return opResp.Status;
                    }
                    else
                    {
                        return PQZStatus.ServerIsNotConnected;
                    }
				}

				// The TryParse result is ignored. A value that does not parse leaves _sessionID as
				// Guid.Empty, and the status below still becomes OK.
				Guid.TryParse(opResp.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.ServerSessionIDResult), out _sessionID);

                _serverStatus = ServerStatus.OK;
				
			}
			catch
			{
                // Any exception, including one from the null check on resp, ends here; the finally
                // block still closes the client.
                return PQZStatus.ServerIsNotConnected;
            }
            finally
            {
                if (proxy != null)
                {
                    var state = proxy.State;
                    switch (state)
                    {
                        case CommunicationState.Closed:
                            break;
                        case CommunicationState.Closing:
                            proxy.Close();
                            break;
                        case CommunicationState.Opened:
                            proxy.Close();
                            break;
                        case CommunicationState.Opening:
                            proxy.Close();
                            break;
                        case CommunicationState.Faulted:
                            proxy.Abort();
                            break;
                        default:
                            proxy.Close();
                            break;
                    }
                }
			}

			return PQZStatus.OK;
		}

		/// <summary>
		/// Sends SessionClose with the current session id as text. Because it goes through Request,
		/// nothing is sent while the status is not OK. The reply and any exception are ignored, and
		/// _sessionID and _serverStatus are not changed locally.
		/// </summary>
		public void CloseSession()
		{
			FENROBEXRequest req = new FENROBEXRequest();
			ConfigurationParameterAndValueContainer opContainer = new ConfigurationParameterAndValueContainer();
			opContainer.AddParamWithValue<string>(StandardConfigurationEnum.ServerSessionIDResult, _sessionID.ToString());
			OperationRequestRecord closeSessionRecord = new OperationRequestRecord(null, OperationType.SessionClose, opContainer);
			req.AddRecord(closeSessionRecord);

			try
			{
				FENROBEXResponse resp = Request(req);
			}
			catch
			{
			}
		}

			/// <summary>
			/// Asks the object for its boolean DataBaseExist value through RequestWithoutSession,
			/// so it works at any status. The raw first record is returned for callers to
			/// type-test.
			/// </summary>
			private FENROBEXRecordBase GetIsDataBaseExist(Guid objectID)
		{
			FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), _sessionID);

			
			GetInstantConfigurationRecord instConfRecord = new GetInstantConfigurationRecord(objectID, new List<ConfigurationParameterBase>() { new Data.Configurations.StandardConfiguration(StandardConfigurationEnum.DataBaseExist, Data.Configurations.Enums.FENROBEXType.BOOL) });
			req.AddRecord(instConfRecord);



			FENROBEXResponse resp = RequestWithoutSession(req);
			return resp.GetRecord(0);
		}

		/// <summary>
		/// Sends the stored credentials under AdminUserName and AdminPassword and returns the raw
		/// first record; CheckMasterAdminPassword reads the boolean result from it.
		/// </summary>
		private FENROBEXRecordBase GetIsMasterAdmin(Guid objectID)
		{
			ConfigurationParameterAndValueContainer opContainer = new ConfigurationParameterAndValueContainer();
			opContainer.AddParamWithValue<string>(StandardConfigurationEnum.AdminUserName, _userName);
			opContainer.AddParamWithValue<string>(StandardConfigurationEnum.AdminPassword, _password);
			OperationRequestRecord isAdminRecord = new OperationRequestRecord(objectID, OperationType.IsMasterAdmin, opContainer);

			FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), _sessionID);
			req.AddRecord(isAdminRecord);

			FENROBEXResponse resp = RequestWithoutSession(req);

			return resp.GetRecord(0);
		}

		/// <summary>
		/// Returns the raw first reply record; callers look for an ErrorRecord with
		/// ServerLicenseIsNotInstaled to decide the license state.
		/// </summary>
		private FENROBEXRecordBase GetIsLicenseInstaled(Guid objectID)
		{					
			FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), _sessionID);

			GetInstantConfigurationRecord instConfRecord = new GetInstantConfigurationRecord(objectID, new List<ConfigurationParameterBase>() { new Data.Configurations.StandardConfiguration(StandardConfigurationEnum.DataBaseExist, Data.Configurations.Enums.FENROBEXType.BOOL) });
			req.AddRecord(instConfRecord);

			FENROBEXResponse resp = RequestWithoutSession(req);

			return resp.GetRecord(0);
		}
		#endregion

        #endregion

        /// <summary>
        /// Holds a request ID, the request it belongs to and the OnEventArrived callback as one
        /// unit.
        /// </summary>
        private class EventHandler
        {
            public Guid EventRequestID { get; set; }

            public FENROBEXRequest Request { get; set; }

            public FENROBEXRemoteServer.OnEventArrived handler { get; set; }

            public EventHandler()
            {
            }
        }

        /// <summary>
        /// Callback signature that receives a single event.
        /// </summary>
        public delegate void OnEventArrived(EventBase ev);
    }
}
