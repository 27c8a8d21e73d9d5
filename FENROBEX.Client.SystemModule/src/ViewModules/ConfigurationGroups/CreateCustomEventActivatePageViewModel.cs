/*
 * Backs one step of a custom-event wizard: a predetect, activate, deactivate or cancel page. On it
 * the user picks a measurement parameter through a dialog, an operator, one or two thresholds, a
 * deviation mode and a reference type. The chosen first operator decides which second-threshold
 * controls show, how thresholds are validated and how operators and logic are encoded, because
 * band operators need two bounds. Validation runs through IDataErrorInfo and IsValid, and pages
 * other than activate compare their thresholds with activate values assigned from outside.
 * GetConfigurationsContainer then turns the page state into keyed configuration values and expects
 * IsValid to have passed first.
 */
namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    using Infrastructers.Data;
    using Infrastructers.Services;
    using Infrastructers.ViewModels.LogicOperators;
    using Infrastructers.ViewModels.MeasurementsParameters;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Practices.ServiceLocation;
    using FENROBEX.CommonUI.Commands;
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.CommonUI.ViewModels.Wizard;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Events.Enums;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Data.Measurements.StandardParameter;
    using FENROBEX.Client.SystemModule.Views.Dialogs;
    using FENROBEX.Translator;
    using TelroLor;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Group = FENROBEX.Data.Measurements.Enums.Group;

    /// <summary>
    /// Implements IWizardPage so it can act as a wizard step, and IDataErrorInfo so bindings
    /// receive one validation message per property. Stage and event class are fixed at
    /// construction, and most behaviour below branches on them.
    /// </summary>
    public class CreateCustomEventActivatePageViewModel : NotificationObject, IWizardPage, IDataErrorInfo
    {
        #region Members

        /// <summary>
        /// These messages are resolved through TranslationManager when each instance is created, so
        /// a language change afterwards does not reach a page that already exists.
        /// </summary>
        readonly string CHOOSE_OPERATOR_A = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_MandatoryFieldOperatorA", "Mandatory field: Choose logic operator");
        readonly string MIN_DURATION_ERROR = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_MinDurationError", "Min duration: ");
        readonly string NUMBER_SAMPLES_AVERAGE_ERROR = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_NumberSamplesAverageError", "Number samples for average: ");
        readonly string FIRST_THRESHOLD_ERROR = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_FirstThresholdError", "Threshold: ");
        readonly string SECOND_THRESHOLD_ERROR = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_SecondThresholdError", "Second threshold: ");
        /// <summary>
        /// Returned only by ValidateMinDuration, which compares this page's duration with
        /// MinDurationWholeEvent.
        /// </summary>
        readonly string MIN_DURATION_BIGGER_WHOLE_EVENT = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_MinDurationBiggerWholeEventError", "Min duration can't be greater than min duration of the whole event");
        readonly string SECOND_VALUE_SHOULD_BE_GREATER_THAN_FIRST = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_SecondValueShouldBeGreater", "The second value should be greater than the first value");
        readonly string MANDATORY_FIELD_SELECTED_PARAMETER = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_MandatoryFieldSelectParameter", "Mandatory field: Select parameter");

        /// <summary>
        /// These four messages serve deactivate and cancel pages whose activate operator uses a
        /// single threshold (Greater, GTE, Less or LTE).
        /// </summary>
        readonly string VALUE_SHOULD_BE_GTE_ACTIVATE_VALUE = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_ValueShouldBeGTEActiveValue", "Value should be greater than or equal to activate's value");
        readonly string VALUE_SHOULD_BE_LTE_ACTIVATE_VALUE = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_ValueShouldBeLTEActiveValue", "Value should be less than or equal to activate's value");
        readonly string VALUE_SHOULD_BE_LESS_THAN_ACTIVATE_VALUE = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_ValueShouldBeLessThanActiveValue", "Value should be less than activate's value"); 
        readonly string VALUE_SHOULD_BE_GREATER_THAN_ACTIVATE_VALUE = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_ValueShouldBeGreaterThanActiveValue", "Value should be greater than activate's value");

        /// <summary>
        /// Band messages for deactivate and cancel pages whose activate operator is IsNotBetween or
        /// IsNotBetweenOrEqual.
        /// </summary>
        readonly string FIRST_VALUE_SHOULD_BE_LTE_ACTIVATES_FIRST_VALUE = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_FirstValueShouldBeLTEActivatesFirstValue", "First value should be less than or equal to activate's first value");
        readonly string SECOND_VALUE_SHOULD_BE_GTE_ACTIVATES_SECOND_VALUE = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_SecondValueShouldBeGTEActivatesSecondValue", "Second value should be greater than or equal to activate's second value");
        readonly string FIRST_VALUE_SHOULD_BE_GREATER_THAN_ACTIVATES_FIRST_VALUE = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_FirstValueShouldBeGreaterThanActivatesFirstValue", "First value should be greater than activate's first value");
        readonly string SECOND_VALUE_SHOULD_BE_LESS_THAN_ACTIVATES_SECOND_VALUE = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_SecondValueShouldBeLessThanActivatesSecondValue", "Second value should be less than activate's second value");

        /// <summary>
        /// The same set of band messages for an activate operator of IsBetween or IsBetweenOrEqual.
        /// </summary>
        readonly string SECOND_VALUE_SHOULD_BE_LTE_ACTIVATES_SECOND_VALUE = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_SecondValueShouldBeLTEActivatesSecondValue", "Second value should be less than or equal to activate's second value");
        readonly string FIRST_VALUE_SHOULD_BE_GTE_ACTIVATES_FIRST_VALUE = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_FirstValueShouldBeGTEActivatesFirstValue", "First value should be greater than or equal to activate's first value");
        readonly string SECOND_VALUE_SHOULD_BE_GREATER_THAN_ACTIVATES_SECOND_VALUE = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_SecondValueShouldBeGreaterThanActivatesSecondValue", "Second value should be greater than activate's second value");
        readonly string FIRST_VALUE_SHOULD_BE_LESS_THAN_ACTIVATES_FIRST_VALUE = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_FirstValueShouldBeLessThanActivatesFirstValue", "First value should be less than activate's first value");
        


        /// <summary>
        /// Raised by ValidateDeviation for either threshold, and only in percentage deviation mode.
        /// </summary>
        readonly string VALUE_CANNOT_BE_NEGATIVE_WHEN_PERCENTAGE = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateCustomEvent_DeviationValueCannotBeNegativeWhenPercentage", "Value cannot be negative when percentage reference is selected");
        /// <summary>
        /// Identifies the server this page works for. It is passed unchanged to the parameter
        /// selection dialog.
        /// </summary>
        readonly ServerCompositeKey _serverKey;
        /// <summary>
        /// Resolved from the service locator in Init and passed to the parameter selection dialog.
        /// </summary>
        IConfigurationService _configurationService;
        /// <summary>
        /// Builds the parameter text with the feeder placeholder made generic, using SRC_# for
        /// source-voltage parameters and FEEDER_# otherwise. For DCS this also overwrites the sync
        /// interval on the selected parameter itself. It throws if no parameter is selected, and
        /// for DCS if the parameter is not a StandardMeasurementParameter.
        /// </summary>
        string _Parameter
        {
            get
            {                
                StandardMeasurementParameter param = SelectedParameter.ParameterWithQuantity.Parameter as StandardMeasurementParameter;
                if (_elass == EventClass.DCS)
                {
                    param.SyncInterval = new SyncInterval(IntervalSynchronized.Range_10_25_A);
                }
                if (param != null && param.Group == Group.V_Source)
                {
                    // Only the literal FEEDER_1 text is replaced, so a parameter string that names
                    // any other feeder keeps that name unchanged.
                    return SelectedParameter.ParameterWithQuantity.Parameter.ToString().Replace("FEEDER_1", "SRC_#");
                }
                else
                {
                    return SelectedParameter.ParameterWithQuantity.Parameter.ToString().Replace("FEEDER_1", "FEEDER_#");
                }
            }
        }
        /// <summary>
        /// Predetect always uses an RMS value synchronized at DIRECT_50, whatever quantity and
        /// interval were chosen. It works on a new SelectedParameterViewModel so the user's
        /// selection keeps its settings, provided that constructor does not share the underlying
        /// parameter.
        /// </summary>
        string _PredetectParameter
        {
            get
            {
                SelectedParameterViewModel selectedParameter = new SelectedParameterViewModel(SelectedParameter);
                // Quantity and sync interval are overwritten before ToString is called, so any
                // part of the text built from them shows RMS and DIRECT_50.
                selectedParameter.ParameterWithQuantity.Parameter.Quantity = QuantityEnum.RMS;
                selectedParameter.ParameterWithQuantity.Parameter.SyncInterval = new SyncInterval(IntervalSynchronized.DIRECT_50);

                StandardMeasurementParameter param = selectedParameter.ParameterWithQuantity.Parameter as StandardMeasurementParameter;

                if (param != null && param.Group == Group.V_Source)
                {
                    return selectedParameter.ParameterWithQuantity.Parameter.ToString().Replace("FEEDER_1", "SRC_#");
                }
                else
                {
                    return selectedParameter.ParameterWithQuantity.Parameter.ToString().Replace("FEEDER_1", "FEEDER_#");
                }
            }
        }
        
        /// <summary>
        /// Free text bound to the view. MinimumNumberOfCycles parses it, and only the cancel branch
        /// for DCS events writes the result.
        /// </summary>
        public string MinimumNumberOfCyclesStr { get; set; } = "2";
        #endregion Members

        #region Properties

        /// <summary>
        /// Stored without change notification, like the other plain pass-through properties on this
        /// page.
        /// </summary>
        public bool IsDeviationFocused { get => _isDeviationFocused; set => _isDeviationFocused = value; }
        public string ErrorContent
        {
            get => _errorContent;
            set
            {
                _errorContent = value;
                RaisePropertyChanged(nameof(ErrorContent));
            }

        }
        /// <summary>
        /// Copies of the activate page's first operator and thresholds. None of them raises a
        /// notification, so they take effect when validation next runs. The thresholds are 0 until
        /// assigned.
        /// </summary>
        public OperatorItemViewModel ActivateOperatorA { get => _activateOperatorA; set => _activateOperatorA = value; }
        public float ActivateDeviationA { get => _activateDeviationA; set => _activateDeviationA = value; }
        public float ActivateDeviationB { get => _activateDeviationB; set => _activateDeviationB = value; }

        /// <summary>
        /// Assigned by ChooseParameter after the dialog closes. The setter raises nothing for this
        /// property itself; the view sees the change through the button text properties. A null
        /// value throws when DisplayName is read.
        /// </summary>
        public SelectedParameterViewModel SelectedParameter
        {
            get { return _selectedParameter; }
            set
            {
                _selectedParameter = value;
                // The button shows only the text before the first comma of the display name.
                ParameterA_ButtonContent = SelectedParameter.DisplayName.Split(',')[0];
            }
        }
        /// <summary>
        /// Normally fixed by the constructor. Changing it later does not re-run Init, does not
        /// change the title and does not notify IsCancelationCBVisible or
        /// IsEditAverageSamplesEnabled.
        /// </summary>
        public EventConfigurationStageEnum Stage { get => _stage; set => _stage = value; }
        public string ParameterA_ButtonContent
        {
            get { return _parameterA_ButtonContent; }
            set
            {
                _parameterA_ButtonContent = value;
                // Parameter B always mirrors parameter A.
                ParameterB_ButtonContent = _parameterA_ButtonContent;
                RaisePropertyChanged(nameof(ParameterA_ButtonContent));
            }
        }
        public uint? MinimumNumberOfCycles
        {
            get
            {
                // Empty or non-numeric text gives null, so no cycle count is sent.
                if (string.IsNullOrEmpty(MinimumNumberOfCyclesStr)) return null;
                // Negative or too-large numbers also fail the uint parse and give null. For
                // example "-1" and "5000000000" both end as null.
                if (!uint.TryParse(MinimumNumberOfCyclesStr, out uint val))
                {
                    return null;
                }
                return val;
            }
        }
        /// <summary>
        /// Nothing in this class sets or reads it, and it raises no notification.
        /// </summary>
        public bool MinimumNumberOfCyclesVisibility { get; set; }
        /// <summary>
        /// Init sets it on activate pages; otherwise it is written only as a copy of the A button
        /// text.
        /// </summary>
        public string ParameterB_ButtonContent
        {
            get { return _parameterB_ButtonContent; }
            set
            {
                _parameterB_ButtonContent = value;
                RaisePropertyChanged(nameof(ParameterB_ButtonContent));
            }
        }
        /// <summary>
        /// Thresholds are kept as text so validation can report bad input. They are later parsed
        /// with the invariant culture and NumberStyles.Any, so "1.5" means one and a half and a
        /// comma counts as a group separator.
        /// </summary>
        public string DeviationA { get => _deviationA; set => _deviationA = value; }
        public string DeviationB { get => _deviationB; set => _deviationB = value; }

        /// <summary>
        /// The OperatorA setter changes this flag and raises its notification, because this setter
        /// does not.
        /// </summary>
        public bool IsLogicOperatorEnabled
        {
            get { return _isLogicOperatorEnabled; }
            set { _isLogicOperatorEnabled = value; }
        }
        /// <summary>
        /// Init enables it, and nothing in this class disables it again.
        /// </summary>
        public bool IsParameterAButtonEnabled
        {
            get { return _isParameterAButtonEnabled; }
            set
            {
                _isParameterAButtonEnabled = value;
                RaisePropertyChanged(nameof(IsParameterAButtonEnabled));
            }
        }
        /// <summary>
        /// This flag and the next two are set to true in Init and never changed here. Their setters
        /// raise no notification.
        /// </summary>
        public bool IsOperatorAEnabled
        {
            get { return _isOperatorAEnabled; }
            set { _isOperatorAEnabled = value; }
        }
        public bool IsReferenceTypeEnabled
        {
            get { return _isReferenceTypeEnabled; }
            set { _isReferenceTypeEnabled = value; }
        }
        public bool IsDeviationModeEnabled
        {
            get { return _isDeviationModeEnabled; }
            set { _isDeviationModeEnabled = value; }
        }

        /// <summary>
        /// Driven by ReferenceType: it is true only for AverageOfNSamples. The setter also notifies
        /// AverageVisableAndCancelEnable, which is computed from it.
        /// </summary>
        public bool IsAverageSamplesVisible { get => _isAverageSamplesVisible;
            set
            {
                _isAverageSamplesVisible = value;
                // Notifies both names in one call, because the combined property has no setter of
                // its own.
                RaisePropertyChanged(nameof(IsAverageSamplesVisible), nameof(AverageVisableAndCancelEnable));
            }
        } 

        /// <summary>
        /// Average samples editing applies only while averaging is selected and the cancel stage is
        /// active.
        /// </summary>
        public bool AverageVisableAndCancelEnable => IsAverageSamplesVisible && IsCancelationChecked;

        /// <summary>
        /// True only on the cancel page. It is computed from Stage on each read and never notified.
        /// </summary>
        public bool IsCancelationCBVisible
        {
            get
            {
                if (_stage == EventConfigurationStageEnum.CANCEL) return true;
                return false;
            }
        }

        /// <summary>
        /// Init starts it true. When it is false on a cancel page, GetValidationError skips every
        /// check and GetConfigurationsContainer writes no cancel keys.
        /// </summary>
        public bool IsCancelationChecked { get => _isCancelationChecked;
            set
            {
                _isCancelationChecked = value;
                RaisePropertyChanged(nameof(IsCancelationChecked), nameof(AverageVisableAndCancelEnable));
            }
        }
        /// <summary>
        /// Only stored and notified. Init sets it to true.
        /// </summary>
        public bool IsCancelationEnabled { get => _isCancelationEnabled;
            set
            {
                _isCancelationEnabled = value;
                RaisePropertyChanged(nameof(IsCancelationEnabled));
            }
        }

        /// <summary>
        /// True only on the activate page. It is computed on every read from Stage.
        /// </summary>
        public bool IsEditAverageSamplesEnabled
        {
            get
            {
                if (_stage == EventConfigurationStageEnum.ACTIVATE) return true;
                return false;
            }
        }
        public OperatorItemViewModel OperatorA
        {
            get { return _operatorA; }
            // Choosing A also sets B to the same operator and toggles all the B controls. A null
            // value throws.
            set
            {
                // The field is stored before the band check, so IsOperatorBetween sees the new
                // operator rather than the old one.
                _operatorA = value;
                //Automatically operatorA sets operatorB.
                OperatorB = value.OperatorEnum;

                if (IsOperatorBetween())
                {
                    IsLogicOperatorEnabled = true;
                    IsOperationBEnabled(true);
                }
                else
                {
                    IsLogicOperatorEnabled = false;
                    IsOperationBEnabled(false);
                }

                RaisePropertyChanged(nameof(IsLogicOperatorEnabled));
                RaisePropertyChanged(nameof(OperatorA));
            }
        }

        /// <summary>
        /// Lists every value of the operator enum with its description. OperatorAItems holds the
        /// same values with images attached.
        /// </summary>
        public IEnumerable<ValueAndDescription> SupportedOperatorA { get { return EnumHelper.GetAllValuesAndDescriptions<CustomEventOperatorEnum>(); } }

        public List<OperatorItemViewModel> OperatorAItems { get; set; }
        /// <summary>
        /// A linear search of OperatorAItems that returns the first item with the given enum value,
        /// or null if none matches. It turns a stored enum value into the list instance that
        /// OperatorA expects.
        /// </summary>
        public OperatorItemViewModel GetOperator(CustomEventOperatorEnum operatorEnum)
        {
            foreach (var item in OperatorAItems)
            {
                if (item.OperatorEnum == operatorEnum)
                {
                    return item;
                }
            }

            return null;
        }
        /// <summary>
        /// The OperatorA setter keeps this equal to OperatorA, and Init sets Less before any A
        /// exists. Get_D_OPB inverts band values when encoding it.
        /// </summary>
        public CustomEventOperatorEnum OperatorB
        {
            get { return _operatorB; }
            set { _operatorB = value; }
        }
        /// <summary>
        /// The same list as SupportedOperatorA, because B always follows A.
        /// </summary>
        public IEnumerable<ValueAndDescription> SupportedOperatorB { get { return EnumHelper.GetAllValuesAndDescriptions<CustomEventOperatorEnum>(); } }
        public DeviationModeEnum DeviationMode
        {
            get
            {
                // The getter also refreshes reference visibility, because binding order can read
                // the mode before the operator changes.
                UpdateReferenceTypes();

                return _deviationMode;
            }
            set
            {
                _deviationMode = value;
                // Notifies by string name, then recomputes reference visibility, which raises its
                // own notifications.
                RaisePropertyChanged("DeviationMode");

                UpdateReferenceTypes();
            }
        }
        /// <summary>
        /// Both have to be notified!
        /// </summary>
        void UpdateReferenceTypes()
        {
            // If user selected Independent, reference type will be 4:None, and we hide reference type combo box because we don't need to use it.
            if (_deviationMode == DeviationModeEnum.IndependentDeviation)
            {
                IsReferenceTypeAVisible = false;
                IsReferenceTypeBVisible = false;
            }
            else
            {
                IsReferenceTypeAVisible = true;
                // Reference B only becomes visible here. Hiding it for non-band operators happens
                // in IsOperationBEnabled.
                if (IsOperatorBetween())
                {
                    IsReferenceTypeBVisible = true;
                }
            }
            // The setter of IsReferenceTypeAVisible raises nothing, so both flags are raised here.
            // The B setter has already raised once, so B may be notified twice.
            RaisePropertyChanged(nameof(IsReferenceTypeAVisible));
            RaisePropertyChanged(nameof(IsReferenceTypeBVisible));
        }

        public IEnumerable<ValueAndDescription> SupportedDeviationMode { get { return EnumHelper.GetAllValuesAndDescriptions<DeviationModeEnum>(); } }
        /// <summary>
        /// Only AverageOfNSamples shows the sample count field. Any other choice hides the field,
        /// but NumberSamplesAverage keeps its text.
        /// </summary>
        public ReferenceValueTypeEnum ReferenceType
        {
            get { return _referenceType; }
            set
            {
                _referenceType = value;
                if (_referenceType == ReferenceValueTypeEnum.AverageOfNSamples)
                {
                    IsAverageSamplesVisible = true;
                }
                else
                {
                    IsAverageSamplesVisible = false;

                }

                RaisePropertyChanged(nameof(ReferenceType));
            }
        }

        public IEnumerable<ValueAndDescription> SupportedReferenceType
        {
            get
            {
                // None is reserved for independent deviation and is never offered to the user.
                return EnumHelper.GetAllValuesAndDescriptions<ReferenceValueTypeEnum>().Where(x => (ReferenceValueTypeEnum)x.Value != ReferenceValueTypeEnum.None);
            }
        }
        /// <summary>
        /// The chosen logic operator only re-evaluates B visibility from OperatorA. The stored
        /// value raises no notification and is not used when encoding.
        /// </summary>
        public EventLogicOperatorEnum LogicOperator
        {
            get { return _logicOperator; }
            set
            {
                _logicOperator = value;
                if (IsOperatorBetween())
                {
                    IsOperationBEnabled(true);
                }
                else
                {
                    IsOperationBEnabled(false);
                }
            }
        }
        /// <summary>
        /// IsOperationBEnabled sets this flag and the other B visibility flags below together.
        /// </summary>
        public bool IsOperatorBVisible
        {
            get { return _isOperatorBVisible; }
            set
            {
                _isOperatorBVisible = value;
                RaisePropertyChanged(nameof(IsOperatorBVisible));
            }
        }
        public bool IsParameterBVisible
        {
            get { return _isParameterBVisible; }
            set
            {
                _isParameterBVisible = value;
                RaisePropertyChanged(nameof(IsParameterBVisible));
            }
        }
        public bool IsDeviationBVisible
        {
            get { return _isDeviationBVisible; }
            set
            {
                _isDeviationBVisible = value;
                RaisePropertyChanged(nameof(IsDeviationBVisible));
            }
        }
        public bool IsDeviationModeBVisible
        {
            get { return _isDeviationModeBVisible; }
            set
            {
                _isDeviationModeBVisible = value;
                RaisePropertyChanged(nameof(IsDeviationModeBVisible));
            }
        }
        public bool IsReferenceTypeBVisible
        {
            get { return _isReferenceTypeBVisible; }
            set
            {
                _isReferenceTypeBVisible = value;
                RaisePropertyChanged(nameof(IsReferenceTypeBVisible));
            }

        }
        /// <summary>
        /// Unlike its B counterpart, this setter raises nothing, so UpdateReferenceTypes raises the
        /// notification.
        /// </summary>
        public bool IsReferenceTypeAVisible
        {
            get { return _isReferenceTypeAVisible; }
            set
            {
                _isReferenceTypeAVisible = value;
            }
        }
        /// <summary>
        /// Duration in milliseconds, as text. Init sets "1". Get_Min_Time_N converts it, and
        /// ValidateMinDuration compares it with MinDurationWholeEvent.
        /// </summary>
        public string MinDurationMS { get => _minDuration; set => _minDuration = value; }
        /// <summary>
        /// Sample count text that Init sets to "2". Get_Activate_V_N_Avg parses it as a uint.
        /// </summary>
        public string NumberSamplesAverage { get => _numberSamplesAverage; set => _numberSamplesAverage = value; }
        public IEnumerable<ValueAndDescription> SupportedLogicOperator
        {
            get
            {
                // XOR and NONE are not offered, although Init starts the page with NONE.
                var exceptArray = new List<EventLogicOperatorEnum>() { EventLogicOperatorEnum.XOR, EventLogicOperatorEnum.NONE };
                return EnumHelper.GetValuesAndDescriptions<EventLogicOperatorEnum>(exceptArray);
            }
        }
        /// <summary>
        /// Init sets a command that can always execute and that opens the parameter dialog.
        /// </summary>
        public ICommand ParameterA_ButtonCommand { get; set; }
        /// <summary>
        /// Set from outside. ValidateMinDuration treats empty or unparseable text as 0.
        /// </summary>
        public string MinDurationWholeEvent { get; set; }
        /// <summary>
        /// The internal setter lets code in the same assembly hide the duration, which also turns
        /// off its validation.
        /// </summary>
        public bool IsMinDurationVisible { get; internal set; } = true;

        #endregion Properties


        /// <summary>
        /// Phase chosen in the last parameter dialog, and None until one is chosen. Only the
        /// activate branch turns it into a phase key.
        /// </summary>
        PhaseMeasurementWithDuplicationsEnum _selectedPhase = PhaseMeasurementWithDuplicationsEnum.None;

        /// <summary>
        /// Init runs after the stage and class are stored, because it reads Stage.
        /// </summary>
        public CreateCustomEventActivatePageViewModel(ServerCompositeKey serverKey, EventConfigurationStageEnum stage, EventClass elass)
        {
            IsEnabled = true;
            // Stored before GetDisplayName, because that method switches on Stage to pick the
            // title.
            _stage = stage;
            _displayName = GetDisplayName();
            _serverKey = serverKey;

            // Every instance reports itself as an intermediate wizard step, whatever its stage.
            PageType = PageStepType.Intermediate;

            _elass = elass;
            Init();
        }
        /// <summary>
        /// DCS pages disable the value type choice. The value is computed on each read and never
        /// notified.
        /// </summary>
        public bool IsValueTypeEnabled { get => _elass != EventClass.DCS; }

        #region Methods

        /// <summary>
        /// Gives every field its starting state and builds the operator list. OperatorA stays null,
        /// so the OperatorA check fails until the user picks one.
        /// </summary>
        void Init()
        {
            // Only the Activate page starts with placeholder button text. Other stages get theirs
            // when a parameter is assigned.
            if (Stage == EventConfigurationStageEnum.ACTIVATE)
            {
                ParameterA_ButtonContent = TranslationManager.Instance.TranslateOrSetDefault("Setup_CreateEvent_ParameterA", "Select parameter");
                ParameterB_ButtonContent = TranslationManager.Instance.TranslateOrSetDefault("Setup_CreateEvent_ParameterB", "Select parameter");
            }

            IsReferenceTypeBVisible = false;

            // Set through the property, so the averaging field is also hidden as a side effect.
            ReferenceType = ReferenceValueTypeEnum.PercentOfNominal;
            DeviationA = "";
            DeviationB = "";
            // LogicOperator is set before OperatorA exists, so IsOperatorBetween is false and the
            // B controls start hidden.
            LogicOperator = EventLogicOperatorEnum.NONE;
            OperatorB = CustomEventOperatorEnum.Less;
            // Reading DeviationMode inside IsOperationBEnabled also calls UpdateReferenceTypes, so
            // reference visibility is recomputed several times during Init. Independent mode
            // leaves both reference types hidden.
            DeviationMode = DeviationModeEnum.IndependentDeviation;
            IsParameterAButtonEnabled = true;
            IsOperatorAEnabled = true;
            IsDeviationModeEnabled = true;
            IsReferenceTypeEnabled = true;
            IsAverageSamplesVisible = false;
            MinDurationMS = "1";
            NumberSamplesAverage = "2";
            // Cancel starts checked, so a cancel page is validated and written unless the user
            // clears the box.
            IsCancelationChecked = true;
            IsCancelationEnabled = true;
            // Called again after DeviationMode is set, so B's reference flag now follows
            // independent mode.
            IsOperationBEnabled(false);

            ParameterA_ButtonCommand = new RelayCommand(ChooseParameter, () => { return true; });
            // Resolved after the command is created but before any parameter dialog can open,
            // since ChooseParameter passes it on.
            _configurationService = ServiceLocator.Current.GetInstance<IConfigurationService>();

            // One item for each enum value, in the order Enum.GetValues returns, each with its
            // image and description text.
            OperatorAItems = new List<OperatorItemViewModel>();
            foreach (var item in Enum.GetValues(typeof(CustomEventOperatorEnum)))
            {
                OperatorAItems.Add(new OperatorItemViewModel()
                {
                    OperatorImage = new OperatorsUtil().GetOperatorImage((CustomEventOperatorEnum)item),
                    OperatorName = EnumHelper.Description((CustomEventOperatorEnum)item),
                    OperatorEnum = (CustomEventOperatorEnum)item
                });
            }
        }

        /// <summary>
        /// The constructor sets it to true, and nothing here changes it.
        /// </summary>
        public bool IsEnabled { get; set; }
        #endregion Methods

        #region IWizardPage
        /// <summary>
        /// The constructor chooses this title from Stage.
        /// </summary>
        public string DisplayName { get => _displayName; set { _displayName = value; RaisePropertyChanged(nameof(DisplayName)); } }
        public WizardPageLocation PageLocation { get => _pageLocation; set { _pageLocation = value; RaisePropertyChanged(nameof(PageLocation)); } }
        /// <summary>
        /// Notifies by string name, while the two properties above use nameof.
        /// </summary>
        public PageStepType PageType { get => _pageType; set { _pageType = value; RaisePropertyChanged("PageType"); } }
        /// <summary>
        /// Both interface hooks are empty. The owner reads the page's values through
        /// GetConfigurationsContainer.
        /// </summary>
        public void CleanUp()
        {
        }

        public void SaveData()
        {
        }
        #endregion IWizardPage

        /// <summary>
        /// A stage outside the four cases gets an empty title.
        /// </summary>
        string GetDisplayName()
        {
            switch (Stage)
            {
                case EventConfigurationStageEnum.Prtrigger:
                    return TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateCustomEventPredetect_PageTitle", "Predetect");
                case EventConfigurationStageEnum.ACTIVATE:
                    return TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateCustomEventActivate_PageTitle", "Activate");
                case EventConfigurationStageEnum.DEACTIVATE:
                    return TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateCustomEventDeactivate_PageTitle", "Deactivate");
                case EventConfigurationStageEnum.CANCEL:
                    return TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateCustomEventCancel_PageTitle", "Cancel");
            }
            return string.Empty;
        }
        /// <summary>
        /// The minimum duration in milliseconds is converted to the device tick format. Zero or
        /// unparseable input falls back to 1 ms, so the device never receives a zero duration.
        /// </summary>
        long Get_Min_Time_N()
        {
            // Uses the invariant culture with NumberStyles.Any, so "2.5" gives 2.5 ms. A negative
            // value parses and goes to FromMilliseconds unchanged.
            if (float.TryParse(MinDurationMS, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
            {
                if (result == 0)
                {
                    return PQZTimeSpan.FromMilliseconds(1).TicksTelroLor;
                }
                else
                {
                    return PQZTimeSpan.FromMilliseconds(result).TicksTelroLor;
                }
            }

            return PQZTimeSpan.FromMilliseconds(1).TicksTelroLor;
        }

        /// <summary>
        /// Opens the modal selection dialog. It then copies back the first chosen parameter, the
        /// all-channels flag and the first chosen phase.
        /// </summary>
        void ChooseParameter()
        {
            // Starts empty. The dialog view model receives this dictionary, and nothing here reads
            // it afterwards.
            var selectableParametersAllServers = new Dictionary<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>>();

            // Open select parameter dialog
            var selectParameterViewModel = new SelectParameterViewModel(_serverKey, selectableParametersAllServers, _configurationService);

            // Pre-selected parameter
            if (SelectedParameter != null)
            {
                selectParameterViewModel.SelectedParameters.Add(SelectedParameter);
            }

            var dialog = new SelectParameterDialog { DataContext = selectParameterViewModel };
            // ShowDialog blocks until the dialog closes, so the results below are read only after
            // the user has finished.
            dialog.ShowDialog();
            // Canceling or confirming with nothing selected keeps the previous parameter and
            // phase.
            if (selectParameterViewModel.IsCanceled) return;

            if (selectParameterViewModel.SelectedParameters.Count > 0)
            {
                // Only the first selection is used. The setter updates the text of both buttons.
                SelectedParameter = selectParameterViewModel.SelectedParameters[0];
                // Replaced on every confirmed selection, whereas the phase is kept when no phase
                // is chosen.
                _isAllChannels = selectParameterViewModel.IsAllChannels;

                if (selectParameterViewModel.SelectedPhases.Count > 0)
                {
                    // Only the first selected phase is kept. If none is chosen, the previous phase
                    // stays.
                    _selectedPhase = selectParameterViewModel.SelectedPhases[0].Value;
                }
            }
        }

        /// <summary>
        /// Sets the visibility of every second-threshold control at once. It returns nothing and
        /// does not change any enabled state.
        /// </summary>
        void IsOperationBEnabled(bool value)
        {
            IsParameterBVisible = value;
            IsOperatorBVisible = value;
            IsDeviationBVisible = value;
            IsDeviationModeBVisible = value;
            // Independent deviation never shows a second reference type, even for band operators.
            if (DeviationMode == DeviationModeEnum.IndependentDeviation)
            {
                // The DeviationMode read above has already run UpdateReferenceTypes, so this
                // assignment decides B's final reference visibility.
                IsReferenceTypeBVisible = false;
            }
            else
            {
                IsReferenceTypeBVisible = value;
            }
        }

        #region Configurations
        /// <summary>
        /// Throws on empty or non-numeric text. It is only called when AverageOfNSamples is
        /// selected, which is the case where validation checks this field.
        /// </summary>
        uint Get_Activate_V_N_Avg()
        {
            // uint.Parse uses the current culture here, whereas the float parses elsewhere in this
            // class use the invariant one. For example "10" gives 10.
            return uint.Parse(NumberSamplesAverage);
        }
        /// <summary>
        /// Independent deviation always sends None, whatever ReferenceType the user left selected.
        /// </summary>
        byte Get_ReferenceType()
        {
            // If deviation mode of Predetect page is Independet, reference must be none.
            if (DeviationMode == DeviationModeEnum.IndependentDeviation)
            {
                return (byte)ReferenceValueTypeEnum.None;
            }

            // The enum value is cast to byte, so its numeric value is what the configuration key
            // receives.
            return (byte)ReferenceType;
        }
        /// <summary>
        /// Independent and unit deviation both go to the device as unit deviation. Only percentage
        /// deviation differs.
        /// </summary>
        byte Get_DeviationMode()
        {
            if (DeviationMode == DeviationModeEnum.IndependentDeviation || DeviationMode == DeviationModeEnum.UnitDeviation)
            {
                return (byte)DEVIATION_MODE.UNIT_DEVIATION;

            }
            else
            {
                return (byte)DEVIATION_MODE.PERCENTAGE;
            }
        }
        /// <summary>
        /// Encodes the first operator for the OPA key of whichever stage is being written.
        /// </summary>
        byte Get_D_OPA()
        {
            // The simple comparison operators are passed through by their numeric value, so
            // CustomEventOperatorEnum and D_OP must keep the same values for LT, LTE, GT and GTE.
            // Band operators are mapped by name. This throws if OperatorA has not been chosen yet.
            switch (OperatorA.OperatorEnum)
            {
                case CustomEventOperatorEnum.Less:
                case CustomEventOperatorEnum.LTE:
                case CustomEventOperatorEnum.Greater:
                case CustomEventOperatorEnum.GTE:
                    return (byte)OperatorA.OperatorEnum;
                case CustomEventOperatorEnum.IsNotBetween:
                    return (byte)D_OP.OUT;
                case CustomEventOperatorEnum.IsBetween:
                    return (byte)D_OP.IN;
                case CustomEventOperatorEnum.IsNotBetweenOrEqual:
                    return (byte)D_OP.OUTE;
                case CustomEventOperatorEnum.IsBetweenOrEqual:
                    return (byte)D_OP.INE;
            }
            // Anything outside the listed operators falls back to LT.
            return (byte)D_OP.LT;
        }
        /// <summary>
        /// Encodes OperatorB, which mirrors OperatorA. As in Get_D_OPA, the simple operators pass
        /// through by their value.
        /// </summary>
        byte Get_D_OPB()
        {
            switch (OperatorB)
            {
                case CustomEventOperatorEnum.Less:
                case CustomEventOperatorEnum.LTE:
                case CustomEventOperatorEnum.Greater:
                case CustomEventOperatorEnum.GTE:
                    return (byte)OperatorB;
                case CustomEventOperatorEnum.IsNotBetween:
                    // The B operator is sent inverted: OUT becomes IN, IN becomes OUT, and the
                    // same for the "E" variants. Together with the logic operator this turns a
                    // band test into two one-sided checks, so OUT with an upper bound pairs with
                    // AND and IN pairs with OR.
                    return (byte)D_OP.IN;
                case CustomEventOperatorEnum.IsBetween:
                    return (byte)D_OP.OUT;
                case CustomEventOperatorEnum.IsNotBetweenOrEqual:
                    return (byte)D_OP.INE;
                case CustomEventOperatorEnum.IsBetweenOrEqual:
                    return (byte)D_OP.OUTE;
            }
            return (byte)D_OP.LT;
        }
        /// <summary>
        /// Band operators need both thresholds combined: OUT and OUTE give AND, IN and INE give OR,
        /// and any other band value defaults to AND. Single-threshold operators turn the logic off.
        /// The LogicOperator property chosen in the UI is never consulted here.
        /// </summary>
        byte Get_Logic_Operator()
        {
            // Reads the field directly. With no operator chosen, IsOperatorBetween is false and
            // the result is OFF instead of an exception.
            if (IsOperatorBetween())
            {
                if (_operatorA.OperatorEnum == CustomEventOperatorEnum.IsNotBetween
                    || _operatorA.OperatorEnum == CustomEventOperatorEnum.IsNotBetweenOrEqual)
                {
                    return (byte)LOGIC_OPERATOR.AND;
                }
                else if (_operatorA.OperatorEnum == CustomEventOperatorEnum.IsBetween || _operatorA.OperatorEnum == CustomEventOperatorEnum.IsBetweenOrEqual)
                {
                    return (byte)LOGIC_OPERATOR.OR;
                }
                return (byte)LOGIC_OPERATOR.AND;
            }
            return (byte)LOGIC_OPERATOR.OFF;


        }
        #endregion Configurations

        #region Validations

        /// <summary>
        /// There is no object-level error; all messages come per property.
        /// </summary>
        string IDataErrorInfo.Error { get { return null; } }
        /// <summary>
        /// WPF bindings call this with each bound property name. Names not in ValidatedProperties
        /// give null, and each listed name overwrites ErrorContent.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }

        /// <summary>
        /// Order matters for IsValid only in which check stops it first. Adding a name here enables
        /// its case in GetValidationError.
        /// </summary>
        static readonly string[] ValidatedProperties =
   {
            nameof(DeviationA),
            nameof(DeviationB),
            nameof(SelectedParameter),
            nameof(MinDurationMS),
            nameof(NumberSamplesAverage),
            nameof(OperatorA),


        };

        /// <summary>
        /// Stops at the first failing property. For example, with valid thresholds but no parameter
        /// selected, the loop stops at the third entry, and ErrorContent then shows the parameter
        /// message.
        /// </summary>
        public bool IsValid()
        {
            foreach (string property in ValidatedProperties)
            {
                if (GetValidationError(property) != null)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Returns null for valid or unlisted names. Otherwise it returns a translated message,
        /// prefixed with the field label when the number format is wrong.
        /// </summary>
        string GetValidationError(string propertyName)
        {
            // Unlisted names return before ErrorContent is touched, so only the listed names
            // change the banner.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string error = null;
            // An unchecked cancel stage is never validated, and its error banner is cleared.
            if (Stage == EventConfigurationStageEnum.CANCEL && !IsCancelationChecked)
            {
                ErrorContent = "";
                return null;
            }

            switch (propertyName)
            {
                case nameof(DeviationA):
                    // A message from CommonChartUtils gets the threshold label prefix. The range
                    // and ordering checks run only when CommonChartUtils returns no message.
                    error = CommonChartUtils.ValidateFloatNumber(DeviationA);
                    if (string.IsNullOrEmpty(error))
                    {
                        error = ValidateDeviation(DeviationA);
                    }
                    else
                    {
                        error = FIRST_THRESHOLD_ERROR + error;
                    }
                    break;
                case nameof(DeviationB):
                    // With a single-threshold operator the second threshold is never checked,
                    // whatever its text.
                    if (IsOperatorBetween())
                    {
                        error = CommonChartUtils.ValidateFloatNumber(DeviationB);
                        if (string.IsNullOrEmpty(error))
                        {
                            // ValidateDeviation reads both text fields itself, so the B check can
                            // report a problem with A, such as a negative first value in
                            // percentage mode.
                            error = ValidateDeviation(DeviationB);
                        }
                        else
                        {
                            error = SECOND_THRESHOLD_ERROR + error;
                        }
                    }
                    break;
                case nameof(SelectedParameter):
                    if (SelectedParameter == null)
                        error = MANDATORY_FIELD_SELECTED_PARAMETER;
                    break;
                case nameof(MinDurationMS):
                    // When min duration is hidden, it never blocks the page.
                    if (!IsMinDurationVisible) return null;
                    // Format messages get the min duration label. Only a value that passes the
                    // format check goes on to the whole-event comparison.
                    error = CommonChartUtils.ValidateFloatNumberEmptyOrZero(MinDurationMS);
                    if (!string.IsNullOrEmpty(error))
                    {
                        error = MIN_DURATION_ERROR + error;
                    }
                    else
                    {
                        error = ValidateMinDuration();
                    }
                    break;
                case nameof(NumberSamplesAverage):
                    error = CommonChartUtils.ValidateIntegerNumberEmptyOrZero(NumberSamplesAverage, int.MaxValue);
                    if (!string.IsNullOrEmpty(error))
                        error = NUMBER_SAMPLES_AVERAGE_ERROR + error;
                    break;
                case nameof(OperatorA):
                    // OperatorA stays null from Init until the user picks an operator, so a new
                    // page fails here.
                    if (OperatorA == null)
                        error = CHOOSE_OPERATOR_A;
                    break;
            }

            // ErrorContent ends up holding the result of the last property checked, so a later
            // valid property overwrites an earlier error message.
            ErrorContent = error;
            return error;
        }
        string ValidateMinDuration()
        {
            // DCS events skip the whole-event comparison. Unparseable text on either side becomes
            // 0, so an empty MinDurationWholeEvent rejects any positive duration.
            if (_elass == EventClass.DCS) return null;
            // min duration
            _ = float.TryParse(MinDurationMS, NumberStyles.Any, CultureInfo.InvariantCulture, out var minDuration1);
            // Example: a MinDurationMS of "50" against a whole-event value of "20" returns the
            // error. "20" against "20" passes, because only a strictly greater value fails.
            _ = float.TryParse(MinDurationWholeEvent, NumberStyles.Any, CultureInfo.InvariantCulture, out var minDuration2);
            if (minDuration1 > minDuration2)
            {
                return MIN_DURATION_BIGGER_WHOLE_EVENT;
            }
            return null;
        }
        /// <summary>
        /// Checks the threshold pair for sign and order, and on non-activate pages against the
        /// activate values. It returns the first message found, or null.
        /// </summary>
        string ValidateDeviation(string deviation)
        {
            // With no operator there is nothing to compare against, so this message comes before
            // any threshold check.
            if (OperatorA == null)
                return CHOOSE_OPERATOR_A;


            float deviationA;

            // NaN marks a missing second bound. It stays NaN for single-threshold operators and
            // when DeviationB is empty.
            float deviationB = float.NaN;
            // Both values are reparsed from the text fields here, so one call checks the pair
            // whatever the deviation argument is. A failed parse leaves deviationA at 0.
            float.TryParse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture, out deviationA);
            if (DeviationMode == DeviationModeEnum.PercentageDeviation)
            {
                // Only percentage mode rejects negative values. Unit and independent modes accept
                // a value such as -5.
                if (deviationA < 0)
                {
                    return VALUE_CANNOT_BE_NEGATIVE_WHEN_PERCENTAGE;
                }
            }
            // An empty DeviationB skips the order check. The DeviationB case in GetValidationError
            // checks its format separately.
            if (IsOperatorBetween() && !string.IsNullOrEmpty(DeviationB))
            {
                float.TryParse(DeviationB, NumberStyles.Any, CultureInfo.InvariantCulture, out deviationB);
                if (DeviationMode == DeviationModeEnum.PercentageDeviation)
                {
                    if (deviationB < 0)
                    {
                        return VALUE_CANNOT_BE_NEGATIVE_WHEN_PERCENTAGE;
                    }
                }


                // Band thresholds must be strictly increasing. For example, 5 and 5 is rejected,
                // while 5 and 6 is accepted.
                if (deviationA >= deviationB)
                {
                    return SECOND_VALUE_SHOULD_BE_GREATER_THAN_FIRST;
                }
            }



            // Non-activate stages are checked against the activate page's first operator and
            // thresholds, so ActivateOperatorA, ActivateDeviationA and ActivateDeviationB must be
            // set before this page validates. A null ActivateOperatorA throws here. The Prtrigger
            // stage matches no branch below and is not constrained.
            if (Stage != EventConfigurationStageEnum.ACTIVATE)
            {
                switch (ActivateOperatorA.OperatorEnum)
                {
                    case CustomEventOperatorEnum.Greater:
                    case CustomEventOperatorEnum.GTE:
                        // For a rising activate condition, deactivate must sit at or above the
                        // activate threshold, and cancel strictly below it. For example, activate
                        // GT 10 accepts a deactivate of 10 or more and a cancel of 9.9 or less.
                        if (Stage == EventConfigurationStageEnum.DEACTIVATE)
                        {
                            if (deviationA < ActivateDeviationA)
                            {
                                return VALUE_SHOULD_BE_GTE_ACTIVATE_VALUE;
                            }
                        }
                        else if (Stage == EventConfigurationStageEnum.CANCEL)
                        {
                            if (deviationA >= ActivateDeviationA)
                            {
                                return VALUE_SHOULD_BE_LESS_THAN_ACTIVATE_VALUE;
                            }
                        }
                        break;
                    case CustomEventOperatorEnum.Less:
                    case CustomEventOperatorEnum.LTE:
                        // Mirror of the rising case. With activate LT 10, a deactivate of 10 or
                        // less passes and 10.1 fails, while a cancel must be above 10.
                        if (Stage == EventConfigurationStageEnum.DEACTIVATE)
                        {
                            if (deviationA > ActivateDeviationA)
                            {
                                return VALUE_SHOULD_BE_LTE_ACTIVATE_VALUE;
                            }
                        }
                        else if (Stage == EventConfigurationStageEnum.CANCEL)
                        {
                            if (deviationA <= ActivateDeviationA)
                            {
                                return VALUE_SHOULD_BE_GREATER_THAN_ACTIVATE_VALUE;
                            }
                        }
                        break;
                    // For band operators both bounds are compared. deviationB stays NaN when
                    // DeviationB is empty, and every comparison with NaN is false, so the
                    // second-bound check then passes silently.
                    case CustomEventOperatorEnum.IsNotBetween:
                    case CustomEventOperatorEnum.IsNotBetweenOrEqual:
                        // Example with an activate band outside 10 to 20. Deactivate needs a first
                        // value of 10 or less and a second of 20 or more. Cancel must lie strictly
                        // inside the band, for example 11 and 19.
                        if (Stage == EventConfigurationStageEnum.DEACTIVATE)
                        {
                            if (deviationA > ActivateDeviationA)
                            {
                                return FIRST_VALUE_SHOULD_BE_LTE_ACTIVATES_FIRST_VALUE;
                            }
                            if (deviationB < ActivateDeviationB)
                            {
                                return SECOND_VALUE_SHOULD_BE_GTE_ACTIVATES_SECOND_VALUE;
                            }
                        }
                        else if (Stage == EventConfigurationStageEnum.CANCEL)
                        {
                            if (deviationA <= ActivateDeviationA)
                            {
                                return FIRST_VALUE_SHOULD_BE_GREATER_THAN_ACTIVATES_FIRST_VALUE;
                            }
                            if (deviationB >= ActivateDeviationB)
                            {
                                return SECOND_VALUE_SHOULD_BE_LESS_THAN_ACTIVATES_SECOND_VALUE;
                            }
                        }
                        break;
                    case CustomEventOperatorEnum.IsBetween:
                    case CustomEventOperatorEnum.IsBetweenOrEqual:
                        // Example with an activate band inside 10 to 20. Deactivate must stay
                        // within it, for example 12 and 18. Cancel must reach outside on both
                        // sides, for example 9 and 21.
                        if (Stage == EventConfigurationStageEnum.DEACTIVATE)
                        {
                            if (deviationA < ActivateDeviationA)
                            {
                                return FIRST_VALUE_SHOULD_BE_GTE_ACTIVATES_FIRST_VALUE;
                            }
                            if (deviationB > ActivateDeviationB)
                            {
                                return SECOND_VALUE_SHOULD_BE_LTE_ACTIVATES_SECOND_VALUE;
                            }
                        }
                        else if (Stage == EventConfigurationStageEnum.CANCEL)
                        {
                            if (deviationA >= ActivateDeviationA)
                            {
                                return FIRST_VALUE_SHOULD_BE_LESS_THAN_ACTIVATES_FIRST_VALUE;

                            }
                            if (deviationB <= ActivateDeviationB)
                            {
                                return SECOND_VALUE_SHOULD_BE_GREATER_THAN_ACTIVATES_SECOND_VALUE;
                            }
                        }
                        break;
                }

            }
            return null;

        }
        #endregion Validations

        /// <summary>
        /// True for the two-threshold (band) operators only. It is false until an operator is
        /// chosen.
        /// </summary>
        public bool IsOperatorBetween()
        {
            if (_operatorA == null) return false;
            if (_operatorA.OperatorEnum == CustomEventOperatorEnum.IsNotBetween
            || _operatorA.OperatorEnum == CustomEventOperatorEnum.IsBetween
                     || _operatorA.OperatorEnum == CustomEventOperatorEnum.IsNotBetweenOrEqual
            || _operatorA.OperatorEnum == CustomEventOperatorEnum.IsBetweenOrEqual)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the key/value list for the stage passed in. That argument, not Stage, chooses the
        /// branch. The phase key is added only for activate.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetConfigurationsContainer(EventConfigurationStageEnum stage)
        {
            // A new container on every call, so repeated calls do not accumulate entries.
            var Params = new ConfigurationParameterAndValueContainer();

            // DCS events always carry the signal parameter.
            if (_elass == EventClass.DCS)
            {
                // For DCS, the activate branch writes this key again with the same text. Each read
                // of _Parameter also sets the parameter's sync interval again.
                Params.AddParamWithValue(StandardConfigurationEnum.Activate_SIGNAL_TP_N, _Parameter);
            }

            // Each stage writes its own set of keys; only the Activate stage adds the
            // phase-measurement key afterwards. Every float.Parse here assumes the page already
            // passed IsValid, because an empty or malformed DeviationA or DeviationB throws
            // instead of being skipped.
            if (stage == EventConfigurationStageEnum.Prtrigger)
            {
                #region Predetect
                // Predetect uses _PredetectParameter rather than _Parameter, so its text comes
                // from the RMS and DIRECT_50 copy.
                Params.AddParamWithValue(StandardConfigurationEnum.Predetect_SIGNAL_TP_N, _PredetectParameter);
                Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_PREDETECT_D_OPA, Get_D_OPA());

                Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_PREDETECT_D_MODE, Get_DeviationMode());


                // In independent mode the single threshold goes into the shared percent-reference
                // key, and the A percent is zeroed.
                if (DeviationMode == DeviationModeEnum.IndependentDeviation)
                {
                    Params.AddParamWithValue(StandardConfigurationEnum.SETUP_EVENT_STANDART_PERCENT_REFERENCE_VALUE, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));
                    Params.AddParamWithValue(StandardConfigurationEnum.Predetect_RV_Threshold_A_Percent, 0f);
                }
                else
                {
                    // DCS events send a fixed 100 percent instead of the user's value.
                    if (_elass != EventClass.DCS)
                    {
                        Params.AddParamWithValue(StandardConfigurationEnum.Predetect_RV_Threshold_A_Percent, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        Params.AddParamWithValue(StandardConfigurationEnum.Predetect_RV_Threshold_A_Percent, 100f);
                    }
                }

                Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_PREDETECT_V_TYPE, Get_ReferenceType());
                // For band operators in independent mode the keys written above are written again
                // with swapped values, so the repeated calls must keep this order.
                if (IsOperatorBetween())
                {
                    // Example in independent mode with IsBetween 5 to 8: first the shared
                    // reference key gets 5 and the A percent gets 0. These lines write the two
                    // keys again as 0 and 5, and the B percent then gets 8.
                    if (DeviationMode == DeviationModeEnum.IndependentDeviation)
                    {
                        Params.AddParamWithValue(StandardConfigurationEnum.SETUP_EVENT_STANDART_PERCENT_REFERENCE_VALUE, 0f);
                        Params.AddParamWithValue(StandardConfigurationEnum.Predetect_RV_Threshold_A_Percent, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));
                    }
                    Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_PREDETECT_D_OPB, Get_D_OPB());
                    // DeviationB is parsed only for band operators, so its text is ignored
                    // otherwise.
                    Params.AddParamWithValue(StandardConfigurationEnum.Predetect_RV_Threshold_B_Percent, float.Parse(DeviationB, NumberStyles.Any, CultureInfo.InvariantCulture));
                }
                // Written for every predetect page, as OFF when the operator has a single
                // threshold.
                Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_PREDETECT_D_OP_LOGIC, Get_Logic_Operator());

                // This test uses ReferenceType itself rather than Get_ReferenceType. In
                // independent mode, a leftover AverageOfNSamples choice therefore still writes the
                // count.
                if (ReferenceType == ReferenceValueTypeEnum.AverageOfNSamples)
                {
                    Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_PREDETECT_V_N_AVG, Get_Activate_V_N_Avg());
                }
                #endregion
            }
            else if (stage == EventConfigurationStageEnum.ACTIVATE)
            {
                // For DCS this key was already written above with the same text, so both writes
                // carry identical values.
                Params.AddParamWithValue(StandardConfigurationEnum.Activate_SIGNAL_TP_N, _Parameter);
                Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_ACTIVATE_D_OPA, Get_D_OPA());

                Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_ACTIVATE_D_MODE, Get_DeviationMode());
                // Independent mode puts the value into the absolute A threshold and zeroes the
                // percent. Non-DCS pages in other modes use the percent key instead.
                if (DeviationMode == DeviationModeEnum.IndependentDeviation)
                {
                    Params.AddParamWithValue(StandardConfigurationEnum.Activate_RV_Threshlod_A, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));
                    Params.AddParamWithValue(StandardConfigurationEnum.Activate_RV_Threshlod_A_Percent, 0f);
                }
                else
                {
                    // DCS writes the user's value as the absolute threshold and to the shared
                    // reference key, and fixes both percents at 100.
                    if (_elass == EventClass.DCS)
                    {
                        Params.AddParamWithValue(StandardConfigurationEnum.Activate_RV_Threshlod_A, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));
                        // DCS activate also fills in the predetect A percent, so that key is set
                        // even without a predetect page.
                        Params.AddParamWithValue(StandardConfigurationEnum.SETUP_EVENT_STANDART_PERCENT_REFERENCE_VALUE, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));
                        Params.AddParamWithValue(StandardConfigurationEnum.Activate_RV_Threshlod_A_Percent, 100f);
                        Params.AddParamWithValue(StandardConfigurationEnum.Predetect_RV_Threshold_A_Percent, 100f);
                    }
                    else
                    {
                        Params.AddParamWithValue(StandardConfigurationEnum.Activate_RV_Threshlod_A_Percent, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));
                    }
                }

                Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_ACTIVATE_V_TYPE, Get_ReferenceType());


                // DCS has no activate duration. Deactivate and cancel still send one.
                if (_elass != EventClass.DCS)
                {
                    Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_ACTIVATE_D_TIME_N, Get_Min_Time_N());
                }

                if (IsOperatorBetween())
                {
                    // The same swap as in predetect: the absolute A threshold drops to 0 and the
                    // value moves to the percent key.
                    if (DeviationMode == DeviationModeEnum.IndependentDeviation)
                    {
                        Params.AddParamWithValue(StandardConfigurationEnum.Activate_RV_Threshlod_A, 0f);
                        Params.AddParamWithValue(StandardConfigurationEnum.Activate_RV_Threshlod_A_Percent, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));
                    }
                    Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_ACTIVATE_D_OPB, Get_D_OPB());
                    Params.AddParamWithValue(StandardConfigurationEnum.Activate_RV_Threlod_B_Percent, float.Parse(DeviationB, NumberStyles.Any, CultureInfo.InvariantCulture));
                }

                Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_ACTIVATE_D_OP_LOGIC, Get_Logic_Operator());
                if (ReferenceType == ReferenceValueTypeEnum.AverageOfNSamples)
                {
                    Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_ACTIVATE_V_N_AVG, Get_Activate_V_N_Avg());
                }

            }
            else if (stage == EventConfigurationStageEnum.DEACTIVATE)
            {
                // The cancel branch uses its own Cancel_SIGNAL_TP_N key instead of this one.
                Params.AddParamWithValue(StandardConfigurationEnum.Deactivate_and_Cancel_SIGNAL_TP_N, _Parameter);
                Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_DEACTIVATE_D_OPA, Get_D_OPA());

                Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_DEACTIVATE_D_MODE, Get_DeviationMode());


                // Deactivate puts the independent value into the percent key and zeroes the
                // absolute one, the reverse of the activate and cancel branches.
                if (DeviationMode == DeviationModeEnum.IndependentDeviation)
                {
                    Params.AddParamWithValue(StandardConfigurationEnum.Deactivate_RVThreshold_A_Percent, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));
                    Params.AddParamWithValue(StandardConfigurationEnum.Deactivate_RVThreshold_A, 0f);
                }
                else if (_elass == EventClass.DCS)
                {
                    Params.AddParamWithValue(StandardConfigurationEnum.Deactivate_RVThreshold_A_Percent, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));
                    Params.AddParamWithValue(StandardConfigurationEnum.Deactivate_RVThreshold_A, 100f);
                }
                else
                {
                    Params.AddParamWithValue(StandardConfigurationEnum.Deactivate_RVThreshold_A, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));
                }

                Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_DEACTIVATE_V_TYPE, Get_ReferenceType());

                Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_DEACTIVATE_D_TIME_N, Get_Min_Time_N());

                if (IsOperatorBetween())
                {
                    if (DeviationMode == DeviationModeEnum.IndependentDeviation)
                    {
                        // For band operators in independent mode, the two A keys are written again
                        // the other way round: percent 0 and the value in the absolute key.
                        Params.AddParamWithValue(StandardConfigurationEnum.Deactivate_RVThreshold_A_Percent, 0f);
                        Params.AddParamWithValue(StandardConfigurationEnum.Deactivate_RVThreshold_A, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));
                    }
                    Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_DEACTIVATE_D_OPB, Get_D_OPB());
                    Params.AddParamWithValue(StandardConfigurationEnum.Deactivate_RVThreshold_B_Percent, float.Parse(DeviationB, NumberStyles.Any, CultureInfo.InvariantCulture));
                }

                Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_DEACTIVATE_D_OP_LOGIC, Get_Logic_Operator());

                if (ReferenceType == ReferenceValueTypeEnum.AverageOfNSamples)
                {
                    Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_DEACTIVATE_V_N_AVG, Get_Activate_V_N_Avg());
                }
            }
            else if (stage == EventConfigurationStageEnum.CANCEL)
            {
                // An unchecked cancel writes no cancel keys, which matches validation skipping the
                // page in that case.
                if (IsCancelationChecked)
                {
                    Params.AddParamWithValue(StandardConfigurationEnum.Cancel_SIGNAL_TP_N, _Parameter);
                    Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_CANCEL_D_OPA, Get_D_OPA());

                    Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_CANCEL_D_MODE, Get_DeviationMode());

                    // Cancel has no DCS-specific threshold branch. A DCS value goes into the
                    // percent key like any other non-independent mode.
                    if (DeviationMode == DeviationModeEnum.IndependentDeviation)
                    {
                        Params.AddParamWithValue(StandardConfigurationEnum.Cancel_RVThreshold_A, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));
                        Params.AddParamWithValue(StandardConfigurationEnum.Cancel_RVThreshold_A_Percent, 0f);
                    }
                    else
                    {
                        Params.AddParamWithValue(StandardConfigurationEnum.Cancel_RVThreshold_A_Percent, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));

                    }

                    Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_CANCEL_V_TYPE, Get_ReferenceType());

                    Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_CANCEL_D_TIME_N, Get_Min_Time_N());

                    if (IsOperatorBetween())
                    {
                        if (DeviationMode == DeviationModeEnum.IndependentDeviation)
                        {
                            Params.AddParamWithValue(StandardConfigurationEnum.Cancel_RVThreshold_A, 0f);
                            Params.AddParamWithValue(StandardConfigurationEnum.Cancel_RVThreshold_A_Percent, float.Parse(DeviationA, NumberStyles.Any, CultureInfo.InvariantCulture));
                        }
                        Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_CANCEL_D_OPB, Get_D_OPB());
                        Params.AddParamWithValue(StandardConfigurationEnum.Cancel_RVThreshold_B_Percent, float.Parse(DeviationB, NumberStyles.Any, CultureInfo.InvariantCulture));
                    }

                    Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_CANCEL_D_OP_LOGIC, Get_Logic_Operator());

                    if (ReferenceType == ReferenceValueTypeEnum.AverageOfNSamples)
                    {
                        Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_CANCEL_V_N_AVG, Get_Activate_V_N_Avg());
                    }
                }
                    
                

                // For DCS the minimum cycle count is stored under the deactivate averaging key,
                // and it is written even when cancel is unchecked. An invalid entry is simply
                // omitted.
                if (_elass == EventClass.DCS)
                {
                    if (MinimumNumberOfCycles.HasValue)
                    {
                        Params.AddParamWithValue(StandardConfigurationEnum.STD_EV_DEACTIVATE_V_N_AVG, MinimumNumberOfCycles.Value);
                    }
                }
            }

            // Phase keys are written only for activate, after all threshold keys.
            if (stage == EventConfigurationStageEnum.ACTIVATE)
            {
                // With all channels selected, the first chosen phase selects a line pair. ABN and
                // "no phase" both map to ABN, and any other phase adds no phase key at all.
                if (_isAllChannels)
                {
                    switch (_selectedPhase)
                    {
                        case PhaseMeasurementWithDuplicationsEnum.AB:
                            Params.AddParamWithValue(StandardConfigurationEnum.Create_Event_PHASE_MEASUREMENT, (byte)PHASE_MODE.AB);
                            break;
                        case PhaseMeasurementWithDuplicationsEnum.BC:
                            Params.AddParamWithValue(StandardConfigurationEnum.Create_Event_PHASE_MEASUREMENT, (byte)PHASE_MODE.BC);
                            break;
                        case PhaseMeasurementWithDuplicationsEnum.ABN:
                        case PhaseMeasurementWithDuplicationsEnum.None:
                            Params.AddParamWithValue(StandardConfigurationEnum.Create_Event_PHASE_MEASUREMENT, (byte)PHASE_MODE.ABN);
                            break;
                    }
                }
                else
                {
                    // A single channel with a chosen phase is always sent as phase A, whichever
                    // phase was picked.
                    if (_selectedPhase != PhaseMeasurementWithDuplicationsEnum.None)
                    {
                        //One Phase Case.
                        Params.AddParamWithValue(StandardConfigurationEnum.Create_Event_PHASE_MEASUREMENT, (byte)PHASE_MODE.A);
                    }
                    else
                    {
                        //Three Phase Case.
                        Params.AddParamWithValue(StandardConfigurationEnum.Create_Event_PHASE_MEASUREMENT, (byte)PHASE_MODE.THREE_PHASE);
                    }
                }

            }
            return Params;
        }

        #region Private fields
        /// <summary>
        /// Set from the dialog's all-channels flag. It decides whether _selectedPhase maps to a
        /// line pair or to a single-phase or three-phase key.
        /// </summary>
        bool _isAllChannels;

        /// <summary>
        /// Event class fixed at construction. DCS changes the parameter text, threshold keys,
        /// durations and cycle count handling.
        /// </summary>
        EventClass _elass;
        bool _isDeviationFocused;
        /// <summary>
        /// Banner text, written by every validation of a listed property.
        /// </summary>
        string _errorContent;
        OperatorItemViewModel _activateOperatorA;
        /// <summary>
        /// Activate page thresholds that ValidateDeviation compares on other stages. Both stay 0
        /// until assigned.
        /// </summary>
        float _activateDeviationA, _activateDeviationB;
        string _parameterA_ButtonContent;
        string _parameterB_ButtonContent;
        string _deviationA, _deviationB;
        bool _isLogicOperatorEnabled;
        bool _isParameterAButtonEnabled;
        bool _isOperatorAEnabled;
        bool _isReferenceTypeEnabled;
        bool _isDeviationModeEnabled;
        bool _isAverageSamplesVisible;

        bool _isCancelationChecked;
        bool _isCancelationEnabled;
        /// <summary>
        /// Null until the user picks an operator. IsOperatorBetween and Get_Logic_Operator read it
        /// directly.
        /// </summary>
        OperatorItemViewModel _operatorA;
        /// <summary>
        /// Holds the enum's default value until Init sets Less.
        /// </summary>
        CustomEventOperatorEnum _operatorB;
        DeviationModeEnum _deviationMode;
        ReferenceValueTypeEnum _referenceType;
        EventLogicOperatorEnum _logicOperator;

        bool _isOperatorBVisible;
        bool _isParameterBVisible;
        bool _isDeviationBVisible;
        bool _isDeviationModeBVisible;
        bool _isReferenceTypeBVisible;
        bool _isReferenceTypeAVisible;

        /// <summary>
        /// Minimum duration text in milliseconds, behind MinDurationMS.
        /// </summary>
        string _minDuration;
        string _numberSamplesAverage;

        string _displayName;
        WizardPageLocation _pageLocation;
        PageStepType _pageType;
        /// <summary>
        /// Null until a parameter is chosen. _Parameter and _PredetectParameter read it without a
        /// null check, so building configurations needs a selection.
        /// </summary>
        SelectedParameterViewModel _selectedParameter;
        /// <summary>
        /// Stage of this page, given to the constructor.
        /// </summary>
        EventConfigurationStageEnum _stage;
        #endregion Private fields
    }
}
