/*
 * Hosts the Client page of setup. It builds a flat list of settings categories, and each time a
 * different category is selected it disposes of the previous workspace and creates a workspace
 * view model for the new one. Before every switch, a workspace that reports changes makes the user
 * choose in a modal dialog: accepting runs the workspace's save command, and declining drops its
 * change notification and rebuilds it. The same prompt runs when the aggregator publishes a
 * save-configurations or module-change event. Navigate lets other code jump straight to the proxy,
 * map provider or localization section.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.View;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace;
using FENROBEX.Client.SetupModule.Views;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using System.Windows;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings
{
    /// <summary>
    /// NonShared creation gives every import its own instance, each with its own event
    /// subscriptions and workspace.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ClientSettingsViewModel : BaseNamedViewModel, IModuleNavigate
    {
        #region Private Fields

        private IEventAggregator _eventAggregator;
        private Dispatcher _dispatcher;
        private ILoggerFacade _logger;
        private IDataService _dataService;
        private IDialogController _dialogController;
        private ISetupDialogController _setupDialogController;
        private IMapProviderService _mapProviderService;

        private ClientSettingsTreeItemViewModule _selectedTreeItem;
        private SetupWorkspaceViewModel _currentWorkspace;

        #endregion Private Fields

        #region Constructors

        [ImportingConstructor]
        public ClientSettingsViewModel(IEventAggregator eventAggregator, 
            IDataService dataService, 
            ILoggerFacade logger,
            IDialogController dialogController,
            ISetupDialogController setupDialogController,
            IMapProviderService mapProviderService)
            : base("Client")
        {
            _eventAggregator = eventAggregator;

            string name = TranslationManager.Instance.TranslateOrSetDefault("Setup_ClientSettings_ModuleDisplayName", "Client");
            ToolbarSettings toolbarSettings = new ToolbarSettings(name, string.Empty, ToolBarLocation.Navigation, Globals.ClientSettingsViewIndex);
            // The token ties this view to the "SetupMainRegion" region and its navigation toolbar
            // entry, gated by the display-view security action.
            ViewToken = new ViewToken("SetupClientSettings", "SetupMainRegion", toolbarSettings, Data.Permissions.Enums.SecurityActions.DisplayView);

            _logger = logger;
            _dataService = dataService;
            _mapProviderService = mapProviderService;
            _dialogController = dialogController;
            _setupDialogController = setupDialogController;
            _dispatcher = Dispatcher.CurrentDispatcher;

            // Prompts only when a workspace exists and reports changes. An exception thrown while
            // prompting or saving is logged, and the shared SaveModuleDataContainer is cleared
            // afterwards either way.
            _eventAggregator.GetEvent<SaveConfigurationsEvent>().Subscribe(o =>
            {
                if (CurrentWorkspace != null && (CurrentWorkspace as Workspace.ClientSettingsWorkspaceViewModel).IsChangesExist())
                {
                    try
                    {
                        SaveWrkspace();
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                    SaveModuleDataContainer.Instance.Clear();
                }
            });
            // Switching to another module runs the same unsaved-changes check through SaveChanges.
            _eventAggregator.GetEvent<ChangeModuleEvent>().Subscribe(OnSwitchingModule);
            // The collection must exist before InitData, which fills it and selects its first
            // item.
            Settings = new ObservableCollection<ClientSettingsTreeItemViewModule>();
            InitData();
        }
        #endregion Constructors

        #region Public Properties
        public ViewToken ViewToken { get; set; }
        #endregion Public Properties

        #region Command Handlers

        /// <summary>
        /// The event arguments are ignored. Every module change only triggers the save check.
        /// </summary>
        private void OnSwitchingModule(ChangeModulesEventsArgs args)
        {
            SaveChanges();
        }

        #endregion Command Handlers

        #region Public Properties

        public ObservableCollection<ClientSettingsTreeItemViewModule> Settings { get; private set; }

        /// <summary>
        /// The setter acts only when the reference differs, so reselecting the current item keeps
        /// the existing workspace. It raises no change notification for SelectedItem itself.
        /// </summary>
        public ClientSettingsTreeItemViewModule SelectedItem
        {
            get
            {
                return _selectedTreeItem;
            }
            set
            {
                if (_selectedTreeItem != value)
                {
                    _selectedTreeItem = value;
                    // Setting the field first matters: from here on, SelectedItem already names
                    // the new item while the old workspace is still current.
                    SetCurrenrWorkspace();
                }
            }
        }

        public SetupWorkspaceViewModel CurrentWorkspace
        {
            get
            {
                return _currentWorkspace;
            }
            set
            {
                _currentWorkspace = value;
                RaisePropertyChanged("CurrentWorkspace");
            }
        }

        /// <summary>
        /// Computed from CurrentWorkspace, so it is null until a workspace exists.
        /// SetCurrenrWorkspace raises its change notification by hand.
        /// </summary>
        public ICommand SaveWorkSpaceCommand
        {
            get
            {
                if (CurrentWorkspace == null)
                    return null;

                return CurrentWorkspace.SaveWorkspaceCommand;
            }
        }

        public bool IsSaveWorkSpaceCommandAvailable
        {
            get
            {
                return CurrentWorkspace != null;
            }
        }

        #endregion Public Properties

        #region Private Methods
        /// <summary>
        /// Builds the top-level items in display order. A Professional application gets seven items
        /// (localization, proxy, investigation, PQ, system module, overview module, security); any
        /// other type gets three (localization, proxy, security). No MapProviders item is added
        /// here.
        /// </summary>
        private void InitData()
        {
            //Localization Settings
            ClientSettingsTreeItemViewModule itemLoc = new ClientSettingsTreeItemViewModule(ClientSettingsTreeItemType.LocalizationSettings);
            Settings.Add(itemLoc);

            //Proxy Settings
            ClientSettingsTreeItemViewModule itemProxy = new ClientSettingsTreeItemViewModule(ClientSettingsTreeItemType.ProxySettings);
            Settings.Add(itemProxy);

            
            if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Professional)
            {
                //Investigations Settings
                ClientSettingsTreeItemViewModule itemInvestigation = new ClientSettingsTreeItemViewModule(ClientSettingsTreeItemType.InvestigationSettings);
                Settings.Add(itemInvestigation);

                //PQ Settings
                ClientSettingsTreeItemViewModule itemPQSettings = new ClientSettingsTreeItemViewModule(ClientSettingsTreeItemType.PQSettings);
                Settings.Add(itemPQSettings);

                //System Module Settings
                ClientSettingsTreeItemViewModule itemSystemModuleSettings = new ClientSettingsTreeItemViewModule(ClientSettingsTreeItemType.SystemModuleSettings);
                Settings.Add(itemSystemModuleSettings);

                //Overview Module Settings
                ClientSettingsTreeItemViewModule overviewSettings = new ClientSettingsTreeItemViewModule(ClientSettingsTreeItemType.OverviewModuleSettings);
                Settings.Add(overviewSettings);
            }
            //Security Settings
            ClientSettingsTreeItemViewModule itemSecurity = new ClientSettingsTreeItemViewModule(ClientSettingsTreeItemType.SecuritySettings); 
            Settings.Add(itemSecurity);
            
            // This selection creates the first workspace. CurrentWorkspace is still null at this
            // point, so the save check does nothing.
            SelectedItem = itemLoc;
        }

        private void SaveChanges()
        {
            // The 'as' cast means a workspace of any other type, or no workspace, skips the prompt
            // entirely.
            ClientSettingsWorkspaceViewModel wrkspc = CurrentWorkspace as ClientSettingsWorkspaceViewModel;
            if (wrkspc != null && wrkspc.IsChangesExist())
            {
                SaveWrkspace();
            }
        }

        /// <summary>
        /// Shows a modal accept/cancel question, then saves or discards the current workspace's
        /// changes.
        /// </summary>
        private void SaveWrkspace()
        {
            MessageWindow window = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Setup_ClientSettingsCaption", "Client Settings"),
                TranslationManager.Instance.TranslateOrSetDefault("Setup_SaveClientSettingsWorkspace_ProposeMessage", "The Client settings were changed. Do you want to save changes?"),
                MessageWindowButtonType.Accept_Cancel);
            window.ShowDialog();

            // Saving needs both an OK result and no cancellation. Any other outcome counts as
            // discarding.
            if (window.Result == PQZStatus.OK && !window.IsCancelled)
            {
                if (CurrentWorkspace != null)
                {
                    // The command runs only if it exists and allows execution with a null
                    // parameter. Otherwise nothing is saved.
                    if (CurrentWorkspace.SaveWorkspaceCommand != null && CurrentWorkspace.SaveWorkspaceCommand.CanExecute(null))
                    {
                        CurrentWorkspace.SaveWorkspaceCommand.Execute(null);
                    }
                }
            }
            else
            {
                if (CurrentWorkspace != null)
                {
                    // Drops the pending-change registration for this workspace's token, then
                    // rebuilds the workspace for the current SelectedItem. Passing true stops the
                    // rebuild from calling SaveChanges and asking about the same changes again.
                    // When this is reached from a selection change, SelectedItem already points at
                    // the new item, so the rebuilt workspace belongs to that item.
                    SaveModuleDataContainer.Instance.RemoveNotification(CurrentWorkspace.ChangeToken);
                    SetCurrenrWorkspace(true);
                }
            }
        }

        /// <summary>
        /// Order matters here. The save check runs while the old workspace is still current, then
        /// the old workspace is cleaned up, then the new one is created from the selected item's
        /// type.
        /// </summary>
        private void SetCurrenrWorkspace(bool dontSaveChanges = false)
        {
            if (!dontSaveChanges)
                SaveChanges();

            if (CurrentWorkspace != null)
                CurrentWorkspace.CleanUp();

            // Each category maps to one freshly created workspace. A type with no case, for
            // example a value added to the enum later, leaves CurrentWorkspace null.
            switch (SelectedItem.TreeItemType)
            {
                case ClientSettingsTreeItemType.LocalizationSettings:
                    CurrentWorkspace = new LocalizationSettingsWorkspaceViewModel(_logger);
                    break; 
                case ClientSettingsTreeItemType.MapProviders:
                    CurrentWorkspace = new MapProvidersSettingsWorkspaceViewModel(_mapProviderService, _dataService);
                    break;
                case ClientSettingsTreeItemType.ProxySettings:
                    CurrentWorkspace = new ProxySettingsWorkspaceViewModel(_logger, _eventAggregator);
                    break;
                case ClientSettingsTreeItemType.InvestigationSettings:
                    CurrentWorkspace = new InvestigationSettingsWorkspaceViewModel(_logger, _dialogController);
                    break;
                case ClientSettingsTreeItemType.PQSettings:
                    CurrentWorkspace = new PQSettings();
                    break;
                case ClientSettingsTreeItemType.SystemModuleSettings:
                    CurrentWorkspace = new SystemModuleSettingsViewModel(_eventAggregator, _dataService);
                    break;
                case ClientSettingsTreeItemType.OverviewModuleSettings:
                    CurrentWorkspace = new OverviewSettingsViewModel(_eventAggregator, _setupDialogController);
                    break;
                case ClientSettingsTreeItemType.SecuritySettings:
                    CurrentWorkspace = new SecurityViewModel();
                    break;
                default:
                    CurrentWorkspace = null;
                    break;
            }
            // Both properties are derived from CurrentWorkspace, so bindings are refreshed
            // explicitly after each replacement.
            RaisePropertyChanged(new string[] { "IsSaveWorkSpaceCommandAvailable", "SaveWorkSpaceCommand" });
        }
        #endregion Private Methods

        #region IModuleNavigate Members

        /// <summary>
        /// Jumps to a section only for a SwithToClientSettingsArgs argument. Any other argument,
        /// including null, is ignored.
        /// </summary>
        public void Navigate(object navigateConfiguration)
        {
            SwithToClientSettingsArgs config = navigateConfiguration as SwithToClientSettingsArgs;
            if (config != null)
            {
                // Scans the top-level items and selects the first one whose type matches the
                // requested section, then returns. Sections other than proxy, map providers and
                // localization match nothing. A matching section with no item in Settings also
                // leaves the selection unchanged.
                for (int i = 0; i < Settings.Count; i++)
                {
                    switch (config.Section)
                    {
                        case SetupClientSettingsSections.ProxySettings:
                            if (Settings[i].TreeItemType == ClientSettingsTreeItemType.ProxySettings)
                            {
                                SelectedItem = Settings[i];
                                return;
                            }
                            break;
                        case SetupClientSettingsSections.MapProviders:
                            if (Settings[i].TreeItemType == ClientSettingsTreeItemType.MapProviders)
                            {
                                SelectedItem = Settings[i];
                                return;
                            }
                            break;
                        case SetupClientSettingsSections.Localization:
                            if (Settings[i].TreeItemType == ClientSettingsTreeItemType.LocalizationSettings)
                            {
                                SelectedItem = Settings[i];
                                return;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        #endregion IModuleNavigate Members
    }
}
