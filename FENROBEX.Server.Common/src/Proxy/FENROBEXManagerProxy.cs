/*
 * Client-side WCF proxy for the IPQSManager service: each public operation forwards to the
 * ClientBase channel and rewraps failures through ClientExceptions or ManagerExceptions. The
 * binding given to the base constructor comes from GetDefaultBinding, which builds one binding per
 * transport kind and reuses it for every later proxy. Every live proxy is kept in a static list,
 * and one ServicePointManager certificate callback, hooked by the first proxy, finds the proxy
 * whose server matches a request and applies that proxy's SecurityMode and IgnoreSSLErrors.
 * Dispose takes the proxy out of the list and unhooks the callback when the last one goes, so each
 * proxy needs to be disposed.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.Network.Database;
using FENROBEX.Server.Common.Network.Device;
using System.Configuration;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using FENROBEX.Server.Common.Security;
using SecurityMode = FENROBEX.Server.Common.Security.SecurityMode;

namespace FENROBEX.Server.Common.Proxy
{
  public class FENROBEXManagerProxy : ClientBase<IPQSManager>, IPQSManager, IPQSProxyBase, IDisposable
  {
    /// <summary>
    /// Cached bindings, built on first request under BindingSync and then handed to every proxy
    /// that uses the same transport.
    /// </summary>
    private static BasicHttpBinding _DefaultHttpBinding = null;
    private static NetNamedPipeBinding _DefaultNetNamedPipeBinding = null;
    private static WSHttpBinding _DefaultHttpsBinding = null;
    private static object BindingSync = new object();
    /// <summary>
    /// Per-proxy policy read by Ping and ValidateRemoteCertificate; _ServerUri is also the key
    /// FindProxy matches incoming certificate checks against.
    /// </summary>
    private SecurityMode _SecurityMode;
    private Uri _ServerUri;
    private bool _IgnoreSSLErrors;
    /// <summary>
    /// Every proxy constructed and not yet disposed; locking this list also guards the callback
    /// registration in the constructor and its removal in Dispose.
    /// </summary>
    private static List<FENROBEXManagerProxy> _Proxies = new List<FENROBEXManagerProxy>();
    /// <summary>
    /// The one delegate hooked into ServicePointManager, kept so Dispose can remove exactly that
    /// handler; it is set when registered here and cleared when the last proxy is disposed.
    /// </summary>
    private static RemoteCertificateValidationCallback _ValidationCallback = null;

    /// <summary>
    /// The binding is chosen before this body runs, because the base initializer calls
    /// GetDefaultBinding; for Https its settings come from the application config file.
    /// </summary>
    public FENROBEXManagerProxy(Uri Address, FENROBEXProxyFactory.Bindings Binding, SecurityMode SecurityMode, bool IgnoreSSLErrors = false) : base(GetDefaultBinding(Binding), new EndpointAddress(Address))
    {
      _SecurityMode = SecurityMode;
      _ServerUri = Address;
      _IgnoreSSLErrors = IgnoreSSLErrors;
      // The check-and-register below runs under the same lock as Dispose, so two proxies cannot
      // both see no handler and register twice, and one cannot register while another unhooks.
      lock (_Proxies)
      {
        _Proxies.Add(this);
        bool AlreadyAdded = false;
        if (ServicePointManager.ServerCertificateValidationCallback != null)
        {
          // Any handler whose target is a FENROBEXManagerProxy counts as present: the callback
          // picks the proxy by request URI, so one instance's delegate serves all of them.
          foreach (Delegate Handler in ServicePointManager.ServerCertificateValidationCallback.GetInvocationList())
          {
            if (Handler.Target is FENROBEXManagerProxy)
            {
              AlreadyAdded = true;
              break;
            }
          }
        }
        if (!AlreadyAdded)
        {
          //Validate server certificate
          _ValidationCallback = ValidateRemoteCertificate;
          ServicePointManager.ServerCertificateValidationCallback += _ValidationCallback;
        }
      }
    }

    #region IPQSManager Members

    /// <summary>
    /// Uses ClientExceptions for translation, as do CreateServerWithNewDB,
    /// CreateServerWithExistingDB, CheckSQLDatabaseConnection and the Find methods; the other
    /// operations use ManagerExceptions.
    /// </summary>
    public FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup.FENROBEXResponse FENROBEXRequest(FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup.FENROBEXRequest Request)
    {
      try
      {
        return Channel.FENROBEXRequest(Request);
      }
      catch (Exception x)
      {
        throw ClientExceptions.TranslateException(x);
      }
    }

    public string Ping()
    {
      try
      {
        return Channel.Ping();
      }
      catch (System.ServiceModel.Security.SecurityNegotiationException)
      {
        // A failed security handshake still counts as a reply when the proxy's mode would let the
        // certificate through: Low always, Medium only with IgnoreSSLErrors. For example Medium
        // with IgnoreSSLErrors false rethrows.
        switch (_SecurityMode)
        {
          case SecurityMode.Low:
            return "Pong";
          case SecurityMode.Medium:
            {
              if (_IgnoreSSLErrors)
              {
                return "Pong";
              }
              else
              {
                // The bare throw keeps the original SecurityNegotiationException; the Exception
                // clause below does not catch what a sibling catch throws, so it reaches the
                // caller untranslated.
                throw;
              }
            }
          case SecurityMode.High:
            throw;
          default:
            throw;
        }
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    /// <summary>
    /// This getter, BaseDataDirectory and GetVersion have no try/catch, so channel failures reach
    /// the caller as the raw WCF exceptions.
    /// </summary>
    public string ManagerConfigFile
    {
      get
      {
        return Channel.ManagerConfigFile;
      }
    }

    public string BaseDataDirectory
    {
      get
      {
        return Channel.BaseDataDirectory;
      }
    }

    public void InitServer()
    {
      try
      {
        Channel.InitServer();
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    public void StopServer()
    {
      try
      {
        Channel.StopServer();
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    public void StartServer()
    {
      try
      {
        Channel.StartServer();
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    public void RestartServer()
    {
      try
      {
        Channel.RestartServer();
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    public void DisposeServer()
    {
      try
      {
        Channel.DisposeServer();
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    public void LoadConfig()
    {
      try
      {
        Channel.LoadConfig();
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    public bool IsDatabaseNeeded
    {
      get
      {
        try
        {
          return Channel.IsDatabaseNeeded;
        }
        catch (Exception x)
        {
          throw ManagerExceptions.TranslateException(x);
        }
      }
    }

    public bool IsUpgradeNeeded
    {
      get
      {
        try
        {
          return Channel.IsUpgradeNeeded;
        }
        catch (Exception x)
        {
          throw ManagerExceptions.TranslateException(x);
        }
      }
    }

    public bool IsVersionNewer
    {
      get
      {
        try
        {
          return Channel.IsVersionNewer;
        }
        catch (Exception x)
        {
          throw ManagerExceptions.TranslateException(x);
        }
      }
    }
                      
    public bool IsServerRunning
    {
      get
      {
        try
        {
          return Channel.IsServerRunning;
        }
        catch (Exception x)
        {
          throw ManagerExceptions.TranslateException(x);
        }
      }
    }

    public bool IsServerLoading
    {
      get
      {
        try
        {
          return Channel.IsServerLoading;
        }
        catch (System.ServiceModel.ActionNotSupportedException)
        {
          // ActionNotSupportedException is rethrown unchanged instead of being translated, so the
          // caller receives that WCF type itself; IsLocalMachineIPDifferentFromSecurityServerIP
          // does the same.
          throw;
        }
        catch (Exception x)
        {
          throw ManagerExceptions.TranslateException(x);
        }
      }
    }

    public bool IsLocalMachineIPDifferentFromSecurityServerIP
    {
      get
      {
        try
        {
          return Channel.IsLocalMachineIPDifferentFromSecurityServerIP;
        }
        catch (System.ServiceModel.ActionNotSupportedException)
        {
          throw;
        }
        catch (Exception x)
        {
          throw ManagerExceptions.TranslateException(x);
        }
      }
    }

    public bool IsManagerLoading
    {
      get
      {
        try
        {
          return Channel.IsManagerLoading;
        }
        catch (Exception x)
        {
          throw ManagerExceptions.TranslateException(x);
        }
      }
    }

    public void SetDatabaseConfig(DataSourceType SourceType, string ConnectionString)
    {
      try
      {
        Channel.SetDatabaseConfig(SourceType, ConnectionString);
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    public void CreateServerDatabase(string ConnectionString, DataSourceType SourceType, Version Version)
    {
      try
      {
        Channel.CreateServerDatabase(ConnectionString, SourceType, Version);
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    public SolsaVelDescriptor CreateServerWithNewDB(DataSourceType DatabaseType, string DatabaseServerName, string DatabaseUserID, string DatabasePassword)
    {
      try
      {
        return Channel.CreateServerWithNewDB(DatabaseType, DatabaseServerName, DatabaseUserID, DatabasePassword);
      }
      catch (Exception x)
      {
        throw ClientExceptions.TranslateException(x);
      }
    }

    public SolsaVelDescriptor CreateServerWithExistingDB(DataSourceType DatabaseType, string PhysicalName, string DatabaseServerName, string DatabaseName, string DatabaseUserID, string DatabasePassword)
    {
      try
      {
        return Channel.CreateServerWithExistingDB(DatabaseType, PhysicalName, DatabaseServerName, DatabaseName, DatabaseUserID, DatabasePassword);
      }
      catch (Exception x)
      {
        throw ClientExceptions.TranslateException(x);
      }
    }

    public string LocalServerPhysicalName
    {
      get 
      {
        try
        {
          return Channel.LocalServerPhysicalName;
        }
        catch (Exception x)
        {
          throw ManagerExceptions.TranslateException(x);
        }
      }
    }

    public void RemoveServer(bool DeleteDatabase, bool DeleteBaseDirectory)
    {
      try
      {
        Channel.RemoveServer(DeleteDatabase, DeleteBaseDirectory);
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    public void DeleteConfigurationFile()
    {
      try
      {
        Channel.DeleteConfigurationFile();
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    public FENROBEX.Server.Common.SolsaVel.SolsaVelDescriptor GetServerDescriptor()
    {
      try
      {
        return Channel.GetServerDescriptor();
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    public void UpgradeServer(string PhysicalName)
    {
      try
      {
        Channel.UpgradeServer(PhysicalName);
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    public bool UpdateServerConnectionString(string DatabaseServerName, string DatabaseName, DataSourceType DataSourceType, string UserName, string Password)
    {
      try
      {
        return Channel.UpdateServerConnectionString(DatabaseServerName, DatabaseName, DataSourceType, UserName, Password);
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    public bool CheckSQLInstanceRunning(string DatabaseEngine, DataSourceType DataSourceType, string UserName, string Password)
    {
      try
      {
        return Channel.CheckSQLInstanceRunning(DatabaseEngine, DataSourceType, UserName, Password);
      }
      catch (Exception x)
      {
        throw ManagerExceptions.TranslateException(x);
      }
    }

    public bool CheckSQLDatabaseConnection(string DatabaseInstanceName, string DatabaseName, string UserName, string Password)
    {
      try
      {
        return Channel.CheckSQLDatabaseConnection(DatabaseInstanceName, DatabaseName, UserName, Password);
      }
      catch (Exception x)
      {
        throw ClientExceptions.TranslateException(x);
      }
    }

    public List<DatabaseServerInfo> FindSQLServerNetworkEngines()
    {
      try
      {
        return Channel.FindSQLServerNetworkEngines();
      }
      catch (Exception x)
      {
        throw ClientExceptions.TranslateException(x);
      }
    }

    public List<DatabaseServerInfo> FindSQLServerLocalEngines()
    {
      try
      {
        return Channel.FindSQLServerLocalEngines();
      }
      catch (Exception x)
      {
        throw ClientExceptions.TranslateException(x);
      }
    }

    public List<DatabaseInfo> FindSQLServerDatabaseList(string ServerName, string UserName, string Password)
    {
      try
      {
        return Channel.FindSQLServerDatabaseList(ServerName, UserName, Password);
      }
      catch (Exception x)
      {
        throw ClientExceptions.TranslateException(x);
      }
    }

    public List<DeviceInfo> FindDevices(TimeSpan Timeout)
    {
      try
      {
        return Channel.FindDevices(Timeout);
      }
      catch (Exception x)
      {
        throw ClientExceptions.TranslateException(x);
      }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Static because it is called from the constructor's base initializer. Each transport's
    /// binding is built once under BindingSync and the same object is returned to every later
    /// caller, so all proxies of that transport share its settings.
    /// </summary>
    private static System.ServiceModel.Channels.Binding GetDefaultBinding(FENROBEXProxyFactory.Bindings Bind)
    {
      System.ServiceModel.Channels.Binding sb = null;
      try
      {
        // The exe configuration is opened on every call, though only the Https case reads from it.
        System.Configuration.Configuration appConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        var Bindings = System.ServiceModel.Configuration.ServiceModelSectionGroup.GetSectionGroup(appConfig);

        switch (Bind)
        {
          case FENROBEXProxyFactory.Bindings.BasicHttp:
            lock (BindingSync)
            {
              if (_DefaultHttpBinding == null)
              {
                // Worked sizes: 5 * 1024 * 1024 = 5,242,880 bytes per message and buffer, a 16 MiB
                // buffer pool, 1,048,576-byte reader quotas and a five-minute send timeout, with
                // security mode None.
                _DefaultHttpBinding = new BasicHttpBinding()
                {
                  Name = "IPQSManager",
                  HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                  UseDefaultWebProxy = true,
                  BypassProxyOnLocal = true,
                  SendTimeout = new TimeSpan(0, 5, 0),
                  MaxReceivedMessageSize = (5 * 1024 * 1024),
                  MaxBufferSize = (5 * 1024 * 1024),
                  MaxBufferPoolSize = (16 * 1024 * 1024)
                };
                _DefaultHttpBinding.Security.Mode = BasicHttpSecurityMode.None;
                _DefaultHttpBinding.ReaderQuotas.MaxStringContentLength = (1024 * 1024);
                _DefaultHttpBinding.ReaderQuotas.MaxArrayLength = (1024 * 1024);
                _DefaultHttpBinding.ReaderQuotas.MaxBytesPerRead = (1024 * 1024);
              }
            }
            sb = _DefaultHttpBinding;
            break;
          case FENROBEXProxyFactory.Bindings.NamedPipes:
            lock (BindingSync)
            {
              if (_DefaultNetNamedPipeBinding == null)
              {
                // Same 5 MiB message and buffer limit as the HTTP binding, but a 30-second send
                // timeout and no buffer-pool or per-read quota set.
                _DefaultNetNamedPipeBinding = new NetNamedPipeBinding()
                {
                  Name = "IPQSManager",
                  HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                  SendTimeout = new TimeSpan(0, 0, 30),
                  MaxReceivedMessageSize = (5 * 1024 * 1024),
                  MaxBufferSize = (5 * 1024 * 1024)
                };
                _DefaultNetNamedPipeBinding.Security.Mode = NetNamedPipeSecurityMode.None;
                _DefaultNetNamedPipeBinding.ReaderQuotas.MaxStringContentLength = (1024 * 1024);
                _DefaultNetNamedPipeBinding.ReaderQuotas.MaxArrayLength = (1024 * 1024);
              }
            }
            sb = _DefaultNetNamedPipeBinding;
            break;
          case FENROBEXProxyFactory.Bindings.Https:
            lock (BindingSync)
            {
              // Looks up the wsHttpBinding element named FENROBEXManagerSecureHttpBinding in the
              // config; this runs under the lock on every Https call, even once the binding is
              // cached.
              System.ServiceModel.Configuration.WSHttpBindingElement sb1 = Bindings.Bindings.WSHttpBinding.Bindings["FENROBEXManagerSecureHttpBinding"];
              if (_DefaultHttpsBinding == null)
              {
                // Copies the configured element's name, timeouts, sizes, encoding, security mode
                // and transport credential type into a binding built in code.
                _DefaultHttpsBinding = new WSHttpBinding()
                {
                  Name = sb1.Name,
                  HostNameComparisonMode = sb1.HostNameComparisonMode,
                  UseDefaultWebProxy = sb1.UseDefaultWebProxy,
                  BypassProxyOnLocal = sb1.BypassProxyOnLocal,
                  SendTimeout = sb1.SendTimeout,
                  MaxReceivedMessageSize = sb1.MaxReceivedMessageSize,
                  MaxBufferPoolSize = sb1.MaxBufferPoolSize,
                  ReceiveTimeout = sb1.ReceiveTimeout,
                  MessageEncoding = sb1.MessageEncoding
                };

                _DefaultHttpsBinding.Security.Mode = sb1.Security.Mode;
                _DefaultHttpsBinding.Security.Transport.ClientCredentialType = sb1.Security.Transport.ClientCredentialType;
                _DefaultHttpsBinding.ReaderQuotas.MaxStringContentLength = sb1.ReaderQuotas.MaxStringContentLength;
                _DefaultHttpsBinding.ReaderQuotas.MaxArrayLength = sb1.ReaderQuotas.MaxArrayLength;
                _DefaultHttpsBinding.ReaderQuotas.MaxBytesPerRead = sb1.ReaderQuotas.MaxBytesPerRead;
                _DefaultHttpBinding = null;
                _DefaultNetNamedPipeBinding = null;
              }
            }
            sb = _DefaultHttpsBinding;
            break;
          default:
            throw new NotSupportedException("Binding not supported");
        }
      }
      catch 
      { }
      return sb;
    }

    #endregion

    #region ICertificatePolicy Members

    /// <summary>
    /// Hooked into ServicePointManager for the whole process, so it is asked about connections made
    /// through it to any server, not only this service; a sender that is not an HttpWebRequest is
    /// rejected.
    /// </summary>
    bool ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors)
    {
      HttpWebRequest request = sender as HttpWebRequest;

      if (request == null)
      {
        return false;
      }
      // The request URI picks the proxy whose policy applies, so which instance this delegate was
      // bound to does not matter.
      FENROBEXManagerProxy Proxy = FindProxy(request.RequestUri);
      if (Proxy == null)
      {
        // A server that no live proxy targets gets the default rule: accepted only with no policy
        // errors.
        return policyErrors == SslPolicyErrors.None;
      }
      switch (Proxy._SecurityMode)
      {
        // Low accepts any certificate and raises no event.
        case SecurityMode.Low:
          return true;
        case SecurityMode.Medium:
          // Medium and High raise eSslPolicyErrors before deciding, even when policyErrors is
          // None, so subscribers see every check for that server. Medium then accepts a clean
          // certificate, or a faulty one when IgnoreSSLErrors is set;
          // RemoteCertificateNameMismatch with IgnoreSSLErrors true is accepted.
          Proxy.NotifySslPolicyErrors(Proxy._ServerUri, policyErrors);
          if (policyErrors == SslPolicyErrors.None)
          {
            return true;
          }
          if (Proxy._IgnoreSSLErrors)
          {
            return true;
          }
          return false;
        case SecurityMode.High:
          // High rejects any policy error whatever IgnoreSSLErrors says.
          Proxy.NotifySslPolicyErrors(Proxy._ServerUri, policyErrors);
          if (policyErrors != SslPolicyErrors.None)
          {
            return false;
          }
          return (policyErrors == SslPolicyErrors.None);
        default:
          return false;
      }
    }

    private FENROBEXManagerProxy FindProxy(Uri RequestUri)
    {
      FENROBEXManagerProxy Found = null;
      lock (_Proxies)
      {
        foreach (FENROBEXManagerProxy Item in _Proxies)
        {
          if (Item._ServerUri != null && RequestUri != null && Uri.Compare(Item._ServerUri, RequestUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0)
          {
            Found = Item;
          }
        }
      }
      return Found;
    }

    #endregion

    #region IPQSProxyBase Members

    public Version GetVersion()
    {
      return Channel.GetVersion();
    }

    public delegate void NotifySslPolicyErrors__delegate(System.Uri serverUri, System.Net.Security.SslPolicyErrors policyErrors);

    /// <summary>
    /// Raised from inside the certificate check, before it returns, and carries the proxy's own
    /// server URI rather than the request URI.
    /// </summary>
    public event NotifySslPolicyErrors__delegate eSslPolicyErrors;

    private void NotifySslPolicyErrors(System.Uri serverUri, System.Net.Security.SslPolicyErrors policyErrors)
    {
      if (eSslPolicyErrors != null)
      {
        eSslPolicyErrors(serverUri, policyErrors);
      }
    }

    #endregion

    /// <summary>
    /// The static list holds a reference to each proxy until this runs, and the shared certificate
    /// callback stays hooked while any remain; it is unhooked only when this removal empties the
    /// list.
    /// </summary>
    public void Dispose()
    {
      lock (_Proxies)
      {
        if (_Proxies.Remove(this) && _Proxies.Count == 0 && _ValidationCallback != null)
        {
          ServicePointManager.ServerCertificateValidationCallback -= _ValidationCallback;
          _ValidationCallback = null;
        }
      }
      // The channel is closed only when Opened; a proxy that was never opened just leaves the
      // list.
      if (this.State == System.ServiceModel.CommunicationState.Opened)
      {
        this.Close();
      }
    }
  }
}
