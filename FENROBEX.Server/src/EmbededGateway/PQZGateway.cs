/*
 * Bridges the host and measurement devices that speak PQZ messages over HTTP(S), as XML text or
 * binary. The host calls Initialize to hand over its request delegates and an optional protocol
 * mapping folder, then Open to mark the gateway Running. OpenConnection asks the host for a
 * device's configuration, probes the device's identify endpoint, opens a session on it and
 * registers the resulting GatewayConnection under the device-issued session ID. Later device
 * requests find that connection under a read lock and delegate to it, while gateway state sits
 * behind a second lock. Host requests passed to Request are answered here for a few operation
 * types, real-time waveform requests are translated through a cached electrical map, and static
 * helpers open a short session against a device IP to read or write configuration.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using FENROBEX.AddOn.HostView;
using FENROBEX.AddOn.HostView.Gateway;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Server.Managers.Components;
using TelroLor;
using Polly;

namespace FENROBEX.Server.EmbededGateway
{
	public partial class PQZGateway : IGateway, IDisposable, IAddOnBase
	{
		/// <summary>
		/// Format patterns whose {0} takes the device address as GetDeviceConfigurations builds it,
		/// either the bare IP or IP:port.
		/// </summary>
		internal const string KEEP_ALIVE_URL_PATTERN_HTTP = "http://{0}/rpqz/kalive";
		internal const string IDENTIFY_URL_PATTERN_HTTP = "http://{0}/rpqz/identify";

		internal const string KEEP_ALIVE_URL_PATTERN_HTTPS = "https://{0}/rpqz/kalive";
		internal const string IDENTIFY_URL_PATTERN_HTTPS = "https://{0}/rpqz/identify";


		/// <summary>
		/// XML endpoint patterns; GetXMLResponse and SendRequestToDevice post serialized PQZ XML to
		/// them and read the reply body as a string.
		/// </summary>
		const string XML_URL_PATTERN_HTTP = "http://{0}/rpqz/xml";
		const string XML_URL_PATTERN_HTTPS = "https://{0}/rpqz/xml";
		private const string CONFIGURATION_FOLDER_NAME = "Configurations";

		/// <summary>
		/// Mapping handed to the PQZ readers and writers for device traffic; it starts empty and is
		/// replaced when Initialize loads mapping files.
		/// </summary>
		ProtocolMapping _protocolMapping;
		//Id, Connection
		private Dictionary<Guid, GatewayConnection> _connectionMap;
		/// <summary>
		/// Maps a host component ID to its current device session ID; CloseConnection sets the
		/// entry to Guid.Empty rather than removing it.
		/// </summary>
		private Dictionary<Guid, Guid> _componentIDToSessionID;
		/// <summary>
		/// Guards _connectionMap and _componentIDToSessionID: OpenConnection, CloseConnection and
		/// Close take it for writing, GetConnectionSafe for reading.
		/// </summary>
		private ReaderWriterLockSlim _GateLock;
		/// <summary>
		/// Guards only _State, so state checks never wait behind a connection being opened under
		/// _GateLock.
		/// </summary>
		private ReaderWriterLockSlim _GateStateLock;
		/// <summary>
		/// Non-null only between Open and Close; OpenConnection reads a null value as "not opened".
		/// </summary>
		private GatewaySettings _GatewaySettings;
		private GatewayState _State;
		/// <summary>
		/// Host callbacks stored by Initialize: the XML one serves device configuration lookups,
		/// the binary one serves electrical map lookups in GetMap.
		/// </summary>
		private Func<string, string> _HostXmlRequestDelegete;
		private Func<byte[], byte[]> _HostBinaryRequestDelegate;
		private G5HttpServer _deviceListener;

		/// <summary>
		/// Shared by all instances and the static helpers: _client (50 s timeout) carries XML
		/// posts, _lowTimeoutClient (5 s) carries identify probes so a dead device fails a liveness
		/// check quickly.
		/// </summary>
		private static HttpClient _client, _lowTimeoutClient;

		/// <summary>
		/// Electrical mapping per host object ID, filled by GetMap and dropped by
		/// CleanUPWaveformRealTime; being concurrent, it is touched without taking _GateLock.
		/// </summary>
		private ConcurrentDictionary<Guid, SystemElectricalMappingByTime> _mappingCache;

		/// <summary>
		/// Lets other classes in the assembly reuse the shared 50 second client.
		/// </summary>
		internal static HttpClient HttpClient
		{
			get { return PQZGateway._client; }
		}

		/// <summary>
		/// Runs once per process; the ServicePointManager settings it touches are process-wide, so
		/// they affect every HTTP connection in the process, not only this gateway's.
		/// </summary>
		static PQZGateway()
		{
			PQZGateway._client = new HttpClient { Timeout = TimeSpan.FromSeconds(50) };
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
			try { ServicePointManager.ReusePort = true; } catch (NotImplementedException) { } // Mono has no ReusePort
			PQZGateway._client.DefaultRequestHeaders.Accept.Clear();
			PQZGateway._client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/plain"));


			// Replaces the client created above, so the Accept header set on the earlier instance
			// does not carry over; each instance constructor applies it again to this one.
			PQZGateway._client = new HttpClient { Timeout = TimeSpan.FromSeconds(50) };
			PQZGateway._lowTimeoutClient = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		}

		public PQZGateway()
		{
			_connectionMap = new Dictionary<Guid, GatewayConnection>();
			_componentIDToSessionID = new Dictionary<Guid, Guid>();

			_GateLock = new ReaderWriterLockSlim();

			_GateStateLock = new ReaderWriterLockSlim();

			Dictionary<string, ParamCodeMap> param2CodeMap = new Dictionary<string, ParamCodeMap>();
			Dictionary<uint, ParamCodeMap> code2ParamMap = new Dictionary<uint, ParamCodeMap>();
			List<Data.Common.Mapping.BitRangeList> bitRangeList = new List<Data.Common.Mapping.BitRangeList>();
			List<Data.Common.Mapping.SectionNameList> sectionNameList = new List<Data.Common.Mapping.SectionNameList>();

			ParamCodeMap paramCodeMap = new ParamCodeMap();

			Dictionary<Group, HashSet<Tuple<IntervalSynchronized, CalculationBase, QuantityEnum>>> groupMatrix = new Dictionary<Group, HashSet<Tuple<IntervalSynchronized, CalculationBase, QuantityEnum>>>();
			_protocolMapping = new ProtocolMapping(new Version(0, 0, 0, 0),
				 param2CodeMap, code2ParamMap, bitRangeList, sectionNameList, groupMatrix);

			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
			try { ServicePointManager.ReusePort = true; } catch (NotImplementedException) { } // Mono has no ReusePort
			// Acts on the static client that the static constructor assigned last, so every new
			// gateway instance clears and re-adds the text/plain Accept header.
			PQZGateway._client.DefaultRequestHeaders.Accept.Clear();
			PQZGateway._client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/plain"));

			// Starts empty; maps are fetched lazily per object the first time a real-time waveform
			// is requested.
			_mappingCache = new ConcurrentDictionary<Guid, SystemElectricalMappingByTime>();
		}

		#region IGateway Members

		public Version GetVersion()
		{
			// Fixed add-on version reported to the host.
			return new Version(1, 0, 0, 3);
		}

		public string Status
		{
			// Reads the state under _GateStateLock and returns its enum name.
			get { return State.ToString(); }
		}

		/// <summary>
		/// Parses a host XML message without a protocol mapping, lets HandleRequestResponse build
		/// the reply and serializes that reply back as XML.
		/// </summary>
		public string Request(string request)
		{
			FENROBEXRequest pqzRequest = PQZxmlReader.ReadMessage(request, null, false) as FENROBEXRequest;

			FENROBEXResponse pqzResponse = HandleRequestResponse(pqzRequest);
			return PQZxmlWriter.WriteMessage(pqzResponse, false, null, false);
		}

		/// <summary>
		/// Binary counterpart of the XML Request: same dispatch, with PQZ binary read and written
		/// instead of XML.
		/// </summary>
		public byte[] Request(byte[] request)
		{

			FENROBEXRequest pqzRequest = PQZBinaryReader.ReadMessage(request, null, false) as FENROBEXRequest;

			FENROBEXResponse pqzResponse = HandleRequestResponse(pqzRequest);
			return PQZBinaryWriter.WriteMessage(pqzResponse, null);
		}

		/// <summary>
		/// Clears both maps, disposes both locks and disposes the static _client shared by every
		/// instance and the static helpers; any exception is swallowed, so a partly disposed
		/// gateway gives no error.
		/// </summary>
		public void Dispose()
		{
			try
			{
				_connectionMap.Clear();
				_componentIDToSessionID.Clear();
				_GatewaySettings = null;
				_GateLock.Dispose();
				_GateStateLock.Dispose();
				PQZGateway._client.Dispose();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Creates fresh settings, which OpenConnection needs, and marks the gateway Running; a
		/// failure is reported as an Error status carrying the exception message rather than
		/// thrown.
		/// </summary>
		public IOperationStatus Open()
		{
			OperationStatus returnStatus = null;
			try
			{
				_GatewaySettings = new GatewaySettings();
				SetThreadSafeGatewatState(GatewayState.Running);
				returnStatus = new OperationStatus(StatusCode.Success, "Gateway was succesfully started");
			}
			catch (Exception ex)
			{
				returnStatus = new OperationStatus(StatusCode.Error, ex.Message);
			}

			return returnStatus;
		}

		/// <summary>
		/// Sets the state to Closed first so RequestDevice calls start refusing work before the
		/// maps are cleared under the write lock.
		/// </summary>
		public IOperationStatus Close()
		{
			IOperationStatus returnStatus = null;
			try
			{
				SetThreadSafeGatewatState(GatewayState.Closed);
				try
				{
					_GateLock.EnterWriteLock();
					_connectionMap.Clear();
					_componentIDToSessionID.Clear();
					// Stopping the listener inside the lock means a failure here lands in the
					// outer catch as an Error status, although both maps were already cleared.
					_deviceListener.Stop();
					_GatewaySettings = null;

					returnStatus = new OperationStatus(StatusCode.Success, "The gateway was closed succesfully");
				}
				finally
				{
					_GateLock.ExitWriteLock();
				}

			}
			catch (Exception ex)
			{
				returnStatus = new OperationStatus(StatusCode.Error, ex.Message);
			}

			return returnStatus;
		}

		/// <summary>
		/// Suspended makes OpenConnection and every RequestDevice overload refuse work, but
		/// registered connections stay in the map.
		/// </summary>
		public IOperationStatus Suspend()
		{
			IOperationStatus returnStatus = null;
			try
			{
				SetThreadSafeGatewatState(GatewayState.Suspended);
				_deviceListener.Stop();
				returnStatus = new OperationStatus(StatusCode.Success, "The gateway is suspended succesfully");
			}
			catch (Exception ex)
			{
				returnStatus = new OperationStatus(StatusCode.Error, ex.Message);
			}

			return returnStatus;
		}

		/// <summary>
		/// Only flips the state back to Running; connections kept through Suspend become usable
		/// again through the RequestDevice overloads.
		/// </summary>
		public IOperationStatus Resume()
		{
			IOperationStatus returnStatus = null;
			try
			{
				SetThreadSafeGatewatState(GatewayState.Running);
				returnStatus = new OperationStatus(StatusCode.Success, "The gateway is resumed succesfully");
			}
			catch (Exception ex)
			{
				returnStatus = new OperationStatus(StatusCode.Error, ex.Message);
			}

			return returnStatus;
		}

		/// <summary>
		/// Opens a device session for a host component and returns its device-issued session ID
		/// through connectionID, which stays Guid.Empty on every failure path.
		/// </summary>
		public IOperationStatus OpenConnection(
			Guid componentID,
			Action<Guid, Guid, string, IOperationStatus, Exception> xmlCallback,
			Action<Guid, Guid, byte[], IOperationStatus, Exception> binaryCallback,
			Action<Guid, string, IOperationStatus, Exception> xmlBurstCallback,
			Action<Guid, byte[], IOperationStatus, Exception> binaryBurstCallback,
			out Guid connectionID)
		{

			connectionID = Guid.Empty;
			// Open must have run; otherwise settings are null and no host or device call is made.
			if (_GatewaySettings == null)
				return new OperationStatus(StatusCode.Error, "Gateway is not opened");

			// Only Suspended is refused here; any other state, including the one set by Close,
			// passes this check.
			if (State == GatewayState.Suspended)
				return new OperationStatus(StatusCode.Error, "Gateway is suspended");


			//Get device configuration from host
			FENROBEXResponse pqzDeviceConfigResponse = GetDeviceConfigurationFromHost(componentID);

			// Null means the host returned an empty reply to the configuration request.
			if (pqzDeviceConfigResponse == null)
				return new OperationStatus(StatusCode.Error, "Device configuration is null or empty");

			// Fill deivce configuration
			string deviceUrl;
			bool deviceIsEnableHttps, validateCertificate;
			// Gives the device address, plus port when the host supplied one, and whether to use
			// HTTPS.
			GetDeviceConfigurations(
				pqzDeviceConfigResponse, out deviceUrl,
				out deviceIsEnableHttps, out validateCertificate);


			if (string.IsNullOrEmpty(deviceUrl))
				return new OperationStatus(StatusCode.InvalidParameter, "URL is null or empty");

			// The device is contacted only after its identify endpoint returns a non-empty body
			// within the 5 second client timeout.
			OperationStatus operationStatus = null;

			//Check if device is alive
			if (IsDeviceAlive(deviceUrl, deviceIsEnableHttps))
			{
				try
				{
					// The write lock is held across the whole session handshake, including the
					// network round trip, so every GetConnectionSafe lookup waits until it
					// finishes.
					_GateLock.EnterWriteLock();

					// The connection has no ConnectionID or CompGuid yet; both are set only after
					// the device grants a session.
					GatewayConnection deviceConnection = CreateConnection(
						xmlCallback, binaryCallback,
						binaryBurstCallback,
						pqzDeviceConfigResponse,
						deviceUrl,
						deviceIsEnableHttps, validateCertificate);

					// Open session
					string openSessionResultResponse = null;

					string userName, password;
					bool isDataEncypted;
					GatewayConnectionTypeEnum gatewayConnectionType;
					// Http is assumed when the host sends no connection type; empty credentials
					// are sent when none are configured.
					GetConnectionTypeUserNamseAndPassword(
						pqzDeviceConfigResponse, out gatewayConnectionType,
						out userName, out password, out isDataEncypted);

					var openSessionReq = BuildOpenSessionRequest(
						userName, password,
						isDataEncypted);

					// Goes through the RequestDevice overload that takes the connection directly,
					// since it is not yet in _connectionMap.
					operationStatus = SendOpenSessionRequest(openSessionReq.ID,
						openSessionReq,
						deviceConnection, gatewayConnectionType, out openSessionResultResponse);

					// Returning inside the try still runs the finally, so the write lock is
					// released and nothing is registered.
					if (operationStatus.StatusCode != StatusCode.Success)
						return operationStatus;


					// Guid.Parse throws on a null or malformed session ID; with no catch here, the
					// exception reaches the caller after the finally releases the lock.
					Guid openSessionResultResponseID = Guid.Parse(openSessionResultResponse);
					deviceConnection.ConnectionID = openSessionResultResponseID;

					connectionID = openSessionResultResponseID;

					// Keyed by the device-issued session ID, which is also what callers pass back
					// as ConnectionID.
					_connectionMap[openSessionResultResponseID] = deviceConnection;

					// A component that opens again gets its mapping replaced with the new session
					// ID; the earlier connection stays in _connectionMap.
					_componentIDToSessionID[componentID] = openSessionResultResponseID;
					deviceConnection.CompGuid = componentID;

					// Only connections configured for down-link mode start listening for
					// device-initiated traffic.
					if (deviceConnection.DownLinkRealTimeMode)
						deviceConnection.StartToListen();

					operationStatus = OperationStatus.SuccessfullStatus;
				}
				finally
				{
					_GateLock.ExitWriteLock();
				}
			}
			else
			{
				operationStatus = new OperationStatus(StatusCode.Error, "Device is not responding");
			}

			return operationStatus;
		}

		/// <summary>
		/// Builds an unregistered connection from the device address, HTTPS flags, down-link mode
		/// and host callbacks; OpenConnection fills in the identifiers once a session exists.
		/// </summary>
		private GatewayConnection CreateConnection(
				Action<Guid, Guid, string, IOperationStatus, Exception> xmlCallback, 
				Action<Guid, Guid, byte[], IOperationStatus, Exception> binaryCallback,
				Action<Guid, byte[], IOperationStatus, Exception> binaryBurstCallback, 
				FENROBEXResponse pqzDeviceConfigResponse,  string url, bool isEnableHttps, bool validateCertificate)
		{
			return new GatewayConnection
			{
				URL = url,
				IsEnableHttps = isEnableHttps,
				ValidateCertificate = validateCertificate,
				DownLinkRealTimeMode = GetDownLoadLinkMode(pqzDeviceConfigResponse),
				BinaryCallback = binaryCallback,
				XmlCallback = xmlCallback,
				BinaryBurstCallback = binaryBurstCallback
			};
		}

		/// <summary>
		/// Returns the GATEWAY_DOWN_LINK_MODE custom value from the first
		/// InstantConfigurationRecord that contains it, or false when none does; the cast assumes
		/// the value is stored as a bool.
		/// </summary>
		private bool GetDownLoadLinkMode(FENROBEXResponse pqzDeviceConfigResponse)
		{
			foreach (var record in pqzDeviceConfigResponse.GetRecords())
			{
				InstantConfigurationRecord instantConfigRecord = record as InstantConfigurationRecord;
				if (instantConfigRecord != null)
				{
					ConfigurationParameterAndValue isDeviceListenerModeParamAndVal = null;
					if (instantConfigRecord.Configuration.TryGetValue(new CustomConfiguration("GATEWAY_DOWN_LINK_MODE", FENROBEXType.BOOL), out isDeviceListenerModeParamAndVal))
					{
						return ((FENROBEXValue<bool>)isDeviceListenerModeParamAndVal.ConfigurationValue).Value;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Reads only the first InstantConfigurationRecord and returns after it;
		/// validateCertificate is always false on return because nothing here sets it.
		/// </summary>
		private void GetDeviceConfigurations(FENROBEXResponse pqzDeviceConfigResponse, out string url, out bool isHttps, out bool validateCertificate)
		{
			url = string.Empty;
			isHttps = false;
			validateCertificate = false;

			foreach (var record in pqzDeviceConfigResponse.GetRecords())
			{
				InstantConfigurationRecord instantConfigRecord = record as InstantConfigurationRecord;
				if (instantConfigRecord != null)
				{
					string deviceIP;
					instantConfigRecord.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_DEVICE_IP, out deviceIP);

					string remoteURL;
					instantConfigRecord.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.GATEWAY_TCP_PORT, out remoteURL);

					string protocol;
					// HTTPS is chosen only when the protocol string equals the Https enum name
					// exactly; any other or missing value keeps plain HTTP.
					if (instantConfigRecord.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.FTP_SERVER_PROTOCOL, out protocol))
						isHttps = protocol == FetchTypeEnum.Https.ToString();

					// The port is appended as host:port, so device IP d with port 8080 gives the
					// address "d:8080"; with no port the bare IP is used.
					if (!string.IsNullOrEmpty(remoteURL))
						deviceIP += ":" + remoteURL;

					// May be null when the record carries no device IP; OpenConnection rejects
					// that through its IsNullOrEmpty check.
					url = deviceIP;

					return;
				}
			}
		}

		/// <summary>
		/// Reads from the host's device configuration the gateway connection type (Http when missing), the
		/// device user name and password, and whether the gateway data is encrypted.
		/// </summary>
		private void GetConnectionTypeUserNamseAndPassword(FENROBEXResponse pqzDeviceConfigResponse, out GatewayConnectionTypeEnum gatewayConnectionType,
			out string userName, out string password, out bool isDataEncypted)
		{
			// Defaults used when the host sends no InstantConfigurationRecord or leaves a value
			// out.
			gatewayConnectionType = GatewayConnectionTypeEnum.Http;
			userName = string.Empty;
			password = string.Empty;
			isDataEncypted = false;

			foreach (var record in pqzDeviceConfigResponse.GetRecords())
			{
				InstantConfigurationRecord instantConfigRecord = record as InstantConfigurationRecord;
				if (instantConfigRecord != null)
				{
					byte gatewayConnTypeByte;
					// The stored byte is cast straight to the enum, so SendOpenSessionRequest
					// branches on the host's numeric value.
					if (instantConfigRecord.Configuration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_GATEWAY_CONNECTION_TYPE, out gatewayConnTypeByte))
						gatewayConnectionType = (GatewayConnectionTypeEnum)gatewayConnTypeByte;

					string configValue;
					if (instantConfigRecord.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_DEVICE_USER_NAME, out configValue))
						userName = configValue;
					if (instantConfigRecord.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_DEVICE_PASSWORD, out configValue))
						password = configValue;
					instantConfigRecord.Configuration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.GATEWAY_DATA_ENCRYPTION, out isDataEncypted);

					return;
				}
			}
		}

		/// <summary>
		/// Closes the session on the device, then unregisters it; an unknown connection ID leaves
		/// returnStatus null, so the caller receives null rather than a status.
		/// </summary>
		public IOperationStatus CloseConnection(Guid connectionID)
		{
			IOperationStatus returnStatus = null;
			try
			{
				_GateLock.EnterWriteLock();
				GatewayConnection conn;
				if (_connectionMap.TryGetValue(connectionID, out conn))
				{
					// The device close depends on the connection type, so it is read again from
					// the host for the connection's component rather than taken from the
					// connection object.
					var req = new GetInstantConfigurationRecord(conn.CompGuid);
					req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_GATEWAY_CONNECTION_TYPE, FENROBEXType.UINT8));

					var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), connectionID);
					fenrobexRequest.AddRecord(req);

					var pqzReqStr = PQZxmlWriter.WriteMessage(fenrobexRequest, true, null, false);
					var pqzResponseStr = _HostXmlRequestDelegete(pqzReqStr);

					// Http is used when the host reply is empty or carries no connection type;
					// with several records, the last value found wins.
					var gatewayConnType = GatewayConnectionTypeEnum.Http;
					if (!string.IsNullOrEmpty(pqzResponseStr))
					{
						var pqzResponse = PQZxmlReader.ReadMessage(pqzResponseStr, null, false);
						foreach (var record in pqzResponse.GetRecords())
						{
							var instantConfigRecord = record as InstantConfigurationRecord;

							byte gatewayConnTypeByte;
							if (instantConfigRecord.Configuration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_GATEWAY_CONNECTION_TYPE, out gatewayConnTypeByte))
								gatewayConnType = (GatewayConnectionTypeEnum)gatewayConnTypeByte;

						}
					}

					// The device is told to close before the maps change, all under the write lock
					// so no request can pick up the connection halfway.
					conn.Close(gatewayConnType);

					var compID = _connectionMap[connectionID].CompGuid;
					_connectionMap.Remove(connectionID);

					// The component entry is kept with Guid.Empty instead of being removed.
					_componentIDToSessionID[compID] = Guid.Empty;

					returnStatus = OperationStatus.SuccessfullStatus;
				}
			}
			catch (Exception ex)
			{
				returnStatus = new OperationStatus(StatusCode.Error, ex.Message);
			}
			finally
			{
				// Runs even when an exception came from EnterWriteLock or the host call; errors
				// are turned into an Error status with the exception message.
				_GateLock.ExitWriteLock();
			}

			return returnStatus;
		}

		/// <summary>
		/// Every RequestDevice overload follows this pattern: only Suspended and Closed are
		/// refused, so the state before Open is accepted.
		/// </summary>
		public IOperationStatus RequestDeviceAsync(Guid ConnectionID, Guid requestID, byte[] request)
		{
			try
			{
				var currentState = GetThreadSaveState();
				if (currentState == GatewayState.Suspended || currentState == GatewayState.Closed)
				{
					return new OperationStatus(StatusCode.Error, "Gateway is closed or suspended");
				}

				GatewayConnection t;
				// The lookup holds the read lock only for the dictionary access; the request
				// itself runs on the connection outside any gateway lock.
				if (GetConnectionSafe(ConnectionID, out t))
				{
					// Async send of a binary request; the connection's registered callbacks
					// deliver the reply.
					return t.RequestDeviceAsync(requestID, request);
				}
				else
				{
					return new OperationStatus(StatusCode.Error, "Connection is not exist");
				}
			}
			catch (Exception ex)
			{
				return new OperationStatus(StatusCode.Error, ex.Message);
			}
		}

		public IOperationStatus RequestDeviceAsync(Guid ConnectionID, Guid requestID, string request)
		{
			try
			{
				var currentState = GetThreadSaveState();
				if (currentState == GatewayState.Suspended || currentState == GatewayState.Closed)
				{
					return new OperationStatus(StatusCode.Error, "Gateway is closed or suspended");
				}

				GatewayConnection t;
				if (GetConnectionSafe(ConnectionID, out t))
				{
					// Async send of an XML request through the same lookup.
					return t.RequestDeviceAsync(requestID, request);
				}
				else
				{
					return new OperationStatus(StatusCode.Error, "Connection doesn't exist");
				}
			}
			catch (Exception ex)
			{
				return new OperationStatus(StatusCode.Error, ex.Message);
			}
		}

		public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, byte[] request, out byte[] response)
		{
			response = null;
			try
			{
				var currentState = GetThreadSaveState();
				if (currentState == GatewayState.Suspended || currentState == GatewayState.Closed)
				{
					return new OperationStatus(StatusCode.Error, "Gateway is closed or suspended");
				}

				GatewayConnection t;
				if (GetConnectionSafe(ConnectionID, out t))
				{
					// Blocking binary round trip through the registered connection.
					return t.RequestDevice(requestID, request, out response, 0);
				}
				else
				{
					return new OperationStatus(StatusCode.Error, "Connection doesn't exist");
				}
			}
			catch (Exception ex)
			{
				return new OperationStatus(StatusCode.Error, ex.Message);
			}
		}

		public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, string request, out string response)
		{
			response = null;
			try
			{
				var currentState = GetThreadSaveState();
				if (currentState == GatewayState.Suspended || currentState == GatewayState.Closed)
				{
					return new OperationStatus(StatusCode.Error, "Gateway is closed or suspended");
				}

				GatewayConnection t;
				if (GetConnectionSafe(ConnectionID, out t))
				{
					// Blocking XML round trip through the registered connection.
					return t.RequestDevice(requestID, request, out response, 0);
				}
				else
				{
					return new OperationStatus(StatusCode.Error, "Connection doesn't exist");
				}
			}
			catch (Exception ex)
			{
				return new OperationStatus(StatusCode.Error, ex.Message);
			}
		}

		/// <summary>
		/// Sends an XML request and returns the device reply as binary; GetRealTimeWaveform relies
		/// on it to receive instant data.
		/// </summary>
		public IOperationStatus RequestDeviceXMLToBinary(Guid ConnectionID, Guid requestID, string request, out byte[] response)
		{
			response = null;
			try
			{
				var currentState = GetThreadSaveState();
				if (currentState == GatewayState.Suspended || currentState == GatewayState.Closed)
				{
					return new OperationStatus(StatusCode.Error, "Gateway is closed or suspended");
				}

				GatewayConnection t;
				if (GetConnectionSafe(ConnectionID, out t))
				{
					return t.RequestDeviceXMLToBinary(requestID, request, out response);
				}
				else
				{
					return new OperationStatus(StatusCode.Error, "Connection doesn't exist");
				}
			}
			catch (Exception ex)
			{
				return new OperationStatus(StatusCode.Error, ex.Message);
			}
		}

		/// <summary>
		/// Takes the connection directly rather than by ID, so it works for connections that are
		/// not registered, such as during session opening.
		/// </summary>
		public IOperationStatus RequestDevice(Guid requestID, GatewayConnection connection, byte[] request, out byte[] response)
		{
			response = null;
			try
			{
				var currentState = GetThreadSaveState();
				if (currentState == GatewayState.Suspended || currentState == GatewayState.Closed)
				{
					return new OperationStatus(StatusCode.Error, "Gateway is closed or suspended");
				}

				return connection.RequestDevice(requestID, request, out response, 0);
			}
			catch (Exception ex)
			{
				return new OperationStatus(StatusCode.Error, ex.Message);
			}
		}

		/// <summary>
		/// XML form of the direct-connection overload; SendOpenSessionRequest uses it for Http
		/// connections.
		/// </summary>
		public IOperationStatus RequestDevice(Guid requestID, GatewayConnection connection, string request, out string response)
		{
			response = null;
			try
			{
				var currentState = GetThreadSaveState();
				if (currentState == GatewayState.Suspended || currentState == GatewayState.Closed)
				{
					return new OperationStatus(StatusCode.Error, "Gateway is closed or suspended");
				}

				return connection.RequestDevice(requestID, request, out response, 0);
			}
			catch (Exception ex)
			{
				return new OperationStatus(StatusCode.Error, ex.Message);
			}
		}

		#endregion

		/// <summary>
		/// Every read takes _GateStateLock in read mode through GetThreadSaveState.
		/// </summary>
		public GatewayState State { get { return GetThreadSaveState(); } }

		/// <summary>
		/// Failures of the logging manager are swallowed so logging never throws into gateway code.
		/// </summary>
		private static void Log(string mesg, EventLogEntryType type)
		{
			try
			{
				SolsaVelsManager.Instance.WriteMessageLog(mesg, type);
			}
			catch
			{

			}
		}
		/// <summary>
		/// Debug output goes to the same log, marked with the SuccessAudit entry type.
		/// </summary>
		private static void LogDebug(string mesg)
		{
			try
			{
				Log(mesg, EventLogEntryType.SuccessAudit);
			}
			catch
			{

			}
		}
		/// <summary>
		/// Answers host requests addressed to the gateway itself: the reply carries the request ID,
		/// data and configuration records are skipped without any entry, and only OperationRequest
		/// records produce response records.
		/// </summary>
		private FENROBEXResponse HandleRequestResponse(FENROBEXRequest request)
		{
			FENROBEXResponse retResponse = new FENROBEXResponse(request.ID);

			foreach (FENROBEXRecordBase record in request.GetRecords())
			{
				switch (record.RecordType)
				{
					case RecordType.SetInstantData:
					case RecordType.AlarmConfiguration:
					case RecordType.Error:
					case RecordType.AlarmData:
					case RecordType.GetBaseData:
					case RecordType.SetBaseData:
					case RecordType.GetInstantData:
					case RecordType.GetInstantConfiguration:
					case RecordType.SetInstantConfiguration:
						// Skipped records add nothing to the reply, so a request holding only
						// these types gets an empty response.
						continue;
					case RecordType.OperationRequest:
						OperationRequestRecord operationReq = record as OperationRequestRecord;
						switch (operationReq.OperationType)
						{
							// Returns a fixed parameter template (user name, password, empty port
							// and IP, protocol Http), not values read from any device.
							case OperationType.AboutDevice:
								{
									ConfigurationParameterAndValueContainer openSessionCongif = new ConfigurationParameterAndValueContainer();
									openSessionCongif.AddParamWithValue(StandardConfigurationEnum.STD_DEVICE_USER_NAME, "user0");
									openSessionCongif.AddParamWithValue(StandardConfigurationEnum.STD_DEVICE_PASSWORD, "PASSWORD_PLACEHOLDER");
									openSessionCongif.AddParamWithValue(StandardConfigurationEnum.GATEWAY_TCP_PORT, "");
									openSessionCongif.AddParamWithValue(StandardConfigurationEnum.STD_DEVICE_IP, "");
									openSessionCongif.AddParamWithValue(StandardConfigurationEnum.FTP_SERVER_PROTOCOL, "Http");
									var aboutResponse = new OperationResponseRecord(operationReq.ObjectID, operationReq.OperationType, openSessionCongif);
									retResponse.AddRecord(aboutResponse);
									break;
								}
							// Checks reachability through GatewayConnection.Identify and, when
							// credentials come along, also checks that they open a session.
							case OperationType.IdentifyDevice:
								{
									string deviceIP;
									operationReq.OperationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_DEVICE_IP, out deviceIP);
									bool deviceIsHttps = false;
									string httpProtocol;
									if (operationReq.OperationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.FTP_SERVER_PROTOCOL, out httpProtocol))
										deviceIsHttps = httpProtocol == FetchTypeEnum.Https.ToString();

									var identityRes = GatewayConnection.Identify(deviceIP, deviceIsHttps);
									var operationRes = new OperationResponseRecord(operationReq.ObjectID, operationReq.OperationType, null);

									if (identityRes.StatusCode == StatusCode.Success)
									{
										string userName;
										string password;
										// Both user name and password must be present to test a
										// login; otherwise a successful identify alone yields OK.
										if (operationReq.OperationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_DEVICE_USER_NAME, out userName) &&
											operationReq.OperationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_DEVICE_PASSWORD, out password))
										{
											GatewayConnection tmpConn = new GatewayConnection();
											tmpConn.URL = deviceIP;
											tmpConn.IsEnableHttps = deviceIsHttps;

											// The test session uses no data encryption and the
											// Http connection type, whatever the device is
											// configured for.
											var openSessionReq = BuildOpenSessionRequest(userName, password, false);

											string sessionStr;
											OperationStatus os = SendOpenSessionRequest(openSessionReq.ID, openSessionReq, tmpConn, GatewayConnectionTypeEnum.Http, out sessionStr);
											if (os.StatusCode != StatusCode.Success)
											{
												// These descriptions are ErrorRecord status names,
												// which SendOpenSessionRequest copies into the
												// status description when the device refuses the
												// session.
												if (os.StatusDescription == "INVALID_USERNAME_OR_PASSWORD")
												{
													operationRes.Status = PQZStatus.AuthentificationFailed;
												}
												else if (os.StatusDescription == "NO_AVAILABLE_SESSION")
												{
													operationRes.Status = PQZStatus.ConnectionClosed;
												}
												else
												{
													operationRes.Status = PQZStatus.UnitIsNotResponding;
												}

											}
											else
											{
												operationRes.Status = PQZStatus.OK;
												// close session after identiy device
												Guid sessionId = Guid.Parse(sessionStr);
												tmpConn.ConnectionID = sessionId;
												tmpConn.Close(GatewayConnectionTypeEnum.Http);
											}
										}
										else
										{
											operationRes.Status = PQZStatus.OK;
										}
									}
									else if (identityRes.StatusCode == StatusCode.HttpsError)
									{
										// An identify failure from a certificate trust error is
										// reported separately from a device that does not answer.
										operationRes.Status = PQZStatus.HTTPS_CertificateTrustError;
									}
									else
										operationRes.Status = PQZStatus.UnitIsNotResponding;


									retResponse.AddRecord(operationRes);

									break;
								}
							// Returns the device's own reply to the whole request and stops
							// processing, so records already added to retResponse and any later
							// records are discarded.
							case OperationType.OPEN_SESSION:
								{
									Guid? deviceId = operationReq.ObjectID;
									// deviceId.Value throws when the record has no ObjectID;
									// Request does not catch it.
									var refResponse = GetDeviceConfigurationFromHost(deviceId.Value);
									string url;
									bool isHttps, validateCertificate;
									GetDeviceConfigurations(refResponse, out url, out isHttps, out validateCertificate);

									// The host request is re-serialized with the protocol mapping
									// and posted to the device's XML endpoint at the address the
									// host has configured for that object.
									var g5Response = PQZxmlReader.ReadMessage(GetXMLResponse(PQZxmlWriter.WriteMessage(request, true, _protocolMapping, false),
										  url, isHttps), _protocolMapping, false) as FENROBEXResponse;

									return g5Response;
								}


							// Answers with a fixed template like AboutDevice, minus the device IP
							// entry.
							case OperationType.Ping:
								{
									ConfigurationParameterAndValueContainer openSessionCongif = new ConfigurationParameterAndValueContainer();
									openSessionCongif.AddParamWithValue(StandardConfigurationEnum.STD_DEVICE_USER_NAME, "user0");
									openSessionCongif.AddParamWithValue(StandardConfigurationEnum.STD_DEVICE_PASSWORD, "PASSWORD_PLACEHOLDER");
									openSessionCongif.AddParamWithValue(StandardConfigurationEnum.GATEWAY_TCP_PORT, "");
									openSessionCongif.AddParamWithValue(StandardConfigurationEnum.FTP_SERVER_PROTOCOL, "Http");
									var aboutResponse = new OperationResponseRecord(operationReq.ObjectID, operationReq.OperationType, openSessionCongif);
									retResponse.AddRecord(aboutResponse);
									break;
								}
							// The request's SessionID is used as the connection ID, so the host
							// must send it within a session opened through OpenConnection.
							case OperationType.StartDeviceToHostRealTime:
								{
									FENROBEXRecordBase realTimeWaveRec;
									if (operationReq.ObjectID != null)
									{
										realTimeWaveRec = GetRealTimeWaveform(operationReq, request.SessionID);
									}
									else
									{
										// Without an ObjectID no electrical map can be found, so
										// the request is rejected as an invalid parameter.
										realTimeWaveRec = new ErrorRecord(null, PQZStatus.InvalidParameter);
									}
									retResponse.AddRecord(realTimeWaveRec);
									break;
								}
							case OperationType.StopDeviceToHostRealTime:
								if (operationReq.ObjectID != null)
								{
									// Dropping the cached map makes the next start fetch a fresh
									// one from the host.
									CleanUPWaveformRealTime(operationReq.ObjectID.Value);
								}
								retResponse.AddRecord(new OperationResponseRecord(operationReq.ObjectID, operationReq.OperationType, PQZStatus.OK, new ConfigurationParameterAndValueContainer()));
								break;
							// Any other operation type yields an error record naming the object.
							default:
								retResponse.AddRecord(new ErrorRecord(operationReq.ObjectID, PQZStatus.NoMatchingObjectDetected));
								break;
						}
						break;
					default:
						continue;
				}
			}
			return retResponse;
		}

		private void CleanUPWaveformRealTime(Guid compID)
		{
			SystemElectricalMappingByTime removed;
			_mappingCache.TryRemove(compID, out removed);
		}
		/// <summary>
		/// Translates host parameters to device channels, asks the device for instant data over the
		/// caller's session and converts the reply back to the host's parameter names.
		/// </summary>
		private FENROBEXRecordBase GetRealTimeWaveform(OperationRequestRecord operationReq, Guid connectionID)
		{

			FENROBEXRecordBase returnRecord = null;
			try
			{
				//transaltion + binary request
				var pqzTosub = new FENROBEXRequest();
				// Device requests must carry the session the host opened earlier.
				pqzTosub.SessionID = connectionID;

				Dictionary<MeasurementParameterBase, MeasurementParameterBase> paramMapping = null;
				List<MeasurementParameterBase> nonMapped;
				var newGetWaveformRecord = this.CreateGetWaveformDeviceRecord(operationReq, out paramMapping, out nonMapped);

				// When no parameter could be translated, only the status is used; the error record
				// built by CreateGetWaveformDeviceRecord is not returned.
				if (newGetWaveformRecord.Item2 != PQZStatus.OK)
					return new ErrorRecord(operationReq.ObjectID, newGetWaveformRecord.Item2);


				pqzTosub.AddRecord(newGetWaveformRecord.Item1);

				byte[] responseInBinary;
				// The request goes out as XML with the loaded protocol mapping; the device answer
				// comes back as binary and is read with the same mapping.
				var pqzTosubReqStr = PQZxmlWriter.WriteMessage(pqzTosub, true, _protocolMapping, false);
				IOperationStatus reqRes = RequestDeviceXMLToBinary(connectionID, pqzTosub.ID, pqzTosubReqStr, out responseInBinary);

				if (reqRes.StatusCode == StatusCode.Success)
				{
					// A success with an empty body is reported as a device that is not responding.
					if (responseInBinary == null || responseInBinary.Length == 0)
					{
						reqRes = new OperationStatus(StatusCode.Error, "");
						return new ErrorRecord(operationReq.ObjectID, PQZStatus.UnitIsNotResponding);
					}

					var pqzResInBinary = PQZBinaryReader.ReadMessage(responseInBinary, _protocolMapping, false) as FENROBEXResponse;
					returnRecord = this.ParseResponse(pqzResInBinary, operationReq.ObjectID.Value, paramMapping, nonMapped);
				}
				else
				{
					// Undefined, Error, InvalidParameter and TimeOut all map to
					// UnitIsNotResponding; a failure code not listed here or below leaves
					// returnRecord null.
					if (reqRes.StatusCode == StatusCode.Undefined ||
						reqRes.StatusCode == StatusCode.Error ||
						reqRes.StatusCode == StatusCode.InvalidParameter ||
						reqRes.StatusCode == StatusCode.TimeOut)
						return new ErrorRecord(operationReq.ObjectID, PQZStatus.UnitIsNotResponding);

					if (reqRes.StatusCode == StatusCode.HttpsError)
						return new ErrorRecord(operationReq.ObjectID, PQZStatus.HTTPS_CertificateTrustError);
				}

			}
			catch (Exception ex)
			{
				// Any exception, including lookups in parameterMapping or map conversion, becomes
				// an Undefined error record and is logged.
				returnRecord = new ErrorRecord(operationReq.ObjectID, PQZStatus.Undefined);
				LogDebug(ex.ToString());
			}

			return returnRecord;
		}

		/// <summary>
		/// Builds the device GetInstantData record from the MEASUREMENT_PARAM_LIST strings and
		/// returns it with a status, plus a device-to-host parameter map and the parameters that
		/// could not be translated.
		/// </summary>
		private Tuple<FENROBEXRecordBase, PQZStatus> CreateGetWaveformDeviceRecord(
			OperationRequestRecord operationReq,
		   out Dictionary<MeasurementParameterBase, MeasurementParameterBase> parameterMapping,
			out List<MeasurementParameterBase> nonMappedParams)
		{

			ListValuesContainer<string> paramsPram = null;
			nonMappedParams = new List<MeasurementParameterBase>();
			parameterMapping = null;

			if (operationReq.OperationConfiguration.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.MEASUREMENT_PARAM_LIST, out paramsPram))
			{
				if (paramsPram.Count > 0)
				{
					var morphedParams = new List<MeasurementParameterBase>();
					// Fetched before the loop even when all parameters are channel ones; a null
					// map makes ConvertParameter throw, which GetRealTimeWaveform turns into an
					// Undefined error record.
					var eSystemMapByTime = this.GetMap(operationReq.ObjectID.Value);


					parameterMapping = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();

					foreach (string paramStr in paramsPram)
					{
						// Each string is parsed into a typed parameter with REAL4 values.
						MeasurementParameterBase strongParam = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(paramStr, FENROBEXType.REAL4, null, true);
						MeasurementParameterBase morphedParam;

						if (strongParam is ChannelMeasurementParameter)
						{
							ChannelMeasurementParameter prm = strongParam as ChannelMeasurementParameter;
							// Channel parameters keep channel number, interval, calculation base,
							// quantity and averaging but move to the StandardChannel group the
							// device expects.
							morphedParam = new ChannelMeasurementParameter(prm.ChannelNumber, Group.StandardChannel, prm.SyncInterval, prm.CalcultionBase, prm.Quantity, prm.AvgType);
						}
						else
						{
							morphedParam = ConvertParameter(strongParam, eSystemMapByTime);
						}

						if (morphedParam != null)
						{
							// Keyed by the device-side parameter so ParseResponse can report each
							// returned value under the host's original parameter.
							parameterMapping[morphedParam] = strongParam;
							morphedParams.Add(morphedParam);
						}
						else
						{
							nonMappedParams.Add(strongParam);
						}
					}


					FENROBEXRecordBase pqzRecord = null;
					var zStatus = PQZStatus.OK;
					// If no parameter maps, the status NoParamsFound is what GetRealTimeWaveform
					// reports, even though the record built here says ParameterNotMapped.
					if (morphedParams.Count > 0)
						pqzRecord = new GetInstantDataRecord(operationReq.ObjectID, morphedParams);
					else
					{
						zStatus = PQZStatus.NoParamsFound;
						pqzRecord = new ErrorRecord(operationReq.ObjectID, PQZStatus.ParameterNotMapped);
					}

					return new Tuple<FENROBEXRecordBase, PQZStatus>(pqzRecord, zStatus);
				}

			}

			// Reached when the list is missing or empty.
			LogDebug("PQZ gateway: no parameters in request");
			return new Tuple<FENROBEXRecordBase, PQZStatus>(null, PQZStatus.NoParamsFound);
		}

		/// <summary>
		/// Resolves a network/feeder parameter to a device channel through the electrical map; a
		/// parameter of another type makes prm null and the feeder lookup throws.
		/// </summary>
		private MeasurementParameterBase ConvertParameter(MeasurementParameterBase originalPrmBase, SystemElectricalMappingByTime eMap)
		{
			MeasurementParameterBase result = null;

			var prm = originalPrmBase as NetworkFeederMeasurementParameter;

			// The first network that contains the feeder decides: its current channel is tried
			// first, then the network's voltage channel for the same phase, and the loop stops
			// either way.
			foreach (var nWithTsItem in eMap.NetworkMapping)
			{
				FeederMappingSortedByTime fWithTsAgainst;
				if (nWithTsItem.Value.FeederCollection.TryGetValue(prm.FeederNumber, out fWithTsAgainst))
				{
					// Example: feeder 2, phase L1, where the feeder's current tags list L1 as
					// channels [5, 6], becomes a channel 5 parameter.
					result = GetChannelParameter(prm, fWithTsAgainst);
					if (result != null)
						break;
					else
					{
						// Falls back to the first network mapping entry and its voltage tags for
						// the phase; a missing tag leaves result null but still ends the search.
						var networkStructInSpan = nWithTsItem.Value.SortedNetworkMapList.First().Mapping as NetworkMap;
						var targetPhaseTag = GetTagFromPhase(prm.Phase);
						List<uint> channels;
						if (networkStructInSpan.VoltageTags.TryGetValue(targetPhaseTag, out channels))
						{
							result = new ChannelMeasurementParameter(channels.First(), Group.StandardChannel, prm.SyncInterval,
								prm.CalcultionBase, prm.Quantity, prm.AvgType);
						}
						break;
					}
				}
			}

			// Reached when no network holds the feeder or the network fallback found no tag:
			// standalone feeders are then looked up by the parameter's network number.
			if (result == null)
			{
				FeederMappingSortedByTime masterFederPossibillity;
				if (eMap.FeedersWithoutNetworksByTime.TryGetValue(prm.NetworkNumber, out masterFederPossibillity))
					result = GetChannelParameter(prm, masterFederPossibillity);
			}


			return result;
		}

		/// <summary>
		/// Takes the first feeder mapping entry and returns the first current channel for the
		/// parameter's phase, or null when the entry is not a FeederMap, has no tag for the phase,
		/// or lists no channels.
		/// </summary>
		private MeasurementParameterBase GetChannelParameter(NetworkFeederMeasurementParameter prm, FeederMappingSortedByTime fnst)
		{
			var sanCastedSingleFeederMapping = fnst.SortedFeederMapList[0].Mapping as FeederMap;
			MeasurementParameterBase result = null;

			if (sanCastedSingleFeederMapping != null)
			{
				var targetPhaseTag = GetTagFromPhase(prm.Phase);
				List<uint> currentTags;
				if (sanCastedSingleFeederMapping.CurrentTagList.TryGetValue(targetPhaseTag, out currentTags))
				{
					if (currentTags.Count > 0)
					{
						result = new ChannelMeasurementParameter(currentTags.First(), Group.StandardChannel, prm.SyncInterval,
							prm.CalcultionBase, prm.Quantity, prm.AvgType);
					}
				}
			}

			return result;
		}
		/// <summary>
		/// Maps each supported phase to the tag with the same name; any other phase throws
		/// NotSupportedException, which the caller's caller turns into an error record.
		/// </summary>
		private TagConfigEnum GetTagFromPhase(PhaseMeasurementEnum phase)
		{
			switch (phase)
			{
				case PhaseMeasurementEnum.L1:
					return TagConfigEnum.L1;
				case PhaseMeasurementEnum.L2:
					return TagConfigEnum.L2;
				case PhaseMeasurementEnum.L3:
					return TagConfigEnum.L3;
				case PhaseMeasurementEnum.N:
					return TagConfigEnum.N;
				case PhaseMeasurementEnum.L1_L2:
					return TagConfigEnum.L1_L2;
				case PhaseMeasurementEnum.L2_L3:
					return TagConfigEnum.L2_L3;
				case PhaseMeasurementEnum.L3_L1:
					return TagConfigEnum.L3_L1;
				case PhaseMeasurementEnum.L1_N:
					return TagConfigEnum.L1_N;
				case PhaseMeasurementEnum.L2_N:
					return TagConfigEnum.L2_N;
				case PhaseMeasurementEnum.L3_N:
					return TagConfigEnum.L3_N;
				case PhaseMeasurementEnum.N_G:
					return TagConfigEnum.N_G;
				case PhaseMeasurementEnum.U0:
					return TagConfigEnum.U0;
				case PhaseMeasurementEnum.UD:
					return TagConfigEnum.UD;
				case PhaseMeasurementEnum.UI:
					return TagConfigEnum.UI;

			}

			throw new NotSupportedException(phase.ToString());
		}
		/// <summary>
		/// Returns the cached map for the object or fetches it from the host; a failed fetch
		/// returns null and caches nothing, so the next call tries again.
		/// </summary>
		private SystemElectricalMappingByTime GetMap(Guid objectID)
		{
			SystemElectricalMappingByTime result = null;
			if (!this._mappingCache.TryGetValue(objectID, out result))
			{
				// Both the request ID and the session ID are new GUIDs; the request goes to the
				// host, not to a device session.
				var mappingRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.NewGuid());
				// Asks for the SYSTEM_TO_ELECTRIC_NTW_MAP_PATH value valid from now to the maximum
				// time, without the two optional flags.
				var getBaseConfigRecord = new GetBaseConfigurationRecord(objectID,
					   PQZDateTime.NowTelroLor,
					   PQZDateTime.MaxValue,
					   new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SYSTEM_TO_ELECTRIC_NTW_MAP_PATH) }, false, false);

				mappingRequest.AddRecord(getBaseConfigRecord);
				var mapReqInBinary = PQZBinaryWriter.WriteMessage(mappingRequest, null);
				try
				{
					// Throws inside the try when the binary host delegate was not supplied to
					// Initialize, which also ends in a null result.
					var mapResult = PQZBinaryReader.ReadMessage(_HostBinaryRequestDelegate(mapReqInBinary), null, false) as FENROBEXResponse;
					if (mapResult != null && mapResult.RecordsCount > 0)
					{
						var baseConfigRecord = mapResult.GetRecord(0);
						if (baseConfigRecord is BaseConfigurationRecord)
						{
							string mapStr;
							// Only the first time-keyed configuration container of the first
							// record is read; its string value is parsed as the electrical mapping
							// XML.
							if ((baseConfigRecord as BaseConfigurationRecord).TimeToConfigurationContainerDictionary.Values.First().TryGetConfigurationValue<string>(StandardConfigurationEnum.SYSTEM_TO_ELECTRIC_NTW_MAP_PATH, out mapStr))
							{
								var sEMap = XMLSystemElectricalMappingUtils.ReadElectricalMappingMessage(mapStr);
								// TryAdd keeps whichever map was stored first if two threads fetch
								// at once, while this call still returns its own copy.
								this._mappingCache.TryAdd(objectID, sEMap);
								return sEMap;
							}
						}
					}

				}
				catch (Exception)
				{

				}
			}


			return result;
		}

		/// <summary>
		/// Converts the device's first reply record into a host BaseDataRecord under the host
		/// object ID; only the first record is examined.
		/// </summary>
		private FENROBEXRecordBase ParseResponse(
			FENROBEXResponse pqzResponse,
			Guid objectID,
			Dictionary<MeasurementParameterBase, MeasurementParameterBase> parameterMapping,
			List<MeasurementParameterBase> nonMapped)
		{
			if (pqzResponse.RecordsCount > 0)
			{
				var record = pqzResponse.GetRecord(0);
				record.ObjectID = objectID;

				if (record is InstantDataRecord)
				{
					var instantRecord = record as InstantDataRecord;
					// Ends up as the value count of the last successful parameter; timestamps are
					// built for that many samples only.
					int valueusCounts = 0;
					MeasurementParameterAndValuesContainer mAndVCon = new MeasurementParameterAndValuesContainer();
					foreach (MeasurementParameterAndValue item in instantRecord.MeasurementContainer)
					{
						MeasurementParameterAndValues mAndV = null;

						if (item.Status == PQZStatus.OK)
						{
							// Successful measurements are expected to hold a float list; each
							// float becomes a REAL4 value marked Success.
							var instantValues = (item.MeasurementValue as FENROBEXValue<ListValuesContainer<float>>).Value;

							List<BaseValue> realRetunraValues = new List<BaseValue>();

							foreach (object value in instantValues)
							{
								BaseValue newBaseValue = new BaseDataValue<float>((float)value, FENROBEXType.REAL4, DataValueStatus.Success);
								realRetunraValues.Add(newBaseValue);
							}

							mAndV = new MeasurementParameterAndValues(parameterMapping[item.MeasurementParameter], realRetunraValues, PQZStatus.OK);
							valueusCounts = realRetunraValues.Count;
						}
						else
						{
							// A unit conversion failure on any parameter aborts the whole reply
							// with that status, discarding values already converted.
							if (item.Status == PQZStatus.UnitConversionFailed)
								return new ErrorRecord(objectID, item.Status);

							// Other failed measurements are kept with their own status under the
							// host's parameter.
							mAndV = new MeasurementParameterAndValues(parameterMapping[item.MeasurementParameter], item.Status);
						}

						mAndVCon.Add(mAndV);
					}

					// Parameters that could not be translated are reported alongside the device
					// values.
					foreach (var prm in nonMapped)
						mAndVCon.Add(new MeasurementParameterAndValues(prm, PQZStatus.ParameterNotMapped));

					// The device reply carries no timestamps here, so a 200 ms window ending now
					// is assumed.
					var st = PQZDateTime.NowTelroLor.AddMilliseconds(-200);
					var et = PQZDateTime.NowTelroLor;

					var ts = new List<PQZDateTime>();

					var dt = st;
					if (valueusCounts > 0)
					{
						// Samples are spread evenly from the window start: 4 values give a 50 ms
						// step and stamps at st, st+50, st+100 and st+150.
						var step = (double)200 / valueusCounts;
						for (int i = 0; i < valueusCounts; i++)
						{
							ts.Add(dt);
							dt = dt.AddMilliseconds(step);
						}
					}


					return new BaseDataRecord(objectID, PQZStatus.OK, st, et, st, et, ts, mAndVCon);
				}
				else if (record is ErrorRecord)
				{
					// Device error records pass through unchanged apart from taking the host
					// object ID.
					record.ObjectID = objectID;
					return record;
				}
			}


			// An empty reply or an unexpected record type is reported as ParameterNotMapped.
			return new ErrorRecord(objectID, PQZStatus.ParameterNotMapped); ;
		}
		/// <summary>
		/// Alive means the identify endpoint returned a non-empty body; the certificate trust
		/// exception GetIdentifyResponse can throw is caught here and read as not alive.
		/// </summary>
		private bool IsDeviceAlive(string url, bool isHttps)
		{
			try
			{
				return !string.IsNullOrEmpty(GetIdentifyResponse(url, isHttps));
			}
			catch (Exception ex)
			{
				LogDebug(ex.ToString());
				return false;
			}

		}

		/// <summary>
		/// Holds the read lock only while reading the dictionary; the caller uses the connection
		/// after the lock is released.
		/// </summary>
		private bool GetConnectionSafe(Guid ConnectionID, out GatewayConnection gc)
		{
			bool result = false;
			try
			{
				_GateLock.EnterReadLock();
				result = _connectionMap.TryGetValue(ConnectionID, out gc);
			}
			finally
			{
				_GateLock.ExitReadLock();
			}
			return result;
		}

		/// <summary>
		/// Blocking GET on the identify endpoint through the 5 second client; a non-success status
		/// or most exceptions yield an empty string.
		/// </summary>
		public static string GetIdentifyResponse(string url, bool isEnableHttps)
		{
			string result = string.Empty;
			string identifyReqPattern = string.Empty;
			try
			{
				if (!isEnableHttps)
				{
					identifyReqPattern = string.Format(IDENTIFY_URL_PATTERN_HTTP, url);
				}
				else
				{
					identifyReqPattern = string.Format(IDENTIFY_URL_PATTERN_HTTPS, url);
				}

				// Process-wide settings, set again before each call: no 100-continue handshake,
				// TLS 1.0 to 1.2 allowed.
				ServicePointManager.Expect100Continue = false;
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
				// .Result blocks the caller and wraps failures in an AggregateException, which is
				// why the trust check below looks two levels down the inner exceptions.
				var response = _lowTimeoutClient.GetAsync(identifyReqPattern).Result;
				if (response.IsSuccessStatusCode)
				{
					result = response.Content.ReadAsStringAsync().Result;
				}
			}
			catch (Exception ex)
			{
				if (isEnableHttps)
				{
					// Only an HTTPS certificate trust failure escapes, as an ErrorException
					// carrying the URL; every other failure is logged and an empty string is
					// returned.
					if (ex.InnerException is HttpRequestException &&
						ex.InnerException.InnerException is WebException &&
						((WebException)ex.InnerException.InnerException).Status == WebExceptionStatus.TrustFailure)
					{

						throw new Data.Exceptions.ErrorException(PQZStatus.HTTPS_CertificateTrustError, ex.Message) { URI = identifyReqPattern };
					}
				}
				LogDebug(ex.ToString());
			}
			return result;
		}

		/// <summary>
		/// Blocking POST of an XML request body as UTF-8 text/plain through the 50 second client;
		/// failures follow the same rules as GetIdentifyResponse.
		/// </summary>
		public static string GetXMLResponse(string req, string url, bool isEnableHttps)
		{
			string result = string.Empty;
			string xmlUrl = string.Empty;
			try
			{
				if (!isEnableHttps)
				{
					xmlUrl = string.Format(XML_URL_PATTERN_HTTP, url);
				}
				else
				{
					xmlUrl = string.Format(XML_URL_PATTERN_HTTPS, url);
				}

				ServicePointManager.Expect100Continue = false;
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
				var response = _client.PostAsync(xmlUrl, new StringContent(req, System.Text.Encoding.UTF8, "text/plain")).Result;
				if (response.IsSuccessStatusCode)
				{
					result = response.Content.ReadAsStringAsync().Result;
				}
			}
			catch (Exception ex)
			{
				if (isEnableHttps)
				{
					if (ex.InnerException is HttpRequestException &&
						ex.InnerException.InnerException is WebException &&
						((WebException)ex.InnerException.InnerException).Status == WebExceptionStatus.TrustFailure)
					{

						throw new Data.Exceptions.ErrorException(PQZStatus.HTTPS_CertificateTrustError, ex.Message) { URI = xmlUrl };
					}
				}
				LogDebug(ex.ToString());
			}
			return result;
		}

		/// <summary>
		/// Wraps the connection ID in a parameter container under the UNDEFINED parameter and
		/// serializes it as XML.
		/// </summary>
		private string BuildOpenConnectionResponse(Guid connectionID, GatewayConnection gc)
		{
			ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
			container.AddParamWithValue(StandardConfigurationEnum.UNDEFINED, connectionID.ToString());

			return PQZxmlWriter.WriteParameterAndValueContainer(container, true, false, null);
		}

		/// <summary>
		/// Reads _State under the read lock; the finally releases the lock after the return value
		/// is taken.
		/// </summary>
		private GatewayState GetThreadSaveState()
		{
			try
			{
				_GateStateLock.EnterReadLock();
				return _State;
			}
			finally
			{
				_GateStateLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Writes _State under the write lock so readers never see a state change halfway.
		/// </summary>
		private void SetThreadSafeGatewatState(GatewayState state)
		{
			try
			{
				_GateStateLock.EnterWriteLock();
				_State = state;
			}
			finally
			{
				_GateStateLock.ExitWriteLock();
			}
		}
		/// <summary>
		/// The XML host delegate is required because device configuration lookups depend on it; the
		/// two async delegates are not stored.
		/// </summary>
		public void Initialize(string configuration,
			Action<byte[], Action<byte[]>> binaryAsyncRequest,
			Action<string, Action<string>> xmlAsyncRequest,
			Func<byte[], byte[]> binaryRequest,
			Func<string, string> xmlRequest)
		{
			if (xmlRequest == null)
				throw new ArgumentNullException(nameof(xmlRequest));

			if (!string.IsNullOrEmpty(configuration))
			{
				// The configuration string is a parameter container holding PROTOCOL_MAPPING_PATH;
				// this read sits outside the try, so only mapping-loading errors are logged and
				// swallowed.
				string protocolpath = PQZxmlReader.ReadConfigurationAndValueContainer(configuration, null).GetConfigurationValue<string>(StandardConfigurationEnum.PROTOCOL_MAPPING_PATH);
				try
				{
					this.BuildProtocolMapping(protocolpath);
				}
				catch (Exception ex)
				{
					LogDebug(ex.ToString());
				}
			}
			// Stored after the mapping load, so a mapping failure still leaves both delegates
			// usable.
			_HostXmlRequestDelegete = xmlRequest;
			_HostBinaryRequestDelegate = binaryRequest;
		}

		
		/// <summary>
		/// Each file that parses replaces the previous mapping, so the last successful file in
		/// Directory.GetFiles order wins, and that order is unspecified; files that fail to parse
		/// are skipped.
		/// </summary>
		private void BuildProtocolMapping(string ptorocolPath)
		{
			foreach (string file in Directory.GetFiles(ptorocolPath))
			{
				try
				{
					using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						_protocolMapping = PQZxmlReader.BuildProtocolMapping(fs);
					}
				}
				catch
				{
				}
			}
		}
		/// <summary>
		/// Fills the connection's URL and down-link mode from an XML configuration response and
		/// reports whether a URL was found; every InstantConfigurationRecord is applied in turn.
		/// </summary>
		private bool SetDeviceSettings(string devicConfiguration, ref GatewayConnection gc)
		{
			var fenrobexConfigResponse = PQZxmlReader.ReadMessage(devicConfiguration, null, false) as FENROBEXResponse;
			foreach (var record in fenrobexConfigResponse.GetRecords())
			{
				InstantConfigurationRecord instantConfigRecord = record as InstantConfigurationRecord;
				if (instantConfigRecord != null)
				{
					string deviceIP = instantConfigRecord.Configuration.GetConfigurationValue<string>(new StandardConfiguration(StandardConfigurationEnum.STD_DEVICE_IP, FENROBEXType.STRING));
					gc.URL = deviceIP;

					ConfigurationParameterAndValue isDeviceListenerModeParamAndVal = null;
					if (instantConfigRecord.Configuration.TryGetValue(new CustomConfiguration("GATEWAY_DOWN_LINK_MODE", FENROBEXType.BOOL), out isDeviceListenerModeParamAndVal))
					{
						gc.DownLinkRealTimeMode = ((FENROBEXValue<bool>)isDeviceListenerModeParamAndVal.ConfigurationValue).Value;
					}
				}
			}

			return !string.IsNullOrEmpty(gc.URL);
		}

		/// <summary>
		/// Returns null when the host replies with an empty string; otherwise the reply is parsed
		/// without a protocol mapping.
		/// </summary>
		private FENROBEXResponse GetDeviceConfigurationFromHost(Guid componentID)
		{
			string getReqStr = BuildDeviceConfigurationRequest(componentID);
			string deviceConfigResponseStr = _HostXmlRequestDelegete.Invoke(getReqStr);

			if (string.IsNullOrEmpty(deviceConfigResponseStr))
				return null;

			FENROBEXResponse fenrobexConfigResponse = PQZxmlReader.ReadMessage(deviceConfigResponseStr, null, false) as FENROBEXResponse;
			return fenrobexConfigResponse;
		}

		/// <summary>
		/// Requests every value the readers here consume: address, port, connection type,
		/// encryption, credentials, down-link mode and protocol.
		/// </summary>
		private static string BuildDeviceConfigurationRequest(Guid componentID)
		{
			var req = new GetInstantConfigurationRecord(componentID);
			req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_DEVICE_IP, FENROBEXType.STRING));
			req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.GATEWAY_TCP_PORT, FENROBEXType.STRING));
			req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_GATEWAY_CONNECTION_TYPE, FENROBEXType.UINT8));
			req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.GATEWAY_DATA_ENCRYPTION, FENROBEXType.BOOL));
			req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_DEVICE_USER_NAME, FENROBEXType.STRING));
			req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_DEVICE_PASSWORD, FENROBEXType.STRING));
			req.RequestedParameters.Add(new CustomConfiguration("GATEWAY_DOWN_LINK_MODE", FENROBEXType.BOOL));
			req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.FTP_SERVER_PROTOCOL, FENROBEXType.STRING));

			// The session ID is Guid.Empty because the request goes to the host, outside any
			// device session.
			var deviceConfigRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
			deviceConfigRequest.AddRecord(req);

			return PQZxmlWriter.WriteMessage(deviceConfigRequest, true, null, false);
		}

		/// <summary>
		/// Builds the OPEN_SESSION request with encryption flag and credentials; the record has no
		/// object ID and the request no session, since none exists yet.
		/// </summary>
		private FENROBEXRequest BuildOpenSessionRequest(string userName, string password, bool isDataEncypted)
		{
			ConfigurationParameterAndValueContainer openSessionCongif = new ConfigurationParameterAndValueContainer();
			openSessionCongif.AddParamWithValue(StandardConfigurationEnum.GATEWAY_DATA_ENCRYPTION, isDataEncypted);
			openSessionCongif.AddParamWithValue(StandardConfigurationEnum.GATEWAY_USER_NAME, userName);
			openSessionCongif.AddParamWithValue(StandardConfigurationEnum.GATEWAY_PASSWORD, password);

			OperationRequestRecord openSessionRec = new OperationRequestRecord(null, OperationType.OPEN_SESSION, openSessionCongif);

			FENROBEXRequest pqzRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);


			pqzRequest.AddRecord(openSessionRec);

			return pqzRequest;
		}

		/// <summary>
		/// Sends the open-session request over the given connection and returns the device-issued
		/// session ID as text through sessionIDStr.
		/// </summary>
		private OperationStatus SendOpenSessionRequest(Guid requestID, FENROBEXRequest openSessionReq, GatewayConnection gc, GatewayConnectionTypeEnum gatewayConnectionType, out string sessionIDStr)
		{
			sessionIDStr = null;
			IOperationStatus os = null;
			// Connection types up to Http use the XML request/reply path; WebSocket uses binary;
			// any other type leaves os null, and null is returned.
			if (gatewayConnectionType <= GatewayConnectionTypeEnum.Http)
			{
				string openSessionResultStr;
				string openSessionReqStr = PQZxmlWriter.WriteMessage(openSessionReq, true, null, false);
				os = RequestDevice(requestID, gc, openSessionReqStr, out openSessionResultStr);
				if (os.StatusCode == StatusCode.Success)
				{
					if (String.IsNullOrEmpty(openSessionResultStr))
					{
						// An empty device reply becomes an Error status with an empty description.
						os = new OperationStatus(StatusCode.Error, "");
						return (OperationStatus)os;
					}

					FENROBEXResponse openSessionRes = PQZxmlReader.ReadMessage(openSessionResultStr, _protocolMapping, false) as FENROBEXResponse;
					OperationResponseRecord operationResponse = openSessionRes.GetRecord(0) as OperationResponseRecord;
					if (operationResponse != null)
					{
						if (operationResponse.Status == PQZStatus.OK)
						{
							// On an OK reply the status stays the Success returned by
							// RequestDevice and the session ID comes from WEB_SOCKET_SESSION_ID.
							sessionIDStr = operationResponse.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.WEB_SOCKET_SESSION_ID);

						}
						else
							os = new OperationStatus(StatusCode.Error, "Fail getting session");
					}
					else
					{
						ErrorRecord errRecord = openSessionRes.GetRecord(0) as ErrorRecord;
						if (errRecord != null)
						{
							// The device's error status name becomes the description, which
							// HandleRequestResponse compares against known names.
							os = new OperationStatus(StatusCode.Error, errRecord.Status.ToString());
						}
						else
						{
							os = new OperationStatus(StatusCode.Error, "Fail getting session");
						}
					}
				}
			}
			else if (gatewayConnectionType == GatewayConnectionTypeEnum.WebSocket)
			{
				// The request is still serialized as XML and sent as UTF-8 bytes, while the reply
				// is read as PQZ binary.
				string openSessionReqStrBinary = PQZxmlWriter.WriteMessage(openSessionReq, true, null, false);
				byte[] openSessionReqBinary = System.Text.Encoding.UTF8.GetBytes(openSessionReqStrBinary);
				byte[] openSessionResultBinary;
				os = RequestDevice(requestID, gc, openSessionReqBinary, out openSessionResultBinary);
				if (os.StatusCode == StatusCode.Success)
				{
					FENROBEXResponse openSessionRes = PQZBinaryReader.ReadMessage(openSessionResultBinary, _protocolMapping, false) as FENROBEXResponse;
					OperationResponseRecord operationResponse = openSessionRes.GetRecord(0) as OperationResponseRecord;
					if (operationResponse != null)
					{
						if (operationResponse.Status == PQZStatus.OK)
						{
							sessionIDStr = operationResponse.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.WEB_SOCKET_SESSION_ID);
						}
						else
							os = new OperationStatus(StatusCode.Error, "Fail getting session");
					}
					else
					{
						ErrorRecord errRecord = openSessionRes.GetRecord(0) as ErrorRecord;
						if (errRecord != null)
						{
							os = new OperationStatus(StatusCode.Error, errRecord.Status.ToString());
						}
						else
						{
							os = new OperationStatus(StatusCode.Error, "Fail getting session");
						}
					}
				}
			}

			return (OperationStatus)os;
		}

		
		public bool IsLicenseRequired
		{
			get
			{
				// Always reports that this add-on needs a license.
				return true;
			}
		}

		/// <summary>
		/// Opens a short session on the device IP, sends the configuration as a
		/// SetInstantConfiguration record, closes the session, and returns the device's first reply
		/// record or an error record.
		/// </summary>
		public static FENROBEXRecordBase SetConfigurations(string deviceIP, ConfigurationParameterAndValueContainer configuration, string userName, string password, ProtocolMapping pqzMapping)
		{
			FENROBEXRecordBase errorRecord = null;
			try
			{
				Guid sessionId = Guid.Empty;
				var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
				// The open-session record is appended to fenrobexRequest, which keeps Guid.Empty
				// as session ID.
				var openSessionReqStr = CreateOpenSessionRequest(userName, password, fenrobexRequest, pqzMapping);

				string openSessionResultStr;
				try
				{
					openSessionResultStr = SendRequestToDevice(deviceIP, openSessionReqStr);
				}
				catch (Exception)
				{
					errorRecord = new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
					return errorRecord;
				}

				FENROBEXResponse openSessionRes = PQZxmlReader.ReadMessage(openSessionResultStr, pqzMapping, false) as FENROBEXResponse;
				// An empty reply counts as a device that did not answer.
				if (openSessionRes.RecordsCount == 0)
				{
					errorRecord = new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
					return errorRecord;
				}

				FENROBEXRecordBase responseBase = openSessionRes.GetRecord(0);
				if (responseBase is ErrorRecord)
				{
					return responseBase;
				}

				OperationResponseRecord operationResponse = responseBase as OperationResponseRecord;
				if (operationResponse == null)
				{
					errorRecord = new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
					return errorRecord;
				}

				if (operationResponse.Status != PQZStatus.OK)
				{
					errorRecord = new ErrorRecord(null, operationResponse.Status);
					return errorRecord;
				}

				string opensSessionIDStr = string.Empty;
				if (!operationResponse.OperationConfigurationResult.TryGetConfigurationValue<string>(StandardConfigurationEnum.WEB_SOCKET_SESSION_ID, out opensSessionIDStr))
				{
					errorRecord = new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
					return errorRecord;
				}

				// A session ID that fails to parse leaves Guid.Empty as the session for the next
				// two requests.
				Guid.TryParse(opensSessionIDStr, out sessionId);

				fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), sessionId);

				var ss = new SetInstantConfigurationRecord(null, configuration);

				fenrobexRequest.AddRecord(ss);

				openSessionReqStr = PQZxmlWriter.WriteMessage(fenrobexRequest, true, pqzMapping, false);
				try
				{
					openSessionResultStr = SendRequestToDevice(deviceIP, openSessionReqStr);
				}
				catch (Exception ex)
				{
					LogDebug(ex.ToString());
					errorRecord = new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
					return errorRecord;
				}

				FENROBEXResponse setConfigRes = PQZxmlReader.ReadMessage(openSessionResultStr, pqzMapping, false) as FENROBEXResponse;
				if (setConfigRes.RecordsCount == 0)
				{
					errorRecord = new ErrorRecord(null, PQZStatus.Undefined);
					return errorRecord;
				}

				// The set result is kept before the close request, so a failed close changes
				// nothing in the returned record.
				errorRecord = setConfigRes.GetRecord(0);
				// Close open session
				fenrobexRequest = CreateCloseSessionRequest(sessionId);

				openSessionReqStr = PQZxmlWriter.WriteMessage(fenrobexRequest, true, null, false);
				try
				{
					openSessionResultStr = SendRequestToDevice(deviceIP, openSessionReqStr);
				}
				catch (Exception ex)
				{
					LogDebug(ex.ToString());
				}

			}
			catch (Exception ex)
			{
				errorRecord = new ErrorRecord(null, PQZStatus.Undefined);
				LogDebug(ex.ToString());
			}

			return errorRecord;
		}



		/// <summary>
		/// Like SetConfigurations, but for network settings that can move the device to another IP:
		/// it records the identify reply beforehand so TryToTestDevice can recognise the device at
		/// its new address.
		/// </summary>
		public static FENROBEXRecordBase SetPureNetworkConfigurations(string deviceIP, ConfigurationParameterAndValueContainer configuration,
					string userName, string password, ProtocolMapping pqzMapping)
		{
			FENROBEXRecordBase setConfigRecord = null;
			try
			{
				Guid oldSessionId = Guid.Empty;
				var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
				var openSessionReqStr = CreateOpenSessionRequest(userName, password, fenrobexRequest, pqzMapping);

				string openSessionResultStr;
				try
				{
					openSessionResultStr = SendRequestToDevice(deviceIP, openSessionReqStr);
				}
				catch (Exception ex)
				{
					LogDebug(ex.ToString());
					return new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
				}

				FENROBEXResponse openSessionRes = PQZxmlReader.ReadMessage(openSessionResultStr, pqzMapping, false) as FENROBEXResponse;
				if (openSessionRes.RecordsCount == 0)
				{
					LogDebug("PQZ gateway : No records returned");
					return new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
				}

				FENROBEXRecordBase responseBase = openSessionRes.GetRecord(0);
				if (responseBase is ErrorRecord)
				{
					return responseBase;
				}

				OperationResponseRecord operationResponse = responseBase as OperationResponseRecord;
				if (operationResponse == null)
				{
					return new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
				}

				if (operationResponse.Status != PQZStatus.OK)
				{
					return new ErrorRecord(null, operationResponse.Status);
				}

				string opensSessionIDStr = string.Empty;
				if (!operationResponse.OperationConfigurationResult.TryGetConfigurationValue<string>(StandardConfigurationEnum.WEB_SOCKET_SESSION_ID, out opensSessionIDStr))
				{
					return new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
				}

				Guid.TryParse(opensSessionIDStr, out oldSessionId);


				uint isDHCPOff;
				string newIP = string.Empty;
				bool compareIdentify = false;
				// When the acquisition flag is sent with an IP, the IP is removed from what goes
				// to the device, and a flag value of 0 asks for the identify comparison.
				if (configuration.TryGetConfigurationValue<uint>(StandardConfigurationEnum.IS_IP_ACQUISITION_ENABLE, out isDHCPOff))
				{
					if (configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.IP_ADDRESS, out newIP))
					{
						configuration.Remove(StandardConfigurationMapping.Instance[StandardConfigurationEnum.IP_ADDRESS]);

						if (isDHCPOff == 0)
						{
							compareIdentify = true;
						}
					}
				}
				else if (configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.IP_ADDRESS, out newIP))
				{
					// With only a new IP that differs from the current one, the device is asked
					// for its current acquisition flag; a value of 0 asks for the comparison, and
					// a missing value counts as 1.
					if (newIP != deviceIP)
					{
						fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), oldSessionId);
						List<ConfigurationParameterBase> parameters = new List<ConfigurationParameterBase>();
						parameters.Add(new StandardConfiguration(StandardConfigurationEnum.IS_IP_ACQUISITION_ENABLE, FENROBEXType.UINT4));
						GetInstantConfigurationRecord configRecord = new GetInstantConfigurationRecord(null, parameters);
						fenrobexRequest.AddRecord(configRecord);

						openSessionReqStr = PQZxmlWriter.WriteMessage(fenrobexRequest, true, pqzMapping, false);
						try
						{
							openSessionResultStr = SendRequestToDevice(deviceIP, openSessionReqStr, TimeSpan.FromSeconds(15));
							FENROBEXResponse getConfigRes = (FENROBEXResponse)PQZxmlReader.ReadMessage(openSessionResultStr, pqzMapping, false);
							InstantConfigurationRecord record = getConfigRes.GetRecord(0) as InstantConfigurationRecord;
							if (record != null)
							{
								if (!record.Configuration.TryGetConfigurationValue<uint>(StandardConfigurationEnum.IS_IP_ACQUISITION_ENABLE, out isDHCPOff))
								{
									isDHCPOff = 1;
								}

								if (isDHCPOff == 0)
								{
									compareIdentify = true;
								}
							}
						}
						catch
						{

						}

					}
				}

				// The identify reply from the current address is tried over HTTP first, then HTTPS
				// when the HTTP body is empty or the call throws.
				string originalIdentify = string.Empty;
				if (compareIdentify)
				{
					try
					{
						originalIdentify = GetIdentifyResponse(deviceIP, false);
						if (string.IsNullOrEmpty(originalIdentify))
							originalIdentify = GetIdentifyResponse(deviceIP, true);
					}
					catch (Exception)
					{
						try
						{
							{
								originalIdentify = GetIdentifyResponse(deviceIP, true);
							}
						}
						catch (Exception ex)
						{
							LogDebug(ex.ToString());
						}
					}
				}

				// The set request travels in the session opened above.
				fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), oldSessionId);

				var ss = new SetInstantConfigurationRecord(null, configuration);

				fenrobexRequest.AddRecord(ss);

				openSessionReqStr = PQZxmlWriter.WriteMessage(fenrobexRequest, true, pqzMapping, false);
				try
				{
					openSessionResultStr = SendRequestToDevice(deviceIP, openSessionReqStr, TimeSpan.FromSeconds(15));
				}
				catch (Exception ex)
				{
					LogDebug(ex.ToString());
					// A failed send is expected when the device changes address, so success is
					// decided by probing instead.
					return TryToTestDevice(configuration, isDHCPOff, newIP, compareIdentify, originalIdentify);
				}

				// An empty reply is treated the same way; only a non-empty reply leads to closing
				// the old session.
				if (string.IsNullOrEmpty(openSessionResultStr))
				{
					return TryToTestDevice(configuration, isDHCPOff, newIP, compareIdentify, originalIdentify);
				}
				else
				{
					// Close open session
					fenrobexRequest = CreateCloseSessionRequest(oldSessionId);

					openSessionReqStr = PQZxmlWriter.WriteMessage(fenrobexRequest, true, null, false);
					try
					{
						SendRequestToDevice(deviceIP, openSessionReqStr);
					}
					catch (Exception ex)
					{
						LogDebug(ex.ToString());
					}
				}

				// The set result is the first record of the device reply; an empty record list
				// becomes Undefined.
				FENROBEXResponse setConfigRes = (FENROBEXResponse)PQZxmlReader.ReadMessage(openSessionResultStr, pqzMapping, false);
				if (setConfigRes.RecordsCount == 0)
				{
					return new ErrorRecord(null, PQZStatus.Undefined);
				}

				setConfigRecord = setConfigRes.GetRecord(0);

			}
			catch (Exception ex)
			{
				LogDebug(ex.ToString());
				setConfigRecord = new ErrorRecord(null, PQZStatus.Undefined);
			}

			return setConfigRecord;
		}

		/// <summary>
		/// Decides a network change from probing: with comparison on, success means the new IP
		/// returns the same identify body as the old one; without it, a flag value of 1 counts as
		/// success.
		/// </summary>
		private static FENROBEXRecordBase TryToTestDevice(ConfigurationParameterAndValueContainer configuration, uint isDHCPOff, string newIP, bool compareIdentify, string originalIdentify)
		{
			if (compareIdentify)
			{
				// Pauses 3 milliseconds before probing the new address.
				Thread.Sleep(3);
				string compareResult = string.Empty;
				try
				{
					// HTTP is tried first and HTTPS after an empty body or an exception; a failure
					// of the HTTPS probe ends in UnitIsNotResponding.
					compareResult = GetIdentifyResponse(newIP, false);
					if (string.IsNullOrEmpty(compareResult))
						compareResult = GetIdentifyResponse(newIP, true);
				}
				catch
				{
					{
						try
						{
							compareResult = GetIdentifyResponse(newIP, true);
						}
						catch (Exception ex)
						{
							LogDebug(ex.ToString());
							return new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
						}
					}
				}

				if (compareResult == originalIdentify)
				{
					// Success is reported by echoing the configuration back as an
					// InstantConfigurationRecord.
					return new InstantConfigurationRecord(null, configuration);
				}
			}
			else
			{
				if (isDHCPOff == 1)
					return new InstantConfigurationRecord(null, configuration);
			}

			return new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
		}

		/// <summary>
		/// Reads the unit's software version from the identify XML; false when the device does not
		/// answer, the version is missing or it does not parse.
		/// </summary>
		public static bool TryGetVersionFromIdentuftRequest(string IP, bool isHttps, out Version unitVersion)
		{
			unitVersion = null;
			string compareIdentify = string.Empty;
			try
			{
				compareIdentify = GetIdentifyResponse(IP, isHttps);

				if (string.IsNullOrEmpty(compareIdentify))
					return false;

				var identifyXml = new System.Xml.XmlDocument();
				// A null resolver stops the XML loader from resolving external resources
				// referenced by the device reply.
				identifyXml.XmlResolver = null;
				identifyXml.LoadXml(compareIdentify);

				var tagsList = identifyXml.GetElementsByTagName("Name");
				var valuesList = identifyXml.GetElementsByTagName("Value");
				var retVal = string.Empty;

				// Name and Value elements are paired by position; if STD_SW_VERSION appears more
				// than once, the last match wins.
				for (int i = 0; i < tagsList.Count; i++)
				{
					if (tagsList[i].InnerText == "STD_SW_VERSION")
						retVal = valuesList[i].InnerText;
				}

				if (string.IsNullOrEmpty(retVal))
					return false;

				return Version.TryParse(retVal, out unitVersion);
			}
			catch (Exception ex)
			{
				LogDebug(ex.ToString());

				// A certificate trust error is rethrown so callers can tell it from an unreachable
				// device.
				if (ex is Data.Exceptions.ErrorException)
					throw ex;

				return false;
			}
		}

		/// <summary>
		/// Opens a short session on the device, reads the requested configuration parameters,
		/// closes the session, and returns the first reply record or an error record.
		/// </summary>
		public static FENROBEXRecordBase GetConfigurations(string ip,
			 List<ConfigurationParameterBase> configurationsList,
			 string userName, string password, ProtocolMapping protocolMapping,
			 bool isEnableHttps)
		{
			FENROBEXRecordBase getConfigRecord = null;
			try
			{
				Guid sessionId = Guid.Empty;
				var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);

				var openSessionReqStr = CreateOpenSessionRequest(userName, password, fenrobexRequest, protocolMapping);

				string openSessionResultStr;
				try
				{
					openSessionResultStr = SendRequestToDevice(ip, openSessionReqStr);
				}
				catch (Exception ex)
				{
					LogDebug(ex.ToString());
					return new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
				}

				FENROBEXResponse openSessionRes = PQZxmlReader.ReadMessage(openSessionResultStr, protocolMapping, false) as FENROBEXResponse;
				if (openSessionRes.RecordsCount == 0)
				{
					return new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
				}

				FENROBEXRecordBase responseBase = openSessionRes.GetRecord(0);
				if (responseBase is ErrorRecord)
				{
					return responseBase;
				}

				OperationResponseRecord operationResponse = responseBase as OperationResponseRecord;
				if (operationResponse == null)
				{
					return new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
				}

				if (operationResponse.Status != PQZStatus.OK)
				{
					return new ErrorRecord(null, operationResponse.Status);
				}

				string opensSessionIDStr = string.Empty;
				if (!operationResponse.OperationConfigurationResult.TryGetConfigurationValue<string>(StandardConfigurationEnum.WEB_SOCKET_SESSION_ID, out opensSessionIDStr))
				{
					return new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
				}

				// A session ID that fails to parse leaves Guid.Empty for the read and close
				// requests.
				Guid.TryParse(opensSessionIDStr, out sessionId);

				fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), sessionId);

				GetInstantConfigurationRecord configRecord = new GetInstantConfigurationRecord(null, configurationsList);

				fenrobexRequest.AddRecord(configRecord);

				openSessionReqStr = PQZxmlWriter.WriteMessage(fenrobexRequest, true, protocolMapping, false);
				try
				{
					openSessionResultStr = SendRequestToDevice(ip, openSessionReqStr);
				}
				catch (Exception ex)
				{
					LogDebug(ex.ToString());
					return new ErrorRecord(null, PQZStatus.UnitIsNotResponding);
				}

				FENROBEXResponse getConfigRes = PQZxmlReader.ReadMessage(openSessionResultStr, protocolMapping, false) as FENROBEXResponse;
				if (getConfigRes.RecordsCount == 0)
				{
					return new ErrorRecord(null, PQZStatus.Undefined);
				}

				// Kept before closing, so a failed close request does not change the result.
				getConfigRecord = getConfigRes.GetRecord(0);


				// Close open session
				fenrobexRequest = CreateCloseSessionRequest(sessionId);

				openSessionReqStr = PQZxmlWriter.WriteMessage(fenrobexRequest, true, null, false);
				try
				{
					openSessionResultStr = SendRequestToDevice(ip, openSessionReqStr);
				}
				catch (Exception)
				{

				}
			}
			catch (Exception ex)
			{
				LogDebug(ex.ToString());
				getConfigRecord = new ErrorRecord(null, PQZStatus.Undefined);
			}
			return getConfigRecord;
		}

		/// <summary>
		/// Puts the session ID both in the request header and in the WEB_SOCKET_SESSION_ID
		/// parameter of the CLOSE_SESSION record.
		/// </summary>
		private static FENROBEXRequest CreateCloseSessionRequest(Guid sessionID)
		{
			ConfigurationParameterAndValueContainer configCon = new ConfigurationParameterAndValueContainer();
			configCon.AddParamWithValue(StandardConfigurationEnum.WEB_SOCKET_SESSION_ID, sessionID.ToString());
			OperationRequestRecord operRecord = new OperationRequestRecord(null, OperationType.CLOSE_SESSION, configCon);

			FENROBEXRequest pqzRequest = new FENROBEXRequest(Guid.NewGuid(), sessionID);

			pqzRequest.AddRecord(operRecord);

			return pqzRequest;
		}

		/// <summary>
		/// POSTs the XML as UTF-8 text/plain through the 50 second client; a non-success HTTP
		/// status gives an empty string, while exceptions propagate to the Polly policies in
		/// SendRequestToDevice.
		/// </summary>
		private static async System.Threading.Tasks.Task<string> MakeHttpRequest(Uri uri, string request)
		{
			ServicePointManager.Expect100Continue = false;
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
			var response = await _client.PostAsync(uri, new StringContent(request, System.Text.Encoding.UTF8, "text/plain"));
			if (response.IsSuccessStatusCode)
			{
				return await response.Content.ReadAsStringAsync();
			}

			return string.Empty;
		}

		/// <summary>
		/// Tries HTTPS with retries, then falls back to one plain HTTP post; returns an empty
		/// string when the whole chain fails.
		/// </summary>
		private static string SendRequestToDevice(string ip, string requestXMl, TimeSpan? timeout = null)
		{
			string openSessionResultStr = string.Empty;
			var httpsUriStr = string.Format(XML_URL_PATTERN_HTTPS, ip);
			var httpUriStr = string.Format(XML_URL_PATTERN_HTTP, ip);

			// Retries on HttpRequestException or an empty reply: two more tries, waiting 2 s
			// before the first (2 × 1) and 4 s before the second (2 × 2), so three HTTPS attempts
			// in all.
			var httpRetryPolicy = Policy.Handle<HttpRequestException>().OrResult<string>(r => string.IsNullOrEmpty(r)).WaitAndRetryAsync(2, rc => TimeSpan.FromSeconds(2 * rc));

			// The fallback takes over after an empty result or any exception except a certificate
			// trust failure; with a trust failure the retries still run, the final exception is
			// not handled, and the outcome becomes a captured failure.
			var res = Policy.HandleResult<string>(s => string.IsNullOrEmpty(s)).Or<Exception>(e => !(e.InnerException is WebException && ((WebException)e.InnerException).Status == WebExceptionStatus.TrustFailure))
				.FallbackAsync(async t => await MakeHttpRequest(new Uri(httpUriStr), requestXMl)).WrapAsync(httpRetryPolicy)
				.ExecuteAndCaptureAsync(async () =>
						await MakeHttpRequest(new Uri(httpsUriStr), requestXMl)).Result;

			// A captured failure, such as the trust case, gives an empty string instead of an
			// exception.
			if (res.Outcome == OutcomeType.Failure)
				return string.Empty;

			openSessionResultStr = res.Result;

			return openSessionResultStr;
		}

		/// <summary>
		/// Appends an unencrypted OPEN_SESSION record with the credentials to the given request and
		/// returns it as XML.
		/// </summary>
		private static string CreateOpenSessionRequest(string userName, string password, FENROBEXRequest req, ProtocolMapping protocolMapping)
		{
			ConfigurationParameterAndValueContainer openSessionCongif = new ConfigurationParameterAndValueContainer();
			openSessionCongif.AddParamWithValue(StandardConfigurationEnum.GATEWAY_DATA_ENCRYPTION, false);
			openSessionCongif.AddParamWithValue(StandardConfigurationEnum.GATEWAY_USER_NAME, userName);
			openSessionCongif.AddParamWithValue(StandardConfigurationEnum.GATEWAY_PASSWORD, password);
			OperationRequestRecord openSessionRec = new OperationRequestRecord(null, OperationType.OPEN_SESSION, openSessionCongif);

			req.AddRecord(openSessionRec);

			return PQZxmlWriter.WriteMessage(req, true, null, false);

		}
	}
}
