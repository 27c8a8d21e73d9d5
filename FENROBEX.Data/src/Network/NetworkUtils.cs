using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;


namespace FENROBEX.Data.Network
{
	/// <summary>
	/// Discovery on the local IPv4 network: clients broadcast a request to BROADCAST_RECIVE_PORT
	/// and collect the replies built by CreateBroadcastResponse.
	/// </summary>
	public static class NetworkUtils
	{
		public const int BROADCAST_RECIVE_PORT = 888;
		public const int BROADCAST_SEND_PORT = 887;
		public const string SCADA_SIGNATURE = "ElFENROBEX5";

		private const int Timeout = 60000;
		public const int DEFAULT_RESPONSE_TIMEOUT_MSC = 3000;
		private const int DEFAULT_SEND_TIMEOUT_MSC = 2000;
		private const byte PROTOCOL_VERSION = 3;
		private const byte RESPONSE_CODE = 2;
		private const int DEFAULT_HTTP_PORT = 80;		

		/// <summary>
		/// Returns false only when binding the port fails with address-in-use or access-denied; any
		/// other socket error still counts as usable.
		/// </summary>
		public static bool TryPortNumber(int port)
		{
			try
			{
				// The client binds to the port on all interfaces and is released at once, so the
				// port is only probed, not held.
				using (new TcpClient(new IPEndPoint(IPAddress.Any,port)))
				{
					return true;
				}
			}
			catch (SocketException ex)
			{
				if ((ex.SocketErrorCode == SocketError.AddressAlreadyInUse) ||
					(ex.SocketErrorCode == SocketError.AccessDenied))
				{
					return false;
				}
			}

			return true;
		}

		public static string CreateURLWithPort(string url, int port)
		{			
			// UriBuilder keeps the scheme, host and path; setting Port replaces any port already
			// present in the URL.
			var builder = new UriBuilder(url) { Port = port };
			return builder.Uri.ToString();
		}

		/// <summary>
		/// Method that checks the given URL for existing port.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <returns>True if URL contains the port, False - if not. If exeption occurs returns false.</returns>
		public static bool DoesURLContainPort(string url)
		{
			try
			{
				var uri = new Uri(url);
				if (uri.Scheme == Uri.UriSchemeHttps)
				{ // https:// traffic
					if (uri.Port != 443)
					{ // if HTTPS had specified different port
						return true;
					}
				}
				else
				{ // http:// traffic
					// Port is -1 for schemes with no known default, so such URLs report no port.
					if (uri.Port >= 0 && uri.Port != DEFAULT_HTTP_PORT)
					{
						return true;
					}
				}
			}
			catch (Exception)
			{
			}

			// Reached for default ports and for any URL that fails to parse.
			return false;
		}

		public static bool IsHttps(string url)
		{			
			// Throws UriFormatException on a relative or malformed URL; callers must pass an
			// absolute URL.
			var uri = new Uri(url);
			return ((uri.Scheme == Uri.UriSchemeHttps) ? true : false);
		}

		public static string GetLocalURL()
		{
			var localIp = LocalIPAddress();
			if (localIp == null)
			{
				return "Uknown";
			}
			else
			{				
				return localIp.ToString();
			}
		}

		private static IPAddress LocalIPAddress()
		{
			if (!NetworkInterface.GetIsNetworkAvailable())
			{
				return null;
			}

			// Only the first IPv4 address is used, so on multi-homed hosts the result depends on
			// DNS order.
			return Dns.GetHostEntry(Dns.GetHostName())
				.AddressList
				.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
		}

		/// <summary>
		/// Used to determine if the received brodcast data is a valid request for the PQSCADA service
		/// </summary>
		public static bool IsPQSCADABroadcast(byte[] brodcast)
		{			
			byte[] bSignature = new byte[SCADA_SIGNATURE.Length];
			// A request is 4 header bytes plus the 6 signature bytes, 10 in total; anything
			// shorter is rejected before indexing.
			if (brodcast.Length < SCADA_SIGNATURE.Length + 4)
			{
				return false;
			}
			// Responses carry RESPONSE_CODE (2) here, so this keeps servers from treating each
			// other's replies as requests.
			if (brodcast[3] != 0x01) //Only requests have this byte set to 1
			{
				return false;
			}

			Array.Copy(brodcast, 4, bSignature, 0, SCADA_SIGNATURE.Length);
			var sig = Encoding.ASCII.GetString(bSignature);
			if (sig.Equals(SCADA_SIGNATURE) == false)
			{
				return false;
			}

			return true;
		}

