/*
 * Acts as the client's shared gateway to its servers. It sends requests through proxies made by
 * ServerProxyFactory, talks to a license server over WS-HTTP and to notify and install endpoints
 * over named pipes, and manages a per-user local service process. Construction starts or restarts
 * that local service. The _isLocalServerOnStartUp flag governs restarts: it is set when a start is
 * attempted or the application exits, and cleared once the inner server answers with anything but
 * a WCF failure. Callback-style requests register their IDs in a shared set, and cancelling only
 * removes the ID so the callback is skipped. Remote identify requests fall back to probing fixed
 * HTTPS/HTTP port pairs, and request/response XML can be logged to a folder chosen once per
 * process.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Communication.Interfaces;
using FENROBEX.Client.Communication.FENROBEX.Install;
using FENROBEX.Client.Communication.FENROBEX.LicenseProxy;
using FENROBEX.Client.Communication.FENROBEX.Proxy;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Log;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Client.Communication.Services
{

    /// <summary>
    /// MEF Shared creation policy means one instance per container, so the request-ID set, the
    /// startup flag and the local service process handle are shared by every importer.
    /// </summary>
    [Export(typeof(ICommunicationService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CommunicationService : ICommunicationService, IListenOnChangesCallback
    {
        #region Private Fields

        private readonly ILoggerFacade _logger;
        const Int32 DEFAULT_PORT_2 = 8080;
        const Int32 DEFAULT_PORT_3 = 8081;
        const Int32 DEFAULT_HTTPS_PORT_2 = 44301;
        const Int32 DEFAULT_HTTPS_PORT_3 = 44302;
        private readonly ServerProxyFactory _proxyFactory;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// IDs of callback-style requests still waiting for a reply. Removing an ID is how
        /// cancellation works, and the set itself is the lock object for every access to it.
        /// </summary>
        private HashSet<Guid> _requestIDsCollection;
        /// <summary>
        /// Guards only the check-and-set of _isLocalServerOnStartUp in StartupLocalService, so two
        /// concurrent callers cannot both pass the guard.
        /// </summary>
        private readonly object _lock;
        /// <summary>
        /// Handle of the last local service process this instance started; it is only assigned,
        /// never read, in this class.
        /// </summary>
        Process _innerProcees;
        /// <summary>
        /// True while a local service start has been attempted and not yet confirmed by an
        /// inner-server reply, or after exit began. While true, StartupLocalService returns at once
        /// and IdentifyRequestAsync will not restart the service.
        /// </summary>
        private bool _isLocalServerOnStartUp;
        private NotifyClientService _service;
        /// <summary>
        /// Candidate HTTPS and HTTP ports (443/80 plus the two defaults each) used by the probe-URL
        /// builders, which copy the sets before removing a port.
        /// </summary>
        static HashSet<Int32> _httpsPorts;
        static HashSet<Int32> _httpPorts;
        /// <summary>
        /// Ordered (HTTPS port, HTTP port) pairs that IdentifyRequestAsync probes in turn: (443,
        /// 80), then (44301, 8080), then (44302, 8081).
        /// </summary>
        static List<Tuple<Int32, Int32>> _defaultURLsPorts;
        private const String LOCALSERVICE_APP_NAME = "FENROBEX.LocalService";
        private const String SERVICE_NET_PIPE_URL = "net.pipe://localhost/FENROBEX5";
        private const String SERVICE_LOCAL_NOTIFY_NET_PIPE_URL = "net.pipe://localhost/FENROBEX5LocalListenOnChange";
        private const String LOG_FOLDER_PATH = @"FENROBEX\ClientRequestLog";
        #endregion Private Fields

        #region Ctor And Init

        /// <summary>
        /// Runs once per AppDomain before first use, so the port tables exist and the log folder is
        /// resolved before any instance can log a request.
        /// </summary>
        static CommunicationService()
        {
            _httpsPorts = new HashSet<int>() { 443, DEFAULT_HTTPS_PORT_2, DEFAULT_HTTPS_PORT_3 };
            _httpPorts = new HashSet<int>() { 80, DEFAULT_PORT_2, DEFAULT_PORT_3 };
            _defaultURLsPorts = new List<Tuple<int, int>>()
            {
                new Tuple<int, int>(443, 80),
                new Tuple<int, int>(DEFAULT_HTTPS_PORT_2, DEFAULT_PORT_2),
                new Tuple<int, int>(DEFAULT_HTTPS_PORT_3, DEFAULT_PORT_3)
            };
            // If folder creation fails, _requestLogPath stays null; later log writes then throw
            // inside Path.Combine and their own catch blocks log the error.
            CreateRequestLog();
        }

        /// <summary>
        /// Imported by MEF with the Prism logger and event aggregator. The order matters in one
        /// place: the exit subscription is made last, after the local service has been started or
        /// probed.
        /// </summary>
        [ImportingConstructor]
        public CommunicationService(ILoggerFacade logger, IEventAggregator eventAggregator)
        {
            _logger = logger;
            _proxyFactory = new ServerProxyFactory(eventAggregator);
            // Sets the process-wide default proxy for WebRequest, which affects every
            // HttpWebRequest in the application and not only this service.
            WebRequest.DefaultWebProxy = WebProxyUtils.GetWebProxy();
            _lock = new object();
            // Runs synchronously inside construction, so resolving this service can block on
            // process enumeration, WMI owner lookups and a local identify round trip.
            StartupLocalService();
            _requestIDsCollection = new HashSet<Guid>();
            _eventAggregator = eventAggregator;
            // On ApplicationExitEvent the local service processes owned by the current user are
            // killed.
            _eventAggregator.GetEvent<ApplicationExitEvent>().Subscribe(CloseLocalServer);
        }
        /// <summary>
        /// Chooses the folder for request/response XML logs and creates it if needed. With
        /// SCADA_ENV set to exactly "development" the folder sits under the client base directory;
        /// any other value, or none, puts it under the roaming ApplicationData folder. Both end in
        /// FENROBEX\ClientRequestLog.
        /// </summary>
        static private void CreateRequestLog()
        {
            try
            {
                string requestLogPath;
                var env = Environment.GetEnvironmentVariable("SCADA_ENV");
                if (!string.IsNullOrEmpty(env) && env == "development")
                {
                    requestLogPath = Path.Combine(FENROBEXClientGlobals.BaseDir, LOG_FOLDER_PATH);
                }
                else
                {
                    requestLogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), LOG_FOLDER_PATH);
                }
                if (!Directory.Exists(requestLogPath))
                {
                    Directory.CreateDirectory(requestLogPath);
                }
                // Assigned only after the directory exists, so a non-null path always refers to a
                // folder that was present at startup.
                _requestLogPath = requestLogPath;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

        }
        /// <summary>
        /// Written only by CreateRequestLog in the static constructor, then read by the logging
        /// methods through GetRequestLogPath.
        /// </summary>
        static String _requestLogPath;
        public static String GetRequestLogPath()
        {
            return _requestLogPath;
        }
        #endregion


        #region ICommunicationService

        /// <summary>
        /// Makes sure a responsive local service owned by the current user is running. If none
        /// exists, one is started. If one exists but fails the identify test, every same-named
        /// process owned by this user is killed and a new one is started. Processes of other users
        /// are never touched.
        /// </summary>
        private void StartupLocalService()
        {
            lock (_lock)
            {
                if (_isLocalServerOnStartUp)
                {
                    return;//Startup local service just once on
                }
                _isLocalServerOnStartUp = true;
            }
            // Any failure clears the flag again, so a later StartupLocalService or
            // IdentifyRequestAsync call may retry.
            try
            {
                if (DoesLocalServiceProcessExist())
                {
                    UILoggerUtils.Log("StartupLocalService:Local service  exists", LogLevel.System, true);
                    // IsLocalServiceResponsive sends a real identify request over the inner server
                    // URL, so this check costs a full proxy round trip.
                    if (!IsLocalServiceResponsive())
                    {
                        UILoggerUtils.Log("StartupLocalService:Local service  isn't responsive", LogLevel.Warning, true);
                        Process[] processes = null;
                        try
                        {
                            processes = Process.GetProcessesByName(LOCALSERVICE_APP_NAME);
                            if (processes.Length > 0)
                            {
                                foreach (var process in processes)
                                {
                                    // Ownership comes from WMI. A process whose owner cannot be
                                    // read gives an empty name, does not match
                                    // Environment.UserName and is left running.
                                    var userName = GetProcessOwnerByID(process.Id);

                                    if (Environment.UserName == userName)
                                    {
                                        UILoggerUtils.Log("StartupLocalService:Kill Local service", LogLevel.Warning);
                                        process.Kill();
                                    }
                                }
                            }
                            UILoggerUtils.Log("StartupLocalService:Start Local service", LogLevel.Info);
                            CreateAndStartLocalServiceProcess();
                        }
                        catch (Exception ex)
                        {
                            // Reset here as well as in the outer catch, because this inner catch
                            // swallows kill/start failures before the outer one can see them.
                            _isLocalServerOnStartUp = false;
                            UILoggerUtils.LogException(ex, false);
                        }
                        finally
                        {
                            // The Process objects from GetProcessesByName hold OS handles; they
                            // are disposed whether the kill and restart succeeded or not.
                            if (processes != null)
                            {
                                foreach (var process in processes)
                                {
                                    process.Dispose();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // No process of that name owned by this user, so one is started without a
                    // responsiveness check.
                    CreateAndStartLocalServiceProcess();
                }
            }
            catch (Exception e)
            {
                _isLocalServerOnStartUp = false;
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Launches the local service executable from the bin folder, hidden and without the shell.
        /// Its single argument is the current user name with spaces removed, the same suffix
        /// TestLocalService appends to the inner server URL. For user "Jane Doe" both sides use
        /// "JaneDoe".
        /// </summary>
        private void CreateAndStartLocalServiceProcess()
        {
            var localServicePath = Path.Combine(IfrastructuresUtils.GetBinPath(), LOCALSERVICE_APP_NAME);
            var processInfo = new ProcessStartInfo();
            string username = System.Environment.UserName.Replace(" ", "");
            processInfo.Arguments = username;
            processInfo.FileName = localServicePath;
            processInfo.RedirectStandardOutput = true;
            processInfo.RedirectStandardError = true;
            processInfo.UseShellExecute = false;
            processInfo.CreateNoWindow = true;
            var process = new Process();
            process.StartInfo = processInfo;
            process.EnableRaisingEvents = true;
            process.Start();
            // Kept only as a reference. Shutdown does not use it; CloseLocalServer finds processes
            // by name and owner instead.
            _innerProcees = process;
        }

        /// <summary>
        /// Synchronous request through a fresh proxy that is always closed afterwards. Any
        /// exception is logged and swallowed, and the caller then gets FailToConnectResult. When
        /// logRequest is set and the workspace enables request logging, the request is written
        /// before sending and a non-null response after receiving.
        /// </summary>
        public FENROBEXResultStatusPair<FENROBEXResponse> Request(FENROBEXRequest request,
            String serverURL, TimeSpan? timeout = null, bool logRequest = false, string prefix = null)
        {
            var server = FENROBEXResultStatusPair<FENROBEXResponse>.FailToConnectResult;
            IServerProxy serverProxy = null;
            try
            {
                serverProxy = _proxyFactory.CreateProxy(serverURL, timeout);

                if (logRequest && FENROBEXClientWorkspace.Instance.LogRequests)
                {
                    LogRequest(request, prefix, serverURL, request.ID.ToString());
                }
                server = serverProxy.Request(request);
                if (logRequest && FENROBEXClientWorkspace.Instance.LogRequests && server.Response != null)
                {
                    LogResponse(server.Response, prefix, serverURL, request.ID.ToString());
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
            finally
            {
                if (serverProxy != null)
                {
                    serverProxy.CloseConnection();
                }
            }
            // A reply from the inner server that is not a WCF failure proves the local service is
            // up, so the startup guard is released and a later WCF failure may trigger a restart.
            if (serverURL == FENROBEXClientGlobals.FENROBEXInnerServerURL && server.ResponseStatus != PQZStatus.Communication_ExceptionWCF)
            {
                _isLocalServerOnStartUp = false;
            }
            return server;
        }

        /// <summary>
        /// Writes the response as XML to the request log folder. The name has the form "Response
        /// &lt;dd MM yyyy hh mm ss fff&gt;_&lt;prefix&gt;_&lt;request id&gt;.xml", so the matching
        /// request file shares prefix and ID. Failures are logged, never rethrown.
        /// </summary>
        private void LogResponse(FENROBEXResponse response, string prefix, string url, string reqID)
        {
            try
            {
                var requestLogPath = GetRequestLogPath();
                var xml = PQZxmlWriter.WriteMessage(response, true);
                string reqType = "Response";
                var file = reqType + " " + DateTime.Now.ToString("dd MM yyyy hh mm ss fff") + "_" + prefix + "_" + reqID + ".xml";

                File.WriteAllText(Path.Combine(requestLogPath, file), xml, Encoding.UTF8);
            }
            catch (Exception exception)
            {
                UILoggerUtils.LogException(exception, false);
            }

        }

        /// <summary>
        /// Sends an identify request to the current user's local service endpoint, the inner server
        /// URL plus the space-stripped user name. Errors are logged and yield FailToConnectResult,
        /// which IsLocalServiceResponsive treats as not responsive.
        /// </summary>
        public FENROBEXResultStatusPair<IdentifyResponse> TestLocalService()
        {
            var identifyRequest = new IdentifyRequest(Guid.NewGuid());
            var res = FENROBEXResultStatusPair<IdentifyResponse>.FailToConnectResult;
            string username = System.Environment.UserName.Replace(" ", "");
            IServerProxy serverProxy = null;
            try
            {
                serverProxy = _proxyFactory.CreateProxy(FENROBEXClientGlobals.FENROBEXInnerServerURL
                                                        + username,
                                          TimeSpan.FromTicks(5));

                res = serverProxy.IdentifyRequest(identifyRequest);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            finally
            {
                if (serverProxy != null)
                {
                    serverProxy.CloseConnection();
                }

            }
            return res;
        }

        public async Task<FENROBEXResultStatusPair<IdentifyResponseObject>> IdentifyRequestAsync(IdentifyRequest request, String url, TimeSpan? timeout = null, bool reattemptUsingScanningPorts = false)
        {
            var responseAndStatus = FENROBEXResultStatusPair<IdentifyResponseObject>.FailToConnectResult;
            IServerProxy serverProxy = null;

            // This branch has no catch, so exceptions from proxy creation or the call reach the
            // caller instead of becoming FailToConnectResult.
            if (IsInnerServerURL(url))
            {
                serverProxy = _proxyFactory.CreateProxy(url, timeout);
                var innerResult = await serverProxy.IdentifyRequestAsync(request);
                // On a WCF failure the method returns FailToConnectResult; it starts the service
                // only if no start is pending, and the caller has to retry.
                if (innerResult.ResponseStatus == PQZStatus.Communication_ExceptionWCF)
                {
                    if (!_isLocalServerOnStartUp)
                    {
                        StartupLocalService();// start it if it was not started sucessfully
                    }
                }
                else
                {
                    // Any non-WCF status, not only OK, clears the startup guard and is returned
                    // with the inner URL.
                    _isLocalServerOnStartUp = false;
                    responseAndStatus = new FENROBEXResultStatusPair<IdentifyResponseObject>(new IdentifyResponseObject()
                    {
                        Response = innerResult.Response,
                        URL = url
                    }, innerResult.ResponseStatus);
                }
            }
            else
            {
                try
                {
                    serverProxy = _proxyFactory.CreateProxy(url, timeout);

                    var resultPair = await serverProxy.IdentifyRequestAsync(request);
                    UILoggerUtils.Log($"First time try  : URI {url} Result {resultPair.ResponseStatus}", LogLevel.Info);
                    // The first proxy is closed here before probing, and again in the finally
                    // block further down.
                    if (resultPair.ResponseStatus != PQZStatus.OK)
                    {
                        // Close communications
                        serverProxy.CloseConnection();
                        var uri = new Uri(url);
                        if (!uri.IsDefaultPort)//If URL contain port
                        {
                            try
                            {
                                UriBuilder uriB = new UriBuilder(Uri.UriSchemeHttp, uri.Host, uri.Port, "\\FENROBEX5");
                                responseAndStatus = await GetIdentify(request, uriB.ToString(), timeout);
                                if (responseAndStatus.ResponseStatus == PQZStatus.OK)
                                {
                                    return responseAndStatus;
                                }
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex, false);
                            }
                        }
                        // When nothing answers OK, responseAndStatus keeps the last failed probe,
                        // so the caller sees that probe's status and a null response object.
                        for (int i = 0; i < _defaultURLsPorts.Count; i++)
                        {
                            var ports = _defaultURLsPorts[i];
                            UriBuilder uriBuilder;
                            // For an HTTPS URL on 443 the original request already covered
                            // https:443, so only http:80 is tried for the first pair.
                            if (IgnoreFirstDefaultHttps(uri, i)) //we need to skip first probe
                            {
                                uriBuilder = new UriBuilder(Uri.UriSchemeHttp, uri.Host, ports.Item2, "\\FENROBEX5");
                                responseAndStatus = await GetIdentify(request, uriBuilder.ToString(), timeout);
                                UILoggerUtils.Log($"URI {uriBuilder} Result {responseAndStatus.ResponseStatus}", LogLevel.Info);
                            }
                            else
                            {
                                uriBuilder = new UriBuilder(Uri.UriSchemeHttps, uri.Host, ports.Item1, "\\FENROBEX5");
                                responseAndStatus = await GetIdentify(request, uriBuilder.ToString(), timeout);
                                UILoggerUtils.Log($"URI {uriBuilder} Result {responseAndStatus.ResponseStatus}", LogLevel.Info);
                                // Each pair is tried HTTPS first, with the plain HTTP port only as
                                // the fallback.
                                if (responseAndStatus.ResponseStatus != PQZStatus.OK)
                                {
                                    uriBuilder = new UriBuilder(Uri.UriSchemeHttp, uri.Host, ports.Item2, "\\FENROBEX5");
                                    responseAndStatus = await GetIdentify(request, uriBuilder.ToString(), timeout);
                                }
                                UILoggerUtils.Log($"URI {uriBuilder} Result {responseAndStatus.ResponseStatus}", LogLevel.Info);
                            }
                            // Probing stops at the first OK answer. Later pairs are not tried.
                            if (responseAndStatus.ResponseStatus == PQZStatus.OK)
                            {
                                return responseAndStatus;
                            }
                        }
                    }
                    else
                    {
                        // The given URL answered OK on the first try; it is wrapped unchanged and
                        // no probing happens.
                        responseAndStatus = new FENROBEXResultStatusPair<IdentifyResponseObject>(new IdentifyResponseObject()
                        {
                            Response = resultPair.Response,
                            URL = url
                        }, resultPair.ResponseStatus);
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e, false);
                }
                finally
                {
                    // This runs even when a probe succeeded and returned early, so the first proxy
                    // is closed on every path. If CreateProxy threw, serverProxy is still null
                    // here and nothing is closed.
                    if (serverProxy != null)
                    {
                        serverProxy.CloseConnection();
                    }
                }
            }
            return responseAndStatus;
        }
        /// <summary>
        /// One identify attempt against a URL. On OK it wraps the response with the URL that
        /// answered; otherwise it returns a null response object with the failing status.
        /// Exceptions are not caught here; callers handle them.
        /// </summary>
        private async Task<FENROBEXResultStatusPair<IdentifyResponseObject>> GetIdentify(IdentifyRequest request, String url, TimeSpan? timeout = null)
        {
            var res = FENROBEXResultStatusPair<IdentifyResponseObject>.Empty;
            var proxy = _proxyFactory.CreateProxy(url, timeout);
            var result = await proxy.IdentifyRequestAsync(request);
            if (result.ResponseStatus == PQZStatus.OK)
            {
                res = new FENROBEXResultStatusPair<IdentifyResponseObject>(new IdentifyResponseObject()
                {
                    Response = result.Response,
                    URL = url
                }, result.ResponseStatus);
            }
            else
            {
                // Keeping the real status lets IdentifyRequestAsync tell failures apart and report
                // the last one after all probes fail.
                res = new FENROBEXResultStatusPair<IdentifyResponseObject>(default(IdentifyResponseObject), result.ResponseStatus);
            }
            return res;
        }

        private static bool IgnoreFirstDefaultHttps(Uri uri, int i)
        {
            return i == 0 && uri.Scheme == Uri.UriSchemeHttps && (uri.Port <= 0 || uri.Port == 443);
        }

        private List<String> CreateHttpsProbeURLs(Uri uri)
        {
            var list = new List<String>();
            var ports = new HashSet<int>(_httpsPorts);
            if (uri.Scheme == Uri.UriSchemeHttps)
            {
                // A reported port of 0 is treated as the scheme default and removes 443.
                if (uri.Port == 0)
                {
                    ports.Remove(443);
                }
                else
                {
                    ports.Remove(uri.Port);
                }

            }
            foreach (var port in ports)
            {
                var uriBuilder = new UriBuilder(Uri.UriSchemeHttps, uri.Host, port, "\\FENROBEX5");
                list.Add(uriBuilder.Uri.ToString());
            }
            return list;
        }

        /// <summary>
        /// HTTP counterpart of CreateHttpsProbeURLs. It excludes the URI's own port only when the
        /// URI is plain HTTP, with 0 meaning 80.
        /// </summary>
        private List<String> CreateHttpProbeURLs(Uri uri)
        {
            var list = new List<String>();
            var ports = new HashSet<int>(_httpPorts);
            if (uri.Scheme == Uri.UriSchemeHttp)
            {
                if (uri.Port == 0)
                {
                    ports.Remove(80);
                }
                else
                {
                    ports.Remove(uri.Port);
                }

            }
            foreach (var port in ports)
            {
                var uriBuilder = new UriBuilder(Uri.UriSchemeHttp, uri.Host, port, "\\FENROBEX5");
                list.Add(uriBuilder.Uri.ToString());
            }
            return list;
        }

        /// <summary>
        /// Exact string comparison. A URL that differs only in case, a trailing slash or an
        /// appended user name does not count as the inner server.
        /// </summary>
        private static bool IsInnerServerURL(string url)
        {
            return url == FENROBEXClientGlobals.FENROBEXInnerServerURL;
        }

        /// <summary>
        /// Fire-and-forget request. The ID is registered first, the reply is awaited, and
        /// responseCallback runs only if the ID was not removed by CancelRequest(s) in the
        /// meantime. Any exception, faulted channel included, becomes a null response with
        /// Communication_ExceptionWCF, so the callback always gets a status unless the request was
        /// cancelled.
        /// </summary>
        public async void RequestAsync(FENROBEXRequest request,
            String serverURL,
            Action<FENROBEXResponse,
            Guid, object, PQZStatus> responseCallback, object requestState,
            TimeSpan? timeout = null)
        {
            IServerProxy serverProxy = null;
            FENROBEXResultStatusPair<FENROBEXResponse> responseAndStatus;
            // Registration must happen before the await so that a cancel issued while the request
            // is in flight finds the ID to remove.
            lock (_requestIDsCollection)
            {
                _requestIDsCollection.Add(request.ID);
            }
            try
            {
                serverProxy = _proxyFactory.CreateProxy(serverURL, timeout);
                responseAndStatus = await serverProxy.RequestAsync(request);
            }
            catch (CommunicationObjectFaultedException ex)
            {
                responseAndStatus = new FENROBEXResultStatusPair<FENROBEXResponse>(null, PQZStatus.Communication_ExceptionWCF);
                UILoggerUtils.LogException(ex, false);
            }
            catch (Exception ex)
            {
                responseAndStatus = new FENROBEXResultStatusPair<FENROBEXResponse>(null, PQZStatus.Communication_ExceptionWCF);
                UILoggerUtils.LogException(ex, false);
            }
            finally
            {
                if (serverProxy != null)
                {
                    serverProxy.CloseConnection();
                }
            }
            // The presence check and the later removal are separate locks, and the callback runs
            // between them with no lock held. A cancel in that gap does not stop a callback
            // already deciding to run.
            var request_id_is_not_canceled = false;
            lock (_requestIDsCollection)
            {
                if (_requestIDsCollection.Contains(request.ID))
                {
                    request_id_is_not_canceled = true;
                }

            }
            if (request_id_is_not_canceled)
            {
                // Because the set holds each ID once, two in-flight requests sharing an ID share
                // one entry; whichever finishes first removes it and the other's callback is
                // skipped.
                responseCallback.Invoke(responseAndStatus.Response, request.ID, requestState, responseAndStatus.ResponseStatus);
                lock (_requestIDsCollection)
                {
                    _requestIDsCollection.Remove(request.ID);
                }
            }

        }

        /// <summary>
        /// Awaitable request. A token that was cancelled by the time the reply arrives replaces the
        /// result with Communication_Cancaled, but the call itself is not stopped early. Any
        /// exception yields a null response with Communication_ExceptionWCF, and the proxy is
        /// always closed.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<FENROBEXResponse>> RequestAsync(FENROBEXRequest request,
             String serverURL, CancellationToken? ct = null,
             TimeSpan? timeout = null, bool logRequest = false, string prefix = null)
        {
            // Created outside the try, so a proxy-creation exception reaches the caller and is not
            // turned into a status.
            var serverProxy = _proxyFactory.CreateProxy(serverURL, timeout);
            FENROBEXResultStatusPair<FENROBEXResponse> responseAndStatus;
            try
            {
                if (logRequest && FENROBEXClientWorkspace.Instance.LogRequests)
                {
                    LogRequest(request, prefix, serverURL, request.ID.ToString());
                }
                responseAndStatus = await serverProxy.RequestAsync(request);
                // The flag is cleared only when the status is not a WCF exception.
                if (serverURL == FENROBEXClientGlobals.FENROBEXInnerServerURL
                    && responseAndStatus.ResponseStatus != PQZStatus.Communication_ExceptionWCF)
                {
                    _isLocalServerOnStartUp = false;
                }
                // The startup guard is already settled above, based on the real reply, before
                // cancellation can overwrite the status.
                if (ct != null)
                {
                    if (ct.Value.IsCancellationRequested)
                    {
                        responseAndStatus = new FENROBEXResultStatusPair<FENROBEXResponse>(null, PQZStatus.Communication_Cancaled);
                    }
                }
                if (serverURL == FENROBEXClientGlobals.FENROBEXInnerServerURL
                    && responseAndStatus.ResponseStatus != PQZStatus.Communication_ExceptionWCF)
                {
                    _isLocalServerOnStartUp = false;
                }
                // After a cancel the response is null, so nothing is logged even when logging is
                // on.
                if (logRequest && FENROBEXClientWorkspace.Instance.LogRequests && responseAndStatus.Response != null)
                {
                    LogResponse(responseAndStatus.Response, prefix, serverURL, request.ID.ToString());
                }
            }
            catch (Exception ex)
            {
                responseAndStatus = new FENROBEXResultStatusPair<FENROBEXResponse>(null, PQZStatus.Communication_ExceptionWCF);
                UILoggerUtils.LogException(ex, false);
            }
            finally
            {
                if (serverProxy != null)
                {
                    serverProxy.CloseConnection();
                }
            }
            return responseAndStatus;
        }

        /// <summary>
        /// Cancels by forgetting the ID. The network call still completes; only the callback in
        /// RequestAsync or the license callback is skipped. Unknown IDs are ignored.
        /// </summary>
        public void CancelRequest(Guid requestID)
        {
            lock (_requestIDsCollection)
            {
                _requestIDsCollection.Remove(requestID);
            }
        }
        /// <summary>
        /// Same as CancelRequest for many IDs, under a single lock so no callback check can
        /// interleave part-way through the batch.
        /// </summary>
        public void CancelRequests(IEnumerable<Guid> requestsIDs)
        {
            lock (_requestIDsCollection)
            {
                foreach (var requestID in requestsIDs)
                {
                    _requestIDsCollection.Remove(requestID);
                }
            }

        }

        /// <summary>
        /// Writes the request as XML to the log folder, first trimming the folder to the configured
        /// maximum. The session ID is blanked while serializing and restored right after, so it
        /// never appears in log files. Errors are logged and swallowed.
        /// </summary>
        private void LogRequest(FENROBEXRequest request, string logPrefix, String url, string reqID)
        {
            try
            {
                TryCleanRequestResponseLog();
                var sessionID = request.SessionID;
                request.SessionID = Guid.Empty;
                var requestLogPath = GetRequestLogPath();
                var xml = PQZxmlWriter.WriteMessage(request, true);
                request.SessionID = sessionID;
                string reqType = "Request";
                // The timestamp goes down to milliseconds and the request ID is appended, so two
                // requests logged in the same millisecond still get different names.
                var file = reqType + " " + DateTime.Now.ToString("dd MM yyyy hh mm ss fff") + "_" + logPrefix + "_" + reqID + ".xml";
                File.WriteAllText(Path.Combine(requestLogPath, file), xml, Encoding.UTF8);

            }
            catch (Exception exception)
            {

                UILoggerUtils.LogException(exception, false);
            }

        }
        /// <summary>
        /// Deletes the oldest entries by creation time until the count is back to
        /// MaxNumberOfLoggedFiles. Example: a maximum of 100 and 103 entries deletes the 3 oldest.
        /// It runs before each new request is logged, so the folder can briefly hold the maximum
        /// plus the newest files.
        /// </summary>
        private void TryCleanRequestResponseLog()
        {
            try
            {
                var maxFilesCount = FENROBEXClientWorkspace.Instance.MaxNumberOfLoggedFiles;
                var requestLogPath = GetRequestLogPath();
                var directoryInfo = new DirectoryInfo(requestLogPath);
                var fileInfos = directoryInfo.GetFileSystemInfos();
                // Counts files and subdirectories alike, as GetFileSystemInfos returns both.
                if (fileInfos.Length > maxFilesCount)
                {
                    var orderedFiles = fileInfos.OrderBy(f => f.CreationTime);
                    var filesToDeleteOverTheMax = fileInfos.Length - FENROBEXClientWorkspace.Instance.MaxNumberOfLoggedFiles;
                    foreach (var file in orderedFiles)
                    {
                        if (filesToDeleteOverTheMax <= 0)
                        {
                            break;
                        }
                        try
                        {
                            file.Delete();

                            // Decremented only after a successful delete, so an entry that cannot
                            // be removed is skipped and the next oldest is tried instead.
                            filesToDeleteOverTheMax--;
                        }
                        catch (Exception e)
                        {
                            UILoggerUtils.LogException(e, false);
                        }

                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Builds a license server client from the binding configuration named
        /// FENROBEXServerSecureHttpBinding_IPQSLicenseServer. A given timeout overrides both send
        /// and receive; otherwise the configured values apply.
        /// </summary>
        private static FENROBEXLicenseServerClient CreateLicenseProxy(string url, TimeSpan? timeout)
        {
            WSHttpBinding wSHttpBinding = new WSHttpBinding("FENROBEXServerSecureHttpBinding_IPQSLicenseServer");
            if (timeout.HasValue)
            {
                wSHttpBinding.ReceiveTimeout = timeout.Value;
                wSHttpBinding.SendTimeout = timeout.Value;
            }
            EndpointAddress remoteAddress = new EndpointAddress(url);
            return new FENROBEXLicenseServerClient(wSHttpBinding, remoteAddress);
        }
        /// <summary>
        /// Duplex named-pipe client for the fixed FENROBEX5 pipe. Its InstanceContext wraps this
        /// object, so server callbacks arrive through this class's IListenOnChangesCallback
        /// members.
        /// </summary>
        private ListenOnChangesClient CreateNotifyRemoteServerProxy(TimeSpan? timeout)
        {
            NetNamedPipeBinding wSHttpBinding = new NetNamedPipeBinding("FENROBEXServerNamedPipeBinding");
            EndpointAddress remoteAddress = new EndpointAddress(SERVICE_NET_PIPE_URL);
            return new ListenOnChangesClient(new InstanceContext(this), wSHttpBinding, remoteAddress);
        }
        /// <summary>
        /// Same as the remote notify proxy but aimed at a per-user pipe, the local notify URL with
        /// the user name appended.
        /// </summary>
        private ListenOnChangesClient CreateNotifyLocalServerProxy(string userName, TimeSpan? timeout)
        {
            NetNamedPipeBinding wSHttpBinding = new NetNamedPipeBinding("FENROBEXServerNamedPipeBinding");
            EndpointAddress remoteAddress = new EndpointAddress(SERVICE_LOCAL_NOTIFY_NET_PIPE_URL + userName);
            return new ListenOnChangesClient(new InstanceContext(this), wSHttpBinding, remoteAddress);
        }

        #endregion ICommunicationService
        /// <summary>
        /// Looks up the owner of a process through WMI Win32_Process. GetOwner fills the array with
        /// user and domain and returns 0 on success; only the user name is returned. An empty
        /// string means no match or no readable owner, which never equals a real user name in the
        /// ownership checks.
        /// </summary>
        public string GetProcessOwnerByID(int processId)
        {
            ManagementObjectSearcher ManOb = new ManagementObjectSearcher("Select * From Win32_Process Where ProcessID = " + processId.ToString());
            foreach (ManagementObject item in ManOb.Get())
            {
                string[] s = new string[2] { string.Empty, string.Empty };

                if (Convert.ToInt32(item.InvokeMethod("GetOwner", s)) == 0)
                {
                    return s[0];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Sends the request as XML over WS-HTTP to the license service and parses the XML reply. A
        /// timeout maps to Communication_ExceptionTCP; a missing endpoint or any other error maps
        /// to Communication_ExceptionWCF with a null response.
        /// </summary>
        public FENROBEXResultStatusPair<FENROBEXResponse> RequestToLicenceServer(FENROBEXRequest request,
                                                                      String serverURL, TimeSpan? timeout = null)
        {
            PQZStatus responseStatus = PQZStatus.OK;
            FENROBEXResponse response = null;
            FENROBEXLicenseServerClient client = null;
            try
            {
                // The endpoint is always read from the workspace license settings.
                client = CreateLicenseProxy(FENROBEXClientWorkspace.Instance.LicenseSettings.LicenseServiceURL, timeout);

                var xml = PQZxmlWriter.WriteMessage(request, true);
                // The cast throws if the reply is another message type, and the generic catch
                // turns that into a WCF failure status.
                response = (FENROBEXResponse)PQZxmlReader.ReadMessage(client.RequestXML(xml));
            }
            catch (TimeoutException ex)
            {
                responseStatus = PQZStatus.Communication_ExceptionTCP;
                UILoggerUtils.LogException(ex, false);
            }
            catch (EndpointNotFoundException ex)
            {
                responseStatus = PQZStatus.Communication_ExceptionWCF;
                UILoggerUtils.LogException(ex, false);
            }
            catch (Exception ex)
            {
                responseStatus = PQZStatus.Communication_ExceptionWCF;
                UILoggerUtils.LogException(ex, false);
            }
            finally
            {
                // A faulted WCF channel must be aborted because Close would throw on it; an open
                // one is closed normally. Errors during cleanup are only logged.
                if (client != null)
                {
                    try
                    {
                        if (client.State == CommunicationState.Faulted)
                        {
                            client.Abort();
                        }
                        else if (client.State != CommunicationState.Closed)
                        {
                            client.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        UILoggerUtils.LogException(e, false);
                    }
                }

            }
            return new FENROBEXResultStatusPair<FENROBEXResponse>(response, responseStatus);
        }


        #region Task pattern methods

        /// <summary>
        /// Runs the synchronous license request on a thread-pool thread. The URL passed on is empty
        /// because the endpoint comes from the license settings.
        /// </summary>
        public Task<FENROBEXResultStatusPair<FENROBEXResponse>>
            RequestToLicenseSerevrAsyncTask(FENROBEXRequest request, TimeSpan? timeout)
        {
            return Task.Run(() => RequestToLicenceServer(request, string.Empty, timeout));
        }
        /// <summary>
        /// Callback-style license request using the client's Begin/End pair. The request ID is
        /// registered for cancellation and the client, caller state and callback travel in the
        /// async state object to ResponseFromLicenseSerevrCallback. Exceptions from serialization
        /// or BeginRequestXML propagate to the caller.
        /// </summary>
        public void RequestToLicenseSerevrAsync(FENROBEXRequest request,
            string serverURL, Action<FENROBEXResponse,
            Guid, object, PQZStatus> responseCallback, object requestState,
            TimeSpan? timeout = null)
        {
            var client = CreateLicenseProxy(FENROBEXClientWorkspace.Instance.LicenseSettings.LicenseServiceURL, timeout);
            var asyncState = new AsyncLicenseComminicationState(request.ID, client, requestState, responseCallback);
            lock (_requestIDsCollection)
            {
                _requestIDsCollection.Add(request.ID);
            }
            var xml = PQZxmlWriter.WriteMessage(request, true);
            // The ID is registered before sending, so a fast reply never finds it missing.
            client.BeginRequestXML(xml, new AsyncCallback(ResponseFromLicenseSerevrCallback), asyncState);
            _logger.Log("Async request was sent , request id " + request.ID, Category.Info, Priority.None);
        }
        /// <summary>
        /// Completion handler for the async license request. It ends the call, maps errors to
        /// statuses the same way as RequestToLicenceServer, and invokes the caller's callback only
        /// if the request was not cancelled. A null or foreign async state is logged and dropped
        /// with no callback.
        /// </summary>
        private void ResponseFromLicenseSerevrCallback(IAsyncResult ar)
        {
            AsyncLicenseComminicationState asyncState = ar.AsyncState as AsyncLicenseComminicationState;
            if (asyncState == null)
            {
                _logger.Log("Response was recieved, but async state is null", Category.Debug, Priority.None);
                return;
            }
            FENROBEXResponse response = null;
            PQZStatus responseStatus = PQZStatus.Communication_ExceptionWCF;
            try
            {
                response = (FENROBEXResponse)PQZxmlReader.ReadMessage(asyncState.ClientProxy.EndRequestXML(ar));
                // If the reply does not deserialize as an FENROBEXResponse, response is null and
                // this line throws into the generic catch, which reports a WCF failure.
                _logger.Log("Response was recieved , request id " + response.ID, Category.Info, Priority.None);
                responseStatus = PQZStatus.OK;
            }
            catch (TimeoutException ex)
            {
                responseStatus = PQZStatus.Communication_ExceptionTCP;
                _logger.Log(ex.Message, Category.Exception, Priority.High);

            }
            catch (EndpointNotFoundException ex1)
            {
                responseStatus = PQZStatus.Communication_ExceptionWCF;
                _logger.Log(ex1.Message, Category.Exception, Priority.High);

            }
            catch (Exception ex)
            {
                responseStatus = PQZStatus.Communication_ExceptionWCF;
                _logger.Log(ex.Message, Category.Exception, Priority.High);
            }

            // Same cancellation handshake as the callback RequestAsync: check under the lock, call
            // back unlocked, then remove the ID.
            var request_id_is_not_canceled = false;
            lock (_requestIDsCollection)
            {
                if (_requestIDsCollection.Contains(asyncState.RequestID))
                {
                    request_id_is_not_canceled = true;
                }

            }
            if (request_id_is_not_canceled)
            {
                asyncState.Callback.Invoke(response, asyncState.RequestID, asyncState.InnerState, responseStatus);
                lock (_requestIDsCollection)
                {
                    _requestIDsCollection.Remove(asyncState.RequestID);
                }
            }
        }

        #endregion Task pattern methods



        #region Services notifications


        /// <summary>
        /// Pushes a request to the remote listen-on-changes service over the named pipe, using
        /// binary serialization instead of XML. Timeouts give Communication_ExceptionTCP; other
        /// errors give Communication_ExceptionWCF with a null response. The channel is aborted if
        /// faulted and closed otherwise.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<FENROBEXResponse>> NotifyRemoteServer(FENROBEXRequest request, TimeSpan? timeout = null)
        {
            FENROBEXResultStatusPair<FENROBEXResponse> result = default(FENROBEXResultStatusPair<FENROBEXResponse>);
            PQZStatus responseStatus = PQZStatus.OK;
            FENROBEXResponse response = null;
            ListenOnChangesClient updateLicenseProxy = null;
            try
            {
                updateLicenseProxy = CreateNotifyRemoteServerProxy(timeout);
                var requestBytes = PQZBinaryWriter.WriteMessage(request);
                var responseBytes = await updateLicenseProxy.PushChangesAsync(requestBytes);
                // The as-cast yields a null response with status OK when the reply decodes to some
                // other message type.
                response = PQZBinaryReader.ReadMessage(responseBytes) as FENROBEXResponse;
            }
            catch (TimeoutException ex)
            {
                responseStatus = PQZStatus.Communication_ExceptionTCP;
                UILoggerUtils.LogException(ex, false);
            }
            catch (EndpointNotFoundException ex)
            {
                responseStatus = PQZStatus.Communication_ExceptionWCF;
                UILoggerUtils.LogException(ex, false);
            }
            catch (Exception ex)
            {
                responseStatus = PQZStatus.Communication_ExceptionWCF;
                UILoggerUtils.LogException(ex, false);
            }
            finally
            {
                if (updateLicenseProxy != null)
                {
                    if (updateLicenseProxy.State == CommunicationState.Faulted)
                    {
                        updateLicenseProxy.Abort();
                    }
                    else if (updateLicenseProxy.State != CommunicationState.Closed)
                    {
                        updateLicenseProxy.Close();
                    }
                }
            }
            result.Response = response;
            result.ResponseStatus = responseStatus;
            return result;
        }
        /// <summary>
        /// Certificate check in the shape of a ServicePointManager validation callback. Senders
        /// that are not an HttpWebRequest are rejected. All others pass only when there are no SSL
        /// policy errors, whether or not the URI is the license service URL.
        /// </summary>
        private bool ValidateRemoteCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors policyErrors)
        {
            var request = sender as HttpWebRequest;
            if (request == null)
            {
                return false;  // not using .NET security)  
            }
            string requestURI = request.RequestUri.ToString();
            if (FENROBEXClientWorkspace.Instance.LicenseSettings.LicenseServiceURL == requestURI)
            {
                if (policyErrors != System.Net.Security.SslPolicyErrors.None)
                {
                    return false;
                }

                return System.Net.Security.SslPolicyErrors.None == policyErrors;
            }
            return System.Net.Security.SslPolicyErrors.None == policyErrors;
        }

        #endregion RemoteServer Request

        #region Local service

        /// <summary>
        /// Exit handler. It kills every local service process owned by the current user, including
        /// processes named FENROBEX.LocalService.vshost, and logs any failure without rethrowing.
        /// </summary>
        private void CloseLocalServer(object o)
        {
            try
            {

                _isLocalServerOnStartUp = true; //To avoid trying to run local service whe we close it 

                var processes = new Process[] { };
                processes = Process.GetProcessesByName(LOCALSERVICE_APP_NAME);
                if (processes.Length > 0)
                {
                    foreach (var process in processes)
                    {
                        var userName = GetProcessOwnerByID(process.Id);

                        if (Environment.UserName == userName)
                        {
                            UILoggerUtils.Log("Kill Local service", LogLevel.Info);
                            process.Kill();
                        }
                    }
                }
                // Same owner filter as above, applied to the vshost-named process.
                processes = Process.GetProcessesByName("FENROBEX.LocalService.vshost");
                if (processes.Length > 0)
                {
                    foreach (var process in processes)
                    {
                        var userName = GetProcessOwnerByID(process.Id);

                        if (Environment.UserName == userName)
                        {
                            UILoggerUtils.Log("Kill Local service", LogLevel.Info);
                            process.Kill();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// True when at least one process named like the local service is owned by the current
        /// user; processes of other users do not count.
        /// </summary>
        private bool DoesLocalServiceProcessExist()
        {
            var processes = Process.GetProcessesByName(LOCALSERVICE_APP_NAME);
            var result = false;
            if (processes != null && processes.Length > 0)
            {
                foreach (var process in processes)
                {
                    var userName = GetProcessOwnerByID(process.Id);

                    if (Environment.UserName == userName)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Responsive means the identify round trip in TestLocalService returned exactly OK; any
        /// other status or an exception counts as unresponsive.
        /// </summary>
        private bool IsLocalServiceResponsive()
        {
            var res = TestLocalService();
            return res.ResponseStatus == PQZStatus.OK;
        }

        #endregion Local service
        #region ServiceListenOnChanges

        /// <summary>
        /// Callback-contract member for notifications pushed from the server; it answers every call
        /// with null.
        /// </summary>
        public byte[] NotifyBinary(byte[] response)
        {
            return null;
        }

        /// <summary>
        /// Creates the notification host and opens it; failures are logged and leave the client not
        /// listening. Each call replaces the previous host reference.
        /// </summary>
        public void OpenClientListening()
        {
            try
            {
                _service = new NotifyClientService();
                _service.OpenHost();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

        }
        #endregion
        /// <summary>
        /// Asks the install server on its fixed named pipe to install from installPath. The integer
        /// it returns is cast straight to PQZStatus; any exception becomes
        /// Communication_ExceptionWCF.
        /// </summary>
        public async Task<PQZStatus> StartInstallApplication(string installPath)
        {
            var responseStatus = PQZStatus.OK;
            try
            {

                var network = "net.pipe://localhost/FENROBEX5InstallServer";
                NetNamedPipeBinding wSHttpBinding = new NetNamedPipeBinding("FENROBEXServerNamedPipeBinding");
                EndpointAddress remoteAddress = new EndpointAddress(network);
                var client = new InstallServerClient(wSHttpBinding, remoteAddress);
                // The double cast assumes the install server's result values line up with
                // PQZStatus values.
                responseStatus = (PQZStatus)(int)await client.InstallAsync(installPath);
            }
            catch (Exception ex)
            {
                responseStatus = PQZStatus.Communication_ExceptionWCF;
                UILoggerUtils.LogException(ex, false);
            }
            return responseStatus;
        }
    }
}
