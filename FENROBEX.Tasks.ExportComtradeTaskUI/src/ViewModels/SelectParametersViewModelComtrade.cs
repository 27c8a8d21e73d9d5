/*
 * Drives the parameter-selection page of a COMTRADE export wizard. It builds cascading pick lists
 * from the available-parameter containers that the shared ExportComtradeWizardDataSource exposes
 * for the selected components, turns each finished pick into a measurement parameter, and
 * validates the chosen sample rate. In Waveform mode the path is network, then feeder, then
 * parameter group, then phase; in Digital mode it is parameter group, then channel. Each selection
 * setter fills the next column, and the setter at the end of the path adds a parameter to a keyed
 * dictionary and to a bound collection, which are kept in step. Init must supply the selected
 * components before the columns hold anything useful. Every sample-rate change rechecks whether
 * the rate times the trigger's data duration stays under a point limit.
 */
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.ExportWizard.Data;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Data;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.SelectedParametersGroup;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.Tasks.ExportComtradeTaskUI.ViewModels.Pages.SelectedParameters;
using FENROBEX.Translator;
using TelroLor;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ExportWizard.Enums;
using Group = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.ViewModels
{
    /// <summary>
    /// Serves as the page's binding source. State falls into two groups. The pick-list collections
    /// are rebuilt whenever a selection above them changes. The selected-parameter dictionary and
    /// its observable mirror survive mode switches and re-Init, and only shrink through
    /// UnselectParameter or the clear command.
    /// </summary>
    public class SelectParametersViewModelComtrade : BaseNamedViewModel, IDataErrorInfo
    {
        /// <summary>
        /// The constructor assigns this default; Init replaces it only when given a nonzero rate,
        /// so passing 0 keeps whatever rate is already set.
        /// </summary>
        private const String DEFAULT_SAMPLE_RATE = "1000";
        /// <summary>
        /// ValidateSampleRate returns these messages and tests them in the order they are declared.
        /// A rate of 0 therefore gets the nonzero message rather than the range message, even
        /// though 0 is also below 600.
        /// </summary>
        private const String MANDATORY_FIELD = "Mandatory field";
        private const String NOT_VALID_SAMPLE_RATE_FORMAT = "Sample rate must be a number";
        private const String NOT_VALID_SAMPLE_RATE_NONZERO = "Sample rate must be greater than 0";
        /// <summary>
        /// The bounds in this text match the literals 600 and 61440 tested in ValidateSampleRate;
        /// changing one without the other makes the message disagree with the check.
        /// </summary>
        private const String NOT_VALID_SAMPLE_RATE_LIMITATION = "Sample rate must be in range 600~61440";

        /// <summary>
        /// Accepts one or more digits and nothing else, so signs, spaces and decimal points fail; a
        /// value such as "0600" passes and later parses as 600.
        /// </summary>
        public const String MatchUIntPattern = @"^\d+$";

        #region Private Fields
        #region General

        /// <summary>
        /// Supplies the trigger type, the data times and the per-component available-parameter
        /// containers that every column is built from. It must be set before ComtradeSampleRate is
        /// first assigned, because that setter reads TriggerType.
        /// </summary>
        private ExportComtradeWizardDataSource _exportComtradeWizardDataSource;

        /// <summary>
        /// The selected measurement parameter sorting type.
        /// </summary>
        private MeasurementParameterSortingType _selectedMeasurementParameterSortingType;

        /// <summary>
        /// The current selected components.
        /// </summary>
        private HashSet<Guid> _currentSelectedComponents;

        /// <summary>
        /// The selected parameters.
        /// </summary>
        private Dictionary<MeasurementParameterBase, SelectedParameterViewModelComtrade> _selectedParameters;

        #endregion

        #region Common Parameters Fields

        /// <summary>
        /// The selected parameter.
        /// </summary>
        private Group? _selectedParameter;

        /// <summary>
        /// The selected channel.
        /// </summary>
        private uint _selectedChannel;
        #endregion

        #region Network Feeder Parameters Fields

        /// <summary>
        /// The selected network.
        /// </summary>
        private uint _selectedNetwork;

        /// <summary>
        /// The selected feeder.
        /// </summary>
        private uint _selectedFeeder;

        /// <summary>
        /// The is current selected components has at most one network.
        /// </summary>
        private Boolean _isCurrentSelectedComponentsHasAtMostOneNetwork;

        /// <summary>
        /// The is current selected components has at most one feeder.
        /// </summary>
        private Boolean _isCurrentSelectedComponentsHasAtMostOneFeeder;

        /// <summary>
        /// The selected phase.
        /// </summary>
        private PhaseMeasurementEnum? _selectedPhase;

        #endregion

        /// <summary>
        /// Kept as text so the bound box can hold invalid input; ValidateSampleRate and
        /// UpdateNumOfPointsAccordingToTimes each parse it on their own.
        /// </summary>
        private string _comtradeSampleRate;
        /// <summary>
        /// Equals FilterWatermark when no search is active, and FilteredAvailableParameters treats
        /// that value as show-all.
        /// </summary>
        private string _filter;

        #endregion

        #region Public Properties

        /// <summary>
        /// Upper bound on sample rate multiplied by data duration in seconds; it is a double
        /// because that product is computed in double.
        /// </summary>
        private const double MAX_NUM_OF_POINTS_ALLOWED = 1000000;
        private Boolean _isNumberOfRequestedPointsOK;




        /// <summary>
        /// Gets or sets the clear all items command.
        /// </summary>
        /// <value>
        /// The clear all list items command.
        /// </value>
        public ICommand ClearAllItemsCommand { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectParametersViewModelComtrade"/> class.
        /// </summary>
        public SelectParametersViewModelComtrade(WizardDialogController wizardDialogController, 
            ExportComtradeWizardDataSource exportComtradeWizardDataSource)
            : base("")
        {
            // Assigned before everything else because the ComtradeSampleRate assignment below runs
            // UpdateIfNumberOfRequestedPointsIsOK, which reads this data source.
            _exportComtradeWizardDataSource = exportComtradeWizardDataSource;
            _selectedParameters = new Dictionary<MeasurementParameterBase, SelectedParameterViewModelComtrade>();
            AvailableNetworks = new ObservableCollection<ValueAndDescriptionExportWizard<uint>>();
            AvailableFeeders = new ObservableCollection<ValueAndDescriptionExportWizard<uint>>();
            AvailableParameters = new ObservableCollection<ValueAndDescriptionExportWizard<Group>>();
            AvailablePhases = new ObservableCollection<ValueAndDescriptionExportWizard<PhaseMeasurementEnum>>();
            AvailableChannels = new ObservableCollection<ValueAndDescriptionExportWizard<uint>>();
            _currentSelectedComponents = new HashSet<Guid>();
            SelectedParameters = new ObservableCollection<SelectedParameterViewModelComtrade>();
            // Going through the property runs the point-limit check at once, so
            // IsNumberOfRequestedPointsOK has a value before Init is called.
            ComtradeSampleRate = DEFAULT_SAMPLE_RATE;
            // Written to the field, not the property, so no columns are built yet; Init builds
            // them once the components are known.
            _selectedMeasurementParameterSortingType = MeasurementParameterSortingType.Waveform;
            // Both flags start true, the same values ClearPreviousUserSelections restores before
            // each rebuild.
            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
            IsCurrentSelectedComponentsHasAtMostOneNetwork = true;
            // Starting at the watermark makes FilteredAvailableParameters return the full list and
            // keeps _filter non-null, which its getter needs because it calls Equals on it.
            Filter = FilterWatermark;
            // The command clears the dictionary and the bound collection together.
            ClearAllItemsCommand = new DelegateCommand(ClearAllParametersForSelectedComponentsOnTree);
        }

        /// <summary>
        /// Bound to the UI. It is false when the requested rate over the trigger's duration exceeds
        /// MAX_NUM_OF_POINTS_ALLOWED, or when a schedule trigger gives no readable duration.
        /// </summary>
        public Boolean IsNumberOfRequestedPointsOK
        {
            get { return _isNumberOfRequestedPointsOK; }
            set
            {
                _isNumberOfRequestedPointsOK = value;
                RaisePropertyChanged("IsNumberOfRequestedPointsOK");
            }
        }

        public Boolean IsDisplayHarmonicColumn { get; private set; } = false;
        #endregion

        #region Calc Property

        /// <summary>
        /// Gets a value indicating whether this instance is selected parameters empty.
        /// </summary>
        public bool IsSelectedParametersEmpty
        {
            // Reads the bound collection, which holds the same items as the _selectedParameters
            // dictionary.
            get { return SelectedParameters.Count == 0; }
        }

        /// <summary>
        /// Gets the measurement parameter sorting types.
        /// </summary>
        public IEnumerable<MeasurementParameterSortingTypeViewModelCUI> MeasurementParameterSortingTypes
        {
            get
            {
                // Each read creates a new list with two entries: Waveform placed top left and
                // Digital top right, with labels translated or falling back to the English
                // defaults.
                List<MeasurementParameterSortingTypeViewModelCUI> parameterSortingTypes = new List<MeasurementParameterSortingTypeViewModelCUI>();

                MeasurementParameterSortingTypeViewModelCUI waveformParameter = new MeasurementParameterSortingTypeViewModelCUI(
                    TranslationManager.Instance.TranslateOrSetDefault("Common_Waveform", "Waveform"),
                    ToolBarLocation.TopLeft, 
                    MeasurementParameterSortingType.Waveform);
                parameterSortingTypes.Add(waveformParameter);

                MeasurementParameterSortingTypeViewModelCUI digitalParameter = new MeasurementParameterSortingTypeViewModelCUI(
                    TranslationManager.Instance.TranslateOrSetDefault("Common_Digital", "Digital"),
                    ToolBarLocation.TopRight,
                    MeasurementParameterSortingType.Digital);
                parameterSortingTypes.Add(digitalParameter);

                return parameterSortingTypes;
            }
        }

        /// <summary>
        /// Gets the selected MeasurementParameterSortingType.
        /// </summary>
        public MeasurementParameterSortingType SelectedMeasurementParameterSortingType
        {
            get { return _selectedMeasurementParameterSortingType; }

            set
            {
                // The field is set before the rebuild because
                // SetDataAccordingMeasurementParameterSortingType switches on the field.
                _selectedMeasurementParameterSortingType = value;

                // Empties every pick list and refills the first column for the new mode;
                // parameters that are already selected are kept.
                SetDataAccordingMeasurementParameterSortingType();

                RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                // AvailableParameters has just been refilled, so the filtered view is announced as
                // changed too.
                RaisePropertyChanged("FilteredAvailableParameters");
            }
        }

        /// <summary>
        /// Gets or sets the available parameters.
        /// </summary>
        public ObservableCollection<ValueAndDescriptionExportWizard<Group>> AvailableParameters { get; set; }

        /// <summary>
        /// Gets or sets the selected parameter.
        /// </summary>
        /// <value>
        /// The selected parameter.
        /// </value>
        public Group? SelectedParameter
        {
            get { return _selectedParameter; }

            set
            {
                _selectedParameter = value;

                // A null group stops the cascade here. Otherwise Waveform mode fills the phases
                // and Digital mode fills the channels for this group.
                if (_selectedParameter != null)
                {
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.Waveform:
                            FillPhasesColumnSortedByFeederNetwork();
                            break;

                        case MeasurementParameterSortingType.Digital:
                            FillChannelsColumnSortedByChannel();
                            break;
                    }
                }
            }
        }

        /// <summary> 
        /// Gets or sets filter
        /// with checking the values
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
                // Only the filtered view is announced; Filter itself raises no notification.
                RaisePropertyChanged("FilteredAvailableParameters");
            }
        }
        /// <summary>
        /// Gets the filter watermark.
        /// </summary>
        public string FilterWatermark
        {
            get
            {
                return "Search...";
            }
        }

        /// <summary>
        /// Gets the filtered beginning to contain available parameters.
        /// </summary>
        public IEnumerable<ValueAndDescriptionExportWizard<Group>> FilteredAvailableParameters
        {
            get
            {
                // The watermark text counts as an empty search and returns the live collection
                // itself, not a copy.
                if (_filter.Equals(FilterWatermark))
                    return AvailableParameters;

                // Case-insensitive substring match on Description; for example, the filter "ave"
                // keeps the description "Wave". ToLower does not change the outcome because the
                // comparison already ignores case. The result is a snapshot list, so it refreshes
                // only when FilteredAvailableParameters is raised again.
                return AvailableParameters.Where(param => param.Description.IndexOf(_filter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }


        /// <summary>
        /// Gets or sets the available channels.
        /// </summary>
        public ObservableCollection<ValueAndDescriptionExportWizard<UInt32>> AvailableChannels { get; set; }

        /// <summary>
        /// Gets or sets the selected channel.
        /// </summary>
        public uint SelectedChannel
        {
            get { return _selectedChannel; }
            set
            {
                _selectedChannel = value;

                // In Digital mode, choosing a channel finishes a selection and adds the parameter
                // at once. This relies on SelectedParameter already holding a group, because
                // SetSelectedParameterSortedByChannel reads its Value.
                if (SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.Digital)
                {
                    SetSelectedParameterSortedByChannel();
                }
            }
        }

        /// <summary>
        /// Gets or sets the available networks.
        /// </summary>
        public ObservableCollection<ValueAndDescriptionExportWizard<uint>> AvailableNetworks { get; set; }

        /// <summary>
        /// Gets or sets the selected network.
        /// </summary>
        public uint SelectedNetwork
        {
            get { return _selectedNetwork; }

            set
            {
                _selectedNetwork = value;

                // In Waveform mode a new network refills the feeder column and clears the
                // parameters and phases below it. Digital mode has no network column, so nothing
                // happens.
                switch (SelectedMeasurementParameterSortingType)
                {
                    case MeasurementParameterSortingType.Waveform:
                        FillFeederColumnSortedByNetworkFeeder();
                        break;

                    case MeasurementParameterSortingType.Digital:

                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the available feeders.
        /// </summary>
        public ObservableCollection<ValueAndDescriptionExportWizard<uint>> AvailableFeeders { get; set; }

        /// <summary>
        /// Gets or sets the selected feeder.
        /// </summary>
        public uint SelectedFeeder
        {
            get { return _selectedFeeder; }

            set
            {
                _selectedFeeder = value;

                // In Waveform mode a new feeder rebuilds the parameter list and clears the phases.
                // BuildAvailableParametersSortedByNetworkFeeder does not read the feeder, so the
                // rebuilt list is the same for every feeder.
                switch (SelectedMeasurementParameterSortingType)
                {
                    case MeasurementParameterSortingType.Waveform:
                        BuildAvailableParametersSortedByNetworkFeeder();
                        break;

                    case MeasurementParameterSortingType.Digital:

                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is current selected components has at most one network].
        /// </summary>
        public Boolean IsCurrentSelectedComponentsHasAtMostOneNetwork
        {
            get { return _isCurrentSelectedComponentsHasAtMostOneNetwork; }
            set
            {
                _isCurrentSelectedComponentsHasAtMostOneNetwork = value;
                RaisePropertyChanged("IsCurrentSelectedComponentsHasAtMostOneNetwork");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is current selected components has at most one feeder].
        /// </summary>
        public Boolean IsCurrentSelectedComponentsHasAtMostOneFeeder
        {
            get { return _isCurrentSelectedComponentsHasAtMostOneFeeder; }
            set
            {
                // FillFeederColumnSortedByNetworkFeeder sets this to false when the chosen network
                // offers more than one feeder, which leaves the choice to the user; with zero or
                // one feeder it stays true.
                _isCurrentSelectedComponentsHasAtMostOneFeeder = value;
                RaisePropertyChanged("IsCurrentSelectedComponentsHasAtMostOneFeeder");
            }
        }

        /// <summary>
        /// Gets or sets the available phases.
        /// </summary>
        public ObservableCollection<ValueAndDescriptionExportWizard<PhaseMeasurementEnum>> AvailablePhases { get; set; }

        /// <summary>
        /// Gets or sets the selected phase.
        /// </summary>
        public PhaseMeasurementEnum? SelectedPhase
        {
            get { return _selectedPhase; }

            set
            {
                _selectedPhase = value;

                // Choosing a phase is the last step of the Waveform path and adds the parameter.
                // Digital mode has no phases, so the switch has only the Waveform case.
                if (_selectedPhase != null)
                {
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.Waveform:
                            SetSelectedParameterSortedByFeederNetwork();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the comtrade sample rate.
        /// </summary>
        /// <value>
        /// The comtrade sample rate.
        /// </value>
        public string ComtradeSampleRate
        {
            get { return _comtradeSampleRate; }

            set
            {
                _comtradeSampleRate = value;
                // Any change to the rate changes the total point count, so the limit check is
                // rerun on every assignment. This setter also raises PropertyChanged for
                // ComtradeSampleRate itself.
                RaisePropertyChanged("ComtradeSampleRate");
                UpdateIfNumberOfRequestedPointsIsOK();
            }
        }

        /// <summary>
        /// Gets or sets the selected parameters.
        /// </summary>
        public ObservableCollection<SelectedParameterViewModelComtrade> SelectedParameters { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Inits the with selected components.
        /// </summary>
        /// <param name="selectedComponents">The selected components.</param>
        /// <param name="selectedParameters">The selected parameters.</param>
        public void Init(int sampleRate, HashSet<ComponentTreeItemViewModelCUI> selectedComponents, HashSet<MeasurementParameterBase> selectedParameters = null)
        {
            HashSet<Guid> selectedComponentsIds = new HashSet<Guid>();
            // Init replaces the component set but leaves _selectedParameters as it is. Parameters
            // chosen earlier therefore remain, and AddSelectedParameter skips re-adding them.
            _currentSelectedComponents.Clear();

            // 0 means no stored rate, so the current value is kept (the default "1000" on a fresh
            // page). Assigning a rate runs the point-limit check.
            if (sampleRate != 0)
            {
                ComtradeSampleRate = sampleRate.ToString();
            }

            foreach (ComponentTreeItemViewModelCUI currentSelectedComponent in selectedComponents)
            {
                // Null entries are skipped, so they do not count toward the per-component totals
                // used for IsEnabled.
                if (currentSelectedComponent != null)
                {
                    selectedComponentsIds.Add(currentSelectedComponent.ComponentKey);
                    _currentSelectedComponents.Add(currentSelectedComponent.ComponentKey);
                }
            }

            // Runs after the component set is filled, because the network and feeder columns
            // compare their counts against _currentSelectedComponents.Count.
            SetDataAccordingMeasurementParameterSortingType();

            // if there are already selected parameters, first set the with the correct parameters
            if ((selectedParameters != null) && (selectedParameters.Count > 0))
            {
                // Each restored parameter first gets its channel name refreshed and then goes into
                // the dictionary. Each insert goes to the top of the bound list, so the items
                // appear in reverse of the set's enumeration order.
                foreach (var param in selectedParameters)
                {
                    MeasurementParameterBase parameterUpdated = UpdateParameterChannelDescription(param);
                    AddSelectedParameter(parameterUpdated);
                }
            }
        }

        /// <summary>
        /// Updates the parameter channel description.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private MeasurementParameterBase UpdateParameterChannelDescription(MeasurementParameterBase parameter)
        {
            // A parameter that is not a channel parameter comes back untouched. For a
            // ChannelMeasurementParameter, every container is asked for a name, and a non-empty
            // answer is written onto the passed object itself; when several containers answer, the
            // last one wins. The returned reference is always the argument.
            MeasurementParameterBase parameterUpdated = parameter;
            // in case the parameter is channel parameter we should update its channel description - we do not save it
            foreach (ComponentAvailableParametersContainerData currentComponentParameters in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                ChannelMeasurementParameter channelParam = parameter as ChannelMeasurementParameter;
                if (channelParam != null)
                {
                    string chName = currentComponentParameters.GetChannelName(channelParam);
                    // A null or empty name leaves the earlier description in place.
                    if (!string.IsNullOrEmpty(chName))
                    {
                        channelParam.ChannelDescription = chName;
                        parameterUpdated = channelParam;
                    }
                }
            }

            return parameterUpdated;
        }

        /// <summary>
        /// Gets the selected parameters.
        /// </summary>
        /// <returns></returns>
        public List<MeasurementParameterBase> GetSelectedParameters()
        {
            // Copies the dictionary keys into a new list. The order follows the dictionary's
            // enumeration, not the display order of SelectedParameters.
            List<MeasurementParameterBase> selectedParametersValues = new List<MeasurementParameterBase>();

            foreach (MeasurementParameterBase param in _selectedParameters.Keys)
            {
                selectedParametersValues.Add(param);
            }

            return selectedParametersValues;
        }

        /// <summary>
        /// Validate all dependency objects in this class.
        /// </summary>
        /// <returns></returns>
        String IDataErrorInfo.Error
        {
            // Null means there is no object-level error; errors are reported per property through
            // the indexer.
            get { return null; }
        }

        String IDataErrorInfo.this[String propertyName]
        {
            // WPF bindings that have validation enabled call this once per bound property name,
            // and only names in PropertiesToValidate get a message.
            get { return GetValidationError(propertyName); }
        }

        /// <summary>
        /// When another property needs validation, extend this array and the branch in
        /// GetValidationError together.
        /// </summary>
        private static readonly string[] PropertiesToValidate = new string[] { "ComtradeSampleRate" };

        /// <summary>
        /// Filters the name first so unrelated properties return null at once; ComtradeSampleRate
        /// is the only property with a check.
        /// </summary>
        private String GetValidationError(String propertyName)
        {
            if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
            {
                return null;
            }

            String error = null;

            if (propertyName == "ComtradeSampleRate")
            {
                error = ValidateSampleRate();
            }

            return error;
        }

        private String ValidateSampleRate()
        {
            // The checks run in order and the first failure wins. For example, "" gives
            // MANDATORY_FIELD and "12a" fails the regex. "99999999999" matches the regex but
            // overflows Int32, so it also gets the format message. "0" gets the nonzero message,
            // "500" gets the range message, and "1000" passes.
            if (ComtradeSampleRate.ToString().Equals(""))
            {
                return MANDATORY_FIELD;
            }

            if (!ValidateSampleRateFormat())
            {
                return NOT_VALID_SAMPLE_RATE_FORMAT;
            }

            int sRate;
            // Needed in addition to the regex because a string of digits can exceed
            // Int32.MaxValue.
            if (!Int32.TryParse(ComtradeSampleRate, out sRate))
            {
                return NOT_VALID_SAMPLE_RATE_FORMAT;
            }

            if (sRate == 0)
            {
                return NOT_VALID_SAMPLE_RATE_NONZERO;
            }

            // The bounds are inclusive, so 600 and 61440 themselves are accepted.
            if (sRate < 600 || sRate > 61440)
            {
                return NOT_VALID_SAMPLE_RATE_LIMITATION;
            }

            return null;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Linear search of the channels currently listed. An unknown number yields an empty
        /// description, which is still passed on to GetSelectedChannelParameter.
        /// </summary>
        private string GetChannelDescriptionById(uint channelNum)
        {
            foreach (ValueAndDescriptionExportWizard<uint> channel in AvailableChannels)
            {
                if (channel.Value == channelNum)
                {
                    return channel.Description;
                }
            }

            return String.Empty;
        }

        #region Common Parameters Private Methods

        private Boolean ValidateSampleRateFormat()
        {
            // A new Regex is built on each call. The pattern needs at least one digit, so it also
            // rejects the empty string.
            return !ComtradeSampleRate.Equals("") && new Regex(MatchUIntPattern).IsMatch(ComtradeSampleRate.ToString());
        }

        /// <summary>
        /// Clears the previous user selections.
        /// </summary>
        private void ClearPreviousUserSelections()
        {
            // Empties every column for a fresh build and resets the single-network and
            // single-feeder flags to true; selected parameters are not touched.
            AvailableParameters.Clear();
            AvailableChannels.Clear();
            AvailableNetworks.Clear();
            AvailableFeeders.Clear();
            AvailablePhases.Clear();
            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
            IsCurrentSelectedComponentsHasAtMostOneNetwork = true;
        }



        #region Channel Sorting

        /// <summary>
        /// Builds the available parameters according to the sort by channel.
        /// </summary>
        private void BuildAvailableParametersSortedByChannel()
        {
            // Builds Digital mode's first column. It collects parameter groups from every
            // container, keeps only LOGIC_1 and LOGIC_2, and lists each distinct group once.
            IEnumerable<Group> supportedChannelParametersGroups = new List<Group>();

            foreach (ComponentAvailableParametersContainerData currentComponentAvailableParameters in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                IEnumerable<Group> supportedChannelParameters = currentComponentAvailableParameters.GetSupportedChannelParametersGroups();

                // A container that returns null contributes nothing instead of breaking the Concat
                // chain.
                if (supportedChannelParameters != null)
                {
                    supportedChannelParametersGroups = supportedChannelParametersGroups.Concat(supportedChannelParameters);
                }
            }

            // Counts are built, but only the distinct keys are used below. Every listed group is
            // therefore enabled, even when a single component supports it.
            Dictionary<Group, int> supportedChannelParametersDictionary = new Dictionary<Group, int>();

            foreach (Group param in supportedChannelParametersGroups)
            {
                Boolean isParamSupported = false;
                switch (param)
                {
                    case FENROBEX.Data.Measurements.Enums.Group.LOGIC_1:
                    case FENROBEX.Data.Measurements.Enums.Group.LOGIC_2:
                        isParamSupported = true;
                        break;
                }

                if (isParamSupported)
                {
                    if (supportedChannelParametersDictionary.ContainsKey(param))
                {
                        supportedChannelParametersDictionary[param]++;
                }
                else
                {
                        supportedChannelParametersDictionary[param] = 1;
                    }
                }
            }

            foreach (Group param in supportedChannelParametersDictionary.Keys)
            {
                ValueAndDescriptionExportWizard<Group> newParam = new ValueAndDescriptionExportWizard<Group>();
                newParam.Value = param;
                // The label comes from EnumHelper.Description of the group value.
                newParam.Description = EnumHelper.Description(param);
                newParam.IsEnabled = true;
                AvailableParameters.Add(newParam);
            }            
        }

        /// <summary>
        /// Fills the channels column when sort type is by channel.
        /// </summary>
        private void FillChannelsColumnSortedByChannel()
        {
            // Clears first so that choosing another group replaces the channel list instead of
            // appending to it.
            AvailableChannels.Clear();
            IEnumerable<Tuple<uint, string>> supportedChannelParametersByGroup = new List<Tuple<uint, string>>();

            foreach (ComponentAvailableParametersContainerData currentComponentAvailableParameters in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                // Needs SelectedParameter to be non-null; the setter calls this only after its
                // null check.
                IEnumerable<Tuple<uint, string>> supportedChannelParameters = currentComponentAvailableParameters.GetSupportedChannelParametersByGroup(_selectedParameter.Value);

                if (supportedChannelParameters != null)
                {
                    supportedChannelParametersByGroup = supportedChannelParametersByGroup.Concat(supportedChannelParameters);
                }
            }

            // Tuple equality compares both items. The same channel number with the same name from
            // two components collapses into one entry, while the same number with different names
            // stays as two.
            Dictionary<Tuple<uint, string>, int> supportedChannelsParametersDictionary = new Dictionary<Tuple<uint, string>, int>();

            foreach (Tuple<uint, string> param in supportedChannelParametersByGroup)
            {
                if (supportedChannelsParametersDictionary.ContainsKey(param))
                {
                    supportedChannelsParametersDictionary[param]++;
                }
                else
                {
                    supportedChannelsParametersDictionary[param] = 1;
                }
            }

            // Define the lambda expression for sorting
            List<Tuple<uint, string>> list = new List<Tuple<uint, string>>(supportedChannelsParametersDictionary.Keys);
            // Sorts by name with string.CompareTo, which is culture-sensitive and not numeric, so
            // "Ch10" sorts before "Ch2".
            list.Sort((x, y) => x.Item2.CompareTo(y.Item2));

            foreach (Tuple<uint, string> param in list)
            {
                ValueAndDescriptionExportWizard<uint> newParam = new ValueAndDescriptionExportWizard<uint>();
                newParam.Value = param.Item1;
                newParam.Description = param.Item2;
                newParam.IsEnabled = true;
                AvailableChannels.Add(newParam);
            }
        }

        /// <summary>
        /// Sets the selected parameter when sort type is by channel.
        /// </summary>
        private void SetSelectedParameterSortedByChannel()
        {
            // Builds the parameter from the first container only, so at least one container must
            // exist, because Enumerable.First throws on an empty sequence. The channel's listed
            // description is passed along with QuantityEnum.NONE.
            MeasurementParameterBase selectedParameter = GetAvailableParametersContainersForCurrentSelectedComponents().
                        First().GetSelectedChannelParameter(_selectedParameter.Value, _selectedChannel, GetChannelDescriptionById(_selectedChannel), QuantityEnum.NONE);
            AddSelectedParameter(selectedParameter);
        }

        #endregion

        #region NetWorkFeeder Sorting

        /// <summary>
        /// Fills the network column sorted by network feeder.
        /// </summary>
        private void FillNetworkColumnSortedByNetworkFeeder()
        {
            // Builds Waveform mode's first column. It gathers network numbers from every
            // container, counts how many containers report each one, and lists each network once.
            IEnumerable<UInt32> supportedNetworkFeederNetworksNumbers = new List<UInt32>();

            foreach (ComponentAvailableParametersContainerData currentComponentAvailableParameters in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                IEnumerable<UInt32> supportedNetworkFeederParameters = currentComponentAvailableParameters.GetSupportedNetworkFeederParametersNetworkNumbers();

                if (supportedNetworkFeederParameters != null)
                {
                    supportedNetworkFeederNetworksNumbers
                        = supportedNetworkFeederNetworksNumbers.Concat(supportedNetworkFeederParameters);
                }
            }

            Dictionary<UInt32, Int32> supportedNetworkFeederParametersDictionary = new Dictionary<UInt32, int>();
            foreach (UInt32 param in supportedNetworkFeederNetworksNumbers)
            {
                if (supportedNetworkFeederParametersDictionary.ContainsKey(param))
                {
                    supportedNetworkFeederParametersDictionary[param]++;
                }
                else
                {
                    supportedNetworkFeederParametersDictionary[param] = 1;
                }
            }

            foreach (UInt32 param in supportedNetworkFeederParametersDictionary.Keys)
            {
                ValueAndDescriptionExportWizard<UInt32> newParam = new ValueAndDescriptionExportWizard<UInt32>();
                newParam.Value = param;
                newParam.Description = "Network " + param;
                // Enabled only when the count equals the number of selected components. For
                // example, with three components, a network reported by two of them is listed but
                // disabled.
                newParam.IsEnabled = (supportedNetworkFeederParametersDictionary[param] == _currentSelectedComponents.Count);
                AvailableNetworks.Add(newParam);
                // Runs once per listed network. Each call clears and rebuilds AvailableParameters
                // and AvailablePhases from all containers without reading the network, so the end
                // result matches a single call. With no networks, the parameter column stays
                // empty.
                BuildAvailableParametersSortedByNetworkFeeder();
            }
        }

        /// <summary>
        /// Fills the feeder column when sort type is by network feeder.
        /// </summary>
        private void FillFeederColumnSortedByNetworkFeeder()
        {
            // Clears everything below the network column, because the old feeders, groups and
            // phases belonged to the previous network.
            AvailableFeeders.Clear();
            AvailableParameters.Clear();
            AvailablePhases.Clear();
            IEnumerable<UInt32> supportedNetworkFeederFeedersNumbers = new List<UInt32>();

            foreach (ComponentAvailableParametersContainerData currentComponentAvailableParameters in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                // Feeder numbers are requested for the currently selected network, read from the
                // field.
                IEnumerable<UInt32> supportedNetworkFeederParameters = currentComponentAvailableParameters.GetSupportedNetworkFeederParametersFeederNumbers(_selectedNetwork);

                if (supportedNetworkFeederParameters != null)
                {
                    supportedNetworkFeederFeedersNumbers = supportedNetworkFeederFeedersNumbers.Concat(supportedNetworkFeederParameters);
                }
            }

            Dictionary<UInt32, Int32> supportedNetworkFeederParametersDictionary = new Dictionary<UInt32, int>();
            foreach (UInt32 param in supportedNetworkFeederFeedersNumbers)
            {
                if (supportedNetworkFeederParametersDictionary.ContainsKey(param))
                {
                    supportedNetworkFeederParametersDictionary[param]++;
                }
                else
                {
                    supportedNetworkFeederParametersDictionary[param] = 1;
                }
            }

            foreach (UInt32 param in supportedNetworkFeederParametersDictionary.Keys)
            {
                ValueAndDescriptionExportWizard<UInt32> newParam = new ValueAndDescriptionExportWizard<UInt32>();
                newParam.Value = param;
                newParam.Description = "Feeder " + param;
                // Follows the same rule as networks: enabled only when every selected component
                // reports this feeder.
                newParam.IsEnabled = (supportedNetworkFeederParametersDictionary[param] == _currentSelectedComponents.Count);
                AvailableFeeders.Add(newParam);
            }

            // With zero feeders the code goes straight to the parameter list. With one feeder it
            // selects that feeder by writing the field, which skips the SelectedFeeder setter and
            // its own rebuild, and then builds the parameters. With more feeders the flag turns
            // false and the build waits for the user's pick, whose setter runs it.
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
                IsCurrentSelectedComponentsHasAtMostOneFeeder = false;
            }
        }

        /// <summary>
        /// Builds the available parameters sorted by network feeder.
        /// </summary>
        private void BuildAvailableParametersSortedByNetworkFeeder()
        {
            // Clears the phases too, since they depend on the group chosen from this list.
            AvailableParameters.Clear();
            AvailablePhases.Clear();
            IEnumerable<Group> supportednetworkFeederParametersGroups = new List<Group>();

            foreach (ComponentAvailableParametersContainerData currentComponentAvailableParameters in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                IEnumerable<Group> networkFeederParameters = currentComponentAvailableParameters.GetSupportednetworkFeederParametersGroups();

                if (networkFeederParameters != null)
                {
                    supportednetworkFeederParametersGroups = supportednetworkFeederParametersGroups.Concat(networkFeederParameters);
                }
            }

            Dictionary<Group, int> supportedNetworkFeederParametersDictionary = new Dictionary<Group, int>();
            foreach (Group param in supportednetworkFeederParametersGroups)
            {
                // Only Group.WAVE passes; any other group reported for network and feeder
                // parameters is dropped.
                Boolean isParamSupported = false;
                switch (param)
                {
                    case Group.WAVE:
                        isParamSupported = true;
                        break;
                }

                if (isParamSupported)
                {
                    if (supportedNetworkFeederParametersDictionary.ContainsKey(param))
                {
                        supportedNetworkFeederParametersDictionary[param]++;
                }
                else
                {
                        supportedNetworkFeederParametersDictionary[param] = 1;
                    }
                }                
            }

            // Only WAVE can be a key here, so this list holds at most one entry, and it is always
            // enabled.
            foreach (Group param in supportedNetworkFeederParametersDictionary.Keys)
            {
                ValueAndDescriptionExportWizard<Group> newParam = new ValueAndDescriptionExportWizard<Group>();
                newParam.Value = param;
                newParam.Description = EnumHelper.Description(param);
                newParam.IsEnabled = true;
                AvailableParameters.Add(newParam);
            }
        }

        /// <summary>
        /// Fills the phases column sorted by feeder network.
        /// </summary>
        private void FillPhasesColumnSortedByFeederNetwork()
        {
            // Clears first so that a new group replaces the earlier phases.
            AvailablePhases.Clear();
            IEnumerable<PhaseMeasurementEnum> supportedNetworkFeederParametersPhases = new List<PhaseMeasurementEnum>();

            foreach (ComponentAvailableParametersContainerData currentComponentAvailableParameters in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                // Needs SelectedParameter to be non-null; the setter checks this before calling.
                IEnumerable<PhaseMeasurementEnum> supportednetworkFeederParametersGroups = currentComponentAvailableParameters.GetSupportedNetworkFeederParametersPhases(_selectedParameter.Value);
               
                if (supportednetworkFeederParametersGroups != null)
                {
                    supportedNetworkFeederParametersPhases = supportedNetworkFeederParametersPhases.Concat(supportednetworkFeederParametersGroups);
                }
            }

            Dictionary<PhaseMeasurementEnum, Int32> supportedNetworkFeederParametersDictionary = new Dictionary<PhaseMeasurementEnum, int>();
            foreach (PhaseMeasurementEnum param in supportedNetworkFeederParametersPhases)
            {
                if (supportedNetworkFeederParametersDictionary.ContainsKey(param))
                {
                    supportedNetworkFeederParametersDictionary[param]++;
                }
                else
                {
                    supportedNetworkFeederParametersDictionary[param] = 1;
                }
            }

            // Phases are sorted by their underlying enum values, not by their descriptions.
            List<PhaseMeasurementEnum> sortedNumbers = supportedNetworkFeederParametersDictionary.Keys.ToList();
            sortedNumbers.Sort();

            foreach (PhaseMeasurementEnum param in sortedNumbers)
            {
                ValueAndDescriptionExportWizard<PhaseMeasurementEnum> newParam = new ValueAndDescriptionExportWizard<PhaseMeasurementEnum>();
                newParam.Value = param;
                newParam.Description = EnumHelper.Description(param);
                newParam.IsEnabled = true;
                AvailablePhases.Add(newParam);
            }
        }

        /// <summary>
        /// Sets the selected parameter when sort type is feeders network.
        /// </summary>
        protected void SetSelectedParameterSortedByFeederNetwork()
        {
            // Only the first container builds the parameter, from the selected group and phase
            // with QuantityEnum.Value. At least one container must exist, because First throws on
            // an empty sequence. The network and feeder selections are not passed to this call.
            ComponentAvailableParametersContainerData clientAvailableMeasParams = GetAvailableParametersContainersForCurrentSelectedComponents().First();
            MeasurementParameterBase measuremenrParamToAdd = null;

            measuremenrParamToAdd = clientAvailableMeasParams.GetSelectedNetworkFeederParameter(_selectedParameter.Value, _selectedPhase.Value, QuantityEnum.Value);
            AddSelectedParameter(measuremenrParamToAdd);
        }
        #endregion

        /// <summary>
        /// Sets the data in left various columns according the measurement parameter sorting type.
        /// </summary>
        private void SetDataAccordingMeasurementParameterSortingType()
        {
            // Always starts from empty columns, so mode switches and a repeated Init do not mix
            // lists.
            ClearPreviousUserSelections();

            switch (_selectedMeasurementParameterSortingType)
            {
                // Waveform mode starts at networks, which cascade into the parameter list; Digital
                // mode starts directly at parameter groups.
                case MeasurementParameterSortingType.Waveform:
                    FillNetworkColumnSortedByNetworkFeeder();
                    break;
                case MeasurementParameterSortingType.Digital:
                    BuildAvailableParametersSortedByChannel();
                    break;
            }
        }

        #endregion
        /// <summary>
        /// Gets the measurement parameters client containers.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ComponentAvailableParametersContainerData> GetAvailableParametersContainersForCurrentSelectedComponents()
        {
            // Returns the data source's sequence on every call. Every column builder and both Set
            // methods read through here instead of keeping their own copy.
            return _exportComtradeWizardDataSource.SelectedComponentsIDsWithAvailableParameters;
        }

        private void ClearAllParametersForSelectedComponentsOnTree()
        {
            // Both stores must be cleared together. Clearing only one would let
            // AddSelectedParameter skip a parameter that is no longer shown, or show one that
            // GetSelectedParameters no longer returns.
            SelectedParameters.Clear();
            _selectedParameters.Clear();
        }

        #region Add Remove Parameters

        /// <summary>
        /// Adds the selected parameter.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void AddSelectedParameter(MeasurementParameterBase param)
        {
            // The dictionary's key equality filters out duplicates, so choosing the same parameter
            // twice adds nothing. New items go to index 0, so the latest pick appears first.
            if (!_selectedParameters.ContainsKey(param))
            {
                // The item view model receives the parameter, true, and UnselectParameter as its
                // removal callback.
                var newParameter = new SelectedParameterViewModelComtrade(
                    param,
                    true,
                    UnselectParameter);

                _selectedParameters.Add(param, newParameter);
                SelectedParameters.Insert(0, newParameter);
            }
        }

        /// <summary>
        /// Unselects the parameter.
        /// </summary>
        /// <param name="paramWithQuantity">The parameter with quantity.</param>
        private void UnselectParameter(MeasurementParameterBase paramWithQuantity)
        {
            SelectedParameterViewModelComtrade measurementParameter = null;
            // Removes the item from both stores only when the key is present; an unknown parameter
            // changes nothing.
            if (_selectedParameters.TryGetValue(paramWithQuantity, out measurementParameter))
            {
                _selectedParameters.Remove(paramWithQuantity);
                SelectedParameters.Remove(measurementParameter);
            }
        }

        /// <summary>
        /// Converts the trigger's data duration into ticks and leaves the limit test to
        /// UpdateNumOfPointsAccordingToTimes. Continuous, one-time and any other trigger types are
        /// always OK.
        /// </summary>
        public void UpdateIfNumberOfRequestedPointsIsOK()
        {
            Int64 dataDurationPQZTicks = 1;
            // Reads TriggerType from the data source, which the constructor assigns before the
            // first call.
            switch (_exportComtradeWizardDataSource.TriggerType)
            {
                case TriggerType.Schedule:
                    // If the trigger is not an FENROBEXScheduleTrigger, no duration can be read, so
                    // the export is flagged as not OK instead of being allowed through.
                    FENROBEXScheduleTrigger scheduleTrigger = _exportComtradeWizardDataSource.TaskTrigger as FENROBEXScheduleTrigger;
                    if (scheduleTrigger == null)
                    {
                        IsNumberOfRequestedPointsOK = false;
                        break;
                    }
                    dataDurationPQZTicks = 1;
                    // A duration type not listed here leaves the 1-tick duration, which keeps the
                    // product tiny and the result OK.
                    switch (scheduleTrigger.DataDurationType)
                    {
                        case DataDurationLength.Minutes:
                            dataDurationPQZTicks = PQZTimeSpan.FromMinutes(scheduleTrigger.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case DataDurationLength.Hours:
                            dataDurationPQZTicks = PQZTimeSpan.FromHours(scheduleTrigger.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case DataDurationLength.Days:
                            dataDurationPQZTicks = PQZTimeSpan.FromDays(scheduleTrigger.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case DataDurationLength.Weeks:
                            // Weeks count as 7 days and months as 30 days, so 2 months is treated
                            // as 60 days.
                            dataDurationPQZTicks = PQZTimeSpan.FromDays(scheduleTrigger.DataTimeDurationAccordingToType * 7d).TicksTelroLor;
                            break;
                        case DataDurationLength.Months:
                            dataDurationPQZTicks = PQZTimeSpan.FromDays(scheduleTrigger.DataTimeDurationAccordingToType * 30d).TicksTelroLor;
                            break;
                    }

                    UpdateNumOfPointsAccordingToTimes(dataDurationPQZTicks);
                    break;

                case TriggerType.Event:
                    // The event duration is end minus start. If the end precedes the start, the
                    // duration is negative and the product stays below the limit.
                    dataDurationPQZTicks = _exportComtradeWizardDataSource.DataEndTime.TicksTelroLor - _exportComtradeWizardDataSource.DataStartTime.TicksTelroLor;
                    UpdateNumOfPointsAccordingToTimes(dataDurationPQZTicks);
                    break;

                case TriggerType.Continuos:
                case TriggerType.OneTime:
                default:
                    IsNumberOfRequestedPointsOK = true;
                    break;
            }
        }

        private void UpdateNumOfPointsAccordingToTimes(Int64 dataDurationPQZTicks)
        {
            // Starts as OK so that only the explicit failures below turn it off.
            IsNumberOfRequestedPointsOK = true;
            if (_exportComtradeWizardDataSource == null)
            {
                IsNumberOfRequestedPointsOK = false;
                return;
            }

            PQZTimeSpan dataDuration = new PQZTimeSpan(dataDurationPQZTicks);

            double dataDurationInSec = dataDuration.TotalSeconds;

            int sampleRate;
            // An unparsable rate returns with the flag still true; the bad text is reported
            // through the validation error instead.
            if (!Int32.TryParse(ComtradeSampleRate, out sampleRate))
            {
                return;
            }

            // An int times a double is computed in double, so there is no integer overflow. For
            // example, 1000 samples per second over 10 minutes is 1000 × 600 = 600,000, within
            // 1,000,000. At 2000 the product is 1,200,000 and the flag turns false. Exactly
            // 1,000,000 still passes.
            if (sampleRate * dataDurationInSec > SelectParametersViewModelComtrade.MAX_NUM_OF_POINTS_ALLOWED)
            {
                IsNumberOfRequestedPointsOK = false;
                return;
            }
        }

        #endregion Add Remove Parameters
        #endregion
    }
}
