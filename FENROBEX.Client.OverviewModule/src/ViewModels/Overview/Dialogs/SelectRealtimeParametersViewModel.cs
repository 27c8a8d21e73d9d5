/*
 * Backs a dialog where the user picks real-time measurement parameters for a set of components,
 * browsing them by network feeder, by channel or by custom group. The constructor turns the
 * incoming server-to-component parameter lists into a selection container and the set of current
 * components. It then loads each component's available instant parameters asynchronously and picks
 * a starting sorting type. Picks flow from column to column: a group fills the phases or channels,
 * those fill the calculation bases, and choosing a base (or a harmonic option for harmonic groups)
 * adds parameters for the current components. The SelectedParameters rows and their lookup
 * dictionary are rebuilt from the container, and OK sends each component's selection to the
 * real-time service.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Parameters;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.MeasurementParameters;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.MeasurementsParameters;
using FENROBEX.Client.OverviewModule.Events;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using System.Linq;
using Group = FENROBEX.Data.Measurements.Enums.Group;
namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs
{
    /// <summary>
    /// Implements IDataErrorInfo so the harmonic range box can report validation errors through
    /// binding, and ICloseViewModel so the host can react to RequestClose. Both the OK path and
    /// Cancel raise RequestClose; only Cancel sets IsCanceled, which lets the caller tell them
    /// apart.
    /// </summary>
    public class SelectRealtimeParametersViewModel : BaseNamedViewModel, IDataErrorInfo, ICloseViewModel
    {
        #region Events

        /// <summary>
        /// Raised by Close(), either after the OK command has finished sending parameters or from
        /// Cancel.
        /// </summary>
        public event EventHandler RequestClose;

        #endregion

        #region Constants

        /// <summary>
        /// Starting lower bound for harmonic numbers; GetHarmonicMinMaxForCurrentSelection can only
        /// raise it, never lower it.
        /// </summary>
        private const int DEFAULT_MIN_HARMONIC_RANGE = 0;
        /// <summary>
        /// Starting upper bound for harmonic numbers; GetHarmonicMinMaxForCurrentSelection can only
        /// lower it when a component reports a smaller maximum.
        /// </summary>
        private const int DEFAULT_MAX_HARMONIC_RANGE = 1023;
        /// <summary>
        /// Delay in milliseconds before the first focus request on a search box, used by the
        /// one-shot timers in the Focus region.
        /// </summary>
        protected const int DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS = 200;


        #endregion

        #region Messages
        private readonly string HARMONIC_RANGE_ERROR_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Investigation_HarmonicsIvalidRangeCaption", "Range must be a number or a range (e.g 0-25)");
        private readonly string HARMONIC_RANGE_CAN_NOT_BE_EMPTY_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_Msg_HarmonicRangeCanNotBeEmpty", "Range can't be empty");
        /// <summary>
        /// Appended to the current harmonic lower bound to build the default range text, so a lower
        /// bound of 0 gives "0-25" and a lower bound of 1 gives "1-25".
        /// </summary>
        private readonly string DEFAULT_HARMONIC_DISPLAY_MAX = "-25";
        private readonly string FILTER_WATERMARK_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_Msg_FilterWatermark", "Search...");

        #endregion

        #region Fields

        private MessageWindowVisualState _vState;
        private FENROBEX.Client.Infrastructers.Services.IConfigurationService _configurationService;
        private String _nMessage;
        /// <summary>
        /// Upper bound that ConvertStringToHarmonicNumber checks typed harmonic numbers against;
        /// reset to 1023 whenever the harmonic column is hidden.
        /// </summary>
        private int _currentHarmonicMax = DEFAULT_MAX_HARMONIC_RANGE;
        private readonly String DEFAULT_HARMONIC_RANGE = "0-25";
        /// <summary>
        /// Server key to component id to that component's parameters, as passed in by the caller.
        /// The OK command walks it to decide which components to send, and GetServersAndComponents
        /// reads it to request the available parameters.
        /// </summary>
        private Dictionary<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>> _configuration;
        private MeasurementParameterSortingType _selectedMeasurementParameterSortingType;
        /// <summary>
        /// Component id to the container of parameters that component can provide, filled by
        /// LoadAvailableParameters. Until that load finishes it is empty, so every column query
        /// returns nothing.
        /// </summary>
        private Dictionary<Guid, ComponentAvailableParametersContainer> _selectedComponentsIDsWithAvailableParameters;
        private IRealTimeDataService _rtService;
        private Group? _selectedParameter;
        private uint _selectedChannel;
        private string _selectedCustomGroup;
        private CalculationBase? _selectedBase;
        private uint _selectedFeeder;
        private bool _isCurrentSelectedComponentsHasAtMostOneFeeder;
        private PhaseMeasurementEnum? _selectedPhase;
        private bool _isDisplayHarmonicColumn;
        private HarmonicSelectionType? _selectedHarmonicSelectionType;
        /// <summary>
        /// Lookup behind the SelectedParameters rows, keyed by parameter plus quantity.
        /// AddSelectedParameter uses it to skip a parameter that already has a row, and
        /// UnselectParameter uses it to find the row to remove.
        /// </summary>
        private Dictionary<MeasurementParamBaseWithQuantity, SelectedParameterViewModel> _selectedParameters;
        /// <summary>
        /// Ids of the components being edited, filled once by
        /// CreateSelectedComponentsWithParameters. Every "IsEnabled" count in the columns is
        /// compared against its size.
        /// </summary>
        private HashSet<Guid> _currentSelectedComponents;
        private String _filter;
        private String _customGroupsFilter;
        /// <summary>
        /// Per-component record of the chosen parameter data sources. It outlives sorting-type
        /// changes, which clear only the visible rows, and it is what the OK command reads.
        /// </summary>
        private ComponentsWithSelectedParametersContainer _selectedComponentsWithSelectedParameters;
        private MeasurementParameterSortingTypeViewModel _customParametersSortingTypeViewModel;
        /// <summary>
        /// Lower bound that ConvertStringToHarmonicNumber checks typed harmonic numbers against;
        /// its value also forms the start of the default HarmonicRange text.
        /// </summary>
        private int _currentHarmonicMin = DEFAULT_MIN_HARMONIC_RANGE;
        private bool _isFocused = false;
        /// <summary>
        /// True until the first focus request on the parameters search box, which goes through a
        /// delayed timer instead of a direct property toggle.
        /// </summary>
        private bool _isFirstTimeFocus = true;
        private Timer _isFocusTimer;
        /// <summary>
        /// Dispatcher of the thread that built the view model, captured in the constructor so timer
        /// callbacks can raise property changes on it.
        /// </summary>
        private Dispatcher _dispatcher;
        private bool _isCustomFocused = false;
        /// <summary>
        /// Same first-time flag as _isFirstTimeFocus, for the custom groups search box.
        /// </summary>
        private bool _isCustomFirstTimeFocus = true;
        private Timer _isCustomFocusTimer;
        private IEventAggregator _eventAggregator;

        #endregion

        #region Constructor
        /// <summary>
        /// Order matters here: the selection container must be built before anything reads
        /// _currentSelectedComponents, and InitHarmonicOptions must run before any call to
        /// SetHarmonicOptionsToDefault because that method iterates HarmonicSelectionOptions.
        /// </summary>
        public SelectRealtimeParametersViewModel(IEventAggregator eventAggregator, Dictionary<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>> configuration, Client.Infrastructers.Services.IConfigurationService configurationService)
            : base(string.Empty)
        {
            _eventAggregator = eventAggregator;
            this._configurationService = configurationService;
            this._configuration = configuration;
            _selectedParameters = new Dictionary<MeasurementParamBaseWithQuantity, SelectedParameterViewModel>();
            _selectedComponentsIDsWithAvailableParameters = new Dictionary<Guid, ComponentAvailableParametersContainer>();
            // Also fills _currentSelectedComponents as a side effect, so the component set is
            // fixed from this point on.
            _selectedComponentsWithSelectedParameters = CreateSelectedComponentsWithParameters(configuration);
            AvailableParameters = new ObservableCollection<ValueAndDescription<Group>>();
            AvailableChannels = new ObservableCollection<ValueAndDescription<uint>>();
            SelectedChannels = new ObservableCollection<ValueAndDescription<uint>>();
            // A channel being added refreshes the calculation bases column; see
            // SelectedChannels_CollectionChanged.
            SelectedChannels.CollectionChanged += SelectedChannels_CollectionChanged;
            AvailableCustomGroups = new ObservableCollection<ValueAndDescription<String>>();
            AvailableBases = new ObservableCollection<ValueAndDescription<CalculationBase>>();
            AvailableFeeders = new ObservableCollection<ValueAndDescription<uint>>();
            AvailablePhases = new ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>>();
            SelectedPhases = new ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>>();
            // A phase being added refreshes the calculation bases column in feeder mode; see
            // SelectedPhases_CollectionChanged.
            SelectedPhases.CollectionChanged += SelectedPhases_CollectionChanged;
            SelectedParameters = new ObservableCollection<SelectedParameterViewModel>();
            // Fires when the user picks All, Odd, Even or Triple-N harmonics; the handler stores
            // the choice and adds the matching harmonic parameters.
            SelectedHarmonicSelectionTypeCommand = new DelegateCommand<HarmonicSelectionType?>(SelectedHarmonicSelectionTypeCommandHandler);
            InitMeasurementParameterSortingTypes();
            // The real-time service is resolved from the global service locator instead of being
            // passed in like the configuration service.
            _rtService = ServiceLocator.Current.GetInstance<IRealTimeDataService>();
            _dispatcher = Dispatcher.CurrentDispatcher;
            ClearAllItemsCommand = new DelegateCommand(() => { ClearAllParametersForSelectedComponentsOnTree(); });
            // Creates the four harmonic options and resets them, which also sets HarmonicRange to
            // its default text through the IsDisplayHarmonicColumn setter.
            InitHarmonicOptions();
            // Walks every server and component from the caller's configuration, reads that
            // component's chosen parameters from the selection container and sends them to the
            // real-time service one component at a time.
            OkCommand = new RelayCommand(async () =>
            {
                InLoadingState = true;

                try
                {
                    foreach (var serverAndCom in configuration)
                    {
                        foreach (var c in serverAndCom.Value)
                        {
                            var selectedAndUnselected = GetSelectedAndUnselectedParameters(serverAndCom.Key, c.Key);
                            // A component left with no chosen parameters publishes
                            // AllRTParametersRemovedEvent with its id so listeners can react to
                            // the removal.
                            if (selectedAndUnselected == null || selectedAndUnselected.Count() < 1)
                                _eventAggregator.GetEvent<AllRTParametersRemovedEvent>().Publish(new AllRTParametersRemovedEventArgs(c.Key));

                            List<MeasurementParameterBase> edited = new List<MeasurementParameterBase>();
                            foreach (var item in selectedAndUnselected)
                            {
                                // Recomputes each parameter's sync interval from its calculation
                                // base, so the two match in what is sent.
                                item.SyncInterval = FENROBEX.Data.Measurements.Utils.GetEqualSyncAndCalcBase.GetSync(item.CalcultionBase); // Update SYNC interval 
                                // In IDT power factor display mode the dialog works with the
                                // display groups that CreateSelectedComponentsWithParameters
                                // mapped in; this switch applies the inverse mapping, for example
                                // Power_sv_avg back to Power_l_avg, before sending.
                                if (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.IDTFormat)
                                {
                                    if (item is StandardMeasurementParameter)
                                    {
                                        var o = item as StandardMeasurementParameter;
                                        // The group is changed on the result of Clone() instead of
                                        // on the object held by the selection container. Groups
                                        // outside the five mapped cases are passed on unchanged.
                                        var n = o.Clone() as StandardMeasurementParameter;
                                        switch (o.Group)
                                        {
                                            case Group.Power_sv_avg:
                                                n.Group = Group.Power_l_avg;
                                                break;
                                            case Group.Power_sv_tot_avg:
                                                n.Group = Group.Power_l_tot_avg;
                                                break;
                                            case Group.Power_av_avg:
                                                n.Group = Group.Power_ld_avg;
                                                break;
                                            case Group.Power_sv_basic_fund_avg:
                                                n.Group = Group.Power_ld_basic_fund_avg;
                                                break;
                                            case Group.Power_sc_net_avg:
                                                n.Group = Group.Power_ld_net_avg;
                                                break;
                                            default:
                                                break;
                                        }
                                        edited.Add(n);
                                    }
                                    else { edited.Add(item); }


                                }
                                else { edited.Add(item); }
                            }
                            // Each component is awaited in turn, so an exception for one component
                            // skips the components after it; the catch below logs it.
                            await _rtService.SetRTParametersAsync(edited, serverAndCom.Key, new List<Guid> { c.Key });
                        }
                    }

                }
                catch (Exception ex)
                {
                    // A failure is logged without showing a message, and the dialog still closes
                    // below.
                    UILoggerUtils.LogException(ex, false);
                }
                InLoadingState = false;
                // Closes through RequestClose without setting IsCanceled, which is how the caller
                // tells OK apart from Cancel.
                Close();
            },
            IsValid);
            CancelCommand = new DelegateCommand(() => { Cancel(); });
            // LoadAvailableParameters is async void, so the constructor returns at its first await
            // and the columns fill in later.
            LoadAvailableParameters(configurationService);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Only additions and a reset act here. An addition clears the bases and the harmonic
        /// state, and in channel mode rebuilds the bases for the channels now selected. A reset
        /// clears the bases and the harmonic state. Removal, replacement and moves leave the bases
        /// column as it is.
        /// </summary>
        private void SelectedChannels_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    AvailableBases.Clear();
                    SetHarmonicOptionsToDefault();

                    if (SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.Channel)
                    {
                        FillBasedOnColumnSortedByChannel();
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    AvailableBases.Clear();
                    SetHarmonicOptionsToDefault();
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reads the selection container, so it reflects choices for all components, not just the
        /// rows currently shown.
        /// </summary>
        public Boolean IsSelectedParametersEmpty { get { return _selectedComponentsWithSelectedParameters.IsEmpty; } }
        /// <summary>
        /// Sorting types (Network Feeder, Custom, Channel)
        /// </summary>
        public ObservableCollection<MeasurementParameterSortingTypeViewModel> MeasurementParameterSortingTypes { get; private set; }

        /// <summary>
        /// Selected sorting type.
        /// </summary>
        public MeasurementParameterSortingType SelectedMeasurementParameterSortingType
        {
            get
            {
                return _selectedMeasurementParameterSortingType;
            }
            set
            {
                _selectedMeasurementParameterSortingType = value;
                SetDataAccordingMeasurementParameterSortingType();
                this.RaisePropertyChanged(() => SelectedMeasurementParameterSortingType);
                this.RaisePropertyChanged(() => FilteredAvailableParameters);
                this.RaisePropertyChanged(() => FilteredCustomGroups);

                SetParametersSearchFealdFocus();
            }
        }

        /// <summary>
        /// Available parameters for measurements
        /// </summary> 
        public ObservableCollection<ValueAndDescription<Group>> AvailableParameters { get; set; }

        /// <summary>
        /// Filtered parameter list, according to the search string
        /// </summary>
        public IEnumerable<ValueAndDescription<Group>> FilteredAvailableParameters
        {
            // Returns the whole list when the filter is empty or still shows the watermark text,
            // because the watermark is written into the same property.
            get
            {
                if (String.IsNullOrEmpty(_filter) || _filter.Equals(FilterWatermark))
                {
                    return AvailableParameters;
                }

                // Matching is a case-insensitive substring search on the description, so "VOLT"
                // matches "Voltage". The result is a fresh list computed on each read.
                return AvailableParameters.Where((ValueAndDescription<Group> param) => param.Description.IndexOf(_filter.ToLower(), 0, System.StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }

        /// <summary>
        /// Search text string.
        /// </summary>
        public String Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // Leading whitespace is removed and every run of whitespace becomes one space, so
                // "  volt   a" is stored as "volt a". Trailing space is kept.
                _filter = value;

                if (!String.IsNullOrEmpty(_filter))
                {
                    _filter = _filter.TrimStart();
                    _filter = Regex.Replace(_filter, @"\s+", " ");
                }

                // Showing the watermark does not count as a search, so no refresh is raised for
                // it.
                if (!_filter.Equals(FilterWatermark))
                {
                    this.RaisePropertyChanged(() => FilteredAvailableParameters);
                }
            }
        }

        /// <summary>
        /// Search text string for the custom groups.
        /// </summary>
        public String CustomGroupsFilter
        {
            get
            {
                return _customGroupsFilter;
            }
            set
            {
                // Stored as typed, without the whitespace clean-up that Filter applies.
                _customGroupsFilter = value;

                if (!_customGroupsFilter.Equals(FilterWatermark))
                {
                    this.RaisePropertyChanged(() => FilteredCustomGroups);
                }
            }
        }

        /// <summary>
        /// Gets the filter text watermark 
        /// </summary>
        public String FilterWatermark { get { return FILTER_WATERMARK_MSG; } }

        /// <summary>
        /// The selected parameter group.
        /// </summary>
        public Group? SelectedParameter
        {
            get
            {
                return _selectedParameter;
            }
            set
            {
                // A group drives the next column by sorting type: phases for feeder mode, channels
                // for channel mode. Custom mode does not use this property.
                _selectedParameter = value;

                if (_selectedParameter.HasValue)
                {
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.FeederNetwork:
                            FillPhasesColumnSortedByFeederNetwork();
                            break;

                        case MeasurementParameterSortingType.Channel:
                            FillChannelsColumnSortedByChannel();
                            break;
                    }
                }
                else
                {
                    // Clearing the group clears every dependent column and the harmonic state, so
                    // no stale channel, phase or base stays selectable.
                    AvailableChannels.Clear();
                    SelectedChannels.Clear();
                    AvailableBases.Clear();
                    SetHarmonicOptionsToDefault();

                    AvailablePhases.Clear();
                    SelectedPhases.Clear();

                }


            }
        }

        /// <summary>
        /// Gets a value indicating if to display harmonic column.
        /// </summary>
        public Boolean IsDisplayHarmonicColumn
        {
            get
            {
                return _isDisplayHarmonicColumn;
            }
            set
            {
                // Showing the column narrows the allowed harmonic bounds to the current selection.
                // Hiding it restores 0 to 1023. Both cases reset HarmonicRange to the lower bound
                // followed by "-25", for example "2-25" when the narrowed minimum is 2.
                _isDisplayHarmonicColumn = value;
                this.RaisePropertyChanged(()=>IsDisplayHarmonicColumn);
                if (_isDisplayHarmonicColumn)
                {
                    GetHarmonicMinMaxForCurrentSelection(out _currentHarmonicMin, out _currentHarmonicMax);
                }
                else
                {
                    _currentHarmonicMin = DEFAULT_MIN_HARMONIC_RANGE;
                    _currentHarmonicMax = DEFAULT_MAX_HARMONIC_RANGE;
                }
                HarmonicRange = _currentHarmonicMin + DEFAULT_HARMONIC_DISPLAY_MAX;
                this.RaisePropertyChanged(() => HarmonicRange);
            }
        }

        /// <summary>
        /// Available harmonic options.
        /// </summary>
        public ObservableCollection<OptionViewModel<HarmonicSelectionType>> HarmonicSelectionOptions { get; set; }

        /// <summary>
        /// Selected harmonic option command.
        /// </summary>
        public DelegateCommand<HarmonicSelectionType?> SelectedHarmonicSelectionTypeCommand { get; private set; }

        /// <summary>
        /// The harmonic range to display.
        /// </summary>
        public String HarmonicRange { get; set; }

        /// <summary>
        /// Available channels for measurements.
        /// </summary>
        public ObservableCollection<ValueAndDescription<uint>> AvailableChannels { get; set; }

        /// <summary>
        /// Custom groups of parameters
        /// </summary>
        public ObservableCollection<ValueAndDescription<String>> AvailableCustomGroups { get; set; }

        /// <summary>
        /// Filtered custom groups list, according to the search string
        /// </summary>
        public IEnumerable<ValueAndDescription<String>> FilteredCustomGroups
        {
            get
            {
                if (String.IsNullOrEmpty(_customGroupsFilter) || _customGroupsFilter.Equals(FilterWatermark))
                {
                    return AvailableCustomGroups;
                }

                return AvailableCustomGroups.Where((ValueAndDescription<String> param) => param.Description.IndexOf(_customGroupsFilter.ToLower(), 0, System.StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }

        /// <summary>
        /// Selected custom group.
        /// </summary>
        public String SelectedCustomGroup
        {
            get
            {
                return _selectedCustomGroup;
            }
            // A null or empty group leaves the bases column as it is. Otherwise, in custom mode,
            // the bases are rebuilt for the chosen group.
            set
            {
                _selectedCustomGroup = value;

                if (!String.IsNullOrEmpty(_selectedCustomGroup))
                {
                    if (SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.Custom)
                    {
                        FillBasedOnColumnSortedByCustomGroup();
                    }
                }
            }
        }

        /// <summary>
        /// Bases for channel calculation.
        /// </summary>
        public ObservableCollection<ValueAndDescription<CalculationBase>> AvailableBases { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the selected baase in the list
        /// </summary>
        public CalculationBase? SelectedBase
        {
            get
            {
                return _selectedBase;
            }
            set
            {
                // Choosing a base adds parameters at once for non-harmonic groups. For a harmonic
                // group the check shows the harmonic column instead, and parameters are added only
                // when a harmonic option is picked through SelectedHarmonicSelectionTypeCommand.
                // In feeder and channel mode the check reads SelectedParameter.Value, so a group
                // must be selected.
                _selectedBase = value;
                if (_selectedBase.HasValue)
                {
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.FeederNetwork:
                            if (!DisplayHarmonicColumnForStandardParameters(SelectedParameter.Value))
                            {
                                SetSelectedParameterSortedByFeederNetwork();
                            }
                            break;

                        case MeasurementParameterSortingType.Channel:
                            if (!DisplayHarmonicColumnForStandardParameters(SelectedParameter.Value))
                            {
                                SetSelectedParameterSortedByChannel();
                            }
                            break;

                        case MeasurementParameterSortingType.Custom:
                            // Custom groups skip the harmonic check and are added directly for the
                            // chosen base.
                            SetSelectedParametersSortedByCustom();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Channels selected in the list.
        /// </summary>
        public ObservableCollection<ValueAndDescription<uint>> SelectedChannels { get; set; }

        private void SelectedBases_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    SetHarmonicOptionsToDefault();

                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    SetHarmonicOptionsToDefault();
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
            }
        }
        /// <summary>
        ///  Available Feeders.
        /// </summary> 
        public ObservableCollection<ValueAndDescription<uint>> AvailableFeeders { get; set; }

        /// <summary>
        /// Selected feeder number.
        /// </summary>
        public UInt32 SelectedFeeder
        {
            get
            {
                return _selectedFeeder;
            }
            set
            {
                // In feeder mode a new feeder rebuilds the parameter list for that feeder; that
                // rebuild also clears the phases, bases and harmonic state.
                _selectedFeeder = value;

                if (SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.FeederNetwork)
                {
                    BuildAvailableParametersSortedByNetworkFeeder();
                    SetParametersSearchFealdFocus();
                }
            }
        }

        /// <summary>
        /// False only when FillFeederColumnSortedByNetworkFeeder finds more than one feeder across
        /// the components; every other path sets it to true.
        /// </summary>
        public Boolean IsCurrentSelectedComponentsHasAtMostOneFeeder
        {
            get { return _isCurrentSelectedComponentsHasAtMostOneFeeder; }
            set
            {
                _isCurrentSelectedComponentsHasAtMostOneFeeder = value;
                this.RaisePropertyChanged(() => IsCurrentSelectedComponentsHasAtMostOneFeeder);
            }
        }

        /// <summary>
        /// Gets or sets the 'connection per phase' available in the list
        /// </summary>
        public ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>> AvailablePhases { get; set; }

        /// <summary>
        /// Gets or sets the 'connection per phase' selected in the list
        /// </summary>
        public ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>> SelectedPhases { get; set; }

        /// <summary>
        /// Mirror of SelectedChannels_CollectionChanged for phases: an addition clears the bases
        /// and harmonic state and, in feeder mode, rebuilds the bases for all selected phases. A
        /// reset only clears.
        /// </summary>
        private void SelectedPhases_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    AvailableBases.Clear();
                    SetHarmonicOptionsToDefault();
                    if (SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.FeederNetwork)
                    {
                        FillBasedOnColumnSortedByFeederNetwork();
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    AvailableBases.Clear();
                    SetHarmonicOptionsToDefault();
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
            }
        }

        /// <summary>
        /// Removes the rows shared by all current components; see
        /// ClearAllParametersForSelectedComponentsOnTree.
        /// </summary>
        public DelegateCommand ClearAllItemsCommand { get; private set; }

        /// <summary>
        /// All parameters which are selected to display.
        /// </summary>
        public ObservableCollection<SelectedParameterViewModel> SelectedParameters { get; set; }

        /// <summary>
        /// Set to false and then true by the focus code, so a change notification fires even when
        /// the value was already true.
        /// </summary>
        public Boolean IsFocused
        {
            get
            {
                return _isFocused;
            }
            set
            {
                _isFocused = value;
                this.RaisePropertyChanged(() => IsFocused);
            }
        }

        public Boolean IsCustomFocused
        {
            get { return _isCustomFocused; }
            set
            {
                _isCustomFocused = value;
                this.RaisePropertyChanged(() => IsCustomFocused);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Init the different sorting types
        /// </summary>
        private void InitMeasurementParameterSortingTypes()
        {
            // Insertion order is feeder, channel, custom, and SelectSortingTypeViewModel walks the
            // list in this order when picking the starting type.
            MeasurementParameterSortingTypes = new ObservableCollection<MeasurementParameterSortingTypeViewModel>();

            MeasurementParameterSortingTypeViewModel feederVM = new MeasurementParameterSortingTypeViewModel(MeasurementParameterSortingType.FeederNetwork.Description(), ToolBarLocation.MeasurementSortingType_FeederNetwork, MeasurementParameterSortingType.FeederNetwork);
            MeasurementParameterSortingTypes.Add(feederVM);

            MeasurementParameterSortingTypeViewModel channelVM = new MeasurementParameterSortingTypeViewModel(MeasurementParameterSortingType.Channel.Description(), ToolBarLocation.MeasurementSortingType_Channel, MeasurementParameterSortingType.Channel);
            MeasurementParameterSortingTypes.Add(channelVM);

            MeasurementParameterSortingTypeViewModel customVM = new MeasurementParameterSortingTypeViewModel(MeasurementParameterSortingType.Custom.Description(), ToolBarLocation.MeasurementSortingType_Custom, MeasurementParameterSortingType.Custom);
            MeasurementParameterSortingTypes.Add(customVM);
        }

        /// <summary>
        /// ClearPreviousUserSelections empties the visible rows, and SetSelectedParameters at the
        /// end restores them from the selection container, so changing sort type keeps the user's
        /// choices.
        /// </summary>
        private void SetDataAccordingMeasurementParameterSortingType()
        {
            ClearPreviousUserSelections();

            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.Channel:
                    BuildAvailableParametersSortedByChannel();
                    break;

                case MeasurementParameterSortingType.FeederNetwork:
                    FillFeederColumnSortedByNetworkFeeder();
                    break;

                case MeasurementParameterSortingType.Custom:
                    BuidAvailableParametersSortedByCustom();
                    break;
            }
            SetSelectedParameters();
        }

        /// <summary>
        /// Clear all the user specific selections (Usually when new Sorting type is selected).
        /// </summary>
        private void ClearPreviousUserSelections()
        {
            AvailableParameters.Clear();
            AvailableChannels.Clear();
            AvailableBases.Clear();
            AvailableFeeders.Clear();
            AvailablePhases.Clear();
            SelectedParameters.Clear();
            _selectedParameters.Clear();
            AvailableCustomGroups.Clear();
            SetHarmonicOptionsToDefault();
            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
        }

        /// <summary>
        ///  Enables the sorting types that have parameters and selects one of them.
        /// </summary>
        private void SelectSortingTypeViewModel()
        {
            Boolean isAtLeastAsortingTypeSelected = false;
            ClearPreviousUserSelections();
            foreach (MeasurementParameterSortingTypeViewModel viewModel in MeasurementParameterSortingTypes)
            {
                switch (viewModel.SortingType)
                {
                    case MeasurementParameterSortingType.Channel:
                        if (IsChannelsParametersExist())
                        {
                            viewModel.IsEnabled = true;

                            if (!isAtLeastAsortingTypeSelected)
                            {
                                isAtLeastAsortingTypeSelected = true;
                                SelectedMeasurementParameterSortingType = viewModel.SortingType;
                            }
                        }
                        else
                        {
                            viewModel.IsEnabled = false;
                        }
                        break;

                    case MeasurementParameterSortingType.FeederNetwork:
                        if (IsNetworkFeederParametersExist())
                        {
                            // Feeder mode is selected without checking the flag, since it is the
                            // first type walked.
                            isAtLeastAsortingTypeSelected = true;
                            viewModel.IsEnabled = true;
                            SelectedMeasurementParameterSortingType = viewModel.SortingType;
                        }
                        else
                        {
                            viewModel.IsEnabled = false;
                        }
                        break;

                    case MeasurementParameterSortingType.Custom:
                        int numberOfCustomParameters = GetNumberOfCustomParameters();
                        viewModel.DisplayName = MeasurementParameterSortingType.Custom.Description();
                        // Custom groups are counted by distinct name across all current
                        // components, so one group on one component is enough to enable the type.
                        viewModel.IsEnabled = numberOfCustomParameters == 0 ? false : true;
                        if (numberOfCustomParameters != 0 && !isAtLeastAsortingTypeSelected)
                        {
                            SelectedMeasurementParameterSortingType = viewModel.SortingType;
                        }
                        break;
                }
            }
        }

        private Boolean IsChannelsParametersExist()
        {
            // True as soon as any one component's container reports channel parameters for scalar
            // display.
            foreach (ComponentAvailableParametersContainer container in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                if (container.IsChannelParametersExist(ChartDisplayType.Scalar))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the channel parameter groups from every component and counts how often each
        /// group appears. The distinct groups are sorted by description, and a group is enabled
        /// only when its count equals the number of current components. For example, with 3
        /// components a group reported by 2 of them is listed but disabled.
        /// </summary>
        private void BuildAvailableParametersSortedByChannel()
        {
            IEnumerable<Group> paramsList = new List<Group>();
            foreach (ComponentAvailableParametersContainer container in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                IEnumerable<Group> supportedParams = container.GetSupportedChannelParametersGroups(ChartDisplayType.Scalar);
                if (supportedParams != null)
                {
                    paramsList = paramsList.Concat(supportedParams);
                }
            }

            Dictionary<Group, int> availableParametersToCountDictionary = new Dictionary<Group, int>();
            foreach (Group parameter in paramsList)
            {
                if (availableParametersToCountDictionary.ContainsKey(parameter))
                {
                    availableParametersToCountDictionary[parameter]++;
                }
                else
                {
                    availableParametersToCountDictionary[parameter] = 1;
                }
            }

            List<Group> availableParameters = new List<Group>(availableParametersToCountDictionary.Keys);
            // A failure while sorting is logged and the list is used in whatever order it then
            // holds.
            try
            {
                availableParameters.Sort((Group x, Group y) =>
                {
                    String xDescription = x.Description();
                    String yDescription = y.Description();
                    return xDescription.CompareTo(yDescription);
                });
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }

            foreach (Group parameter in availableParameters)
            {
                ValueAndDescription<Group> item = new ValueAndDescription<Group>();
                item.Value = parameter;
                item.Description = parameter.Description();
                item.IsEnabled = availableParametersToCountDictionary[parameter] == _currentSelectedComponents.Count;

                AvailableParameters.Add(item);
            }
        }

        /// <summary>
        /// Lists the channels that offer the selected group, enabled only when every current
        /// component reports the same channel number and name pair. Because the pair is the
        /// dictionary key, one channel number with different names on two components gives two
        /// separate entries. Clearing the bases first keeps them from describing a previous group.
        /// </summary>
        private void FillChannelsColumnSortedByChannel()
        {
            AvailableChannels.Clear();
            AvailableBases.Clear();
            SetHarmonicOptionsToDefault();
            IEnumerable<Tuple<uint, String>> channelsList = new List<Tuple<uint, String>>();
            foreach (ComponentAvailableParametersContainer container in GetAvailableParametersContainersForCurrentSelectedComponents())
            {

                IEnumerable<Tuple<uint, String>> supChannelsList = container.GetSupportedChannelParametersByGroup(SelectedParameter.Value, ChartDisplayType.Scalar);
                if (supChannelsList != null)
                {
                    channelsList = channelsList.Concat(supChannelsList);
                }
            }

            Dictionary<Tuple<uint, String>, int> availableChannelsToCountDictionary = new Dictionary<Tuple<uint, String>, int>();
            foreach (Tuple<uint, String> channel in channelsList)
            {
                if (availableChannelsToCountDictionary.ContainsKey(channel))
                {
                    availableChannelsToCountDictionary[channel]++;
                }
                else
                {
                    availableChannelsToCountDictionary[channel] = 1;
                }
            }

            List<Tuple<uint, String>> availableChannels = new List<Tuple<uint, String>>(availableChannelsToCountDictionary.Keys);
            // Ordered by channel name, not by channel number.
            availableChannels.Sort((Tuple<uint, String> x, Tuple<uint, String> y) => { return x.Item2.CompareTo(y.Item2); });

            List<ValueAndDescription<uint>> channelsSortedByChannel = new List<ValueAndDescription<uint>>();
            foreach (var channel in availableChannels)
            {
                ValueAndDescription<uint> item = new ValueAndDescription<uint>();
                item.Value = channel.Item1;
                item.Description = channel.Item2;
                item.IsEnabled = availableChannelsToCountDictionary[channel] == _currentSelectedComponents.Count;
                channelsSortedByChannel.Add(item);
            }

            // A comparison failure is logged and the two items are treated as equal.
            channelsSortedByChannel.Sort((ValueAndDescription<uint> a, ValueAndDescription<uint> b) =>
            {
                try
                {
                    return a.Description.CompareTo(b.Description);
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e, false);
                }
                return 0;
            });

            foreach (ValueAndDescription<uint> item in channelsSortedByChannel)
            {
                AvailableChannels.Add(item);
            }
        }

        /// <summary>
        /// Collects the bases every component supports for each selected channel, so one base can
        /// be counted once per component and channel pair. A base is enabled only when its count
        /// reaches components times selected channels: with 2 components and 3 selected channels it
        /// needs 6.
        /// </summary>
        private void FillBasedOnColumnSortedByChannel()
        {
            AvailableBases.Clear();
            IEnumerable<CalculationBase> calBaseList = new List<CalculationBase>();
            foreach (ValueAndDescription<uint> phase in SelectedChannels)
            {
                foreach (ComponentAvailableParametersContainer container in GetAvailableParametersContainersForCurrentSelectedComponents())
                {
                    IEnumerable<CalculationBase> supportedCalbase = container.GetSupportedChannelParametersBases(SelectedParameter.Value, phase.Value);
                    if (supportedCalbase != null)
                    {
                        calBaseList = calBaseList.Concat(supportedCalbase);
                    }
                }
            }

            Dictionary<CalculationBase, int> availableCalBasesToCountDictionary = new Dictionary<CalculationBase, int>();
            foreach (CalculationBase calBase in calBaseList)
            {
                if (availableCalBasesToCountDictionary.ContainsKey(calBase))
                {
                    availableCalBasesToCountDictionary[calBase]++;
                }
                else
                {
                    availableCalBasesToCountDictionary[calBase] = 1;
                }
            }

            List<CalculationBase> availablecalBases = new List<CalculationBase>(availableCalBasesToCountDictionary.Keys);

            // Sorts by the enum's own order, not by description.
            availablecalBases.Sort();

            foreach (var calbase in availablecalBases)
            {
                ValueAndDescription<CalculationBase> item = new ValueAndDescription<CalculationBase>();
                item.Value = calbase;
                item.Description = calbase.Description();
                item.IsEnabled = availableCalBasesToCountDictionary[calbase] == _currentSelectedComponents.Count * SelectedChannels.Count;
                AvailableBases.Add(item);
            }
        }

        /// <summary>
        /// Builds one parameter per selected channel from the first component's container, always
        /// with the MIN_MAX quantity. AddSelectedParameters then expands harmonics, and
        /// AddSelectedParameter creates the data sources for the other components.
        /// </summary>
        private void SetSelectedParameterSortedByChannel()
        {
            ComponentAvailableParametersContainer container = GetAvailableParametersContainersForCurrentSelectedComponents().First();
            MeasurementParameterBase param = null;
            foreach (var selectedChannel in SelectedChannels)
            {
                param = container.GetSelectedChannelParameter(SelectedParameter.Value, selectedChannel.Value, SelectedBase.Value, QuantityEnum.MIN_MAX, ChartDisplayType.Scalar);
                AddSelectedParameters(param);
            }
        }

        /// <summary>
        /// True as soon as any one component's container reports network feeder parameters for
        /// scalar display.
        /// </summary>
        private Boolean IsNetworkFeederParametersExist()
        {
            foreach (ComponentAvailableParametersContainer container in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                if (container.IsNetworkFeederParametersExist(ChartDisplayType.Scalar))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lists the feeders across components, enabled only when all current components report the
        /// same number and name pair, sorted by name. The feeder is stored in the field and not
        /// through the SelectedFeeder setter, so the parameter list is built once below instead of
        /// again from the setter.
        /// </summary>
        private void FillFeederColumnSortedByNetworkFeeder()
        {
            IEnumerable<Tuple<uint, String>> feedersList = new List<Tuple<uint, String>>();
            foreach (ComponentAvailableParametersContainer container in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                IEnumerable<Tuple<uint, String>> supportedParams = container.GetSupportedNetworkFeederParametersFeederNumbersAndFeederNames();
                if (supportedParams != null)
                {
                    feedersList = feedersList.Concat(supportedParams);
                }
            }

            Dictionary<Tuple<uint, String>, int> availableFeedersToCountDictionary = new Dictionary<Tuple<uint, String>, int>();
            foreach (Tuple<uint, String> feeder in feedersList)
            {
                if (availableFeedersToCountDictionary.ContainsKey(feeder))
                {
                    availableFeedersToCountDictionary[feeder]++;
                }
                else
                {
                    availableFeedersToCountDictionary[feeder] = 1;
                }
            }

            List<Tuple<uint, String>> availableFeeders = new List<Tuple<uint, String>>(availableFeedersToCountDictionary.Keys);
            availableFeeders.Sort((Tuple<uint, String> x, Tuple<uint, String> y) => { return x.Item2.CompareTo(y.Item2); });

            foreach (Tuple<uint, String> feeder in availableFeeders)
            {
                ValueAndDescription<uint> item = new ValueAndDescription<uint>();
                item.Value = feeder.Item1;
                item.Description = feeder.Item2;
                item.IsEnabled = availableFeedersToCountDictionary[feeder] == _currentSelectedComponents.Count;
                AvailableFeeders.Add(item);
            }

            // With no feeders the parameter list is still built, using whatever value
            // _selectedFeeder already holds.
            if (AvailableFeeders.Count == 0)
            {
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                BuildAvailableParametersSortedByNetworkFeeder();
                return;
            }
            else if (AvailableFeeders.Count == 1)
            {
                _selectedFeeder = AvailableFeeders[0].Value;
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                BuildAvailableParametersSortedByNetworkFeeder();
                return;
            }
            // With two or more feeders the first one by name is preselected and the feeder chooser
            // is shown by setting IsCurrentSelectedComponentsHasAtMostOneFeeder to false.
            _selectedFeeder = AvailableFeeders[0].Value;
            RaisePropertyChanged(() => SelectedFeeder);
            IsCurrentSelectedComponentsHasAtMostOneFeeder = false;

            BuildAvailableParametersSortedByNetworkFeeder();
        }

        /// <summary>
        /// Rebuilds the parameter groups for SelectedFeeder. It first clears phases, chosen phases,
        /// bases and the harmonic state so nothing from the previous feeder remains. The counting
        /// and enabling rule is the same as BuildAvailableParametersSortedByChannel: a group is
        /// enabled only when every current component reports it.
        /// </summary>
        private void BuildAvailableParametersSortedByNetworkFeeder()
        {
            AvailableParameters.Clear();
            AvailablePhases.Clear();
            SelectedPhases.Clear();
            AvailableBases.Clear();
            SetHarmonicOptionsToDefault();

            IEnumerable<Group> paramsList = new List<Group>();
            foreach (ComponentAvailableParametersContainer container in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                IEnumerable<Group> supportedParams = container.GetSupportednetworkFeederParametersGroups(SelectedFeeder, ChartDisplayType.Scalar);
                if (supportedParams != null)
                {
                    paramsList = paramsList.Concat(supportedParams);
                }
            }

            Dictionary<Group, int> availableParametersToCountDictionary = new Dictionary<Group, int>();
            foreach (Group parameter in paramsList)
            {
                if (availableParametersToCountDictionary.ContainsKey(parameter))
                {
                    availableParametersToCountDictionary[parameter]++;
                }
                else
                {
                    availableParametersToCountDictionary[parameter] = 1;
                }
            }

            List<Group> availableParameters = new List<Group>(availableParametersToCountDictionary.Keys);
            try
            {
                availableParameters.Sort((Group x, Group y) =>
                {
                    String xDescription = x.Description();
                    String yDescription = y.Description();
                    return xDescription.CompareTo(yDescription);
                });
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }

            foreach (Group parameter in availableParameters)
            {
                ValueAndDescription<Group> item = new ValueAndDescription<Group>();
                item.Value = parameter;
                item.Description = parameter.Description();
                item.IsEnabled = availableParametersToCountDictionary[parameter] == _currentSelectedComponents.Count;

                AvailableParameters.Add(item);
            }
        }

        /// <summary>
        /// Lists the phases the current feeder and group support, enabled only when reported by
        /// every current component. Downstream columns are cleared first so no base from an earlier
        /// phase list stays visible.
        /// </summary>
        private void FillPhasesColumnSortedByFeederNetwork()
        {
            AvailablePhases.Clear();
            SelectedPhases.Clear();
            AvailableBases.Clear();
            SetHarmonicOptionsToDefault();

            IEnumerable<PhaseMeasurementEnum> phasesList = new List<PhaseMeasurementEnum>();
            foreach (ComponentAvailableParametersContainer container in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                IEnumerable<PhaseMeasurementEnum> supportedPhases = container.GetSupportedNetworkFeederParametersPhases(SelectedFeeder, SelectedParameter.Value, ChartDisplayType.Scalar);
                if (supportedPhases != null)
                {
                    phasesList = phasesList.Concat(supportedPhases);
                }
            }

            Dictionary<PhaseMeasurementEnum, int> availablePhasesToCountDictionary = new Dictionary<PhaseMeasurementEnum, int>();
            foreach (PhaseMeasurementEnum phase in phasesList)
            {
                if (availablePhasesToCountDictionary.ContainsKey(phase))
                {
                    availablePhasesToCountDictionary[phase]++;
                }
                else
                {
                    availablePhasesToCountDictionary[phase] = 1;
                }
            }

            List<PhaseMeasurementEnum> availablePhases = new List<PhaseMeasurementEnum>(availablePhasesToCountDictionary.Keys);
            // Phases keep the enum's own order.
            availablePhases.Sort();

            foreach (var phase in availablePhases)
            {
                ValueAndDescription<PhaseMeasurementEnum> item = new ValueAndDescription<PhaseMeasurementEnum>();
                item.Value = phase;
                item.Description = phase.Description();
                item.IsEnabled = availablePhasesToCountDictionary[phase] == _currentSelectedComponents.Count;
                AvailablePhases.Add(item);
            }
        }

        /// <summary>
        /// Counts each base once per component and selected phase, and enables it only at
        /// components times selected phases. With 2 components and the phases A and B selected, a
        /// base needs 4 reports.
        /// </summary>
        private void FillBasedOnColumnSortedByFeederNetwork()
        {
            AvailableBases.Clear();
            IEnumerable<CalculationBase> calBaseList = new List<CalculationBase>();
            foreach (ValueAndDescription<PhaseMeasurementEnum> phase in SelectedPhases)
            {
                foreach (ComponentAvailableParametersContainer container in GetAvailableParametersContainersForCurrentSelectedComponents())
                {
                    IEnumerable<CalculationBase> supportedCalbase = container.GetSupportedNetworkFeederParametersBases(SelectedFeeder, SelectedParameter.Value, phase.Value);
                    if (supportedCalbase != null)
                    {
                        calBaseList = calBaseList.Concat(supportedCalbase);
                    }
                }
            }

            Dictionary<CalculationBase, int> availableCalBasesToCountDictionary = new Dictionary<CalculationBase, int>();
            foreach (CalculationBase calBase in calBaseList)
            {
                if (availableCalBasesToCountDictionary.ContainsKey(calBase))
                {
                    availableCalBasesToCountDictionary[calBase]++;
                }
                else
                {
                    availableCalBasesToCountDictionary[calBase] = 1;
                }
            }

            List<CalculationBase> availablecalBases = new List<CalculationBase>(availableCalBasesToCountDictionary.Keys);
            availablecalBases.Sort();

            foreach (var calbase in availablecalBases)
            {
                ValueAndDescription<CalculationBase> item = new ValueAndDescription<CalculationBase>();
                item.Value = calbase;
                item.Description = calbase.Description();
                item.IsEnabled = availableCalBasesToCountDictionary[calbase] == _currentSelectedComponents.Count * SelectedPhases.Count;
                AvailableBases.Add(item);
            }
        }

        /// <summary>
        /// Builds one parameter per selected phase from the first component's container, for the
        /// current feeder, group and base with the MIN_MAX quantity.
        /// </summary>
        private void SetSelectedParameterSortedByFeederNetwork()
        {
            ComponentAvailableParametersContainer container = GetAvailableParametersContainersForCurrentSelectedComponents().First();
            foreach (ValueAndDescription<PhaseMeasurementEnum> item in SelectedPhases)
            {
                MeasurementParameterBase param = container.GetSelectedNetworkFeederParameter(SelectedFeeder, SelectedParameter.Value, item.Value, SelectedBase.Value, QuantityEnum.MIN_MAX);
                AddSelectedParameters(param);
            }
        }

        /// <summary>
        /// Returns the custom group names of all current components concatenated, so a name shared
        /// by several components appears once per component; callers count these repeats.
        /// </summary>
        private IEnumerable<String> GetCustomParameters()
        {
            IEnumerable<String> paramsList = new List<String>();
            foreach (ComponentAvailableParametersContainer container in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                IEnumerable<String> supportedParams = container.GetSupportedCustomParametersGroupNames();
                if (supportedParams != null)
                {
                    paramsList = paramsList.Concat(supportedParams);
                }
            }
            return paramsList;
        }

        /// <summary>
        /// A custom group is enabled only when all current components report it. The stored value
        /// stays the raw name while the description is its translation; the list is sorted by the
        /// raw name.
        /// </summary>
        private void BuidAvailableParametersSortedByCustom()
        {
            IEnumerable<String> paramsList = GetCustomParameters();

            Dictionary<String, int> availableParametersToCountDictionary = new Dictionary<string, int>();
            foreach (String parameter in paramsList)
            {
                if (availableParametersToCountDictionary.ContainsKey(parameter))
                {
                    availableParametersToCountDictionary[parameter]++;
                }
                else
                {
                    availableParametersToCountDictionary[parameter] = 1;
                }
            }

            List<String> availableParameters = new List<String>(availableParametersToCountDictionary.Keys);
            availableParameters.Sort();
            foreach (String parameter in availableParameters)
            {
                ValueAndDescription<String> item = new ValueAndDescription<String>();
                item.Value = parameter;
                item.Description = TranslationManager.Instance.Translate(parameter);
                item.IsEnabled = availableParametersToCountDictionary[parameter] == _currentSelectedComponents.Count;
                AvailableCustomGroups.Add(item);
            }
        }

        /// <summary>
        /// Returns the number of distinct custom group names across the current components; 0
        /// disables the custom sorting type.
        /// </summary>
        private int GetNumberOfCustomParameters()
        {
            IEnumerable<String> paramsList = GetCustomParameters();
            Dictionary<String, int> availableParametersToCountDictionary = new Dictionary<string, int>();
            foreach (String parameter in paramsList)
            {
                if (availableParametersToCountDictionary.ContainsKey(parameter))
                {
                    availableParametersToCountDictionary[parameter]++;
                }
                else
                {
                    availableParametersToCountDictionary[parameter] = 1;
                }
            }
            return availableParametersToCountDictionary.Count;
        }

        /// <summary>
        /// Only one custom group is selected at a time, so a base needs to be reported once per
        /// component to be enabled. Unlike the other bases columns, this one is left in dictionary
        /// order without sorting.
        /// </summary>
        private void FillBasedOnColumnSortedByCustomGroup()
        {
            AvailableBases.Clear();
            IEnumerable<CalculationBase> calBaseList = new List<CalculationBase>();

            foreach (ComponentAvailableParametersContainer container in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                IEnumerable<CalculationBase> supportedCalbase = container.GetSupportedCustomParametersBases(SelectedCustomGroup);
                if (supportedCalbase != null)
                {
                    calBaseList = calBaseList.Concat(supportedCalbase);
                }
            }

            Dictionary<CalculationBase, int> availableCalBasesToCountDictionary = new Dictionary<CalculationBase, int>();
            foreach (CalculationBase calBase in calBaseList)
            {
                if (availableCalBasesToCountDictionary.ContainsKey(calBase))
                {
                    availableCalBasesToCountDictionary[calBase]++;
                }
                else
                {
                    availableCalBasesToCountDictionary[calBase] = 1;
                }
            }

            foreach (var calbase in availableCalBasesToCountDictionary.Keys)
            {
                ValueAndDescription<CalculationBase> item = new ValueAndDescription<CalculationBase>();
                item.Value = calbase;
                item.Description = calbase.Description();
                item.IsEnabled = availableCalBasesToCountDictionary[calbase] == _currentSelectedComponents.Count;
                AvailableBases.Add(item);
            }
        }

        /// <summary>
        /// Builds the parameter for the chosen custom group and base from the first component's
        /// container; AddSelectedParameters handles harmonic expansion and duplicates.
        /// </summary>
        private void SetSelectedParametersSortedByCustom()
        {
            ComponentAvailableParametersContainer container = GetAvailableParametersContainersForCurrentSelectedComponents().First();
            MeasurementParameterBase param = null;


            param = container.GetSelectedCustomParameter(SelectedCustomGroup, SelectedBase.Value, QuantityEnum.MIN_MAX);
            AddSelectedParameters(param);
        }
        /// <summary>
        /// Determines whether the harmonic column should be displayed and updates IsDisplayHarmonicColumn property accordinly.
        /// In addition returns true if harmonic to be displayed.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <returns></returns>
        private Boolean DisplayHarmonicColumnForStandardParameters(Group group)
        {
            Boolean displayHarmonic = false;
            IsDisplayHarmonicColumn = false;
            if (AttributeHelper.IsHarmonic(group))
            {
                IsDisplayHarmonicColumn = true;
                displayHarmonic = true;
            }

            return displayHarmonic;
        }
        /// <summary>
        /// Determines if the harmonic column should be displayed and updates IsDisplayHarmonicColumn property accordingly.
        /// In addition returns true if harmonic to be displayed.
        /// </summary>
        /// <param name="paramCode">The paramter code.</param>
        /// <returns></returns>
        private Boolean DisplayHarmonicColumnForCustomParameters(String paramCode)
        {
            Boolean displayHarmonic = false;
            IsDisplayHarmonicColumn = false;
            Group group;
            if (Enum.TryParse<Group>(paramCode.Substring(0, paramCode.IndexOf("_")), out group))
            {
                if (AttributeHelper.IsHarmonic(group))
                {
                    IsDisplayHarmonicColumn = true;
                    displayHarmonic = true;
                }
            }


            return displayHarmonic;
        }

        /// <summary>
        /// Stores the chosen option and then adds parameters again for the current sorting type.
        /// AddSelectedParameter skips any already present, so repeated picks only add the newly
        /// matching harmonic numbers.
        /// </summary>
        private void SelectedHarmonicSelectionTypeCommandHandler(HarmonicSelectionType? selectedType)
        {
            _selectedHarmonicSelectionType = selectedType;
            switch (SelectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.Channel:
                    SetSelectedParameterSortedByChannel();
                    break;

                case MeasurementParameterSortingType.FeederNetwork:
                    SetSelectedParameterSortedByFeederNetwork();
                    break;

                case MeasurementParameterSortingType.Custom:
                    SetSelectedParametersSortedByCustom();
                    break;
            }
        }

        /// <summary>
        /// Creates the All, Odd, Even and Triple-N options in that order, then clears their
        /// selection.
        /// </summary>
        private void InitHarmonicOptions()
        {
            HarmonicSelectionOptions = new ObservableCollection<OptionViewModel<HarmonicSelectionType>>();
            OptionViewModel<HarmonicSelectionType> optionViewModel = new OptionViewModel<HarmonicSelectionType>(HarmonicSelectionType.AllHarmonics.Description(), HarmonicSelectionType.AllHarmonics, true);
            HarmonicSelectionOptions.Add(optionViewModel);
            optionViewModel = new OptionViewModel<HarmonicSelectionType>(HarmonicSelectionType.OddHarmonics.Description(), HarmonicSelectionType.OddHarmonics, true);
            HarmonicSelectionOptions.Add(optionViewModel);
            optionViewModel = new OptionViewModel<HarmonicSelectionType>(HarmonicSelectionType.EvenHarmonics.Description(), HarmonicSelectionType.EvenHarmonics, true);
            HarmonicSelectionOptions.Add(optionViewModel);
            optionViewModel = new OptionViewModel<HarmonicSelectionType>(HarmonicSelectionType.TripleNHarmonics.Description(), HarmonicSelectionType.TripleNHarmonics, true);
            HarmonicSelectionOptions.Add(optionViewModel);

            SetHarmonicOptionsToDefault();
        }

        /// <summary>
        /// Clears the harmonic option selection and hides the harmonic column; through the
        /// IsDisplayHarmonicColumn setter this also restores the 0 to 1023 bounds and the default
        /// range text.
        /// </summary>
        private void SetHarmonicOptionsToDefault()
        {
            IsDisplayHarmonicColumn = false;
            foreach (OptionViewModel<HarmonicSelectionType> option in HarmonicSelectionOptions)
            {
                option.IsSelected = false;
            }
            _selectedHarmonicSelectionType = null;

        }

        /// <summary>
        /// Parses a comma-separated list of single numbers and ranges into a set, so repeats
        /// collapse. For example, "2,5-7,6" with bounds 0 to 25 gives {2,5,6,7}. Empty or blank
        /// text yields an empty set with the "can't be empty" message.
        /// </summary>
        private HashSet<Int32> GetHarmonicHumbers(String HarmonicRange, out String errorMessage)
        {
            errorMessage = null;
            HashSet<Int32> harmonicNumbers = new HashSet<int>();

            if (IsStringMissing(HarmonicRange))
            {
                errorMessage = HARMONIC_RANGE_CAN_NOT_BE_EMPTY_MESSAGE;
            }
            else
            {
                String[] harmonicsSplit = HarmonicRange.Split(',');
                foreach (String harmonicNumOrRange in harmonicsSplit)
                {
                    // Each token is tried as a single number first, and only on failure as a
                    // range, so "5-7" reaches the range parser.
                    Int32 harmonicNum = ConvertStringToHarmonicNumber(harmonicNumOrRange, out errorMessage);
                    if (errorMessage == null)
                    {
                        harmonicNumbers.Add(harmonicNum);
                    }
                    else
                    {
                        errorMessage = null;
                        Tuple<Int32, Int32> harmonicRange = ConvertStringToHarmonicRange(harmonicNumOrRange, out errorMessage);
                        if (errorMessage == null)
                        {
                            for (Int32 i = harmonicRange.Item1; i <= harmonicRange.Item2; i++)
                            {
                                harmonicNumbers.Add(i);
                            }
                        }
                        else
                        {
                            // Parsing stops at the first bad token and returns the numbers
                            // gathered so far with errorMessage set; "2,x" returns {2} plus the
                            // error. Callers add nothing when errorMessage is set.
                            return harmonicNumbers;
                        }
                    }
                }
            }

            return harmonicNumbers;
        }

        /// <summary>
        /// Int32.TryParse with default styles accepts leading and trailing whitespace, so " 3"
        /// after a comma is read as 3. A number outside the current bounds, such as 30 when the
        /// maximum is 25, sets the range error.
        /// </summary>
        private int ConvertStringToHarmonicNumber(String numStr, out String errorMessage)
        {
            errorMessage = null;
            int num = -1;
            if (!Int32.TryParse(numStr, out num))
            {
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
            }
            else if (num < _currentHarmonicMin || num > _currentHarmonicMax)
            {
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
            }

            return num;
        }

        /// <summary>
        /// Splits on '-' and validates both ends against the current harmonic bounds, returning
        /// null with errorMessage set on any failure.
        /// </summary>
        private Tuple<int, int> ConvertStringToHarmonicRange(String rangeStr, out String errorMessage)
        {
            errorMessage = null;
            String[] rangeSplit = rangeStr.Split('-');
            int rangeStartNum = ConvertStringToHarmonicNumber(rangeSplit[0], out errorMessage);
            if (errorMessage != null)
            {
                return null;
            }
            int rangeEndNum = ConvertStringToHarmonicNumber(rangeSplit[1], out errorMessage);
            if (errorMessage != null)
            {
                return null;
            }
            // A reversed range such as "7-5" is rejected instead of being swapped.
            if (rangeStartNum > rangeEndNum)
            {
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
                return null;
            }
            return new Tuple<int, int>(rangeStartNum, rangeEndNum);
        }

        /// <summary>
        /// Narrows the bounds to the range every selected combination supports by taking the
        /// largest minimum and the smallest maximum. For example, one base allowing 1 to 50 and
        /// another allowing 2 to 40 give 2 to 40. Custom mode keeps the defaults of 0 to 1023.
        /// </summary>
        private void GetHarmonicMinMaxForCurrentSelection(out int min, out int max)
        {
            min = DEFAULT_MIN_HARMONIC_RANGE;
            max = DEFAULT_MAX_HARMONIC_RANGE;
            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.Channel:
                    int tempMin = DEFAULT_MIN_HARMONIC_RANGE;
                    int tempMax = DEFAULT_MAX_HARMONIC_RANGE;
                    foreach (ComponentAvailableParametersContainer container in GetAvailableParametersContainersForCurrentSelectedComponents())
                    {
                        foreach (ValueAndDescription<uint> channelItem in SelectedChannels)
                        {
                            foreach (CalculationBase calcBase in container.GetSupportedChannelParametersBases(SelectedParameter.Value, channelItem.Value))
                            {
                                // Bounds are gathered for every base the component supports for
                                // this group and channel, not just the chosen base.
                                container.GetChannelHarmonicParameterMinMaxRange(SelectedParameter.Value, channelItem.Value, calcBase, out tempMin, out tempMax);
                                if (tempMin > min)
                                {
                                    min = tempMin;
                                }
                                if (tempMax < max)
                                {
                                    max = tempMax;
                                }
                            }
                        }
                    }
                    break;
                case MeasurementParameterSortingType.FeederNetwork:
                    foreach (ComponentAvailableParametersContainer container in GetAvailableParametersContainersForCurrentSelectedComponents())
                    {
                        foreach (ValueAndDescription<PhaseMeasurementEnum> phaseItem in SelectedPhases)
                        {
                            foreach (CalculationBase calcBase in container.GetSupportedNetworkFeederParametersBases(SelectedFeeder, SelectedParameter.Value, phaseItem.Value))
                            {
                                container.GetNetworkFeederHarmonicParameterMinMaxRange(SelectedFeeder, SelectedParameter.Value, phaseItem.Value, calcBase, out tempMin, out tempMax);
                                if (tempMin > min)
                                {
                                    min = tempMin;
                                }
                                if (tempMax < max)
                                {
                                    max = tempMax;
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// A harmonic parameter is cloned once per harmonic number from HarmonicRange that passes
        /// the chosen option. With "0-25", Odd gives 1, 3 and so on up to 25 (13 numbers), Even
        /// gives 0 to 24 (13), and Triple-N gives 0, 3 and so on up to 24 (9). Non-harmonic
        /// parameters are added as they are, and a null parameter adds nothing.
        /// </summary>
        private void AddSelectedParameters(MeasurementParameterBase param)
        {
            if (param != null)
            {
                if (param.IsHarmonicParameter)
                {
                    String errorMessage;
                    IEnumerable<int> harmonicsList = GetHarmonicHumbers(HarmonicRange, out errorMessage);
                    // With no option picked, every number in the range is used.
                    switch (_selectedHarmonicSelectionType ?? HarmonicSelectionType.AllHarmonics)
                    {
                        case HarmonicSelectionType.OddHarmonics:
                            harmonicsList = harmonicsList.Where(x => x % 2 != 0);
                            break;
                        case HarmonicSelectionType.EvenHarmonics:
                            harmonicsList = harmonicsList.Where(x => x % 2 == 0);
                            break;
                        case HarmonicSelectionType.TripleNHarmonics:
                            harmonicsList = harmonicsList.Where(x => x % 3 == 0);
                            break;
                        case HarmonicSelectionType.AllHarmonics:
                            break;
                    }
                    // An invalid range text adds no harmonic parameters at all, even though some
                    // numbers may have parsed.
                    if (String.IsNullOrEmpty(errorMessage))
                    {
                        foreach (var harmonicNum in harmonicsList)
                        {
                            MeasurementParameterBase clonedParam = (param.CloneWithDiffrentHarmonic(harmonicNum)) as MeasurementParameterBase;
                            AddSelectedParameter(clonedParam);
                        }
                    }

                }
                else
                {
                    AddSelectedParameter(param);
                }
            }
        }

        /// <summary>
        /// Names come from the first current component's container, so the row shows that
        /// component's name for the channel or feeder. Custom parameters get neither name.
        /// </summary>
        private void TryGetFeederOrChannelName(MeasurementParamBaseWithQuantity selectedParam, out String feederName, out String channelName)
        {
            ComponentAvailableParametersContainer container = GetAvailableParametersContainersForCurrentSelectedComponents().First();
            if (selectedParam.Parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter channelParam = selectedParam.Parameter as ChannelMeasurementParameter;
                channelName = container.GetChannelNameOrSetDefault(channelParam.ChannelNumber);
                feederName = null;
            }
            else if (selectedParam.Parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter feederParam = selectedParam.Parameter as NetworkFeederMeasurementParameter;
                feederName = container.GetFeederNameOrSetDefault(feederParam.FeederNumber);
                channelName = null;
            }
            else
            {
                feederName = null;
                channelName = null;
            }
        }
        /// <summary>
        /// The parameter is wrapped with the MinMax quantity and used as a key. If an equal key
        /// already exists the call does nothing; otherwise a row is added, and one data source per
        /// current component is added to the selection container.
        /// </summary>
        private void AddSelectedParameter(MeasurementParameterBase param)
        {
            MeasurementParamBaseWithQuantity selectedParam = new MeasurementParamBaseWithQuantity(param, QuantityType.MinMax);
            String feederName;
            String channelName;

            TryGetFeederOrChannelName(selectedParam, out feederName, out channelName);
            if (!_selectedParameters.ContainsKey(selectedParam))
            {
                SelectedParameterViewModel selectedVM = new SelectedParameterViewModel(selectedParam, true, UnselectParameter, DisplayFeeders(), feederName, channelName);


                IEnumerable<MeasurementParameterDataSource> dataSources = CreateParamDataSourcesForCurrentSelection(param);
                _selectedComponentsWithSelectedParameters.AddParameterToComponents(dataSources);
                _selectedParameters.Add(selectedParam, selectedVM);
                SelectedParameters.Add(selectedVM);
            }
        }

        /// <summary>
        /// Returns indication for displaying feeders or not . Only one feeders is an invalid use case and shouldn't be confusing to the user.
        /// </summary>
        /// <returns></returns>
        public Boolean DisplayFeeders()
        {
            IEnumerable<ComponentAvailableParametersContainer> containers = GetAvailableParametersContainersForCurrentSelectedComponents();

            var feederAndNamesList = containers.First().GetSupportedNetworkFeederParametersFeederNumbersAndFeederNames();

            if (feederAndNamesList.Count() > 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes only the rows marked enabled. Those are parameters chosen on every current
        /// component, or any parameter when there is just one component. A disabled row, chosen on
        /// only some components, stays along with its data sources.
        /// </summary>
        private void ClearAllParametersForSelectedComponentsOnTree()
        {
            try
            {
                List<SelectedParameterViewModel> selectedVMsToRemove = new List<SelectedParameterViewModel>();
                List<MeasurementParamBaseWithQuantity> paramsToRemove = new List<MeasurementParamBaseWithQuantity>();

                foreach (KeyValuePair<MeasurementParamBaseWithQuantity, SelectedParameterViewModel> entry in _selectedParameters)
                {
                    if (entry.Value.IsEnabled)
                    {
                        selectedVMsToRemove.Add(entry.Value);
                        paramsToRemove.Add(entry.Key);
                    }
                }

                foreach (var item in selectedVMsToRemove)
                {
                    SelectedParameters.Remove(item);
                }

                foreach (var item in paramsToRemove)
                {
                    _selectedParameters.Remove(item);
                }

                // Each removed parameter is taken out of each current component's selection in the
                // container.
                foreach (var component in _currentSelectedComponents)
                {
                    foreach (var item in paramsToRemove)
                    {
                        _selectedComponentsWithSelectedParameters.RemoveParameterFromComponent(component, item);
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Rebuilds the rows from the selection container. Each parameter is counted once per
        /// component that has it, and a row is enabled when there is a single component or when all
        /// components have it. With 3 components, a parameter chosen on 2 is shown disabled.
        /// </summary>
        private void SetSelectedParameters()
        {
            SelectedParameters.Clear();
            _selectedParameters.Clear();
            List<MeasurementParamBaseWithQuantity> selectedMeasurementParamBase = new List<MeasurementParamBaseWithQuantity>();
            foreach (var currentComponetID in _currentSelectedComponents)
            {
                //Add the params from the components
                HashSet<MeasurementParameterDataSource> currentComponentSelectedParameters;

                if (_selectedComponentsWithSelectedParameters.TryGetComponentSelectedParameters(currentComponetID, out currentComponentSelectedParameters))
                {
                    foreach (var source in currentComponentSelectedParameters)
                    {
                        // Keys are rebuilt from only the parameter and quantity of each data
                        // source, so the same parameter from different components counts toward
                        // one key.
                        MeasurementParamBaseWithQuantity sourceWithoutDisplayDetails = new MeasurementParamBaseWithQuantity(source.Parameter, source.Quantity);
                        selectedMeasurementParamBase.Add(sourceWithoutDisplayDetails);
                    }
                }
            }

            Dictionary<MeasurementParamBaseWithQuantity, int> MeasurementParamToCountDictionary = new Dictionary<MeasurementParamBaseWithQuantity, int>();

            foreach (var p in selectedMeasurementParamBase)
            {
                if (MeasurementParamToCountDictionary.ContainsKey(p))
                {
                    MeasurementParamToCountDictionary[p]++;
                }
                else
                {
                    MeasurementParamToCountDictionary[p] = 1;
                }
            }

            foreach (var p in MeasurementParamToCountDictionary.Keys)
            {
                bool isEnabled;
                if (_currentSelectedComponents.Count == 1)
                {
                    isEnabled = true;
                }
                else
                {
                    isEnabled = MeasurementParamToCountDictionary[p] == _currentSelectedComponents.Count;
                }

                String feederName, channelName;
                TryGetFeederOrChannelName(p, out feederName, out channelName);
                var selectedVM = new SelectedParameterViewModel(p, isEnabled, UnselectParameter, DisplayFeeders(), feederName, channelName);
                _selectedParameters.Add(p, selectedVM);
                SelectedParameters.Add(selectedVM);
            }
        }

        /// <summary>
        /// Unselects the details of the param.
        /// </summary>
        /// <param name="paramWithQuantity">The param with quantity.</param>
        private void UnselectParameter(MeasurementParamBaseWithQuantity paramWithQuantity)
        {
            SelectedParameterViewModel removedVM = null;
            if (_selectedParameters.TryGetValue(paramWithQuantity, out removedVM))
            {
                _selectedParameters.Remove(paramWithQuantity);
                SelectedParameters.Remove(removedVM);
                _selectedComponentsWithSelectedParameters.RemoveParameterFromComponents(_currentSelectedComponents, paramWithQuantity);
            }

        }

        /// <summary>
        /// Creates a measurement parameter data source of the param for each currently selected component.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns></returns>
        private IEnumerable<MeasurementParameterDataSource> CreateParamDataSourcesForCurrentSelection(MeasurementParameterBase param)
        {
            List<MeasurementParameterDataSource> dataSources = new List<MeasurementParameterDataSource>();
            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.Channel:
                    ChannelMeasurementParameter chan = param as ChannelMeasurementParameter;
                    foreach (Guid componentId in _currentSelectedComponents)
                    {
                        ChannelTypeEnum channelType;
                        ComponentAvailableParametersContainer container;
                        if (_selectedComponentsIDsWithAvailableParameters.TryGetValue(componentId, out container))
                        {

                            // A component whose container does not know this channel's type gets
                            // no data source. Missing units or name are stored as null instead of
                            // skipping the component.
                            if (container.TryGetChannelType(chan.ChannelNumber, out channelType))
                            {
                                UnitBase channelUnits;
                                if (!container.TryGetChannelUnits(chan.ChannelNumber, out channelUnits))
                                {
                                    channelUnits = null;
                                }
                                String channelName;
                                if (!container.TryGetChannelName(chan.ChannelNumber, out channelName))
                                {
                                    channelName = null;
                                }
                                ParameterDescriptor descriptor = new ParameterDescriptor();
                                descriptor.Channel = chan.ChannelNumber;
                                descriptor.ChannelType = channelType;
                                descriptor.ChannelName = channelName;
                                descriptor.CustomUnits = channelUnits;

                                MeasurementParameterDataSource dataSource = new MeasurementParameterDataSource(container.ServerURL, container.CompID, param.Clone() as MeasurementParameterBase, QuantityType.MinMax, descriptor);
                                dataSources.Add(dataSource);
                            }
                        }

                    }
                    break;

                case MeasurementParameterSortingType.FeederNetwork:

                    foreach (Guid componentId in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer container;
                        if (_selectedComponentsIDsWithAvailableParameters.TryGetValue(componentId, out container))
                        {
                            String feederName;
                            // The feeder name is looked up per component, so each data source
                            // carries that component's name for SelectedFeeder, or null if it has
                            // none.
                            if (!container.TryGetFeederName(SelectedFeeder, out feederName))
                            {
                                feederName = null;
                            }
                            FENROBEX.CommonUI.Data.ParameterDescriptor descriptor = new FENROBEX.CommonUI.Data.ParameterDescriptor();
                            descriptor.Feeder = SelectedFeeder;
                            descriptor.FeederName = feederName;
                            MeasurementParameterDataSource dataSource = new MeasurementParameterDataSource(container.ServerURL, container.CompID, param.Clone() as MeasurementParameterBase, QuantityType.MinMax, descriptor);
                            dataSources.Add(dataSource);
                        }
                    }

                    break;

                case MeasurementParameterSortingType.Custom:
                    foreach (Guid componentId in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer container;
                        if (_selectedComponentsIDsWithAvailableParameters.TryGetValue(componentId, out container))
                        {
                            MeasurementParameterDataSource dataSource = new MeasurementParameterDataSource(container.ServerURL, container.CompID, param.Clone() as MeasurementParameterBase, QuantityType.MinMax, null);
                            dataSources.Add(dataSource);
                        }
                    }

                    break;
            }

            return dataSources;
        }

        #region Focus

        /// <summary>
        /// Does nothing when no components are being edited. Otherwise it focuses the custom groups
        /// search box in custom mode and the parameters search box in the other modes.
        /// </summary>
        private void SetParametersSearchFealdFocus()
        {
            //do not set focus in case user didn't select any component on the tree.
            if (_currentSelectedComponents == null || _currentSelectedComponents.Count == 0)
                return;

            if (_selectedMeasurementParameterSortingType == MeasurementParameterSortingType.Custom)
            {
                SetFocusToCustomParametersSearchField();
            }
            else
            {
                SetFocusToParametersSearchField();
            }
        }

        private void SetFocusToParametersSearchField()
        {
            //set focus to first time in delay, the rest of time by changing the property.
            if (_isFirstTimeFocus)
            {
                // The first request is delayed by a one-shot timer, giving the view time to
                // appear; later requests toggle IsFocused directly.
                _isFirstTimeFocus = false;
                _isFocusTimer = new Timer(DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS);
                _isFocusTimer.Elapsed += _isFocusTimer_Elapsed;
                _isFocusTimer.Start();
            }
            else
            {
                // Toggling false then true raises two notifications, so the view sees a change
                // even when focus was already requested.
                IsFocused = false;
                IsFocused = true;
            }
        }

        private void SetFocusToCustomParametersSearchField()
        {
            //set focus to first time in delay, the rest of time by changing the property.
            if (_isCustomFirstTimeFocus)
            {
                _isCustomFirstTimeFocus = false;
                _isCustomFocusTimer = new Timer(DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS);
                _isCustomFocusTimer.Elapsed += _isCustomFocusTimer_Elapsed;
                _isCustomFocusTimer.Start();
            }
            else
            {
                IsCustomFocused = false;
                IsCustomFocused = true;
            }
        }
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread and repeats by default, so
        /// it is stopped, unhooked and disposed here to make it fire once.
        /// </summary>
        private void _isFocusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _isFocusTimer.Stop();
            _isFocusTimer.Elapsed -= _isFocusTimer_Elapsed;
            _isFocusTimer.Dispose();
            //we can't do this property change in this thread, but need to do it in context of UI thread.
            _dispatcher.Invoke(new Action(() =>
            {
                IsFocused = false;
                IsFocused = true;
            }), DispatcherPriority.Background);
        }

        private void _isCustomFocusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _isCustomFocusTimer.Stop();
            _isCustomFocusTimer.Elapsed -= _isCustomFocusTimer_Elapsed;
            _isCustomFocusTimer.Dispose();
            //we can't do this property change in this thread, but need to do it in context of UI thread.
            _dispatcher.Invoke(new Action(() =>
            {
                IsCustomFocused = false;
                IsCustomFocused = true;
            }), DispatcherPriority.Background);
        }

        #endregion

        #endregion 

        #region Data Validation
        /// <summary>
        /// Binding that queries through IDataErrorInfo reaches this explicit implementation, which
        /// validates HarmonicRange; the public indexer further down always returns an empty string.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }

        /// <summary>
        /// Object-level error is always empty; only HarmonicRange is validated per property.
        /// </summary>
        public string Error { get { return string.Empty; } }

        public string this[string columnName]
        {
            get { return string.Empty; }
        }

        private String GetValidationError(String propertyName)
        {
            String error = null;
            if (propertyName == "HarmonicRange")
            {
                error = ValidateHarmonicRange();
            }
            return error;
        }

        /// <summary>
        /// Also serves as the OK command's enable check, so an invalid harmonic range keeps OK
        /// disabled.
        /// </summary>
        private Boolean IsValid()
        {
            if (GetValidationError("HarmonicRange") != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates by running the full parse and discarding the numbers, so the rules are exactly
        /// those AddSelectedParameters uses.
        /// </summary>
        private String ValidateHarmonicRange()
        {
            String error = null;
            GetHarmonicHumbers(HarmonicRange, out error);
            return error;
        }
        #endregion Data Validation

        #region Data Acess

        /// <summary>
        /// Requests the instant parameters of every component in the configuration and builds an
        /// available-parameters container per component. It then picks the starting sorting type,
        /// which fills the columns. Any exception only clears the loading flag, leaving the columns
        /// empty.
        /// </summary>
        private async void LoadAvailableParameters(FENROBEX.Client.Infrastructers.Services.IConfigurationService configurationService)
        {
            InLoadingState = true;
            try
            {
                List<ObjectConfigurationContainer<ServerCompositeKey, IEnumerable<ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer>>>> containers =
                    (await configurationService.GetInstantParametersOfComponents(GetServersAndComponents())).ToList();

                foreach (ObjectConfigurationContainer<ServerCompositeKey, IEnumerable<ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer>>> wrapper in containers)
                {
                    // A server whose status is not OK contributes no containers, so its components
                    // drop out of every column and count.
                    if (wrapper.Status == PQZStatus.OK)
                    {
                        foreach (ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer> c in wrapper.Configuration)
                        {
                            ListValuesContainer<String> availableParameters;
                            // Each available parameter string is rewritten: only the first
                            // generated parameter is kept, with its sync interval derived from its
                            // calculation base and its quantity set to MIN_MAX. Its string form
                            // then replaces the stored list.
                            if (c.Configuration.TryGetConfigurationValue<ListValuesContainer<String>>(StandardConfigurationEnum.Live_Instant_Available_Parameters, out availableParameters))
                            {
                                ListValuesContainer<String> availableParametersWithout128 = new ListValuesContainer<string>();
                                foreach (String param in availableParameters)
                                {
                                    List<MeasurementParameterBase> paramsList = MeasurementParameterFactory.GenerateListOfMeasurementParameters(param);
                                    if (paramsList.Count >= 1)
                                    {
                                        String groupName = paramsList.First().GetGroupName();
                                        // Parameters of these three groups are dropped from the
                                        // available list, so they never appear in any column.
                                        if ((groupName != Group.Power_ld_base_msrd_avg.ToString()) &&
                                            (groupName != Group.Quality_flicker.ToString()) &&
                                            (groupName != Group.Power_ld_held_residue_avg.ToString()))
                                        {
                                            MeasurementParameterBase newParam = paramsList.First();
                                            newParam.SyncInterval = FENROBEX.Data.Measurements.Utils.GetEqualSyncAndCalcBase.GetSync(paramsList.First().CalcultionBase);
                                            newParam.Quantity = QuantityEnum.MIN_MAX;
                                            availableParametersWithout128.Add(newParam.ToString());
                                        }
                                    }
                                }
                                c.Configuration.AddParamWithValue<ListValuesContainer<String>>(StandardConfigurationEnum.Live_Instant_Available_Parameters, availableParametersWithout128);
                            }
                            // A container is created for each component even when its
                            // configuration held no available-parameters list.
                            ComponentAvailableParametersContainer container = new ComponentAvailableParametersContainer(wrapper.Key.RootURL, c.Key, c.Status, c.Configuration, false, AvailableParameterQuantityFilter.TopLevelOnly);
                            _selectedComponentsIDsWithAvailableParameters[c.Key] = container;
                        }
                    }
                }
                // Assigned to the field directly so the setter's rebuild is not run here;
                // SelectSortingTypeViewModel, reached through OnComponentsTreeSelectionChanged
                // below, sets the property and builds the columns.
                _selectedMeasurementParameterSortingType = MeasurementParameterSortingType.FeederNetwork;
                RaisePropertyChanged(() => IsSelectedParametersEmpty);
                RaisePropertyChanged(() => MeasurementParameterSortingTypes);
                RaisePropertyChanged(() => SelectedMeasurementParameterSortingType);
                RaisePropertyChanged(() => FilteredAvailableParameters);
                RaisePropertyChanged(() => IsDisplayHarmonicColumn);
                RaisePropertyChanged(() => FilteredCustomGroups);
                RaisePropertyChanged("AvailableNetworks");
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                OnComponentsTreeSelectionChanged(_currentSelectedComponents);
                InLoadingState = false;
                InLoadingState = false;
                // Switches the dialog to the state with an OK button once loading has completed.
                VisualState = MessageWindowVisualState.ShowWithOkButton;
                RaisePropertyChanged(() => InLoadingState);
            }
            catch (Exception)
            {
                // Only the loading flag is reset; the visual state and sorting type keep their
                // earlier values.
                InLoadingState = false;
            }
        }
        /// <summary>
        /// Maps each server to its component ids for the configuration request. Select is lazy, so
        /// the ids are read from _configuration when the service enumerates them.
        /// </summary>
        private Dictionary<ServerCompositeKey, IEnumerable<Guid>> GetServersAndComponents()
        {
            Dictionary<ServerCompositeKey, IEnumerable<Guid>> dictionary = new Dictionary<ServerCompositeKey, IEnumerable<Guid>>();
            foreach (var entry in this._configuration)
            {
                dictionary[entry.Key] = entry.Value.Select((KeyValuePair<Guid, IEnumerable<MeasurementParameterBase>> c) => { return c.Key; });
            }
            return dictionary;
        }

        /// <summary>
        /// Builds the selection container from the caller's parameters, one data source per
        /// parameter, and records every component id as current. A component with no recognised
        /// parameters is still added, with an empty list.
        /// </summary>
        private ComponentsWithSelectedParametersContainer CreateSelectedComponentsWithParameters(Dictionary<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>> configuration)
        {
            ComponentsWithSelectedParametersContainer container = new ComponentsWithSelectedParametersContainer(new List<Guid>());
            _currentSelectedComponents = new HashSet<Guid>();
            foreach (var serverAndCompDictionary in configuration)
            {
                foreach (var entryForComp in serverAndCompDictionary.Value)
                {
                    List<MeasurementParameterDataSource> meausurementParameterDataSources = new List<MeasurementParameterDataSource>();
                    foreach (var param in entryForComp.Value)
                    {

                        var p = param as StandardMeasurementParameter;
                        // In IDT display mode the group is changed on the caller's own parameter
                        // object, for example Power_l_avg becomes Power_sv_avg; the OK command
                        // maps it back before sending.
                        if (p != null && FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.IDTFormat)
                        {
                            switch (p.Group)
                            {
                                case Group.Power_l_avg:
                                    p.Group = Group.Power_sv_avg;
                                    break;
                                case Group.Power_l_tot_avg:
                                    p.Group = Group.Power_sv_tot_avg;
                                    break;
                                case Group.Power_ld_avg:
                                    p.Group = Group.Power_av_avg;
                                    break;
                                case Group.Power_ld_basic_fund_avg:
                                    p.Group = Group.Power_sv_basic_fund_avg;
                                    break;
                                case Group.Power_ld_net_avg:
                                    p.Group = Group.Power_sc_net_avg;
                                    break;
                            }
                        }


                        // Feeder parameters carry their feeder number and channel parameters their
                        // channel number in the descriptor. Custom parameters get no descriptor,
                        // and parameters of any other type are not added.
                        if (param is NetworkFeederMeasurementParameter)
                        {
                            NetworkFeederMeasurementParameter parameter = param as NetworkFeederMeasurementParameter;
                            if (parameter != null)
                            {
                                FENROBEX.CommonUI.Data.ParameterDescriptor descriptor = new FENROBEX.CommonUI.Data.ParameterDescriptor();
                                descriptor.Feeder = parameter.FeederNumber;
                                var s = new MeasurementParameterDataSource(serverAndCompDictionary.Key.RootURL, entryForComp.Key, param, QuantityType.MinMax, descriptor);
                                meausurementParameterDataSources.Add(s);
                            }
                        }
                        else if (param is ChannelMeasurementParameter)
                        {
                            var parameter = param as ChannelMeasurementParameter;
                            FENROBEX.CommonUI.Data.ParameterDescriptor channelDescriptor = new FENROBEX.CommonUI.Data.ParameterDescriptor();
                            channelDescriptor.Channel = parameter.ChannelNumber;
                            MeasurementParameterDataSource source = new MeasurementParameterDataSource(serverAndCompDictionary.Key.RootURL, entryForComp.Key, param, QuantityType.MinMax, channelDescriptor);
                            meausurementParameterDataSources.Add(source);
                        }
                        else if (param is CustomMeasurementParameter)
                        {
                            MeasurementParameterDataSource source = new MeasurementParameterDataSource(serverAndCompDictionary.Key.RootURL, entryForComp.Key, param, QuantityType.MinMax, null);
                            meausurementParameterDataSources.Add(source);
                        }

                    }
                    container.AddParametersToComponent(entryForComp.Key, meausurementParameterDataSources);
                    if (!_currentSelectedComponents.Contains(entryForComp.Key))
                    {
                        _currentSelectedComponents.Add(entryForComp.Key);
                    }
                }
            }
            return container;
        }
        #endregion 

        #region Commands

        public ICommand OkCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        #endregion

        #region Accessors

        /// <summary>
        /// In feeder mode a new phase rebuilds the bases column unless the group is harmonic. For a
        /// harmonic group the check shows the harmonic column instead. The check reads
        /// SelectedParameter.Value, so a group must be chosen first.
        /// </summary>
        public PhaseMeasurementEnum? SelectedPhase
        {
            get
            {
                return _selectedPhase;
            }
            set
            {
                _selectedPhase = value;

                if (_selectedPhase.HasValue)
                {
                    if (!DisplayHarmonicColumnForStandardParameters(SelectedParameter.Value) && SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.FeederNetwork)
                    {
                        FillBasedOnColumnSortedByFeederNetwork();
                    }
                }
            }
        }

        public String NotificationMessage
        {
            get { return _nMessage; }
            set
            {
                _nMessage = value;
                RaisePropertyChanged(() => NotificationMessage);
            }
        }
        public MessageWindowVisualState VisualState
        {
            get { return _vState; }
            set
            {
                _vState = value;
                RaisePropertyChanged(() => VisualState);
            }
        }
        /// <summary>
        /// Plain auto-property: setting it raises no change notification, which is why
        /// LoadAvailableParameters raises one explicitly.
        /// </summary>
        public Boolean InLoadingState { get; set; }

        private void UpdateCustomSortingTypeViewModel()
        {
            if (_customParametersSortingTypeViewModel == null)
            {
                return;
            }

            int numberOfCustomParameters = GetNumberOfCustomParameters();
            String description = MeasurementParameterSortingType.Custom.Description();
            if (numberOfCustomParameters == 0)
            {
                _customParametersSortingTypeViewModel.IsEnabled = false;
            }
            else
            {
                _customParametersSortingTypeViewModel.IsEnabled = true;
            }
            _customParametersSortingTypeViewModel.DisplayName = description;
        }

        /// <summary>
        /// Gets the available parameters container for current selected components. 
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ComponentAvailableParametersContainer> GetAvailableParametersContainersForCurrentSelectedComponents()
        {
            List<ComponentAvailableParametersContainer> supportedContainers = new List<ComponentAvailableParametersContainer>();
            foreach (var item in _currentSelectedComponents)
            {
                ComponentAvailableParametersContainer container = null;
                if (_selectedComponentsIDsWithAvailableParameters.TryGetValue(item, out container))
                {
                    supportedContainers.Add(container);
                }
            }
            return supportedContainers;
        }

        private static Boolean IsStringMissing(String value)
        {
            // Treats null, empty and whitespace-only text as missing.
            return string.IsNullOrEmpty(value) || value.Trim() == string.Empty;
        }


        /// <summary>
        /// Components tree selection changed.
        /// </summary>
        /// <param name="componentIDs">The component i ds.</param>
        private void OnComponentsTreeSelectionChanged(HashSet<Guid> componentIDs)
        {
            SelectSortingTypeViewModel();
        }

        #endregion

        #region Public Methods

        public bool IsCanceled { get; set; }

        public bool CanClose { get { return true; } }

        /// <summary>
        /// Returns the parameters of every data source recorded for the component, or null when the
        /// container has no entry for it. The projection is lazy and reads the container's set when
        /// enumerated.
        /// </summary>
        public IEnumerable<MeasurementParameterBase> GetSelectedAndUnselectedParameters(ServerCompositeKey serverKey, Guid component)
        {
            HashSet<MeasurementParameterDataSource> selectedSources;
            if (!_selectedComponentsWithSelectedParameters.TryGetComponentSelectedParameters(component, out selectedSources))
            {
                return null;
            }
            return selectedSources.Select((MeasurementParameterDataSource s) => { return s.Parameter; });
        }

        /// <summary>
        /// Marks the dialog as canceled before closing, so the caller can ignore the selection;
        /// nothing is sent to the real-time service on this path.
        /// </summary>
        public void Cancel()
        {
            IsCanceled = true;
            Close();
        }

        private void Close()
        {
            // With no subscriber, closing does nothing.
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
