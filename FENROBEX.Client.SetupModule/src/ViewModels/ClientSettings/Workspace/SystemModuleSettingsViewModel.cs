/*
 * Edits four system-module options: data availability duration, hiding the local server, disabling
 * IP address change for multiple components, and client analytics. Each option has a current field
 * and an initial snapshot taken from the workspace, and a change is pending when any pair differs.
 * SaveWorkspace writes all four to the workspace, saves, advances the snapshots and toggles
 * analytics, then publishes events on a background task. Two event subscriptions keep the
 * hide-local state in step with server show/hide, removal and license updates. They set the
 * snapshot and the workspace together, so those updates never leave a pending change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums.System;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.ClientSettingsEvents.ProxyEvents;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.LicenseChangedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.License;
using FENROBEX.MyAnalytics;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    public class SystemModuleSettingsViewModel : ClientSettingsWorkspaceViewModel
    {
        #region Fields

        DataAvailabilityDurationEnum _dataAvailabilityDuration;
        /// <summary>
        /// Snapshot of the stored value; IsWorkspaceCanBeSaved compares against it, and a save
        /// advances it.
        /// </summary>
        DataAvailabilityDurationEnum _initialDataAvailabilityValue;

        private bool _hideLocalServer;
        /// <summary>
        /// Unlike the other snapshots, this one is advanced inside SaveWorkspace's background task,
        /// after the task has compared it to decide whether to publish a show/hide event.
        /// </summary>
        private bool _initialHideLocalServerValue;

        private bool _disableIPAddressChangeForMultipleComponents;
        private bool _initialDisableIPAddressChangeForMultipleComponents;

        private bool _clientAnalytics;
        private bool _initialClientAnalytics;
        #endregion

        #region Services

        Microsoft.Practices.Prism.Events.IEventAggregator _eventAggregator = null;

        IDataService _dataService = null;

        #endregion

        /// <summary>
        /// Snapshots are taken before subscribing, so the handlers always find loaded values to
        /// overwrite.
        /// </summary>
        public SystemModuleSettingsViewModel(Microsoft.Practices.Prism.Events.IEventAggregator eAgg, IDataService dataService) : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_ClientSettingsTreeItemType_SystemModuleSettings", "System module settings"))
        {
            this._dataAvailabilityDuration = FENROBEXClientWorkspace.Instance.SystemDataAvailability;
            this._initialDataAvailabilityValue = this._dataAvailabilityDuration;

            this._hideLocalServer = FENROBEXClientWorkspace.Instance.HideLocal;
            this._initialHideLocalServerValue = this._hideLocalServer;

            this._eventAggregator = eAgg;
            this._dataService = dataService;

            this._disableIPAddressChangeForMultipleComponents = FENROBEXClientWorkspace.Instance.DisableIPAddressChangeForMultipleComponents;
            this._initialDisableIPAddressChangeForMultipleComponents = this._disableIPAddressChangeForMultipleComponents;

            this._clientAnalytics = FENROBEXClientWorkspace.Instance.ClientAnalytics;
            this._initialClientAnalytics = this._clientAnalytics;

            this._eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(this.OnServerUpdate);
            this._eventAggregator.GetEvent<ServerLicenseUpdatedEvent>().Subscribe(this.OnLicenseUpdate);
        }

        /// <summary>
        /// Unlike HideLocalServer, these plain setters raise no PropertyChanged.
        /// </summary>
        public bool DisableIPAddressChangeForMultipleComponents
        {
            get { return this._disableIPAddressChangeForMultipleComponents; }
            set { this._disableIPAddressChangeForMultipleComponents = value; }
        }

        public bool ClientAnalytics { get => _clientAnalytics; set => _clientAnalytics = value; }

        public DataAvailabilityDurationEnum DataAvailability
        {
            get { return this._dataAvailabilityDuration; }
            set { this._dataAvailabilityDuration = value; }
        }

        public IEnumerable<ValueAndDescription> AvailableDisplayModes
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<DataAvailabilityDurationEnum>();
            }
        }

        /// <summary>
        /// True only when the local server's license is Unknown and at least one root server holds
        /// a Server license. For example, an Unknown local server plus one Server-licensed root
        /// gives true, while a licensed local server gives false without the others being checked.
        /// </summary>
        public bool CanHideLocalServer
        {
            get
            {
                var localServer = this._dataService.GetLocalServer();
                if (localServer.LicenseType == FENROBEXLicenseType.Unknown)
                {
                    var otherServers = this._dataService.GetAllRootServers();
                    foreach (var server in otherServers)
                    {
                        if (server.LicenseType == FENROBEXLicenseType.Server)
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Raises PropertyChanged because the event handlers change it from code, not only the UI.
        /// </summary>
        public bool HideLocalServer
        {
            get { return _hideLocalServer; }
            set
            {
                _hideLocalServer = value;
                RaisePropertyChanged(nameof(HideLocalServer));
            }
        }

        protected override bool IsChangesExistImpl()
        {
            return this.IsWorkspaceCanBeSaved();
        }

        /// <summary>
        /// Any differing pair counts, and toggling a value back restores equality, so nothing
        /// remains pending.
        /// </summary>
        protected override bool IsWorkspaceCanBeSaved()
        {
            return this._initialDataAvailabilityValue !=  this._dataAvailabilityDuration  
                    || this._initialHideLocalServerValue != this._hideLocalServer
                    || this._disableIPAddressChangeForMultipleComponents != this._initialDisableIPAddressChangeForMultipleComponents
                    || this._clientAnalytics != this._initialClientAnalytics;
        }

        /// <summary>
        /// Work in the try block runs on the calling thread except the event publishing. An
        /// exception there yields ServerError with the exception text, and Clear runs in both
        /// cases.
        /// </summary>
        protected override Tuple<PQZStatus, string> SaveWorkspace(object data, 
                                                                    CancellationToken cancelToken, 
                                                                    Action<string, double> updateCallback)
        {
            PQZStatus resultStatus = PQZStatus.OK;
            string strErr = string.Empty;
            try
            {
                FENROBEXClientWorkspace.Instance.SystemDataAvailability = this._dataAvailabilityDuration;
                FENROBEXClientWorkspace.Instance.HideLocal              = this._hideLocalServer;
                FENROBEXClientWorkspace.Instance.DisableIPAddressChangeForMultipleComponents = this._disableIPAddressChangeForMultipleComponents;
                FENROBEXClientWorkspace.Instance.ClientAnalytics        = this._clientAnalytics;

                FENROBEXClientWorkspace.Instance.Save();

                this._initialDataAvailabilityValue = this._dataAvailabilityDuration;
                this._initialDisableIPAddressChangeForMultipleComponents = this._disableIPAddressChangeForMultipleComponents;
                this._initialClientAnalytics = this._clientAnalytics;

                // Analytics is switched on or off only after the workspace has been saved.
                if (this._clientAnalytics)
                {
                    ScadaAnalytics.TryEnableAnalytics();
                }
                else
                {
                    ScadaAnalytics.TryDisableAnalytics();
                }

                // Publishing runs on a background task, so SaveWorkspace returns before it
                // finishes. At the start of the task the hide-local snapshot still holds the old
                // value, which is how the task detects that a show/hide event is needed;
                // ShowServer is the inverse of the hide flag.
                Task.Run(()=>
                {
                    try
                    {
                        this._eventAggregator.GetEvent<DataAvailabilityPeriodChangedEvent>().Publish(new Infrastructers.Events.ClientSettingsEvents.ClientSettingsChangedArgs("SetupModule"));

                        if (this._initialHideLocalServerValue != this._hideLocalServer)
                        {
                            var localServer = this._dataService.GetLocalServer();
                            var args = new Infrastructers.Events.DataUpdatedEvent.ServerShowHideEventArg(localServer.GetServerCompositeKey(), localServer.ParentServerKey, !this._hideLocalServer);
                            this._eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(args);
                        }
                    }
                    catch(Exception e)
                    {
                        e.LogException();
                    }
                    // Advanced even when publishing failed, so this option no longer counts as
                    // changed either way.
                    this._initialHideLocalServerValue = this._hideLocalServer;
                });
            }
            catch(Exception e)
            {
                resultStatus = PQZStatus.ServerError;
                e.LogException();
                strErr = e.ToString();
            }

            Clear();

            return new Tuple<PQZStatus, string>(resultStatus, strErr);
        }

        /// <summary>
        /// Handles show/hide events, including the one SaveWorkspace publishes. One chained
        /// assignment sets the property, its snapshot and the workspace flag to the same value, so
        /// no pending change appears; for example, ShowServer false makes all three true.
        /// </summary>
        void OnServerUpdate(BaseDataUpdatedEventArgs args)
        {
            if (args is ServerShowHideEventArg)
            {
                var serverArgs = args as ServerShowHideEventArg;
                this.HideLocalServer = this._initialHideLocalServerValue = FENROBEXClientWorkspace.Instance.HideLocal = !serverArgs.ShowServer;
            }
            else if (args is ServerRemovedEventArgs)
            {
                // When a removal leaves exactly one root server and a local server exists, the
                // local server is forced visible.
                var allServers = this._dataService.GetAllRootServers();
                if (allServers.Count() == 1)
                {
                    var localServer = this._dataService.GetLocalServer();
                    if (localServer != null)
                    {
                        this.HideLocalServer = this._initialHideLocalServerValue = FENROBEXClientWorkspace.Instance.HideLocal = false;
                    }
                }
            }

            // Raised for every event type, since a show/hide or removal can change what
            // CanHideLocalServer computes.
            RaisePropertyChanged(nameof(CanHideLocalServer));
        }

        /// <summary>
        /// Once the local server has a known license, CanHideLocalServer is false, so any hiding is
        /// undone on the dispatcher together with the snapshot and the workspace flag.
        /// </summary>
        void OnLicenseUpdate(ServerDataUpdatedEventArgs args)
        {
            var localServer = this._dataService.GetLocalServer();
            if (localServer != null && localServer.LicenseType != FENROBEXLicenseType.Unknown)
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.HideLocalServer = this._initialHideLocalServerValue = FENROBEXClientWorkspace.Instance.HideLocal = false;
                });
            }

            RaisePropertyChanged(nameof(CanHideLocalServer));
        }
    }
}
