/*
 * Acts as a client-side WCF proxy that forwards IPQSServer calls over a channel and turns their
 * failures into the application's own exceptions. The constructor gets its binding from
 * GetDefaultBinding, which reads a named binding element from the executable's configuration and
 * caches one binding object in a static field. Every instance registers itself in a static list.
 * One static dispatcher on ServicePointManager sends each server certificate check to the most
 * recently registered proxy whose scheme, host and port match the request, and that proxy
 * validates according to its SecurityMode and may raise eSslPolicyErrors. Dispose removes the
 * instance and detaches the dispatcher when the list becomes empty, so every proxy must be
 * disposed to keep the list accurate.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Configuration;
using System.Security.Authentication;

using FENROBEX.DBFramework;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Reports;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Network.Device;
using FENROBEX.Server.Common.Network.Database;
using FENROBEX.Server.Common.NotificationService;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using SecurityMode = FENROBEX.Server.Common.Security.SecurityMode;

namespace FENROBEX.Server.Common.Proxy
{
    /// <summary>
    /// Inherits channel management from ClientBase and also implements IPQSServer itself, so
    /// callers can hold the proxy as the service interface. Each member then either forwards to
    /// Channel, translates failures, or refuses with NotSupportedException.
    /// </summary>
    public class FENROBEXServerProxy : ClientBase<IPQSServer>, IPQSServer, IDisposable
    {
        /// <summary>
        /// Signature of eSslPolicyErrors: the URI the proxy was built for and the policy errors
        /// reported for the certificate, which may be SslPolicyErrors.None.
        /// </summary>
        public delegate void NotifySslPolicyErrorsHandler(Uri serverUri, SslPolicyErrors policyErrors);
        /// <summary>
        /// Raised from ValidateRemoteCertificate in Medium and High mode only, before the accept or
        /// reject decision, on every check including those with no errors; Low mode never raises
        /// it.
        /// </summary>
        public event NotifySslPolicyErrorsHandler eSslPolicyErrors;

        private delegate bool validateCertificate(Object sender, X509Certificate certificate,
                                                 X509Chain chain,
                                                 SslPolicyErrors sslPolicyErrors);

        /// <summary>
        /// Cached bindings shared by all instances. GetDefaultBinding keeps at most one of these
        /// three non-null at a time, because building a new one nulls the other two.
        /// </summary>
        private static BasicHttpBinding _DefaultHttpBinding;
        private static WSHttpBinding _SecureHttpBinding;
        private static NetNamedPipeBinding _DefaultNetNamedPipeBinding;
        /// <summary>
        /// Read by ValidateRemoteCertificate to choose Low, Medium or High validation for
        /// certificates presented to this proxy.
        /// </summary>
        private SecurityMode _SecurityMode;
        /// <summary>
        /// Address given to the constructor. DispatchRemoteCertificate compares its scheme, host
        /// and port with each request to find the proxy that owns a certificate check.
        /// </summary>
        private Uri _ServerUri;
        /// <summary>
        /// Consulted only in Medium mode, where true accepts a certificate despite policy errors.
        /// </summary>
        private bool _IgnoreSSLErrors;
        private static object BindingSync = new object(); // Used to avoid mt problems in GetDefaultBinding
        /// <summary>
        /// Holds every undisposed proxy in construction order. It also serves as the lock that
        /// guards both the list and the edits to the process-wide ServicePointManager callback. Its
        /// count tells Dispose when to detach the dispatcher.
        /// </summary>
        private static List<FENROBEXServerProxy> _ActiveProxies = new List<FENROBEXServerProxy>();

        /// <summary>
        /// The binding comes from the static GetDefaultBinding before the base constructor runs, so
        /// a null result reaches ClientBase unchanged. IgnoreSSLErrors defaults to false, which
        /// makes Medium validation strict.
        /// </summary>
        public FENROBEXServerProxy(Uri Address,
                              FENROBEXProxyFactory.Bindings Binding,
                              SecurityMode SecurityMode,
                              bool IgnoreSSLErrors = false)
            : base(GetDefaultBinding(Binding), new EndpointAddress(Address))
        {
            _SecurityMode = SecurityMode;
            _ServerUri = Address;
            _IgnoreSSLErrors = IgnoreSSLErrors;
            bool thereIsAPQSProxyMethod = false;
            // Registration and the callback check share one lock, so two constructors running at
            // once cannot both find the dispatcher absent and attach it twice.
            lock (_ActiveProxies)
            {
                // Registered before any request is sent, so certificate checks for this proxy's
                // server can find it from the first call.
                _ActiveProxies.Add(this);
                if (ServicePointManager.ServerCertificateValidationCallback != null)
                {
                    // ServerCertificateValidationCallback is process-wide and may carry handlers
                    // from other code. Each delegate in its invocation list is therefore
                    // inspected, rather than replacing the whole value.
                    foreach (Delegate d in ServicePointManager.ServerCertificateValidationCallback.GetInvocationList())
                    {
                        // Any method declared in this class counts as already attached. The only
                        // method attached here is the static DispatchRemoteCertificate, so one
                        // dispatcher serves all instances.
                        if (d.Method.DeclaringType == typeof(FENROBEXServerProxy))
                        {
                            thereIsAPQSProxyMethod = true;
                            break;
                        }
                    }
                }
                if (!thereIsAPQSProxyMethod)
                {
                    // Attached as a static method, so the delegate holds no instance and outlives
                    // any single proxy. Dispose removes it with an equal delegate when the last
                    // proxy goes.
                    ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(DispatchRemoteCertificate);
                }
            }

            // Endpoint.Contract describes the IPQSServer operations; only the one named
            // FENROBEXRequest is adjusted.
            foreach (System.ServiceModel.Description.OperationDescription op in Endpoint.Contract.Operations)
            {
                if (op.Name == "FENROBEXRequest")
                {
                    System.ServiceModel.Description.DataContractSerializerOperationBehavior dataContractBehavior =
                    op.Behaviors.Find<System.ServiceModel.Description.DataContractSerializerOperationBehavior>()
                    as System.ServiceModel.Description.DataContractSerializerOperationBehavior;
                    if (dataContractBehavior != null)
                    {
                        // Raises the serializer's item limit for that operation to the largest
                        // int, so large FENROBEXResponse graphs are not rejected for holding too
                        // many objects. If the operation has no such behavior, nothing is changed.
                        dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
                    }
                }
            }
        }

        #region IPQSServerMethods
        /// <summary>
        /// Passes every argument, including the system and database credentials, straight to the
        /// remote call. Any exception, fault or transport, goes through
        /// ClientExceptions.TranslateException and its result is thrown instead; most forwarding
        /// members below follow this pattern.
        /// </summary>
        public SolsaVelDescriptor CreateNodeWithNewDB(string ParentPhysicalName, string SystemUsername, string SystemPassword,
                                                        DataSourceType DataSourceType, string DatabaseInstanceName,
                                                        string UserName, string Password)
        {
            try
            {
                return Channel.CreateNodeWithNewDB(ParentPhysicalName, SystemUsername, SystemPassword, DataSourceType, DatabaseInstanceName, UserName, Password);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Forwards like CreateNodeWithNewDB but also takes an existing physical and database name,
        /// and gives one fault code its own exception.
        /// </summary>
        public SolsaVelDescriptor CreateNodeWithExistingDB(string ParentPhysicalName, string SystemUsername, string SystemPassword,
                                                                string PhysicalName, DataSourceType DataSourceType, string DatabaseInstanceName,
                                                                string DatabaseName, string UserName, string Password)
        {
            try
            {
                return Channel.CreateNodeWithExistingDB(ParentPhysicalName, SystemUsername, SystemPassword,
                                                        PhysicalName, DataSourceType, DatabaseInstanceName,
                                                        DatabaseName, UserName, Password);
            }
            catch (FaultException ex)
            {
                // A fault whose code name is exactly ComponentExists becomes
                // ComponentExistsException. Any other fault is rethrown with a bare throw, which
                // the sibling catch below cannot intercept, so it reaches the caller as the
                // original FaultException without translation.
                if (ex.Code.Name == "ComponentExists")
                    throw new ComponentExistsException();
                else
                    throw;
            }
            catch (Exception ex)
            {
                // Reached only by exceptions that are not FaultException, such as timeouts or
                // communication errors.
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Site counterpart of CreateNodeWithNewDB: same arguments, same translation of every
        /// exception.
        /// </summary>
        public SolsaVelDescriptor CreateSiteWithNewDB(string ParentPhysicalName, string SystemUsername, string SystemPassword,
                                                        DataSourceType DataSourceType, string DatabaseInstanceName,
                                                        string UserName, string Password)
        {
            try
            {
                return Channel.CreateSiteWithNewDB(ParentPhysicalName, SystemUsername, SystemPassword, DataSourceType, DatabaseInstanceName, UserName, Password);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Site counterpart of CreateNodeWithExistingDB, forwarding the same nine arguments in the
        /// same order.
        /// </summary>
        public SolsaVelDescriptor CreateSiteWithExistingDB(string ParentPhysicalName, string SystemUsername, string SystemPassword,
                                                                string PhysicalName, DataSourceType DataSourceType, string DatabaseInstanceName,
                                                                string DatabaseName, string UserName, string Password)
        {
            try
            {
                return Channel.CreateSiteWithExistingDB(ParentPhysicalName, SystemUsername, SystemPassword,
                                                        PhysicalName, DataSourceType, DatabaseInstanceName,
                                                        DatabaseName, UserName, Password);
            }
            catch (FaultException ex)
            {
                // Same split as in CreateNodeWithExistingDB: only ComponentExists is mapped, and
                // other faults leave untranslated.
                if (ex.Code.Name == "ComponentExists")
                    throw new ComponentExistsException();
                else
                    throw;
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Asks the server for a descriptor by physical name and returns it unchanged; errors come
        /// back through TranslateException.
        /// </summary>
        public SolsaVelDescriptor GetLocalComponentDescriptor(string PhysicalName)
        {
            try
            {
                return Channel.GetLocalComponentDescriptor(PhysicalName);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        public Dictionary<string, string> GetComponentData(string PhysicalName)
        {
            try
            {
                // The local variable is only a staging point; the dictionary is returned exactly
                // as the channel delivered it.
                Dictionary<string, string> dic = Channel.GetComponentData(PhysicalName);
                return dic;
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Sends the caller's dictionary and returns the descriptor the server builds from it.
        /// </summary>
        public SolsaVelDescriptor AddComponentData(Dictionary<string, string> data)
        {
            try
            {
                return Channel.AddComponentData(data);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Returns nothing, so finishing without an exception is the only sign of success. The
        /// descriptor is sent as given.
        /// </summary>
        public void InitComponent(SolsaVelDescriptor compDesc)
        {
            try
            {
                Channel.InitComponent(compDesc);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Both flags pass through untouched; whether the database and base directory are deleted
        /// is decided entirely by the remote side.
        /// </summary>
        public void RemoveComponent(string PhysicalName, bool DeleteDatabase, bool DeleteBaseDirectory)
        {
            try
            {
                Channel.RemoveComponent(PhysicalName, DeleteDatabase, DeleteBaseDirectory);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// The out dictionary is filled by the channel call. If that call throws, the method exits
        /// by exception, so the out value never has to be assigned on that path.
        /// </summary>
        public List<SolsaVelDescriptor> GetLocalComponents(int userID, out Dictionary<string, string> parentComponents)
        {
            try
            {
                List<SolsaVelDescriptor> list = Channel.GetLocalComponents(userID, out parentComponents);
                return list;
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Sends the connection parts as separate arguments and returns the updated descriptor the
        /// server replies with.
        /// </summary>
        public SolsaVelDescriptor UpdateComponentConnectionString(string PhysicalName, string DatabaseServerName,
                                                                        string DatabaseName, DataSourceType DataSourceType,
                                                                        string UserName, string Password)
        {
            try
            {
                return Channel.UpdateComponentConnectionString(PhysicalName, DatabaseServerName, DatabaseName, DataSourceType,
                                                                UserName, Password);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Sends the client's address list to the server; the boolean result is the server's
        /// answer, not a local comparison.
        /// </summary>
        public bool CheckIfServerAndClientOnSameMachine(List<IPAddress> clientIPs)
        {
            try
            {
                return Channel.CheckIfServerAndClientOnSameMachine(clientIPs);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Timeout travels only as an argument to the server. The call itself remains subject to
        /// the client channel's own timeouts.
        /// </summary>
        public List<DeviceInfo> FindDevices(TimeSpan Timeout)
        {
            try
            {
                return Channel.FindDevices(Timeout);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Parameterless remote search; the list is returned exactly as the server produces it.
        /// </summary>
        public List<DatabaseServerInfo> FindSQLServerNetworkEngines()
        {
            try
            {
                return Channel.FindSQLServerNetworkEngines();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Same shape and translation as FindSQLServerNetworkEngines.
        /// </summary>
        public List<DatabaseServerInfo> FindSQLServerLocalEngines()
        {
            try
            {
                return Channel.FindSQLServerLocalEngines();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// The SQL credentials travel as plain operation arguments, so their protection on the wire
        /// depends on the security mode of the binding read from configuration.
        /// </summary>
        public List<DatabaseInfo> FindSQLServerDatabaseList(string ServerName, string UserName, string Password)
        {
            try
            {
                return Channel.FindSQLServerDatabaseList(ServerName, UserName, Password);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }
        /// <summary>
        /// Returns the server's boolean; if the call itself fails, it throws rather than returning
        /// false.
        /// </summary>
        public bool CheckSQLDatabaseConnection(string DatabaseInstanceName, string DatabaseName, string UserName, string Password)
        {
            try
            {
                return Channel.CheckSQLDatabaseConnection(DatabaseInstanceName, DatabaseName, UserName, Password);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// The EventRequest object is sent as is; the returned list is whatever the server sends
        /// back.
        /// </summary>
        public List<EventBase> GetEvents(EventRequest EventRequest)
        {
            try
            {
                List<EventBase> evts = Channel.GetEvents(EventRequest);
                return evts;
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Same as GetEvents but scoped by a component physical name passed first.
        /// </summary>
        public List<EventBase> GetComponentEvents(string PhysicalName, EventRequest EventRequest)
        {
            try
            {
                List<EventBase> evts = Channel.GetComponentEvents(PhysicalName, EventRequest);
                return evts;
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// The hash string is produced remotely; this proxy does no hashing or comparison itself.
        /// </summary>
        public string CheckRemoteFileHashByNotification(int NotificationID, string FileName)
        {
            try
            {
                string hash = Channel.CheckRemoteFileHashByNotification(NotificationID, FileName);
                return hash;
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Keyed by event ID and site physical name instead of a notification; also computed
        /// remotely.
        /// </summary>
        public string CheckRemoteFileHashByEventID(int EventID, string SitePhysicalName)
        {
            try
            {
                string hash = Channel.CheckRemoteFileHashByEventID(EventID, SitePhysicalName);
                return hash;
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Returns the engine name string reported by the server.
        /// </summary>
        public string GetDatabaseEngineName()
        {
            try
            {
                string dbEngineName = Channel.GetDatabaseEngineName();
                return dbEngineName;
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Returns the enum value produced by the server.
        /// </summary>
        public DataSourceType GetDataSourceType()
        {
            try
            {
                DataSourceType dbEngineType = Channel.GetDataSourceType();
                return dbEngineType;
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Forwards the physical name and returns the server's component name.
        /// </summary>
        public string GetComponentName(string PhysicalName)
        {
            try
            {
                return Channel.GetComponentName(PhysicalName);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Passes Timeout to the server and returns its boolean. This is the forwarded start call,
        /// since Start itself is refused below.
        /// </summary>
        public bool StartSync(TimeSpan Timeout)
        {
            try
            {
                return Channel.StartSync(Timeout);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Always throws NotSupportedException without touching the channel.
        /// </summary>
        public void Start()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws NotSupportedException; the proxy offers no wait on service state.
        /// </summary>
        public bool WaitForAllServicesRunning(TimeSpan Timeout)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Stop counterpart of StartSync, returning the server's boolean.
        /// </summary>
        public bool StopSync(TimeSpan Timeout)
        {
            try
            {
                return Channel.StopSync(Timeout);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Forwarded even though Start is not. It returns nothing, so the stop is confirmed only by
        /// the absence of an exception.
        /// </summary>
        public void Stop()
        {
            try
            {
                Channel.Stop();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }
        /// <summary>
        /// Always throws NotSupportedException; StopSync is the variant that returns the server's
        /// boolean.
        /// </summary>
        public bool WaitForAllServicesStopped(TimeSpan Timeout)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws NotSupportedException; the proxy does not report a database version.
        /// </summary>
        public Version GetDatabaseVersion()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Always throws NotSupportedException; GetLocalComponentDescriptor is the forwarded
        /// descriptor lookup and takes a physical name.
        /// </summary>
        public SolsaVelDescriptor GetComponentDescriptor()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Forwarded with translation, unlike GetVirtualName just below.
        /// </summary>
        public string GetPhysicalName()
        {
            try
            {
                return Channel.GetPhysicalName();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// GetVirtualName and the four members after it, through GetEvent, each throw
        /// NotSupportedException without touching the channel.
        /// </summary>
        public string GetVirtualName()
        {
            throw new NotSupportedException();
        }

        public int GetLastEventID()
        {
            throw new NotSupportedException();
        }

        public int GetLastPQEventID()
        {
            throw new NotSupportedException();
        }

        public int GetLastSystemEventID()
        {
            throw new NotSupportedException();
        }

        public EventBase GetEvent(int EventID)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Forwarded with translation, so an unreachable server throws here, whereas GetStatus
        /// returns Unknown.
        /// </summary>
        public SolsaVelStatus GetComponentStatus(string PhysicalName)
        {
            try
            {
                return Channel.GetComponentStatus(PhysicalName);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Has no try/catch, so any exception from the channel, fault or communication, reaches the
        /// caller as WCF raised it, without translation.
        /// </summary>
        public SolsaVelType GetObjectType()
        {
            return Channel.GetObjectType();
        }

        /// <summary>
        /// Every exception is swallowed and reported as SolsaVelStatus.Unknown. This lets callers
        /// probe a server that may be down without handling errors.
        /// </summary>
        public SolsaVelStatus GetStatus()
        {
            try
            {
                return Channel.GetStatus();
            }
            catch
            {
                return SolsaVelStatus.Unknown;
            }
        }

        /// <summary>
        /// Raw string request and reply; the proxy passes the content through without reading it.
        /// </summary>
        public string Request(string Request)
        {
            try
            {
                return Channel.Request(Request);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Uses the operation whose MaxItemsInObjectGraph the constructor raised to Int32.MaxValue,
        /// so large response graphs can be read.
        /// </summary>
        public FENROBEXResponse FENROBEXRequest(FENROBEXRequest Request)
        {
            try
            {
                FENROBEXResponse response = Channel.FENROBEXRequest(Request);
                return response;
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Each query asks the server; the proxy keeps no record of the utility port state between
        /// calls.
        /// </summary>
        public bool IsUtilityPortOpen()
        {
            try
            {
                return Channel.IsUtilityPortOpen();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }
        /// <summary>
        /// Opening and closing the port are single remote calls that return nothing; success is the
        /// absence of an exception.
        /// </summary>
        public void OpenUtilityPort()
        {
            try
            {
                Channel.OpenUtilityPort();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        public void CloseUtilityPort()
        {
            try
            {
                Channel.CloseUtilityPort();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Forwards to the remote UpgradeDatabase operation, not to one named Upgrade. It differs
        /// from UpgradeDatabase below only in translating exceptions.
        /// </summary>
        public void Upgrade(string PhysicalName)
        {
            try
            {
                Channel.UpgradeDatabase(PhysicalName);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Upgrades every component remotely in one call, with no per-component progress returned
        /// here.
        /// </summary>
        public void UpgradeAllComponents()
        {
            try
            {
                Channel.UpgradeAllComponents();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Same remote call as Upgrade but without try/catch, so WCF exceptions reach the caller
        /// untranslated.
        /// </summary>
        public void UpgradeDatabase(string PhysicalName)
        {
            Channel.UpgradeDatabase(PhysicalName);
        }

        /// <summary>
        /// Returns the server's current upgrade target as a string.
        /// </summary>
        public string GetComponentBeingUpgraded()
        {
            try
            {
                return Channel.GetComponentBeingUpgraded();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Returns the list of components still to upgrade, as the server reports it.
        /// </summary>
        public List<String> GetComponentsToBeUpgraded()
        {
            try
            {
                return Channel.GetComponentsToBeUpgraded();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Returns the server's reply string; a failed call throws a translated exception rather
        /// than returning a value.
        /// </summary>
        public string Ping()
        {
            try
            {
                return Channel.Ping();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Void with an out parameter: Attachments is filled by the channel call and left
        /// unassigned only on the exception path.
        /// </summary>
        public void GetNotificationAttachments(int NotificationID, bool IncludeAttachment, bool IncludePath,
                                                out ICollection<Attachment> Attachments)
        {
            try
            {
                Channel.GetNotificationAttachments(NotificationID, IncludeAttachment, IncludePath,
                                                    out Attachments);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Report queries forward the physical name and ReportInfo unchanged; this one returns the
        /// parameter collection.
        /// </summary>
        public ICollection<ReportParameter> GetReportParameters(string physicalName, ReportInfo report)
        {
            try
            {
                return Channel.GetReportParameters(physicalName, report);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Returns the server's default output format for the report.
        /// </summary>
        public string GetDefaultOutputFormat(string physicalName, ReportInfo report)
        {
            try
            {
                return Channel.GetDefaultOutputFormat(physicalName, report);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Returns the server's list of every output format the report supports.
        /// </summary>
        public List<string> GetAllSupportedOutputFormats(string physicalName, ReportInfo report)
        {
            try
            {
                return Channel.GetAllSupportedOutputFormats(physicalName, report);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// The password is sent to the server, which makes the decision; nothing is checked
        /// locally.
        /// </summary>
        public bool CheckPasswordSecurity(string password)
        {
            try
            {
                return Channel.CheckPasswordSecurity(password);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }
        #endregion

        #region IPQSAuthenticatorMethods
        /// <summary>
        /// From here, the authenticator members map fault code names to specific authenticator
        /// exceptions. The switch compares Code.Name as exact, case-sensitive strings, and unknown
        /// codes fall back to TranslateException.
        /// </summary>
        public AuthenticationCode ValidateUser(Credentials userCredentials, out int? userID)
        {
            try
            {
                // userID is assigned by the channel call; on any exception path the method throws,
                // so the caller never reads it.
                AuthenticationCode response = Channel.ValidateUser(userCredentials, out userID);
                return response;
            }
            catch (FaultException faultEx)
            {
                switch (faultEx.Code.Name)
                {
                    case ("LoginError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorLoginException();
                    case ("AuthorizationError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException();
                    case ("NetworkError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorNetworkException();
                    case ("DatabaseError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorDatabaseException();
                    case ("UserNotExistsError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserNotExistException();
                    case ("PasswordIncorrectError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorPasswordIncorrectException();
                    case ("UserDeletedError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserDeletedException();
                    default:
                        throw ClientExceptions.TranslateException(faultEx);
                }
            }
            catch (Exception ex)
            {
                // Non-fault failures, such as timeouts or communication errors, skip the mapping
                // above.
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Adds one case ahead of the fault mapping: EndpointNotFoundException, raised when nothing
        /// answers at the endpoint address, becomes AuthenticationException.
        /// </summary>
        public UserData GetUser(Credentials userCredentials)
        {
            try
            {
                UserData response = Channel.GetUser(userCredentials);
                return response;
            }
            catch (EndpointNotFoundException) 
            {
                // log user without authenticator server configured
                throw new FENROBEX.Server.Common.Security.AuthenticationException();
            }
            catch (FaultException faultEx)
            {
                switch (faultEx.Code.Name)
                {
                    case ("LoginError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorLoginException();
                    case ("AuthorizationError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException();
                    case ("NetworkError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorNetworkException();
                    case ("DatabaseError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorDatabaseException();
                    case ("UserNotExistsError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserNotExistException();
                    case ("PasswordIncorrectError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorPasswordIncorrectException();
                    case ("UserDeletedError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserDeletedException();
                    default:
                        throw ClientExceptions.TranslateException(faultEx);
                }
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Looks up an active user by ID and uses the same seven-code fault mapping as
        /// ValidateUser.
        /// </summary>
        public UserData GetActiveUserData(int userID)
        {
            try
            {
                UserData response = Channel.GetActiveUserData(userID);
                return response;
            }
            catch (FaultException faultEx)
            {
                switch (faultEx.Code.Name)
                {
                    case ("LoginError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorLoginException();
                    case ("AuthorizationError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException();
                    case ("NetworkError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorNetworkException();
                    case ("DatabaseError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorDatabaseException();
                    case ("UserNotExistsError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserNotExistException();
                    case ("PasswordIncorrectError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorPasswordIncorrectException();
                    case ("UserDeletedError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserDeletedException();
                    default:
                        throw ClientExceptions.TranslateException(faultEx);
                }
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Sends the credentials with the list of components to remove; it returns nothing, so
        /// success is the absence of an exception.
        /// </summary>
        public void DeleteUserComponents(Credentials userCredentials, List<string> componentsToRemove)
        {
            try
            {
                Channel.DeleteUserComponents(userCredentials, componentsToRemove);
            }
            catch (FaultException faultEx)
            {
                switch (faultEx.Code.Name)
                {
                    case ("LoginError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorLoginException();
                    case ("AuthorizationError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException();
                    case ("NetworkError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorNetworkException();
                    case ("DatabaseError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorDatabaseException();
                    case ("UserNotExistsError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserNotExistException();
                    case ("PasswordIncorrectError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorPasswordIncorrectException();
                    case ("UserDeletedError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserDeletedException();
                    default:
                        throw ClientExceptions.TranslateException(faultEx);
                }
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// The dictionary of components to add is sent unchanged along with the credentials.
        /// </summary>
        public void AddUserComponents(Credentials userCredentials, Dictionary<string, int> components)
        {
            try
            {
                Channel.AddUserComponents(userCredentials, components);
            }
            catch (FaultException faultEx)
            {
                switch (faultEx.Code.Name)
                {
                    case ("LoginError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorLoginException();
                    case ("AuthorizationError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException();
                    case ("NetworkError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorNetworkException();
                    case ("DatabaseError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorDatabaseException();
                    case ("UserNotExistsError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserNotExistException();
                    case ("PasswordIncorrectError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorPasswordIncorrectException();
                    case ("UserDeletedError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserDeletedException();
                    default:
                        throw ClientExceptions.TranslateException(faultEx);
                }
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Sends the caller's credentials together with the target user ID; the result is known
        /// only through exceptions.
        /// </summary>
        public void VoidUser(Credentials userCredentials, int userID)
        {
            try
            {
                Channel.VoidUser(userCredentials, userID);
            }
            catch (FaultException faultEx)
            {
                switch (faultEx.Code.Name)
                {
                    case ("LoginError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorLoginException();
                    case ("AuthorizationError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException();
                    case ("NetworkError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorNetworkException();
                    case ("DatabaseError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorDatabaseException();
                    case ("UserNotExistsError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserNotExistException();
                    case ("PasswordIncorrectError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorPasswordIncorrectException();
                    case ("UserDeletedError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserDeletedException();
                    default:
                        throw ClientExceptions.TranslateException(faultEx);
                }
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Maps one more fault code than most authenticator members.
        /// </summary>
        public void AddUserData(UserData userData)
        {
            try
            {
                Channel.AddUserData(userData);
            }
            catch (FaultException faultEx)
            {
                switch (faultEx.Code.Name)
                {
                    case ("LoginError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorLoginException();
                    case ("AuthorizationError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException();
                    case ("NetworkError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorNetworkException();
                    case ("DatabaseError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorDatabaseException();
                    case ("UserNotExistsError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserNotExistException();
                    case ("PasswordIncorrectError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorPasswordIncorrectException();
                    case ("UserDeletedError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserDeletedException();
                    // Only AddUserData and ModifyUserData recognize WeakPassword; in the other
                    // members that code falls through to TranslateException.
                    case ("WeakPassword"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorWeakPasswordException();
                    default:
                        throw ClientExceptions.TranslateException(faultEx);
                }
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Sends the group name and description as given; the standard fault mapping applies.
        /// </summary>
        public void AddUserGroup(string userGroupName, string userGroupDesc)
        {
            try
            {
                Channel.AddUserGroup(userGroupName, userGroupDesc);
            }
            catch (FaultException faultEx)
            {
                switch (faultEx.Code.Name)
                {
                    case ("LoginError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorLoginException();
                    case ("AuthorizationError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException();
                    case ("NetworkError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorNetworkException();
                    case ("DatabaseError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorDatabaseException();
                    case ("UserNotExistsError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserNotExistException();
                    case ("PasswordIncorrectError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorPasswordIncorrectException();
                    case ("UserDeletedError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserDeletedException();
                    default:
                        throw ClientExceptions.TranslateException(faultEx);
                }
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Sends the list of operations and the group ID unchanged.
        /// </summary>
        public void AddAction(List<ServerOperation> actionIDs, int groupID)
        {
            try
            {
                Channel.AddAction(actionIDs, groupID);
            }
            catch (FaultException faultEx)
            {
                switch (faultEx.Code.Name)
                {
                    case ("LoginError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorLoginException();
                    case ("AuthorizationError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException();
                    case ("NetworkError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorNetworkException();
                    case ("DatabaseError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorDatabaseException();
                    case ("UserNotExistsError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserNotExistException();
                    case ("PasswordIncorrectError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorPasswordIncorrectException();
                    case ("UserDeletedError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserDeletedException();
                    default:
                        throw ClientExceptions.TranslateException(faultEx);
                }
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }
        /// <summary>
        /// Returns the server's AuthenticationCode for the action; denial may arrive as a code or
        /// as a mapped fault, depending on the server.
        /// </summary>
        public AuthenticationCode AuthorizeAction(Credentials userCredentials, string componentPhysicalName,
                                                  ServerOperation actionID)
        {
            try
            {
                return Channel.AuthorizeAction(userCredentials, componentPhysicalName, actionID);
            }
            catch (FaultException faultEx)
            {
                switch (faultEx.Code.Name)
                {
                    case ("LoginError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorLoginException();
                    case ("AuthorizationError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException();
                    case ("NetworkError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorNetworkException();
                    case ("DatabaseError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorDatabaseException();
                    case ("UserNotExistsError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserNotExistException();
                    case ("PasswordIncorrectError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorPasswordIncorrectException();
                    case ("UserDeletedError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserDeletedException();
                    default:
                        throw ClientExceptions.TranslateException(faultEx);
                }
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// The channel's own return value is discarded, so a call that completes without an
        /// exception always reports AuthenticationCode.OK, and every failure must arrive as a fault
        /// or exception.
        /// </summary>
        public AuthenticationCode ModifyUserData(UserData ModifierUserData, UserData ModifiedUserData)
        {
            try
            {
                Channel.ModifyUserData(ModifierUserData, ModifiedUserData);
                return AuthenticationCode.OK;
            }
            catch (FaultException faultEx)
            {
                switch (faultEx.Code.Name)
                {
                    case ("LoginError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorLoginException();
                    case ("AuthorizationError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException();
                    case ("NetworkError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorNetworkException();
                    case ("DatabaseError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorDatabaseException();
                    case ("UserNotExistsError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserNotExistException();
                    case ("PasswordIncorrectError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorPasswordIncorrectException();
                    case ("UserDeletedError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserDeletedException();
                    case ("WeakPassword"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorWeakPasswordException();
                    default:
                        throw ClientExceptions.TranslateException(faultEx);
                }
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }


        /// <summary>
        /// Translated generically, with no fault-code mapping, unlike the user management members
        /// above.
        /// </summary>
        public void LogOut(String username) 
        {
            try
            {
                Channel.LogOut(username);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }

        }

        /// <summary>
        /// Returns the server's boolean for the user ID, with generic translation only.
        /// </summary>
        public bool IsLoginRequired(int userID)
        {
            try
            {
                return Channel.IsLoginRequired(userID);
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }


        /// <summary>
        /// Unlike GetStatus, a failure here throws a translated exception instead of yielding
        /// Unknown.
        /// </summary>
        public SolsaVelStatus GetPrimarySecurityServerStatus()
        {
            try
            {
                return Channel.GetPrimarySecurityServerStatus();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }


        #endregion

        #region IPQSServerMethods
        /// <summary>
        /// Uses the authenticator fault mapping without the WeakPassword case.
        /// </summary>
        public void UpdateAdminPassword(string username, string password)
        {
            try
            {
               Channel.UpdateAdminPassword(username, password);
            }
            catch (FaultException faultEx)
            {
                switch (faultEx.Code.Name)
                {
                    case ("LoginError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorLoginException();
                    case ("AuthorizationError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorAuthorizationException();
                    case ("NetworkError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorNetworkException();
                    case ("DatabaseError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorDatabaseException();
                    case ("UserNotExistsError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserNotExistException();
                    case ("PasswordIncorrectError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorPasswordIncorrectException();
                    case ("UserDeletedError"):
                        throw new FENROBEX.Server.Common.Security.Exceptions.AuthenticatorUserDeletedException();
                    default:
                        throw ClientExceptions.TranslateException(faultEx);
                }
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        }

        /// <summary>
        /// Returns the server's boolean about certificates on its machine; nothing is checked on
        /// the client.
        /// </summary>
        public bool CheckIfCertificatesInstalledOnServerMachine()
        {
            try
            {
                return Channel.CheckIfCertificatesInstalledOnServerMachine();
            }
            catch (Exception ex)
            {
                throw ClientExceptions.TranslateException(ex);
            }
        } 
        #endregion

        #region Static

        /// <summary>
        /// Instance policy applied by DispatchRemoteCertificate once it has chosen the owning
        /// proxy; the result decides whether the TLS connection proceeds.
        /// </summary>
        private bool ValidateRemoteCertificate(
                                        Object sender,
                                        X509Certificate certificate,
                                        X509Chain chain,
                                        SslPolicyErrors policyErrors)
        {
            // Checks raised by anything other than an HttpWebRequest are refused.
            if (sender is System.Net.HttpWebRequest == false)
                return false;
            switch (_SecurityMode)
            {
                // No validation required
                case SecurityMode.Low:
                    return true;

                // Validation of common trust is enough
                case SecurityMode.Medium:
                    // The event fires before the decision, so subscribers see every result,
                    // including SslPolicyErrors.None.
                    NotifySslPolicyErrors(_ServerUri, policyErrors);
                    if (policyErrors == SslPolicyErrors.None)
                        return true;
                    // For example, a certificate whose chain does not build reports
                    // RemoteCertificateChainErrors: with IgnoreSSLErrors true the connection
                    // proceeds, with false it is refused.
                    if (_IgnoreSSLErrors)
                        return true;
                    return false;

                // High ignores _IgnoreSSLErrors: any policy error, such as a name mismatch,
                // rejects the certificate.
                case SecurityMode.High:
                    NotifySslPolicyErrors(_ServerUri, policyErrors);
                    if (policyErrors != SslPolicyErrors.None)
                        return false;
                    return (policyErrors == System.Net.Security.SslPolicyErrors.None);

                // An unrecognized SecurityMode value rejects the certificate.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Static, so one delegate on ServicePointManager serves every instance; it finds the
        /// owning proxy and defers to that proxy's policy.
        /// </summary>
        private static bool DispatchRemoteCertificate(Object sender, X509Certificate certificate,
                                                      X509Chain chain, SslPolicyErrors policyErrors)
        {
            HttpWebRequest request = sender as HttpWebRequest;
            if (request == null)
                return false;
            FENROBEXServerProxy owner;
            lock (_ActiveProxies)
            {
                // Matching compares scheme, host and port only, case-insensitively, and ignores
                // path and query. If two registered proxies share scheme, host and port but differ
                // in path, both match, and FindLast picks the one constructed later, so its
                // SecurityMode applies.
                owner = _ActiveProxies.FindLast(p => Uri.Compare(p._ServerUri, request.RequestUri, UriComponents.SchemeAndServer,
                                                                 UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0);
            }
            // Requests whose server matches no registered proxy are accepted only when the
            // certificate has no policy errors.
            if (owner == null)
                return policyErrors == SslPolicyErrors.None;
            // Called outside the lock, so event handlers raised from it do not hold up
            // constructors or Dispose.
            return owner.ValidateRemoteCertificate(sender, certificate, chain, policyErrors);
        }

        /// <summary>
        /// Builds or reuses a binding from a named element in the executable's configuration. Any
        /// exception inside, including the NotSupportedException for an unknown kind or a failure
        /// reading configuration, is swallowed by the empty catch, and null is returned.
        /// </summary>
        private static System.ServiceModel.Channels.Binding GetDefaultBinding(FENROBEXProxyFactory.Bindings Bind)
        {
            System.ServiceModel.Channels.Binding b = null;

            try
            {
                // Configuration is reopened on every call, even when a cached binding will be
                // returned.
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                System.ServiceModel.Configuration.ServiceModelSectionGroup sectionGroup =
                                      System.ServiceModel.Configuration.ServiceModelSectionGroup.GetSectionGroup(config);

                switch (Bind)
                {
                    case FENROBEXProxyFactory.Bindings.BasicHttp:
                        lock (BindingSync) // Avoid mt problems
                        {
                            // Looked up by a fixed element name. Only the properties copied below
                            // come from it; the rest keep BasicHttpBinding defaults.
                            System.ServiceModel.Configuration.BasicHttpBindingElement binding = sectionGroup.Bindings.BasicHttpBinding.Bindings["FENROBEXServerBasicHttpBinding"];
                            // Built once and then reused, but building it clears the other two
                            // caches. For example, BasicHttp, then Https, then BasicHttp builds a
                            // new BasicHttpBinding on the third call, while the proxy from the
                            // first call keeps its own reference.
                            if (_DefaultHttpBinding == null)
                            {
                                _DefaultHttpBinding = new BasicHttpBinding()
                                {
                                    Name = binding.Name,
                                    HostNameComparisonMode = binding.HostNameComparisonMode,
                                    UseDefaultWebProxy = binding.UseDefaultWebProxy,
                                    BypassProxyOnLocal = binding.BypassProxyOnLocal,
                                    SendTimeout = binding.SendTimeout,
                                    MaxReceivedMessageSize = binding.MaxReceivedMessageSize,
                                    MaxBufferSize = binding.MaxBufferSize,
                                    MaxBufferPoolSize = binding.MaxBufferPoolSize,
                                    ReceiveTimeout = binding.ReceiveTimeout,
                                    MessageEncoding = binding.MessageEncoding
                                };
                                // Security and reader quotas are nested objects, so they are set
                                // after the initializer rather than inside it.
                                _DefaultHttpBinding.Security.Mode = binding.Security.Mode;
                                _DefaultHttpBinding.ReaderQuotas.MaxStringContentLength = binding.ReaderQuotas.MaxStringContentLength;
                                _DefaultHttpBinding.ReaderQuotas.MaxArrayLength = binding.ReaderQuotas.MaxArrayLength;
                                _DefaultNetNamedPipeBinding = null;
                                _SecureHttpBinding = null;
                            }
                        }
                        b = _DefaultHttpBinding;
                        break;

                    case FENROBEXProxyFactory.Bindings.NamedPipes:
                        lock (BindingSync) // Avoid mt problems
                        {
                            // No proxy, buffer pool or message encoding settings are copied for
                            // named pipes; building this binding clears the two HTTP caches.
                            System.ServiceModel.Configuration.NetNamedPipeBindingElement binding = sectionGroup.Bindings.NetNamedPipeBinding.Bindings["FENROBEXServerNamedPipesBinding"];
                            if (_DefaultNetNamedPipeBinding == null)
                            {
                                _DefaultNetNamedPipeBinding = new NetNamedPipeBinding()
                                {
                                    Name = binding.Name,
                                    HostNameComparisonMode = binding.HostNameComparisonMode,
                                    SendTimeout = binding.SendTimeout,
                                    MaxReceivedMessageSize = binding.MaxReceivedMessageSize,
                                    MaxBufferSize = binding.MaxBufferSize,
                                    ReceiveTimeout = binding.ReceiveTimeout,
                                };
                                _DefaultNetNamedPipeBinding.Security.Mode = binding.Security.Mode;
                                _DefaultNetNamedPipeBinding.ReaderQuotas.MaxStringContentLength = binding.ReaderQuotas.MaxStringContentLength;
                                _DefaultNetNamedPipeBinding.ReaderQuotas.MaxArrayLength = binding.ReaderQuotas.MaxArrayLength;
                                _SecureHttpBinding = null;
                                _DefaultHttpBinding = null;
                            }
                        }
                        b = _DefaultNetNamedPipeBinding;
                        break;

                    case FENROBEXProxyFactory.Bindings.Https:
                        lock (BindingSync) // Avoid mt problems
                        {
                            // Besides the mode, the transport client credential type and
                            // MaxBytesPerRead are copied here, which the other two kinds do not
                            // copy.
                            System.ServiceModel.Configuration.WSHttpBindingElement binding = sectionGroup.Bindings.WSHttpBinding.Bindings["FENROBEXServerSecureHttpBinding"];
                            if (_SecureHttpBinding == null)
                            {
                                _SecureHttpBinding = new WSHttpBinding()
                                {
                                    Name = binding.Name,
                                    HostNameComparisonMode = binding.HostNameComparisonMode,
                                    UseDefaultWebProxy = binding.UseDefaultWebProxy,
                                    BypassProxyOnLocal = binding.BypassProxyOnLocal,
                                    SendTimeout = binding.SendTimeout,
                                    MaxReceivedMessageSize = binding.MaxReceivedMessageSize,
                                    MaxBufferPoolSize = binding.MaxBufferPoolSize,
                                    ReceiveTimeout = binding.ReceiveTimeout,
                                    MessageEncoding = binding.MessageEncoding
                                };
                                _SecureHttpBinding.Security.Mode = binding.Security.Mode;
                                _SecureHttpBinding.Security.Transport.ClientCredentialType = binding.Security.Transport.ClientCredentialType;
                                _SecureHttpBinding.ReaderQuotas.MaxStringContentLength = binding.ReaderQuotas.MaxStringContentLength;
                                _SecureHttpBinding.ReaderQuotas.MaxArrayLength = binding.ReaderQuotas.MaxArrayLength;
                                _SecureHttpBinding.ReaderQuotas.MaxBytesPerRead = binding.ReaderQuotas.MaxBytesPerRead;
                                _DefaultHttpBinding = null;
                                _DefaultNetNamedPipeBinding = null;
                            }
                        }
                        b = _SecureHttpBinding;
                        break;

                    default:
                        // Caught by the catch below, so an unsupported kind yields null rather
                        // than this exception.
                        throw new NotSupportedException("Binding not supported");
                }
            }
            catch 
            {
            }

            // Null whenever anything above threw; the constructor passes it on to ClientBase
            // regardless.
            return b;
        }

        /// <summary>
        /// Like GetObjectType, forwarded without try/catch, so exceptions are not translated.
        /// </summary>
        public Version GetVersion()
        {
            return Channel.GetVersion();
        }

        /// <summary>
        /// Always throws NotSupportedException without touching the channel.
        /// </summary>
        public void Refresh()
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// The null check skips raising when nobody has subscribed; handlers run synchronously
        /// inside certificate validation.
        /// </summary>
        private void NotifySslPolicyErrors(Uri serverUri, SslPolicyErrors policyErrors)
        {
            if (this.eSslPolicyErrors != null)
                this.eSslPolicyErrors(serverUri, policyErrors);
        }

        /// <summary>
        /// Must run for each proxy: until then the instance stays in _ActiveProxies and keeps
        /// matching certificate checks for its server.
        /// </summary>
        public void Dispose()
        {
            // Remove the shared SSL handler once no proxy remains
            lock (_ActiveProxies)
            {
                // After removal, a later certificate check for this server goes to an older
                // matching proxy or, if there is none, to the no-errors rule.
                _ActiveProxies.Remove(this);
                // Removal uses a new delegate for the same static method, which compares equal to
                // the one attached in the constructor.
                if (_ActiveProxies.Count == 0)
                    ServicePointManager.ServerCertificateValidationCallback -= new RemoteCertificateValidationCallback(DispatchRemoteCertificate);
            }
            // Only an Opened channel is closed; in any other state, including Faulted, Dispose
            // leaves the channel as it is.
            if (this.State == CommunicationState.Opened)
                this.Close();
        }

    }
}
