/*
 * Backs the wizard page where the user sets how much data an export covers (a number plus a
 * DataDurationLength unit) and how many hours the run is shifted from the next execution. Both
 * inputs are kept as text so WPF binding can show IDataErrorInfo messages for them. Validation
 * strips stray characters, clamps oversized values and, when a value is acceptable, fires
 * DataDurationChangedEvent with the parsed numbers. InitData fills the fields from the data source
 * or from defaults, IsValid reports whether both texts are usable, and SaveData writes the parsed
 * values into the data source's trigger, which must be a FENROBEXScheduleTrigger.
 */
using FENROBEX.CommonUI.ExportWizard.Events;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
    public class DataIntervalConfigurationViewModel : WizardPageBase, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// Shared wizard state; supplies the trigger read and written here, the next execution time
        /// and the wait-for-data hours.
        /// </summary>
        ExportWizardDataSource _wizardDataSource;

        /// <summary>
        /// Raw text of the duration amount, read in the unit held by _dataLengthType; it is parsed
        /// on demand by validation, the change event and SaveData.
        /// </summary>
        string _dataDurationAccordingToDataLengthType; 

        DataDurationLength _dataLengthType;

        /// <summary>
        /// Raw text of the hour shift; parsed with the current culture wherever it is used.
        /// </summary>
        string _timeShiftFromExe;

        private DateTime _nextExeTime;

        /// <summary>
        /// Mirrors whether the data source has a non-zero wait-for-data time;
        /// RaiseDataDurationChanged and InitData write this field directly, so no PropertyChanged
        /// is raised for it there.
        /// </summary>
        bool _showInLegend_WaitForData;

        /// <summary>
        /// Raised with the parsed time values after a time input changes or validates cleanly;
        /// unparsable text is sent as 0 because double.TryParse sets its out value to 0 on failure.
        /// </summary>
        public event EventHandler<DataDurationChangedEventArgs> DataDurationChangedEvent;

        #endregion

        private readonly string MANDATORY_FIELD = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_MandatoryField", "Mandatory field");
        private readonly string NOT_VALID_NUM_OF_MONTH_FORMAT = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_NumberOfMonthMustBeAnInteger", "Number of month must be an Integer");
        private readonly string NOT_VALID_DATA_DURATION_FORMAT = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_DataDurationMustBeANumber", "Data duration must be a number");
        private readonly string NOT_VALID_TIME_SHIFT_FORMAT = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RunTimeFromExecutionMustBeANumber", "Duration time must be a number");
        private readonly string DATA_DURATION_CANNOT_BE_ZERO = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_DataDurationCannotBeZero", "Data duration cannot be zero");
        private readonly string TIME_SHIFT_RANGES = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RunTimeMustBeBetween0And9999", "Run time must be between 1 and 9999");

        /// <summary>
        /// Upper bound shared by the duration and the time shift; larger entries are rewritten to
        /// this value in the text box.
        /// </summary>
        private const int MAX_VALUE_FIELD_ALLOWED = 9999;
        /// <summary>
        /// For example "12" matches, while "12.0", "-1" and "" do not; used only for durations
        /// measured in months.
        /// </summary>
        public const string MatchUIntPattern = @"^\d+$";  // Match The Begining String "^" . Match any number of this class "\d" . + or * "+" . end of string "end with $"
        /// <summary>
        /// Any character except a digit, a space, a dot, the current decimal separator or a line
        /// break; those characters are kept while typing.
        /// </summary>
        private readonly string MATCH_NOT_DIGIT = @"[^0-9 ." + Regex.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Replace("]", @"\]").Replace("-", @"\-") + "\r\n]";


        #region CTOR
        public DataIntervalConfigurationViewModel(ExportWizardDataSource wizardDataSource,bool isInEditMode) :
            base(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_DataIntervalSelection", "Data Range Configuration"))
        {
            // Must be assigned before InitData, which reads the data source straight away.
            _wizardDataSource = wizardDataSource;
            InitData(isInEditMode);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Changing the next execution time also fires the duration event, so listeners receive the
        /// new start point together with the current duration and shift.
        /// </summary>
        public DateTime NextExeTime
        {
            get
            {
                return _nextExeTime;
            }
            set
            {
                _nextExeTime = value;
                RaisePropertyChanged("NextExeTime");
                RaiseDataDurationChanged();
            }
        }

        public string DataDurationAccordingToDataLengthType
        {
            get
            {
                return _dataDurationAccordingToDataLengthType;
            }
            set
            {
                _dataDurationAccordingToDataLengthType = value;
                RaisePropertyChanged("DataDurationAccordingToDataLengthType");
            }
        }

        public IEnumerable<ValueAndDescription> DataLengthTypes
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<DataDurationLength>();
            }

        }

        /// <summary>
        /// Changing the unit fires the duration event at once, but the duration text is not
        /// revalidated here; the month integer rule is checked again by IsValid and by the next
        /// validation query.
        /// </summary>
        public DataDurationLength DataLengthType
        {
            get
            {
                return _dataLengthType;
            }
            set
            {
                _dataLengthType = value;
                RaisePropertyChanged("DataLengthType");
                RaiseDataDurationChanged();
            }
        }

        public string TimeShiftFromExe
        {
            get
            {
                return _timeShiftFromExe;
            }
            set
            {
                _timeShiftFromExe = value;
                RaisePropertyChanged("TimeShiftFromExe");
            }
        }

        public ObservableCollection<string> DataDurationToolTip { get; set; }
        public bool IsThereProblemWithEndTimeAndNextExeTime { get; set; }
        /// <summary>
        /// Read-through to the data source; the empty private setter means assignments are ignored.
        /// </summary>
        public double WaitForData { get { return _wizardDataSource.WaitForDataInHours; } private set { } }

        public bool ShowInLegend_WaitForData
        {
            get { return _showInLegend_WaitForData; }
            set
            {
                _showInLegend_WaitForData = value;
                RaisePropertyChanged("ShowInLegend_WaitForData");
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Lets outside code push the current values to DataDurationChangedEvent listeners, for
        /// example after times held in the data source have changed.
        /// </summary>
        public void RaiseTimeChanged()
        {
            RaiseDataDurationChanged();
        }

        /// <summary>
        /// Detaches user event handlers from the shared data source before the base cleanup.
        /// </summary>
        public override void CleanUp()
        {
            if (_wizardDataSource != null)
            {
                _wizardDataSource.ClearUserEvents();
            }

            base.CleanUp();
        }

        /// <summary>
        /// Copies the page's values into the schedule trigger; a non-schedule trigger raises an
        /// exception carrying a translated message.
        /// </summary>
        public override void SaveData()
        {
            FENROBEXScheduleTrigger scheduleTrigger = _wizardDataSource.TaskTrigger as FENROBEXScheduleTrigger;
            if (scheduleTrigger != null)
            {
                // double.Parse throws a FormatException if the shift text is not a number, so
                // IsValid is expected to pass before this runs.
                scheduleTrigger.ShiftFromNextExecutionInHours = double.Parse(TimeShiftFromExe);
                scheduleTrigger.DataDurationType = DataLengthType;
                double dataDurationValue;
                // An unparsable duration is stored as 0 rather than throwing.
                double.TryParse(DataDurationAccordingToDataLengthType, out dataDurationValue);
                scheduleTrigger.DataTimeDurationAccordingToType = dataDurationValue;
            }
            else
            {
                throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_TaskTriggerMustBeScheduleTrigger", "TaskTrigger must be schedule Trigger"));
            }
        }

        /// <summary>
        /// Checks that both texts parse as numbers, that the duration is not zero, and that a month
        /// duration is written as digits only; the range limits are applied in the per-property
        /// validation, not here.
        /// </summary>
        public override bool IsValid()
        {
            double dataDurationValue;
            if (!Double.TryParse(DataDurationAccordingToDataLengthType, out dataDurationValue))
            {
                return false;
            }
            // For example "2.5" with the Month unit fails here, while "2.5" with Days passes.
            if (dataDurationValue == 0 || (DataLengthType == DataDurationLength.Month && !ValidateNumOfMonthInIntFormat()))
            {
                return false;
            }

            double timeShift;
            if (!Double.TryParse(TimeShiftFromExe, out timeShift))
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Private methods
        
        /// <summary>
        /// Refreshes the legend flag and, if anyone has subscribed, sends the current values parsed
        /// from text.
        /// </summary>
        private void RaiseDataDurationChanged()
        {
            if (_wizardDataSource.WaitForDataInHours == 0)
            {
                _showInLegend_WaitForData = false;
            }
            else
            {
                _showInLegend_WaitForData = true;
            }
            if (DataDurationChangedEvent != null)
            {
                double dataDurationValue;
                double.TryParse(DataDurationAccordingToDataLengthType, out dataDurationValue);

                double timeShift = 0;
                double.TryParse(TimeShiftFromExe, out timeShift);

                DataDurationChangedEvent(this, new DataDurationChangedEventArgs(NextExeTime, timeShift, dataDurationValue, DataLengthType, _wizardDataSource.WaitForDataInHours));
            }
        }

        /// <summary>
        /// Order matters: the shift text is set to "0" before NextExeTime because that setter fires
        /// the duration event, which parses the shift. During construction no handler can be
        /// attached yet, so these calls only refresh the legend flag.
        /// </summary>
        private void InitData(bool isInEditMode)
        {
            DataDurationToolTip = new ObservableCollection<string>();
            // 0.ToString() gives "0" in every culture.
            TimeShiftFromExe = 0.ToString();
            NextExeTime = _wizardDataSource.NextExecutionTime;
            // Only the false case is set here; the closing RaiseDataDurationChanged call sets the
            // flag in both cases.
            if (_wizardDataSource.WaitForDataInHours == 0)
            {
                _showInLegend_WaitForData = false;
            }
            if (isInEditMode)
            {
               
                // If the trigger is not a schedule trigger, the duration text is left unset in
                // edit mode.
                FENROBEXScheduleTrigger scheduleTrigger = _wizardDataSource.TaskTrigger as FENROBEXScheduleTrigger;
                if (scheduleTrigger != null)
                {
                    // ToString uses the current culture, so a value of 1.5 shows as "1,5" where
                    // the decimal separator is a comma; MATCH_NOT_DIGIT keeps that separator when
                    // it filters.
                    DataDurationAccordingToDataLengthType = scheduleTrigger.DataTimeDurationAccordingToType.ToString();
                    DataLengthType = scheduleTrigger.DataDurationType;
                    TimeShiftFromExe = scheduleTrigger.ShiftFromNextExecutionInHours.ToString();
                }
            }
            else
            {
                // New tasks start at 2.5 days, shown with the current culture's decimal separator.
                DataLengthType = DataDurationLength.Days;
                double defaultDataDuration = 2.5;
                DataDurationAccordingToDataLengthType = defaultDataDuration.ToString();
            }
            RaiseDataDurationChanged();
        }

        /// <summary>
        /// Copies the shift from the schedule trigger (when there is one) and sets the unit and
        /// amount through their setters, so the DataLengthType setter fires the duration event
        /// before the amount text changes.
        /// </summary>
        private void SetChartValuesAccordingToDuration(DataDurationLength lengthType,double duration)
        {
            FENROBEXScheduleTrigger scheduleTrigger = _wizardDataSource.TaskTrigger as FENROBEXScheduleTrigger;
            if (scheduleTrigger != null)
            {
                TimeShiftFromExe = scheduleTrigger.ShiftFromNextExecutionInHours.ToString();
            }
            DataLengthType = lengthType;
            DataDurationAccordingToDataLengthType = duration.ToString();
        }

        #endregion

        #region IDataErrorInfo
        string IDataErrorInfo.Error
        {
            get
            {
                // This property isn’t supported.
                //   The IDataErrorInfo documentation says that if we 
                //   don’t want to support this property we should 
                //   just return null.
                return null;
            }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }

        /// <summary>
        /// Called by binding for each bound property name; only names listed in
        /// PropertiesToValidate are checked, and any other name returns null. A value that passes
        /// validation also fires the duration event, so listeners follow the user's edits.
        /// </summary>
        string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
            {
                return null;
            }

            string error = null;
            switch (propertyName)
            {
                case "DataDurationAccordingToDataLengthType":
                    error = ValidateDataDuration();
                    if (!String.IsNullOrEmpty(error))
                    {
                        return error;
                    }
                    RaiseDataDurationChanged();
                    break;
                case "TimeShiftFromExe":
                    error = ValidateTimeShiftFromExe();
                    if (String.IsNullOrEmpty(error))
                    {
                        RaiseDataDurationChanged();
                    }
                    break;

            }
           
            return error;
        }

        /// <summary>
        /// Check order: empty text, then parse, then filtering of stray characters, then the month
        /// integer rule, zero, and range. The checks after filtering still use the number parsed
        /// from the unfiltered text.
        /// </summary>
        private string ValidateDataDuration()
        {
           
            // Equals throws if the text is null rather than empty.
            if (DataDurationAccordingToDataLengthType.Equals(""))
            {
                return MANDATORY_FIELD;
            }
            double dataDurationValue;
            if (!double.TryParse(DataDurationAccordingToDataLengthType, out dataDurationValue))
            {
                return NOT_VALID_DATA_DURATION_FORMAT;
            }
            // Removes every character not kept by MATCH_NOT_DIGIT and writes the result back. For
            // example "-5" parses as -5 and the text becomes "5", but the range check below still
            // sees -5 and returns the range message.
            Regex regEx = new Regex(MATCH_NOT_DIGIT);
            string filtered = regEx.Replace(this.DataDurationAccordingToDataLengthType, "");
            if (!filtered.Equals(this.DataDurationAccordingToDataLengthType))
            {
                this.DataDurationAccordingToDataLengthType = filtered;
                RaisePropertyChanged("DataDurationAccordingToDataLengthType");
            }
            if (DataLengthType == DataDurationLength.Month && !ValidateNumOfMonthInIntFormat())
            {

                return NOT_VALID_NUM_OF_MONTH_FORMAT;
            }
            if (dataDurationValue == 0)
            {
                return DATA_DURATION_CANNOT_BE_ZERO;
            }
            // For example "12000" is rewritten to "9999", yet this call still returns the range
            // message because dataDurationValue stays 12000.
            if (dataDurationValue > MAX_VALUE_FIELD_ALLOWED)
            {
                this.DataDurationAccordingToDataLengthType = MAX_VALUE_FIELD_ALLOWED.ToString();
                RaisePropertyChanged("DataDurationAccordingToDataLengthType");
            }

            if (dataDurationValue < 0 || dataDurationValue > MAX_VALUE_FIELD_ALLOWED)
            {
                return TIME_SHIFT_RANGES;
            }
            return null;
        }

        /// <summary>
        /// Unlike the duration check, filtering runs before parsing, so the parse and range checks
        /// use the filtered text. For example "-3" becomes "3" and passes; zero is allowed for the
        /// shift.
        /// </summary>
        private string ValidateTimeShiftFromExe()
        {
            if (TimeShiftFromExe.Equals(""))
            {
                return MANDATORY_FIELD;
            }
            Regex regEx = new Regex(MATCH_NOT_DIGIT);
            string filtered = regEx.Replace(this.TimeShiftFromExe, "");
            if (!filtered.Equals(this.TimeShiftFromExe))
            {
                this.TimeShiftFromExe = filtered;
                RaisePropertyChanged("TimeShiftFromExe");
            }
            double timeShift;
            if (!Double.TryParse(TimeShiftFromExe, out timeShift))
            {
                return NOT_VALID_TIME_SHIFT_FORMAT;
            }

            // For example "10000" is rewritten to "9999" but the range message is still returned
            // for this call.
            if (timeShift > MAX_VALUE_FIELD_ALLOWED)
            {
                this.TimeShiftFromExe = MAX_VALUE_FIELD_ALLOWED.ToString();
                RaisePropertyChanged("TimeShiftFromExe");
            }

            if (timeShift < 0 || timeShift > MAX_VALUE_FIELD_ALLOWED)
            {
                return TIME_SHIFT_RANGES;
            }

            return null;
        }

        /// <summary>
        /// Returns false for empty text; otherwise the text must consist of digits only, so "3"
        /// passes and "3.0" fails.
        /// </summary>
        private bool ValidateNumOfMonthInIntFormat()
        {

            if (DataDurationAccordingToDataLengthType.Equals(""))
            {
                return false;
            }
            return System.Text.RegularExpressions.Regex.IsMatch(DataDurationAccordingToDataLengthType.ToString(), MatchUIntPattern);

        }
      

        // The properties that we'll validate.
        static readonly string[] PropertiesToValidate = 
        { 
            "DataDurationAccordingToDataLengthType",
            "TimeShiftFromExe"
        };
        #endregion
    }
}
