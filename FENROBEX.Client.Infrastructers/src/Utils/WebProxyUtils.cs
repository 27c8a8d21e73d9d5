/*
 * Builds the IWebProxy for outgoing requests from the workspace's current proxy settings.
 * Auto-detect and system settings use the operating system proxy. Manual settings build a WebProxy
 * from the stored server and its bypass addresses, and any other proxy type gives null. A proxy
 * that was created then gets the local-address bypass flag and credentials from the same settings.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Workspace.Proxy;
using FENROBEX.Client.Infrastructers.Enums;
using System.Net;

namespace FENROBEX.Client.Infrastructers.Utils
{
    public static class WebProxyUtils
    {
        public static IWebProxy GetWebProxy()
        {
            System.Net.IWebProxy webProxy = null;
            Proxy currentProxySetting = FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy;
            switch (currentProxySetting.ProxyType)
            {
                case ProxyType.AutoDetect:
                case ProxyType.SystemProxy:
                    {
                        webProxy = WebRequest.GetSystemWebProxy();
                        webProxy.Credentials = CredentialCache.DefaultCredentials;
                        break;
                    }
                case ProxyType.ManualConfiguration:
                    {
                        // If the setting is not a ManualProxy, or has no server, no proxy is
                        // created and null is returned.
                        if (currentProxySetting is ManualProxy manualProxy && manualProxy.ProxyServer != null)
                        {
                            // Without a port, the server string is passed on its own; with a port,
                            // it is used as the host and the port is added.
                            System.Net.WebProxy manualWebProxy = manualProxy.ProxyServer.Port == null ? new System.Net.WebProxy(manualProxy.ProxyServer.ServerURL) : new System.Net.WebProxy(manualProxy.ProxyServer.ServerURL, manualProxy.ProxyServer.Port.Value);
                            manualWebProxy.BypassList = manualProxy.GetByPassAddresses();
                            webProxy = manualWebProxy;
                        }
                        break;
                    }
                default: break;
            }
            if (webProxy != null)
            {
                // Only a WebProxy instance, such as the manual one, has BypassProxyOnLocal, so the
                // flag is applied only to that kind of proxy.
                if (webProxy is WebProxy webProxy1)
                {
                    webProxy1.BypassProxyOnLocal = FENROBEXClientWorkspace.Instance.ProxySettings.BypassProxyServerForLocalAddresses;
                }
                // These settings override the credentials set above. If defaults are off and the
                // stored credentials are missing or invalid, a system proxy keeps the default
                // credentials from the switch, and a manual proxy keeps none.
                if (FENROBEXClientWorkspace.Instance.ProxySettings.UseCredentialsSystemDefaults)
                {
                    webProxy.Credentials = CredentialCache.DefaultCredentials;
                }
                else if ((FENROBEXClientWorkspace.Instance.ProxySettings.Credentials != null) && FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.IsValid())
                {
                    webProxy.Credentials = new NetworkCredential(FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkUserName, FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkPassword);
                }
            }
            return webProxy;
        }
    }
}
