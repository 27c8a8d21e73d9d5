/*
 * Workspace for editing one user group on one server. It loads the group's configurations
 * asynchronously, builds section view models over a shared GroupDataSource, and writes changes
 * back through the dialog controller. The constructor subscribes to ServerDataUpdatedEvent and
 * starts the load; the service callback switches to the dispatcher, assigns the data and creates
 * the sections. When an update renames this group, the data source and display name take the new
 * name and every section is refreshed. The selected section index is kept in a
 * UserGroupWorkspaceSelectionIdexes object that the caller may supply, so a selection can carry
 * over between workspace instances and reloads.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class GroupWorkspaceViewModel : SetupWorkspaceViewModel
    {
        /// <summary>
        /// Joined with a dot, the method name and the exception message in refresh-failure log
        /// entries, e.g. Setup.GroupWorkspaceViewModel.HandleGroupRefresh followed directly by the
        /// message text.
        /// </summary>
        private const string ERROR_MESSAGE_PREFIX = "Setup.GroupWorkspaceViewModel";
        private UsersSectionViewModel _selectedSection;
        private ServerCompositeKey _serverKey;
        private ILoggerFacade _logger;
        private IEventAggregator _eventAggregator;
        private IUsersAndGroupsService _usersAndGroupsService;
        private Guid _grouprID;
        private GroupDataSource _groupDataSource;
        private readonly ISetupDialogController _setupDialogController;
        /// <summary>
        /// Also handed to the permissions section, and possibly supplied by the caller, so several
        /// objects share the same selection state.
        /// </summary>
        private UserGroupWorkspaceSelectionIdexes _groupWorkspaceIndexes;
        public ObservableCollection<UsersSectionViewModel> Sections { get; private set; }
        public UsersSectionViewModel SelectedSection
        {
            get
            {
                return _selectedSection;
            }
            set
            {                
                // Null is ignored, so a binding that clears the selection keeps the previous
                // section and the stored index.
                if (value != null)
                {
                    _selectedSection = value;
                    // Storing the index lets InitiateSections choose the same section again after
                    // a reload.
                    _groupWorkspaceIndexes.SelectedSectionIndex = Sections.IndexOf(_selectedSection);
                    RaisePropertyChanged("SelectedSection");
                }
            }
        }

        public GroupWorkspaceViewModel(ServerCompositeKey serverKey, 
                                        Guid groupID, 
                                        string displayName, 
                                        IUsersAndGroupsService usersAndGroupsService, 
                                        IEventAggregator eventAggregator, 
                                        ILoggerFacade logger,
                                        ISetupDialogController setupDialogController, UserGroupWorkspaceSelectionIdexes workspaceSelection=null)
            : base(displayName)
        {
            _serverKey = serverKey;
            _grouprID = groupID;
            _eventAggregator=eventAggregator;
            _logger= logger;
            _setupDialogController = setupDialogController;
            _usersAndGroupsService = usersAndGroupsService;
            Sections = new ObservableCollection<UsersSectionViewModel>();
            // Updates for every server arrive here; HandleGroupRefresh filters them by server key
            // and group ID.
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(HandleGroupRefresh);
            if (workspaceSelection != null)
            {
                _groupWorkspaceIndexes = workspaceSelection;
            }
            else
            {
                _groupWorkspaceIndexes = new UserGroupWorkspaceSelectionIdexes();
            }
            // Starts the asynchronous load, so the constructor normally returns with the workspace
            // in the Loading state.
            StartInitViewModel();                       
        }
        /// <summary>
        /// Sends pending edits when the user leaves the page without saving, and sends nothing if
        /// the data source reports no change. The final true argument marks this path;
        /// SaveWorkspace passes false.
        /// </summary>
        public void SaveWorkspaceUserLeavePageWithoutSaveChanges()
        {            
            if (_groupDataSource.IsDataSourceChanged)
            {
                var configurations= _groupDataSource.GetConfigurationsToUpdate();
                _setupDialogController.UpdateGroupCommand.Invoke(_groupDataSource.ServerKey, _groupDataSource.GroupID, configurations, true);
            }                       
        }
        /// <summary>
        /// The workspace counts as saveable only while the data source holds unsaved changes.
        /// </summary>
        protected override bool IsWorkspaceCanBeSaved()
        {
            return _groupDataSource.IsDataSourceChanged;
        }
        public override void CleanUp()
        {
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Unsubscribe(HandleGroupRefresh);
        }
        /// <summary>
        /// Only group updates for this server and this group are considered. Among those, only a
        /// string value for the standard group-name parameter changes anything. Any exception is
        /// logged and not rethrown.
        /// </summary>
        private void HandleGroupRefresh(BaseDataUpdatedEventArgs args)
        {
            try
            {
                if (args.ServerKey.Equals(_serverKey))
                {
                    GroupsDataUpdatedEventArgs groupArgs = args as GroupsDataUpdatedEventArgs;
                    if (groupArgs != null)
                    {
                        // Each entry pairs a group ID with its changed parameter tuples; the loop
                        // stops at the first entry for this group.
                        for (int i = 0; i < groupArgs.UpdatedGroups.Count; i++)
                        {
                            if (_grouprID.Equals(groupArgs.UpdatedGroups[i].Item1))
                            {
                                // Looked up once per matching group and compared with Equals
                                // against each changed parameter.
                                ConfigurationParameterBase groupNameConfigurationParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_GROUP_NAME);
                                foreach (var tup in groupArgs.UpdatedGroups[i].Item2)
                                {
                                    if (tup.Item1.ConfigurationParameter.Equals(groupNameConfigurationParameter))
                                    {
                                        FENROBEXValue<String> val = tup.Item1.ConfigurationValue as FENROBEXValue<String>;
                                        if (val != null)
                                        {
                                            // Both the data source and the workspace title take
                                            // the new name before the sections re-read it.
                                            _groupDataSource.DataRefreshedSetGroupName(val.Value);
                                            DisplayName = val.Value;
                                            // Dispatcher.Invoke runs RefreshSections on the
                                            // dispatcher's thread and waits for it to finish.
                                            Dispatcher.Invoke(
                                                (Action)(() =>
                                                    {
                                                        RefreshSections();
                                                    })
                                            );
                                        }
                                    }
                                }                                                                
                                // Later entries with the same group ID are not examined.
                                break;
                            }

                        }
                    }
                }
            }
            catch (Exception exc)
            {
                _logger.Log(String.Concat(ERROR_MESSAGE_PREFIX, ".", "HandleGroupRefresh", exc.Message), Category.Exception, Priority.Medium);
            }
        }

        /// <summary>
        /// Creates a fresh GroupDataSource each time, which discards any unsaved edits, then sets
        /// Loading and requests the configurations; the result comes back in
        /// GetGroupConfigurationsCallback. It runs from the constructor and again after every save.
        /// </summary>
        private void StartInitViewModel()
        {
            try
            {
                _groupDataSource = new GroupDataSource(_serverKey, _grouprID);
                WorkspaceState = WorkspaceState.Loading;
                _usersAndGroupsService.GetGroupConfigurationsAsync(this._serverKey, _grouprID, GetGroupConfigurationsCallback);
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc);
            }
        }
        /// <summary>
        /// With a Loaded state, the container goes to LoadConfigurations on the dispatcher. Any
        /// other state shows errorMsg and sets FailedToLoad, also on the dispatcher, because these
        /// are UI-bound properties.
        /// </summary>
        private void GetGroupConfigurationsCallback(ConfigurationParameterAndValueContainer configurations, WorkspaceState workspaceState, string errorMsg)
        {
            try
            {
                if (workspaceState == WorkspaceState.Loaded)
                {
                    this.Dispatcher.Invoke(new Action<ConfigurationParameterAndValueContainer>(LoadConfigurations), configurations);
                }
                else
                {
                    Dispatcher.Invoke((Action)(() =>
                    {
                        ErrorMessage = errorMsg;
                        WorkspaceState = WorkspaceState.FailedToLoad;
                    })
                    );
                }
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc);
            }
        }

        /// <summary>
        /// Order matters: data must be assigned before the group name is read and before the
        /// sections are built, since they read IsAdmin and share the data source. Loaded is set
        /// only after the sections exist. An exception instead leaves FailedToLoad with its
        /// message.
        /// </summary>
        private void LoadConfigurations(ConfigurationParameterAndValueContainer configurations)
        {
            try
            {
                _groupDataSource.AssignData(configurations);
                DisplayName = _groupDataSource.GroupName;
                InitiateSections();
                WorkspaceState = WorkspaceState.Loaded;
            }
            catch (Exception exc)
            {
                ErrorMessage = exc.Message;
                WorkspaceState = WorkspaceState.FailedToLoad;
                UILoggerUtils.LogException(exc);
            }
        }
        /// <summary>
        /// Rebuilds the section list: the general section is always added, and the permissions
        /// section only for non-admin groups.
        /// </summary>
        private void InitiateSections()
        {
            // Read before the list is rebuilt, because assigning SelectedSection below writes the
            // index back.
            int selectedIdx = _groupWorkspaceIndexes.SelectedSectionIndex;
            Sections.Clear();
            Sections.Add(new GroupGeneralConfigsWorkspaceViewModel(_usersAndGroupsService, _groupDataSource));
            if (!_groupDataSource.IsAdmin)
            {
                Sections.Add(new PermissionsConfigsWorkspceViewModel(_usersAndGroupsService, _groupDataSource, _groupWorkspaceIndexes, _setupDialogController));
            }           
            RaisePropertyChanged("Sections");
            // Clamps the index to the last section. For example, a stored index of 1 becomes 0
            // when only the general section exists; SelectedSection then stores 0.
            SelectedSection = Sections[Math.Min(selectedIdx, Sections.Count - 1)];
        }
        /// <summary>
        /// Each section re-reads the shared data source. An exception from one section is logged
        /// and ends the loop, so the sections after it are not refreshed.
        /// </summary>
        private void RefreshSections()
        {
            try
            {
                foreach (var section in Sections)
                {
                    section.RefreshViewModel();
                }
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc);
            }
        }
        /// <summary>
        /// Sends the pending changes with false and then reloads the group from the service,
        /// replacing the current data source. It returns OK with an empty message without checking
        /// any result from the command.
        /// </summary>
        protected override System.Tuple<FENROBEX.Data.Common.PQZStatus, string> SaveWorkspace(object data, CancellationToken cancelToken, Action<String, double> updateCallback)
        {
            var configurations = _groupDataSource.GetConfigurationsToUpdate();
            _setupDialogController.UpdateGroupCommand.Invoke(_groupDataSource.ServerKey, _groupDataSource.GroupID, configurations, false);
            StartInitViewModel();
            return new Tuple<FENROBEX.Data.Common.PQZStatus, string>(FENROBEX.Data.Common.PQZStatus.OK, "");
        }
        /// <summary>
        /// No separate save data is built; SaveWorkspace reads the data source directly and does
        /// not use its data argument.
        /// </summary>
        protected override object[] CreateDataForSavingWorkspace(bool reload)
        {
            return null;
        }
        protected override string SaveWorkspaceMessage
        {
            get { return String.Empty; }
        }
    }
}
