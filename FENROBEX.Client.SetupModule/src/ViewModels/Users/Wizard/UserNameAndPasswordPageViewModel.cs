/*
 * Wizard page for entering a new user's name, password, confirmation, e-mail and priority. Most of
 * these properties pass straight through to the shared AddUserWizardDataSource, but
 * ConfirmedPassword is held only on this page. Bound fields call GetValidationError through
 * IDataErrorInfo. IsValid repeats the same checks over the fixed list of validated properties and
 * also requires the password and confirmation to match. CleanUp clears the name and password from
 * the shared source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Mail;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common;
using FENROBEX.Data.Permissions;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.Users.Wizard
{
    public class UserNameAndPasswordPageViewModel : WizardPageBase, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// Translated once, when the class is first used, and reused as the error text for every
        /// empty required field.
        /// </summary>
        private static readonly string MANDATORY_FIELD = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeEmpty", "Value can't be empty");
        /// <summary>
        /// Names the properties that have validation rules; GetValidationError ignores any other
        /// name, and IsValid walks this list in order.
        /// </summary>
        private static readonly string[] ValidatedProperties = { "UserName", "Password", "ConfirmedPassword", "Mail" };
      
        private AddUserWizardDataSource _addUserWizardDataSource;
        #endregion

        #region Properies

        public string UserName
        {
            get { return _addUserWizardDataSource.UserName; }
            set { _addUserWizardDataSource.UserName = value; }
        }

        public string Password
        {
            get { return _addUserWizardDataSource.Password; }
            set { _addUserWizardDataSource.Password = value; }
        }

        /// <summary>
        /// Kept only on this page and never copied to the data source; it exists for the equality
        /// check in IsValid.
        /// </summary>
        public string ConfirmedPassword { get; set; }

        public string Mail 
        {
            get { return _addUserWizardDataSource.Mail; }
            set { _addUserWizardDataSource.Mail = value; }
        }

        /// <summary>
        /// Device users are the one security level for which this is false.
        /// </summary>
        public bool IsNotDeviceType
        {
            get { return ( _addUserWizardDataSource.SecurityLevelType != SecurityLevelType.Device); }
        }

        public int Priority
        {
            get { return _addUserWizardDataSource.Priority; }
            set
            {
                _addUserWizardDataSource.Priority = value;
            }
        }

        public List<int> Priorities { get { return new List<int>() {0,1,2,3,4,5,6,7,8,9,10}; } }
        #endregion

        #region Constructor

        public UserNameAndPasswordPageViewModel(AddUserWizardDataSource addUserWizardDataSource)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_Users_GeneralTitle","General"))
        {
            _addUserWizardDataSource = addUserWizardDataSource;
        }

        #endregion

        #region IDataErrorInfo Implementation

        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }

        #endregion
        #region Methods
        /// <summary>
        /// Fails on the first property with an error. The password mismatch check sits inside the
        /// loop, so it runs on the first pass once UserName is valid. For example, a valid name
        /// with password "abc1" and confirmation "abd1" returns false.
        /// </summary>
        public override bool IsValid()
        {
            foreach (String property in ValidatedProperties)
            {
                if (GetValidationError(property) != null) { return false; }
                if (Password != ConfirmedPassword) { return false; }
            }
            return true;
        }

        #region Validation

        /// <summary>
        /// An unknown property name returns null before the switch, so bindings to unlisted
        /// properties never show an error.
        /// </summary>
        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string error = null;

            switch (propertyName)
            {
                case "UserName":
                    error = ValidateUserName();
                    if (String.IsNullOrEmpty(error))
                    {
                        // Password validation depends on UserName, because the password must not
                        // contain the name, so a valid name prompts bound controls to validate
                        // Password again.
                        RaisePropertyChanged("Password");
                    }
                    break;
                case "Password":
                    error = ValidatePassword();
                    break;
                case "ConfirmedPassword":
                    error = ValidateConfirmedPassword();
                    break;
                case "Mail":
                    error = ValidateMail();
                    break;
                default:
                    break;
            }
            return error;
        }

        private string ValidateMail()
        {
            // Empty means no e-mail was given, which is allowed. Any other text must be accepted
            // by the MailAddress constructor, which throws FormatException otherwise.
            if (String.IsNullOrEmpty(Mail)) { return null; }

            try
            {
                MailAddress address = new MailAddress(Mail);
            }
            catch (FormatException)
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserDialog_UserMailPattern_InvalidFormat", "Invalid format"); ;
            }

            return null;
        }

        /// <summary>
        /// Whitespace-only input such as "   " counts as missing, as do null and "".
        /// </summary>
        private static bool IsStringMissing(string value)
        {
            return
                String.IsNullOrEmpty(value) ||
                value.Trim() == String.Empty;
        }

        private string ValidateUserName()
        {
            if (IsStringMissing(UserName))
            {
                return MANDATORY_FIELD;
            }
            // Rejects names containing any of the characters in
            // ValidateUtils.SPECIAL_CHARACTERS_WITH_SLASH.
            if (ValidateUtils.HasSpecialCharacters(UserName, ValidateUtils.SPECIAL_CHARACTERS_WITH_SLASH))
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserDialog_UserNamePattern_ContainsInvalidCharacters", "'User name' field contains invalid character");
            }
            return null;
        }

        private string ValidatePassword()
        {

            // Presence is always required. The rules below apply only when
            // Common.UsePasswordConstains is set; otherwise any non-blank password passes.
            if (IsStringMissing(Password))
            {
                return MANDATORY_FIELD;
            }
            string passwordConstainsError = String.Empty;
            if (Common.UsePasswordConstains)
            {
                bool containAsPass;
                // When ValidateUtils rejects the password, the message it returns through its out
                // parameter is shown as is.
                if (!ValidateUtils.ValidatePassword(Password, out containAsPass, out passwordConstainsError))
                {
                    return passwordConstainsError;
                }
                else
                {
                    // Case-insensitive substring test. For example, the user name "Ann" rejects
                    // the password "myANNpass1".
                    if(!String.IsNullOrEmpty(UserName) && Password.ToLower().Contains(UserName.ToLower()))
                    {
                        return TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserDialog_UserNamePattern_CouldNotContainUserName", "The password coud not contain user name");
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only checks that a confirmation was typed; IsValid performs the match against Password.
        /// </summary>
        private string ValidateConfirmedPassword()
        {
            if (IsStringMissing(ConfirmedPassword))
            {
                return MANDATORY_FIELD;
            }

            return null;
        }
        #endregion
        /// <summary>
        /// Removes the name and password from the shared source, while Mail and Priority are left
        /// in place.
        /// </summary>
        public override void CleanUp()
        {
            if (_addUserWizardDataSource != null)
            {
                _addUserWizardDataSource.UserName = null;
                _addUserWizardDataSource.Password = null;
            }
            base.CleanUp();
        }
        #endregion
    }
}
