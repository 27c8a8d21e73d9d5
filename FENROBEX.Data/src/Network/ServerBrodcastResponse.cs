/*
 * Holds one server's broadcast reply as decoded by NetworkUtils.TryGetServerInfo. URL prefers a
 * resolved HostName and falls back to IP.
 */
namespace FENROBEX.Data.Network
{
	public class ServerBrodcastResponse
	{
		public string URL
		{
			get
			{
				if(!string.IsNullOrEmpty(HostName))
				{
					return HostName;
				}

				return IP;
			}
		}
		public string IP { get; set; }
		public string Name { get; set; }
		public System.Version Version { get; set; }
		public string UpdateNumber { get; set; }

		public ServerBrodcastResponse(string IP,
									  string name,
		                              string version,
									  int port, 
									  bool isHttps, 
									  string machineName,
									  string updateNumber = "")
		{
			this.Port = port;
			this.IsHttps = isHttps;
			this.IP = IP;
			// The version string must parse as a System.Version, or the constructor throws.
			this.Version = new System.Version(version);
			this.Name = name;
			this.MachineName = machineName;
			this.UpdateNumber = updateNumber;
		}

		public int Port { get; set; }
		public string HostName { get; set; }		
		public bool IsHttps { get; private set; }
		public string GetURLWithPort()
		{
			if (this.Port <= 0)
			{
				return this.URL + "/FENROBEX5";
			}

			return this.URL + ":" + this.Port + "/FENROBEX5";			
		}
		public string MachineName { get; set; }
	}
}
