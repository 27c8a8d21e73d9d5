/*
 * Answers license and permission questions for the client UI. It reads license permissions, user
 * authorized operations, admin state, connection state and expiry dates from servers obtained
 * through the data service. The constructor fills two lookup tables that map a security action to
 * a check: one table holds checks for a given server, the other holds checks over all root servers
 * at once. The Validate overloads route into those tables after filtering out missing servers and
 * blocking connection states. The remaining public methods answer single questions directly, and
 * most of them log any exception and return a fallback value.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Common.Values;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.License;
using TelroLor;
using FENROBEX.CommonUI.Security;

namespace FENROBEX.Client.CoreModule.Services
{
    /// <summary>
    /// MEF creates one shared instance, exported only under ISecurityService, and every importer
    /// receives that same object.
    /// </summary>
    [Export(typeof(ISecurityService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SecurityService : ISecurityService, IUISecurityProvider
    {

        private IDataService _dataService;
        /// <summary>
        /// Checks that need a specific server, looked up by the private Validate(action, server);
        /// an action missing here yields Uknown.
        /// </summary>
        private Dictionary<SecurityActions, Func<Server, SecurityState>> _serverActions;
        /// <summary>
        /// Checks that look across every root server, used by the parameterless-server
        /// Validate(action); an action missing here yields Uknown.
        /// </summary>
        private Dictionary<SecurityActions, Func<SecurityState>> _oveallActions;
        /// <summary>
        /// Component limit that an Express license contributes in
        /// GetMaxNumOfAllowedComponentsInInvestigation.
        /// </summary>
        private int MAX_COMPONENT_PER_INVESTIGATION_EXPRESS_EDITION = 2;

        /// <summary>
        /// The event aggregator, communication service and logger are accepted but not stored; only
        /// the data service is kept for later lookups.
        /// </summary>
        [ImportingConstructor]
        public SecurityService(IEventAggregator eventAggregator,
            ICommunicationService communicationService, IDataService dataService, ILoggerFacade logger)
        {
            _dataService = dataService;

            // Both tables must be filled before any Validate call. Otherwise Validate(action)
            // would hit a null dictionary, and the server path would return Uknown for every
            // action.
            InitServerActions();
            InitOverallActions();
        }

        private void InitOverallActions()
        {
            // Entries are added through the indexer, so assigning a key a second time replaces the
            // earlier check instead of throwing.
            _oveallActions = new Dictionary<FENROBEX.Data.Permissions.Enums.SecurityActions, Func<SecurityState>>();
            _oveallActions[SecurityActions.AreRealTimeParmaetersSupported] = AreRealTimeParmaetersSupported;
            _oveallActions[SecurityActions.SupportUserManagement] = SupportUserManagement;
            _oveallActions[SecurityActions.SupportCompensationSystemsInOverview] = SupportCompensationSystemsInOverview;
            // Returns Valid as soon as any root server's license allows showing components on the
            // map. License expiry is not consulted here.
            _oveallActions[SecurityActions.CanShowComonentOnMap] = () =>
         {
             foreach (var server in _dataService.GetAllRootServers())
             {
                 if (server.GetLicensePermissions() != null && server.GetLicensePermissions().ShowComponentsOnMap)
                 {
                     return SecurityState.Valid;
                 }
             }
             return SecurityState.Denied;
         };

            // Succeeds if any root server's license enables the electrical module. No expiry check
            // is made.
            _oveallActions[SecurityActions.IsElectricalModuleSupported] = () =>
            {
                foreach (var server in _dataService.GetAllRootServers())
                {
                    if (server.GetLicensePermissions() != null && server.GetLicensePermissions().EnableElectricalModule)
                    {
                        return SecurityState.Valid;
                    }
                }
                return SecurityState.Denied;
            };

            // The first root server whose license enables the energy module decides the result.
            // For example, with servers A (enabled, expired) and B (enabled, valid) in that order,
            // the result is LicenseExpired and B is never reached.
            _oveallActions[SecurityActions.IsEnergyModuleSupported] = () =>
            {
                foreach (var server in _dataService.GetAllRootServers())
                {
                    if (server.GetLicensePermissions() != null && server.GetLicensePermissions().EnableEnergyModule)
                    {
                        if (IsLicenseExpired(server))
                            return SecurityState.LicenseExpired;
                        return SecurityState.Valid;
                    }
                }
                return SecurityState.Denied;
            };
        }



        private void InitServerActions()
        {
            _serverActions = new Dictionary<FENROBEX.Data.Permissions.Enums.SecurityActions, Func<Server, SecurityState>>();
            _serverActions[SecurityActions.AreRealTimeParmaetersSupported] = ValidateRealTimeSupport;
            _serverActions[SecurityActions.SupportUserManagement] = ValidateUserManagement;
            _serverActions[SecurityActions.AddComponents] = ValidateAddingComponents;
            _serverActions[SecurityActions.AddTags] = CanAddTags;
            _serverActions[SecurityActions.ScheduleTask] = DoesSupportAddingTasks;
            _serverActions[SecurityActions.SupportCompensationSystemsInOverview] = SupportCompensationSystemsInOverview;
            // License is read from the server itself, not its root. Expiry is tested before the
            // module flag, so an expired license reports LicenseExpired even when the module is
            // disabled.
            _serverActions[SecurityActions.IsEnergyModuleSupported] = (server) =>
              {
                  var license = server.GetLicensePermissions();
                  if (license == null)
                      return SecurityState.Uknown;
                  if (IsLicenseExpired(server))
                      return SecurityState.LicenseExpired;
                  if (license.EnableEnergyModule)
                      return SecurityState.Valid;
                  return SecurityState.Denied;

              };

            _serverActions[SecurityActions.IsAdmin] = (server) =>
            {
                var license = server.RootServer.GetLicensePermissions();
                if (license == null)
                    return SecurityState.Uknown;
                if (IsLicenseExpired(server))
                    return SecurityState.LicenseExpired;
                if (license.LicenseType == FENROBEXLicenseType.Phasor || license.LicenseType == FENROBEXLicenseType.Express)
                    return SecurityState.Denied;
                if (server.GetVersion() < new Version(1, 0, 5, 4))
                    return SecurityState.NoUserPermissions;
                if (server.RootServer.IsAdmin())
                    return SecurityState.Valid;
                var permissions = server.RootServer.GetUserAuthorizedOperations();
                if (permissions == null || permissions.Count == 0)
                    return SecurityState.NoUserPermissions;

                bool bVal = false;
                // A missing P_USER_MANAGEMENT_VIEW_SETTINGS entry and an entry set to false both
                // end as NoUserPermissions; only an explicit true grants access.
                if (!permissions.TryGetConfigurationValue(StandardConfigurationEnum.P_USER_MANAGEMENT_VIEW_SETTINGS, out bVal))
                    return SecurityState.NoUserPermissions;
                else if (!bVal)
                    return SecurityState.NoUserPermissions;
                return SecurityState.Valid;
            };

        }




        /// <summary>
        /// Order matters: no root license gives Uknown, then expiry gives LicenseExpired, then
        /// Express gives Denied. An admin on the root server passes without any per-operation flag.
        /// Otherwise the root's P_CONFIG_TRANSACTIONS_CAN_ADD_COMPONENT must be present and true.
        /// </summary>
        private SecurityState ValidateAddingComponents(Server s)
        {
            var license = s.RootServer.GetLicensePermissions();
            if (license == null)
                return SecurityState.Uknown;
            if (IsLicenseExpired(s))
                return SecurityState.LicenseExpired;

            if (license.LicenseType == FENROBEXLicenseType.Express)
                return SecurityState.Denied;

            if (s.RootServer.IsAdmin())
                return SecurityState.Valid;
            var permissions = s.RootServer.GetUserAuthorizedOperations();
            if (permissions == null || permissions.Count == 0)
                return SecurityState.NoUserPermissions;

            bool bVal = false;
            if (!permissions.TryGetConfigurationValue(StandardConfigurationEnum.P_CONFIG_TRANSACTIONS_CAN_ADD_COMPONENT, out bVal))
                return SecurityState.NoUserPermissions;
            else if (!bVal)
                return SecurityState.NoUserPermissions;
            return SecurityState.Valid;
        }

        /// <summary>
        /// A null expiry date means the license never expires. The lifted nullable comparison is
        /// true only when a date exists and lies before PQZDateTime.NowTelroLor.
        /// </summary>
        private bool IsLicenseExpired(Server server)
        {
            PQZDateTime? licenseExpiredDate = server.LicenseExpiredDate;
            if (licenseExpiredDate != null && licenseExpiredDate < PQZDateTime.NowTelroLor)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Consults no license at all. Only the user operations of this server, not its root,
        /// decide, and the add-tag flag must be present and true.
        /// </summary>
        private SecurityState CanAddTags(Server s)
        {
            var permissions = s.GetUserAuthorizedOperations();
            if (permissions == null || permissions.Count == 0)
                return SecurityState.NoUserPermissions;

            bool bVal = false;
            if (!permissions.TryGetConfigurationValue(StandardConfigurationEnum.P_CONFIG_TRANSACTIONS_CAN_ADD_TAG, out bVal))
                return SecurityState.NoUserPermissions;
            else if (!bVal)
                return SecurityState.NoUserPermissions;
            return SecurityState.Valid;
        }

        /// <summary>
        /// Uses the server's own license. A missing license gives Uknown and expiry gives
        /// LicenseExpired. After that, only the ShowRealTimeDataOnMap flag decides between Valid
        /// and Denied.
        /// </summary>
        private SecurityState ValidateRealTimeSupport(Server s)
        {
            var license = s.GetLicensePermissions();
            if (license == null)
                return SecurityState.Uknown;
            if (IsLicenseExpired(s))
                return SecurityState.LicenseExpired;

            if (!license.ShowRealTimeDataOnMap)
                return SecurityState.Denied;
            return SecurityState.Valid;
        }

        /// <summary>
        /// A null server or missing license gives Uknown. Phasor, Express and licenses allowing
        /// zero users are denied. Otherwise only an admin on this server passes; everyone else gets
        /// NoUserPermissions.
        /// </summary>
        private SecurityState ValidateUserManagement(Server s)
        {
            if (s == null)
                return SecurityState.Uknown;
            var license = s.GetLicensePermissions();
            if (license == null)
                return SecurityState.Uknown;
            if (license.LicenseType == FENROBEXLicenseType.Phasor || license.LicenseType == FENROBEXLicenseType.Express)
                return SecurityState.Denied;

            if (license.NumberOfUsers == 0)
                return SecurityState.Denied;
            if (s.IsAdmin())
                return SecurityState.Valid;
            return SecurityState.NoUserPermissions;
        }

        private SecurityState ValidateScheduleTaskSupport(Server s)
        {
            var license = s.GetLicensePermissions();
            if (license == null)
                return SecurityState.Uknown;

            if (license.LicenseType == FENROBEXLicenseType.Phasor || license.LicenseType == FENROBEXLicenseType.Express)
                return SecurityState.Denied;

            return SecurityState.Valid;
        }
        /// <summary>
        /// Because of the short-circuiting ||, only the first key that is present is read, and
        /// later keys are skipped. For example, if the calc-counts entry exists and is false, the
        /// result is NoUserPermissions whatever the other entries hold. A null permissions object
        /// throws here, and the private Validate catches that and reports Uknown.
        /// </summary>
        private SecurityState DoesSupportAddingTasks(Server s)
        {
            var permissions = s.GetUserAuthorizedOperations();

            bool bValNewTaskCalcCounts = false;
            bool bValNewTaskCalcRecords = false;
            bool bValNewTaskMeasMethod = false;
            if ((permissions.TryGetConfigurationValue(StandardConfigurationEnum.P_TASKS_CAN_ADD_TASK_CALC_COUNTS, out bValNewTaskCalcCounts)
                || permissions.TryGetConfigurationValue(StandardConfigurationEnum.P_TASKS_CAN_ADD_TASK_CALC_RECORDS, out bValNewTaskMeasMethod)
                || permissions.TryGetConfigurationValue(StandardConfigurationEnum.P_TASKS_CAN_ADD_TASK_MEAS_METHOD, out bValNewTaskCalcRecords))
                && (bValNewTaskCalcCounts || bValNewTaskMeasMethod || bValNewTaskCalcRecords))
                return SecurityState.Valid;
            return SecurityState.NoUserPermissions;
        }

        /// <summary>
        /// The component's P_USER_ADMIN value decides who may write. If it is a nonzero byte, only
        /// an admin may write. If it is a zero byte or absent, the component's own IsWritable flag
        /// decides. If it is present but not a byte, admin status decides. A missing server or
        /// component, or any exception, gives false.
        /// </summary>
        public bool IsComponentWritable(ServerCompositeKey serverKey, Guid componentID)
        {
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null) return false;
                Component component;
                if (!server.TryGetComponent(componentID, out component))
                    return false;

                // Maps the enum entry to the parameter base that serves as the lookup key in the
                // component's configuration.
                var adminBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.P_USER_ADMIN);

                var pVal = component.GetConfigurationValue(adminBase);
                if (pVal != null)
                {
                    var pVal2 = pVal.ConfigurationValue as FENROBEXValue<Byte>;
                    if (pVal2 != null)
                    {
                        var val = pVal2.Value;
                        if (pVal2.Value != 0)
                        {
                            return server.IsAdmin();
                        }
                        else
                        { return component.IsWritable; }
                    }
                    return server.IsAdmin();
                }
                return component.IsWritable;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
                return false;
            }
        }

        public object GetUserPermissions(string userName, Guid serverGuid)
        {
            return null;
        }

        /// <summary>
        /// Each component must exist on the server and report IsWritable, and the first failure
        /// returns false. Unlike the single-component overload, the P_USER_ADMIN value is not
        /// consulted. An empty sequence returns true when the server exists.
        /// </summary>
        public bool IsComponentWritable(ServerCompositeKey serverKey, IEnumerable<Guid> componentsIDs)
        {
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null) return false;
                foreach (var componentID in componentsIDs)
                {
                    Component component;
                    if (!server.TryGetComponent(componentID, out component))
                        return false;
                    if (!component.IsWritable)
                        return false;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tri-state result: false when the server is unknown, null when the server carries no
        /// admin configuration, otherwise the server's own admin flag. Callers here treat null as
        /// not admin.
        /// </summary>
        public bool? IsAdmin(ServerCompositeKey serverKey)
        {
            var server = _dataService.GetServer(serverKey);
            if (server == null)
                return false;
            if (server.HasAdminConfiguration())
                return server.IsAdmin();
            else
                return null;
        }

        /// <summary>
        /// Only a Valid outcome counts. Uknown, LicenseExpired, Denied and NoUserPermissions all
        /// become false, as does any exception, which is logged.
        /// </summary>
        public bool CanAddComponents(ServerCompositeKey serverKey)
        {
            bool bRes = false;
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                    return false;
                bRes = ValidateAddingComponents(server) == SecurityState.Valid;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            return bRes;
        }

        public bool IsTagValueWritable(ServerCompositeKey serverKey, ConfigurationParameterBase configurationParameterBase, BaseValue baseValue)
        {
            return true;
        }

        /// <summary>
        /// The server must be in the Authorized connection state. The add/delete-users flag is then
        /// read with GetConfigurationValue&lt;bool&gt;, and any exception from that read is logged
        /// and yields false.
        /// </summary>
        public bool IsUserManagementAllowed(ServerCompositeKey serverKey)
        {
            bool bRes = false;
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                    return false;
                if (server.ConnectionState != ConnectionState.Authorized)
                    return false;
                bRes = server.GetUserAuthorizedOperations().GetConfigurationValue<bool>(StandardConfigurationEnum.P_USER_MANAGEMENT_CAN_ADD_DELETE_USERS);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            return bRes;
        }

        /// <summary>
        /// True only for a server that is its own root and is not the local server, each compared
        /// with ==.
        /// </summary>
        public bool IsSupportAutorization(ServerCompositeKey serverKey)
        {
            bool bRes = false;
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                    return false;
                if (server == _dataService.GetLocalServer())
                    return false;
                if (server.RootServer != server)
                    return false;
                bRes = true;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            return bRes;
        }

        /// <summary>
        /// Two actions are answered without any lookup. Every other action goes through the overall
        /// table, so a server-only action such as AddComponents yields Uknown here.
        /// </summary>
        public FENROBEX.Data.Permissions.Enums.SecurityState Validate(FENROBEX.Data.Permissions.Enums.SecurityActions action)
        {
            switch (action)
            {
                case SecurityActions.UnknownError:
                    return SecurityState.Uknown;
                case SecurityActions.AuthenticateLocalUserAsAdminUser:
                    return SecurityState.Valid;
                default:
                    if (_oveallActions.ContainsKey(action))
                        return _oveallActions[action]();
                    return SecurityState.Uknown;
            }
        }

        /// <summary>
        /// Only UpPlayer root servers count. If none exist the result is Denied. If any of them
        /// reports an admin the result is Valid. If UpPlayer servers exist but none reports an
        /// admin, including a null admin state, the result is NoUserPermissions.
        /// </summary>
        private SecurityState SupportUserManagement()
        {
            bool bFoundUpPlayer = false;
            foreach (var server in _dataService.GetAllRootServers())
            {
                if (server.GetLicensePermissions() != null && server.GetLicensePermissions().LicenseType == FENROBEXLicenseType.UpPlayer)
                {
                    bFoundUpPlayer = true;
                    var isAdmin = IsAdmin(server.GetServerCompositeKey());
                    if (isAdmin != null && isAdmin.Value)
                        return SecurityState.Valid;
                }
            }
            if (!bFoundUpPlayer)
                return SecurityState.Denied;

            return SecurityState.NoUserPermissions;
        }

        /// <summary>
        /// Valid if any root server's license enables compensation systems in the overview;
        /// otherwise NoUserPermissions rather than Denied.
        /// </summary>
        private SecurityState SupportCompensationSystemsInOverview()
        {
            foreach (var server in _dataService.GetAllRootServers())
            {
                if (server.GetLicensePermissions() != null && server.GetLicensePermissions().ShowCompensationSystemInOverview)
                    return SecurityState.Valid;
            }
            return SecurityState.NoUserPermissions;
        }

        /// <summary>
        /// The given server is matched with Equals against the root servers only. A non-root
        /// server, or null, never matches and gets NoUserPermissions.
        /// </summary>
        private SecurityState SupportCompensationSystemsInOverview(Server s)
        {
            foreach (var server in _dataService.GetAllRootServers())
            {
                if (s != null && s.Equals(server))
                {
                    if (server.GetLicensePermissions() != null && server.GetLicensePermissions().ShowCompensationSystemInOverview)
                        return SecurityState.Valid;
                }
            }
            return SecurityState.NoUserPermissions;
        }

        /// <summary>
        /// Despite the action's name, this requires the ShowComponentsOnMap flag rather than
        /// ShowRealTimeDataOnMap. The same server must also be non-Express and unexpired, and the
        /// first root server meeting all three conditions makes the result Valid.
        /// </summary>
        private SecurityState AreRealTimeParmaetersSupported()
        {
            foreach (var server in _dataService.GetAllRootServers())
            {
                if (server.GetLicensePermissions() != null && server.GetLicensePermissions().ShowComponentsOnMap &&
                    server.GetLicensePermissions().LicenseType != FENROBEXLicenseType.Express && !IsLicenseExpired(server))
                {
                    return SecurityState.Valid;
                }
            }
            return SecurityState.Denied;
        }

        /// <summary>
        /// Connection state is filtered before the action table is used. An incompatible
        /// client/server pair is reported as LicenseExpired, the same as a server license
        /// expiration.
        /// </summary>
        public SecurityState Validate(SecurityActions action, Guid serverID, String serverURL)
        {
            var key = new ServerCompositeKey(serverURL, serverID);
            var server = _dataService.GetServer(key);
            if (server == null)
            {
                return SecurityState.Uknown;
            }
            else if (server.ConnectionState == ConnectionState.IncompatibleServerAndClient)
            {
                return SecurityState.LicenseExpired;
            }
            else if (server.ConnectionState == ConnectionState.ServerLicenseExpiration)
            {
                return SecurityState.LicenseExpired;
            }
            return Validate(action, server);
        }

        /// <summary>
        /// The server checks of the overload above, for components of that server: a component the
        /// server doesn't hold gives Undefined.
        /// </summary>
        public SecurityState Validate(SecurityActions action, Guid serverID, String serverURL, IEnumerable<Guid> components)
        {
            // Components are checked only when both the server and the list exist. A missing
            // server falls through to the other overload, which reports Uknown for it.
            var server = _dataService.GetServer(new ServerCompositeKey(serverURL, serverID));
            if (server != null && components != null)
            {
                foreach (var componentID in components)
                {
                    if (!server.TryGetComponent(componentID, out Component component))
                        return SecurityState.Uknown;
                }
            }
            return Validate(action, serverID, serverURL);
        }

        /// <summary>
        /// Any exception thrown by a registered check is logged and turns into Uknown, as does an
        /// action with no entry in the server table.
        /// </summary>
        private SecurityState Validate(SecurityActions action, Server server)
        {
            try
            {
                if (_serverActions == null)
                {
                    return SecurityState.Uknown;
                }
                else if (server.ConnectionState == ConnectionState.ServerLicenseExpiration)
                {
                    return SecurityState.LicenseExpired;
                }
                else if (_serverActions.ContainsKey(action))
                    return _serverActions[action](server);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            return SecurityState.Uknown;
        }

        public event EventHandler SecurityChanged;

        /// <summary>
        /// True if any root server's license supports scatters and has not expired. An exception is
        /// logged and yields false.
        /// </summary>
        public bool IsScatterChartSupported()
        {
            try
            {
                foreach (var server in _dataService.GetAllRootServers())
                {
                    if (server.GetLicensePermissions() != null && server.GetLicensePermissions().SupportScatters)
                    {
                        if (!IsLicenseExpired(server))
                            return true;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            return false;
        }

        /// <summary>
        /// Same rule as the scatter check, using the phasor-parameters flag: the license must
        /// support it and must not be expired.
        /// </summary>
        public bool IsPhasorChartSupported()
        {
            try
            {
                foreach (var server in _dataService.GetAllRootServers())
                {
                    if (server.GetLicensePermissions() != null && server.GetLicensePermissions().SupportPhasorsParameters 
                        && !IsLicenseExpired(server))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            return false;
        }

        /// <summary>
        /// Defaults to true. Only an UpPlayer or Phasor license returns false. An unknown server
        /// causes a null dereference, which is caught and logged, so the method still returns true.
        /// </summary>
        public bool OnlySQLLITEAllowed(ServerCompositeKey serverKey)
        {
            try
            {
                var server = _dataService.GetServer(serverKey);
                var license = server.GetLicensePermissions();
                if (license != null)
                {
                    if (license.LicenseType == FENROBEXLicenseType.UpPlayer || license.LicenseType == FENROBEXLicenseType.Phasor)
                        return false;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            return true;
        }



        /// <summary>
        /// Requires a known server whose license exists and is not Express; every other case,
        /// including exceptions, returns false.
        /// </summary>
        public bool DoesSupportDataAqiusition(ServerCompositeKey serverKey)
        {
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                    return false;
                var license = server.GetLicensePermissions();
                if (license != null && license.LicenseType != FENROBEXLicenseType.Express)
                    return true;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            return false;
        }

        /// <summary>
        /// Takes the largest limit over all root servers that have a license, with an Express root
        /// contributing the fixed Express cap. For example, an Express root and a root licensed for
        /// 10 give 10, and a lone Express root gives 2. When no limit is found (0), int.MaxValue is
        /// returned, meaning no cap.
        /// </summary>
        public int GetMaxNumOfAllowedComponentsInInvestigation()
        {
            int res = int.MaxValue;
            var servers = _dataService.GetAllRootServers();
            int maxNumOfComponentInTree = 0;
            foreach (var rootServer in servers)
            {
                var license = rootServer.GetLicensePermissions();
                if (license == null)
                    continue;
                if (license.LicenseType == FENROBEXLicenseType.Express && MAX_COMPONENT_PER_INVESTIGATION_EXPRESS_EDITION > maxNumOfComponentInTree)
                {
                    maxNumOfComponentInTree = MAX_COMPONENT_PER_INVESTIGATION_EXPRESS_EDITION;
                }
                else
                {
                    if (license.MaxNumberOfComponentsPerInvestigation > maxNumOfComponentInTree)
                        maxNumOfComponentInTree = license.MaxNumberOfComponentsPerInvestigation;
                }
            }

            if (maxNumOfComponentInTree != 0)
                res = maxNumOfComponentInTree;
            return res;
        }

        /// <summary>
        /// No exceptions are caught here, so an unknown server throws to the caller. Express
        /// deletion is allowed only on the local server. Non-admins need the add-component flag,
        /// read from the root server, to be present and true.
        /// </summary>
        public bool CanDeleteComponents(ServerCompositeKey parentServerKey)
        {
            var server = _dataService.GetServer(parentServerKey);
            var license = server.RootServer.GetLicensePermissions();
            if (license == null)
                return false;

            if (license.LicenseType == FENROBEXLicenseType.Express && server == _dataService.GetLocalServer())
                return true;

            if (server.RootServer.IsAdmin())
                return true;
            var permissions = server.RootServer.GetUserAuthorizedOperations();
            if (permissions == null || permissions.Count == 0)
                return false;

            bool bVal = false;
            if (!permissions.TryGetConfigurationValue(StandardConfigurationEnum.P_CONFIG_TRANSACTIONS_CAN_ADD_COMPONENT, out bVal))
                return false;
            return bVal;
        }

        /// <summary>
        /// Decided by the root server's license type alone: Express hides coordinates, and every
        /// other value, including a server without a license, shows them.
        /// </summary>
        public bool CanShowGeoCoordinates(ServerCompositeKey serverKey)
        {
            var server = _dataService.GetServer(serverKey);
            if (server == null)
                return false;
            server = server.RootServer;
            if (server.LicenseType == FENROBEXLicenseType.Express)
                return false;
            return true;
        }

        /// <summary>
        /// True only when IsAdmin returns true; a null admin state counts as false.
        /// </summary>
        public bool CanAddExistingComponents(ServerCompositeKey serverKey)
        {
            bool bRes = false;
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                    return false;
                var isAdmin = IsAdmin(serverKey);
                bRes = isAdmin != null && isAdmin.Value == true;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            return bRes;
        }

        /// <summary>
        /// Applies the same expiry rule as the private overload to a server found by key. An
        /// unknown server or an exception gives false.
        /// </summary>
        public bool IsLicenseExpired(ServerCompositeKey serverKey)
        {
            bool bRes = false;
            try
            {

                var server = _dataService.GetServer(serverKey);
                if (server == null)
                    return false;
                PQZDateTime? licenseExpiredDate = server.LicenseExpiredDate;
                if (licenseExpiredDate != null && licenseExpiredDate < PQZDateTime.NowTelroLor)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            return bRes;
        }

        /// <summary>
        /// Express servers and servers without a maintenance expiry date are never reported as
        /// expired. Otherwise the date is compared with PQZDateTime.NowTelroLor, and an exception
        /// is logged and yields false.
        /// </summary>
        public bool IsMaintenanceExpired(ServerCompositeKey serverCompositeKey)
        {
            bool bRes = false;
            try
            {


                var server = _dataService.GetServer(serverCompositeKey);
                if (server == null)
                    return false;

                if (server.LicenseType == FENROBEXLicenseType.Express)
                {
                    return false;
                }

                if (server.LicenseMaintenanceExpiredDate == null)
                    return false;

                PQZDateTime? licenseMaintenanceExpiredDate = server.LicenseMaintenanceExpiredDate;
                if (licenseMaintenanceExpiredDate != null && licenseMaintenanceExpiredDate < PQZDateTime.NowTelroLor)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            return bRes;
        }
    }
}
