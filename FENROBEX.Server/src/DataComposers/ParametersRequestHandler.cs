/*
 * Serves reads and writes of server settings and status values, each keyed by a ServerParameter.
 * GetParameters walks the requested keys and fills the response per key from the running server
 * object, its data-access layer (DAL) or its configuration store. For a default-parameters request
 * it reads the stored defaults instead of current values. SetParameters type-checks each incoming
 * value, writes it through the DAL configuration store and records per-key errors. It then calls
 * GetParameters with the same keys, so the reply carries the values as they read back after the
 * writes. Neither method keeps state between calls; everything goes through the server instance
 * passed in.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.SolsaVel;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Data.SqlClient;
using System.Security.Cryptography;
using FENROBEX.SolsaVel;
using FENROBEX.Node;
using FENROBEX.Site;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.Configuration;
using Logger = FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.RequestResponse.Server;
using FENROBEX.Server.Common.Server;
using System.Linq;


#endregion Using Directives

namespace FENROBEX.Server.DataComposers
{
    /// <summary>
    /// Holds no fields. Every value read or written goes through the FENROBEXServer argument, so
    /// two calls share only what that server and its configuration store share.
    /// </summary>
    public static class ParametersRequestHandler
    {
        #region Get Members

        /// <summary>
        /// Builds a response with one entry per requested key that could be read. Values are boxed
        /// objects of mixed types (bool, string, int, double, TimeSpan, Uri, lists), so callers
        /// must cast per key. A key with no matching case is skipped. A key whose read throws is
        /// skipped too, because the per-key catch is empty. Callers should therefore treat a
        /// missing key as unavailable, not as a default.
        /// </summary>
        public static ServerGetParametersResponse GetParameters(ServerGetParametersRequest Request, FENROBEXServer Server)
        {
            ServerGetParametersResponse Response = null;
            // The default-parameters request gets the default-parameters response subtype, so the
            // response type shows which kind of read was done. The individual cases repeat the
            // same type test to pick their value source.
            if (Request is ServerGetDefaultParametersRequest) Response = new ServerGetDefaultParametersResponse();
            else Response = new ServerGetParametersResponse();
            // Keys are handled in the order the request enumerates them. Each case is independent:
            // none reads a value another case has written into the response.
            foreach (ServerParameter p in Request.Parameters)
            {
                // The try wraps a single key. An exception from one read, such as a null DAL or a
                // failed configuration lookup, abandons only that key, and the loop continues with
                // the next.
                try
                {
                    // There is no default branch, so a key without a case produces no entry at
                    // all. LogWindowHeight, for instance, is accepted by SetParameters but never
                    // reported here.
                    switch (p)
                    {
                        #region Computer Configuation

                        #region Status
                        case ServerParameter.Status:
                            {
                                // Reports the live status of the server instance. There is no
                                // stored default, so a default-parameters request gets the same
                                // live value.
                                Response.SetParameter(p, Server.Status);
                                break;
                            }
                        #endregion Status
                        #region Version
                        case ServerParameter.Version:
                            {
                                // Taken from the global version value, not from the server
                                // instance or the configuration store, and the same for both
                                // request kinds.
                                Response.SetParameter(p, FENROBEXGlobal.Version);
                                break;
                            }
                        #endregion Version
                        #region ProductName
                        case ServerParameter.ProductName:
                            {
                                // A fixed literal, identical for current and default requests.
                                Response.SetParameter(p, "FENROBEXServer");
                                break;
                            }
                        #endregion ProductName
                        #region BaseDataDirectory
                        case ServerParameter.BaseDataDirectory:
                            {
                                // Asked of the server instance at read time, with no configuration
                                // lookup and no default branch.
                                Response.SetParameter(p, Server.GetBaseDataDirectory());
                                break;
                            }
                        #endregion BaseDataDirectory
                        #region LocalComponents
                        case ServerParameter.LocalComponents:
                            {
                                // Both component listings are gated on the stored SecurityEnabled
                                // setting; when it reads false, the case sets nothing and the key
                                // is absent. Server.IsSecurityEnabled is then checked on its own
                                // to choose between the credentialed and the anonymous overload,
                                // so the stored flag and the runtime flag are consulted
                                // separately.
                                bool configString = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.SecurityEnabled);
                                if (configString)
                                {
                                    List<SolsaVelDescriptor> localComponents = null;
                                    // With runtime security on, the request's UserName and
                                    // Password go to the credentialed overload of
                                    // GetLocalComponents.
                                    if (Server.IsSecurityEnabled)
                                    {                                        
                                        Dictionary<string, string> Credentials;
                                        localComponents = Server.GetLocalComponents(Request.UserName, Request.Password, out Credentials);                                        
                                    }
                                    else
                                    {
                                        localComponents = Server.GetLocalComponents();
                                    }

                                    // A null list from the server marks this parameter with the
                                    // string "Error" instead of a component list.
                                    if (localComponents == null)
                                    {
                                        Response.SetParameter(p, "Error");
                                    }
                                    List<FENROBEX.Server.Common.RequestResponse.Utils.RequestComponentInfo> tmpComponents = new List<Common.RequestResponse.Utils.RequestComponentInfo>();
                                    // Each descriptor is reduced to physical name, virtual name
                                    // and component type, and the parent and children slots are
                                    // left null, so this listing is flat. Example: three local
                                    // descriptors give a three-element list with no nesting.
                                    foreach (SolsaVelDescriptor cd in localComponents)
                                    {
                                        tmpComponents.Add(new Common.RequestResponse.Utils.RequestComponentInfo(cd.PhysicalName, cd.VirtualName, cd.ComponentType, null, null));
                                    }

                                    Response.SetParameter(p, tmpComponents);
                                }
                                break;
                            }
                        #endregion LocalComponents
                        #region Components
                        case ServerParameter.Components:
                            {
                                // Same SecurityEnabled gate as the local listing: when the stored
                                // flag is false, no Components entry is produced.
                                bool configString = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.SecurityEnabled);
                                if (configString)
                                {
                                    SolsaVelCollection components = Server.Components;
                                    if (components == null)
                                    {
                                        Response.SetParameter(p, "Error");
                                    }
                                    List<FENROBEX.Server.Common.RequestResponse.Utils.RequestComponentInfo> tmpComponents = new List<Common.RequestResponse.Utils.RequestComponentInfo>();

                                    List<ISolsaVelBase> someComps = null;

                                    // The credentialed overload receives the caller's name and
                                    // password. The anonymous overload is used when the server
                                    // reports security off at runtime.
                                    if (Server.IsSecurityEnabled)
                                    {
                                        someComps = Server.GetComponentsTreeFirstLevelWithChildrenHierarchy(Request.UserName, Request.Password);                                    
                                    }
                                    else
                                    {
                                        someComps = Server.GetComponentsTreeFirstLevelWithChildrenHierarchy();
                                    }

                                    // Only top-level items that are FENROBEXSite instances in
                                    // PassiveActivated status reach the reply. Other item types,
                                    // and sites in any other status, are dropped with no
                                    // placeholder. Example: a tree of two sites, one
                                    // PassiveActivated with three children and one in another
                                    // status, yields a single site entry whose child list holds
                                    // three items.
                                    foreach (ISolsaVelBase comp in someComps)
                                    {

                                        if (comp is FENROBEXSite)
                                        {
                                            FENROBEXSite site = comp as FENROBEXSite; 
                                            if (site.Status == SolsaVelStatus.PassiveActivated)
                                            {
                                                // Children are taken from the site itself, not from
                                                // the tree returned above. Each child's logical
                                                // parent is looked up on the site by the child's
                                                // physical name.
                                                List<ISolsaVelBase> childs = site.GetComponents();
                                                // Capacity is preset to the child count, because the
                                                // ForEach below adds exactly one entry per child.
                                                List<FENROBEX.Server.Common.RequestResponse.Utils.RequestComponentInfo> ChildrenList = new List<Common.RequestResponse.Utils.RequestComponentInfo>(childs.Count);

                                                // Child entries carry their own object type and a
                                                // logical parent but null children, so the result is
                                                // at most two levels deep: sites, then their direct
                                                // components.
                                                childs.ForEach(child => ChildrenList.Add(new Common.RequestResponse.Utils.RequestComponentInfo(child.GetPhysicalName(),
                                                                                         child.GetVirtualName(),
                                                                                         child.GetObjectType(),
                                                                                         site.GetComponentLogicalParent(child.GetPhysicalName()),
                                                                                         null)));


                                                // The site entry is typed as Site explicitly, has no
                                                // parent and owns the child list built above.
                                                tmpComponents.Add(new Common.RequestResponse.Utils.RequestComponentInfo(comp.GetPhysicalName(), comp.GetVirtualName(), SolsaVelType.Site, null, ChildrenList));
                                            }

                                        }
                                    }

                                    // When no site qualifies, an empty list is sent. That differs
                                    // from the SecurityEnabled=false path, where the key is absent
                                    // entirely.
                                    Response.SetParameter(p, tmpComponents);
                                }

                                break;
                            }

                        #endregion Components
                        #region Log


                        #region LogFilePath
                        case ServerParameter.LogFilePath:
                            {
                                // The log settings that follow share one pattern. A
                                // default-parameters request reads the stored default through
                                // Server.GetDefaultConfiguration, and any other request reads the
                                // current value from the DAL configuration store. The value is
                                // kept as text here, and LogFilePath maps to
                                // ConfigParams.LogFileName.
                                string string_Value = string.Empty;

                                if (Request is ServerGetDefaultParametersRequest)
                                    string_Value = Server.GetDefaultConfiguration<string>(ConfigParams.LogFileName);
                                else
                                    string_Value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.LogFileName);

                                Response.SetParameter(p, string_Value);
                                break;
                            }
                        #endregion LogFilePath
                        #region LogLevel
                        case ServerParameter.LogLevel:
                            {
                                // The logging level is returned as raw configuration text.
                                // SetParameters accepts only a string for this key, so the type
                                // round-trips.
                                string string_Value = string.Empty;

                                if (Request is ServerGetDefaultParametersRequest)
                                    string_Value = Server.GetDefaultConfiguration<string>(ConfigParams.LoggingLevel);
                                else
                                    string_Value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.LoggingLevel);

                                Response.SetParameter(p, string_Value);
                                break;
                            }
                        #endregion LogLevel
                        #region LogMaxSize
                        case ServerParameter.LogMaxSize:
                            {
                                // The maximum file size is a string in both directions, not a
                                // number, so any unit or format in the stored text is passed
                                // through unparsed.
                                string string_Value = string.Empty;

                                if (Request is ServerGetDefaultParametersRequest)
                                    string_Value = Server.GetDefaultConfiguration<string>(ConfigParams.LogMaximumFileSize);
                                else
                                    string_Value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.LogMaximumFileSize);

                                Response.SetParameter(p, string_Value);
                                break;
                            }
                        #endregion LogMaxSize
                        #region LogNumberOfBackups
                        case ServerParameter.LogNumberOfBackups:
                            {
                                // The backup count is also kept as text. A numeric value sent to
                                // SetParameters for this key fails its string check and is not
                                // stored.
                                string string_Value = string.Empty;

                                if (Request is ServerGetDefaultParametersRequest)
                                    string_Value = Server.GetDefaultConfiguration<string>(ConfigParams.LogNumberOfBackups);
                                else
                                    string_Value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.LogNumberOfBackups);

                                Response.SetParameter(p, string_Value);
                                break;
                            }
                        #endregion LogNumberOfBackups

                        #region LogEnableWindow
                        case ServerParameter.LogEnableWindow:
                            {
                                // Read as a string here and written as a string by SetParameters.
                                // The companion LogWindowHeight key is writable but has no read
                                // case.
                                string string_Value = string.Empty;
                                if (Request is ServerGetDefaultParametersRequest)
                                    string_Value = Server.GetDefaultConfiguration<string>(ConfigParams.LogEnableWindow);
                                else
                                    string_Value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.LogEnableWindow);
                                Response.SetParameter(p, string_Value);
                                break;
                            }
                        #endregion LogEnableWindow
                        #region AutomaticLogPruning
                        case ServerParameter.AutomaticLogPruning:
                            {
                                // Maps to ConfigParams.LogAutomaticPruning. A failed read throws
                                // out of this case, and the key is omitted rather than reported as
                                // false.
                                bool value = false;

                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.LogAutomaticPruning);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.LogAutomaticPruning);

                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion AutomaticLogPruning
                        #region MaximumLogEntryAge
                        case ServerParameter.MaximumLogEntryAge:
                            {
                                // Reported as the bool stored at LogAutomaticPruningByAge, the
                                // same key SetParameters writes for MaximumLogEntryAge, so the
                                // value round-trips as a bool.
                                bool value = false;

                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.LogAutomaticPruningByAge);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.LogAutomaticPruningByAge);

                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion MaximumLogEntryAge
                        #region MaximumLogEntryCount
                        case ServerParameter.MaximumLogEntryCount:
                            {
                                // Reported as the bool stored at LogAutomaticPruningByCount,
                                // matching the key SetParameters writes for MaximumLogEntryCount.
                                bool value = false;

                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.LogAutomaticPruningByCount);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.LogAutomaticPruningByCount);

                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion MaximumLogEntryCount
                        #region LogAgeInDays
                        case ServerParameter.LogAgeInDays:
                            {
                                // Read and written as a bool under a ConfigParams entry of the
                                // same name, following the two-source pattern.
                                bool value = false;

                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.LogAgeInDays);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.LogAgeInDays);

                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion LogAgeInDays
                        #region LogCountInHundreds
                        case ServerParameter.LogCountInHundreds:
                            {
                                // Follows the same bool pattern under its own ConfigParams entry,
                                // written back by the matching SetParameters case.
                                bool value = false;

                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.LogCountInHundreds);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.LogCountInHundreds);

                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion LogCountInHundreds
                        #region LogPruneOnStartup
                        case ServerParameter.LogPruneOnStartup:
                            {
                                // Prune-on-startup flag as a bool: stored default for a default
                                // request, current stored value otherwise.
                                bool value = false;

                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.LogPruneOnStartup);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.LogPruneOnStartup);

                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion LogPruneOnStartup
                        #region LogCompressBackups
                        case ServerParameter.LogCompressBackups:
                            {
                                // Backup compression flag, a bool in both directions.
                                bool value = false;

                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.LogCompressBackups);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.LogCompressBackups);

                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion LogCompressBackups
                        #region ServerAutoStart
                        case ServerParameter.ServerAutoStart:
                            {
                                // Auto-start flag, same two-source bool pattern, with the same key
                                // written by SetParameters.
                                bool value = false;

                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.ServerAutoStart);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.ServerAutoStart);

                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion ServerAutoStart
                        #region ServerAutoRestart
                        case ServerParameter.ServerAutoRestart:
                            {
                                // Auto-restart flag, same two-source bool pattern.
                                bool value = false;

                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.ServerAutoRestart);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.ServerAutoRestart);

                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion ServerAutoRestart
                        #region ServerHeartBeatIntervalMilliseconds
                        case ServerParameter.ServerHeartBeatIntervalMilliseconds:
                            {
                                // The stored long goes to TimeSpan(long), which counts it as
                                // 100-nanosecond ticks. SetParameters stores TimeSpan.Ticks, so
                                // the two directions agree. Example: a stored 10,000,000 is
                                // reported as a TimeSpan of one second, and sending a two-second
                                // TimeSpan stores 20,000,000.
                                if (Request is ServerGetDefaultParametersRequest)
                                {
                                    long value = Server.GetDefaultConfiguration<long>(ConfigParams.ServerHeartBeatIntervalMilliseconds);
                                    Response.SetParameter(p, new TimeSpan(value));
                                }
                                else
                                {
                                    long value = Server.DAL.Configuration.GetConfiguration<long>(ConfigParams.ServerHeartBeatIntervalMilliseconds);
                                    Response.SetParameter(p, new TimeSpan(value));
                                }
                                break;
                            }
                        #endregion ServerHeartBeatIntervalMilliseconds
                        #region ServerWaitForCompletionMilliseconds
                        case ServerParameter.ServerWaitForCompletionMilliseconds:
                            {
                                // Reported as an int. SetParameters accepts only a boxed int for
                                // this key, so a long or string sent by a client is not stored.
                                int value = 50000;

                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<int>(ConfigParams.ServerWaitForCompletionMilliseconds);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<int>(ConfigParams.ServerWaitForCompletionMilliseconds);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion ServerWaitForCompletionMilliseconds
                        #region DatabaseVersion
                        case ServerParameter.DatabaseVersion:
                            {
                                // When DAL is null the version is not set, and the key is omitted
                                // from the response.
                                if (Server.DAL != null)
                                {
                                    Response.SetParameter(p, Server.DAL.DatabaseVersion);
                                }
                                break;
                            }
                        #endregion DatabaseVersion
                        #region LastDatabaseStatus
                        case ServerParameter.LastDatabaseStatus:
                            {

                                // This and the database values below come straight from DAL
                                // properties, with no default variant. If DAL is null, the
                                // property access throws, and the per-key catch turns that into an
                                // omitted key.
                                Response.SetParameter(p, Server.DAL.LastDatabaseStatus);
                                break;
                            }
                        #endregion LastDatabaseStatus
                        #region DatabaseFreeSpace
                        case ServerParameter.DatabaseFreeSpace:
                            {

                                // Free-space figure exactly as the DAL property returns it. No
                                // conversion or unit change happens here.
                                Response.SetParameter(p, Server.DAL.DiskFreeSpace);
                                break;
                            }
                        #endregion DatabaseFreeSpace
                        #region DatabaseDataSize
                        case ServerParameter.DatabaseDataSize:
                            {

                                // Data size as reported by the DAL, passed through unchanged.
                                Response.SetParameter(p, Server.DAL.DataSizeInDatabase);
                                break;
                            }
                        #endregion DatabaseDataSize
                        #region DatabaseName
                        case ServerParameter.DatabaseName:
                            {

                                // Database and data source names are read from the DAL on each
                                // request, not from configuration, so no default-parameters
                                // variant exists.
                                Response.SetParameter(p, Server.DAL.DatabaseName);
                                break;
                            }
                        #endregion DatabaseName
                        #region DatabaseServerName
                        case ServerParameter.DatabaseServerName:
                            {

                                Response.SetParameter(p, Server.DAL.DataSourceName);
                                break;
                            }
                        #endregion DatabaseServerName

                        #region DatabaseLastConnectionStatusImproved
                        // The improved status and the two connection timestamps that follow are
                        // DAL properties too, read fresh on every request with no default branch.
                        case ServerParameter.DatabaseLastConnectionStatusImproved:
                            {
                                Response.SetParameter(p, Server.DAL.LastDatabaseStatusImproved);
                                break;
                            }
                        #endregion DatabaseLastConnectionStatusImproved
                        #region DatabaseLastConnectionErrorTime
                        case ServerParameter.DatabaseLastConnectionErrorTime:
                            {
                                // The time of the last connection error, boxed as the DAL property
                                // returns it.
                                Response.SetParameter(p, Server.DAL.TimeOfLastDatabaseConnectionError);
                                break;
                            }
                        #endregion DatabaseLastConnectionErrorTime
                        #region DatabaseLastConnectionGoodTime
                        case ServerParameter.DatabaseLastConnectionGoodTime:
                            {
                                // The time of the last good connection, from the same DAL monitor
                                // state as the error time above.
                                Response.SetParameter(p, Server.DAL.TimeOfLastGoodDatabaseConnection);
                                break;
                            }
                        #endregion DatabaseLastConnectionGoodTime
                        #region DatabaseMonitorEnableNotifications
                        case ServerParameter.DatabaseMonitorEnableNotifications:
                            {
                                // Read from the current configuration even for default-parameters
                                // requests, because this case has no default branch.
                                Response.SetParameter(p, Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.DBMonitoringEnableNotifications));
                                break;
                            }
                        #endregion DatabaseMonitorEnableNotifications
                        #region DatabaseMonitorMinTimeBetweenNotifications
                        case ServerParameter.DatabaseMonitorMinTimeBetweenNotifications:
                            {
                                Response.SetParameter(p, Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.DBMonitoringEnableNotifications));
                                break;
                            }
                        #endregion DatabaseMonitorMinTimeBetweenNotifications

                        #endregion Log
                        #region NotificationDataState
                        case ServerParameter.NotificationDataState:
                            {
                                // The data state id is turned into its string form before boxing,
                                // so clients receive text rather than the id's own type.
                                Response.SetParameter(p, Server.DAL.Notifications.DataStateID.ToString());
                                break;
                            }
                        #endregion NotificationDataState

                        #region EmailEncryptedConnection
                        case ServerParameter.EmailEncryptedConnection:
                            {
                                // Email encrypted connection?
                                bool value = true;

                                // Email settings follow the log pattern. For this flag, the
                                // default request reads EmailEncryptedConnection through
                                // GetDefaultConfiguration.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.EmailEncryptedConnection);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.EmailEncryptedConnection);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailEncryptedConnection
                        #region EmailUsername
                        case ServerParameter.Email_Username:
                            {
                                // Email username.
                                string string_Value = string.Empty;

                                // The username lives under the EMAIL_USERNAME key in both stores,
                                // and SetParameters writes the same key.
                                if (Request is ServerGetDefaultParametersRequest)
                                    string_Value = Server.GetDefaultConfiguration<string>(ConfigParams.EMAIL_USERNAME);
                                else
                                    string_Value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.EMAIL_USERNAME);
                                Response.SetParameter(p, string_Value);
                                break;
                            }
                        #endregion EmailUsername
                        #region EmailAuthenticationRequired
                        case ServerParameter.EmailAuthenticationRequired:
                            {
                                // Email server requires authentication?
                                bool value = true;

                                // A bool read from EmailAuthenticationRequired; written back only
                                // when a bool is sent.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.EmailAuthenticationRequired);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.EmailAuthenticationRequired);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailAuthenticationRequired

                        #region EmailServerType
                        case ServerParameter.EmailServerType:
                            {
                                // Email server type.
                                string string_Value = string.Empty;

                                // The server type is free text in both directions; nothing here
                                // checks it against a known set.
                                if (Request is ServerGetDefaultParametersRequest)
                                    string_Value = Server.GetDefaultConfiguration<string>(ConfigParams.EmailServerType);
                                else
                                    string_Value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.EmailServerType);
                                Response.SetParameter(p, string_Value);
                                break;
                            }
                        #endregion EmailServerType
                        #region EmailTransmitInterval
                        case ServerParameter.EmailTransmitInterval:
                            {
                                // The transmit interval has no default branch: both request kinds
                                // get the current stored string.
                                string value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.EmailTransmitInterval);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailTransmitInterval
                        #region EmailAction
                        case ServerParameter.EmailAction:
                            {
                                string value = string.Empty;
                                // The email action is stored and returned as text under
                                // EmailAction.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<string>(ConfigParams.EmailAction);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.EmailAction);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailAction
                        #region EmailFrom
                        case ServerParameter.EmailFrom:
                            {
                                string value = string.Empty;
                                // Sender address as text, passed through unparsed.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<string>(ConfigParams.EmailFrom);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.EmailFrom);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailFrom
                        #region EmailPassword
                        case ServerParameter.Email_Password:
                            {
                                string value = string.Empty;
                                // The stored password string is returned as stored, for either
                                // request kind, under the EMAIL_PASSWORD key that SetParameters
                                // also writes.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<string>(ConfigParams.EMAIL_PASSWORD);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.EMAIL_PASSWORD);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailPassword

                        #region EmailSenderSMTP
                        case ServerParameter.EmailSenderSMTP:
                            {
                                string value = string.Empty;
                                // SMTP host as text, two-source pattern.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<string>(ConfigParams.EmailSenderSMTP);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.EmailSenderSMTP);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailSenderSMTP
                        #region EmailSenderPort
                        case ServerParameter.EmailSenderPort:
                            {
                                string value = string.Empty;
                                // The sender port is kept as a string, while the advertiser and
                                // SMS ports below are ints. Clients must send the matching type to
                                // SetParameters, or the write is skipped.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<string>(ConfigParams.EmailSenderPort);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.EmailSenderPort);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailSenderPort
                        #region EmailSSLEnabled
                        case ServerParameter.EmailSSLEnabled:
                            {
                                bool value = false;
                                // SSL flag, a bool in both directions.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.EmailSSLEnabled);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.EmailSSLEnabled);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailSSLEnabled
                        #region EmailAdvertiserPort
                        case ServerParameter.EmailAdvertiserPort:
                            {
                                int value = 1;
                                // Advertiser port as an int. Because SetParameters checks for an
                                // int, a port sent as text is not stored.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<int>(ConfigParams.EmailAdvertiserPort);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<int>(ConfigParams.EmailAdvertiserPort);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailAdvertiserPort
                        #region EmailAdvertiserURL
                        case ServerParameter.EmailAdvertiserURL:
                            {
                                string value = string.Empty;
                                // Advertiser URL as a plain string, not converted to a Uri.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<string>(ConfigParams.EmailAdvertiserURL);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.EmailAdvertiserURL);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailAdvertiserURL
                        #region EmailMaxRetrys
                        case ServerParameter.EmailMaxRetrys:
                            {
                                int value = 0;
                                // Retry count as an int under EmailMaxRetrys.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<int>(ConfigParams.EmailMaxRetrys);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<int>(ConfigParams.EmailMaxRetrys);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailMaxRetrys
                        #region SMSEnabled
                        case ServerParameter.SMSEnabled:
                            {
                                // SMS settings use the same two-source pattern: enabled flag as a
                                // bool, URL and sender as strings, port as an int and timeout as a
                                // double.
                                bool value = true;
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.SMSEnabled);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.SMSEnabled);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion SMSEnabled
                        #region SMSServiceURL
                        case ServerParameter.SMSServiceURL:
                            {
                                string value = string.Empty;
                                // Service URL as a plain string.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<string>(ConfigParams.SMSServiceURL);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.SMSServiceURL);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion SMSServiceURL
                        #region SMSSender
                        case ServerParameter.SMSSender:
                            {
                                string value = string.Empty;
                                // Sender as text, under ConfigParams.SMSSender.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<string>(ConfigParams.SMSSender);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.SMSSender);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion SMSSender
                        #region SMSPort
                        case ServerParameter.SMSPort:
                            {
                                int value = 1;
                                // Port as an int; SetParameters needs a boxed int for it.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<int>(ConfigParams.SMSPort);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<int>(ConfigParams.SMSPort);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion SMSPort
                        #region SMSTimeout
                        case ServerParameter.SMSTimeout:
                            {
                                double value = 0d;
                                // The timeout is a double in both directions. A boxed int sent to
                                // SetParameters fails its double check, so it is not stored.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<double>(ConfigParams.SMSTimeout);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<double>(ConfigParams.SMSTimeout);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion SMSTimeout
                        #region EmailConnectionDetails
                        case ServerParameter.EmailConnectionDetails:
                            {
                                string value = string.Empty;
                                // Connection details have no default branch and always come from
                                // the current configuration.
                                value = Server.DAL.Configuration.GetConfiguration<string>(ConfigParams.EmailConnectionDetails);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailConnectionDetails

                        #region EmailAdvertiseRunning
                        case ServerParameter.EmailAdvertiseRunning:
                            {
                                bool value = true;
                                // Advertise-while-running flag, a bool with the two-source
                                // pattern.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.EmailAdvertiseRunning);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.EmailAdvertiseRunning);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailAdvertiseRunning

                        #region EmailAdvertiseNotRunning
                        case ServerParameter.EmailAdvertiseNotRunning:
                            {
                                bool value = false;
                                // Advertise-when-not-running flag, same pattern and key mapping.
                                if (Request is ServerGetDefaultParametersRequest)
                                    value = Server.GetDefaultConfiguration<bool>(ConfigParams.EmailAdvertiseNotRunning);
                                else
                                    value = Server.DAL.Configuration.GetConfiguration<bool>(ConfigParams.EmailAdvertiseNotRunning);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion EmailAdvertiseNotRunning

                        #region LogTags
                        case ServerParameter.LogTags:
                            {
                                // Passes null for both arguments of GetLogTags and sends the
                                // returned list unchanged, for either request kind.
                                List<string> tags = Server.GetLogTags(null, null);
                                Response.SetParameter(p, tags);
                                break;
                            }
                        #endregion LogTags

                        #region AppendLargeLog
                        case ServerParameter.AppendLargeLog:
                            {
                                // Read through Server.GetConfiguration rather than the DAL
                                // configuration object, with no default branch. SetParameters
                                // writes this key through the DAL and also changes the security
                                // settings.
                                bool value = Server.GetConfiguration<bool>(ConfigParams.AppendLargeLog);
                                Response.SetParameter(p, value);
                                break;
                            }
                        #endregion AppendLargeLog

                        #region Users
                        case ServerParameter.Users:
                            {
                                // The Users key returns the server's user groups. The AccessLevel
                                // case below returns the GetUsers result instead.
                                Response.SetParameter(p, Server.GetUserGroups());
                                break;
                            }
                        #endregion Users

                        #region OperationsList
                        case ServerParameter.OperationsList:
                            {
                                // All operations the server reports, with the same result for both
                                // request kinds.
                                Response.SetParameter(p, Server.GetAllOperations());
                                break;
                            }
                        #endregion OperationsList

                        #region AccessLevel
                        case ServerParameter.AccessLevel:
                            {
                                // Answered with the result of GetUsers(null).
                                Response.SetParameter(p, Server.GetUsers(null));
                                break;
                            }
                        #endregion AccessLevel


                        #region PrimarySecurityServerUri
                        case ServerParameter.PrimarySecurityServerUri:
                            {
                                // The primary security server address is stored as text. An empty
                                // or missing value leaves the key out. A non-empty value is parsed
                                // with new Uri, which throws on malformed text, so the per-key
                                // catch leaves the key out in that case too. SetParameters stores
                                // an empty string when sent null, which this case then reports as
                                // absent.
                                string strConfig = Server.GetConfiguration<string>(ConfigParams.CentralSecurityServerUri);
                                if (!string.IsNullOrEmpty(strConfig))
                                {
                                    Response.SetParameter(p, new Uri(strConfig));
                                }
                                break;
                            }
                        #endregion PrimarySecurityServerUri
                        #region PrimarySecurityServerSecureMode
                        case ServerParameter.PrimarySecurityServerSecureMode:
                            {
                                // Secure mode is the LocalSecurityServer bool, the same key
                                // SetParameters writes for PrimarySecurityServerSecureMode.
                                Response.SetParameter(p, Server.GetConfiguration<bool>(ConfigParams.LocalSecurityServer));                             

                                break;
                            }
                        #endregion PrimarySecurityServerSecureMode

                        #region SecondarySecurityServerUri
                        case ServerParameter.SecondarySecurityServerUri:
                            {
                                // Returned as the raw string from LocalSecurityServerURL, not as a
                                // Uri, unlike the primary address above.
                                Response.SetParameter(p, Server.GetConfiguration<string>(ConfigParams.LocalSecurityServerURL));
                                break;
                            }
                        #endregion SecondarySecurityServerUri

                        #region SecondarySecurityServerPhysicalName
                        case ServerParameter.SecondarySecurityServerPhysicalName:
                            {
                                // Read from configuration, under the same key SetParameters
                                // writes.
                                Response.SetParameter(p, Server.GetConfiguration<string>(ConfigParams.SecondarySecurityServerPhysicalName));
                                break;
                            }
                        #endregion SecondarySecurityServerPhysicalName

                        case ServerParameter.PrimarySecurityServerPhysicalName:
                            {
                                // Unlike the secondary name, the primary name comes from a server
                                // property rather than configuration. SetParameters writes
                                // ConfigParams.PrimarySecurityServerPhysicalName, and after a URI
                                // or secure-mode change it calls
                                // UpdatePrimarySecurityServerPhysicalName.
                                Response.SetParameter(p, Server.PrimarySecurityServerPhysicalName);
                                break;
                            }

                        #region PrimarySecurityServerOnline
                        case ServerParameter.PrimarySecurityServerOnline:
                            {
                                // Live online state from the server, with no configuration lookup.
                                Response.SetParameter(p, Server.IsPrimarySecurityServerOnline);
                                break;
                            }
                        #endregion PrimarySecurityServerOnline

                        #region LogPruneInBackground
                        case ServerParameter.LogPruneInBackground:
                            {
                                // Background pruning flag, read through Server.GetConfiguration
                                // with no default branch.
                                Response.SetParameter(p, Server.GetConfiguration<bool>(ConfigParams.LogPruneInBackground));
                                break;
                            }
                        #endregion LogPruneInBackground

                        #endregion Computer Configuation

                    }//switch
                }
                catch (Exception exc)
                { }
            }





            // Returned even when every key failed or was skipped; in that case it carries no
            // parameter values.
            return Response;
        }

        #endregion Get Members

        #region Set Members

        /// <summary>
        /// Applies each key/value pair, then reads every requested key back through GetParameters
        /// and copies those values into the same response. One reply thus carries both per-key
        /// errors and post-write values. A value whose runtime type does not match a case's check
        /// is ignored without an error. Only keys with no case, and writes that throw, produce
        /// errors.
        /// </summary>
        public static ServerSetParametersResponse SetParameters(ServerSetParametersRequest Request, FENROBEXServer Server)
        {
            ServerSetParametersResponse Response = new ServerSetParametersResponse();

            // Pairs are applied in the order the request enumerates them. AppendLargeLog,
            // PrimarySecurityServerUri and PrimarySecurityServerSecureMode can all write or delete
            // LocalSecurityServer. When several of them are sent, the last one processed decides
            // that setting.
            foreach (KeyValuePair<ServerParameter, Object> kvp in Request.Parameters)
            {

                ServerParameter key = kvp.Key;
                Object value = kvp.Value;

                // The try wraps a single key. An exception records its message against that key
                // and the loop moves on, and earlier successful writes are not undone.
                try
                {
                    switch (key)
                    {

                        #region Configuation

                        #region LogLevel
                        case ServerParameter.LogLevel:
                            {
                                // Each case type-tests the boxed value before writing. A null or
                                // wrongly typed value falls through to break with no write and no
                                // SetError. Example: sending the int 3 for LogLevel leaves the
                                // stored level unchanged, and the read-back at the end reports the
                                // old string.
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.LoggingLevel, (string)value);
                                }


                                break;
                            }
                        #endregion LogLevel
                        #region LogFilePath
                        case ServerParameter.LogFilePath:
                            {
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.LogFileName, (string)value);
                                }


                                break;
                            }
                        #endregion LogFilePath
                        #region LogAgeInDays
                        case ServerParameter.LogAgeInDays:
                            {
                                // The bool flags below share one pattern: unbox when the value is
                                // a bool, write it under the mapped ConfigParams key, otherwise do
                                // nothing.
                                if (value is bool)
                                {
                                    bool newValue = (bool)value;
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.LogAgeInDays, newValue);
                                }
                                break;
                            }
                        #endregion LogAgeInDays
                        #region LogCountInHundreds
                        case ServerParameter.LogCountInHundreds:
                            {
                                if (value is bool)
                                {
                                    bool newValue = (bool)value;
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.LogCountInHundreds, newValue);
                                }
                                break;
                            }
                        #endregion LogCountInHundreds
                        #region AutomaticLogPruning
                        case ServerParameter.AutomaticLogPruning:
                            {
                                if (value is bool)
                                {
                                    bool newValue = (bool)value;
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.LogAutomaticPruning, newValue);
                                }
                                break;
                            }
                        #endregion AutomaticLogPruning
                        #region MaximumLogEntryAge
                        case ServerParameter.MaximumLogEntryAge:
                            {
                                if (value is bool)
                                {
                                    bool newValue = (bool)value;
                                    // Writes LogAutomaticPruningByAge, the key the read side uses
                                    // for MaximumLogEntryAge.
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.LogAutomaticPruningByAge, newValue);
                                }
                                break;
                            }
                        #endregion MaximumLogEntryAge
                        #region MaximumLogEntryCount
                        case ServerParameter.MaximumLogEntryCount:
                            {
                                if (value is bool)
                                {
                                    bool newValue = (bool)value;
                                    // Writes LogAutomaticPruningByCount, the key the read side
                                    // uses for MaximumLogEntryCount.
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.LogAutomaticPruningByCount, newValue);
                                }
                                break;
                            }
                        #endregion MaximumLogEntryCount
                        #region LogPruneOnStartup
                        case ServerParameter.LogPruneOnStartup:
                            {
                                if (value is bool)
                                {
                                    bool newValue = (bool)value;
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.LogPruneOnStartup, newValue);
                                }
                                break;
                            }
                        #endregion LogPruneOnStartup
                        #region LogCompressBackups
                        case ServerParameter.LogCompressBackups:
                            {
                                if (value is bool)
                                {
                                    bool newValue = (bool)value;
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.LogCompressBackups, newValue);
                                }
                                break;
                            }
                        #endregion LogCompressBackups
                        #region ServerAutoStart
                        case ServerParameter.ServerAutoStart:
                            {
                                if (value is bool)
                                {
                                    bool newValue = (bool)value;
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.ServerAutoStart, newValue);
                                }
                                break;
                            }
                        #endregion ServerAutoStart
                        #region ServerAutoRestart
                        case ServerParameter.ServerAutoRestart:
                            {
                                if (value is bool)
                                {
                                    bool newValue = (bool)value;
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.ServerAutoRestart, newValue);
                                }
                                break;
                            }
                        #endregion ServerAutoRestart
                        #region ServerHeartBeatIntervalMilliseconds
                        case ServerParameter.ServerHeartBeatIntervalMilliseconds:
                            {
                                // Only a TimeSpan is accepted, and its Ticks are stored, matching
                                // the TimeSpan(long) construction on the read side. Example:
                                // TimeSpan.FromMilliseconds(500) stores 5,000,000.
                                if (value is TimeSpan)
                                {
                                    long newValue = ((TimeSpan)value).Ticks;
                                    Server.DAL.Configuration.SetConfiguration<long>(ConfigParams.ServerHeartBeatIntervalMilliseconds, newValue);
                                }

                                break;
                            }
                        #endregion ServerHeartBeatIntervalMilliseconds
                        #region ServerWaitForCompletionMilliseconds
                        case ServerParameter.ServerWaitForCompletionMilliseconds:
                            {
                                // Requires a boxed int exactly; a long, double or string value is
                                // skipped without an error.
                                if (value is int)
                                {
                                    int talValue = (int)value;
                                    Server.DAL.Configuration.SetConfiguration<int>(ConfigParams.ServerWaitForCompletionMilliseconds, talValue);
                                }

                                break;
                            }
                        #endregion ServerWaitForCompletionMilliseconds


                        #region LogEnableWindow
                        case ServerParameter.LogEnableWindow:
                            {
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.LogEnableWindow, (string)value);
                                }

                                break;
                            }
                        #endregion LogEnableWindow
                        #region LogWindowHeight
                        // LogWindowHeight can be written, but GetParameters has no case for it, so
                        // the read-back at the end adds no value for this key.
                        case ServerParameter.LogWindowHeight:
                            {
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.LogWindowHeight, (string)value);
                                }

                                break;
                            }
                        #endregion LogWindowHeight

                        #region LogMaxSize
                        case ServerParameter.LogMaxSize:
                            {
                                if (value is string)
                                {
                                    // The size text is stored without parsing; whatever string
                                    // arrives becomes the new stored value.
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.LogMaximumFileSize, (string)value);
                                }


                                break;
                            }
                        #endregion LogMaxSize
                        #region LogNumberOfBackups
                        case ServerParameter.LogNumberOfBackups:
                            {
                                if (value is string)
                                {
                                    // Stored as text, so the read side returns exactly the string
                                    // written here.
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.LogNumberOfBackups, (string)value);
                                }


                                break;
                            }
                        #endregion LogNumberOfBackups

                        #region EmailEncryptedConnection

                        case ServerParameter.EmailEncryptedConnection:
                            {
                                // The email flags use the bool pattern; a non-bool leaves the
                                // stored flag as it was.
                                if (value is bool)
                                {
                                    bool bVal = (bool)value;
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.EmailEncryptedConnection, bVal);
                                }
                                break;
                            }
                        #endregion EmailEncryptedConnection

                        #region EmailUsername
                        case ServerParameter.Email_Username:
                            {
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.EMAIL_USERNAME, (string)value);
                                }

                                break;
                            }
                        #endregion EmailUsername

                        #region EmailPassword
                        case ServerParameter.Email_Password:
                            {
                                // Stored as given. No email string in this method goes through a
                                // format or length check.
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.EMAIL_PASSWORD, (string)value);
                                }

                                break;
                            }
                        #endregion EmailPassword

                        #region EmailConnectionDetails
                        case ServerParameter.EmailConnectionDetails:
                            {
                                // The connection details string is written under
                                // EmailConnectionDetails, which the read side returns with no
                                // default branch.
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.EmailConnectionDetails, (string)value);
                                }

                                break;
                            }
                        #endregion EmailConnectionDetails

                        #region EmailAuthenticationRequired

                        case ServerParameter.EmailAuthenticationRequired:
                            {
                                if (value is bool)
                                {
                                    bool bVal = (bool)value;
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.EmailAuthenticationRequired, bVal);
                                }
                                break;
                            }
                        #endregion EmailAuthenticationRequired

                        #region EmailServerType
                        case ServerParameter.EmailServerType:
                            {
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.EmailServerType, (string)value);
                                }

                                break;
                            }
                        #endregion EmailServerType
                        #region EmailTransmitInterval
                        case ServerParameter.EmailTransmitInterval:
                            {
                                // The interval is text in both directions, so no numeric
                                // conversion happens here.
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.EmailTransmitInterval, (string)value);
                                }

                                break;
                            }
                        #endregion EmailTransmitInterval
                        #region EmailAction

                        case ServerParameter.EmailAction:
                            {
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.EmailAction, (string)value);
                                }

                                break;
                            }
                        #endregion EmailAction
                        #region EmailFrom
                        case ServerParameter.EmailFrom:
                            {
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.EmailFrom, (string)value);
                                }

                                break;
                            }

                        #endregion EmailFrom
                        #region EmailSenderSMTP
                        case ServerParameter.EmailSenderSMTP:
                            {
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.EmailSenderSMTP, (string)value);
                                }

                                break;
                            }

                        #endregion EmailSenderSMTP
                        #region EmailSenderPort
                        case ServerParameter.EmailSenderPort:
                            {
                                // The port must arrive as a string here, although
                                // EmailAdvertiserPort and SMSPort require ints.
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.EmailSenderPort, (string)value);
                                }

                                break;
                            }

                        #endregion EmailSenderPort
                        #region EmailSSLEnabled
                        case ServerParameter.EmailSSLEnabled:
                            {
                                if (value is bool)
                                {
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.EmailSSLEnabled, (bool)value);
                                }

                                break;
                            }

                        #endregion EmailSSLEnabled
                        #region EmailAdvertiserPort
                        case ServerParameter.EmailAdvertiserPort:
                            {
                                // Needs a boxed int; the stored int is then reported back by the
                                // matching read case.
                                if (value is int)
                                {
                                    Server.DAL.Configuration.SetConfiguration<int>(ConfigParams.EmailAdvertiserPort, (int)value);
                                }

                                break;
                            }

                        #endregion EmailAdvertiserPort
                        #region EmailMaxRetrys
                        case ServerParameter.EmailMaxRetrys:
                            {
                                if (value is int)
                                {
                                    Server.DAL.Configuration.SetConfiguration<int>(ConfigParams.EmailMaxRetrys, (int)value);
                                }

                                break;
                            }
                        #endregion EmailMaxRetrys
                        #region EmailAdvertiserURL
                        case ServerParameter.EmailAdvertiserURL:
                            {
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.EmailAdvertiserURL, (string)value);
                                }

                                break;
                            }

                        #endregion EmailAdvertiserURL
                        #region SMSEnabled
                        case ServerParameter.SMSEnabled:
                            {
                                if (value is bool)
                                {
                                    bool bVal = (bool)value;
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.SMSEnabled, bVal);
                                }

                                break;
                            }
                        #endregion SMSEnabled
                        #region SMSServiceURL
                        case ServerParameter.SMSServiceURL:
                            {
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.SMSServiceURL, (string)value);
                                }

                                break;
                            }
                        #endregion SMSServiceURL
                        #region SMSSender
                        case ServerParameter.SMSSender:
                            {
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.SMSSender, (string)value);
                                }

                                break;
                            }
                        #endregion SMSSender
                        #region SMSPort
                        case ServerParameter.SMSPort:
                            {
                                if (value is int)
                                {
                                    Server.DAL.Configuration.SetConfiguration<int>(ConfigParams.SMSPort, (int)value);
                                }

                                break;
                            }
                        #endregion SMSPort
                        #region SMSTimeout
                        case ServerParameter.SMSTimeout:
                            {
                                // Only a boxed double passes this check.
                                if (value is double)
                                {
                                    Server.DAL.Configuration.SetConfiguration<double>(ConfigParams.SMSTimeout, (double)value);
                                }

                                break;
                            }
                        #endregion SMSTimeout
                        #region EmailAdvertiseRunning
                        case ServerParameter.EmailAdvertiseRunning:
                            {
                                if (value is bool)
                                {
                                    bool bVal = (bool)value;
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.EmailAdvertiseRunning, bVal);
                                }

                                break;
                            }
                        #endregion EmailAdvertiseRunning
                        #region EmailAdvertiseNotRunning
                        case ServerParameter.EmailAdvertiseNotRunning:
                            {
                                if (value is bool)
                                {
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.EmailAdvertiseNotRunning, (bool)value);
                                }

                                break;
                            }
                        #endregion EmailAdvertiseNotRunning

                        #region AppendLargeLog
                        // Besides storing AppendLargeLog, this case changes the security settings,
                        // depending on the new value and on whether the same request also carries
                        // PrimarySecurityServerSecureMode.
                        case ServerParameter.AppendLargeLog:
                            {
                                if (value is bool)
                                {
                                    bool bVal = (bool)value;
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.AppendLargeLog, bVal);
                                    // When the new value is true and SecureMode is not in the
                                    // request, LocalSecurityServer is set to true. Otherwise,
                                    // meaning the value is false or the request carries
                                    // SecureMode, six keys are deleted: LocalSecurityServer,
                                    // LocalSecurityServerURL, PrimarySecurityServerPhysicalName,
                                    // CentralSecurityServerUri,
                                    // SecondarySecurityServerPhysicalName and
                                    // LogPruneInBackground.
                                    if (bVal && !Request.Parameters.ContainsKey(ServerParameter.PrimarySecurityServerSecureMode))
                                    {
                                        Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.LocalSecurityServer, true);
                                    }
                                    else
                                    {
                                        // A request with AppendLargeLog=true and
                                        // PrimarySecurityServerSecureMode also lands here. Whether
                                        // LocalSecurityServer survives then depends on whether the
                                        // SecureMode case runs before or after these deletions.
                                        Server.DAL.Configuration.DeleteConfiguration(ConfigParams.LocalSecurityServer);
                                        Server.DAL.Configuration.DeleteConfiguration(ConfigParams.LocalSecurityServerURL);
                                        Server.DAL.Configuration.DeleteConfiguration(ConfigParams.PrimarySecurityServerPhysicalName);
                                        Server.DAL.Configuration.DeleteConfiguration(ConfigParams.CentralSecurityServerUri);
                                        Server.DAL.Configuration.DeleteConfiguration(ConfigParams.SecondarySecurityServerPhysicalName);
                                        Server.DAL.Configuration.DeleteConfiguration(ConfigParams.LogPruneInBackground);
                                    }
                                }
                                break;
                            }
                        #endregion AppendLargeLog


                        #region PrimarySecurityServerUri
                        case ServerParameter.PrimarySecurityServerUri:
                            {
                                // A Uri is stored as its string form, and null as an empty string,
                                // which the read side treats as no address; the server then
                                // refreshes its primary physical name. Any other value type is not
                                // stored as the address. Instead, LocalSecurityServer is set to
                                // true.
                                if (value is Uri || value == null)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.CentralSecurityServerUri, value != null ? value.ToString(): string.Empty);
                                    Server.UpdatePrimarySecurityServerPhysicalName();
                                }
                                else
                                {
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.LocalSecurityServer, true);

                                }
                                break;
                            }

                        #endregion PrimarySecurityServerUri

                        #region SecondarySecurityServerUri
                        case ServerParameter.SecondarySecurityServerUri:
                            {
                                // After the secondary address is stored, the server's LogOut is
                                // called with the name "admin". A non-string value neither stores
                                // nor logs out.
                                if (value is string)
                                {
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.LocalSecurityServerURL, (string)value);
                                    Server.LogOut("admin");
                                }
                                break;
                            }
                        #endregion SecondarySecurityServerUri

                        #region SecondarySecurityServerPhysicalName
                        case ServerParameter.SecondarySecurityServerPhysicalName:
                            {
                                if (value is string)
                                {
                                    // Written under the same key the read side consults for this
                                    // parameter.
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.SecondarySecurityServerPhysicalName, (string)value);
                                }
                                break;
                            }
                        #endregion SecondarySecurityServerPhysicalName

                        #region PrimarySecurityServerPhysicalName
                        case ServerParameter.PrimarySecurityServerPhysicalName:
                            {
                                if (value is string)
                                {
                                    // Writes the configuration key directly. The read side reports
                                    // Server.PrimarySecurityServerPhysicalName instead, so what
                                    // comes back depends on how the server fills that property.
                                    Server.DAL.Configuration.SetConfiguration<string>(ConfigParams.PrimarySecurityServerPhysicalName, (string)value);
                                }
                                break;
                            }
                        #endregion PrimarySecurityServerPhysicalName

                        #region PrimarySecurityServerSecureMode
                        case ServerParameter.PrimarySecurityServerSecureMode:
                            {
                                // Stores secure mode, asks the server to refresh its primary
                                // physical name, and when secure mode is on deletes
                                // CentralSecurityServerUri. If that lookup then returns empty or
                                // null, the read side leaves PrimarySecurityServerUri out of the
                                // response.
                                if (value is bool)
                                {
                                    bool bVal = (bool)value;
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.LocalSecurityServer, bVal);
                                    Server.UpdatePrimarySecurityServerPhysicalName();
                                    if (bVal)
                                    {                                        
                                        Server.DAL.Configuration.DeleteConfiguration(ConfigParams.CentralSecurityServerUri);                                        
                                    }
                                }

                                break;
                            }
                        #endregion PrimarySecurityServerSecureMode

                        #region LogPruneInBackground
                        case ServerParameter.LogPruneInBackground:
                            {
                                // Written through the DAL configuration, while the read side uses
                                // Server.GetConfiguration for this key.
                                if (value is bool)
                                {
                                    bool bVal = (bool)value;
                                    Server.DAL.Configuration.SetConfiguration<bool>(ConfigParams.LogPruneInBackground, bVal);
                                }
                                break;
                            }
                        #endregion LogPruneInBackground
                        #endregion Configuation
                        // Keys with no case are rejected with an error entry. These include
                        // read-only ones such as Status, Version, the database values and the
                        // component lists. The read-back below still adds their current value
                        // where GetParameters can produce one.
                        default:
                            {
                                Response.SetError(key, "Parameter cannot be changed");
                                break;
                            }
                    }//switch

                }
                catch (Exception x)
                {
                    // Any exception during a write is recorded with its message for that key. The
                    // value read back afterwards then shows what the store holds.
                    Response.SetError(key, x.Message);

                }
            }//foreach

            // The read-back request is a plain ServerGetParametersRequest built with Guid.Empty,
            // so GetParameters takes the current-value branches, never the default ones. Every key
            // from the write request is read, including keys rejected or skipped above.
            ServerGetParametersRequest newRequest = new ServerGetParametersRequest(Guid.Empty);
            foreach (ServerParameter key in Request.Parameters.Keys)
            {
                newRequest.AddParameter(key);
            }

            // Keys that GetParameters omits, because they have no read case or their read failed,
            // get no value in the reply; only their error, if any, appears.
            ServerGetParametersResponse newResponse = GetParameters(newRequest, Server);

            // Values are copied into the set response key by key, so a reply to a write carries
            // the post-write state without a second round trip by the client.
            foreach (KeyValuePair<ServerParameter, object> pair in newResponse.Parameters)
            {
                Response.SetParameter(pair.Key, pair.Value);
            }

            return Response;

        }

        #endregion Set Members
    }
}
