/*
 * Builds the cascading parameter-selection columns for the components currently picked on the
 * tree, and turns the final choice into measurement parameters stored per component.
 * OnComponentsTreeSelectionChanged updates the current component set and picks a sorting type.
 * That setter clears every column and rebuilds the first one from each component's
 * ComponentAvailableParametersContainer. Each later column (channel, feeder phase or custom group,
 * then base, quantity and, for harmonic groups, a range and type) is filled by a setter or
 * CollectionChanged handler of the column before it, and only items every current component offers
 * are enabled. Setting SelectedQuantity resolves the parameters and adds them to the shared
 * container and to the SelectedParameters rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Measurements;
using FENROBEX.CommonUI;
using FENROBEX.Translator;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements.Enums;
using Group = FENROBEX.Data.Measurements.Enums.Group;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.Controllers;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Events;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using System.Timers;
using System.Windows;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Client.Infrastructers.Data.Parameters;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Client.Infrastructers.Enums.MeasurementParameters;
using System.ComponentModel;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Units;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    /// <summary>
    /// Implements IDataErrorInfo so a bound view can validate HarmonicRange. All column
    /// collections, their change handlers and the harmonic options are created in the constructor
    /// before any tree selection arrives, because every fill method and handler expects them to
    /// exist.
    /// </summary>
    public class SelectParametersViewModel : BaseNamedViewModel, ISelectParameters, IDataErrorInfo
    {
        #region Constants

        /// <summary>
        /// Bounds of the harmonic number range used when the harmonic column is hidden or the
        /// sorting type is custom; GetHarmonicMinMaxForCurrentSelection starts from these and only
        /// narrows them.
        /// </summary>
        private const int DEFAULT_MIN_HARMONIC_RANGE = 0;
        private const int DEFAULT_MAX_HARMONIC_RANGE = 1023;

        /// <summary>
        /// Delay before the first focus request on each search field; later requests toggle the
        /// focus flag straight away.
        /// </summary>
        protected const int DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS = 200;

        #endregion

        #region Private fields

        private readonly string HARMONIC_RANGE_ERROR_MESSAGE = TranslationManager.
            Instance.TranslateOrSetDefault("Investigation_HarmonicsIvalidRangeCaption",
            "Range must be a number or a range (e.g 0-25)");

        private readonly string HARMONIC_RANGE_CAN_NOT_BE_EMPTY_MESSAGE = TranslationManager.
            Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_Msg_HarmonicRangeCanNotBeEmpty",
            "Range can't be empty");

        /// <summary>
        /// Appended to the lower harmonic bound to form the default range text, so a lower bound of
        /// 2 gives HarmonicRange "2-25" and a lower bound of 0 gives "0-25".
        /// </summary>
        private readonly string DEFAULT_HARMONIC_DISPLAY_MAX = "-25";

        private MeasurementParameterSortingType _selectedMeasurementParameterSortingType;

        /// <summary>
        /// Wizard-wide data read throughout: chart type, resolution, selected components, server
        /// URLs, component names and each component's available-parameters container.
        /// </summary>
        private AddInvestigationDataSource _addInvestigationDataSource;
        private Group? _selectedParameter;
        private string _selectedCustomGroup;
        private QuantityType? _selectedQuantity;
        private uint _selectedFeeder;
        /// <summary>
        /// Backs IsCurrentSelectedComponentsHasAtMostOneFeeder; the feeder fill sets it false only
        /// when more than one feeder is listed.
        /// </summary>
        private bool _isCurrentSelectedComponentsHasAtMostOneFeeder;
        private bool _isDisplayHarmonicColumn;
        /// <summary>
        /// Null means no harmonic type was chosen; AddSelectedParameters then treats it as
        /// EvenAndOdd and keeps every number in the range.
        /// </summary>
        private HarmonicSelectionType? _selectedHarmonicSelectionType;
        /// <summary>
        /// Current allowed harmonic range; ConvertStringToHarmonicNumber rejects numbers outside
        /// [_currentHarmonicMin, _currentHarmonicMax]. Both are reassigned by the
        /// IsDisplayHarmonicColumn setter.
        /// </summary>
        private int _currentHarmonicMin;
        private int _currentHarmonicMax = 1023;

        /// <summary>
        /// Maps each parameter/quantity/feeder/component key to its row in SelectedParameters, so a
        /// key already shown is skipped and UnselectParameter can find its row again.
        /// </summary>
        private Dictionary<MeasurementParamBaseWithQuantity, SelectedParameterViewModel> _selectedParameters;
        /// <summary>
        /// Component IDs currently selected on the tree; every fill method compares its counts
        /// against the size of this set to decide which items are enabled.
        /// </summary>
        private HashSet<Guid> _currentSelectedComponents;
        /// <summary>
        /// Search texts for the parameter groups and custom groups; text equal to the watermark
        /// counts as no filter.
        /// </summary>
        private string _filter;
        private string _customGroupsFilter;

        /// <summary>
        /// One-shot flags: the first focus request for each search box goes through a timer, later
        /// ones set the flag directly.
        /// </summary>
        private bool _isFirstTimeFocus = true;
        private bool _isFocused;
        private System.Timers.Timer _isFocusTimer;
        /// <summary>
        /// Dispatcher of the thread that ran the constructor; the focus timer callbacks run on
        /// other threads and use it to set the focus flags back on that thread.
        /// </summary>
        private Dispatcher _dispatcher;

        private bool _isCustomFirstTimeFocus = true;
        private bool _isCustomFocused;
        private System.Timers.Timer _isCustomFocusTimer;

        private IInvestigationService _investigationService;

        /// <summary>
        /// Parameters chosen per component: either reused from the data source or created in the
        /// constructor. GetSelectedParameters returns it, and SetSelectedParameters rebuilds the
        /// right panel from it.
        /// </summary>
        private ComponentsWithSelectedParametersContainer _selectedComponentsWithSelectedParameters;
        private readonly string FILTER_WATERMARK_MSG = TranslationManager.Instance.
            TranslateOrSetDefault("Investigation_Wizard_SelectParameters_Msg_FilterWatermark", "Search...");

        /// <summary>
        /// Passed by the sorting-type setter to SetSelectedParameters, where true forces rows to be
        /// rebuilt even for keys already in _selectedParameters.
        /// </summary>
        private bool _onCompSelected  = false;

        #endregion

        #region Constructor
        /// <summary>
        /// Only the investigation service and the data source are kept; the event aggregator,
        /// logger and dialog controller are accepted but not stored.
        /// </summary>
        public SelectParametersViewModel(
            IEventAggregator eventAggregator,
            IInvestigationService investigationService,
            ILoggerFacade logger,
            IInvestigationDialogController investigationDialogController,
            AddInvestigationDataSource addInvestigationDataSource
            ):base(string.Empty)
        {
            _addInvestigationDataSource = addInvestigationDataSource;
            _investigationService = investigationService;

            // A container already held by the data source is reused so earlier selections stay;
            // otherwise a new one is seeded with the Guid in Item2 of each selected component
            // tuple.
            if (_addInvestigationDataSource.SelectedParametersPerComponent == null)
            {
                List<Guid> currentSelectedComponents = _addInvestigationDataSource.SelectedComponents.
                        Select(x => x.Item2).ToList();

                _selectedComponentsWithSelectedParameters = new ComponentsWithSelectedParametersContainer(currentSelectedComponents);
            }
            else
            {
                _selectedComponentsWithSelectedParameters = _addInvestigationDataSource.SelectedParametersPerComponent;
            }

            _dispatcher = Dispatcher.CurrentDispatcher;
            _selectedParameters = new Dictionary<MeasurementParamBaseWithQuantity, SelectedParameterViewModel>();

            AvailableParameters = new ObservableCollection<ValueAndDescription<Group>>();

            AvailableChannels = new ObservableCollection<ValueAndDescription<uint>>();

            SelectedChannels = new ObservableCollection<ValueAndDescription<uint>>();
            // The Selected* handlers are hooked before anything can add items, because every add
            // into these lists drives the next column.
            SelectedChannels.CollectionChanged += SelectedChannels_CollectionChanged;

            AvailableCustomGroups = new ObservableCollection<ValueAndDescription<string>>();

            AvailableBases = new ObservableCollection<ValueAndDescription<CalculationBase>>();

            SelectedBases = new ObservableCollection<ValueAndDescription<CalculationBase>>();
            SelectedBases.CollectionChanged += SelectedBases_CollectionChanged;

            AvailableQuantities = new ObservableCollection<ValueAndDescription<QuantityType>>();

            AvailableFeeders = new ObservableCollection<ValueAndDescription<uint>>();

            AvailablePhases = new ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>>();
            SelectedPhases = new ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>>();
            SelectedPhases.CollectionChanged += SelectedPhases_CollectionChanged;

            SelectedParameters = new ObservableCollection<SelectedParameterViewModel>();

            // The view invokes this with the clicked harmonic type, or null; the handler stores it
            // and refills the quantity column.
            SelectedHarmonicSelectionTypeCommand = new DelegateCommand<Nullable<HarmonicSelectionType>>(SelectedHarmonicSelectionTypeCommandHandler);

            ClearAllItemsCommand = new DelegateCommand(() =>
            {
                ClearAllParametersForSelectedComponentsOnTree();
            });

            _currentSelectedComponents = new HashSet<Guid>();

            // Assigned to the field rather than the property so that no rebuild runs before any
            // component is selected.
            _selectedMeasurementParameterSortingType = MeasurementParameterSortingType.NetworkFeeder;
            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;

            InitMeasurementParameterSortingTypes();
            // Besides building the four options, this sets IsDisplayHarmonicColumn to false
            // through SetHarmonicOptionsToDefault, which resets the range to 0–1023 and
            // HarmonicRange to "0-25".
            InitHarmonicOptions();
        }
        #endregion

        #region Public properties

        /// <summary>
        /// True when the per-component container holds no parameters for any component.
        /// </summary>
        public bool IsSelectedParametersEmpty
        {
            get
            {
                return _selectedComponentsWithSelectedParameters.IsEmpty;
            }
        }

        /// <summary>
        /// Built once in the constructor; SelectSortingTypeViewModel later enables or disables each
        /// entry and picks one.
        /// </summary>
        public ObservableCollection<MeasurementParameterSortingTypeViewModel> MeasurementParameterSortingTypes { get; private set; }

        /// <summary>
        /// Every assignment, even of the same value, clears all columns, rebuilds them for the new
        /// sorting type, re-syncs the right panel from the container and moves focus to the
        /// matching search box.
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
                SetDataAccordingMeasurementParameterSortingType(_onCompSelected);
                RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                RaisePropertyChanged("FilteredAvailableParameters");
                RaisePropertyChanged("FilteredCustomGroups");
                SetParametersSearchFealdFocus();
            }
        }

        /// <summary>
        /// Unfiltered parameter groups of the first column. The channel and feeder builders fill
        /// it; custom mode uses AvailableCustomGroups instead.
        /// </summary>
        public ObservableCollection<ValueAndDescription<Group>> AvailableParameters { get; set; }

        public IEnumerable<ValueAndDescription<Group>> FilteredAvailableParameters
        {
            get
            {
                // Before any text is entered, the box holds the watermark (or no text yet) and the
                // whole list is shown.
                if (string.IsNullOrEmpty(_filter) || _filter.Equals(FilterWatermark))
                    return AvailableParameters;
                // Matches anywhere in the description, ignoring case, so filter "ab" keeps both
                // "Abc" and "xAB". A new list is returned each time, which is why setters raise
                // FilteredAvailableParameters by name.
                return AvailableParameters.Where(param => param.Description.IndexOf(_filter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }

        public string Filter
        {
            get
            {
                return _filter;
            }
            // Leading spaces are dropped and inner whitespace runs become one space, so "  a   b"
            // is stored as "a b". The watermark text itself does not refresh the list.
            set
            {
                _filter = value;
                if (!string.IsNullOrEmpty(_filter))
                {
                    _filter = _filter.TrimStart();
                    _filter = Regex.Replace(_filter, @"\s+", " ");
                }

                if (!_filter.Equals(FilterWatermark))
                    RaisePropertyChanged("FilteredAvailableParameters");
            }
        }

        public string CustomGroupsFilter
        {
            get { return _customGroupsFilter; }
            // Unlike Filter, the custom text is stored exactly as typed, without trimming or
            // collapsing spaces.
            set
            {
                _customGroupsFilter = value;
                if (!_customGroupsFilter.Equals(FilterWatermark))
                    RaisePropertyChanged("FilteredCustomGroups");
            }
        }

        public string FilterWatermark
        {
            get { return FILTER_WATERMARK_MSG; }
        }

        /// <summary>
        /// Choosing a group fills the next column for the active sorting type: phases in feeder
        /// mode and channels in channel mode. Custom mode goes through SelectedCustomGroup instead.
        /// Setting null empties every column below and resets the harmonic options.
        /// </summary>
        public Group? SelectedParameter
        {
            get { return _selectedParameter; }
            set
            {
                try
                {
                    _selectedParameter = value;
                    if (_selectedParameter != null)
                    {
                        switch (SelectedMeasurementParameterSortingType)
                        {
                            case MeasurementParameterSortingType.NetworkFeeder:
                                if (DisplayPhaseColumn())
                                    FillPhasesColumnSortedByFeederNetwork();
                                break;
                            case MeasurementParameterSortingType.Channel:
                                FillChannelsColumnSortedByChannel();
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        AvailableChannels.Clear();
                        SelectedChannels.Clear();
                        AvailableBases.Clear();
                        SelectedBases.Clear();
                        AvailableQuantities.Clear();
                        SetHarmonicOptionsToDefault();
                        AvailablePhases.Clear();
                        SelectedPhases.Clear();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Showing the column narrows the allowed range to what every current component, channel or
        /// phase and base supports. Hiding it restores 0–1023. Either way HarmonicRange is reset
        /// from the new lower bound, e.g. a lower bound of 1 gives "1-25".
        /// </summary>
        public bool IsDisplayHarmonicColumn
        {
            get { return _isDisplayHarmonicColumn; }
            set
            {
                _isDisplayHarmonicColumn = value;
                RaisePropertyChanged("IsDisplayHarmonicColumn");
                if (_isDisplayHarmonicColumn)
                    GetHarmonicMinMaxForCurrentSelection(out _currentHarmonicMin, out _currentHarmonicMax);
                else
                {
                    _currentHarmonicMin = DEFAULT_MIN_HARMONIC_RANGE;
                    _currentHarmonicMax = DEFAULT_MAX_HARMONIC_RANGE;
                }

                // HarmonicRange is a plain auto-property whose setter raises nothing, so the
                // change is raised on the next line.
                HarmonicRange = _currentHarmonicMin + DEFAULT_HARMONIC_DISPLAY_MAX;
                RaisePropertyChanged("HarmonicRange");
            }
        }

        public ChartDisplayType ChartType
        {
            get { return _addInvestigationDataSource.ChartType; }
        }

        public ObservableCollection<OptionViewModel<HarmonicSelectionType>> HarmonicSelectionOptions { get; set; }
        public DelegateCommand<Nullable<HarmonicSelectionType>> SelectedHarmonicSelectionTypeCommand { get; private set; }

        /// <summary>
        /// Text such as "1,3,5-9" that GetHarmonicHumbers parses when harmonic parameters are
        /// added, and that the IDataErrorInfo indexer validates.
        /// </summary>
        public string HarmonicRange { get; set; }

        public ObservableCollection<ValueAndDescription<uint>> AvailableChannels { get; set; }
        public ObservableCollection<ValueAndDescription<uint>> SelectedChannels { get; set; }

        /// <summary>
        /// Adding a channel resets the base, quantity and harmonic columns. DisplayBasedOnColumn is
        /// evaluated before the sorting-type test, so for charts that hide the based-on column it
        /// adds the fixed base here, and that add fires SelectedBases_CollectionChanged.
        /// </summary>
        private void SelectedChannels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    AvailableBases.Clear();
                    SelectedBases.Clear();
                    AvailableQuantities.Clear();
                    SetHarmonicOptionsToDefault();
                    if (DisplayBasedOnColumn() &&
                        SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.Channel)
                        FillBasedOnColumnSortedByChannel();
                    break;

                // Reset comes from Clear(), for example when the group changes. Only Add and Reset
                // are handled; other changes leave the lower columns as they are.
                case NotifyCollectionChangedAction.Reset:
                    AvailableBases.Clear();
                    SelectedBases.Clear();
                    AvailableQuantities.Clear();
                    SetHarmonicOptionsToDefault();
                    break;
            }
        }

        public ObservableCollection<ValueAndDescription<string>> AvailableCustomGroups { get; set; }

        public IEnumerable<ValueAndDescription<string>> FilteredCustomGroups
        {
            get
            {
                if (string.IsNullOrEmpty(_customGroupsFilter) || _customGroupsFilter.Equals(FilterWatermark))
                    return AvailableCustomGroups;
                // Same case-insensitive substring match as FilteredAvailableParameters, applied to
                // the translated custom group descriptions.
                return AvailableCustomGroups.Where(param => param.Description.IndexOf(_customGroupsFilter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }

        /// <summary>
        /// A non-empty name clears the chosen bases and, in custom mode with the based-on column
        /// shown, lists the bases the group offers. Null or empty empties the base and quantity
        /// columns. DisplayBasedOnColumn runs first and may itself add a fixed base.
        /// </summary>
        public string SelectedCustomGroup
        {
            get { return _selectedCustomGroup; }
            set
            {
                _selectedCustomGroup = value;
                if (!string.IsNullOrEmpty(_selectedCustomGroup))
                {
                    SelectedBases.Clear();

                    if (DisplayBasedOnColumn() &&
                        SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.Custom)
                        FillBasedOnColumnSortedByCustomGroup();
                }
                else
                {
                    AvailableBases.Clear();
                    SelectedBases.Clear();
                    AvailableQuantities.Clear();
                }
            }
        }

        public ObservableCollection<ValueAndDescription<CalculationBase>> AvailableBases { get; set; }
        public ObservableCollection<ValueAndDescription<CalculationBase>> SelectedBases { get; set; }

        /// <summary>
        /// Adding a base resets the quantity and harmonic columns. Outside custom mode, a harmonic
        /// group on a harmonic-capable chart stops here with the harmonic column shown; the
        /// quantities are listed later, when SelectedHarmonicSelectionTypeCommandHandler receives a
        /// harmonic type.
        /// </summary>
        private void SelectedBases_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    //unbind the SelectedBases list from AvailableQuantitis so they can both hold the same value;
                    AvailableQuantities.Clear();
                    SetHarmonicOptionsToDefault();

                    // Custom is tested first, so _selectedParameter.Value, which can be null in
                    // the custom view, is not read there.
                    if (SelectedMeasurementParameterSortingType != MeasurementParameterSortingType.Custom &&
                        DisplayHarmonicColumnForStandardParameters(_selectedParameter.Value))
                        break;
                    // For charts that hide the quantity column, DisplayQuantityColumn sets
                    // SelectedQuantity itself, which adds the parameters at once; for the others,
                    // the matching fill lists the quantities to choose from.
                    if (DisplayQuantityColumn())
                        switch (SelectedMeasurementParameterSortingType)
                        {
                            case MeasurementParameterSortingType.Channel:
                                FillQuantityColumnSortedByChannel();
                                break;
                            case MeasurementParameterSortingType.NetworkFeeder:
                                FillQuantityColumnSortedByFeederNetwork();
                                break;
                            case MeasurementParameterSortingType.Custom:
                                FillQuantityColumnSortedByCustom();
                                break;
                            default:
                                break;
                        }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    AvailableQuantities.Clear();
                    SetHarmonicOptionsToDefault();
                    break;
            }
        }

        public ObservableCollection<ValueAndDescription<QuantityType>> AvailableQuantities { get; set; }

        /// <summary>
        /// Setting a quantity is the step that adds parameters: the matching SetSelected* method
        /// resolves one parameter per selected channel or phase and base. Setting null only stores
        /// it. Setting the same quantity again reruns the add, and keys already present are
        /// skipped.
        /// </summary>
        public QuantityType? SelectedQuantity
        {
            get { return _selectedQuantity; }
            set
            {
                _selectedQuantity = value;
                if (_selectedQuantity != null)
                {
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.Channel:
                            SetSelectedParameterSortedByChannel();
                            break;
                        case MeasurementParameterSortingType.NetworkFeeder:
                            SetSelectedParameterSortedByFeederNetwork();
                            break;
                        case MeasurementParameterSortingType.Custom:
                            SetSelectedParametersSortedByCustom();
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public ObservableCollection<ValueAndDescription<uint>> AvailableFeeders { get; set; }

        /// <summary>
        /// A new feeder rebuilds the parameter list, clears the columns below it and refocuses the
        /// search box, but only in feeder mode.
        /// </summary>
        public uint SelectedFeeder
        {
            get { return _selectedFeeder; }
            set
            {
                _selectedFeeder = value;
                switch (SelectedMeasurementParameterSortingType)
                {
                    case MeasurementParameterSortingType.NetworkFeeder:
                        BuildAvailableParametersSortedByNetworkFeeder();
                        SetParametersSearchFealdFocus();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Set true by ClearPreviousUserSelections and by the feeder fill when at most one feeder
        /// is listed, and false when several are.
        /// </summary>
        public bool IsCurrentSelectedComponentsHasAtMostOneFeeder
        {
            get
            {
                return _isCurrentSelectedComponentsHasAtMostOneFeeder;
            }
            set
            {
                _isCurrentSelectedComponentsHasAtMostOneFeeder = value;
                RaisePropertyChanged("IsCurrentSelectedComponentsHasAtMostOneFeeder");
            }
        }

        public ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>> AvailablePhases { get; set; }
        public ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>> SelectedPhases { get; set; }

        /// <summary>
        /// Mirrors the channel handler for feeder mode: adding a phase resets the lower columns
        /// and, with the based-on column shown, lists the bases for all selected phases.
        /// </summary>
        private void SelectedPhases_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    AvailableBases.Clear();
                    SelectedBases.Clear();
                    AvailableQuantities.Clear();
                    SetHarmonicOptionsToDefault();
                    if (DisplayBasedOnColumn())
                        switch (SelectedMeasurementParameterSortingType)
                        {
                            case MeasurementParameterSortingType.NetworkFeeder:
                                FillBasedOnColumnSortedByFeederNetwork();
                                break;
                            default:
                                break;
                        }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    AvailableBases.Clear();
                    SelectedBases.Clear();
                    AvailableQuantities.Clear();
                    SetHarmonicOptionsToDefault();
                    break;
            }
        }


        public DelegateCommand ClearAllItemsCommand { get; private set; }

        /// <summary>
        /// Rows of the right-hand panel, kept in step with _selectedParameters by
        /// AddSelectedParameter, SetSelectedParameters, UnselectParameter and the clear command.
        /// </summary>
        public ObservableCollection<SelectedParameterViewModel> SelectedParameters { get; set; }

        public bool IsFocused
        {
            get { return _isFocused; }
            set
            {
                _isFocused = value;
                RaisePropertyChanged("IsFocused");
            }
        }

        public bool IsCustomFocused
        {
            get { return _isCustomFocused; }
            set
            {
                _isCustomFocused = value;
                RaisePropertyChanged("IsCustomFocused");
            }
        }
        #endregion
        public object GetSelectedParameters()
        {
            return _selectedComponentsWithSelectedParameters;
        }

        /// <summary>
        /// Looks up each current component in the data source's map and skips those without an
        /// entry. Order follows the HashSet, so callers that take First() get one component's
        /// container, not a chosen one. A new list is built on every call.
        /// </summary>
        public IEnumerable<ComponentAvailableParametersContainer> GetAvailableParametersContainersForCurrentSelectedComponents()
        {
            List<ComponentAvailableParametersContainer> resList = new List<ComponentAvailableParametersContainer>();
            foreach (var x in _currentSelectedComponents)
            {
                ComponentAvailableParametersContainer componentAvailableParametersContainer;
                if (_addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters.TryGetValue(x, out componentAvailableParametersContainer))
                    resList.Add(componentAvailableParametersContainer);
            }
            return resList;
        }


        #region Sorting types handling methods

        /// <summary>
        /// Set the available Sorting types options according standard, channels and feeder network
        /// </summary>
        private void InitMeasurementParameterSortingTypes()
        {
            // The order added here is the order SelectSortingTypeViewModel walks: feeder network,
            // then channel, then custom.
            MeasurementParameterSortingTypes = new ObservableCollection<MeasurementParameterSortingTypeViewModel>();

            MeasurementParameterSortingTypeViewModel measurementParameterSortingTypeViewModel;

            measurementParameterSortingTypeViewModel = new MeasurementParameterSortingTypeViewModel(
                    EnumHelper.Description(MeasurementParameterSortingType.NetworkFeeder),
                    ToolBarLocation.Top,
                    MeasurementParameterSortingType.NetworkFeeder);

            MeasurementParameterSortingTypes.Add(measurementParameterSortingTypeViewModel);

            measurementParameterSortingTypeViewModel = new MeasurementParameterSortingTypeViewModel(
                    EnumHelper.Description(MeasurementParameterSortingType.Channel),
                    ToolBarLocation.Center,
                    MeasurementParameterSortingType.Channel);

            MeasurementParameterSortingTypes.Add(measurementParameterSortingTypeViewModel);

            measurementParameterSortingTypeViewModel = new MeasurementParameterSortingTypeViewModel(
                    EnumHelper.Description(MeasurementParameterSortingType.Custom),
                    ToolBarLocation.Bottom,
                    MeasurementParameterSortingType.Custom);

            MeasurementParameterSortingTypes.Add(measurementParameterSortingTypeViewModel);
        }

        /// <summary>
        /// Set the data in the panel according measurementParameterSortingType type
        /// </summary>
        /// <param name="onCompSelected"></param>
        private void SetDataAccordingMeasurementParameterSortingType(bool onCompSelected)
        {
            // Clearing first keeps items of the previous sorting type out of the rebuild. The
            // right panel is then refreshed from the container, which this clearing leaves
            // untouched.
            ClearPreviousUserSelections();
            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.Channel:
                    BuildAvailableParametersSortedByChannel();
                    break;
                // In feeder mode the first column is the feeder list, and its fill also builds the
                // parameter list for the feeder it chooses.
                case MeasurementParameterSortingType.NetworkFeeder:
                    FillFeederColumnSortedByNetworkFeeder();
                    break;
                case MeasurementParameterSortingType.Custom:
                    BuidAvailableParametersSortedByCustom();
                    break;
            }

            SetSelectedParameters(onCompSelected); // for refreshing screen with the selected parameters
        }

        /// <summary>
        /// Empties every left-hand column and resets the harmonic options and the feeder flag; the
        /// chosen parameters in the right panel and in the container are kept.
        /// </summary>
        private void ClearPreviousUserSelections()
        {
            AvailableParameters.Clear();

            AvailableChannels.Clear();
            SelectedChannels.Clear();
            AvailableBases.Clear();
            SelectedBases.Clear();
            AvailableQuantities.Clear();
            AvailableFeeders.Clear();
            AvailablePhases.Clear();
            SelectedPhases.Clear();
            AvailableCustomGroups.Clear();
            SetHarmonicOptionsToDefault();

            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;

            // AvailableParameters is changed in place, but listeners of the derived filtered list
            // are told only through this notification.
            RaisePropertyChanged("FilteredAvailableParameters");
        }


        /// <summary>
        /// Chcek if the quantity column should be present according to the chart type.
        /// By default this column will be present unless some charts will request to hide it
        /// </summary>
        /// <returns>True if the column should be displayed</returns>
        /// 
        private bool DisplayQuantityColumn()
        {
            // Besides answering, this sets SelectedQuantity for each chart type that hides the
            // column, which at once runs the add path of the current sorting type. Callers
            // therefore reach it only after the channel or phase and the base are chosen. Any
            // other chart type returns true and leaves the quantity untouched.
            bool isDisplayQuantityColumn = true;

            switch (_addInvestigationDataSource.ChartType)
            {
                case ChartDisplayType.AccumulatedScatterPlot:
                    isDisplayQuantityColumn = false;
                    SelectedQuantity = QuantityType.Magnitude;
                    break;
                case ChartDisplayType.DisplayBasedOnHarmonic:
                    isDisplayQuantityColumn = false;
                    SelectedQuantity = QuantityType.Actual;
                    break;
                case ChartDisplayType.LineHarmonicSingleChart:
                    isDisplayQuantityColumn = false;
                    SelectedQuantity = QuantityType.Magnitude;
                    break;
                //if wave form selected we need Magintude values for Voltage and Current
                case ChartDisplayType.WavePlot:
                    isDisplayQuantityColumn = false;
                    SelectedQuantity = QuantityType.Magnitude;
                    break;
                case ChartDisplayType.HarmonicLine:
                    isDisplayQuantityColumn = false;
                    SelectedQuantity = QuantityType.Percent;
                    break;
                case ChartDisplayType.RecurringChannels:
                    isDisplayQuantityColumn = false;
                    SelectedQuantity = QuantityType.Phasor;
                    break;
                case ChartDisplayType.EpisodeScatterPlot:
                    isDisplayQuantityColumn = false;
                    SelectedQuantity = QuantityType.Percent;
                    break;
                case ChartDisplayType.PockerPlot:
                    isDisplayQuantityColumn = false;
                    SelectedQuantity = QuantityType.Magnitude;
                    break;
            }
            return isDisplayQuantityColumn;
        }

        /// <summary>
        /// Chcek if the based-on column should be display according to the chart type.
        /// By default this column will be displayed unless some charts will request to hide it
        /// </summary>
        /// <returns></returns>
        private bool DisplayBasedOnColumn()
        {
            // Charts that hide the column get a fixed base added to SelectedBases here: Fund for
            // two of them, Sequential for four, Native for PockerPlot, and Sequential for four
            // more when the workspace calculation mode is sequential. Each add fires
            // SelectedBases_CollectionChanged, which goes on to list or set the quantity.
            bool isDisplayBasedOnColumn = true;
            switch (ChartType)
            {
                case ChartDisplayType.DisplayBasedOnHarmonic:
                    isDisplayBasedOnColumn = false;
                    var basedOnViewModel = new ValueAndDescription<CalculationBase>();
                    basedOnViewModel.Value = CalculationBase.Fund;
                    basedOnViewModel.Description = EnumHelper.Description(CalculationBase.Fund);
                    basedOnViewModel.IsEnabled = true;
                    SelectedBases.Add(basedOnViewModel);
                    break;
                case ChartDisplayType.WavePlot:
                    isDisplayBasedOnColumn = false;
                    var basedOnViewModel1 = new ValueAndDescription<CalculationBase>();
                    basedOnViewModel1.Value = CalculationBase.Fund;
                    basedOnViewModel1.Description = EnumHelper.Description(CalculationBase.Fund);
                    basedOnViewModel1.IsEnabled = true;
                    SelectedBases.Add(basedOnViewModel1);
                    break;
                case ChartDisplayType.RecurringChannels:
                case ChartDisplayType.HarmonicPolygon:
                case ChartDisplayType.EpisodeScatterPlot:
                case ChartDisplayType.LineHarmonicSingleChart:
                    isDisplayBasedOnColumn = false;
                    var basedOnViewModel2 = new ValueAndDescription<CalculationBase>();
                    basedOnViewModel2.Value = CalculationBase.Sequential;
                    basedOnViewModel2.Description = EnumHelper.Description(CalculationBase.Sequential);
                    basedOnViewModel2.IsEnabled = true;
                    SelectedBases.Add(basedOnViewModel2);
                    break;
                case ChartDisplayType.PockerPlot:
                    isDisplayBasedOnColumn = false;
                    var basedOnViewModel5 = new ValueAndDescription<CalculationBase>();
                    basedOnViewModel5.Value = CalculationBase.Native;
                    basedOnViewModel5.Description = EnumHelper.Description(CalculationBase.Fund);
                    basedOnViewModel5.IsEnabled = true;
                    SelectedBases.Add(basedOnViewModel5);
                    break;
                case ChartDisplayType.ExtraPolygon:
                case ChartDisplayType.Harmonics:
                case ChartDisplayType.ExtraPolygonLine:
                case ChartDisplayType.Line:
                    //hide the based on column if the based on is sequential
                    if (FENROBEXClientWorkspace.Instance.InvestigationSettings.CalculationBaseMode == CalculationBaseMode.Sequential)
                    {
                        isDisplayBasedOnColumn = false;
                        var basedOnViewModel3 = new ValueAndDescription<CalculationBase>();
                        basedOnViewModel3.Value = CalculationBase.Sequential;
                        basedOnViewModel3.Description = EnumHelper.Description(CalculationBase.Sequential);
                        basedOnViewModel3.IsEnabled = true;
                        SelectedBases.Add(basedOnViewModel3);
                    }
                    break;
                case ChartDisplayType.Changeble:
                case ChartDisplayType.RecrSummationScatterPlot:
                    break;
            }

            return isDisplayBasedOnColumn;
        }


        /// <summary>
        /// Enables each sorting type that has parameters for the current components and selects
        /// one: feeder network if it has any, otherwise channel, otherwise custom. Each assignment
        /// to SelectedMeasurementParameterSortingType rebuilds all columns. If no type qualifies,
        /// the columns stay empty after the initial clear.
        /// </summary>
        private void SelectSortingTypeViewModel()
        {
            bool isSelected = false;

            ClearPreviousUserSelections();

            foreach (MeasurementParameterSortingTypeViewModel sortingTypeViewModel in MeasurementParameterSortingTypes)
            {
                switch (sortingTypeViewModel.SortingType)
                {
                    case MeasurementParameterSortingType.Channel:
                        if (IsChannelsParametersExist())
                        {
                            sortingTypeViewModel.IsEnabled = true;
                            if (!isSelected)
                            {
                                isSelected = true;
                                SelectedMeasurementParameterSortingType = sortingTypeViewModel.SortingType;
                            }
                        }
                        else
                            sortingTypeViewModel.IsEnabled = false;
                        break;
                    case MeasurementParameterSortingType.NetworkFeeder:
                        if (IsNetworkFeederParametersExist())
                        {
                            isSelected = true;
                                sortingTypeViewModel.IsEnabled = true;
                                SelectedMeasurementParameterSortingType = sortingTypeViewModel.SortingType;
                        }
                        else
                            sortingTypeViewModel.IsEnabled = false;
                        break;
                    case MeasurementParameterSortingType.Custom:
                        // Custom is disabled for these two charts whatever custom parameters the
                        // components hold.
                        if (_addInvestigationDataSource.ChartType == ChartDisplayType.DisplayBasedOnHarmonic ||
                            _addInvestigationDataSource.ChartType == ChartDisplayType.LineHarmonicSingleChart)
                        {
                            sortingTypeViewModel.DisplayName = EnumHelper.Description(MeasurementParameterSortingType.Custom);
                            sortingTypeViewModel.IsEnabled = false;
                        }
                        else
                        {
                            int numbOfCustomParams = GetNumberOfCustomParameters();
                            sortingTypeViewModel.DisplayName = EnumHelper.Description(MeasurementParameterSortingType.Custom);

                            // Enabled when at least one distinct custom group name is left after
                            // the chart-type filter.
                            sortingTypeViewModel.IsEnabled = numbOfCustomParams > 0 ? true : false;

                            if ((numbOfCustomParams > 0) && !isSelected)
                            {
                                SelectedMeasurementParameterSortingType = sortingTypeViewModel.SortingType;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        #region Channels methods

        /// <summary>
        /// Indicates if the components in components tree contains at least one channel parameter
        /// </summary>
        /// <returns></returns>
        private bool IsChannelsParametersExist()
        {
            // Stops at the first container that reports channel parameters for the chart type;
            // false when no current component has a container.
            foreach (var availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                if (availableParametersContainer.IsChannelParametersExist(_addInvestigationDataSource.ChartType))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Joins the channel groups of every current component, filtered for the chart type, and
        /// counts each group. Each group is listed once and enabled only when its count equals the
        /// number of current components: with 3 components and a group offered by 2, the count 2 ≠
        /// 3 leaves it disabled.
        /// </summary>
        private void BuildAvailableParametersSortedByChannel()
        {
            IEnumerable<Group> groups = new List<Group>();

            foreach (var availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var tmpGroup = availableParametersContainer.GetSupportedChannelParametersGroups(_addInvestigationDataSource.ChartType);
                tmpGroup = CommonChartUtils.FilterMeasurementGroupsByChartType(_addInvestigationDataSource.ChartType, tmpGroup);

                if (tmpGroup != null)
                    groups = groups.Concat(tmpGroup);
            }

            var groupWithCounts = new Dictionary<Group, int>();

            foreach (var x in groups)
            {
                if (groupWithCounts.ContainsKey(x))
                    groupWithCounts[x]++;
                else
                    groupWithCounts[x] = 1;
            }

            List<Group> groupList = new List<Group>(groupWithCounts.Keys);
            groupList.Sort((Group x, Group y) => { return EnumHelper.Description(x).CompareTo(EnumHelper.Description(y)); });

            foreach (Group group in groupList)
            {
                var availableParamViewModel = new ValueAndDescription<Group>();
                availableParamViewModel.Value = group;
                availableParamViewModel.Description = EnumHelper.Description(group);
                availableParamViewModel.IsEnabled = groupWithCounts[group] == _currentSelectedComponents.Count;
                AvailableParameters.Add(availableParamViewModel);
            }
        }

        /// <summary>
        /// Lists (channel number, name) pairs for the chosen group across current components. Tuple
        /// equality compares both items, so the same number under two names counts as two entries.
        /// A pair is enabled only when every component reports it.
        /// </summary>
        private void FillChannelsColumnSortedByChannel()
        {
            AvailableChannels.Clear();
            SelectedChannels.Clear();
            AvailableBases.Clear();
            SelectedBases.Clear();
            AvailableQuantities.Clear();
            SetHarmonicOptionsToDefault();

            IEnumerable<Tuple<uint, string>> channelNumbersAndNames = new List<Tuple<uint, string>>();
            foreach (var availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var tmpChannelNumbersAndNamesp = availableParametersContainer.
                            GetSupportedChannelParametersByGroup(_selectedParameter.Value, _addInvestigationDataSource.ChartType);

                if (tmpChannelNumbersAndNamesp != null)
                    channelNumbersAndNames = channelNumbersAndNames.Concat(tmpChannelNumbersAndNamesp);
            }
            var channelNumbersAndNamesWithCounts = new Dictionary<Tuple<uint, string>, int>();
            foreach (var x in channelNumbersAndNames)
            {
                if (channelNumbersAndNamesWithCounts.ContainsKey(x))
                    channelNumbersAndNamesWithCounts[x]++;
                else
                    channelNumbersAndNamesWithCounts[x] = 1;
            }

            List<Tuple<uint, string>> tupleList = new List<Tuple<uint, string>>(channelNumbersAndNamesWithCounts.Keys);
            // Sorted by channel name, not by number.
            tupleList.Sort((Tuple<uint, string> x, Tuple<uint, string> y) => { return x.Item2.CompareTo(y.Item2); });

            foreach (Tuple<uint, string> channelNumberAndName in tupleList)
            {
                var availableParamViewModel = new ValueAndDescription<uint>();
                availableParamViewModel.Value = channelNumberAndName.Item1;
                availableParamViewModel.Description = channelNumberAndName.Item2;

                //if duplicate
                availableParamViewModel.IsEnabled = channelNumbersAndNamesWithCounts[channelNumberAndName] == _currentSelectedComponents.Count;
                AvailableChannels.Add(availableParamViewModel);
            }
        }

        /// <summary>
        /// Each container is asked once per selected channel, so the enabling target is components
        /// × channels: 2 components and 3 channels need a base to be reported 6 times.
        /// </summary>
        private void FillBasedOnColumnSortedByChannel()
        {
            AvailableBases.Clear();
            SelectedBases.Clear();
            AvailableQuantities.Clear();

            IEnumerable<CalculationBase> calculationBases = new List<CalculationBase>();
            foreach (var availableParamViewModel in SelectedChannels)
            {
                foreach (var availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
                {
                    var tmpCalculationBases = availableParametersContainer.GetSupportedChannelParametersBases(_selectedParameter.Value, availableParamViewModel.Value);

                    if (tmpCalculationBases != null)
                        calculationBases = calculationBases.Concat(tmpCalculationBases);
                }
            }

            var calculationBasesWithCounts = new Dictionary<CalculationBase, int>();
            foreach (var x in calculationBases)
            {
                if (calculationBasesWithCounts.ContainsKey(x))
                    calculationBasesWithCounts[x]++;
                else
                    calculationBasesWithCounts[x] = 1;
            }

            List<CalculationBase> calculationBasesList = new List<CalculationBase>(calculationBasesWithCounts.Keys);
            // Sorted by the enum's underlying values, not by the description text.
            calculationBasesList.Sort();
            foreach (var channelCalculationBase in calculationBasesList)
            {
                var availableParamViewModel = new ValueAndDescription<CalculationBase>();
                availableParamViewModel.Value = channelCalculationBase;
                availableParamViewModel.Description = EnumHelper.Description(channelCalculationBase);
                availableParamViewModel.IsEnabled = calculationBasesWithCounts[channelCalculationBase] == _currentSelectedComponents.Count * SelectedChannels.Count;
                AvailableBases.Add(availableParamViewModel);
            }
        }

        /// <summary>
        /// Queries every channel × base × component combination; a quantity is enabled only when
        /// all of them report it, e.g. 2 components, 2 channels and 1 base need a count of 4.
        /// </summary>
        private void FillQuantityColumnSortedByChannel()
        {
            AvailableQuantities.Clear();

            IEnumerable<QuantityType> quantityTypes = new List<QuantityType>();
            foreach (var availableParamViewModel in SelectedChannels)
            {
                foreach (var availableCalculationBasesViewModel in SelectedBases)
                {
                    foreach (var availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
                    {
                        var tmpQuantityTypes = availableParametersContainer.GetSuppoterChannelParametersQuantityTypes(_selectedParameter.Value, availableParamViewModel.Value, availableCalculationBasesViewModel.Value);
                        if (tmpQuantityTypes != null)
                            quantityTypes = quantityTypes.Concat(tmpQuantityTypes);
                    }
                }
            }

            var quantityTypesWithCounts = new Dictionary<QuantityType, int>();
            foreach (var x in quantityTypes)
            {
                if (quantityTypesWithCounts.ContainsKey(x))
                    quantityTypesWithCounts[x]++;
                else
                    quantityTypesWithCounts[x] = 1;
            }

            List<QuantityType> qtsList = new List<QuantityType>(quantityTypesWithCounts.Keys);
            qtsList.Sort();
            foreach (QuantityType quantityType in qtsList)
            {
                var availableQuantityViewModel = new ValueAndDescription<QuantityType>();
                availableQuantityViewModel.Value = quantityType;
                availableQuantityViewModel.Description = EnumHelper.Description(quantityType);
                availableQuantityViewModel.IsEnabled = quantityTypesWithCounts[quantityType] == _currentSelectedComponents.Count * SelectedChannels.Count * SelectedBases.Count;
                AvailableQuantities.Add(availableQuantityViewModel);
            }
        }

        /// <summary>
        /// Resolves one parameter per selected channel and base from the first current component's
        /// container, and AddSelectedParameters then records it for every current component. Only
        /// Magnitude passes the real chart type to the lookup; the other quantities use
        /// ChartDisplayType.Changeble.
        /// </summary>
        private void SetSelectedParameterSortedByChannel()
        {
            ComponentAvailableParametersContainer availableParametersContainer = GetAvailableParametersContainersForCurrentSelectedComponents().First();
            MeasurementParameterBase param = null;
            foreach (var channelNumber in SelectedChannels)
            {
                foreach (var calculationBase in SelectedBases)
                {
                    switch (_selectedQuantity)
                    {
                        case QuantityType.Instantaneous:
                            param = availableParametersContainer.GetSelectedChannelParameter(_selectedParameter.Value, channelNumber.Value, calculationBase.Value, QuantityEnum.Instantaneous, ChartDisplayType.Changeble);
                            break;
                        case QuantityType.Actual:
                            param = availableParametersContainer.GetSelectedChannelParameter(_selectedParameter.Value, channelNumber.Value, calculationBase.Value, QuantityEnum.Actual, ChartDisplayType.Changeble);
                            break;
                        case QuantityType.Magnitude:
                            param = availableParametersContainer.GetSelectedChannelParameter(_selectedParameter.Value, channelNumber.Value, calculationBase.Value, QuantityEnum.Magnitude, _addInvestigationDataSource.ChartType);
                            break;
                        case QuantityType.Percent:
                            // Percent uses the Instantaneous variant for the listed voltage
                            // harmonic, spectra and waveform groups and the Actual variant for
                            // every other group.
                            QuantityEnum quantityEnum = (_selectedParameter.Value == Group.ChannelsVoltageHarmonics ||
                                _selectedParameter.Value == Group.ChannelsVoltageInterHarmonics ||
                                _selectedParameter.Value == Group.ChannelsVoltageSpectra ||
                                _selectedParameter.Value == Group.ChannelsVoltageSpectraWithInterHarmonics ||
                                _selectedParameter.Value == Group.Waveform ||
                                _selectedParameter.Value == Group.WaveFormRMS ||
                                _selectedParameter.Value == Group.WaveFormSpectra) ? QuantityEnum.Instantaneous : QuantityEnum.Actual;

                            param = availableParametersContainer.GetSelectedChannelParameter(_selectedParameter.Value, channelNumber.Value, calculationBase.Value, quantityEnum, ChartDisplayType.Changeble);
                            break;
                        case QuantityType.Phasor:
                            param = availableParametersContainer.GetSelectedChannelParameter(_selectedParameter.Value, channelNumber.Value, calculationBase.Value, QuantityEnum.Phasors, ChartDisplayType.Changeble);
                            break;
                    }

                    // A null lookup result is ignored by AddSelectedParameters, so a combination
                    // the container lacks adds nothing.
                    AddSelectedParameters(param);
                }
            }
        }
        #endregion

        #region Feeder network methods

        /// <summary>
        /// Checks if at least one feeder network parameter is exists in the current selection
        /// </summary>
        /// <returns></returns>
        private bool IsNetworkFeederParametersExist()
        {
            // True as soon as one current component's container reports feeder-network parameters
            // for the chart type.
            foreach (var availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                if (availableParametersContainer.IsNetworkFeederParametersExist(_addInvestigationDataSource.ChartType))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Lists the feeders of all current components sorted by number, each enabled only when
        /// every component reports the same number-and-name pair, then builds the parameter list
        /// for one feeder.
        /// </summary>
        private void FillFeederColumnSortedByNetworkFeeder()
        {
            IEnumerable<Tuple<uint, string>> feederNumbersAndNames = new List<Tuple<uint, string>>();
            foreach (var availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var tmpFeederernumbersAndNames = availableParametersContainer.GetSupportedNetworkFeederParametersFeederNumbersAndFeederNames();
                if (tmpFeederernumbersAndNames != null)
                    feederNumbersAndNames = feederNumbersAndNames.Concat(tmpFeederernumbersAndNames);

            }
            var feederNumbersAndNamesWithCounts = new Dictionary<Tuple<uint, string>, int>();
            foreach (var x in feederNumbersAndNames)
            {
                if (feederNumbersAndNamesWithCounts.ContainsKey(x))
                    feederNumbersAndNamesWithCounts[x]++;
                else
                    feederNumbersAndNamesWithCounts[x] = 1;
            }

            List<Tuple<uint, string>> tupleList = new List<Tuple<uint, string>>(feederNumbersAndNamesWithCounts.Keys);
            tupleList.Sort((Tuple<uint, string> x, Tuple<uint, string> y) => { return x.Item1.CompareTo(y.Item1); });

            foreach (Tuple<uint, string> feederNumberAndName in tupleList)
            {
                var availableFeederViewModel = new ValueAndDescription<uint>();
                availableFeederViewModel.Value = feederNumberAndName.Item1;
                availableFeederViewModel.Description = feederNumberAndName.Item2;

                //if duplicate
                availableFeederViewModel.IsEnabled = feederNumbersAndNamesWithCounts[feederNumberAndName] == _currentSelectedComponents.Count;
                AvailableFeeders.Add(availableFeederViewModel);
            }

            // With no feeders, _selectedFeeder keeps its previous value. Otherwise the first
            // listed feeder becomes current; the field is set instead of the property so the
            // setter's rebuild and focus logic do not run, and the list is built once below. Only
            // with several feeders is SelectedFeeder raised and the one-feeder flag cleared.
            if (AvailableFeeders.Count == 0)
            {
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                BuildAvailableParametersSortedByNetworkFeeder();
            }
            else if (AvailableFeeders.Count == 1)
            {
                _selectedFeeder = AvailableFeeders[0].Value;
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                BuildAvailableParametersSortedByNetworkFeeder();
            }
            else
            {
                _selectedFeeder = AvailableFeeders[0].Value;

                RaisePropertyChanged("SelectedFeeder");
                IsCurrentSelectedComponentsHasAtMostOneFeeder = false;
                BuildAvailableParametersSortedByNetworkFeeder();
            }


        }

        /// <summary>
        /// Rebuilds the parameter groups for _selectedFeeder across all current components and
        /// clears the phase, base and quantity columns, since another feeder can offer other
        /// groups.
        /// </summary>
        private void BuildAvailableParametersSortedByNetworkFeeder()
        {
            AvailableParameters.Clear();
            AvailablePhases.Clear();
            SelectedPhases.Clear();

            AvailableBases.Clear();
            SelectedBases.Clear();
            AvailableQuantities.Clear();
            SetHarmonicOptionsToDefault();

            IEnumerable<Group> groups = new List<Group>();
            foreach (var availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var tmpGroups = availableParametersContainer.GetSupportednetworkFeederParametersGroups(_selectedFeeder, _addInvestigationDataSource.ChartType);
                tmpGroups = CommonChartUtils.FilterMeasurementGroupsByChartType(_addInvestigationDataSource.ChartType, tmpGroups);
                if (tmpGroups != null)
                    groups = groups.Concat(tmpGroups);
            }

            var groupWithCounts = new Dictionary<Group, int>();

            foreach (var x in groups)
            {
                if (groupWithCounts.ContainsKey(x))
                    groupWithCounts[x]++;
                else
                    groupWithCounts[x] = 1;
            }

            List<Group> groupList = new List<Group>(groupWithCounts.Keys);
            // For DisplayBasedOnHarmonic the groups keep the order in which they were first
            // counted, and the first of them is auto-selected below.
            if (ChartType != ChartDisplayType.DisplayBasedOnHarmonic)
                groupList.Sort((Group x, Group y) => { return EnumHelper.Description(x).CompareTo(EnumHelper.Description(y)); });

            // The accumulated scatter plot drops these groups from the list even when the
            // components offer them.
            if (_addInvestigationDataSource.ChartType == ChartDisplayType.AccumulatedScatterPlot)
            {
                groupList.RemoveAll(x => x == Group.FrequencyInterval);
                groupList.RemoveAll(x => x == Group.Voltage10MinuteInterval);
                groupList.RemoveAll(x => x == Group.VoltageCycle);
                groupList.RemoveAll(x => x == Group.WAVE);
                groupList.RemoveAll(x => x == Group.WaveCycle);
                groupList.RemoveAll(x => x == Group.Voltage10SecondInterval);
                groupList.RemoveAll(x => x == Group.Voltage150_180CycleInterval);
                groupList.RemoveAll(x => x == Group.Harmonics_Current_VoltageCorrelation_Voltage_ChannelDisturbanceContributionFrequency192);
            }

            foreach (Group group in groupList)
            {
                var availableParamViewModel = new ValueAndDescription<Group>();
                availableParamViewModel.Value = group;
                availableParamViewModel.Description = EnumHelper.Description(group);
                availableParamViewModel.IsEnabled = groupWithCounts[group] == _currentSelectedComponents.Count;
                AvailableParameters.Add(availableParamViewModel);
            }

            // These two charts need no group choice: the first listed group is selected, which
            // fills the phase column through the SelectedParameter setter. The change is raised
            // here because that setter raises nothing.
            if (_addInvestigationDataSource.ChartType == ChartDisplayType.DisplayBasedOnHarmonic ||
                _addInvestigationDataSource.ChartType == ChartDisplayType.LineHarmonicSingleChart)
            {
                if (AvailableParameters.Count() != 0)
                {
                    SelectedParameter = AvailableParameters.First().Value;
                    RaisePropertyChanged("SelectedParameter");
                }
            }
        }

        /// <summary>
        /// Indicates if the phase column should be display according to the chart type.
        /// By default this column will be displayed unless some charts will request to hide it.
        /// </summary>
        /// <returns>True if the column should be displayed</returns>
        private bool DisplayPhaseColumn()
        {
            bool isDisplayPhaseColumn = true;

            switch (_addInvestigationDataSource.ChartType)
            {
                case ChartDisplayType.ExtraPolygon:
                case ChartDisplayType.ExtraPolygonLine:
                case ChartDisplayType.Line:
                case ChartDisplayType.Harmonics:
                case ChartDisplayType.PockerPlot:
                case ChartDisplayType.NoHarmonicsAndScales:
                case ChartDisplayType.DisplayBasedOnHarmonic:
                case ChartDisplayType.RecurringChannels:
                case ChartDisplayType.Changeble:
                case ChartDisplayType.ScatterPlot:
                case ChartDisplayType.OneChannel:
                case ChartDisplayType.WavePlot:
                case ChartDisplayType.AccumulatedScatterPlot:
                case ChartDisplayType.EpisodeScatterPlot:
                case ChartDisplayType.RecrSummationScatterPlot:
                case ChartDisplayType.LineHarmonicSingleChart:
                case ChartDisplayType.HarmonicPolygon:
                case ChartDisplayType.HarmonicLine:
                    break;
                default:
                    break;
            }

            return isDisplayPhaseColumn;
        }


        /// <summary>
        /// Lists the phases that the chosen feeder and group offer, sorted by enum value, each
        /// enabled only when all current components report it; everything below is reset first.
        /// </summary>
        private void FillPhasesColumnSortedByFeederNetwork()
        {
            AvailablePhases.Clear();
            SelectedPhases.Clear();
            AvailableBases.Clear();
            SelectedBases.Clear();
            AvailableQuantities.Clear();
            SetHarmonicOptionsToDefault();

            IEnumerable<PhaseMeasurementEnum> phases = new List<PhaseMeasurementEnum>();
            foreach (var availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var tmpPhases = availableParametersContainer.GetSupportedNetworkFeederParametersPhases(_selectedFeeder, _selectedParameter.Value, _addInvestigationDataSource.ChartType);

                if (tmpPhases != null)
                    phases = phases.Concat(tmpPhases);
            }

            var phasesWithCounts = new Dictionary<PhaseMeasurementEnum, int>();

            foreach (var x in phases)
            {
                if (phasesWithCounts.ContainsKey(x))
                    phasesWithCounts[x]++;
                else
                    phasesWithCounts[x] = 1;
            }

            List<PhaseMeasurementEnum> phaseList = new List<PhaseMeasurementEnum>(phasesWithCounts.Keys);
            phaseList.Sort();
            foreach (PhaseMeasurementEnum phase in phaseList)
            {
                var phaseViewModel = new ValueAndDescription<PhaseMeasurementEnum>();
                phaseViewModel.Value = phase;
                phaseViewModel.Description = EnumHelper.Description(phase);
                phaseViewModel.IsEnabled = phasesWithCounts[phase] == _currentSelectedComponents.Count;
                AvailablePhases.Add(phaseViewModel);
            }
        }

        /// <summary>
        /// The enabling target is components × selected phases, so 3 components and 2 phases need a
        /// base to be reported 6 times.
        /// </summary>
        private void FillBasedOnColumnSortedByFeederNetwork()
        {
            AvailableBases.Clear();
            SelectedBases.Clear();
            AvailableQuantities.Clear();

            IEnumerable<CalculationBase> calculationBases = new List<CalculationBase>();
             
            foreach (var availableParamViewModel in SelectedPhases)
            {
                foreach (var availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
                {
                    var tmpCalculationBases = availableParametersContainer.
                        GetSupportedNetworkFeederParametersBases(_selectedFeeder, _selectedParameter.Value, availableParamViewModel.Value);
                    if (tmpCalculationBases != null)
                        calculationBases = calculationBases.Concat(tmpCalculationBases);
                }
            }

            var calculationBasesWithCounts = new Dictionary<CalculationBase, int>();
            foreach (var x in calculationBases)
            {
                if (calculationBasesWithCounts.ContainsKey(x))
                    calculationBasesWithCounts[x]++;
                else
                    calculationBasesWithCounts[x] = 1;
            }

            List<CalculationBase> calculationBasesList = new List<CalculationBase>(calculationBasesWithCounts.Keys);
            calculationBasesList.Sort();
            foreach (var partOfCalculationBase in calculationBasesList)
            {
                var availableParamViewModel = new ValueAndDescription<CalculationBase>();
                availableParamViewModel.Value = partOfCalculationBase;
                availableParamViewModel.Description = EnumHelper.Description(partOfCalculationBase);
                availableParamViewModel.IsEnabled = calculationBasesWithCounts[partOfCalculationBase] == _currentSelectedComponents.Count * SelectedPhases.Count;
                AvailableBases.Add(availableParamViewModel);
            }
        }

        /// <summary>
        /// The enabling target is components × phases × bases; 1 component, 3 phases and 2 bases
        /// need a count of 6.
        /// </summary>
        private void FillQuantityColumnSortedByFeederNetwork()
        {
            AvailableQuantities.Clear();


            IEnumerable<QuantityType> quantityTypes = new List<QuantityType>();
            foreach (var availableParamViewModel in SelectedPhases)
            {
                foreach (var availableCalculationBasesViewModel in SelectedBases)
                {
                    foreach (var availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
                    {

                        var tmpQtypes = availableParametersContainer.GetSupportedNetworkFeederParametersQuantities(_selectedFeeder, _selectedParameter.Value, availableParamViewModel.Value, availableCalculationBasesViewModel.Value);
                        if (tmpQtypes != null)
                            quantityTypes = quantityTypes.Concat(tmpQtypes);
                    }
                }
            }

            var quantityTypesWithCounts = new Dictionary<QuantityType, int>();
            foreach (var x in quantityTypes)
            {
                if (quantityTypesWithCounts.ContainsKey(x))
                    quantityTypesWithCounts[x]++;
                else
                    quantityTypesWithCounts[x] = 1;
            }

            List<QuantityType> qtsList = new List<QuantityType>(quantityTypesWithCounts.Keys);
            qtsList.Sort();
            foreach (QuantityType quantityType in qtsList)
            {
                var availableQuantityViewModel = new ValueAndDescription<QuantityType>();
                availableQuantityViewModel.Value = quantityType;
                availableQuantityViewModel.Description = EnumHelper.Description(quantityType);
                availableQuantityViewModel.IsEnabled = quantityTypesWithCounts[quantityType] ==
                    _currentSelectedComponents.Count * SelectedPhases.Count * SelectedBases.Count;
                AvailableQuantities.Add(availableQuantityViewModel);
            }
        }

        /// <summary>
        /// Resolves one feeder parameter per selected phase and base from the first current
        /// component's container, always for _selectedFeeder.
        /// </summary>
        private void SetSelectedParameterSortedByFeederNetwork()
        {
            ComponentAvailableParametersContainer availableParametersContainer = GetAvailableParametersContainersForCurrentSelectedComponents().First();
            MeasurementParameterBase param = null;
            foreach (var phase in SelectedPhases)
            {
                foreach (var calculationBase in SelectedBases)
                {
                    switch (_selectedQuantity)
                    {
                        case QuantityType.Instantaneous:
                            param = availableParametersContainer.GetSelectedNetworkFeederParameter(_selectedFeeder, _selectedParameter.Value, phase.Value, calculationBase.Value, QuantityEnum.Instantaneous);
                            break;
                        case QuantityType.Actual:
                            param = availableParametersContainer.GetSelectedNetworkFeederParameter(_selectedFeeder, _selectedParameter.Value, phase.Value, calculationBase.Value, QuantityEnum.Actual);
                            break;
                        case QuantityType.Magnitude:
                            // For PockerPlot the Magnitude parameter is built directly from the
                            // selected feeder, phase, group and base, with a FullScreen sync
                            // interval and Aggregated averaging, instead of being looked up in the
                            // container.
                            if (_addInvestigationDataSource.ChartType == ChartDisplayType.PockerPlot)
                                param = new NetworkFeederMeasurementParameter(0, 0, _selectedFeeder, phase.Value, _selectedParameter.Value, new SyncInterval(IntervalSynchronized.FullScreen), calculationBase.Value, QuantityEnum.Magnitude, AvgCalculationType.Aggregated);
                            else
                                param = availableParametersContainer.GetSelectedNetworkFeederParameter(_selectedFeeder, _selectedParameter.Value, phase.Value, calculationBase.Value, QuantityEnum.Magnitude);
                            break;
                        case QuantityType.Percent:
                            // Here Instantaneous is used only for the four voltage harmonic and
                            // spectra groups; waveform groups get Actual, unlike the channel path.
                            QuantityEnum quantityEnum = (_selectedParameter.Value == Group.ChannelsVoltageHarmonics ||
                                _selectedParameter.Value == Group.ChannelsVoltageInterHarmonics ||
                                _selectedParameter.Value == Group.ChannelsVoltageSpectra ||
                                _selectedParameter.Value == Group.ChannelsVoltageSpectraWithInterHarmonics) ? QuantityEnum.Instantaneous : QuantityEnum.Actual;

                            param = availableParametersContainer.GetSelectedNetworkFeederParameter(_selectedFeeder, _selectedParameter.Value, phase.Value, calculationBase.Value, quantityEnum);
                            break;
                        case QuantityType.Phasor:
                            param = availableParametersContainer.GetSelectedNetworkFeederParameter(_selectedFeeder, _selectedParameter.Value, phase.Value, calculationBase.Value, QuantityEnum.Phasors);
                            break;
                    }

                    AddSelectedParameters(param);
                }
            }
        }
        #endregion

        #region Custom Parameters methods

        /// <summary>
        /// Collects custom group names from every current component and keeps those that suit the
        /// chart type: harmonic names for Harmonics, an allow-list for the harmonic-line, wave and
        /// recurring charts, and deny-lists for the rest. Duplicates across components are kept so
        /// callers can count them.
        /// </summary>
        private IEnumerable<string> GetCustomParameters()
        {
            IEnumerable<string> groups = new List<string>();

            foreach (var availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {

                var tmpGroups = availableParametersContainer.GetSupportedCustomParametersGroupNames();
                switch (_addInvestigationDataSource.ChartType)
                {
                    case ChartDisplayType.Harmonics:
                        tmpGroups = tmpGroups.Where(x =>
                        {
                            Group currentGroup;
                            // A name that does not parse as a Group is dropped for the Harmonics
                            // chart.
                            if (Enum.TryParse(x, out currentGroup) && currentGroup.IsHarmonic())
                            {
                                return true;
                            }
                            return false;
                        });
                        break;
                    case ChartDisplayType.DisplayBasedOnHarmonic:
                    case ChartDisplayType.LineHarmonicSingleChart:
                        tmpGroups = tmpGroups.Where(x => (x.Equals(Group.FrequencyInterval.ToString()))
                            || (x.Equals(Group.Voltage10MinuteInterval.ToString())) || (x.Equals(Group.Harmonics_Current_VoltageCorrelation_Voltage_ChannelDisturbanceContributionFrequency192.ToString())));
                        break;
                    case ChartDisplayType.WavePlot:
                        tmpGroups = tmpGroups.Where(x => x.Equals(Group.ChannelsVoltageSpectraWithInterHarmonics.ToString()));
                        break;
                    case ChartDisplayType.AccumulatedScatterPlot:
                        tmpGroups = tmpGroups.Where(x => !x.Equals(Group.ChannelsVoltageSpectraWithInterHarmonics.ToString()));
                        break;
                    case ChartDisplayType.ExtraPolygon:
                    case ChartDisplayType.HarmonicLine:
                    case ChartDisplayType.HarmonicPolygon:
                    case ChartDisplayType.EpisodeScatterPlot:
                        tmpGroups = tmpGroups.Where(x => (!x.Equals(Group.Voltage10MinuteInterval.ToString()))
                            && (!x.Equals(Group.FrequencyInterval.ToString()))
                            && (!x.Equals(Group.VoltageSag.ToString()))
                            && (!x.Equals(Group.VoltageInterruption.ToString()))
                            && (!x.Equals(Group.VoltageTransient.ToString()))
                            && (!x.Equals(Group.VoltageSwell.ToString()))
                            && (!x.Equals(Group.VoltageRapidChange.ToString()))
                            && (!x.Equals(Group.Harmonics_Current_VoltageCorrelation_Voltage_ChannelDisturbanceContributionFrequency192.ToString())));
                        break;
                    case ChartDisplayType.RecurringChannels:
                        tmpGroups = tmpGroups.Where(x => (x.Equals(Group.VoltageSag.ToString()))
                            || (x.Equals(Group.VoltageSwell.ToString()))
                            || (x.Equals(Group.VoltageInterruption.ToString()))
                            || (x.Equals(Group.VoltageTransient.ToString()))
                            || (x.Equals(Group.VoltageRapidChange.ToString())));
                        break;
                    default:
                        tmpGroups = tmpGroups.Where(x => (!x.Equals(Group.FrequencyInterval.ToString()))
                            && (!x.Equals(Group.Voltage10MinuteInterval.ToString())) && (!x.Equals(Group.Harmonics_Current_VoltageCorrelation_Voltage_ChannelDisturbanceContributionFrequency192.ToString())));
                        break;
                }

                if (tmpGroups != null)
                    groups = groups.Concat(tmpGroups);
            }

            return groups;
        }

        /// <summary>
        /// Lists each custom group name once, sorted by the raw name rather than by the translated
        /// text, which becomes the description. Each name is enabled only when all current
        /// components offer it.
        /// </summary>
        private void BuidAvailableParametersSortedByCustom()
        {
            var groups = GetCustomParameters();

            var groupWithCounts = new Dictionary<string, int>();

            foreach (var x in groups)
            {
                if (groupWithCounts.ContainsKey(x))
                    groupWithCounts[x]++;
                else
                    groupWithCounts[x] = 1;
            }

            List<string> groupList = new List<string>(groupWithCounts.Keys);
            groupList.Sort();
            foreach (string group in groupList)
            {
                var availableParamViewModel = new ValueAndDescription<string>();
                availableParamViewModel.Value = group;
                availableParamViewModel.Description = TranslationManager.Instance.TranslateOrSetDefault(group, null);
                availableParamViewModel.IsEnabled = groupWithCounts[group] == _currentSelectedComponents.Count;
                AvailableCustomGroups.Add(availableParamViewModel);
            }
        }

        /// <summary>
        /// Gets the number of custom parameters in the current selecction
        /// </summary>
        /// <returns></returns>
        private int GetNumberOfCustomParameters()
        {
            // Counts distinct names, so 2 components that both offer groups A and B give 2, not 4.
            IEnumerable<string> groups = GetCustomParameters();
            var groupWithCounts = new Dictionary<string, int>();

            foreach (var x in groups)
            {
                if (groupWithCounts.ContainsKey(x))
                    groupWithCounts[x]++;
                else
                    groupWithCounts[x] = 1;
            }

            return groupWithCounts.Count;
        }

        /// <summary>
        /// Lists the bases of the chosen custom group across current components, in dictionary key
        /// order without sorting, each enabled only when every component reports it.
        /// </summary>
        private void FillBasedOnColumnSortedByCustomGroup()
        {
            AvailableBases.Clear();
            SelectedBases.Clear();
            AvailableQuantities.Clear();

            IEnumerable<CalculationBase> calculationBases = new List<CalculationBase>();
        
            foreach (var availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var tmpCalculationBases = availableParametersContainer.GetSupportedCustomParametersBases(_selectedCustomGroup);

                if (tmpCalculationBases != null)
                    calculationBases = calculationBases.Concat(tmpCalculationBases);
            }

            var calculationBasesWithCounts = new Dictionary<CalculationBase, int>();

            foreach (var x in calculationBases)
            {
                if (calculationBasesWithCounts.ContainsKey(x))
                    calculationBasesWithCounts[x]++;
                else
                    calculationBasesWithCounts[x] = 1;
            }

            foreach (var partOfCalculationBase in calculationBasesWithCounts.Keys)
            {
                var availableParamViewModel = new ValueAndDescription<CalculationBase>();
                availableParamViewModel.Value = partOfCalculationBase;
                availableParamViewModel.Description = EnumHelper.Description(partOfCalculationBase);
                availableParamViewModel.IsEnabled = calculationBasesWithCounts[partOfCalculationBase] == _currentSelectedComponents.Count;
                AvailableBases.Add(availableParamViewModel);
            }
        }

        /// <summary>
        /// In the custom view there is no channel or phase level; each container is queried once
        /// per selected base.
        /// </summary>
        private void FillQuantityColumnSortedByCustom()
        {
            AvailableQuantities.Clear();

            IEnumerable<QuantityType> quantityTypes = new List<QuantityType>();
            foreach (var availableParamViewModel in SelectedBases)
            {
                foreach (var availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
                {
                    var tmpQua = availableParametersContainer.GetSuppoterCustomParametersQuantityTypes(_selectedCustomGroup, availableParamViewModel.Value);
                    if (tmpQua != null)
                        quantityTypes = quantityTypes.Concat(tmpQua);
                }
            }


            var quantityTypesWithCounts = new Dictionary<QuantityType, int>();
            foreach (var x in quantityTypes)
            {
                if (quantityTypesWithCounts.ContainsKey(x))
                    quantityTypesWithCounts[x]++;
                else
                    quantityTypesWithCounts[x] = 1;
            }

            List<QuantityType> qtsList = new List<QuantityType>(quantityTypesWithCounts.Keys);
            qtsList.Sort();
            foreach (QuantityType quantityType in qtsList)
            {
                var availableQuantityViewModel = new ValueAndDescription<QuantityType>();
                availableQuantityViewModel.Value = quantityType;
                availableQuantityViewModel.Description = EnumHelper.Description(quantityType);
                // In the custom view the loop above runs once per selected base for each
                // component, so the target is components × bases.
                availableQuantityViewModel.IsEnabled = quantityTypesWithCounts[quantityType] ==
                    _currentSelectedComponents.Count * SelectedBases.Count;
                AvailableQuantities.Add(availableQuantityViewModel);
            }
        }

        /// <summary>
        /// Resolves one parameter per selected base from the first current component's container.
        /// For Percent, the group name is compared as a string with four voltage harmonic and
        /// spectra names to pick Instantaneous; any other name gets Actual.
        /// </summary>
        private void SetSelectedParametersSortedByCustom()
        {
            ComponentAvailableParametersContainer availableParametersContainer = GetAvailableParametersContainersForCurrentSelectedComponents().First();
            MeasurementParameterBase param = null;

            foreach (var calculationBase in SelectedBases)
            {
                switch (_selectedQuantity)
                {
                    case QuantityType.Instantaneous:
                        param = availableParametersContainer.GetSelectedCustomParameter(_selectedCustomGroup, calculationBase.Value, QuantityEnum.Instantaneous);
                        break;
                    case QuantityType.Actual:
                        param = availableParametersContainer.GetSelectedCustomParameter(_selectedCustomGroup, calculationBase.Value, QuantityEnum.Actual);
                        break;
                    case QuantityType.Magnitude:
                        param = availableParametersContainer.GetSelectedCustomParameter(_selectedCustomGroup, calculationBase.Value, QuantityEnum.Magnitude);
                        break;
                    case QuantityType.Percent:
                        QuantityEnum quantityEnum;
                        if (_selectedCustomGroup == Group.ChannelsVoltageHarmonics.ToString() 
                            || _selectedCustomGroup == Group.ChannelsVoltageInterHarmonics.ToString()  
                            || _selectedCustomGroup == Group.ChannelsVoltageSpectra.ToString() 
                            || _selectedCustomGroup == Group.ChannelsVoltageSpectraWithInterHarmonics.ToString()) 
                            quantityEnum = QuantityEnum.Instantaneous;
                        else 
                            quantityEnum = QuantityEnum.Actual;

                        param = availableParametersContainer.GetSelectedCustomParameter(_selectedCustomGroup, calculationBase.Value, quantityEnum);
                        break;
                    case QuantityType.Phasor:
                        param = availableParametersContainer.GetSelectedCustomParameter(_selectedCustomGroup, calculationBase.Value, QuantityEnum.Phasors);
                        break;
                }

                AddSelectedParameters(param);
            }
        }
        #endregion

        #region Harmonic methods

        /// <summary>
        /// Sets IsDisplayHarmonicColumn to false first and sets it to true only for harmonic groups
        /// on the six listed charts. Each assignment runs that setter, so when the column ends up
        /// shown, the range and HarmonicRange are recomputed twice.
        /// </summary>
        private bool DisplayHarmonicColumnForStandardParameters(Group group)
        {
            bool visibleHarmonicColumn = false;
            IsDisplayHarmonicColumn = false;
            switch (_addInvestigationDataSource.ChartType)
            {
                case ChartDisplayType.ExtraPolygon:
                case ChartDisplayType.ExtraPolygonLine:
                case ChartDisplayType.Line:
                case ChartDisplayType.AccumulatedScatterPlot:
                case ChartDisplayType.HarmonicLine:
                case ChartDisplayType.HarmonicPolygon:
                    if (group.IsHarmonic())
                    {
                        IsDisplayHarmonicColumn = true;
                        visibleHarmonicColumn = true;
                    }
                    break;
            }
            return visibleHarmonicColumn;
        }

        /// <summary>
        /// Like the standard check, but for five charts, and the group is parsed from the text
        /// before the first underscore of paramCode, so the code must contain one. A prefix that is
        /// not a Group name leaves the column hidden.
        /// </summary>
        private bool DisplayHarmonicColumnForCustomParameters(string paramCode)
        {
            bool visibleHarmonicColumn = false;
            IsDisplayHarmonicColumn = false;
            switch (ChartType)
            {
                case ChartDisplayType.ExtraPolygon:
                case ChartDisplayType.ExtraPolygonLine:
                case ChartDisplayType.Line:
                case ChartDisplayType.HarmonicLine:
                case ChartDisplayType.HarmonicPolygon:
                    Group group;
                    if (Enum.TryParse(paramCode.Substring(0, paramCode.IndexOf("_")), out group))
                        if (group.IsHarmonic())
                        {
                            IsDisplayHarmonicColumn = true;
                            visibleHarmonicColumn = true;
                        }
                    break;
            }
            return visibleHarmonicColumn;
        }

        /// <summary>
        /// Stores the chosen harmonic type for the later expansion in AddSelectedParameters, then
        /// lists the quantities. For charts that hide the quantity column, DisplayQuantityColumn
        /// sets SelectedQuantity instead, which adds the expanded parameters straight away.
        /// </summary>
        private void SelectedHarmonicSelectionTypeCommandHandler(Nullable<HarmonicSelectionType> selectedType)
        {
            _selectedHarmonicSelectionType = selectedType;

            if (DisplayQuantityColumn())
            {
                switch (SelectedMeasurementParameterSortingType)
                {
                    case MeasurementParameterSortingType.Channel:
                        FillQuantityColumnSortedByChannel();
                        break;
                    case MeasurementParameterSortingType.NetworkFeeder:
                        FillQuantityColumnSortedByFeederNetwork();
                        break;
                    case MeasurementParameterSortingType.Custom:
                        FillQuantityColumnSortedByCustom();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the four harmonic type options in display order EvenAndOdd, Odd, Even, Triplet,
        /// then clears any selection among them.
        /// </summary>
        private void InitHarmonicOptions()
        {
            HarmonicSelectionOptions = new ObservableCollection<OptionViewModel<HarmonicSelectionType>>();

            OptionViewModel<HarmonicSelectionType> evenAndOdd = new OptionViewModel<HarmonicSelectionType>(EnumHelper.Description(HarmonicSelectionType.EvenAndOdd), HarmonicSelectionType.EvenAndOdd, true);
            HarmonicSelectionOptions.Add(evenAndOdd);

            evenAndOdd = new OptionViewModel<HarmonicSelectionType>(EnumHelper.Description(HarmonicSelectionType.Odd), HarmonicSelectionType.Odd, true);
            HarmonicSelectionOptions.Add(evenAndOdd);

            evenAndOdd = new OptionViewModel<HarmonicSelectionType>(EnumHelper.Description(HarmonicSelectionType.Even), HarmonicSelectionType.Even, true);
            HarmonicSelectionOptions.Add(evenAndOdd);

            evenAndOdd = new OptionViewModel<HarmonicSelectionType>(EnumHelper.Description(HarmonicSelectionType.Triplet), HarmonicSelectionType.Triplet, true);
            HarmonicSelectionOptions.Add(evenAndOdd);

            SetHarmonicOptionsToDefault();

        }

        /// <summary>
        /// Hides the harmonic column, which resets the range to 0–1023 and HarmonicRange to "0-25",
        /// deselects every option and forgets the chosen type.
        /// </summary>
        private void SetHarmonicOptionsToDefault()
        {
            IsDisplayHarmonicColumn = false;
            foreach (var harmonicSelectionOption in HarmonicSelectionOptions)
            {
                harmonicSelectionOption.IsSelected = false;
            }
            _selectedHarmonicSelectionType = null;
        }

        /// <summary>
        /// Splits on commas and reads each piece as one number or an inclusive start-end range,
        /// within the current min and max, so "1,3,5-7" gives {1,3,5,6,7}. Repeats collapse in the
        /// set. At the first bad piece it returns the numbers parsed so far with errorMessage set;
        /// blank text gives an empty set and the can't-be-empty message.
        /// </summary>
        private HashSet<int> GetHarmonicHumbers(string HarmonicRange, out string errorMessage)
        {
            errorMessage = null;
            HashSet<int> harmonicNumbers = new HashSet<int>();

            if (IsStringMissing(HarmonicRange))
            {
                errorMessage = HARMONIC_RANGE_CAN_NOT_BE_EMPTY_MESSAGE;
                return harmonicNumbers;
            }

            string[] harmonicNumbersOrRangesSeperates = HarmonicRange.Split(',');
            foreach (var harmonicNumberOrRange in harmonicNumbersOrRangesSeperates)
            {
                // A piece that is not a plain number gets a second try as a range, and the first
                // error is discarded.
                int number = ConvertStringToHarmonicNumber(harmonicNumberOrRange, out errorMessage);
                if (errorMessage == null)
                    harmonicNumbers.Add(number);
                else
                {
                    errorMessage = null;
                    Tuple<int, int> hamonicRange = ConvertStringToHarmonicRange(harmonicNumberOrRange, out errorMessage);
                    if (errorMessage == null)
                        for (int i = hamonicRange.Item1; i <= hamonicRange.Item2; i++)
                            harmonicNumbers.Add(i);
                    else
                        return harmonicNumbers;
                }
            }
            return harmonicNumbers;
        }

        /// <summary>
        /// int.TryParse accepts surrounding spaces, so " 5" reads as 5. The number is returned even
        /// when it is out of range, so callers check errorMessage rather than the value.
        /// </summary>
        private int ConvertStringToHarmonicNumber(string numStr, out string errorMessage)
        {
            errorMessage = null;
            int num = -1;
            if (!int.TryParse(numStr, out num))
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
            else
                if (num < _currentHarmonicMin || num > _currentHarmonicMax)
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;

            return num;
        }

        /// <summary>
        /// Needs exactly one dash and two valid ends with start ≤ end: "3-9" gives (3, 9), while
        /// "9-3", "3-" and "1-2-3" fail. "-3" splits into an empty start and fails too.
        /// </summary>
        private Tuple<int, int> ConvertStringToHarmonicRange(string rangeStr, out string errorMessage)
        {
            errorMessage = null;
            string[] tmp = rangeStr.Split('-');
            if (tmp.Length != 2)
            {
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
                return null;
            }
            int start = ConvertStringToHarmonicNumber(tmp[0], out errorMessage);
            if (errorMessage != null)
                return null;
            int end = ConvertStringToHarmonicNumber(tmp[1], out errorMessage);
            if (errorMessage != null)
                return null;
            if (start > end)
            {
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
                return null;
            }
            return new Tuple<int, int>(start, end);
        }


        /// <summary>
        /// Intersects the harmonic ranges of every component × channel or phase × base: the largest
        /// minimum and the smallest maximum win, so ranges 0–50 and 1–40 give 1–40. Custom mode,
        /// and selections with nothing to query, keep 0–1023.
        /// </summary>
        private void GetHarmonicMinMaxForCurrentSelection(out int min, out int max)
        {
            min = DEFAULT_MIN_HARMONIC_RANGE;
            max = DEFAULT_MAX_HARMONIC_RANGE;
            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.Custom:
                    break;
                case MeasurementParameterSortingType.Channel:
                    int currentMin = 0;
                    int currentMax = 0;
                    foreach (ComponentAvailableParametersContainer availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
                    {
                        foreach (var channelNUumber in SelectedChannels)
                        {
                            foreach (var calculationBase in SelectedBases)
                            {
                                availableParametersContainer.GetChannelHarmonicParameterMinMaxRange(_selectedParameter.Value
                                    , channelNUumber.Value, calculationBase.Value, out currentMin, out currentMax);

                                if (currentMin > min)
                                    min = currentMin;
                                if (currentMax < max)
                                    max = currentMax;
                            }
                        }
                    }
                    break;
                case MeasurementParameterSortingType.NetworkFeeder:
                    currentMin = 0;
                    currentMax = 0;
                    foreach (ComponentAvailableParametersContainer availableParametersContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
                    {
                        foreach (var phase in SelectedPhases)
                        {
                            foreach (var calculationBase in SelectedBases)
                            {
                                availableParametersContainer.GetNetworkFeederHarmonicParameterMinMaxRange(_selectedFeeder
                                    , _selectedParameter.Value, phase.Value, calculationBase.Value, out currentMin, out currentMax);

                                if (currentMin > min)
                                    min = currentMin;
                                if (currentMax < max)
                                    max = currentMax;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Add parameters methods

        /// <summary>
        /// Sets the parameter's sync interval according to the chart type and records it; a null
        /// parameter is ignored.
        /// </summary>
        private void AddSelectedParameters(MeasurementParameterBase param)
        {
            if (param != null)
            {
                switch (ChartType)
                {
                    case ChartDisplayType.PockerPlot:
                        //set ammounts 17 to differ it from others and search in the server
                        param.SyncInterval = new SyncInterval(IntervalSynchronized.FullScreen);
                        AddSelectedParameter(param);
                        break;
                    case ChartDisplayType.RecurringChannels:
                    case ChartDisplayType.EpisodeScatterPlot:
                    case ChartDisplayType.LineHarmonicSingleChart:
                        // These three charts use the maximum-record interval instead of the
                        // wizard's resolution.
                        param.SyncInterval = new SyncInterval(IntervalSynchronized.MaxRecord);
                        AddSelectedParameter(param);
                        break;
                    case ChartDisplayType.Harmonics:
                        // Harmonics takes the wizard resolution but, unlike the default branch,
                        // adds the parameter without harmonic expansion.
                        param.SyncInterval = _addInvestigationDataSource.Resolution;
                        AddSelectedParameter(param);
                        break;
                    default:
                        param.SyncInterval = _addInvestigationDataSource.Resolution;
                        // Only parameters flagged as harmonic are expanded by HarmonicRange; the
                        // others are added once.
                        if (param.IsHarmonicParameter)
                        {
                            string errorMessage;
                            IEnumerable<int> harmonicHumbers = GetHarmonicHumbers(HarmonicRange, out errorMessage);
                            // Harmonic parameters are expanded into one clone per harmonic number.
                            // Odd keeps 1,3,5…, Even keeps 0,2,4…, and Triplet keeps multiples of
                            // 3 (0 is included). When no harmonic type was chosen, all numbers
                            // in the range are kept.
                            switch (_selectedHarmonicSelectionType.GetValueOrDefault(HarmonicSelectionType.EvenAndOdd))
                            {
                                case HarmonicSelectionType.Odd:
                                    harmonicHumbers = harmonicHumbers.Where(x => (x % 2) != 0);
                                    break;
                                case HarmonicSelectionType.Even:
                                    harmonicHumbers = harmonicHumbers.Where(x => (x % 2) == 0);
                                    break;
                                case HarmonicSelectionType.Triplet:
                                    harmonicHumbers = harmonicHumbers.Where(x => (x % 3) == 0);
                                    break;
                                case HarmonicSelectionType.EvenAndOdd:
                                default:
                                    break;
                            }
                            // If the range text is invalid, no clone is added at all, even for
                            // numbers parsed before the error.
                            if (string.IsNullOrEmpty(errorMessage))
                            {
                                foreach (var harmonic in harmonicHumbers)
                                {
                                    MeasurementParameterBase newParam = param.CloneWithDiffrentHarmonic(harmonic) as MeasurementParameterBase;
                                    AddSelectedParameter(newParam);
                                }
                            }
                        }
                        else
                        {
                            AddSelectedParameter(param);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// For each current component, builds a key from the parameter, the selected quantity, the
        /// feeder number and the component ID, and creates a row only for new keys. It reads
        /// _selectedQuantity.Value, so it relies on a quantity being set; the SelectedQuantity
        /// setter calls it only with a non-null value.
        /// </summary>
        private void AddSelectedParameter(MeasurementParameterBase param)
        {
            foreach (Guid componentID in _currentSelectedComponents)
            {
                //if there are not feeders - the compoentID will be set as default
                uint feederNumber = 0;
                // Channel and custom parameters use feeder number 0 in the key.
                if (param is NetworkFeederMeasurementParameter)
                    feederNumber = (param as NetworkFeederMeasurementParameter).FeederNumber;

                var newMeasParamBase = param;
                var newQuantity = _selectedQuantity.Value;

                var paramQuantityComp = new MeasurementParamBaseWithQuantity(newMeasParamBase, newQuantity, feederNumber, componentID);

                if (!_selectedParameters.ContainsKey(paramQuantityComp))
                {
                    string feederName;
                    string channelName;
                    TryGetFeederOrChannelName(paramQuantityComp, out feederName, out channelName);

                    bool canRemoveSelectedParam = true;
                    bool showChannelName = true;
                    bool showFeederName = true;

                    // RecurringChannels and PockerPlot hide both channel and feeder names; other
                    // charts hide only the channel name for parameters with a sequential base.
                    switch (ChartType)
                    {
                        case ChartDisplayType.RecurringChannels:
                        case ChartDisplayType.PockerPlot:
                            showChannelName = false;
                            showFeederName = false;
                            break;
                        default:
                            if (param.CalcultionBase == CalculationBase.Sequential)
                                showChannelName = false;
                            break;
                    }

                    var numberOfCalcSelectedComponents = _selectedComponentsWithSelectedParameters.GetAllComponents().Count();
                    var selectedCurrentCompCount = _currentSelectedComponents.Count;

                    string componentName = "";
                    // The name comes from the first selected server that returns one, with ": "
                    // appended.
                    foreach (var url in _addInvestigationDataSource.GetSelectedServersURLs())
                    {
                        if (componentID != Guid.Empty)
                            componentName = _investigationService.GetComponentName(url, componentID);

                        if (!string.IsNullOrEmpty(componentName))
                        {
                            componentName = componentName + ": ";
                            break;
                        }
                    }
                    // When no server gave a name, ComponentsNamesMap is tried. The else binds to
                    // the inner if, so ": " is appended only when that lookup succeeds; otherwise
                    // the name stays empty.
                    if (string.IsNullOrEmpty(componentName))
                        if (!_addInvestigationDataSource.ComponentsNamesMap.TryGetValue(componentID, out componentName))
                            componentName = string.Empty;
                    else
                        componentName += ": ";

                    var result = new SelectedParameterViewModel(
                        paramQuantityComp,
                        true,
                        UnselectParameter,
                        DisplayFeeders(),
                        componentName,
                        feederName,
                        channelName,
                        canRemoveSelectedParam,
                        showChannelName,
                        showFeederName);

                    var parametersDS = CreateParamDataSourcesForCurrentSelection(param);

                    _selectedComponentsWithSelectedParameters.AddParameterToComponents(parametersDS);
                    
                    // Recording the key makes a later add of the same selection, and
                    // SetSelectedParameters, skip it, and lets UnselectParameter find the row.
                    _selectedParameters.Add(paramQuantityComp, result);

                    if (!SelectedParameters.Contains(result))
                        SelectedParameters.Add(result);
                }
            }
        }

        /// <summary>
        /// Try to get the feeder or the name according to the parameter type
        /// </summary>
        /// <param name="selectedParam"></param>
        /// <param name="feederName"></param>
        /// <param name="channelName"></param>
        private void TryGetFeederOrChannelName(MeasurementParamBaseWithQuantity selectedParam, out string feederName, out string channelName)
        {
            // Names come only from the first current component's container, looked up by the
            // parameter's channel or feeder number; custom parameters get neither name.
            ComponentAvailableParametersContainer availableParametersContainer = GetAvailableParametersContainersForCurrentSelectedComponents().First();
            if (selectedParam.Parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter channelMeasurementParameter = selectedParam.Parameter as ChannelMeasurementParameter;
                channelName = availableParametersContainer.GetChannelNameOrSetDefault(channelMeasurementParameter.ChannelNumber);
                feederName = null;
            }
            else if (selectedParam.Parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter networkFeederMeasurementParameter = selectedParam.Parameter as NetworkFeederMeasurementParameter;
                feederName = availableParametersContainer.GetFeederNameOrSetDefault(networkFeederMeasurementParameter.FeederNumber);
                channelName = null;
            }
            else
            {
                feederName = null;
                channelName = null;
            }
        }

        /// <summary>
        /// Chech if in the current selection multiple feeders
        /// </summary>
        /// <returns></returns>
        public bool DisplayFeeders()
        {
            // Looks only at the first current container: true when it reports more than one
            // feeder.
            return GetAvailableParametersContainersForCurrentSelectedComponents().First().GetSupportedNetworkFeederParametersFeederNumbersAndFeederNames().Count() > 1;
        }

        /// <summary>
        /// Clear all selected parameters in the current component structure.
        /// </summary>
        private void ClearAllParametersForSelectedComponentsOnTree()
        {
            // Removes the parameters of every component in the container, including components no
            // longer selected on the tree, then empties both the row list and the key map.
            var currentAllComponents = new HashSet<Guid>(_selectedComponentsWithSelectedParameters.GetAllComponents());
            _selectedComponentsWithSelectedParameters.RemoveAllParametersFromComponents(currentAllComponents);

            SelectedParameters.Clear();
            _selectedParameters.Clear();
        }

        /// <summary>
        /// Fill the right panel according to the parameters selected for each component
        /// </summary>
        private void SetSelectedParameters(bool onSelectComp = false)
        {
            // Rebuilds the right panel from the per-component container. Each stored data source
            // becomes a key of parameter, quantity, feeder number and component, and a row is made
            // when the key is new or onSelectComp is true, replacing the map entry. Component
            // names are resolved the same way as in AddSelectedParameter.
            List<MeasurementParamBaseWithQuantityFeederNameChannelName> parameters = new List<MeasurementParamBaseWithQuantityFeederNameChannelName>();

            foreach (var component in _selectedComponentsWithSelectedParameters.GetAllComponents())
            {
                if (_selectedComponentsWithSelectedParameters.TryGetComponentSelectedParameters(component, out HashSet<MeasurementParameterDataSource> hashSet))
                {
                    foreach (var paramDS in hashSet)
                    {
                        var newSelectedParamWithFnCn = new MeasurementParamBaseWithQuantityFeederNameChannelName(
                            paramDS.Parameter, paramDS.Quantity, paramDS.FeederName, paramDS.ChannelName, component);

                        parameters.Add(newSelectedParamWithFnCn);
                    }
                }
            }

            var parametersFilter = new Dictionary<MeasurementParamBaseWithQuantityFeederNameChannelName, int>();
            foreach (MeasurementParamBaseWithQuantityFeederNameChannelName param in parameters)
            {
                if (parametersFilter.ContainsKey(param))
                    parametersFilter[param]++;
                else
                    parametersFilter[param] = 1;
            }
            foreach (MeasurementParamBaseWithQuantityFeederNameChannelName paramWithQuantityFeederNameChannelName in parameters)
            {
                bool canRemove = true;
                // Feeder is taken the same way as in AddSelectedParameter, so the keys match.
                MeasurementParamBaseWithQuantity paramWithQuantity = new MeasurementParamBaseWithQuantity(paramWithQuantityFeederNameChannelName.Parameter,
                    paramWithQuantityFeederNameChannelName.Quantity,
                    (paramWithQuantityFeederNameChannelName.Parameter is NetworkFeederMeasurementParameter) ? (paramWithQuantityFeederNameChannelName.Parameter as NetworkFeederMeasurementParameter).FeederNumber : 0,
                    paramWithQuantityFeederNameChannelName.CompID);//for compute hash
                bool showChannelName = true;
                bool showComponentName = true;
                // RecurringChannels turns off both flags; the wave, changeable, one-channel and
                // scatter charts turn off only the channel name; any other chart does so for
                // sequential-base parameters.
                switch (ChartType)
                {
                    case ChartDisplayType.RecurringChannels:
                        showChannelName = false;
                        showComponentName = false;
                        break;
                    case ChartDisplayType.WavePlot:
                    case ChartDisplayType.Changeble:
                    case ChartDisplayType.OneChannel:
                    case ChartDisplayType.AccumulatedScatterPlot:
                    case ChartDisplayType.EpisodeScatterPlot:
                    case ChartDisplayType.RecrSummationScatterPlot:
                        showChannelName = false;
                        break;
                    default:
                        if (paramWithQuantity.Parameter.CalcultionBase == CalculationBase.Sequential)
                            showChannelName = false;
                        break;
                }
                var numberOfCalcSelectedComponents = _selectedComponentsWithSelectedParameters.GetAllComponents().Count();
                var selectedCurrentCompCount = _currentSelectedComponents.Count;

                string componentName = "";
                foreach (var url in _addInvestigationDataSource.GetSelectedServersURLs())
                {
                    if (paramWithQuantityFeederNameChannelName.CompID != Guid.Empty)
                        componentName = _investigationService.GetComponentName
                            (url, paramWithQuantityFeederNameChannelName.CompID);

                    if (!string.IsNullOrEmpty(componentName))
                    {
                        componentName = componentName + ": ";
                        break;
                    }
                }
                if (string.IsNullOrEmpty(componentName))
                    if (!_addInvestigationDataSource.ComponentsNamesMap.TryGetValue(paramWithQuantityFeederNameChannelName.CompID, out componentName))
                        componentName = string.Empty;
                    else
                        componentName += ": ";




                if (!_selectedParameters.ContainsKey(paramWithQuantity) || onSelectComp)
                {
                    var paramViewModel = new SelectedParameterViewModel(
                        paramWithQuantity,
                        true,
                        UnselectParameter,
                        DisplayFeeders(),
                        componentName,
                        paramWithQuantityFeederNameChannelName.FeederName,
                        paramWithQuantityFeederNameChannelName.ChannelName,
                        canRemove,
                        showChannelName,
                        showComponentName);

                    _selectedParameters[paramWithQuantity] = paramViewModel;

                    // A rebuilt row is appended only when SelectedParameters does not already
                    // contain one equal to it.
                    if (!SelectedParameters.Contains(paramViewModel))
                        SelectedParameters.Add(paramViewModel);
                }
            }
        }

        /// <summary>
        /// Unselect a parameter in the right panel
        /// </summary>
        /// <param name="paramWithQuantity"></param>
        private void UnselectParameter(MeasurementParamBaseWithQuantity paramWithQuantity)
        {
            // Callback handed to every row. It removes the key from the map, the row from the
            // list, and the parameter from the key's own component in the container; keys not in
            // the map are ignored. The key's Component must hold a value, because Component.Value
            // is read.
            SelectedParameterViewModel selectedParameter = null;

            if (_selectedParameters.TryGetValue(paramWithQuantity, out selectedParameter))
            {
                _selectedParameters.Remove(paramWithQuantity);
                SelectedParameters.Remove(selectedParameter);

                var token = new HashSet<Guid> { paramWithQuantity.Component.Value };
                _selectedComponentsWithSelectedParameters.RemoveParameterFromComponents(token, paramWithQuantity);
            }
        }

        /// <summary>
        /// Builds one data source per current component that has a container, each with its own
        /// clone of the parameter and the selected quantity. The descriptor depends on the sorting
        /// type: channel number, type, name and units in channel mode; _selectedFeeder and its name
        /// in feeder mode; an empty one in custom mode.
        /// </summary>
        private IEnumerable<MeasurementParameterDataSource> CreateParamDataSourcesForCurrentSelection(MeasurementParameterBase param)
        {
            List<MeasurementParameterDataSource> measurementParameterDataSources = new List<MeasurementParameterDataSource>();
            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.Channel:
                    ChannelMeasurementParameter channelParam = param as ChannelMeasurementParameter;
                    // In channel mode, a parameter that is not a ChannelMeasurementParameter
                    // yields no data sources.
                    if (channelParam != null)
                    {
                        foreach (var componentID in _currentSelectedComponents)
                        {
                            ComponentAvailableParametersContainer availableParametersContainer;
                            if (_addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters.TryGetValue(componentID, out availableParametersContainer))
                            {

                                ChannelTypeEnum channelType;
                                // Missing channel details fall back to the UNKNOWN type and to
                                // null units and name, so the data source is still created.
                                if (!availableParametersContainer.TryGetChannelType(channelParam.ChannelNumber, out channelType))
                                    channelType = ChannelTypeEnum.UNKNOWN;

                                UnitBase newUnitBase;
                                if (!availableParametersContainer.TryGetChannelUnits(channelParam.ChannelNumber, out newUnitBase))
                                    newUnitBase = null;


                                string newChannelName;
                                if (!availableParametersContainer.TryGetChannelName(channelParam.ChannelNumber, out newChannelName))
                                    newChannelName = null;

                                var paramDescriptor = new ParameterDescriptor()
                                {
                                    Channel = channelParam.ChannelNumber,
                                    ChannelType = channelType,
                                    ChannelName = newChannelName,
                                    CustomUnits = newUnitBase
                                };

                                var paramDS = new FENROBEX.CommonUI.Data.MeasurementParameterDataSource(availableParametersContainer.ServerURL, availableParametersContainer.CompID, param.Clone() as MeasurementParameterBase,
                                        _selectedQuantity.Value, paramDescriptor);

                                measurementParameterDataSources.Add(paramDS);
                            }
                        }
                    }
                    break;
                case MeasurementParameterSortingType.NetworkFeeder:
                    foreach (var componentID in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer availableParametersContainer;
                        if (_addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters.TryGetValue(componentID, out availableParametersContainer))
                        {

                            string newFeederName;
                            // The descriptor takes _selectedFeeder, the feeder chosen in the
                            // column, not the feeder number stored in the parameter.
                            if (!availableParametersContainer.TryGetFeederName(_selectedFeeder, out newFeederName))
                                newFeederName = null;

                            var paramDescriptor = new ParameterDescriptor()
                            {
                                Feeder = _selectedFeeder,
                                FeederName = newFeederName
                            };

                            MeasurementParameterDataSource paramDS = new FENROBEX.CommonUI.Data.MeasurementParameterDataSource(availableParametersContainer.ServerURL, availableParametersContainer.CompID, param.Clone() as MeasurementParameterBase,
                                        _selectedQuantity.Value, paramDescriptor);

                            measurementParameterDataSources.Add(paramDS);
                        }
                    }
                    break;
                case MeasurementParameterSortingType.Custom:

                    foreach (var componentID in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer availableParametersContainer;
                        if (_addInvestigationDataSource.SelectedComponentsIDsWithAvailableParameters.TryGetValue(componentID, out availableParametersContainer))
                        {


                            MeasurementParameterDataSource paramDS = new FENROBEX.CommonUI.Data.MeasurementParameterDataSource(availableParametersContainer.ServerURL, availableParametersContainer.CompID, param.Clone() as MeasurementParameterBase,
                                        _selectedQuantity.Value, new ParameterDescriptor());

                            measurementParameterDataSources.Add(paramDS);
                        }
                    }
                    break;
            }
            return measurementParameterDataSources;
        }
        #endregion

        #region Focus searching field methods

        /// <summary>
        /// Does nothing until at least one component is selected; then it focuses the custom or the
        /// standard search box, depending on the sorting type.
        /// </summary>
        private void SetParametersSearchFealdFocus()
        {
            if ((_currentSelectedComponents == null) || (_currentSelectedComponents.Count == 0))
                return;

            if (_selectedMeasurementParameterSortingType == MeasurementParameterSortingType.Custom)
                SetFocusToCustomParametersSearchField();
            else
                SetFocusToParametersSearchField();
        }

        /// <summary>
        /// The first request waits DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS on a
        /// System.Timers.Timer; later requests toggle IsFocused at once.
        /// </summary>
        private void SetFocusToParametersSearchField()
        {
            if (_isFirstTimeFocus)
            {
                _isFirstTimeFocus = false;

                _isFocusTimer = new Timer(DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS);
                _isFocusTimer.Elapsed += _isFocusTimer_Elapsed;
                _isFocusTimer.Start();
            }
            else
            {
                // Setting false and then true makes a change notification fire even when IsFocused
                // was already true.
                IsFocused = false;
                IsFocused = true;
            }
        }

        private void SetFocusToCustomParametersSearchField()
        {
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
        /// Runs on a thread-pool thread. The timer is stopped, unsubscribed and disposed so it
        /// fires only once, then the focus toggle runs synchronously on the captured dispatcher at
        /// Background priority.
        /// </summary>
        private void _isFocusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _isFocusTimer.Stop();
            _isFocusTimer.Elapsed -= _isFocusTimer_Elapsed;
            _isFocusTimer.Dispose();

            _dispatcher.Invoke(() =>
            {
                IsFocused = false;
                IsFocused = true;
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Same one-shot pattern for the custom search box, using its own timer and flag.
        /// </summary>
        private void _isCustomFocusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _isCustomFocusTimer.Stop();
            _isCustomFocusTimer.Elapsed -= _isCustomFocusTimer_Elapsed;
            _isCustomFocusTimer.Dispose();

            _dispatcher.Invoke(() =>
            {
                IsCustomFocused = false;
                IsCustomFocused = true;
            }, DispatcherPriority.Background);
        }
        #endregion

        #region Validation

        /// <summary>
        /// No object-level error is reported; only the per-property indexer returns messages.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }

        /// <summary>
        /// Properties checked by IsValid and by the indexer; any other property name yields no
        /// error.
        /// </summary>
        private static readonly string[] ValidatedProperties = { "HarmonicRange" };
        /// <summary>
        /// False when any validated property has an error, which means when HarmonicRange is blank
        /// or does not parse within the current range.
        /// </summary>
        public bool IsValid()
        {
            foreach (string property in ValidatedProperties)
                if (GetValidationError(property) != null)
                    return false;

            return true;
        }

        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName)
            {
                case ("HarmonicRange"):
                    error = ValidateHarmonicRange();
                    break;
                default:
                    break;
            }

            return error;
        }

        /// <summary>
        /// Null, empty and whitespace-only text all count as missing.
        /// </summary>
        private static bool IsStringMissing(string value)
        {
            return (string.IsNullOrEmpty(value) || value.Trim() == string.Empty);
        }

        /// <summary>
        /// Parses the range only for its error message; the numbers are discarded.
        /// </summary>
        private string ValidateHarmonicRange()
        {
            string errorMessage;
            GetHarmonicHumbers(HarmonicRange, out errorMessage);
            return errorMessage;
        }

        #endregion

        /// <summary>
        /// Collects keys from the ComponentTreeItemViewModel items, ignoring any other tree items,
        /// and applies them by state: Add and Remove edit the current set, Change replaces it, and
        /// Clear leaves it as it is. Null arguments return before anything changes.
        /// </summary>
        public void OnComponentsTreeSelectionChanged(object sender, SelectionChangedArgs arg)
        {
            if (arg == null || arg.SelectedTreeItems == null)
            {
                return;
            }
            HashSet<Guid> temp = new HashSet<Guid>();
            foreach (TreeItemViewModel treeItem in arg.SelectedTreeItems)
            {
                ComponentTreeItemViewModel item = treeItem as ComponentTreeItemViewModel;
                if (item != null)
                {
                    temp.Add(item.ComponentKey);
                }
            }
            switch (arg.SelectionState)
            {
                case SelectionState.Add:
                    foreach (Guid componentID in temp)
                    {
                        _currentSelectedComponents.Add(componentID);
                    }
                    break;
                case SelectionState.Change:
                    // Change swaps in the new set object instead of editing the old one.
                    _currentSelectedComponents = temp;
                    break;
                case SelectionState.Remove:
                    foreach (Guid componentID in temp)
                    {
                        _currentSelectedComponents.Remove(componentID);
                    }
                    break;
                case SelectionState.Clear:
                    break;
                default:
                    break;
            }

            // Every state, including Clear, reaches this point, so the sorting type is picked
            // again and all columns are rebuilt from the current set.
            SelectSortingTypeViewModel();
        }
    }
}
