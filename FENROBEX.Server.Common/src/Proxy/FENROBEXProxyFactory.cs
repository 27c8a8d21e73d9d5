/*
 * Creates client proxies, choosing by the requested proxy type and the version passed at
 * construction. GetDefaultProxy returns a new base proxy on each call. GetProxyByVersion returns
 * an object only for the manager proxy type. With no version it builds one at low security. With a
 * version it builds one and returns it only for versions strictly between 4.0.0 and 5.0.0. Every
 * other path returns null.
 */
using System;

using FENROBEX.Server.Common.SolsaVel;
namespace FENROBEX.Server.Common.Proxy
{
    public class FENROBEXProxyFactory
    {

        [System.SerializableAttribute()]
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "FENROBEXServer")]
        public enum Bindings
        {
            BasicHttp,
            NamedPipes,
            Https,
            // Names the server and other parts use.
            TCPIP_NET,
            TCP_SECURE,
            NetTCPWindowsBinding
        }

        /// <summary>
        /// Null means no version was given. GetProxyByVersion treats that as a separate case for
        /// each proxy type.
        /// </summary>
        protected System.Version _ProxyVersion = null;

        public System.Version ProxyVersion { get { return _ProxyVersion; } }

        public FENROBEXProxyFactory(Version proxyVersion)
        {
            _ProxyVersion = proxyVersion;
        }

        public FENROBEXProxyFactory()
        {
            _ProxyVersion = null;
        }

        public FENROBEXProxyBase GetDefaultProxy()
        {
            IPQSProxyBase proxy = new FENROBEXProxyBase();
            return (FENROBEXProxyBase)proxy;
        }

        public IPQSProxyBase GetProxyByVersion(Uri url, Bindings binding, Type type)
        {

            if (type == typeof(FENROBEXServerProxy))
            {
                if (_ProxyVersion == null) return null;
                // The comparison version keeps Major, Minor and Build and drops Revision.
                System.Version ver = new System.Version(_ProxyVersion.Major, _ProxyVersion.Minor, _ProxyVersion.Build);
                // Both bounds are strict, so 4.0.0 and 5.0.0 themselves fall outside. Whether the
                // test passes or not, this branch ends in null.
                if (ver > new Version(4, 0, 0) && ver < new Version(5, 0, 0)) return null; // nothing to return.

            }

            else if (type == typeof(FENROBEXManagerProxy))
            {
                if (_ProxyVersion == null) 
                {
                    // With no version, a manager proxy is always returned, using low security
                    // mode.
                    IPQSManager manager = new FENROBEXManagerProxy(url, binding, FENROBEX.Server.Common.Security.SecurityMode.Low, false);
                    return manager;
                }

                System.Version ver = new System.Version(_ProxyVersion.Major, _ProxyVersion.Minor, _ProxyVersion.MajorRevision);
                IPQSProxyBase proxy = new FENROBEXManagerProxy(url, binding, FENROBEX.Server.Common.Security.SecurityMode.Low, false);
                if (ver > new Version(4, 0, 0) && ver < new Version(5, 0, 0)) return (IPQSManager)proxy;
                    
            }
            return null;
        }
        
    }
}
