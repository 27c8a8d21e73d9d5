/*
 * Hosts a singleton WCF service that decodes PQZ requests in XML or binary form, passes them to a
 * FENROBEXManager and encodes its replies, and relays change operations between an enterprise host
 * and local-machine hosts. The constructor flag chooses the role. The enterprise host gets HTTP or
 * HTTPS endpoints, a change-listener pipe and a UDP discovery responder, and it keeps the
 * callbacks of its subscribers. A local host gets private pipes and subscribes to the enterprise
 * pipe over duplex; two alternating 15-second timers keep that subscription alive. OpenServiceHost
 * must run before requests arrive, because it loads the protocol mapping that every decode uses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.License;
using FENROBEX.Data.Network;
using FENROBEX.Data.Network.Certificate;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;

using FENROBEX.Data.Common.AddOns;
using FENROBEX.Data.Common.Data;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Values;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.Compliance;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.FENROBEXProxy;
using FENROBEX.Server.Service.Security;


using errorRecord = FENROBEX.Data.RecordsContainer.Records.ErrorRecord;


namespace FENROBEX.Server.Service
{
    /// <summary>
    /// One instance serves every call, and calls may run concurrently on it, so fields such as
    /// _notifyCallbacksList and _duplexProxy are reached from several threads.
    /// AddressFilterMode.Any lets a message through even when its To header differs from the
    /// endpoint address, for example when a client reaches a localhost-based URL by machine name.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false,AddressFilterMode = AddressFilterMode.Any,Namespace = "FENROBEXServer")]
	public class FENROBEXServiceServer : IPQSServer, IListenOnChanges, IListenOnChangesCallback
	{

		/// <summary>
		/// Fallback HTTP ports that EnableHttp tries in this order, only when ServiceHttpPort is
		/// -1; the third one is used without being tested.
		/// </summary>
		private const int DEFAULT_PORT_1 = 80;
		private const int DEFAULT_PORT_2 = 8080;
		private const int DEFAULT_PORT_3 = 8081;
		/// <summary>
		/// Base HTTP address. Port 80 keeps it unchanged; any other port is merged in by
		/// NetworkUtils.CreateURLWithPort, and /rpqz is appended to the result for the REST
		/// endpoint.
		/// </summary>
		private const string DEFAULT_SERVICE_ADDRESS_HTTP = @"http://localhost/FENROBEX5";

		private const string DEFAULT_SERVICE_ADDRESS_HTTPS = @"https://localhost/FENROBEX5";
		/// <summary>
		/// HTTPS counterparts of the HTTP fallback ports, used the same way by EnableHttps when
		/// ServiceHttpsPort is -1.
		/// </summary>
		private const int DEFAULT_HTTPS_PORT_1 = 443;
		private const int DEFAULT_HTTPS_PORT_2 = 44301;
		private const int DEFAULT_HTTPS_PORT_3 = 44302;
		/// <summary>
		/// Pipe address where the enterprise host exposes IListenOnChanges; local servers dial the
		/// same address in CreateEnterprisesProxy and StartResolveEnterprisesServer.
		/// </summary>
		private const string SERVICE_NET_PIPE_URL = @"net.pipe://localhost/FENROBEX5";
	    /// <summary>
	    /// Interval in milliseconds (15 seconds), shared by the ping timer and the resubscribe
	    /// timer.
	    /// </summary>
	    private const double REFRESH_DUPLEX_TIMEPERIOD = 15000;
	    /// <summary>
	    /// Limit on how many times OpenBroadcastListener restarts itself after its UDP listener
	    /// task fails.
	    /// </summary>
	    private const int MAX_NUMBER_TO_LISTEN_ON_PORT = 5;


        #region Members

        /// <summary>
        /// Null until InitEnterpiseServiceHost or InitLocalServiceHost builds it; CloseServiceHost
        /// sets it back to null so that the next OpenServiceHost builds a fresh host.
        /// </summary>
        private ServiceHost                _ServiceHost          ;
    	/// <summary>
    	/// Does the request processing, start/stop and logging for every entry point of this class.
    	/// </summary>
    	private FENROBEXManager                 _mgr;
		private bool                       _isLocalMachineServer = false;

		/// <summary>
		/// Built by the manager after the host opens and passed to the PQZ reader calls in this
		/// class; it stays null until the first successful OpenServiceHost.
		/// </summary>
		private ProtocolMapping            _protocolMapping = null;
	    /// <summary>
	    /// Open duplex subscription from a local server to the enterprise host. It is null whenever
	    /// no subscription is live, which the ping handler and CloseServiceHost check before using
	    /// it.
	    /// </summary>
	    private ListenOnChangesClient      _duplexProxy = null;

        /// <summary>
        /// Restart counter for the broadcast listener, compared against
        /// MAX_NUMBER_TO_LISTEN_ON_PORT.
        /// </summary>
        private int                        _attamptToListenOnPort = 0;
	    /// <summary>
	    /// Created only for a local machine server; on the enterprise server these timers stay null
	    /// and nothing starts them.
	    /// </summary>
	    private System.Timers.Timer        _refreshDuplexConnectionToRemoteServerTimer;
        private System.Timers.Timer        _pingDuplexConnectionToRemoteServerTimer;

        /// <summary>
        /// Callback channels of local servers that called SubscribeToChanges on this enterprise
        /// host; NotifyLocalServices walks a copy of it and drops channels that throw.
        /// </summary>
        private readonly List<INotifyCallback> _notifyCallbacksList = null;

	    #endregion

        #region Constructor

	    public FENROBEXServiceServer(bool isLocalMachineServer, string regionName, string cultureName)
        {
            // The manager receives three of this class's methods as callbacks: pushing a request
            // to the enterprise host, probing whether that host answers, and notifying subscribed
            // local servers.
            _mgr = new FENROBEXManager(isLocalMachineServer, regionName, cultureName,NotifyToEnterpises,HasInterprisesServerInstallledOnMachine,NotifyLocalServices);
			_isLocalMachineServer = isLocalMachineServer;
            _notifyCallbacksList = new List<INotifyCallback>();
            _mgr.CloseHostApplication += CloseHostApplicationHandler;
            _mgr.ResetHostService += ResetHostService;
            // ServicePointManager.DefaultConnectionLimit is process-wide, so this raises the
            // per-host cap on outgoing HTTP connections to 100 for everything in the process.
            ServicePointManager.DefaultConnectionLimit = 100;
            _attamptToListenOnPort = 0;

            // The timers are created stopped. StartResolveEnterprisesServer starts whichever one
            // matches the outcome of each subscribe attempt.
            if (isLocalMachineServer)
            {
                _refreshDuplexConnectionToRemoteServerTimer = new System.Timers.Timer(REFRESH_DUPLEX_TIMEPERIOD);
                _refreshDuplexConnectionToRemoteServerTimer.Elapsed += RefreshDuplexConnectionToRemoteServerTime_Elapsed;

                _pingDuplexConnectionToRemoteServerTimer = new System.Timers.Timer(REFRESH_DUPLEX_TIMEPERIOD);
                _pingDuplexConnectionToRemoteServerTimer.Elapsed += _pingDuplexConnectionToRemoteServerTimer_Elapsed;
            }
        }

	    /// <summary>
	    /// Runs when the manager asks the host application to exit. Errors from closing the host
	    /// are swallowed, so CloseApplicationEvent is raised in the finally block in every case.
	    /// </summary>
	    private void CloseHostApplicationHandler(object sender, EventArgs e)
	    {

	        try
            {//trying to close ServiceHost if not closed already
                CloseServiceHost();
            }
            catch (Exception){}
	        finally
	        {
                if (CloseApplicationEvent != null)
                    CloseApplicationEvent(this, EventArgs.Empty);
	        }
	    }

	    /// <summary>
	    /// Rebuilds the host from scratch at the manager's request. The empty postfix sends a local
	    /// server's pipe URLs back to their base names, and openBroadcast false starts no new UDP
	    /// listener, which only matters for the enterprise host.
	    /// </summary>
	    private void ResetHostService(object sender, EventArgs e)
	    {
	        CloseServiceHost();
            OpenServiceHost("", false);
	    }
        #endregion

        #region Public Methods

        /// <summary>
        /// Only wraps the manager's Init with start and finish log entries; it neither builds nor
        /// opens the host.
        /// </summary>
        public void Init()
		{
		    _mgr.WriteLog("Start Init Service",EventLogEntryType.Information);
			_mgr.Init();
		    _mgr.WriteLog("Finished Init Service", EventLogEntryType.Information);
		}

		public void Start()
		{

			_mgr.Start();
		}

		/// <summary>
		/// Stops the manager before closing the host. The broadcast listener loop checks the
		/// manager's status, so it ends once it wakes for the next datagram after this.
		/// </summary>
		public void Stop()
		{
			_mgr.WriteLog("Service Server Stop Serviceses!!!!!!!!!!!", EventLogEntryType.Information);
			_mgr.Stop();
			CloseServiceHost();
		}

        #endregion

        #region Private Methods

		/// <summary>
		/// Serializes the manager's identify answer to XML; no input is read.
		/// </summary>
		public string IdentifyRequestXML()
		{
			return PQZxmlWriter.WriteMessageIdentify(_mgr.IdentifyRequest(), true);
		}



		/// <summary>
		/// Parses the XML with the shared protocol mapping and hands the request to the manager. A
		/// parse failure, or a message that is not a FENROBEXRequest (the cast throws inside the
		/// try), yields a well-formed response holding one ErrorRecord with ReadMessageError
		/// instead of a fault. Exceptions thrown by the manager itself are not caught here.
		/// </summary>
		public string RequestXML(string requestSTR)
		{
		    FENROBEXRequest request;

			try
			{
				//readinng message from client
				request = (FENROBEXRequest)PQZxmlReader.ReadMessage(requestSTR, _protocolMapping, false);
			}
			catch
			{
				FENROBEXRecordsContainer  response     = new FENROBEXResponse();
			    errorRecord errorRecord = new errorRecord(null, PQZStatus.ReadMessageError);
			
				response.AddRecord(errorRecord);

				return PQZxmlWriter.WriteMessage(response, true);
			}

			return PQZxmlWriter.WriteMessage(_mgr.Request(request), true);
		}


        /// <summary>
        /// Same flow as RequestXML; only the manager call is awaited, while parsing and writing run
        /// synchronously.
        /// </summary>
        public async Task<string> RequestXMLAsync(string requestSTR)
        {
            FENROBEXRequest request;

            try
            {
                //readinng message from client
                request = (FENROBEXRequest)PQZxmlReader.ReadMessage(requestSTR, _protocolMapping, false);
            }
            catch
            {
                FENROBEXRecordsContainer response = new FENROBEXResponse();
                errorRecord         errorRecord = new errorRecord(null, PQZStatus.ReadMessageError);

                response.AddRecord(errorRecord);

                return PQZxmlWriter.WriteMessage(response, true);
            }

            return PQZxmlWriter.WriteMessage(await _mgr.RequestAsync(request), true);
        }


        /// <summary>
        /// Binary identify is not served: the input is ignored and null is returned.
        /// </summary>
        public byte[] IdentifyRequestBinary(byte[] requestIdentify)
		{

			return null;
		}


		/// <summary>
		/// Binary twin of RequestXML. Decoding errors, including a wrong message type, become a
		/// single ReadMessageError record written with PQZBinaryWriter.
		/// </summary>
		public byte[] RequestBinary(byte[] brequest)
		{
		    FENROBEXRequest request;

			try
			{
				//readinng message from client
				request = (FENROBEXRequest)PQZBinaryReader.ReadMessage(brequest, _protocolMapping,false);
			}
			catch 
			{
				FENROBEXRecordsContainer  response = new FENROBEXResponse();
				errorRecord errorRecord = new errorRecord(null, PQZStatus.ReadMessageError);
				response.AddRecord(errorRecord);

				return PQZBinaryWriter.WriteMessage(response);
			}

			return PQZBinaryWriter.WriteMessage(_mgr.Request(request));
		}

        /// <summary>
        /// Awaits the manager's asynchronous request path; decode failures are handled exactly as
        /// in RequestBinary.
        /// </summary>
        public async Task<byte[]> RequestBinaryAsync(byte[] brequest)
        {
            FENROBEXRequest request;

            try
            {
                //readinng message from client
                request = (FENROBEXRequest)PQZBinaryReader.ReadMessage(brequest, _protocolMapping, false);
            }
            catch
            {
                FENROBEXRecordsContainer response = new FENROBEXResponse();
                errorRecord         errorRecord = new errorRecord(null, PQZStatus.ReadMessageError);
                response.AddRecord(errorRecord);

                return PQZBinaryWriter.WriteMessage(response);
            }

            return PQZBinaryWriter.WriteMessage(await _mgr.RequestAsync(request));
        }


        /// <summary>
        /// Reports whether an enterprise host answers on its pipe, and the enterprise server
        /// answers true for itself without any call. A local server sends one
        /// OperationRequestRecord whose operation value has no case in the enterprise's
        /// PushChanges, so the enterprise replies with an UpdateServiceError record. That reply is
        /// never read: only the absence of an exception makes the result true, and any connection
        /// or send failure is logged and gives false.
        /// </summary>
        public bool HasInterprisesServerInstallledOnMachine()
        {
            //this is enterprises server do not need to check if there is local server installed
            if (!FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
                return true;

            ListenOnChangesClient proxy = null;
            try
            {
                proxy = CreateEnterprisesProxy();
                FENROBEXRecordsContainer recordContainer = new FENROBEXRequest();
                OperationRequestRecord operationRequestRecord = new OperationRequestRecord(null,(OperationType) 99999, new ConfigurationParameterAndValueContainer());
                recordContainer.AddRecord(operationRequestRecord);
                byte[] request = PQZBinaryWriter.WriteMessage(recordContainer,null);
                proxy.PushChanges(request);
                return true;
            }
            catch (Exception e)
            {
                _mgr.WriteLog(e.Message,EventLogEntryType.Error);
                return false;
            }
            finally
            {
                // Close on a faulted channel throws, so a faulted proxy is aborted instead, and
                // one that is already closed is left alone.
                if (proxy != null)
                {
                    if (proxy.State == CommunicationState.Faulted)
                    {
                        proxy.Abort();
                    }
                    else if (proxy.State != CommunicationState.Closed)
                    {
                        proxy.Close();
                    }
                }
            }
        }

		#region REST methods


		/// <summary>
		/// REST entry point: the body stream is copied fully into memory before decoding. Unlike
		/// the byte[] overload, decode errors are not turned into an error record here; they reach
		/// the WCF stack as exceptions.
		/// </summary>
		public Stream RequestBinary(Stream request)
		{
			byte[] brequest = null;

			using (var stream = new MemoryStream())
			{
				request.CopyTo(stream);
				brequest = stream.ToArray();
			}

			FENROBEXRequest req = (FENROBEXRequest)PQZBinaryReader.ReadMessage(brequest, _protocolMapping,false);
			return new MemoryStream(PQZBinaryWriter.WriteMessage(_mgr.Request(req)));
		}




        /// <summary>
        /// Same as the REST RequestBinary except that the manager call is awaited; the body copy is
        /// still synchronous.
        /// </summary>
        public async Task<Stream> RequestBinaryAsync(Stream request)
        {
            byte[] brequest = null;

            using (var stream = new MemoryStream())
            {
                request.CopyTo(stream);
                brequest = stream.ToArray();
            }

            FENROBEXRequest req = (FENROBEXRequest)PQZBinaryReader.ReadMessage(brequest, _protocolMapping, false);
            return new MemoryStream(PQZBinaryWriter.WriteMessage(await _mgr.RequestAsync(req)));
        }

        #endregion


		/// <summary>
		/// Builds the host only when none exists, choosing the enterprise or the local layout from
		/// _isLocalMachineServer, then opens it and loads the protocol mapping. urlPostfix applies
		/// only to local pipe addresses, and openBroadcast only to the enterprise UDP responder.
		/// Every exception is logged to the console and the event log and then swallowed, so
		/// callers get no failure signal and _protocolMapping keeps its previous value.
		/// </summary>
		public void OpenServiceHost(string urlPostfix = "",bool openBroadcast = true)
        {
            try
            {
                Console.WriteLine("Start Init Host");
                _mgr.WriteLog("Start Init Host",EventLogEntryType.Information);
                if (_ServiceHost == null)
                {
                    if (!_isLocalMachineServer)
                    {
                        InitEnterpiseServiceHost(openBroadcast);
                    }
                    else
                    {
                        InitLocalServiceHost(urlPostfix);
                    }
                }

                Console.WriteLine("Finished Init Host");
                _mgr.WriteLog("Finished Init Host", EventLogEntryType.Information);

                Console.WriteLine("Start open Host");
                _mgr.WriteLog("Start open Host", EventLogEntryType.Information);
                _ServiceHost.Open();
                Console.WriteLine("Finished open Host");


                _mgr.WriteLog("Finished open Host", EventLogEntryType.Information);

                
                _mgr.WriteLog("Load protocol mapping", EventLogEntryType.Information);
                // Loaded only after Open returns; until this line runs, incoming requests are
                // decoded with the previous mapping or with null.
                _mgr.BuildPQZProtocolMapping(out _protocolMapping);
            }
            catch(Exception ex)
            {
                Console.WriteLine("Fail to open host : " +ex.Message);
                _mgr.WriteLog("Fail to open host : " + ex.Message, EventLogEntryType.Error);

            }
		}

		/// <summary>
		/// Does nothing when no host exists. With a live subscription, both timers are stopped
		/// first so their handlers cannot resubscribe during shutdown, and then the subscription is
		/// dropped; UnsSubscribeToChanges does not read the one-byte payload. Unsubscribe errors
		/// are logged and do not prevent the host from closing.
		/// </summary>
		public void CloseServiceHost()
		{
		    if (_ServiceHost != null)
		    {
		        if (_duplexProxy != null)
		        {
		            try
		            {
                        _pingDuplexConnectionToRemoteServerTimer.Stop();
                        _refreshDuplexConnectionToRemoteServerTimer.Stop();
		                byte[] bytesZeros = new byte[1];
		                _duplexProxy.UnsSubscribeToChanges(bytesZeros);
                    }
                    catch (Exception exc)
                    {
                        _mgr.WriteLog("Close server host" + exc.Message, EventLogEntryType.Error);
                    }
                }

                _mgr.WriteLog("CloseServiceHost : Start to close the listening", EventLogEntryType.Warning);
                _ServiceHost.Close();
		        _mgr.WriteLog("CloseServiceHost : Closed the listening", EventLogEntryType.Warning);

                // Cleared so that OpenServiceHost constructs a new host, since WCF does not reopen
                // a closed ServiceHost.
                _ServiceHost = null;
		    }
		}
		/// <summary>
		/// Raised from CloseHostApplicationHandler after the host has been closed or has failed to
		/// close.
		/// </summary>
		public event EventHandler CloseApplicationEvent;

        /// <summary>
        /// Hosts this very instance, as the single-instance mode requires, with no base addresses,
        /// so every endpoint needs an absolute URL. Binding settings come from the serviceModel
        /// section of the executable's configuration. An HTTPS failure is only logged: endpoints
        /// that EnableHttps added before failing stay on the host, and the pipe endpoint is still
        /// added.
        /// </summary>
        public void InitEnterpiseServiceHost(bool openBroadcast)
        {

            // Logs the pointer size, which is 4 in a 32-bit process and 8 in a 64-bit one.
            _mgr.WriteLog("IntPtr.Size =  " + System.IntPtr.Size.ToString(), EventLogEntryType.Warning);

            _ServiceHost = new ServiceHost(this, Array.Empty<Uri>());

			ServiceModelSectionGroup serviceModelSectionGroup = ServiceModelSectionGroup.GetSectionGroup(System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None));


			string adress = "";

			if (FENROBEXGlobalConfigurations.Instance.IsHttpsEnable)
			{
			    try
			    {
			        EnableHttps(serviceModelSectionGroup, out adress);
			    }
			    catch (Exception ex)
			    {
			        _mgr.WriteLog(ex.ToString(), EventLogEntryType.Error);
                       _mgr.WriteLog("Fail to open https host: " + adress + " ,please test validity of certificate or availability of ports", EventLogEntryType.Error);
			    }
			}

			else
			{
				EnableHttp(serviceModelSectionGroup, out adress);
			}

		    EnableNetPipe();

			// Endpoints[0] is the endpoint added first: the REST endpoint in HTTP mode, the WS
			// endpoint in HTTPS mode. Raising MaxItemsInObjectGraph on its RequestXML operation
			// lifts the serializer's object-count limit for that operation.
			var op = _ServiceHost.Description.Endpoints[0].Contract.Operations.Find("RequestXML");

			var serializerBehavior = op.Behaviors.Find<DataContractSerializerOperationBehavior>();
			// .NET puts this behavior in every operation's description; Mono's WCF adds none: add it as .NET does.
			if (serializerBehavior == null)
			{
				serializerBehavior = new DataContractSerializerOperationBehavior(op);
				op.Behaviors.Add(serializerBehavior);
			}
			serializerBehavior.MaxItemsInObjectGraph = Int32.MaxValue;

			// Added before OpenServiceHost calls Open, because WCF applies description behaviors
			// when the host opens.
			var dispatcherBehavior = new AddDispatcherBahivior();
			_ServiceHost.Description.Behaviors.Add(dispatcherBehavior);

            // OpenBroadcastListener only schedules a task, so this catch covers scheduling errors;
            // socket errors are handled inside the task.
            if(openBroadcast)
            {
                try
                {
                    OpenBroadcastListener();
                }
                catch
                {
                    _mgr.WriteLog("Fail to open https host try to open Broadcast Listener", EventLogEntryType.Error);
                }
            }

        }

		/// <summary>
		/// Adds the IListenOnChanges pipe endpoint that local servers subscribe to. Size limits are
		/// 16777216 bytes (16 MiB), timeouts are ten minutes and transport security is off;
		/// CreateEnterprisesProxy uses the same values on the client side.
		/// </summary>
		private void EnableNetPipe()
		{
		    NetNamedPipeBinding netNamedPipeListenOnChangesBinding = new NetNamedPipeBinding();
            netNamedPipeListenOnChangesBinding.Namespace = "FENROBEXServer";
            netNamedPipeListenOnChangesBinding.Name = "FENROBEXServerNamedPipeBinding";
		    netNamedPipeListenOnChangesBinding.MaxBufferSize = 16777216;
		    netNamedPipeListenOnChangesBinding.MaxReceivedMessageSize = 16777216;
		    netNamedPipeListenOnChangesBinding.MaxBufferPoolSize = 16777216;
		    netNamedPipeListenOnChangesBinding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
		    netNamedPipeListenOnChangesBinding.SendTimeout = TimeSpan.FromMinutes(10);
		    netNamedPipeListenOnChangesBinding.ReceiveTimeout = TimeSpan.FromMinutes(10);
		    netNamedPipeListenOnChangesBinding.ReaderQuotas.MaxStringContentLength = 16777216;
		    netNamedPipeListenOnChangesBinding.ReaderQuotas.MaxArrayLength = 16777216;
		    netNamedPipeListenOnChangesBinding.Security.Mode = NetNamedPipeSecurityMode.None;
		    _ServiceHost.AddServiceEndpoint(typeof(IListenOnChanges), netNamedPipeListenOnChangesBinding , SERVICE_NET_PIPE_URL);
		}

	    /// <summary>
	    /// Builds the secure SOAP endpoint, picks the port, binds the certificate to that port and
	    /// adds a REST endpoint under /rpqz. The binding is created from the configuration name,
	    /// and the listed properties are then copied from the same config element. adress is an out
	    /// value so that the caller can log it when a later step throws.
	    /// </summary>
	    private void EnableHttps(ServiceModelSectionGroup group,out string adress)
		{
			WSHttpBinding binding = null;

			adress = "";

			WSHttpBindingElement httpsBinding = group.Bindings.WSHttpBinding.Bindings["FENROBEXServerSecureHttpBinding"];


			binding = new WSHttpBinding("FENROBEXServerSecureHttpBinding");
            binding.Namespace = "FENROBEXServer";
            binding.Name = httpsBinding.Name;
			binding.MaxReceivedMessageSize = httpsBinding.MaxReceivedMessageSize;
			binding.MaxBufferPoolSize = httpsBinding.MaxBufferPoolSize;
			binding.HostNameComparisonMode = httpsBinding.HostNameComparisonMode;
			binding.SendTimeout = httpsBinding.SendTimeout;
			binding.ReceiveTimeout = httpsBinding.ReceiveTimeout;
			binding.Security.Mode = httpsBinding.Security.Mode;
			binding.Security.Transport.ClientCredentialType = httpsBinding.Security.Transport.ClientCredentialType;
			binding.ReaderQuotas.MaxStringContentLength = httpsBinding.ReaderQuotas.MaxStringContentLength;
			binding.ReaderQuotas.MaxArrayLength = httpsBinding.ReaderQuotas.MaxArrayLength;
			binding.MessageEncoding = httpsBinding.MessageEncoding;



			// -1 means the port is chosen automatically. Example: with 443 busy and 44301 free,
			// the result is port 44301 and its URL, and 44301 is stored back into
			// ServiceHttpsPort; with both busy, 44302 is used untested. If 443 is free it is used
			// and the stored value stays -1, which OpenBroadcastListener maps back to 443.
			var port = FENROBEXGlobalConfigurations.Instance.ServiceHttpsPort;
            
			if ( port== -1)
			{
				port = DEFAULT_HTTPS_PORT_1;
				adress = DEFAULT_SERVICE_ADDRESS_HTTPS;
				
				if (!NetworkUtils.TryPortNumber(DEFAULT_HTTPS_PORT_1))
				{
					port = DEFAULT_HTTPS_PORT_2;
					bool res = NetworkUtils.TryPortNumber(DEFAULT_HTTPS_PORT_2);
					adress = NetworkUtils.CreateURLWithPort(DEFAULT_SERVICE_ADDRESS_HTTPS, DEFAULT_HTTPS_PORT_2);
					if (!res)
					{

						port = DEFAULT_HTTPS_PORT_3;
						adress = NetworkUtils.CreateURLWithPort(DEFAULT_SERVICE_ADDRESS_HTTPS, DEFAULT_HTTPS_PORT_3);
					}
					FENROBEXGlobalConfigurations.Instance.ServiceHttpsPort = port;
				}
			}
			else
			{
				adress = NetworkUtils.CreateURLWithPort(DEFAULT_SERVICE_ADDRESS_HTTPS, port);
			}
		    _mgr.WriteLog("Service URL: " + adress, EventLogEntryType.Information);
            _ServiceHost.AddServiceEndpoint(typeof(IPQSServer), binding, adress);

			var thumbPrint = FENROBEXGlobalConfigurations.Instance.Thumbprint;
			try
			{
				var certificate = HttpApiSslCert.GetCertificateFromThumbprint(thumbPrint);
				HttpApiSslCert.BindCertificate(new IPEndPoint(IPAddress.Any, port), certificate.GetCertHash(),
					StoreName.My, Guid.NewGuid());
			}
			catch(Exception ex)
			{
				_mgr.WriteLog("Fail to bind certificate " + thumbPrint + ". ex : " + ex.Message, EventLogEntryType.Error);
				throw;
			}


			// When a thumbprint is set, the service certificate is also loaded from the
			// LocalMachine personal store, and peer certificates are accepted if they are trusted
			// peers or chain to a trusted root.
			if (!String.IsNullOrEmpty(thumbPrint)) // Is Certificate defined for bidirectional SSL?
			{
				_ServiceHost.Credentials.ServiceCertificate.SetCertificate(
						StoreLocation.LocalMachine, StoreName.My,
						X509FindType.FindByThumbprint, thumbPrint);
                _ServiceHost.Credentials.Peer.PeerAuthentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerOrChainTrust;

            }

            // The REST endpoint uses a default WebHttpBinding with transport security, so none of
            // the size quotas copied from configuration apply to it.
            string restEndPoint = adress + @"/rpqz";
			var selfWeb = new WebHttpBinding();

			selfWeb.Security.Mode = WebHttpSecurityMode.Transport;
		    _ServiceHost
		        .AddServiceEndpoint(typeof(IPQSServer), selfWeb, restEndPoint)
		        .EndpointBehaviors.Add(new Rest.TextResponseBehavior());

		}


		/// <summary>
		/// Chooses the port the same way as EnableHttps, using 80, 8080 and 8081, and stores the
		/// chosen port only when 80 is unavailable. An explicit port such as 9000 goes straight to
		/// CreateURLWithPort, and the configuration is left untouched.
		/// </summary>
		private void EnableHttp(
			ServiceModelSectionGroup group, out string adress)
		{
			BasicHttpBinding binding = null;

			adress = "";


			BasicHttpBindingElement httpBinding  =   group.Bindings.BasicHttpBinding.Bindings["FENROBEXServerBasicHttpBinding"];
			binding                              = new   BasicHttpBinding("FENROBEXServerBasicHttpBinding");
            binding.Namespace                    = "FENROBEXServer";
            binding.Name = httpBinding.Name;
			binding.MaxBufferSize                = httpBinding.MaxBufferSize;
			binding.MaxReceivedMessageSize       = httpBinding.MaxReceivedMessageSize;
			binding.MaxBufferPoolSize            = httpBinding.MaxBufferPoolSize;
			binding.BypassProxyOnLocal           = httpBinding.BypassProxyOnLocal;
			binding.UseDefaultWebProxy           = httpBinding.UseDefaultWebProxy;
			binding.HostNameComparisonMode       = httpBinding.HostNameComparisonMode;
			binding.SendTimeout                  = httpBinding.SendTimeout;
			binding.ReceiveTimeout               = httpBinding.ReceiveTimeout;
			binding.ReaderQuotas.MaxStringContentLength = httpBinding.ReaderQuotas.MaxStringContentLength;
			binding.ReaderQuotas.MaxArrayLength  = httpBinding.ReaderQuotas.MaxArrayLength;
			binding.Security.Mode                = httpBinding.Security.Mode;
			binding.MessageEncoding		         = httpBinding.MessageEncoding;



			var port = FENROBEXGlobalConfigurations.Instance.ServiceHttpPort;
			
            if (port == -1)
		    {
				port = DEFAULT_PORT_1;
				adress = DEFAULT_SERVICE_ADDRESS_HTTP;
				if (!NetworkUtils.TryPortNumber(DEFAULT_PORT_1))
				{
					port = DEFAULT_PORT_2;
					bool res = NetworkUtils.TryPortNumber(DEFAULT_PORT_2);
					adress = NetworkUtils.CreateURLWithPort(DEFAULT_SERVICE_ADDRESS_HTTP, DEFAULT_PORT_2);
					if (!res)
					{

						port = DEFAULT_PORT_3;
						adress = NetworkUtils.CreateURLWithPort(DEFAULT_SERVICE_ADDRESS_HTTP, DEFAULT_PORT_3);

					}
					FENROBEXGlobalConfigurations.Instance.ServiceHttpPort = port;
				}
			}
			else
			{
				adress = NetworkUtils.CreateURLWithPort(DEFAULT_SERVICE_ADDRESS_HTTP, port);
			}

		    _mgr.WriteLog("Service URL: " + adress, EventLogEntryType.Information);


			// Unlike the HTTPS case, this REST binding takes its buffer, proxy and quota limits
			// from the same BasicHttp config element.
			var binding2 = new WebHttpBinding();
			binding2.MaxBufferSize                = httpBinding.MaxBufferSize;
			binding2.MaxReceivedMessageSize       = httpBinding.MaxReceivedMessageSize;
			binding2.MaxBufferPoolSize            = httpBinding.MaxBufferPoolSize;
			binding2.BypassProxyOnLocal           = httpBinding.BypassProxyOnLocal;
		    binding2.ReaderQuotas.MaxStringContentLength = httpBinding.ReaderQuotas.MaxStringContentLength;
		    binding2.ReaderQuotas.MaxArrayLength = httpBinding.ReaderQuotas.MaxArrayLength;

            string restEndPoint = adress + @"/rpqz";
			_ServiceHost
				.AddServiceEndpoint(typeof(IPQSServer), binding2, restEndPoint)
                .EndpointBehaviors.Add(new Rest.TextResponseBehavior());

            // Added after the REST endpoint at adress/rpqz: Mono's WCF answers 404 at adress when the
            // endpoint below it is added last (the order changes nothing on .NET).
            _ServiceHost.AddServiceEndpoint(typeof(IPQSServer), binding, adress);

		}

		/// <summary>
		/// Builds the local-machine host: a private IPQSServer pipe and an IListenOnChanges pipe,
		/// each suffixed with urlPostFix so that separate instances get separate addresses. It then
		/// subscribes to the enterprise host through an outbound call, which does not need this
		/// host to be open; OpenServiceHost opens it only after this method returns. A failure in
		/// the listen part is logged, and the request pipe stays configured.
		/// </summary>
		private void InitLocalServiceHost(string urlPostFix)
		{
			_ServiceHost = new ServiceHost(this, Array.Empty<Uri>());

			NetNamedPipeBinding netNamedPipeBinding = new NetNamedPipeBinding();
            netNamedPipeBinding.Namespace = "FENROBEXServer";
            netNamedPipeBinding.Name = "FENROBEXServerNamedPipeBinding";
			netNamedPipeBinding.MaxBufferSize = 16777216;
			netNamedPipeBinding.MaxReceivedMessageSize = 16777216;
			netNamedPipeBinding.MaxBufferPoolSize = 16777216;
			netNamedPipeBinding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
			netNamedPipeBinding.SendTimeout = TimeSpan.FromMinutes(10);
			netNamedPipeBinding.ReceiveTimeout = TimeSpan.FromMinutes(10);
			netNamedPipeBinding.ReaderQuotas.MaxStringContentLength = 16777216;
			netNamedPipeBinding.ReaderQuotas.MaxArrayLength = 16777216;
			netNamedPipeBinding.Security.Mode = NetNamedPipeSecurityMode.None;


			String netPipeLocalURL = @"net.pipe://localhost/FENROBEX5Local";
			if (!string.IsNullOrEmpty(urlPostFix))
				netPipeLocalURL += urlPostFix;


            _mgr.WriteLog("Local server URL: " + netPipeLocalURL, EventLogEntryType.Information);
            _ServiceHost.AddServiceEndpoint(typeof(IPQSServer), netNamedPipeBinding, netPipeLocalURL);


			//open listen server for the client
		    try
		    {
		        NetNamedPipeBinding netNamedPipeListenOnChangesBinding = new NetNamedPipeBinding();
		        netNamedPipeListenOnChangesBinding.Namespace = "FENROBEXServer";
		        netNamedPipeListenOnChangesBinding.Name = "FENROBEXListenOnChangesNamedPipeBinding";
		        netNamedPipeListenOnChangesBinding.MaxBufferSize = 16777216;
		        netNamedPipeListenOnChangesBinding.MaxReceivedMessageSize = 16777216;
		        netNamedPipeListenOnChangesBinding.MaxBufferPoolSize = 16777216;
		        netNamedPipeListenOnChangesBinding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
		        netNamedPipeListenOnChangesBinding.SendTimeout = TimeSpan.FromMinutes(10);
		        netNamedPipeListenOnChangesBinding.ReceiveTimeout = TimeSpan.FromMinutes(10);
		        netNamedPipeListenOnChangesBinding.ReaderQuotas.MaxStringContentLength = 16777216;
		        netNamedPipeListenOnChangesBinding.ReaderQuotas.MaxArrayLength = 16777216;
		        netNamedPipeListenOnChangesBinding.Security.Mode = NetNamedPipeSecurityMode.None;

		        String netPipeListenChangesURL = @"net.pipe://localhost/FENROBEX5LocalListenOnChange";
		        if (!string.IsNullOrEmpty(urlPostFix))
		            netPipeListenChangesURL += urlPostFix;

		        _ServiceHost.AddServiceEndpoint(typeof(IListenOnChanges), netNamedPipeListenOnChangesBinding, netPipeListenChangesURL);
                _mgr.WriteLog("Enable listening to changes: " + netPipeListenChangesURL, EventLogEntryType.Information);

		        // Starts the subscribe, ping and retry cycle run by StartResolveEnterprisesServer
		        // and the two timers.
		        StartResolveEnterprisesServer();
            }
		    catch (Exception ex)
		    {
                _mgr.WriteLog("Enable listening to changes: " + ex.Message, EventLogEntryType.Error);
            }
		}


        /// <summary>
        /// Runs a UDP discovery responder on a background task bound to listenPort (888 unless
        /// another port is given). The loop checks the manager's status between datagrams, so after
        /// Stop begins it ends only once another datagram arrives. Per-datagram errors are logged
        /// and the loop goes on; a failure of the socket itself, such as the port being taken,
        /// falls to the outer catch.
        /// </summary>
        private void OpenBroadcastListener(int listenPort = 888)
         {
             Task.Run(async () =>
             {
                 try
                 {
                     using (UdpClient listener = new UdpClient(listenPort))
                     {
                         IPEndPoint groupEP = new IPEndPoint(IPAddress.Any, listenPort);
                         while (_mgr.Status != RunningStatus.Stopping && _mgr.Status != RunningStatus.Stopped)
                         {
                             try
                             {
                                 UdpReceiveResult receivedComputer = await listener.ReceiveAsync();
                                 // Only payloads that NetworkUtils recognizes get a reply, which
                                 // is sent straight back to the sender's endpoint.
                                 if (NetworkUtils.IsPQSCADABroadcast(receivedComputer.Buffer))
                                 {
                                     Version serverVersion = FENROBEXGlobalConfigurations.Instance.ServerVersion;
                                     string cname = "FENROBEX server";
                                     try
                                     {
                                         // The organization name from configuration replaces the
                                         // default display name when it is present; lookup errors
                                         // keep the default.
                                         string temp = FENROBEXConfigurationManager.Instance.GetLastConfiguration<string>(StandardConfigurationEnum.Organization);
                                         if (!string.IsNullOrEmpty(temp))
                                             cname = temp;
                                     }
                                     catch
                                     {
                                     }
                                     // A negative port means automatic selection kept the first
                                     // default, so the reply names 443 or 80 according to the
                                     // HTTPS flag.
                                     int port = FENROBEXGlobalConfigurations.Instance.IsHttpsEnable ? FENROBEXGlobalConfigurations.Instance.ServiceHttpsPort : FENROBEXGlobalConfigurations.Instance.ServiceHttpPort;
                                     if (port < 0)
                                         port = FENROBEXGlobalConfigurations.Instance.IsHttpsEnable ? DEFAULT_HTTPS_PORT_1 : DEFAULT_PORT_1;

                                     Version updateNumber = FENROBEXGlobalConfigurations.Instance.UpdateNumber;
                                     byte[] response = NetworkUtils.CreateBroadcastResponse(cname, serverVersion, port,
                                     FENROBEXGlobalConfigurations.Instance.IsHttpsEnable, Environment.MachineName, Utils.ConvertUpdateVersionToString(updateNumber));
                                     await listener.SendAsync(response, response.Length, receivedComputer.RemoteEndPoint);
                                 }
                             }
                             catch(Exception ex)
                             {
                                 _mgr.WriteLog(ex.Message, EventLogEntryType.Error);
                             }
                         }
                     }

                 }
                catch (Exception ex)
                 {
                    // Logs the failure together with the shared counter. While the counter is
                    // below MAX_NUMBER_TO_LISTEN_ON_PORT, the task blocks its thread for 5
                    // seconds, schedules a new listener on the default port 888 and then
                    // increments the counter.
                    _mgr.WriteLog(ex.Message + ". This is the " + _attamptToListenOnPort.ToString()+ " attempt to listen on port " + listenPort.ToString(), EventLogEntryType.Error);
                    if (_attamptToListenOnPort < MAX_NUMBER_TO_LISTEN_ON_PORT)
                    {
                        System.Threading.Thread.Sleep(5000);
                        OpenBroadcastListener();
                        _attamptToListenOnPort++;
                    }

                }
             });

         }

        /// <summary>
        /// Handles change operations pushed over the enterprise pipe, reading only the first
        /// record; a request with no records gets an empty response. A message that is not a
        /// FENROBEXRequest gives a null req, whose RecordsCount throws and lands in the catch as an
        /// UpdateServiceError record, as does any failure inside a branch.
        /// </summary>
        public byte[] PushChanges(byte[] request)
        {
            FENROBEXResponse        response = new FENROBEXResponse();
           //check if operation was succeeded 
            try
            {
                FENROBEXRequest req = PQZBinaryReader.ReadMessage(request, _protocolMapping,false) as FENROBEXRequest;
                if (req.RecordsCount > 0)
                {

                    OperationRequestRecord operationRequestRecord = req.GetRecord(0) as OperationRequestRecord;
                    if (operationRequestRecord != null)
                    {
                        OperationType operationType = operationRequestRecord.OperationType;
                        switch (operationType)
                        {
                            // Reloads the license in this process and answers with an
                            // OperationResponseRecord of the same operation type.
                            case OperationType.SyncLicense:
                                _mgr.WriteLog("Start to update license in service",EventLogEntryType.Information);
                                FENROBEXLicenseManager.Instance.UpdateLicense();
                                OperationResponseRecord operationResponseRecord = new OperationResponseRecord(null, OperationType.SyncLicense, null);
                                response.AddRecord(operationResponseRecord);
                                _mgr.WriteLog("Finish to update license in service", EventLogEntryType.Information);
                                break;
                            // Needs STD_ADD_ON_NAME, and only the first listed name is used; an
                            // empty list throws into the outer catch. When this process is not a
                            // local machine server, it first forwards the whole request to every
                            // subscriber and ignores their combined status. It then uninstalls
                            // locally with true as the second argument, where NotifyBinary passes
                            // false.
                            case OperationType.RefreshUninstallerAddon:
                            {
                                ListValuesContainer<string> values;
                                bool b1 = operationRequestRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_ADD_ON_NAME, out values);
                                if (b1)
                                {
	                                if (!FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
	                                {
		                                NotifyLocalServices(req);
	                                }

                                    AddOnDetails details = new AddOnDetails(values.ToList()[0]);
                                    _mgr.WriteLog("Push changes start to uninstall addons", EventLogEntryType.Information);

                                    PQZStatus status = FENROBEXAddOnManager.Instance.UninstallAddon(details, true);
                                    _mgr.WriteLog("Finish Push changes start to uninstall addons with status " + status.ToString(), EventLogEntryType.Information);
                                    response.AddRecord(new OperationResponseRecord(null, OperationType.RefreshUninstallerAddon, status, null));
	                                
                                }
                                else
                                    response.AddRecord(new errorRecord(null, PQZStatus.UpdateServiceError));
                                break;
                            }
                            // Needs the add-on type byte, the destination folder and the source
                            // zip. zipFolder starts as null because && skips its
                            // TryGetConfigurationValue when the folder lookup fails, and the
                            // compiler requires the variable to be assigned. After forwarding and
                            // refreshing, a non-empty compliance path is loaded; that key is
                            // optional.
                            case OperationType.RefreshUninstaller:
                                byte operationByte;
                                string destFolder;
                                string zipFolder = null;
                                bool b = operationRequestRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_ADD_ON_TYPE, out operationByte);
                                bool b2 = operationRequestRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.AddOnDestFolder, out destFolder)
                                      && operationRequestRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.AddOnSourceZip, out zipFolder);
                                if (b && b2)
                                {
                                    AddOnTypeEnum addOnType = (AddOnTypeEnum)operationByte;
                                    if (!FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
	                                {

		                                NotifyLocalServices(req);
	                                }

                                    PQZStatus res = FENROBEXAddOnManager.Instance.RefreshAddons(addOnType, zipFolder, destFolder);

	                                string compliancePath = "";
                                    operationRequestRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_ADD_ON_COMPLIANCE_PATH, out compliancePath);

	                                if (!string.IsNullOrEmpty(compliancePath))
	                                {
		                                FENROBEXComplianceManager.Instance.LoadComplianceFromFile(compliancePath);
	                                }

	                                response.AddRecord(new OperationResponseRecord(null, OperationType.RefreshUninstallerAddon, res, null));


	                            }
                                else
                                    response.AddRecord(new errorRecord(null, PQZStatus.UpdateServiceError));

                                break;
                            // This is also the branch reached by the probe from
                            // HasInterprisesServerInstallledOnMachine.
                            default:
                                _mgr.WriteLog("Illegal refresh operation from client", EventLogEntryType.Warning);
                                errorRecord errorRecord = new errorRecord(null, PQZStatus.UpdateServiceError);
                                response.AddRecord(errorRecord);
                                break;
                        }
                    }
                    else
                    {
                        // Reached when the first record is not an OperationRequestRecord.
                        errorRecord errorRecord = new errorRecord(null, PQZStatus.UpdateServiceError);
                        response.AddRecord(errorRecord);
                    }
                }
            }
            catch (Exception e)
            {
                _mgr.WriteLog("Fail to update license in service " + e.Message,EventLogEntryType.Error);
                errorRecord errorRecord = new errorRecord(null, PQZStatus.UpdateServiceError);
                response.AddRecord(errorRecord);
            }
            return PQZBinaryWriter.WriteMessage(response);
	    }

	    /// <summary>
	    /// Stores the caller's duplex callback channel, taken from the current operation context,
	    /// so that NotifyLocalServices can reach that local server later; the request bytes are not
	    /// read.
	    /// </summary>
	    public byte[] SubscribeToChanges(byte[] request)
	    {
	        _mgr.WriteLog("Subscribed to change on remote server:",EventLogEntryType.Information);
            INotifyCallback currentCallback = OperationContext.Current.GetCallbackChannel<INotifyCallback>();
	        _notifyCallbacksList.Add(currentCallback);
            _mgr.WriteLog("Number of proxies:"+ _notifyCallbacksList.Count,EventLogEntryType.Information);
            return PQZBinaryWriter.WriteMessage(new FENROBEXResponse());
        }

        /// <summary>
        /// List.Remove drops the first entry equal to the caller's channel and does nothing when
        /// the channel is absent.
        /// </summary>
        public byte[] UnsSubscribeToChanges(byte[] request)
	    {
            INotifyCallback currentCallback = OperationContext.Current.GetCallbackChannel<INotifyCallback>();
            _notifyCallbacksList.Remove(currentCallback);
            FENROBEXResponse response = new FENROBEXResponse();
            _mgr.WriteLog("Unsubscribed to change on remote server:",EventLogEntryType.Information);            
            return PQZBinaryWriter.WriteMessage(response);
	    }

        /// <summary>
        /// The round trip is the whole purpose: the ping timer calls this and treats an exception
        /// as a dead subscription.
        /// </summary>
        public void Ping()
	    {
	            //do nothing it is a ping
	    }

	    /// <summary>
	    /// Local side of a change: opens a short-lived pipe client to the enterprise host, pushes
	    /// the request and reads the first record of the reply. An OperationResponseRecord or an
	    /// ErrorRecord supplies the returned status, and any other record gives UpdateServiceError.
	    /// On an exception, res keeps the value the caller passed in, and in every case the client
	    /// is aborted or closed in finally.
	    /// </summary>
	    private PQZStatus SendNotifyToEnterprisesService(FENROBEXRequest req,PQZStatus res)
	    {
	        ListenOnChangesClient proxy = null;
	        try
	        {
                proxy = CreateEnterprisesProxy();
	            byte[] request = PQZBinaryWriter.WriteMessage(req);

                _mgr.WriteLog("Push changes to remote server  :", EventLogEntryType.Information);

                byte[] responseBinary = proxy.PushChanges(request);
                //check if operation was succeeded 
                FENROBEXRecordBase response = (PQZBinaryReader.ReadMessage(responseBinary, null, false) as FENROBEXResponse).GetRecord(0);
                if (response is OperationResponseRecord)
                {
                    OperationResponseRecord resOperation = response as OperationResponseRecord;

                    PQZStatus statusHost = resOperation.Status;
                    res = resOperation.Status;

                    if (statusHost != PQZStatus.OK)
                    {
                        _mgr.WriteLog("Failed to uninstall addon    on enteprise server , status :" + statusHost.ToString(), EventLogEntryType.Error);

                    }
                }
                else if (response is errorRecord)
                {
                    errorRecord resError = response as errorRecord;

                    _mgr.WriteLog("Failed to uninstall addon on enteprise server , status :" + resError.Status.ToString(), EventLogEntryType.Error);
                    res = resError.Status;
                }
                else
                {
                    res = PQZStatus.UpdateServiceError;
                }
            }
	        catch (Exception ex)
	        {

                _mgr.WriteLog(ex.Message, EventLogEntryType.Error);
            }
	        finally
	        {
	            if (proxy != null)
	            {
	                if (proxy.State == CommunicationState.Faulted)
	                {
	                    proxy.Abort();
	                }
	                else if (proxy.State != CommunicationState.Closed)
	                {
	                    proxy.Close();
	                }
	            }
	        }
	        return res;
	    }

	    /// <summary>
	    /// Stops its own timer so that ticks never overlap a slow ping, and restarts it only after
	    /// a successful ping. On failure the proxy is aborted if faulted (Close would throw) or
	    /// closed otherwise, then cleared, and StartResolveEnterprisesServer takes over; from then
	    /// on only the resubscribe timer runs.
	    /// </summary>
	    private void _pingDuplexConnectionToRemoteServerTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
	    {
	        _pingDuplexConnectionToRemoteServerTimer.Stop();
	        try
	        {
	            if (_duplexProxy != null)
	            {
	                try
	                {
	                    _duplexProxy.Ping();
	                    _pingDuplexConnectionToRemoteServerTimer.Start();
	                }
	                catch (Exception ex)
	                {
                    _mgr.WriteLog("Ping connection to remote server " + ex.Message,EventLogEntryType.Error);
	                    if (_duplexProxy.State == CommunicationState.Faulted)
	                    {
	                        _duplexProxy.Abort();
	                    }
	                    else if (_duplexProxy.State != CommunicationState.Closed)
	                    {
	                        _duplexProxy.Close();
	                    }

	                    _duplexProxy = null;

	                    StartResolveEnterprisesServer();
                    }
	            }
            }
	        catch (Exception ex)
	        {
	            _mgr.WriteLog("Ping connection to remote server " + ex.Message,EventLogEntryType.Error);
	        }
        }

	    /// <summary>
	    /// Fires every 15 seconds while no subscription is live; StartResolveEnterprisesServer
	    /// stops this timer before each attempt.
	    /// </summary>
	    private void RefreshDuplexConnectionToRemoteServerTime_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
	    {
	        StartResolveEnterprisesServer();
	    }



	        /// <summary>
	        /// Handed to the manager as its path to the enterprise server. The UpdateServiceError
	        /// default is what comes back when the push throws before any reply is read.
	        /// </summary>
	        public PQZStatus NotifyToEnterpises(FENROBEXRequest req)
	    {
	        PQZStatus        res = PQZStatus.UpdateServiceError;
            _mgr.WriteLog("Notify to enterprises service",EventLogEntryType.Information);
            return SendNotifyToEnterprisesService(req, res);

	    }

	    /// <summary>
	    /// Enterprise side: serializes the request once and calls NotifyBinary on each subscribed
	    /// local server, walking a copy so that a failing channel can be removed from the live list
	    /// inside the loop. res starts as OK and takes the status of each failing reply, or
	    /// UpdateServiceError on each exception, so the last failure wins. Example with three
	    /// subscribers: the second answers with an ErrorRecord and the third throws, so the third
	    /// is removed and UpdateServiceError is returned.
	    /// </summary>
	    private PQZStatus NotifyLocalServices(FENROBEXRequest req)
	    {
			//all is ok
		    PQZStatus res = PQZStatus.OK;
	        byte[] request = PQZBinaryWriter.WriteMessage(req);

            List<INotifyCallback> callbacks = new List<INotifyCallback>(_notifyCallbacksList);
            _mgr.WriteLog("Number of notify " + callbacks.Count, EventLogEntryType.Warning);
	        foreach (var callback in callbacks)
	        {
	            try
	            {
                    _mgr.WriteLog("start notify local server ",EventLogEntryType.Warning);
                    FENROBEXResponse response = (PQZBinaryReader.ReadMessage(callback.NotifyBinary(request),_protocolMapping) as FENROBEXResponse);

	                OperationResponseRecord respOper = response.GetRecord(0) as OperationResponseRecord;
	                if (respOper != null && respOper.Status == PQZStatus.OK)
			        {
                        _mgr.WriteLog("Finished notify local server  ", EventLogEntryType.Information);
                    }
			        else if(respOper != null)
			        {
                        _mgr.WriteLog("On notify server: failed with status  " + respOper.Status.ToString(), EventLogEntryType.Error);
                        res = respOper.Status;
                    }
					else if (response.GetRecord(0) is FENROBEX.Data.RecordsContainer.Records.ErrorRecord)
					{
						var errorRecord = response.GetRecord(0) as FENROBEX.Data.RecordsContainer.Records.ErrorRecord;
						_mgr.WriteLog("On notify server: failed with status  " + errorRecord.Status.ToString(), EventLogEntryType.Error);
						res = errorRecord.Status;
					}
                }
                catch (Exception e)
	            {
                    
                    _mgr.WriteLog("Callback removed:  exception " + e.Message, EventLogEntryType.Error);
	                    _notifyCallbacksList.Remove(callback);
                    _mgr.WriteLog("On notify server: " + e.Message, EventLogEntryType.Error);
                    res = PQZStatus.UpdateServiceError;
	            }
	        }

	        return res;
	    }


	 /// <summary>
	 /// Pipe client to the enterprise host with the same limits, timeouts and disabled security as
	 /// the endpoint from EnableNetPipe. The InstanceContext wraps this object so that it serves as
	 /// the duplex callback, and callers own the client and must close or abort it.
	 /// </summary>
	 private ListenOnChangesClient CreateEnterprisesProxy()
	{
		NetNamedPipeBinding netNamedPipeListenOnChangesBinding = new NetNamedPipeBinding();
		netNamedPipeListenOnChangesBinding.Namespace = "FENROBEXServer";
		netNamedPipeListenOnChangesBinding.Name = "FENROBEXServerNamedPipeBinding";
		netNamedPipeListenOnChangesBinding.MaxBufferSize = 16777216;
		netNamedPipeListenOnChangesBinding.MaxReceivedMessageSize = 16777216;
		netNamedPipeListenOnChangesBinding.MaxBufferPoolSize = 16777216;
		netNamedPipeListenOnChangesBinding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
		netNamedPipeListenOnChangesBinding.SendTimeout = TimeSpan.FromMinutes(10);
		netNamedPipeListenOnChangesBinding.ReceiveTimeout = TimeSpan.FromMinutes(10);
		netNamedPipeListenOnChangesBinding.ReaderQuotas.MaxStringContentLength = 16777216;
		netNamedPipeListenOnChangesBinding.ReaderQuotas.MaxArrayLength = 16777216;
		netNamedPipeListenOnChangesBinding.Security.Mode = NetNamedPipeSecurityMode.None;
		EndpointAddress endpoint = new EndpointAddress(SERVICE_NET_PIPE_URL);
		return new ListenOnChangesClient(new InstanceContext(this), netNamedPipeListenOnChangesBinding, endpoint);
	}

	/// <summary>
	/// Callback that a local server receives when the enterprise host runs NotifyLocalServices. It
	/// decodes and dispatches like PushChanges, with these differences: uninstall passes false,
	/// every response record echoes the request's operation type, and add-on uninstalls are not
	/// forwarded. Errors of any kind become one UpdateServiceError record.
	/// </summary>
	public byte[] NotifyBinary(byte[] response)
	{
		_mgr.WriteLog("Update from enterprises server arrived:", EventLogEntryType.Information);

		FENROBEXResponse res = new FENROBEXResponse();
		//check if operation was succeeded 
        try
        {
            FENROBEXRequest req = PQZBinaryReader.ReadMessage(response, _protocolMapping,false) as FENROBEXRequest;
            if (req.RecordsCount > 0)
		    {
                OperationRequestRecord operationRequestRecord = req.GetRecord(0) as OperationRequestRecord;
                if (operationRequestRecord != null)
		        {
		            OperationType operationType = operationRequestRecord.OperationType;
		            switch (operationType)
		            {

		                case OperationType.SyncLicense:
		                    _mgr.WriteLog("Start to update license in service", EventLogEntryType.Information);
		                    FENROBEXLicenseManager.Instance.UpdateLicense();
		                    OperationResponseRecord operationResponseRecord =
		                        new OperationResponseRecord(null, operationRequestRecord.OperationType, null);
		                    res.AddRecord(operationResponseRecord);
		                    _mgr.WriteLog("Finish to update license in service", EventLogEntryType.Information);
		                    break;
		                case OperationType.RefreshUninstallerAddon:
		                {
		                    ListValuesContainer<string> values;
		                    bool b1 = operationRequestRecord.OperationConfiguration.TryGetConfigurationValue(
		                        StandardConfigurationEnum.STD_ADD_ON_NAME, out values);
		                    if (b1)
		                    {
		                        AddOnDetails details = new AddOnDetails(values.ToList()[0]);
		                        _mgr.WriteLog("Notify Binary start to uninstall addons", EventLogEntryType.Information);
		                        PQZStatus status = FENROBEXAddOnManager.Instance.UninstallAddon(details, false);
		                        _mgr.WriteLog("Finish Notify Binary start to uninstall addons with status " + status.ToString(),
		                            EventLogEntryType.Information);
		                        res.AddRecord(
		                            new OperationResponseRecord(null, operationRequestRecord.OperationType, status, null));
		                    }
		                    else
		                        res.AddRecord(new errorRecord(null, PQZStatus.UpdateServiceError));
		                    break;
		                }
		                case OperationType.RefreshUninstaller:
		                    byte operationByte;
		                    string destFolder;
		                    string zipFolder = null;
		                    bool b = operationRequestRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_ADD_ON_TYPE, out operationByte);
                            bool b2 = operationRequestRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.AddOnDestFolder, out destFolder)
                                  && operationRequestRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.AddOnSourceZip, out zipFolder);
		                    if (b && b2)
		                    {
		                        AddOnTypeEnum addOnType = (AddOnTypeEnum) operationByte;
			                    // The refresh is forwarded to subscribers only when this process
			                    // is not a local machine server.
			                    if (!FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
			                    {
				                    NotifyLocalServices(req);
			                    }

                                // The compliance path is read before the refresh but loaded only
                                // after RefreshAddons returns.
                                string compliancePath = "";
                                operationRequestRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_ADD_ON_COMPLIANCE_PATH, out compliancePath);

                                PQZStatus status = FENROBEXAddOnManager.Instance.RefreshAddons(addOnType, zipFolder, destFolder);
                                if (!string.IsNullOrEmpty(compliancePath))
                                {
                                    FENROBEXComplianceManager.Instance.LoadComplianceFromFile(compliancePath);
                                }

                                res.AddRecord(new OperationResponseRecord(null, operationRequestRecord.OperationType, status, null));
		                    }
		                    else
		                        res.AddRecord(new errorRecord(null, PQZStatus.UpdateServiceError));

		                    break;
		                default:
		                    _mgr.WriteLog("Illegal refresh operation from client", EventLogEntryType.Warning);
		                    errorRecord errorRecord = new errorRecord(null, PQZStatus.UpdateServiceError);
		                    res.AddRecord(errorRecord);
		                    break;
		            }
		        }
		        else
                {
                    errorRecord errorRecord = new errorRecord(null, PQZStatus.UpdateServiceError);
                    res.AddRecord(errorRecord);
                }
            }
	    }
	    catch (Exception e)
	    {
	        _mgr.WriteLog("Fail to update license in service " + e.Message, EventLogEntryType.Error);
	        errorRecord errorRecord = new errorRecord(null, PQZStatus.UpdateServiceError);
	        res.AddRecord(errorRecord);
	    }
		return PQZBinaryWriter.WriteMessage(res);
	}


	    /// <summary>
	    /// Stops the resubscribe timer, then opens a duplex pipe client to the enterprise host and
	    /// subscribes. On success the client is kept as _duplexProxy and the ping timer starts. On
	    /// any failure the client is aborted or closed, _duplexProxy is cleared and the resubscribe
	    /// timer restarts to try again in 15 seconds. The outer catch swallows errors raised during
	    /// that cleanup, so the method never throws to its timer caller.
	    /// </summary>
	    private void StartResolveEnterprisesServer()
	    {
	        try
	        {
	            _refreshDuplexConnectionToRemoteServerTimer.Stop();
	            ListenOnChangesClient proxy = null;
	            try
	            {
                    NetNamedPipeBinding netNamedPipeListenOnChangesBinding = new NetNamedPipeBinding();
	                netNamedPipeListenOnChangesBinding.Namespace = "FENROBEXServer";
	                netNamedPipeListenOnChangesBinding.Name = "FENROBEXListenOnChangesNamedPipeBinding";
	                netNamedPipeListenOnChangesBinding.MaxBufferSize = 16777216;
	                netNamedPipeListenOnChangesBinding.MaxReceivedMessageSize = 16777216;
	                netNamedPipeListenOnChangesBinding.MaxBufferPoolSize = 16777216;
	                netNamedPipeListenOnChangesBinding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
	                netNamedPipeListenOnChangesBinding.SendTimeout = TimeSpan.FromMinutes(10);
	                // The receive timeout is 60 minutes here, against ten minutes elsewhere. This
	                // client stays open for the life of the subscription, with pings every 15
	                // seconds.
	                netNamedPipeListenOnChangesBinding.ReceiveTimeout = TimeSpan.FromMinutes(60);
	                netNamedPipeListenOnChangesBinding.ReaderQuotas.MaxStringContentLength = 16777216;
	                netNamedPipeListenOnChangesBinding.ReaderQuotas.MaxArrayLength = 16777216;
	                netNamedPipeListenOnChangesBinding.Security.Mode = NetNamedPipeSecurityMode.None;
	                EndpointAddress endpoint = new EndpointAddress(SERVICE_NET_PIPE_URL);
	                proxy = new ListenOnChangesClient(new InstanceContext(this), netNamedPipeListenOnChangesBinding, endpoint);
	                // SubscribeToChanges does not read this one-byte payload.
	                byte[] request = new byte[1];
	                proxy.SubscribeToChanges(request);
	                _duplexProxy = proxy;
	                _pingDuplexConnectionToRemoteServerTimer.Start();
                }
	            catch (CommunicationObjectFaultedException)
	            {
                    _duplexProxy = null;
                    _refreshDuplexConnectionToRemoteServerTimer.Start();
	                if (proxy.State == CommunicationState.Faulted)
                        proxy.Abort();
                    else if (proxy.State != CommunicationState.Closed)
                        proxy.Close();
                }
	            catch (Exception)
	            {
                    _duplexProxy = null;
	                if (proxy.State == CommunicationState.Faulted)
	                    proxy.Abort();
	                else if (proxy.State != CommunicationState.Closed)
	                    proxy.Close();
	                _refreshDuplexConnectionToRemoteServerTimer.Start();

	            }
	        }
	        catch (Exception)
	        {
	        }
	    }

        #endregion

    }

}
