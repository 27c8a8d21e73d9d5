/*
 * Backs the General tab for one user. It copies name and mail from a UserDataSource, checks each
 * edit, and passes only passing values on, marking failures through the source's validity flags.
 * IDataErrorInfo exposes the same checks to bindings, and IsValid runs all of them plus the
 * new-password match. The old password is required only when the edited user is the signed-in one,
 * as IsCurrentUser reports. Group membership is shown as two selectable lists; items entering or
 * leaving the destination list are turned into group IDs through the service and added to or
 * removed from the data source.
 */
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Net.Mail;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.Translator;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using System.ComponentModel;
using FENROBEX.Data.Permissions;
using System.Linq;
using FENROBEX.CommonUI.CustomControls;
using System.Collections.ObjectModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Security;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class UserGeneralConfigsWorkspaceViewModel : UsersSectionViewModel, IDataErrorInfo
    {
        #region Members

        /// <summary>
        /// Returned as the error text when a required password field is blank.
        /// </summary>
        private const string MANDATORY_FIELD = "*";   
        private UserDataSource _userDataSource;
        private readonly IUsersAndGroupsService _usersAndGroupsService;
        private string _userName;
        private string _newPassword;
        private string _confirmedNewPassword;
        private bool _isDomainUser;
        private bool _isResetPasswordGridVisible;
        private string _mail;
        private string _passwordMatchMessage;
        /// <summary>
        /// Characters rejected in user names by ValidateUtils.HasSpecialCharacters; the
        /// interpolation only wraps a literal, so the value is that literal.
        /// </summary>
        public static string SPECIAL_CHARACTERS = $"{"%!@#$%^&*()?/><,:;'|}]{[~`+="}";
        private string _oldPswrd = string.Empty;
        /// <summary>
        /// Translated once, when the instance is created.
        /// </summary>
        private string PASSWORD_DOES_NOT_MATCH = TranslationManager.Instance.TranslateOrSetDefault("Setup_UserGeneralConfig_ConfirmActiveDirectoryPasswordDoesNotMatchCaption", "Password doesn't match");
        #endregion

        #region Propetries

        public DelegateCommand ShowHideResetPasswordGrid { get; private set; }
        public string UserName
        {
            get { return _userName; }
            set
            {
                // Only a changed value is checked; a failing name stays in _userName for display
                // but is not copied to the data source, which is marked invalid instead.
                if (value != _userName)
                {
                    _userName = value;
                    if (ValidateUserName() == null)
                        _userDataSource.UserName = value;
                    else
                        _userDataSource.IsUserNameValid = false;
                }
            }
        }
        public string Mail
        {
            get { return _mail; }
            set
            {
                _mail = value;
                // Runs on every assignment; empty text passes the check and is copied as well.
                if (ValidateMail() == null)
                    _userDataSource.Mail = value;
                else
                    _userDataSource.IsMailValid = false;
            }
        }
        public string PasswordDoesNotMatchMessage
        {
            get { return _passwordMatchMessage; }
            private set
            {
                _passwordMatchMessage = value;
                RaisePropertyChanged("PasswordDoesNotMatchMessage");
            }
        }

        public string NewPassword
        {
            get { return _newPassword; }
            set
            {
                // Both password setters call SetPassword, so the match is rechecked whichever
                // field changes last.
                if (value != _newPassword)
                {
                    _newPassword = value;
                    SetPassword();
                }
            }
        }
        public string OldPassword
        {
            get { return _oldPswrd; }
            set
            {
                _oldPswrd = value;
                // Runs on every assignment, even an unchanged one, so the data source flags always
                // follow the current text.
                SetOldPassword();
            }
        }
        public string ConfirmedNewPassword
        {
            get { return _confirmedNewPassword; }
            set
            {
                if (value != _confirmedNewPassword)
                {
                    _confirmedNewPassword = value;
                    SetPassword();
                }
            }
        }

        public string AuthenticationProvider
        {
            get
            {
                return EnumHelper.Description(_userDataSource.AuthenticationProvider);
            }
        }
        public bool IsPqscadaUser
        {
            get
            {
                return !_isDomainUser;
            }
        }

        public bool IsNotAdmin
        {
            get
            {
                return !_userDataSource.IsAdmin;
            }
        }

        public bool IsMasterAdminUser
        {
            get
            {
                return _userDataSource.IsMasterAdmin;
            }
        }

        public bool IsNotDeviceType
        {
            get
            {
                return !_userDataSource.IsDevice;
            }
        }

        public bool IsShowPrioritySection
        {
            // The priority picker is hidden for devices and for the master admin.
            get
            {return !_userDataSource.IsDevice && !IsMasterAdminUser;}
        }

        public bool IsSessionUser
        {
            get
            {
                // Asks the service about the name held by the data source, not the possibly
                // unsaved name typed here.
                return _usersAndGroupsService.IsSessionUser(_userDataSource.ServerKey, _userDataSource.UserName);
            }
        }

        public bool IsResetPasswordGridVisible
        {
            get { return _isResetPasswordGridVisible; }
            set
            {
                _isResetPasswordGridVisible = value;
                RaisePropertyChanged("IsResetPasswordGridVisible");
            }
        }

        public int Priority
        {
            get { return _userDataSource.Priority; }
            set
            { _userDataSource.Priority = value; }
        }

        public List<int> Priorities
        {
            // A new list of 0 through 10 is built on each read.
            get { return new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }; }
        }

        public ObservableCollection<ISelectableItem> SourceItemsCollection { get; set; }

        public ObservableCollection<ISelectableItem> DestinationItemsCollection { get; set; }

        public bool IsShowGroupSelection
        {
            get { return !_userDataSource.IsMasterAdmin && !_userDataSource.IsDevice; }
        }
        public AuthenticationProviderType AuthenticationProviderType
        {
             get { return _userDataSource.AuthenticationProvider; }
        }
        /// <summary>
        /// Names checked by GetValidationError; any other property name yields no error.
        /// </summary>
        private static readonly string[] ValidatedProperties = { "UserName", "NewPassword", "ConfirmedNewPassword","Mail","OldPassword"};

        #endregion

        #region Constructors

        public UserGeneralConfigsWorkspaceViewModel(IUsersAndGroupsService usersAndGroupsService, UserDataSource userDataSource)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_Users_GeneralTitle","General"))
        {
            _usersAndGroupsService = usersAndGroupsService;
            _userDataSource = userDataSource;
            ShowHideResetPasswordGrid = new DelegateCommand(ShowHideResetPasswordGridCommandHandler);
            // Must follow the field assignments, since InitData reads _userDataSource and calls
            // _usersAndGroupsService.
            InitData();
        }

        #endregion

        #region Method

        public override void RefreshViewModel()
        {
            // Assigning through the setter revalidates only if the source name differs from the
            // shown one; the notification is raised either way.
            UserName = _userDataSource.UserName;
            RaisePropertyChanged("UserName");
        }

        private void InitData()
        {
            _userName = _userDataSource.UserName;
            // Fixed from the name at load time; it decides whether '\\' is allowed in later name
            // edits.
            _isDomainUser = Utils.IsDomainUserGroup(_userName);
            _mail = _userDataSource.Mail;
            // For master admins and devices no group lists are built, so both collections stay
            // null and no change handler is attached.
            if (!IsShowGroupSelection)
                return;

            List<string> externalPQSCADAgroups = _userDataSource.GetUserExternalPQSCADAGroups();
            IEnumerable<string> assignedGroups = _usersAndGroupsService.GetGroupsNames(_userDataSource.ServerKey, _userDataSource.UserGroupsIDs);
            // Passing null instead of IDs is the call whose result is used as the full list of
            // available groups.
            IEnumerable<string> availablelGroups = _usersAndGroupsService.GetGroupsNames(_userDataSource.ServerKey, null);
            
            //remove domain groups
            if (availablelGroups != null)
                availablelGroups = availablelGroups.Where(g => !Utils.IsDomainUserGroup(g)).ToList();
            // Already assigned groups are removed from the choices; for example, available {A, B,
            // C} with assigned {B} leaves {A, C}.
            if (availablelGroups != null && assignedGroups != null)
                availablelGroups = availablelGroups.Except(assignedGroups);

            SourceItemsCollection = new ObservableCollection<ISelectableItem>();
            if (availablelGroups != null)
                foreach (string group in availablelGroups)
                    SourceItemsCollection.Add(new SelectableItem(group, true, false));

            DestinationItemsCollection = new ObservableCollection<ISelectableItem>();

            // External groups are listed before the assigned ones in the destination list.
            if(externalPQSCADAgroups != null)
                foreach (string externalGroup in externalPQSCADAgroups)
                    DestinationItemsCollection.Add(new SelectableItem(externalGroup, false, false));
            
            if (assignedGroups != null)
                foreach (string group in assignedGroups)
                    DestinationItemsCollection.Add(new SelectableItem(group, true, false));

            // Attached only after the list is filled, so the initial items do not trigger
            // AddUserGroup.
            DestinationItemsCollection.CollectionChanged += OnCollectionChanged;
        }
        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Each item's display name is looked up through GetGroupID; AddUserGroup and
            // RemoveUserGroup ignore a Guid.Empty result.
            if (e.NewItems != null)
            {
                foreach (SelectableItem item in e.NewItems)
                {
                    Guid groupID = _usersAndGroupsService.GetGroupID(_userDataSource.ServerKey, item.DisplayName);
                    _userDataSource.AddUserGroup(groupID);
                }
            }
            if (e.OldItems != null)
            {
                foreach (SelectableItem item in e.OldItems)
                {
                    Guid groupID = _usersAndGroupsService.GetGroupID(_userDataSource.ServerKey, item.DisplayName);
                    _userDataSource.RemoveUserGroup(groupID);
                }
            }
        }

        private void SetPassword()
        {
            // When both fields match, including both still null at start, the password is copied
            // and marked valid. Otherwise the source is marked invalid, and the message shows only
            // when both fields have text. Example: "abc" and "" gives invalid with no message;
            // "abc" and "abd" gives invalid with the message.
            if (_newPassword == _confirmedNewPassword)
            {
                _userDataSource.NewPassword = _newPassword;
                _userDataSource.IsNewPasswordValid = true;
                PasswordDoesNotMatchMessage = string.Empty;
            }
            else
            {
                _userDataSource.IsNewPasswordValid = false;
                if (!string.IsNullOrEmpty(_newPassword) && !string.IsNullOrEmpty(_confirmedNewPassword))
                    PasswordDoesNotMatchMessage = PASSWORD_DOES_NOT_MATCH;
                else
                    PasswordDoesNotMatchMessage = string.Empty;
            }
        }
        private void SetOldPassword()
        {
            // For the signed-in user an empty old password marks the source invalid; for anyone
            // else the old password is not required and never blocks saving.
            if (ShowSetOldPassword)
            {
                _userDataSource.SetOldPassword = true;

                if (!string.IsNullOrEmpty(OldPassword))
                {
                    _userDataSource.OldPassword = OldPassword;
                    _userDataSource.IsOldPasswordValid = true;
                }
                else
                   _userDataSource.IsOldPasswordValid = false;
            }
            else
            {
                _userDataSource.IsOldPasswordValid = true;
                _userDataSource.SetOldPassword = false;
            }
        }
        private void ShowHideResetPasswordGridCommandHandler()
        {
            // Toggles the grid; bound to ShowHideResetPasswordGrid.
            IsResetPasswordGridVisible = !IsResetPasswordGridVisible;
        }

        #region | IDataErrorInfo |

        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }

        public bool IsValid()
        {
            foreach (var validatedProperty in ValidatedProperties)
            {
                // Stops at the first property with an error. The match test does not depend on the
                // loop variable, so any mismatch fails on the first pass.
                if (GetValidationError(validatedProperty) != null || NewPassword != ConfirmedNewPassword)
                    return false;
            }

            return true;
        }

        private string GetValidationError(string propertyName)
        {
            // Unlisted names return null at once, so bindings on other properties never show an
            // error.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName)
            {
                case nameof(UserName):
                    error = ValidateUserName();
                    break;
                case nameof(NewPassword):
                    error = ValidateNewPassword();
                    break;
                case nameof(ConfirmedNewPassword):
                    error = ValidateConfirmedNewPassword();
                    break;
                case nameof(Mail):
                    error = ValidateMail();
                    break;
                case nameof(OldPassword):
                    error = ValidatedOldPassword();
                    break;
            }

            return error;
        }
        public bool ShowSetOldPassword
        {
            get
            {
                // True when the service reports the edited user as the current user of the server;
                // recomputed on each read.
                return _usersAndGroupsService.IsCurrentUser(_userDataSource.UserName, _userDataSource.ServerKey);
            }
        }
        private string ValidatedOldPassword()
        {
            // Besides returning the message, this sets IsOldPasswordValid, so a binding query also
            // changes whether the source can be saved.
            if (IsStringMissing(NewPassword))
            {
                _userDataSource.IsOldPasswordValid = true;
                return null;
            }
            if (!ShowSetOldPassword)
            {
                _userDataSource.IsOldPasswordValid = true;
                return null;
            }

            // Blank or whitespace-only input fails before the service is asked to check the
            // password.
            if (string.IsNullOrEmpty(OldPassword) || string.IsNullOrEmpty(OldPassword.Trim()))
            {
                _userDataSource.IsOldPasswordValid = false;
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Cannot be empty");
            }
            if (!_usersAndGroupsService.IsCurrentUserPassworValid(OldPassword, _userDataSource.ServerKey))
            {
                _userDataSource.IsOldPasswordValid = false;
                return TranslationManager.Instance.TranslateOrSetDefault("Common_PQZStatus_INVALID_OLD_PASSOWOR", "Invalid old password");
            }
            _userDataSource.IsOldPasswordValid = true;
            return null; 
        }
        private string ValidateMail()
        {
            // An empty address is allowed; any other text must be accepted by the MailAddress
            // constructor, whose FormatException becomes the returned message.
            if (string.IsNullOrEmpty(Mail))
                return null;

            try
            {
                var address = new MailAddress(Mail);
            }
            catch (FormatException)
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserDialog_UserMailPattern_InvalidFormat", "Invalid format");
            }

            return null;
        }

        private static bool IsStringMissing(string value)
        {
            // Treats null, empty and whitespace-only text alike, for example "   " is missing.
            return string.IsNullOrEmpty(value) || value.Trim() == string.Empty;
        }


        private string ValidateUserName()
        {
            // Checks run in order and the first failure wins: empty, then '\\' for non-domain
            // users, then the special characters.
            if (IsStringMissing(UserName))
                return TranslationManager.Instance.TranslateOrSetDefault("Setup_Users_UserNameCannotBeEmpy_Msg", "User name can't be empty!");

            if (!_isDomainUser && UserName.Contains("\\"))
                return TranslationManager.Instance.TranslateOrSetDefault("Setup_Users_UserNameCannotContainSlashCharacter_Msg", "User name can't contain '\\' character.");

            if (ValidateUtils.HasSpecialCharacters(UserName, SPECIAL_CHARACTERS))
                return TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserDialog_UserNamePattern_ContainsInvalidCharacters", "'User name' field contains invalid character");

            return null;

        }

        private string ValidateNewPassword()
        {
            if (IsStringMissing(NewPassword))
                return MANDATORY_FIELD;
            
            // With password rules switched on, ValidatePassword's own message is returned on
            // failure, and the password may not contain the user name in any letter case; for
            // example, name "Op" with password "myop123" fails.
            if(Common.UsePasswordConstains)
            {
                string message;
                bool isStrong;
                if (!ValidateUtils.ValidatePassword(NewPassword, out isStrong, out message))
                    return message;

                if (NewPassword.ToLower().Contains(UserName.ToLower()))
                    return TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserDialog_UserNamePattern_CouldNotContainUserName", "The password could not contain user name");
            }
            return null;
        }

        private string ValidateConfirmedNewPassword()
        {
            // Only presence is checked here; whether it matches the new password is handled by
            // SetPassword and IsValid.
            if (IsStringMissing(ConfirmedNewPassword))
                return MANDATORY_FIELD;
            return null;
        }

        #endregion

        #endregion
    }
}
