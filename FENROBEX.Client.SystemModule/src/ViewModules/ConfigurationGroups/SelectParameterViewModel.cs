/*
 * Drives a dialog where the user picks one measurement parameter for a set of components and, on
 * OK, sends each component's parameter set to the real-time data service. At construction the
 * incoming configuration is turned into per-component data sources, and its component ids become
 * the current selection that every column builder reads. Choices cascade through property setters:
 * the sorting mode loads feeders or groups, a group fills phases or channels, those fill
 * calculation bases, and a base or a harmonic number builds the parameter that
 * AddSelectedParameter keeps as the single selection. Custom groups come from configuration XML
 * fetched through the configuration service. Search-box focus is first set from a timer and then
 * marshalled back to the captured dispatcher, and Close raises RequestClose for both OK and
 * Cancel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Parameters;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.MeasurementParameters;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.MeasurementsParameters;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Converters;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PQZxml;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Threading;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Utils;
using Group = FENROBEX.Data.Measurements.Enums.Group;


namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    /// <summary>
    /// Acts as a closable view model: RequestClose, IsCanceled and CanClose serve ICloseViewModel,
    /// and IDataErrorInfo validation covers only the HarmonicRange text. The empty string passed to
    /// the base constructor is the view model name.
    /// </summary>
    public class SelectParameterViewModel : BaseNamedViewModel, IDataErrorInfo, ICloseViewModel
    {
        #region constructor

        /// <summary>
        /// Raised by Close with empty event args from both the OK command and Cancel. Only the
        /// Cancel path sets IsCanceled to true first, so a handler can read that flag to learn
        /// which one ended the dialog.
        /// </summary>
        public event EventHandler RequestClose;
        #region constants

        /// <summary>
        /// Resolved once per instance through the translation manager, with an English fallback.
        /// The harmonic parsers return this one text for every kind of bad part: not a number,
        /// outside the current bounds, or a reversed range.
        /// </summary>
        private readonly string HARMONIC_RANGE_ERROR_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Investigation_HarmonicsIvalidRangeCaption", "Range must be a number or a range (e.g 0-25)");

        /// <summary>
        /// Returned by GetHarmonicHumbers when the whole range text is null, empty or whitespace
        /// only, before any splitting happens.
        /// </summary>
        private readonly string HARMONIC_RANGE_CAN_NOT_BE_EMPTY_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_Msg_HarmonicRangeCanNotBeEmpty", "Range can't be empty");
        private readonly string DEFAULT_HARMONIC_DISPLAY_MAX = "-25";

        /// <summary>
        /// Also serves as the no-filter sentinel: both filter properties compare their text with
        /// this translated string, and a match means every item is shown.
        /// </summary>
        private readonly string FILTER_WATERMARK_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_Msg_FilterWatermark", "Search...");

        /// <summary>
        /// Shared harmonic bounds for GetHarmonicMinMaxForCurrentSelection. _currentHarmonicMin and
        /// _currentHarmonicMax start at these same values, 1 and 511.
        /// </summary>
        private const int DEFAULT_MIN_HARMONIC_RANGE = 1;
        private const int DEFAULT_MAX_HARMONIC_RANGE = 511;
        /// <summary>
        /// Upper end, inclusive, of the channel numbers that GetSupportedChannels lists.
        /// </summary>
        private const int DEFAULT_MAX_CHANNELS = 1000;
        #endregion

        /// <summary>
        /// configuration maps each server key to component ids and their current parameter lists.
        /// It seeds the per-component selection container, defines which components count as
        /// currently selected, and is the exact set the OK command walks later.
        /// </summary>
        public SelectParameterViewModel(ServerCompositeKey serverKey, Dictionary<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>> configuration, IConfigurationService configurationService) : base("")
        {
            // Written while SelectedParameters is still null, so the setter only stores false and
            // raises its change notification.
            IsAggregatedEvent = false;
            // Built before the sorting type is set, because the setter triggers a load that reads
            // these lists.
            UnavailableParametersByNetworkFeeder = GetUnavailableParametersByNetworkFeeder();
            UnavailableParametersByChannel = GetUnavailableParametersByChannel();
            // Both lookup tables are filled once here. The phase and base switch methods hand out
            // these same list instances, not copies.
            CreatePhasesGroups();
            CreateBasedOnGroups();

            _configurationService = configurationService;
            _serverKey = serverKey;
            _configuration = configuration;
            // Keys the bound SelectedParameters list by parameter plus quantity. IsValid reads its
            // count, so OK stays unavailable while this dictionary is empty.
            _selectedParameters = new Dictionary<MeasurementParamBaseWithQuantity, SelectedParameterViewModel>();
            // Maps a component id to its available-parameters container. The feeder, channel and
            // data-source builders look each selected component up here and skip any id that has
            // no entry.
            _selectedComponentsIDsWithAvailableParameters = new Dictionary<Guid, ComponentAvailableParametersContainer>();
            // Must run before the sorting type is set; this also fills _currentSelectedComponents.
            _selectedComponentsWithSelectedParameters = CreateSelectedComponentsWithParameters(configuration);
            // These collections are created once and later only cleared and refilled, so bindings
            // attached to them keep the same instances through every mode change.
            AvailableParameters = new ObservableCollection<ValueAndDescription<Group>>();
            AvailableChannels = new ObservableCollection<ValueAndDescription<uint>>();
            // A fixed list of channel numbers, independent of which components are selected.
            SupportedChannels = GetSupportedChannels();
            SelectedChannels = new ObservableCollection<ValueAndDescription<uint>>();
            // Subscribed before the sorting type is assigned, so channel adds during the first
            // load already refill the bases.
            SelectedChannels.CollectionChanged += SelectedChannels_CollectionChanged;
            AvailableCustomGroups = new ObservableCollection<ValueAndDescription<string>>();
            AvailableBases = new ObservableCollection<ValueAndDescription<CalculationBase>>();
            AvailableFeeders = new ObservableCollection<ValueAndDescription<uint>>();
            AvailablePhases = new ObservableCollection<ValueAndDescription<PhaseMeasurementWithDuplicationsEnum>>();
            SelectedPhases = new ObservableCollection<ValueAndDescription<PhaseMeasurementWithDuplicationsEnum>>();
            SelectedPhases.CollectionChanged += SelectedPhases_CollectionChanged;
            SelectedParameters = new ObservableCollection<SelectedParameterViewModel>();
            // The command takes a nullable selection type. Its handler stores it and rebuilds the
            // current selection for whichever sorting mode is active.
            SelectedHarmonicSelectionTypeCommand = new DelegateCommand<HarmonicSelectionType?>(SelectedHarmonicSelectionTypeCommandHandler);
            // Creates the feeder, channel and custom entries; the load triggered below raises a
            // change notification for this list.
            InitMeasurementParameterSortingTypes();
            // Resolved from the service locator rather than passed in; the OK command is its only
            // user in this class.
            _rtService = ServiceLocator.Current.GetInstance<IRealTimeDataService>();
            // Captured so the focus timers can return to this thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
            // The setter immediately loads data for feeder mode.
            SelectedMeasurementParameterSortingType = MeasurementParameterSortingType.ByNetworkFeeder;
            // Removes only the parameters shared by every selected component, from the view, the
            // lookup dictionary and the per-component container.
            ClearAllItemsCommand = new DelegateCommand(() => { ClearAllParametersForSelectedComponentsOnTree(); });
            // Pushes the full parameter set of every component in the original configuration, one
            // service call per component, awaited in sequence so the calls never overlap. The
            // dialog closes whether the calls succeed or throw.
            OkCommand = new RelayCommand(async () =>
            {
                // Neither this write nor the reset below raises a change notification, because
                // InLoadingState is a plain auto-property.
                InLoadingState = true;
                try
                {
                    // The lambda captures the constructor argument, the same dictionary stored in
                    // _configuration, so the servers and components sent are fixed when the dialog
                    // is created.
                    foreach (KeyValuePair<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>> serverAndCom in configuration)
                    {
                        // d.Key is the component id. The parameter list stored with it in the
                        // configuration is not read here; only the container's current contents
                        // are sent.
                        foreach (KeyValuePair<Guid, IEnumerable<MeasurementParameterBase>> d in serverAndCom.Value)
                        {
                            // Takes what the container currently holds for the component. The
                            // result is null when the component has no entry.
                            IEnumerable<MeasurementParameterBase> allParamsToSet = GetSelectedAndUnselectedParameters(serverAndCom.Key, d.Key);
                            foreach (MeasurementParameterBase p in allParamsToSet)
                            {
                                // Set the SyncInterval that matches the parameter's calculation base.
                                p.SyncInterval = GetEqualSyncAndCalcBase.GetSync(p.CalcultionBase);
                            }
                            // Each call targets a single component id, so a failure stops the
                            // remaining components. Components already sent keep their new
                            // parameters.
                            await _rtService.SetRTParametersAsync(allParamsToSet, serverAndCom.Key, new List<Guid>() { d.Key });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only logged. The dialog still closes, and the user gets no
                    // message.
                    UILoggerUtils.LogException(ex);
                }
                // Reached after success and after a logged exception alike, so the loading flag is
                // reset before every close request from this command.
                InLoadingState = false;
                Close();
            }, this.IsValid);
            // Cancel marks IsCanceled before raising RequestClose; nothing is sent to the
            // real-time service on this path.
            CancelCommand = new DelegateCommand(() => { this.Cancel(); });
            // Reset after the initial load. Only a feeder-mode parameter built for a combined
            // phase on channel 0 sets it to true.
            this.IsAllChannels = false;
        }

        // Populate the list with all the channels.
        private ObservableCollection<uint> GetSupportedChannels()
        {
            // Example: with DEFAULT_MAX_CHANNELS at 1000 the list is 1, 2, up to 1000. Channel 0,
            // which feeder mode uses for combined phases, is never listed here.
            ObservableCollection<uint> channels = new ObservableCollection<uint>();
            for (uint index = 1; index <= DEFAULT_MAX_CHANNELS; index++)
            {
                channels.Add(index);
            }
            return channels;
        }

        /// <summary>
        /// Adding a channel refills the bases; a reset empties them. Removal leaves the bases as
        /// they are.
        /// </summary>
        private void SelectedChannels_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    AvailableBases.Clear();
                    // In feeder or custom mode an added channel leaves the bases empty, because
                    // only the channel branch refills them.
                    if (SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.ByChannel)
                    {
                        FillBasedOnColumnSortedByChannel();
                    }
                    break;
                // Reset is what ObservableCollection.Clear raises, so clearing SelectedChannels
                // from the SelectedParameter setter empties the bases too.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    AvailableBases.Clear();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the per-component container built from the configuration, not the bound
        /// SelectedParameters list, so a fresh single pick in the dialog leaves this value
        /// unchanged.
        /// </summary>
        public bool IsSelectedParametersEmpty
        {
            get
            {
                return _selectedComponentsWithSelectedParameters.IsEmpty;
            }
        }
        #endregion

        #region data fields
        /// <summary>
        /// Plain auto-property: writes raise no change notification.
        /// </summary>
        public bool IsAllChannels { get; set; }
        /// <summary>
        /// Filled by InitMeasurementParameterSortingTypes; SelectSortingTypeViewModel sets
        /// IsEnabled on each entry.
        /// </summary>
        public ObservableCollection<MeasurementParameterSortingTypeViewModel> MeasurementParameterSortingTypes { get; private set; }
        public MeasurementParameterSortingType SelectedMeasurementParameterSortingType
        {
            get { return _selectedMeasurementParameterSortingType; }
            set
            {
                // There is no equality check: assigning the current value again still rebuilds
                // every column from scratch.
                _selectedMeasurementParameterSortingType = value;
                SetDataAccordingMeasurementParameterSortingType();
                RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                // Both filtered lists depend on the mode's freshly loaded data, so they are
                // announced here even when their filter text has not changed.
                RaisePropertyChanged("FilteredAvailableParameters");
                RaisePropertyChanged("FilteredCustomGroups");

                // Filter text box.
                this.SetParametersSearchFealdFocus();
            }
        }

        /// <summary>
        /// Unfiltered group list, refilled by LoadAvailableParameters in MeasurementGroupComparer
        /// order; bindings read it through FilteredAvailableParameters.
        /// </summary>
        public ObservableCollection<ValueAndDescription<Group>> AvailableParameters { get; set; }
        /// <summary>
        /// The watermark text means no filter. Matching is case-insensitive substring matching.
        /// </summary>
        public IEnumerable<ValueAndDescription<Group>> FilteredAvailableParameters
        {
            get
            {
                if (_filter.Equals(FilterWatermark))
                {
                    return AvailableParameters;
                }
                // Example: filter "volt" finds a description "Voltage RMS" at index 0, which is
                // above -1, so that item stays. With a filter the result is a new list on each
                // call, so changes show only when FilteredAvailableParameters is raised.
                return AvailableParameters.Where(param => param.Description.IndexOf(_filter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }
        /// <summary>
        /// Holds the normalized filter text; it starts unset and gets its first value through the
        /// Filter setter.
        /// </summary>
        private string _filter;
        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // The raw value is stored first and then normalized in place, so the getter
                // returns the cleaned text.
                _filter = value;

                // Leading spaces are dropped and runs of whitespace collapse to one space.
                // Example: "  a   b" becomes "a b".
                if (!string.IsNullOrEmpty(_filter))
                {
                    // Only the start is trimmed: "abc " keeps its trailing space and then matches
                    // only descriptions that contain "abc" followed by a space.
                    _filter = _filter.TrimStart();
                    _filter = Regex.Replace(_filter, @"\s+", " ");
                }

                // Null throws here. Typing the watermark text itself raises no change.
                if (!_filter.Equals(FilterWatermark))
                {
                    // Only FilteredAvailableParameters is announced. No change is raised for
                    // Filter itself, so the normalized text is not pushed back through
                    // notification.
                    RaisePropertyChanged("FilteredAvailableParameters");
                }
            }
        }

        /// <summary>
        /// Custom-group filter text, stored exactly as typed.
        /// </summary>
        private string _customGroupsFilter;
        public string CustomGroupsFilter
        {
            get
            {
                return _customGroupsFilter;
            }

            set
            {
                // Unlike Filter, no trimming or whitespace collapsing is applied, so leading
                // spaces take part in the match.
                _customGroupsFilter = value;

                // Text equal to the watermark raises nothing, the same rule the Filter setter
                // follows.
                if (!_customGroupsFilter.Equals(this.FilterWatermark))
                {
                    RaisePropertyChanged("FilteredCustomGroups");
                }
            }
        }

        /// <summary>
        /// Exposes the translated watermark so the filter getters and setters can compare against
        /// it.
        /// </summary>
        public string FilterWatermark
        {
            get
            {
                return FILTER_WATERMARK_MSG;
            }
        }
        /// <summary>
        /// null clears every column that depends on the group: channels, phases and bases.
        /// </summary>
        private Group? _selectedParameter;
        public Group? SelectedParameter
        {
            get { return _selectedParameter; }
            set
            {
                _selectedParameter = value;

                // Picking a parameter fills only the next column. Bases follow once phases
                // (feeder) or channels (channel) are chosen.
                if (_selectedParameter.HasValue)
                {
                    // Each new group hides the harmonic column. It comes back only when a base or
                    // phase is chosen for a harmonic group.
                    IsDisplayHarmonicColumn = false;
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.ByNetworkFeeder:
                            FillPhasesColumnSortedByFeederNetwork();
                            break;

                        case MeasurementParameterSortingType.ByChannel:
                            FillChannelsColumnSortedByChannel();
                            // IsChannelsSelectorVisible is a plain auto-property, so the raise
                            // after the branches is what makes this change visible.
                            IsChannelsSelectorVisible = true;
                            break;
                    }
                }
                else
                {
                    // Clearing the parameter resets every dependent column so no stale phase,
                    // channel or base stays selected.
                    AvailableChannels.Clear();
                    SelectedChannels.Clear();
                    AvailableBases.Clear();
                    AvailablePhases.Clear();
                    SelectedPhases.Clear();
                    IsChannelsSelectorVisible = false;
                }
                // Raised on both branches, including when a group is picked in feeder or custom
                // mode and the flag did not change.
                RaisePropertyChanged("IsChannelsSelectorVisible");
            }
        }
        /// <summary>
        /// Backing value for whether the harmonic number column is shown.
        /// </summary>
        private bool _isDisplayHarmonicColumn;
        public bool IsDisplayHarmonicColumn
        {
            get { return _isDisplayHarmonicColumn; }
            set
            {
                _isDisplayHarmonicColumn = value;

                RaisePropertyChanged("IsDisplayHarmonicColumn");
                // Rebuilds the harmonic list from the bounds every time the column is shown.
                // Example: bounds 2..50 give 49 entries.
                if (_isDisplayHarmonicColumn)
                {
                    // Must run before the loop, which reads _currentHarmonicMin and
                    // _currentHarmonicMax.
                    GetHarmonicMinMaxForCurrentSelection();


                    // A new collection replaces the old one, so the explicit raise below is what
                    // tells bindings about the new instance.
                    SupportedHarmonics = new ObservableCollection<int>();
                    for (int i = _currentHarmonicMin; i <= _currentHarmonicMax; i++)
                    {
                        SupportedHarmonics.Add(i);
                    }
                    RaisePropertyChanged("SupportedHarmonics");
                }
            }
        }

        /// <summary>
        /// Harmonic numbers offered in the column, rebuilt from the current bounds each time the
        /// column is shown.
        /// </summary>
        public ObservableCollection<int> SupportedHarmonics { get; set; }
        private HarmonicSelectionType? _selectedHarmonicSelectionType;
        public DelegateCommand<HarmonicSelectionType?> SelectedHarmonicSelectionTypeCommand { get; private set; }

        /// <summary>
        /// Plain text with no change notification; validation runs through IDataErrorInfo under the
        /// name "HarmonicRange".
        /// </summary>
        public string HarmonicRange { get; set; }

        /// <summary>
        /// Channels offered for the chosen group. FillChannelsColumnSortedByChannel fills it, and
        /// it is emptied when the group is cleared.
        /// </summary>
        public ObservableCollection<ValueAndDescription<uint>> AvailableChannels { get; set; }
        /// <summary>
        /// Fixed list from GetSupportedChannels, numbers 1 through DEFAULT_MAX_CHANNELS.
        /// </summary>
        public ObservableCollection<uint> SupportedChannels { get; set; }

        /// <summary>
        /// Single chosen channel; SetSelectedParameterSortedByChannel builds the parameter from
        /// this value.
        /// </summary>
        private uint _selectedChannel;
        public uint SelectedChannel
        {
            get { return _selectedChannel; }
            set
            {
                _selectedChannel = value;
                // Refills the bases on every write. Channel mode shares the feeder-mode base table
                // through FillBasedOnColumnSortedByChannel.
                FillBasedOnColumnSortedByChannel();
            }
        }
        /// <summary>
        /// Set when a group is picked in channel mode and cleared when the group is cleared; the
        /// SelectedParameter setter raises its change.
        /// </summary>
        public bool IsChannelsSelectorVisible { get; set; }

        /// <summary>
        /// Filled asynchronously by BuidAvailableParametersSortedByCustom, one entry per distinct
        /// group.
        /// </summary>
        public ObservableCollection<ValueAndDescription<string>> AvailableCustomGroups { get; set; }
        public IEnumerable<ValueAndDescription<string>> FilteredCustomGroups
        {
            get
            {
                // Unlike FilteredAvailableParameters, a null or empty filter here also counts as
                // no filter.
                if (string.IsNullOrEmpty(_customGroupsFilter) || _customGroupsFilter.Equals(FilterWatermark))
                {
                    return AvailableCustomGroups;
                }
                // Example: filter "temp" keeps a group described as "Temperature", because the
                // ignore-case search finds it at index 0.
                return AvailableCustomGroups.Where(param => param.Description.IndexOf(_customGroupsFilter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }
        /// <summary>
        /// Name of the chosen custom group. It is the key into CustomCalculationBasesByGroupDict
        /// and the value matched to find the first custom parameter of that group.
        /// </summary>
        private string _selectedCustomGroup;

        public string SelectedCustomGroup
        {
            get { return _selectedCustomGroup; }
            set
            {
                _selectedCustomGroup = value;
                // Bases are filled only in custom mode and only for a non-empty name, so clearing
                // the selection leaves the previous bases in place.
                if (!string.IsNullOrEmpty(_selectedCustomGroup) && this.SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.ByCustomGroup)
                {
                    FillBasedOnColumnSortedByCustomGroup();
                }
            }
        }

        /// <summary>
        /// Bases offered for the current group; cleared whenever an upstream choice changes.
        /// </summary>
        public ObservableCollection<ValueAndDescription<CalculationBase>> AvailableBases { get; set; }
        /// <summary>
        /// null until a base is picked; the setter acts only on a value.
        /// </summary>
        private CalculationBase? _selectedBase;

        public CalculationBase? SelectedBase
        {
            get { return _selectedBase; }
            set
            {
                _selectedBase = value;
                // Picking a base commits the selection. In feeder and channel modes, harmonic
                // groups wait for SelectedHarmonic instead.
                if (_selectedBase.HasValue)
                {
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.ByNetworkFeeder:
                            // SelectedParameter.Value throws if a base is chosen with no parameter
                            // selected.
                            if (DisplayHarmonicColumnForStandardParameters(SelectedParameter.Value) == false)
                            {
                                // For non-harmonic groups the parameter is built now from the
                                // selected phases. For harmonic groups the SelectedHarmonic setter
                                // builds it later.
                                SetSelectedParameterSortedByFeederNetwork();
                            }
                            break;
                        case MeasurementParameterSortingType.ByChannel:
                            if (DisplayHarmonicColumnForStandardParameters(SelectedParameter.Value) == false)
                            {
                                SetSelectedParameterSortedByChannel();
                            }
                            break;
                        case MeasurementParameterSortingType.ByCustomGroup:
                            // Custom groups are added as soon as a base is picked; the harmonic
                            // check is not used for them.
                            SetSelectedParametersSortedByCustom();
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Channels ticked in the view. Adding one refills the bases, but the parameter built in
        /// channel mode reads SelectedChannel, not this list.
        /// </summary>
        public ObservableCollection<ValueAndDescription<uint>> SelectedChannels { get; set; }

        private void SelectedBases_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Feeders offered for the selected components, sorted by name; only
        /// FillFeederColumnSortedByNetworkFeeder adds to it.
        /// </summary>
        public ObservableCollection<ValueAndDescription<uint>> AvailableFeeders { get; set; }
        private uint _selectedFeeder;

        public uint SelectedFeeder
        {
            get { return _selectedFeeder; }
            set
            {
                // In feeder mode every write, even of the same value, clears the phases and bases
                // and reloads the group list.
                _selectedFeeder = value;
                switch (SelectedMeasurementParameterSortingType)
                {
                    case MeasurementParameterSortingType.ByNetworkFeeder:
                        // Other modes store the value and rebuild nothing.
                        BuildAvailableParametersSortedByNetworkFeeder();
                        this.SetParametersSearchFealdFocus();
                        break;

                }
            }
        }
        /// <summary>
        /// True for zero or one feeder and false when there are several, so the feeder picker can
        /// be hidden in the first two cases.
        /// </summary>
        private bool _isCurrentSelectedComponentsHasAtMostOneFeeder;
        public bool IsCurrentSelectedComponentsHasAtMostOneFeeder
        {
            get { return _isCurrentSelectedComponentsHasAtMostOneFeeder; }
            set
            {
                _isCurrentSelectedComponentsHasAtMostOneFeeder = value;
                RaisePropertyChanged("IsCurrentSelectedComponentsHasAtMostOneFeeder");
            }
        }
        /// <summary>
        /// Phase options for the chosen group, combined entries first and per-line phases after
        /// them.
        /// </summary>
        public ObservableCollection<ValueAndDescription<PhaseMeasurementWithDuplicationsEnum>> AvailablePhases { get; set; }
        /// <summary>
        /// Phases ticked in the view. Each add triggers the aggregated-column check and, in feeder
        /// mode, a base refill.
        /// </summary>
        public ObservableCollection<ValueAndDescription<PhaseMeasurementWithDuplicationsEnum>> SelectedPhases { get; set; }

        /// <summary>
        /// Any added phase reloads the bases, and a reset also hides the aggregated column.
        /// Removing a single phase changes neither.
        /// </summary>
        private void SelectedPhases_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    AvailableBases.Clear();

                    // Runs on every add, so picking any combined phase shows the aggregated column
                    // immediately.
                    CheckShowAggregatedColumn();

                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.ByNetworkFeeder:
                            // Only feeder mode has phases; the bases come from the same group
                            // table that channel mode uses.
                            FillBasedOnColumnSortedByFeederNetwork();
                            break;
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    AvailableBases.Clear();
                    // Reset is what Clear raises, so every phase wipe from the group or feeder
                    // paths also hides the aggregated column and drops the aggregated flag.
                    HideAggregatedColumn();
                    break;
            }
        }

        /// <summary>
        /// Backing value for the aggregated column's visibility; changed only by
        /// CheckShowAggregatedColumn and HideAggregatedColumn.
        /// </summary>
        private bool _isDisplayAggregatedColumn;
        public bool IsDisplayAggregatedColumn
        {
            get
            {
                return _isDisplayAggregatedColumn;
            }
            set
            {
                _isDisplayAggregatedColumn = value;

                RaisePropertyChanged("IsDisplayAggregatedColumn");
            }
        }

        /// <summary>
        /// Clears both the column and the flag. The IsAggregatedEvent setter also pushes false to
        /// the first selected parameter.
        /// </summary>
        private void HideAggregatedColumn()
        {
            IsDisplayAggregatedColumn = false;
            IsAggregatedEvent = false;
        }

        private void CheckShowAggregatedColumn()
        {
            // Shows the aggregated column when any selected phase is one of the combined values
            // from isSelectedPhaseDuplications. It is hidden again only when the phase collection
            // is reset.
            if (SelectedPhases.Any(x => (int)x.Value == 205 || (int)x.Value == 207 || (int)x.Value == 206))
            {
                IsDisplayAggregatedColumn = true;
            }
        }

        /// <summary>
        /// Mirrors the aggregated-event choice and copies it to the first selected parameter on
        /// each write.
        /// </summary>
        private bool _isAggregatedEvent = false;
        public bool IsAggregatedEvent
        {
            get
            {
                return _isAggregatedEvent;
            }
            set
            {
                // Only the first selected parameter receives the flag.
                _isAggregatedEvent = value;
                // Guarded because the constructor writes this before SelectedParameters exists,
                // and the list may also be empty.
                if (this.SelectedParameters != null && this.SelectedParameters.Count > 0)
                {
                    // AddSelectedParameter leaves a single entry, so then this is the current
                    // pick. After SetSelectedParameters it is only the first of several.
                    this.SelectedParameters.First().IsAggregatedEvent = value;
                }
                RaisePropertyChanged("IsAggregatedEvent");
            }
        }

        /// <summary>
        /// Last harmonic chosen; AddSelectedParameters clones every harmonic parameter with this
        /// value.
        /// </summary>
        private int _selectedHarmonic;

        /// <summary>
        /// Every harmonic change immediately rebuilds the selection for feeder and channel modes.
        /// Custom mode ignores it here.
        /// </summary>
        public int SelectedHarmonic
        {
            get { return _selectedHarmonic; }
            set
            {
                // Stored before the rebuild because AddSelectedParameters reads this field, not
                // the argument passed below, when it clones the parameter.
                _selectedHarmonic = value;

                switch (SelectedMeasurementParameterSortingType)
                {
                    case MeasurementParameterSortingType.ByNetworkFeeder:
                        SetSelectedParameterSortedByFeederNetwork(_selectedHarmonic);
                        break;
                    case MeasurementParameterSortingType.ByChannel:
                        SetSelectedParameterSortedByChannel(_selectedHarmonic);
                        break;
                }
            }
        }

        public DelegateCommand ClearAllItemsCommand { get; private set; }
        /// <summary>
        /// Bound list of selected parameters. Its items match the values of _selectedParameters,
        /// because every add, remove and clear path updates both together.
        /// </summary>
        public ObservableCollection<SelectedParameterViewModel> SelectedParameters { get; set; }


        private bool _isFocused = false;
        /// <summary>
        /// Written false then true to request focus. Each write raises IsFocused, so the second
        /// write is a fresh change even when the value was already true.
        /// </summary>
        public bool IsFocused
        {
            get
            {
                return _isFocused;
            }

            set
            {
                _isFocused = value;
                RaisePropertyChanged("IsFocused");
            }
        }

        private bool _isCustomFocused = false;
        /// <summary>
        /// Same toggle scheme as IsFocused, for the custom-group search box.
        /// </summary>
        public bool IsCustomFocused
        {
            get
            {
                return _isCustomFocused;
            }

            set
            {
                _isCustomFocused = value;
                RaisePropertyChanged("IsCustomFocused");
            }
        }
        #endregion

        #region logic fields

        /// <summary>
        /// Groups hidden in feeder mode; built once in the constructor.
        /// </summary>
        private List<Group> UnavailableParametersByNetworkFeeder;
        /// <summary>
        /// The feeder list plus the harmonic, flicker and unbalance groups; built once in the
        /// constructor.
        /// </summary>
        private List<Group> UnavailableParametersByChannel;
        /// <summary>
        /// Per-line phases L1 through L4 plus Average and MAX_AVERAGE, used for most power, voltage
        /// and harmonic groups.
        /// </summary>
        private List<PhaseMeasurementEnum> PhasesGroup_VI;
        /// <summary>
        /// Line and line-to-line voltage phases, used for the RCC groups.
        /// </summary>
        private List<PhaseMeasurementEnum> PhasesGroup_Volt;
        /// <summary>
        /// LN through L4, used for the current groups.
        /// </summary>
        private List<PhaseMeasurementEnum> PhasesGroup_I;
                                          
        /// <summary>
        /// Sequence components plus V0, used for the aggregated, PQZ, flicker and EN50160 groups.
        /// </summary>
        private List<PhaseMeasurementEnum> PhasesGroup_123; 
        /// <summary>
        /// Only NEUTRAL_TO_GND and AVERAGE_VOLTAGE, used for the unbalance groups.
        /// </summary>
        private List<PhaseMeasurementEnum> PhasesGroup_VI123;
        /// <summary>
        /// Base tables returned by GetSupportedNetworkFeederParametersBases. They are shared
        /// instances, so a change to one alters every group mapped to it.
        /// </summary>
        private List<CalculationBase> BasedOnGroup_Common;
        private List<CalculationBase> BasedOnGroup_Power;
        private List<CalculationBase> BasedOnGroup_Unbalance;
        private List<CalculationBase> BasedOnGroup_Current;
        private List<CalculationBase> BasedOnGroup_Harmonics;
        private ServerCompositeKey _serverKey;
        private IConfigurationService _configurationService;
        private MessageWindowVisualState _vState;
        private string _nMessage;
        /// <summary>
        /// Current harmonic bounds. They persist between selections: a group not listed in
        /// GetHarmonicMinMaxForCurrentSelection keeps the previous group's values.
        /// </summary>
        private int _currentHarmonicMin = 1;
        private int _currentHarmonicMax = 511;
        private readonly string DEFAULT_HARMONIC_RANGE = "0-25";
        private Dictionary<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>> _configuration;
        private MeasurementParameterSortingType _selectedMeasurementParameterSortingType;
        /// <summary>
        /// null until GetCustomParameters finishes; replaced on every call, with an empty list when
        /// the status is not OK.
        /// </summary>
        private IEnumerable<CustomMeasurementParameter> _customParams = null;
        /// <summary>
        /// Maps a custom group name to its distinct bases in first-seen order; null until a
        /// successful custom read.
        /// </summary>
        private Dictionary<string, List<CalculationBase>> CustomCalculationBasesByGroupDict = null;
        private Dictionary<Guid, ComponentAvailableParametersContainer> _selectedComponentsIDsWithAvailableParameters;
        private IRealTimeDataService _rtService;
        private PhaseMeasurementEnum? _selectedPhase;
        private Dictionary<MeasurementParamBaseWithQuantity, SelectedParameterViewModel> _selectedParameters;
        /// <summary>
        /// Components whose selections are shown and edited. Filled from the configuration and read
        /// by every column builder and count check.
        /// </summary>
        private HashSet<Guid> _currentSelectedComponents;
        /// <summary>
        /// Per-component data sources built from the configuration; the OK command sends what it
        /// holds.
        /// </summary>
        private ComponentsWithSelectedParametersContainer _selectedComponentsWithSelectedParameters;
        private MeasurementParameterSortingTypeViewModel _customParametersSortingTypeViewModel;

        // Filter
        protected const int DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS = 200;
        /// <summary>
        /// Cleared on the first focus request. Later requests toggle IsFocused directly instead of
        /// starting a timer.
        /// </summary>
        private bool _isFirstTimeFocus = true;
        /// <summary>
        /// Timer for the first focus only; its handler stops and disposes it on the first tick.
        /// </summary>
        private System.Timers.Timer _isFocusTimer = null;
        /// <summary>
        /// UI-thread dispatcher captured at construction; both timer handlers marshal focus changes
        /// through it.
        /// </summary>
        private Dispatcher _dispatcher;

        /// <summary>
        /// Same first-time scheme for the custom search box, with its own flag and timer.
        /// </summary>
        private bool _isCustomFirstTimeFocus = true;
        private System.Timers.Timer _isCustomFocusTimer = null;
        #endregion

        #region init
        /// <summary>
        /// Common and Current hold the same five bases in the same order. Unbalance swaps Cycle_0_5
        /// for CYCLE_10, Harmonics drops Cycle_0_5, and Power holds CYCLE_10 alone.
        /// </summary>
        private void CreateBasedOnGroups()
        {
            BasedOnGroup_Common = new List<CalculationBase>();
            BasedOnGroup_Common.Add(CalculationBase.Cycle_0_5);
            BasedOnGroup_Common.Add(CalculationBase.MEAN_TEN_CYCLE);
            BasedOnGroup_Common.Add(CalculationBase.MEAN_MONTH1);
            BasedOnGroup_Common.Add(CalculationBase.INTERVAL_EN50160_RESOLUTION);
            BasedOnGroup_Common.Add(CalculationBase.COMTRADE);

            BasedOnGroup_Current = new List<CalculationBase>();
            BasedOnGroup_Current.Add(CalculationBase.Cycle_0_5);
            BasedOnGroup_Current.Add(CalculationBase.MEAN_TEN_CYCLE);
            BasedOnGroup_Current.Add(CalculationBase.MEAN_MONTH1);
            BasedOnGroup_Current.Add(CalculationBase.INTERVAL_EN50160_RESOLUTION);
            BasedOnGroup_Current.Add(CalculationBase.COMTRADE);

            BasedOnGroup_Power = new List<CalculationBase>();
            BasedOnGroup_Power.Add(CalculationBase.CYCLE_10);

            BasedOnGroup_Unbalance = new List<CalculationBase>();
            BasedOnGroup_Unbalance.Add(CalculationBase.CYCLE_10);
            BasedOnGroup_Unbalance.Add(CalculationBase.MEAN_TEN_CYCLE);
            BasedOnGroup_Unbalance.Add(CalculationBase.MEAN_MONTH1);
            BasedOnGroup_Unbalance.Add(CalculationBase.INTERVAL_EN50160_RESOLUTION);
            BasedOnGroup_Unbalance.Add(CalculationBase.COMTRADE);

            // The harmonic table leaves out Cycle_0_5; HARMONIC_VOLTAGE instead gets a list
            // holding only that base in the base switch.
            BasedOnGroup_Harmonics = new List<CalculationBase>();
            BasedOnGroup_Harmonics.Add(CalculationBase.MEAN_TEN_CYCLE);
            BasedOnGroup_Harmonics.Add(CalculationBase.MEAN_MONTH1);
            BasedOnGroup_Harmonics.Add(CalculationBase.INTERVAL_EN50160_RESOLUTION);
            BasedOnGroup_Harmonics.Add(CalculationBase.COMTRADE);
        }

        /// <summary>
        /// Builds the five phase lists. Enum.GetValues returns values in ascending numeric order,
        /// so the range-based lists come out in enum value order.
        /// </summary>
        private void CreatePhasesGroups()
        {
            PhasesGroup_VI = new List<PhaseMeasurementEnum>();
            // Relies on L1..L4 being contiguous in the enum, so that adding a value inside that
            // range changes the group.
            foreach (PhaseMeasurementEnum param in Enum.GetValues(typeof(PhaseMeasurementEnum)))
            {
                if ((int)param >= (int)PhaseMeasurementEnum.L1
                    && (int)param <= (int)PhaseMeasurementEnum.L4)
                {
                    PhasesGroup_VI.Add(param);
                }
            }
            // Appended after the loop, so these two always follow L1..L4 in the phase column.
            PhasesGroup_VI.Add(PhaseMeasurementEnum.Average);
            PhasesGroup_VI.Add(PhaseMeasurementEnum.MAX_AVERAGE);

            // Fixed order: the three line phases first, then the three line-to-line pairs.
            PhasesGroup_Volt = new List<PhaseMeasurementEnum>();
            PhasesGroup_Volt.Add(PhaseMeasurementEnum.L1);
            PhasesGroup_Volt.Add(PhaseMeasurementEnum.L2);
            PhasesGroup_Volt.Add(PhaseMeasurementEnum.L3);
            PhasesGroup_Volt.Add(PhaseMeasurementEnum.L1_L2);
            PhasesGroup_Volt.Add(PhaseMeasurementEnum.L2_L3);
            PhasesGroup_Volt.Add(PhaseMeasurementEnum.L3_L1);

            PhasesGroup_123 = new List<PhaseMeasurementEnum>();
            foreach (PhaseMeasurementEnum param in Enum.GetValues(typeof(PhaseMeasurementEnum)))
            {
                // Relies on POSITIVE..ZERO being contiguous, plus V0.
                if (((int)param >= (int)PhaseMeasurementEnum.Positive
                    && (int)param <= (int)PhaseMeasurementEnum.Zero)
                    || param == PhaseMeasurementEnum.V0)
                {
                    PhasesGroup_123.Add(param);
                }
            }

            PhasesGroup_I = new List<PhaseMeasurementEnum>();
            foreach (PhaseMeasurementEnum param in Enum.GetValues(typeof(PhaseMeasurementEnum)))
            {
                // Relies on Ln..L4 being contiguous.
                if ((int)param >= (int)PhaseMeasurementEnum.LN
                    && (int)param <= (int)PhaseMeasurementEnum.L4)
                {
                    PhasesGroup_I.Add(param);
                }
            }

            // Only two entries, both added by name rather than by range.
            PhasesGroup_VI123 = new List<PhaseMeasurementEnum>();
            PhasesGroup_VI123.Add(PhaseMeasurementEnum.NEUTRAL_TO_GND);
            PhasesGroup_VI123.Add(PhaseMeasurementEnum.AVERAGE_VOLTAGE);
        }

        /// <summary>
        /// null for custom or no sorting; LoadAvailableParameters then throws on Contains and ends
        /// in its catch.
        /// </summary>
        private List<Group> GetUnavailableParameters()
        {
            // Read again on each call, so the result follows the mode that is active when
            // LoadAvailableParameters asks.
            switch (SelectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.NoSpecificSort:
                    return null;
                case MeasurementParameterSortingType.ByNetworkFeeder:
                    return UnavailableParametersByNetworkFeeder;
                case MeasurementParameterSortingType.ByChannel:
                    return UnavailableParametersByChannel;
                case MeasurementParameterSortingType.ByCustomGroup:
                    return null;
            }
            return null;
        }


        /// <summary>
        /// Returns a fresh list on each call, so GetUnavailableParametersByChannel can extend and
        /// trim its own copy without touching the feeder list.
        /// </summary>
        private List<Group> GetUnavailableParametersByNetworkFeeder()
        {
            return new List<Group>() { Group.POWER_INTERHARMONIC, Group.POWER_INTERHARMONIC_AGGREGATED, Group.HarmonicAngle, Group.POWER_PQZ, Group.INTERVAL_TEN_CYCLE, Group.INTERVAL_TEN_CYCLE_PQZ,
                Group.VOLTAGE_INTERHARMONIC, Group.VOLTAGE_INTERHARMONIC_AGGREGATED, Group.VOLTAGE_PQZ, Group.POWER_FULL_INTERHARMONIC, Group.POWER_FULL_INTERHARMONIC_AGGREGATED, Group.POWER_FULL_PQZ,
                Group.ENERGY_TOTALS, Group.ANGLE_INTERHARMONIC, Group.ANGLE_INTERHARMONIC_AGGREGATED, Group.ANGLE_PQZ, Group.CURRENT_AMPLITUDE_WITH_GROUNDING_CHECK, Group.VOLTAGE_AMPLITUDE_WITH_GROUNDING_CHECK,
                Group.VOLTAGE_AMPLITUDE_COTOUTTEST, Group.CURRENT_AMPLITUDE_COTOUTTEST, Group.CURRENT_ZERO_SEQUENCE_PERCEN_WITH_GROUNDING_CHECK, Group.CURRENT_ZERO_SEQUENCE_PERCEN_COTOUTTEST, Group.SV_TRANSIENT,
                Group.TDD_EN50160, Group.MARKED_VALUES, Group.VOLTAGE_AMPLITUDE_ALARM_COUNT_CH, Group.CURRENT_AMPLITUDE_ALARM_COUNT_CH, Group.POWER_AVERAGE, Group.POWER_AVERAGE_FULL, Group.POWER_TIME_BY_U,
                Group.VOLTAGE_AMPLITUDE_BEGIN_GROUPING_NUM, Group.CURRENT_AMPLITUDE_BEGIN_GROUPING_NUM, Group.CURRENT_ZERO_SEQUENCE_PERCEN_BEGIN_GROUPING_NUM, Group.SV_TRANSIENT_COT, Group.FREQUENCY_MEAN_COT,
                Group.FREQUENCY_MEAN_TEN_CYCLES, Group.VAR_INT_TIMES_PSONE_COT, Group.PERSISTENCE_VAR_INT_AVG, Group.HARMONIC_POWER_FULL_AGGREGATED, Group.HARMONIC_VOLTAGE_CH_AGGREGATED, Group.HARMONIC_VOLTAGE_CH_PQZ,
                Group.HARMONIC_CURRENT_CH_AGGREGATED, Group.HARMONIC_CURRENT_CH_PQZ, Group.INTERHARMONICS_VOLTAGE_CH, Group.INTERHARMONICS_CURRENT_CH, Group.HARMONIC_VOLTAGE_AGGREGATED_EXCLD_BUCKET_HARM_COT,
                Group.INTERVAL_TEN_CYLE_AGGREGATED, Group.DFT_SAG_COUNTERS, Group.DFT_SAG_COUNTERS_COT, Group.DFT_SAG_COUNTERS_COT_SWELL, Group.PQZ_CURVE_DATA };
        }

        /// <summary>
        /// Channel mode hides everything feeder mode hides, plus the harmonic, flicker and
        /// unbalance groups. It shows the two alarm-count groups again. Re-adding DFT_SAG and
        /// PQZ_CURVE puts duplicates in the list, which Contains still handles.
        /// </summary>
        private List<Group> GetUnavailableParametersByChannel()
        {
            List<Group> availableParamsByChannel = GetUnavailableParametersByNetworkFeeder();
            availableParamsByChannel.Add(Group.HARMONIC_ANGLE_AGGREGATED);
            availableParamsByChannel.Add(Group.HARMONIC_ANGLE_PQZ);
            availableParamsByChannel.Add(Group.HARMONIC_POWER_AGGREGATED);
            availableParamsByChannel.Add(Group.HARMONIC_POWER_PQZ);
            availableParamsByChannel.Add(Group.HARMONIC_POWER_FULL_PQZ);
            availableParamsByChannel.Add(Group.HARMONIC_ENERGIES_PQZ);
            availableParamsByChannel.Add(Group.HARMONIC_VOLTAGE_AGGREGATED);
            availableParamsByChannel.Add(Group.HARMONIC_VOLTAGE_PQZ);
            availableParamsByChannel.Add(Group.HARMONIC_VOLTAGE_EN50160);
            availableParamsByChannel.Add(Group.HARMONIC_ENERGIES_EN50160);
            availableParamsByChannel.Add(Group.INTERHARMONICS_VOLTAGE);
            availableParamsByChannel.Add(Group.INTERHARMONICS_VOLTAGE_AGGREGATED);
            availableParamsByChannel.Add(Group.INTERHARMONICS_VOLTAGE_PQZ);
            availableParamsByChannel.Add(Group.INTERHARMONICS_CURRENT);
            availableParamsByChannel.Add(Group.INTERHARMONICS_CURRENT_AGGREGATED);
            availableParamsByChannel.Add(Group.INTERHARMONICS_CURRENT_PQZ);
            availableParamsByChannel.Add(Group.HARMONIC_CURRENT_EN50160);
            availableParamsByChannel.Add(Group.VUB_COM_LOAD_BASED);
            availableParamsByChannel.Add(Group.VOLTAGE_UNBALANCE_EN50160);
            availableParamsByChannel.Add(Group.CURRENT_UNBALANCE_EN50160);
            availableParamsByChannel.Add(Group.VOLTAGE_UNBALANCE);
            availableParamsByChannel.Add(Group.VUB_MEASURED_FREQ);
            availableParamsByChannel.Add(Group.HARMONIC_CURRENT);
            availableParamsByChannel.Add(Group.HARMONIC_CURRENT_AGGREGATED);
            availableParamsByChannel.Add(Group.HARMONIC_CURRENT_PQZ);
            availableParamsByChannel.Add(Group.HARMONIC_VOLTAGE_AGGREGATED_EXCLD_BUCKET_HARM);
            availableParamsByChannel.Add(Group.HARMONIC_THYRISTOR_OVERHANG);
            availableParamsByChannel.Add(Group.VUB_EN50160);
            availableParamsByChannel.Add(Group.POWER_INTERHARMONIC_EN50160);
            availableParamsByChannel.Add(Group.INTERVAL_TEN_CYLE_AGGREGATED);
            availableParamsByChannel.Add(Group.FLICKER_PLT);
            availableParamsByChannel.Add(Group.FLICKER);
            availableParamsByChannel.Add(Group.FLICKER_100);
            availableParamsByChannel.Add(Group.FLICKER_PLT_COT);
            availableParamsByChannel.Add(Group.FLICKER_PST);
            availableParamsByChannel.Add(Group.HARMONIC_BUCKET);

            // Remove drops only the first occurrence. Each of these groups appears once in the
            // feeder list, so after these two calls neither is hidden in channel mode.
            availableParamsByChannel.Remove(Group.VOLTAGE_AMPLITUDE_ALARM_COUNT_CH);
            availableParamsByChannel.Remove(Group.CURRENT_AMPLITUDE_ALARM_COUNT_CH);

            availableParamsByChannel.Add(Group.DFT_SAG_COUNTERS);
            availableParamsByChannel.Add(Group.DFT_SAG_COUNTERS_COT);
            availableParamsByChannel.Add(Group.DFT_SAG_COUNTERS_COT_SWELL);
            availableParamsByChannel.Add(Group.PQZ_CURVE_DATA);

            return availableParamsByChannel;
        }


        /// <summary>
        /// NoSpecificSort gets no entry, so it cannot be chosen from this list. The three entries
        /// keep this order.
        /// </summary>
        private void InitMeasurementParameterSortingTypes()
        {
            MeasurementParameterSortingTypes = new ObservableCollection<MeasurementParameterSortingTypeViewModel>();
            // Each entry pairs the mode's enum description with a toolbar location and the sorting
            // type itself.
            MeasurementParameterSortingTypeViewModel noSpecificSortTypeModel = new MeasurementParameterSortingTypeViewModel(EnumHelper.Description(MeasurementParameterSortingType.ByNetworkFeeder), ToolBarLocation.ByFeeder,MeasurementParameterSortingType.ByNetworkFeeder);
            MeasurementParameterSortingTypes.Add(noSpecificSortTypeModel);

            MeasurementParameterSortingTypeViewModel channelParamsSortType = new MeasurementParameterSortingTypeViewModel(EnumHelper.Description(MeasurementParameterSortingType.ByChannel), ToolBarLocation.ByChannel, MeasurementParameterSortingType.ByChannel);
            MeasurementParameterSortingTypes.Add(channelParamsSortType);

            MeasurementParameterSortingTypeViewModel customParamsSortTypeViewModel = new MeasurementParameterSortingTypeViewModel(EnumHelper.Description(MeasurementParameterSortingType.ByCustomGroup), ToolBarLocation.ByCustomGroup, MeasurementParameterSortingType.ByCustomGroup);
            MeasurementParameterSortingTypes.Add(customParamsSortTypeViewModel);
        }
        /// <summary>
        /// The harmonic column is hidden before repopulating, because a harmonic choice from the
        /// previous mode no longer applies.
        /// </summary>
        private void SetDataAccordingMeasurementParameterSortingType()
        {
            IsDisplayHarmonicColumn = false;
            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.ByChannel:
                    // Channel mode goes straight to the group list; the channel column waits until
                    // a group is picked.
                    BuildAvailableParametersSortedByChannel();
                    break;

                case MeasurementParameterSortingType.ByNetworkFeeder:
                    // Feeder mode fills the feeder picker first, and that method loads the group
                    // list for the chosen feeder.
                    FillFeederColumnSortedByNetworkFeeder();
                    break;

                case MeasurementParameterSortingType.ByCustomGroup:
                    // Not awaited: the custom groups arrive after this method and its caller have
                    // returned.
                    BuidAvailableParametersSortedByCustom();
                    break;

                default:
                    break;
            }

            // Runs after the mode-specific build. For custom groups that build is async void, so
            // the groups may still be loading at this point.
            SetSelectedParameters();
        }

        /// <summary>
        /// Empties the mode-owned lists and both selection stores. SelectedPhases and
        /// SelectedChannels are not cleared here.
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
            // Set to true so the feeder picker stays hidden until feeders are counted again.
            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
        }
        /// <summary>
        /// Reset on component selection. Modes are visited in list order: feeder, channel, custom.
        /// Feeder always wins when it has parameters, because it sets the mode without checking
        /// isVisited. Channel is picked only if nothing was picked before it. Custom is picked only
        /// when nothing was visited; isVisited is not set there.
        /// </summary>
        private void SelectSortingTypeViewModel()
        {
            bool isVisited = false;
            // Runs before any mode is assigned, so each assignment starts from empty lists.
            ClearPreviousUserSelections();
            foreach (MeasurementParameterSortingTypeViewModel vm in MeasurementParameterSortingTypes)
            {
                MeasurementParameterSortingType sortType = vm.SortingType;
                switch (sortType)
                {
                    case MeasurementParameterSortingType.ByChannel:
                        if (IsChannelsParametersExist())
                        {
                            vm.IsEnabled = true;
                            if (!isVisited)
                            {
                                isVisited = true;
                                this.SelectedMeasurementParameterSortingType =  vm.SortingType;
                            }
                        }
                        else
                        {
                            vm.IsEnabled = false;
                        }
                        break;

                    case MeasurementParameterSortingType.ByNetworkFeeder:
                        if (IsNetworkFeederParametersExist())
                        {
                            isVisited = true;
                            vm.IsEnabled = true;
                            this.SelectedMeasurementParameterSortingType = vm.SortingType;
                        }
                        else
                        {
                            vm.IsEnabled = false;
                        }
                        break;

                    case MeasurementParameterSortingType.ByCustomGroup:
                        // .Result blocks the calling thread until the configuration request
                        // completes.
                        int customCount = GetNumberOfCustomParameters().Result;

                        string customDisplayName = EnumHelper.Description(MeasurementParameterSortingType.ByCustomGroup);

                        // The display name is reset from the enum description on every pass.
                        vm.DisplayName = customDisplayName;

                        // The custom mode is disabled when the device reports zero custom
                        // parameters.
                        vm.IsEnabled = customCount != 0 ? true : false;
                        if ((customCount != 0) && !isVisited)
                        {
                            this.SelectedMeasurementParameterSortingType = vm.SortingType;
                        }
                        break;

                    case MeasurementParameterSortingType.NoSpecificSort:
                        break;

                    default:
                        break;
                }
            }
        }

        #region BuildAvailableParametersSortedByChannel

        /// <summary>
        /// Always true, so the channel entry is enabled on every pass of
        /// SelectSortingTypeViewModel.
        /// </summary>
        private bool IsChannelsParametersExist()
        {
            return true;
        }
        /// <summary>
        /// Channel mode reuses the shared loader; GetUnavailableParameters picks the channel list
        /// of hidden groups.
        /// </summary>
        private void BuildAvailableParametersSortedByChannel()
        {
            this.LoadAvailableParameters(_configurationService);
        }

        /// <summary>
        /// A channel is offered if any component supports it. It is enabled only when every
        /// selected component does. Example: with 3 components and channel "V1" found on 2, the
        /// count is 2, so it is disabled.
        /// </summary>
        private void FillChannelsColumnSortedByChannel()
        {
            AvailableChannels.Clear();
            AvailableBases.Clear();
            // Concat chains lazily; nothing is read from the containers until the counting loop
            // enumerates the chain.
            IEnumerable<Tuple<uint, string>> supportedChannels = new List<Tuple<uint, string>>();
            foreach (ComponentAvailableParametersContainer parametersAvailableContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                // Runs only from the SelectedParameter setter after HasValue is checked, so Value
                // is present. null results are skipped below.
                IEnumerable<Tuple<uint, string>> currentCompAvailableChannels = parametersAvailableContainer.GetSupportedChannelParametersByGroup(_selectedParameter.Value);
                if (currentCompAvailableChannels != null)
                {
                    supportedChannels = supportedChannels.Concat(currentCompAvailableChannels);
                }
            }
            // Tuple keys compare by value, so the same number under a different name counts as a
            // separate entry. Example: (1, "V1") on two components and (1, "Va") on one give two
            // keys, with counts 2 and 1.
            Dictionary<Tuple<uint, string>, int> supportedChannelsWithCountDict = new Dictionary<Tuple<uint, string>, int>();
            foreach (Tuple<uint, string> supportedChannelWithName in supportedChannels)
            {
                if (supportedChannelsWithCountDict.ContainsKey(supportedChannelWithName))
                {
                    supportedChannelsWithCountDict[supportedChannelWithName]++;
                }
                else
                {
                    supportedChannelsWithCountDict[supportedChannelWithName] = 1;
                }
            }

            List<Tuple<uint, string>> orderedSupportedChannelNames = new List<Tuple<uint, string>>(supportedChannelsWithCountDict.Keys);
            // Sorted by display name, not channel number.
            orderedSupportedChannelNames.Sort((Tuple<uint, string> x, Tuple<uint, string> y) => { return x.Item2.CompareTo(y.Item2); });

            foreach (var supportedChannelWithName in orderedSupportedChannelNames)
            {
                ValueAndDescription<uint> item = new ValueAndDescription<uint>();
                item.Value = supportedChannelWithName.Item1;
                item.Description = supportedChannelWithName.Item2;
                // _currentSelectedComponents counts every selected component, including any with
                // no container, so a component missing from the lookup leaves all channels
                // disabled.
                item.IsEnabled = supportedChannelsWithCountDict[supportedChannelWithName] == _currentSelectedComponents.Count;
                AvailableChannels.Add(item);
            }
        }
        /// <summary>
        /// Channel mode offers the same bases per group as feeder mode.
        /// </summary>
        private void FillBasedOnColumnSortedByChannel()
        {
            FillBasedOnColumnSortedByFeederNetwork();
        }

        /// <summary>
        /// harmonicNum goes to the constructor, but AddSelectedParameters re-clones harmonic
        /// parameters with _selectedHarmonic. SelectedBase and SelectedParameter must both have
        /// values here.
        /// </summary>
        private void SetSelectedParameterSortedByChannel(int? harmonicNum = null)
        {
            MeasurementParameterBase selctedParam = new ChannelMeasurementParameter(
                SelectedChannel,
                SelectedParameter.Value,
                new SyncInterval(IntervalSynchronized.SECOND_20MS),
                SelectedBase.Value,
                QuantityEnum.Value,
                FENROBEX.Data.Measurements.Enums.AvgCalculationType.Percentile95,
                harmonicNum);
            // Replaces whatever was selected before.
            AddSelectedParameters(selctedParam);
        }
        #endregion

        #region BuildAvailableParametersSortedByFeederNetwork

        /// <summary>
        /// Always true, so the feeder entry is enabled on every pass.
        /// </summary>
        private bool IsNetworkFeederParametersExist()
        {
            return true;
        }

        /// <summary>
        /// Same rule as the channel column: enabled only when all selected components share the
        /// feeder. The list is sorted by name.
        /// </summary>
        private void FillFeederColumnSortedByNetworkFeeder()
        {
            // Same lazy Concat scheme as the channel column, one step per selected component that
            // has a container.
            IEnumerable<Tuple<uint, string>> supportedFeederNumbers = new List<Tuple<uint, string>>();
            foreach (ComponentAvailableParametersContainer parametersAvailableContainer in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                IEnumerable<Tuple<uint, string>> currentComponSupportedFeederNumbers = parametersAvailableContainer.GetSupportedNetworkFeederParametersFeederNumbersAndFeederNames();
                if (currentComponSupportedFeederNumbers != null)
                {
                    supportedFeederNumbers = supportedFeederNumbers.Concat(currentComponSupportedFeederNumbers);
                }
            }


            // Example: feeder (2, "F2") found on all 3 of 3 selected components gets a count of 3,
            // equal to the selection count, so its entry is enabled.
            Dictionary<Tuple<uint, string>, int> supportedFeederNumbersWithCountDict = new Dictionary<Tuple<uint, string>, int>();
            foreach (Tuple<uint, string> supportedFeederNumberWithName in supportedFeederNumbers)
            {
                if (supportedFeederNumbersWithCountDict.ContainsKey(supportedFeederNumberWithName))
                {
                    supportedFeederNumbersWithCountDict[supportedFeederNumberWithName]++;
                }
                else
                {
                    supportedFeederNumbersWithCountDict[supportedFeederNumberWithName] = 1;
                }
            }

            // Sorted with string.CompareTo on the names, a culture-aware comparison.
            List<Tuple<uint, string>> orderedSupportedFeederNumbers = new List<Tuple<uint, string>>(supportedFeederNumbersWithCountDict.Keys);
            orderedSupportedFeederNumbers.Sort((Tuple<uint, string> x, Tuple<uint, string> y) => { return x.Item2.CompareTo(y.Item2); });

            foreach (Tuple<uint, string> supportedFeederNumber in orderedSupportedFeederNumbers)
            {
                ValueAndDescription<UInt32> item = new ValueAndDescription<UInt32>();
                item.Value = supportedFeederNumber.Item1;
                item.Description = supportedFeederNumber.Item2;
                item.IsEnabled = supportedFeederNumbersWithCountDict[supportedFeederNumber] == _currentSelectedComponents.Count;
                AvailableFeeders.Add(item);
            }

            // With zero or one feeder the picker is hidden. With one, it is set silently. With
            // several, the first is preselected and announced so the view shows it.
            if (AvailableFeeders.Count == 0)
            {
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                BuildAvailableParametersSortedByNetworkFeeder();
            }
            else if (AvailableFeeders.Count == 1)
            {
                // Writes the field directly to avoid the setter, which would build the parameter
                // list a second time.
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
        /// Clears the dependent columns before reloading, so a feeder change never leaves phases
        /// from another feeder.
        /// </summary>
        private void BuildAvailableParametersSortedByNetworkFeeder()
        {
            AvailableParameters.Clear();
            AvailablePhases.Clear();
            SelectedPhases.Clear();
            AvailableBases.Clear();
            // Loads the groups for the mode; the feeder number does not filter the group list
            // here.
            this.LoadAvailableParameters(_configurationService); ;
        }

        /// <summary>
        /// Combined options come first and per-line phases after them, so the order in the view is
        /// fixed here. Emptying SelectedPhases also hides the aggregated column through its Reset
        /// handler.
        /// </summary>
        private void FillPhasesColumnSortedByFeederNetwork()
        {
            AvailablePhases.Clear();
            SelectedPhases.Clear();
            AvailableBases.Clear();
            // The three combined entries are built on every call but only added for the groups
            // listed below.
            ValueAndDescription<PhaseMeasurementWithDuplicationsEnum> AverageAllValueAndDesc = new ValueAndDescription<PhaseMeasurementWithDuplicationsEnum>();
            AverageAllValueAndDesc.Value = PhaseMeasurementWithDuplicationsEnum.AVERAGE_ALL;
            AverageAllValueAndDesc.Description = EnumHelper.Description(PhaseMeasurementWithDuplicationsEnum.AVERAGE_ALL);
            AverageAllValueAndDesc.IsEnabled = true;
            ValueAndDescription<PhaseMeasurementWithDuplicationsEnum> NetworkValueAndDesc = new ValueAndDescription<PhaseMeasurementWithDuplicationsEnum>();
            NetworkValueAndDesc.Value = PhaseMeasurementWithDuplicationsEnum.NETWORK;
            NetworkValueAndDesc.Description = EnumHelper.Description(PhaseMeasurementWithDuplicationsEnum.NETWORK);
            NetworkValueAndDesc.IsEnabled = true;
            ValueAndDescription<PhaseMeasurementWithDuplicationsEnum> SumValueAndDesc = new ValueAndDescription<PhaseMeasurementWithDuplicationsEnum>();
            SumValueAndDesc.Value = PhaseMeasurementWithDuplicationsEnum.SUM;
            SumValueAndDesc.Description = EnumHelper.Description(PhaseMeasurementWithDuplicationsEnum.SUM);
            SumValueAndDesc.IsEnabled = true;

            // The combined phase options are offered only for these groups; the per-line phases
            // come from GetSupportedNetworkFeederParametersPhases.
            switch (_selectedParameter.Value)
            {
                case Group.Power:
                case Group.POWER_FULL:
                case Group.Voltage_RMS:
                case Group.POWER_APPARENT_VECTORIAL:
                case Group.POWER_APPARENT_ARITHMETICALLY:
                case Group.POWER_FULL_APPARENT_VECTORIAL:
                case Group.POWER_FULL_APPARENT_ARITHMETICALLY:
                case Group.ANGLE_COMMON:
                case Group.ANGLE_SEQUENCE:
                case Group.HARMONIC_POWER:
                case Group.HARMONIC_VOLTAGE:
                case Group.HARMONIC_POWER_FULL:
                case Group.HarmonicAngle:
                case Group.HARMONIC_CURRENT_CH:
                case Group.HARMONIC_VOLTAGE_CH:
                case Group.VOLTAGE_AMPLITUDE:
                case Group.CURRENT_AMPLITUDE:
                case Group.CURRENT_ZERO_SEQUENCE_PERCEN:
                case Group.FREQUENCY_MEAN:
                case Group.CURRENT_EN50160_EXCLD_BUCKET_HARM:
                    // These groups get all three combined options.
                    AvailablePhases.Add(AverageAllValueAndDesc);
                    AvailablePhases.Add(NetworkValueAndDesc);
                    AvailablePhases.Add(SumValueAndDesc);
                    break;

                case Group.Current_RMS:
                case Group.FREQUENCY_MEAN_TEN_CYCLES:
                case Group.INTERVAL_TEN_CYLE_AGGREGATED:
                case Group.CURRENT_EN50160:
                case Group.CURRENT_TDD_EN50160:
                    // The current and ten-cycle groups here offer only the sum.
                    AvailablePhases.Add(SumValueAndDesc);
                    break;

                case Group.VOLTAGE_RCC_LOAD_BASED:
                case Group.VOLTAGE_RCC_TIME_BASED:
                    // The RCC groups offer only the network option.
                    AvailablePhases.Add(NetworkValueAndDesc);
                    break;

                default:
                    break;
            }

            // Groups mapped to null add no per-line phases.
            foreach (PhaseMeasurementWithDuplicationsEnum phase in GetSupportedNetworkFeederParametersPhases(_selectedParameter.Value) ?? new List<PhaseMeasurementEnum>())
            {
                ValueAndDescription<PhaseMeasurementWithDuplicationsEnum> item = new ValueAndDescription<PhaseMeasurementWithDuplicationsEnum>();
                item.Value = phase;
                item.Description = EnumHelper.Description(phase);
                item.IsEnabled = true;
                AvailablePhases.Add(item);
            }
        }

        /// <summary>
        /// null means the group has no selectable base.
        /// </summary>
        private List<CalculationBase> GetSupportedNetworkFeederParametersBases(Group param)
        {
            // Shared groups return the lists from CreateBasedOnGroups; single-base cases build a
            // new list on each call.
            switch (param)
            {
                case Group.VOLTAGE_AMPLITUDE_ALARM_COUNT_CH:
                case Group.CURRENT_AMPLITUDE_ALARM_COUNT_CH:
                    // The alarm-count groups are hidden in feeder mode but shown in channel mode,
                    // where this single-base list applies.
                    return new List<CalculationBase>() { CalculationBase.CYCLE_10 };

                case Group.Power:
                case Group.POWER_FULL:
                case Group.Voltage_RMS:
                case Group.POWER_APPARENT_VECTORIAL:
                case Group.POWER_APPARENT_ARITHMETICALLY:
                case Group.POWER_FULL_APPARENT_VECTORIAL:
                case Group.POWER_FULL_APPARENT_ARITHMETICALLY:
                case Group.ANGLE_COMMON:
                case Group.ANGLE_SEQUENCE:
                case Group.VOLTAGE_AMPLITUDE:
                case Group.CURRENT_AMPLITUDE:
                case Group.CURRENT_ZERO_SEQUENCE_PERCEN:
                    // These twelve groups share the Common table.
                    return BasedOnGroup_Common;

                case Group.HarmonicAngle:
                    return new List<CalculationBase>() { CalculationBase.MEAN_TEN_CYCLE };

                case Group.HARMONIC_VOLTAGE:
                case Group.HARMONIC_VOLTAGE_CH:
                case Group.INTERVAL_TEN_CYLE_AGGREGATED:
                    return new List<CalculationBase>() { CalculationBase.Cycle_0_5 };

                case Group.HARMONIC_POWER:
                case Group.HARMONIC_POWER_FULL:
                case Group.HARMONIC_CURRENT_CH:
                case Group.VOLTAGE_THD_JEITA:
                case Group.CURRENT_THD_JEITA:
                    return BasedOnGroup_Harmonics;

                case Group.VOLTAGE_TDH:
                case Group.FREQUENCY_MEAN:
                    return new List<CalculationBase>() { CalculationBase.CYCLE_10 };

                case Group.Current_RMS:
                case Group.CURRENT_EN50160:
                case Group.CURRENT_TDD_EN50160:
                    return BasedOnGroup_Current;

                case Group.VOLTAGE_RCC_TIME_BASED:
                    return new List<CalculationBase>() { CalculationBase.COMTRADE };

                case Group.VOLTAGE_RCC_LOAD_BASED:
                case Group.CURRENT_EN50160_EXCLD_BUCKET_HARM:
                    return new List<CalculationBase>() { CalculationBase.INTERVAL_EN50160_RESOLUTION };

                case Group.POWER_INTERHARMONIC:
                case Group.POWER_INTERHARMONIC_AGGREGATED:
                case Group.POWER_PQZ:
                case Group.INTERVAL_TEN_CYCLE:
                case Group.INTERVAL_TEN_CYCLE_PQZ:
                case Group.VOLTAGE_INTERHARMONIC:
                case Group.VOLTAGE_INTERHARMONIC_AGGREGATED:
                case Group.VOLTAGE_PQZ:
                case Group.POWER_FULL_INTERHARMONIC:
                case Group.POWER_FULL_INTERHARMONIC_AGGREGATED:
                case Group.POWER_FULL_PQZ:
                case Group.ANGLE_PQZ:
                case Group.CURRENT_AMPLITUDE_WITH_GROUNDING_CHECK:
                case Group.VOLTAGE_AMPLITUDE_WITH_GROUNDING_CHECK:
                case Group.VOLTAGE_AMPLITUDE_COTOUTTEST:
                case Group.CURRENT_AMPLITUDE_COTOUTTEST:
                case Group.CURRENT_ZERO_SEQUENCE_PERCEN_WITH_GROUNDING_CHECK:
                case Group.CURRENT_ZERO_SEQUENCE_PERCEN_COTOUTTEST:
                case Group.SV_TRANSIENT:
                case Group.POWER_AVERAGE:
                case Group.POWER_AVERAGE_FULL:
                case Group.POWER_TIME_BY_U:
                case Group.VOLTAGE_AMPLITUDE_BEGIN_GROUPING_NUM:
                case Group.CURRENT_AMPLITUDE_BEGIN_GROUPING_NUM:
                case Group.CURRENT_ZERO_SEQUENCE_PERCEN_BEGIN_GROUPING_NUM:
                case Group.SV_TRANSIENT_COT:
                case Group.FREQUENCY_MEAN_COT:
                case Group.FREQUENCY_MEAN_TEN_CYCLES:
                case Group.VAR_INT_TIMES_PSONE_COT:
                case Group.PERSISTENCE_VAR_INT_AVG:
                case Group.MARKED_VALUES:
                case Group.TDD_EN50160:
                    // Groups in this block have no base list.
                    return null;

                // POWER_PU is the only group offering MONTH1; the other tables use MEAN_MONTH1.
                case Group.POWER_PU:
                    return new List<CalculationBase>() { CalculationBase.CYCLE_10, CalculationBase.MEAN_TEN_CYCLE, CalculationBase.MONTH1 };

                case Group.HARMONIC_ANGLE_AGGREGATED:
                case Group.HARMONIC_ANGLE_PQZ:
                case Group.HARMONIC_POWER_AGGREGATED:
                case Group.HARMONIC_POWER_PQZ:
                case Group.HARMONIC_POWER_FULL_AGGREGATED:
                case Group.HARMONIC_POWER_FULL_PQZ:
                case Group.HARMONIC_ENERGIES:
                case Group.HARMONIC_ENERGIES_PQZ:
                case Group.HARMONIC_VOLTAGE_AGGREGATED:
                case Group.HARMONIC_VOLTAGE_PQZ:
                case Group.HARMONIC_VOLTAGE_EN50160:
                case Group.HARMONIC_VOLTAGE_CH_AGGREGATED:
                case Group.HARMONIC_ENERGIES_EN50160:
                case Group.INTERHARMONICS_VOLTAGE:
                case Group.INTERHARMONICS_VOLTAGE_AGGREGATED:
                case Group.INTERHARMONICS_VOLTAGE_PQZ:
                case Group.HARMONIC_VOLTAGE_CH_PQZ:
                case Group.INTERHARMONICS_CURRENT:
                case Group.INTERHARMONICS_CURRENT_AGGREGATED:
                case Group.INTERHARMONICS_CURRENT_PQZ:
                case Group.HARMONIC_CURRENT_CH_AGGREGATED:
                case Group.HARMONIC_CURRENT_CH_PQZ:
                case Group.HARMONIC_CURRENT_EN50160:
                case Group.INTERHARMONICS_VOLTAGE_CH:
                case Group.INTERHARMONICS_CURRENT_CH:
                case Group.FLICKER:
                case Group.FLICKER_100:
                case Group.FLICKER_PLT:
                case Group.FLICKER_PLT_COT:
                case Group.FLICKER_PST:
                case Group.HARMONIC_CURRENT:
                case Group.HARMONIC_VOLTAGE_AGGREGATED_EXCLD_BUCKET_HARM_COT:
                case Group.HARMONIC_CURRENT_AGGREGATED:
                case Group.HARMONIC_CURRENT_PQZ:
                case Group.HARMONIC_VOLTAGE_AGGREGATED_EXCLD_BUCKET_HARM:
                case Group.HARMONIC_THYRISTOR_OVERHANG:
                case Group.POWER_INTERHARMONIC_EN50160:
                case Group.VUB_EN50160:
                case Group.FREQUENCY_EN50160:
                case Group.SAG_SWELL_IEC62586:
                case Group.HARMONIC_BUCKET:
                    // The aggregated, PQZ, flicker, interharmonic and EN50160 groups share the
                    // one-entry Power table, CYCLE_10.
                    return BasedOnGroup_Power;

                case Group.VUB_COM_LOAD_BASED:
                case Group.VOLTAGE_UNBALANCE_EN50160:
                case Group.CURRENT_UNBALANCE_EN50160:
                case Group.VOLTAGE_UNBALANCE:
                case Group.VUB_MEASURED_FREQ:
                    // The unbalance groups get the five-entry unbalance table.
                    return BasedOnGroup_Unbalance;

                default:
                    // Groups not listed have no bases.
                    return null;
            }
        }

        /// <summary>
        /// null means the group offers no per-line phases.
        /// </summary>
        private List<PhaseMeasurementEnum> GetSupportedNetworkFeederParametersPhases(Group param)
        {
            // Grouped much like the base switch, though some cases differ; for example the LDA
            // groups appear only here.
            switch (param)
            {
                case Group.Power:
                case Group.POWER_FULL:
                case Group.Voltage_RMS:
                case Group.POWER_APPARENT_VECTORIAL:
                case Group.POWER_APPARENT_ARITHMETICALLY:
                case Group.POWER_FULL_APPARENT_VECTORIAL:
                case Group.POWER_FULL_APPARENT_ARITHMETICALLY:
                case Group.ANGLE_COMMON:
                case Group.ANGLE_SEQUENCE:
                case Group.HARMONIC_POWER:
                case Group.HARMONIC_VOLTAGE:
                case Group.HARMONIC_POWER_FULL:
                case Group.HarmonicAngle:
                case Group.HARMONIC_CURRENT_CH:
                case Group.HARMONIC_VOLTAGE_CH:
                case Group.VOLTAGE_TDH:
                case Group.VOLTAGE_AMPLITUDE:
                case Group.CURRENT_AMPLITUDE:
                case Group.CURRENT_ZERO_SEQUENCE_PERCEN:
                case Group.VOLTAGE_THD_JEITA:
                case Group.CURRENT_THD_JEITA:
                case Group.FREQUENCY_MEAN:
                    // One list instance is shared by all these groups.
                    return PhasesGroup_VI;

                case Group.VOLTAGE_RCC_LOAD_BASED:
                case Group.VOLTAGE_RCC_TIME_BASED:
                    return PhasesGroup_Volt;

                case Group.Current_RMS:
                case Group.INTERVAL_TEN_CYLE_AGGREGATED:
                case Group.CURRENT_EN50160:
                case Group.CURRENT_TDD_EN50160:
                case Group.CURRENT_EN50160_EXCLD_BUCKET_HARM:
                    return PhasesGroup_I;

                case Group.POWER_INTERHARMONIC:
                case Group.POWER_INTERHARMONIC_AGGREGATED:
                case Group.POWER_PQZ:
                case Group.INTERVAL_TEN_CYCLE:
                case Group.INTERVAL_TEN_CYCLE_PQZ:
                case Group.VOLTAGE_INTERHARMONIC:
                case Group.VOLTAGE_INTERHARMONIC_AGGREGATED:
                case Group.VOLTAGE_PQZ:
                case Group.POWER_FULL_INTERHARMONIC:
                case Group.POWER_FULL_INTERHARMONIC_AGGREGATED:
                case Group.POWER_FULL_PQZ:
                case Group.ANGLE_PQZ:
                case Group.CURRENT_AMPLITUDE_WITH_GROUNDING_CHECK:
                case Group.VOLTAGE_AMPLITUDE_WITH_GROUNDING_CHECK:
                case Group.VOLTAGE_AMPLITUDE_COTOUTTEST:
                case Group.CURRENT_AMPLITUDE_COTOUTTEST:
                case Group.CURRENT_ZERO_SEQUENCE_PERCEN_WITH_GROUNDING_CHECK:
                case Group.CURRENT_ZERO_SEQUENCE_PERCEN_COTOUTTEST:
                case Group.SV_TRANSIENT:
                case Group.VOLTAGE_AMPLITUDE_ALARM_COUNT_CH:
                case Group.CURRENT_AMPLITUDE_ALARM_COUNT_CH:
                case Group.POWER_AVERAGE:
                case Group.POWER_AVERAGE_FULL:
                case Group.POWER_TIME_BY_U:
                case Group.VOLTAGE_AMPLITUDE_BEGIN_GROUPING_NUM:
                case Group.CURRENT_AMPLITUDE_BEGIN_GROUPING_NUM:
                case Group.CURRENT_ZERO_SEQUENCE_PERCEN_BEGIN_GROUPING_NUM:
                case Group.SV_TRANSIENT_COT:
                case Group.FREQUENCY_MEAN_COT:
                case Group.FREQUENCY_MEAN_TEN_CYCLES:
                case Group.VAR_INT_TIMES_PSONE_COT:
                case Group.PERSISTENCE_VAR_INT_AVG:
                case Group.MARKED_VALUES:
                case Group.TDD_EN50160:
                case Group.LDA_COT:
                case Group.LDA_CUR_TRIG:
                    return null;

                case Group.POWER_PU:
                    // POWER_PU offers only NETWORK, here as a per-line phase value.
                    return new List<PhaseMeasurementEnum>() { PhaseMeasurementEnum.NETWORK };

                case Group.HARMONIC_ANGLE_AGGREGATED:
                case Group.HARMONIC_ANGLE_PQZ:
                case Group.HARMONIC_POWER_AGGREGATED:
                case Group.HARMONIC_POWER_PQZ:
                case Group.HARMONIC_POWER_FULL_AGGREGATED:
                case Group.HARMONIC_POWER_FULL_PQZ:
                case Group.HARMONIC_ENERGIES:
                case Group.HARMONIC_ENERGIES_PQZ:
                case Group.HARMONIC_VOLTAGE_AGGREGATED:
                case Group.HARMONIC_VOLTAGE_PQZ:
                case Group.HARMONIC_VOLTAGE_EN50160:
                case Group.HARMONIC_VOLTAGE_CH_AGGREGATED:
                case Group.HARMONIC_ENERGIES_EN50160:
                case Group.INTERHARMONICS_VOLTAGE:
                case Group.INTERHARMONICS_VOLTAGE_AGGREGATED:
                case Group.INTERHARMONICS_VOLTAGE_PQZ:
                case Group.HARMONIC_VOLTAGE_CH_PQZ:
                case Group.INTERHARMONICS_CURRENT:
                case Group.INTERHARMONICS_CURRENT_AGGREGATED:
                case Group.INTERHARMONICS_CURRENT_PQZ:
                case Group.HARMONIC_CURRENT_CH_AGGREGATED:
                case Group.HARMONIC_CURRENT_CH_PQZ:
                case Group.HARMONIC_CURRENT_EN50160:
                case Group.INTERHARMONICS_VOLTAGE_CH:
                case Group.INTERHARMONICS_CURRENT_CH:
                case Group.FLICKER:
                case Group.FLICKER_100:
                case Group.FLICKER_PLT:
                case Group.FLICKER_PLT_COT:
                case Group.FLICKER_PST:
                case Group.HARMONIC_CURRENT:
                case Group.HARMONIC_VOLTAGE_AGGREGATED_EXCLD_BUCKET_HARM_COT:
                case Group.HARMONIC_CURRENT_AGGREGATED:
                case Group.HARMONIC_CURRENT_PQZ:
                case Group.HARMONIC_VOLTAGE_AGGREGATED_EXCLD_BUCKET_HARM:
                case Group.HARMONIC_THYRISTOR_OVERHANG:
                case Group.POWER_INTERHARMONIC_EN50160:
                case Group.VUB_EN50160:
                case Group.FREQUENCY_EN50160:
                case Group.SAG_SWELL_IEC62586:
                case Group.HARMONIC_BUCKET:
                    // The aggregated and PQZ groups offer sequence components rather than line
                    // phases.
                    return PhasesGroup_123;

                case Group.VUB_COM_LOAD_BASED:
                case Group.VOLTAGE_UNBALANCE_EN50160:
                case Group.CURRENT_UNBALANCE_EN50160:
                case Group.VOLTAGE_UNBALANCE:
                case Group.VUB_MEASURED_FREQ:
                    // The unbalance groups offer only the two voltage reference phases.
                    return PhasesGroup_VI123;

                default:
                    return null;
            }
        }


        private void FillBasedOnColumnSortedByFeederNetwork()
        {
            // Cleared first, so repeated phase or channel adds never stack duplicate bases.
            AvailableBases.Clear();

            // Throws when the group maps to null bases.
            foreach (CalculationBase baseType in GetSupportedNetworkFeederParametersBases(_selectedParameter.Value))
            {
                ValueAndDescription<CalculationBase> item = new ValueAndDescription<CalculationBase>();
                item.Value = baseType;
                item.Description = EnumHelper.Description(baseType);
                item.IsEnabled = true;
                AvailableBases.Add(item);
            }
        }
        /// <summary>
        /// harmonicNum is null when called from the base setter or the command handler, and a
        /// number when called from the SelectedHarmonic setter.
        /// </summary>
        private void SetSelectedParameterSortedByFeederNetwork(int? harmonicNum = null)
        {
            // Builds one parameter per selected phase. Each call to AddSelectedParameters replaces
            // the previous selection, so after the loop only the parameter for the last phase
            // remains.
            foreach (var selectedPhase in SelectedPhases)
            {
                // Declared inside the loop, so each phase gets its own parameter object.
                MeasurementParameterBase selctedParam = null;
                // A duplicated phase value (see isSelectedPhaseDuplications) has no per-feeder
                // meaning. It is sent as a channel parameter on channel 0, and every other phase
                // becomes a feeder parameter.
                if (isSelectedPhaseDuplications(selectedPhase))
                {
                    // Folder view: when sum, network or average of all is chosen - use channel 0
                    selctedParam = new ChannelMeasurementParameter(
                        0,
                        SelectedParameter.Value,
                        new SyncInterval(IntervalSynchronized.SECOND_20MS),
                        SelectedBase.Value,
                        QuantityEnum.Value,
                        FENROBEX.Data.Measurements.Enums.AvgCalculationType.Percentile95,
                        harmonicNum);

                    // Set once any duplicated phase is chosen. Nothing in this class clears it
                    // again after the constructor.
                    IsAllChannels = true;
                }
                else
                {
                    // The three leading numeric arguments are fixed here. The feeder that is
                    // actually selected goes into the data source descriptor instead (see
                    // CreateParamDataSourcesForCurrentSelection).
                    selctedParam = new NetworkFeederMeasurementParameter(
                    0,
                    0,
                    1,
                    (PhaseMeasurementEnum)selectedPhase.Value,
                    SelectedParameter.Value,
                    new SyncInterval(IntervalSynchronized.SECOND_20MS),
                     SelectedBase.Value,
                    QuantityEnum.Value,
                    FENROBEX.Data.Measurements.Enums.AvgCalculationType.Percentile95,
                    harmonicNum);
                }

                AddSelectedParameters(selctedParam);
            }
        }

        /// <summary>
        /// True for the three phase values that stand for combined readings rather than a single
        /// line. The same three values switch on the aggregated column in
        /// CheckShowAggregatedColumn, so the two lists must stay in step.
        /// </summary>
        private bool isSelectedPhaseDuplications(ValueAndDescription<PhaseMeasurementWithDuplicationsEnum> selectedPhase)
        {
            if ((int)selectedPhase.Value == 205 ||
                (int)selectedPhase.Value == 207 ||
                (int)selectedPhase.Value == 206
                )
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Reads the custom parameter XML from the server configuration and groups the distinct
        /// calculation bases by custom group name. On a failed status the list becomes empty and
        /// the bases dictionary keeps its previous value, which may be null.
        /// </summary>
        private async Task GetCustomParameters()
        {
            List<string> messages = new List<string>();
            // An empty request container is sent with GetConfiguration.
            ConfigurationParameterAndValueContainer paramContainer = new ConfigurationParameterAndValueContainer();
            // The result pairs a status with a configuration container; only an OK status is read
            // further.
            var retVal = await _configurationService.SendOperation(_serverKey, OperationType.GetConfiguration, paramContainer);
            if (retVal.Item1 == PQZStatus.OK)
            {
                // The out string goes to the reader whatever TryGetConfigurationValue returns.
                retVal.Item2.TryGetConfigurationValue<string>(StandardConfigurationEnum.DISPLAY_TRANSMISSION_PARAMETERS, out string measurementParamsXml);
                _customParams = PQZxmlReader.ReadCustomMeasurmentsParameters(measurementParamsXml);
                // A new dictionary on each successful read, so groups from an earlier read don't
                // linger.
                CustomCalculationBasesByGroupDict = new Dictionary<string, List<CalculationBase>>();
                foreach (CustomMeasurementParameter param in _customParams)
                {
                    if (CustomCalculationBasesByGroupDict.ContainsKey(param.Group))
                    {
                        // Keeps each base once per group, in first-seen order. Example: bases A,
                        // B, A for one group give [A, B].
                        if (!CustomCalculationBasesByGroupDict[param.Group].Contains(param.CalcultionBase))
                        {
                            CustomCalculationBasesByGroupDict[param.Group].Add(param.CalcultionBase);
                        }
                    }
                    else
                    {
                        List<CalculationBase> customGroupSupportedBases = new List<CalculationBase>();
                        customGroupSupportedBases.Add(param.CalcultionBase);
                        CustomCalculationBasesByGroupDict.Add(param.Group, customGroupSupportedBases);
                    }
                }
            }
            else
            {
                // An empty list rather than null, so callers count zero and build no groups.
                _customParams = new List<CustomMeasurementParameter>();
            }
        }
        /// <summary>
        /// async void: exceptions here are not observed by the caller, and the setter that
        /// triggered it returns before the groups are filled.
        /// </summary>
        private async void BuidAvailableParametersSortedByCustom()
        {
            // Sends the configuration request again each time custom mode is entered.
            await GetCustomParameters();
            if (_customParams != null)
            {
                foreach (CustomMeasurementParameter param in _customParams)
                {
                    ValueAndDescription<string> item = new ValueAndDescription<string>();
                    item.Value = param.Group;
                    // The description is the group name passed through the translation manager
                    // with a null default.
                    item.Description = TranslationManager.Instance.TranslateOrSetDefault(param.Group, null);
                    item.IsEnabled = true;
                    // Compared with ValueAndDescriptionComparer so that several parameters in one
                    // group produce a single entry.
                    if (!AvailableCustomGroups.Contains(item, new ValueAndDescriptionComparer()))
                        AvailableCustomGroups.Add(item);
                }
                // Announced once after all groups are added; with a filter active, the view sees
                // the new groups only through this raise.
                RaisePropertyChanged("FilteredCustomGroups");
            }
        }

        /// <summary>
        /// Runs a full configuration request per call, so each count also refreshes _customParams
        /// and the bases dictionary.
        /// </summary>
        private async Task<int> GetNumberOfCustomParameters()
        {
            await GetCustomParameters();
            // Zero when the status was not OK, since the list is then empty.
            if (_customParams != null)
                return _customParams.Count();
            return 0;
        }

        /// <summary>
        /// Relies on GetCustomParameters having filled the dictionary. If it is null, ContainsKey
        /// throws.
        /// </summary>
        private void FillBasedOnColumnSortedByCustomGroup()
        {
            AvailableBases.Clear();
            // A group missing from the dictionary leaves the bases empty.
            if (CustomCalculationBasesByGroupDict.ContainsKey(SelectedCustomGroup))
            {
                foreach (CalculationBase baseType in CustomCalculationBasesByGroupDict[SelectedCustomGroup])
                {
                    ValueAndDescription<CalculationBase> item = new ValueAndDescription<CalculationBase>();
                    item.Value = baseType;
                    item.Description = EnumHelper.Description(baseType);
                    item.IsEnabled = true;
                    AvailableBases.Add(item);
                }
            }
        }
        /// <summary>
        /// Takes the first custom parameter in the chosen group and changes its base and quantity
        /// in place. The shared _customParams entry is changed, not a copy.
        /// </summary>
        private void SetSelectedParametersSortedByCustom()
        {
            CustomMeasurementParameter param = null;
            // Takes the first match in reader order; later parameters of the same group are never
            // chosen here.
            foreach (CustomMeasurementParameter p in _customParams)
            {
                // String == compares the group names ordinally.
                if (p.Group == _selectedCustomGroup)
                {
                    param = p;
                    break;
                }
            }

            if (param != null)
            {
                // Both values come from the current UI state; SelectedBase must have a value.
                param.CalcultionBase = SelectedBase.Value;
                param.Quantity = QuantityEnum.Value;
                // Goes through the same single-selection path as the standard modes.
                AddSelectedParameters(param);
            }
        }
        #endregion

        /// <summary>
        /// Returns true for harmonic groups. Callers then skip building the parameter until a
        /// harmonic is chosen, and non-harmonic parameters are added at once.
        /// </summary>
        private bool DisplayHarmonicColumnForStandardParameters(Group group)
        {
            bool isDisplayed = false;
            // Hidden first, so a non-harmonic group never leaves the column showing from an
            // earlier choice.
            IsDisplayHarmonicColumn = false;
            if (group.IsHarmonic())
            {
                IsDisplayHarmonicColumn = true;
                isDisplayed = true;
            }
            return isDisplayed;
        }

        /// <summary>
        /// The group is taken from the code text before the first underscore. A code without an
        /// underscore makes IndexOf return -1, and Substring then throws.
        /// </summary>
        private bool DisplayHarmonicColumnForCustomParameters(string paramCode)
        {
            bool isDisplayed = false;
            IsDisplayHarmonicColumn = false;
            Group baseGroup;
            if (Enum.TryParse<Group>(paramCode.Substring(0, paramCode.IndexOf("_")), out baseGroup))
            {
                if (baseGroup.IsHarmonic())
                {
                    IsDisplayHarmonicColumn = true;
                    isDisplayed = true;
                }
            }
            return isDisplayed;
        }

        /// <summary>
        /// The chosen selection type is only stored. The rebuild uses no explicit harmonic, so
        /// AddSelectedParameters falls back to _selectedHarmonic.
        /// </summary>
        private void SelectedHarmonicSelectionTypeCommandHandler(HarmonicSelectionType? selectedType)
        {
            _selectedHarmonicSelectionType = selectedType;

            // Each mode reruns its own builder without an explicit harmonic.
            switch (SelectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.ByChannel:
                    SetSelectedParameterSortedByChannel();
                    break;
                case MeasurementParameterSortingType.ByNetworkFeeder:
                    SetSelectedParameterSortedByFeederNetwork();
                    break;
                case MeasurementParameterSortingType.ByCustomGroup:
                    SetSelectedParametersSortedByCustom();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Accepts a comma-separated list of single numbers and a-b ranges, each within the current
        /// harmonic bounds. Example: with bounds 1..50, "3,5-7" gives {3,5,6,7}. Duplicates
        /// collapse in the set. Parsing stops at the first bad part and returns its error with the
        /// numbers collected so far.
        /// </summary>
        private HashSet<int> GetHarmonicHumbers(string HarmonicRange, out string errorMessage)
        {
            errorMessage = null;
            // A set, so overlapping parts count once. Example: with bounds 1..50, "3-5,4" gives
            // {3,4,5}.
            HashSet<int> harmonicNumbers = new HashSet<int>();
            // Missing input yields an empty set and the empty-range message.
            if (IsStringMissing(HarmonicRange))
            {
                errorMessage = HARMONIC_RANGE_CAN_NOT_BE_EMPTY_MESSAGE;
            }
            else
            {
                // Only commas split parts. int.TryParse accepts surrounding spaces, so "3 - 5"
                // still parses as the range 3..5.
                string[] splittedHarmonicRanges = HarmonicRange.Split(new char[] { ',' });
                foreach (string harmonicRange in splittedHarmonicRanges)
                {
                    // A part is first tried as a single number. If that fails it is retried as a
                    // range, so the first error message is discarded.
                    int harmonicNumber = ConvertStringToHarmonicNumber(harmonicRange, out errorMessage);
                    if (errorMessage == null)
                    {
                        harmonicNumbers.Add(harmonicNumber);
                    }
                    else
                    {
                        errorMessage = null;
                        Tuple<int, int> harmonicRangeBorders = ConvertStringToHarmonicRange(harmonicRange, out errorMessage);
                        if (errorMessage == null)
                        {
                            // Example: "5-7" adds 5, 6 and 7; both ends are included.
                            for (int harmonicNum = harmonicRangeBorders.Item1; harmonicNum <= harmonicRangeBorders.Item2; harmonicNum++)
                            {
                                harmonicNumbers.Add(harmonicNum);
                            }
                        }
                        else
                        {
                            // Stops at the first part that fails both as a number and as a range;
                            // later parts are not checked.
                            break;
                        }
                    }
                }
            }

            // The set is returned even with an error; ValidateHarmonicRange keeps only the
            // message.
            return harmonicNumbers;
        }
        /// <summary>
        /// Checks one piece against the current bounds. Example: with bounds 2..50, "2" and "50"
        /// pass, while "1" and "51" set the error.
        /// </summary>
        private int ConvertStringToHarmonicNumber(string numStr, out string errorMessage)
        {
            errorMessage = null;
            int harmonicNumber = -1;
            // -1 is returned on a parse failure; callers must check errorMessage, not the value.
            if (int.TryParse(numStr, out harmonicNumber) == false)
            {
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
            }
            else if (harmonicNumber < _currentHarmonicMin || harmonicNumber > _currentHarmonicMax)
            {
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
            }

            return harmonicNumber;
        }

        private Tuple<int, int> ConvertStringToHarmonicRange(string rangeStr, out string errorMessage)
        {
            errorMessage = null;
            // A part without '-' yields a single element, so harmonicBorders[1] throws
            // IndexOutOfRange. A part like "1-2-3" ignores everything after the second piece.
            // Negative numbers also split on '-'.
            string[] harmonicBorders = rangeStr.Split(new char[] { '-' });
            // Both ends are checked against the same current bounds as single numbers.
            int minHarmonicRange = ConvertStringToHarmonicNumber(harmonicBorders[0], out errorMessage);
            if (errorMessage != null)
            {
                return null;
            }

            int maxHarmonicRange = ConvertStringToHarmonicNumber(harmonicBorders[1], out errorMessage);
            if (errorMessage != null)
            {
                return null;
            }

            // Reversed ranges such as "9-3" are rejected rather than swapped.
            if (minHarmonicRange > maxHarmonicRange)
            {
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
                return null;
            }

            // Ends are inclusive, so equal ends such as "4-4" give a one-number range.
            return new Tuple<int, int>(minHarmonicRange, maxHarmonicRange);
        }
        // Sets the supported harmonic range for the selected parameter.
        private void GetHarmonicMinMaxForCurrentSelection()
        {
            // A null SelectedParameter matches none of these comparisons, so the bounds stay as
            // they were.
            if (SelectedParameter == Group.HARMONIC_POWER)
            {
                // These power groups stop at harmonic 50.
                _currentHarmonicMin = DEFAULT_MIN_HARMONIC_RANGE;
                _currentHarmonicMax = 50;
            }
            else if (SelectedParameter == Group.HARMONIC_VOLTAGE)
            {
                _currentHarmonicMin = DEFAULT_MIN_HARMONIC_RANGE;
                _currentHarmonicMax = DEFAULT_MAX_HARMONIC_RANGE;
            }
            else if (SelectedParameter == Group.HARMONIC_POWER_FULL)
            {
                _currentHarmonicMin = DEFAULT_MIN_HARMONIC_RANGE;
                _currentHarmonicMax = 50;
            }
            else if (SelectedParameter == Group.HarmonicAngle)
            {
                // Harmonic angle is the only group that allows harmonic 0.
                _currentHarmonicMin = 0;
                _currentHarmonicMax = DEFAULT_MAX_HARMONIC_RANGE;
            }
            else if (SelectedParameter == Group.HARMONIC_CURRENT_CH)
            {
                // The channel groups start at harmonic 2.
                _currentHarmonicMin = 2;
                _currentHarmonicMax = 50;
            }
            else if (SelectedParameter == Group.HARMONIC_VOLTAGE_CH)
            {
                _currentHarmonicMin = 2;
                _currentHarmonicMax = DEFAULT_MAX_HARMONIC_RANGE;
            }
            else if (SelectedParameter == Group.HARMONIC_CURRENT ||
                     SelectedParameter == Group.HARMONIC_CURRENT_AGGREGATED ||
                     SelectedParameter == Group.HARMONIC_CURRENT_PQZ ||
                     SelectedParameter == Group.HARMONIC_VOLTAGE_AGGREGATED_EXCLD_BUCKET_HARM)
            {
                _currentHarmonicMin = DEFAULT_MIN_HARMONIC_RANGE;
                _currentHarmonicMax = DEFAULT_MAX_HARMONIC_RANGE;
            }
        }
        private void AddSelectedParameters(MeasurementParameterBase param)
        {
            // A null parameter is ignored, and the previous selection stays.
            if (param != null)
            {

                // Harmonic parameters are cloned with the current _selectedHarmonic rather than
                // the harmonic passed to the constructor. Callers that pass null (the command
                // handler, SelectedBase) still end up with the last chosen harmonic.
                if (param.IsHarmonicParameter)
                {
                    // Add the new parameter with the selected harmonic
                    var p = param.CloneWithDiffrentHarmonic(_selectedHarmonic) as MeasurementParameterBase;
                    AddSelectedParameter(p);
                    return;
                }
                // Non-harmonic parameters are kept exactly as built.
                AddSelectedParameter(param);
            }
        }

        /// <summary>
        /// Get all the selected and unselected  parameters of a component.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MeasurementParameterBase> GetSelectedAndUnselectedParameters(ServerCompositeKey serverKey , Guid component)
        {
            List<MeasurementParameterBase> selectedParameters = new List<MeasurementParameterBase>();
            List<MeasurementParameterBase> unselectedParameters = new List<MeasurementParameterBase>();


            HashSet<MeasurementParameterDataSource> componentParameters;


            // Both lists above are never filled; only the container is consulted.
            if (!_selectedComponentsWithSelectedParameters.TryGetComponentSelectedParameters(component, out componentParameters))
            {
                return null;
            }


            // Lazy projection over the container's set; the OK loop enumerates it straight away.
            return componentParameters.Select(s => s.Parameter);
        }

        private void TryGetFeederOrChannelName(MeasurementParamBaseWithQuantity selectedParam, out string feederName, out string channelName)
        {
            // No names are given when no selected component has an available-parameters container.
            // Names are taken from the first container only.
            ComponentAvailableParametersContainer parametersAvailableFirstContainer = GetAvailableParametersContainersForCurrentSelectedComponents().FirstOrDefault();
            // FirstOrDefault gives null when no selected component has a container.
            if (parametersAvailableFirstContainer == null)
            {
                feederName = null;
                channelName = null;
            }
            else if (selectedParam.Parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter chParam = selectedParam.Parameter as ChannelMeasurementParameter;

                // Channel name from the first container, or the default that container supplies.
                channelName = parametersAvailableFirstContainer.GetChannelNameOrSetDefault(chParam.ChannelNumber);
                feederName = null;
            }
            else if (selectedParam.Parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter ff = selectedParam.Parameter as NetworkFeederMeasurementParameter;
                feederName = parametersAvailableFirstContainer.GetFeederNameOrSetDefault(ff.FeederNumber);
                channelName = null;
            }
            else
            {
                feederName = null;
                channelName = null;
            }
        }
        /// <summary>
        /// Keeps at most one selected parameter. Both the lookup dictionary and the bound list are
        /// cleared before each add, so a new pick replaces the previous one rather than adding to
        /// it. Because of that clearing, the ContainsKey check below always passes.
        /// </summary>
        private void AddSelectedParameter(MeasurementParameterBase param)
        {
            // Clears the dictionary first so that the later ContainsKey check and the OK command's
            // IsValid both see only the new parameter.
            _selectedParameters.Clear();
            SelectedParameters.Clear();            
            // Quantity is QuantityType.Value for every pick made in the dialog.
            MeasurementParamBaseWithQuantity paramWithQuantity = new MeasurementParamBaseWithQuantity(param, QuantityType.Value);
            // Stays empty, so the feeder name passed to the view is blank for dialog picks.
            string feederName = string.Empty;

            string phaseDup = string.Empty;

            // Add phase to selected param view
            if (this.SelectedPhases != null && this.SelectedPhases.Count == 1 && isSelectedPhaseDuplications(this.SelectedPhases[0]))
            {
                phaseDup = this.SelectedPhases[0].Description;
            }

            // No need to update feeder/channel names according to other component.
            if (!_selectedParameters.ContainsKey(paramWithQuantity))
            {
                // UnselectParameter is the removal callback; DisplayFeeders reports false.
                SelectedParameterViewModel selectedParamWithQuantity = new SelectedParameterViewModel(paramWithQuantity, true, UnselectParameter, DisplayFeeders(), feederName, phaseDup);
                _selectedParameters.Add(paramWithQuantity, selectedParamWithQuantity);
                SelectedParameters.Add(selectedParamWithQuantity);
            }
        }

        /// <summary>
        /// Fixed false, so selected-parameter views are created without feeder display.
        /// </summary>
        public bool DisplayFeeders()
        {
            return false;
        }
        /// <summary>
        /// Removes only the enabled entries, meaning those present on all selected components (see
        /// SetSelectedParameters). Partially shared parameters stay visible.
        /// </summary>
        private void ClearAllParametersForSelectedComponentsOnTree()
        {
            try
            {
                List<SelectedParameterViewModel> paramsToRemove = new List<SelectedParameterViewModel>();
                List<Guid> componentsIDsToUpdate = new List<Guid>();
                List<MeasurementParamBaseWithQuantity> paramsWithQuantitiesToRemove = new List<MeasurementParamBaseWithQuantity>();

                // The keys are collected first and removed afterwards, because removing while
                // enumerating _selectedParameters would throw.
                foreach (var paramWithQuantityViewModel in _selectedParameters)
                {
                    if (paramWithQuantityViewModel.Value.IsEnabled)
                    {
                        paramsToRemove.Add(paramWithQuantityViewModel.Value);
                        paramsWithQuantitiesToRemove.Add(paramWithQuantityViewModel.Key);
                    }
                }

                foreach (SelectedParameterViewModel paramToRemove in paramsToRemove)
                {
                    SelectedParameters.Remove(paramToRemove);
                }

                foreach (MeasurementParamBaseWithQuantity paramWithQuantityToRemove in paramsWithQuantitiesToRemove)
                {
                    _selectedParameters.Remove(paramWithQuantityToRemove);
                }

                // Removes from every current component, including any that never held the
                // parameter.
                foreach (Guid componentId in _currentSelectedComponents)
                {
                    foreach (MeasurementParamBaseWithQuantity paramWithQuantityToRemove in paramsWithQuantitiesToRemove)
                    {
                        _selectedComponentsWithSelectedParameters.RemoveParameterFromComponent(componentId, paramWithQuantityToRemove);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the lists may be left partly cleared.
                UILoggerUtils.LogException(ex);
            }
        }
        /// <summary>
        /// Rebuilds the selected list from the container. A parameter held by only some of several
        /// selected components is shown disabled. Example: with 3 components and a parameter found
        /// on 2, the count is 2, not 3, so it is disabled.
        /// </summary>
        private void SetSelectedParameters()
        {
            // One entry per component per parameter, so a shared parameter appears once for each
            // component that holds it.
            List<MeasurementParamBaseWithQuantity> allSelectedParams = new List<MeasurementParamBaseWithQuantity>();
            foreach (Guid context in _currentSelectedComponents)
            {
                HashSet<MeasurementParameterDataSource> componentSelectedParameters;
                if (_selectedComponentsWithSelectedParameters.TryGetComponentSelectedParameters(context, out componentSelectedParameters))
                {
                    foreach (MeasurementParameterDataSource s in componentSelectedParameters)
                    {
                        MeasurementParamBaseWithQuantity p = new MeasurementParamBaseWithQuantity(s.Parameter, s.Quantity);
                        allSelectedParams.Add(p);
                    }
                }
            }

            Dictionary<MeasurementParamBaseWithQuantity, int> countDict = new Dictionary<MeasurementParamBaseWithQuantity, int>();
            foreach (MeasurementParamBaseWithQuantity param in allSelectedParams)
            {
                if (countDict.ContainsKey(param))
                {
                    countDict[param]++;
                }
                else
                {
                    countDict[param] = 1;
                }
            }

            // Each distinct parameter becomes one row, enabled or disabled.
            foreach (MeasurementParamBaseWithQuantity paramBaseWithQuantity in countDict.Keys)
            {
                bool isEnabled;
                // With a single component every parameter is editable, whatever its count.
                if (_currentSelectedComponents.Count == 1)
                {
                    isEnabled = true;
                }
                else
                {
                    isEnabled = (countDict[paramBaseWithQuantity] == _currentSelectedComponents.Count);
                }

                // Include feeder names or channel names under parameter tree nodes.
                string feederName;
                string channelName;
                TryGetFeederOrChannelName(paramBaseWithQuantity, out feederName, out channelName);

                SelectedParameterViewModel selectedParamWithQuantity = new SelectedParameterViewModel(paramBaseWithQuantity, isEnabled, UnselectParameter, DisplayFeeders(), feederName, channelName);
                // Add throws on a duplicate key. This relies on countDict having already merged
                // equal parameters, and on _selectedParameters having been cleared by the caller.
                _selectedParameters.Add(paramBaseWithQuantity, selectedParamWithQuantity);
                SelectedParameters.Add(selectedParamWithQuantity);
            }
        }
        /// <summary>
        /// Removes the parameter from the view and from every currently selected component in one
        /// step, so the two stay consistent.
        /// </summary>
        private void UnselectParameter(MeasurementParamBaseWithQuantity paramWithQuantity)
        {
            SelectedParameterViewModel param = null;
            // An unknown parameter is ignored, so a second call for the same entry does nothing.
            if (_selectedParameters.TryGetValue(paramWithQuantity, out param))
            {
                _selectedParameters.Remove(paramWithQuantity);
                SelectedParameters.Remove(param);
                // Removal from the container covers all current components, not only those that
                // held the parameter.
                _selectedComponentsWithSelectedParameters.RemoveParameterFromComponents(_currentSelectedComponents, paramWithQuantity);
            }
        }

        /// <summary>
        /// Builds one data source per selected component that has an available-parameters
        /// container. Each gets its own clone of the parameter, so components never share one
        /// instance.
        /// </summary>
        private IEnumerable<MeasurementParameterDataSource> CreateParamDataSourcesForCurrentSelection(MeasurementParameterBase param)
        {
            // ch is reused across components; each successful TryGetChannelType overwrites it.
            ChannelTypeEnum ch = default(ChannelTypeEnum);
            List<MeasurementParameterDataSource> paramDataSources = new List<MeasurementParameterDataSource>();
            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.ByChannel:
                    // Channel mode expects a ChannelMeasurementParameter; its channel number
                    // drives every lookup below.
                    ChannelMeasurementParameter chParam = param as ChannelMeasurementParameter;
                    foreach (Guid componentId in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer parametersAvailable;
                        // Components for which the channel type can't be resolved are silently
                        // skipped, so the result can hold fewer entries than there are selected
                        // components.
                        if (_selectedComponentsIDsWithAvailableParameters.TryGetValue(componentId, out parametersAvailable) && parametersAvailable.TryGetChannelType(chParam.ChannelNumber, out ch))
                        {
                            UnitBase units;
                            // Missing units or a missing channel name become null rather than
                            // failing the whole selection.
                            if (!parametersAvailable.TryGetChannelUnits(chParam.ChannelNumber, out units))
                            {
                                units = null;
                            }
                            string channelName;
                            if (!parametersAvailable.TryGetChannelName(chParam.ChannelNumber, out channelName))
                            {
                                channelName = null;
                            }
                            ParameterDescriptor desc = new ParameterDescriptor();
                            desc.Channel = chParam.ChannelNumber;
                            desc.ChannelType = ch;
                            desc.ChannelName = channelName;
                            desc.CustomUnits = units;
                            MeasurementParameterDataSource data = new MeasurementParameterDataSource(parametersAvailable.ServerURL, parametersAvailable.CompID, (MeasurementParameterBase)param.Clone(), QuantityType.Value, desc, null, true);
                            paramDataSources.Add(data);
                        }
                    }
                    break;

                case MeasurementParameterSortingType.ByNetworkFeeder:
                    foreach (Guid componentId in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer parametersAvailable;
                        if (_selectedComponentsIDsWithAvailableParameters.TryGetValue(componentId, out parametersAvailable))
                        {
                            string feederName;
                            if (!parametersAvailable.TryGetFeederName(_selectedFeeder, out feederName))
                            {
                                feederName = null;
                            }
                            ParameterDescriptor desc = new ParameterDescriptor();
                            // Every component gets the same selected feeder number; only the name
                            // lookup differs per component.
                            desc.Feeder = _selectedFeeder;
                            desc.FeederName = feederName;

                            MeasurementParameterDataSource data = new MeasurementParameterDataSource(parametersAvailable.ServerURL, parametersAvailable.CompID, (MeasurementParameterBase)param.Clone(), QuantityType.Value, desc, null, true);
                            paramDataSources.Add(data);
                        }
                    }
                    break;
                case MeasurementParameterSortingType.ByCustomGroup:
                    foreach (Guid componentId in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer parametersAvailable;
                        if (_selectedComponentsIDsWithAvailableParameters.TryGetValue(componentId, out parametersAvailable))
                        {
                            // Custom parameters carry no descriptor.
                            MeasurementParameterDataSource data = new MeasurementParameterDataSource(parametersAvailable.ServerURL, parametersAvailable.CompID, (MeasurementParameterBase)param.Clone(), QuantityType.Value, null, null, true);
                            paramDataSources.Add(data);
                        }
                    }
                    break;
            }
            // Empty when no selected component has a container.
            return paramDataSources;
        }

        // Set searchbox focus.
        private void SetParametersSearchFealdFocus()
        {
            // Custom mode has its own search box, focus flag and timer; the other modes share the
            // parameters box.
            if (_selectedMeasurementParameterSortingType == MeasurementParameterSortingType.ByCustomGroup)
            {
                this.SetFocusToCustomParametersSearchField();
                return;
            }

            this.SetFocusToParametersSearchField();
        }

        /// <summary>
        /// The first focus is delayed on a timer so the view can finish loading. Later calls toggle
        /// false then true so the binding fires even when already focused.
        /// </summary>
        private void SetFocusToParametersSearchField()
        {
            if (_isFirstTimeFocus)
            {
                _isFirstTimeFocus = false;

                // This is needed to make sure the Dispatcher is not saturated by the Configuration Wizard, when shown.                
                this._isFocusTimer = new System.Timers.Timer(DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS);
                this._isFocusTimer.Elapsed += this._isFocusTimer_Elapsed;
                this._isFocusTimer.Start();
            }
            else
            {
                // After the first request the toggle runs immediately on the calling thread.
                this.IsFocused = false;
                this.IsFocused = true;
            }
        }

        /// <summary>
        /// Same scheme as SetFocusToParametersSearchField, driven by IsCustomFocused and its own
        /// timer.
        /// </summary>
        private void SetFocusToCustomParametersSearchField()
        {
            if (_isCustomFirstTimeFocus)
            {
                _isCustomFirstTimeFocus = false;

                // This is needed to make sure the Dispatcher is not saturated by the Configuration Wizard, when shown.                
                this._isCustomFocusTimer = new System.Timers.Timer(DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS);
                this._isCustomFocusTimer.Elapsed += this._isCustomFocusTimer_Elapsed;
                this._isCustomFocusTimer.Start();
            }
            else
            {
                this.IsCustomFocused = false;
                this.IsCustomFocused = true;
            }
        }

        /// <summary>
        /// Timer events run on a pool thread. The timer is stopped and disposed on its first tick,
        /// and focus is set through the captured UI dispatcher.
        /// </summary>
        private void _isFocusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this._isFocusTimer.Stop();
            this._isFocusTimer.Elapsed -= this._isFocusTimer_Elapsed;
            this._isFocusTimer.Dispose();

            // Invoke from Dispatcher, as it is another thread.
            _dispatcher.Invoke((Action)(() =>
            {
                this.IsFocused = false;
                this.IsFocused = true;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Same as _isFocusTimer_Elapsed, for the custom search box.
        /// </summary>
        private void _isCustomFocusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this._isCustomFocusTimer.Stop();
            this._isCustomFocusTimer.Elapsed -= this._isCustomFocusTimer_Elapsed;
            this._isCustomFocusTimer.Dispose();

            // Invoke from Dispatcher, as it is another thread.
            _dispatcher.Invoke((Action)(() =>
            {
                this.IsCustomFocused = false;
                this.IsCustomFocused = true;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        #endregion

        #region IDataErrorInfo
        /// <summary>
        /// Calls through the interface resolve to this explicit implementation, so IDataErrorInfo
        /// consumers get real validation, while the public indexer below always returns empty.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }

        /// <summary>
        /// This property is required by IDataErrorInfo but is not used directly by WPF.
        /// </summary>
        public string Error
        {
            // Always empty, so no object-level error is reported.
            get { return string.Empty; }
        }

        /// <summary>
        /// Reached only by direct calls on the class type; interface calls use the explicit indexer
        /// above.
        /// </summary>
        public string this[string columnName]
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Only HarmonicRange is validated; every other property gets null, meaning no error.
        /// </summary>
        private string GetValidationError(string propertyName)
        {
            string error = null;
            if (propertyName == "HarmonicRange")
            {
                error = ValidateHarmonicRange();
            }
            return error;
        }
        /// <summary>
        /// Enables OK only with at least one parameter selected.
        /// </summary>
        private bool IsValid()
        {
            // No monitoring is possible until at least one parameter is selected.
            if (_selectedParameters.Count < 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the message of the first invalid part, or null when the range is valid.
        /// </summary>
        private string ValidateHarmonicRange()
        {
            // The parsed set is discarded; only the error message matters here.
            string error = null;
            GetHarmonicHumbers(HarmonicRange, out error);
            return error;
        }
        #endregion


        #region Loading the view
        /// <summary>
        /// Lists every non-server group that the current mode allows, ordered by
        /// MeasurementGroupComparer. Any exception only ends the loading state.
        /// </summary>
        private void  LoadAvailableParameters(IConfigurationService configurationService)
        {
            // Set at the start; both exits reset it, and only the success path raises its change.
            InLoadingState = true;
            try
            {
                AvailableParameters.Clear();

                List<Group> allGroups = new List<Group>();
                MeasurementGroupComparer comparer = new MeasurementGroupComparer();
                // Enum.GetValues yields every member of Group, including any that share a numeric
                // value.
                foreach (Group param in Enum.GetValues(typeof(Group)))
                {
                    // Parameters marked as server parameters are not offered for selection.
                    if (param.IsServerParam() == false)
                    {
                        allGroups.Add(param);
                    }
                }
                // Sorting happens before filtering, so the offered list keeps the comparer's
                // order.
                allGroups.Sort(comparer);

                foreach (Group param in allGroups)
                {
                    // Re-evaluated for every group; the list comes from the current sorting mode.
                    if (!GetUnavailableParameters().Contains(param))
                    { 
                        ValueAndDescription<Group> item = new ValueAndDescription<Group>();
                        item.Value = param;
                        item.Description = EnumHelper.Description(param);//translation will be  brought from the parameter / group
                        item.IsEnabled = true;
                        AvailableParameters.Add(item);
                    }
                }
                // Announces in one batch the properties whose values depend on the reloaded state.
                RaisePropertyChanged("IsSelectedParametersEmpty");
                RaisePropertyChanged("MeasurementParameterSortingTypes");
                RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                RaisePropertyChanged("FilteredAvailableParameters");
                RaisePropertyChanged("IsDisplayHarmonicColumn");
                RaisePropertyChanged("FilteredCustomGroups");
                RaisePropertyChanged("AvailableNetworks");
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                InLoadingState = false;
                InLoadingState = false;
                // Clears any message state shown during the load.
                VisualState = MessageWindowVisualState.None;
                RaisePropertyChanged("InLoadingState");
            }
            catch (Exception)
            {
                // Failures are swallowed with no message or log, and the group list may be partly
                // filled.
                InLoadingState = false;
            }
        }
        #endregion

        private Dictionary<ServerCompositeKey, IEnumerable<Guid>> GetServersAndComponents()
        {
            Dictionary<ServerCompositeKey, IEnumerable<Guid>> result = new Dictionary<ServerCompositeKey, IEnumerable<Guid>>();
            foreach (KeyValuePair<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>> serverAndConfigurations in _configuration)
            {
                result[serverAndConfigurations.Key] = serverAndConfigurations.Value.Select(c => c.Key);
            }
            return result;
        }

        /// <summary>
        /// Converts the incoming configuration into data sources per component and records every
        /// component id as currently selected. Custom parameters get no descriptor; other parameter
        /// types are skipped.
        /// </summary>
        private ComponentsWithSelectedParametersContainer CreateSelectedComponentsWithParameters(Dictionary<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>> configuration)
        {
            // Starts with no component ids; each component is added with its data sources below.
            ComponentsWithSelectedParametersContainer result = new ComponentsWithSelectedParametersContainer(new List<Guid>());
            _currentSelectedComponents = new HashSet<Guid>();
            foreach (KeyValuePair<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>> d in configuration)
            {
                foreach (KeyValuePair<Guid, IEnumerable<MeasurementParameterBase>> p in d.Value)
                {
                    List<MeasurementParameterDataSource> compParamData = new List<MeasurementParameterDataSource>();
                    foreach (MeasurementParameterBase param in p.Value)
                    {
                        // The is-check already guarantees the cast, so the null test never fails.
                        if (param is NetworkFeederMeasurementParameter)
                        {
                            NetworkFeederMeasurementParameter network = param as NetworkFeederMeasurementParameter;
                            if (network != null)
                            {
                                ParameterDescriptor desc = new ParameterDescriptor();
                                desc.Feeder = network.FeederNumber;
                                // The server's root URL and the component id tag each data source.
                                MeasurementParameterDataSource data = new MeasurementParameterDataSource(d.Key.RootURL, p.Key, param, QuantityType.Value, desc, null, true);
                                compParamData.Add(data);
                            }
                        }
                        else if (param is ChannelMeasurementParameter)
                        {
                            ChannelMeasurementParameter chParam = param as ChannelMeasurementParameter;
                            ParameterDescriptor desc = new ParameterDescriptor();
                            desc.Channel = chParam.ChannelNumber;
                            MeasurementParameterDataSource data = new MeasurementParameterDataSource(d.Key.RootURL, p.Key, param, QuantityType.Value, desc, null, true);

                            compParamData.Add(data);
                        }
                        else if(param is CustomMeasurementParameter)
                        {
                            // Custom parameters use the shorter constructor and carry no
                            // descriptor.
                            MeasurementParameterDataSource data = new MeasurementParameterDataSource(d.Key.RootURL, p.Key, param, QuantityType.Value, null);
                            compParamData.Add (data);
                        }
                    }
                    // Called for every component, even when its list of recognized parameters is
                    // empty.
                    result.AddParametersToComponent(p.Key, compParamData);
                    // The HashSet already ignores duplicates; the check only avoids a redundant
                    // Add.
                    if (!(_currentSelectedComponents.Contains(p.Key)))
                    {
                        _currentSelectedComponents.Add(p.Key);
                    }
                }
            }
            return result;
        }

        #region Commands
        /// <summary>
        /// Typed as ICommand and created in the constructor as an async RelayCommand.
        /// </summary>
        public ICommand OkCommand { get; set; }
        /// <summary>
        /// Calls Cancel, which marks IsCanceled and raises RequestClose.
        /// </summary>
        public DelegateCommand CancelCommand { get; set; }
        #endregion
        #region message handel
        /// <summary>
        /// Hides a base member. When harmonic groups are selected,
        /// DisplayHarmonicColumnForStandardParameters shows the column and the bases are left
        /// untouched.
        /// </summary>
        public new PhaseMeasurementEnum? SelectedPhase
        {
            get { return _selectedPhase; }
            set
            {
                _selectedPhase = value;
                // A null phase does nothing, and SelectedParameter.Value is read only when a phase
                // value is present.
                if (_selectedPhase.HasValue && !DisplayHarmonicColumnForStandardParameters(SelectedParameter.Value))
                {
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.ByNetworkFeeder:
                            // Only feeder mode refills the bases from a phase choice.
                            FillBasedOnColumnSortedByFeederNetwork();
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Message text to show with VisualState; each write raises its change.
        /// </summary>
        public string NotificationMessage
        {
            get
            {
                return _nMessage;
            }
            set
            {
                _nMessage = value;
                RaisePropertyChanged("NotificationMessage");
            }
        }
        /// <summary>
        /// Reset to None at the end of each successful load.
        /// </summary>
        public MessageWindowVisualState VisualState
        {
            get
            {
                return _vState;
            }
            set
            {
                _vState = value;
                RaisePropertyChanged("VisualState");
            }
        }
        #endregion

        /// <summary>
        /// Plain auto-property: writes raise nothing, so LoadAvailableParameters raises
        /// InLoadingState by name.
        /// </summary>
        public bool InLoadingState { get; set; }

 
        #region help methiods
        private void UpdateCustomSortingTypeViewModel()
        {
            if (_customParametersSortingTypeViewModel != null)
            { 
                int customCount = this.GetNumberOfCustomParameters().Result;

                string customDisplayName = EnumHelper.Description(MeasurementParameterSortingType.ByCustomGroup);

                if (customCount == 0)
                {
                    _customParametersSortingTypeViewModel.IsEnabled = false;
                }
                else
                {
                    _customParametersSortingTypeViewModel.IsEnabled = true;
                }
                _customParametersSortingTypeViewModel.DisplayName = customDisplayName;
            }
        }
        /// <summary>
        /// Follows the enumeration order of the selected-id set and skips ids with no container.
        /// TryGetFeederOrChannelName takes the first result.
        /// </summary>
        public IEnumerable<ComponentAvailableParametersContainer> GetAvailableParametersContainersForCurrentSelectedComponents()
        {
            List<ComponentAvailableParametersContainer> availableParametersContainerForComponentsList = new List<ComponentAvailableParametersContainer>();
            foreach (Guid componentID in _currentSelectedComponents)
            {
                ComponentAvailableParametersContainer availableParametersContainerForComponent = null;
                if (_selectedComponentsIDsWithAvailableParameters.TryGetValue(componentID, out availableParametersContainerForComponent))
                {
                    availableParametersContainerForComponentsList.Add(availableParametersContainerForComponent);
                }
            }

            return availableParametersContainerForComponentsList;
        }
        /// <summary>
        /// Treats whitespace-only input as missing.
        /// </summary>
        private static bool IsStringMissing(string value)
        {
            return String.IsNullOrEmpty(value) || value.Trim() == string.Empty;
        }
        private void OnComponentsTreeSelectionChanged(HashSet<Guid> componentIDs)
        {
            SelectSortingTypeViewModel();
        }

        /// <summary>
        /// Within this class only Cancel sets it; the OK path leaves it false.
        /// </summary>
        public bool IsCanceled { get; set; }

        /// <summary>
        /// Always true, so closing is never refused.
        /// </summary>
        public bool CanClose
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region UI Closing
        /// <summary>
        /// Public way to cancel, also used by CancelCommand.
        /// </summary>
        public void Cancel()
        {
            IsCanceled = true;
            Close();
        }
        /// <summary>
        /// Notifies about closing the view for selecting parameter
        /// </summary>
        private void Close()
        {
            // With no subscribers nothing happens and the dialog stays open.
            if (RequestClose != null)
                RequestClose(this, EventArgs.Empty);
        }

        #endregion
    }
}
