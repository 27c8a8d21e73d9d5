/*
 * Runs a multi-page wizard that either creates an event configuration on a server or edits a
 * stored one. In new mode, the first page picks a type, and CreatePagesByEventType then appends a
 * standard page, an aggregated page or four custom pages. In edit mode, Init fetches the stored
 * configuration and builds the matching pages without a type page. _state and a stack of visited
 * steps drive forward and back navigation. Pages are found by fixed indexes, which shift by one
 * between the two modes. The last step merges the pages' containers in GetConfigurations and sends
 * them through the system service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.MeasurementsParameters;
using FENROBEX.Client.SystemModule.Events;
using FENROBEX.Client.SystemModule.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;
using TelroLor;
namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.Server_Configurations.Events.Wizard
{
    /// <summary>
    /// Pages holds the wizard pages in a fixed order that the index lookups rely on. New mode puts
    /// the type selection page at 0. Edit mode starts directly with the configuration pages, so
    /// each custom page sits one index lower than in new mode.
    /// </summary>
    public class NewEventWizardViewModel : WizardViewModel
    {
        /// <summary>
        /// True when the constructor received an existing configuration. It selects the page-index
        /// offset and the add-or-update flag sent to the server, and it decides whether the stored
        /// configuration ID is appended.
        /// </summary>
        private bool _isEditMode;
        /// <summary>
        /// In edit mode this starts as the container passed by the caller and is then replaced by
        /// the full configuration returned by the server. Every TryToAddEvent call, in either mode,
        /// overwrites it again with the container built from the pages.
        /// </summary>
        private ConfigurationParameterAndValueContainer _eventConfigurations;
        /// <summary>
        /// Current wizard step. MoveToNextPage switches on it, and IsOnLastPage reads it.
        /// </summary>
        protected NewEventWizardState _state;
        /// <summary>
        /// Steps entered so far, with the current step normally on top. MoveToPrevoiusPage pops the
        /// top entry and takes the new top as _state.
        /// </summary>
        protected Stack<NewEventWizardState> _wizardStateFlow;
        /// <summary>
        /// Resolved in every mode, because both new and edit flows send their final request through
        /// it.
        /// </summary>
        private ISystemService _communicationService;
        /// <summary>
        /// Resolved only in edit mode, where Init is its only user.
        /// </summary>
        private IConfigurationService _configurationService;
        private ServerCompositeKey _serverKey;
        /// <summary>
        /// Set only in edit mode, from the fetched configuration. GetConfigurations reads its event
        /// type and configuration ID there.
        /// </summary>
        private EventConfigurationArgs _eventArgs;
        /// <summary>
        /// Events offered to the aggregated page. They come from the caller and are handed on
        /// unchanged, and the value may be null.
        /// </summary>
        private ObservableCollection<EventViewModel> _supportedEventsForAggregatedEvent;
        /// <summary>
        /// Sent with the create-or-update request. It becomes true when an aggregation type is
        /// chosen, or when the fetched configuration carries the aggregation logic value.
        /// </summary>
        private bool _isAggregated;
        /// <summary>
        /// Event class the custom pages were built for. SelectedEventTypeChanged compares it with
        /// the selection, and CreateConfigurationsCustomEvent adds the oscillatory-only settings
        /// when it is Oscillatory. It keeps the enum default until a custom flow sets it.
        /// </summary>
        private EventClass _ec;
        #region Properties
        public override bool IsOnLastPage
        {
            get
            {
                // Reports the last page for the three steps whose next action sends the request
                // (standard, aggregated and custom cancelling). It also reports the last page for
                // the finished step, and whenever VisualState is Error, whatever the step.
                if (_state == NewEventWizardState.EventConfiguration || _state == NewEventWizardState.EventAggregationConfiguration || _state == NewEventWizardState.CustomCancelConfig || _state == NewEventWizardState.EventAdded || this.VisualState == WizardVisualState.Error)
                    return true;
                return false;
            }
        }
        public override string ModuleName
        {
            get
            {
                return "SystemModule";
            }
        }
        #endregion
        #region C-tors
        /// <summary>
        /// A non-null eventConfigurations switches the wizard to edit mode. supportedEvents is only
        /// passed on to aggregated pages.
        /// </summary>
        public NewEventWizardViewModel(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer eventConfigurations = null, ObservableCollection<EventViewModel> supportedEvents = null)
        {
            _serverKey = serverKey;
            _isEditMode = false;
            _wizardStateFlow = new Stack<NewEventWizardState>();
            if (eventConfigurations != null)
            {
                _isEditMode = true;
                _eventConfigurations = eventConfigurations;
                _configurationService = ServiceLocator.Current.GetInstance<IConfigurationService>();
            }
            // Both modes need this service for the final create-or-update call.
            _communicationService = ServiceLocator.Current.GetInstance<ISystemService>();
            _supportedEventsForAggregatedEvent = supportedEvents;
            _isAggregated = false;
            // Init is async void. In edit mode, the constructor therefore returns before the
            // server reply arrives, and Pages stays empty until then. In new mode, the type page
            // is added before the constructor returns, because that branch never awaits.
            Init();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Builds the initial pages for the mode. Since it returns void, the constructor can
        /// neither await it nor catch its exceptions.
        /// </summary>
        private async void Init()
        {
            if (_isEditMode)
            {
                this.VisualState = WizardVisualState.InProcces;
                this.NotificationMessage = "Loading event's configurations from server...";
                // Asks the server for the full stored configuration of the event that the passed
                // container identifies. The reply pairs a status with the returned container.
                var receivedConfiguration = await _configurationService.SendOperation(_serverKey, FENROBEX.Data.RecordsContainer.OperationType.GetEventConfigurations, _eventConfigurations);
                if (receivedConfiguration.Item1 == PQZStatus.OK)
                {
                    this.VisualState = WizardVisualState.None;
                    _eventConfigurations = receivedConfiguration.Item2;
                    bool isAggregated = false;
                    byte configIndex;
                    // Only the presence of the aggregation logic value matters here. The byte read
                    // into configIndex is not used further.
                    if (_eventConfigurations.TryGetConfigurationValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_EV_AGG_LOGIC, out configIndex))
                    {
                        isAggregated = true;
                        _isAggregated = true;
                    }
                    // _eventArgs is built for every fetched configuration, aggregated or not,
                    // because GetConfigurations later needs its type and ID.
                    _eventArgs = new EventConfigurationArgs(_eventConfigurations);
                    if (isAggregated)
                    {
                        var eventArgs = new AggEventConfigurationArgs(_eventConfigurations);
                        CreateAggregatedEventPagesForEdit(eventArgs, _supportedEventsForAggregatedEvent);
                    }
                    else
                    {
                        // Each standard type gets a single form page, and the two custom types get
                        // the four custom pages. Any other type adds no page, which leaves Pages
                        // empty.
                        switch (_eventArgs.EventType)
                        {
                            case EventClassEventConfigEnum.sag:
                            case EventClassEventConfigEnum.swell:
                            case EventClassEventConfigEnum.interruption:
                            case EventClassEventConfigEnum.lowFreqePhenomena:
                            case EventClassEventConfigEnum.highFreqePhenomena:
                            case EventClassEventConfigEnum.transientOscillation:
                            case EventClassEventConfigEnum.transientImpulse:
                            case EventClassEventConfigEnum.rvc:
                            case EventClassEventConfigEnum.rcm:
                            case EventClassEventConfigEnum.unbaland:
                            case EventClassEventConfigEnum.freqeuncyDeviation:
                                CreateStandartEventPageForEdit(_eventArgs);
                                break;
                            case EventClassEventConfigEnum.customEvent:
                            case EventClassEventConfigEnum.customEventRMS:
                                CreateCustomEventPagesForEdit(_eventArgs);
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // A failed fetch leaves Pages empty and shows the status description.
                    // IsOnLastPage then reports true because of the Error state.
                    this.VisualState = WizardVisualState.Error;
                    this.NotificationMessage = receivedConfiguration.Item1.Description();
                }
            }
            else
            {
                // New mode starts with only the type selection page at index 0. Later pages are
                // appended once the user presses next.
                SelectEventTypePageViewModel vm = new SelectEventTypePageViewModel();
                this.Pages.Add(vm);
                this.CurrentPage = vm;
                this.Pages[0].PageLocation = WizardPageLocation.InList;
                this.CurrentPage.PageType = PageStepType.TitleOnly;
                _state = NewEventWizardState.SelectEventType;
                // The stack starts with SelectEventType, so stepping back from the first built
                // page returns to this step.
                _wizardStateFlow.Push(NewEventWizardState.SelectEventType);
            }
        }
        /// <summary>
        /// Rebuilds the four custom pages from a fetched configuration, in the order general,
        /// activation, deactivation, cancelling. This puts them at indexes 0 to 3, which the
        /// edit-mode offsets in MoveToNextPage and CreateConfigurationsCustomEvent expect.
        /// </summary>
        private void CreateCustomEventPagesForEdit(EventConfigurationArgs eventArgs)
        {
            // Falls back to UserCustomEvent when the configuration has no EventClass value. _ec is
            // set only when the value is present.
            EventClass elass = EventClass.UserCustomEvent;
            UInt16 evenClass;
            if (_eventConfigurations.TryGetConfigurationValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.EventClass, out evenClass))
            {
                elass = (EventClass)evenClass;
                _ec = elass;
            }
            var CreateCustomGeneralPage = new CreateCustomEventGeneralPageViewModel(elass);
            CreateCustomGeneralPage.EventName = eventArgs.EventName;
            // Numeric settings are shown as text through ToString, which formats with the current
            // culture.
            CreateCustomGeneralPage.UserTag = eventArgs.UserTag.ToString();
            CreateCustomGeneralPage.MinDuration = eventArgs.MinDuration.ToString();
            CreateCustomGeneralPage.MaxDuration = eventArgs.MaxDuration.ToString();
            if (elass == EventClass.Oscillatory)
            {
                PQZTimeSpan pQZTimespan;
                Int64 evenClass2;
                // The stored window duration is converted through PQZTimeSpan to milliseconds for
                // display. When no value is stored, a fixed tick count is used instead.
                if (_eventConfigurations.TryGetConfigurationValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.OscWindowDuration, out evenClass2))
                {
                    pQZTimespan = new PQZTimeSpan(evenClass2);
                }
                else
                {
                    pQZTimespan = new PQZTimeSpan(10000000000);
                }
                CreateCustomGeneralPage.WindowDuration = pQZTimespan.TotalMilliseconds.ToString();
            }
            // The general page becomes both the current page and the first step on the stack. The
            // other three pages are appended behind it.
            CreateCustomGeneralPage.PageType = PageStepType.TitleOnly;
            _state = NewEventWizardState.CustomGeneralConfig;
            _wizardStateFlow.Push(NewEventWizardState.CustomGeneralConfig);
            this.CurrentPage = CreateCustomGeneralPage;
            this.CurrentPage.PageLocation = WizardPageLocation.InList;
            this.Pages.Add(CreateCustomGeneralPage);
            var CreateCustomActivatePage = new CreateCustomEventActivatePageViewModel(_serverKey, EventConfigurationStageEnum.Activation, elass);
            // For these duplication modes, the selected parameter is rebuilt as a generated
            // measurement parameter labelled with the first, second or third phase duration text.
            // The label is the only difference between the three branches. Any other flag uses the
            // stored parameter as it is.
            switch (eventArgs.DuplicateFlag)
            {
                case DuplicationFlagEnum.Store:
                case DuplicationFlagEnum.Store_Duplication_Only_1st_Stop_if_found:
                case DuplicationFlagEnum.Store_Duplication_Only_1st_Continue:
                case DuplicationFlagEnum.Store_Duplication_Only_1st:
                    SelectedParameterViewModel dupParam = new SelectedParameterViewModel(new MeasurementParamBaseWithQuantity(FENROBEX.Data.Measurements.MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(eventArgs.SelectedParameter, FENROBEX.Data.Configurations.Enums.FENROBEXType.Type3, null, true), QuantityType.None, 0, null, null),
                        true, null, false, "", EnumHelper.Description(PhaseMeasurementWithDuplicationsEnum.First_Phase_Duration));
                    CreateCustomActivatePage.SelectedParameter = dupParam;
                    break;
                case DuplicationFlagEnum.Store_Duplication_Only_2nd_Stop_if_found:
                case DuplicationFlagEnum.Store_Duplication_Only_2nd:
                    SelectedParameterViewModel dupParam1 = new SelectedParameterViewModel(new MeasurementParamBaseWithQuantity(FENROBEX.Data.Measurements.MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(eventArgs.SelectedParameter, FENROBEX.Data.Configurations.Enums.FENROBEXType.Type3, null, true), QuantityType.None, 0, null, null),
                        true, null, false, "", EnumHelper.Description(PhaseMeasurementWithDuplicationsEnum.Second_Phase_Duration));
                    CreateCustomActivatePage.SelectedParameter = dupParam1;
                    break;
                case DuplicationFlagEnum.Store_Duplication_Only_3rd_Stop_if_found:
                case DuplicationFlagEnum.Store_Duplication_Only_3rd:
                    SelectedParameterViewModel dupParam2 = new SelectedParameterViewModel(new MeasurementParamBaseWithQuantity(FENROBEX.Data.Measurements.MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(eventArgs.SelectedParameter, FENROBEX.Data.Configurations.Enums.FENROBEXType.Type3, null, true), QuantityType.None, 0, null, null),
                        true, null, false, "", EnumHelper.Description(PhaseMeasurementWithDuplicationsEnum.Third_Phase_Duration));
                    CreateCustomActivatePage.SelectedParameter = dupParam2;
                    break;
                default:
                    CreateCustomActivatePage.SelectedParameter = new SelectedParameterViewModel(eventArgs.SelectedParameter, true, null);
                    break;
            }
            // GetOperator turns the stored operator enum into the operator object that the page
            // binds to.
            CreateCustomActivatePage.OperatorA = CreateCustomActivatePage.GetOperator(eventArgs.OperatorA);
            CreateCustomActivatePage.DeviationA = eventArgs.ActivateDA.ToString();
            // For oscillatory events, the threshold shown is the stored V value rather than the
            // deviation. It is shown in absolute mode, with the mode and reference type locked and
            // the minimum duration hidden.
            if (elass == EventClass.Oscillatory)
            {
                CreateCustomActivatePage.DeviationMode = DeviationModeEnum.Absolute;
                CreateCustomActivatePage.DeviationA = eventArgs.ActivateV_VALUE.ToString();
                CreateCustomActivatePage.IsDeviationModeEnabled = false;
                CreateCustomActivatePage.IsMinDurationVisible = false;
                CreateCustomActivatePage.IsReferenceTypeEnabled = false;
            }
            else
            {
                CreateCustomActivatePage.DeviationMode = eventArgs.DeviationMode;
            }
            CreateCustomActivatePage.ReferenceType = eventArgs.ReferenceType;
            // The averaging sample count applies only when the reference type is Average, and it
            // is filled in only then.
            if (CreateCustomActivatePage.ReferenceType == FENROBEX.Data.Events.Enums.ReferenceValueTypeEnum.Average)
            {
                CreateCustomActivatePage.NumberSamplesAverage = eventArgs.AvgSamples.ToString();
            }
            // The second deviation is filled in only for the between-style operators, which need
            // two limits.
            if (CreateCustomActivatePage.IsOperatorBetween())
            {
                CreateCustomActivatePage.DeviationB = eventArgs.ActivateDB.ToString();
            }
            CreateCustomActivatePage.MinDurationMS = eventArgs.MinDurationActivate.ToString();
            CreateCustomActivatePage.PageLocation = WizardPageLocation.Next;
            this.Pages.Add(CreateCustomActivatePage);
            CreateCustomEventActivatePageViewModel CreateCustomDeactivatePage = new CreateCustomEventActivatePageViewModel(_serverKey, EventConfigurationStageEnum.Deactivation, elass);
            // Only the deactivation page's own limits and duration are loaded here. Its operator,
            // parameter, mode and reference are copied from the activation page by
            // MigrateParametersFromActivatePageTo when the user moves past the activation step.
            SetCustomDeactivatePageOnInit(eventArgs, elass, CreateCustomDeactivatePage, CreateCustomActivatePage.IsOperatorBetween());
            this.Pages.Add(CreateCustomDeactivatePage);
            CreateCustomEventActivatePageViewModel CreateCustomCancelPage = new CreateCustomEventActivatePageViewModel(_serverKey, EventConfigurationStageEnum.Cancelling, elass);
            // The activation page's operator decides whether a second cancel limit is loaded.
            SetCustomCancelationPageOnEdit(eventArgs, CreateCustomActivatePage.IsOperatorBetween(), elass, CreateCustomCancelPage);
            CreateCustomCancelPage.PageLocation = WizardPageLocation.Next;
            CreateCustomCancelPage.PageType = PageStepType.Single;
            this.Pages.Add(CreateCustomCancelPage);
        }
        /// <summary>
        /// Fills the deactivation page with the stored limits and duration. For oscillatory events,
        /// the V value replaces the deviation and the same controls as on the activation page are
        /// locked or hidden.
        /// </summary>
        private static void SetCustomDeactivatePageOnInit(EventConfigurationArgs eventArgs, EventClass elass, CreateCustomEventActivatePageViewModel deactivatePageVM, bool IsOperatorBetween)
        {
            deactivatePageVM.DeviationA = eventArgs.DeactivateDA.ToString();
            if (elass == EventClass.Oscillatory)
            {
                deactivatePageVM.DeviationA = eventArgs.DeActivateV_VALUE.ToString();
                deactivatePageVM.IsMinDurationVisible = false;
                deactivatePageVM.IsDeviationModeEnabled = false;
                deactivatePageVM.IsReferenceTypeEnabled = false;
            }

            if (IsOperatorBetween)
            {
                deactivatePageVM.DeviationB = eventArgs.DeactivateDB.ToString();
            }
            deactivatePageVM.MinDurationMS = eventArgs.MinDurationDeactivate.ToString();
            deactivatePageVM.PageLocation = WizardPageLocation.Next;
        }
        /// <summary>
        /// Loads the cancelling limits, duration and check state. The cancellation toggle is
        /// disabled for every edited custom event, and oscillatory events also show the stored
        /// minimum cycle count.
        /// </summary>
        private static void SetCustomCancelationPageOnEdit(EventConfigurationArgs eventArgs, bool isOperatorBetween, EventClass elass, CreateCustomEventActivatePageViewModel cancelPageVM)
        {
            cancelPageVM.DeviationA = eventArgs.CancelDA.ToString();
            cancelPageVM.IsCancelationEnabled = false;
            if (elass == EventClass.Oscillatory)
            {
                cancelPageVM.MinimumNumberOfCyclesVisibility = true;
                cancelPageVM.MinimumNumberOfCyclesStr = eventArgs.OscilationMinimumCycles.ToString();
            }
            cancelPageVM.IsCancelationChecked = eventArgs.IsCancelationChecked;
            if (isOperatorBetween)
            {
                cancelPageVM.DeviationB = eventArgs.CancelDB.ToString();
            }
            cancelPageVM.MinDurationMS = eventArgs.MinDurationCancel.ToString();
        }
        /// <summary>
        /// An aggregated event in edit mode uses one page built from the fetched arguments. The
        /// page sits at index 0 and becomes the current step.
        /// </summary>
        private void CreateAggregatedEventPagesForEdit(AggEventConfigurationArgs eventArgs, ObservableCollection<EventViewModel> supportedEvents)
        {
            _isAggregated = true;
            CreateAggregatedEventPageViewModel CreateAggregatedEventPage = new CreateAggregatedEventPageViewModel(_serverKey, supportedEvents, eventArgs);
            CreateAggregatedEventPage.PageType = PageStepType.TitleOnly;
            _state = NewEventWizardState.EventAggregationConfiguration;
            _wizardStateFlow.Push(NewEventWizardState.EventAggregationConfiguration);
            this.CurrentPage = CreateAggregatedEventPage;
            this.CurrentPage.PageLocation = WizardPageLocation.InList;
            this.Pages.Add(CreateAggregatedEventPage);
        }
        /// <summary>
        /// A standard event in edit mode uses one page at index 0, filled from the fetched
        /// arguments. The hysteresis shown there is derived by GetHysteresis.
        /// </summary>
        private void CreateStandartEventPageForEdit(EventConfigurationArgs eventArgs)
        {
            CreateStandardEventPageViewModel CreateStandardEventPage = new CreateStandardEventPageViewModel(eventArgs.EventType);
            CreateStandardEventPage.PageType = PageStepType.Single;
            _state = NewEventWizardState.EventConfiguration;
            _wizardStateFlow.Push(NewEventWizardState.EventConfiguration);
            this.CurrentPage = CreateStandardEventPage;
            this.CurrentPage.PageLocation = WizardPageLocation.InList;
            this.Pages.Add(CreateStandardEventPage);
            CreateStandardEventPage.EventName = eventArgs.EventName;
            CreateStandardEventPage.UserTag = eventArgs.UserTag.ToString();
            CreateStandardEventPage.Threshold = eventArgs.ActivateDA.ToString();
            CreateStandardEventPage.Hysteresis = GetHysteresis(eventArgs).ToString();
            CreateStandardEventPage.CancelCondition = eventArgs.CancelDA.ToString();
            CreateStandardEventPage.MinDuration = eventArgs.MinDuration.ToString();
            CreateStandardEventPage.MaxDuration = eventArgs.MaxDuration.ToString();
            CreateStandardEventPage.CancelSwell = eventArgs.CancelSwell.ToString();
            CreateStandardEventPage.DeltaSteadyState = eventArgs.DeltaSteadyState.ToString();
            // The transient type is not read from the fetched arguments. Transient oscillation
            // events are simply set to FirstHalfCycle.
            if (eventArgs.EventType == EventClassEventConfigEnum.transientOscillation)
            {
                CreateStandardEventPage.SelectedTransientType = EventTransientTypeEnum.FirstHalfCycle;
            }
        }
        /// <summary>
        /// Derives the hysteresis from the deactivation limit (valA) and the activation limit
        /// (valB), with the sign chosen per event type. Example: a sag with activation 90 and
        /// deactivation 92 gives 92 - 90 = 2. A swell with activation 110 and deactivation 108
        /// gives 110 - 108 = 2.
        /// </summary>
        private float GetHysteresis(EventConfigurationArgs eventArgs)
        {
            float valA = eventArgs.DeactivateDA;
            float valB = eventArgs.ActivateDA;
            switch (eventArgs.EventType)
            {
                case EventClassEventConfigEnum.sag:
                    return valA - valB;
                case EventClassEventConfigEnum.swell:
                    return valB - valA;
                case EventClassEventConfigEnum.interruption:
                    return valA - valB;
                case EventClassEventConfigEnum.lowFreqePhenomena:
                    // Low-frequency phenomena show the raw deactivation value rather than a
                    // difference. Every type not listed uses deactivation minus activation, like a
                    // sag.
                    return valA;
                default:
                    return valA - valB;
            }
        }

        /// <summary>
        /// Builds the final container from the pages and sends it, as an add in new mode or an
        /// update in edit mode. Any exception, including the one GetConfigurations rethrows, ends
        /// in the Error state with the exception text shown.
        /// </summary>
        private async Task TryToAddEvent()
        {
            try
            {
                this.VisualState = WizardVisualState.InProcces;
                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                // The built container replaces _eventConfigurations. A later
                // CreatePagesByEventType call in new mode can therefore read an EventClass value
                // from it.
                _eventConfigurations = GetConfigurations();
                bool isAdd = true;
                if (_isEditMode)
                {
                    isAdd = false;
                }
                PQZStatus msg = await _communicationService.CreateOrUpdateEvent(_serverKey, _eventConfigurations, isAdd, _isAggregated);
                if (msg == PQZStatus.OK)
                {
                    this.VisualState = WizardVisualState.DONE;
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");
                    // On success the EventAdded step is pushed, so IsOnLastPage stays true and the
                    // next press closes the wizard through MoveToNextPage.
                    _state = NewEventWizardState.EventAdded;
                    _wizardStateFlow.Push(NewEventWizardState.EventAdded);
                }
                else
                {
                    // On a non-OK status the step is unchanged, so the next press sends the
                    // request again.
                    this.VisualState = WizardVisualState.Error;
                    this.NotificationMessage = msg.Description();
                }
                // Raised after both outcomes, so bindings re-read the next button caption.
                RaisePropertyChanged("NextButtonCaption");
            }
            catch (Exception ex)
            {
                this.VisualState = WizardVisualState.Error;
                this.NotificationMessage = ex.Message;
            }
        }
        /// <summary>
        /// Collects the settings from the pages according to the mode. A type page at index 0 means
        /// new mode, and the selected type picks the builder. Otherwise edit mode picks the builder
        /// by the fetched event type and appends the stored configuration ID, so the request
        /// targets that event. Returns null when no page of the expected kind sits at the index it
        /// looks at.
        /// </summary>
        private ConfigurationParameterAndValueContainer GetConfigurations()
        {
            ConfigurationParameterAndValueContainer eventConf = null;
            try
            {
                SelectEventTypePageViewModel fPage = this.Pages[0] as SelectEventTypePageViewModel;
                // Without a type page at index 0 and outside edit mode, nothing is built and null
                // is returned.
                if (fPage == null)
                {
                    if (_isEditMode)
                    {
                        // In edit mode both customEvent and customEventRMS take the custom path.
                        if (_eventArgs.EventType == EventClassEventConfigEnum.customEvent || _eventArgs.EventType == EventClassEventConfigEnum.customEventRMS)
                        {
                            eventConf = CreateConfigurationsCustomEvent();
                            eventConf.AddParamWithValue<uint>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_EV_CONFIGURATION_ID, _eventArgs.EventConfigurationID);
                        }
                        else if (_eventArgs.EventType == EventClassEventConfigEnum.eventAggregation)
                        {
                            eventConf = CreateConfigurationsAggregatedEvent();
                            eventConf.AddParamWithValue<uint>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_EV_CONFIGURATION_ID, _eventArgs.EventConfigurationID);
                        }
                        else
                        {
                            // Edit-mode standard and aggregated pages sit at index 0.
                            CreateStandardEventPageViewModel page = this.Pages[0] as CreateStandardEventPageViewModel;
                            if (page == null)
                            {
                                return null;
                            }
                            eventConf = page.GetConfigurationsContainer(_isEditMode);
                            eventConf.AddParamWithValue<uint>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_EV_CONFIGURATION_ID, _eventArgs.EventConfigurationID);
                        }
                        return eventConf;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // Both custom types share one builder. That builder takes the oscillatory
                    // extras from _ec rather than from this selection.
                    if (fPage.GetValue().Value.Equals(EventClassEventConfigEnum.customEvent) || fPage.GetValue().Value.Equals(EventClassEventConfigEnum.customEventRMS))
                    {
                        eventConf = CreateConfigurationsCustomEvent();
                    }
                    else if (fPage.GetValue().Value.Equals(EventClassEventConfigEnum.eventAggregation))
                    {
                        eventConf = CreateConfigurationsAggregatedEvent();
                    }
                    else
                    {
                        // In new mode, the single standard page follows the type page at index 1.
                        CreateStandardEventPageViewModel page = this.Pages[1] as CreateStandardEventPageViewModel;
                        if (page == null)
                        {
                            return null;
                        }
                        eventConf = page.GetConfigurationsContainer(_isEditMode);
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows the error and rethrows, so TryToAddEvent's handler sets the same state
                // again with the same message.
                this.VisualState = WizardVisualState.Error;
                this.NotificationMessage = ex.Message;
                throw;
            }
            return eventConf;
        }
        /// <summary>
        /// The offset maps the aggregated page to index 1 in new mode (1 - 0 = 1) and to index 0 in
        /// edit mode (1 - 1 = 0).
        /// </summary>
        private ConfigurationParameterAndValueContainer CreateConfigurationsAggregatedEvent()
        {
            int page = _isEditMode ? 1 : 0;
            CreateAggregatedEventPageViewModel AggPage = this.Pages[1 - page] as CreateAggregatedEventPageViewModel;
            if (AggPage == null)
            {
                return null;
            }
            return AggPage.GetConfigurationsContainer(_isEditMode);
        }
        /// <summary>
        /// Merges the custom pages' containers in a fixed order: general settings, activation and
        /// predetection stages, deactivation, cancelling, then oscillatory-only constants. With
        /// page = 0 in new mode the pages are read at indexes 1 to 4. With page = 1 in edit mode
        /// they are read at 0 to 3.
        /// </summary>
        private ConfigurationParameterAndValueContainer CreateConfigurationsCustomEvent()
        {
            int page = _isEditMode ? 1 : 0;
            ConfigurationParameterAndValueContainer eventConf = null;
            CreateCustomEventGeneralPageViewModel GeneralEventPage = this.Pages[1 - page] as CreateCustomEventGeneralPageViewModel;
            if (GeneralEventPage == null)
            {
                return null;
            }
            // The general page's container is the base that every later stage is added into.
            eventConf = GeneralEventPage.GetConfigurationsContainer();
            CreateCustomEventActivatePageViewModel actPage = this.Pages[2 - page] as CreateCustomEventActivatePageViewModel;
            if (actPage != null)
            {
                // The activation page supplies three things: the aggregated-event flag of its
                // selected parameter, its activation stage and the predetection stage. No separate
                // predetection page is built in this class.
                eventConf.AddParamWithValue<bool>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.AddMinDurationAndMaxDurationToCommonAggEvent, actPage.SelectedParameter.IsAggregatedEvent);
                eventConf.AddRange(actPage.GetConfigurationsContainer(EventConfigurationStageEnum.Activation));
                eventConf.AddRange(actPage.GetConfigurationsContainer(EventConfigurationStageEnum.Predetection));
            }
            CreateCustomEventActivatePageViewModel page3 = this.Pages[3 - page] as CreateCustomEventActivatePageViewModel;
            if (actPage != null)
            {
                eventConf.AddRange(page3.GetConfigurationsContainer(EventConfigurationStageEnum.Deactivation));
            }
            CreateCustomEventActivatePageViewModel page4 = this.Pages[4 - page] as CreateCustomEventActivatePageViewModel;
            if (page4 != null)
            {
                eventConf.AddRange(page4.GetConfigurationsContainer(EventConfigurationStageEnum.Cancelling));
                // The minimum cycle count is added only for oscillatory events, and only when the
                // cancelling page holds a value for it.
                if (_ec == EventClass.Oscillatory)
                {
                    if(page4.MinimumNumberOfCycles != null)
                    {
                        eventConf.AddParamWithValue<uint>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.OscCancelConditionMinDuration, page4.MinimumNumberOfCycles.Value);
                    }
                }
            }
            // Oscillatory events also get a fixed calculation method and algorithm ID, plus
            // constant hysteresis and seek values that no page edits.
            if (_ec == EventClass.Oscillatory)
            {
                eventConf.AddParamWithValue<byte>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.EventCalculationMethod, (byte)EventCalculationMethodEnum.DC_component);
                eventConf.AddParamWithValue<byte>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.EventAlgorithmID, (byte)EventAlgorithmEnum.DC_Component);
                eventConf.AddParamWithValue<float>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.OscHysteresis, 100.0f);
                eventConf.AddParamWithValue<float>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.SeekDuration, 100.0f);
                eventConf.AddParamWithValue<float>(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.OscCancelConditionHysteresis, 100.0f);
            }
            return eventConf;
        }
        /// <summary>
        /// Appends the pages for the type chosen on the first page and records the new step. The
        /// current page is switched here directly rather than through ExecuteNextPage, so the type
        /// page's SaveData is not called on this path.
        /// </summary>
        private void CreatePagesByEventType()
        {
            SelectEventTypePageViewModel fPage = this.CurrentPage as SelectEventTypePageViewModel;
            if (fPage != null)
            {
                if (fPage.GetValue().Value.Equals(EventClassEventConfigEnum.customEvent) || fPage.GetValue().Value.Equals(EventClassEventConfigEnum.customEventRMS))
                {
                    EventClass eClass = EventClass.UserCustomEvent;
                    UInt16 evenClass;
                    // In new mode _eventConfigurations is null until a send has been attempted.
                    // After that it holds the container built then, and its EventClass value takes
                    // precedence over the type chosen now.
                    if (_eventConfigurations != null && _eventConfigurations.TryGetConfigurationValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.EventClass, out evenClass))
                    {
                        eClass = (EventClass)evenClass;
                    }
                    else
                    {
                        // With no stored class, customEventRMS maps to Oscillatory and customEvent
                        // keeps UserCustomEvent.
                        if (fPage.GetValue().Value.Equals(EventClassEventConfigEnum.customEventRMS))
                        {
                            eClass = EventClass.Oscillatory;
                            _ec = EventClass.Oscillatory;
                        }
                    }
                    _ec = eClass;
                    _state = NewEventWizardState.CustomGeneralConfig;
                    _wizardStateFlow.Push(NewEventWizardState.CustomGeneralConfig);
                    // The page order is fixed as general, activation, deactivation, cancelling, at
                    // indexes 1 to 4. SetNewCustomGeneralPage appends the general page and makes
                    // it current before the other three are added.
                    CreateCustomEventGeneralPageViewModel CreateCustomGeneralPage = new CreateCustomEventGeneralPageViewModel(eClass);
                    SetNewCustomGeneralPage(eClass, CreateCustomGeneralPage);
                    var CreateCustomActivatePage = new CreateCustomEventActivatePageViewModel(_serverKey, EventConfigurationStageEnum.Activation, eClass);
                    SetNewCustomActivationPage(eClass, CreateCustomActivatePage);
                    this.Pages.Add(CreateCustomActivatePage);
                    CreateCustomEventActivatePageViewModel CreateCustomDeactivatePage = new CreateCustomEventActivatePageViewModel(_serverKey, EventConfigurationStageEnum.Deactivation, eClass);
                    SetNewCustomDeactivatePage(eClass, CreateCustomActivatePage, CreateCustomDeactivatePage);
                    this.Pages.Add(CreateCustomDeactivatePage);
                    CreateCustomEventActivatePageViewModel CreateCustomCancelPage = new CreateCustomEventActivatePageViewModel(_serverKey, EventConfigurationStageEnum.Cancelling, eClass);
                    CreateCustomCancelPage.PageLocation = WizardPageLocation.Next;
                    CreateCustomCancelPage.PageType = PageStepType.Single;
                    SetNewCustomCancelPage(eClass, CreateCustomCancelPage);
                    this.Pages.Add(CreateCustomCancelPage);
                }
                else if (fPage.GetValue().Value.Equals(EventClassEventConfigEnum.eventAggregation))
                {
                    _state = NewEventWizardState.EventAggregationConfiguration;
                    _wizardStateFlow.Push(NewEventWizardState.EventAggregationConfiguration);
                    _isAggregated = true;
                    // A new aggregated page starts without arguments and receives the caller's
                    // list of supported events.
                    CreateAggregatedEventPageViewModel CreateAggregatedEventPage = new CreateAggregatedEventPageViewModel(_serverKey, _supportedEventsForAggregatedEvent, null);
                    CreateAggregatedEventPage.PageType = PageStepType.Single;
                    this.CurrentPage.PageLocation = WizardPageLocation.Prev;
                    this.CurrentPage = CreateAggregatedEventPage;
                    this.CurrentPage.PageLocation = WizardPageLocation.InList;
                    this.Pages.Add(CreateAggregatedEventPage);
                }
                else
                {
                    // Any other selection is treated as a standard type and gets one page built
                    // for it.
                    CreateStandardEventPageViewModel CreateStandardEventPage = new CreateStandardEventPageViewModel(fPage.GetValue().Value);
                    CreateStandardEventPage.PageType = PageStepType.Single;
                    _state = NewEventWizardState.EventConfiguration;
                    _wizardStateFlow.Push(NewEventWizardState.EventConfiguration);
                    this.CurrentPage.PageLocation = WizardPageLocation.Prev;
                    this.CurrentPage = CreateStandardEventPage;
                    this.CurrentPage.PageLocation = WizardPageLocation.InList;
                    this.Pages.Add(CreateStandardEventPage);
                }
            }
        }
        /// <summary>
        /// For oscillatory events, the cancel condition is unchecked and locked, the minimum cycle
        /// count is shown with a default of 2, and the minimum duration is hidden. Other classes
        /// keep the page's own defaults.
        /// </summary>
        private static void SetNewCustomCancelPage(EventClass elass, CreateCustomEventActivatePageViewModel CreateCustomCancelPage)
        {
            if (elass == EventClass.Oscillatory)
            {
                CreateCustomCancelPage.IsCancelationChecked = false;
                CreateCustomCancelPage.IsCancelationEnabled = false;
                CreateCustomCancelPage.MinimumNumberOfCyclesVisibility = true;
                CreateCustomCancelPage.MinimumNumberOfCyclesStr = "2";
                CreateCustomCancelPage.IsMinDurationVisible = false;
            }
        }
        /// <summary>
        /// Seeds the deactivation page with locked absolute mode, the RMS_1_2 reference and a Less
        /// operator. Leaving the activation step runs MigrateParametersFromActivatePageTo, which
        /// overwrites the operator, mode and reference with values derived from the activation
        /// page. These are only the values first shown.
        /// </summary>
        private static void SetNewCustomDeactivatePage(EventClass elass, CreateCustomEventActivatePageViewModel CreateCustomActivatePage, CreateCustomEventActivatePageViewModel CreateCustomDeactivatePage)
        {
            CreateCustomDeactivatePage.PageLocation = WizardPageLocation.Next;
            CreateCustomDeactivatePage.DeviationMode = DeviationModeEnum.Absolute;
            CreateCustomDeactivatePage.IsDeviationModeEnabled = false;
            CreateCustomDeactivatePage.ReferenceType = ReferenceValueTypeEnum.RMS_1_2;
            CreateCustomDeactivatePage.IsReferenceTypeEnabled = false;
            CreateCustomDeactivatePage.OperatorA = CreateCustomActivatePage.GetOperator(CustomEventOperatorEnum.Less);
            CreateCustomDeactivatePage.IsOperatorAEnabled = false;
            if (elass == EventClass.Oscillatory)
            {
                // Oscillatory deactivation starts at the same 2.5 deviation that activation starts
                // with.
                CreateCustomDeactivatePage.DeviationA = ((float)2.5).ToString();
                CreateCustomDeactivatePage.IsReferenceTypeEnabled = false;
            }
        }
        /// <summary>
        /// Only oscillatory events get fixed activation settings: Greater than 2.5 in absolute mode
        /// against RMS_1_2. These controls are locked and the minimum duration is hidden.
        /// </summary>
        private static void SetNewCustomActivationPage(EventClass elass, CreateCustomEventActivatePageViewModel CreateCustomActivatePage)
        {
            CreateCustomActivatePage.PageLocation = WizardPageLocation.Next;
            if (elass == EventClass.Oscillatory)
            {
                // MigrateParametersFromActivatePageTo later reads this text back with float.Parse.
                // Both steps use the current culture, so the value round-trips.
                CreateCustomActivatePage.DeviationA = ((float)2.5).ToString();
                CreateCustomActivatePage.DeviationMode = DeviationModeEnum.Absolute;
                CreateCustomActivatePage.IsDeviationModeEnabled = false;
                CreateCustomActivatePage.OperatorA = CreateCustomActivatePage.GetOperator(CustomEventOperatorEnum.Greater);
                CreateCustomActivatePage.IsOperatorAEnabled = false;
                CreateCustomActivatePage.IsReferenceTypeEnabled = false;
                CreateCustomActivatePage.ReferenceType = ReferenceValueTypeEnum.RMS_1_2;
                CreateCustomActivatePage.IsMinDurationVisible = false;
            }
        }
        /// <summary>
        /// Marks the type page as behind and fills the oscillatory duration defaults. It then makes
        /// the general page current before appending it at index 1.
        /// </summary>
        private void SetNewCustomGeneralPage(EventClass elass, CreateCustomEventGeneralPageViewModel CreateCustomGeneralPage)
        {
            this.CurrentPage.PageLocation = WizardPageLocation.Prev;
            if (elass == EventClass.Oscillatory)
            {
                // The defaults are fixed tick counts, converted through PQZTimeSpan to
                // milliseconds for display.
                CreateCustomGeneralPage.WindowDuration = PQZTimeSpan.FromPQZTicks(10000000000).TotalMilliseconds.ToString();
                CreateCustomGeneralPage.MinDuration = PQZTimeSpan.FromPQZTicks(10000000).TotalMilliseconds.ToString();
                CreateCustomGeneralPage.MaxDuration = PQZTimeSpan.FromPQZTicks(1000000000000).TotalMilliseconds.ToString();
            }
            this.CurrentPage = CreateCustomGeneralPage;
            this.CurrentPage.PageLocation = WizardPageLocation.InList;
            this.Pages.Add(CreateCustomGeneralPage);
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Lets each page release its own resources. Nothing is done when Pages is null.
        /// </summary>
        public override void CleanUp()
        {
            if (this.Pages == null)
                return;
            foreach (var page in this.Pages)
            {
                page.CleanUp();
            }
        }
        protected override void OnWizardClose()
        {
            CloseWizard();
        }
        /// <summary>
        /// Advances according to _state. It builds or reuses pages after type selection, copies
        /// values forward between custom stages, sends the request on the last form step and closes
        /// after success. Being async void, it depends on TryToAddEvent catching its own
        /// exceptions.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            switch (_state)
            {
                case NewEventWizardState.SelectEventType:
                    // Only the type page exists on the first press, so the pages are built. On
                    // later presses, after stepping back, they are rebuilt only when the selection
                    // no longer matches them.
                    if (Pages.Count < 2)
                    {
                        CreatePagesByEventType();
                    }
                    else if (SelectedEventTypeChanged())
                    {
                        RebuildPages();
                    }
                    else
                    {
                        // The type page is captured before ExecuteNextPage replaces CurrentPage,
                        // so the selected type can still be read afterwards.
                        SelectEventTypePageViewModel vm = this.CurrentPage as SelectEventTypePageViewModel;
                        ExecuteNextPage();
                        if (vm != null)
                        {
                            if (vm.SelectedValue.Value == EventClassEventConfigEnum.customEvent || vm.SelectedValue.Value == EventClassEventConfigEnum.customEventRMS)
                            {
                                _state = NewEventWizardState.CustomGeneralConfig;
                                _wizardStateFlow.Push(NewEventWizardState.CustomGeneralConfig);
                            }
                            else
                            {
                                _state = NewEventWizardState.EventConfiguration;
                                _wizardStateFlow.Push(NewEventWizardState.EventConfiguration);
                            }
                        }
                    }
                    break;
                case NewEventWizardState.EventAggregationConfiguration:
                case NewEventWizardState.EventConfiguration:
                    await TryToAddEvent();
                    break;
                case NewEventWizardState.CustomGeneralConfig:
                    // Index 2 in new mode, or 1 in edit mode, is the activation page, and the
                    // general page sits just before it.
                    int page = 2;
                    if (_isEditMode)
                    {
                        page = 1;
                    }
                    CreateCustomEventActivatePageViewModel capage = this.Pages[page] as CreateCustomEventActivatePageViewModel;
                    CreateCustomEventGeneralPageViewModel cgpage = this.Pages[page - 1] as CreateCustomEventGeneralPageViewModel;
                    // The whole-event minimum duration typed on the general page is handed to the
                    // activation page. MigrateParametersFromActivatePageTo later passes it on to
                    // the following pages.
                    capage.MinDurationWholeEvent = cgpage.MinDuration;
                    ExecuteNextPage();
                    _state = NewEventWizardState.CustomActivateConfig;
                    _wizardStateFlow.Push(NewEventWizardState.CustomActivateConfig);
                    break;
                // None of the pages built here enters this step. If it is reached, it only
                // advances the page and leaves _state unchanged.
                case NewEventWizardState.CustomPredetectionConfig:
                    ExecuteNextPage();
                    break;
                case NewEventWizardState.CustomActivateConfig:
                    // Index 3 in new mode, or 2 in edit mode, is the deactivation page.
                    int p = 3;
                    if (_isEditMode)
                    {
                        p = 2;
                    }
                    CreateCustomEventActivatePageViewModel apage = this.Pages[p] as CreateCustomEventActivatePageViewModel;
                    // The copy happens before moving, so the deactivation page already shows the
                    // activation parameter and the inverted operator when it appears.
                    MigrateParametersFromActivatePageTo(apage);
                    apage.IsDeviationFocused = true;
                    _state = NewEventWizardState.CustomDeactivateConfig;
                    _wizardStateFlow.Push(NewEventWizardState.CustomDeactivateConfig);
                    ExecuteNextPage();
                    break;
                case NewEventWizardState.CustomDeactivateConfig:
                    // Index 4 in new mode, or 3 in edit mode, is the cancelling page. It receives
                    // the activation operator unchanged.
                    int p1 = 4;
                    if (_isEditMode)
                    {
                        p1 = 3;
                    }
                    CreateCustomEventActivatePageViewModel dpage = this.Pages[p1] as CreateCustomEventActivatePageViewModel;
                    MigrateParametersFromActivatePageTo(dpage);
                    dpage.IsDeviationFocused = true;
                    _state = NewEventWizardState.CustomCancelConfig;
                    _wizardStateFlow.Push(NewEventWizardState.CustomCancelConfig);
                    ExecuteNextPage();
                    break;
                case NewEventWizardState.CustomCancelConfig:
                    await TryToAddEvent();
                    break;
                // After a successful send, the next button closes the wizard.
                case NewEventWizardState.EventAdded:
                    OnWizardClose();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Copies the activation page's parameter, mode, reference, averaging and limits into a
        /// later custom page and locks those controls there. For the deactivation page the operator
        /// is inverted: Greater becomes Less, and Inside becomes Outside. The cancelling page keeps
        /// the same operator.
        /// </summary>
        private void MigrateParametersFromActivatePageTo(CreateCustomEventActivatePageViewModel targetPage)
        {
            int page = 2;
            if (_isEditMode)
            {
                page = 1;
            }
            CreateCustomEventActivatePageViewModel sourcepage = this.Pages[page] as CreateCustomEventActivatePageViewModel;

            if (sourcepage != null && targetPage != null)
            {
                if (targetPage.Stage == EventConfigurationStageEnum.Deactivation)
                {
                    switch (sourcepage.OperatorA.OperatorEnum)
                    {
                        case CustomEventOperatorEnum.Greater:
                            targetPage.OperatorA = targetPage.GetOperator(CustomEventOperatorEnum.Less);
                            break;
                        case CustomEventOperatorEnum.Less:
                            targetPage.OperatorA = targetPage.GetOperator(CustomEventOperatorEnum.Greater);
                            break;
                        case CustomEventOperatorEnum.GreaterOrEqual:
                            targetPage.OperatorA = targetPage.GetOperator(CustomEventOperatorEnum.LessOrEqual);
                            break;
                        case CustomEventOperatorEnum.LessOrEqual:
                            targetPage.OperatorA = targetPage.GetOperator(CustomEventOperatorEnum.GreaterOrEqual);
                            break;
                        case CustomEventOperatorEnum.Outside:
                            targetPage.OperatorA = targetPage.GetOperator(CustomEventOperatorEnum.Inside);
                            break;
                        case CustomEventOperatorEnum.OutsideOrEqual:
                            targetPage.OperatorA = targetPage.GetOperator(CustomEventOperatorEnum.InsideOrEqual);
                            break;
                        case CustomEventOperatorEnum.Inside:
                            targetPage.OperatorA = targetPage.GetOperator(CustomEventOperatorEnum.Outside);
                            break;
                        case CustomEventOperatorEnum.InsideOrEqual:
                            targetPage.OperatorA = targetPage.GetOperator(CustomEventOperatorEnum.OutsideOrEqual);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    targetPage.OperatorA = sourcepage.OperatorA;
                }
                targetPage.MinDurationWholeEvent = sourcepage.MinDurationWholeEvent;
                targetPage.SelectedParameter = sourcepage.SelectedParameter;
                targetPage.ParameterA_ButtonContent = sourcepage.ParameterA_ButtonContent;
                targetPage.DeviationMode = sourcepage.DeviationMode;
                targetPage.ReferenceType = sourcepage.ReferenceType;
                targetPage.IsParameterAButtonEnabled = false;
                targetPage.IsOperatorAEnabled = false;
                targetPage.IsDeviationModeEnabled = false;
                targetPage.IsReferenceTypeEnabled = false;
                targetPage.IsAverageSamplesVisible = sourcepage.IsAverageSamplesVisible;
                targetPage.NumberSamplesAverage = sourcepage.NumberSamplesAverage;
                // The activation limits are stored as numbers on the target. float.Parse throws a
                // FormatException when the activation text is not a number in the current culture,
                // and MoveToNextPage does not catch it.
                targetPage.ActivateDeviationA = float.Parse(sourcepage.DeviationA);
                // The operator was already set above, so IsOperatorBetween reflects the copied or
                // inverted operator when deciding whether the second limit is parsed.
                if (targetPage.IsOperatorBetween())
                {
                    targetPage.ActivateDeviationB = float.Parse(sourcepage.DeviationB);
                }
                targetPage.ActivateOperatorA = sourcepage.OperatorA;
            }
        }
        /// <summary>
        /// Removes every page after the type page, working from the end so the remaining indexes do
        /// not shift, then builds the pages for the new selection. The state stack is not cleared;
        /// the new step is pushed on top of it.
        /// </summary>
        private void RebuildPages()
        {
            for (int i = Pages.Count - 1; i > 0; i--)
            {
                Pages.RemoveAt(i);
            }
            CreatePagesByEventType();
        }
        /// <summary>
        /// Decides whether the pages built earlier still fit the selected type. Two pages means a
        /// single standard or aggregated page was built. Only a standard page of the same type
        /// counts as unchanged, so reselecting aggregation also triggers a rebuild.
        /// </summary>
        private bool SelectedEventTypeChanged()
        {
            SelectEventTypePageViewModel fPage = this.CurrentPage as SelectEventTypePageViewModel;
            if (fPage != null)
            {
                if (this.Pages.Count == 2)
                {
                    CreateStandardEventPageViewModel oPage = this.Pages[1] as CreateStandardEventPageViewModel;
                    if (oPage == null || !oPage.EventType.Equals(fPage.SelectedValue.Value))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // With more than two pages the pages are rebuilt unless a custom type is
                    // selected that matches the class the custom pages were built for.
                    bool isRms = fPage.SelectedValue.Value.Equals(EventClassEventConfigEnum.customEventRMS);
                    // Example: pages built for customEventRMS have _ec set to Oscillatory.
                    // Selecting customEvent gives isRms false against true, which triggers a
                    // rebuild. Selecting customEventRMS again gives true against true, and the
                    // pages are reused.
                    if ((!fPage.SelectedValue.Value.Equals(EventClassEventConfigEnum.customEvent) && !isRms) || isRms != (_ec == EventClass.Oscillatory))
                    {
                        return true;
                    }
                    return false;
                }
            }
            // When the current page is not the type page, no rebuild is requested.
            return false;
        }
        /// <summary>
        /// Saves the current page and moves forward one page when the base class allows it. A
        /// failing SaveData is logged and navigation continues anyway. Nothing moves from the last
        /// page.
        /// </summary>
        private void ExecuteNextPage()
        {
            if (CanMoveToNextPage)
            {
                try
                {
                    _currentPage.SaveData();
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
                if (this.CurrentPageIndex < this.Pages.Count - 1)
                {
                    SelectEventTypePageViewModel fPage = this.Pages[0] as SelectEventTypePageViewModel;
                    // Without a type page, only the edit-mode custom flow (general page at index
                    // 0) may move forward. Single-page edit flows stop here.
                    if (fPage == null)
                    {
                        if (!(this.Pages[0] is CreateCustomEventGeneralPageViewModel))
                        {
                            return;
                        }
                    }
                    else
                    {
                        // In new mode, a standard selection also sets the step to
                        // EventConfiguration here.
                        if (fPage.GetValue().Value != EventClassEventConfigEnum.customEvent && fPage.GetValue().Value != EventClassEventConfigEnum.customEventRMS && fPage.GetValue().Value != EventClassEventConfigEnum.eventAggregation)
                        {
                            _state = NewEventWizardState.EventConfiguration;
                        }
                    }
                    this.CurrentPage.PageLocation = WizardPageLocation.Prev;
                    this.CurrentPage = this.Pages[this.CurrentPageIndex + 1];
                    this.CurrentPage.PageLocation = WizardPageLocation.InList;
                    // Clears any message or error state left over from the previous page.
                    this.NotificationMessage = string.Empty;
                    this.VisualState = WizardVisualState.None;
                }
            }
        }
        /// <summary>
        /// Steps back one state and one page. If popping empties the stack, Peek throws
        /// InvalidOperationException. That exception is logged, _state keeps its value, and the
        /// wizard jumps to page 0.
        /// </summary>
        protected override void MoveToPrevoiusPage()
        {
            if (this.CanMoveToPrevoiusPage)
            {
                this.VisualState = WizardVisualState.None;
                try
                {
                    // Example: a new standard flow has the stack [SelectEventType,
                    // EventConfiguration]. Popping leaves SelectEventType as the step, and the
                    // page moves from index 1 to 0. In edit mode the stack starts with one entry,
                    // so going back from the first edit page empties it.
                    _wizardStateFlow.Pop();
                    _state = _wizardStateFlow.Peek();
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                    this.CurrentPage.PageLocation = WizardPageLocation.Next;
                    this.CurrentPage = this.Pages[0];
                    this.CurrentPage.PageLocation = WizardPageLocation.InList;
                }
                if (this.CurrentPageIndex > 0)
                {
                    this.CurrentPage.PageLocation = WizardPageLocation.Next;
                    this.CurrentPage = this.Pages[this.CurrentPageIndex - 1];
                    this.CurrentPage.PageLocation = WizardPageLocation.InList;
                }
                else if (this.CurrentPageIndex == 0)
                {
                    this.CurrentPage.PageLocation = WizardPageLocation.Next;
                    this.CurrentPage = this.Pages[0];
                    this.CurrentPage.PageLocation = WizardPageLocation.InList;
                }
            }
        }
        #endregion
    }
}