		public static byte[] CreateBroadcastRequest()
		{
			// Layout must match IsPQSCADABroadcast: byte 3 is the request flag and bytes 4 to 9
			// hold the signature.
			byte[] data = new byte[SCADA_SIGNATURE.Length + 0x04];
			byte[] signature = Encoding.ASCII.GetBytes(SCADA_SIGNATURE);

			data[0] = 0x00;
			data[1] = 0x0C;
			data[2] = 0x01;
			data[3] = 0x01; //Requsting Ack!

			for (int i = 4; i < (signature.Length + 4); i++)
			{
				data[i] = signature[i - 4];
			}

			return data;
		}

		/// <summary>
		/// Creates a response to a broadcast. This is called only by the service when it receives a broadcast and only
		/// if the broadcast is a valid one. Must be backwards compatible. 
		/// Format of the response: As plain as it gets
		/// [2 bytes] package length
		/// [1 bytes] version of the protocol - right now 3
		/// [1 byte] code of the response - 2 == a response to a request
		/// [6 bytes] signature. Must be ElFENROBEX5
		/// [4*2 bytes] version
		/// [4 bytes] Server port as int32
		/// [1 byte] is https - 1 is true and 0 false
		/// [2+N bytes] Name of the scada server - dynamically len
		/// [2+N bytes] MachineName - dynamic len
		/// [8 bytes] update number
		/// </summary>
		public static byte[] CreateBroadcastResponse(string serverName, System.Version version,
		                                             int scadaPort, bool isHttps, string machineName,
													 string updateNumber)
		{
			byte[] signature = Encoding.ASCII.GetBytes(SCADA_SIGNATURE);
			byte[] name = Encoding.UTF8.GetBytes(serverName);
			byte[] mName = Encoding.UTF8.GetBytes(machineName);			
			int lName = name.Length;

			// Example: serverName "A" and machineName "PC" give 2+1+1+6+8+4+1+3+4+8 = 38 bytes.
			int size = 2 /*for the total response len*/
					   + 1 /*Protocol version*/
					   + 1 /*Response code*/
					   + SCADA_SIGNATURE.Length
					   + 3 * 2 + 2 /*Version. We have 3 numbers + major revision is a short for some reason!*/
					   + 4 /*scada port - int32*/
					   + 1 /*is ssl???1 if true*/
					   + 2 + lName /*Name*/
					   + 2 + mName.Length /*Machine Name. We have to prepend the length as first 2 bytes!*/
					   + 8 /*Update number - last 8 bytes of the response only */ ;

			byte[] resp = new byte[size];

			// The length is written with BitConverter, so it uses the sender's byte order,
			// little-endian on common hardware; readers use BitConverter too.
			byte[] totalLen = BitConverter.GetBytes((short)size);
			resp[0] = totalLen[0];
			resp[1] = totalLen[1];

			resp[2] = PROTOCOL_VERSION;
			resp[3] = RESPONSE_CODE;

			for (int i = 4; i < (signature.Length + 4); i++)
			{
				resp[i] = signature[i - 4];
			}


			int pos = SCADA_SIGNATURE.Length + 4;

			byte[] major = BitConverter.GetBytes((short)version.Major);
			byte[] majorRevision = BitConverter.GetBytes((short)version.Minor);
			byte[] build = BitConverter.GetBytes((short)version.Build);
			byte[] minorRev = BitConverter.GetBytes((short)version.MinorRevision);

			resp[pos] = major[0];
			resp[pos + 1] = major[1];			
			// Build is written at offset 2 and Minor at 4; TryGetServerInfo reads offset 4
			// as minor, so this order is part of the wire format and must not change.
			resp[pos + 2] = build[0];
			resp[pos + 3] = build[1];
			resp[pos + 4] = majorRevision[0];
			resp[pos + 5] = majorRevision[1];
			resp[pos + 6] = minorRev[0];
			resp[pos + 7] = minorRev[1];

			pos = pos + 8;
			byte[] port = BitConverter.GetBytes(scadaPort);
			for (int i = 0; i < port.Length; i++)
			{
				resp[pos + i] = port[i];
			}

			pos = pos + 4;
			resp[pos] = (byte)(isHttps == true ? 0x01 : 0x00);

			// Name lengths are cast to short, so each name must stay under 32768 UTF-8 bytes.
			byte[] sizeOfName = BitConverter.GetBytes((short)lName);
			resp[pos + 1] = sizeOfName[0];
			resp[pos + 2] = sizeOfName[1];

			int index = pos + 3;
			for (var i = index; i <= (index + lName - 1); i++)
			{
				resp[i] = name[i - index];
			}

			index = index + name.Length;
			byte[] sMachineNameLen = BitConverter.GetBytes((short)mName.Length);
			resp[index] = sMachineNameLen[0];
			resp[index + 1] = sMachineNameLen[1];
			index = index + 2;
			int endPosOfMachineName = index - 1;
			// The copy stops 8 bytes before the end, leaving exactly the update-number slot.
			for (var i = index; i <= (resp.Length - 9); i++)
			{
				resp[i] = mName[i - index];
				endPosOfMachineName = i;
			}

			byte[] bUpdateNum = Encoding.UTF8.GetBytes(updateNumber);
			// Only the first 8 bytes of the UTF-8 update number fit; shorter values leave the rest
			// zero.
			for (int i = endPosOfMachineName + 1, j = 0; i < resp.Length && j < bUpdateNum.Length; i++, j++)
			{
				resp[i] = bUpdateNum[j];
			}

			return resp;
		}

