/*
 * Holds the editable settings of one group as text bound to input fields, checks them through
 * IDataErrorInfo, and tracks whether they differ from the values it was built with. The
 * constructor copies each starting value into both a current property and an Old counterpart. The
 * binding indexer and HasInvalidValues both go through ValidateProperty, which also publishes its
 * latest message via ErrorMessage. IsConfigurationChanged later compares each current value with
 * its Old copy. Numeric settings are kept as strings, so text that does not parse stays in the
 * property and is reported by validation instead of being refused by the binding.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.Data.Solution;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class GroupConfigurationViewModel : NotificationObject, IDataErrorInfo
    {
        private string _groupName;
        private string _oldGroupName;
        private string _reactivePowerNominal;
        private string _oldReactivePowerNominal;
        private string _capacitorNominal;

        private int _id;

        private ObservableCollection<ComponentWithFeederViewModel> _availableComponentWithFeeders;
        private ComponentWithFeederViewModel _selectedComponentAndFeeder;

        private GroupConfigurations _groupData;

        private string _errorMessage;
        private string _groupWarningPercent;

        /// <summary>
        /// With only id, name and feeders given, each numeric field starts as "0", which passes
        /// validation, while the null default for the selected feeder fails validation until one is
        /// chosen.
        /// </summary>
        public GroupConfigurationViewModel(int id, string name, ObservableCollection<ComponentWithFeederViewModel> availableComponentWithFeeders, float reactivePowerNominal = 0, float capacitorNominal = 0, float groupWarningPercent = 0, ComponentWithFeederViewModel selectedCompAndFeeder = null)
        {
            // GroupData gets the name and ID only at construction; later edits to GroupName or ID
            // are not copied into it by this class.
            GroupData = new GroupConfigurations
            {
                GroupName = name,
                ID = id
            };
            _oldGroupName = name;
            _groupName = name;

            // float.ToString and float.TryParse both use the current culture, so formatting and
            // validation agree: 2.5 becomes "2,5" under a comma-decimal culture and still parses
            // back.
            ReactivePowerNominal = reactivePowerNominal.ToString();
            CapacitorNominal = capacitorNominal.ToString();

            // The Old copies come from the same formatting, so a field left untouched compares
            // equal in IsConfigurationChanged.
            OldReactivePowerNominal = reactivePowerNominal.ToString();
            OldCapacitorNominal = capacitorNominal.ToString();

            OldSelectedComponentAndFeeder = selectedCompAndFeeder;
            _selectedComponentAndFeeder = selectedCompAndFeeder;

            GroupWarningPercent = groupWarningPercent.ToString();
            OldGroupWarningPercent = GroupWarningPercent;

            ID = id;

            // A null list is replaced by an empty collection so bindings can enumerate it; a
            // non-null list is kept by reference, so every holder of that collection sees the same
            // items.
            if (availableComponentWithFeeders == null)
            {
                _availableComponentWithFeeders = new ObservableCollection<ComponentWithFeederViewModel>();
            }
            else
            {
                _availableComponentWithFeeders = availableComponentWithFeeders;
            }
        }

        #region IDataErrorInfo

        /// <summary>
        /// Error property
        /// </summary>
        public string Error { get { return null; } }

        /// <summary>
        /// Runs ValidateProperty for each listed name and returns true at the first non-empty
        /// message. Afterwards ErrorMessage holds that first failure, or is empty when every check
        /// passed, because each call clears it first.
        /// </summary>
        public bool HasInvalidValues()
        {
            // Checking stops at the first failure, so this order decides which message is reported
            // when several fields are invalid.
            List<string> propertyNames = new List<string>();
            propertyNames.Add("GroupName");
            propertyNames.Add("ReactivePowerNominal");
            propertyNames.Add("CapacitorNominal");
            propertyNames.Add("SelectedComponentAndFeeder");
            propertyNames.Add("GroupWarningPercent");

            foreach (var propName in propertyNames)
            {
                if (!string.IsNullOrEmpty(ValidateProperty(propName)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Validation of data for propertyName argument
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Data binding calls this per bound property; a null or empty result means valid,
                // and a name with no rule falls to the default case and counts as valid.
                return ValidateProperty(columnName);
            }
        }

        /// <summary>
        /// Returns the translated message for the first rule the named property breaks, or null
        /// when it passes. Each call first resets ErrorMessage to empty, so that property reflects
        /// only the most recent check.
        /// </summary>
        private string ValidateProperty(string columnName)
        {
            ErrorMessage = string.Empty;

            // validate property by property name
            switch (columnName)
            {
                case "GroupName":
                    if (string.IsNullOrEmpty(this.GroupName))
                    {
                        ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault(
                            "Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        return ErrorMessage;
                    }
                    break;
                case "ReactivePowerNominal":
                    if (string.IsNullOrEmpty(this.ReactivePowerNominal))
                    {
                        ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault(
                            "Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        return ErrorMessage;
                    }
                    else
                    {
                        float val;
                        // TryParse with the current culture accepts surrounding spaces, a sign,
                        // decimals and exponents such as "1e3"; any value it parses passes,
                        // negatives included.
                        if (!float.TryParse(ReactivePowerNominal, out val))
                        {
                            ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault(
                                "Inf_InputValidation_ValueShouldBeNumeric", "Should be numeric");
                            return ErrorMessage;
                        }
                    }
                    break;
                case "CapacitorNominal":
                    if (string.IsNullOrEmpty(this.CapacitorNominal))
                    {
                        ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault(
                            "Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        return ErrorMessage;
                    }
                    else
                    {
                        float val;
                        if (!float.TryParse(CapacitorNominal, out val))
                        {
                            ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault(
                                "Inf_InputValidation_ValueShouldBeNumeric", "Should be numeric");
                            return ErrorMessage;
                        }
                    }
                    break;
                case "GroupWarningPercent":
                    if (string.IsNullOrEmpty(this.GroupWarningPercent))
                    {
                        ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault(
                            "Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        return ErrorMessage;
                    }
                    else
                    {
                        float val;
                        if (!float.TryParse(GroupWarningPercent, out val))
                        {
                            ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault(
                                "Inf_InputValidation_ValueShouldBeNumeric", "Should be numeric");
                            return ErrorMessage;
                        }
                        else 
                        {
                            // Both ends are inclusive: "0" and "100" pass, "-0.5" fails the first
                            // test and "100.5" the second.
                            if (val < 0)
                            {
                                ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault(
                                    "Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be positive number");
                                return ErrorMessage;
                            }
                            else if (val > 100)
                            {
                                ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault(
                                    "Inf_InputValidation_ValueShouldBeLessThanOneHundred", "Value should be less than 100");
                                return ErrorMessage;
                            }
                        }
                    }
                    break;
                case "SelectedComponentAndFeeder":
                    // Only null is rejected; any selected item passes, whether or not it is in
                    // AvailableComponentWithFeeders.
                    if (this.SelectedComponentAndFeeder == null)
                    {
                        ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault(
                            "Inf_InputValidation_MustSelectFeeder", "Must select feeder");
                        return ErrorMessage;
                    }
                    break;
                default:
                    break;
            }
            // Reached when the property passes or its name has no rule; HasInvalidValues treats
            // this null the same as an empty string.
            return null;
        }
        #endregion

        /// <summary>
        /// ValidateProperty writes this at least once per call, so notification is raised on every
        /// validation and a bound label follows the last property checked.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                RaisePropertyChanged("ID");
            }
        }

        public GroupConfigurations GroupData
        {
            get
            {
                return _groupData;
            }
            set
            {
                _groupData = value;
                RaisePropertyChanged("GroupData");
            }
        }

        public ObservableCollection<ComponentWithFeederViewModel> AvailableComponentWithFeeders
        {
            get
            {
                return _availableComponentWithFeeders;
            }
            set
            {
                _availableComponentWithFeeders = value;
                RaisePropertyChanged("AvailableComponentWithFeeders");
            }
        }

        public ComponentWithFeederViewModel SelectedComponentAndFeeder
        {
            get
            {
                return _selectedComponentAndFeeder;
            }
            set
            {
                _selectedComponentAndFeeder = value;
                RaisePropertyChanged("SelectedComponentAndFeeder");
            }
        }

        /// <summary>
        /// The constructor sets this to the starting selection; it is the baseline
        /// IsConfigurationChanged compares SelectedComponentAndFeeder against.
        /// </summary>
        public ComponentWithFeederViewModel OldSelectedComponentAndFeeder { get; set; }

        // Group name - mandatory
        public string GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                _groupName = value;
                RaisePropertyChanged("GroupName");
            }
        }

        /// <summary>
        /// The setter raises no notification; the value is the baseline that GroupName is compared
        /// with.
        /// </summary>
        public string OldGroupName
        {
            get
            {
                return _oldGroupName;
            }
            set
            {
                _oldGroupName = value;
            }
        }

        public string OldReactivePowerNominal { get; set; }

        // Reactive Power Nominal
        public string ReactivePowerNominal
        {
            get
            {
                return _reactivePowerNominal;
            }
            set
            {
                _reactivePowerNominal = value;
                RaisePropertyChanged("ReactivePowerNominal");
            }
        }

        // Group warning percent
        public string GroupWarningPercent
        {
            get
            {
                return _groupWarningPercent;
            }
            set
            {
                _groupWarningPercent = value;
                RaisePropertyChanged("GroupWarningPercent");
            }
        }

        public string OldGroupWarningPercent { get; set; }

        // Capacitor Nominal
        public string CapacitorNominal
        {
            get
            {
                return _capacitorNominal;
            }
            set
            {
                _capacitorNominal = value;
                RaisePropertyChanged("CapacitorNominal");
            }
        }

        public string OldCapacitorNominal { get; set; }

        /// <summary>
        /// Compares each current value with its Old baseline by string or object equality, not by
        /// parsed number, so typing "5.0" over an original "5" counts as a change. The feeder
        /// selection uses Equals, which is reference equality unless ComponentWithFeederViewModel
        /// overrides it.
        /// </summary>
        public bool IsConfigurationChanged()
        {
            // The checks short-circuit at the first difference, and Equals is called on each
            // current value reached, so each of those must be non-null at that point.
            if (!GroupName.Equals(OldGroupName) || 
                !ReactivePowerNominal.Equals(OldReactivePowerNominal) ||
                !CapacitorNominal.Equals(OldCapacitorNominal) ||
                !SelectedComponentAndFeeder.Equals(this.OldSelectedComponentAndFeeder) ||
                !GroupWarningPercent.Equals(this.OldGroupWarningPercent))
            {
                return true;
            }
            return false;
        }
    }
}
