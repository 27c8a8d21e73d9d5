/*
 * Holds the state behind the task UTC-offset settings: whether a custom time zone or a manual hour
 * offset is chosen, the selected zone ID and the manual value. Setters write their value both into
 * a local field and into the shared ExportWizardDataSource passed to the constructor, so the
 * wizard data follows the choice as soon as it is made. The two mode properties act as a radio
 * pair, each raising notifications for both. IsValid checks the manual offset against quarter-hour
 * steps and manages ErrorMessage.
 */
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Translator;
using FENROBEX.CommonUI.ViewModels;

namespace FENROBEX.CommonUI.ExportWizard.CustomControls
{
    public class TaskOffsetAdvancedSettingsViewModel : NotificationObject
    {
        /// <summary>
        /// Current mode; both boolean mode properties are derived from it.
        /// </summary>
        UTCOffsetType _selectedUTCOffsetType;
        string _selectedTimeZoneID;
        float _manualUtcOffsetValue;

        ExportWizardDataSource _ds;

        private string _errorMessage;

        #region General Properties

        /// <summary>
        /// Any assigned value, true or false, selects the custom time-zone mode; the getter reports
        /// whether that mode is current.
        /// </summary>
        public bool IsCustomTimeZone
        {
            set
            {
                _selectedUTCOffsetType = UTCOffsetType.CustomTimeZone;
                _ds.UTCOffsetTypeTask = UTCOffsetType.CustomTimeZone;
                RaiseRadioButtons();
            }
            get
            {
                return _selectedUTCOffsetType == UTCOffsetType.CustomTimeZone;
            }
        }

        public bool IsManualTimeZone
        {
            set
            {
                _ds.UTCOffsetTypeTask = UTCOffsetType.Manual;
                _selectedUTCOffsetType = UTCOffsetType.Manual;
                RaiseRadioButtons();
            }
            get
            {
                return _selectedUTCOffsetType == UTCOffsetType.Manual;
            }
        }

        /// <summary>
        /// Builds a fresh list from the system time zones on each read, pairing each zone's Id as
        /// value with its display string as description.
        /// </summary>
        public IEnumerable<SimpleValueAndDescription<String>> AvaliableTimeZoneTypes
        {
            get
            {
                ReadOnlyCollection<TimeZoneInfo> timeZones = TimeZoneInfo.GetSystemTimeZones();
                List<SimpleValueAndDescription<string>> returnTimezones = new List<SimpleValueAndDescription<string>>();

                foreach (TimeZoneInfo timeZone in timeZones)
                {
                    var t = new SimpleValueAndDescription<string>();
                    t.Value = timeZone.Id;
                    t.Description = timeZone.ToString();
                    returnTimezones.Add(t);
                }
                return returnTimezones;
            }
        }

        public string SelectedTimeZoneID
        {
            get
            {
                return _selectedTimeZoneID;
            }
            set
            {
                _selectedTimeZoneID = value;
                _ds.TimeZoneID = value;
                this.RaisePropertyChanged("SelectedTimeZoneID");
            }
        }

        /// <summary>
        /// Stored as float and written to the data source as double, so the field keeps only float
        /// precision of the decimal that was set.
        /// </summary>
        public decimal ManualUtcOffsetValue
        {
            get
            {
                return (decimal)_manualUtcOffsetValue;
            }
            set
            {
                _ds.ManualUTCOffset = (double)value;

                _manualUtcOffsetValue = (float)value;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                this.RaisePropertyChanged("ErrorMessage");
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The data source must be assigned first, because the property setters called below write
        /// into it.
        /// </summary>
        public TaskOffsetAdvancedSettingsViewModel(ExportWizardDataSource dt, UTCOffsetType utcOffsetType, string timeZoneID, double manualOffset)
        {
            _ds = dt;

            // Only the CustomTimeZone and Manual cases set anything; for any other value the
            // fields keep their defaults and the data source is left unchanged.
            switch (utcOffsetType)
            {
                case UTCOffsetType.CustomTimeZone:
                    _ds.UTCOffsetTypeTask = UTCOffsetType.CustomTimeZone;
                    _ds.TimeZoneID = timeZoneID;

                    IsCustomTimeZone = true;
                    SelectedTimeZoneID = timeZoneID;

                    break;

                case UTCOffsetType.Manual:
                    _ds.UTCOffsetTypeTask = UTCOffsetType.Manual;
                    _ds.ManualUTCOffset = manualOffset;

                    IsManualTimeZone = true;
                    ManualUtcOffsetValue = (decimal)manualOffset;
                    break;
            }
        }

        #endregion

        private void RaiseRadioButtons()
        {
            RaisePropertyChanged("IsCustomTimeZone");
            RaisePropertyChanged("IsManualTimeZone");
        }

        /// <summary>
        /// Accepts offsets that are whole multiples of 0.25 hours: 5.75 leaves a remainder of 0 and
        /// passes, while 5.3 leaves a nonzero remainder and fails.
        /// </summary>
        public bool IsValid()
        {
            if ((float)ManualUtcOffsetValue % 0.25 != 0)
            {
                // An existing message is kept, so the translated default is set only when none is
                // present.
                if (string.IsNullOrEmpty(this.ErrorMessage))
                {
                    this.ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_UTCOffsetType_Manual_IncorrectInput", "Please enter a decimal number that represents quarter/half/full hour. For Example: 5.75 is 5:45, 5.25 is 5:15...");
                }
                return false;
            }
            else
            {
                this.ErrorMessage = string.Empty;
                return true;
            }
        }
    }
}
