/*
 * Builds IServerProxy instances for a server URL and hooks a process-wide TLS certificate check.
 * CreateProxy picks the transport. The inner server URL gets a WCF named-pipe client addressed per
 * Windows user. When IsServerSupportRest says yes, a RestClientProxy is returned. Otherwise a WCF
 * HTTP client is built, with WSHttpBinding for https and BasicHttpBinding for other schemes, and
 * the workspace proxy settings and credentials are applied. A certificate with policy errors is
 * checked against the workspace thumbprint lists, and once the client is loaded it is put to
 * subscribers of a validation event; their answer is recorded in the workspace.
 */
using FENROBEX.Client.Communication.Interfaces;
using FENROBEX.Client.Communication.FENROBEX.LicenseProxy;
using FENROBEX.Client.Communication.FENROBEX.Proxy;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.CertificateValidation;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.Data.Workspace.Proxy;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Enums;
using Microsoft.Practices.Prism.Events;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace FENROBEX.Client.Communication.FENROBEX.Proxy
{
   public class ServerProxyFactory
    {
        const string LOCALSERVICE_APP_NAME = "FENROBEX.LocalService.exe";
        #region Constructors

        /// <summary>
        /// ServicePointManager is process-wide, so this handler runs for every HTTPS connection the
        /// .NET web stack makes in the process, not only for proxies from this factory.
        /// </summary>
        public ServerProxyFactory(IEventAggregator evAggr)
        {
            // set the default connection limit to 16 on the client
            ServicePointManager.DefaultConnectionLimit = 16;
            ServicePointManager.ServerCertificateValidationCallback += ValidateCertificate;
            _evAggr = evAggr;
        }

        /// <summary>
        /// Returns true for a certificate with no policy errors. Otherwise the order is: approved
        /// thumbprint, then accept; rejected thumbprint, then reject; client loaded, then ask
        /// through the event; anything else, reject.
        /// </summary>
        private bool ValidateCertificate(
   object sender, X509Certificate certificate, X509Chain chain,
   SslPolicyErrors sslPolicyErrors)
        {
            var result = true;
            // The lock runs validations one at a time, so a second connection with the same
            // certificate waits and then finds the thumbprint recorded by the first instead of
            // raising a second prompt.
            lock (this)
            {
                try
                {
                    if (sslPolicyErrors != SslPolicyErrors.None)
                    {
                        // Set before the checks that can throw, so an exception inside this branch
                        // ends in rejection through the catch below.
                        result = false;

                        // GetCertHashString gives the certificate's SHA-1 hash as hex. The
                        // approved list is checked first, so a thumbprint present in both lists is
                        // accepted.
                        if (FENROBEXClientWorkspace.Instance.HasAppropriateThumb(certificate.GetCertHashString()))
                            return true;

                        if (FENROBEXClientWorkspace.Instance.HasNonAppropriateThumb(certificate.GetCertHashString()))
                            return false;

                        // Before the client is loaded, an unknown certificate is rejected without
                        // publishing the event and without being recorded, so it is checked again
                        // on the next connection.
                        if (FENROBEXClientGlobals.IsClientLoaded)
                        {
                            CertificateValidationArgs args = new CertificateValidationArgs() { Certificate = certificate };
                            // Approved is read as soon as Publish returns, so a subscriber has to
                            // set it during the publish call for the certificate to be accepted.
                            _evAggr.GetEvent<CertificateValidationEvent>().Publish(args);

                            if (args.Approved)
                                FENROBEXClientWorkspace.Instance.AddAprovedThumbPrint(certificate.GetCertHashString(), certificate.Subject, certificate.Issuer, false);
                            else
                                FENROBEXClientWorkspace.Instance.AddNonAprovedThumbPrint(certificate.GetCertHashString());

                            return args.Approved;
                        }
                        return false;
                    }



                }
                catch (Exception ex)
                {
                    // Logged only; the method then returns the false set above.
                    UILoggerUtils.LogException(ex);
                }
                return result;
            }

        }




        #endregion

        private void CreateAndStartInnerServer()
        {
            if (!IsLocalServiceIsAlive())
            {
                string locServerPath = Path.Combine(IfrastructuresUtils.GetBinPath(), LOCALSERVICE_APP_NAME);
                ProcessStartInfo processInfo = new ProcessStartInfo();
                processInfo.FileName = locServerPath;
                processInfo.RedirectStandardOutput = true;
                processInfo.RedirectStandardError = true;
                processInfo.UseShellExecute = false;
                processInfo.CreateNoWindow = true;

                Process pr = new Process();
                pr.StartInfo = processInfo;
                pr.EnableRaisingEvents = true;
                pr.Start();
                _innerProcees = pr;
            }
        }

        private bool IsLocalServiceIsAlive()
        {
            var processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(LOCALSERVICE_APP_NAME));
            if (processes != null && processes.Length > 0)
                return true;
            return false;
        }

        #region Privates members

        private Process _innerProcees;
        private IEventAggregator _evAggr;
        #endregion

        #region IPQSServerProxyFactory Members

        /// <summary>
        /// Returns a proxy that has not been opened; the caller owns it and disposes it.
        /// </summary>
        public IServerProxy CreateProxy(string url, TimeSpan? timeout)
        {
            // Null and empty URLs alike throw ArgumentNullException.
            if (string.IsNullOrEmpty(url))
                throw new ArgumentNullException();

            IServerProxy proxy = null;

            // Exact string comparison: the inner server is chosen only when the URL matches
            // FENROBEXInnerServerURL character for character.
            if (url == FENROBEXClientGlobals.FENROBEXInnerServerURL)
            {
                // Spaces are removed from the user name before it is appended; a user "Build
                // Agent" gives the address url + "BuildAgent", so each Windows user gets a
                // separate pipe address.
                string userName = Environment.UserName.Replace(" ", string.Empty);
                Uri uri = new Uri(url + userName);

                // Settings come from the named binding in the application config; a given timeout
                // overrides both the send and the receive timeout.
                NetNamedPipeBinding binding = new NetNamedPipeBinding("FENROBEXServerNamedPipeBinding");
                if (timeout.HasValue)
                {
                    binding.SendTimeout = timeout.Value;
                    binding.ReceiveTimeout = timeout.Value;
                }
                EndpointAddress ep = new EndpointAddress(uri, new AddressHeader[] { });
                proxy = new FENROBEXServerClient(binding, ep);

                return proxy;
            }
            bool isRest = IsServerSupportRest(url);

            Uri u = new Uri(url);
            if (isRest)
            {
                // The scheme picks HTTPS for the REST proxy, and GetIP strips it off, keeping the
                // port and any path.
                bool isHttps = u.Scheme == Uri.UriSchemeHttps;
                proxy = new RestClientProxy(GetIP(url), isHttps, timeout);
            }
            else
            {

                FENROBEXServerClient srv;

                if (u.Scheme == Uri.UriSchemeHttps)
                {
                    WSHttpBinding httpBinding = new WSHttpBinding("FENROBEXServerSecureHttpBinding_IPQSLicenseServer");

                    // Proxy settings go onto the binding before the client is built from it.
                    ApplyProxyToWSHttpBinding(httpBinding);
                    EndpointAddress ep = new EndpointAddress(url);
                    srv = new FENROBEXServerClient(httpBinding, ep);
                    if (timeout.HasValue)
                    {
                        httpBinding.SendTimeout = timeout.Value;
                        httpBinding.ReceiveTimeout = timeout.Value;
                    }
                }
                else
                {
                    BasicHttpBinding httpBinding = new BasicHttpBinding("FENROBEXServerBasicHttpBinding_IPQSServer");
                    ApplyProxyToHttpBaseBinding(httpBinding);
                    if (timeout.HasValue)
                    {
                        httpBinding.SendTimeout = timeout.Value;
                        httpBinding.ReceiveTimeout = timeout.Value;
                    }
                    EndpointAddress ep = new EndpointAddress(url);
                    srv = new FENROBEXServerClient(httpBinding, ep);
                }                
                //if have to set manual proxy
                if (FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy.ProxyType != ProxyType.NoProxy)
                {
                    //if have to set credentianls
                    if (!FENROBEXClientWorkspace.Instance.ProxySettings.UseCredentialsSystemDefaults &&
                        FENROBEXClientWorkspace.Instance.ProxySettings.Credentials != null &&
                         srv.ClientCredentials != null)
                    {
                        // Credentials are set on the WCF client and also on the process-wide
                        // default web proxy, which other HTTP traffic in the process uses too.
                        srv.ClientCredentials.UserName.UserName = FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkUserName;
                        srv.ClientCredentials.UserName.Password = FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkPassword;
                        WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkUserName,
                       FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkPassword);
                    }
                }

                proxy = srv;
            }
            return proxy;
        }

        private string GetIP(string url)
        {
            string ip = string.Empty;
            if (url.Contains("http://"))
            {
                ip = url.Replace("http://", "");
            }

            if (url.Contains("https://"))
            {
                ip = url.Replace("https://", "");
            }
            return ip;
        }

        private bool IsServerSupportRest(string url)
        {
            return false;
        }

        /// <summary>
        /// A null current proxy leaves the binding unchanged. For manual configuration the binding
        /// is told to use the default web proxy, and that process-wide default is replaced with the
        /// configured server, which also changes it for other HTTP traffic.
        /// </summary>
        private static void ApplyProxyToHttpBaseBinding(BasicHttpBinding httpBinding)
        {
            if (FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy == null)
                return;

            switch (FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy.ProxyType)
            {
                case ProxyType.NoProxy:
                    httpBinding.UseDefaultWebProxy = false;
                    return;
                case ProxyType.SystemProxy:
                    httpBinding.UseDefaultWebProxy = true;
                    return;
                case ProxyType.ManualConfiguration:
                    httpBinding.UseDefaultWebProxy = true;
                    ManualProxy manual = FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy as ManualProxy;
                    httpBinding.BypassProxyOnLocal = FENROBEXClientWorkspace.Instance.ProxySettings.BypassProxyServerForLocalAddresses;
                    WebRequest.DefaultWebProxy = new WebProxy(manual.ProxyServer.GetURIString());
                    break;

            }
        }

        /// <summary>
        /// Same mapping as ApplyProxyToHttpBaseBinding, applied to the WSHttpBinding used for https
        /// URLs.
        /// </summary>
        private static void ApplyProxyToWSHttpBinding(WSHttpBinding httpsBinding)
        {
            if (FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy == null)
                return;

            switch (FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy.ProxyType)
            {
                case ProxyType.NoProxy:
                    httpsBinding.UseDefaultWebProxy = false;
                    return;
                case ProxyType.SystemProxy:
                    httpsBinding.UseDefaultWebProxy = true;
                    return;
                case ProxyType.ManualConfiguration:
                    httpsBinding.UseDefaultWebProxy = true;
                    ManualProxy manual = FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy as ManualProxy;
                    httpsBinding.BypassProxyOnLocal = FENROBEXClientWorkspace.Instance.ProxySettings.BypassProxyServerForLocalAddresses;
                    WebRequest.DefaultWebProxy = new WebProxy(manual.ProxyServer.GetURIString());
                    break;

            }
        }

        #endregion
    }
}
