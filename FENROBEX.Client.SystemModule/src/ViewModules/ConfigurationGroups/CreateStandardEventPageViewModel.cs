/*
 * Holds the settings of one standard event for a wizard page. The event class is fixed at
 * construction and picks the default texts, the visible fields and their titles. WPF fetches
 * per-field errors through IDataErrorInfo. Most of those checks push freshly parsed values to
 * data-changed listeners and re-announce the class through the type-changed event, and changes to
 * Threshold, Hysteresis, CancelCondition or the transient type push the values too. Once IsValid
 * passes, GetConfigurationsContainer turns the text into typed parameters, merged with per-class
 * values from the Get_ helpers. Edit mode stops after the user-editable entries, while a new event
 * also gets class, predetection, activation, deactivation and cancel entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using DevExpress.Xpf.Charts;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.SystemModule.Events;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;
using TelroLor;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;


namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    /// <summary>
    /// NotificationObject supplies RaisePropertyChanged for the bound view. The IWizardPage region
    /// holds the page's location, step type and enabled flag. IDataErrorInfo sends each bound
    /// field's error lookup to GetValidationError. Most properties keep raw text, and conversion to
    /// numbers happens late, in the validators, in RaiseDataChanged and in
    /// GetConfigurationsContainer, each time with the invariant culture so that '.' is the decimal
    /// separator whatever the user's locale.
    /// </summary>
    public class CreateStandardEventPageViewModel : NotificationObject, IWizardPage, IDataErrorInfo
    {
        WizardPageLocation _pageLocation;
        /// <summary>
        /// These flags are set only while a duration re-raises its partner's validation, to stop
        /// the two re-raising each other.
        /// </summary>
        bool RPCfromMinDuration = false;
        bool RPCfromMaxDuration = false;
        /// <summary>
        /// Filled in the constructor with the nine characters that the EventName validator rejects.
        /// The same set is spelled out at the end of NOT_ALLOWED_CHAR_ERROR, so the list and the
        /// message text have to be changed together.
        /// </summary>
        private readonly List<string> _specialCharNotAllowed;
        /// <summary>
        /// Counted in UTF-16 chars, because the EventName validator compares String.Length and cuts
        /// the name with Substring.
        /// </summary>
        private const int MAX_CHARS_ALLOWED_EVENT_NAME = 100;

        /// <summary>
        /// Carries the parsed threshold, cancel condition, deactivation level, transient type,
        /// cancel swell and steady-state delta. RaiseDataChanged builds it only when a handler is
        /// attached.
        /// </summary>
        public event EventHandler<EventSettingsDataChangedEventArgs> EventSettingsDataChangedEvent;
        /// <summary>
        /// Carries only EventType. It is raised by the EventType setter and again at the end of
        /// most validation queries, so listeners hear about the class repeatedly even though it
        /// never changes after construction.
        /// </summary>
        public event EventHandler<EventSettingsTypeChangedEventArgs> EventSettingsTypeChangedEvent;

        // strings for title translation
        string _thresholdTitle, _hysteresisTitle, _cancelConditionTitle;
        /// <summary>
        /// Each TranslateOrSetDefault call runs once per instance as a field initializer, which the
        /// language runs before the constructor body, so the constructor and InitDefaultValues can
        /// already assign these strings to the title properties.
        /// </summary>
        readonly string THRESHOLD_TITLE_THRESHOLD =
            TranslationManager.Instance.TranslateOrSetDefault("Setup_CreateEvent_Threshold",
                "Threshold [% of Ref.]: ");

        readonly string THRESHOLD_TITLE_ENVELOPE =
            TranslationManager.Instance.TranslateOrSetDefault("Setup_CreateEvent_Envelope",
                "Envelope [% of Ref.]: ");

        /// <summary>
        /// This title and CANCEL_A_CANCEL_DIP share the same default English text but use different
        /// translation keys, so a translation can word the DIP cancel label differently from the
        /// general one.
        /// </summary>
        readonly string CANCEL_A_CANCEL_CONDITION =
            TranslationManager.Instance.TranslateOrSetDefault("Setup_CreateEvent_Cancel",
                "Cancel [% of Ref.]: ");

        readonly string CANCEL_A_CANCEL_DIP =
            TranslationManager.Instance.TranslateOrSetDefault("Setup_CreateEvent_CancelDIP",
                "Cancel [% of Ref.]: ");

        readonly string HYSTERESIS_TITLE_HYSTERESIS =
            TranslationManager.Instance.TranslateOrSetDefault("Setup_CreateEvent_Hysteresis",
                "Hysteresis [% of Ref.]: ");

        /// <summary>
        /// The start and end threshold titles are used only in the DIP branch of InitDefaultValues,
        /// where Threshold and Hysteresis take those roles.
        /// </summary>
        readonly string THRESHOLD_TITLE_START_THRESHOLD =
            TranslationManager.Instance.TranslateOrSetDefault("Setup_CreateEvent_StartThreshold",
                "Start threshold [% of Ref.]: ");

        readonly string HYSTERESIS_TITLE_END_THRESHOLD =
            TranslationManager.Instance.TranslateOrSetDefault("Setup_CreateEvent_EndThreshold",
                "End threshold [% of Ref.]: ");

        // Err messages
        readonly string MANDATORY_FIELD =
            TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_MandatoryField", "Mandatory field");
        /// <summary>
        /// Messages are translated once per instance. The ones holding {0} are filled later by
        /// string.Format with an upper bound computed from the current field values.
        /// </summary>
        readonly string THRESHOLD_NOT_IN_RANGE = TranslationManager.Instance.TranslateOrSetDefault(
            "Setup_CreateEvent_Validation_ThredholdNotInRange", "Threshold should be in range: [1..100]");
        /// <summary>
        /// Filled with the CancelSwell minus CancelCondition gap. Both the DIP threshold check and
        /// the DIP hysteresis check format this same message.
        /// </summary>
        readonly string THRESHOLD_NOT_IN_RANGE_RVC = TranslationManager.Instance.TranslateOrSetDefault(
            "Setup_CreateEvent_Validation_ThredholdNotInRangeRVC", "Threshold should be in range: [1..{0}]");
        readonly string DELTASS_NOT_IN_RANGE_RVC = TranslationManager.Instance.TranslateOrSetDefault(
            "Setup_CreateEvent_Validation_DeltaSSNotInRangeRVC", "Delta steady state should be in range: [0..{0}]");
        readonly string CANCEL_DIP_NOT_IN_RANGE = TranslationManager.Instance.TranslateOrSetDefault(
            "Setup_CreateEvent_Validation_CancelDipNotInRange", "Cancel DIP should be in range: [1..100]");
        readonly string CANCEL_SWELL_NOT_IN_RANGE = TranslationManager.Instance.TranslateOrSetDefault(
            "Setup_CreateEvent_Validation_CancelSwellNotInRange", "Cancel Swell should be in range: [100..1000]");
        readonly string ENVELOPE_NOT_IN_RANGE = TranslationManager.Instance.TranslateOrSetDefault(
            "Setup_CreateEvent_Validation_EnvelopeNotInRange", "Envelope should be in range: [1..100]");
        readonly string THRESHOLD_SWELL_MIN_VALUE = TranslationManager.Instance.TranslateOrSetDefault(
            "Setup_CreateEvent_Validation_ThredholdSwellMinValue", "Threshold should be at least 100");
        readonly string HYSTERESIS_NOT_IN_RANGE = TranslationManager.Instance.TranslateOrSetDefault(
            "Setup_CreateEvent_Validation_HysteresisNotInRange", "Hysteresis should be in range: [-100..100]");
        readonly string CANCELCONDITION_MAXVALUE_ERROR = TranslationManager.Instance.TranslateOrSetDefault(
            "Setup_CreateEvent_Validation_Swell_CancelConditionMaxValueError",
            "Cancel Condition cannot be bigger than 1000");
        readonly string CANCELCONDITION_MUST_BE_BIGGER_THAN_THRESHOLD = TranslationManager.Instance.TranslateOrSetDefault(
            "Setup_CreateEvent_Validation_CancelConditionMustBeBiggerThanThreshold",
            "Cancel Condition must be bigger than threshold");
         readonly string CANCELCONDITION_MINVALUE_ERROR = TranslationManager.Instance.TranslateOrSetDefault(
            "Setup_CreateEvent_Validation_DIP_CancelConditionMinValueError",
            "Cancel Condition must be at least 0");
        readonly string CANCELCONDITION_MUST_BE_LESS_THAN_THRESHOLD = TranslationManager.Instance.TranslateOrSetDefault(
            "Setup_CreateEvent_Validation_CancelConditionMustBeLessThanThreshold",
            "Cancel condition must be less than threshold");
        readonly string MINDURATION_BIGGER_THAN_MAXDURATION = TranslationManager.Instance.TranslateOrSetDefault(
            "Setup_CreateEvent_Validation_MinDurationBiggerThanMaxDuration",
            "Min duration must be smaller than max duration");
        readonly string THRESHOLD_CANNOT_BE_SMALLER_THAN_CANCEL = TranslationManager.Instance.TranslateOrSetDefault(
            "Setup_CreateEvent_Validation_ThresholdCannotBeSmallerThanCancel",
            "Threshold can't be smaller than cancel condition");
        /// <summary>
        /// The untranslated suffix lists the same characters as _specialCharNotAllowed after a
        /// colon and a line break, so the user sees them whatever language the leading text is in.
        /// </summary>
        readonly string NOT_ALLOWED_CHAR_ERROR = TranslationManager.Instance.TranslateOrSetDefault(
            "Common_AddTaskWizard_TaskNameCannotContainAnyOfTheFollowingCharacters",
            "Task name cannot contain any of the following characters")
                                                 + " :\n \\ / : * ? \" < > | ";

        /// <summary>
        /// The order inside matters. EventType must be set before InitDefaultValues, which branches
        /// on it, and the forbidden-character list is built before any validation can read it.
        /// </summary>
        public CreateStandardEventPageViewModel(EventClassEventConfigEnum eventClass)
        {
            IsEnabled = true;
            // _displayName is written directly, so no DisplayName change notification is raised
            // during construction.
            _displayName = TranslationManager.Instance.TranslateOrSetDefault(
                    "System_EventWizard_CreateStandardEvent_PageTitle", "Event configurations");
            PageType = PageStepType.Custom;
            // Setting EventType fires the type-changed event. Any handler attached later in this
            // constructor will not see this first event.
            EventType = eventClass;
            EventTypeTitle = eventClass.Description();
            _specialCharNotAllowed =
                new List<string> {"\\", "/", ":", "*", "?", "\"", "<", ">", "|"};
            // The setters called from InitDefaultValues try to raise the data-changed event, but
            // no handler can be attached yet. Listeners added after construction first see the
            // defaults on the next validation query or on the next change to a notifying field.
            InitDefaultValues();
        }

        /// <summary>
        /// Common defaults are set first, then overridden for each event type. The setters for
        /// Threshold, Hysteresis and CancelCondition raise the data-changed event on every
        /// assignment.
        /// </summary>
        private void InitDefaultValues()
        {
            // These common defaults are kept as-is by Sag and by every class without its own
            // branch below, such as the harmonic types. Values are stored as text with '.'
            // decimals, so the invariant-culture parsing everywhere else reads them back exactly.
            Reference = ReferenceTypeEnum.Rated;
            IsReferenceEnabled = false;
            Threshold = "90.0";
            Hysteresis = "2.0";
            CancelCondition = "3.0";
            CancelSwell = "110";
            // A tag of "1" passes ValidateByte and becomes byte 1 in the TaskTag entry.
            UserTag = "1";
            MinDuration = "10";
            MaxDuration = "60000";
            DeltaSteadyState = "0";

            // Only the transient-type, hysteresis, cancel-condition and duration visibility
            // setters notify the view. IsCancelSwellVisible and IsDeltatSteadyStateVisible are
            // plain fields, which is enough here because the constructor sets them before anything
            // can bind to the object.
            IsTransientTypeVisible = false;
            IsHysteresisVisible = true;
            IsCancelConditionVisible = true;
            IsCancelSwellVisible = false;
            IsMinDurationVisible = true;
            IsMaxDurationVisible = true;
            IsDeltatSteadyStateVisible = false;

            // The title setters raise no change notification, so the titles chosen during
            // construction are the ones a bound view shows.
            ThresholdTitle = THRESHOLD_TITLE_THRESHOLD;
            HysteresisTitle = HYSTERESIS_TITLE_HYSTERESIS;
            CancelConditionTitle = CANCEL_A_CANCEL_CONDITION;

            // Swell defaults give a threshold above 100 and a cancel condition above it, which
            // match the Swell validation rules.
            if (EventType == EventClassEventConfigEnum.Swell)
            {
                Threshold = "110.0";
                Hysteresis = "2.0";
                CancelCondition = "600.0";
            }
            else if (EventType == EventClassEventConfigEnum.Interruption)
            {
                // Interruption keeps hysteresis visible but hides cancel condition. Its
                // CancelCondition stays "3.0" and is not range-checked, because
                // ValidateCancelConditionRange has no Interruption branch.
                // GetConfigurationsContainer also leaves it out of every cancel entry for this
                // class.
                Threshold = "5.0";
                Hysteresis = "2.0";
                IsCancelConditionVisible = false;
                IsMaxDurationVisible = false;
                // Interruption hides the max duration field, so this preset value is always sent.
                MaxDuration = "2043514880";
            }
            else if (EventType == EventClassEventConfigEnum.DIP)
            {
                // For DIP the fields take other roles. Threshold is the start threshold and
                // Hysteresis the end threshold, and CancelCondition and CancelSwell set the range
                // for those and for DeltaSteadyState. The defaults 5, 2.5 and 0 all lie inside the
                // gap of 110 − 90 = 20.
                Threshold = "5.0";
                Hysteresis = "2.5";
                CancelCondition = "90.0";
                // MaxDuration is hidden for DIP but still sent through Get_Max_Time_N. MinDuration
                // stays "10" and is still validated against this 10000, although Get_Min_Time_N
                // sends a fixed 1 for DIP.
                MaxDuration = "10000";
                IsMinDurationVisible = false;
                IsMaxDurationVisible = false;
                IsCancelSwellVisible = true;
                IsDeltatSteadyStateVisible = true;
                CancelConditionTitle = CANCEL_A_CANCEL_DIP;
                ThresholdTitle = THRESHOLD_TITLE_START_THRESHOLD;
                HysteresisTitle = HYSTERESIS_TITLE_END_THRESHOLD;
            }
            else if (EventType == EventClassEventConfigEnum.Overvoltage
                || EventType == EventClassEventConfigEnum.Undervoltage
                || EventType == EventClassEventConfigEnum.Voltage_Dip
                )
            {
                // Overvoltage, Undervoltage and Voltage_Dip show the transient-level picker and
                // label Threshold as an envelope. A hysteresis of 0 is accepted here because these
                // classes go through ValidateFloatNumber rather than the non-zero check and have
                // no hysteresis range.
                IsTransientTypeVisible = true;
                Threshold = "80.0";
                Hysteresis = "0.0";
                IsHysteresisVisible = false;
                // This hidden value still goes through the MinDuration validators and is compared
                // against MaxDuration 60000, even though Get_Min_Time_N sends a fixed 1 for these
                // classes.
                MinDuration = "0.000001";
                IsMinDurationVisible = false;
                IsCancelConditionVisible = false;
                ThresholdTitle = THRESHOLD_TITLE_ENVELOPE;
            }
        }

        private String _displayName;
        public string ThresholdTitle
        {
            get { return _thresholdTitle; }
            set { _thresholdTitle = value; }
        }

        public string HysteresisTitle
        {
            get { return _hysteresisTitle; }
            set { _hysteresisTitle = value; }
        }

        public string CancelConditionTitle
        {
            get { return _cancelConditionTitle; }
            set { _cancelConditionTitle = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; RaisePropertyChanged("DisplayName"); }
        }

        private String _eventTypeTitle;
        public string EventTypeTitle
        {
            get { return _eventTypeTitle; }
            set { _eventTypeTitle = value; RaisePropertyChanged("EventTypeTitle"); }
        }

        private Boolean _isTransientTypeVisible;
        public bool IsTransientTypeVisible
        {
            get { return _isTransientTypeVisible; }
            set
            {
                _isTransientTypeVisible = value;
                RaisePropertyChanged("IsTransientTypeVisible");
            }
        }

        private Boolean _isCancelSwellVisible;
        /// <summary>
        /// Unlike most visibility flags this setter raises no PropertyChanged, so a later change
        /// would not reach a bound view.
        /// </summary>
        public bool IsCancelSwellVisible
        {
            get { return _isCancelSwellVisible; }
            set { _isCancelSwellVisible = value; }
        }

        private Boolean _isCancelConditionVisible;
        public bool IsCancelConditionVisible
        {
            get { return _isCancelConditionVisible; }
            set
            {
                _isCancelConditionVisible = value;
                RaisePropertyChanged("IsCancelConditionVisible");
            }
        }

        private Boolean _isMaxDurationVisible;
        public bool IsMaxDurationVisible
        {
            get { return _isMaxDurationVisible; }
            set
            {
                _isMaxDurationVisible = value;
                RaisePropertyChanged("IsMaxDurationVisible");
            }
        }

        private String _eventName;

        /// <summary>
        /// Besides the view, the EventName validator also calls this setter when it strips or
        /// truncates characters. Reading a validation error can therefore change this value.
        /// </summary>
        public String EventName
        {
            get { return _eventName; }
            set
            {
                _eventName = value;
                RaisePropertyChanged("EventName");
            }
        }

        private Boolean _isReferenceEnabled;
        public bool IsReferenceEnabled
        {
            get { return _isReferenceEnabled; }
            set
            {
                _isReferenceEnabled = value;
                RaisePropertyChanged("IsReferenceEnabled");
            }
        }

        private Single _activateDB;
        /// <summary>
        /// Read by Get_Activate_D_B for ChangeInIndependentMeasurements only. No code in this class
        /// assigns it, so it holds 0 unless a caller sets it.
        /// </summary>
        public float ActivateDB
        {
            get { return _activateDB; }
            set { _activateDB = value; }
        }

        private DeviationEqualityEnum _activateDOpA;
        /// <summary>
        /// Get_Activate_D_Op_A casts this to byte for ChangeInIndependentMeasurements, so the enum
        /// member's numeric value is what goes into ActivateDLogicA.
        /// </summary>
        public DeviationEqualityEnum ActivateDOpA
        {
            get { return _activateDOpA; }
            set { _activateDOpA = value; }
        }

        private DeviationEqualityEnum _activateDOpB;
        public DeviationEqualityEnum ActivateDOpB
        {
            get { return _activateDOpB; }
            set { _activateDOpB = value; }
        }

        private DeviationEqualityEnum _activeDOpLogic;
        public DeviationEqualityEnum ActiveDOpLogic
        {
            get { return _activeDOpLogic; }
            set { _activeDOpLogic = value; }
        }

        // for DIP
        private string deltaSteadyState;
        /// <summary>
        /// The setter raises neither PropertyChanged nor the data-changed event. Listeners see a
        /// new value on the next validation query or the next Threshold, Hysteresis or
        /// CancelCondition assignment, both of which run RaiseDataChanged.
        /// </summary>
        public string DeltaSteadyState
        {
            get { return deltaSteadyState; }
            set { deltaSteadyState = value; }
        }

        private bool isDeltaSteadyStateVisible;
        /// <summary>
        /// Like IsCancelSwellVisible, this flag is set only during construction and raises no
        /// change notification.
        /// </summary>
        public bool IsDeltatSteadyStateVisible
        {
            get { return isDeltaSteadyStateVisible; }
            set { isDeltaSteadyStateVisible = value; }
        }


        private string _threshold;
        /// <summary>
        /// An empty or null threshold reads as "0", so the zero check in validation sees "0" rather
        /// than an empty string.
        /// </summary>
        public string Threshold
        {
            get
            {
                if (!string.IsNullOrEmpty(_threshold))
                {
                    return _threshold;
                }
                return "0";
            }
            set
            {
                // PropertyChanged is raised before the data-changed event, and both run after the
                // field is stored, so handlers of either already read the new text.
                _threshold = value;
                RaisePropertyChanged("Threshold");
                RaiseDataChanged();
            }
        }

        // Hysteresis
        private string _hysteresis;
        /// <summary>
        /// The getter falls back to "0" just as Threshold does. For DIP the non-zero check
        /// therefore fails on an empty field, while other classes hand "0" to ValidateFloatNumber.
        /// </summary>
        public string Hysteresis
        {
            get
            {
                if (!string.IsNullOrEmpty(_hysteresis))
                {
                    return _hysteresis;
                }
                return "0";
            }
            set
            {
                _hysteresis = value;
                RaisePropertyChanged("Hysteresis");
                RaiseDataChanged();
            }
        }

        // Cancel condition
        private string _cancelCondition;
        /// <summary>
        /// Unlike Threshold and Hysteresis, this getter has no "0" fallback. Null or empty text
        /// reaches the validators and parsers unchanged, and the TryParse calls elsewhere then
        /// count it as not parsed and skip their comparisons.
        /// </summary>
        public string CancelCondition
        {
            get { return _cancelCondition; }
            set
            {
                _cancelCondition = value;
                RaisePropertyChanged("CancelCondition");
                RaiseDataChanged();
            }
        }

        private string _cancelSwell;
        /// <summary>
        /// Like DeltaSteadyState, this setter notifies nobody. Its value reaches listeners through
        /// RaiseDataChanged and the device through Get_Cancel_D_B, and it also sets the upper end
        /// of the DIP ranges.
        /// </summary>
        public string CancelSwell
        {
            get { return _cancelSwell; }
            set { _cancelSwell = value; }
        }

        private string _userTag;
        /// <summary>
        /// Checked by ValidateByte and converted with Convert.ToByte in GetConfigurationsContainer.
        /// The setter raises no notification.
        /// </summary>
        public string UserTag
        {
            get { return _userTag; }
            set { _userTag = value; }
        }

        private string _minDuration;
        /// <summary>
        /// Milliseconds as text. Neither duration setter notifies. Their errors are refreshed by
        /// the MinDuration and MaxDuration validators raising each other's PropertyChanged.
        /// </summary>
        public string MinDuration
        {
            get { return _minDuration; }
            set { _minDuration = value; }
        }

        private string _maxDuration;
        public string MaxDuration
        {
            get { return _maxDuration; }
            set { _maxDuration = value; }
        }

        private EventClassEventConfigEnum _eventType;
        public EventClassEventConfigEnum EventType
        {
            get { return _eventType; }
            // The type-changed event is raised here, but the defaults are not reset. Only the
            // constructor applies them for each type.
            set
            {
                _eventType = value;
                RaiseEventTypeChanged();
            }
        }

        private ReferenceTypeEnum _reference = ReferenceTypeEnum.Rated;
        /// <summary>
        /// Sent as the enum's byte value under ThresholdReferenceChoiceFlag and
        /// DeactivateReference, and for most new events also under Cancel_Swell_Reference. The
        /// setter raises nothing, and RaiseDataChanged does not pass it on.
        /// </summary>
        public ReferenceTypeEnum Reference
        {
            get { return _reference; }
            set { _reference = value; }
        }

        /// <summary>
        /// The list is built on every read, and nothing is cached in this class.
        /// </summary>
        public IEnumerable<ValueAndDescription> SupportedReferences
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<ReferenceTypeEnum>(); }
        }

        private EventTransientTypeEnum _selectedTransientType;
        /// <summary>
        /// Raises the data-changed event, since the transient type is one of its arguments, but no
        /// PropertyChanged. For Overvoltage it also chooses the class ID in GetEventClassID.
        /// </summary>
        public EventTransientTypeEnum SelectedTransientType
        {
            get { return _selectedTransientType; }
            set
            {
                _selectedTransientType = value;
                RaiseDataChanged();
            }
        }

        public IEnumerable<ValueAndDescription> SupportedTransientTypes
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<EventTransientTypeEnum>(); }
        }

        private Boolean _isMinDurationVisible;
        public bool IsMinDurationVisible
        {
            get { return _isMinDurationVisible; }
            set
            {
                _isMinDurationVisible = value;
                RaisePropertyChanged("IsMinDurationVisible");
            }
        }

        private Boolean _isHysteresisVisible;
        public bool IsHysteresisVisible
        {
            get { return _isHysteresisVisible; }
            set
            {
                _isHysteresisVisible = value;
                RaisePropertyChanged("IsHysteresisVisible");
            }
        }

        /// <summary>
        /// Values are parsed with the invariant culture and parse failures are ignored, so a bad
        /// entry reaches listeners as 0. GetConfigurationsContainer parses with the invariant
        /// culture as well.
        /// </summary>
        private void RaiseDataChanged()
        {
            // With no handler attached, nothing is parsed or computed at all.
            if (EventSettingsDataChangedEvent != null)
            {
                double threshold;
                Double.TryParse(Threshold, NumberStyles.Any, CultureInfo.InvariantCulture, out threshold);

                double cancel_Condition;
                Double.TryParse(CancelCondition, NumberStyles.Any, CultureInfo.InvariantCulture, out cancel_Condition);

                double cancel_swell;
                Double.TryParse(CancelSwell, NumberStyles.Any, CultureInfo.InvariantCulture, out cancel_swell);

                double delta_Steady_State;
                Double.TryParse(DeltaSteadyState, NumberStyles.Any, CultureInfo.InvariantCulture, out delta_Steady_State);

                // This sends the same deactivation value that is written to D_a_Value. For a Sag
                // with the defaults 90 and 2, that value is 92.
                double dbValueD = Get_Deactivate_D_A();

                // Arguments go in this order: threshold, cancel condition, deactivation level,
                // transient type, cancel swell, steady-state delta. With the DIP defaults that is
                // 5, 90, 2.5, the selected type, 110 and 0.
                EventSettingsDataChangedEvent(this, new EventSettingsDataChangedEventArgs(threshold, cancel_Condition, dbValueD, SelectedTransientType, cancel_swell, delta_Steady_State));
            }
        }

        private void RaiseEventTypeChanged()
        {
            if (EventSettingsTypeChangedEvent != null)
            {
                EventSettingsTypeChangedEvent(this, new EventSettingsTypeChangedEventArgs(EventType));
            }
        }

        #region IWizardPage implementation

        /// <summary>
        /// Set to true in the constructor. As an auto-property it raises no change notification.
        /// </summary>
        public bool IsEnabled { get; set; }

        public WizardPageLocation PageLocation
        {
            get { return _pageLocation; }
            set { _pageLocation = value; RaisePropertyChanged("PageLocation"); }
        }

        PageStepType _pageType;
        public PageStepType PageType { get { return _pageType; } set { _pageType = value; RaisePropertyChanged("PageType"); } }

        public void CleanUp() { }
        public void SaveData() { }

        /// <summary>
        /// Builds the parameter set sent to the device. In edit mode only the user-editable
        /// parameters are returned. A new event also gets the fixed class, predetection, activation
        /// and cancel parameters.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetConfigurationsContainer(bool isEditMode)
        {
            // Traced for a new Sag event with defaults: TaskTag 1, Threshold and UDefinition 90,
            // D_a_Value 92, the two time entries from 10 ms and 60000 ms, X codes
            // "STD_RMS_ISN_BHCYC_QSAMPLE_CH_#", and DeactivateReferenceValue 3.
            var configs = new ConfigurationParameterAndValueContainer();
            // Convert.ToByte throws on an empty tag or one above 255, so UserTag must pass
            // ValidateByte first.
            configs.AddParamWithValue(StandardConfigurationEnum.TaskTag, Convert.ToByte(UserTag));
            configs.AddParamWithValue(StandardConfigurationEnum.EventName, EventName);
            // Threshold and the duration fields are parsed here with float.Parse and throw on bad
            // text. Run IsValid before calling this method.
            configs.AddParamWithValue(StandardConfigurationEnum.Threshold, float.Parse(Threshold, NumberStyles.Any, CultureInfo.InvariantCulture));
            // UDefinition is set from Threshold here. For a new event it is set to 1 again further
            // down.
            configs.AddParamWithValue(StandardConfigurationEnum.UDefinition, float.Parse(Threshold, NumberStyles.Any, CultureInfo.InvariantCulture));
            configs.AddParamWithValue(StandardConfigurationEnum.D_a_Value, Get_Deactivate_D_A());
            configs.AddParamWithValue(StandardConfigurationEnum.STD_EV_MIN_TIME_N, Get_Min_Time_N());
            configs.AddParamWithValue(StandardConfigurationEnum.STD_EV_MAX_TIME_N, Get_Max_Time_N());
            // Reference goes out under both reference flags here, and for most new events again as
            // Cancel_Swell_Reference further down.
            configs.AddParamWithValue(StandardConfigurationEnum.ThresholdReferenceChoiceFlag, (byte)Reference);
            // Get_X_Code depends only on EventType, so the threshold and deactivation codes sent
            // here always match.
            configs.AddParamWithValue(StandardConfigurationEnum.Threshold_X_Code, Get_X_Code());
            configs.AddParamWithValue(StandardConfigurationEnum.DeactivateReference, (byte)Reference);
            configs.AddParamWithValue(StandardConfigurationEnum.STD_EV_DEACTIVATE_X_CODE, Get_X_Code());
            //cancel condition  

            if (EventType == EventClassEventConfigEnum.Sag
                || EventType == EventClassEventConfigEnum.Swell
                || EventType == EventClassEventConfigEnum.DIP
                )
                configs.AddParamWithValue(StandardConfigurationEnum.DeactivateReferenceValue, Convert.ToSingle(CancelCondition, CultureInfo.InvariantCulture));

            // if event is DIP
            if (EventType == EventClassEventConfigEnum.DIP)
            {
                // DIP adds its cancel-swell level and its steady-state delta. Both are parsed with
                // Single.Parse and throw on bad text.
                configs.AddParamWithValue(StandardConfigurationEnum.DeactivateReferenceValue_2, Get_Cancel_D_B());
                configs.AddParamWithValue(StandardConfigurationEnum.DeactivateVThreshold, Get_Deactivate_V_Value());
            }

            //if create edit event
            if (isEditMode)
            {
                // Edit mode stops here. EventClassID and the rest below are fixed when the event
                // is created and are not sent again.
                return configs;
            }
            //  add these if create event 

            configs.AddParamWithValue(StandardConfigurationEnum.EventClassID, GetEventClassID());
            // From here on the entries are creation parameters. Most are constants or per-class
            // lookups, and only a few lookups read user fields, mostly for DIP.
            configs.AddParamWithValue(StandardConfigurationEnum.ThresholdApplyRef, (byte)0);
            configs.AddParamWithValue(StandardConfigurationEnum.XCode_Event_Activate_V, Get_Activate_V_Code());
            configs.AddParamWithValue(StandardConfigurationEnum.Enable, (byte)1);
            configs.AddParamWithValue(StandardConfigurationEnum.UserAlarmLevel, (byte)0);
            configs.AddParamWithValue(StandardConfigurationEnum.AggregationInterval, (byte)0);
            configs.AddParamWithValue(StandardConfigurationEnum.STD_EV_EVENT_COUNT_PER_MINUTE_THRESHOLD, Get_Count_Per_Minute_Threshold());
            configs.AddParamWithValue(StandardConfigurationEnum.Event_ReportPreDetectCriteriaFlag, (byte)0);
            configs.AddParamWithValue(StandardConfigurationEnum.Event_OperationalDetectionPhase, (byte)0);
            configs.AddParamWithValue(StandardConfigurationEnum.Event_PreDetectID, (byte)0);
            configs.AddParamWithValue(StandardConfigurationEnum.Report_PreDetected_CriteriaFlag, (byte)1);
            // Codes come in groups. Sag, Swell, Interruption and the two general classes get 0,
            // DIP gets 1, each transient class gets its own value from 2 to 4, and the harmonic
            // classes get 5.
            configs.AddParamWithValue(StandardConfigurationEnum.SubEngTypeBitmap_ID, Get_Sub_Eng_Type());
            configs.AddParamWithValue(StandardConfigurationEnum.StartThresholdMethodFlag, (byte)0);
            configs.AddParamWithValue(StandardConfigurationEnum.StartMaximumFlag, (byte)0);
            // Harmonic classes send 7, ChangeInIndependentMeasurements sends 1, and every other
            // class sends 6.
            configs.AddParamWithValue(StandardConfigurationEnum.DuplicationFlag, Get_Duplication_Flag());
            configs.AddParamWithValue(StandardConfigurationEnum.MinDuplicateInterval_T, (uint)0);
            // With a zero minimum and uint.MaxValue as the maximum, the duplicate interval covers
            // the whole uint range.
            configs.AddParamWithValue(StandardConfigurationEnum.MaxDuplicateInterval_T, uint.MaxValue);
            configs.AddParamWithValue(StandardConfigurationEnum.DuplicateAction, (byte)0);

            // Sag, Swell, Interruption and DIP share one predetection code, and the three
            // transient classes share another.
            configs.AddParamWithValue(StandardConfigurationEnum.PredetectionReferenceMetricXCode, Get_Predetect_X_Code());
            configs.AddParamWithValue(StandardConfigurationEnum.OperationalDetectionPhaseFlag, (byte)1);
            // Only the transient classes add a DynamicPredetectionType entry. Other classes leave
            // the key out.
            if (EventType == EventClassEventConfigEnum.Overvoltage
                || EventType == EventClassEventConfigEnum.Undervoltage
                || EventType == EventClassEventConfigEnum.Voltage_Dip
                )
                configs.AddParamWithValue(StandardConfigurationEnum.DynamicPredetectionType, (byte)1);

            // DIP and the harmonic classes send 3.0 here, and all other classes send 1.0. The
            // predetection D threshold is 5.0 for DIP and 1.0 otherwise.
            configs.AddParamWithValue(StandardConfigurationEnum.PredetectionVThreshold, Get_Predetect_V_Value());
            configs.AddParamWithValue(StandardConfigurationEnum.PredetectionDThreshold, Get_Predetect_D_B());
            configs.AddParamWithValue(StandardConfigurationEnum.PredetectionDLogic, Get_Predetect_D_Op_B());
            // This second UDefinition entry follows the threshold-based one written above.
            configs.AddParamWithValue(StandardConfigurationEnum.UDefinition, 1f);
            configs.AddParamWithValue(StandardConfigurationEnum.STD_EV_EVENT_COUNT_PER_MINUTE_THRESHOLD, (uint)1);
            configs.AddParamWithValue(StandardConfigurationEnum.isActiveUDeviationVisibleFlag, (byte)0);
            // For DIP the activation sends the start threshold with operator codes A=0, B=0 and
            // logic 3. For Sag it sends 0 with A=1, B=1 and logic 0.
            configs.AddParamWithValue(StandardConfigurationEnum.ActivateDBValue, Get_Activate_D_B());
            configs.AddParamWithValue(StandardConfigurationEnum.ActivateDLogicA, Get_Activate_D_Op_A());
            configs.AddParamWithValue(StandardConfigurationEnum.ActivateDLogicB, Get_Activate_D_Op_B());
            configs.AddParamWithValue(StandardConfigurationEnum.ActivateDLogic, Get_Activate_D_Op_Logic());
            configs.AddParamWithValue(StandardConfigurationEnum.ActivateDTime_N, Get_Activate_D_Time_N());
            // XCode_Event_Deactivate_V takes the float from Get_Deactivate_V_Value, not a code
            // string. That is DeltaSteadyState for DIP and 1 for every other type.
            configs.AddParamWithValue(StandardConfigurationEnum.XCode_Event_Deactivate_V, Get_Deactivate_V_Value());
            configs.AddParamWithValue(StandardConfigurationEnum.DAValue, (uint)1);
            configs.AddParamWithValue(StandardConfigurationEnum.isDeactivateUDeviationVisibleFlag, (byte)0);
            // For DIP the deactivation sends the user's hysteresis with logic 2. Sag sends a fixed
            // 1.0 with logic 0.
            configs.AddParamWithValue(StandardConfigurationEnum.DeactivateDBValue, Get_Deactivate_D_B());
            configs.AddParamWithValue(StandardConfigurationEnum.DeactivateDLogicB, Get_Deactivate_D_Op_A());
            configs.AddParamWithValue(StandardConfigurationEnum.DeactivateDLogic, Get_Deactivate_D_Op_Logic());
            // The transient classes wait 10 here, and every other class waits 1.
            configs.AddParamWithValue(StandardConfigurationEnum.DeactivateDTime_N, Get_Deactivate_D_Time_N());

            // if event is not , interruption or transient events
            if (EventType != EventClassEventConfigEnum.Interruption
                && EventType != EventClassEventConfigEnum.Overvoltage
                && EventType != EventClassEventConfigEnum.Undervoltage
                && EventType != EventClassEventConfigEnum.Voltage_Dip)
            {
                // This block runs for every class except Interruption and the three transient
                // ones. The harmonic classes, UndefinedEvent and ChangeInIndependentMeasurements
                // therefore also send cancel entries built from CancelCondition, although only
                // Sag, Swell and DIP range-check it.
                configs.AddParamWithValue(StandardConfigurationEnum.DeactivateReferenceValue, Convert.ToSingle(CancelCondition, CultureInfo.InvariantCulture));

                configs.AddParamWithValue(StandardConfigurationEnum.XCode_Event_Cancel_Swell, Get_X_Code());
                configs.AddParamWithValue(StandardConfigurationEnum.Cancel_Swell_Reference, (byte)Reference);
                // SubEngineEnum.RMS.ToString() sends the member's name as text, not its number.
                configs.AddParamWithValue(StandardConfigurationEnum.Cancel_Swell_Sub_Eng, SubEngineEnum.RMS.ToString());
                // Cancel_Swell_Value takes CancelCondition, not CancelSwell. CancelSwell reaches
                // the device only through Get_Cancel_D_B, and only for DIP.
                configs.AddParamWithValue(StandardConfigurationEnum.Cancel_Swell_Value, Convert.ToSingle(CancelCondition, CultureInfo.InvariantCulture));

                configs.AddParamWithValue(StandardConfigurationEnum.Cancel_Swell_Interval_T, (uint)1);
                configs.AddParamWithValue(StandardConfigurationEnum.Cancel_Swell_OperationalDetectionPhasesFlag, (byte)0);
                // DIP sends its cancel-swell level and every other class sends 0. The operators
                // are A=1 and logic 3 for DIP, A=3 and logic 0 for Sag, and 0 otherwise.
                configs.AddParamWithValue(StandardConfigurationEnum.DeactivateDBValue_2, Get_Cancel_D_B());
                configs.AddParamWithValue(StandardConfigurationEnum.DeactivateDLogicA, Get_Cancel_D_op_A());
                configs.AddParamWithValue(StandardConfigurationEnum.DeactivateDLogicB, Get_Cancel_D_op_B());
                configs.AddParamWithValue(StandardConfigurationEnum.DeactivateDLogicC, Get_Cancel_D_op_Logic());
                configs.AddParamWithValue(StandardConfigurationEnum.DeactivateDTime_N_2, (long)1);
            }
            

            return configs;
        }

        /// <summary>
        /// For DIP this parses DeltaSteadyState with the invariant culture and throws on text that
        /// is not a number. Every other type gets 1.
        /// </summary>
        private float Get_Deactivate_V_Value()
        {
            if (EventType == EventClassEventConfigEnum.DIP)
            {
                return Single.Parse(DeltaSteadyState, NumberStyles.Any, CultureInfo.InvariantCulture);
            }
            return 1f;
        }

        /// <summary>
        /// Maps the class to the SubEngTypeBitmap_ID code. Unknown enum values fall back to 0, the
        /// same as Sag.
        /// </summary>
        private byte Get_Sub_Eng_Type()
        {
            switch (EventType)
            {
                case EventClassEventConfigEnum.Sag:
                case EventClassEventConfigEnum.Swell:
                case EventClassEventConfigEnum.Interruption:
                case EventClassEventConfigEnum.UndefinedEvent:
                case EventClassEventConfigEnum.ChangeInIndependentMeasurements:
                    {
                        return 0;
                    }
                case EventClassEventConfigEnum.DIP:
                    {
                        return 1;
                    }
                case EventClassEventConfigEnum.Overvoltage:
                    {
                        return 2;
                    }
                case EventClassEventConfigEnum.Undervoltage:
                    {
                        return 3;
                    }
                case EventClassEventConfigEnum.Voltage_Dip:
                    {
                        return 4;
                    }
                case EventClassEventConfigEnum.HarmonicVoltage:
                case EventClassEventConfigEnum.HarmonicCurrent:
                case EventClassEventConfigEnum.Interharmonic:
                    {
                        return 5;
                    }
                default:
                    {
                        return 0;
                    }
            }
        }

        /// <summary>
        /// The transient classes get a fixed code. Every other class gets an empty string, which is
        /// still added as the XCode_Event_Activate_V entry.
        /// </summary>
        private string Get_Activate_V_Code()
        {
            if (EventType == EventClassEventConfigEnum.Overvoltage
                || EventType == EventClassEventConfigEnum.Undervoltage
                || EventType == EventClassEventConfigEnum.Voltage_Dip)
            {
                return "STD_WAVEF_ISN_B1024SPC_QSAMPLE_CH_1";
            }
            return "";
        }

        private int Get_Count_Per_Minute_Threshold()
        {
            if (EventType == EventClassEventConfigEnum.Sag
                || EventType == EventClassEventConfigEnum.Swell
                || EventType == EventClassEventConfigEnum.Interruption
                || EventType == EventClassEventConfigEnum.DIP)
            {
                return 1500;
            }
            return 6000;
        }

        /// <summary>
        /// The transient types and DIP send a fixed minimum of 1 tick, because their minimum
        /// duration field is hidden.
        /// </summary>
        private long Get_Min_Time_N()
        {
            if (EventType == EventClassEventConfigEnum.Overvoltage
                || EventType == EventClassEventConfigEnum.Undervoltage
                || EventType == EventClassEventConfigEnum.Voltage_Dip
                || EventType == EventClassEventConfigEnum.DIP)
            {
                return 1;
            }
            else
            {
                // MinDuration is given in milliseconds and converted to PQZ ticks. With the
                // default of 10 ms, this is the tick count that PQZTimeSpan gives for 10 ms.
                return (PQZTimeSpan.FromMilliseconds(Convert.ToDouble(float.Parse(MinDuration, NumberStyles.Any, CultureInfo.InvariantCulture)))).TicksTelroLor;
            }
        }
        /// <summary>
        /// Interruption hides the max duration field and sends its preset value, 2043514880 ms,
        /// through this same conversion.
        /// </summary>
        private long Get_Max_Time_N()
        {
            // The text is parsed as float and widened to double, so the value keeps only float
            // precision before the tick conversion. float.Parse throws on bad text, which is why
            // IsValid must pass first.
            return (PQZTimeSpan.FromMilliseconds(Convert.ToDouble(float.Parse(MaxDuration, NumberStyles.Any, CultureInfo.InvariantCulture)))).TicksTelroLor;
        }

        /// <summary>
        /// Only Overvoltage, Undervoltage and Voltage_Dip get 10. Every listed class and any
        /// unknown value get 1.
        /// </summary>
        private long Get_Deactivate_D_Time_N()
        {
            switch (EventType)
            {
                case EventClassEventConfigEnum.Sag:
                case EventClassEventConfigEnum.Interruption:
                case EventClassEventConfigEnum.DIP:
                case EventClassEventConfigEnum.UndefinedEvent:
                case EventClassEventConfigEnum.ChangeInIndependentMeasurements:
                case EventClassEventConfigEnum.Swell:
                case EventClassEventConfigEnum.HarmonicVoltage:
                case EventClassEventConfigEnum.HarmonicCurrent:
                case EventClassEventConfigEnum.Interharmonic:
                    {
                        return 1;
                    }
                case EventClassEventConfigEnum.Overvoltage:
                case EventClassEventConfigEnum.Undervoltage:
                case EventClassEventConfigEnum.Voltage_Dip:

                    {
                        return 10;
                    }
                default:
                    {
                        return 1;
                    }
            }
        }

        /// <summary>
        /// An Overvoltage event gets a class ID that depends on the chosen transient level.
        /// Level_1_A1 shares ID 30015 with Voltage_Dip, and any other level shares 30016 with
        /// Undervoltage.
        /// </summary>
        private ushort GetEventClassID()
        {
            switch (EventType) 
            {
                case EventClassEventConfigEnum.Sag: { return 30000; }
                case EventClassEventConfigEnum.Swell:   {    return 30001;}
                case EventClassEventConfigEnum.Interruption: {return 30002;}
                case EventClassEventConfigEnum.DIP:   {  return 30013;}
                case EventClassEventConfigEnum.Overvoltage:
                    // Level_1_A keeps an ID of its own. The ID follows whatever
                    // SelectedTransientType holds when the container is built.
                    if (SelectedTransientType == EventTransientTypeEnum.Level_1_A)
                    {
                        return 30003;
                    }
                    else if (SelectedTransientType == EventTransientTypeEnum.Level_1_A1)
                    {
                        return 30015;
                    }
                    else
                    {
                        return 30016;
                    }
                case EventClassEventConfigEnum.Undervoltage: {return 30016;}
                case EventClassEventConfigEnum.Voltage_Dip:   {return 30015;}
                case EventClassEventConfigEnum.UndefinedEvent:   { return 0;}
                case EventClassEventConfigEnum.HarmonicVoltage: {return 30020;}
                case EventClassEventConfigEnum.HarmonicCurrent:  {return 30021;}
                case EventClassEventConfigEnum.Interharmonic:   {return 30022;}
                case EventClassEventConfigEnum.ChangeInIndependentMeasurements: { return 40000; } 
                default:
                    {
                        return 0;
                    }
            }
        }

        /// <summary>
        /// DIP gets logic code 3, and every other class gets 0.
        /// </summary>
        private byte Get_Cancel_D_op_Logic()
        {
            return (byte)(EventType == EventClassEventConfigEnum.DIP ? 3 : 0);
        }

        /// <summary>
        /// Every class, DIP included, gets 0.
        /// </summary>
        private byte Get_Cancel_D_op_B()
        {
            switch (EventType)
            {
                case EventClassEventConfigEnum.DIP:
                    {
                        return 0;
                    }
                default:
                    {
                        return 0;
                    }
            }
        }

        /// <summary>
        /// DIP gets 1, Sag gets 3, and every other class gets 0. This feeds DeactivateDLogicA in
        /// the cancel block.
        /// </summary>
        private byte Get_Cancel_D_op_A()
        {
            switch (EventType)
            {
                case EventClassEventConfigEnum.DIP:
                    {
                        return 1;
                    }
                case EventClassEventConfigEnum.Sag:
                    {
                        return 3;
                    }
                default:
                    {
                        return 0;
                    }
            }
        }

        /// <summary>
        /// DIP sends its cancel-swell level, 110 by default, and throws if the text cannot be
        /// parsed. All other types send 0.
        /// </summary>
        private float Get_Cancel_D_B()
        {
            switch (EventType)
            {
                case EventClassEventConfigEnum.DIP:
                    {
                        return Single.Parse(CancelSwell, NumberStyles.Any, CultureInfo.InvariantCulture);
                    }
                default:
                    {
                        return 0.0f;
                    }
            }
        }

        /// <summary>
        /// DIP combines its deactivation conditions with logic code 2, and all other classes use 0.
        /// </summary>
        private byte Get_Deactivate_D_Op_Logic()
        {
            switch (EventType)
            {
                case EventClassEventConfigEnum.DIP:
                    {
                        return 2;
                    }
                default:
                    {
                        return 0;
                    }
            }
        }

        /// <summary>
        /// Sag and Interruption get 0. Swell, DIP, the transient classes and the harmonic classes
        /// get 1, and the general classes and unknown values get 0.
        /// </summary>
        private byte Get_Deactivate_D_Op_A()
        {
            switch (EventType)
            {
                case EventClassEventConfigEnum.Sag:
                case EventClassEventConfigEnum.Interruption:
                    {
                        return 0;
                    }
                case EventClassEventConfigEnum.Swell:
                case EventClassEventConfigEnum.DIP:
                case EventClassEventConfigEnum.Overvoltage:
                case EventClassEventConfigEnum.Undervoltage:
                case EventClassEventConfigEnum.Voltage_Dip:
                case EventClassEventConfigEnum.HarmonicVoltage:
                case EventClassEventConfigEnum.HarmonicCurrent:
                case EventClassEventConfigEnum.Interharmonic:
                    {
                        return 1;
                    }
                default:
                    {
                        return 0;
                    }
            }
        }

        /// <summary>
        /// Only DIP sends the user's hysteresis here. Every other type gets a fixed value.
        /// </summary>
        private float Get_Deactivate_D_B()
        {
            // TryParse leaves 0 on failure, so for DIP an unparsable hysteresis is sent as 0
            // instead of throwing.
            float hysteresisValue = 0;
            Single.TryParse(Hysteresis, NumberStyles.Any, CultureInfo.InvariantCulture, out hysteresisValue);
            switch (EventType)
            {
                case EventClassEventConfigEnum.Sag:
                case EventClassEventConfigEnum.Swell:
                case EventClassEventConfigEnum.Interruption:
                case EventClassEventConfigEnum.Voltage_Dip:
                case EventClassEventConfigEnum.UndefinedEvent:
                    {
                        return 1.0f;
                    }
                case EventClassEventConfigEnum.DIP:
                    {
                        return hysteresisValue;
                    }
                case EventClassEventConfigEnum.Overvoltage:
                case EventClassEventConfigEnum.Undervoltage:
                case EventClassEventConfigEnum.ChangeInIndependentMeasurements:
                    {
                        return 0.0f;
                    }
                case EventClassEventConfigEnum.HarmonicVoltage:
                case EventClassEventConfigEnum.HarmonicCurrent:
                case EventClassEventConfigEnum.Interharmonic:
                    {
                        return 10f;
                    }
                default:
                    {
                        return 0.0f;
                    }
            }
        }

        /// <summary>
        /// This computes the deactivation level from Threshold and Hysteresis, treating an
        /// unparsable field as 0. Sag and Interruption add them, so 90 and 2 give 92. Swell
        /// subtracts, so 110 and 2 give 108. DIP sends the hysteresis alone, so 2.5 gives 2.5.
        /// </summary>
        private float Get_Deactivate_D_A()
        {
            float thresholdValue = 0;
            float hysteresisValue = 0;
            Single.TryParse(Threshold, NumberStyles.Any, CultureInfo.InvariantCulture, out thresholdValue);
            Single.TryParse(Hysteresis, NumberStyles.Any, CultureInfo.InvariantCulture, out hysteresisValue);
            switch (EventType)
            {
                case EventClassEventConfigEnum.Sag:
                    {
                        return thresholdValue + hysteresisValue;
                    }
                case EventClassEventConfigEnum.Swell:
                    {
                        return thresholdValue - hysteresisValue;
                    }
                case EventClassEventConfigEnum.Interruption:
                    {
                        return thresholdValue + hysteresisValue;
                    }
                case EventClassEventConfigEnum.DIP:
                    {
                        return hysteresisValue;
                    }
                case EventClassEventConfigEnum.UndefinedEvent:
                case EventClassEventConfigEnum.Overvoltage:
                case EventClassEventConfigEnum.Undervoltage:
                case EventClassEventConfigEnum.Voltage_Dip:
                case EventClassEventConfigEnum.ChangeInIndependentMeasurements:
                case EventClassEventConfigEnum.HarmonicVoltage:
                case EventClassEventConfigEnum.HarmonicCurrent:
                case EventClassEventConfigEnum.Interharmonic:
                default:
                    {
                        return thresholdValue + hysteresisValue;
                    }
            }
        }

        /// <summary>
        /// The transient classes get the same fixed code as Get_Activate_V_Code. Every other class
        /// and unknown values get "NA".
        /// </summary>
        private string Get_Deactivate_V_Code()
        {
            switch (EventType)
            {
                case EventClassEventConfigEnum.Overvoltage:
                case EventClassEventConfigEnum.Undervoltage:
                case EventClassEventConfigEnum.Voltage_Dip:

                    {
                        return "STD_WAVEF_ISN_B1024SPC_QSAMPLE_CH_1";
                    }
                case EventClassEventConfigEnum.Sag:
                case EventClassEventConfigEnum.Interruption:
                case EventClassEventConfigEnum.DIP:
                case EventClassEventConfigEnum.HarmonicVoltage:
                case EventClassEventConfigEnum.HarmonicCurrent:
                case EventClassEventConfigEnum.Interharmonic:
                case EventClassEventConfigEnum.UndefinedEvent:
                case EventClassEventConfigEnum.Swell:
                case EventClassEventConfigEnum.ChangeInIndependentMeasurements:
                default:
                    {
                        return "NA";
                    }
            }
        }

        /// <summary>
        /// DIP activation time is 1e9 ticks. Every other type uses 1.
        /// </summary>
        private long Get_Activate_D_Time_N()
        {
            switch (EventType)
            {
                case EventClassEventConfigEnum.DIP:
                    {
                        return (long)1e9;
                    }
                default:
                    {
                        return 1;
                    }
            }
        }

        private byte Get_Activate_D_Op_Logic()
        {
            switch (EventType)
            {
                case EventClassEventConfigEnum.DIP:
                    {
                        return 3;
                    }
                default:
                    {
                        return 0;
                    }
            }
        }

        private byte Get_Activate_D_Op_B()
        {
            switch (EventType)
            {
                case EventClassEventConfigEnum.DIP:
                    {
                        return 0;
                    }
                default:
                    {
                        return 1;
                    }
            }
        }

        private byte Get_Activate_D_Op_A()
        {
            // Sag and Interruption get 1 and the transient classes get 2. Swell, DIP, the harmonic
            // classes and UndefinedEvent get 0.
            switch (EventType)
            {
                case EventClassEventConfigEnum.Swell:
                case EventClassEventConfigEnum.DIP:
                case EventClassEventConfigEnum.HarmonicVoltage:
                case EventClassEventConfigEnum.HarmonicCurrent:
                case EventClassEventConfigEnum.Interharmonic:
                    {
                        return 0;
                    }
                case EventClassEventConfigEnum.Sag:
                case EventClassEventConfigEnum.Interruption:
                    {
                        return 1;
                    }
                case EventClassEventConfigEnum.Overvoltage:
                case EventClassEventConfigEnum.Undervoltage:
                case EventClassEventConfigEnum.Voltage_Dip:
                    {
                        return 2;
                    }
                case EventClassEventConfigEnum.UndefinedEvent:
                    {
                        return 0;
                    }
                // Only this type takes its operator from the ActivateDOpA property. Every other
                // type uses a fixed code.
                case EventClassEventConfigEnum.ChangeInIndependentMeasurements:
                    {
                        return (byte)ActivateDOpA;
                    }
                default:
                    {
                        return 0;
                    }
            }
        }

        /// <summary>
        /// For DIP the start threshold is parsed and throws on bad text.
        /// ChangeInIndependentMeasurements uses ActivateDB, which is never set on this page.
        /// </summary>
        private float Get_Activate_D_B()
        {
            switch (EventType)
            {
                case EventClassEventConfigEnum.DIP:
                    {
                        return Single.Parse(Threshold, NumberStyles.Any, CultureInfo.InvariantCulture);
                    }
                case EventClassEventConfigEnum.ChangeInIndependentMeasurements:
                    {
                        return ActivateDB;
                    }
                default:
                    {
                        return 0.0f;
                    }
            }
        }

        /// <summary>
        /// DIP gets 3 and every other class gets 0, the same split as the activation logic.
        /// </summary>
        private byte Get_Predetect_D_Op_Logic()
        {
            switch (EventType)
            {
                case EventClassEventConfigEnum.DIP:
                    {
                        return 3;
                    }
                default:
                    {
                        return 0;
                    }
            }
        }

        /// <summary>
        /// Always 0, whatever the class.
        /// </summary>
        private byte Get_Predetect_D_Op_B()
        {
            return (byte)0;
        }

        private byte Get_Predetect_D_Op_A()
        {
            // Sag, Swell, Voltage_Dip and the harmonic classes get 1. Interruption, Overvoltage
            // and Undervoltage get 2, and DIP and the rest get 0.
            switch (EventType)
            {
                case EventClassEventConfigEnum.Sag:
                case EventClassEventConfigEnum.Swell:
                case EventClassEventConfigEnum.Voltage_Dip:
                case EventClassEventConfigEnum.HarmonicVoltage:
                case EventClassEventConfigEnum.HarmonicCurrent:
                case EventClassEventConfigEnum.Interharmonic:
                    {
                        return 1;
                    }
                case EventClassEventConfigEnum.Interruption:
                case EventClassEventConfigEnum.Overvoltage:
                case EventClassEventConfigEnum.Undervoltage:
                    {
                        return 2;
                    }
                case EventClassEventConfigEnum.DIP:
                    {
                        return 0;
                    }
                case EventClassEventConfigEnum.UndefinedEvent:
                case EventClassEventConfigEnum.ChangeInIndependentMeasurements:
                default:
                    {
                        return 0;
                    }
            }
        }

        private float Get_Predetect_D_B()
        {
            // DIP gets 5.0, and every other class gets 1.0.
            switch (EventType)
            {
                case EventClassEventConfigEnum.DIP:
                    {
                        return 5.0f;
                    }
                default:
                    {
                        return 1.0f;
                    }
            }
        }

        /// <summary>
        /// Builds a multi-channel code for the harmonic range. For example, 0, 34 and Sync19Cycles
        /// give "MULTI_STD_HRMSINCYC_0:34_Sync19Cycles_BHCYC_QMIN_CH_#", assuming the enum name
        /// prints as written.
        /// </summary>
        private string CreateXCodeByHarmonicRange(int fromHarmonic, int toHarmonic, IntervalSynchronized synch)
        {
            return "MULTI_STD_HRMSINCYC_" + fromHarmonic.ToString() + ":" + toHarmonic.ToString()
                + "_" + synch.ToString() + "_BHCYC_QMIN_CH_#";
        }

        private float Get_Predetect_V_Value()
        {
            switch (EventType)
            {
                case EventClassEventConfigEnum.Sag:
                case EventClassEventConfigEnum.Interruption:
                case EventClassEventConfigEnum.Overvoltage:
                case EventClassEventConfigEnum.Undervoltage:
                case EventClassEventConfigEnum.Voltage_Dip:
                    {
                        return 1.0f;
                    }
                case EventClassEventConfigEnum.DIP:
                case EventClassEventConfigEnum.HarmonicVoltage:
                case EventClassEventConfigEnum.HarmonicCurrent:
                case EventClassEventConfigEnum.Interharmonic:
                    {
                        return 3.0f;
                    }
                case EventClassEventConfigEnum.Swell:
                case EventClassEventConfigEnum.UndefinedEvent:
                case EventClassEventConfigEnum.ChangeInIndependentMeasurements:
                default:
                    {
                        return 1.0f;
                    }
            }
        }

        private string Get_Predetect_X_Code()
        {

            switch (EventType)
            {
                // ChangeInIndependentMeasurements and unknown values send the invalid-type marker
                // text itself as their predetection code.
                case EventClassEventConfigEnum.Sag:
                case EventClassEventConfigEnum.Swell:
                case EventClassEventConfigEnum.Interruption:
                case EventClassEventConfigEnum.DIP:
                    {
                        return "STD_RMS_IS1MIN_BHCYC_QMIN_CH_#";
                    }
                case EventClassEventConfigEnum.Overvoltage:
                case EventClassEventConfigEnum.Undervoltage:
                case EventClassEventConfigEnum.Voltage_Dip:
                    {
                        return "STD_WAVEH_IS1MIN_BCYC_QMAX_CH_#";
                    }
                // UndefinedEvent and HarmonicVoltage share the harmonic predetection code over
                // harmonics 0 to 34 with 11-cycle sync. The measurement code uses 19-cycle sync.
                case EventClassEventConfigEnum.UndefinedEvent:
                case EventClassEventConfigEnum.HarmonicVoltage:
                    {
                        int fromHarmonic = 0;
                        int toHarmonic = 34;
                        return CreateXCodeByHarmonicRange(fromHarmonic, toHarmonic, IntervalSynchronized.Sync11Cycles);
                    }
                case EventClassEventConfigEnum.HarmonicCurrent:
                    {
                        return "STD_THD_IS1MIN_BHCYC_QMIN_CH_#";
                    }
                case EventClassEventConfigEnum.Interharmonic:
                    {
                        return "STD_TDD_IS1MIN_BHCYC_QMIN_CH_#";
                    }
                case EventClassEventConfigEnum.ChangeInIndependentMeasurements:
                default:
                    {
                        return "GET_PRED_X_CODE_INVALID_EVENT_TYPE";
                    }
            }
        }

        private string Get_X_Code()
        {
            switch (EventType)
            {
                // For a new event this code is sent up to three times, as the threshold,
                // deactivation and cancel-swell codes. In edit mode it is sent twice.
                case EventClassEventConfigEnum.Sag:
                case EventClassEventConfigEnum.Swell:
                case EventClassEventConfigEnum.Interruption:
                case EventClassEventConfigEnum.DIP:
                    {
                        return "STD_RMS_ISN_BHCYC_QSAMPLE_CH_#";
                    }
                case EventClassEventConfigEnum.Overvoltage:
                case EventClassEventConfigEnum.Undervoltage:
                case EventClassEventConfigEnum.Voltage_Dip:
                    {
                        return "STD_WAVEH_ISN_B1024SPC_QSAMPLE_CH_#";
                    }
                case EventClassEventConfigEnum.HarmonicVoltage:
                    {
                        int fromHarmonic = 0;
                        int toHarmonic = 34;
                        return CreateXCodeByHarmonicRange(fromHarmonic, toHarmonic, IntervalSynchronized.Sync19Cycles);
                    }
                case EventClassEventConfigEnum.HarmonicCurrent:
                    {
                        return "STD_THD_ISN_BHCYC_QSAMPLE_CH_#";
                    }
                case EventClassEventConfigEnum.Interharmonic:
                    {
                        return "STD_TDD_ISN_BHCYC_QSAMPLE_CH_#";
                    }
                // UndefinedEvent and ChangeInIndependentMeasurements send an empty code. Other
                // values not listed get the invalid-type marker.
                case EventClassEventConfigEnum.UndefinedEvent:
                case EventClassEventConfigEnum.ChangeInIndependentMeasurements:
                    {
                        return "";
                    }
                default:
                    {
                        return "GET_X_CODE_INVALID_EVENT_TYPE";
                    }
            }
        }

        private byte Get_Duplication_Flag()
        {
            // The voltage classes, UndefinedEvent and unknown values all get 6. The harmonic
            // classes get 7 and ChangeInIndependentMeasurements gets 1.
            switch (EventType)
            {
                case EventClassEventConfigEnum.Sag:
                case EventClassEventConfigEnum.Swell:
                case EventClassEventConfigEnum.Interruption:
                case EventClassEventConfigEnum.DIP:
                case EventClassEventConfigEnum.Overvoltage:
                case EventClassEventConfigEnum.Undervoltage:
                case EventClassEventConfigEnum.Voltage_Dip:
                    {
                        return 6;
                    }
                case EventClassEventConfigEnum.UndefinedEvent:
                    {
                        return 6;
                    }
                case EventClassEventConfigEnum.HarmonicVoltage:
                case EventClassEventConfigEnum.HarmonicCurrent:
                case EventClassEventConfigEnum.Interharmonic:
                    {
                        return 7;
                    }
                case EventClassEventConfigEnum.ChangeInIndependentMeasurements:
                    {
                        return 1;
                    }
                default:
                    {
                        return 6;
                    }
            }
        }

        #endregion

        #region IDataErrorInfo members

        string IDataErrorInfo.Error
        {
            // There is no object-level error; each error is reported per property.
            get { return null; }
        }

        /// <summary>
        /// This is an explicit interface member, so WPF reaches it through IDataErrorInfo. Code
        /// inside the class calls GetValidationError directly.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }

        /// <summary>
        /// This runs every validator, so calling it also trims and cleans EventName and raises the
        /// change events.
        /// </summary>
        public bool IsValid()
        {
            // Stops at the first failing field, so later names in ValidatedProperties are not
            // checked then. EventName comes first, so its clean-up always runs. Each field checked
            // also raises both notification events.
            foreach (string property in ValidatedProperties)
                if (GetValidationError(property) != null)
                    return false;
            return true;
        }

        string GetValidationError(string propertyName)
        {
            // Only property names listed in ValidatedProperties are checked. Any other name yields
            // no error and raises no events.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName)
            {
                case "EventName":
                    {
                        // An empty name breaks out with MANDATORY_FIELD and still reaches the
                        // notification events at the end.
                        error = string.IsNullOrEmpty(EventName) ? MANDATORY_FIELD : null;
                        if (!String.IsNullOrEmpty(error))
                        {
                            break;
                        }
                        foreach (string notAllowed in _specialCharNotAllowed)
                        {
                            if (EventName.Contains(notAllowed))
                            {
                                // Returning here skips the two notification events at the end of
                                // the method. For example, "A/B" is rejected because of '/'.
                                return NOT_ALLOWED_CHAR_ERROR;
                            }
                        }
                        // The characters ^, ~ and - are removed from the name without an error
                        // message. The cleaned name is written back, so the bound text box changes
                        // while the user is typing.
                        var newEventName = EventName.Replace(@"^", "");
                        newEventName = newEventName.Replace("~", "");
                        newEventName = newEventName.Replace("-", "");
                        // For example, "Sag-1~" becomes "Sag1". The setter stores the cleaned text
                        // before the length check below reads it.
                        if (!(newEventName.Equals(EventName)))
                        {
                            EventName = newEventName;
                            RaisePropertyChanged("EventName");
                        }
                        // Names longer than MAX_CHARS_ALLOWED_EVENT_NAME are cut to 100 characters
                        // here rather than reported. Validation therefore returns no error for a
                        // name that is too long.
                        if (EventName.Length > MAX_CHARS_ALLOWED_EVENT_NAME)
                        {
                            // Substring keeps characters 0 to 99, so a 120-character name loses
                            // its last 20.
                            EventName = EventName.Substring(0, MAX_CHARS_ALLOWED_EVENT_NAME);
                            RaisePropertyChanged("EventName");
                        }
                        break;
                    }
                case "Threshold":
                    // Threshold is checked first for a non-empty, non-zero number, then for its
                    // range, then against the cancel condition. Each later check relies on the
                    // text having parsed.
                    error = CommonChartUtils.ValidateFloatNumberEmptyOrZero(Threshold);
                    if (string.IsNullOrEmpty(error))
                    {
                        error = ValidateThresholdRange();
                        if (string.IsNullOrEmpty(error))
                            error = ValidateThresholdComparedToCancel();
                    }
                    break;
                case "CancelCondition":
                    // The range check compares against Threshold, and the Threshold case compares
                    // against the cancel condition in turn. The Sag and Swell ordering rules are
                    // therefore checked from both fields.
                    error = CommonChartUtils.ValidateFloatNumber(CancelCondition);
                    if (string.IsNullOrEmpty(error))
                    {
                        error = ValidateCancelConditionRange();

                    }
                    break;
                case "Hysteresis":
                    // For DIP, hysteresis is an end threshold and may not be empty or zero. Other
                    // types accept a zero hysteresis.
                    if (EventType == EventClassEventConfigEnum.DIP)
                    {
                        error = CommonChartUtils.ValidateFloatNumberEmptyOrZero(Hysteresis);
                    } else
                    {
                        error = CommonChartUtils.ValidateFloatNumber(Hysteresis);
                    }
                    
                    if (string.IsNullOrEmpty(error))
                    {
                        error = ValidateHysteresisRange();

                    }
                    break;
                case "UserTag":
                    // The tag must be a whole byte. "256" and "1.5" fail, while " 7 " passes,
                    // since Byte.TryParse allows surrounding spaces by default and Convert.ToByte
                    // accepts them too.
                    error = ValidateByte(UserTag);
                    break;
                case "MinDuration":
                    error = CommonChartUtils.ValidateFloatNumberEmptyOrZero(MinDuration);
                    if (string.IsNullOrEmpty(error))
                    {
                        error = ValidateMinSmallerThanMax();
                    }

                    // Validating MinDuration re-raises MaxDuration so its error refreshes too, and
                    // the reverse holds as well. The two RPCfrom flags stop each property
                    // re-raising the other in an endless loop while WPF re-queries the errors.
                    // Keep them set only around the RaisePropertyChanged call.
                    if (RPCfromMaxDuration == false)
                    {
                        RPCfromMinDuration = true;
                        RaisePropertyChanged("MaxDuration");
                        RPCfromMinDuration = false;
                    }
                    break;
                case "MaxDuration":
                    error = CommonChartUtils.ValidateFloatNumberEmptyOrZero(MaxDuration);
                    if (string.IsNullOrEmpty(error))
                    {
                        // For example, MinDuration 70000 with MaxDuration 60000 makes both fields
                        // show MINDURATION_BIGGER_THAN_MAXDURATION. Equal values pass, because
                        // only a strictly larger minimum fails.
                        error = ValidateMinSmallerThanMax();
                    }

                    if (RPCfromMinDuration == false)
                    {
                        RPCfromMaxDuration = true;
                        RaisePropertyChanged("MinDuration");
                        RPCfromMaxDuration = false;
                    }
                    break;
                case "CancelSwell":
                    error = CommonChartUtils.ValidateFloatNumber(CancelSwell);
                    if (string.IsNullOrEmpty(error))
                    {
                        // For DIP the value must lie between 100 and 1000 inclusive. Other classes
                        // only have to pass ValidateFloatNumber.
                        error = ValidateCancelSwellRange();
                    }
                    break;
                case "DeltaSteadyState":
                    error = CommonChartUtils.ValidateFloatNumber(DeltaSteadyState);
                    if (string.IsNullOrEmpty(error))
                    {
                        // The DIP range depends on CancelSwell and CancelCondition, so this error
                        // reflects those fields as they are when the query runs.
                        error = ValidateDeltaSSRange();
                    }
                    break;
            }

            // Every validation query also raises both notification events. Listeners are refreshed
            // each time WPF asks for an error, even when no value has changed.
            RaiseDataChanged();
            RaiseEventTypeChanged();

            return error;
        }
        
        private string ValidateCancelSwellRange()
        {
            string result = null;
            if (EventType == EventClassEventConfigEnum.DIP)
            {
                // The default 110 passes. The bounds are inclusive, so 100 and 1000 pass while 99
                // fails.
                float cancelSwellVal = float.Parse(CancelSwell, NumberStyles.Any, CultureInfo.InvariantCulture);
                if (cancelSwellVal < 100 || cancelSwellVal > 1000)
                {
                    result = CANCEL_SWELL_NOT_IN_RANGE;
                }
            }
            return result;
        }

        /// <summary>
        /// For DIP, the steady-state delta must lie between 0 and the gap from CancelCondition up
        /// to CancelSwell. With the defaults 110 and 90, that range is 0 to 20. The check is
        /// skipped if either bound cannot be parsed.
        /// </summary>
        private string ValidateDeltaSSRange()
        {
            string result = null;
            if (EventType == EventClassEventConfigEnum.DIP)
            {
                // float.Parse is safe here only because ValidateFloatNumber has already accepted
                // the text.
                var deltaSSvalue = float.Parse(DeltaSteadyState, NumberStyles.Any, CultureInfo.InvariantCulture);

                float cancelSwell, cancelCond;
                bool pass = float.TryParse(CancelSwell, NumberStyles.Any, CultureInfo.InvariantCulture, out cancelSwell);
                if (float.TryParse(CancelCondition, NumberStyles.Any, CultureInfo.InvariantCulture, out cancelCond) && pass)
                {
                    // When both bounds are at 100, each within its own valid range, the gap is 0
                    // and only a delta of exactly 0 passes.
                    var thrDiff = cancelSwell - cancelCond;
                    if (deltaSSvalue < 0 || deltaSSvalue > thrDiff)
                    {
                        result = string.Format(DELTASS_NOT_IN_RANGE_RVC, thrDiff);
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// A Sag threshold may not fall below the cancel condition, and a Swell cancel condition
        /// must be above the threshold. The Swell case returns at once and overrides the Sag
        /// result.
        /// </summary>
        private string ValidateThresholdComparedToCancel()
        {
            string result = null;
            // This runs only after Threshold has passed its number and range checks, so the parse
            // here has already succeeded once.
            float thr = float.Parse(Threshold, NumberStyles.Any, CultureInfo.InvariantCulture);

            float cancelCond;
            // If CancelCondition does not parse, nothing is compared, and the CancelCondition
            // field reports its own error.
            if (float.TryParse(CancelCondition, NumberStyles.Any, CultureInfo.InvariantCulture, out cancelCond))
            {
                //Not in range. Below cancel
                if (EventType == EventClassEventConfigEnum.Sag && (thr < cancelCond))
                {
                    // For example, a Sag threshold of 2 with cancel condition 3 fails here, while
                    // the defaults 90 and 3 pass.
                    result = THRESHOLD_CANNOT_BE_SMALLER_THAN_CANCEL;
                }

                if (EventType == EventClassEventConfigEnum.Swell && (cancelCond <= thr))
                {
                    // Equal values fail too. A Swell threshold of 110 with cancel condition 110
                    // returns this error, while the defaults 110 and 600 pass.
                    return CANCELCONDITION_MUST_BE_BIGGER_THAN_THRESHOLD;
                }
            }
            return result;
        }

        private string ValidateMinSmallerThanMax()
        {
            string result = null;
            float minDur;
            bool pass = float.TryParse(MinDuration, NumberStyles.Any, CultureInfo.InvariantCulture, out minDur);
            float maxDur;
            // If either duration fails to parse, nothing is compared, and each field's own number
            // check reports the problem.
            if (float.TryParse(MaxDuration, NumberStyles.Any, CultureInfo.InvariantCulture, out maxDur) && pass)
            {
                //min > max
                if (minDur > maxDur)
                {
                    return MINDURATION_BIGGER_THAN_MAXDURATION;

                }
            }
            return result;
        }

        /// <summary>
        /// The cancel rules differ by event type. Swell allows at most 1000, above the threshold.
        /// Sag allows at least 0, not above the threshold. DIP allows 1 to 100. Other types have no
        /// range check.
        /// </summary>
        private string ValidateCancelConditionRange()
        {
            string result = null;
            // Its number check has already passed when this runs.
            float cancelCondtion = float.Parse(CancelCondition, NumberStyles.Any, CultureInfo.InvariantCulture);

            float threshold;
            // Threshold reads as "0" when empty, so parsed is then true. A Sag cancel condition of
            // 3 would then fail as bigger than a threshold of 0.
            bool parsed = float.TryParse(Threshold, NumberStyles.Any, CultureInfo.InvariantCulture, out threshold);

            if (EventType == EventClassEventConfigEnum.Swell)
            {
                if (cancelCondtion > 1000)
                {
                    // The maximum is checked first. 1200 fails here, while the default 600 passes
                    // both checks against a threshold of 110.
                    return CANCELCONDITION_MAXVALUE_ERROR;
                }
                else if (parsed && cancelCondtion <= threshold)
                {
                    return CANCELCONDITION_MUST_BE_BIGGER_THAN_THRESHOLD;
                }
            }
            else if (EventType == EventClassEventConfigEnum.Sag)
            {
                if (cancelCondtion < 0)
                {
                    // For Sag, 0 itself is accepted. -1 fails here before the comparison with the
                    // threshold.
                    return CANCELCONDITION_MINVALUE_ERROR;
                }
                else if (parsed && cancelCondtion > threshold)
                {
                    return CANCELCONDITION_MUST_BE_LESS_THAN_THRESHOLD;
                }
            }
            else if (EventType == EventClassEventConfigEnum.DIP)
            {
                if (cancelCondtion < 1 || cancelCondtion > 100)
                {
                    // The bounds are inclusive. The default 90 passes, while 0.5 and 101 fail.
                    return CANCEL_DIP_NOT_IN_RANGE;
                }
            }
            return result;
        }

        private string ValidateHysteresisRange()
        {
            string result = null;
            // The number check in GetValidationError has already passed when this runs.
            float hysteresis = float.Parse(Hysteresis, NumberStyles.Any, CultureInfo.InvariantCulture);

            if (EventType == EventClassEventConfigEnum.Sag
                || EventType == EventClassEventConfigEnum.Swell
                || EventType == EventClassEventConfigEnum.Interruption)
            {
                // The bounds are inclusive, so 2 and -100 pass while 150 fails. Transient and
                // harmonic classes have no hysteresis range.
                if (hysteresis > 100 || hysteresis < -100)
                {
                    result = HYSTERESIS_NOT_IN_RANGE;
                }
            }
            else if (EventType == EventClassEventConfigEnum.DIP)
            {
                float cancelSwell, cancelCond;
                bool pass = float.TryParse(CancelSwell, NumberStyles.Any, CultureInfo.InvariantCulture, out cancelSwell);
                if (float.TryParse(CancelCondition, NumberStyles.Any, CultureInfo.InvariantCulture, out cancelCond) && pass)
                {
                    // With the defaults 110 and 90, the end threshold must lie in [1, 20]. 2.5
                    // passes, and 25 fails with 20 written into the message.
                    var thrDiff = cancelSwell - cancelCond;
                    if (hysteresis < 1 || hysteresis > thrDiff)
                    {
                        result = string.Format(THRESHOLD_NOT_IN_RANGE_RVC, thrDiff);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sag, Interruption and the transient types take 1 to 100, and the transient types report
        /// the range as an envelope. Swell only has a minimum of 100. DIP is bounded by the
        /// cancel-swell gap. Harmonic types are not range-checked.
        /// </summary>
        private string ValidateThresholdRange()
        {
            string result = null;
            // Threshold has already passed the non-empty, non-zero number check when this runs.
            float val = float.Parse(Threshold, NumberStyles.Any, CultureInfo.InvariantCulture);

            if (EventType == EventClassEventConfigEnum.Sag
                || EventType == EventClassEventConfigEnum.Interruption
                || EventType == EventClassEventConfigEnum.Overvoltage
                || EventType == EventClassEventConfigEnum.Undervoltage
                || EventType == EventClassEventConfigEnum.Voltage_Dip)
            {
                // The bounds are inclusive. Threshold 100 passes, 0.5 fails, and the transient
                // default 80 passes.
                if (val > 100 || val < 1)
                {
                    if (EventType == EventClassEventConfigEnum.Overvoltage
                        || EventType == EventClassEventConfigEnum.Undervoltage
                        || EventType == EventClassEventConfigEnum.Voltage_Dip)
                    {

                        result = ENVELOPE_NOT_IN_RANGE;
                    }
                    else
                    {
                        result = THRESHOLD_NOT_IN_RANGE;

                    }
                }
            }
            else if (EventType == EventClassEventConfigEnum.Swell)
            {
                if (val < 100)
                {
                    // There is no upper bound here. The default 110 passes, 99 fails, and 5000
                    // passes this check.
                    result = THRESHOLD_SWELL_MIN_VALUE;
                }

            }
            else if (EventType == EventClassEventConfigEnum.DIP)
            {
                float cancelSwell, cancelCond;
                bool pass = float.TryParse(CancelSwell, NumberStyles.Any, CultureInfo.InvariantCulture, out cancelSwell);
                if (float.TryParse(CancelCondition, NumberStyles.Any, CultureInfo.InvariantCulture, out cancelCond) && pass)
                {

                    // The default start threshold 5 lies inside [1, 20]. If the cancel condition
                    // is raised to match CancelSwell, the gap becomes 0 and no threshold passes,
                    // since the lower bound is 1.
                    var thrDiff = cancelSwell - cancelCond;
                    if (val < 1 || val > thrDiff)
                    {
                        result = string.Format(THRESHOLD_NOT_IN_RANGE_RVC, thrDiff);
                    }
                }

            }
            return result;
        }

        string ValidateByte(string userTag)
        {
            string result = null;
            // Tag is mandatory
            if (String.IsNullOrEmpty(userTag) || string.IsNullOrEmpty(userTag.Trim()))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeEmpty", "Value can't be empty");
            }
            else
            {
                byte aByte;
                // Whitespace-only text was already reported as empty above. Anything Byte.TryParse
                // rejects, such as "-1", "300" or "abc", gets the byte-range message.
                if (!Byte.TryParse(userTag, out aByte))
                {
                    result = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_InvalidByteValue", "Invalid value. Byte value should be in range [0..255]");
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Every property name here is both checked by IsValid and filtered in GetValidationError,
        /// so a new validated field must be added to this list.
        /// </summary>
        static readonly string[] ValidatedProperties = 
        {            
            "EventName",
            "Threshold",
            "CancelCondition",
            "Hysteresis",
            "UserTag",
            "MinDuration",
            "MaxDuration",
            "CancelSwell",
            "DeltaSteadyState"
        };
    }
}
