/*
 * Registers a certificate with the Windows HTTP Server API (httpapi.dll) so that SSL traffic on a
 * given IP address and port uses it. BindCertificate builds the native SSL-set structure from the
 * endpoint, the certificate hash, the store name and an application GUID, then makes the native
 * calls inside CallHttpApi, which initializes the API in configuration mode first and terminates
 * it afterwards. The endpoint bytes and the hash stay pinned for the whole call, and the
 * marshalled structure lives in COM task memory; one finally block releases all three. An existing
 * binding on the same endpoint is deleted and set again.
 */
using System;
using System.Runtime.InteropServices;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace AddCertificate
{
    internal class BindingToPort
    {
        #region Native API Declarations

        /// <summary>
        /// Removes a stored configuration record; here it is used with the SSL certificate record
        /// to clear an existing binding before that binding is set again.
        /// </summary>
        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern uint HttpDeleteServiceConfiguration(
            IntPtr serviceIntPtr,
            HTTP_SERVICE_CONFIG_ID configId,
            IntPtr pConfigInformation,
            int configInformationLength,
            IntPtr pOverlapped);

        /// <summary>
        /// Releases what HttpInitialize set up; the flags passed here must match the ones given to
        /// HttpInitialize.
        /// </summary>
        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern uint HttpTerminate(uint Flags, IntPtr pReserved);

        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern uint HttpSetServiceConfiguration(
            IntPtr serviceIntPtr,
            HTTP_SERVICE_CONFIG_ID configId,
            IntPtr pConfigInformation,
            int configInformationLength,
            IntPtr pOverlapped);

        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern uint HttpInitialize(HTTPAPI_VERSION version, uint flags, IntPtr pReserved);

        #endregion Native API Declarations

        #region Native Structures & Enums
        /// <summary>
        /// Values are passed to the native API by number, so the order must match the native enum;
        /// HttpServiceConfigSSLCertInfo (1) selects the SSL certificate records.
        /// </summary>
        private enum HTTP_SERVICE_CONFIG_ID
        {
            HttpServiceConfigIPListenList = 0,
            HttpServiceConfigSSLCertInfo,
            HttpServiceConfigUrlAclInfo,
            HttpServiceConfigMax
        }

        private enum HTTP_SERVICE_CONFIG_QUERY_TYPE
        {
            HttpServiceConfigQueryExact = 0,
            HttpServiceConfigQueryNext,
            HttpServiceConfigQueryMax
        }

        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private struct HTTPAPI_VERSION
        {
            public ushort HttpApiMajorVersion;
            public ushort HttpApiMinorVersion;

            public HTTPAPI_VERSION(ushort majorVersion, ushort minorVersion)
            {
                HttpApiMajorVersion = majorVersion;
                HttpApiMinorVersion = minorVersion;
            }
        }

        /// <summary>
        /// Key of an SSL binding: a pointer to a sockaddr holding the IP address and port, which
        /// must stay pinned while a native call reads it.
        /// </summary>
        private struct HTTP_SERVICE_CONFIG_SSL_KEY
        {
            public IntPtr pIpPort;

            public HTTP_SERVICE_CONFIG_SSL_KEY(IntPtr pIpPort)
            {
                this.pIpPort = pIpPort;
            }
        }


        /// <summary>
        /// Field order and types mirror the native layout; because of CharSet.Unicode and LPWStr,
        /// the strings are marshalled as UTF-16 pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct HTTP_SERVICE_CONFIG_SSL_PARAM
        {
            public Int32 SslHashLength;
            public IntPtr pSslHash;
            public Guid AppId;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pSslCertStoreName;
            public UInt32 DefaultCertCheckMode;
            public Int32 DefaultRevocationFreshnessTime;
            public Int32 DefaultRevocationUrlRetrievalTimeout;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pDefaultSslCtlIdentifier;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pDefaultSslCtlStoreName;
            public UInt32 DefaultFlags;
        }

        private struct HTTP_SERVICE_CONFIG_SSL_QUERY
        {
            public HTTP_SERVICE_CONFIG_QUERY_TYPE QueryDesc;
            public HTTP_SERVICE_CONFIG_SSL_KEY KeyDesc;
            public UInt32 dwToken;
        }


        /// <summary>
        /// The key followed by its parameters, the layout that both the set and the delete calls
        /// read for HttpServiceConfigSSLCertInfo.
        /// </summary>
        private struct HTTP_SERVICE_CONFIG_SSL_SET
        {
            public HTTP_SERVICE_CONFIG_SSL_KEY KeyDesc;
            public HTTP_SERVICE_CONFIG_SSL_PARAM ParamDesc;
        }

        #endregion


        /// <summary>
        /// Tells HttpInitialize to use version 1.0 of the API.
        /// </summary>
        private static readonly HTTPAPI_VERSION HttpApiVersion = new HTTPAPI_VERSION { HttpApiMajorVersion = 1, HttpApiMinorVersion = 0 };

        /// <summary>
        /// Throws ArgumentNullException for a null endpoint or hash; native failures surface as a
        /// Win32Exception that carries the native error code.
        /// </summary>
        public static void BindCertificate(IPEndPoint ipPort, byte[] hash, StoreName storeName, Guid appId)
        {
            if (ipPort == null)
            {
                throw new ArgumentNullException("ipPort");
            }

            if (hash == null)
            {
                throw new ArgumentNullException("hash");
            }

            CallHttpApi(delegate
            {
                HTTP_SERVICE_CONFIG_SSL_SET httpServiceConfigSslSet = new HTTP_SERVICE_CONFIG_SSL_SET();

                // Returns a pinned copy of the serialized endpoint; its address becomes the
                // binding key.
                GCHandle sockAddrHandle = CreateSockaddrStructure(ipPort);
                IntPtr ipPortHandle = sockAddrHandle.AddrOfPinnedObject();

                HTTP_SERVICE_CONFIG_SSL_KEY httpServiceConfigSslKey = new HTTP_SERVICE_CONFIG_SSL_KEY(ipPortHandle);

                HTTP_SERVICE_CONFIG_SSL_PARAM httpServiceConfigSslParam = new HTTP_SERVICE_CONFIG_SSL_PARAM();

                // Pinned so that pSslHash stays valid while the native call reads through it.
                GCHandle sslHash = GCHandle.Alloc(hash, GCHandleType.Pinned);
                httpServiceConfigSslParam.AppId = appId;
                httpServiceConfigSslParam.DefaultCertCheckMode = 0;
                httpServiceConfigSslParam.DefaultFlags = 0;
                httpServiceConfigSslParam.DefaultRevocationFreshnessTime = 0;
                httpServiceConfigSslParam.DefaultRevocationUrlRetrievalTimeout = 0;
                // Uses the enum's name as text, e.g. StoreName.My gives "My".
                httpServiceConfigSslParam.pSslCertStoreName = storeName.ToString();
                httpServiceConfigSslParam.pSslHash = sslHash.AddrOfPinnedObject();
                httpServiceConfigSslParam.SslHashLength = hash.Length;

                httpServiceConfigSslSet.ParamDesc = httpServiceConfigSslParam;
                httpServiceConfigSslSet.KeyDesc = httpServiceConfigSslKey;

                // Copies the struct into unmanaged memory so it can be passed by pointer together
                // with its size.
                var httpServiceConfigSslSetIntPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_SSL_SET)));
                Marshal.StructureToPtr(httpServiceConfigSslSet, httpServiceConfigSslSetIntPtr, false);
                try
                {
                    uint retVal = HttpSetServiceConfiguration(IntPtr.Zero, HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
                        httpServiceConfigSslSetIntPtr, Marshal.SizeOf(httpServiceConfigSslSet), IntPtr.Zero);

                    // Win32 code the API returns when the endpoint already has a certificate
                    // binding.
                    const uint ERROR_ALREADY_EXISTS = 183;

                    // Remove and rebind if already exists
                    if (ERROR_ALREADY_EXISTS == retVal)
                    {
                        // Deletes and then sets again, checking each result; the same buffer
                        // serves as the delete's input because the key is its first field.
                        ThrowWin32ExceptionIfError(HttpDeleteServiceConfiguration(IntPtr.Zero, HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
                                                    httpServiceConfigSslSetIntPtr, Marshal.SizeOf(httpServiceConfigSslSet), IntPtr.Zero));

                        ThrowWin32ExceptionIfError(HttpSetServiceConfiguration(IntPtr.Zero, HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
                                                   httpServiceConfigSslSetIntPtr, Marshal.SizeOf(httpServiceConfigSslSet), IntPtr.Zero));
                    }
                    else
                    {
                        ThrowWin32ExceptionIfError(retVal);
                        // The finally block still runs on this early return.
                        return;
                    }
                }
                finally
                {
                    Marshal.FreeCoTaskMem(httpServiceConfigSslSetIntPtr);

                    if (sslHash.IsAllocated)
                    {
                        sslHash.Free();
                    }

                    if (sockAddrHandle.IsAllocated)
                    {
                        sockAddrHandle.Free();
                    }
                }
            });
        }

        /// <summary>
        /// Runs body between HttpInitialize and HttpTerminate. If initialization fails, the
        /// exception is thrown before body runs and no terminate call is made; if body throws,
        /// terminate is still reached.
        /// </summary>
        private static void CallHttpApi(Action body)
        {
            // Selects configuration operations; the same value is passed to HttpTerminate.
            const int HTTP_INITIALIZE_CONFIG = 0x00000002;
            ThrowWin32ExceptionIfError(HttpInitialize(HttpApiVersion, HTTP_INITIALIZE_CONFIG, IntPtr.Zero));

            try
            {
                body();
            }
            finally
            {
                // Its return value is not checked, so nothing thrown here can replace an exception
                // coming from body.
                HttpTerminate(HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Copies the endpoint's serialized socket address into a pinned byte array and returns the
        /// handle; the caller owns that handle and must free it.
        /// </summary>
        private static GCHandle CreateSockaddrStructure(IPEndPoint ipEndPoint)
        {
            SocketAddress sockAddr = ipEndPoint.Serialize();

            var sockAddrBuffer = new byte[sockAddr.Size];

            GCHandle pinnedBuffer = GCHandle.Alloc(sockAddrBuffer, GCHandleType.Pinned);

            // SocketAddress exposes its bytes only through its indexer, so they are copied one at
            // a time.
            for (int i = 0; i < sockAddr.Size; i++)
            {
                sockAddrBuffer[i] = sockAddr[i];
            }

            return pinnedBuffer;
        }

        /// <summary>
        /// Zero means success; any other value, e.g. 183, becomes a Win32Exception with that code.
        /// </summary>
        private static void ThrowWin32ExceptionIfError(uint retVal)
        {
            if (retVal != 0)
            {
                throw new System.ComponentModel.Win32Exception(Convert.ToInt32(retVal));
            }
        }
    }
}
