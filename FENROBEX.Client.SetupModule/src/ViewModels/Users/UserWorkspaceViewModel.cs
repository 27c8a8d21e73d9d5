/*
 * Shows and edits the settings of one user on one server as a workspace of sections. The
 * constructor subscribes to server data updates and starts an asynchronous load. The load callback
 * is marshalled through the Dispatcher into LoadConfigurations, which fills a UserDataSource and
 * rebuilds the sections. The sections share that data source and a selection-index object, so the
 * chosen tab survives a rebuild. Saving sends the changed configurations through the dialog
 * controller and then reloads everything, while a user-name update pushed by the event aggregator
 * only renames the workspace and refreshes the existing sections.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Permissions;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class UserWorkspaceViewModel : SetupWorkspaceViewModel
    {
        private const string ERROR_MESSAGE_PREFIX = "Setup.UserWorkspaceViewModel";

        /// <summary>
        /// Backing field for SelectedSection; it keeps its last non-null value because the setter
        /// ignores null.
        /// </summary>
        private UsersSectionViewModel _selectedSection;
        public ObservableCollection<UsersSectionViewModel> Sections { get; private set; }
        /// <summary>
        /// A null assignment, such as a list control clearing its selection while Sections is
        /// cleared, is dropped, so neither the field nor the stored index is overwritten with a
        /// missing selection.
        /// </summary>
        public UsersSectionViewModel SelectedSection 
        {
            get { return _selectedSection; }
            set 
            {
                if (value != null)
                {
                    _selectedSection = value;
                    // Stores the position rather than the object, because InitiateSections creates
                    // new section objects and uses this index to select the matching one again.
                    _userWorkspaceIndexes.SelectedSectionIndex = Sections.IndexOf(_selectedSection);
                    RaisePropertyChanged("SelectedSection");
                }
            }
        }

        private ServerCompositeKey _serverKey;
        private readonly ILoggerFacade _logger;
        private IEventAggregator _eventAggregator;
        private IUsersAndGroupsService _usersAndGroupsService;

        private Guid _userID;
        private UserDataSource _userDataSource;
        private readonly ISetupDialogController _setupDialogController;
        /// <summary>
        /// Supplied by the caller or created fresh, and also handed to the permissions section, so
        /// selection positions outlive this view model and its sections.
        /// </summary>
        private UserGroupWorkspaceSelectionIdexes _userWorkspaceIndexes;

        public UserWorkspaceViewModel(ServerCompositeKey serverKey, Guid userID, string displayName, 
            IUsersAndGroupsService usersAndGroupsService, IEventAggregator eventAggregator, ILoggerFacade logger, ISetupDialogController setupDialogController, UserGroupWorkspaceSelectionIdexes workspaceSelection = null) : base(displayName)
        {
            _serverKey = serverKey;
            _userID = userID;
            _eventAggregator = eventAggregator;
            _logger = logger;
            _setupDialogController = setupDialogController;


            _usersAndGroupsService = usersAndGroupsService;
            Sections = new ObservableCollection<UsersSectionViewModel>();
            // Every ServerDataUpdatedEvent reaches HandleUserRefresh, which does its own filtering
            // by server and user; CleanUp removes this subscription.
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(HandleUserRefresh);


            if (workspaceSelection!=null)
            {
                _userWorkspaceIndexes = workspaceSelection;
            }
            else
            {
                _userWorkspaceIndexes = new UserGroupWorkspaceSelectionIdexes();
            }

            StartInitViewModel();
        }

        /// <summary>
        /// Sends pending edits only when the data source reports changes, passing true as the last
        /// argument, unlike SaveWorkspace which passes false; the workspace is not reloaded
        /// afterwards.
        /// </summary>
        public void SaveWorkspaceUserLeavePageWithoutSaveChanges()
        {
            if (_userDataSource.IsDataSourceChanged)
            {
                ConfigurationParameterAndValueContainer res = _userDataSource.GetConfigurationsToUpdate();
                _setupDialogController.UpdateUserCommand(_userDataSource.ServerKey, _userDataSource.UserID, res, true);
            }
        }

        protected override bool IsWorkspaceCanBeSaved()
        {
            return _userDataSource.IsDataSourceChanged;
        }

        public override void CleanUp()
        {
            // Removes the handler before base cleanup so the event aggregator stops calling this
            // instance once the workspace is closed.
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Unsubscribe(HandleUserRefresh);
            base.CleanUp();
        }
      
        /// <summary>
        /// Reacts only to user updates for this workspace's server and user id, and only to the
        /// standard user-name parameter carrying a string value. Any exception is logged and does
        /// not reach the publisher.
        /// </summary>
        private void HandleUserRefresh(BaseDataUpdatedEventArgs args)
        {
            try
            {
                if (args.ServerKey.Equals(_serverKey))
                {
                    UsersDataUpdatedEventArgs evArgs = args as UsersDataUpdatedEventArgs;
                    if (evArgs != null)
                    {
                        for (int i = 0; i < evArgs.UpdatedUsers.Count; i++)
                        {
                            // Each UpdatedUsers entry pairs a user id with that user's changed
                            // parameters and their update statuses.
                            if (_userID.Equals(evArgs.UpdatedUsers[i].Item1))                            
                            {
                                ConfigurationParameterBase confBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_USER_NAME);

                                foreach (Tuple<ConfigurationParameterAndValue, DataUpdatedStatus> iConfigurationAndStatus in evArgs.UpdatedUsers[i].Item2)
                                {
                                    if (iConfigurationAndStatus.Item1.ConfigurationParameter.Equals(confBase))
                                    {
                                        FENROBEXValue<string> val = iConfigurationAndStatus.Item1.ConfigurationValue as FENROBEXValue<string>;
                                        if (val != null)
                                        {
                                            _userDataSource.DataRefreshedSetUserName(val.Value);
                                            DisplayName = val.Value;
                                            // Section refresh touches bound view models, so it
                                            // runs through the Dispatcher; the data source and
                                            // DisplayName are set before the Invoke call.
                                            Dispatcher.Invoke(() =>
                                            {
                                                RefreshSections();
                                            });
                                        }
                                    }                             
                                }
                                // Stops after the first entry for this user, so a later entry for
                                // the same id in the same event is not examined.
                                break;

                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Log(ERROR_MESSAGE_PREFIX + "." + "HandleUserRefresh" + e.Message, Category.Exception, Priority.Medium);
            }
        }

        /// <summary>
        /// Replaces the data source with a new empty one on every call, including after a save, so
        /// section objects built earlier keep the old instance until the load completes and
        /// InitiateSections rebuilds them.
        /// </summary>
        private void StartInitViewModel()
        {
            try
            {
                _userDataSource = new UserDataSource(_serverKey, _userID);
                WorkspaceState = WorkspaceState.Loading;
                // The service reports back through GetUserConfigurationsCallback, which is the
                // only path to the Loaded or FailedToLoad state from here.
                _usersAndGroupsService.GetUserConfigurationsAsync(_serverKey, _userID, GetUserConfigurationsCallback);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Any state other than Loaded is treated as a failure, and errorMsg becomes the visible
        /// error text; both branches update bound properties through the Dispatcher.
        /// </summary>
        private void GetUserConfigurationsCallback(ConfigurationParameterAndValueContainer configurations, WorkspaceState workspaceState, string errorMsg)
        {
            try
            {
                if (workspaceState == WorkspaceState.Loaded)
                {
                    Dispatcher.Invoke(new Action<ConfigurationParameterAndValueContainer>(LoadConfigurations), configurations);
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        ErrorMessage = errorMsg;
                        WorkspaceState = WorkspaceState.FailedToLoad;
                    });
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Runs on the Dispatcher thread. WorkspaceState becomes Loaded only after the data is
        /// assigned and the sections are built, so an exception in either step leaves the workspace
        /// in FailedToLoad with the exception message.
        /// </summary>
        private void LoadConfigurations(ConfigurationParameterAndValueContainer configurations)
        {
            try
            {
                _userDataSource.AssignData(configurations);
                DisplayName = _userDataSource.UserName;
                InitiateSections();
                WorkspaceState = WorkspaceState.Loaded;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                WorkspaceState = WorkspaceState.FailedToLoad;
                UILoggerUtils.LogException(ex, false);
            }
        }

        private void InitiateSections()
        {
            // The saved index is read before the sections are rebuilt and then reapplied to the
            // new list.
            int curIdx = _userWorkspaceIndexes.SelectedSectionIndex;
            Sections.Clear();

            var genConfigSect = new UserGeneralConfigsWorkspaceViewModel(_usersAndGroupsService, _userDataSource);            
            Sections.Add(genConfigSect);

            // Admin and device users get only the general section, and other users also get a
            // permissions section. For example, a stored index of 1 for an admin user exceeds the
            // last position, 0, so the last section is selected instead.
            if (!(_userDataSource.IsAdmin || _userDataSource.IsDevice))
            {
                Sections.Add(new PermissionsConfigsWorkspceViewModel(_usersAndGroupsService, _userDataSource, _userWorkspaceIndexes, _setupDialogController));
            }
            RaisePropertyChanged("Sections");

            if (curIdx < Sections.Count)
            {
                SelectedSection = Sections[curIdx];
            }
            else
            {
                if (Sections.Count>0)
                {
                    SelectedSection = Sections[Sections.Count - 1];
                }
            }
        }

        private void RefreshSections()
        {
            try
            {
                foreach(UsersSectionViewModel section in Sections)
                {
                    section.RefreshViewModel();
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Sends the update with false as the last argument and immediately starts a reload. It
        /// returns OK with an empty message no matter what the controller call does, unless that
        /// call throws.
        /// </summary>
        protected override Tuple<PQZStatus, string> SaveWorkspace(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            ConfigurationParameterAndValueContainer res = _userDataSource.GetConfigurationsToUpdate();
            _setupDialogController.UpdateUserCommand(_userDataSource.ServerKey, _userDataSource.UserID, res, false);
            StartInitViewModel();
               
            return new Tuple<PQZStatus, string>(PQZStatus.OK, "");
        }

        protected override object[] CreateDataForSavingWorkspace(bool reload)
        {
            return null;
        }

        protected override string SaveWorkspaceMessage
        {
            get { return string.Empty; }
        }
    }
}
