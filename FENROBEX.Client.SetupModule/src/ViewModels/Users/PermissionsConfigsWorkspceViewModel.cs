/*
 * Builds the permissions workspace as three child sections: rules, exceptions and server actions.
 * All three are given the same service and user/group data source. The constructor stores its
 * dependencies, then InitiateSections reads the remembered tab index, fills Sections and selects
 * one section. Every later assignment to SelectedSection writes that section's position back to
 * the shared selection-index object.
 */
using System;
using System.Collections.ObjectModel;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Permissions;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class PermissionsConfigsWorkspceViewModel : UsersSectionViewModel
    {
        #region Members

        /// <summary>
        /// The section shown as the current tab, kept in step with the index in
        /// _userWorkspaceIndexes through the SelectedSection setter.
        /// </summary>
        private UsersSectionViewModel _selectedSection;
        private UserGroupDataSourceBase _userGroupDataSource;
        private readonly IUsersAndGroupsService _usersAndGroupsService;
        private readonly ISetupDialogController _setupDialogController;
        /// <summary>
        /// Shared selection object that remembers the chosen permission tab, so a newly built
        /// workspace can reopen the same tab.
        /// </summary>
        private UserGroupWorkspaceSelectionIdexes _userWorkspaceIndexes;
        #endregion

        #region Properties
        public ObservableCollection<UsersSectionViewModel> Sections { get; private set; }
        public UsersSectionViewModel SelectedSection
        {
            get { return _selectedSection; }
            set
            {
                _selectedSection = value;
                // IndexOf gives the section's position in Sections, or -1 if the value is not one
                // of them, and that number is what gets remembered.
                _userWorkspaceIndexes.SelectedPermissionTabIndex = Sections.IndexOf(_selectedSection);
                RaisePropertyChanged("SelectedSection");
            }
        }
        #endregion

        #region Constructors

        public PermissionsConfigsWorkspceViewModel(IUsersAndGroupsService usersAndGroupsService, UserGroupDataSourceBase userGroupDataSource, UserGroupWorkspaceSelectionIdexes userWorkspaceIndexes, ISetupDialogController setupDialogController)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_Users_PermissionsTitle","Permissions"))
        {
            _usersAndGroupsService = usersAndGroupsService;
            _userGroupDataSource = userGroupDataSource;
            _userWorkspaceIndexes = userWorkspaceIndexes;
            _setupDialogController = setupDialogController;
            // Runs last because the child sections receive the fields set above, and the
            // SelectedSection setter writes through _userWorkspaceIndexes.
            InitiateSections();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Does nothing: the sections are created once in the constructor and are not rebuilt here.
        /// </summary>
        public override void RefreshViewModel()
        {
            //No need to refresh
        }

        private void InitiateSections()
        {
            // Read before SelectedSection is assigned below, since that assignment overwrites the
            // stored index.
            int indexToSelect = _userWorkspaceIndexes.SelectedPermissionTabIndex;

            Sections = new ObservableCollection<UsersSectionViewModel>();
            Sections.Add(new PermissionRulesWorkspaceViewModel(_usersAndGroupsService, _userGroupDataSource));
            Sections.Add(new PermissionExceptionsWorkspaceViewModel(_usersAndGroupsService, _userGroupDataSource, _setupDialogController));
            Sections.Add(new PermissionServerActionsWorkspaceViewModel(_userGroupDataSource));

            // Only negative stored values are mapped to 0; for example -1 selects the rules
            // section, while a stored 2 selects server actions.
            int index = indexToSelect >= 0 ? indexToSelect : 0;
            SelectedSection = Sections[index];
        }
        #endregion
    }
}
