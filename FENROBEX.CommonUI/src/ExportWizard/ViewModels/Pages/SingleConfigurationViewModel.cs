/*
 * Holds the state and rules for a wizard page that sets when an export task runs (now, or at a
 * chosen time) and which data start/end window it covers. The constructor seeds those values from
 * the shared ExportWizardDataSource through InitData, choosing among four cases. IsValid checks
 * the values in a fixed order, records the first failing field in _errorState, and exposes it to
 * the view through three boolean flags and a tooltip text. SaveData writes the values back to the
 * data source, derives UTC times from the chosen offset mode, and builds the task trigger.
 * _isTimesChanged tracks whether the data window was edited since the last save.
 */
using FENROBEX.CommonUI.ExportWizard.CustomControls;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Triggers.Immediate;
using FENROBEX.Translator;
using TelroLor;
using System;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
    /// <summary>
    /// the view model for the single configuration page in the wizard.
    /// </summary>
    public class SingleConfigurationViewModel : WizardPageBase
    {
        #region Fields

        /// <summary>
        /// Used as the initial ValidationErrorMessage; the detailed reason for a failure goes to
        /// ValidationErrorMessageToolTip instead.
        /// </summary>
        private const string GENERAL_ERROR_MESSAGE = "!";

        /// <summary>
        /// Shared wizard state that is read in InitData and written in SaveData; CleanUp clears its
        /// user events.
        /// </summary>
        private ExportWizardDataSource _exportWizardDataSource;
       
        private bool _isRunningNow;
        /// <summary>
        /// Names the one field that failed the last IsValid call; the three Do…NotValidate getters
        /// each compare against it, so at most one of them is true at a time.
        /// </summary>
        private SingleConfigurationErrorState _errorState;
        private DateTime _runningStartTime;
        private DateTime _runningEndTime;
       
        #endregion

        #region Properties

        #region Binding properties

        /// <summary>
        /// IsRunningNow and IsRunningInSpecificDate are two views of the same _isRunningNow flag.
        /// Each setter raises both names so that both bound controls refresh together.
        /// </summary>
        public bool IsRunningNow
        {
            get
            {
                return _isRunningNow;
            }
            set
            {
                _isRunningNow = value;
                this.RaisePropertyChanged("IsRunningNow");
                this.RaisePropertyChanged("IsRunningInSpecificDate");
            }
        }

        public bool IsRunningInSpecificDate
        {
            get
            {
                return !_isRunningNow;
            }
            set
            {
                _isRunningNow = !value;
                this.RaisePropertyChanged("IsRunningNow");
                this.RaisePropertyChanged("IsRunningInSpecificDate");
            }
        }

        /// <summary>
        /// Has no change notification and does not set _isTimesChanged; only the data start and end
        /// dates are tracked as changed.
        /// </summary>
        public DateTime SpecificRunningTime { get; set; }

        /// <summary>
        /// The setter compares ticks so that assigning an equal value does not mark the times as
        /// changed. Any different value sets _isTimesChanged until the next SaveData.
        /// </summary>
        public DateTime RunningStartDate
        {
            get
            {
                return _runningStartTime;
            }
            set
            {
                if (_runningStartTime.Ticks != value.Ticks)
                {
                    _isTimesChanged = true;
                }
                _runningStartTime = value;
            }
        }

        public DateTime RunningEndDate
        {
            get
            {
                return _runningEndTime;
            }
            set
            {
                if (_runningEndTime.Ticks != value.Ticks)
                {
                    _isTimesChanged = true;
                }
                _runningEndTime = value;
            }
        }
       
        public string ValidationErrorMessage { get; set; }
        public string ValidationErrorMessageToolTip { get; set; }

        public bool DoSpecificRunningDateNotValidate
        {
            get
            {
                // True only for the running-time error, as the other two flags are true only for
                // their own field's error.
                if (_errorState == SingleConfigurationErrorState.SpecificRunningTimeError)
                {
                    return true;
                }

                return false;
            }
            private set
            {
            }
        }

        /// <summary>
        /// True only when the last IsValid failed on the data start date, either because it is
        /// later than the specific running time or because it is later than now in run-now mode.
        /// </summary>
        public bool DoDataStartDateNotValidate
        {
            get
            {
                if (_errorState == SingleConfigurationErrorState.StartTimeError)
                {
                    return true;
                }
                return false;
            }
            private set
            {
            }
        }

        /// <summary>
        /// True when the last IsValid failed on the data end date: end not after start, end later
        /// than the running time, or end later than now.
        /// </summary>
        public bool DoDataEndDateNotValidate
        {
            get
            {
                if (_errorState == SingleConfigurationErrorState.EndTimeError)
                {
                    return true;
                }
                return false;
            }
            private set
            {
            }
        }

        #endregion Binding properties

        public TaskOffsetAdvancedSettingsViewModel AdvancedOffsetSettings { get; set; }

        public bool IsDataTimeIntervalNeeded { get; set; }

        public bool IsTaskOffsetAdvancedSettingsNeeded { get; set; }

        #endregion Properties

        #region Ctor and Data Init

        /// <summary>
        /// The page title is translated, with a default string used as fallback. The data source
        /// must be stored before InitData runs, because every branch there reads it.
        /// </summary>
        public SingleConfigurationViewModel(ExportWizardDataSource exportWizardDataSource, bool isInEditMode, 
            bool isDataTimeIntervalNeeded = true, bool isTaskOffsetAdvancedSettingsNeeded = true)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_SingleRunningTimeConfiguration", "Running Time Configuration"))
        {
            _exportWizardDataSource = exportWizardDataSource;
            
            _errorState = SingleConfigurationErrorState.NoError;

            ValidationErrorMessage = GENERAL_ERROR_MESSAGE;
            ValidationErrorMessageToolTip = "";

            IsDataTimeIntervalNeeded = isDataTimeIntervalNeeded;
            IsTaskOffsetAdvancedSettingsNeeded = isTaskOffsetAdvancedSettingsNeeded;

            InitData(isInEditMode);

        }

        /// <summary>
        /// Exclusive bounds used by IsValid: each of the three times must be strictly after the
        /// first and strictly before the second.
        /// </summary>
        private readonly DateTime _minDateAllowed = new DateTime(1970, 1, 1);
        private readonly DateTime _maxDateAllowed = new DateTime(2100, 1, 1);
      
        /// <summary>
        /// The first matching case wins. An investigation configuration runs now over the source's
        /// data window. A given initial start time takes the mode and running time from the source
        /// but uses the last 24 hours as the window. Edit mode restores the mode and window, and
        /// uses the stored running time only when a specific time was saved. Otherwise the page
        /// runs now over the last day. In each case the running time defaults to one hour from now
        /// when it is not taken from the source.
        /// </summary>
        private void InitData(bool isInEditMode)
        {
          
             if (_exportWizardDataSource.IsConfFromInvestigation)
            {
                IsRunningNow = true;
                SpecificRunningTime = DateTime.Now.AddHours(1);
                RunningStartDate = new DateTime(_exportWizardDataSource.DataStartTime.TicksDateTimeFormat);
                RunningEndDate = new DateTime(_exportWizardDataSource.DataEndTime.TicksDateTimeFormat);
            }
            else if (_exportWizardDataSource.IsInitialStartTimeGiven )
            {
                IsRunningInSpecificDate = _exportWizardDataSource.IsSpecificRunningTime;
                SpecificRunningTime = new DateTime(_exportWizardDataSource.RunningTime.TicksDateTimeFormat);       
                
                RunningStartDate = DateTime.Now.AddDays(-1);
                RunningEndDate = DateTime.Now;
            }
            else if (isInEditMode)
            {
                IsRunningNow = !_exportWizardDataSource.IsSpecificRunningTime;                
                if (IsRunningNow)
                {
                    SpecificRunningTime = DateTime.Now.AddHours(1);
                }
                else
                {
                    SpecificRunningTime = new DateTime(_exportWizardDataSource.RunningTime.TicksDateTimeFormat);
                }
                RunningStartDate = new DateTime(_exportWizardDataSource.DataStartTime.TicksDateTimeFormat);
                RunningEndDate = new DateTime(_exportWizardDataSource.DataEndTime.TicksDateTimeFormat);
            }                   
            else
            {
                IsRunningNow = true;
                SpecificRunningTime = DateTime.Now.AddHours(1);
                RunningStartDate = DateTime.Now.AddDays(-1);
                RunningEndDate = DateTime.Now;
            }

            // Built after the branches, from the source's offset type, time zone ID and manual
            // offset. IsValid defers to it as the last check.
            AdvancedOffsetSettings = new TaskOffsetAdvancedSettingsViewModel(_exportWizardDataSource, _exportWizardDataSource.UTCOffsetTypeTask, 
                _exportWizardDataSource.TimeZoneID, 
                _exportWizardDataSource.ManualUTCOffset);
        }

        #endregion Ctor and Data Init

        #region Private Methods

        /// <summary>
        /// Tells the view to re-read all three error flags after _errorState changes.
        /// </summary>
        private void RaiseValidationStateChanged()
        {
            this.RaisePropertyChanged("DoSpecificRunningDateNotValidate");
            this.RaisePropertyChanged("DoDataStartDateNotValidate");
            this.RaisePropertyChanged("DoDataEndDateNotValidate");
        }

        #endregion Private Methods

        #region Public Methods

        protected void UpdateValidationErrorMessageToolTip(string tooltipMessage)
        {
            ValidationErrorMessageToolTip = tooltipMessage;
            RaisePropertyChanged("ValidationErrorMessageToolTip");
        }

        /// <summary>
        /// Resets _errorState and notifies the view first, so highlights from an earlier failure
        /// clear before the checks run. The order of the checks decides which error is reported.
        /// For example, start 10:00 with end 09:00 reports EndTimeError even when the running time
        /// is also in the past.
        /// </summary>
        public override bool IsValid()
        {
            
            _errorState = SingleConfigurationErrorState.NoError;

            RaiseValidationStateChanged();

            // A value outside the allowed range fails without setting a field error and with an
            // empty tooltip.
            if (SpecificRunningTime.Ticks <= _minDateAllowed.Ticks || SpecificRunningTime.Ticks >= _maxDateAllowed.Ticks ||
                RunningStartDate.Ticks <= _minDateAllowed.Ticks || RunningStartDate.Ticks >= _maxDateAllowed.Ticks ||
                RunningEndDate.Ticks <= _minDateAllowed.Ticks || RunningEndDate.Ticks >= _maxDateAllowed.Ticks)
            {
                UpdateValidationErrorMessageToolTip("");
                RaiseValidationStateChanged();
                return false;
            }

            // Start must be strictly before end; equal times fail here too.
            if (RunningStartDate.Ticks >= RunningEndDate.Ticks)
            {
                UpdateValidationErrorMessageToolTip(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_EndTimeMustBeGreaterThenStartTime", "End time must be greater then start time") + ".");
                _errorState = SingleConfigurationErrorState.EndTimeError;
                RaiseValidationStateChanged();
                return false;
            }

            // For a scheduled run, the running time may not be earlier than the current clock. The
            // comparison is strict, so a time equal to now passes.
            if (IsRunningInSpecificDate)
            {
                if (SpecificRunningTime.Ticks < DateTime.Now.Ticks)
                {
                    UpdateValidationErrorMessageToolTip(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RunningTimeMustBeGreaterThanNow", "Running time must be greater than now") + ".");
                    _errorState = SingleConfigurationErrorState.SpecificRunningTimeError;
                    RaiseValidationStateChanged();
                    return false;
                }
            }

            // For a scheduled run, the data window must not extend past the running time. For
            // example, running at 08:00 with start 07:00 and end 09:00 fails on the end date with
            // EndTimeError.
            if (IsRunningInSpecificDate)
            {
                if (RunningStartDate.Ticks > SpecificRunningTime.Ticks)
                {
                    UpdateValidationErrorMessageToolTip(TranslationManager.Instance.TranslateOrSetDefault("Running time must be greater then start time", "Running time must be greater then start time") + ".");
                    _errorState = SingleConfigurationErrorState.StartTimeError;
                    RaiseValidationStateChanged();
                    return false;
                }

                if (RunningEndDate.Ticks > SpecificRunningTime.Ticks)
                {
                    UpdateValidationErrorMessageToolTip(TranslationManager.Instance.TranslateOrSetDefault("Running time must be greater then end time", "Running time must be greater then end time") + ".");
                    _errorState = SingleConfigurationErrorState.EndTimeError;
                    RaiseValidationStateChanged();
                    return false;
                }
            }
            else
            {
                // For a run-now task, neither end of the window may lie in the future.
                if (RunningStartDate.Ticks > DateTime.Now.Ticks)
                {
                    UpdateValidationErrorMessageToolTip(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_StartTimeMustBeLessThanNow", "Start time must be less than now") + ".");
                    _errorState = SingleConfigurationErrorState.StartTimeError;
                    RaiseValidationStateChanged();
                    return false;
                }

                if (RunningEndDate.Ticks > DateTime.Now.Ticks)
                {
                    UpdateValidationErrorMessageToolTip(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_EndTimeMustBeLessThenNow", "End time must be less then now") + ".");
                    _errorState = SingleConfigurationErrorState.EndTimeError;
                    RaiseValidationStateChanged();
                    return false;
                }
            }

            // The local checks all passed, so the tooltip is cleared and the final result comes
            // from the advanced offset settings.
            UpdateValidationErrorMessageToolTip("");
            return AdvancedOffsetSettings.IsValid();
        }

        /// <summary>
        /// Called when the wizard closes and allows the view model to release resources and event handlers
        /// </summary>
        public override void CleanUp()
        {
            if (_exportWizardDataSource != null)
            {
                _exportWizardDataSource.ClearUserEvents();
            }

            base.CleanUp();
        }

        /// <summary>
        /// Save current data in viewmodel.
        /// </summary>
        public override void SaveData()
        {       
            // The dataStartTime and dataEndTime locals are reused below for the trigger ticks, so
            // the trigger and the stored data window use the same values.
            PQZDateTime dataStartTime = new PQZDateTime(RunningStartDate);
            PQZDateTime dataEndTime = new PQZDateTime(RunningEndDate);

            _exportWizardDataSource.DataStartTime = dataStartTime;
            _exportWizardDataSource.DataEndTime = dataEndTime;

            TimeZoneInfo timeZone;
            switch (_exportWizardDataSource.UTCOffsetTypeTask)
            {
                // With a manual offset, UTC is the local time plus ManualUTCOffset hours. For
                // example, start 10:00 with offset 2 gives a UTC start of 12:00.
                case UTCOffsetType.Manual:
                    _exportWizardDataSource.DataStartTimeUTC = _exportWizardDataSource.DataStartTime.AddHours(_exportWizardDataSource.ManualUTCOffset);
                    _exportWizardDataSource.DataEndTimeUTC = _exportWizardDataSource.DataEndTime.AddHours(_exportWizardDataSource.ManualUTCOffset);
                    break;
                default:
                    // Otherwise TimeZoneID is resolved to a system time zone, and both times are
                    // converted with TimeZoneInfo.ConvertTimeToUtc.
                    timeZone = TimeZoneInfo.FindSystemTimeZoneById(_exportWizardDataSource.TimeZoneID);
                    // ConvertTimeToUtc throws for a local time that does not exist in the zone,
                    // such as one inside a clock-forward gap. In that case the conversion is
                    // retried with the time moved one hour later.
                    try
                    {
                        _exportWizardDataSource.DataStartTimeUTC = new PQZDateTime(TimeZoneInfo.ConvertTimeToUtc(_exportWizardDataSource.DataStartTime.DateTime, timeZone));
                    }
                    catch
                    {
                        _exportWizardDataSource.DataStartTimeUTC = new PQZDateTime(TimeZoneInfo.ConvertTimeToUtc(_exportWizardDataSource.DataStartTime.DateTime.AddHours(1), timeZone));
                    }

                    try
                    {
                        _exportWizardDataSource.DataEndTimeUTC = new PQZDateTime(TimeZoneInfo.ConvertTimeToUtc(_exportWizardDataSource.DataEndTime.DateTime, timeZone));
                    }
                    catch
                    {
                        _exportWizardDataSource.DataEndTimeUTC = new PQZDateTime(TimeZoneInfo.ConvertTimeToUtc(_exportWizardDataSource.DataEndTime.DateTime.AddHours(1), timeZone));
                    }

                    break;
            }

            // The mode is stored before the trigger is built, so the data source's mode flag and
            // the trigger agree.
            _exportWizardDataSource.IsSpecificRunningTime = IsRunningInSpecificDate;
            if (IsRunningInSpecificDate)
            {
                PQZDateTime dataRunningTime = new PQZDateTime(SpecificRunningTime);
                _exportWizardDataSource.RunningTime = dataRunningTime;
                // A scheduled trigger gets false as its first argument and the chosen running
                // time; the run-now branch passes true and PQZDateTime.NowTelroLor instead.
                _exportWizardDataSource.TaskTrigger = new FENROBEXImmediateTrigger(false, dataRunningTime.TicksTelroLor,
                                                                 dataStartTime.TicksTelroLor,
                                                                 dataEndTime.TicksTelroLor);
            }
            else
            {
                PQZDateTime dataRunningTime = PQZDateTime.NowTelroLor;
                _exportWizardDataSource.RunningTime = dataRunningTime;
                _exportWizardDataSource.TaskTrigger = new FENROBEXImmediateTrigger(true, dataRunningTime.TicksTelroLor,
                                                                 dataStartTime.TicksTelroLor,
                                                                 dataEndTime.TicksTelroLor);
            }

            // Clears the change marker only after everything has been written back, so
            // GetIsTimesChanged reports edits to the data window made after this save.
            _isTimesChanged = false;
        }

        /// <summary>
        /// Starts true. The first assignments in InitData also set it whenever they differ from the
        /// default DateTime, so before the first SaveData it reads true.
        /// </summary>
        private bool _isTimesChanged = true;

        /// <summary>
        /// Returns whether RunningStartDate or RunningEndDate was set to a different value since
        /// the last SaveData, or since construction if none has run.
        /// </summary>
        public bool GetIsTimesChanged()
        {
            return _isTimesChanged;
        }

        #endregion Public Methods
    }
}
