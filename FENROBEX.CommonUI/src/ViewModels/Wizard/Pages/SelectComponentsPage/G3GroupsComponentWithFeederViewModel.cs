/*
 * Holds one named group's editable settings: the chosen component from a shared list of available
 * components, its digital-output channels and a reactive power warning percentage typed as text.
 * The text property parses into the numeric property, and IDataErrorInfo reports format and range
 * errors for the text. IsChanged combines an explicit flag, any channel that differs from its
 * starting state and a percentage that differs from its baseline; SetIsChanged(false) moves that
 * baseline to the current value. SelectionChanged lets an owner react when the chosen component
 * changes.
 */
using System;

using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;
using System.ComponentModel;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage
{
    public class G3GroupsComponentWithFeederViewModel : NotificationObject, IDataErrorInfo
    {
        ComponentWithFeederViewModel _selectedComponentWithFeeder;
        string _groupName;
        ObservableCollection<ComponentWithFeederViewModel> _availableComponentWithFeeders;
        ObservableCollection<DOChannelViewModel> _availableDOChannels;

        bool _isChanged;
        float _reactivePowerWarningPercent;
        float _oldReactivePowerWarningPercent;
        string _reactivePowerWarningPercentSTR;

        /// <summary>
        /// The numeric value, its text and the baseline all start from reactivePowerWarningPercent,
        /// so a new group with the default 85 reports no change.
        /// </summary>
        public G3GroupsComponentWithFeederViewModel(string groupName, ObservableCollection<ComponentWithFeederViewModel> availableComponentWithFeeders, float reactivePowerThreshold=0.0f, float reactivePowerWarningPercent=85.0f)
        {
            _groupName = groupName;
            SelectedComponentWithFeeder = null;
            AvailableComponentWithFeeders = availableComponentWithFeeders;
            AvailableDOChannels = new ObservableCollection<DOChannelViewModel>();

            _isChanged = false;
            ReactivePowerWarningPercent = reactivePowerWarningPercent;
            _reactivePowerWarningPercentSTR = ReactivePowerWarningPercent.ToString();
            _oldReactivePowerWarningPercent = reactivePowerWarningPercent;
        }

        /// <summary>
        /// Passing false also rebaselines the percentage but leaves each channel's OldValue
        /// untouched, so a toggled channel still makes IsChanged true.
        /// </summary>
        public void SetIsChanged(bool val)
        {
            _isChanged = val;
            if(!val)
            {
                _oldReactivePowerWarningPercent = ReactivePowerWarningPercent;
            }
        }

        public ComponentWithFeederViewModel SelectedComponentWithFeeder
        {
            get
            {
                return _selectedComponentWithFeeder;
            }
            set
            {
                // SelectionChanged fires on every assignment, including when the same component is
                // assigned again.
                _selectedComponentWithFeeder = value;
                RaisePropertyChanged("SelectedComponentWithFeeder");
                SelectionChanged?.Invoke(this, new EventArgs());
            }
        }

        public event EventHandler<EventArgs> SelectionChanged;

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

        public ObservableCollection<DOChannelViewModel> AvailableDOChannels
        {
            get
            {
                return _availableDOChannels;
            }
            set
            {
                _availableDOChannels = value;
                RaisePropertyChanged("AvailableDOChannels");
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

        public bool IsChanged
        {
            get
            {
                // Checks run in order flag, channels, percentage, and the first true result wins;
                // AvailableDOChannels must be non-null when this is read.
                if(_isChanged)
                {
                    return true;
                }

                foreach(var availableDOChannel in AvailableDOChannels)
                {
                    if(availableDOChannel.IsChanged)
                    {
                        return true;
                    }
                }

                if(_oldReactivePowerWarningPercent != ReactivePowerWarningPercent)
                {
                    return true;
                }

                return false;
            }
        }

        public string ReactivePowerWarningPercentSTR
        {
            get
            {
                return _reactivePowerWarningPercentSTR;
            }
            set
            {
                float tmpVal;
                // Text that fails to parse leaves ReactivePowerWarningPercent at its last good
                // value while the text keeps what was typed: typing "abc" after 85 keeps 85, and
                // the indexer reports the numeric error. Parsed values are stored without the 0 to
                // 100 check, which only validation reports.
                if(!string.IsNullOrEmpty(value) && float.TryParse(value, out tmpVal))
                {
                    ReactivePowerWarningPercent = tmpVal;
                }

                _reactivePowerWarningPercentSTR = value;
                RaisePropertyChanged("ReactivePowerWarningPercentSTR");
            }
        }

        public float ReactivePowerWarningPercent
        {
            get
            {
                return _reactivePowerWarningPercent;
            }
            set
            {
                _reactivePowerWarningPercent = value;
                // Notifies both the value and the object-level Error property.
                RaisePropertyChanged("ReactivePowerWarningPercent", "Error");
            }
        }

        #region IDataErrorInfo implementation

        /// <summary>
        /// Always null; errors are reported per property through the indexer instead.
        /// </summary>
        public string Error { get { return null; } }

        public string this[string columnName] { get { return GetValidationError(columnName); } }

        /// <summary>
        /// Only the text property is validated and any other name yields null. Parsed values from 0
        /// to 100 inclusive pass; for example -1 gives the positive-number message and 101 the
        /// less-than-100 message.
        /// </summary>
        private string GetValidationError(string columnName)
        {
            string res = null;
            if (columnName == "ReactivePowerWarningPercentSTR")
            {
                if (string.IsNullOrEmpty(ReactivePowerWarningPercentSTR))
                {
                    res = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Cannot be empty");
                }

                float val;
                if (float.TryParse(ReactivePowerWarningPercentSTR, out val))
                {
                    if (val < 0.0F)
                    {
                        res = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be positive number");
                    }
                    if (val > 100.0F)
                    {
                        res = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeLessThanOneHundred", "Value should be less than 100");
                    }
                }
                else
                {
                    res= TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
                }
            }

            return res;
        }
        #endregion
    }
}
