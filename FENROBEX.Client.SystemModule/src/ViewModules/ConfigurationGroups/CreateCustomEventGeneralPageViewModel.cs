/*
 * Backs the general page of a wizard that creates a custom event. It holds the name, user tag,
 * min, max and window durations as strings bound to the view, and checks them through
 * IDataErrorInfo. Validation also rewrites input: it strips characters, cuts values to 20
 * characters and raises change notifications, and it notifies min and max for each other so both
 * re-check their order. The event class given to the constructor decides whether the window
 * duration is checked and exported. GetConfigurationsContainer parses the strings without checking
 * them, so it expects IsValid to have returned true first.
 */
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups {

    public class CreateCustomEventGeneralPageViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject, IWizardPage, IDataErrorInfo {

        /// <summary>
        /// Guard flags for the cross-notification between MinDuration and MaxDuration. Each one is
        /// set only while one case raises PropertyChanged for the other, so the other case does not
        /// raise back and start an endless loop.
        /// </summary>
        private bool RPCfromMinDuration = false;
        private bool RPCfromMaxDuration = false;

        /// <summary>
        /// Length caps applied by truncation in GetValidationError; a longer value is cut to its
        /// first 20 characters and is not reported as an error.
        /// </summary>
        private const int MAX_CHARS_ALLOWED_EVENT_NAME = 20;
        private const int MAX_CHARS_ALLOWED_DURATION = 20;

        private string _eventName;
        private string _userTag;
        private string _minDuration;
        private string _maxDuration;


        /// <summary>
        /// These setters raise no change notification themselves; GetValidationError raises one
        /// explicitly whenever it rewrites the value.
        /// </summary>
        public string EventName {
            get { return _eventName; }
            set {
                this._eventName = value;
            }
        }

        public string UserTag {
            get { return _userTag; }
            set {
                this._userTag = value;
            }
        }

        public string MinDuration {
            get { return _minDuration; }
            set {
                this._minDuration = value;
            }
        }

        public string MaxDuration {
            get { return _maxDuration; }
            set {
                this._maxDuration = value;
            }
        }

        /// <summary>
        /// Checked and exported only when the event class is the exact window combination that
        /// ShowWindow tests.
        /// </summary>
        public string WindowDuration { get; set; }

        private readonly string MANDATORY_FIELD = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_MandatoryField", "Mandatory field");
        /// <summary>
        /// An event name containing any of these strings is rejected outright; '^', '~' and '-' are
        /// instead removed silently during validation.
        /// </summary>
        private readonly List<string> _specialCharNotAllowed = new List<string>() { "\\", "/", ":", "*", "?", "\"", "<", ">", "|" };
        private readonly string NOT_ALLOWED_CHAR_ERROR = $"{TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_TaskNameCannotContainAnyOfTheFollowingCharacters", "Task name cannot contain any of the following characters")} :\n \\ / : * ? \" < > | ";
        private readonly string MINDURATION_BIGGER_THAN_MAXDURATION = TranslationManager.Instance.TranslateOrSetDefault("Setup_CreateEvent_Validation_MinDurationBiggerThanMaxDuration", "Min duration must be smaller than max duration");


        /// <summary>
        /// Overwritten by the constructor argument, so the EC_CUSTOM initializer never survives
        /// construction.
        /// </summary>
        EventClass _trueEventClass = EventClass.EC_CUSTOM;

        private string _displayName;
        private WizardPageLocation _pageLocation;
        private PageStepType _pageType;
        /// <summary>
        /// Defaults of user tag "1", min "1" and max "1000" pass their own checks. EventName starts
        /// null, so the page reports the mandatory-field error until a name is typed.
        /// </summary>
        public CreateCustomEventGeneralPageViewModel(EventClass ec)
        {
            this.IsEnabled = true;
            _displayName = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateCustomEventGeneral_PageTitle", "General");
            PageType = PageStepType.Start;

            //Check what kind of event we have to add
            _trueEventClass = ec;
            UserTag = "1";
            MinDuration = "1";
            MaxDuration = "1000";
        }

        /// <summary>
        /// Equality against the combined flags, not a bit test, so only that exact combination
        /// shows the window field. An event class with one extra or one missing flag yields false.
        /// </summary>
        public bool ShowWindow {
            get {
                return _trueEventClass == (EventClass.EC_WINDOW | EventClass.EC_ALWAYS_IN_NORMAL | EventClass.EC_STATISTICS);
            }
        }

        #region IWizardPage Members

        public bool IsEnabled { get; set; }

        public string DisplayName {
            get {
                return _displayName;
            }
            set {
                _displayName = value;
                this.RaisePropertyChanged("DisplayName");
            }
        }

        public WizardPageLocation PageLocation {
            get {
                return _pageLocation;
            }
            set {
                _pageLocation = value;
                this.RaisePropertyChanged("PageLocation");
            }
        }

        public PageStepType PageType {
            get {
                return _pageType;
            }
            set {
                _pageType = value;
                this.RaisePropertyChanged("PageType");
            }
        }

        public void CleanUp() {
        }

        public void SaveData() {
        }

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Object-level error is always null; all errors are reported per property through the
        /// indexer below.
        /// </summary>
        string IDataErrorInfo.Error {
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName] {
            get {
                return this.GetValidationError(propertyName);
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Returns true if this object has no validation errors.
        /// </summary>
        public bool IsValid() {
            // Stops at the first property with an error. Because GetValidationError normalises and
            // truncates, calling this can also change EventName and the duration strings.
            foreach (string property in ValidatedProperties) {
                if (GetValidationError(property) != null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Names outside this list are never validated. The indexer returns null for them, so the
        /// view shows no error.
        /// </summary>
        static readonly string[] ValidatedProperties = new string[] { "EventName", "UserTag", "MinDuration", "MaxDuration", "WindowDuration" };

        /// <summary>
        /// Returns a translated message or null. Besides validating, it edits the bound values in
        /// place and raises PropertyChanged so the view shows the edited text.
        /// </summary>
        private string GetValidationError(string propertyName) {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName) {
                case "EventName":
                    error = string.IsNullOrEmpty(EventName) ? MANDATORY_FIELD : null;
                    if (string.IsNullOrEmpty(error)) {
                        // Forbidden characters are checked before normalisation and return at
                        // once, so a name such as "a/b" is neither stripped nor truncated.
                        foreach (var item in _specialCharNotAllowed) {
                            if (EventName.Contains(item))
                                return NOT_ALLOWED_CHAR_ERROR;
                        }

                        // Example: "A-B~C^" becomes "ABC". The cleaned name replaces EventName and
                        // the view is notified.
                        string normalizeShortName = EventName.Replace("^", "");
                        normalizeShortName = normalizeShortName.Replace("~", "");
                        normalizeShortName = normalizeShortName.Replace("-", "");
                        if (!normalizeShortName.Equals(EventName)) {
                            EventName = normalizeShortName;
                            RaisePropertyChanged("EventName");
                        }

                        // Truncation runs after stripping, so the 20-character limit applies to
                        // the cleaned name.
                        if (EventName.Length > MAX_CHARS_ALLOWED_EVENT_NAME) {
                            EventName = EventName.Substring(0, MAX_CHARS_ALLOWED_EVENT_NAME);
                            RaisePropertyChanged("EventName");
                        }
                    }
                    break;
                case "UserTag":
                    error = ValidateByte(UserTag);
                    break;

                case "WindowDuration":
                    // For any other event class this case leaves error null, so an empty
                    // WindowDuration is accepted.
                    if (_trueEventClass == (EventClass.EC_WINDOW | EventClass.EC_ALWAYS_IN_NORMAL | EventClass.EC_STATISTICS)) {
                        error = CommonChartUtils.ValidateFloatNumberEmptyOrZero(WindowDuration);

                        #region MAGIC NUMBER
                        if (string.IsNullOrEmpty(error)) {
                            if (WindowDuration.Length > MAX_CHARS_ALLOWED_DURATION) {
                                WindowDuration = WindowDuration.Substring(0, MAX_CHARS_ALLOWED_DURATION);
                                RaisePropertyChanged("WindowDuration");
                            }
                        }
                        #endregion
                    }
                break;


                case "MinDuration":
                    error = CommonChartUtils.ValidateFloatNumberEmptyOrZero(MinDuration);

                    #region MAGIC NUMBER
                    // The order check runs only when MinDuration is itself a valid non-zero
                    // number.
                    if (string.IsNullOrEmpty(error)) {
                        
                        error = ValidateMinSmallerThanMax();
                    }

                    // Raising MaxDuration makes the binding re-query the indexer for MaxDuration,
                    // so its error appears or clears when only MinDuration was edited. The flag
                    // keeps the MaxDuration case from notifying MinDuration back.
                    if (!RPCfromMaxDuration) {
                        RPCfromMinDuration = true;
                        RaisePropertyChanged("MaxDuration");
                        RPCfromMinDuration = false;
                    }

                    if (MinDuration.Length > MAX_CHARS_ALLOWED_DURATION) {
                        MinDuration = MinDuration.Substring(0, MAX_CHARS_ALLOWED_DURATION);
                        RaisePropertyChanged("MinDuration");
                    }
                    #endregion
                    break;

                case "MaxDuration":
                    error = CommonChartUtils.ValidateFloatNumberEmptyOrZero(MaxDuration);

                    #region MAGIC NUMBER
                    if (string.IsNullOrEmpty(error)) {

                        error = ValidateMinSmallerThanMax();
                    }

                    // Mirror of the MinDuration case: it re-triggers validation of MinDuration
                    // unless this call came from that case.
                    if (!RPCfromMinDuration) {
                        RPCfromMaxDuration = true;
                        RaisePropertyChanged("MinDuration");
                        RPCfromMaxDuration = false;
                    }

                    if (MaxDuration.Length > MAX_CHARS_ALLOWED_DURATION) {
                        MaxDuration = MaxDuration.Substring(0, MAX_CHARS_ALLOWED_DURATION);
                        RaisePropertyChanged("MaxDuration");
                    }
                    #endregion
                    break;
            }

            return error;
        }

        /// <summary>
        /// Empty or whitespace-only input gets the empty-value message. Otherwise byte.TryParse
        /// with the current culture decides: "255" passes, while "256" or "-1" give the range
        /// message.
        /// </summary>
        private string ValidateByte(string userTag)
        {
            string error = null;

            if (string.IsNullOrEmpty(userTag) || string.IsNullOrEmpty(userTag.Trim())) {
                error = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeEmpty", "Value can't be empty");
            } else {
                byte uTag;
                if (!byte.TryParse(userTag, out uTag)) {
                    error = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_InvalidByteValue", "Invalid value. Byte value should be in range [0..255]");
                }
            }

            return error;
        }

        /// <summary>
        /// Compares only when both strings parse with the invariant culture. If either fails, null
        /// is returned and the float check of that field reports the problem. Equal values pass,
        /// since only min &gt; max is an error: "5" and "5" is fine, "10" and "2" is not.
        /// </summary>
        private string ValidateMinSmallerThanMax() {
            string error = null;

            float min;
            var resultMin = float.TryParse(MinDuration, NumberStyles.Any, CultureInfo.InvariantCulture, out min);

            float max;
            var resultMax = float.TryParse(MaxDuration, NumberStyles.Any, CultureInfo.InvariantCulture, out max);

            if(resultMin && resultMax)
            {
                if(min > max)
                {
                    return MINDURATION_BIGGER_THAN_MAXDURATION;
                }
            }
            return error;
        }

        #endregion Validation

        /// <summary>
        /// Builds the parameter set for a new custom event from the page values plus fixed values.
        /// UserTag goes through byte.Parse and the durations through float.Parse, which throw on
        /// text that IsValid would reject.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetConfigurationsContainer()
        {
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            container.AddParamWithValue(StandardConfigurationEnum.EVENTCLASS_SHORT_NAME, this.EventName);

            container.AddParamWithValue(StandardConfigurationEnum.EVENTCLASS_USER_TAG, byte.Parse(this.UserTag));
            container.AddParamWithValue(StandardConfigurationEnum.EVENTCLASS_MASTER_CLASS, (ushort)EventClass.EC_CUSTOM);

            container.AddParamWithValue(StandardConfigurationEnum.DISCARD_TRANSIENTS, (byte)0);

            container.AddParamWithValue(StandardConfigurationEnum.RMS_THRESHOLD_G, (byte)0);
            container.AddParamWithValue(StandardConfigurationEnum.RMS_THRESHOLD_S, (byte)0);
            container.AddParamWithValue(StandardConfigurationEnum.RMS_THRESHOLD_FN, (byte)0);


            // The IEC values are all 0 except the frequency tolerance, which is 1.
            container.AddParamWithValue(StandardConfigurationEnum.IEC_DEVICE_ENABLED, (byte)0); //ALL OFF
            container.AddParamWithValue(StandardConfigurationEnum.IEC_FUNC_D64_ENABLED, (byte)0);
            container.AddParamWithValue(StandardConfigurationEnum.IEC_AMPL_THRESHOLD, (byte)0);
            container.AddParamWithValue(StandardConfigurationEnum.IEC_FRQY_TOLERANCE, (byte)1);
            container.AddParamWithValue(StandardConfigurationEnum.IEC_AMPL_TOLERANCE, (byte)0);

            container.AddParamWithValue(StandardConfigurationEnum.EVENT_RECORDING_COUNT_LIMIT, (byte)0); //count-dips
            container.AddParamWithValue(StandardConfigurationEnum.EVENT_NUMBER_OF_DIPS, (byte)0); //count-dips


            // Minimum 0 and uint.MaxValue as maximum, covering the whole range of the circuit
            // value.
            container.AddParamWithValue(StandardConfigurationEnum.EVENT_MIN_CIRCUIT, 0u);
            container.AddParamWithValue(StandardConfigurationEnum.EVENT_MAX_CIRCUIT, uint.MaxValue);

            container.AddParamWithValue(StandardConfigurationEnum.CHANNELS_MASTER_CHANNEL, (byte)0);


            // Durations are entered in milliseconds and stored as ticks; see Get_Min_Time_N and
            // Get_Max_Time_N.
            container.AddParamWithValue(StandardConfigurationEnum.STD_EV_MIN_TIME_N, Get_Min_Time_N());
            container.AddParamWithValue(StandardConfigurationEnum.STD_EV_MAX_TIME_N, Get_Max_Time_N());

            container.AddParamWithValue(StandardConfigurationEnum.EVENT_RECORD_POST_EVENT_DATA, (byte)0);

            //WINDOW
            if (_trueEventClass == (EventClass.EC_WINDOW | EventClass.EC_ALWAYS_IN_NORMAL | EventClass.EC_STATISTICS))
            {
                container.AddParamWithValue(StandardConfigurationEnum.WINDOW_TIME_N, Get_Window_Time_N());

                container.AddParamWithValue(StandardConfigurationEnum.AMPLITUDE_START_THRESHOLD_N, 100f);
                container.AddParamWithValue(StandardConfigurationEnum.AMPLITUDE_END_THRESHOLD_N, 100f);

                container.AddParamWithValue(StandardConfigurationEnum.HYSTERESIS, 100f);

                container.AddParamWithValue(StandardConfigurationEnum.ABOVE_PERCENTAGE, (byte)4);
                container.AddParamWithValue(StandardConfigurationEnum.BELOW_PERCENTAGE, (byte)4);
                container.AddParamWithValue(StandardConfigurationEnum.PERSIST_THRESHOLD_PERCENTAGE, (byte)4);


                // These two keys and the master class repeat entries added above. The master class
                // is added a second time, now as the combined window flags rather than EC_CUSTOM.
                container.AddParamWithValue(StandardConfigurationEnum.EVENT_RECORD_POST_EVENT_DATA, (byte)0);
                container.AddParamWithValue(StandardConfigurationEnum.EVENT_NUMBER_OF_DIPS, (byte)0); //count-dips


                container.AddParamWithValue(StandardConfigurationEnum.EVENTCLASS_MASTER_CLASS, (ushort)(EventClass.EC_WINDOW | EventClass.EC_ALWAYS_IN_NORMAL | EventClass.EC_STATISTICS));

                
            }

                return container;
        }

        /// <summary>
        /// Parses WindowDuration as milliseconds with the invariant culture and returns the tick
        /// count of PQZTimeSpan. "1.5" means 1.5 ms; a null or non-numeric string makes float.Parse
        /// throw.
        /// </summary>
        private long Get_Window_Time_N()
        {
            PQZTimeSpan pqzTimeSpan = PQZTimeSpan.FromMilliseconds(float.Parse(WindowDuration, NumberStyles.Any, CultureInfo.InvariantCulture));
            return pqzTimeSpan.TicksTelroLor;
        }

        /// <summary>
        /// Same conversion as Get_Window_Time_N, applied to MinDuration; the default "1" becomes
        /// FromMilliseconds(1).
        /// </summary>
        private long Get_Min_Time_N()
        {
            PQZTimeSpan pqzTimeSpan = PQZTimeSpan.FromMilliseconds(float.Parse(MinDuration, NumberStyles.Any, CultureInfo.InvariantCulture));
            return pqzTimeSpan.TicksTelroLor;
        }

        /// <summary>
        /// Same conversion applied to MaxDuration; the default "1000" becomes
        /// FromMilliseconds(1000).
        /// </summary>
        private long Get_Max_Time_N()
        {
            PQZTimeSpan pqzTimeSpan = PQZTimeSpan.FromMilliseconds(float.Parse(MaxDuration, NumberStyles.Any, CultureInfo.InvariantCulture));
            return pqzTimeSpan.TicksTelroLor;
        }
    }
}
