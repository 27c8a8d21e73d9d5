/*
 * Drives the parameter-selection page of an export wizard as a chain of dependent columns, where
 * each choice refills the columns after it from the per-component parameter containers held by
 * ExportDataWizardDataSource. The sort mode picks the chain: network, feeder, group, phases, base
 * and quantity; group, channels, base and quantity; or custom group, base and quantity.
 * InitBaseParameters records the selected components and builds the first column. Choosing a
 * quantity (or, in network-feeder sorting, a base) turns the current choices into
 * MeasurementParameterBase objects, harmonic ones expanded into one object per number parsed from
 * HarmonicRange. Each new parameter is checked for duplicates against the derived class's
 * selection, handed to it as a clone through the abstract hooks, and shown as a row in
 * SelectedParameters, while the IDataErrorInfo members correct the two search boxes and check the
 * harmonic range against bounds computed for the current selection.
 */
using DevExpress.Xpf.Core;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.ExportWizard.Data;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Data;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages.SelectedParametersGroup;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.SelectedParametersGroup;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Translator;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels
{
    /// <summary>
    /// Preseant the Select Parmeters page in the add/edit export wizards
    /// </summary>
    public abstract class SelectParametersViewModelExportDataBase : BaseNamedViewModel, IDataErrorInfo
    {
        #region Members
        /// <summary>
        /// Backing field for IsCurrentSelectedComponentsHasAtMostOneNetwork; inside this class it
        /// is only ever set back to true, by ClearPreviousUserSelections, whenever the columns are
        /// rebuilt.
        /// </summary>
        private bool _isCurrentSelectedComponentsHasAtMostOneNetwork;
        /// <summary>
        /// Backing field for IsCurrentSelectedComponentsHasAtMostOneFeeder;
        /// FillFeederColumnSortedByNetworkFeeder sets it false when the chosen network offers two
        /// or more feeders, the only case where the user must pick a feeder before the parameter
        /// column is filled.
        /// </summary>
        private bool _isCurrentSelectedComponentsHasAtMostOneFeeder;

        /// <summary>
        /// Group code compared with each harmonic parameter's GroupCode in AddSelectedParameters;
        /// for this group harmonics 0 and 1 are dropped when a harmonic range is expanded into
        /// separate parameters.
        /// </summary>
        private const string HARM_VOLT_CURR_PERS_GROUP = "HRMSPER";
        /// <summary>
        /// Widest harmonic bounds; GetHarmonicMinMaxForCurrentSelection starts from 0 and 1023 and
        /// only narrows them, and IsDisplayHarmonicColumn restores them whenever the harmonic
        /// column is hidden.
        /// </summary>
        private const int DEFAULT_MIN_HARMONIC_RANGE = 0;
        private const int DEFAULT_MAX_HARMONIC_RANGE = 1023;
        /// <summary>
        /// Current inclusive bounds that ValidateIsHarmonicInValidRange checks typed harmonics
        /// against; they are recomputed on every write to IsDisplayHarmonicColumn, so they follow
        /// the selected group, phases and channels.
        /// </summary>
        private int _currentHarmonicMin = DEFAULT_MIN_HARMONIC_RANGE;
        private int _currentHarmonicMax = DEFAULT_MAX_HARMONIC_RANGE;

        /// <summary>
        /// define available option to filter parameters
        /// </summary>
        private MeasurementParameterSortingType _selectedMeasurementParameterSortingType;

        /// <summary>
        /// define the parent data source which hold the relevant data
        /// </summary>
        private ExportDataWizardDataSource _exportDataWizardDataSource;

        /// <summary>
        /// contain the relevant data for group column
        /// </summary>
        public ObservableCollection<ValueAndDescriptionExportWizard<Group>> AvailableParameters { get; set; }

        ///// <summary>
        ///// contain the user selection
        ///// </summary>
        protected Group? _selectedParameter;

        /// <summary>
        /// contain the relevant data for the channel column
        /// </summary>
        public ObservableCollection<ValueAndDescriptionExportWizard<uint>> AvailableChannels { get; set; }

        ///// <summary>
        ///// contain the user selection
        ///// </summary>
        private uint _selectedChannel;

        /// <summary>
        /// contain the relevant data for the critom column
        /// </summary>
        public ObservableCollection<ValueAndDescriptionExportWizard<string>> AvailableCustomGroups { get; set; }

        /// <summary>
        /// contain the user selection
        /// </summary>
        private string _selectedCustomGroup;


        /// <summary>
        /// contain the relevant data for the base column
        /// </summary>
        public ObservableCollection<ValueAndDescriptionExportWizard<CalculationBase>> AvailableBases { get; set; }

        ///// <summary>
        ///// contain the user selection
        ///// </summary>
        protected CalculationBase? _selectedBase;


        /// <summary>
        /// contain the relevant data for the quntitis column
        /// </summary>
        public ObservableCollection<ValueAndDescriptionExportWizard<QuantityType>> AvailableQuantities { get; set; }


        ///// <summary>
        ///// contain the user selection
        ///// </summary>
        private QuantityType? _selectedQuantity;

        /// <summary>
        /// contain the relevant data for the networks column
        /// </summary>
        public ObservableCollection<ValueAndDescriptionExportWizard<uint>> AvailableNetworks { get; set; }

        /// <summary>
        /// contain the user selection
        /// </summary>
        private uint _selectedNetwork;

        /// <summary>
        /// contain the relevant data for the feeders column
        /// </summary>
        public ObservableCollection<ValueAndDescriptionExportWizard<uint>> AvailableFeeders { get; set; }

        /// <summary>
        /// contain the user selection
        /// </summary>
        private uint _selectedFeeder;

        /// <summary>
        /// contain the relevant data for the phases column
        /// </summary>
        public ObservableCollection<ValueAndDescriptionExportWizard<PhaseMeasurementEnum>> AvailablePhases { get; set; }

        /// <summary>
        /// Composite keys of the non-null tree items last passed to InitBaseParameters; its Count
        /// is the number of components that must report a network or feeder before that entry is
        /// enabled.
        /// </summary>
        protected HashSet<ComponentMeasurementPoint> _currentSelectedComponents;

        ///// <summary>
        ///// contain the user selection
        ///// </summary>
        private PhaseMeasurementEnum? _selectedPhase;

        /// <summary>
        /// Resolution type fixed at construction; GetDoDisplayPhaseColumn shows the phase column
        /// only for HighResolution or TrendAndHighResolutionInMultipleTables.
        /// </summary>
        private ParametersSelectionResolutionType _resolutionType;
        /// <summary>
        /// contain the relevant data for the harmonic column
        /// </summary>
        public ObservableCollection<OptionViewModel<HarmonicSelectionType>> HarmonicSelectionOptions { get; set; }

        /// <summary>
        /// Backing field for IsDisplayHarmonicColumn; DisplayHarmonicColumnForStandardParameters
        /// rewrites it every time a phase or channel change is evaluated, and every column reset
        /// sets it false.
        /// </summary>
        private bool _isDisplayHarmonicColumn  = false;
        /// <summary>
        /// contain the user selection
        /// </summary>
        private HarmonicSelectionType? _selectedHarmonicSelectionType;

        /// <summary>
        /// Search text for the group column; the watermark text doubles as the no-filter value, so
        /// FilteredAvailableParameters shows every group while it is in place.
        /// </summary>
        private String _filter;
        public String Filter
        {
            get { return _filter; }
            // Only FilteredAvailableParameters is notified here; the Filter notification itself is
            // raised by the validation and sort-type code when they rewrite or re-expose the text.
            set { _filter = value;
                RaisePropertyChanged("FilteredAvailableParameters");
            }
        }

        /// <summary>
        /// Pattern matching any character outside the printable ASCII range from space to tilde;
        /// ValidateFilter and ValidateFilterCustom delete every match.
        /// </summary>
        private const string NON_ASCII_CHARS_REX = @"[^ -~]";
        //max number of characters allowed in seach field
        private const int MAX_CHARS_ALLOWED_SEARCH_FIELD = 50;

        /// <summary>
        /// Search text for the custom-group column; works like Filter but feeds
        /// FilteredCustomGroups.
        /// </summary>
        private String _filterCustom;
        public String FilterCustom
        {
            get { return _filterCustom; }
            set
            {
                _filterCustom = value;
                RaisePropertyChanged("FilteredCustomGroups");
            }
        }
        /// <summary>
        /// Placeholder text; FilteredAvailableParameters compares Filter with it by exact,
        /// case-sensitive equality, so typing exactly this text shows the unfiltered list.
        /// </summary>
        public String FilterWatermark
        {
            get { return "Search..."; }
        }

        /// <summary>
        /// Placeholder for the custom-group search box, compared with FilterCustom the same way.
        /// </summary>
        public String FilterWatermarkCustom
        {
            get { return "Search..."; }
        }

        /// <summary>
        /// Only these property names get validation from the IDataErrorInfo indexer; any other name
        /// yields null without further checks.
        /// </summary>
        private static readonly string[] PropertiesToValidate = new string[] { "Filter", "FilterCustom", "HarmonicRange" };

        /// <summary>
        /// Localized messages with English fallbacks, read once per instance when the view model is
        /// constructed.
        /// </summary>
        private readonly string HARMONIC_RANGE_ERROR_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_HarmonicsInvalidRangeCaption", "Range must be a number or a range (e.g 0-25)");
        /// <summary>
        /// Range text written into HarmonicRange each time SetHarmonicOptionsToDefault runs, so
        /// every column reset also resets the typed range.
        /// </summary>
        private readonly string DEFAULT_HARMONIC_RANGE = "0-25";
        private readonly string HARMONIC_RANGE_EMPTY_ERROR = TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_HarmonicsEmptyRangeError", "Range can't be empty");
        private readonly string HARMONIC_RANGE_LOW_HIGH_ERROR = TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_HarmonicRangeLowHighError", "Low range value cannot be greater than high range value");
        private readonly string HARMONICS_MUST_BE_IN_RANGE = TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_HarmonicsMustBeInRange", "Harmonic must be in range");
        private readonly string HARMONICS_MORE_THAN_MAX_ALLOWED = TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_HarmonicsMoreThanMaxAllowed", "Maximum allowed harmonics is 511");
        /// <summary>
        /// Inclusive upper bound that ConvertStringToHarmonicNumber enforces when the range is
        /// expanded into parameters; ValidateHarmonicRange checks against _currentHarmonicMin and
        /// _currentHarmonicMax instead.
        /// </summary>
        private const int MAX_HARMONICS_ALLOWED = 512;

        private String _harmonicRange;
        /// <summary>
        /// Comma-separated list of single harmonics and low-high spans, such as "1,3-5"; raising
        /// the change notification is what prompts a validating binding to re-read the indexer, and
        /// that read is where IsValid is updated.
        /// </summary>
        public String HarmonicRange
        {
            get { return _harmonicRange; }
            set
            {
                _harmonicRange = value;
                RaisePropertyChanged("HarmonicRange");
            }
        }

        /// <summary>
        /// True until the HarmonicRange branch of GetValidationError reports a message; apart from
        /// the constructor, only that branch writes it in this class.
        /// </summary>
        public bool IsValid { get; set; } = true;

        /// <summary>
        /// contain the relevant data for the meas. categorys column
        /// </summary>
        public ObservableCollection<SelectedParameterViewModelData> SelectedParameters { get; set; }
        /// <summary>
        /// Custom-group entry of the sorting-type list, captured each time
        /// MeasurementParameterSortingTypes is read; UpdateCustomSortingTypeViewModel enables it
        /// only when the current components report at least one custom group.
        /// </summary>
        private MeasurementParameterSortingTypeViewModelCUI _customParametersSortingTypeViewModel;

        /// <summary>
        /// Resolution handed to every SelectedParameterViewModelData built in AddSelectedParameter;
        /// this class reads it but never assigns it.
        /// </summary>
        protected ResolutionTypeData _currenltySelectedResolution;

        /// <summary>
        /// Multi-selections behind the phase and channel columns; their CollectionChanged handlers
        /// reset and refill the base and quantity columns on each Add or Reset.
        /// </summary>
        public ObservableCollection<ValueAndDescriptionExportWizard<PhaseMeasurementEnum>> SelectedPhases { get; set; }
        public ObservableCollection<ValueAndDescriptionExportWizard<uint>> SelectedChannels { get; set; }

        /// <summary>
        /// Set by InitBaseParameters; when true, the group-column builders, the network column, the
        /// channel and network-feeder counts and SetSelectedParameterSortedByFeederNetwork read the
        /// auto-base containers, while the phase, channel, base and quantity lookups still read the
        /// regular ones.
        /// </summary>
        protected bool _isSetAutoBase;
        #endregion Members

        #region ctor

        /// <summary>
        /// Only stores references and prepares empty collections; no column is filled until
        /// InitBaseParameters or a sort-type change runs, because the selected components are not
        /// known yet.
        /// </summary>
        public SelectParametersViewModelExportDataBase(WizardDialogController wizardDialogController, ExportDataWizardDataSource exportDataWizardDataSource, ParametersSelectionResolutionType resolutionType) : base("")
        {
            _exportDataWizardDataSource = exportDataWizardDataSource;
            _resolutionType = resolutionType;

            AvailableParameters = new ObservableCollection<ValueAndDescriptionExportWizard<Group>>();
            AvailableChannels = new ObservableCollection<ValueAndDescriptionExportWizard<uint>>();
            AvailableCustomGroups = new ObservableCollection<ValueAndDescriptionExportWizard<string>>();
            AvailableBases = new ObservableCollection<ValueAndDescriptionExportWizard<CalculationBase>>();
            AvailableQuantities = new ObservableCollection<ValueAndDescriptionExportWizard<QuantityType>>();
            AvailableNetworks = new ObservableCollection<ValueAndDescriptionExportWizard<uint>>();
            AvailableFeeders = new ObservableCollection<ValueAndDescriptionExportWizard<uint>>();
            AvailablePhases = new ObservableCollection<ValueAndDescriptionExportWizard<PhaseMeasurementEnum>>();
            SelectedParameters = new ObservableCollection<SelectedParameterViewModelData>();
            SelectedPhases = new ObservableCollection<ValueAndDescriptionExportWizard<PhaseMeasurementEnum>>();
            // Handlers are attached before anything can be added, so every later Add or Clear on
            // the phase and channel lists resets the dependent columns.
            SelectedPhases.CollectionChanged += SelectedPhases_CollectionChanged;
            SelectedChannels = new ObservableCollection<ValueAndDescriptionExportWizard<uint>>();
            SelectedChannels.CollectionChanged += SelectedChannels_CollectionChanged;

            // Command carrying the chosen HarmonicSelectionType, possibly null;
            // SelectedHarmonicSelectionTypeCommandHandler stores it and lets the derived class
            // rebuild.
            SelectedHarmonicSelectionTypeCommand = new DelegateCommand<HarmonicSelectionType?>(SelectedHarmonicSelectionTypeCommandHandler);

            // Clearing only calls the overridable ClearSelectedParameters, which does nothing in
            // this class, so the effect depends entirely on the derived class.
            ClearAllItemsCommand = new DelegateCommand(() => ClearAllParametersForSelectedComponentsOnTree());

            //set the Watermark text
            Filter = FilterWatermark;
            FilterCustom = FilterWatermarkCustom;

            _currentSelectedComponents = new HashSet<ComponentMeasurementPoint>();

            // Assigned through the field rather than the property so that no column rebuild runs
            // before InitBaseParameters has supplied the selected components.
            _selectedMeasurementParameterSortingType = MeasurementParameterSortingType.ByNetworkFeeder;

            // Must run after the collections exist: it creates HarmonicSelectionOptions, which
            // SetHarmonicOptionsToDefault iterates and which every later column reset touches.
            InitHarmonicOptions();
            IsValid = true;
        }

        /// <summary>
        /// Keeps base, quantity and harmonic state in step with the channel multi-selection: each
        /// Add wipes them and, in channel sorting, rebuilds quantities from all selected channels;
        /// Remove, Replace and Move leave the columns as they were, and Reset only wipes them.
        /// </summary>
        private void SelectedChannels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AvailableBases.Clear();
                    AvailableQuantities.Clear();
                    SetHarmonicOptionsToDefault();
                    switch (this.SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.ByNetworkFeeder:
                        break;
                        case MeasurementParameterSortingType.ByChannel:
                        {
                            FillQuantityColumnSortedByChannel();
                        }
                        break;
                        default:
                            break;
                    }
                    // The harmonic check is not pure: it shows or hides the harmonic column and
                    // recomputes the harmonic bounds from the current channels. For a non-harmonic
                    // group the base is reset on the field, bypassing the SelectedBase setter, and
                    // the derived class reacts to the new channel set.
                    if (this.SelectedChannels.Count > 0 && !this.DisplayHarmonicColumnForStandardParameters(_selectedParameter.Value) && SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.ByChannel)
                    {
                        this._selectedBase = CalculationBase.None;
                        HandleSelectedChannelAction();
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    AvailableBases.Clear();
                    AvailableQuantities.Clear();
                    SetHarmonicOptionsToDefault();                   
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same contract as the channel handler, but for the phase multi-selection under
        /// network-feeder sorting; harmonic groups do not get a quantity column here.
        /// </summary>
        private void SelectedPhases_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AvailableBases.Clear();
                    AvailableQuantities.Clear();
                    SetHarmonicOptionsToDefault();
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.ByNetworkFeeder:
                            // Besides answering, this call toggles IsDisplayHarmonicColumn, which
                            // recalculates the harmonic bounds for the newly selected phases.
                            if(!this.DisplayHarmonicColumnForStandardParameters(_selectedParameter.Value))
                            {
                                FillQuantityColumnSortedByFeederNetwork();
                            }
                            break;
                        case MeasurementParameterSortingType.ByChannel:
                            break;
                        default:
                            break;
                    }
                    // Repeats the harmonic check, with the same side effect, before resetting the
                    // base on the field and letting the derived class react to the new phase set.
                    if (this.SelectedPhases.Count > 0 && !this.DisplayHarmonicColumnForStandardParameters(_selectedParameter.Value) && SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.ByNetworkFeeder)
                    {
                        this._selectedBase = CalculationBase.None;
                        HandleSelectedPhaseAction();
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    AvailableBases.Clear();
                    AvailableQuantities.Clear();
                    SetHarmonicOptionsToDefault();                    
                    break;
                default:
                    break;
            }
        }
        #endregion ctor

        #region Properties


        /// <summary>
        /// Computed from the current count; this class never raises a change notification for this
        /// name, so bindings see updates only when something else prompts a re-read.
        /// </summary>
        public bool IsSelectedParametersEmpty
        {
            get { return SelectedParameters.Count == 0; }
        }


        /// <summary>
        /// The setter raises a change notification; ClearPreviousUserSelections resets the value to
        /// true.
        /// </summary>
        public bool IsCurrentSelectedComponentsHasAtMostOneNetwork
        {
            get { return _isCurrentSelectedComponentsHasAtMostOneNetwork; }
            set
            {
                _isCurrentSelectedComponentsHasAtMostOneNetwork = value;
                RaisePropertyChanged("IsCurrentSelectedComponentsHasAtMostOneNetwork");
            }
        }

        /// <summary>
        /// Builds a new list on every read through the abstract CreateSortingTypesList; when the
        /// derived class reports a custom entry, it is remembered and its enabled state and display
        /// name are refreshed from the current custom-group count.
        /// </summary>
        public IEnumerable<MeasurementParameterSortingTypeViewModelCUI> MeasurementParameterSortingTypes
        {
            get
            {
                MeasurementParameterSortingTypeViewModelCUI customType;
                var retVal = CreateSortingTypesList(out customType);
                if (customType != null)
                {
                    _customParametersSortingTypeViewModel = customType;
                    UpdateCustomSortingTypeViewModel();
                }
                return retVal;
            }
        }

        /// <summary>
        /// Assigning rebuilds every column for the new mode, keeping already selected parameters,
        /// before the notifications go out, so the view re-reads filters and column visibility
        /// against freshly built data.
        /// </summary>
        public MeasurementParameterSortingType SelectedMeasurementParameterSortingType
        {
            get { return _selectedMeasurementParameterSortingType; }
            set
            {
                _selectedMeasurementParameterSortingType = value;
                SetDataAccordingMeasurementParameterSortingType();
                RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                RaisePropertyChanged("FilterWatermark");
                RaisePropertyChanged("FilterWatermarkCustom");
                RaisePropertyChanged("Filter");
                RaisePropertyChanged("FilterCustom");
                RaisePropertyChanged(nameof(DoDisplayPhaseColumn));
                RaisePropertyChanged(nameof(DoDisplaySinglePhaseColumn));
                RaisePropertyChanged(nameof(DoDisplayChannelsColumn));
                RaisePropertyChanged(nameof(DoDisplaySingleChannelColumn));
            }
        }

        /// <summary>
        /// Always false in this class; the empty private setter discards any assignment.
        /// </summary>
        public bool DoDisplaySingleChannelColumn
        {
            get
            {
                return false;
            }
            private set { }
        }

        /// <summary>
        /// True only in channel sorting; re-read after each sort-type change.
        /// </summary>
        public bool DoDisplayChannelsColumn
        {
            get
            {
                return SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.ByChannel;
            }
            private set { }
        }

        /// <summary>
        /// Delegates to the virtual GetDoDisplayPhaseColumn so derived classes can change the rule.
        /// </summary>
        public bool DoDisplayPhaseColumn
        {
            get
            {
                return GetDoDisplayPhaseColumn();               
            }

            private set { }
        }


        public bool DoDisplaySinglePhaseColumn
        {
            get
            {


                return GetDoDisplaySinglePhaseColumn();
                
            }
            private set { }
        }

        /// <summary>
        /// Always false here; DoDisplaySinglePhaseColumn reports this value.
        /// </summary>
        private bool GetDoDisplaySinglePhaseColumn()
        {
            return false;
        }

        /// <summary>
        /// contain the user selection
        /// </summary>
        public Group? SelectedParameter
        {
            get
            {
                return _selectedParameter;
            }
            // A non-null group refills the next column for the current mode: phases for
            // network-feeder, channels for channel sorting, nothing for other modes. Null clears
            // every column after it, including both multi-selections, and resets the harmonic
            // options.
            set
            {
                _selectedParameter = value;
                if (_selectedParameter != null)
                {
                    switch (this.SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.ByNetworkFeeder:
                                FillPhasesColumnSortedByFeederNetwork();
                            break;
                        case MeasurementParameterSortingType.ByChannel:
                            FillChannelsColumnSortedByChannel();
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    AvailableChannels.Clear();
                    AvailableBases.Clear();
                    AvailableQuantities.Clear();
                    SetHarmonicOptionsToDefault();
                    AvailablePhases.Clear();
                    SelectedPhases.Clear();
                    SelectedChannels.Clear();
                }
            }
        }


        /// <summary>
        /// With the watermark in place the whole column is returned sorted by description;
        /// otherwise only groups whose description contains the typed text, ignoring case, are kept
        /// and sorted. For example the text "volt" keeps a description "Voltage THD" but drops
        /// "Current".
        /// </summary>
        public IEnumerable<ValueAndDescriptionExportWizard<Group>> FilteredAvailableParameters
        {
            get
            {
                if (_filter.Equals(FilterWatermark))
                {
                    return new ObservableCollection<ValueAndDescriptionExportWizard<Group>>(AvailableParameters.OrderBy(i => i.Description));
                }
                return AvailableParameters.Where(param => param.Description.IndexOf(_filter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).OrderBy(i => i.Description).ToList();
            }
        }

        /// <summary>
        /// Single-channel selection; any chosen quantity is forgotten first. For a non-harmonic
        /// group in channel sorting the base is reset on the field and the derived class is told
        /// the channel changed; the harmonic check also recomputes the harmonic bounds.
        /// </summary>
        public uint SelectedChannel
        {
            get
            {
                return _selectedChannel;
            }
            set
            {
                _selectedChannel = value;

                this._selectedQuantity = null;
                if (!this.DisplayHarmonicColumnForStandardParameters(_selectedParameter.Value) && SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.ByChannel)
                {
                    this._selectedBase = CalculationBase.None;
                    HandleSelectedChannelAction();
                }
            }
        }

        /// <summary>
        /// In network-feeder sorting a new network refills the feeder column, which may auto-select
        /// a lone feeder and build the parameter column; other modes only store the value.
        /// </summary>
        public uint SelectedNetwork
        {
            get
            {
                return _selectedNetwork;
            }
            set
            {
                _selectedNetwork = value;
                switch (this.SelectedMeasurementParameterSortingType)
                {
                    case MeasurementParameterSortingType.ByNetworkFeeder:
                        FillFeederColumnSortedByNetworkFeeder();                        
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// In network-feeder sorting a new feeder rebuilds the parameter column and clears phases,
        /// bases, quantities and both multi-selections; other modes only store the value.
        /// </summary>
        public uint SelectedFeeder
        {
            get { return _selectedFeeder; }
            set
            {
                _selectedFeeder = value;
                switch (SelectedMeasurementParameterSortingType)
                {
                    case MeasurementParameterSortingType.ByNetworkFeeder:
                        BuildAvailableParametersSortedByNetworkFeeder();                        
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// False only after FillFeederColumnSortedByNetworkFeeder found two or more feeders for the
        /// chosen network.
        /// </summary>
        public bool IsCurrentSelectedComponentsHasAtMostOneFeeder
        {
            get { return _isCurrentSelectedComponentsHasAtMostOneFeeder; }
            set
            {
                _isCurrentSelectedComponentsHasAtMostOneFeeder = value;
                RaisePropertyChanged("IsCurrentSelectedComponentsHasAtMostOneFeeder");
            }
        }

        public PhaseMeasurementEnum? SelectedPhase
        {
            get
            {
                return _selectedPhase;
            }
            // Single-phase selection: the quantity is forgotten, and for a non-null phase with a
            // non-harmonic group in network-feeder sorting the base is reset on the field and
            // HandleSelectedPhaseAction runs. A null phase skips the harmonic check, so the
            // harmonic column keeps its state.
            set
            {
                _selectedPhase = value;
                this._selectedQuantity = null;
                if (_selectedPhase != null && !this.DisplayHarmonicColumnForStandardParameters(_selectedParameter.Value))
                {
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.ByNetworkFeeder:
                            {
                                this._selectedBase = CalculationBase.None;
                                HandleSelectedPhaseAction();
                            }
                            break;
                        case MeasurementParameterSortingType.ByChannel:
                            break;
                        default:
                            break;
                    }
                }
            }
        }


        public bool IsDisplayHarmonicColumn
        {
            get
            {
                return _isDisplayHarmonicColumn;
            }
            // Setting true narrows _currentHarmonicMin and _currentHarmonicMax to what the current
            // selection supports; setting false restores 0 and 1023. The bounds are recomputed on
            // every assignment, even when the value does not change.
            set
            {
                _isDisplayHarmonicColumn = value;
                RaisePropertyChanged("IsDisplayHarmonicColumn");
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
        /// Intersects the ranges reported for every container and every selected phase or channel:
        /// the largest minimum and the smallest maximum win. For example reports of 1-50 and 0-63
        /// give 1-50. With nothing selected, or in custom sorting, the result stays 0-1023. Reports
        /// such as 10-20 and 30-40 give min 30 and max 20, after which every harmonic fails
        /// validation.
        /// </summary>
        private void GetHarmonicMinMaxForCurrentSelection(out int min, out int max)
        {
            min = DEFAULT_MIN_HARMONIC_RANGE;
            max = DEFAULT_MAX_HARMONIC_RANGE;
            switch (this._selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.ByNetworkFeeder:
                    foreach (var componentAvailableParametersData in this.GetAvailableParametersContainersForCurrentSelectedComponents())
                    {
                        foreach (var valueAndDescriptionExportWizard in SelectedPhases)
                        {
                            var tmpMin = 0;
                            var tmpMax = 0;
                            componentAvailableParametersData.GetNetworkFeederHarmonicParameterMinMaxRange(this._selectedParameter.Value, valueAndDescriptionExportWizard.Value, out tmpMin, out tmpMax);
                            if(tmpMin > min)
                            {
                                min = tmpMin;
                            }

                            if(tmpMax < max)
                            {
                                max = tmpMax;
                            }
                        }
                    }
                    break;
                case MeasurementParameterSortingType.ByChannel:
                    foreach (var componentAvailableParametersData in this.GetAvailableParametersContainersForCurrentSelectedComponents())
                    {
                        foreach (var valueAndDescriptionExportWizard in SelectedChannels)
                        {
                            var tmpMin = 0;
                            var tmpMax = 0;
                            // Channel ranges are looked up with both the channel number and its
                            // description.
                            componentAvailableParametersData.GetChannelHarmonicParameterMinMaxRange(this._selectedParameter.Value, valueAndDescriptionExportWizard.Value, valueAndDescriptionExportWizard.Description, out tmpMin, out tmpMax);
                            if (tmpMin > min)
                            {
                                min = tmpMin;
                            }

                            if (tmpMax < max)
                            {
                                max = tmpMax;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public DelegateCommand<HarmonicSelectionType?> SelectedHarmonicSelectionTypeCommand { get; private set; }

        /// <summary>
        /// contain the user selection
        /// </summary>
        public string SelectedCustomGroup
        {
            get
            {
                return _selectedCustomGroup;
            }
            // The quantity is forgotten; in custom sorting a non-empty group resets the base on
            // the field and passes control to HandleSelectedCustomParamAction, while a null or
            // empty group is only stored.
            set
            {
                _selectedCustomGroup = value;

                this._selectedQuantity = null;
                if (!string.IsNullOrEmpty(_selectedCustomGroup) && this.SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.ByAdditional)
                {
                    this._selectedBase = CalculationBase.None;
                    HandleSelectedCustomParamAction();
                }
            }
        }
        /// <summary>
        /// With the watermark in place the live AvailableCustomGroups collection is returned as is;
        /// otherwise a filtered copy. Neither branch sorts, so groups appear in the order they were
        /// added.
        /// </summary>
        public IEnumerable<ValueAndDescriptionExportWizard<string>> FilteredCustomGroups
        {
            get
            {
                if (_filterCustom.Equals(FilterWatermarkCustom))
                {
                    return AvailableCustomGroups;
                }
                return AvailableCustomGroups.Where(param => param.Description.IndexOf(_filterCustom.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }

        /// <summary>
        /// contain the user selection
        /// </summary>
        public CalculationBase? SelectedBase
        {
            get
            {
                return _selectedBase;
            }
            // A non-null base drives the next step: channel and custom sorting refill the quantity
            // column, network-feeder sorting goes straight to building parameters from the
            // selected phases. Code that only wants to record a base, such as the selection
            // handlers, writes _selectedBase directly to avoid these side effects.
            set
            {
                _selectedBase = value;
                if (_selectedBase != null)
                {
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        default:
                            return;
                        case MeasurementParameterSortingType.ByChannel:
                            FillQuantityColumnSortedByChannel();
                            break;
                        case MeasurementParameterSortingType.ByNetworkFeeder:
                            SetSelectedParameterSortedByFeederNetwork();                            
                            break;
                        case MeasurementParameterSortingType.ByAdditional:
                            FillQuantityColumnSortedByCustom();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// contain the user selection
        /// </summary>
        public QuantityType? SelectedQuantity
        {
            get
            {
                return _selectedQuantity;
            }
            // A non-null quantity is the last choice in each chain and immediately turns the
            // current selection into parameters; null only clears the stored value.
            set
            {
                _selectedQuantity = value;
                if (_selectedQuantity != null)
                {
                    SetSelectedParameter();
                }
            }
        }

        /// <summary>
        /// Dispatches by sort mode; other modes such as All add nothing.
        /// </summary>
        private void SetSelectedParameter()
        {
            switch (SelectedMeasurementParameterSortingType)
            {
                default:
                    return;
                case MeasurementParameterSortingType.ByChannel:
                    SetSelectedParameterSortedByChannel();
                    break;
                case MeasurementParameterSortingType.ByNetworkFeeder:
                        SetSelectedParameterSortedByFeederNetwork();
                    break;
                case MeasurementParameterSortingType.ByAdditional:
                    SetSelectedParametersSortedByCustom();
                    break;
            }
        }

        public DelegateCommand ClearAllItemsCommand { get; private set; }

        #endregion Properties

        #region public methods

        /// <summary>
        /// Duplicates are detected in IsSelectedParameterContainsKey only against what this
        /// returns, so it should cover every parameter passed to AddSelectedMeasurementParameter.
        /// </summary>
        public abstract List<MeasurementParameterBase> GetSelectedParameters();
        /// <summary>
        /// Called after the phase selection changes for a non-harmonic group or a harmonic option
        /// is picked in network-feeder sorting, with _selectedBase already set to None.
        /// </summary>
        protected abstract void HandleSelectedPhaseAction();
        /// <summary>
        /// Channel counterpart, called from the channel selection handlers and from the harmonic
        /// command under channel sorting, also with _selectedBase set to None.
        /// </summary>
        protected abstract void HandleSelectedChannelAction();

        /// <summary>
        /// Called after a non-empty custom group is chosen or a harmonic option is picked in custom
        /// sorting, with _selectedBase set to None.
        /// </summary>
        protected abstract void HandleSelectedCustomParamAction();
        /// <summary>
        /// Returns the sorting-type entries and, through the out argument, the entry for custom
        /// groups, or null when there is none.
        /// </summary>
        protected abstract IEnumerable<MeasurementParameterSortingTypeViewModelCUI> CreateSortingTypesList(out MeasurementParameterSortingTypeViewModelCUI customType);

        /// <summary>
        /// Receives a clone of the parameter together with the row that AddSelectedParameter adds
        /// to SelectedParameters right afterwards.
        /// </summary>
        protected abstract void AddSelectedMeasurementParameter(MeasurementParameterBase clonedParam, SelectedParameterViewModelData paramVM);

        /// <summary>
        /// Passed as the removal callback to every SelectedParameterViewModelData this class
        /// creates.
        /// </summary>
        protected abstract void UnselectParameter(MeasurementParameterBase paramWithQuantity, ResolutionTypeData resolution);

        public abstract Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> GetSelectedParametrsAndResolutions();

        /// <summary>
        /// Initial the base class parameters
        /// </summary>
        public void InitBaseParameters(HashSet<ComponentTreeItemViewModelCUI> selectedComponents, bool setAutoBase, HashSet<MeasurementParameterBase> selectedParameters = null)
        {
            // Entry point after construction: records the auto-base choice and replaces the
            // component set, then rebuilds the columns for the current sort mode.
            _isSetAutoBase = setAutoBase;
            var notNullSelectedComponents = new HashSet<ComponentMeasurementPoint>();
            // Cleared rather than replaced, so the same set instance stays in use; null tree items
            // are skipped and items with equal composite keys collapse into one entry.
            _currentSelectedComponents.Clear();
            foreach (var item in selectedComponents)
            {
                if (item != null)
                {
                    notNullSelectedComponents.Add(item.GetComponentCompositeKey());
                    _currentSelectedComponents.Add(item.GetComponentCompositeKey());
                }
            }
            // Uses ClearPreviousUserSelections(false), so parameters selected earlier survive a
            // re-initialization.
            SetDataAccordingMeasurementParameterSortingType();
            // Preselected parameters go through AddSelectedParameter one by one, so duplicates are
            // dropped and each gets its own row; a single SelectedParameters notification follows.
            if (selectedParameters != null && selectedParameters.Count > 0)
            {
                foreach (var item in selectedParameters)
                {
                    AddSelectedParameter(item);
                }
                RaisePropertyChanged("SelectedParameters");
            }
        }

        /// <summary>
        /// Sum of the distinct channel groups, distinct network-feeder groups and distinct custom
        /// group names, regardless of the current sort mode; a group offered in both channel and
        /// network-feeder form is counted twice.
        /// </summary>
        public int AvailableParametersCount()
        {
            int countParams = 0;
            countParams += CountAvailableParametersSortedByChannel();
            countParams += CountAvailableParametersSortedByNetworkFeeder();
            countParams += CountAvailableParametersSortedByCustom();
            return countParams;
        }

        /// <summary>
        /// Two switches together keep every group except PowerPQ2 and PowerPQ3: the first marks all
        /// groups valid except RMSV, RMSA, PowerPQ1, PowerPQ2 and PowerPQ3, the second marks RMSV,
        /// RMSA and PowerPQ1 valid again. For example the groups RMSV, PowerPQ2, RMSV and X count
        /// as 2.
        /// </summary>
        protected virtual int CountAvailableParametersSortedByChannel()
        {
            var availableParametersData = _isSetAutoBase ? GetAvailableParametersBaseAutoContainersForCurrentSelectedComponents() : GetAvailableParametersContainersForCurrentSelectedComponents();
            var groups = new List<Group>();
            foreach (var componentAvailableParametersData in availableParametersData)
            {
                var param = componentAvailableParametersData.GetSupportedChannelParametersGroups();
                if (param != null)
                {
                    groups = groups.Concat(param).ToList();
                }
            }

            var groupKeys = new Dictionary<Group, int>();
            foreach (var group in groups)
            {
                var valid = false;
                switch (group)
                {
                    case Group.RMSV:
                        break;
                    case Group.RMSA:
                        break;
                    default:
                        switch (group)
                        {
                            case Group.PowerPQ1:
                                break;
                            case Group.PowerPQ2:
                                break;
                            default:
                                if (group != Group.PowerPQ3)
                                {
                                    valid = true;
                                }
                                break;
                        }
                        break;
                }

                switch (group)
                {
                    case Group.RMSV:
                    case Group.RMSA:
                    case Group.PowerPQ1:
                        valid = true;
                        break;
                }

                if (!valid)
                {
                    continue;
                }

                // Only the number of keys is used, so the per-group tallies do not affect the
                // result.
                if (groupKeys.ContainsKey(group))
                {
                    groupKeys[group] = groupKeys[group] + 1;
                }
                else
                {
                    groupKeys[group] = 1;
                }
            }

            return groupKeys.Count;
        }

        /// <summary>
        /// Same counting scheme for network-feeder groups; the net rule drops only
        /// PeriodIEC6100043, MTRMSA and MTRMSV.
        /// </summary>
        protected virtual int CountAvailableParametersSortedByNetworkFeeder()
        {
            var availableParametersData = _isSetAutoBase ? GetAvailableParametersBaseAutoContainersForCurrentSelectedComponents() : GetAvailableParametersContainersForCurrentSelectedComponents();
            var groups = new List<Group>();
            foreach (var componentAvailableParametersData in availableParametersData)
            {
                var param = componentAvailableParametersData.GetSupportednetworkFeederParametersGroups();
                if (param != null)
                {
                    groups = groups.Concat(param).ToList();
                }
            }

            var groupKeys = new Dictionary<Group, int>();
            foreach (var group in groups)
            {
                var valid = false;
                switch (group)
                {
                    case Group.RMSV:
                        break;
                    case Group.RMSA:
                        break;
                    default:
                        switch (group)
                        {
                            case Group.PowerPQ1:
                                break;
                            case Group.PeriodIEC6100043:
                                break;
                            case Group.MTRMSA:
                                break;
                            case Group.MTRMSV:
                                break;
                            default:
                                valid = true;
                                break;
                        }
                        break;
                }

                switch (group)
                {
                    case Group.RMSV:
                    case Group.RMSA:
                    case Group.PowerPQ1:
                        valid = true;
                        break;
                }


                if (!valid)
                {
                    continue;
                }

                if (groupKeys.ContainsKey(group))
                {
                    groupKeys[group] = groupKeys[group] + 1;
                }
                else
                {
                    groupKeys[group] = 1;
                }
            }

            return groupKeys.Count;
        }

        /// <summary>
        /// Distinct custom group names across the regular containers; the auto-base setting is not
        /// consulted, and null lists add nothing, so no components gives 0.
        /// </summary>
        private int CountAvailableParametersSortedByCustom()
        {
            IEnumerable<string> customGroups = new List<string>();
            foreach (var componentAvailableParametersData in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var customs = componentAvailableParametersData.GetSupportedCustomParametersGroupNames();
                if (customs != null)
                {
                    customGroups = customGroups.Concat(customs);
                }
            }

            var groupCounter = new Dictionary<string, int>();
            foreach (var group in customGroups)
            {
                if (groupCounter.ContainsKey(group))
                {
                    groupCounter[group] = groupCounter[group] + 1;
                }
                else
                {
                    groupCounter[group] = 1;
                }
            }
            return groupCounter.Count;
        }

        /// <summary>
        /// Builds entire meas. parameters according to the user selections
        /// </summary>
        public void BuildAvailableParameters()
        {
            // Unlike a sort-type change, this also clears the already selected parameters through
            // ClearSelectedParameters.
            ClearPreviousUserSelections(true);

            switch (this._selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.ByChannel:
                    BuildAvailableParametersSortedByChannel();
                    break;
                // Network-feeder mode here builds the group column directly from all groups
                // instead of starting at the network column as
                // SetDataAccordingMeasurementParameterSortingType does.
                case MeasurementParameterSortingType.ByNetworkFeeder:
                    BuildAvailableParametersSortedByNetworkFeeder();
                    break;
                case MeasurementParameterSortingType.ByAdditional:
                    BuidAvailableParametersSortedByCustom();
                    break;
                // All and any unknown mode have no column chain and throw NotSupportedException
                // with a localized message.
                case MeasurementParameterSortingType.All:
                default:
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_SortingTypeNotSupported", "Sorting type not supported"));
            }
        }

        /// <summary>
        /// Derived class can overide the logice , but the main logic will be the same
        /// </summary>
        public virtual bool GetDoDisplayPhaseColumn()
        {
            // The phase column appears only in network-feeder sorting and only for HighResolution
            // or TrendAndHighResolutionInMultipleTables.
            return SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.ByNetworkFeeder && (_resolutionType == ParametersSelectionResolutionType.HighResolution || this._resolutionType == ParametersSelectionResolutionType.TrendAndHighResolutionInMultipleTables);
        }

        /// <summary>
        /// Clears AvailableQuantities as a side effect and returns a lazily concatenated sequence
        /// of every container's quantities for the given network, feeder, group, phase and base;
        /// duplicates are kept and nothing is added back to the column.
        /// </summary>
        private IEnumerable<QuantityType> GetAvailableQuantities(uint network, uint feeder, Group param, PhaseMeasurementEnum phase, CalculationBase selectedBase)
        {
            AvailableQuantities.Clear();
            IEnumerable<QuantityType> quantitiesForAllSelection = new List<QuantityType>();
            foreach (var componentAvailableParametersData in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var quantities = componentAvailableParametersData.GetSupportedNetworkFeederParametersQuantities(network, feeder, param, phase, selectedBase);
                if (quantities != null)
                {
                    quantitiesForAllSelection = quantitiesForAllSelection.Concat(quantities);
                }
            }
            return quantitiesForAllSelection;
        }

        /// <summary>
        /// Read from the data source on every call, so results follow whatever the data source
        /// holds at that moment.
        /// </summary>
        public IEnumerable<ComponentAvailableParametersContainerData> GetAvailableParametersContainersForCurrentSelectedComponents()
        {
            return _exportDataWizardDataSource.SelectedComponentsAvailableParameters;
        }

        /// <summary>
        /// Auto-base variant of the same lookup, used where _isSetAutoBase is true.
        /// </summary>
        public IEnumerable<ComponentAvailableParametersContainerData> GetAvailableParametersBaseAutoContainersForCurrentSelectedComponents()
        {
            return _exportDataWizardDataSource.SelectedComponentsAvailableParametersAutoBase;
        }

        #endregion public methods

        #region Private Methods

        /// <summary>
        /// Empties every column and both multi-selections; the multi-selection Clear calls raise
        /// Reset events that wipe bases and quantities again, which is harmless. The single-value
        /// choices (group, network, feeder, channel, phase, base, quantity) keep their stored
        /// values, and both flags return to true.
        /// </summary>
        protected virtual void ClearPreviousUserSelections(bool doNeedToClearSelectedParameters)
        {
            AvailableParameters.Clear();
            AvailableChannels.Clear();
            AvailableBases.Clear();
            AvailableQuantities.Clear();
            AvailableNetworks.Clear();
            AvailableFeeders.Clear();
            AvailablePhases.Clear();
            SetHarmonicOptionsToDefault();
            AvailableCustomGroups.Clear();
            SelectedPhases.Clear();
            SelectedChannels.Clear();
            if (doNeedToClearSelectedParameters)
            {
                ClearSelectedParameters();
            }
            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
            IsCurrentSelectedComponentsHasAtMostOneNetwork = true;
        }

        /// <summary>
        /// Does nothing in this class; the clear-all command and BuildAvailableParameters reach the
        /// stored selection only through an override.
        /// </summary>
        protected virtual void ClearSelectedParameters()
        {
        }

        /// <summary>
        /// Fills the group column for channel sorting without clearing it first, so callers clear
        /// it beforehand. Without waveform only groups other than RMSV, RMSA and PowerPQ1 are
        /// listed; with waveform only those three.
        /// </summary>
        protected virtual void BuildAvailableParametersSortedByChannel(bool displayWaveform = false)
        {
            var availableParametersData = _isSetAutoBase ? GetAvailableParametersBaseAutoContainersForCurrentSelectedComponents() : GetAvailableParametersContainersForCurrentSelectedComponents();
            var groups = new List<Group>();
            foreach (var componentAvailableParametersData in availableParametersData)
            {
                var param = componentAvailableParametersData.GetSupportedChannelParametersGroups();
                if (param != null)
                {
                    // Materialized per container with ToList, so each step copies all groups
                    // gathered so far.
                    groups = groups.Concat(param).ToList();
                }
            }

            var groupKeys = new Dictionary<Group, int>();
            foreach (var group in groups)
            {
                var valid = false;
                if (!displayWaveform && group != Group.RMSV && group != Group.RMSA && group != Group.PowerPQ1)
                {
                    valid = true;
                }

                if (displayWaveform)
                {
                    switch (group)
                    {
                        case Group.RMSV:
                            break;
                        case Group.RMSA:
                            break;
                        default:
                            if (group != Group.PowerPQ1)
                            {
                                // In waveform mode any group other than RMSV, RMSA and PowerPQ1
                                // skips straight to the next group.
                                continue;
                            }
                            break;
                    }

                    valid = true;
                }

                if (!valid)
                {
                    continue;
                }

                if (groupKeys.ContainsKey(group))
                {
                    groupKeys[group] = groupKeys[group] + 1;
                }
                else
                {
                    groupKeys[group] = 1;
                }
            }

            // Each distinct group becomes one enabled entry; the view sees them sorted by
            // description through FilteredAvailableParameters.
            foreach (var group in groupKeys.Keys)
            {
                var param = new ValueAndDescriptionExportWizard<Group>();
                param.Value = group;
                param.Description = group.Description();
                param.IsEnabled = true;
                this.AvailableParameters.Add(param);
            }
        }

        /// <summary>
        /// Collects the channel number and description pairs offered for the group by all regular
        /// containers; Tuple equality compares both items, so one channel number with two different
        /// descriptions yields two entries. Each channel parameter row receives this list.
        /// </summary>
        protected List<Tuple<uint, string>> GetChannelsWithDescriptionsList(Group paramGroup)
        {
            var channelsWithDesc = new List<Tuple<uint, string>>();
            IEnumerable<Tuple<uint, string>> channelsForAllSelection = new List<Tuple<uint, string>>();

            foreach (var componentAvailableParametersData in this.GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var channels = componentAvailableParametersData.GetSupportedChannelParametersByGroup(paramGroup);
                if (channels != null)
                {
                    channelsForAllSelection = channelsForAllSelection.Concat(channels);
                }
            }

            var channelKeys = new Dictionary<Tuple<uint, string>, int>();
            foreach (var channel in channelsForAllSelection)
            {
                if (channelKeys.ContainsKey(channel))
                {
                    channelKeys[channel] = channelKeys[channel] + 1;
                }
                else
                {
                    channelKeys[channel] = 1;
                }
            }

            foreach (var channel in channelKeys.Keys)
            {
                channelsWithDesc.Add(channel);
            }

            return channelsWithDesc;
        }

        /// <summary>
        /// Fill the channels column sorted by chennal , and clear the follow columns related data
        /// </summary>
        private void FillChannelsColumnSortedByChannel()
        {
            // Clears the channel column and everything after it, then lists each channel number
            // offered for the selected group once, in ascending order. For example reports
            // (3,"A"), (1,"B") and (3,"C") give channels 1 and 3.
            AvailableChannels.Clear();
            AvailableBases.Clear();
            AvailableQuantities.Clear();
            SetHarmonicOptionsToDefault();

            IEnumerable<Tuple<uint, string>> channelsForAllSelection = new List<Tuple<uint, string>>();
            List<Tuple<uint, string>> channelsWithDesc;

            foreach (var componentAvailableParametersData in this.GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var channels = componentAvailableParametersData.GetSupportedChannelParametersByGroup(this._selectedParameter.Value);
                if (channels != null)
                {
                    channelsForAllSelection = channelsForAllSelection.Concat(channels);
                }
            }

            channelsWithDesc = new List<Tuple<uint, string>>();
            if (channelsForAllSelection != null && channelsForAllSelection.Count() > 0)
            {
                foreach (var channelWithDesc in channelsForAllSelection)
                {
                    // The first description seen for a channel number wins; later pairs with the
                    // same number are skipped.
                    if (channelsWithDesc.FirstOrDefault(x => x.Item1 == channelWithDesc.Item1) == null)
                    {
                        channelsWithDesc.Add(channelWithDesc);
                    }
                }
                channelsForAllSelection = channelsWithDesc;
            }

            // Every tuple is already unique after the step above, so each key ends with a count of
            // 1.
            var channelKeys = new Dictionary<Tuple<uint, string>, int>();
            foreach (var channel in channelsForAllSelection)
            {
                if (channelKeys.ContainsKey(channel))
                {
                    channelKeys[channel] = channelKeys[channel] + 1;
                }
                else
                {
                    channelKeys[channel] = 1;
                }
            }

            var sortChannels = new List<Tuple<uint, string>>(channelKeys.Keys);
            sortChannels.Sort(delegate (Tuple<uint, string> x, Tuple<uint, string> y)
            {
                return x.Item1.CompareTo(y.Item1);
            });

            foreach (var channel in sortChannels)
            {

                var val = new ValueAndDescriptionExportWizard<uint>();
                val.Value = channel.Item1;
                // The entry shows the number as text; the description carried by the container is
                // not kept in the column.
                val.Description = channel.Item1.ToString();
                val.IsEnabled = true;
                this.AvailableChannels.Add(val);
            }
        }

        /// <summary>
        /// Returns the description of the first listed channel with that number, which is the
        /// number as text, or an empty string when the channel is not listed.
        /// </summary>
        private string GetChannelDescriptionById(uint channelNum)
        {
            foreach (var chn in this.AvailableChannels)
            {
                if (chn.Value == channelNum)
                {
                    return chn.Description;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Set the user selection into a MeasurementParameter object that will be added to the SelectedParameters list
        /// for each selected channel it will build a MeasurementParameter
        /// </summary>
        protected void SetSelectedParameterSortedByChannel()
        {
            // Builds one parameter per selected channel, taking it from the first container that
            // has that channel in the selected group. The quantity maps MinMax to MIN_MAX, Avg to
            // AGGREGATED and anything else, including null, to ALL; the chosen base is not used
            // here.
            var availableParametersData = GetAvailableParametersContainersForCurrentSelectedComponents().ToList();
            ComponentAvailableParametersContainerData availableParameterDataByCurrentSelection;
            MeasurementParameterBase param = null;

            foreach (var selectedChannel in this.SelectedChannels)
            {
                availableParameterDataByCurrentSelection = availableParametersData.FirstOrDefault(x => x != null && x.IsChannelExistInGroup((Group)this._selectedParameter, selectedChannel.Value));
                switch (this._selectedQuantity)
                {
                    case QuantityType.MinMax:
                        // The channel's description travels with the parameter along with its
                        // number.
                        param = availableParameterDataByCurrentSelection.GetSelectedChannelParameter((Group)this._selectedParameter, selectedChannel.Value, selectedChannel.Description, QuantityEnum.MIN_MAX);
                        break;
                    case QuantityType.Avg:
                        param = availableParameterDataByCurrentSelection.GetSelectedChannelParameter((Group)this._selectedParameter, selectedChannel.Value, selectedChannel.Description, QuantityEnum.AGGREGATED);
                        break;
                    default:
                        param = availableParameterDataByCurrentSelection.GetSelectedChannelParameter((Group)this._selectedParameter, selectedChannel.Value, selectedChannel.Description, QuantityEnum.ALL);
                        break;
                }

                AddSelectedParameters(param);
            }
        }

        /// <summary>
        /// Fill the Based On column sorted by the selected channel
        /// </summary>
        private void FillBasedOnColumnSortedByChannel()
        {
            // Lists the distinct bases offered for the selected group and the single-value
            // SelectedChannel, not the multi-selection, clearing the quantity column first because
            // it depends on the base.
            AvailableBases.Clear();
            AvailableQuantities.Clear();
            IEnumerable<CalculationBase> basesForAllSelection = new List<CalculationBase>();
            foreach (var componentAvailableParametersData in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var bases = componentAvailableParametersData.GetSupportedChannelParametersBases((Group)this._selectedParameter, this._selectedChannel);
                if (bases != null)
                {
                    basesForAllSelection = basesForAllSelection.Concat(bases);
                }
            }

            var baseKeys = new Dictionary<CalculationBase, int>();
            foreach (var basetype in basesForAllSelection)
            {
                if (baseKeys.ContainsKey(basetype))
                {
                    baseKeys[basetype] = baseKeys[basetype] + 1;
                }
                else
                {
                    baseKeys[basetype] = 1;
                }
            }

            foreach (var basetype in baseKeys.Keys)
            {
                var val = new ValueAndDescriptionExportWizard<CalculationBase>();
                val.Value = basetype;
                val.Description = basetype.Description();
                val.IsEnabled = true;
                this.AvailableBases.Add(val);
            }
        }

        /// <summary>
        /// Fill the Qunetom column sorted by the selected channel
        /// </summary>
        protected void FillQuantityColumnSortedByChannel()
        {
            // Union of the quantities every container offers for each selected channel of the
            // selected group, each listed once; with no selected channels the column stays empty.
            AvailableQuantities.Clear();
            IEnumerable<QuantityType> quantitiesForAllSelection = new List<QuantityType>();
            foreach (var selectedChannel in this.SelectedChannels)
            {
                foreach (var componentAvailableParametersData in GetAvailableParametersContainersForCurrentSelectedComponents())
                {
                    var quantities = componentAvailableParametersData.GetSuppoterChannelParametersQuantityTypes((Group)this._selectedParameter, selectedChannel.Value);
                    if (quantities != null)
                    {
                        quantitiesForAllSelection = quantitiesForAllSelection.Concat(quantities);
                    }
                }
            }

            var quantityKeys = new Dictionary<QuantityType, int>();
            foreach (var quantitytype in quantitiesForAllSelection)
            {
                if (quantityKeys.ContainsKey(quantitytype))
                {
                    quantityKeys[quantitytype] = quantityKeys[quantitytype] + 1;
                }
                else
                {
                    quantityKeys[quantitytype] = 1;
                }
            }

            foreach (var quantitytype in quantityKeys.Keys)
            {
                var val = new ValueAndDescriptionExportWizard<QuantityType>();
                val.Value = quantitytype;
                val.Description = quantitytype.Description();
                val.IsEnabled = true;
                this.AvailableQuantities.Add(val);
            }
        }

        /// <summary>
        /// Fill the Network column sorted by the netowkr id
        /// </summary>
        private void FillNetworkColumnSortedByNetworkFeeder()
        {
            // Lists each network number reported by the selected components; an entry is enabled
            // only when its occurrence count equals the number of selected components, e.g. with 3
            // components a network reported by all 3 is enabled and one reported by 2 is shown but
            // disabled. Occurrences are counted, so a container reporting a number twice counts
            // twice.
            var availableParametersData = _isSetAutoBase ? GetAvailableParametersBaseAutoContainersForCurrentSelectedComponents() : GetAvailableParametersContainersForCurrentSelectedComponents();
            IEnumerable<uint> networksForAllSelection = new List<uint>();
            foreach (var componentAvailableParametersData in availableParametersData)
            {
                var networks = componentAvailableParametersData.GetSupportedNetworkFeederParametersNetworkNumbers();
                if (networks != null)
                {
                    networksForAllSelection = networksForAllSelection.Concat(networks);
                }
            }

            var networkKeys = new Dictionary<uint, int>();
            foreach (var network in networksForAllSelection)
            {
                if (networkKeys.ContainsKey(network))
                {
                    networkKeys[network] = networkKeys[network] + 1;
                }
                else
                {
                    networkKeys[network] = 1;
                }
            }

            foreach (var network in networkKeys.Keys)
            {
                var val = new ValueAndDescriptionExportWizard<uint>();
                val.Value = network;
                val.Description = "Network " + network;
                val.IsEnabled = networkKeys[network] == this._currentSelectedComponents.Count;
                this.AvailableNetworks.Add(val);
                // The group column is rebuilt once per listed network, each rebuild clearing the
                // previous one, so the end result equals one build; with no networks the group
                // column is not built.
                BuildAvailableParametersSortedByNetworkFeeder();
            }
        }

        /// <summary>
        /// Fill the Feeder column sorted by netowkr/feeder id,
        /// clear the slection in the column and the rwlated one at morder to force the user to select each of them
        /// </summary>
        private void FillFeederColumnSortedByNetworkFeeder()
        {
            // Clears the feeder column and every later column before listing the feeders of
            // _selectedNetwork.
            AvailableFeeders.Clear();
            AvailableParameters.Clear();
            AvailablePhases.Clear();
            AvailableBases.Clear();
            AvailableQuantities.Clear();
            SetHarmonicOptionsToDefault();

            IEnumerable<uint> feedersForAllSelection = new List<uint>();
            foreach (var componentAvailableParametersData in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var feeders = componentAvailableParametersData.GetSupportedNetworkFeederParametersFeederNumbers(this._selectedNetwork);
                if (feeders != null)
                {
                    feedersForAllSelection = feedersForAllSelection.Concat(feeders);
                }
            }

            var feederKeys = new Dictionary<uint, int>();
            foreach (var feeder in feedersForAllSelection)
            {
                if (feederKeys.ContainsKey(feeder))
                {
                    feederKeys[feeder] = feederKeys[feeder] + 1;
                }
                else
                {
                    feederKeys[feeder] = 1;
                }
            }

            foreach (var feeder in feederKeys.Keys)
            {
                var val = new ValueAndDescriptionExportWizard<uint>();
                val.Value = feeder;
                val.Description = "Feeder " + feeder;
                // Same enabling rule as networks: a feeder must be reported as often as there are
                // selected components.
                val.IsEnabled = feederKeys[feeder] == this._currentSelectedComponents.Count;
                this.AvailableFeeders.Add(val);
            }

            // With no feeders or exactly one, the group column is built at once, a single feeder
            // being stored on the field without going through the SelectedFeeder setter, even if
            // its entry is disabled. With two or more, the flag goes false and the group column
            // waits for SelectedFeeder.
            if (AvailableFeeders.Count == 0)
            {
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                BuildAvailableParametersSortedByNetworkFeeder();
            }
            else if (AvailableFeeders.Count == 1)
            {
                this._selectedFeeder = this.AvailableFeeders[0].Value;
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                BuildAvailableParametersSortedByNetworkFeeder();
            }
            else
            {
                IsCurrentSelectedComponentsHasAtMostOneFeeder = false;
            }

        }

        /// <summary>
        /// Build the single column of Meas Parameters, sorted by Network-Feeder, clear the follow columns related data
        /// </summary>
        protected virtual void BuildAvailableParametersSortedByNetworkFeeder(bool displayWaveform = false)
        {
            // Clears the group column and everything after it, including both multi-selections,
            // whose Reset handlers then run. The group list comes from all containers and is not
            // narrowed by the chosen network or feeder.
            AvailableParameters.Clear();
            AvailablePhases.Clear();
            AvailableBases.Clear();
            AvailableQuantities.Clear();
            SetHarmonicOptionsToDefault();
            SelectedPhases.Clear();
            SelectedChannels.Clear();

            var availableParametersData = (IEnumerable<ComponentAvailableParametersContainerData>)null;
            if (_isSetAutoBase)
            {
                availableParametersData = GetAvailableParametersBaseAutoContainersForCurrentSelectedComponents();
            }
            else
            {
                availableParametersData = GetAvailableParametersContainersForCurrentSelectedComponents();
            }
            var groups = new List<Group>();
            foreach (var componentAvailableParametersData in availableParametersData)
            {
                var param = componentAvailableParametersData.GetSupportednetworkFeederParametersGroups();
                if (param != null)
                {
                    groups = groups.Concat(param).ToList();
                }
            }

            var groupKeys = new Dictionary<Group, int>();
            foreach (var group in groups)
            {
                var valid = false;
                // Without waveform, RMSV, RMSA, PowerPQ1, PeriodIEC6100043, MTRMSA and MTRMSV are
                // left out; with waveform only RMSV, RMSA and PowerPQ1 are kept.
                if (!displayWaveform && group != Group.RMSV && group != Group.RMSA && group != Group.PowerPQ1 && group != Group.PeriodIEC6100043 && group != Group.MTRMSA && group != Group.MTRMSV)
                {
                    valid = true;
                }

                if (displayWaveform)
                {
                    switch (group)
                    {
                        case Group.RMSV:
                            break;
                        case Group.RMSA:
                            break;
                        default:
                            if (group != Group.PowerPQ1)
                            {
                                continue;
                            }
                            break;
                    }

                    valid = true;
                }

                if (!valid)
                {
                    continue;
                }

                if (groupKeys.ContainsKey(group))
                {
                    groupKeys[group] = groupKeys[group] + 1;
                }
                else
                {
                    groupKeys[group] = 1;
                }
            }

            foreach (var group in groupKeys.Keys)
            {
                var param = new ValueAndDescriptionExportWizard<Group>();
                param.Value = group;
                param.Description = group.Description();
                param.IsEnabled = true;
                this.AvailableParameters.Add(param);
            }
        }

        /// <summary>
        /// Fill ther Phases column sorted by the network feeder componenets, clear the follow data columns related data
        /// </summary>
        protected virtual void FillPhasesColumnSortedByFeederNetwork()
        {
            // Clears phases and the later columns, including both multi-selections, then lists the
            // phases any container offers for the selected group, each once.
            AvailablePhases.Clear();
            AvailableBases.Clear();
            AvailableQuantities.Clear();
            SetHarmonicOptionsToDefault();

            SelectedPhases.Clear();
            SelectedChannels.Clear();

            IEnumerable<PhaseMeasurementEnum> phasesForAllSelection = new List<PhaseMeasurementEnum>();
            foreach (var componentAvailableParametersData in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var phases = componentAvailableParametersData.GetSupportedNetworkFeederParametersPhases((Group)this._selectedParameter);
                // Null or empty phase lists are skipped.
                if ((phases != null) && (phases.Count() > 0))
                {
                    phasesForAllSelection = phasesForAllSelection.Concat(phases);
                }
            }

            var phaseKeys = new Dictionary<PhaseMeasurementEnum, int>();
            foreach (var phase in phasesForAllSelection)
            {
                if (phaseKeys.ContainsKey(phase))
                {
                    phaseKeys[phase] = phaseKeys[phase] + 1;
                }
                else
                {
                    phaseKeys[phase] = 1;
                }
            }

            // Sorted by the enum's underlying values, so phases keep a fixed order whichever
            // container reported them first.
            var phaseFluxTemp = phaseKeys.Keys.ToList();
            phaseFluxTemp.Sort();

            foreach (var phase in phaseFluxTemp)
            {
                var val = new ValueAndDescriptionExportWizard<PhaseMeasurementEnum>();
                val.Value = phase;
                val.Description = phase.Description();
                val.IsEnabled = true;
                this.AvailablePhases.Add(val);
            }
        }

        /// <summary>
        /// Fill the Based On column sorted by phases
        /// </summary>
        private void FillBasedOnColumnSortedByFeederNetwork()
        {
            // Distinct bases for the selected group across every selected phase and container; the
            // quantity column is cleared because it depends on the base.
            AvailableBases.Clear();
            AvailableQuantities.Clear();
            IEnumerable<CalculationBase> basesForAllSelection = new List<CalculationBase>();
            foreach (var phasesData in SelectedPhases)
            {
                foreach (var componentAvailableParametersData in GetAvailableParametersContainersForCurrentSelectedComponents())
                {
                    var bases = componentAvailableParametersData.GetSupportedNetworkFeederParametersBases((Group)this._selectedParameter, phasesData.Value);
                    if (bases != null)
                    {
                        basesForAllSelection = basesForAllSelection.Concat(bases);
                    }
                }
            }

            var baseKeys = new Dictionary<CalculationBase, int>();
            foreach (var basetype in basesForAllSelection)
            {
                if (baseKeys.ContainsKey(basetype))
                {
                    baseKeys[basetype] = baseKeys[basetype] + 1;
                }
                else
                {
                    baseKeys[basetype] = 1;
                }
            }

            foreach (var basetype in baseKeys.Keys)
            {
                var val = new ValueAndDescriptionExportWizard<CalculationBase>();
                val.Value = basetype;
                val.Description = basetype.Description();
                val.IsEnabled = true;
                this.AvailableBases.Add(val);
            }
        }

        /// <summary>
        /// Fill the Quantity column soretd by the currenlty selecetd network feeder componenet
        /// </summary>
        protected void FillQuantityColumnSortedByFeederNetwork()
        {
            // Union of the quantities for the selected group over each selected phase and
            // container, each listed once.
            AvailableQuantities.Clear();
            IEnumerable<QuantityType> quantitiesForAllSelection = new List<QuantityType>();
            foreach (var phasesData in SelectedPhases)
            {
                foreach (var componentAvailableParametersData in GetAvailableParametersContainersForCurrentSelectedComponents())
                {
                    // A missing base becomes Average on the field before the first lookup, and
                    // that default remains after the method returns. With no phases selected the
                    // loop never runs and the base stays as it was.
                    if (this._selectedBase == null)
                    {
                        this._selectedBase = CalculationBase.Average;
                    }
                    var quantities = componentAvailableParametersData.GetSupportedNetworkFeederParametersQuantities((Group)this._selectedParameter, phasesData.Value, (CalculationBase)this._selectedBase);
                    if (quantities != null)
                    {
                        quantitiesForAllSelection = quantitiesForAllSelection.Concat(quantities);
                    }
                }
            }

            var qunatityKeys = new Dictionary<QuantityType, int>();
            foreach (var quantityType in quantitiesForAllSelection)
            {
                if (qunatityKeys.ContainsKey(quantityType))
                {
                    qunatityKeys[quantityType] = qunatityKeys[quantityType] + 1;
                }
                else
                {
                    qunatityKeys[quantityType] = 1;
                }
            }

            foreach (var quantityType in qunatityKeys.Keys)
            {
                var val = new ValueAndDescriptionExportWizard<QuantityType>();
                val.Value = quantityType;
                val.Description = quantityType.Description();
                val.IsEnabled = true;
                this.AvailableQuantities.Add(val);
            }
        }

        /// <summary>
        /// Set the user selection into a MeasurementParameter object that will be added to the SelectedParameters list
        /// Configired to PRC to phases, meaning for each selcted phase it will use the selected one to build a MeasurementParameter
        /// </summary>
        protected void SetSelectedParameterSortedByFeederNetwork()
        {
            // Only the first container is consulted, auto-base or regular per _isSetAutoBase, and
            // First throws InvalidOperationException when there is none. One parameter is built
            // per selected phase with the same quantity mapping as the channel path; the base
            // plays no part.
            ComponentAvailableParametersContainerData availableParameterDataByCurrentSelection;
            if (_isSetAutoBase)
            {
                availableParameterDataByCurrentSelection = GetAvailableParametersBaseAutoContainersForCurrentSelectedComponents().First();
            }
            else
            {
                availableParameterDataByCurrentSelection = GetAvailableParametersContainersForCurrentSelectedComponents().First();
            }


            MeasurementParameterBase param = null;
            MeasurementParameterBase defParam = null;
            foreach (var phaseItem in this.SelectedPhases)
            {
                switch (this._selectedQuantity)
                {
                    case QuantityType.MinMax:
                        defParam = availableParameterDataByCurrentSelection.GetSelectedNetworkFeederParameter((Group)this._selectedParameter, phaseItem.Value, QuantityEnum.MIN_MAX);
                        break;
                    case QuantityType.Avg:
                        defParam = availableParameterDataByCurrentSelection.GetSelectedNetworkFeederParameter((Group)this._selectedParameter, phaseItem.Value, QuantityEnum.AGGREGATED);
                        break;
                    default:
                        defParam = availableParameterDataByCurrentSelection.GetSelectedNetworkFeederParameter((Group)this._selectedParameter, phaseItem.Value, QuantityEnum.ALL);
                        break;
                }

                param = defParam;
                AddSelectedParameters(param);
            }
        }

        

        /// <summary>
        /// Set the data accroding to the currenlty selected meas sorting type
        /// </summary>
        protected void SetDataAccordingMeasurementParameterSortingType()
        {
            // Keeps already selected parameters; network-feeder sorting starts the chain at the
            // network column, channel and custom sorting at their group columns, and any other
            // mode leaves every column empty.
            ClearPreviousUserSelections(false);

            switch (this._selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.ByChannel:
                    BuildAvailableParametersSortedByChannel();
                    break;
                case MeasurementParameterSortingType.ByNetworkFeeder:
                    FillNetworkColumnSortedByNetworkFeeder();
                    break;
                case MeasurementParameterSortingType.ByAdditional:
                    BuidAvailableParametersSortedByCustom();
                    break;
            }
        }

        /// <summary>
        /// Build the single column of Meas Parameters, sorted by custom group, clear the follow columns related data
        /// </summary>
        protected virtual void BuidAvailableParametersSortedByCustom()
        {
            // Lists each distinct custom group name from the regular containers, using the name
            // itself as the translation key; the column is not cleared here, so callers clear it
            // first.
            IEnumerable<string> customGroups = new List<string>();
            foreach (var componentAvailableParametersData in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var customs = componentAvailableParametersData.GetSupportedCustomParametersGroupNames();
                if (customs != null)
                {
                    customGroups = customGroups.Concat(customs);
                }
            }

            var groupKeys = new Dictionary<string, int>();
            foreach (var group in customGroups)
            {
                if (groupKeys.ContainsKey(group))
                {
                    groupKeys[group] = groupKeys[group] + 1;
                }
                else
                {
                    groupKeys[group] = 1;
                }
            }

            foreach (var group in groupKeys.Keys)
            {
                var val = new ValueAndDescriptionExportWizard<string>();
                val.Value = group;
                val.Description = TranslationManager.Instance.TranslateOrSetDefault(group, null);
                val.IsEnabled = true;
                this.AvailableCustomGroups.Add(val);
            }
        }

        /// <summary>
        /// Fill the Based On column sorted by the select Custom group
        /// </summary>
        private void FillBasedOnColumnSortedByCustomGroup()
        {
            // Distinct bases offered for _selectedCustomGroup by any container; the quantity
            // column is cleared first because it depends on the base.
            AvailableBases.Clear();
            AvailableQuantities.Clear();
            IEnumerable<CalculationBase> basesForAllSelection = new List<CalculationBase>();
            foreach (var componentAvailableParametersData in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var bases = componentAvailableParametersData.GetSupportedCustomParametersBases(_selectedCustomGroup);
                if (bases != null)
                {
                    basesForAllSelection = basesForAllSelection.Concat(bases);
                }
            }

            var baseKeys = new Dictionary<CalculationBase, int>();
            foreach (var basetype in basesForAllSelection)
            {
                if (baseKeys.ContainsKey(basetype))
                {
                    baseKeys[basetype] = baseKeys[basetype] + 1;
                }
                else
                {
                    baseKeys[basetype] = 1;
                }
            }

            foreach (var basetype in baseKeys.Keys)
            {
                var val = new ValueAndDescriptionExportWizard<CalculationBase>();
                val.Value = basetype;
                val.Description =  basetype.Description();
                val.IsEnabled = true;
                this.AvailableBases.Add(val);
            }
        }

        /// <summary>
        /// Fill the Quantity column soretd by the currenlty selecetd custom group componenet
        /// </summary>
        protected void FillQuantityColumnSortedByCustom()
        {
            // Reads _selectedBase.Value, so a base must be chosen before this runs; lists each
            // distinct quantity offered for the custom group and base.
            AvailableQuantities.Clear();
            IEnumerable<QuantityType> quantitiesForAllSelection = new List<QuantityType>();
            foreach (var componentAvailableParametersData in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var quantities = componentAvailableParametersData.GetSuppoterCustomParametersQuantityTypes(_selectedCustomGroup, this._selectedBase.Value);
                if (quantities != null)
                {
                    quantitiesForAllSelection = quantitiesForAllSelection.Concat(quantities);
                }
            }

            var qunatityKeys = new Dictionary<QuantityType, int>();
            foreach (var quantityType in quantitiesForAllSelection)
            {
                if (qunatityKeys.ContainsKey(quantityType))
                {
                    qunatityKeys[quantityType] = qunatityKeys[quantityType] + 1;
                }
                else
                {
                    qunatityKeys[quantityType] = 1;
                }
            }

            foreach (var quantityType in qunatityKeys.Keys)
            {
                var val = new ValueAndDescriptionExportWizard<QuantityType>();
                val.Value = quantityType;
                val.Description = quantityType.Description();
                val.IsEnabled = true;
                this.AvailableQuantities.Add(val);
            }
        }

        /// <summary>
        /// Set the user selection of the custom group into a MeasurementParameter object that will be added to the SelectedParameters list
        /// </summary>
        protected void SetSelectedParametersSortedByCustom()
        {
            // Builds one parameter from the first container only, for the chosen custom group,
            // base and quantity, mapped as in the other paths; First throws
            // InvalidOperationException when there is no container.
            var availableParameterDataByCurrentSelection = GetAvailableParametersContainersForCurrentSelectedComponents().First();

            MeasurementParameterBase param = null;
            switch (this._selectedQuantity)
            {
                case QuantityType.MinMax:
                    param = availableParameterDataByCurrentSelection.GetSelectedCustomParameter(this._selectedCustomGroup, this._selectedBase.Value, QuantityEnum.MIN_MAX);
                    break;
                case QuantityType.Avg:
                    param = availableParameterDataByCurrentSelection.GetSelectedCustomParameter(this._selectedCustomGroup, this._selectedBase.Value, QuantityEnum.AGGREGATED);
                    break;
                default:
                    param = availableParameterDataByCurrentSelection.GetSelectedCustomParameter(this._selectedCustomGroup, this._selectedBase.Value, QuantityEnum.ALL);
                    break;
            }
            AddSelectedParameters(param);
        }

        /// <summary>
        /// Returns at once when no custom entry was captured; otherwise enables the entry only when
        /// at least one custom group exists and resets its display name to the enum's description.
        /// </summary>
        private void UpdateCustomSortingTypeViewModel()
        {
            if (_customParametersSortingTypeViewModel == null)
            {
                return;
            }

            int calcValue = GetNumberOfCustomParameters();
            string text = EnumHelper.Description(MeasurementParameterSortingType.ByAdditional);

            if (calcValue == 0)
            {
                _customParametersSortingTypeViewModel.IsEnabled = false;
            }
            else
            {
                _customParametersSortingTypeViewModel.IsEnabled = true;
            }

            _customParametersSortingTypeViewModel.DisplayName = text;
        }

        /// <summary>
        /// Same distinct-name count as CountAvailableParametersSortedByCustom, across the regular
        /// containers.
        /// </summary>
        private int GetNumberOfCustomParameters()
        {
            IEnumerable<string> customGroups = new List<string>();
            foreach (var componentAvailableParametersData in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var customs = componentAvailableParametersData.GetSupportedCustomParametersGroupNames();
                if (customs != null)
                {
                    customGroups = customGroups.Concat(customs);
                }
            }

            var groupKeys = new Dictionary<string, int>();
            foreach (var group in customGroups)
            {
                if (groupKeys.ContainsKey(group))
                {
                    groupKeys[group] = groupKeys[group] + 1;
                }
                else
                {
                    groupKeys[group] = 1;
                }
            }

            return groupKeys.Count;
        }

        /// <summary>
        /// Stores the chosen harmonic filter, then in each sorting mode resets the base on the
        /// field and lets the derived class rebuild its selection; in other modes only the stored
        /// type changes.
        /// </summary>
        private void SelectedHarmonicSelectionTypeCommandHandler(HarmonicSelectionType? selectedType)
        {
            this._selectedHarmonicSelectionType = selectedType;
            switch (SelectedMeasurementParameterSortingType)
            {
                default:
                    return;
                case MeasurementParameterSortingType.ByChannel:
                    this._selectedBase = CalculationBase.None;
                    HandleSelectedChannelAction();
                    break;
                case MeasurementParameterSortingType.ByNetworkFeeder:
                    this._selectedBase = CalculationBase.None;
                    HandleSelectedPhaseAction();
                    break;
                case MeasurementParameterSortingType.ByAdditional:
                    this._selectedBase = CalculationBase.None;
                    HandleSelectedCustomParamAction();
                    break;
            }
        }

        private void InitHarmonicOptions()
        {
            // Four options in a fixed order, All, Odd, Even and MultipleThree, labelled with their
            // enum descriptions; the reset at the end leaves all of them unselected and the range
            // at "0-25".
            this.HarmonicSelectionOptions = new ObservableCollection<OptionViewModel<HarmonicSelectionType>>();
            OptionViewModel<HarmonicSelectionType> harmonicOption = new OptionViewModel<HarmonicSelectionType>(FENROBEX.Translator.EnumHelper.Description(HarmonicSelectionType.All), HarmonicSelectionType.All, true);
            this.HarmonicSelectionOptions.Add(harmonicOption);
            harmonicOption = new OptionViewModel<HarmonicSelectionType>(FENROBEX.Translator.EnumHelper.Description(HarmonicSelectionType.Odd), HarmonicSelectionType.Odd, true);
            this.HarmonicSelectionOptions.Add(harmonicOption);
            harmonicOption = new OptionViewModel<HarmonicSelectionType>(FENROBEX.Translator.EnumHelper.Description(HarmonicSelectionType.Even), HarmonicSelectionType.Even, true);
            this.HarmonicSelectionOptions.Add(harmonicOption);
            harmonicOption = new OptionViewModel<HarmonicSelectionType>(FENROBEX.Translator.EnumHelper.Description(HarmonicSelectionType.MultipleThree), HarmonicSelectionType.MultipleThree, true);
            this.HarmonicSelectionOptions.Add(harmonicOption);

            SetHarmonicOptionsToDefault();
        }

        /// <summary>
        /// Also writes IsDisplayHarmonicColumn: first false, restoring the widest bounds, then true
        /// for harmonic groups, narrowing them to the current selection. Callers that use it as a
        /// condition therefore also update the harmonic column and bounds.
        /// </summary>
        private bool DisplayHarmonicColumnForStandardParameters(Group group)
        {
            var ret = false;
            IsDisplayHarmonicColumn = false;
            if (AttributeHelper.IsHarmonic(group))
            {
                IsDisplayHarmonicColumn = true;
                ret = true;
            }
            return ret;
        }
        protected void SetHarmonicOptionsToDefault()
        {
            // Hides the harmonic column, which restores the 0-1023 bounds, unselects every option,
            // forgets the chosen harmonic type and puts "0-25" back into HarmonicRange, raising
            // its change notification.
            IsDisplayHarmonicColumn = false;
            foreach (var harmonicOption in this.HarmonicSelectionOptions)
            {
                harmonicOption.IsSelected = false;
            }
            _selectedHarmonicSelectionType = null;
            HarmonicRange = DEFAULT_HARMONIC_RANGE;
        }

        /// <summary>
        /// Expands the typed range into a set of harmonic numbers: each comma-separated token is
        /// tried as one number, then as low-high, so "1,3-5,4" gives 1, 3, 4 and 5. On the first
        /// token that fails both, the numbers collected so far are returned with the error set. A
        /// missing or blank range returns an empty set with a fixed English message.
        /// </summary>
        private HashSet<int> GetHarmonicHumbers(String HarmonicRange, out string errorMessage)
        {
            errorMessage = null;
            HashSet<int> harmonics = new HashSet<int>();
            if (IsStringMissing(HarmonicRange))
            {
                errorMessage = "Range can't be empty";
                return harmonics;
            }

            string[] splittedHarmonicRanges = HarmonicRange.Split(new char[] { ',' });
            foreach (var splittedHarmonic in splittedHarmonicRanges)
            {
                // A failed single-number parse is not final: its message is cleared and the token
                // is retried as a span.
                var harmonic = this.ConvertStringToHarmonicNumber(splittedHarmonic, out errorMessage);
                if (errorMessage == null)
                {
                    harmonics.Add(harmonic);
                }
                else
                {
                    errorMessage = null;
                    Tuple<int, int> hamonicsRange = this.ConvertStringToHarmonicRange(splittedHarmonic, out errorMessage);
                    if (errorMessage == null)
                    {
                        // Both ends are inclusive, so "3-5" adds 3, 4 and 5.
                        for (int i = hamonicsRange.Item1; i <= hamonicsRange.Item2; ++i)
                        {
                            harmonics.Add(i);
                        }
                    }
                    else
                    {
                        return harmonics;
                    }
                }
            }
            return harmonics;
        }

        /// <summary>
        /// True for null, empty or whitespace-only text.
        /// </summary>
        private static bool IsStringMissing(string value)
        {
            return string.IsNullOrEmpty(value) || value.Trim() == string.Empty;
        }

        /// <summary>
        /// Accepts integers from 0 to MAX_HARMONICS_ALLOWED inclusive; the returned value means
        /// something only when errorMessage stays null. int.TryParse leaves 0 on failure, so the
        /// start value is overwritten, and out-of-range numbers are returned unchanged with the
        /// message set.
        /// </summary>
        private int ConvertStringToHarmonicNumber(string numStr, out string errorMessage)
        {
            errorMessage = null;
            var harmonic = -1;

            if (!int.TryParse(numStr, out harmonic))
            {
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
            }
            else
            {
                //harmonic is out of harmonic  bounderies
                if (harmonic < 0 || harmonic > MAX_HARMONICS_ALLOWED)
                {
                    errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
                }
            }

            return harmonic;
        }

        private Tuple<int, int> ConvertStringToHarmonicRange(string rangeStr, out string errorMessage)
        {
            errorMessage = null;
            // Splits on every hyphen and reads only the first two parts, so "1-5-9" is read as
            // 1-5. The second part is read only after the first parsed as a valid number; a token
            // without a hyphen is always rejected on the first part, because otherwise it would
            // have parsed as a single number.
            var harmonics = rangeStr.Split(new[] { '-' });

            var low = this.ConvertStringToHarmonicNumber(harmonics[0], out errorMessage);
            if (errorMessage != null)
            {
                return null;
            }
            var high = this.ConvertStringToHarmonicNumber(harmonics[1], out errorMessage);
            if (errorMessage != null)
            {
                return null;
            }

            // A reversed span such as "9-3" is rejected with the general range message.
            if (low > high)
            {
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
                return null;
            }

            return new Tuple<int, int>(low, high);

        }

        private void ClearAllParametersForSelectedComponentsOnTree()
        {
            ClearSelectedParameters();
        }

        /// <summary>
        /// For a harmonic parameter, expands HarmonicRange and applies the chosen harmonic filter
        /// before cloning one parameter per harmonic; e.g. "0-6" with Odd gives 1, 3 and 5, with
        /// MultipleThree 0, 3 and 6. Non-harmonic parameters are added as they are; null adds
        /// nothing.
        /// </summary>
        protected void AddSelectedParameters(MeasurementParameterBase param)
        {
            if (param != null)
            {
                if (param.IsHarmonicParameter)
                {
                    string errorMessage;
                    IEnumerable<int> harmonics = this.GetHarmonicHumbers(HarmonicRange, out errorMessage);
                    
                    // The nullable harmonic type is cast to its value, so a harmonic parameter
                    // needs a harmonic option chosen first; a null type throws
                    // InvalidOperationException.
                    switch (((HarmonicSelectionType)this._selectedHarmonicSelectionType))
                    {
                        case HarmonicSelectionType.Odd:
                            harmonics = from x in harmonics where x % 2 != 0 select x;
                            break;

                        case HarmonicSelectionType.Even:
                            harmonics = from x in harmonics where x % 2 == 0 select x;
                            break;

                        case HarmonicSelectionType.MultipleThree:
                            harmonics = from x in harmonics where x % 3 == 0 select x;
                            break;

                        case HarmonicSelectionType.All:
                        default:
                            break;
                    }
                    // Any parse error drops the whole expansion, including numbers parsed before
                    // the bad token.
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        foreach (var harmonic in harmonics)
                        {
                            // The filtered query runs lazily here, and each harmonic is cloned
                            // before the group check below.
                            MeasurementParameterBase item = param.CloneWithDiffrentHarmonic(harmonic) as MeasurementParameterBase;
                            
                            // For HARM_VOLT_CURR_PERS_GROUP with "0-6" and All, only harmonics 2
                            // to 6 are added.
                            if(param.GroupCode.Equals(HARM_VOLT_CURR_PERS_GROUP) && (harmonic == 0 || harmonic == 1))
                            {
                                //ignore the harmonic 0 or 1 since its not supported in the HARM_VOLT_CURR_PERS group
                            }
                            else
                            {
                                AddSelectedParameter(item);
                            }                            
                        }
                    }
                }
                else
                {
                    this.AddSelectedParameter(param);
                }
            }
        }
        /// <summary>
        /// Skips parameters already selected; channel parameters get the channel and description
        /// list of their group for their row. The derived class receives a clone while the row
        /// wraps the original, and the derived class is updated before the row is added.
        /// </summary>
        protected void AddSelectedParameter(MeasurementParameterBase param)
        {
            if (!IsSelectedParameterContainsKey(param))
            {
                SelectedParameterViewModelData paramVM;
                ChannelMeasurementParameter chanelParam = param as ChannelMeasurementParameter;
                if (chanelParam != null)
                {
                    paramVM = new SelectedParameterViewModelData(param, true, UnselectParameter, _currenltySelectedResolution, GetChannelsWithDescriptionsList(chanelParam.Group));
                }
                else
                {
                    paramVM = new SelectedParameterViewModelData(param, true, UnselectParameter, _currenltySelectedResolution, null);
                }

                var clonedParam = param.Clone() as MeasurementParameterBase;

                AddSelectedMeasurementParameter(clonedParam, paramVM);
                SelectedParameters.Add(paramVM);
            }
        }

        /// <summary>
        /// Compares against the derived class's current selection. A parameter with quantity ALL
        /// matches any selected parameter of the same kind with the same phase or channel number
        /// and group code, plus harmonic number for harmonic ones, whatever its quantity; any other
        /// quantity must also match exactly. For example with MIN_MAX selected for a phase and
        /// group, a new ALL for them is a duplicate, a new AGGREGATED is not.
        /// </summary>
        private bool IsSelectedParameterContainsKey(MeasurementParameterBase param)
        {
            if (param.Quantity == QuantityEnum.ALL)
            {
                foreach (var measParam in GetSelectedParameters())
                {
                    var nwFeedParam = param as NetworkFeederMeasurementParameter;
                    var nwFeedParamSelected = measParam as NetworkFeederMeasurementParameter;
                    if (nwFeedParam != null && nwFeedParamSelected != null)
                    {
                        if (nwFeedParam.IsHarmonicParameter)
                        {
                            if (nwFeedParamSelected.Phase == nwFeedParam.Phase && 
                                nwFeedParamSelected.GroupCode == nwFeedParam.GroupCode && 
                                nwFeedParamSelected.HarmonicNum == nwFeedParam.HarmonicNum)
                            {
                                return true;
                            }
                        }
                        else 
                        {
                            if (nwFeedParamSelected.Phase == nwFeedParam.Phase && nwFeedParamSelected.GroupCode == nwFeedParam.GroupCode)
                            {
                                return true;
                            }
                        }
                    }


                    var chnlParam = param as ChannelMeasurementParameter;
                    var chnlParamSelected = measParam as ChannelMeasurementParameter;
                    if (chnlParam != null && chnlParamSelected != null)
                    {
                        if (chnlParam.IsHarmonicParameter)
                        {
                            if (chnlParamSelected.ChannelNumber == chnlParam.ChannelNumber && 
                                chnlParamSelected.GroupCode == chnlParam.GroupCode && 
                                chnlParamSelected.HarmonicNum == chnlParam.HarmonicNum)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (chnlParamSelected.ChannelNumber == chnlParam.ChannelNumber && chnlParamSelected.GroupCode == chnlParam.GroupCode)
                            {
                                return true;
                            }
                        }
                    }


                    var custParam = param as CustomMeasurementParameter;
                    var custParamSelected = measParam as CustomMeasurementParameter;
                    if (custParam != null && custParamSelected != null)
                    {
                        // Custom parameters match on Details and GroupCode; harmonic numbers are
                        // not compared for them.
                        if (custParam.Details == custParamSelected.Details && custParam.GroupCode == custParamSelected.GroupCode)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                foreach (var measParam in GetSelectedParameters())
                {
                    var nwFeedParam = param as NetworkFeederMeasurementParameter;
                    var nwFeedParamSelected = measParam as NetworkFeederMeasurementParameter;
                    if (nwFeedParam != null && nwFeedParamSelected != null)
                    {
                        if (nwFeedParam.IsHarmonicParameter)
                        {
                            if (nwFeedParamSelected.Phase == nwFeedParam.Phase &&
                                nwFeedParamSelected.GroupCode == nwFeedParam.GroupCode &&
                                nwFeedParamSelected.Quantity == nwFeedParam.Quantity &&
                                nwFeedParamSelected.HarmonicNum == nwFeedParam.HarmonicNum)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (nwFeedParamSelected.Phase == nwFeedParam.Phase && nwFeedParamSelected.GroupCode == nwFeedParam.GroupCode && nwFeedParamSelected.Quantity == nwFeedParam.Quantity)
                            {
                                return true;
                            }
                        }
                    }


                    var chnlParam = param as ChannelMeasurementParameter;
                    var chnlParamSelected = measParam as ChannelMeasurementParameter;
                    if (chnlParam != null && chnlParamSelected != null)
                    {
                        if (chnlParam.IsHarmonicParameter)
                        {
                            if (chnlParamSelected.ChannelNumber == chnlParam.ChannelNumber &&
                                chnlParamSelected.GroupCode == chnlParam.GroupCode &&
                                chnlParamSelected.Quantity == chnlParam.Quantity &&
                                chnlParamSelected.HarmonicNum == chnlParam.HarmonicNum)
                                {
                                    return true;
                                }
                        }
                        else
                        {
                            if (chnlParamSelected.ChannelNumber == chnlParam.ChannelNumber && chnlParamSelected.GroupCode == chnlParam.GroupCode && chnlParamSelected.Quantity == chnlParam.Quantity)
                            {
                                return true;
                            }
                        }

                    }


                    var custParam = param as CustomMeasurementParameter;
                    var custParamSelected = measParam as CustomMeasurementParameter;
                    if (custParam != null && custParamSelected != null)
                    {
                        if (custParam.Details == custParamSelected.Details && custParam.GroupCode == custParamSelected.GroupCode && custParam.Quantity == custParamSelected.Quantity)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion Private Methods

        #region IDataErrorInfo

        /// <summary>
        /// No object-level error is ever reported; validation happens per property through the
        /// indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                return this.GetValidationError(propertyName);
            }
        }

        /// <summary>
        /// Returns null for names outside PropertiesToValidate; the filter checks always return
        /// null because they correct the text instead of reporting, and the harmonic check also
        /// updates IsValid.
        /// </summary>
        String GetValidationError(String propertyName)
        {
            if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
            {
                return null;
            }
            string message = null;

            switch (propertyName)
            {
                case "Filter":
                    message = ValidateFilter();
                    break;

                case "FilterCustom":
                    message = ValidateFilterCustom();
                    break;

                case "HarmonicRange":
                    message = ValidateHarmonicRange();
                    // IsValid changes only when the indexer is queried for HarmonicRange,
                    // mirroring whether that query produced a message.
                    IsValid = String.IsNullOrEmpty(message);
                    break;
            }
            return message;
        }

        private string ValidateFilter()
        {
            // Deletes characters outside printable ASCII, then cuts the text to 50 characters, so
            // a 60-character entry keeps its first 50. Each rewrite goes through the Filter
            // setter, which refreshes FilteredAvailableParameters, plus an explicit Filter
            // notification so the box shows the corrected text.
            System.Text.RegularExpressions.Regex rex = new System.Text.RegularExpressions.Regex(NON_ASCII_CHARS_REX);
            string temp = rex.Replace(Filter, "");
            if (!temp.Equals(Filter))
            {
                Filter = temp;
                RaisePropertyChanged("Filter");
            }

            if (Filter.Length > MAX_CHARS_ALLOWED_SEARCH_FIELD)
            {
                Filter = Filter.Substring(0, MAX_CHARS_ALLOWED_SEARCH_FIELD);
                RaisePropertyChanged("Filter");
            }
            return null;
        }

        private string ValidateFilterCustom()
        {
            // Same correction for the custom-group search text, refreshing FilteredCustomGroups
            // through the FilterCustom setter.
            System.Text.RegularExpressions.Regex rex = new System.Text.RegularExpressions.Regex(NON_ASCII_CHARS_REX);
            string temp = rex.Replace(FilterCustom, "");
            if (!temp.Equals(FilterCustom))
            {
                FilterCustom = temp;
                RaisePropertyChanged("FilterCustom");
            }

            if (FilterCustom.Length > MAX_CHARS_ALLOWED_SEARCH_FIELD)
            {
                FilterCustom = FilterCustom.Substring(0, MAX_CHARS_ALLOWED_SEARCH_FIELD);
                RaisePropertyChanged("FilterCustom");
            }
            return null;
        }

        private string ValidateHarmonicRange()
        {
            // Checks each comma-separated token against the current harmonic bounds and returns
            // the first problem. An empty token, as in "1,,3", a trailing comma or empty text,
            // gives the empty-range message. Plain numbers, including negatives such as "-3", go
            // straight to the bounds check; otherwise the token is split at its first hyphen and
            // both ends must parse and lie within the bounds. Reversed spans pass here and are
            // rejected only when parameters are built.
            string[] ranges = HarmonicRange.Split(',');
            string message = null;

            foreach (var range in ranges)
            {
                if (String.IsNullOrEmpty(range))
                {
                    return HARMONIC_RANGE_EMPTY_ERROR;
                }

                int singleValue;
                if (Int32.TryParse(range, out singleValue))
                {
                    message = ValidateIsHarmonicInValidRange(singleValue);
                    if (!String.IsNullOrEmpty(message))
                    {
                        return message;
                    }
                    continue;
                }

                int indexOfHyphen = range.IndexOf("-");
                if (indexOfHyphen < 0)
                {
                    return HARMONIC_RANGE_ERROR_MESSAGE;
                }

                int low;
                if (!Int32.TryParse(range.Substring(0, indexOfHyphen), out low))
                {
                    return HARMONIC_RANGE_ERROR_MESSAGE;
                }

                int high;
                if (!Int32.TryParse(range.Substring(indexOfHyphen + 1), out high))
                {
                    return HARMONIC_RANGE_ERROR_MESSAGE;
                }

                message = ValidateIsHarmonicInValidRange(low);
                if (!String.IsNullOrEmpty(message))
                {
                    return message;
                }
                message = ValidateIsHarmonicInValidRange(high);
                if (!String.IsNullOrEmpty(message))
                {
                    return message;
                }
            }
            return null;
        }


        /// <summary>
        /// Inclusive check; a failure message appends the bounds, so with the default bounds 1024
        /// fails with the range text followed by " [0..1023]".
        /// </summary>
        private string ValidateIsHarmonicInValidRange(int harmonic)
        {
            if (harmonic < _currentHarmonicMin || harmonic > _currentHarmonicMax)
            {
                return String.Format("{0} [{1}..{2}]", this.HARMONICS_MUST_BE_IN_RANGE, _currentHarmonicMin, _currentHarmonicMax);
            }
            return null;
        }

        #endregion IDataErrorInfo
    }
}
