/*
 * Backs the form for defining a new custom tag: a name, a description, two flags and a list of
 * distinct values entered one at a time. The owner registers every known parameter through
 * AddExistingTag, so that IsConfigurationValidForAdding and GetErrorMessage can reject a name
 * already used by a tag. Every change to the name, the pending value or the value list raises
 * ConfigutationChanged, which lets the owner re-check validity and update its buttons.
 */
using FENROBEX.Data.Configurations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs
{
    public class CreateNewTagConfigurationViewModel : NotificationObject
    {
        #region Fields
        private string _newConValue;
        private string _confName;
        /// <summary>
        /// Filled by AddExistingTag; only entries of type TAG take part in the name text
        /// comparison.
        /// </summary>
        private HashSet<ConfigurationParameterBase> _existingTags;
        #endregion

        #region Constructor
        public bool IsNameEditable { get; set; } = true;

        public CreateNewTagConfigurationViewModel()
        {
            _existingTags = new HashSet<ConfigurationParameterBase>();
            ConfigurationValues = new ObservableCollection<string>();
            SelectedConfigurationValues = new ObservableCollection<string>();
            _confName = string.Empty;
            _newConValue = string.Empty;
            IsExtendable = true;
            IsEditable = true;
            // Adds the pending value and then clears it. Clearing through the setter disables the
            // command again, and because the setter raises no PropertyChanged, that is raised here
            // so the input box empties. The command is enabled only for a non-empty value that has
            // no comma and is not already listed, and only once a name is given.
            AddTagValueCommand = new DelegateCommand(() =>
            {
                ConfigurationValues.Add(NewTagValue);
                NewTagValue = string.Empty;
                RaisePropertyChanged("NewTagValue");
                FireConfigurationChanged();
            }, () => { return !string.IsNullOrEmpty(NewTagValue) && IsStringValid(NewTagValue) && !string.IsNullOrEmpty(ConfigurationName); });

            // Removes a value; the change event fires even when the argument is empty or not in
            // the list.
            DeleteTagValueCommand = new DelegateCommand<string>((s) => 
            {
                if (!string.IsNullOrEmpty(s))
                {
                    ConfigurationValues.Remove(s);
                }
                FireConfigurationChanged();
            });

        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns false when the name is taken. It first looks up a new CustomConfiguration using
        /// the parameters' equality, then does a case-insensitive text match against each TAG
        /// entry's ToString; for example, an existing tag shown as "Zone" blocks "ZONE". The name
        /// must not be null, so callers test for an empty name first.
        /// </summary>
        bool IsNotTheExistingConfiguration(string configurationName)
        {
            CustomConfiguration tag = new CustomConfiguration(configurationName, FENROBEXType.TAG);
            if (_existingTags.Contains(tag)) return false;
            foreach (ConfigurationParameterBase c in _existingTags)
            {
                if (c.ParameterType == FENROBEXType.TAG && c.ToString().ToLower() == configurationName.ToLower())
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Public
        public void AddExistingTag(ConfigurationParameterBase tag)
        {
            _existingTags.Add(tag);
        }

        private bool IsStringValid(string newTagValue)
        {
            // The value match is case-sensitive, unlike the name check.
            return newTagValue.Contains(',') == false && !ConfigurationValues.Contains(newTagValue);
        }

        private void FireConfigurationChanged()
        {
            if (ConfigutationChanged != null) ConfigutationChanged(this, EventArgs.Empty);
        }

        public string NewTagValue
        {
            get { return _newConValue; }
            set
            {
                _newConValue = value;
                // The add-value command depends on this value, so it is re-queried; no
                // PropertyChanged is raised for this property.
                AddTagValueCommand.RaiseCanExecuteChanged();
                FireConfigurationChanged();
            }
        }

        public DelegateCommand AddTagValueCommand { get; set; }

        public DelegateCommand<string> DeleteTagValueCommand { get; set; }

        public string ConfigurationName
        {
            get { return _confName; }
            set
            {
                _confName = value;
                // The add-value command also depends on the name, so it is re-queried here.
                AddTagValueCommand.RaiseCanExecuteChanged();
                FireConfigurationChanged();
            }
        }

        public ObservableCollection<string> ConfigurationValues { get; set; }

        public ObservableCollection<string> SelectedConfigurationValues { get; set; }

        public bool IsExtendable { get; set; }

        public string Description { get; set; }


        public bool IsEditable { get; set; }

        #endregion


        #region Events
        public event EventHandler ConfigutationChanged;

        #endregion

        #region Methods
        /// <summary>
        /// Test if the configuration contains all required information and its name does not  exist yet
        /// </summary>
        /// <returns></returns>
        public bool IsConfigurationValidForAdding()
        {
            // The order matters: the name is tested for empty before
            // IsNotTheExistingConfiguration, which calls ToLower on it.
            return !string.IsNullOrEmpty(ConfigurationName) && ConfigurationValues.Count > 0 && IsNotTheExistingConfiguration(ConfigurationName);
        }

        /// <summary>
        /// The list of values of the configuration
        /// </summary>
        public IEnumerable<string> GetValues()
        {
            // Returns a new list, so later edits of ConfigurationValues do not change what was
            // handed to the service.
            return ConfigurationValues.Select(v => v).ToList();
        }

        internal string GetErrorMessage()
        {
            // Reports only the first failing check, in this order: name empty, name taken, no
            // values. For example, an empty name with no values yields the name message alone.
            // Returns an empty string when the form is valid.
            if (string.IsNullOrEmpty(ConfigurationName))
            {
                return TranslationManager.Instance.TranslateOrSetDefault("System_TagNameCannotBeNull_ErrorMessage", "The tag name cannot be null");
            }
            if (!IsNotTheExistingConfiguration(ConfigurationName))
            {
                return TranslationManager.Instance.TranslateOrSetDefault("System_TagWithTheSameTagExist_ErrorMessage", "The tag with the same name  already exists");
            }
            if (ConfigurationValues.Count == 0)
            {
                return TranslationManager.Instance.TranslateOrSetDefault("System_TagShouldHaveValues_ErrorMessage", "The tag should have values");
            }
            return string.Empty;
        }
        #endregion
    }
}
