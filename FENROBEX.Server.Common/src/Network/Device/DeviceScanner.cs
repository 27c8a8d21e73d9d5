using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;

namespace FENROBEX.Server.Common.Network.Device
{
	/// <summary>
	/// Scans the local network for G4000 devices.
	/// </summary>
	public class DeviceScanner
	{
		/// <summary>
		/// Signature for G4000 Detection
		/// </summary>
		internal static string SIGNATURE = "ElG4BPro";

		/// <summary>
		/// Default port to use for scans.
		/// </summary>
		private const int DEFAULT_PORT = 885;

		/// <summary>
		/// Length of time to wait for a response to the scan.
		/// </summary>
		private readonly TimeSpan DEFAULT_RESPONSE_TIMEOUT = TimeSpan.FromSeconds(3);

		/// <summary>
		/// the port we will use to send and receive.
		/// </summary>
		private int _Port;

		/// <summary>
		/// Constructor; sets up scanner to use default port.
		/// </summary>
		public DeviceScanner()
			: this(DEFAULT_PORT)
		{

		}

		/// <summary>
		/// Constructor; allows specification of alternate port.
		/// </summary>
		/// <param name="port">Alternate port to use for broadcast.</param>
		public DeviceScanner(int port)
		{
			_Port = port;
		} // end ctor


		/// <summary>
		/// Scans the local network for available G4000 devices.
		/// </summary>
		/// <returns>list of available G4000 devices.</returns>
		public List<DeviceInfo> ScanNetwork()
		{
			return ScanNetwork(DEFAULT_RESPONSE_TIMEOUT);
		} // end public function ScanNetwork()

		/// <summary>
		/// Scans the local network for available G4000 devices with an alternate response time out.
		/// Note: A shorter timeout means a faster scan, but a more likely chance that it will fail to 
		///       find available devices.  However, setting too high a timeout may result in too many
		///       devices being detected. Real world values appear to be in the 3-6 second range.
		/// </summary>
		/// <param name="Timeout">How long to wait for responses.</param>
		/// <returns>A list of avaiable devices.</returns>
		public List<DeviceInfo> ScanNetwork(TimeSpan Timeout)
		{
			/// <summary>
			/// Collection of devices discovered.  We use a dictionary so that we don't
			/// end up with multiple devices (we've seen this behaviour sometimes).
			/// </summary>
			Dictionary<IPAddress, DeviceInfo> lstDevices = new Dictionary<IPAddress, DeviceInfo>();
			Socket broadcastSocket = null;
			Socket receiveSocket = null;

			Stopwatch received = new Stopwatch();
			received.Start();

			try
			{
				/// <summary>
				/// Build a buffer with the signature we're sending with room for the extra characters
				/// required for the scan operation.
				/// </summary>
				byte[] signature = new byte[SIGNATURE.Length + 4];

				// required for device search
				signature[0] = 0x00;
				signature[1] = 0x0c;
				signature[2] = 0x01;
				signature[3] = 0x01;

				/// <summary>
				/// Copy the signature bytes that we need.
				/// </summary>
				byte[] sigBytes = new byte[SIGNATURE.Length];
				// One byte per character, so the copy below reads exactly SIGNATURE.Length bytes.
				sigBytes = Encoding.ASCII.GetBytes(SIGNATURE);
				for (int idx = 4; idx < SIGNATURE.Length + 4; ++idx)
				{
					signature[idx] = sigBytes[idx - 4];
				}

				/// <summary>
				/// Socket for dealing with incoming data.
				/// </summary>
				receiveSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				IPEndPoint receiveEP = new IPEndPoint(IPAddress.Any, _Port);
				// Replies are expected on the same port the request is broadcast to, from any
				// local interface.
				receiveSocket.Bind(receiveEP);
				// Timeout is in milliseconds here, e.g. 3 seconds becomes 3000.
				receiveSocket.ReceiveTimeout = (int)Timeout.TotalMilliseconds;

				// We need an EndPoint that we can pass to the socket.
				// When we read some data, the parameter given is updated with the details of that endpoint.
				EndPoint receiveEndpoint = receiveEP;

				/// <summary>
				/// Buffer for returned data.
				/// </summary>
				byte[] data = new byte[128];

				/// <summary>
				/// Socket used for broadcast.  We need to create this one - otherwise we'll find that our
				/// receive socket receives the packet we sent, and believes that is a response to a 
				/// connection request (rather than the request itself).
				/// </summary>
				broadcastSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				broadcastSocket.EnableBroadcast = true;
				broadcastSocket.Connect(new IPEndPoint(IPAddress.Broadcast, _Port));
				broadcastSocket.Send(signature);

				/// <summary>
				/// Receive until we time out (indicated by an exception).
				/// </summary>
				int size = 0;
				bool timeout = false;
				#region while (size > 0 && !timeout)
				do
				{
					try
					{
						// ReceiveFrom overwrites receiveEndpoint with the sender of each packet.
						size = receiveSocket.ReceiveFrom(data, ref receiveEndpoint);
					}
					// if we time out, catch it.
					catch (SocketException socketEx)
					{
						if (socketEx.SocketErrorCode == SocketError.TimedOut)
						{
							timeout = true;
						}
					}

					/// <summary>
					/// If got a packet, add the device to the list.
					/// </summary>
					if (size > (SIGNATURE.Length + 4))
					{
						DeviceInfo device = DeviceInfo.Parse(data);
						// Keying by address means repeated replies from one device replace each
						// other instead of adding entries.
						lstDevices[device.IPAddress] = device;
						// The elapsed time is only checked after a valid reply, and each receive
						// can wait a full Timeout. With 3 seconds, a reply at 2.9 s leads to one
						// more wait, so the scan can take about 5.9 s.
						if (received.Elapsed > Timeout)
						{
							timeout = true;
						}
					} // end if size is > expected
				} while (size > 0 && !timeout);
				#endregion while (size > 0 && !timeout)
			}
			catch (Exception ex)
			{
				// Any failure discards the devices already found.
				throw new Exception("Failed to scan local network for G4000 devices.", ex);
			}
			finally
			{
				// Cleanup.
				try
				{
					// Either socket can still be null if setup failed early; the empty catch
					// absorbs that as well.
					broadcastSocket.Close();
				}
				// we're not really concerned about exceptions here.
				catch { }

				try
				{
					receiveSocket.Close();
				}
				// we're not really concerned about exceptions here.
				catch { }
			}

			List<DeviceInfo> list = new List<DeviceInfo>();
			foreach (KeyValuePair<IPAddress, DeviceInfo> entry in lstDevices)
			{
				list.Add(entry.Value);
			};

			return list;
		} // end function ScanNetwork
	} // end class DeviceScanner
} // end namespace