		/// <summary>
		/// Scan all NICs for broadcast responses from the 888 port of the machine
		/// </summary>
		/// <param name="errorLog">Called with the error message if the scan fails.</param>
		/// <param name="sendBroadCastPort">Port used for the backup local scan.</param>
		/// <param name="timeoutInMSec">Time to wait for responses.</param>
		/// <returns>The servers that responded.</returns>
		public static List<ServerBrodcastResponse> ScanNetworks(Action<string> errorLog,
		                                                        int sendBroadCastPort = BROADCAST_RECIVE_PORT,
		                                                        int timeoutInMSec = DEFAULT_RESPONSE_TIMEOUT_MSC)
		{
			// A HashSet drops repeated replies only if ServerBrodcastResponse defines equality;
			// otherwise each reply is kept.
			var responses = new HashSet<ServerBrodcastResponse>();
			bool needLocalScan = false;
			try
			{
				var hostName = Dns.GetHostName();				
				var addrs = Dns.GetHostAddresses(hostName);
				foreach (var addr in addrs)
				{					
					// Only IPv4 addresses can send to IPAddress.Broadcast.
					if (addr.AddressFamily.ToString() == "InterNetwork") /*We are scanning only the IPV4 net*/
					{
						// Binding to each local address sends the broadcast out of that interface;
						// binding to the send port means two scans at once would collide with
						// AddressAlreadyInUse.
						using (var udpClient = new UdpClient(new IPEndPoint(addr, BROADCAST_SEND_PORT))) 
							/*Otherwise acts as localhost!*/
						{
							udpClient.EnableBroadcast = true;

							IPEndPoint broadcastEndpoint = new IPEndPoint(IPAddress.Broadcast, BROADCAST_RECIVE_PORT);
							udpClient.Client.SendTimeout = DEFAULT_SEND_TIMEOUT_MSC;
							udpClient.Client.ReceiveTimeout = timeoutInMSec;
							var data = CreateBroadcastRequest();
							udpClient.Send(data, data.Length, broadcastEndpoint);
							WaitForBroadCastResponse(timeoutInMSec, responses, udpClient);
						}
					}
				}
			}
			catch (SocketException sex)
			{
				// Only HostUnreachable triggers the fallback; other socket errors end the scan
				// silently without a log call.
				if (sex.SocketErrorCode == SocketError.HostUnreachable)
				{
					needLocalScan = true;
				}
			}
			catch (Exception ex)
			{
				if (errorLog != null)
				{
					errorLog(ex.Message);
				}
			}

			if (needLocalScan)
			{ /*Backup scanning as if we are on localhost*/
				GetLocalScadaIP(responses, sendBroadCastPort, DEFAULT_SEND_TIMEOUT_MSC, timeoutInMSec);	
			}

			// Addresses scanned before an exception keep their replies, so a partial result can be
			// returned.
			return new List<ServerBrodcastResponse>(responses);
		}

