/*
 * Binds the directory-integration fields (domain, user name, base DNs, encryption flag and a new
 * password entered twice) to a shared ServerDataSource owned by the enclosing workspace. Domain,
 * user name and password are kept in local fields and written through to the data source only when
 * they pass validation; otherwise the matching validity flag on the data source is set to false.
 * IDataErrorInfo and IsValid share the same per-field checks. The remove command clears every
 * field and data source value and raises notifications explicitly, because several of those writes
 * bypass the property setters.
 */
using System;
using System.ComponentModel;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Translator;

using Microsoft.Practices.Prism.Commands;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
	public class ServerDomainConfigsWorkspaceViewModel : UsersSectionViewModel, IDataErrorInfo
	{
		/// <summary>
		/// Error text returned for a missing value; the view shows it as a bare asterisk.
		/// </summary>
		const string MANDATORY_FIELD = "*";

		ServerDataSource _serverDataSource;
		readonly IUsersAndGroupsService _usersAndGroupsService;

		string _userName;
		string _domain;
        string _newPassword;
		string _confirmedNewPassword;
		bool _isResetPasswordGridVisible;
		bool _isActiveDirectoryIntegrationGridVisible;
		string _passwordMatchMessage;
		/// <summary>
		/// Translated once, when the instance is created.
		/// </summary>
		string PASSWORD_DOES_NOT_MATCH = TranslationManager.Instance.TranslateOrSetDefault("Setup_UserGeneralConfig_ConfirmActiveDirectoryPasswordDoesNotMatchCaption", "Password doesn't match");

		/// <summary>
		/// Only these names get an error from GetValidationError; they must match the bound
		/// property names exactly.
		/// </summary>
		static readonly string[] ValidatedProperties = new string[] {"Domain", "UserName", "NewPassword", "ConfirmedNewPassword" };

		public bool UseLDAPEncriptionChannel 
		{
			get { return _serverDataSource.UseLDAPEncriptionChannel; }
			set { _serverDataSource.UseLDAPEncriptionChannel = value; }
		}

		/// <summary>
		/// Becomes true only in InitData and false only in the remove handler; the setter raises no
		/// notification, so the remove handler raises it for this property and its negation.
		/// </summary>
		public bool IsActiveDirectoryIntegrationSet { get; private set; }

		public bool IsActiveDirectoryIntegrationNotSet => !IsActiveDirectoryIntegrationSet;

		public DelegateCommand ShowHideResetPasswordGrid { get; private set; }
		public DelegateCommand ShowHideActiveDirectoryIntegrationCommand { get; private set; }
		public DelegateCommand RemoveActiveDirectoryIntegrationCommand { get; private set; }

		public bool IsActiveDirectoryIntegrationGridVisible 
		{
			get{return _isActiveDirectoryIntegrationGridVisible;}
			set 
			{
				_isActiveDirectoryIntegrationGridVisible = value;
				RaisePropertyChanged("IsActiveDirectoryIntegrationGridVisible");
			}
		}

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (value != _userName)
                {
                    // The field is assigned before validating because ValidateUserName reads the
                    // UserName property.
                    _userName = value;
                    // An invalid value such as "a\\b" stays only in the local field; the data
                    // source keeps its previous UserName and is marked invalid.
                    if (ValidateUserName() == null)
                    {
                        _serverDataSource.UserName = value;
                    }
                    else
                    {
                        _serverDataSource.IsUserNameValid = false;
                    }
                }
            }
        }

        public string Domain
        {
            get { return _domain; }
            set
            {
                if (value != _domain)
                {
                    // The field is assigned first because ValidateDomain reads Domain; a blank
                    // domain is not copied to the data source.
                    _domain = value;
                    if (ValidateDomain() == null)
                    {
                        _serverDataSource.Domain = value;
                    }
                    else
                    {
                        _serverDataSource.IsDomainValid = false;
                    }
                }
            }
        }

		public string UsersBaseDN
		{
			get { return _serverDataSource.UsersBaseDN; }
			set { _serverDataSource.UsersBaseDN = value; }
		}

		public string GroupsBaseDN
		{
			get { return _serverDataSource.GroupsBasedDN; }
			set { _serverDataSource.GroupsBasedDN = value; }
		}

		public string NewPassword
		{
			get { return _newPassword; }
			set
			{
				if (value != _newPassword)
				{
					_newPassword = value;
					SetPassword();
				}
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

		public bool IsResetPasswordGridVisible
		{
			get{return _isResetPasswordGridVisible;}
			set 
			{ 
				_isResetPasswordGridVisible = value;
				RaisePropertyChanged("IsResetPasswordGridVisible");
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

		/// <summary>
		/// Commands are created before InitData, which reads the initial values from the data
		/// source.
		/// </summary>
		public ServerDomainConfigsWorkspaceViewModel(IUsersAndGroupsService usersAndGroupsService, ServerDataSource userDataSource)
			: base(TranslationManager.Instance.TranslateOrSetDefault("Setup_Users_GeneralTitle", "General"))
        {
            _usersAndGroupsService = usersAndGroupsService;
			_serverDataSource = userDataSource;

			ShowHideResetPasswordGrid = new DelegateCommand(ShowHideResetPasswordGridCommandHandler);
			ShowHideActiveDirectoryIntegrationCommand = new DelegateCommand(ShowHideActiveDirectoryIntegrationCommandHandler);
			RemoveActiveDirectoryIntegrationCommand = new DelegateCommand(RemoveActiveDirectoryIntegrationCommandHandler);

			InitData();
		}

		public override void RefreshViewModel()
		{
			// The setter acts only when the value differs and raises no notification itself, so
			// one is raised here unconditionally.
			UserName = _serverDataSource.UserName;
			RaisePropertyChanged("UserName");
		}

		void InitData()
		{
			// Fields are assigned directly so the setters do not re-validate or write back to the
			// data source during load.
			_userName = _serverDataSource.UserName;
			_domain = _serverDataSource.Domain;
			// Integration counts as configured only when both user name and domain are non-empty;
			// the details grid then starts expanded.
			if(!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Domain))
			{
				IsActiveDirectoryIntegrationSet = true;
				IsActiveDirectoryIntegrationGridVisible = true;
			}
		}

		void SetPassword()
		{
			// Equal values are committed, including when both are null or both empty.
			if (_newPassword == _confirmedNewPassword)
			{
				_serverDataSource.NewPassword = _newPassword;
				_serverDataSource.IsNewPasswordValid = true;
				PasswordDoesNotMatchMessage = string.Empty;
			}
			else
			{
				_serverDataSource.IsNewPasswordValid = false;
				// The mismatch message appears only once both fields are filled: "abc" and "" is
				// invalid with no message, while "abc" and "abd" shows the message.
				if (!string.IsNullOrEmpty(_newPassword) && !string.IsNullOrEmpty(_confirmedNewPassword))
				{
					PasswordDoesNotMatchMessage = PASSWORD_DOES_NOT_MATCH;
				}
				else
				{
					PasswordDoesNotMatchMessage = string.Empty;
				}
			}
		}

		void ShowHideResetPasswordGridCommandHandler()
		{
			IsResetPasswordGridVisible = !IsResetPasswordGridVisible;
		}

		#region IDataErrorInfo partial

		string IDataErrorInfo.Error
		{
			get { return null; }
		}

		string IDataErrorInfo.this[string propertyName]
		{
			get { return GetValidationError(propertyName); }
		}

		/// <summary>
		/// Returns false if any of the four fields is missing or invalid or the two passwords
		/// differ, so both password fields must be filled for the page to be valid.
		/// </summary>
		public bool IsValid()
		{
			foreach (string property in ValidatedProperties)
            {
				if ((GetValidationError(property) != null)
					|| NewPassword != ConfirmedNewPassword)
                {
                    return false;
                }
            }
            return true;
		}

		string GetValidationError(string propertyName)
		{
			// Any other property name returns null, so bindings on unvalidated properties never
			// show an error.
			if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
			{
				return null;
			}
			
			string result = null;
			switch (propertyName)
			{
				case "Domain":
					result = ValidateDomain();
					break;
				case "UserName":
					result = ValidateUserName();
					break;
				case "NewPassword":
					result = ValidateNewPassword();
					break;
				case "ConfirmedNewPassword":
					result = ValidateConfirmedNewPassword();
					break;
			}
			return result;
		}

		static bool IsStringMissing(string value)
		{
			// Whitespace-only input such as "   " counts as missing.
			return (String.IsNullOrEmpty(value) || value.Trim() == String.Empty);
		}

		string ValidateDomain()
		{
			if (IsStringMissing(Domain))
			{
				return MANDATORY_FIELD;
			}
			return null;
		}

		string ValidateUserName()
		{
			if (IsStringMissing(UserName))
			{
				return MANDATORY_FIELD;
			}

			if (UserName.Contains("\\"))
			{
				return "User name can't contain '\\' character";
			}

			return null;
		}

		string ValidateNewPassword()
		{
			if (IsStringMissing(NewPassword))
			{
				return MANDATORY_FIELD;
			}
			return null;
		}

		string ValidateConfirmedNewPassword()
		{
			if (IsStringMissing(ConfirmedNewPassword))
			{
				return MANDATORY_FIELD;
			}
			return null;
		}

		#endregion //IDataErrorInfo partial

		public void ShowHideActiveDirectoryIntegrationCommandHandler()
		{
			IsActiveDirectoryIntegrationGridVisible = !IsActiveDirectoryIntegrationGridVisible;
		}

		public void RemoveActiveDirectoryIntegrationCommandHandler()
		{
			// Every value is written straight to the data source or a backing field, so a
			// notification follows each change.
			_serverDataSource.UsersBaseDN = string.Empty;
			RaisePropertyChanged("UsersBaseDN");
			
			_serverDataSource.GroupsBasedDN = string.Empty;
			RaisePropertyChanged("GroupsBaseDN");
			
			// Writing the field directly skips validation, so the data source's user-name validity
			// flag is left as it was.
			_userName = string.Empty;
			_serverDataSource.UserName = string.Empty;
			RaisePropertyChanged("UserName");
			
			// Going through the setter marks the data source domain invalid, because an empty
			// domain fails validation; the setter does not copy an invalid value, so the data
			// source Domain is cleared explicitly on the next line.
			Domain = string.Empty;
			_serverDataSource.Domain = string.Empty;
			RaisePropertyChanged("Domain");
			
			_serverDataSource.NewPassword = string.Empty;
			_newPassword = string.Empty;
			RaisePropertyChanged("NewPassword");
			
			_confirmedNewPassword = string.Empty;
			RaisePropertyChanged("ConfirmedNewPassword");

			// Both properties are notified because IsActiveDirectoryIntegrationNotSet is derived
			// from this one.
			IsActiveDirectoryIntegrationSet = false;
			RaisePropertyChanged("IsActiveDirectoryIntegrationSet");
			RaisePropertyChanged("IsActiveDirectoryIntegrationNotSet");
			
			IsActiveDirectoryIntegrationGridVisible = false;
			RaisePropertyChanged("IsActiveDirectoryIntegrationGridVisible");
			
			IsResetPasswordGridVisible = false;
			RaisePropertyChanged("IsResetPasswordGridVisible");

			UseLDAPEncriptionChannel = false;
			RaisePropertyChanged("UseLDAPEncriptionChannel");
		}
	}
}
