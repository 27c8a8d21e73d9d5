namespace FENROBEX.Data.Component
{
	using System;

	/// <summary>
	/// The class, that store the information, sended from Component to the device with handling new FTP account feature.
	/// </summary>
	public class ServerInfo
	{
		/// <summary>
		///  Gets the virtual name of the Server.
		/// </summary>
		/// <value>
		/// The name of the Server virtual.
		/// </value>
		public string ServerVirtualName { get; private set; }

		/// <summary>
		/// Gets the version of the Server.
		/// </summary>
		/// <value>
		/// The Server version.
		/// </value>
		public Version ServerVersion { get; private set; }

		/// <summary>
		/// Gets the unique identifier of the Server.
		/// </summary>
		/// <value>
		/// The Server unique identifier.
		/// </value>
		public Guid ServerGuid { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ServerInfo"/> class.
		/// </summary>
		/// <param name="serverVirtualName">Name of the Server virtual.</param>
		/// <param name="serverVersion">The Server version.</param>
		/// <param name="serverGuid">The Server unique identifier.</param>
		public ServerInfo(string serverVirtualName, Version serverVersion, Guid serverGuid)
		{
			// Values are stored as given; callers may pass a null name or version.
			this.ServerVirtualName = serverVirtualName;
			this.ServerVersion = serverVersion;
			this.ServerGuid = serverGuid;
		}
	}
}