		private static void WaitForBroadCastResponse(int timeoutInMSec, 
													 HashSet<ServerBrodcastResponse> responses, 
													 UdpClient udpClient)
		{
			Stopwatch sw = null;
			var done = false;
			sw = new Stopwatch();
			sw.Start();
			try
			{
				while (!done)
				{
					try
					{
						IPEndPoint ipep = null;
						// ReceiveTimeout is the whole response timeout, so one quiet period ends
						// the wait.
						byte[] data = udpClient.Receive(ref ipep);
						try
						{
							ServerBrodcastResponse sr;							
							// A malformed reply is logged and skipped so the remaining replies are
							// still read.
							if (TryGetServerInfo(data, ipep, out sr))
							{
								responses.Add(sr);
							}
						}
						catch (Exception ex)
						{
							Trace.TraceError(ex.Message);
						}
					}
					catch (SocketException sex)
					{
						if (sex.SocketErrorCode == SocketError.TimedOut)
						{
							done = true;
						}
					}

					var elapsed = sw.Elapsed;
					// The stopwatch caps total time even when replies keep arriving faster than
					// the receive timeout.
					if (elapsed.TotalMilliseconds > timeoutInMSec)
					{
						done = true;
						sw.Stop();
						break;
					}
				}// while (!done)
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (sw != null)
				{
					sw.Stop();
				}
			}
		}

		/// <summary>
		/// Backup scan used when the host is unreachable: broadcasts without binding to a specific local address.
		/// </summary>
		/// <param name="responses">Collects the servers that responded.</param>
		/// <param name="listenPort">Port the broadcast is sent to.</param>
		/// <param name="sendTimeout">Send timeout in milliseconds.</param>
		/// <param name="responseTimeout">Time to wait for responses in milliseconds.</param>
		private static void GetLocalScadaIP(HashSet<ServerBrodcastResponse> responses, 
											int listenPort, int sendTimeout, int responseTimeout)
		{
			try
			{
				// Unbound socket: the OS picks the source address and port.
				using (var udpClient = new UdpClient(AddressFamily.InterNetwork)) /*Otherwise acts as localhost!*/
				{
					udpClient.EnableBroadcast = true;

					IPEndPoint broadcastEndpoint = new IPEndPoint(IPAddress.Broadcast, listenPort);
					udpClient.Client.SendTimeout = sendTimeout;
					udpClient.Client.ReceiveTimeout = responseTimeout;
					var data = CreateBroadcastRequest();
					udpClient.Send(data, data.Length, broadcastEndpoint);
					WaitForBroadCastResponse(responseTimeout, responses, udpClient);
				}
			}
			catch (Exception)
			{
			}
		}

