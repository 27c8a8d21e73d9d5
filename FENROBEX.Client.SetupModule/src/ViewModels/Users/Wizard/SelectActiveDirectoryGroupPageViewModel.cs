/*
 * Wizard page for choosing an Active Directory group to add. When it is built, it copies the
 * provider label, provider name and candidate group names from an AddGroupWizardDataSource shared
 * with the rest of the wizard. Picking a group writes a provider-qualified name back to that
 * source, and Priority reads and writes the source directly, so the source holds the page's
 * result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Permissions;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.Users.Wizard
{
    public class SelectActiveDirectoryGroupPageViewModel : WizardPageBase 
    {
        private string _selectedGroup;
        private AddGroupWizardDataSource _addGroupWizardDataSource;

        public string ActiveDirectoryProviderType { get; set; }
        public string ActiveDirectoryProviderName { get; set; }

        public string SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                _selectedGroup = value;
                // Qualifies the group with the provider name. For example, provider "DomainA" and
                // group "Admins" store "DomainA\Admins", and a null group still stores "DomainA\".
                _addGroupWizardDataSource.GroupName = ActiveDirectoryProviderName + "\\" + value;
            }
        }

        public ObservableCollection<string> Groups { get; set; }

        public int Priority
        {
            get { return _addGroupWizardDataSource.Priority; }
            set { _addGroupWizardDataSource.Priority = value; }
        }
        /// <summary>
        /// Builds a new list of the values 0 through 10 on every read.
        /// </summary>
        public List<int> Priorities { get { return new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }; } }
        #region Constructor

        public SelectActiveDirectoryGroupPageViewModel(AddGroupWizardDataSource addGroupWizardDataSource)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_AddGroupWizard_SelectActiveDirectoryGroupPageCaption","Select Group"))
        {
            _addGroupWizardDataSource = addGroupWizardDataSource;
            InitData();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The page is valid only after a non-empty group has been selected; priority is not
        /// checked.
        /// </summary>
        public override bool IsValid()
        {
            if (String.IsNullOrEmpty(SelectedGroup)) { return false; }
            return true;
        }

        public override void CleanUp()
        {
            Groups.Clear();
            RaisePropertyChanged("Groups");
            // Clears the group name written by SelectedGroup so the shared data source does not
            // keep this page's choice after cleanup.
            if (_addGroupWizardDataSource != null) { _addGroupWizardDataSource.GroupName = null; }
            base.CleanUp();
        }

        /// <summary>
        /// Called once from the constructor. An authentication provider other than the two Active
        /// Directory kinds leaves ActiveDirectoryProviderType null. A null group list from the data
        /// source gives an empty Groups collection rather than a null one.
        /// </summary>
        private void InitData()
        {
            switch (_addGroupWizardDataSource.AuthenticationProvider)
            {
                case AuthenticationProviderType.ActiveDirectory:
                    {
                        ActiveDirectoryProviderType = TranslationManager.Instance.TranslateOrSetDefault("Setup_ActiveDirectoryAuthenticationProviderType_Domain", "Server Domain");
                        break;
                    }
                case AuthenticationProviderType.ADLocalMachine:
                    {
                        ActiveDirectoryProviderType = TranslationManager.Instance.TranslateOrSetDefault("Setup_ActiveDirectoryAuthenticationProviderType_ServerLocalMachine", "Server Local Machine");
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            ActiveDirectoryProviderName = _addGroupWizardDataSource.ActiveDirectoryAuthenticationProviderName;
            Groups = new ObservableCollection<string>();
            if (_addGroupWizardDataSource.ActiveDirectoryAuthenticationProviderGroups != null)
            {
                foreach (var iUser in _addGroupWizardDataSource.ActiveDirectoryAuthenticationProviderGroups)
                {
                    Groups.Add(iUser);
                }
            }
        }
        #endregion
    }
}
