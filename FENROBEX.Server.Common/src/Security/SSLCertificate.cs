namespace FENROBEX.Server.Common.Security
{
	/// <summary>
	/// Provides methods to bind a certificate
	/// </summary>
	public static class SSLCertificate
	{
		// HTTPAPI_VERSION struct
		/// <summary>
		/// https://msdn.microsoft.com/en-us/library/windows/desktop/aa364718(v=vs.85).aspx
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 2)]
		public struct HTTPAPI_VERSION
		{
			/// <summary>
			/// Indicates the major version number.
			/// </summary>
			public ushort HttpApiMajorVersion;
			/// <summary>
			/// Indicates the minor version number.
			/// </summary>
			public ushort HttpApiMinorVersion;
			/// <summary>
			/// Ctor
			/// </summary>
			/// <param name="majorVersion">major version</param>
			/// <param name="minorVersion">minor version</param>
			public HTTPAPI_VERSION(ushort majorVersion, ushort minorVersion)
			{
				this.HttpApiMajorVersion = majorVersion;
				this.HttpApiMinorVersion = minorVersion;
			}
		}

		// HTTP_SERVICE_CONFIG_ID enum
		/// <summary>
		/// https://msdn.microsoft.com/en-us/library/windows/desktop/aa364499(v=vs.85).aspx
		/// </summary>
		private enum HTTP_SERVICE_CONFIG_ID
		{
			/// <summary>
			/// A listener configuration that contains a list of IP addresses used to register an HTTP SSL listener
			/// This setting's enum value is zero
			/// </summary>
			HttpServiceConfigIPListenList = 0,
			/// <summary>
			/// A listener configuration that maps an SSL certificate to an IP-address port.
			/// This setting is used to bind a certificate.
			/// This setting's enum value is one
			/// </summary>
			HttpServiceConfigSSLCertInfo,
			/// <summary>
			/// A listener configuration that contains a list of cached URL Access Control Lists (ACLs) used to register an HTTP listener.
			/// This setting's enum value is two
			/// </summary>
			HttpServiceConfigUrlAclInfo,
			/// <summary>
			/// This is delimitator
			/// </summary>
			HttpServiceConfigMax
		}

		// HTTP_SERVICE_CONFIG_IP_LISTEN_PARAM struct
		/// <summary>
		/// https://msdn.microsoft.com/en-us/library/windows/desktop/aa364502(v=vs.85).aspx
		/// </summary>
		public struct HTTP_SERVICE_CONFIG_IP_LISTEN_PARAM
		{
			/// <summary>
			/// Indicates the size of the address that the AddrList field references.
			/// </summary>
			public ushort AddrLength;
			/// <summary>
			/// A pointer to a SOCKADDR that contains an IP address and port number
			/// </summary>
			public System.IntPtr pAddress;
		}

		// HTTP_SERVICE_CONFIG_SSL_KEY struct
		/// <summary>
		/// https://msdn.microsoft.com/en-us/library/windows/desktop/aa364509(v=vs.85).aspx
		/// </summary>
		public struct HTTP_SERVICE_CONFIG_SSL_KEY
		{
			/// <summary>
			/// A pointer to an IPv4 (SOCKADDR_IN) or IPv6 (SOCKADDR_IN6) address structure that specifies an IP address and port pair to which to bind the certificate.
			/// </summary>
			public System.IntPtr pIpPort;
		}

		// HTTP_SERVICE_CONFIG_SSL_PARAM struct
		/// <summary>
		/// https://msdn.microsoft.com/en-us/library/windows/desktop/aa364510(v=vs.85).aspx
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		private struct HTTP_SERVICE_CONFIG_SSL_PARAM
		{
			/// <summary>
			/// Specifies the length, in bytes, of the SHA-1 hash value of the certificate that the pSslHash field references.
			/// </summary>
			public int SslHashLength;
			/// <summary>
			/// A pointer to the SHA-1 hash value of the certificate.
			/// </summary>
			public System.IntPtr pSslHash;
			/// <summary>
			/// The application ID used for certificate access. Allows an application in session 0 to access a certificate provisioned 
			/// for the currently logged in user but owned by the SSL module.
			/// </summary>
			public System.Guid AppId;
			/// <summary>
			/// A pointer to a null-terminated string that contains the name of a certificate store where the certificate is stored.
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			public string pSslCertStoreName;
			/// <summary>
			/// Specifies which attributes of the certificate to check.
			/// </summary>
			public uint DefaultCertCheckMode;
			/// <summary>
			/// Indicates the number of milliseconds during which HTTP.sys uses the cached certificate verification attributes it has previously retrieved.
			/// If the revocation freshness interval elapses, HTTP.sys attempts to update the attributes.
			/// </summary>
			public int DefaultRevocationFreshnessTime;
			/// <summary>
			/// Indicates the amount of time, in milliseconds, that HTTP.sys waits for the following operations to complete:
			/// 1. Retrieving the certificate revocation list.
			/// 2. Checking the revocation status of the signature path of the client certificate.
			/// 3. Checking the constraints of the Issuer The AC- If the revocation check times out, HTTP.sys rejects the client certificate.
			/// </summary>
			public int DefaultRevocationUrlRetrievalTimeout;
			/// <summary>
			/// DefaultSslCtlIdentifier of the HTTP_SERVICE_CONFIG_SSL_PARAM structure provide compatibility with earlier API, 
			/// but contain no valid data and should be set to NULL.
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			public string pDefaultSslCtlIdentifier;
			/// <summary>
			/// DefaultSslCtlIdentifier of the HTTP_SERVICE_CONFIG_SSL_PARAM structure provide compatibility with earlier API, 
			/// but contain no valid data and should be set to NULL.
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			public string pDefaultSslCtlStoreName;
			/// <summary>
			/// Value that specifies whether default certificate checking is enabled for SSL connections. 
			/// </summary>
			public uint DefaultFlags;
		}

		// HTTP_SERVICE_CONFIG_SSL_SET struct (not documented by us found at https://github.com/dotnet/corefx/blob/master/src/Common/src/Interop/Windows/HttpApi/Interop.HttpSetServiceConfigurationSslSettings.cs)
		/// <summary>
		/// Structure required for binding a certificate
		/// </summary>
		private struct HTTP_SERVICE_CONFIG_SSL_SET
		{
			/// <summary>
			/// refer to above struct
			/// </summary>
			public HTTP_SERVICE_CONFIG_SSL_KEY KeyDesc;
			/// <summary>
			/// refer to above struct
			/// </summary>
			public HTTP_SERVICE_CONFIG_SSL_PARAM ParamDesc;
		}

		// method fields
		/// <summary>
		/// specifies that the caller will be using HTTP Server API version 1.0.
		/// </summary>
		public const uint HTTP_INITIALIZE_CONFIG = 0x00000002;
		/// <summary>
		/// If the flag is set HTTP.sys uses a client issuer list to determine a site while processing an IP-based HTTPS request.
		/// </summary>
		public const uint HTTP_SERVICE_CONFIG_SSL_FLAG_USE_DS_MAPPER = 0x00000001;
		/// <summary>
		/// If the flag is set HTTP.sys requires client certificate authentication. 
		/// </summary>
		public const uint HTTP_SERVICE_CONFIG_SSL_FLAG_NEGOTIATE_CLIENT_CERT = 0x00000002;
		/// <summary>
		/// If the flag is set HTTP.sys sends raw client certificate information to HTTP.sys request queues.
		/// </summary>
		public const uint HTTP_SERVICE_CONFIG_SSL_FLAG_NO_RAW_FILTER = 0x00000004;
		/// <summary>
		/// no data error code
		/// </summary>
		private static int NOERROR = 0x0;
		/// <summary>
		/// already exists error code
		/// </summary>
		private static int ERROR_ALREADY_EXISTS = 0xB7;
		/// <summary>
		/// Initializes the HTTP Server API. Applications must call this function before calling any other HTTP Server API functions.
		/// https://msdn.microsoft.com/en-us/library/windows/desktop/aa364448(v=vs.85).aspx
		/// </summary>
		[System.Runtime.InteropServices.DllImport("httpapi.dll", SetLastError = true)]
		public static extern uint HttpInitialize(HTTPAPI_VERSION Version, uint Flags, System.IntPtr pReserved);
		/// <summary>
		/// Performs the specified configuration operation, overwrite existing config if it exists.
		/// Strongly see https://msdn.microsoft.com/en-us/library/windows/desktop/aa364495(v=vs.85).aspx
		/// </summary>
		[System.Runtime.InteropServices.DllImport("httpapi.dll", SetLastError = true)]
		private static extern uint HttpSetServiceConfiguration(System.IntPtr ServiceIntPtr, HTTP_SERVICE_CONFIG_ID ConfigId, System.IntPtr pConfigInformation, int ConfigInformationLength, System.IntPtr pOverlapped);
		/// <summary>
		/// Removes a configuration setting.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("httpapi.dll", SetLastError = true)]
		private static extern uint HttpDeleteServiceConfiguration(System.IntPtr ServiceIntPtr, HTTP_SERVICE_CONFIG_ID ConfigId, System.IntPtr pConfigInformation, int ConfigInformationLength, System.IntPtr pOverlapped);
		/// <summary>
		/// Called once for each call to the HttpInitialize function when the application is through using HTTP Server API functions.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("httpapi.dll", SetLastError = true)]
		public static extern uint HttpTerminate(uint Flags, System.IntPtr pReserved);
		/// <summary>
		/// Bind a certificate, if it exists overwrite it
		/// These code is copied from https://msdn.microsoft.com/en-us/library/windows/desktop/aa364652(v=vs.85).aspx and modified
		/// </summary>
		/// <param name="ipAddress">ip of the service</param>
		/// <param name="port">port of the service</param>
		/// <param name="hash">a byte array that is the service certificate hash, can get by X509Certificate.GetCertHash()</param>
		public static void BindCertificate(string ipAddress, int port, byte[] hash)
		{
			// The status starts as success so that a failed HttpInitialize is the only way to
			// reach the throw below without touching the configuration.
			uint retVal = (uint)NOERROR;
			// Declare version
			var httpApiVersion = new HTTPAPI_VERSION(1, 0);
			// Initialize http api
			retVal = HttpInitialize(httpApiVersion, HTTP_INITIALIZE_CONFIG, System.IntPtr.Zero);
			// is http api init succeeded
			if (NOERROR == retVal)
			{
				//initializing the key desc
				var ssl_set = new HTTP_SERVICE_CONFIG_SSL_SET();
				// Every field left unset here stays zero or null, so the CTL identifier and CTL
				// store name pointers reach HTTP.sys as null.
				var ssl_key = new HTTP_SERVICE_CONFIG_SSL_KEY();
				// A fresh struct per call means no hash pointer or store name survives from an
				// earlier binding.
				var ssl_param = new HTTP_SERVICE_CONFIG_SSL_PARAM();
				// convert ip address
				var ipNetAddress = System.Net.IPAddress.Parse(ipAddress);
				// connect
				var endPoint = new System.Net.IPEndPoint(ipNetAddress, port);
				// make address
				var socketAddress = endPoint.Serialize();
				// SocketAddress is a managed object with no stable address, so its bytes are
				// copied into a plain array that can be pinned and handed to native code.
				var socketAddressIntPtr = new byte[socketAddress.Size];
				// connect its intptr
				System.Runtime.InteropServices.GCHandle address = System.Runtime.InteropServices.GCHandle.Alloc(socketAddressIntPtr, System.Runtime.InteropServices.GCHandleType.Pinned);
				// The copy length is socketAddress.Size, which depends on the family: an IPv4
				// endpoint gives a shorter buffer than an IPv6 one, so the buffer always matches
				// the address that was parsed.
				for (int i = 0; i < socketAddress.Size; i++)
				{
					// The pinned buffer must hold the final bytes before the pointer is taken and
					// the struct is marshalled, otherwise HTTP.sys would read zeros.
					socketAddressIntPtr[i] = socketAddress[i];
				}
				// save connection in both addresses
				ssl_key.pIpPort = address.AddrOfPinnedObject();

				//initializing the param desc
				var certHashHandle = System.Runtime.InteropServices.GCHandle.Alloc(hash, System.Runtime.InteropServices.GCHandleType.Pinned);
				// An empty AppId is passed through unchanged; HTTP.sys records whatever GUID is
				// given with the binding.
				ssl_param.AppId = System.Guid.Empty;
				ssl_param.DefaultCertCheckMode = 0;
				// Only the client certificate negotiation flag is set; the DS mapper and raw
				// filter flags stay off.
				ssl_param.DefaultFlags = HTTP_SERVICE_CONFIG_SSL_FLAG_NEGOTIATE_CLIENT_CERT;
				ssl_param.DefaultRevocationFreshnessTime = 0;
				ssl_param.DefaultRevocationUrlRetrievalTimeout = 0;
				// StoreName.My.ToString() yields the enum member name, so the binding points at
				// the store of that name and the certificate must be installed there for HTTP.sys
				// to find it by hash.
				ssl_param.pSslCertStoreName = System.Security.Cryptography.X509Certificates.StoreName.My.ToString();
				ssl_param.pSslHash = certHashHandle.AddrOfPinnedObject();
				// The length comes from the array itself, so a 20-byte SHA-1 hash from GetCertHash
				// gives 20; a hash of another length is passed on as it is.
				ssl_param.SslHashLength = hash.Length;
				//save these in main structure
				ssl_set.ParamDesc = ssl_param;
				// Structs are copied on assignment, so the key and param must be fully filled in
				// before they are stored into ssl_set; later changes to ssl_key or ssl_param would
				// not reach it.
				ssl_set.KeyDesc = ssl_key;

				//allocate memory for main structure
				System.IntPtr pSslInformation = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_SSL_SET)));
				// fDeleteOld is false because the block was just allocated and holds no earlier
				// marshalled strings. Marshalling allocates native copies of the LPWStr store
				// name, and FreeCoTaskMem below frees only the outer block, not those strings.
				System.Runtime.InteropServices.Marshal.StructureToPtr(ssl_set, pSslInformation, false);
				// register the certificate settings
				retVal = HttpSetServiceConfiguration(System.IntPtr.Zero, HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo, pSslInformation, System.Runtime.InteropServices.Marshal.SizeOf(ssl_set), System.IntPtr.Zero);
				// if it already exists, delete the old value, set newly added value 
				if (ERROR_ALREADY_EXISTS == retVal)
				{
					// The same block serves as the delete key; only the IP and port part
					// identifies the existing binding, so an older binding is replaced whatever
					// its hash was.
					retVal = HttpDeleteServiceConfiguration(System.IntPtr.Zero, HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo, pSslInformation, System.Runtime.InteropServices.Marshal.SizeOf(ssl_set), System.IntPtr.Zero);
					// If the delete fails, its error code replaces ERROR_ALREADY_EXISTS and is
					// what the caller sees.
					if (NOERROR == retVal)
					{
						// The set is retried only once; a second failure is reported through
						// retVal like any other error.
						retVal = HttpSetServiceConfiguration(System.IntPtr.Zero, HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo, pSslInformation, System.Runtime.InteropServices.Marshal.SizeOf(ssl_set), System.IntPtr.Zero);
					}
				}
				// free used memory
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pSslInformation);
				// The pinned handles are freed only after the native calls are done, because
				// HTTP.sys reads through pIpPort and pSslHash during them. An exception thrown
				// between Alloc and here leaves both handles pinned and the CoTaskMem block
				// unfreed.
				address.Free();
				// An exception from IPAddress.Parse or the endpoint constructor comes after
				// HttpInitialize, so in that case HttpTerminate is skipped.
				certHashHandle.Free();
				// call clean up function
				HttpTerminate(HTTP_INITIALIZE_CONFIG, System.IntPtr.Zero);
			}
			// if an exception occurs while creating a certificate, throw it directly as an exception
			if (NOERROR != retVal)
			{
				// Convert.ToInt32 throws OverflowException for codes above int.MaxValue, so such a
				// status would surface as that exception, not as a Win32Exception.
				throw new System.ComponentModel.Win32Exception(System.Convert.ToInt32(retVal));
			}
		}
		/// <summary>
		/// Null the certificate binding information in the http service address
		/// These code is copied from https://msdn.microsoft.com/en-us/library/windows/desktop/aa364652(v=vs.85).aspx and modified
		/// </summary>
		/// <param name="ipAddress">ip of the service</param>
		/// <param name="port">port of the service</param>
		/// <param name="hash">a byte array that is the service certificate hash, can get by X509Certificate.GetCertHash()</param>
		public static void DeleteBind(string ipAddress, int port, byte[] hash)
		{
			// This follows the same sequence as BindCertificate; only the delete call differs, and
			// the hash and param fields are filled in the same way.
			uint retVal = (uint)NOERROR;
			// Declare version
			var httpApiVersion = new HTTPAPI_VERSION(1, 0);
			// Initialize http api
			retVal = HttpInitialize(httpApiVersion, HTTP_INITIALIZE_CONFIG, System.IntPtr.Zero);
			// is http api init succeeded
			if (NOERROR == retVal)
			{
				//initializing the key desc
				var ssl_set = new HTTP_SERVICE_CONFIG_SSL_SET();
				// The struct starts zeroed, so any pointer not set below goes to native code as
				// null.
				var ssl_key = new HTTP_SERVICE_CONFIG_SSL_KEY();
				// Only the key part is needed to find the binding; the param fields are filled in
				// anyway so the whole struct can be marshalled the same way as for a bind.
				var ssl_param = new HTTP_SERVICE_CONFIG_SSL_PARAM();
				// convert ip address
				var ipNetAddress = System.Net.IPAddress.Parse(ipAddress);
				// connect
				var endPoint = new System.Net.IPEndPoint(ipNetAddress, port);
				// make address
				var socketAddress = endPoint.Serialize();
				// The buffer is sized from the serialized endpoint, so its size follows the
				// address family that was parsed.
				var socketAddressIntPtr = new byte[socketAddress.Size];
				// connect its intptr
				System.Runtime.InteropServices.GCHandle address = System.Runtime.InteropServices.GCHandle.Alloc(socketAddressIntPtr, System.Runtime.InteropServices.GCHandleType.Pinned);
				// The bytes are copied into the pinned array before its address is taken and
				// marshalled.
				for (int i = 0; i < socketAddress.Size; i++)
				{
					// The handle was pinned before this copy, so the address taken from it
					// afterwards stays valid.
					socketAddressIntPtr[i] = socketAddress[i];
				}
				// save connection in both addresses
				ssl_key.pIpPort = address.AddrOfPinnedObject();

				//initializing the param desc
				var certHashHandle = System.Runtime.InteropServices.GCHandle.Alloc(hash, System.Runtime.InteropServices.GCHandleType.Pinned);
				ssl_param.AppId = System.Guid.Empty;
				ssl_param.DefaultCertCheckMode = 0;
				ssl_param.DefaultFlags = HTTP_SERVICE_CONFIG_SSL_FLAG_NEGOTIATE_CLIENT_CERT;
				ssl_param.DefaultRevocationFreshnessTime = 0;
				ssl_param.DefaultRevocationUrlRetrievalTimeout = 0;
				ssl_param.pSslCertStoreName = System.Security.Cryptography.X509Certificates.StoreName.My.ToString();
				ssl_param.pSslHash = certHashHandle.AddrOfPinnedObject();
				ssl_param.SslHashLength = hash.Length;
				//save these in main structure
				ssl_set.ParamDesc = ssl_param;
				ssl_set.KeyDesc = ssl_key;

				//allocate memory for main structure
				System.IntPtr pSslInformation = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_SSL_SET)));
				// This allocates native copies of the string fields. Those copies are not released
				// by the FreeCoTaskMem that follows.
				System.Runtime.InteropServices.Marshal.StructureToPtr(ssl_set, pSslInformation, false);
				// delete the certificate settings
				retVal = HttpDeleteServiceConfiguration(System.IntPtr.Zero, HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo, pSslInformation, System.Runtime.InteropServices.Marshal.SizeOf(ssl_set), System.IntPtr.Zero);
				// free used memory
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pSslInformation);
				// Both handles are freed only after the delete has returned.
				address.Free();
				// If an exception is thrown before this point, the handles stay pinned and
				// HttpTerminate is not called.
				certHashHandle.Free();
				// call clean up function
				HttpTerminate(HTTP_INITIALIZE_CONFIG, System.IntPtr.Zero);
			}
			// if an exception occurs while creating a certificate, throw it directly as an exception
			if (NOERROR != retVal)
			{
				// Deleting a binding that does not exist returns a nonzero code, so it raises a
				// Win32Exception here.
				throw new System.ComponentModel.Win32Exception(System.Convert.ToInt32(retVal));
			}
		}
		/// <summary>
		/// Installs certificate to the system
		/// </summary>
		/// <param name="cerFileName">certificate file name</param>
		/// <param name="store">store name</param>
		/// <param name="location">store location</param>
		/// <param name="password">private key protection password</param>
		public static void InstallCertificate(string cerFileName, System.Security.Cryptography.X509Certificates.StoreName store, System.Security.Cryptography.X509Certificates.StoreLocation location, string password)
		{
			//load certificate
			var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(cerFileName, password, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet | (location == System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine ? System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet : System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.UserKeySet));
			//open store
			var certificateStore = new System.Security.Cryptography.X509Certificates.X509Store(store, location);
			// Loading the file persists the imported private key in the machine or user key set
			// that matches the store location.
			certificateStore.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
			//add to store
			certificateStore.Add(certificate);
			//close store
			certificateStore.Close();
		}
		/// <summary>
		/// Installs certificate to the system
		/// </summary>
		/// <param name="certificate">certificate</param>
		/// <param name="store">store name</param>
		/// <param name="location">store location</param>
		public static void InstallCertificate(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, System.Security.Cryptography.X509Certificates.StoreName store, System.Security.Cryptography.X509Certificates.StoreLocation location)
		{
			//open store
			var certificateStore = new System.Security.Cryptography.X509Certificates.X509Store(store, location);
			// ReadWrite is needed for Add; the store is not closed if Add throws.
			certificateStore.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
			//add to store
			certificateStore.Add(certificate);
			//close store
			certificateStore.Close();
		}
		/// <summary>
		/// Delete the certificate from the system
		/// </summary>
		/// <param name="cerFileName">certificate file name</param>
		/// <param name="store">store name</param>
		/// <param name="location">store location</param>
		/// <param name="password">private key protection password</param>
		public static void RemoveCertificate(string cerFileName, System.Security.Cryptography.X509Certificates.StoreName store, System.Security.Cryptography.X509Certificates.StoreLocation location, string password)
		{
			//load certificate
			var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(cerFileName, password);
			//open store with max perms
			var certificateStore = new System.Security.Cryptography.X509Certificates.X509Store(store, location);
			// MaxAllowed opens with the highest access the caller has; if that is read-only,
			// Remove throws.
			certificateStore.Open(System.Security.Cryptography.X509Certificates.OpenFlags.MaxAllowed);
			//remove from store
			certificateStore.Remove(certificate);
			//close store
			certificateStore.Close();
		}
		/// <summary>
		/// Delete the certificate from the system
		/// </summary>
		/// <param name="certificate">certificate</param>
		/// <param name="store">store name</param>
		/// <param name="location">store location</param>
		public static void RemoveCertificate(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, System.Security.Cryptography.X509Certificates.StoreName store, System.Security.Cryptography.X509Certificates.StoreLocation location)
		{
			//open store with max perms
			var certificateStore = new System.Security.Cryptography.X509Certificates.X509Store(store, location);
			// The certificate is matched by the store itself; if it is not present, Remove does
			// nothing.
			certificateStore.Open(System.Security.Cryptography.X509Certificates.OpenFlags.MaxAllowed);
			//remove from store
			certificateStore.Remove(certificate);
			//close store
			certificateStore.Close();
		}
		/// <summary>
		/// Its provide to check is there any certificate has hash of a given hash in local machine
		/// </summary>
		/// <param name="cerHash">hash string of cert</param>
		/// <param name="location">location of store</param>
		/// <returns>is store contains</returns>
		public static bool IsCertificateInstalled(string cerHash, System.Security.Cryptography.X509Certificates.StoreLocation  location)
		{
			// This overload opens the personal store at the given location, so certificates in
			// other stores are not found.
			var certificateStore = new System.Security.Cryptography.X509Certificates.X509Store(location);
			certificateStore.Open(System.Security.Cryptography.X509Certificates.OpenFlags.MaxAllowed);
			// FindByThumbprint compares against a hex string; the last argument false returns
			// expired or untrusted certificates too, so any match counts.
			var findCerts = certificateStore.Certificates.Find(System.Security.Cryptography.X509Certificates.X509FindType.FindByThumbprint, cerHash, false);
			// The store is closed before the result is read, and the result depends only on the
			// count, which is already fixed.
			certificateStore.Close();
			// An empty collection, meaning no match, gives false.
			return findCerts.Count > 0;
		}
		/// <summary>
		/// Its provide to check is there any certificate has hash of a given certificate in local machine
		/// </summary>
		/// <param name="certificate">cert</param>
		/// <param name="location">location of store</param>
		/// <returns>is store contains</returns>
		public static bool IsCertificateInstalled(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, System.Security.Cryptography.X509Certificates.StoreLocation location)
		{
			var certificateStore = new System.Security.Cryptography.X509Certificates.X509Store(location);
			certificateStore.Open(System.Security.Cryptography.X509Certificates.OpenFlags.MaxAllowed);
			// A null certificate throws NullReferenceException here after the store has been
			// opened, so the store is left open.
			var findCerts = certificateStore.Certificates.Find(System.Security.Cryptography.X509Certificates.X509FindType.FindByThumbprint, certificate.Thumbprint, false);
			certificateStore.Close();
			return findCerts.Count > 0;
		}
	}
}