		private static bool TryGetServerInfo(byte[] response, 
											 IPEndPoint ipep, 
											 out ServerBrodcastResponse resp)
		{
			resp = null;
			try
			{
				// Minimum is the 10-byte header and signature plus the 8 version bytes that
				// follow.
				if (response.Length < 4 + SCADA_SIGNATURE.Length + 10)
				{
					return false;
				}

				if (response[2] != PROTOCOL_VERSION)
				{
					return false;
				}

				if (response[3] != RESPONSE_CODE)
				{
					return false;
				}

				//check the signature
				byte[] bSignature = new byte[SCADA_SIGNATURE.Length];
				for (int i = 4; i < (4 + (SCADA_SIGNATURE.Length)); i++)
				{
					bSignature[i - 4] = response[i];
				}

				var sig = Encoding.ASCII.GetString(bSignature);
				if (sig != SCADA_SIGNATURE)
				{
					return false;
				}

				int ipos = 4 + SCADA_SIGNATURE.Length;
				short major = BitConverter.ToInt16(response, ipos);
				// Minor is read from offset +4 and build from +2, matching the order written by
				// CreateBroadcastResponse.
				short minor = BitConverter.ToInt16(response, ipos + 4);
				short build = BitConverter.ToInt16(response, ipos + 2);
				short revision = BitConverter.ToInt16(response, ipos + 6);

				var version = new Version(major, minor, build, revision);

				var machineName = string.Empty;
				ipos = ipos + 8;
				int port = BitConverter.ToInt32(response, ipos);
				bool isHttps = (response[ipos + 4] == 0x01) ? true : false;
				int npos = ipos + 5;
				// The first length-prefixed string is the server name on the wire but is stored as
				// machineName, and the second the other way round; the constructor arguments
				// follow this swap.
				short nlen = BitConverter.ToInt16(response, npos);
				if (nlen > 0)
				{
					// Bounds check lets a truncated packet yield an empty name instead of failing.
					if (npos + 1 + nlen <= response.Length)
					{
						var bName = new byte[nlen];
						Array.Copy(response, npos + 2, bName, 0, nlen);
						machineName = Encoding.UTF8.GetString(bName);
					}
				}

				var serverName = string.Empty;
				short machineNameLen = 0;
				var posMachineName = npos + 2 + nlen;
				if (posMachineName < response.Length)
				{
					machineNameLen = BitConverter.ToInt16(response, posMachineName);
					if (posMachineName + 1 + machineNameLen <= response.Length)
					{
						var bmachineName = new byte[machineNameLen];
						Array.Copy(response, posMachineName + 2, bmachineName, 0, machineNameLen);
						serverName = Encoding.UTF8.GetString(bmachineName);
					}
				}

				var updNum = string.Empty;
				try
				{
					if (version >= new Version(1, 0, 5, 22))
					{
						var len = response.Length - (posMachineName + 2 + machineNameLen);
						if (len > 0)
						{							
							// An 8-byte tail may be an older double-encoded number or an 8-byte
							// text number; the value range decides which.
							if (len == 8)
							{ // Old version.
								try
								{
									var lastVersionNumber = BitConverter.ToDouble(response, response.Length - 8);

									// UTF-8 digits read as a double give a tiny positive value, so
									// this range marks text.
									if ((lastVersionNumber > 0) && (lastVersionNumber < 0.1))
									{										
										byte[] bUpdNum = new byte[len];
										Array.Copy(response, posMachineName + 2 + machineNameLen, bUpdNum, 0, len);
										updNum = Encoding.UTF8.GetString(bUpdNum);
									}
									else if ((version > new Version(1, 0, 5, 22)) || (lastVersionNumber >= 2.7 && lastVersionNumber <= 100))
									{
										updNum = lastVersionNumber.ToString();
									}
								}
								catch (Exception)
								{

								}
							}
							else
							{ // New version
								byte[] bUpdNum = new byte[len];
								Array.Copy(response, posMachineName + 2 + machineNameLen, bUpdNum, 0, len);
								updNum = Encoding.UTF8.GetString(bUpdNum);
							}							
						}
					}
				}
				catch (Exception)
				{

				}

				// Reached for any reply that passes the header checks, even when a later field
				// failed to parse.
				resp = new ServerBrodcastResponse(ipep.Address.ToString(),
				                                  machineName,
												  version.ToString(), 
												  port, 
												  isHttps, 
												  serverName,
												  updNum);
				try
				{
					var urlPrefix = "http://";
					if (isHttps)
					{
						urlPrefix = "https://";
					}

					// Reverse lookup of the advertised name; if it fails, HostName stays null and
					// URL falls back to the IP.
					var url = new Uri(urlPrefix + serverName + ":" + port + "/FENROBEX5");
					var hostEntr = Dns.GetHostEntry(url.Host);
					resp.HostName = hostEntr.HostName;
				}
				catch (Exception)
				{

				}
			}
			catch (Exception)
			{
			}

			// Also returns true when an exception left resp null; callers then add null to the
			// set.
			return true;
		}

		#region Email validation		
		/// <summary>
		/// Unicode domains are converted to ASCII first so the pattern below, which is ASCII-only,
		/// can accept them.
		/// </summary>
		public static bool IsValidEmail(string strIn)
		{
			// Return true if strIn is in valid e-mail format.
			var invalid = false;
			if (String.IsNullOrEmpty(strIn))
				return false;
			try
			{
				// Use exception handling to catch any unexpected problems.
				// Set a timeout interval of 0.2 seconds.
				strIn = Regex.Replace(strIn,
									  @"(@)(.+)$",
									  DomainMapper,
									  RegexOptions.None,
									  TimeSpan.FromMilliseconds(200));
			}
			catch (RegexMatchTimeoutException)
			{
				// An error timeout has occurrred.
				return false;
			}
			// Return false if strIn is not parseable.
			if (invalid)
				return false;

			// Next we'll use a regular expression to make sure that the address looks valid.
			try
			{
				// Set a timeout interval of 0.25 seconds for the match attempt.				
				return Regex.IsMatch(strIn,
						  @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
						  @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
						  RegexOptions.IgnoreCase,
						  TimeSpan.FromMilliseconds(250));
			}
			catch (RegexMatchTimeoutException)
			{
				return false;
			}
		}

		private static string DomainMapper(Match match)
		{
			// IDN maps Unicode domain names to ASCII
			var idn = new IdnMapping();

			// Group 1 is the @ sign and group 2 everything after it.
			string domainName = match.Groups[2].Value;
			try
			{
				// An unconvertible domain is left as is and then fails the pattern check.
				domainName = idn.GetAscii(domainName);
			}
			catch (ArgumentException)
			{
			}

			return match.Groups[1].Value + domainName;
		}
#endregion
	}
}
