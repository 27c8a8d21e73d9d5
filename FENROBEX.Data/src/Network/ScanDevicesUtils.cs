/*
 * Finds devices on this host's IPv4 networks by UDP broadcast, and compares device type strings.
 * BroadcastToSelectedNetwork sends a fixed 12-byte request from each local IPv4 address on port
 * 885. It gathers the raw replies for each address within a short window, and only after all
 * addresses are done passes each one to TryParseDevice. TryParseDevice reads the IP, the MAC and
 * NUL-separated text fields. IsTheSameGenerationOrType is separate from the scan.
 */
using FENROBEX.Data.Device;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace FENROBEX.Data.Network
{
	public static class ScanDevicesUtils
	{ /*This stuff is taken from the G4 settings!*/		
		private const string SIGNATURE = "ElG4BPro";
		private const int PORT = 885;
		private const int SEND_TIMEOUT = 2000;
		private const int RECEIVE_TIMEOUT = 2000;
		private const string G4_FIX = "G4_Fix";
		private const string G4_FIX_00 = "G4400";
		private const string G4_FIX_10 = "G4410";
		private const string G4_FIX_20 = "G4420";
		private const string G4_FIX_30 = "G4430";
		private const string G4_PORTABLE = "G4_Portable";
		private const string G4_PORTABLE_3 = "G3500";
		private const string G4_PORTABLE_4 = "G4500";
		private const string PURE_3_PHASE_DEVICE = "Pure 3ph";
		private const string PURE_3_PHASE_DEVICE_2 = "Pure 3phase";

		public static async Task<IEnumerable<PhysicalDevice>> BroadcastToSelectedNetwork()
			
		{
			// The request is 4 header bytes followed by the 8 ASCII signature bytes, and byte 1
			// holds the total length, 12.
			byte[] request = new byte[SIGNATURE.Length + 4];
			request[0] = 0x00;
			request[1] = 12;
			request[2] = 0x01;
			request[3] = 0x01; //Requsting Ack!

			byte[] signature = Encoding.ASCII.GetBytes(SIGNATURE);
			for (int i = 4; i < (SIGNATURE.Length + 4); i++)
			{
				request[i] = signature[i - 4];
			}

			// Raw replies from every interface are stored here and parsed only after all addresses
			// have been scanned.
			var dtaaArray = new List<byte[]>();
			var devices = new HashSet<PhysicalDevice>();

			Stopwatch stopWatch = new Stopwatch();
			stopWatch.Start();
			bool done = false;
			var data = new byte[1024];
			try
			{			
				var hostName = Dns.GetHostName();				
				var addrs = Dns.GetHostAddresses(hostName);
				foreach (var addr in addrs)
				{
					if (addr.AddressFamily == AddressFamily.InterNetwork)
					{
						// The stopwatch and the done flag restart for each address, so each
						// interface gets its own listening window.
						stopWatch.Reset();
						stopWatch.Start();
						done = false;
						IPEndPoint ipep = new IPEndPoint(addr, PORT);
						UdpClient udpClient;
						try
						{
							// Binding to the interface's own address on port 885 sends the
							// broadcast out through that interface. If the bind fails, for example
							// because the port is taken, that address is skipped.
							udpClient = new UdpClient(ipep);
						}
						catch (SocketException ex)
						{
							Trace.WriteLine(ex.Message);
							continue;
						}
						using (udpClient)
						{
							udpClient.EnableBroadcast = true;
							udpClient.Client.SendTimeout = SEND_TIMEOUT;
							udpClient.Client.ReceiveTimeout = RECEIVE_TIMEOUT;
							IPEndPoint broadcastEndpoint = new IPEndPoint(IPAddress.Broadcast, PORT);
							try
							{								
								await udpClient.SendAsync(request, request.Length, broadcastEndpoint);
							}
							catch
							{
								continue;
							}
																					
							var firstPart = true;
							while (!done)
							{
								try
								{
									data = udpClient.Receive(ref ipep);
								}
								catch (SocketException ex)
								{
									if (ex.SocketErrorCode == SocketError.TimedOut)
									{
										done = true;
									}
								}								

								// The first datagram read after sending is always dropped,
								// whatever it contains.
								if (!firstPart)
								{
									// Only replies longer than 31 bytes are kept, because the
									// parser reads fixed fields up to byte 30 and text from byte
									// 31 onward.
									if (!done && data.Length > 31)
									{ // Name and generation..	
										try
										{											
											dtaaArray.Add(data);
										}
										catch (Exception ex)
										{
											Trace.TraceError(ex.Message);
										}
									}									
								}
								firstPart = false;

								var elapsed = stopWatch.Elapsed;
								// The window is checked only after Receive returns, and each call
								// can block for up to 2000 ms, so one interface can take close to
								// twice SEND_TIMEOUT.
								if (SEND_TIMEOUT < elapsed.TotalMilliseconds)
								{
									done = true;
									stopWatch.Stop();
									break;
								}
							}
						}
					}
				}
														
				foreach(var dt in dtaaArray)
				{
					if (TryParseDevice(dt, out var physDev))
					{
						devices.Add(physDev);	
					}
				}					
			}
			catch (Exception ex)
			{
				// An exception that escapes the scan loop skips parsing, so the caller gets an
				// empty set instead of an error.
				Trace.WriteLine(ex.Message);
			}			

			return devices;
		}

		private static bool TryParseDevice(byte[] data, out PhysicalDevice device)
		{	
			device = null;
			if (data == null)
			{
				return false;
			}
			
			if(data.Length < 31)
			{
				return false;
			}
			
			try
			{
				// Bytes 13 to 16 give the IPv4 address, so 10, 0, 0, 5 becomes 10.0.0.5. Bytes 25
				// to 30 give a MAC written as dot-separated uppercase hex pairs.
				var mac = $"{data[25]:X2}.{data[26]:X2}.{data[27]:X2}.{data[28]:X2}.{data[29]:X2}.{data[30]:X2}";
				var ip = $"{(int)data[13]}.{(int)data[14]}.{(int)data[15]}.{(int)data[16]}";
				var temp = Encoding.UTF8.GetString(data, 31, data.Length - 31);
				// For example, "Meter\0G4500\0" splits into Meter, G4500 and an empty third field,
				// so hardware becomes empty rather than Not available. Text with no NUL makes
				// values[1] throw, and the method returns false.
				var values = temp.Split('\0');

				var name = values[0];
				var generation = values[1];
				var hardware = "Not available";
				if (values.Length > 2)
				{ // Additional data!
					hardware = values[2];
				}

				device = new PhysicalDevice(ip, name, generation, hardware, mac);
				return true;
			}
			catch (Exception)
			{				
				return false;
			}			
		}

		

		/// <summary>
		/// Checks whether the type reported by a physical device matches the device type configured in SCADA.
		/// </summary>
		/// <param name="deviceScadaType">Device type configured in SCADA.</param>
		/// <param name="physicalType">Type reported by the physical device.</param>
		/// <returns>True if both belong to the same generation or type.</returns>
		public static bool IsTheSameGenerationOrType(string deviceScadaType, string physicalType)
		{
			try
			{
				// Comparisons are exact and case-sensitive. A type outside the three named
				// families matches when physicalType contains it, so G4 matches G4500. A null
				// argument on the default path throws, and the method returns false.
				switch (deviceScadaType)
				{
					case G4_FIX:
						switch (physicalType)
						{
							case G4_FIX_10:
							{
								return true;
							}
							case G4_FIX_20:
							{
								return true;
							}
							case G4_FIX_30:
							{
								return true;
							}
							case G4_FIX_00:
							{
								return true;
							}
						}

						return false;
					case G4_PORTABLE:
						switch (physicalType)
						{
							case G4_PORTABLE_4:
							{
								return true;
							}
							case G4_PORTABLE_3:
							{
								return true;
							}
						}

						return false;
					case "Pure_3_Phase":
						if (physicalType == PURE_3_PHASE_DEVICE 
							|| physicalType == PURE_3_PHASE_DEVICE_2)
						{
							return true;
						}

						return false;
					default:
						return physicalType.Contains(deviceScadaType);
				}
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
