/*
 * Drives a wizard step where the user picks the X and Y measurement parameters of an XY chart, or
 * a single filter parameter when built with isFilter, from the components checked on a components
 * tree. Tree selection changes update _currentSelectedComponents, enable the usable sorting modes
 * and rebuild the series column. Choosing a series then fills the feeder, parameter, phase,
 * channel or custom-group columns for the active mode. Completing a pick takes a parameter from
 * the first selected component's container, wraps it in data sources and stores it as
 * _xParamDataSource or _yParamDataSource. SetSelectedParameters then rebuilds the
 * SelectedParameters rows, and harmonic numbers are checked through IDataErrorInfo against a range
 * intersected across components.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data.Parameters;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using Group = FENROBEX.Data.Measurements.Enums.Group;
using FENROBEX.Translator;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectParametersXYViewModel : BaseNamedViewModel, ISelectParameters, IDataErrorInfo
    {
        #region fields
        /// <summary>
        /// Bounds used while no harmonic column is shown, and the widest range
        /// GetHarmonicMinMaxForCurrentSelection starts from before narrowing it per component.
        /// </summary>
        private const int DEFAULT_MIN_HARMONIC_RANGE = 0;
        private const int DEFAULT_MAX_HARMONIC_RANGE = 1023;

        /// <summary>
        /// Passed to every SelectedParameterXYViewModel row created in SetSelectedParameters.
        /// </summary>
        private IInvestigationService _investigationService;

        /// <summary>
        /// Active sorting mode. It decides which columns are filled, which method HarmonicNumber
        /// calls and what descriptor CreateParamDataSourcesForCurrentSelection builds.
        /// SelectSortingTypeViewModel writes this field directly, bypassing the property setter and
        /// its column rebuild.
        /// </summary>
        private MeasurementParameterSortingType _selectedMeasurementParameterSortingType;
        /// <summary>
        /// Supplies the chart type, the map from component ID to its available-parameters
        /// container, and, when given, the starting XY data source pair.
        /// </summary>
        private AddInvestigationDataSource _addInvestigationDataSource;


        #region parameter selections
        /// <summary>
        /// Nullable. The channel, phase and harmonic handlers read .Value, so a group must be
        /// chosen before them.
        /// </summary>
        private Group? _selectedParameter;
        /// <summary>
        /// Only meaningful in ByChannels mode; CreateParamDataSourcesForCurrentSelection uses it to
        /// look up channel type, units and name.
        /// </summary>
        private uint _selectedChannel;
        private string _selectedCustomGroup;
        /// <summary>
        /// This, _intervalSync and _selectedQuantity are set in both constructor branches and
        /// nowhere else in this class, which is what lets the many .Value reads below succeed.
        /// </summary>
        private CalculationBase? _selectedCalculationBase;
        private IntervalSynchronized? _intervalSync;
        private QuantityEnum? _selectedQuantity;
        /// <summary>
        /// Axis the next completed pick is assigned to. AddSelectedParameter sends X to
        /// _xParamDataSource and any other value to _yParamDataSource.
        /// </summary>
        private SeriesXYType? _selectedSeriesXY;
        /// <summary>
        /// Can be set without the setter when exactly one feeder exists, so the parameter list is
        /// built only once.
        /// </summary>
        private uint _selectedFeeder;
        private bool _isCurrentSelectedComponentsHasAtMostOneFeeder;
        private PhaseMeasurementEnum? _selectedPhase;

        /// <summary>
        /// Maps each shown data source to its row so UnselectParameter can find and remove it. It
        /// is cleared and refilled together with SelectedParameters, keeping both in step.
        /// </summary>
        private Dictionary<MeasurementParameterDataSource, SelectedParameterXYViewModel> _selectedParameters;
        /// <summary>
        /// IDs of the checked tree components. HashSet does not define an enumeration order, and
        /// that order decides which container the First() calls below use.
        /// </summary>
        private HashSet<Guid> _currentSelectedComponents;

        private string _filter;
        private string _customGroupsFilter;
        /// <summary>
        /// The chosen X and Y sources, returned by GetSelectedParameters. Null means that axis has
        /// no parameter yet.
        /// </summary>
        private MeasurementParameterDataSource _xParamDataSource;
        private MeasurementParameterDataSource _yParamDataSource;

        /// <summary>
        /// True only while at least one component is selected; see
        /// OnComponentsTreeSelectionChanged.
        /// </summary>
        private bool _isResolutionCBVisible;

        private bool _isDisplayHarmonicColumn;
        /// <summary>
        /// Raw text typed for the harmonic number. It stays stored even when it fails validation.
        /// </summary>
        private string _harmonicNum;
        /// <summary>
        /// Current inclusive range used by ConvertStringToHarmonicNumber. It is recomputed whenever
        /// the harmonic column is shown and reset to the defaults when it is hidden.
        /// </summary>
        private int _currentHarmonicMin = DEFAULT_MIN_HARMONIC_RANGE;
        private int _currentHarmonicMax = DEFAULT_MAX_HARMONIC_RANGE;

        /// <summary>
        /// Backing field for IsFilterVisible. When true only the X slot is used and its row is
        /// shown as a Filter series.
        /// </summary>
        private bool _isFilter;

        /// <summary>
        /// Both filter boxes treat text equal to this watermark as no filter.
        /// </summary>
        private readonly string FILTER_WATERMARK_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_Msg_FilterWatermark", "Search...");

        /// <summary>
        /// Messages returned through IDataErrorInfo for the harmonic number: empty text, text
        /// int.TryParse rejects, or a number outside the current range.
        /// </summary>
        private readonly string VALUE_CAN_NOT_BE_EMPTY_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeEmpty", "Value can't be empty");
        private readonly string INVALID_VALUE_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_InvalidValue", "Invalid value");
        private readonly string VALUE_IS_OUT_OF_RANGE_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Common_Value_Is_Out_Of_Range_Msg", "Value is out of range");
        private readonly string CHANNEL = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel");

        #endregion
        #endregion


        #region constructor
        /// <summary>
        /// The base view model gets an empty name.
        /// </summary>
        public SelectParametersXYViewModel(IEventAggregator eventAggregator, IInvestigationService investigationService, ILoggerFacade logger,
            IInvestigationDialogController investigationDialogController, AddInvestigationDataSource addInvestigationDataSource, bool isFilter = false) : base("")
        {
            _investigationService = investigationService;
            // Set before SetSelectedParameters can run below, so the seeded rows are built as
            // Filter or as X/Y correctly.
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

            ClearAllItemsCommand = new DelegateCommand(() =>
            {
                ClearAllParametersForSelectedComponentsOnTree();
            });

            _currentSelectedComponents = new HashSet<Guid>();
            _selectedMeasurementParameterSortingType = MeasurementParameterSortingType.ByFeedersNetwork;
            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;

            // Editing path: the first XY pair seeds both axes. The interval is taken from the X
            // parameter so later picks carry the same synchronization.
            if (_addInvestigationDataSource.XYDataSourceList != null)
            {
                _xParamDataSource = _addInvestigationDataSource.XYDataSourceList.First().XDataSource;
                _yParamDataSource = _addInvestigationDataSource.XYDataSourceList.First().YDataSource;
                _selectedCalculationBase = CalculationBase.Continuous;
                _intervalSync = _xParamDataSource.Parameter.SyncInterval.SyncIntervalEnum;
                _selectedQuantity = QuantityEnum.PrimaryRealRMS;
                // Shows the seeded pair as rows right away. It needs _selectedCalculationBase and
                // _selectedQuantity, which are assigned just above, for the feeder count.
                SetSelectedParameters();
            }
            else
            {
                _selectedCalculationBase = CalculationBase.Continuous;
                // Resolution null gives SynchronizedToAbsoluteTime, Resolution with
                // SynchronizedNone also gives SynchronizedToAbsoluteTime, and any other Resolution
                // keeps its own SyncIntervalEnum.
                _intervalSync = addInvestigationDataSource.Resolution != null && addInvestigationDataSource.Resolution.SyncIntervalEnum !=
                    IntervalSynchronized.SynchronizedNone
                    ? addInvestigationDataSource.Resolution.SyncIntervalEnum
                    : IntervalSynchronized.SynchronizedToAbsoluteTime;
                _selectedQuantity = QuantityEnum.PrimaryRealRMS;
            }

            // Must exist before the first tree selection event, because SelectSortingTypeViewModel
            // walks these entries.
            InitMeasurementParameterSortingTypes();

            if (isFilter)
            {
                // Goes through the setter so the columns are built at once. With no components
                // selected they stay empty, since no containers are found.
                SelectedSeriesXY = SeriesXYType.X;
            }
        }
        #endregion

        #region properties

        public bool IsFilterVisible
        {
            get => _isFilter;
            set
            {
                _isFilter = value;
                RaisePropertyChanged("IsFilterVisible");
            }
        }
        /// <summary>
        /// In filter mode only X is required. Otherwise either missing axis counts as empty; for
        /// example X set and Y null gives true.
        /// </summary>
        public bool IsSelectedParametersEmpty
        {
            get
            {
                if (IsFilterVisible)
                {
                    return _xParamDataSource == null;
                }
                return _xParamDataSource == null || _yParamDataSource == null;
            }
        }
        /// <summary>
        /// Different types of measurement parameters sorting. By Feeder network or by Measurements Channel.
        /// </summary>
        public ObservableCollection<MeasurementParameterSortingTypeViewModel> MeasurementParameterSortingTypes { get; private set; }
        /// <summary>
        /// Selected measurement parameters sorting type
        /// </summary>
        public MeasurementParameterSortingType SelectedMeasurementParameterSortingType
        {
            get => _selectedMeasurementParameterSortingType;
            set
            {
                // Changing the mode clears every column, and FillSeriesColumn rebuilds them for
                // the new mode if a series is already chosen.
                _selectedMeasurementParameterSortingType = value;
                FillSeriesColumn();
                RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                RaisePropertyChanged("FilteredAvailableParameters");
                RaisePropertyChanged("FilteredCustomGroups");
            }
        }

        public ObservableCollection<ValueAndDescription<Group>> AvailableParameters { get; set; }

        /// <summary>
        /// Matching is a case-insensitive substring search on the description; for example the
        /// filter "ab" keeps "Abc" and "xAB" and drops "a b".
        /// </summary>
        public IEnumerable<ValueAndDescription<Group>> FilteredAvailableParameters
        {
            get
            {
                // The filter text equals the watermark when the box is empty, and then the whole
                // list is shown, as it is while no filter text was set yet.
                if (string.IsNullOrEmpty(_filter) || _filter.Equals(FilterWatermark))
                {
                    return AvailableParameters;
                }
                return AvailableParameters.Where(param => param.Description.IndexOf(_filter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }

        /// <summary>
        /// The stored text has leading whitespace removed and inner whitespace runs collapsed, so "
        /// a   b " becomes "a b ". Trailing spaces stay.
        /// </summary>
        public string Filter
        {
            get => _filter;
            set
            {
                _filter = value;
                if (!string.IsNullOrEmpty(_filter))
                {
                    _filter = _filter.TrimStart();
                    _filter = Regex.Replace(_filter, @"\s+", " ");
                }
                RaisePropertyChanged("FilteredAvailableParameters");
            }
        }

        /// <summary>
        /// Unlike Filter, this text is stored without any whitespace changes.
        /// </summary>
        public string CustomGroupsFilter
        {
            get => _customGroupsFilter;
            set
            {
                _customGroupsFilter = value;
                RaisePropertyChanged("FilteredCustomGroups");
            }
        }

        public string FilterWatermark => FILTER_WATERMARK_MSG;

        /// <summary>
        /// The next column depends on the mode: ByFeedersNetwork fills phases and ByChannels fills
        /// channels. ByCustom does nothing here. Clearing the group also empties both columns and
        /// hides the harmonic column.
        /// </summary>
        public Group? SelectedParameter
        {
            get => _selectedParameter;
            set
            {
                _selectedParameter = value;
                if (_selectedParameter != null)
                {
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.ByFeedersNetwork:
                            FillPhasesColumnSortedByFeederNetwork();
                            break;
                        case MeasurementParameterSortingType.ByChannels:
                            FillChannelsColumnSortedByChannel();
                            break;
                    }
                }
                else
                {
                    AvailableChannels.Clear();
                    AvailablePhases.Clear();
                    IsDisplayHarmonicColumn = false;
                }
            }
        }

        public ChartDisplayType ChartType => _addInvestigationDataSource.ChartType;

        public ObservableCollection<ValueAndDescription<uint>> AvailableChannels { get; set; }

        /// <summary>
        /// In ByChannels mode a non-harmonic group adds the parameter immediately. A harmonic group
        /// only shows the harmonic column and waits for HarmonicNumber. The channel is stored first
        /// because showing that column computes the range from _selectedChannel.
        /// </summary>
        public uint SelectedChannel
        {
            get => _selectedChannel;
            set
            {
                _selectedChannel = value;
                if (SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.ByChannels &&
                    !DisplayHarmonicColumnForStandardParameters(_selectedParameter.Value))
                {
                    SetSelectedParameterSortedByChannel();
                }
            }
        }

        public ObservableCollection<ValueAndDescription<string>> AvailableCustomGroups { get; set; }

        /// <summary>
        /// Same filtering rule as FilteredAvailableParameters, applied to CustomGroupsFilter.
        /// </summary>
        public IEnumerable<ValueAndDescription<string>> FilteredCustomGroups
        {
            get
            {
                if (string.IsNullOrEmpty(_customGroupsFilter) || _customGroupsFilter.Equals(FilterWatermark))
                {
                    return AvailableCustomGroups;
                }
                return AvailableCustomGroups.Where(param => param.Description.IndexOf(_customGroupsFilter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }

        /// <summary>
        /// Custom groups need no further column, so in ByCustom mode any non-empty pick adds the
        /// parameter straight away.
        /// </summary>
        public string SelectedCustomGroup
        {
            get => _selectedCustomGroup;
            set
            {
                _selectedCustomGroup = value;
                if (!string.IsNullOrEmpty(_selectedCustomGroup) && SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.ByCustom)
                {
                    SetSelectedParametersSortedByCustom();
                }
            }
        }

        public ObservableCollection<ValueAndDescription<SeriesXYType>> AvailableSeriesXY { get; set; }

        /// <summary>
        /// Choosing an axis resets and rebuilds all columns, so group, feeder, phase and channel
        /// picks have to be made again for the new axis. Setting null leaves the columns as they
        /// are.
        /// </summary>
        public SeriesXYType? SelectedSeriesXY
        {
            get => _selectedSeriesXY;
            set
            {
                _selectedSeriesXY = value;
                if (_selectedSeriesXY != null)
                {
                    SetDataAccordingMeasurementParameterSortingType();
                }
            }
        }

        public ObservableCollection<ValueAndDescription<uint>> AvailableFeeders { get; set; }

        /// <summary>
        /// In feeder mode a new feeder rebuilds the parameter list and clears phases, because both
        /// depend on the feeder. Other modes only store the value.
        /// </summary>
        public uint SelectedFeeder
        {
            get => _selectedFeeder;
            set
            {
                _selectedFeeder = value;
                switch (SelectedMeasurementParameterSortingType)
                {
                    case MeasurementParameterSortingType.ByFeedersNetwork:
                        BuildAvailableParametersSortedByNetworkFeeder();
                        break;
                }
            }
        }

        /// <summary>
        /// Gets whether the all components have the exact same feeders possibilities
        /// </summary>
        public bool IsCurrentSelectedComponentsHasAtMostOneFeeder
        {
            // Set to false only by FillFeederColumnSortedByNetworkFeeder when the combined feeder
            // list has two or more entries; every reset sets it back to true.
            get => _isCurrentSelectedComponentsHasAtMostOneFeeder;
            set
            {
                _isCurrentSelectedComponentsHasAtMostOneFeeder = value;
                RaisePropertyChanged("IsCurrentSelectedComponentsHasAtMostOneFeeder");
            }
        }

        public ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>> AvailablePhases { get; set; }

        /// <summary>
        /// In feeder mode a non-harmonic group adds the parameter now, while a harmonic group shows
        /// the harmonic column and waits for a number. The phase is stored first because the
        /// harmonic range lookup reads _selectedPhase.Value.
        /// </summary>
        public PhaseMeasurementEnum? SelectedPhase
        {
            get => _selectedPhase;
            set
            {
                _selectedPhase = value;
                if (_selectedPhase != null)
                {
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.ByFeedersNetwork:
                            if (!DisplayHarmonicColumnForStandardParameters(_selectedParameter.Value))
                            {
                                SetSelectedParameterSortedByFeederNetwork();
                            }
                            break;
                        case MeasurementParameterSortingType.ByChannels:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears both axes and their rows; see ClearAllParametersForSelectedComponentsOnTree.
        /// </summary>
        public DelegateCommand ClearAllItemsCommand { get; private set; }

        /// <summary>
        /// Rows shown for the chosen axes. SetSelectedParameters rebuilds it completely each time,
        /// in the order X then Y.
        /// </summary>
        public ObservableCollection<SelectedParameterXYViewModel> SelectedParameters { get; set; }

        public bool IsResolutionCBVisible
        {
            get => _isResolutionCBVisible;
            set
            {
                _isResolutionCBVisible = value;
                RaisePropertyChanged("IsResolutionCBVisible");
            }
        }

        /// <summary>
        /// Harmonic column can be visible when either selected parameter is harmonic or selected paramter is source signal
        /// </summary>
        public bool IsDisplayHarmonicColumn
        {
            // Every assignment, even to the same value, empties the harmonic text through the
            // field, so no parameter is added by that reset. It then either recomputes the allowed
            // range for the current selection or restores the defaults.
            get => _isDisplayHarmonicColumn;
            set
            {
                _isDisplayHarmonicColumn = value;
                RaisePropertyChanged("IsDisplayHarmonicColumn");
                _harmonicNum = string.Empty;
                RaisePropertyChanged("HarmonicNumber");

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
        /// Valid text adds a clone of the current parameter with that harmonic. With a range of 2
        /// to 50, "7" adds harmonic 7, while "60" is only stored and reported as out of range.
        /// ByCustom mode ignores the value.
        /// </summary>
        public string HarmonicNumber
        {
            get => _harmonicNum;
            set
            {
                _harmonicNum = value;
                string errorMessage;
                int ans = ConvertStringToHarmonicNumber(_harmonicNum, out errorMessage);

                if (errorMessage == null)
                {
                    switch (_selectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.ByFeedersNetwork:
                            SetSelectedParameterSortedByFeederNetwork(harmonicNumber: ans);
                            break;
                        case MeasurementParameterSortingType.ByChannels:
                            SetSelectedParameterSortedByChannel(harmonicNumber: ans);
                            break;
                    }
                }
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Either side may be null; IsSelectedParametersEmpty tells whether the pair is complete.
        /// </summary>
        public object GetSelectedParameters()
        {
            return new MeasurementParametersXYDataSource(_xParamDataSource, _yParamDataSource);
        }

        /// <summary>
        /// Returns containers in the order of _currentSelectedComponents and skips IDs that have no
        /// entry in the map. An empty selection gives an empty list.
        /// </summary>
        public IEnumerable<ComponentAvailableParametersContainer> GetAvailableParametersContainersForCurrentSelectedComponents()
        {
            var availableParamsContainers = new List<ComponentAvailableParametersContainer>();

            foreach (var compID in _currentSelectedComponents)
            {
                ComponentAvailableParametersContainer availableParamsContainer;
                if (_addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters.TryGetValue(compID, out availableParamsContainer))
                {
                    availableParamsContainers.Add(availableParamsContainer);
                }
            }

            return availableParamsContainers;
        }

        /// <summary>
        /// Rebuilding the rows lets the per-row feeder count reflect containers that arrived after
        /// the rows were first built.
        /// </summary>
        public void OnAvailiableParametersArrived()
        {
            SetSelectedParameters();
        }

        /// <summary>
        /// Falls back to 1 when the map is null or has no entry for the ID, so the row is treated
        /// as single-feeder. Otherwise it counts the feeder tuples for the current calculation base
        /// and quantity; a container reporting feeders 1 and 2 gives 2.
        /// </summary>
        private int GetComponentFeedersCount(Guid compID)
        {
            var feederCount = 1;
            ComponentAvailableParametersContainer availableParamsContainer;
            if (_addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters != null && _addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters.TryGetValue(compID, out availableParamsContainer))
            {
                feederCount = availableParamsContainer.GetSupportedNetworkFeederParametersFeederNumbers(_selectedCalculationBase.Value,
                    _selectedQuantity.Value).Count();
            }

            return feederCount;
        }
        #region measurement parameter sorting types
        /// <summary>
        /// Initializes measurement parameters sorting list that will be displayed in combo box
        /// </summary>
        private void InitMeasurementParameterSortingTypes()
        {
            // SelectSortingTypeViewModel later sets IsEnabled on these entries from the selected
            // components' containers. Its walk relies on this order: feeder, then channel, then
            // custom.
            MeasurementParameterSortingTypes = new ObservableCollection<MeasurementParameterSortingTypeViewModel>();

            var byFeeder = new MeasurementParameterSortingTypeViewModel(EnumHelper.Description(MeasurementParameterSortingType.ByFeedersNetwork), ToolBarLocation.Left, MeasurementParameterSortingType.ByFeedersNetwork);
            MeasurementParameterSortingTypes.Add(byFeeder);

            var byChannel = new MeasurementParameterSortingTypeViewModel(EnumHelper.Description(MeasurementParameterSortingType.ByChannels), ToolBarLocation.Right, MeasurementParameterSortingType.ByChannels);
            MeasurementParameterSortingTypes.Add(byChannel);

            var byCustom = new MeasurementParameterSortingTypeViewModel(EnumHelper.Description(MeasurementParameterSortingType.ByCustom), ToolBarLocation.Top, MeasurementParameterSortingType.ByCustom);
            MeasurementParameterSortingTypes.Add(byCustom);
        }
        /// <summary>
        /// Builds available parameters and its sub columns (feeders, phases, channels, and harmonic selection) in the data grid.
        /// This happened every time the user change the measurment parameter sorting type, components tree checkboxes selection changed
        /// and every time that user change the selected channels and cbs values.
        /// </summary>
        private void SetDataAccordingMeasurementParameterSortingType()
        {
            // Clears every column first so lists left over from the previous mode or axis
            // disappear. ByChannels then fills parameters directly, and ByFeedersNetwork starts
            // from the feeder column.
            ClearPreviousUserSelections();

            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.ByFeedersNetwork:
                    FillFeederColumnSortedByNetworkFeeder();
                    break;
                case MeasurementParameterSortingType.ByChannels:
                    BuildAvailableParametersSortedByChannel();
                    break;
                case MeasurementParameterSortingType.ByCustom:
                    BuidAvailableParametersSortedByCustom();
                    break;
            }
        }

        /// <summary>
        /// Empties only the lists. The stored group, feeder, channel, phase and the X/Y sources
        /// keep their values. Setting IsDisplayHarmonicColumn also empties the harmonic text.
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
        /// Walks the entries in the order feeder, channel, custom, and enables each one whose
        /// parameters exist for the selected components. Feeder wins when enabled; channel is
        /// chosen only if feeder was not; custom is chosen only if neither was. For example,
        /// components with only channel and custom parameters give feeder disabled, channel chosen
        /// and custom enabled. If nothing exists, every entry is disabled and the previous mode
        /// stays.
        /// </summary>
        private void SelectSortingTypeViewModel()
        {
            var sortingtypeSelcted = false;
            ClearPreviousUserSelections();

            foreach (var sortingType in MeasurementParameterSortingTypes)
            {
                switch (sortingType.SortingType)
                {
                    case MeasurementParameterSortingType.ByChannels:
                        if (IsChannelsParametersExist())
                        {
                            sortingType.IsEnabled = true;
                            if (!sortingtypeSelcted)
                            {
                                sortingtypeSelcted = true;
                                _selectedMeasurementParameterSortingType = sortingType.SortingType;
                                RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                                RaisePropertyChanged("FilteredAvailableParameters");
                                RaisePropertyChanged("FilteredCustomGroups");
                            }
                        }
                        else
                        {
                            sortingType.IsEnabled = false;
                        }
                        break;
                    case MeasurementParameterSortingType.ByFeedersNetwork:
                        if (IsNetworkFeederParametersExist())
                        {
                            sortingtypeSelcted = true;
                            sortingType.IsEnabled = true;
                            _selectedMeasurementParameterSortingType = sortingType.SortingType;
                            RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                            RaisePropertyChanged("FilteredAvailableParameters");
                            RaisePropertyChanged("FilteredCustomGroups");
                        }
                        else
                        {
                            sortingType.IsEnabled = false;
                        }
                        break;
                    case MeasurementParameterSortingType.ByCustom:
                        var numOfCustomParams = GetNumberOfCustomParameters();
                        sortingType.DisplayName = EnumHelper.Description(MeasurementParameterSortingType.ByCustom);
                        sortingType.IsEnabled = numOfCustomParams == 0 ? false : true;
                        if (numOfCustomParams != 0 && !sortingtypeSelcted)
                        {
                            _selectedMeasurementParameterSortingType = sortingType.SortingType;
                            RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                            RaisePropertyChanged("FilteredAvailableParameters");
                            RaisePropertyChanged("FilteredCustomGroups");
                        }
                        break;
                }
            }

        }

        #endregion

        #region Series Col
        /// <summary>
        /// Resets the columns, builds the series list once from every SeriesXYType except Filter,
        /// and rebuilds the dependent columns if an axis is already chosen.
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

            // Builds only when the list is empty. OnComponentsTreeSelectionChanged empties it when
            // no component is left, so it is rebuilt on the next selection.
            if (AvailableSeriesXY.Count == 0)
            {
                var availableSeriesXY = new List<ValueAndDescription<SeriesXYType>>();
                foreach (var seriesXYType in (SeriesXYType[])Enum.GetValues(typeof(SeriesXYType)))
                {
                    if (seriesXYType != SeriesXYType.Filter)
                    {
                        var item = new ValueAndDescription<SeriesXYType>();
                        item.Value = seriesXYType;
                        item.Description = EnumHelper.Description(seriesXYType);
                        item.IsEnabled = true;

                        availableSeriesXY.Add(item);
                    }

                }
                // The property has no change notification of its own, so the new collection is
                // announced explicitly.
                AvailableSeriesXY = new ObservableCollection<ValueAndDescription<SeriesXYType>>(availableSeriesXY);
                RaisePropertyChanged("AvailableSeriesXY");
            }

            if (_selectedSeriesXY != null)
            {
                SetDataAccordingMeasurementParameterSortingType();
            }
        }


        /// <summary>
        /// True as soon as any selected component reports channel parameters for the chart type;
        /// false for an empty selection.
        /// </summary>
        private bool IsChannelsParametersExist()
        {
            foreach (var availableParamsContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                if (availableParamsContainer.IsChannelParametersExist(_addInvestigationDataSource.ChartType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Joins the channel groups of all selected components, drops the eight event groups listed
        /// in the Where, sorts by description, and passes the result through a HashSet. Two
        /// components each reporting groups A and B give A, A, B, B, and one item per group is
        /// added.
        /// </summary>
        private void BuildAvailableParametersSortedByChannel()
        {
            IEnumerable<Group> list = new List<Group>();

            foreach (var availableParamsContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var supportedGroups = availableParamsContainer.GetSupportedChannelParametersGroups(_selectedCalculationBase.Value,
                    _selectedQuantity.Value);

                if (supportedGroups != null)
                {
                    list = list.Concat(supportedGroups);
                }
            }
            list = list.Where(x => !x.Equals(Group.SagSwell) && !x.Equals(Group.PowerFrequency)
            && !x.Equals(Group.TRANSIENTS) && !x.Equals(Group.RapidVoltageChanges) && !x.Equals(Group.Impulse) && !x.Equals(Group.Oscillatory) && !x.Equals(Group.InterruptionsMomentary) && !x.Equals(Group.InterruptionsMomentaryEvents));


            var arrayList = new List<Group>(list);
            arrayList.Sort((x, y) => EnumHelper.Description(x).CompareTo(EnumHelper.Description(y)));

            foreach (var group in new HashSet<Group>(arrayList))
            {
                var item = new ValueAndDescription<Group>();
                item.Value = group;
                item.Description = EnumHelper.Description(group);
                item.IsEnabled = true;

                AvailableParameters.Add(item);
            }
            RaisePropertyChanged("FilteredAvailableParameters");
        }

        /// <summary>
        /// Lists the (channel number, name) pairs that support the chosen group for the current
        /// calculation base and quantity, gathered from every selected component and ordered by
        /// name.
        /// </summary>
        private void FillChannelsColumnSortedByChannel()
        {
            AvailableChannels.Clear();
            IsDisplayHarmonicColumn = false;
            IEnumerable<Tuple<uint, string>> list = new List<Tuple<uint, string>>();

            foreach (var availableParamsContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var supportedChannelsParamsNames = availableParamsContainer.GetSupportedChannelParametersByGroupCalcBaseQuantity(_selectedParameter.Value, _selectedCalculationBase.Value, _selectedQuantity.Value);
                if (supportedChannelsParamsNames != null)
                {
                    list = list.Concat(supportedChannelsParamsNames);
                }
            }

            var arrayList = new List<Tuple<uint, string>>(list);
            arrayList.Sort((x, y) => x.Item2.CompareTo(y.Item2));

            foreach (var p in arrayList)
            {
                var item = new ValueAndDescription<uint>();
                item.Value = p.Item1;
                item.Description = p.Item2;
                item.IsEnabled = true;

                AvailableChannels.Add(item);
            }
        }

        /// <summary>
        /// Only the first selected container provides the parameter. For a harmonic pick it is
        /// cloned with the given harmonic before AddSelectedParameter spreads it to data sources.
        /// </summary>
        private void SetSelectedParameterSortedByChannel(int? harmonicNumber = null)
        {
            var parameter =
                GetAvailableParametersContainersForCurrentSelectedComponents().First()
                    .GetSelectedChannelParameter(_selectedParameter.Value, _selectedChannel, _selectedCalculationBase.Value, _selectedQuantity.Value, ChartDisplayType.None);

            if (parameter != null)
            {
                if (harmonicNumber.HasValue)
                {
                    parameter = parameter.CloneWithDiffrentHarmonic(harmonicNumber) as FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter;
                }
                AddSelectedParameter(parameter);
            }
        }

        #endregion

        #region network feeder sorting

        /// <summary>
        /// Feeder-mode counterpart of IsChannelsParametersExist.
        /// </summary>
        private bool IsNetworkFeederParametersExist()
        {
            foreach (var availableParamsContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                if (availableParamsContainer.IsNetworkFeederParametersExist(_addInvestigationDataSource.ChartType))
                {
                    return true;
                }
            }

            return false;

        }
        /// <summary>
        /// Joins the (feeder number, name) pairs of all components. The HashSet drops duplicates by
        /// tuple value, so (1,"A") reported twice counts once. Zero feeders builds parameters with
        /// the stored feeder. One feeder is stored directly and used. Two or more shows the combo
        /// and waits for SelectedFeeder.
        /// </summary>
        private void FillFeederColumnSortedByNetworkFeeder()
        {
            AvailableFeeders.Clear();
            AvailableParameters.Clear();
            AvailablePhases.Clear();
            IsDisplayHarmonicColumn = false;
            IEnumerable<Tuple<uint, string>> list = new List<Tuple<uint, string>>();

            foreach (var availableParamsContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var supportedFeederNumbers = availableParamsContainer.GetSupportedNetworkFeederParametersFeederNumbers(_selectedCalculationBase.Value,
                    _selectedQuantity.Value);

                if (supportedFeederNumbers != null)
                {
                    list = list.Concat(supportedFeederNumbers);
                }
            }

            foreach (var tuple in new HashSet<Tuple<uint, string>>(list))
            {

                var item = new ValueAndDescription<uint>();
                item.Value = tuple.Item1;
                item.Description = tuple.Item2;
                item.IsEnabled = true;

                AvailableFeeders.Add(item);
            }


            if (AvailableFeeders.Count == 0)
            {
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;//hidden combo (no feeders )
                BuildAvailableParametersSortedByNetworkFeeder();
            }
            else if (AvailableFeeders.Count == 1)
            {
                // Written to the field, not the property, so the parameter list below is built
                // once rather than twice.
                _selectedFeeder = AvailableFeeders[0].Value;
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;//hidden combo (1 feeder )
                BuildAvailableParametersSortedByNetworkFeeder();
            }
            else
            {
                IsCurrentSelectedComponentsHasAtMostOneFeeder = false;//show combo (2 feeders)
            }
        }

        /// <summary>
        /// Same joining, filtering, sorting and de-duplication as
        /// BuildAvailableParametersSortedByChannel, but for the groups of the stored feeder. Phases
        /// are cleared because they depend on the group chosen from this list.
        /// </summary>
        private void BuildAvailableParametersSortedByNetworkFeeder()
        {
            AvailableParameters.Clear();
            AvailablePhases.Clear();
            IsDisplayHarmonicColumn = false;
            IEnumerable<Group> list = new List<Group>();

            foreach (var availableParamsContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var supportedGroups = availableParamsContainer.GetSupportednetworkFeederParametersGroups(_selectedFeeder,
                    _selectedCalculationBase.Value, _selectedQuantity.Value);

                if (supportedGroups != null)
                {
                    list = list.Concat(supportedGroups);
                }
            }
            list = list.Where(x => !x.Equals(Group.SagSwell) && !x.Equals(Group.PowerFrequency)
           && !x.Equals(Group.TRANSIENTS) && !x.Equals(Group.RapidVoltageChanges) && !x.Equals(Group.Impulse) && !x.Equals(Group.Oscillatory) && !x.Equals(Group.InterruptionsMomentary) && !x.Equals(Group.InterruptionsMomentaryEvents));


            var arrayList = new List<Group>(list);
            arrayList.Sort((x, y) => EnumHelper.Description(x).CompareTo(EnumHelper.Description(y)));

            foreach (var group in new HashSet<Group>(arrayList))
            {
                var item = new ValueAndDescription<Group>();
                item.Value = group;
                item.Description = EnumHelper.Description(group);
                item.IsEnabled = true;

                AvailableParameters.Add(item);
            }
            RaisePropertyChanged("FilteredAvailableParameters");
        }

        /// <summary>
        /// Phases for the stored feeder and group from all components. The SortedSet removes
        /// duplicates and orders them by enum value.
        /// </summary>
        private void FillPhasesColumnSortedByFeederNetwork()
        {
            AvailablePhases.Clear();
            IsDisplayHarmonicColumn = false;
            IEnumerable<PhaseMeasurementEnum> list = new List<PhaseMeasurementEnum>();

            foreach (var availableParamsContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var supportedNetworkFeederParametersPhases = availableParamsContainer.GetSupportedNetworkFeederParametersPhases(_selectedFeeder,
                    _selectedParameter.Value,
                    _selectedCalculationBase.Value, _selectedQuantity.Value);

                if (supportedNetworkFeederParametersPhases != null)
                {
                    list = list.Concat(supportedNetworkFeederParametersPhases);
                }
            }

            foreach (var phase in new SortedSet<PhaseMeasurementEnum>(list))
            {
                var item = new ValueAndDescription<PhaseMeasurementEnum>();
                item.Value = phase;
                item.Description = EnumHelper.Description(phase);
                item.IsEnabled = true;

                AvailablePhases.Add(item);
            }

        }

        /// <summary>
        /// Reads _selectedPhase.Value, so a phase must have been picked before a harmonic number is
        /// entered in feeder mode. The parameter comes from the first selected container and is
        /// cloned with the harmonic when one is given.
        /// </summary>
        private void SetSelectedParameterSortedByFeederNetwork(int? harmonicNumber = null)
        {
            var parameter =
                GetAvailableParametersContainersForCurrentSelectedComponents().First()
                    .GetSelectedNetworkFeederParameter(_selectedFeeder, _selectedParameter.Value, _selectedPhase.Value,
                        _selectedCalculationBase.Value, _selectedQuantity.Value);

            if (parameter != null)
            {
                if (harmonicNumber.HasValue)
                {
                    parameter = parameter.CloneWithDiffrentHarmonic(harmonicNumber) as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                }
                AddSelectedParameter(parameter);
            }

        }

        #endregion

        #region by custom

        /// <summary>
        /// Joins the custom group names of all components and drops names equal to the eight event
        /// group names. It then sorts them with the default string comparer and removes duplicates
        /// through a HashSet. Each name is used as its own translation key and default text.
        /// </summary>
        private void BuidAvailableParametersSortedByCustom()
        {
            IEnumerable<string> list = new List<string>();

            foreach (var availableParamsContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var supportedCustomGroups = availableParamsContainer.GetSupportedCustomParametersGroupNames(_selectedCalculationBase.Value,
                    _selectedQuantity.Value);

                if (supportedCustomGroups != null)
                {
                    list = list.Concat(supportedCustomGroups);
                }
            }
            list = list.Where(x => !x.Equals(Group.SagSwell.ToString()) && !x.Equals(Group.PowerFrequency.ToString())
                 && !x.Equals(Group.TRANSIENTS.ToString()) && !x.Equals(Group.RapidVoltageChanges.ToString()) && !x.Equals(Group.Impulse.ToString()) && !x.Equals(Group.Oscillatory.ToString()) && !x.Equals(Group.InterruptionsMomentary.ToString()) && !x.Equals(Group.InterruptionsMomentaryEvents.ToString()));


            var arrayList = new List<string>(list);
            arrayList.Sort();

            foreach (var group in new HashSet<string>(arrayList))
            {
                var item = new ValueAndDescription<string>();
                item.Value = group;
                item.Description = TranslationManager.Instance.TranslateOrSetDefault(group, group);
                item.IsEnabled = true;

                AvailableCustomGroups.Add(item);
            }
        }

        /// <summary>
        /// Counts distinct custom group names across components, without the event-name filter used
        /// for the list itself. Names "g1", "g2", "g1" give 2, and ByCustom is enabled when the
        /// result is non-zero.
        /// </summary>
        private int GetNumberOfCustomParameters()
        {
            IEnumerable<string> list = new List<string>();

            foreach (var availableParamsContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var supportedGroups = availableParamsContainer.GetSupportedCustomParametersGroupNames(_selectedCalculationBase.Value,
                    _selectedQuantity.Value);

                if (supportedGroups != null)
                {
                    list = list.Concat(supportedGroups);
                }
            }

            var CustomGroupsCounter = new Dictionary<string, int>();
            foreach (var group in list)
            {
                if (CustomGroupsCounter.ContainsKey(group))
                {
                    CustomGroupsCounter[group]++;
                }
                else
                {
                    CustomGroupsCounter[group] = 1;
                }
            }

            return CustomGroupsCounter.Count;
        }
        /// <summary>
        /// Custom picks have no channel, feeder or harmonic; the first selected container supplies
        /// the parameter.
        /// </summary>
        private void SetSelectedParametersSortedByCustom()
        {
            var parameter =
                GetAvailableParametersContainersForCurrentSelectedComponents().First()
                    .GetSelectedCustomParameter(_selectedCustomGroup, _selectedCalculationBase.Value, _selectedQuantity.Value);

            if (parameter != null)
            {
                AddSelectedParameter(parameter);
            }
        }

        #endregion

        #region parameter selections handling
        /// <summary>
        /// Stamps the current interval on the parameter and keeps only the first data source built
        /// for the selection. If that source already equals X or Y nothing changes, so one source
        /// cannot fill both axes. Otherwise it replaces the axis chosen in SelectedSeriesXY and
        /// rebuilds the rows.
        /// </summary>
        private void AddSelectedParameter(MeasurementParameterBase param)
        {
            param.SyncInterval = new SyncInterval(_intervalSync.Value);
            var paramsDataSource = CreateParamDataSourcesForCurrentSelection(param).First();

            if (paramsDataSource.Equals(_xParamDataSource) || paramsDataSource.Equals(_yParamDataSource))
            {
                return;
            }

            if (paramsDataSource != null)
            {
                if (_selectedSeriesXY.Value == SeriesXYType.X)
                {
                    _xParamDataSource = paramsDataSource;
                }
                else
                {
                    _yParamDataSource = paramsDataSource;
                }
                SetSelectedParameters();
            }
        }

        /// <summary>
        /// Column lists and the stored column picks are left alone, so the user can pick again
        /// without rebuilding them.
        /// </summary>
        private void ClearAllParametersForSelectedComponentsOnTree()
        {
            _xParamDataSource = null;
            _yParamDataSource = null;
            SelectedParameters.Clear();
            _selectedParameters.Clear();
        }

        /// <summary>
        /// Rebuilds all rows from the two fields. In filter mode only X is shown, labelled as
        /// Filter. Otherwise X and then Y are shown. Each row receives UnselectParameter as its
        /// removal callback and a flag telling whether its component has more than one feeder.
        /// </summary>
        private void SetSelectedParameters()
        {
            SelectedParameters.Clear();
            _selectedParameters.Clear();

            if (IsFilterVisible)
            {
                if (_xParamDataSource != null)
                {
                    var hasMoreThanOneFeeder = GetComponentFeedersCount(_xParamDataSource.ComponentID) > 1;
                    var item = new SelectedParameterXYViewModel(_investigationService, _xParamDataSource, SeriesXYType.Filter, UnselectParameter, hasMoreThanOneFeeder, true);

                    _selectedParameters.Add(_xParamDataSource, item);
                    SelectedParameters.Add(item);
                }
            }
            else
            {
                if (_xParamDataSource != null)
                {
                    var hasMoreThanOneFeeder = GetComponentFeedersCount(_xParamDataSource.ComponentID) > 1;
                    var item = new SelectedParameterXYViewModel(_investigationService, _xParamDataSource, SeriesXYType.X, UnselectParameter, hasMoreThanOneFeeder, true);

                    _selectedParameters.Add(_xParamDataSource, item);
                    SelectedParameters.Add(item);
                }
                if (_yParamDataSource != null)
                {
                    var hasMoreThanOneFeeder = GetComponentFeedersCount(_yParamDataSource.ComponentID) > 1;
                    var item = new SelectedParameterXYViewModel(_investigationService, _yParamDataSource, SeriesXYType.Y, UnselectParameter, hasMoreThanOneFeeder, true);

                    _selectedParameters.Add(_yParamDataSource, item);
                    SelectedParameters.Add(item);
                }
            }
        }

        /// <summary>
        /// Called back by a SelectedParameterXYViewModel when it is removed. The axis is cleared
        /// only if the data source was found; X and Filter clear X, and any other series clears Y.
        /// </summary>
        private void UnselectParameter(MeasurementParameterDataSource paramDataSource, SeriesXYType seriesXYType)
        {
            SelectedParameterXYViewModel item = null;
            if (_selectedParameters.TryGetValue(paramDataSource, out item))
            {
                // The dictionary entry and the visible row are removed together so the two
                // collections stay paired.
                _selectedParameters.Remove(paramDataSource);
                SelectedParameters.Remove(item);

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
        /// Builds one data source per selected component that has a container, each with its own
        /// clone of the parameter, the component's server URL and ID, and the quantity type.
        /// ByChannels adds channel type, units and name, falling back to none or null when the
        /// container lacks them. ByFeedersNetwork adds the feeder number and name. ByCustom uses an
        /// empty descriptor.
        /// </summary>
        private IEnumerable<MeasurementParameterDataSource> CreateParamDataSourcesForCurrentSelection(
            MeasurementParameterBase param)
        {
            var list = new List<MeasurementParameterDataSource>();

            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.ByChannels:
                    foreach (var compID in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer availableParamsContainer;
                        if (_addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters.TryGetValue(compID, out availableParamsContainer))
                        {
                            ChannelTypeEnum chanType;

                            if (!availableParamsContainer.TryGetChannelType(_selectedChannel, out chanType))
                            {
                                chanType = ChannelTypeEnum.none;
                            }

                            UnitBase customUnits;
                            if (!availableParamsContainer.TryGetChannelUnits(_selectedChannel, out customUnits))
                            {
                                customUnits = null;
                            }

                            string channelName;
                            if (!availableParamsContainer.TryGetChannelName(_selectedChannel, out channelName))
                            {
                                channelName = null;
                            }

                            var paramDescriptor = new ParameterDescriptor { Channel = _selectedChannel, ChannelType = chanType, ChannelName = channelName, CustomUnits = customUnits };

                            var paramDataSource = new MeasurementParameterDataSource(availableParamsContainer.ServerURL,
                                availableParamsContainer.CompID, param.Clone() as MeasurementParameterBase, ChartUtils.ConvertQuantityEnumToQuantityType(_selectedQuantity.Value),
                                paramDescriptor);

                            list.Add(paramDataSource);
                        }
                    }
                    break;
                case MeasurementParameterSortingType.ByFeedersNetwork:
                    foreach (var compID in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer availableParamsContainer;
                        if (_addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters.TryGetValue(compID, out availableParamsContainer))
                        {
                            string netWorkFeederName;
                            if (!availableParamsContainer.TryGetFeederName(_selectedFeeder, out netWorkFeederName))
                            {
                                netWorkFeederName = null;
                            }

                            var paramDescriptor = new ParameterDescriptor { Feeder = _selectedFeeder, FeederName = netWorkFeederName };
                            var paramDataSource = new MeasurementParameterDataSource(availableParamsContainer.ServerURL,
                                availableParamsContainer.CompID, param.Clone() as MeasurementParameterBase, ChartUtils.ConvertQuantityEnumToQuantityType(_selectedQuantity.Value), paramDescriptor);

                            list.Add(paramDataSource);
                        }
                    }
                    break;
                case MeasurementParameterSortingType.ByCustom:
                    foreach (var compID in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer availableParamsContainer;
                        if (_addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters.TryGetValue(compID, out availableParamsContainer))
                        {
                            var paramDataSource = new MeasurementParameterDataSource(availableParamsContainer.ServerURL, availableParamsContainer.CompID,
                                param.Clone() as MeasurementParameterBase, ChartUtils.ConvertQuantityEnumToQuantityType(_selectedQuantity.Value), new ParameterDescriptor());
                            list.Add(paramDataSource);
                        }
                    }
                    break;
                default:
                    break;
            }

            return list;
        }

        /// <summary>
        /// Not just a test: it also sets IsDisplayHarmonicColumn, which empties the harmonic text
        /// and resets the allowed range every time it is called.
        /// </summary>
        private bool DisplayHarmonicColumnForStandardParameters(Group measurementGroup)
        {
            var isHarmonic = measurementGroup.IsHarmonic();

            IsDisplayHarmonicColumn = isHarmonic;

            return isHarmonic;
        }

        /// <summary>
        /// Narrows the default range to the overlap of all components: the largest minimum and the
        /// smallest maximum. Ranges 1–50 and 2–40 give 2–40. If the overlap is empty, every number
        /// fails the range check. ByCustom keeps the defaults.
        /// </summary>
        private void GetHarmonicMinMaxForCurrentSelection(out int min, out int max)
        {
            min = DEFAULT_MIN_HARMONIC_RANGE;
            max = DEFAULT_MAX_HARMONIC_RANGE;

            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.ByChannels:
                    foreach (var availableParamsContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
                    {
                        int tmpMin;
                        int tmpMax;

                        availableParamsContainer.GetChannelHarmonicParameterMinMaxRange(_selectedParameter.Value, _selectedChannel,
                            _selectedCalculationBase.Value,
                            out tmpMin, out tmpMax);

                        if (tmpMin > min)
                        {
                            min = tmpMin;
                        }

                        if (tmpMax < max)
                        {
                            max = tmpMax;
                        }
                    }
                    break;
                case MeasurementParameterSortingType.ByFeedersNetwork:
                    foreach (var availableParamsContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
                    {
                        int tmpMin;
                        int tmpMax;

                        availableParamsContainer.GetNetworkFeederHarmonicParameterMinMaxRange(_selectedFeeder, _selectedParameter.Value, _selectedPhase.Value,
                            _selectedCalculationBase.Value,
                            out tmpMin, out tmpMax);

                        if (tmpMin > min)
                        {
                            min = tmpMin;
                        }

                        if (tmpMax < max)
                        {
                            max = tmpMax;
                        }
                    }
                    break;
            }

        }
        #endregion
        #region validation
        string IDataErrorInfo.Error
        {
            // No object-level error; only per-property errors are reported.
            get { return null; }
        }

        /// <summary>
        /// Asked by bindings for each property; every name other than HarmonicNumber yields null.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }
        private static readonly string[] ValidatedProperties = { "HarmonicNumber" };

        /// <summary>
        /// False while HarmonicNumber is empty, whitespace only, unparsable or outside the current
        /// range.
        /// </summary>
        public bool IsValid()
        {
            foreach (var id in ValidatedProperties)
            {
                if (GetValidationError(id) != null)
                {
                    return false;
                }
            }

            return true;
        }

        private string GetValidationError(string propertyName)
        {
            // Names not in ValidatedProperties are always valid.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string errorMessage = null;

            switch (propertyName)
            {
                case "HarmonicNumber":
                    {
                        errorMessage = ValidateHarmonicNumber();
                        break;
                    }
            }

            return errorMessage;
        }

        private static bool IsStringMissing(string value)
        {
            // Treats null, empty and whitespace-only text alike.
            return string.IsNullOrEmpty(value) || value.Trim() == string.Empty;
        }

        private string ValidateHarmonicNumber()
        {
            string errorMessage = null;

            // Emptiness is reported first, so blank text gets the empty-value message rather than
            // the invalid-value message.
            if (IsStringMissing(HarmonicNumber))
            {
                return VALUE_CAN_NOT_BE_EMPTY_MESSAGE;
            }

            ConvertStringToHarmonicNumber(HarmonicNumber, out errorMessage);
            return errorMessage;
        }

        /// <summary>
        /// Range check is inclusive on both ends. The returned number is meaningful only when
        /// errorMessage stays null; int.TryParse yields 0 on failure. With 0–1023, " 5" parses as 5
        /// because leading and trailing spaces are allowed, "1024" is out of range, and "abc" is
        /// invalid.
        /// </summary>
        private int ConvertStringToHarmonicNumber(string numStr, out string errorMessage)
        {
            errorMessage = null;

            int harmonicNum = -1;

            if (!int.TryParse(numStr, out harmonicNum))
            {
                errorMessage = INVALID_VALUE_MESSAGE;
            }
            else if (harmonicNum < _currentHarmonicMin || harmonicNum > _currentHarmonicMax)
            {
                errorMessage = VALUE_IS_OUT_OF_RANGE_MESSAGE;
            }

            return harmonicNum;
        }

        #endregion
        /// <summary>
        /// Triggers when current selected components are changes
        /// Clears this list, and clears feeders column based on content
        /// Refills it with new information. 
        /// </summary>
        public void OnComponentsTreeSelectionChanged(object sender, SelectionChangedArgs arg)
        {
            // Only ComponentTreeItemViewModel items count; other tree items in the event are
            // ignored.
            var componentsIDs = new HashSet<Guid>();
            foreach (var treeItem in arg.SelectedTreeItems)
            {
                var compItem = treeItem as ComponentTreeItemViewModel;
                if (compItem != null)
                {
                    componentsIDs.Add(compItem.ComponentKey);
                }
            }

            // Added joins the IDs into the current set, Reset replaces it with exactly these IDs,
            // and Removed takes them out.
            switch (arg.SelectionState)
            {
                case SelectionState.Added:
                    foreach (var compID in componentsIDs)
                    {
                        _currentSelectedComponents.Add(compID);
                    }
                    break;
                case SelectionState.Reset:
                    _currentSelectedComponents = componentsIDs;
                    break;
                case SelectionState.Removed:
                    foreach (var compID in componentsIDs)
                    {
                        _currentSelectedComponents.Remove(compID);
                    }
                    break;
            }

            // Sorting modes are chosen before the columns are built so FillSeriesColumn works with
            // the mode that fits the new selection. The chosen X and Y sources are not touched by
            // tree changes.
            SelectSortingTypeViewModel();
            if (_currentSelectedComponents.Count > 0)
            {
                FillSeriesColumn();
                IsResolutionCBVisible = true;
            }
            else
            {
                // With nothing selected the columns and the series list are emptied and the
                // resolution box hidden. The empty series list makes FillSeriesColumn rebuild it
                // on the next selection.
                ClearPreviousUserSelections();
                AvailableSeriesXY.Clear();
                IsResolutionCBVisible = false;
            }
        }
        #endregion
    }
}
