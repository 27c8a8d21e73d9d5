/*
 * Wizard page for choosing an Active Directory user to add, with an optional e-mail address and a
 * priority. The constructor copies the provider label, provider name and candidate user names from
 * the shared AddUserWizardDataSource. The selected user, Mail and Priority are written straight to
 * that source. IDataErrorInfo lets bound fields show the e-mail check, and IsValid uses the same
 * check to decide whether the page can be completed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Mail;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Permissions;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.Users.Wizard
{
    public class SelectActiveDirectoryUserPageViewModel : WizardPageBase, IDataErrorInfo
    {
        private const string MANDATORY_FIELD = "*";

        private string _selectedUser;
        private AddUserWizardDataSource _addUserWizardDataSource;
        
        public string ActiveDirectoryProviderType { get; set; }
        public string ActiveDirectoryProviderName { get; set; }
        
        public string SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                _selectedUser = value;
                _addUserWizardDataSource.UserName = ActiveDirectoryProviderName + "\\" + value;
            }
        }
        
        public ObservableCollection<string> Users { get; set; }

        public string Mail
        {
            get { return _addUserWizardDataSource.Mail; }
            set { _addUserWizardDataSource.Mail = value; }
        }

        public int Priority
        {
            get { return _addUserWizardDataSource.Priority; }
            set { _addUserWizardDataSource.Priority = value; }
        }
        /// <summary>
        /// A new list of 0 through 10 is returned on each read.
        /// </summary>
        public List<int> Priorities { get { return new List<int>() {0,1,2,3,4,5,6,7,8,9,10}; } }

        #region Constructor

        public SelectActiveDirectoryUserPageViewModel(AddUserWizardDataSource addUserWizardDataSource)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserWizard_SelectActiveDirectoryUserPageCaption", "Select User"))
        {
            _addUserWizardDataSource = addUserWizardDataSource;
            InitData();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Requires a selected user and either an empty e-mail or one that MailAddress accepts.
        /// </summary>
        public override bool IsValid()
        {
            if (String.IsNullOrEmpty(SelectedUser) || ValidateMail() != null) { return false; }
            return true;
        }

        public override void CleanUp()
        {
            Users.Clear();
            RaisePropertyChanged("Users");
            // Only UserName is reset in the shared source; Mail and Priority keep the values
            // entered on this page.
            if (_addUserWizardDataSource != null) { _addUserWizardDataSource.UserName = null; }
            base.CleanUp();
        }

        /// <summary>
        /// Runs once from the constructor. A provider type outside the two handled cases leaves
        /// ActiveDirectoryProviderType null. A null user list gives an empty Users collection.
        /// </summary>
        private void InitData()
        {
            switch (_addUserWizardDataSource.AuthenticationProvider)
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
            ActiveDirectoryProviderName = _addUserWizardDataSource.ActiveDirectoryAuthenticationProviderName;
            Users = new ObservableCollection<string>();
            if (_addUserWizardDataSource.ActiveDirectoryAuthenticationProviderUsers != null)
            {
                foreach (var iUser in _addUserWizardDataSource.ActiveDirectoryAuthenticationProviderUsers)
                {
                    Users.Add(iUser);
                }
            }        
        }       

        public AuthenticationProviderType ProviderType
        {
            get { return _addUserWizardDataSource.AuthenticationProvider; }
        }

        #region IDataErrorInfo Implementation

        /// <summary>
        /// A null object-level error means the page reports errors only per property.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }

        #region Validation

        /// <summary>
        /// Only Mail is validated; every other property name gets null, which means no error.
        /// </summary>
        private string GetValidationError(string propertyName)
        {
            switch (propertyName)
            {
                case "Mail":
                    return ValidateMail();
                default:
                    return null;
            }
        }

        /// <summary>
        /// An empty or null address counts as valid because the field is optional. Otherwise the
        /// MailAddress constructor acts as the format check, and a FormatException becomes the
        /// translated error text.
        /// </summary>
        private string ValidateMail()
        {
            if (String.IsNullOrEmpty(Mail)) { return null; }

            try
            {
                MailAddress address = new MailAddress(Mail);
            }
            catch (FormatException)
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserDialog_UserMailPattern_InvalidFormat", "Invalid format");
            }

            return null;
        }

        #endregion
        #endregion
        #endregion
    }
}
