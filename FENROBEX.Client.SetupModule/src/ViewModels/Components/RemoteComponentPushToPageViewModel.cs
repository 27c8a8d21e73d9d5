/*
 * Wizard page where the user picks a component on a remote server to push into the component being
 * added. Setup loads the remote servers of the given server first, because the component step
 * iterates them. It then maps each remote server to its push components of the same unit type that
 * no local component already links to. Choosing a server refills RelatedComponents from that map.
 * Selections go straight into the shared AddComponentDataSource, and the page is valid once a
 * component is chosen.
 */
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SetupModule.ViewModels.Components.Configurations.Component_configuration.AddComponent_wizard.Pages;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class RemoteComponentPushToPageViewModel : WizardPageBase
    {
        private IConfigurationService _configurationService;
        private Dispatcher _dispatcher;
        private AddComponentDataSource _dataSource;
        private IEnumerable<Server> _remoteServers;

        private RemoteConfiguration _selectedServer;
        private RemoteConfiguration _selectedComponent;

        private Server _server;
        /// <summary>
        /// Maps a remote server ID to its selectable components. SetRemoteComponents fills it once,
        /// and every server change reads it.
        /// </summary>
        private Dictionary<Guid, List<RemoteConfiguration>> _serverToComponetsMap = new Dictionary<Guid, List<RemoteConfiguration>>();

        public ObservableCollection<RemoteConfiguration> RemoteServers { get; private set; } = new ObservableCollection<RemoteConfiguration>();

        public ObservableCollection<RemoteConfiguration> RelatedComponents { get; private set; } = new ObservableCollection<RemoteConfiguration>();

        public RemoteComponentPushToPageViewModel(IConfigurationService configurationService, ServerCompositeKey serverKey, string unitType, AddComponentDataSource dataSource) :
            base(TranslationManager.Instance.TranslateOrSetDefault("Setup_Wizard_PageTitle_SelectRemoteComponent", "Select Remote Component"))
        {
            _dispatcher = Dispatcher.CurrentDispatcher;

            _dataSource = dataSource;
            _configurationService = configurationService;

            // _server may be null; SetRemoteComponents then blocks no components.
            _server = configurationService.GetServer(serverKey);

            InitData(serverKey, unitType);
        }

        /// <summary>
        /// A failure is logged and leaves the lists as far as they were filled.
        /// CreateRemoteComponet is reset last, which also raises RelatedComponentMethodChanged.
        /// </summary>
        public void InitData(ServerCompositeKey serverKey, string unitType)
        {
            try
            {
                SetRemoteServers(serverKey);
                SetRemoteComponents(unitType);
                CreateRemoteComponet = false;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Selecting the first server here writes its ID and key into the data source. The
        /// component map is still empty at that point, so RelatedComponents stays empty until
        /// SetRemoteComponents refreshes it.
        /// </summary>
        private void SetRemoteServers(ServerCompositeKey serverKey)
        {
            _remoteServers = _configurationService.GetRemoteServers(serverKey);

            foreach (var server in _remoteServers)
            {
                RemoteServers.Add(new RemoteConfiguration(server.ID, server.GetVirtualName()) { ServerKey = server.GetServerCompositeKey()});
            }

            if (_remoteServers.Count() > 0)
            {
                SelectedServer = RemoteServers.First();
            }
        }

        private void SetRemoteComponents(string unitType)
        {
            //remote servers , which are being pushed on this server, can not be pushed again
            HashSet<Guid> blockedComponentIds = new HashSet<Guid>();
            Guid remoteCoponnetId = default;

            if (_server != null)
            {
                // Only the local server's direct components are checked for an existing remote
                // link.
                foreach (var component in _server.GetDirectComponents())
                {
                    if (component.TryGetRemoteComponent(out remoteCoponnetId))
                    {
                        blockedComponentIds.Add(remoteCoponnetId);
                    }
                }
            }

            List<RemoteConfiguration> serverComponents;
            string componentUnitType;
            foreach (var server in _remoteServers)
            {
                serverComponents = new List<RemoteConfiguration>();

                foreach (var component in server.GetAllComponents())
                {
                    // A component qualifies when its unit type string is readable and equals
                    // unitType, it is a push component, and no local component already references
                    // its ID.
                    if (component.TryGetUnitTypeString(out componentUnitType) && componentUnitType == unitType && component.IsPushComponent() && !blockedComponentIds.Contains(component.ID))
                    {
                        serverComponents.Add(new RemoteConfiguration(component.ID, component.GetVirtualName()) { ServerKey = server.GetServerCompositeKey() });
                    }
                }
                // Every remote server gets an entry, which is empty when nothing qualifies.
                _serverToComponetsMap[server.ID] = serverComponents;
            }

            UpdateRaletedComponents();
        }

        /// <summary>
        /// Refills the bound collection in place, so the view's binding to RelatedComponents stays
        /// attached. The current SelectedComponent is kept.
        /// </summary>
        private void UpdateRaletedComponents()
        {
            RelatedComponents.Clear();

            List<RemoteConfiguration> components;
            if (SelectedServer != null && _serverToComponetsMap.TryGetValue(SelectedServer.ID, out components))
            {
                foreach (var component in components)
                {
                    RelatedComponents.Add(component);
                }   
            }
        }

        #region UI bindings

        /// <summary>
        /// ComponentChanged carries the display name of the newly selected component.
        /// </summary>
        public event EventHandler<string> ComponentChanged;
        public event EventHandler RelatedComponentMethodChanged;

        /// <summary>
        /// The page keeps no copy of this flag. Every set, even to the same value, raises
        /// RelatedComponentMethodChanged.
        /// </summary>
        public bool CreateRemoteComponet
        {
            get => _dataSource.CreateRemoteComponent;
            set
            {
                _dataSource.CreateRemoteComponent = value;
                RelatedComponentMethodChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A null server clears only the page's selection. The last ID and key remain in the data
        /// source, and RelatedComponents is not refreshed.
        /// </summary>
        public RemoteConfiguration SelectedServer
        {
            get => _selectedServer;
            set
            {
                _selectedServer = value;

                if (value != null)
                {
                    _dataSource.RemoteServerToPushID = value.ID;
                    _dataSource.RemoteServerPushKey = value.ServerKey;
                    UpdateRaletedComponents();
                }

                RaisePropertyChanged(nameof(SelectedServer));
            }
        }

        /// <summary>
        /// A null component leaves the previous RemoteComponentToPushID in the data source and
        /// raises no ComponentChanged.
        /// </summary>
        public RemoteConfiguration SelectedComponent
        {
            get => _selectedComponent;
            set
            {
                _selectedComponent = value;

                if (value != null)
                {
                    _dataSource.RemoteComponentToPushID = value.ID;
                    ComponentChanged?.Invoke(this, value.DisplayName);
                }

                RaisePropertyChanged(nameof(SelectedComponent));
            }
        }

        #endregion

        /// <summary>
        /// Choosing a server alone is not enough; the page is valid only once a component is
        /// picked.
        /// </summary>
        public override bool IsValid()
        {
            return _selectedComponent != null;
        }
    }
}
