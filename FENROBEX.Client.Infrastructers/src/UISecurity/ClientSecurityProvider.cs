/*
 * Answers UI permission checks by forwarding them to an ISecurityService that is resolved lazily
 * from the service locator. The constructor subscribes to server-data, license and
 * authorized-operations events. The first of these events to arrive resolves the service, and the
 * handlers raise SecurityChanged so that listeners query again. Until an event has arrived, or if
 * the locator returned null, every Validate overload returns SecurityState.Uknown instead of
 * calling the service.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.LicenseChangedEvent;
using FENROBEX.Client.Infrastructers.Events.UserAuthorizedOperationsUpdatedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Security;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Permissions.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.UISecurity
{
    public class ClientSecurityProvider : IUISecurityProvider
    {
        public event EventHandler SecurityChanged;
        private IEventAggregator _eventAgrregator;
        private ISecurityService _securityService;
        /// <summary>
        /// Set after the service lookup and never reset, so later events skip the lookup.
        /// </summary>
        private bool _init = false;
        private object _locObject = new object();

        public ClientSecurityProvider(IEventAggregator ea)
        {
            _init = false;
            _eventAgrregator = ea;
            _eventAgrregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServerDataUpdated);
            _eventAgrregator.GetEvent<ServerLicenseUpdatedEvent>().Subscribe(OnLicenseChanged);
            _eventAgrregator.GetEvent<UserAuthorizedOperationsUpdatedEvent>().Subscribe(OnAuthorizedOperationsUpdate);
        }

        public SecurityState Validate(SecurityActions action)
        {
            if (!_init || _securityService == null)
            {
                return SecurityState.Uknown;
            }

            return _securityService.Validate(action);
        }

        /// <summary>
        /// Double-checked locking here means concurrent first calls through this handler resolve
        /// the service once. SecurityChanged is raised only after initialization, and any exception
        /// it throws is logged, not propagated.
        /// </summary>
        private void OnAuthorizedOperationsUpdate(ServerDataUpdatedEventArgs args)
        {
            if (!_init)
            {
                lock (_locObject)
                {
                    if (!_init)
                    {
                        InitProvider();
                        _init = true;
                    }
                }
            }
            try
            {
                SecurityChanged.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            { UILoggerUtils.LogException(e, false); }

            return;
        }

        /// <summary>
        /// Initializes without taking the lock. It raises SecurityChanged only for server-added,
        /// server-removed or data-updated arguments; any other BaseDataUpdatedEventArgs type
        /// initializes the provider but notifies nobody. Exceptions are logged and swallowed.
        /// </summary>
        public void OnServerDataUpdated(BaseDataUpdatedEventArgs ea)
        {
            if (!_init)
            {

                InitProvider();
                _init = true;
            }

            try
            {
                if (ea is ServerAddedEventArgs)
                {
                    SecurityChanged.Invoke(this, EventArgs.Empty);
                    return;
                }

                if (ea is ServerRemovedEventArgs)
                {
                    SecurityChanged.Invoke(this, EventArgs.Empty);
                    return;
                }

                if (ea is ServerDataUpdatedEventArgs)
                {
                    SecurityChanged.Invoke(this, EventArgs.Empty);
                    return;
                }
            }
            catch (Exception e)
            { UILoggerUtils.LogException(e, false); }

            return;
        }

        /// <summary>
        /// Resolves the service on first use and notifies listeners on every license update.
        /// </summary>
        private void OnLicenseChanged(ServerDataUpdatedEventArgs args)
        {
            if (!_init)
            {
                InitProvider();
                _init = true;
            }

            SecurityChanged.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Overwrites _securityService with whatever the locator returns; callers set _init
        /// afterwards.
        /// </summary>
        private void InitProvider()
        {
            _securityService = ServiceLocator.Current.GetInstance<ISecurityService>();
        }

        /// <summary>
        /// Server-scoped check; both guards return Uknown, so the service is never called before it
        /// has been resolved and found non-null.
        /// </summary>
        public SecurityState Validate(SecurityActions action, Guid serverID, string serverURL)
        {
            if (!_init)
            {
                return SecurityState.Uknown;
            }

            if (_securityService == null)
            {
                return SecurityState.Uknown;
            }

            return _securityService.Validate(action, serverID, serverURL);
        }

        /// <summary>
        /// Same guards; the component IDs are passed unchanged to the service.
        /// </summary>
        public FENROBEX.Data.Permissions.Enums.SecurityState Validate(FENROBEX.Data.Permissions.Enums.SecurityActions action, Guid serverID, string serverURL, IEnumerable<Guid> components)
        {
            if (!_init)
            {
                return SecurityState.Uknown;
            }

            if (_securityService == null)
            {
                return SecurityState.Uknown;
            }

            return _securityService.Validate(action, serverID, serverURL, components);
        }
    }
}
