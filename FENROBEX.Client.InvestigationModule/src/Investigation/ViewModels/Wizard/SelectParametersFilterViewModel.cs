/*
 * Lets the user pick measurement parameters for an investigation chart: an X and a Y parameter,
 * or, when IsFilterVisible is true, a single parameter kept in the X slot. Component-tree events
 * reach OnComponentsTreeSelectionChanged, which updates the set of selected component IDs, enables
 * the sorting modes that have data and refills a chain of dependent columns: series first, then
 * feeder, group and phase, or group and channel, or custom group, depending on the mode. Each
 * column setter fills the next column by querying the per-component parameter containers held by
 * the AddInvestigationDataSource. The final pick goes through AddSelectedParameter, which stores a
 * data source in the X or Y slot and rebuilds the SelectedParameters rows. Harmonic groups add a
 * harmonic-number step whose text is checked through IDataErrorInfo against the range that all
 * selected components share.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data.Parameters;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using Group = FENROBEX.Data.Measurements.Enums.Group;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;
using FENROBEX.Client.Investigation.Enums;
using System.ComponentModel;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectParametersFilterViewModel : BaseNamedViewModel, ISelectParameters, IDataErrorInfo
    {
        #region Members

        /// <summary>
        /// Handed to every SelectedParameterXYViewModel row built in SetSelectedParameters.
        /// </summary>
        private IInvestigationService _investigationService;
        /// <summary>
        /// A filter text equal to this watermark counts as no filter in FilteredAvailableParameters
        /// and FilteredCustomGroups, so the placeholder text never narrows the lists.
        /// </summary>
        private readonly string FILTER_WATERMARK_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_Msg_FilterWatermark", "Search...");

        /// <summary>
        /// The active sorting mode. It decides which column chain is built, which Set...Selected
        /// method runs on the last pick, which harmonic range lookup applies and which descriptors
        /// the new data sources carry.
        /// </summary>
        private MeasurementParameterSortingType _selectedMeasurementParameterSortingType;

        /// <summary>
        /// Shared wizard input: the chart type, an optional existing XY pair, the resolution and
        /// the per-component available-parameter containers keyed by component ID. Every column
        /// query reads it.
        /// </summary>
        private AddInvestigationDataSource _addInvestigationDataSource;

        // Parameters Members
        private Group? _selectedParameter;

        // Channel Members
        private uint _selectedChannel;

        // Custom Members
        private string _selectedCustomGroup;

        // Common Members
        private CalculationBase? _selectedCalculationBase;
        /// <summary>
        /// Copied into each picked parameter's SyncInterval in AddSelectedParameter. Both
        /// constructor branches assign it, so it has a value by the time a parameter can be picked.
        /// </summary>
        private IntervalSynchronized? _intervalSync;
        /// <summary>
        /// Passed with _selectedCalculationBase to every container query and converted to a
        /// quantity type for each data source. The constructor always sets it to QAVG.
        /// </summary>
        private QuantityEnum? _selectedQuantity;
        /// <summary>
        /// Chooses which slot, X or Y, the next picked parameter fills. While it is null, the
        /// columns below the series column are not built.
        /// </summary>
        private SeriesXYType? _selectedSeriesXY;

        // Feeder Network Members
        private uint _selectedFeeder;
        /// <summary>
        /// Backing field for IsCurrentSelectedComponentsHasAtMostOneFeeder. False only when the
        /// selected components report two or more distinct feeders.
        /// </summary>
        private bool _isCurrentSelectedComponentsHasAtMostOneFeeder;

        // Phase Members
        private PhaseMeasurementEnum? _selectedPhase;


        // Keep Channels Members
        private Dictionary<MeasurementParameterDataSource, SelectedParameterXYViewModel> _selectedParameters;
        /// <summary>
        /// IDs of the components currently selected on the tree. Every container query walks this
        /// set, and IDs with no entry in SelectedComponentsIDsWithAvailableParameters are skipped.
        /// </summary>
        private HashSet<Guid> _currentSelectedComponents;
        /// <summary>
        /// Normalised text of the parameter-group search box, or null before the first input.
        /// </summary>
        private string _filter;
        /// <summary>
        /// Text of the custom-group search box, stored exactly as typed.
        /// </summary>
        private string _customGroupsFilter;
        /// <summary>
        /// The X slot. In filter mode it is the only slot used, and GetSelectedParameters returns
        /// it as the X part of the pair.
        /// </summary>
        private MeasurementParameterDataSource _xParamDataSource;
        /// <summary>
        /// The Y slot. It is used only when not in filter mode.
        /// </summary>
        private MeasurementParameterDataSource _yParamDataSource;
        /// <summary>
        /// Backing field for IsResolutionCBVisible. Set true while any component is selected and
        /// false once the selection is empty.
        /// </summary>
        private bool _isResolutionCBVisible;

        // Harmonic
        private bool _isDisplayHarmonicColumn;
        /// <summary>
        /// Raw harmonic-number text as typed. It is cleared each time IsDisplayHarmonicColumn is
        /// set.
        /// </summary>
        private string _harmonicNum;
        /// <summary>
        /// Lower bound for a valid harmonic number. It is narrowed by
        /// GetHarmonicMinMaxForCurrentSelection while the harmonic column is shown and reset to 0
        /// when the column is hidden.
        /// </summary>
        private int _currentHarmonicMin;
        /// <summary>
        /// Upper bound for a valid harmonic number. It starts at 1023 and is narrowed together with
        /// _currentHarmonicMin.
        /// </summary>
        private int _currentHarmonicMax = DEFAULT_MAX_HARMONIC_RANGE;
        private const int DEFAULT_MIN_HARMONIC_RANGE = 0;
        private const int DEFAULT_MAX_HARMONIC_RANGE = 1023;

        // Validation Members
        private static readonly string[] ValidatedProperties = { "HarmonicNumber"};
        /// <summary>
        /// Returned by ValidateHarmonicNumber when the harmonic text is null, empty or only
        /// whitespace.
        /// </summary>
        private readonly string VALUE_CAN_NOT_BE_EMPTY_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeEmpty",
                                                                                                                    "Value can't be empty");
        /// <summary>
        /// Set by ConvertStringToHarmonicNumber when the text does not parse as an Int32.
        /// </summary>
        private readonly string INVALID_VALUE_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_InvalidValue",
                                                                                                           "Invalid value");
        /// <summary>
        /// Set by ConvertStringToHarmonicNumber when the parsed number falls outside the current
        /// harmonic range.
        /// </summary>
        private readonly string VALUE_IS_OUT_OF_RANGE_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Common_Value_Is_Out_Of_Range_Msg",
                                                                                                                  "Value is out of range");
        // Channel Member
        private readonly string CHANNEL = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel");

        /// <summary>
        /// Backing field for IsFilterVisible. It switches the view model to a single Filter slot
        /// stored in X.
        /// </summary>
        private bool _isFilter;

        #endregion
        #region Ctor

        /// <summary>
        /// Sets up empty column collections and the sorting-mode list, then restores an existing XY
        /// pair if one was passed. The calculation base, quantity and sync interval are always
        /// initialised here, because every later container query dereferences them. The
        /// eventAggregator, logger and dialog controller parameters are accepted but not stored.
        /// </summary>
        public SelectParametersFilterViewModel(IEventAggregator eventAggregator,
                                               IInvestigationService investigationService,
                                               ILoggerFacade logger,
                                               IInvestigationDialogController investigationDialogController,
                                               AddInvestigationDataSource addInvestigationDataSource,
                                               bool isFilter = false): base("")
                                               
        {
           
            _investigationService = investigationService;
            IsFilterVisible = isFilter;
            _addInvestigationDataSource = addInvestigationDataSource;
            _selectedParameters = new Dictionary<MeasurementParameterDataSource, SelectedParameterXYViewModel>();

            AvailableParameters = new ObservableCollection<ValueAndDescription<Group>>();
            AvailableChannels = new ObservableCollection<ValueAndDescription<uint>>();
            AvailableCustomGroups = new ObservableCollection<ValueAndDescription<string>>();
            AvailableSeriesXY = new ObservableCollection<ValueAndDescription<SeriesXYType>>();
            AvailableFeeders = new ObservableCollection<ValueAndDescription<uint>>();
            AvailablePhases = new ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>>();
            SelectedParameters = new ObservableCollection<SelectedParameterXYViewModel>();
            // The clear command empties the X and Y slots and the rows, but leaves the column
            // contents as they are.
            ClearAllItemsCommand = new DelegateCommand(() => { ClearAllParametersForSelectedComponentsOnTree(); });
            _currentSelectedComponents = new HashSet<Guid>();
            // Feeder-network mode is the default until SelectSortingTypeViewModel picks a mode
            // from the data.
            _selectedMeasurementParameterSortingType = MeasurementParameterSortingType.SortedByFeederNetwork;

            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;

            // With an existing XY list, the first entry is restored into both slots. Its X
            // parameter's sync interval becomes the interval for new picks, and the rows are
            // rebuilt so the current pair shows at once.
            if (_addInvestigationDataSource.XYDataSourceList != null)
            {
                _xParamDataSource = _addInvestigationDataSource.XYDataSourceList.First().XDataSource;
                _yParamDataSource = _addInvestigationDataSource.XYDataSourceList.First().YDataSource;
                _selectedCalculationBase = CalculationBase.Secondary;
                _intervalSync = _xParamDataSource.Parameter.SyncInterval.SyncIntervalEnum;
                _selectedQuantity = QuantityEnum.QAVG;
                SetSelectedParameters();
            }
            else
            {
                _selectedCalculationBase = CalculationBase.Secondary;
                // Without an existing list, the interval comes from Resolution unless Resolution
                // is null or set to Harmonics. In both of those cases it falls back to
                // HarmonicHighestResolution. For example, a null Resolution gives
                // HarmonicHighestResolution.
                _intervalSync = addInvestigationDataSource.Resolution != null && addInvestigationDataSource.Resolution.SyncIntervalEnum != IntervalSynchronized.Harmonics
                                                                                ? addInvestigationDataSource.Resolution.SyncIntervalEnum
                                                                                : IntervalSynchronized.HarmonicHighestResolution;
                _selectedQuantity = QuantityEnum.QAVG;
            }

            // The sorting-mode buttons must exist before any selection event, because
            // SelectSortingTypeViewModel iterates them.
            InitMeasurementParameterSortingTypes();

            // Filter mode preselects the X series. The setter then rebuilds the columns for the
            // default mode, and they stay empty because no component is selected yet.
            if (isFilter)
            {
                SelectedSeriesXY = SeriesXYType.X;
            }
        }

        #endregion
        #region Properties

        public bool IsFilterVisible
        {
            // Filter mode stores its single parameter in X, so RaisePropertyChanged keeps the view
            // in step with the mode.
            get => _isFilter;
            set
            {
                _isFilter = value;
                RaisePropertyChanged("IsFilterVisible");
            }
        }
        /// <summary>
        /// Filter mode needs only X. Otherwise both X and Y are required, so the result is true if
        /// either required slot is null.
        /// </summary>
        public bool IsSelectedParametersEmpty
        {
            get
            {
                if(IsFilterVisible)
                {
                    return _xParamDataSource == null ? true : false;
                }
                else
                {
                    return _xParamDataSource == null || _yParamDataSource == null ? true : false;
                }
            }
        }

        /// <summary>
        /// The MeasurementParameterSortingType values
        /// </summary>
        public ObservableCollection<MeasurementParameterSortingTypeViewModel> MeasurementParameterSortingTypes { get; private set; }
        /// <summary>
        /// The selected MeasurementParameterSortingType value
        /// </summary>
        public MeasurementParameterSortingType SelectedMeasurementParameterSortingType
        {
            // Reading the mode does not refresh anything; only the setter below triggers a
            // rebuild.
            get => _selectedMeasurementParameterSortingType;
            set
            {
                // The new mode is stored before FillSeriesColumn runs, because that rebuild reads
                // the mode. The X and Y slots and the rows are not cleared, so earlier picks
                // survive a mode switch.
                _selectedMeasurementParameterSortingType = value;
                FillSeriesColumn();

                RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                RaisePropertyChanged("FilteredAvailableParameters");
                RaisePropertyChanged("FilteredCustomGroups");
            }
        }
        /// <summary>
        /// The available measurement parameters.
        /// </summary>
        public ObservableCollection<ValueAndDescription<Group>> AvailableParameters { get; set; }
        /// <summary>
        /// The available measurement parameters, filtered by available parameters filter on ui
        /// </summary>
        public IEnumerable<ValueAndDescription<Group>> FilteredAvailableParameters
        {
            get
            {
                // Empty or watermark text returns the live collection itself instead of a filtered
                // copy.
                if (string.IsNullOrEmpty(_filter) || _filter.Equals(FilterWatermark))
                {
                    return AvailableParameters;
                }

                // Keeps a group when the filter text occurs anywhere in its Description, ignoring
                // case. For example, a filter of "volt" keeps "Voltage RMS". The result is a
                // snapshot list, so later changes to AvailableParameters need a new notification.
                return AvailableParameters.Where(param => param.Description.IndexOf(_filter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }
        /// <summary>
        /// The filter for available parameters list on ui
        /// </summary>
        public string Filter
        {
            get
            {
                return _filter;
            }

            set
            {
                _filter = value;
                if (!String.IsNullOrEmpty(_filter))
                {
                    // Leading whitespace is dropped and each run of whitespace becomes one space.
                    // For example, "  rms   volt " becomes "rms volt ", with the trailing space
                    // kept.
                    _filter = _filter.TrimStart();

                    _filter = Regex.Replace(_filter, @"\s+", " ");
                }

                RaisePropertyChanged("FilteredAvailableParameters");
            }
        }
        /// <summary>
        /// The filter for available custom list on ui
        /// </summary>
        public string CustomGroupsFilter
        {
            get
            {
                return _customGroupsFilter;
            }

            set
            {
                // Unlike Filter, this text is not trimmed or collapsed before FilteredCustomGroups
                // matches it.
                _customGroupsFilter = value;
                RaisePropertyChanged("FilteredCustomGroups");
            }
        }
        /// <summary>
        /// The filter watermark text
        /// </summary>
        public string FilterWatermark { get { return FILTER_WATERMARK_MSG; } }
        /// <summary>
        /// The selected measurement parameter value
        /// </summary>
        public Group? SelectedParameter
        {
            get => _selectedParameter;
            set
            {
                // The group is stored first, because the column fill below reads
                // _selectedParameter.
                _selectedParameter = value;
                if (_selectedParameter.HasValue)
                {
                    // Picking a group fills the next column: phases in feeder mode, channels in
                    // channel mode. In custom-group mode nothing follows, because custom groups
                    // are picked directly.
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.SortedByFeederNetwork:
                            FillPhasesColumnSortedByFeederNetwork();
                            break;
                        case MeasurementParameterSortingType.SortedByChannel:
                            FillChannelsColumnSortedByChannel();
                            break;
                    }
                }
                else
                {
                    // Clearing the group empties both dependent columns and hides the harmonic
                    // column, which also resets the harmonic text and range.
                    AvailableChannels.Clear();
                    AvailablePhases.Clear();
                    IsDisplayHarmonicColumn = false;
                }
            }
        }
        /// <summary>
        /// The investigation chart type
        /// </summary>
        public ChartDisplayType ChartType { get { return _addInvestigationDataSource.ChartType; } }
        /// <summary>
        /// Ths available channels.
        /// </summary>
        public ObservableCollection<ValueAndDescription<uint>> AvailableChannels { get; set; }
        /// <summary>
        /// The selected channel.
        /// </summary>
        public uint SelectedChannel
        {
            get => _selectedChannel;
            set
            {
                // The channel is stored before the harmonic check, because showing the harmonic
                // column computes its range from _selectedChannel. Outside channel mode, only the
                // stored value changes.
                _selectedChannel = value;
                if (SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.SortedByChannel &&
                    !DisplayHarmonicColumnForStandardParameters(_selectedParameter.Value))
                {
                    // Reached only for non-harmonic groups, which are added at once. Harmonic
                    // groups wait until a valid HarmonicNumber is typed. This path expects a group
                    // already chosen, as the column order provides.
                    SetSelectedParameterSortedByChannel();
                }
            }
        }
        /// <summary>
        /// The available custom groups.
        /// </summary>
        public ObservableCollection<ValueAndDescription<string>> AvailableCustomGroups { get; set; }
        /// <summary>
        /// The available custom groups, filtered by available parameters filter on ui
        /// </summary>
        public IEnumerable<ValueAndDescription<string>> FilteredCustomGroups
        {
            get
            {
                if (string.IsNullOrEmpty(_customGroupsFilter) || _customGroupsFilter.Equals(FilterWatermark))
                {
                    return AvailableCustomGroups;
                }

                // Same substring match as FilteredAvailableParameters, here against the custom
                // group descriptions.
                return AvailableCustomGroups.Where(param => param.Description.IndexOf(_customGroupsFilter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }
        /// <summary>
        /// The selected custom parameter group.
        /// </summary>
        public string SelectedCustomGroup
        {
            get => _selectedCustomGroup;
            set
            {
                _selectedCustomGroup = value;
                // In custom-group mode, a non-empty group name is the final pick and is added
                // immediately; there is no harmonic step. In other modes, or with an empty name,
                // only the field changes.
                if (!string.IsNullOrEmpty(_selectedCustomGroup) && SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.SortedByCustomGroups)
                {
                    SetSelectedParametersSortedByCustom();
                }
            }
        }
        /// <summary>
        /// List of series types
        /// </summary>
        public ObservableCollection<ValueAndDescription<SeriesXYType>> AvailableSeriesXY { get; set; }
        /// <summary>
        /// The selected series type value
        /// </summary>
        public SeriesXYType? SelectedSeriesXY
        {
            get => _selectedSeriesXY;
            set
            {
                // Choosing a series rebuilds every column from scratch for the current mode, so
                // the user restarts the chain for the new target slot. Setting null leaves the
                // columns unchanged.
                _selectedSeriesXY = value;
                if (_selectedSeriesXY.HasValue)
                {
                    SetDataAccordingMeasurementParameterSortingType();
                }
            }
        }
        /// <summary>
        /// The available feeders
        /// </summary>
        public ObservableCollection<ValueAndDescription<uint>> AvailableFeeders { get; set; }
        /// <summary>
        /// The selected feeder value
        /// </summary>
        public uint SelectedFeeder
        {
            get => _selectedFeeder;
            set
            {
                // In feeder mode, a new feeder rebuilds the parameter groups for that feeder and
                // clears the phases and harmonic column. In the other modes, only the field
                // changes.
                _selectedFeeder = value;
                switch (SelectedMeasurementParameterSortingType)
                {
                    case MeasurementParameterSortingType.SortedByFeederNetwork:
                        BuildAvailableParametersSortedByNetworkFeeder();
                        break;

                }
            }
        }
        /// <summary>
        /// True incase that the select components has 1 feeder at most
        /// </summary>
        public bool IsCurrentSelectedComponentsHasAtMostOneFeeder
        {
            get { return _isCurrentSelectedComponentsHasAtMostOneFeeder; }
            set
            {
                // Drives the view's feeder column. When false, the user must pick a feeder before
                // groups appear.
                _isCurrentSelectedComponentsHasAtMostOneFeeder = value;
                RaisePropertyChanged("IsCurrentSelectedComponentsHasAtMostOneFeeder");
            }
        }
        /// <summary>
        /// The available phases
        /// </summary>
        public ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>> AvailablePhases { get; set; }
        /// <summary>
        /// The selected phase value
        /// </summary>
        public PhaseMeasurementEnum? SelectedPhase
        {
            get => _selectedPhase;
            set
            {
                // The phase is the last step of the feeder chain. It is stored before the harmonic
                // check, because the harmonic range lookup reads _selectedPhase.
                _selectedPhase = value;
                if (_selectedPhase.HasValue)
                {
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.SortedByFeederNetwork:
                            // Non-harmonic groups are added immediately. Harmonic groups wait for
                            // HarmonicNumber. A null phase or a different mode does nothing.
                            if (!DisplayHarmonicColumnForStandardParameters(_selectedParameter.Value))
                            {
                                SetSelectedParameterSortedByFeederNetwork();
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// The clear selected parameters command
        /// </summary>
        public DelegateCommand ClearAllItemsCommand { get; private set; }
        /// <summary>
        /// The current selected parameters
        /// </summary>
        public ObservableCollection<SelectedParameterXYViewModel> SelectedParameters { get; set; }
        /// <summary>
        /// Identify if to display Resolution ComboBox 
        /// </summary>
        public bool IsResolutionCBVisible
        {
            get
            {
                return _isResolutionCBVisible;
            }
            set
            {
                _isResolutionCBVisible = value;
                RaisePropertyChanged("IsResolutionCBVisible");
            }
        }

        // Harmonic
        public bool IsDisplayHarmonicColumn
        {
            get => _isDisplayHarmonicColumn;
            // Any change, even to the same value, clears the harmonic text and notifies
            // HarmonicNumber, so the bound validator re-runs against the new range.
            set
            {
                _isDisplayHarmonicColumn = value;
                RaisePropertyChanged("IsDisplayHarmonicColumn");

                _harmonicNum = string.Empty;
                RaisePropertyChanged("HarmonicNumber");

                // The range must be refreshed here because ConvertStringToHarmonicNumber checks
                // every typed value against these two fields. When the column is hidden, the range
                // returns to 0..1023.
                if (_isDisplayHarmonicColumn)
                {
                    GetHarmonicMinMaxForCurrentSelection(out _currentHarmonicMin, out _currentHarmonicMax);
                }
                else
                {
                    _currentHarmonicMin = DEFAULT_MIN_HARMONIC_RANGE;
                    _currentHarmonicMax = DEFAULT_MAX_HARMONIC_RANGE;
                }
            }
        }

        /// <summary>
        /// The harmonic text is validated through IDataErrorInfo and, when valid, turns the pending
        /// harmonic group into a selected parameter.
        /// </summary>
        public string HarmonicNumber
        {
            get
            {
                return _harmonicNum;
            }
            set
            {
                // The raw text is stored before parsing, so the validator reads exactly what the
                // user typed.
                _harmonicNum = value;
                string errorStr = null;
                int convertedValue = ConvertStringToHarmonicNumber(_harmonicNum, out errorStr);
                // A parameter is added only when the text parses and lies in range. For example,
                // with a range of 2..50, "7" adds harmonic 7, while "60" or "abc" adds nothing and
                // leaves the validation message showing. Custom-group mode has no harmonic step.
                if (errorStr == null)
                {
                    switch (_selectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.SortedByFeederNetwork:
                            SetSelectedParameterSortedByFeederNetwork(convertedValue);
                            break;
                        case MeasurementParameterSortingType.SortedByChannel:
                            SetSelectedParameterSortedByChannel(convertedValue);
                            break;
                    }
                }
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Wraps the current X and Y slots, with Y possibly null in filter mode, into the pair
        /// object the wizard reads. The last two constructor arguments are passed as null.
        /// </summary>
        public object GetSelectedParameters()
        {
            return new MeasurementParametersXYDataSource(_xParamDataSource, _yParamDataSource, null, null);
        }
        #endregion
        #region Helper Methods

        /// <summary>
        /// Turns the selected component IDs into their parameter containers, in the set's
        /// enumeration order, skipping IDs the data source has no container for. The Set...Selected
        /// methods take the first container from this list as the source of the parameter
        /// definition.
        /// </summary>
        public IEnumerable<ComponentAvailableParametersContainer> GetAvailableParametersContainersForCurrentSelectedComponents()
        {
            var componentAvailableParametersList = new List<ComponentAvailableParametersContainer>();
            foreach (var currentSelectedComponent in _currentSelectedComponents)
            {
                ComponentAvailableParametersContainer currentParamToAdd = null;
                if (_addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters.TryGetValue(currentSelectedComponent, out currentParamToAdd))
                {
                    componentAvailableParametersList.Add(currentParamToAdd);
                }
            }

            return componentAvailableParametersList;
        }

        /// <summary>
        /// Rebuilding the rows after the containers arrive lets GetComponentFeedersCount see the
        /// new containers when it sets each row's duplicated-component flag.
        /// </summary>
        public void OnAvailiableParametersArrived()
        {
            SetSelectedParameters();
        }

        /// <summary>
        /// Returns 1 when no container exists for the component. Otherwise it returns the number of
        /// feeder entries the container reports for the current calculation base and quantity,
        /// which can be 0. A result above 1 marks the row as a duplicated component; for example, a
        /// component reporting feeders 1 and 2 gives 2.
        /// </summary>
        private int GetComponentFeedersCount(Guid compID)
        {
            var feederCount = 1;
            ComponentAvailableParametersContainer currentParamContainer = null;
            if (_addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters != null &&
                _addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters
                .TryGetValue(compID, out currentParamContainer))
            {
                feederCount = currentParamContainer.GetSupportedNetworkFeederParametersFeederNumbers(_selectedCalculationBase.Value, _selectedQuantity.Value).Count();
            }

            return feederCount;
        }

        /// <summary>
        /// The three modes are added in a fixed order: feeder network, channel, custom groups.
        /// SelectSortingTypeViewModel relies on this order as its priority when it picks the active
        /// mode.
        /// </summary>
        private void InitMeasurementParameterSortingTypes()
        {
            MeasurementParameterSortingTypes = new ObservableCollection<MeasurementParameterSortingTypeViewModel>();
            var sortByFeederNetwork = new MeasurementParameterSortingTypeViewModel(EnumHelper.Description(MeasurementParameterSortingType.SortedByFeederNetwork),
                                                                                   ToolBarLocation.Left, MeasurementParameterSortingType.SortedByFeederNetwork);
            MeasurementParameterSortingTypes.Add(sortByFeederNetwork);

            var sortByChannel = new MeasurementParameterSortingTypeViewModel(EnumHelper.Description(MeasurementParameterSortingType.SortedByChannel),
                                                                             ToolBarLocation.Center, MeasurementParameterSortingType.SortedByChannel);
            MeasurementParameterSortingTypes.Add(sortByChannel);

            var sortByCustomGroups = new MeasurementParameterSortingTypeViewModel(EnumHelper.Description(MeasurementParameterSortingType.SortedByCustomGroups),
                                                                                  ToolBarLocation.Right, MeasurementParameterSortingType.SortedByCustomGroups);
            MeasurementParameterSortingTypes.Add(sortByCustomGroups);
        }

        /// <summary>
        /// Clears every column, then seeds the first column of the chain for the current mode:
        /// feeders in feeder mode, parameter groups in channel mode, custom group names in custom
        /// mode.
        /// </summary>
        private void SetDataAccordingMeasurementParameterSortingType()
        {
            ClearPreviousUserSelections();

            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.SortedByFeederNetwork:
                    FillFeederColumnSortedByNetworkFeeder();
                    break;
                case MeasurementParameterSortingType.SortedByChannel:
                    BuildAvailableParametersSortedByChannel();
                    break;
                case MeasurementParameterSortingType.SortedByCustomGroups:
                    BuidAvailableParametersSortedByCustom();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Empties all five column lists. Setting IsDisplayHarmonicColumn to false also clears the
        /// harmonic text and resets the range. The series list and the X and Y slots are left as
        /// they are.
        /// </summary>
        private void ClearPreviousUserSelections()
        {
            AvailableFeeders.Clear();
            AvailableParameters.Clear();
            AvailableChannels.Clear();
            AvailablePhases.Clear();
            AvailableCustomGroups.Clear();
            IsDisplayHarmonicColumn = false;
            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
        }

        /// <summary>
        /// Enables each mode that has data for the current components and makes the first enabled
        /// mode, in list order, the active one. The field is written directly instead of through
        /// the setter, so no rebuild runs here; the caller does that. For example, with no feeder
        /// data but with channel and custom data, the mode becomes SortedByChannel and custom
        /// groups are only enabled. If no mode has data, the previous mode stays active.
        /// </summary>
        private void SelectSortingTypeViewModel()
        {
            bool atleastOneSortingTypeSelected = false;

            ClearPreviousUserSelections();

            foreach (var sortingTypeViewModel in MeasurementParameterSortingTypes)
            {
                switch (sortingTypeViewModel.SortingType)
                {
                    case MeasurementParameterSortingType.SortedByFeederNetwork:
                        if (IsNetworkFeederParametersExist())
                        {
                            atleastOneSortingTypeSelected = true;
                            sortingTypeViewModel.IsEnabled = true;
                            _selectedMeasurementParameterSortingType = sortingTypeViewModel.SortingType;
                            RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                            RaisePropertyChanged("FilteredAvailableParameters");
                            RaisePropertyChanged("FilteredCustomGroups");
                        }
                        else
                        {
                            sortingTypeViewModel.IsEnabled = false;
                        }
                        break;
                    case MeasurementParameterSortingType.SortedByChannel:
                        if (IsChannelsParametersExist())
                        {
                            sortingTypeViewModel.IsEnabled = true;
                            if (!atleastOneSortingTypeSelected)
                            {
                                atleastOneSortingTypeSelected = true;
                                _selectedMeasurementParameterSortingType = sortingTypeViewModel.SortingType;
                                RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                                RaisePropertyChanged("FilteredAvailableParameters");
                                RaisePropertyChanged("FilteredCustomGroups");
                            }
                        }
                        else
                        {
                            sortingTypeViewModel.IsEnabled = false;
                        }
                        break;
                    case MeasurementParameterSortingType.SortedByCustomGroups:
                        // Counts the distinct custom group names across all selected components. A
                        // count of zero disables the custom mode.
                        int numOfCustomParameters = GetNumberOfCustomParameters();
                        sortingTypeViewModel.DisplayName = EnumHelper.Description(MeasurementParameterSortingType.SortedByCustomGroups);
                        sortingTypeViewModel.IsEnabled = numOfCustomParameters == 0 ? false : true;
                        // Custom groups become active only when neither feeder nor channel data
                        // made an earlier mode active.
                        if (numOfCustomParameters != 0 && !atleastOneSortingTypeSelected)
                        {
                            _selectedMeasurementParameterSortingType = sortingTypeViewModel.SortingType;
                            RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                            RaisePropertyChanged("FilteredAvailableParameters");
                            RaisePropertyChanged("FilteredCustomGroups");
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Clears the columns, fills the series list once and then rebuilds the chain for the
        /// current mode if a series is already chosen. SelectedMeasurementParameterSortingType and
        /// OnComponentsTreeSelectionChanged both call it.
        /// </summary>
        private void FillSeriesColumn()
        {
            AvailableFeeders.Clear();
            AvailableParameters.Clear();
            AvailableChannels.Clear();
            AvailablePhases.Clear();
            AvailableCustomGroups.Clear();
            IsDisplayHarmonicColumn = false;
            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;

            // If it is the first time the series column is filled than the available series need to be set
            if (AvailableSeriesXY.Count == 0)
            {
                // One entry is built for every SeriesXYType value, each enabled and described by
                // EnumHelper.
                List<ValueAndDescription<SeriesXYType>> AvailableSeriesList = new List<ValueAndDescription<SeriesXYType>>();
                foreach (SeriesXYType item in Enum.GetValues(typeof(SeriesXYType)))
                {
                    ValueAndDescription<SeriesXYType> valueDescription = new ValueAndDescription<SeriesXYType>();
                    valueDescription.Value = item;
                    valueDescription.Description = EnumHelper.Description(item);
                    valueDescription.IsEnabled = true;
                    AvailableSeriesList.Add(valueDescription);
                }

                // A new collection instance replaces the old one, so the property change must be
                // raised for the binding to pick it up.
                AvailableSeriesXY = new ObservableCollection<ValueAndDescription<SeriesXYType>>(AvailableSeriesList);
                RaisePropertyChanged("AvailableSeriesXY");
            }

            // Without a chosen series, the columns stay empty until SelectedSeriesXY is set.
            if (_selectedSeriesXY.HasValue)
            {
                SetDataAccordingMeasurementParameterSortingType();
            }
        }

        #region ChannelsMethods

        /// <summary>
        /// Returns true as soon as any selected component reports channel parameters for the chart
        /// type. An empty selection gives false.
        /// </summary>
        private bool IsChannelsParametersExist()
        {
            foreach (var componentAvailableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                if (componentAvailableParametersContainer.IsChannelParametersExist(_addInvestigationDataSource.ChartType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Combines the channel parameter groups of all selected components, removes the excluded
        /// groups, sorts them by description and de-duplicates them through a HashSet. It then adds
        /// them to AvailableParameters and notifies the filtered view. The caller is responsible
        /// for clearing the list first.
        /// </summary>
        private void BuildAvailableParametersSortedByChannel()
        {
            IEnumerable<Group> availableParameters = new List<Group>();
            foreach (var componentAvailableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var parameters = componentAvailableParametersContainer.GetSupportedChannelParametersGroups(_selectedCalculationBase.Value, _selectedQuantity.Value);
                if (parameters != null)
                {
                    availableParameters = availableParameters.Concat(parameters);
                }
            }

            // These eight groups are never offered here, whatever the components support. The
            // feeder-network and custom-group builders exclude the same set.
            availableParameters = availableParameters.Where(x => !x.Equals(Group.Angles) &&
                                                                 !x.Equals(Group.Frequency) &&
                                                                 !x.Equals(Group.RapidVoltageChangeEmissionLevel) &&
                                                                 !x.Equals(Group.MainsSignallingVoltageEmissionLevel) &&
                                                                 !x.Equals(Group.MainsSignallingVoltage) &&
                                                                 !x.Equals(Group.RapidVoltageChangeDeltaUMax) &&
                                                                 !x.Equals(Group.RapidVoltageChangeDeltaUss) &&
                                                                 !x.Equals(Group.RapidVoltageChangePST));
            var list = new List<Group>(availableParameters);
            list.Sort((x, y) => EnumHelper.Description(x).CompareTo(EnumHelper.Description(y)));
            foreach (var availableParameter in new HashSet<Group>(list))
            {
                ValueAndDescription<Group> valueDescription = new ValueAndDescription<Group>();
                valueDescription.Value = availableParameter;
                valueDescription.Description = EnumHelper.Description(availableParameter);
                valueDescription.IsEnabled = true;
                AvailableParameters.Add(valueDescription);
            }

            RaisePropertyChanged("FilteredAvailableParameters");
        }

        /// <summary>
        /// Lists the channels that carry the selected group in any selected component. Duplicates
        /// are removed by tuple equality on number and name, so (1,"V1") from two components
        /// appears once, while (1,"V1") and (1,"Va") appear as two entries.
        /// </summary>
        private void FillChannelsColumnSortedByChannel()
        {
            AvailableChannels.Clear();
            // Hiding the harmonic column here also clears any harmonic text left from the previous
            // group.
            IsDisplayHarmonicColumn = false;
            IEnumerable<Tuple<uint, string>> availableChannels = new List<Tuple<uint, string>>();
            foreach (var componentAvailableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var channels = componentAvailableParametersContainer.GetSupportedChannelParametersByGroupCalcBaseQuantity(_selectedParameter.Value, _selectedCalculationBase.Value, _selectedQuantity.Value);
                if (channels != null)
                {
                    availableChannels = availableChannels.Concat(channels);
                }
            }

            foreach (var availableChannel in new HashSet<Tuple<uint, string>>(availableChannels))
            {
                ValueAndDescription<uint> valueDescription = new ValueAndDescription<uint>();
                valueDescription.Value = availableChannel.Item1;
                valueDescription.Description = availableChannel.Item2;
                valueDescription.IsEnabled = true;
                AvailableChannels.Add(valueDescription);
            }
        }

        /// <summary>
        /// Builds the channel parameter from the first selected component's container. When a
        /// harmonic number is given, it replaces the parameter with a clone for that harmonic
        /// before adding it. A null result from the container adds nothing.
        /// </summary>
        private void SetSelectedParameterSortedByChannel(int? harmonicNumber = null)
        {
            var measurementParameter = GetAvailableParametersContainersForCurrentSelectedComponents().First().
                                            GetSelectedChannelParameter(_selectedParameter.Value, _selectedChannel, _selectedCalculationBase.Value, _selectedQuantity.Value, ChartDisplayType.None);


            if (measurementParameter != null)
            {
                if (harmonicNumber != null)
                {
                    measurementParameter = measurementParameter.CloneWithDiffrentHarmonic(harmonicNumber) as FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter;
                }
                AddSelectedParameter(measurementParameter);
            }
        }

        #endregion
        #region NetworkFeederMethods
        /// <summary>
        /// Returns true as soon as any selected component reports network-feeder parameters for the
        /// chart type. An empty selection gives false.
        /// </summary>
        private bool IsNetworkFeederParametersExist()
        {
            foreach (var componentAvailableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                if (componentAvailableParametersContainer.IsNetworkFeederParametersExist(_addInvestigationDataSource.ChartType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Combines the distinct feeder tuples across components and decides whether the user must
        /// pick a feeder. With one feeder, it is chosen automatically and the groups are built.
        /// With none, the groups are built for whatever _selectedFeeder already holds. With two or
        /// more, the feeder column is shown and the flow waits for SelectedFeeder.
        /// </summary>
        private void FillFeederColumnSortedByNetworkFeeder()
        {
            AvailableFeeders.Clear();
            AvailableParameters.Clear();
            AvailablePhases.Clear();
            IsDisplayHarmonicColumn = false;
            IEnumerable<Tuple<uint, string>> availableFeeders = new List<Tuple<uint, string>>();
            foreach (var componentAvailableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var feeders = componentAvailableParametersContainer.GetSupportedNetworkFeederParametersFeederNumbers(_selectedCalculationBase.Value, _selectedQuantity.Value);
                if (feeders != null)
                {
                    availableFeeders = availableFeeders.Concat(feeders);
                }
            }

            foreach (var availableFeeder in new HashSet<Tuple<uint, string>>(availableFeeders))
            {
                ValueAndDescription<uint> valueDescription = new ValueAndDescription<uint>();
                valueDescription.Value = availableFeeder.Item1;
                valueDescription.Description = availableFeeder.Item2;
                valueDescription.IsEnabled = true;
                AvailableFeeders.Add(valueDescription);
            }

            if (AvailableFeeders.Count == 0)
            {
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                BuildAvailableParametersSortedByNetworkFeeder();
            }
            else if (AvailableFeeders.Count == 1)
            {
                // The field is written directly so the SelectedFeeder setter does not run. The
                // groups are then built once on the next line.
                _selectedFeeder = AvailableFeeders[0].Value;
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                BuildAvailableParametersSortedByNetworkFeeder();
            }
            else
            {
                IsCurrentSelectedComponentsHasAtMostOneFeeder = false;
            }
        }

        /// <summary>
        /// Combines, per selected component, the parameter groups available on the chosen feeder,
        /// removes the excluded groups, sorts them by description and de-duplicates them through a
        /// HashSet. Resetting the phases and harmonic column first keeps the columns from offering
        /// a phase of a previous group.
        /// </summary>
        private void BuildAvailableParametersSortedByNetworkFeeder()
        {
            AvailableParameters.Clear();
            AvailablePhases.Clear();
            IsDisplayHarmonicColumn = false;
            IEnumerable<Group> availableParameters = new List<Group>();
            foreach (var networkFeedersAvailableParameterContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var parameters = networkFeedersAvailableParameterContainer.GetSupportednetworkFeederParametersGroups(_selectedFeeder, _selectedCalculationBase.Value, _selectedQuantity.Value);
                if (parameters != null)
                {
                    availableParameters = availableParameters.Concat(parameters);
                }
            }
            availableParameters = availableParameters.Where(x => !x.Equals(Group.Angles) &&
                                                                 !x.Equals(Group.Frequency) &&
                                                                 !x.Equals(Group.RapidVoltageChangeEmissionLevel) &&
                                                                 !x.Equals(Group.MainsSignallingVoltageEmissionLevel) &&
                                                                 !x.Equals(Group.MainsSignallingVoltage) &&
                                                                 !x.Equals(Group.RapidVoltageChangeDeltaUMax) &&
                                                                 !x.Equals(Group.RapidVoltageChangeDeltaUss) &&
                                                                 !x.Equals(Group.RapidVoltageChangePST));

            var list = new List<Group>(availableParameters);
            list.Sort((x, y) => EnumHelper.Description(x).CompareTo(EnumHelper.Description(y)));
            foreach (var availableParameter in new HashSet<Group>(list))
            {
                ValueAndDescription<Group> valueDescription = new ValueAndDescription<Group>();
                valueDescription.Value = availableParameter;
                valueDescription.Description = EnumHelper.Description(availableParameter);
                valueDescription.IsEnabled = true;
                AvailableParameters.Add(valueDescription);
            }

            RaisePropertyChanged("FilteredAvailableParameters");
        }


        /// <summary>
        /// Lists the phases of the selected feeder and group across components. The SortedSet both
        /// removes duplicates and orders the phases by enum value.
        /// </summary>
        private void FillPhasesColumnSortedByFeederNetwork()
        {
            AvailablePhases.Clear();
            IsDisplayHarmonicColumn = false;
            IEnumerable<PhaseMeasurementEnum> availablePhases = new List<PhaseMeasurementEnum>();
            foreach (var networkFeedersAvailableParameterContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var phases = networkFeedersAvailableParameterContainer.GetSupportedNetworkFeederParametersPhases(_selectedFeeder, _selectedParameter.Value, _selectedCalculationBase.Value, _selectedQuantity.Value);
                if (phases != null)
                {
                    availablePhases = availablePhases.Concat(phases);
                }
            }

            foreach (var phase in new SortedSet<PhaseMeasurementEnum>(availablePhases))
            {
                ValueAndDescription<PhaseMeasurementEnum> valueDescription = new ValueAndDescription<PhaseMeasurementEnum>();
                valueDescription.Value = phase;
                valueDescription.Description = EnumHelper.Description(phase);
                valueDescription.IsEnabled = true;
                AvailablePhases.Add(valueDescription);
            }
        }

        /// <summary>
        /// Builds the network-feeder parameter from the first selected component's container, using
        /// the stored feeder, group and phase. An optional harmonic number replaces it with a clone
        /// for that harmonic before it is added.
        /// </summary>
        private void SetSelectedParameterSortedByFeederNetwork(int? harmonicNumber = null)
        {
            var measurementParameter = GetAvailableParametersContainersForCurrentSelectedComponents().First().
                                        GetSelectedNetworkFeederParameter(_selectedFeeder, _selectedParameter.Value, _selectedPhase.Value, _selectedCalculationBase.Value, _selectedQuantity.Value);
            if (measurementParameter != null)
            {
                if (harmonicNumber != null)
                {
                    measurementParameter = measurementParameter.CloneWithDiffrentHarmonic(harmonicNumber) as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                }
                AddSelectedParameter(measurementParameter);
            }
        }
        #endregion
        #region CustomGroupsMethods

        /// <summary>
        /// Lists the custom group names of all selected components, without the names equal to the
        /// excluded group enums, sorted with the default string comparison and de-duplicated
        /// through a HashSet. Each description is looked up with the name itself as the translation
        /// key.
        /// </summary>
        private void BuidAvailableParametersSortedByCustom()
        {
            IEnumerable<string> availableCustomGroups = new List<string>();
            foreach (var networkFeedersAvailableParameterContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var customGroups = networkFeedersAvailableParameterContainer.GetSupportedCustomParametersGroupNames(_selectedCalculationBase.Value, _selectedQuantity.Value);
                if (customGroups != null)
                {
                    availableCustomGroups = availableCustomGroups.Concat(customGroups);
                }
            }

            availableCustomGroups = availableCustomGroups.Where(x => !x.Equals(Group.Angles.ToString()) &&
                                                                    !x.Equals(Group.Frequency.ToString()) &&
                                                                    !x.Equals(Group.RapidVoltageChangeEmissionLevel.ToString()) &&
                                                                    !x.Equals(Group.MainsSignallingVoltageEmissionLevel.ToString()) &&
                                                                    !x.Equals(Group.MainsSignallingVoltage.ToString()) &&
                                                                    !x.Equals(Group.RapidVoltageChangeDeltaUMax.ToString()) &&
                                                                    !x.Equals(Group.RapidVoltageChangeDeltaUss.ToString()) &&
                                                                    !x.Equals(Group.RapidVoltageChangePST.ToString()));

            var customList = new List<string>(availableCustomGroups);
            customList.Sort();
            foreach (var customParameter in new HashSet<string>(customList))
            {
                ValueAndDescription<string> valueDescription = new ValueAndDescription<string>();
                valueDescription.Value = customParameter;
                valueDescription.Description = TranslationManager.Instance.TranslateOrSetDefault(customParameter, null);
                valueDescription.IsEnabled = true;
                AvailableCustomGroups.Add(valueDescription);
            }
        }

        /// <summary>
        /// Returns the number of distinct custom group names across all selected components. For
        /// example, names {A, B} and {B, C} give 3. No exclusion is applied here.
        /// </summary>
        private int GetNumberOfCustomParameters()
        {
            IEnumerable<string> availableCustomGroups = new List<string>();
            foreach (var networkFeedersAvailableParameterContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var customGroups = networkFeedersAvailableParameterContainer.GetSupportedCustomParametersGroupNames(_selectedCalculationBase.Value, _selectedQuantity.Value);
                if (customGroups != null)
                {
                    availableCustomGroups = availableCustomGroups.Concat(customGroups);
                }
            }

            var duplicates = new Dictionary<string, int>();
            foreach (var param in availableCustomGroups)
            {
                if (duplicates.ContainsKey(param))
                {
                    duplicates[param]++;
                }
                else
                {
                    duplicates[param] = 1;
                }
            }

            return duplicates.Count;
        }

        /// <summary>
        /// In custom-group mode, the parameter comes from the first selected component's container
        /// for the chosen group name. A null result adds nothing.
        /// </summary>
        private void SetSelectedParametersSortedByCustom()
        {
            var measurementParameter = GetAvailableParametersContainersForCurrentSelectedComponents().First().
                                        GetSelectedCustomParameter(_selectedCustomGroup, _selectedCalculationBase.Value, _selectedQuantity.Value);
            if (measurementParameter != null)
            {
                AddSelectedParameter(measurementParameter);
            }
        }

        #endregion

        /// <summary>
        /// Stamps the sync interval on the parameter before the data sources clone it, so every
        /// clone carries it. It then takes the data source built for the first component in the
        /// set. A pick equal to the current X or Y changes nothing, so one parameter never fills
        /// both slots. Otherwise it goes into X or Y according to SelectedSeriesXY, and the rows
        /// are rebuilt.
        /// </summary>
        private void AddSelectedParameter(MeasurementParameterBase param)
        {
            param.SyncInterval = new SyncInterval(_intervalSync.Value);

            var paramDataSourceList = CreateParamDataSourcesForCurrentSelection(param);
            var selectedPram = paramDataSourceList.First();

            if (selectedPram.Equals(_xParamDataSource) || selectedPram.Equals(_yParamDataSource))
            {
                return;
            }

            if (selectedPram != null)
            {
                // In filter mode, the constructor preselects X, so picks land in the X slot.
                if (_selectedSeriesXY.Value == SeriesXYType.X)
                {
                    _xParamDataSource = selectedPram;
                }
                else
                {
                    _yParamDataSource = selectedPram;
                }

                SetSelectedParameters();
            }
        }

        /// <summary>
        /// Backs ClearAllItemsCommand. It drops both slots and all rows, while the columns and the
        /// user's choices in them stay.
        /// </summary>
        private void ClearAllParametersForSelectedComponentsOnTree()
        {
            _xParamDataSource = null;
            _yParamDataSource = null;
            SelectedParameters.Clear();
            _selectedParameters.Clear();
        }

        /// <summary>
        /// Rebuilds the rows from the slots from scratch. Filter mode shows only X, labelled as a
        /// Filter row; otherwise X is shown before Y. Each row gets UnselectParameter as its
        /// removal callback, and a component reporting more than one feeder is flagged as
        /// duplicated.
        /// </summary>
        private void SetSelectedParameters()
        {
            SelectedParameters.Clear();
            _selectedParameters.Clear();
            if (IsFilterVisible)
            {
                if (_xParamDataSource != null)
                {
                    var duplicatedComponent = GetComponentFeedersCount(_xParamDataSource.ComponentID) > 1;
                    SelectedParameterXYViewModel newXItem = new SelectedParameterXYViewModel(_investigationService, _xParamDataSource, SeriesXYType.Filter, UnselectParameter, duplicatedComponent, true);
                    _selectedParameters.Add(_xParamDataSource, newXItem);
                    SelectedParameters.Add(newXItem);
                }
            }
            else
            {
                if (_xParamDataSource != null)
                {
                    var duplicatedComponent = GetComponentFeedersCount(_xParamDataSource.ComponentID) > 1;
                    SelectedParameterXYViewModel newXItem = new SelectedParameterXYViewModel(_investigationService, _xParamDataSource, SeriesXYType.X, UnselectParameter, duplicatedComponent, true);
                    _selectedParameters.Add(_xParamDataSource, newXItem);
                    SelectedParameters.Add(newXItem);
                }

                if (_yParamDataSource != null)
                {
                    var duplicatedComponent = GetComponentFeedersCount(_yParamDataSource.ComponentID) > 1;
                    SelectedParameterXYViewModel newYItem = new SelectedParameterXYViewModel(_investigationService, _yParamDataSource, SeriesXYType.Y, UnselectParameter, duplicatedComponent, true);
                    _selectedParameters.Add(_yParamDataSource, newYItem);
                    SelectedParameters.Add(newYItem);
                }
            }
        }

        /// <summary>
        /// Callback from a row's remove action. A data source that is not in the dictionary is
        /// ignored. Otherwise both the dictionary entry and the visible row are removed before the
        /// slot is cleared.
        /// </summary>
        private void UnselectParameter(MeasurementParameterDataSource paramDataSource, SeriesXYType seriesXYType)
        {
            SelectedParameterXYViewModel itemToRemove = null;

            if (_selectedParameters.TryGetValue(paramDataSource, out itemToRemove))
            {
                _selectedParameters.Remove(paramDataSource);
                SelectedParameters.Remove(itemToRemove);
                // X and Filter rows clear X, since filter mode stores its value in X. Any other
                // series clears Y.
                if (seriesXYType == SeriesXYType.X || seriesXYType == SeriesXYType.Filter)
                {
                    _xParamDataSource = null;
                }
                else
                {
                    _yParamDataSource = null;
                }
            }
        }

        /// <summary>
        /// Creates one data source per selected component that has a container, each holding its
        /// own clone of the parameter and the quantity type converted from _selectedQuantity.
        /// Channel mode attaches the channel number, type, name and units looked up in that
        /// component's own container. Feeder mode attaches the feeder number and name. Custom mode
        /// attaches no descriptor.
        /// </summary>
        private IEnumerable<MeasurementParameterDataSource> CreateParamDataSourcesForCurrentSelection(MeasurementParameterBase param)
        {
            ChannelTypeEnum channelType;
            List<MeasurementParameterDataSource> measurementParameterDataSourcesList = new List<MeasurementParameterDataSource>();
            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.SortedByChannel:
                    foreach (var selectedComponent in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer currentParamToCreate = null;
                        if (_addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters.TryGetValue(selectedComponent, out currentParamToCreate))
                        {
                            // A channel the container cannot type falls back to
                            // ChannelTypeEnum.none. A missing unit or name falls back to null.
                            if (!currentParamToCreate.TryGetChannelType(_selectedChannel, out channelType))
                            {
                                channelType = ChannelTypeEnum.none;
                            }

                            UnitBase currentChannelUnits = null;
                            if (!currentParamToCreate.TryGetChannelUnits(_selectedChannel, out currentChannelUnits))
                            {
                                currentChannelUnits = null;
                            }

                            string channelName = null;
                            if (!currentParamToCreate.TryGetChannelName(_selectedChannel, out channelName))
                            {
                                channelName = null;
                            }

                            var customDescriptors = new ParameterDescriptor
                            {
                                Channel = _selectedChannel,
                                ChannelType = channelType,
                                ChannelName = channelName,
                                CustomUnits = currentChannelUnits
                            };
                            MeasurementParameterDataSource currrentCurrentParamDataSource = new MeasurementParameterDataSource(currentParamToCreate.ServerURL, currentParamToCreate.CompID,
                                                                                                                                (MeasurementParameterBase)param.Clone(), ChartUtils.ConvertQuantityEnumToQuantityType(_selectedQuantity.Value),
                                                                                                                                customDescriptors, null, true);

                            measurementParameterDataSourcesList.Add(currrentCurrentParamDataSource);
                        }
                    }
                    break;
                case MeasurementParameterSortingType.SortedByFeederNetwork:
                    foreach (var selectedComponent in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer currentParamToCreate = null;
                        if (_addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters.TryGetValue(selectedComponent, out currentParamToCreate))
                        {
                            string feederName = null;
                            // A feeder without a name in this container keeps a null FeederName,
                            // while the feeder number is still attached.
                            if (!currentParamToCreate.TryGetFeederName(_selectedFeeder, out feederName))
                            {
                                feederName = null;
                            }

                            var customDescriptors = new ParameterDescriptor
                            {
                                Feeder = _selectedFeeder,
                                FeederName = feederName
                            };
                            MeasurementParameterDataSource currrentCurrentParamDataSource = new MeasurementParameterDataSource(currentParamToCreate.ServerURL, currentParamToCreate.CompID,
                                                                                                                                (MeasurementParameterBase)param.Clone(), ChartUtils.ConvertQuantityEnumToQuantityType(_selectedQuantity.Value),
                                                                                                                                customDescriptors, null, true);

                            measurementParameterDataSourcesList.Add(currrentCurrentParamDataSource);
                        }
                    }

                    break;
                case MeasurementParameterSortingType.SortedByCustomGroups:
                    foreach (var selectedComponent in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer currentParamToCreate = null;
                        if (_addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters.TryGetValue(selectedComponent, out currentParamToCreate))
                        {
                            MeasurementParameterDataSource currrentCurrentParamDataSource = new MeasurementParameterDataSource(currentParamToCreate.ServerURL, currentParamToCreate.CompID,
                                                                                                                                (MeasurementParameterBase)param.Clone(), ChartUtils.ConvertQuantityEnumToQuantityType(_selectedQuantity.Value),
                                                                                                                                null, null, true);
                            measurementParameterDataSourcesList.Add(currrentCurrentParamDataSource);
                        }
                    }
                    break;
            }

            return measurementParameterDataSourcesList;
        }

        /// <summary>
        /// Set the IsDisplayHarmonicColumn flag and return true if the selected mesurement parameter is standard and need to diaply the harmonic column
        /// </summary>
        private bool DisplayHarmonicColumnForStandardParameters(Group measurementGroup)
        {
            // This check has a side effect: it sets IsDisplayHarmonicColumn, which clears the
            // harmonic text and computes or resets the valid range. Callers use the return value
            // to decide between adding the parameter now and waiting for a harmonic number.
            var result = measurementGroup.IsHarmonic();
            IsDisplayHarmonicColumn = result;
            return result;
        }

        /// <summary>
        /// Get the harmonic min max integer number accorfing to all selected components (IntersectWith)
        /// </summary>
        private void GetHarmonicMinMaxForCurrentSelection(out int min, out int max)
        {
            // Intersects the harmonic ranges of all selected components, starting from 0..1023:
            // the bounds become the largest minimum and the smallest maximum. For example,
            // components reporting 1..50 and 2..40 give 2..40. Custom mode and an empty selection
            // keep 0..1023. Disjoint ranges give min greater than max, so every number is then out
            // of range.
            min = DEFAULT_MIN_HARMONIC_RANGE;
            max = DEFAULT_MAX_HARMONIC_RANGE;

            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.SortedByChannel:
                    foreach (var measurementContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
                    {
                        int currentMin, currentMax;
                        measurementContainer.GetChannelHarmonicParameterMinMaxRange(_selectedParameter.Value, _selectedChannel, _selectedCalculationBase.Value, out currentMin, out currentMax);
                        if (currentMin > min)
                        {
                            min = currentMin;
                        }

                        if (currentMax < max)
                        {
                            max = currentMax;
                        }
                    }

                    break;
                case MeasurementParameterSortingType.SortedByFeederNetwork:
                    foreach (var measurementContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
                    {
                        int currentMin, currentMax;
                        measurementContainer.GetNetworkFeederHarmonicParameterMinMaxRange(_selectedFeeder, _selectedParameter.Value, _selectedPhase.Value, _selectedCalculationBase.Value, out currentMin, out currentMax);
                        if (currentMin > min)
                        {
                            min = currentMin;
                        }

                        if (currentMax < max)
                        {
                            max = currentMax;
                        }
                    }

                    break;
            }
        }
        #endregion
        #region IDataErrorInfo Members

        string IDataErrorInfo.Error
        {
            // No object-level error is reported; only per-property errors exist.
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            // Called by the binding for each bound property name. Any name not listed in
            // ValidatedProperties yields null, meaning valid.
            get { return GetValidationError(propertyName); }
        }

        #endregion
        #region Validation
        /// <summary>
        /// Return true if all validated properties are valid.
        /// </summary>
        public bool IsValid()
        {
            // Checks each name in ValidatedProperties; currently that covers HarmonicNumber alone.
            foreach (string property in ValidatedProperties)
            {
                if (GetValidationError(property) != null)
                {
                    return false;
                }
            }

            return true;
        }

        private string GetValidationError(string propertyName)
        {
            // Names outside ValidatedProperties are always valid, whatever their value.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string errorMsg = null;
            switch (propertyName)
            {
                case "HarmonicNumber":
                    errorMsg = ValidateHarmonicNumber();
                    break;
                default:
                    break;
            }

            return errorMsg;
        }

        /// <summary>
        /// Detects an empty or all-whitespace string.
        /// </summary>
        private static bool IsStringMissing(string value)
        {
            // True for null, an empty string or whitespace only. For example, "   " counts as
            // missing.
            return String.IsNullOrEmpty(value) || value.Trim() == String.Empty;
        }

        /// <summary>
        /// Missing text reports the empty-value message. Any other text reuses the parse and range
        /// check from ConvertStringToHarmonicNumber, so the setter and the validator apply the same
        /// rule.
        /// </summary>
        private string ValidateHarmonicNumber()
        {
            string errorMsg = null;
            if (IsStringMissing(HarmonicNumber))
            {
                return VALUE_CAN_NOT_BE_EMPTY_MESSAGE;
            }
            else
            {
                ConvertStringToHarmonicNumber(HarmonicNumber, out errorMsg);
            }

            return errorMsg;
        }

        /// <summary>
        /// Returns the parsed number even when it is out of range, so callers must check
        /// errorMessage before using the result. Int32.TryParse leaves 0 on failure and accepts
        /// surrounding whitespace. For example, with a range of 0..1023, " 12 " passes, "1024" is
        /// out of range and "x" is invalid.
        /// </summary>
        private int ConvertStringToHarmonicNumber(string numStr, out string errorMessage)
        {
            errorMessage = null;
            int num = -1;
            if (!Int32.TryParse(numStr, out num))
            {
                errorMessage = INVALID_VALUE_MESSAGE;
            }
            else if (num < _currentHarmonicMin || num > _currentHarmonicMax)
            {
                errorMessage = VALUE_IS_OUT_OF_RANGE_MESSAGE;
            }

            return num;
        }
        #endregion

        #region EventAggregator Events

        /// <summary>
        /// Collects the component keys from the tree items, ignoring any item that is not a
        /// ComponentTreeItemViewModel, and applies them by state. Add merges the keys, New replaces
        /// the set with a fresh one, Remove subtracts them, and Update leaves the set alone but
        /// still refreshes everything below.
        /// </summary>
        public void OnComponentsTreeSelectionChanged(object sender, SelectionChangedArgs arg)
        {
            HashSet<Guid> selectedComponents = new HashSet<Guid>();
            foreach (var treeItem in arg.SelectedTreeItems)
            {
                if (treeItem is ComponentTreeItemViewModel componentTreeItem)
                {
                    selectedComponents.Add(componentTreeItem.ComponentKey);
                }
            }

            switch (arg.SelectionState)
            {
                case SelectionState.Add:
                    foreach (var component in selectedComponents)
                    {
                        _currentSelectedComponents.Add(component);
                    }
                    break;
                case SelectionState.New:
                    _currentSelectedComponents = selectedComponents;
                    break;
                case SelectionState.Remove:
                    foreach (var component in selectedComponents)
                    {
                        _currentSelectedComponents.Remove(component);
                    }
                    break;
                case SelectionState.Update:
                    break;
            }

            // The modes are re-evaluated first, so FillSeriesColumn rebuilds the columns for the
            // newly chosen mode. The X and Y slots survive the selection change.
            SelectSortingTypeViewModel();
            if (_currentSelectedComponents.Count > 0)
            {
                FillSeriesColumn();
                IsResolutionCBVisible = true;
            }
            else
            {
                ClearPreviousUserSelections();
                // Emptying the series list makes the next FillSeriesColumn rebuild it from the
                // SeriesXYType values.
                AvailableSeriesXY.Clear();
                IsResolutionCBVisible = false;
            }
        }

        #endregion
    }
}
