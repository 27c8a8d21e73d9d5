/*
 * Wizard page where a new group's name and priority are entered. Both properties read and write
 * straight through to the shared group data source, so the page keeps no copy. Bindings validate
 * through IDataErrorInfo and the wizard through IsValid; both go through GetValidationError. Only
 * GroupName is checked: it must not be blank or contain characters from the slash-inclusive
 * special set. CleanUp clears the name in the data source.
 */
using System;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common;
using System.Collections.Generic;
using System.ComponentModel;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.Users.Wizard
{
    public class ConfigPqscadaGroupPageViewModel : WizardPageBase, IDataErrorInfo
    {
        /// <summary>
        /// Translated once when the type is initialised, so a later language change does not update
        /// this message.
        /// </summary>
        static readonly string MANDATORY_FIELD = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeEmpty", "Value can't be empty");
        /// <summary>
        /// A property listed here also needs a branch in GetValidationError; without one it reports
        /// no error.
        /// </summary>
        static readonly string[] ValidatedProperties = new string[] { "GroupName"};
        AddGroupWizardDataSource _addGroupWizardDataSource;

        public string GroupName
        {
            get
            {
                return this._addGroupWizardDataSource.GroupName;
            }
            set
            {
                this._addGroupWizardDataSource.GroupName = value;
            }
        }

        public int Priority
        {
            get
            {
                return this._addGroupWizardDataSource.Priority;
            }
            set
            {
                this._addGroupWizardDataSource.Priority = value;
            }
        }

        public List<int> Priorities
        {
            get
            {
                // Builds a new list on every read, holding the eleven values 0 through 10.
                return new List<int> { 0,1,2,3,4,5,6,7,8,9,10 };
            }
        }

        public ConfigPqscadaGroupPageViewModel(AddGroupWizardDataSource addGroupWizardDataSource)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_Users_GeneralTitle", "General"))
        {
            this._addGroupWizardDataSource = addGroupWizardDataSource;
        }

        #region IDataErrorInfo

        string IDataErrorInfo.Error
        {
            // Null means there is no object-level error; only per-property errors are reported.
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }

        public override bool IsValid()
        {
            foreach (string prop in ValidatedProperties)
                if (GetValidationError(prop) != null)
                    return false;
            return true;
        }

        string GetValidationError(string propertyName)
        {
            // Properties not in ValidatedProperties always return null.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;
            string error = null;
            if (propertyName == "GroupName")
                error = this.ValidateGroupName();
            return error;
        }
        #endregion IDataErrorInfo

        static bool IsStringMissing(string value)
        {
            // Whitespace-only input counts as missing: "   " trims to an empty string.
            return String.IsNullOrEmpty(value) || value.Trim() == String.Empty;
        }

        string ValidateGroupName()
        {
            if (IsStringMissing(GroupName))
            {
                return MANDATORY_FIELD;
            }
            // The special-character check runs only once the name is known to be non-blank.
            if (FENROBEX.Data.Common.ValidateUtils.HasSpecialCharacters(this.GroupName, FENROBEX.Data.Common.ValidateUtils.SPECIAL_CHARACTERS_WITH_SLASH))
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Setup_AddGroupDialog_GroupNamePattern_ContainsInvalidCharacters", "'Group name' field contains invalid character");
            }

            return null;
        }

        public override void CleanUp()
        {
            if(_addGroupWizardDataSource != null)
            {
                // Only the name is reset; the priority chosen on this page stays in the data
                // source.
                _addGroupWizardDataSource.GroupName = null;
            }
            base.CleanUp();
        }
    }
}
