using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using FENROBEX.Data.Measurements;
using FENROBEX.Client.Infrastructers.Enums.MeasurementParameters;
using FENROBEX.Client.Infrastructers.ViewModels.MeasurementsParameters;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;
using System.Text.RegularExpressions;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Common.Attributes;
using System.Windows.Threading;
using System.Timers;
using System.Security;
using System.ComponentModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using Group = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    /// <summary>
    /// View model for AdvancedColorSettings
    /// </summary>
    public class AdvancedColorSettings : BaseNamedViewModel, IDataErrorInfo
    {
        private const int DEFAULT_MIN_HARMONIC_RANGE = 1;
        private const int DEFAULT_MAX_HARMONIC_RANGE = 511;
        private const int DEFAULT_MAX_CHANNELS = 1000;
        /// <summary>
        /// Delay for the first focus request on either search field. Each one-shot focus timer is
        /// created with this interval on its first use and is never created again.
        /// </summary>
        protected const int DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS = 200;

        private readonly string HARMONIC_RANGE_ERROR_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Investigation_HarmonicsIvalidRangeCaption",
            "Range must be a number or a range (e.g 0-25)");
        private readonly string HARMONIC_RANGE_CAN_NOT_BE_EMPTY_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_Msg_HarmonicRangeCanNotBeEmpty",
            "Range can't be empty");
        /// <summary>
        /// The translated watermark text also works as a sentinel: while Filter holds exactly this
        /// string, FilteredAvailableParameters returns the full list and the Filter setter raises
        /// no change notification.
        /// </summary>
        private readonly string FILTER_WATERMARK_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_Msg_FilterWatermark",
            "Search...");

        public event EventHandler RequestClose;

        /// <summary>
        /// Backing field for VisualState. LoadAvailableParameters sets it to DisplayStartup after
        /// each successful load.
        /// </summary>
        MessageWindowVisualState _vState;

        /// <summary>
        /// Colour per (group, phase, quantity) key. It is filled with a copy of the constructor
        /// input, changed by AddPhaseParam and UnselectParameter, emptied by
        /// ClearPreviousUserSelections, and returned as is by GetPhases.
        /// </summary>
        private Dictionary<Tuple<Group, PhaseMeasurementEnum, QuantityType>, Color> _selectedParamsByPhase;
        /// <summary>
        /// Colour per (group, channel number, quantity) key. It has the same life cycle as the
        /// phase dictionary but is changed by AddPChannelParam, and GetChannels returns it.
        /// </summary>
        private Dictionary<Tuple<Group, uint, QuantityType>, Color> _selectedParamsByChannel;
        string _nMessage;
        private uint? _selectedChannel;
        private uint _selectedFeeder;
        private bool _isCurrentSelectedComponentsHasAtMostOneFeeder;
        private Group? _selectedParameter;
        /// <summary>
        /// Cleared on the first call to SetFocusToParametersSearchField, so only that first call
        /// goes through the delay timer. Later calls toggle IsFocused directly.
        /// </summary>
        private bool _isFirstTimeFocus = true;
        private bool _isCustomFirstTimeFocus = true;
        /// <summary>
        /// Maps each channel key to its row in SelectedParameters. Because Tuple compares
        /// structurally, adding the same (group, channel, quantity) a second time finds the
        /// existing row and recolours it instead of adding a duplicate.
        /// </summary>
        private Dictionary<Tuple<Group, uint, QuantityType>, BaseNamedViewModel> _selectedVMByChannels = new Dictionary<Tuple<Group, uint, QuantityType>, BaseNamedViewModel>();
        /// <summary>
        /// Phase-key counterpart of _selectedVMByChannels. It keeps one row per (group, phase,
        /// quantity) key and is cleared together with the phase colour dictionary.
        /// </summary>
        private Dictionary<Tuple<Group, PhaseMeasurementEnum, QuantityType>, BaseNamedViewModel> _selectedVMByPhasess = new Dictionary<Tuple<Group, PhaseMeasurementEnum, QuantityType>, BaseNamedViewModel>();

        /// <summary>
        /// Constructor
        /// </summary>
        public AdvancedColorSettings(Dictionary<Tuple<Group, PhaseMeasurementEnum, QuantityType>, Color> colorsByPhase,
            Dictionary<Tuple<Group, uint, QuantityType>, Color> colorsByChannel)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_UserSettings_AdvancedColorPerPhase", null))
        {
            // The whole constructor is wrapped so that any exception is logged, not thrown. The
            // instance then keeps whatever was set up before the failing step.
            try
            {
                // The phase lists must exist before anything can reach
                // GetSupportedNetworkFeederParametersPhases, which returns these shared list
                // instances.
                CreatePhasesGroups();

                _selectedParamsByPhase = new Dictionary<Tuple<Group, PhaseMeasurementEnum, QuantityType>, Color>();
                // Entries are copied into a dictionary owned by this object, so later edits never
                // change the caller's dictionary. A null argument simply starts with no phase
                // colours.
                if (colorsByPhase != null)
                {
                    foreach (var kvp in colorsByPhase)
                    {
                        _selectedParamsByPhase[kvp.Key] = kvp.Value;
                    }
                }

                AvailableParameters = new ObservableCollection<ValueAndDescription<Group>>();
                AvailableChannels = new ObservableCollection<ValueAndDescription<uint>>();
                SupportedChannels = GetSupportedChannels();
                SelectedChannels = new ObservableCollection<ValueAndDescription<uint>>();
                // Only Add events on SelectedChannels do anything. They refill the quantity column
                // for the current sorting type.
                SelectedChannels.CollectionChanged += SelectedChannels_CollectionChanged;
                AvailablePhases = new ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>>();
                SelectedPhases = new ObservableCollection<ValueAndDescription<PhaseMeasurementWithDuplicationsEnum>>();
                // Only a Reset, such as SelectedPhases.Clear(), has an effect here: it empties
                // AvailableQuantities.
                SelectedPhases.CollectionChanged += SelectedPhases_CollectionChanged;
                AvailableQuantities = new ObservableCollection<ValueAndDescription<QuantityType>>();
                SelectedParameters = new ObservableCollection<BaseNamedViewModel>();
                InitMeasurementParameterSortingTypes();
                // The dispatcher of the constructing thread. The focus timer callbacks run off
                // that thread and use it to set the focus properties back on it.
                _dispatcher = Dispatcher.CurrentDispatcher;
                // _filter has to be non-null before the sorting-type setter below raises
                // FilteredAvailableParameters, whose getter calls _filter.Equals. Starting at the
                // watermark means the list starts unfiltered.
                _filter = FilterWatermark;
                // This setter performs the first load: it calls LoadAvailableParameters, raises
                // the related notifications and arms the first focus timer. That is why the
                // collections, the dispatcher and the filter are set up before it.
                SelectedMeasurementParameterSortingType = MeasurementParameterSortingType.FeederNetwork;

                ClearAllItemsCommand = new DelegateCommand(() =>
                {
                    // The command removes every row in SelectedParameters together with its stored
                    // colour, and marks the settings as changed.
                    ClearAllParametersForSelectedComponentsOnTree();
                });

                _selectedParamsByChannel = new Dictionary<Tuple<Group, uint, QuantityType>, Color>();
                if (colorsByChannel != null)
                {
                    foreach (var kvp in colorsByChannel)
                    {
                        _selectedParamsByChannel[kvp.Key] = kvp.Value;
                    }
                }

                // Runs only after both colour dictionaries and SelectedParameters exist. It builds
                // one row for each colour that was passed in.
                LoadExistingParams();

                // IsAllChannels is a plain flag; nothing in this class reads it.
                IsAllChannels = false;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private void LoadExistingParams()
        {
            try
            {
                // The loop enumerates a snapshot from ToList, because AddPChannelParam writes each
                // colour back into the same dictionary. Enumerating the live dictionary while it
                // is being changed could fail.
                foreach (var item in _selectedParamsByChannel.ToList())
                {
                    AddPChannelParam(item.Key, item.Value);
                }

                // The phase loop uses a snapshot for the same reason: AddPhaseParam assigns into
                // _selectedParamsByPhase.
                foreach (var item in _selectedParamsByPhase.ToList())
                {
                    AddPhaseParam(item.Key, item.Value);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Builds the channel numbers 1 through DEFAULT_MAX_CHANNELS inclusive, which gives 1000
        /// entries starting at 1, not 0.
        /// </summary>
        private ObservableCollection<uint> GetSupportedChannels()
        {
            var returnList = new ObservableCollection<uint>();

            for (uint i = 1; i <= AdvancedColorSettings.DEFAULT_MAX_CHANNELS; i++)
            {
                returnList.Add(i);
            }

            return returnList;
        }

        private void SelectedChannels_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // Custom has no quantity column, so it adds nothing. Both other branches end
                    // in FillQuantities.
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.FeederNetwork:
                            FillQuantityColumnSortedByFeederNetwork();
                            break;
                        case MeasurementParameterSortingType.Channel:
                            FillQuantityColumnSortedByChannel();
                            break;
                        case MeasurementParameterSortingType.Custom:
                            break;
                    }
                    break;
                // Removals and resets of the selected channels leave the quantity column
                // unchanged.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    break;
            }
        }

        public bool IsChanged { get; set; }

        /// <summary>
        /// Returns true only when neither dictionary holds a colour. A single phase or channel
        /// entry makes it false.
        /// </summary>
        public bool IsSelectedParametersEmpty
        {
            get
            {
                return _selectedParamsByChannel.Count == 0 && _selectedParamsByPhase.Count == 0;
            }
        }

        /// <summary>
        /// Is the all channel parameters specification - lookup data only
        /// </summary>
        public bool IsAllChannels { get; set; }

        /// <summary>
        /// Both timers are created lazily on the first focus request and disposed in their own
        /// Elapsed handlers. After that they are never restarted.
        /// </summary>
        private Timer _isFocusTimer;
        private Timer _isCustomFocusTimer;
        private Dispatcher _dispatcher;

        /// <summary>
        /// Available parameters sorting types
        /// </summary>
        public ObservableCollection<MeasurementParameterSortingTypeViewModel> MeasurementParameterSortingTypes { get; private set; }

        public QuantityType? _selectedQuantity;

        /// <summary>
        /// Selected quantity dependent variable
        /// </summary>
        public QuantityType? SelectedQuantity
        {
            get { return _selectedQuantity; }
            // The setter clears the backing field and not SelectedColor itself, because the
            // SelectedColor setter would commit a selection. The raised notifications refresh the
            // colour picker and its enabled state.
            set
            {
                _selectedQuantity = value;
                _selectedColor = null;
                RaisePropertyChanged("SelectedColor", "CanChooseColor");
            }
        }

        private Color? _selectedColor;

        /// <summary>
        /// Selected quantity color
        /// </summary>
        public Color? SelectedColor
        {
            get { return _selectedColor; }
            // Setting a colour commits the current selection. After the notification,
            // SetSelectedParameter builds a key from the current parameter, the phase or channel,
            // and the quantity, then stores the colour under that key.
            set
            {
                _selectedColor = value;

                RaisePropertyChanged("SelectedColor");

                SetSelectedParameter();
            }
        }

        /// <summary>
        /// Is can select color check
        /// </summary>
        public bool CanChooseColor
        {
            get
            {
                // The colour picker is enabled once a quantity is chosen. The getter does not look
                // at the parameter, phase or channel.
                return _selectedQuantity != null;
            }
        }

        private MeasurementParameterSortingType _selectedMeasurementParameterSortingType;

        /// <summary>
        /// Selected measurement parameter sorting type measurement parameter dependent variable
        /// </summary>
        public MeasurementParameterSortingType SelectedMeasurementParameterSortingType
        {
            get
            {
                return _selectedMeasurementParameterSortingType;
            }
            // The order matters: the lists are reloaded for the new type before the change
            // notifications go out, so bindings read fresh data, and focus is requested last.
            set
            {
                _selectedMeasurementParameterSortingType = value;

                SetDataAccordingMeasurementParameterSortingType();

                RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                RaisePropertyChanged("FilteredAvailableParameters");
                SetParametersSearchFealdFocus();
            }
        }

        /// <summary>
        /// Represents Available parameters list
        /// </summary>
        public ObservableCollection<ValueAndDescription<Group>> AvailableParameters { get; set; }

        /// <summary>
        /// Represents Available Quantities for guantity column
        /// </summary>
        public ObservableCollection<ValueAndDescription<QuantityType>> AvailableQuantities { get; set; }

        /// <summary>
        /// Represents parameters filtered by search pattern
        /// </summary>
        public IEnumerable<ValueAndDescription<Group>> FilteredAvailableParameters
        {
            get
            {
                // While the search box shows only the watermark, the full list is returned without
                // filtering.
                if (_filter.Equals(FilterWatermark))
                {
                    return AvailableParameters;
                }
                // The match is a case-insensitive substring search. For example, a filter of
                // "volt" keeps an entry described "Voltage Harmonics" because IndexOf returns 0,
                // and drops one whose description lacks it because IndexOf returns -1.
                return AvailableParameters.Where(param => param.Description.IndexOf(_filter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }

        private string _filter;

        /// <summary>
        /// Search condition for FilteredAvailableParameters dependent variable
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;

                // The filter is normalised before use. For example, "  phase    angle" becomes
                // "phase angle": leading spaces are removed and runs of whitespace shrink to a
                // single space, while one trailing space would remain.
                if (!string.IsNullOrEmpty(_filter))
                {
                    _filter = _filter.TrimStart();
                    _filter = Regex.Replace(_filter, @"\s+", " ");
                }

                // No list refresh is raised when the box merely shows the watermark.
                if (!_filter.Equals(FilterWatermark))
                {
                    RaisePropertyChanged("FilteredAvailableParameters");
                }
            }
        }

        private string _customGroupsFilter;

        /// <summary>
        /// Search condition for FilteredCustomGoups dependent variable
        /// </summary>
        public string CustomGroupsFilter
        {
            get { return _customGroupsFilter; }
            set
            {
                _customGroupsFilter = value;

                // Like Filter, this raises no refresh while the text equals the watermark, but it
                // does not trim or collapse whitespace.
                if (!_customGroupsFilter.Equals(FilterWatermark))
                {
                    RaisePropertyChanged("FilteredCustomGroups");
                }
            }
        }

        /// <summary>
        /// Filter field watermark
        /// </summary>
        public string FilterWatermark
        {
            get
            {
                return FILTER_WATERMARK_MSG;
            }
        }

        /// <summary>
        /// Selected parameter dependent variable
        /// </summary>
        public Group? SelectedParameter
        {
            get { return _selectedParameter; }
            set
            {
                try
                {
                    _selectedParameter = value;

                    // A non-null parameter fills the next column for the current mode. In
                    // FeederNetwork mode that is the phase list and the channel selector is
                    // hidden; in Channel mode it is the channel list and the selector is shown.
                    // Custom matches no case and changes nothing.
                    if (_selectedParameter.HasValue)
                    {
                        switch (SelectedMeasurementParameterSortingType)
                        {
                            case MeasurementParameterSortingType.FeederNetwork:
                                FillPhasesColumnSortedByFeederNetwork();
                                IsChannelsSelectorVisible = false;
                                break;
                            case MeasurementParameterSortingType.Channel:
                                FillChannelsColumnSortedByChannel();
                                IsChannelsSelectorVisible = true;
                                break;
                        }
                    }
                    else
                    {
                        // Clearing the parameter empties every dependent column.
                        // SelectedPhases.Clear raises Reset, which in turn empties
                        // AvailableQuantities through SelectedPhases_CollectionChanged.
                        AvailableChannels.Clear();
                        SelectedChannels.Clear();
                        AvailablePhases.Clear();
                        SelectedPhases.Clear();
                        IsChannelsSelectorVisible = false;
                    }

                    // IsChannelsSelectorVisible is a plain auto-property, so its notification is
                    // raised here by hand after either branch.
                    RaisePropertyChanged("IsChannelsSelectorVisible");
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }
        }

        public ObservableCollection<int> SupportedHarmonics { get; set; }

        public DelegateCommand<HarmonicSelectionType?> SelectedHarmonicSelectionTypeCommand { get; private set; }

        public string HarmonicRange { get; set; }

        /// <summary>
        /// Represents available channels list
        /// </summary>
        public ObservableCollection<ValueAndDescription<uint>> AvailableChannels { get; set; }

        public ObservableCollection<uint> SupportedChannels { get; set; }

        /// <summary>
        /// Selected channel dependent variable
        /// </summary>
        public uint? SelectedChannel
        {
            get { return _selectedChannel; }
            set
            {
                // The quantity column is refilled for any new channel value, including null. No
                // change notification is raised for SelectedChannel.
                _selectedChannel = value;
                FillQuantityColumnSortedByChannel();
            }
        }

        public bool IsChannelsSelectorVisible { get; set; }

        public ObservableCollection<ValueAndDescription<string>> AvailableCustomGroups { get; set; }

        /// <summary>
        /// Represents custom groups filtered by search pattern
        /// </summary>
        public IEnumerable<ValueAndDescription<string>> FilteredCustomGroups
        {
            get
            {
                if (_filter.Equals(FilterWatermark))
                {
                    return AvailableCustomGroups;
                }
                return AvailableCustomGroups.Where(param => param.Description.IndexOf(_customGroupsFilter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }

        public ObservableCollection<ValueAndDescription<uint>> SelectedChannels { get; set; }

        /// <summary>
        /// Selected feeder dependent variable
        /// </summary>
        public uint SelectedFeeder
        {
            get { return _selectedFeeder; }
            set
            {
                // The feeder value is always stored, but the parameter list is rebuilt and the
                // search field refocused only in FeederNetwork mode.
                _selectedFeeder = value;

                if (SelectedMeasurementParameterSortingType != MeasurementParameterSortingType.FeederNetwork)
                {
                    return;
                }

                BuildAvailableParametersSortedByNetworkFeeder();
                SetParametersSearchFealdFocus();
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so any later edit in this object shows in the
        /// returned instance.
        /// </summary>
        internal Dictionary<Tuple<Group, uint, QuantityType>, Color> GetChannels()
        {
            return _selectedParamsByChannel;
        }

        /// <summary>
        /// Returns the live phase dictionary in the same way as GetChannels.
        /// </summary>
        internal Dictionary<Tuple<Group, PhaseMeasurementEnum, QuantityType>, Color> GetPhases()
        {
            return _selectedParamsByPhase;
        }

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

        public ObservableCollection<ValueAndDescription<PhaseMeasurementWithDuplicationsEnum>> SelectedPhases { get; set; }

        /// <summary>
        /// Add, Remove, Replace and Move are ignored. Only Reset, raised by Clear(), empties the
        /// quantity column.
        /// </summary>
        private void SelectedPhases_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    AvailableQuantities.Clear();
                    break;
            }
        }

        public DelegateCommand ClearAllItemsCommand { get; private set; }

        public ObservableCollection<BaseNamedViewModel> SelectedParameters { get; set; }

        private bool _isFocused;

        /// <summary>
        /// Focus value
        /// </summary>
        public bool IsFocused
        {
            get
            {
                return _isFocused;
            }
            set
            {
                // Setting the same value again still raises the notification. The focus helpers
                // rely on this by setting false and then true.
                _isFocused = value;

                RaisePropertyChanged("IsFocused");
            }
        }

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

        /// <summary>
        /// These lists are built once by CreatePhasesGroups.
        /// GetSupportedNetworkFeederParametersPhases returns the same instances to every caller,
        /// and the caller only reads from them.
        /// </summary>
        private List<PhaseMeasurementEnum> PhasesGroup_VI;
        private List<PhaseMeasurementEnum> PhasesGroup_Volt;
        private List<PhaseMeasurementEnum> PhasesGroup_I;
        private List<PhaseMeasurementEnum> PhasesGroup_123;
        private List<PhaseMeasurementEnum> PhasesGroup_VI123;

        private void CreatePhasesGroups()
        {
            //All
            PhasesGroup_VI = new List<PhaseMeasurementEnum>();
            // Enum.GetValues yields only defined members, so a number inside the 1–18 range with
            // no defined member is skipped. The explicit casts after the loop are added whether or
            // not a member is defined for them.
            foreach (var val in Enum.GetValues(typeof(PhaseMeasurementEnum)))
            {

                if ((int)val >= 1 && (int)val <= 18)
                {
                    PhasesGroup_VI.Add((PhaseMeasurementEnum)val);
                }
            }
            PhasesGroup_VI.Add((PhaseMeasurementEnum)20);
            PhasesGroup_VI.Add((PhaseMeasurementEnum)21);

            //Volt
            PhasesGroup_Volt = new List<PhaseMeasurementEnum>();
            // Unlike the range-based lists, this one is made only of explicit casts, so it always
            // holds exactly six values in this order.
            PhasesGroup_Volt.Add((PhaseMeasurementEnum)1);
            PhasesGroup_Volt.Add((PhaseMeasurementEnum)2);
            PhasesGroup_Volt.Add((PhaseMeasurementEnum)3);
            PhasesGroup_Volt.Add((PhaseMeasurementEnum)8);
            PhasesGroup_Volt.Add((PhaseMeasurementEnum)9);
            PhasesGroup_Volt.Add((PhaseMeasurementEnum)10);

            //123
            PhasesGroup_123 = new List<PhaseMeasurementEnum>();
            foreach (var val in Enum.GetValues(typeof(PhaseMeasurementEnum)))
            {

                // This takes defined values from 50 to 52 plus 66. The membership test is a plain
                // integer check on each defined member.
                if (((int)val >= 50 && (int)val <= 52) || (int)val == 66)
                {
                    PhasesGroup_123.Add((PhaseMeasurementEnum)val);
                }
            }

            //I
            PhasesGroup_I = new List<PhaseMeasurementEnum>();
            foreach (var val in Enum.GetValues(typeof(PhaseMeasurementEnum)))
            {

                // Defined values from 11 to 18 are added first, then two explicit casts follow, so
                // the order is the range first and then the extras.
                if ((int)val >= 11 && (int)val <= 18)
                {
                    PhasesGroup_I.Add((PhaseMeasurementEnum)val);
                }
            }
            PhasesGroup_I.Add((PhaseMeasurementEnum)21);
            PhasesGroup_I.Add((PhaseMeasurementEnum)22);

            //VI123
            PhasesGroup_VI123 = new List<PhaseMeasurementEnum>();
            // This list holds exactly two explicitly cast values.
            PhasesGroup_VI123.Add((PhaseMeasurementEnum)64);
            PhasesGroup_VI123.Add((PhaseMeasurementEnum)65);

        }

        /// <summary>
        /// Only two sorting types are offered, FeederNetwork first and Channel second.
        /// SelectSortingTypeViewModel walks them in this order, which decides which type ends up
        /// selected.
        /// </summary>
        private void InitMeasurementParameterSortingTypes()
        {
            MeasurementParameterSortingTypes = new ObservableCollection<MeasurementParameterSortingTypeViewModel>();

            //FeederNetwork
            var feederNetwork = new MeasurementParameterSortingTypeViewModel(EnumHelper.Description(MeasurementParameterSortingType.FeederNetwork), ToolBarLocation.Left,
                MeasurementParameterSortingType.FeederNetwork);
            MeasurementParameterSortingTypes.Add(feederNetwork);

            //Channel
            var channel = new MeasurementParameterSortingTypeViewModel(EnumHelper.Description(MeasurementParameterSortingType.Channel), ToolBarLocation.Right,
                MeasurementParameterSortingType.Channel);
            MeasurementParameterSortingTypes.Add(channel);
        }

        /// <summary>
        /// Call when user change MeasurementParameterSortingType
        /// </summary>
        private void SetDataAccordingMeasurementParameterSortingType()
        {
            try
            {
                // FeederNetwork and Channel both reload the parameter list, and
                // LoadAvailableParameters filters it by group mode. Custom leaves the current
                // lists as they are.
                switch (_selectedMeasurementParameterSortingType)
                {
                    case MeasurementParameterSortingType.FeederNetwork:
                    case MeasurementParameterSortingType.Channel:
                        LoadAvailableParameters();
                        break;
                    case MeasurementParameterSortingType.Custom:
                        break;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// This drops every choice, including the colours copied in by the constructor, and empties
        /// both row indexes so later additions start fresh.
        /// </summary>
        private void ClearPreviousUserSelections()
        {
            AvailableParameters.Clear();
            AvailableChannels.Clear();
            AvailablePhases.Clear();
            SelectedParameters.Clear();
            _selectedParamsByPhase.Clear();
            _selectedParamsByChannel.Clear();
            AvailableCustomGroups.Clear();

            _selectedVMByChannels.Clear();
            _selectedVMByPhasess.Clear();

            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
        }

        /// <summary>
        /// Call on ComponentsSelection change to get proper MeasurementParameterSortingType for current component's selection
        /// </summary>
        private void SelectSortingTypeViewModel()
        {
            bool parameterTypeSelected = false;
            // Everything is cleared before a sorting type is chosen, so the setter it triggers
            // reloads into empty collections.
            ClearPreviousUserSelections();

            // Traced with the current list and both existence checks returning true: Channel is
            // not visited first, FeederNetwork is visited first and selected, then Channel is
            // enabled but not selected because the flag is already set. The result is
            // FeederNetwork with both types enabled.
            foreach (var item in MeasurementParameterSortingTypes)
            {
                switch (item.SortingType)
                {
                    case MeasurementParameterSortingType.Channel:
                        if (IsChannelsParametersExist())
                        {
                            item.IsEnabled = true;
                            if (!parameterTypeSelected)
                            {
                                parameterTypeSelected = true;
                                SelectedMeasurementParameterSortingType = item.SortingType;
                            }

                        }
                        else
                        {
                            item.IsEnabled = false;
                        }
                        break;
                    case MeasurementParameterSortingType.FeederNetwork:
                        if (IsNetworkFeederParametersExist())
                        {
                            // This branch selects FeederNetwork whenever its check passes, without
                            // looking at the flag. It would therefore replace a Channel selection
                            // made earlier in the loop.
                            parameterTypeSelected = true;
                            item.IsEnabled = true;
                            SelectedMeasurementParameterSortingType = item.SortingType;
                        }
                        else
                        {
                            item.IsEnabled = false;
                        }
                        break;
                }
            }
        }

        private bool IsChannelsParametersExist()
        {
            // Returns true, so the Channel sorting type is always enabled when types are chosen.
            return true;
        }

        /// <summary>
        /// Fill channel column
        /// </summary>
        private void FillChannelsColumnSortedByChannel()
        {
            // The backing fields are reset directly so that the SelectedChannel and SelectedColor
            // setters, which refill quantities or commit a colour, do not run. One combined
            // notification then refreshes the view.
            AvailableChannels.Clear();
            AvailableQuantities.Clear();
            _selectedColor = null;
            _selectedChannel = null;
            _selectedQuantity = null;
            RaisePropertyChanged("SelectedColor", "CanChooseColor", "SelectedChannel");

            try
            {
                // Each distinct (channel number, name) pair becomes a dictionary key, so a pair
                // that appears several times gives only one channel entry.
                List<Tuple<uint, string>> availChannels = new List<Tuple<uint, string>>();
                Dictionary<Tuple<uint, string>, int> dcAvailChannels = new Dictionary<Tuple<uint, string>, int>();

                foreach (var item in availChannels)
                {
                    if (dcAvailChannels.ContainsKey(item))
                    {
                        dcAvailChannels[item]++;
                    }
                    else
                    {
                        dcAvailChannels[item] = 1;
                    }
                }

                var keys = new List<Tuple<uint, string>>(dcAvailChannels.Keys);
                // Channels are ordered by their name using string.CompareTo, not by channel
                // number.
                keys.Sort((x, y) => { return x.Item2.CompareTo(y.Item2); });

                foreach (var item in keys)
                {
                    ValueAndDescription<uint> vad = new ValueAndDescription<uint>();
                    vad.Value = item.Item1;
                    vad.Description = item.Item2;
                    vad.IsEnabled = true;

                    AvailableChannels.Add(vad);
                }

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private bool IsNetworkFeederParametersExist()
        {
            return true;
        }

        /// <summary>
        /// Fill column according to network feeder value
        /// </summary>
        private void FillFeederColumnSortedByNetworkFeeder()
        {
            // The flag is reset before rebuilding, in the same way LoadAvailableParameters does at
            // the end of a load.
            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;

            BuildAvailableParametersSortedByNetworkFeeder();
        }

        /// <summary>
        /// Build availabe parameter collection sorted by network feeder
        /// </summary>
        private void BuildAvailableParametersSortedByNetworkFeeder()
        {
            // Both columns are emptied before the reload, so no phases from an earlier parameter
            // remain next to the new list.
            AvailableParameters.Clear();
            AvailablePhases.Clear();

            LoadAvailableParameters();
        }

        /// <summary>
        /// Fill phase column
        /// </summary>
        private void FillPhasesColumnSortedByFeederNetwork()
        {
            AvailablePhases.Clear();

            // .Value is read only on the SelectedParameter path, where the HasValue check has
            // already passed.
            foreach (var item in GetSupportedNetworkFeederParametersPhases(_selectedParameter.Value))
            {
                ValueAndDescription<PhaseMeasurementEnum> vad = new ValueAndDescription<PhaseMeasurementEnum>();
                vad.Value = item;
                vad.Description = EnumHelper.Description((PhaseMeasurementEnum)item);
                vad.IsEnabled = true;

                AvailablePhases.Add(vad);
            }
        }

        /// <summary>
        /// Maps a parameter group to the phases it offers. Most groups get one of the shared lists
        /// from CreatePhasesGroups, some get a fresh empty list, and one gets a single-value list.
        /// Any group not listed falls to the default and also gets an empty list.
        /// </summary>
        private List<PhaseMeasurementEnum> GetSupportedNetworkFeederParametersPhases(Group param)
        {

            // Example: for (Group)42 the method returns PhasesGroup_Volt, so
            // FillPhasesColumnSortedByFeederNetwork adds six phase entries. For (Group)12 it
            // returns an empty list and the phase column stays empty.
            switch (param)
            {
                case (Group)0:
                case (Group)1:
                case (Group)2:
                case (Group)3:
                case (Group)4:
                case (Group)5:
                case (Group)6:
                case (Group)7:
                case (Group)8:
                case (Group)10:
                case (Group)11:
                case (Group)13:
                case (Group)14:
                case (Group)15:
                case (Group)16:
                case (Group)19:
                case (Group)22:
                case (Group)25:
                case (Group)28:
                case (Group)29:
                case (Group)30:
                case (Group)32:
                case (Group)33:
                case (Group)37:
                case (Group)38:
                case (Group)40:
                case (Group)41:
                case (Group)45:
                case (Group)48:
                case (Group)102:
                case (Group)103:
                case (Group)114:
                    return PhasesGroup_VI;
                case (Group)42:
                case (Group)43:
                case (Group)44:
                    return PhasesGroup_Volt;
                case (Group)9:
                case (Group)110:
                case (Group)111:
                case (Group)112:
                case (Group)113:
                    return PhasesGroup_I;
                case (Group)12:
                case (Group)17:
                case (Group)18:
                case (Group)20:
                case (Group)21:
                case (Group)23:
                case (Group)24:
                case (Group)35:
                case (Group)36:
                case (Group)39:
                case (Group)46:
                case (Group)47:
                case (Group)49:
                case (Group)50:
                case (Group)51:
                case (Group)52:
                case (Group)53:
                case (Group)54:
                case (Group)55:
                case (Group)56:
                case (Group)109:
                case (Group)115:
                case (Group)121:
                case (Group)122:
                    // An empty list means the group offers no phase column, so no phase can be
                    // picked for it.
                    return new List<PhaseMeasurementEnum>();
                case (Group)31:
                    // This is a new list holding one value on every call, not a shared instance.
                    return new List<PhaseMeasurementEnum>() { (PhaseMeasurementEnum)19 };
                case (Group)57:
                case (Group)58:
                case (Group)59:
                case (Group)60:
                case (Group)61:
                case (Group)62:
                case (Group)63:
                case (Group)65:
                case (Group)66:
                case (Group)67:
                case (Group)68:
                case (Group)69:
                case (Group)70:
                case (Group)71:
                case (Group)72:
                case (Group)73:
                case (Group)74:
                case (Group)75:
                case (Group)76:
                case (Group)77:
                case (Group)78:
                case (Group)79:
                case (Group)80:
                case (Group)81:
                case (Group)82:
                case (Group)90:
                case (Group)91:
                case (Group)92:
                case (Group)93:
                case (Group)94:
                case (Group)104:
                case (Group)105:
                case (Group)106:
                case (Group)107:
                case (Group)108:
                case (Group)116:
                case (Group)120:
                case (Group)123:
                    // The many groups listed above all share the same list instance.
                    return PhasesGroup_123;
                case (Group)95:
                case (Group)96:
                case (Group)97:
                case (Group)98:
                case (Group)99:
                    return PhasesGroup_VI123;
                default:
                    return new List<PhaseMeasurementEnum>();
            }
        }

        private void ClearAllParametersForSelectedComponentsOnTree()
        {
            try
            {
                IsChanged = true;
                // A snapshot is taken before the clear so that each removed row can still be
                // passed to UnselectParameter afterwards.
                List<BaseNamedViewModel> paramsForRemove = SelectedParameters.ToList();

                SelectedParameters.Clear();

                foreach (BaseNamedViewModel item in paramsForRemove)
                {
                    // UnselectParameter drops the row's key from the colour dictionary and the row
                    // index. Its own SelectedParameters.Remove finds nothing, since the list was
                    // already cleared.
                    UnselectParameter(item);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private void SetSelectedParameter()
        {
            try
            {
                IsChanged = true;
                switch (_selectedMeasurementParameterSortingType)
                {
                    case MeasurementParameterSortingType.FeederNetwork:
                        // If the parameter, phase, quantity or colour is null, .Value throws
                        // InvalidOperationException. The catch logs it and nothing is stored,
                        // although IsChanged has already been set.
                        var phPrm = new Tuple<Group, PhaseMeasurementEnum, QuantityType>(_selectedParameter.Value, _selectedPhase.Value, _selectedQuantity.Value);
                        AddPhaseParam(phPrm, _selectedColor.Value);
                        break;
                    case MeasurementParameterSortingType.Channel:
                        // Channel mode follows the same rule: all of parameter, channel, quantity
                        // and colour must be set, or the add is skipped after logging.
                        var chPrm = new Tuple<Group, uint, QuantityType>(_selectedParameter.Value, _selectedChannel.Value, _selectedQuantity.Value);
                        AddPChannelParam(chPrm, _selectedColor.Value);
                        break;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Adds or recolours the row for a phase key and records the colour. It returns the row,
        /// whether new or existing.
        /// </summary>
        private BaseNamedViewModel AddPhaseParam(Tuple<Group, PhaseMeasurementEnum, QuantityType> pPrm, Color selectedColor)
        {
            BaseNamedViewModel selectedColorParamVM;

            // The row label joins the descriptions of group, phase and quantity with ", ".
            string description = EnumHelper.Description(pPrm.Item1) + ", " + EnumHelper.Description(pPrm.Item2) + ", " + EnumHelper.Description(pPrm.Item3);
            SelectedColorParamVM<Tuple<Group, PhaseMeasurementEnum, QuantityType>> selectedPhaseColorParam = null;

            // Tuple keys compare by their items, so a newly built triple equal to an existing one
            // finds the existing row.
            if (!_selectedVMByPhasess.TryGetValue(pPrm, out selectedColorParamVM))
            {
                // The row receives UnselectParameter as its removal callback, so removing it from
                // the view runs the same cleanup as the clear-all command.
                selectedPhaseColorParam = new SelectedColorParamVM<Tuple<Group, PhaseMeasurementEnum, QuantityType>>(description, selectedColor, pPrm, UnselectParameter);
                selectedColorParamVM = selectedPhaseColorParam;
                _selectedVMByPhasess[pPrm] = selectedPhaseColorParam;
                SelectedParameters.Add(selectedColorParamVM);
            }
            else
            {
                selectedPhaseColorParam = selectedColorParamVM as SelectedColorParamVM<Tuple<Group, PhaseMeasurementEnum, QuantityType>>;
                selectedPhaseColorParam.Color = selectedColor;
            }

            // The colour is written in both branches, so the dictionary and the row always end
            // with the same colour.
            _selectedParamsByPhase[pPrm] = selectedColor;

            return selectedColorParamVM;
        }

        private void AddPChannelParam(Tuple<Group, uint, QuantityType> chPrm, Color selectedColor)
        {
            // For channels the number is shown as is. For example, channel 7 gives a label of
            // "<group description>, 7, <quantity description>".
            string description = EnumHelper.Description(chPrm.Item1) + ", " + chPrm.Item2 + ", " + EnumHelper.Description(chPrm.Item3);
            SelectedColorParamVM<Tuple<Group, uint, QuantityType>> selectedChannelColorParam = null;
            BaseNamedViewModel selectedColorParamVM;

            // The channel path applies the same rule as the phase path: there is one row per key,
            // and a repeat key only updates the colour.
            if (!_selectedVMByChannels.TryGetValue(chPrm, out selectedColorParamVM))
            {
                selectedChannelColorParam = new SelectedColorParamVM<Tuple<Group, uint, QuantityType>>(description, selectedColor, chPrm, UnselectParameter);
                _selectedVMByChannels[chPrm] = selectedChannelColorParam;
                SelectedParameters.Add(selectedChannelColorParam);
            }
            else
            {
                selectedChannelColorParam = selectedColorParamVM as SelectedColorParamVM<Tuple<Group, uint, QuantityType>>;
                selectedChannelColorParam.Color = selectedColor;
            }
            
            _selectedParamsByChannel[chPrm] = selectedColor;
        }

        private void UnselectParameter(BaseNamedViewModel param)
        {
            // Any removal counts as a change, including the per-row removals made during
            // clear-all.
            IsChanged = true;
            SelectedParameters.Remove(param);
            // The generic type of the row decides which pair of dictionaries its key is removed
            // from. A row of any other type is only taken out of the list.
            if (param is SelectedColorParamVM<Tuple<Group, PhaseMeasurementEnum, QuantityType>>)
            {
                var phSelColorParamVM = param as SelectedColorParamVM<Tuple<Group, PhaseMeasurementEnum, QuantityType>>;
                _selectedParamsByPhase.Remove(phSelColorParamVM.Value);
                _selectedVMByPhasess.Remove(phSelColorParamVM.Value);
            }
            else if (param is SelectedColorParamVM<Tuple<Group, uint, QuantityType>>)
            {
                SelectedColorParamVM<Tuple<Group, uint, QuantityType>> chSelColorParamVM = param as SelectedColorParamVM<Tuple<Group, uint, QuantityType>>;
                _selectedParamsByChannel.Remove(chSelColorParamVM.Value);
                _selectedVMByChannels.Remove(chSelColorParamVM.Value);
            }
        }

        /// <summary>
        /// Set focus to serach field to each available columns
        /// </summary>
        private void SetParametersSearchFealdFocus()
        {
            // Custom uses its own search field and focus flag. Every other mode uses the
            // parameters search field.
            if (_selectedMeasurementParameterSortingType == MeasurementParameterSortingType.Custom)
            {
                SetFocusToCustomParametersSearchField();
            }
            else
            {
                SetFocusToParametersSearchField();
            }
        }

        /// <summary>
        /// Set focus to parameters tree search field 
        /// </summary>
        private void SetFocusToParametersSearchField()
        {
            // The first request is delayed by a timer, and later requests toggle the flag at once.
            if (_isFirstTimeFocus)
            {
                _isFirstTimeFocus = false;
                _isFocusTimer = new Timer(DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS);
                _isFocusTimer.Elapsed += _isFocusTimer_Elapsed;
                _isFocusTimer.Start();
            }
            else
            {
                // Setting false and then true raises two notifications, so a bound view sees the
                // change even when the value was already true.
                IsFocused = false;
                IsFocused = true;
            }
        }

        /// <summary>
        /// Set focus to custom parameters tree search  field
        /// </summary>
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
        /// System.Timers.Timer raises Elapsed on a thread-pool thread. Stopping, unhooking and
        /// disposing the timer makes it fire once, and the flag is then toggled through the
        /// captured dispatcher at Background priority.
        /// </summary>
        private void _isFocusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _isFocusTimer.Stop();
            _isFocusTimer.Elapsed -= _isFocusTimer_Elapsed;            
            _isFocusTimer.Dispose();
            _dispatcher.Invoke(new Action(() =>
            {
                IsFocused = false;
                IsFocused = true;
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// This handler applies the same one-shot pattern to the custom search field's focus flag.
        /// </summary>
        private void _isCustomFocusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _isCustomFocusTimer.Stop();
            _isCustomFocusTimer.Elapsed -= _isCustomFocusTimer_Elapsed;            
            _isCustomFocusTimer.Dispose();
            _dispatcher.Invoke(new Action(() =>
            {
                IsCustomFocused = false;
                IsCustomFocused = true;
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// This explicit IDataErrorInfo indexer is the one used when the object is accessed through
        /// the interface. It returns GetValidationError, which is always null, meaning no error for
        /// any property.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get { return this.GetValidationError(propertyName); }
        }

        /// <summary>
        /// An empty string means the object as a whole has no error.
        /// </summary>
        public string Error
        {
            get
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// This public indexer returns an empty string for every name. Callers using the interface
        /// reach the explicit indexer above instead.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                return String.Empty;
            }
        }

        private string GetValidationError(string propertyName)
        {
            return null;
        }

        private bool IsValid()
        {
            return true;
        }


        bool _isCustomFocused;

        /// <summary>
        /// Load available parameters
        /// </summary>
        private void LoadAvailableParameters()
        {
            // The loading flag is raised around the rebuild. The success path resets it and
            // notifies, while the catch only resets it.
            InLoadingState = true;

            try
            {
                AvailableParameters.Clear();

                List<Group> measMetricsGroup = new List<Group>();
                MeasurementGroupComparer comparer = new MeasurementGroupComparer();

                // Every defined Group value is collected and ordered by MeasurementGroupComparer
                // before filtering, so the list follows that comparer's order.
                foreach (var item in Enum.GetValues(typeof(Group)))
                {
                    measMetricsGroup.Add((Group)item);
                }
                measMetricsGroup.Sort(comparer);

                foreach (var item in measMetricsGroup)
                {

                    // Groups marked as server parameters are never offered here.
                    if (!AttributeHelper.IsServerParam(item))
                    {

                        var groupModeType = AttributeHelper.GroupMode(item);
                        // The group mode decides membership. FeederNetwork keeps NODENetwork and
                        // Channel modes, Channel keeps NODENetwork and PQSystem modes, and any
                        // other sorting type adds nothing.
                        switch (_selectedMeasurementParameterSortingType)
                        {
                            case MeasurementParameterSortingType.FeederNetwork:
                                if (groupModeType != GroupParameterMode.NODENetwork && groupModeType != GroupParameterMode.Channel)
                                    continue;
                                break;
                            case MeasurementParameterSortingType.Channel:
                                if (groupModeType != GroupParameterMode.NODENetwork && groupModeType != GroupParameterMode.PQSystem)
                                    continue;
                                break;
                            default:
                                continue;
                        }

                        ValueAndDescription<Group> valDesc = new ValueAndDescription<Group>();
                        valDesc.Value = (Group)item;
                        valDesc.Description = EnumHelper.Description(item);
                        valDesc.IsEnabled = true;
                        AvailableParameters.Add(valDesc);

                    }
                }

                // One call notifies every bound property that depends on the freshly loaded list.
                RaisePropertyChanged("IsSelectedParametersEmpty", "MeasurementParameterSortingTypes", "SelectedMeasurementParameterSortingType",
                    "FilteredAvailableParameters", "IsDisplayHarmonicColumn", "FilteredCustomGroups", "AvailableNetworks");

                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                InLoadingState = false;
                VisualState = MessageWindowVisualState.DisplayStartup;
                RaisePropertyChanged("InLoadingState");
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                InLoadingState = false;
            }
        }

        PhaseMeasurementEnum? _selectedPhase;

        /// <summary>
        /// Selected phase dependent variable
        /// </summary>
        public PhaseMeasurementEnum? SelectedPhase
        {
            get { return _selectedPhase; }
            set
            {
                // Changing the phase empties the quantity column and clears the colour field
                // without committing anything, then refills the quantities.
                _selectedPhase = value;
                AvailableQuantities.Clear();
                _selectedColor = null;
                RaisePropertyChanged("SelectedColor", "CanChooseColor");
                FillQuantities();
            }
        }

        /// <summary>
        /// Fill quantity column sorted by Channel
        /// </summary>
        private void FillQuantityColumnSortedByChannel()
        {
            FillQuantities();
        }

        /// <summary>
        /// Rebuilds the quantity column from scratch. The same list is used whatever the parameter,
        /// phase or channel.
        /// </summary>
        private void FillQuantities()
        {
            AvailableQuantities.Clear();
            List<QuantityType> availQs = GetAvailableQuantities();

            // List.Sort on an enum orders by underlying value, so the column order follows the
            // enum's numeric order, not the order of the source list.
            availQs.Sort();

            foreach (var item in availQs)
            {
                ValueAndDescription<QuantityType> vad = new ValueAndDescription<QuantityType>();
                vad.Value = item;
                vad.Description = EnumHelper.Description(item);
                vad.IsEnabled = true;

                AvailableQuantities.Add(vad);
            }
        }

        /// <summary>
        /// Returns a new list holding Avg and TM95 on every call, so sorting it cannot affect
        /// another caller.
        /// </summary>
        private static List<QuantityType> GetAvailableQuantities()
        {
            return new List<QuantityType>() { QuantityType.Avg, QuantityType.TM95 };
        }

        /// <summary>
        /// Fill quantity column sorted by FeederNetwork
        /// </summary>
        private void FillQuantityColumnSortedByFeederNetwork()
        {
            FillQuantities();
        }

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

        public bool InLoadingState { get; set; }

        /// <summary>
        /// Check whether a string value is missing
        /// </summary>
        /// <param name="value">The value to check</param>
        static bool IsStringMissing(string value)
        {
            // Example: null, "" and "   " all return true, while " a " returns false.
            return string.IsNullOrEmpty(value) || value.Trim() == "";
        }

        /// <summary>
        /// Handle components tree selection changed event
        /// </summary>
        private void OnComponentsTreeSelectionChanged(HashSet<Guid> componentIDs)
        {
            // The component IDs are not used. Any tree selection change clears all choices and
            // picks the sorting type again.
            SelectSortingTypeViewModel();
        }

        public bool IsCanceled { get; set; }

        public bool CanClose
        {
            get { return true; }
        }

        /// <summary>
        /// Return the parameters of a component
        /// </summary>
        /// <param name="serverKey">Related server to return parameters from</param>
        /// <param name="component">The component to retrieve parameters for</param>
        public IEnumerable<MeasurementParameterBase> GetSelectedAndUnselectedParameters(ServerCompositeKey serverKey, Guid component)
        {
            IEnumerable<MeasurementParameterDataSource> parametersDataSource = null;

            return parametersDataSource
                .Select(s => s.Parameter);
        }

        public void Cancel()
        {
            // The flag is set before RequestClose fires, so a handler can tell a cancel from any
            // other close.
            IsCanceled = true;

            Close();
        }

        private void Close()
        {
            // RequestClose is raised only when at least one handler is attached.
            if (RequestClose != null)
                RequestClose(this, EventArgs.Empty);
        }
    }
}
