/*
 * Binds, unbinds and lists SSL certificate bindings for IP address and port pairs held by the
 * Windows HTTP server API, and finds a certificate in the local machine store by thumbprint. Each
 * public binding operation runs its work as a delegate inside CallHttpApi, which initializes the
 * API for configuration before the delegate and terminates it afterwards. The delegates build the
 * native key and parameter structures in unmanaged or pinned memory, call the httpapi.dll
 * configuration functions, and free that memory in finally blocks. Non-zero return codes become
 * Win32Exception through ThrowWin32ExceptionIfError, except for the codes each method checks
 * itself, such as 'already exists', 'not found' and 'no more items'.
 */
namespace FENROBEX.Data.Network.Certificate
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>Helper class to bind and unbind SSL certs with a IP address and port using http.sys. </summary>
    public static class HttpApiSslCert
    {
        /// <summary>The err o r_ alread y_ exists.</summary>
        private const uint ERROR_ALREADY_EXISTS = 183;

        /// <summary>The err o r_ fil e_ no t_ found.</summary>
        private const uint ERROR_FILE_NOT_FOUND = 2;

        /// <summary>The err o r_ insufficien t_ buffer.</summary>
        private const uint ERROR_INSUFFICIENT_BUFFER = 122;

        /// <summary>The err o r_ n o_ mor e_ items.</summary>
        private const int ERROR_NO_MORE_ITEMS = 259;       

        /// <summary>
        /// Success code for the native calls; ThrowWin32ExceptionIfError treats every other value
        /// as an error, and the enumeration loop in QuerySslCertificateInfo keeps going only while
        /// a call returns this value.
        /// </summary>
        const uint NOERROR = 0;

        /// <summary>
        /// Flag passed to both HttpInitialize and HttpTerminate so the API is set up, and later
        /// released, for configuration calls rather than for serving requests.
        /// </summary>
        public const uint HTTP_INITIALIZE_CONFIG = 0x00000002;
        /// <summary>
        /// Values for the DefaultFlags field of the SSL parameter block; BindCertificate writes 0
        /// to that field, so neither flag applies to the bindings it creates.
        /// </summary>
        public const uint HTTP_SERVICE_CONFIG_SSL_FLAG_NEGOTIATE_CLIENT_CERT = 0x00000002;
        public const uint HTTP_SERVICE_CONFIG_SSL_FLAG_NO_RAW_FILTER = 0x00000004;

        /// <summary>The http api version.</summary>
        private static readonly HTTPAPI_VERSION HttpApiVersion = new HTTPAPI_VERSION(1, 0);

        /// <summary>The http delete service configuration.</summary>
        /// <param name="serviceIntPtr">The service int ptr.</param>
        /// <param name="configId">The config id.</param>
        /// <param name="pConfigInformation">The p config information.</param>
        /// <param name="configInformationLength">Length of the config information.</param>
        /// <param name="pOverlapped">The p overlapped.</param>
        /// <returns>The http delete service configuration.</returns>
        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern uint HttpDeleteServiceConfiguration(
            IntPtr serviceIntPtr, 
            HTTP_SERVICE_CONFIG_ID configId, 
            IntPtr pConfigInformation, 
            int configInformationLength, 
            IntPtr pOverlapped);

        /// <summary>The http initialize.</summary>
        /// <param name="version">The version.</param>
        /// <param name="flags">The flags.</param>
        /// <param name="pReserved">The p reserved.</param>
        /// <returns>The http initialize.</returns>
        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern uint HttpInitialize(HTTPAPI_VERSION version, uint flags, IntPtr pReserved);

        /// <summary>The http query service configuration.</summary>
        /// <param name="serviceIntPtr">The service int ptr.</param>
        /// <param name="configId">The config id.</param>
        /// <param name="pInputConfigInfo">The p input config info.</param>
        /// <param name="inputConfigInfoLength">Length of the input config info.</param>
        /// <param name="pOutputConfigInfo">The p output config info.</param>
        /// <param name="outputConfigInfoLength">Length of the output config info.</param>
        /// <param name="pReturnLength">The p return length.</param>
        /// <param name="pOverlapped">The p overlapped.</param>
        /// <returns>The http query service configuration.</returns>
        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern uint HttpQueryServiceConfiguration(
            IntPtr serviceIntPtr, 
            HTTP_SERVICE_CONFIG_ID configId, 
            IntPtr pInputConfigInfo, 
            int inputConfigInfoLength,
            IntPtr pOutputConfigInfo, 
            int outputConfigInfoLength,
            [Optional] out int pReturnLength, 
            IntPtr pOverlapped);

        /// <summary>The http set service configuration.</summary>
        /// <param name="serviceIntPtr">The service int ptr.</param>
        /// <param name="configId">The config id.</param>
        /// <param name="pConfigInformation">The p config information.</param>
        /// <param name="configInformationLength">Length of the config information.</param>
        /// <param name="pOverlapped">The p overlapped.</param>
        /// <returns>The http set service configuration.</returns>
        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern uint HttpSetServiceConfiguration(
            IntPtr serviceIntPtr, 
            HTTP_SERVICE_CONFIG_ID configId, 
            IntPtr pConfigInformation,
            int configInformationLength, 
            IntPtr pOverlapped);

        /// <summary>The http terminate.</summary>
        /// <param name="Flags">The flags.</param>
        /// <param name="pReserved">The p reserved.</param>
        /// <returns>The http terminate.</returns>
        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern uint HttpTerminate(uint Flags, IntPtr pReserved);


        /// <summary>
        /// Searches the personal store of the local machine for a certificate with the given
        /// thumbprint and returns the first match, or null.
        /// </summary>
        public static X509Certificate2 GetCertificateFromThumbprint(string thumbprint)
        {
            // Any exception thrown while opening or searching the store is caught, and the method
            // then returns null the same way it does when nothing matches.
            try
            {
                X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadOnly);
                // With validOnly set to false, expired or untrusted certificates are matched as
                // well, so the caller gets a certificate even if it would fail chain validation.
                X509Certificate2Collection certificates = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                store.Close();

                if (certificates.Count > 0)
                {
                    // The loop body returns on its first pass, so only the first certificate in
                    // the collection is returned even when several match.
                    var  enumerator = certificates.GetEnumerator();

                    while (enumerator.MoveNext()) {
                        return enumerator.Current;
                    }
                }
                  
            }
            catch { }

            // Reached when no certificate matched or an exception was swallowed above.
            return null;
        }

        /// <summary>
        /// 認証書をバインドする。
        /// </summary>
        public static void BindCertificate(IPEndPoint ipPort, byte[] hash, StoreName storeName, Guid appId)
        {
            // Both arguments are checked before the API is initialized, so a null argument throws
            // ArgumentNullException without any native call being made.
            if (ipPort == null)
            {
                throw new ArgumentNullException("ipPort");
            }

            if (hash == null)
            {
                throw new ArgumentNullException("hash");
            }

            // All native work happens inside CallHttpApi, so HttpTerminate runs even if a step in
            // the delegate throws.
            CallHttpApi(
               () =>
               {
                   var sslSet = new HTTP_SERVICE_CONFIG_SSL_SET();
                   // The sockaddr bytes are pinned so the pointer stored in the key stays valid
                   // while http.sys reads the structure; the handle is freed in the finally block
                   // below.
                   GCHandle pinnedSockAddr = CreateSockaddrStructure(ipPort);
                   IntPtr pSockAddr = pinnedSockAddr.AddrOfPinnedObject();
                   var sslKey = new HTTP_SERVICE_CONFIG_SSL_KEY(pSockAddr);
                   var sslParam = new HTTP_SERVICE_CONFIG_SSL_PARAM();
                   // The hash array is pinned for the same reason: pSslHash is a raw address into
                   // it, and the garbage collector must not move the array before the set call
                   // finishes.
                   GCHandle pinnedSslHash = GCHandle.Alloc(hash, GCHandleType.Pinned);

                   sslParam.AppId = appId;
                   // The check mode, flags and revocation settings are all zero, so the binding
                   // uses default behaviour for each of them.
                   sslParam.DefaultCertCheckMode = 0;
                   sslParam.DefaultFlags = 0;
                   sslParam.DefaultRevocationFreshnessTime = 0;
                   sslParam.DefaultRevocationUrlRetrievalTimeout = 0;
                   // The store is passed by the name of the enum member, for example StoreName.My
                   // becomes the string "My".
                   sslParam.pSslCertStoreName = storeName.ToString();
                   sslParam.pSslHash = pinnedSslHash.AddrOfPinnedObject();
                   sslParam.SslHashLength = hash.Length;

                   sslSet.ParamDesc = sslParam;
                   sslSet.KeyDesc = sslKey;

                   // The structure is copied into unmanaged memory of exactly its marshalled size;
                   // fDeleteOld is false because the block is new and holds no earlier structure.
                   var ptrSslSet = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_SSL_SET)));
                   Marshal.StructureToPtr(sslSet, ptrSslSet, false);

                   try
                   {
                       // The first attempt simply adds the binding for this IP address and port.
                       uint retVal = HttpSetServiceConfiguration(
                           IntPtr.Zero,
                           HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
                           ptrSslSet,
                           Marshal.SizeOf(sslSet),
                           IntPtr.Zero);
                       // Any result other than 'already exists' ends the method here: success
                       // returns and any other error throws.
                       if (ERROR_ALREADY_EXISTS != retVal)
                       {
                           ThrowWin32ExceptionIfError(retVal);
                           return;
                       }

                       // When a binding already exists for the endpoint, it is deleted and the set
                       // is repeated, so calling this method replaces a binding instead of
                       // failing; an error from either call throws.
                       ThrowWin32ExceptionIfError(
                           HttpDeleteServiceConfiguration(
                           IntPtr.Zero,
                           HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo, 
                           ptrSslSet,
                           Marshal.SizeOf(sslSet),
                           IntPtr.Zero));
                       ThrowWin32ExceptionIfError(
                           HttpSetServiceConfiguration(
                           IntPtr.Zero,
                           HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo, 
                           ptrSslSet,
                           Marshal.SizeOf(sslSet),
                           IntPtr.Zero));
                   }
                   finally
                   {
                       // Unmanaged memory and both pinned handles are released on every path,
                       // including after an exception from the native calls.
                       Marshal.FreeCoTaskMem(ptrSslSet);
                       if (pinnedSslHash.IsAllocated)
                       {
                           pinnedSslHash.Free();
                       }

                       if (pinnedSockAddr.IsAllocated)
                       {
                           pinnedSockAddr.Free();
                       }
                   }
               });
        }

        /// <summary>The call http api.</summary>
        /// <param name="body">The body.</param>
        private static void CallHttpApi(Action body)
        {
            // If initialization fails, the exception is thrown before the body runs and
            // HttpTerminate is not called.
            ThrowWin32ExceptionIfError(HttpInitialize(HttpApiVersion, HTTP_INITIALIZE_CONFIG, IntPtr.Zero));
            try
            {
                body();
            }
            finally
            {
                // Termination always runs after the body and uses the same flag as the
                // initialization; its return value is not checked.
                HttpTerminate(HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
            }
        }

        /// <summary>The create sockaddr structure.</summary>
        /// <param name="ipEndPoint">The ip end point.</param>
        /// <returns>The create sockaddr structure.</returns>
        private static GCHandle CreateSockaddrStructure(IPEndPoint ipEndPoint)
        {
            // Serialize produces the raw sockaddr layout (family, port, address) that the native
            // key structure points to; an IPv4 endpoint serializes to 16 bytes.
            SocketAddress socketAddress = ipEndPoint.Serialize();
            var socketAddressBytes = new byte[socketAddress.Size];
            // The array is pinned before it is filled, and the handle goes back to the caller, who
            // must free it once the native call no longer needs the address.
            GCHandle pinnedSocketAddress = GCHandle.Alloc(socketAddressBytes, GCHandleType.Pinned);
            for (int i = 0; i < socketAddress.Size; i++)
            {
                socketAddressBytes[i] = socketAddress[i];
            }

            return pinnedSocketAddress;
        }

        /// <summary>
        ///     Unbinds a ssl certificate from a list of ports.
        /// </summary>
        /// <param name="ipPorts">The each ip:port to be used for unbind.</param>
        public static void DeleteCertificateBinding(params IPEndPoint[] ipPorts)
        {
            // With no endpoints, the method returns without initializing the API at all.
            if (ipPorts == null || ipPorts.Length == 0)
            {
                return;
            }

            CallHttpApi(
                () =>
                    {
                        // Each endpoint gets its own key structure, unmanaged block and pinned
                        // address, all released before the next endpoint is handled.
                        foreach (IPEndPoint ipPort in ipPorts)
                        {
                            // Only the key is filled in; the parameter part stays zeroed, because
                            // a delete identifies the binding by IP address and port alone.
                            var sslSet = new HTTP_SERVICE_CONFIG_SSL_SET();
                            GCHandle pinnedSslSet = CreateSockaddrStructure(ipPort);
                            IntPtr pSslSet = pinnedSslSet.AddrOfPinnedObject();
                            var sslKey = new HTTP_SERVICE_CONFIG_SSL_KEY(pSslSet);

                            sslSet.KeyDesc = sslKey;

                            IntPtr ptrSslSet = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_SSL_SET)));
                            Marshal.StructureToPtr(sslSet, ptrSslSet, false);

                            try
                            {
                                // Every failure from the delete, including the case where no
                                // binding exists for the endpoint, is caught and discarded, so the
                                // remaining endpoints are still processed and nothing is reported
                                // to the caller.
                                ThrowWin32ExceptionIfError(
                                    HttpDeleteServiceConfiguration(
                                        IntPtr.Zero, 
                                        HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo, 
                                        ptrSslSet, 
                                        Marshal.SizeOf(sslSet), 
                                        IntPtr.Zero));
                            }
                            catch { }
                            finally
                            {
                                Marshal.FreeCoTaskMem(ptrSslSet);
                                if (pinnedSslSet.IsAllocated)
                                {
                                    pinnedSslSet.Free();
                                }
                            }
                        }
                    });
        }

        /// <summary>
        ///     Queries and returns ssl certificate information for all ip:ports.
        /// </summary>
        /// <returns> The array of <see cref="SslCertificateInfo"/>.</returns>
        public static SslCertificateInfo[] QuerySslCertificateInfo()
        {
            // Collects one entry per binding found; it stays empty if the first query already
            // reports no more items.
            var result = new List<SslCertificateInfo>();

            CallHttpApi(
                () =>
                    {
                        uint retVal;
                        // Enumeration token: each query asks for the binding at position i,
                        // starting at 0.
                        uint i = 0;
                        do
                        {
                            var inputConfigInfoSet = new HTTP_SERVICE_CONFIG_SSL_QUERY();
                            // A 'next' query uses dwToken to pick the entry, unlike the exact
                            // query, which uses the key.
                            inputConfigInfoSet.QueryDesc = HTTP_SERVICE_CONFIG_QUERY_TYPE.HttpServiceConfigQueryNext;
                            inputConfigInfoSet.dwToken = i;

                            IntPtr pInputConfigInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_SSL_QUERY)));
                            Marshal.StructureToPtr(inputConfigInfoSet, pInputConfigInfo, false);
                            IntPtr pOutputConfigInfo = IntPtr.Zero;
                            int returnLength = 0;
                            try
                            {
                                int inputConfigInfoSetSize = Marshal.SizeOf(inputConfigInfoSet);
                                // The first call passes no output buffer and a length of 0, so it
                                // fails with 'insufficient buffer' and writes the required size
                                // into returnLength.
                                retVal = HttpQueryServiceConfiguration(
                                    IntPtr.Zero, HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo, 
                                    pInputConfigInfo, 
                                    inputConfigInfoSetSize, 
                                    pOutputConfigInfo, 
                                    returnLength, 
                                    out returnLength, 
                                    IntPtr.Zero);
                                // The end of the list leaves the do-while through break, so the
                                // loop condition is not reached for this code.
                                if (ERROR_NO_MORE_ITEMS == retVal)
                                {
                                    break;
                                }

                                // The buffer is sized from the length reported by the first call,
                                // and the same query is then repeated into it.
                                if (ERROR_INSUFFICIENT_BUFFER == retVal)
                                {
                                    pOutputConfigInfo = Marshal.AllocCoTaskMem(returnLength);

                                    try
                                    {
                                        retVal = HttpQueryServiceConfiguration(
                                            IntPtr.Zero, 
                                            HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo, 
                                            pInputConfigInfo, 
                                            inputConfigInfoSetSize, 
                                            pOutputConfigInfo, 
                                            returnLength, 
                                            out returnLength, 
                                            IntPtr.Zero);
                                        ThrowWin32ExceptionIfError(retVal);
                                        // The native structure is read out of the output buffer,
                                        // and the hash bytes and endpoint are copied into managed
                                        // objects before the buffer is freed at the end of this
                                        // block.
                                        var outputConfigInfoSet = (HTTP_SERVICE_CONFIG_SSL_SET)Marshal.PtrToStructure(
                                            pOutputConfigInfo, 
                                            typeof(HTTP_SERVICE_CONFIG_SSL_SET));

                                        var sslHash = new byte[outputConfigInfoSet.ParamDesc.SslHashLength];
                                        Marshal.Copy(outputConfigInfoSet.ParamDesc.pSslHash, sslHash, 0, sslHash.Length);

                                        Guid appId = outputConfigInfoSet.ParamDesc.AppId;
                                        string certStoreName = outputConfigInfoSet.ParamDesc.pSslCertStoreName;
                                        // The endpoint is rebuilt from the sockaddr pointed to by
                                        // the returned key, so an entry can be IPv4 or IPv6.
                                        var ipPort = ReadSockaddrStructure(outputConfigInfoSet.KeyDesc.pIpPort);

                                        var sslCertInfo = new SslCertificateInfo()
                                                              {
                                                                  AppId = appId, 
                                                                  Hash = sslHash, 
                                                                  StoreName = certStoreName, 
                                                                  IpPort = ipPort
                                                              };

                                        result.Add(sslCertInfo);

                                        // The token advances only after an entry has been read
                                        // successfully, and retVal is NOERROR at this point, so
                                        // the loop goes on. For example, with two bindings tokens
                                        // 0 and 1 produce entries, token 2 returns 'no more
                                        // items', and two entries are returned.
                                        i++;
                                    }
                                    finally
                                    {
                                        Marshal.FreeCoTaskMem(pOutputConfigInfo);
                                    }
                                }
                                else
                                {
                                    // Any other first-call result throws unless it is NOERROR, in
                                    // which case the loop repeats with the same token.
                                    ThrowWin32ExceptionIfError(retVal);
                                }
                            }
                            finally
                            {
                                // The input block is freed on each pass, whether the pass added an
                                // entry, broke out or threw.
                                Marshal.FreeCoTaskMem(pInputConfigInfo);
                            }
                        }
                        while (retVal == NOERROR);
                    });

            return result.ToArray();
        }

        /// <summary>
        ///     Queries and returns the current ssl certificate information
        ///     for the given ip:port.
        /// </summary>
        /// <param name="ipPort">Ip:port to call HttpQueryServiceConfiguration with.</param>
        /// <returns>Ssl certificate information.</returns>
        public static SslCertificateInfo QuerySslCertificateInfo(IPEndPoint ipPort)
        {
            // Set inside the delegate; the value that matters is the result field below, which
            // stays null unless a binding is found.
            uint retVal;
            SslCertificateInfo result = null;

            CallHttpApi(
                () =>
                    {
                        GCHandle pinnedSockAddr = CreateSockaddrStructure(ipPort);
                        IntPtr pSockAddr = pinnedSockAddr.AddrOfPinnedObject();
                        var sslKey = new HTTP_SERVICE_CONFIG_SSL_KEY(pSockAddr);
                        // An exact query selects the binding by the key built from the given
                        // endpoint, not by token.
                        var inputConfigInfoSet = new HTTP_SERVICE_CONFIG_SSL_QUERY()
                                                     {
                                                         QueryDesc = HTTP_SERVICE_CONFIG_QUERY_TYPE
                                                             .HttpServiceConfigQueryExact, 
                                                         KeyDesc = sslKey
                                                     };
                        IntPtr pInputConfigInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_SSL_QUERY)));
                        Marshal.StructureToPtr(inputConfigInfoSet, pInputConfigInfo, false);
                        IntPtr pOutputConfigInfo = IntPtr.Zero;
                        int returnLength = 0;

                        try
                        {
                            retVal = HttpQueryServiceConfiguration(
                                IntPtr.Zero,
                                HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
                                pInputConfigInfo,
                                Marshal.SizeOf(inputConfigInfoSet),
                                pOutputConfigInfo,
                                returnLength,
                                out returnLength,
                                IntPtr.Zero);
                            // 'Not found' means no binding exists for this endpoint, so the method
                            // returns null instead of throwing.
                            if (retVal == ERROR_FILE_NOT_FOUND)
                            {
                                return;
                            }

                            // Same two-call pattern as the enumeration: learn the size, allocate,
                            // then query again into the buffer.
                            if (ERROR_INSUFFICIENT_BUFFER == retVal)
                            {
                                pOutputConfigInfo = Marshal.AllocCoTaskMem(returnLength);

                                try
                                {
                                    retVal = HttpQueryServiceConfiguration(
                                        IntPtr.Zero,
                                        HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
                                        pInputConfigInfo,
                                        Marshal.SizeOf(inputConfigInfoSet),
                                        pOutputConfigInfo,
                                        returnLength,
                                        out returnLength,
                                        IntPtr.Zero);
                                    ThrowWin32ExceptionIfError(retVal);

                                    var outputConfigInfoSet = (HTTP_SERVICE_CONFIG_SSL_SET)Marshal.PtrToStructure(pOutputConfigInfo, typeof(HTTP_SERVICE_CONFIG_SSL_SET));

                                    // The hash is copied into a managed array of SslHashLength
                                    // bytes before the output buffer is freed.
                                    var sslHash = new byte[outputConfigInfoSet.ParamDesc.SslHashLength];
                                    Marshal.Copy(outputConfigInfoSet.ParamDesc.pSslHash, sslHash, 0, sslHash.Length);

                                    Guid appId = outputConfigInfoSet.ParamDesc.AppId;
                                    string certStoreName = outputConfigInfoSet.ParamDesc.pSslCertStoreName;
                                    // IpPort is set to the endpoint the caller passed in, not read
                                    // back from the returned structure.
                                    result = new SslCertificateInfo
                                                 {
                                                     AppId = appId, 
                                                     Hash = sslHash, 
                                                     StoreName = certStoreName, 
                                                     IpPort = ipPort
                                                 };
                                }
                                finally
                                {
                                    Marshal.FreeCoTaskMem(pOutputConfigInfo);
                                }
                            }
                            else
                            {
                                // Any other result, apart from NOERROR, is turned into a
                                // Win32Exception.
                                ThrowWin32ExceptionIfError(retVal);
                            }
                        }
                        finally
                        {
                            Marshal.FreeCoTaskMem(pInputConfigInfo);
                            // The pinned sockaddr is released here on every path, including the
                            // early return for 'not found'.
                            if (pinnedSockAddr.IsAllocated)
                            {
                                pinnedSockAddr.Free();
                            }
                        }
                    });

            return result;
        }

        /// <summary>The read sockaddr structure.</summary>
        /// <param name="pSockaddrStructure">The p sockaddr structure.</param>
        /// <returns>The read sockaddr structure.</returns>
        private static IPEndPoint ReadSockaddrStructure(IntPtr pSockaddrStructure)
        {
            int socketAddressSize;
            IPEndPoint ipEndPoint;
            // The address family is read from the first 16 bits of the sockaddr and decides how
            // many bytes to copy.
            var addressFamily = (AddressFamily)Marshal.ReadInt16(pSockaddrStructure);
            switch (addressFamily)
            {
                case AddressFamily.InterNetwork:
                    // Size of an IPv4 sockaddr_in structure.
                    socketAddressSize = 16;
                    ipEndPoint = new IPEndPoint(IPAddress.Any, 0);
                    break;
                case AddressFamily.InterNetworkV6:
                    // Size of an IPv6 sockaddr_in6 structure.
                    socketAddressSize = 28;
                    ipEndPoint = new IPEndPoint(IPAddress.IPv6Any, 0);
                    break;
                default:
                    // Only IPv4 and IPv6 addresses are handled; any other family throws
                    // ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException("pSockaddrStructure", "Unknown address family");
            }

            var socketAddressBytes = new byte[socketAddressSize];
            Marshal.Copy(pSockaddrStructure, socketAddressBytes, 0, socketAddressSize);

            // The family passed here is overwritten when the copied bytes are written in, since
            // those bytes include the family field.
            var socketAddress = new SocketAddress(AddressFamily.Unspecified, socketAddressSize);
            for (int i = 0; i < socketAddressSize; i++)
            {
                socketAddress[i] = socketAddressBytes[i];
            }

            // The template endpoint only fixes which kind of endpoint Create builds; the address
            // and port come from the copied bytes.
            return (IPEndPoint)ipEndPoint.Create(socketAddress);
        }

        /// <summary>The throw win 32 exception if error.</summary>
        /// <param name="retVal">The ret val.</param>
        private static void ThrowWin32ExceptionIfError(uint retVal)
        {
            // Any non-zero return code throws; callers that accept some codes have to check for
            // them before calling this.
            if (retVal != NOERROR)
            {
                // Convert.ToInt32 throws OverflowException for a code above int.MaxValue instead
                // of wrapping it to a negative number.
                throw new Win32Exception(Convert.ToInt32(retVal));
            }
        }

        /// <summary>
        ///     The HTTPAPI_VERSION struct encapsulates the [major.minor] version of the
        ///     HTTP API. This is used when calling HttpInitialize so that applications
        ///     can revert to behaviors used for previous versions of HTTP API.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private struct HTTPAPI_VERSION
        {
            /// <summary>The http api major version.</summary>
            public ushort HttpApiMajorVersion;

            /// <summary>The http api minor version.</summary>
            public ushort HttpApiMinorVersion;

            /// <summary>Initializes a new instance of the <see cref="HTTPAPI_VERSION"/> struct.</summary>
            /// <param name="majorVersion">The major version.</param>
            /// <param name="minorVersion">The minor version.</param>
            public HTTPAPI_VERSION(ushort majorVersion, ushort minorVersion)
            {
                // The class uses version 1.0 for every HttpInitialize and HttpTerminate pair.
                this.HttpApiMajorVersion = majorVersion;
                this.HttpApiMinorVersion = minorVersion;
            }
        }

        /// <summary>
        /// Key of an SSL binding: a pointer to a sockaddr holding the IP address and port. The
        /// memory it points to is owned and freed by the method that builds the key.
        /// </summary>
        private struct HTTP_SERVICE_CONFIG_SSL_KEY
        {
            public IntPtr pIpPort;

            public HTTP_SERVICE_CONFIG_SSL_KEY(IntPtr pIpPort)
            {
                // The pointer is stored as it is, so the pointed-to bytes must stay pinned or
                // allocated for as long as a native call uses the key.
                this.pIpPort = pIpPort;
            }
        }

        /// <summary>Describes an ssl certificate binding found in http.sys.</summary>
        public class SslCertificateInfo
        {
            /// <summary>
            /// Plain data returned by both query methods; Hash is a copy of the stored hash bytes,
            /// and StoreName is the store name string saved with the binding.
            /// </summary>
            public Guid AppId { get; set; }
            public byte[] Hash { get; set; }
            public IPEndPoint IpPort { get; set; }
            public string StoreName { get; set; }
        }
        /// <summary>
        /// Members rely on implicit numbering, so HttpServiceConfigSSLCertInfo is 1; inserting or
        /// reordering members would change the value sent to the native calls.
        /// </summary>
        private enum HTTP_SERVICE_CONFIG_ID
        {
            HttpServiceConfigIPListenList = 0,
            HttpServiceConfigSSLCertInfo,
            HttpServiceConfigUrlAclInfo,
            HttpServiceConfigMax
        }  

        /// <summary>
        /// Exact is 0 and Next is 1; the order has to stay as it is for the same reason.
        /// </summary>
        private enum HTTP_SERVICE_CONFIG_QUERY_TYPE
        {
            HttpServiceConfigQueryExact = 0,
            HttpServiceConfigQueryNext,
            HttpServiceConfigQueryMax
        }

        /// <summary>
        /// Sequential layout means StructureToPtr and PtrToStructure use the declaration order, so
        /// the fields must stay in this order to match the native parameter block.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct HTTP_SERVICE_CONFIG_SSL_PARAM
        {
            public int SslHashLength;

            public IntPtr pSslHash;

            public Guid AppId;

            /// <summary>
            /// String fields are marshalled as pointers to null-terminated UTF-16 strings, both
            /// when writing the binding and when reading it back.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pSslCertStoreName;

            public uint DefaultCertCheckMode;

            public int DefaultRevocationFreshnessTime;

            public int DefaultRevocationUrlRetrievalTimeout;

            /// <summary>
            /// BindCertificate leaves both control-list strings null, so null pointers are written
            /// for them.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pDefaultSslCtlIdentifier;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string pDefaultSslCtlStoreName;

            public uint DefaultFlags;
        }

        /// <summary>
        /// Input to a query: QueryDesc picks exact or next, KeyDesc is used by exact queries and
        /// dwToken by next queries.
        /// </summary>
        private struct HTTP_SERVICE_CONFIG_SSL_QUERY
        {
            public HTTP_SERVICE_CONFIG_QUERY_TYPE QueryDesc;

            public HTTP_SERVICE_CONFIG_SSL_KEY KeyDesc;

            public uint dwToken;
        }

        /// <summary>
        /// A full binding record, key first and parameters second; this order is the layout used
        /// for set, delete and query results.
        /// </summary>
        private struct HTTP_SERVICE_CONFIG_SSL_SET
        {
            public HTTP_SERVICE_CONFIG_SSL_KEY KeyDesc;
            public HTTP_SERVICE_CONFIG_SSL_PARAM ParamDesc;
        }
    }
}
