/*
 * Runs the dialog in which the user picks real-time measurement parameters for components of one
 * server. The constructor sets up the collections, commands and component tree, then StartInit
 * loads the parameters already chosen and the parameters each component offers on a worker thread,
 * and fills the lists on the UI dispatcher. Choosing a component in the tree caches what it offers
 * and picks a sorting tab (NetworkFeeder, Channel or Custom). That tab drives a chain of columns:
 * feeder, group, phase, base and harmonics; or group, channel, base and harmonics; or custom group
 * and base. Picking a base or a harmonic type stores parameters per component in
 * _selectedComponentsWithSelectedParameters, and shows them through SelectedParameters and its
 * index _selectedParameters. OK is allowed only while HarmonicRange parses, and
 * GetSelectedParameters hands the stored selection back after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Parameters;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.MeasurementParameters;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.MeasurementsParameters;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Translator;
using Group = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs
{
    /// <summary>
    /// Implements IDataErrorInfo so the view can validate HarmonicRange, and ICloseViewModel
    /// through RequestClose, CanClose and IsCanceled; the owner tells OK from Cancel by reading
    /// IsCanceled once RequestClose fires.
    /// </summary>
    public class SelectRealTimeMulticomponentParamsViewModel : BaseNamedViewModel, IDataErrorInfo, ICloseViewModel
    {
        /// <summary>
        /// Backing field for VisualState; it is set to Normal once the tree or a component's
        /// parameters have finished loading.
        /// </summary>
        private MessageWindowVisualState _vState;
        /// <summary>
        /// Kept so that later tree selections can fetch a component's instant parameters and
        /// electrical map through LoadAvailableParameters.
        /// </summary>
        private IConfigurationService _configurationService;
        /// <summary>
        /// Lowest harmonic accepted when no narrower range is known;
        /// GetHarmonicMinMaxForCurrentSelection starts from this value and only raises it.
        /// </summary>
        private const int DEFAULT_MIN_HARMONIC_RANGE = 0;
        /// <summary>
        /// Highest harmonic accepted when no narrower range is known; the bound search starts from
        /// this value and only lowers it, and hiding the harmonic column restores it.
        /// </summary>
        private const int DEFAULT_MAX_HARMONIC_RANGE = 1023;
        /// <summary>
        /// Shared message for any harmonic item that is not a number, is outside the current
        /// bounds, or is a range whose start exceeds its end.
        /// </summary>
        private readonly string HARMONIC_RANGE_ERROR_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Investigation_HarmonicsIvalidRangeCaption", "Range must be a number or a range (e.g 0-25)");
        private readonly string HARMONIC_RANGE_CAN_NOT_BE_EMPTY_MESSAGE =
    TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_Msg_HarmonicRangeCanNotBeEmpty", "Range can't be empty");
        private string _nMessage;

        /// <summary>
        /// Appended as text to the current harmonic minimum to build the default range, so a
        /// minimum of 0 gives "0-25".
        /// </summary>
        private readonly string DEFAULT_HARMONIC_DISPLAY_MAX = "-25";
        private readonly string FILTER_WATERMARK_MSG =
            TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_Msg_FilterWatermark", "Search...");
        /// <summary>
        /// Upper bound that every typed harmonic number is checked against; it is refreshed
        /// whenever the harmonic column is shown.
        /// </summary>
        private int _currentHarmonicMax = DEFAULT_MAX_HARMONIC_RANGE;
        private readonly string DEFAULT_HARMONIC_RANGE = "0-25";
        /// <summary>
        /// Backing field of SelectedMeasurementParameterSortingType. Writing this field rather than
        /// the property skips the rebuild the setter performs, which LoadAvailableParameters relies
        /// on.
        /// </summary>
        private MeasurementParameterSortingType _selectedMeasurementParameterSortingType;
        private bool _isSortingTypesVisible;
        /// <summary>
        /// The component picked last in the tree. Selecting the server node resets it to
        /// Guid.Empty.
        /// </summary>
        private Guid _selectedComponent;
        /// <summary>
        /// Cache of what each component offers, keyed by component id. Entries are only added or
        /// overwritten in this class, so a component is fetched from the server at most once unless
        /// its configuration came back null.
        /// </summary>
        private Dictionary<Guid, ComponentAvailableParametersContainer> _selectedComponentsIDsWithAvailableParameters;

        private IRealTimeDataService _rtService;


        //available paramaters
        private Group? _selectedParameter;
        private uint _selectedChannel;
        private string _selectedCustomGroup;
        private CalculationBase? _selectedBase;
        /// <summary>
        /// Feeder whose groups, phases and bases are listed. It is also written directly to
        /// preselect a feeder without triggering the SelectedFeeder setter.
        /// </summary>
        private uint _selectedFeeder;
        private bool _isCurrentSelectedComponentsHasAtMostOneFeeder;
        private PhaseMeasurementEnum? _selectedPhase;
        private bool _isDisplayHarmonicColumn;
        private HarmonicSelectionType? _selectedHarmonicSelectionType;
        /// <summary>
        /// Index from each listed parameter key to its row view model. It mirrors
        /// SelectedParameters and is what stops the same parameter from being listed twice.
        /// </summary>
        private Dictionary<MeasurementParamBaseWithQuantity, SelectedParameterViewModel> _selectedParameters;
        /// <summary>
        /// Components the available columns are computed from. Its Count is the number every
        /// "enabled only when all components support it" check compares against.
        /// </summary>
        private HashSet<Guid> _currentSelectedComponents;
        /// <summary>
        /// Every component that came in with a selection or was picked in the tree.
        /// SetSelectedParameters rebuilds the visible list from all of them, so earlier picks stay
        /// listed.
        /// </summary>
        private HashSet<Guid> _allSelectedComponents;

        private string _filter;
        private string _customGroupsFilter;
        /// <summary>
        /// The per-component selection that GetSelectedParameters returns. It is assigned only
        /// inside the StartInit worker task, so it is null until that task reaches that point.
        /// </summary>
        private ComponentsWithSelectedParametersContainer _selectedComponentsWithSelectedParameters;

        private MeasurementParameterSortingTypeViewModel _customParametersSortingTypeViewModel;

        /// <summary>
        /// Lower bound for typed harmonic numbers, maintained together with _currentHarmonicMax by
        /// the IsDisplayHarmonicColumn setter.
        /// </summary>
        private int _currentHarmonicMin;

        /// <summary>
        /// Backing field for IsFocused; the view reacts to its change notifications to focus the
        /// parameters search box.
        /// </summary>
        private bool _isFocused = false;
        private System.Timers.Timer _isFocusTimer = null;
        private System.Windows.Threading.Dispatcher _dispatcher = null;

        private bool _isCustomFocused = false;
        private System.Timers.Timer _isCustomFocusTimer = null;
        /// <summary>
        /// True until the first focus request on the parameters search box; that first request is
        /// delayed by a timer and later ones are not.
        /// </summary>
        private bool _isFirstTimeFocus = true;
        private bool _isCustomFirstTimeFocus = true;
        /// <summary>
        /// Delay, in milliseconds, before the first focus request on either search box takes
        /// effect.
        /// </summary>
        protected const int DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS = 200;

        /// <summary>
        /// Tag picker shown next to the tree. It receives the servers and the selected server from
        /// ComponentsTree.
        /// </summary>
        public TagsSelectionViewModel TagsSelectionVM { get; private set; }

        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Component tree of the single server. Its SelectionChanged event drives which component's
        /// parameters are shown.
        /// </summary>
        public TreeViewModel ComponentsTree { get; set; }

        /// <summary>
        /// The one server that every lookup, parameter request and data source in this class refers
        /// to.
        /// </summary>
        private ServerCompositeKey _serverKey;

        private IDataService _dService;

        /// <summary>
        /// Reads the selection container directly, so it must not be evaluated before StartInit has
        /// assigned that container.
        /// </summary>
        public bool IsSelectedParametersEmpty => _selectedComponentsWithSelectedParameters.IsEmpty;

        public SelectRealTimeMulticomponentParamsViewModel(ServerCompositeKey server, IEventAggregator eventAggregator, 
            IConfigurationService configurationService, IDataService dService, Dictionary<Guid, IEnumerable<MeasurementParameterBase>> selectedParams)
            : base("")
        {
            _eventAggregator = eventAggregator;
            _configurationService = configurationService;
            _serverKey = server;
            _dService = dService;
            // The index of listed parameters starts empty; SetSelectedParameters fills it once the
            // initial load finishes.
            _selectedParameters = new Dictionary<MeasurementParamBaseWithQuantity, SelectedParameterViewModel>();
            _selectedComponentsIDsWithAvailableParameters = new Dictionary<Guid, ComponentAvailableParametersContainer>();
            _isSortingTypesVisible = false;

            AvailableParameters = new System.Collections.ObjectModel.ObservableCollection<ValueAndDescription<Group>>();
            AvailableChannels = new System.Collections.ObjectModel.ObservableCollection<ValueAndDescription<uint>>();
            SelectedChannels = new System.Collections.ObjectModel.ObservableCollection<ValueAndDescription<uint>>();
            // Adding channels recomputes the bases offered under Channel sorting, and removing one
            // keeps the current bases; see the handler.
            SelectedChannels.CollectionChanged += SelectedChannels_CollectionChanged;
            AvailableCustomGroups = new System.Collections.ObjectModel.ObservableCollection<ValueAndDescription<string>>();
            AvailableBases = new System.Collections.ObjectModel.ObservableCollection<ValueAndDescription<CalculationBase>>();
            HarmonicSelectionOptions = new System.Collections.ObjectModel.ObservableCollection<OptionViewModel<HarmonicSelectionType>>();
            AvailableFeeders = new System.Collections.ObjectModel.ObservableCollection<ValueAndDescription<uint>>();
            AvailablePhases = new System.Collections.ObjectModel.ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>>();
            SelectedPhases = new System.Collections.ObjectModel.ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>>();
            // The same rule for phases under NetworkFeeder sorting.
            SelectedPhases.CollectionChanged += SelectedPhases_CollectionChanged;
            SelectedParameters = new System.Collections.ObjectModel.ObservableCollection<SelectedParameterViewModel>();
            // The view invokes this with the harmonic type the user clicked; the handler adds the
            // harmonic parameters for the current base.
            SelectedHarmonicSelectionTypeCommand = new DelegateCommand<HarmonicSelectionType?>(SelectedHarmonicSelectionTypeCommandHandler);

            // The three tabs must exist before any selection logic runs, because
            // SelectSortingTypeViewModel walks them in the order they are added.
            InitMeasurementParameterSortingTypes();

            _rtService = ServiceLocator.Current.GetInstance<IRealTimeDataService>();

            // Captured here because the constructor runs on the UI thread, and the timers and the
            // background load need a way back to it.
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            ILoggerFacade logger = ServiceLocator.Current.GetInstance<ILoggerFacade>();
            IDialogController dialogService = ServiceLocator.Current.GetInstance<IDialogController>();
            // The tree uses a preview item factory bound to the same data service, so its items
            // are built from that service's server data.
            ComponentsTree = new TreeViewModel(_eventAggregator, _dService, logger, dialogService, new PreviewTreeItemsFactory(_dService));
            ComponentsTree.SelectionChanged += ComponentsTree_SelectionChanged;
            // Both sets are created before StartInit because its worker task adds the incoming
            // component ids to _allSelectedComponents.
            _currentSelectedComponents = new HashSet<Guid>();
            _allSelectedComponents = new HashSet<Guid>();


            // Removes the user-ticked rows; see ClearAllParametersForSelectedComponentsOnTree.
            ClearAllItemsCommand = new DelegateCommand(() => { ClearAllParametersForSelectedComponentsOnTree(); });
            // IsValid is the can-execute check, so OK stays disabled while HarmonicRange does not
            // parse.
            OkCommand = new RelayCommand(() =>
            {
                InLoadingState = true;
                InLoadingState = false;

                Close();
            }, IsValid);
            // Cancel sets IsCanceled before raising RequestClose.
            CancelCommand = new DelegateCommand(() => { Cancel(); });

            // StartInit does not wait for the load, so the tag setup below runs while parameters
            // may still be loading and before the tree is filled on the dispatcher.
            StartInit(selectedParams);

            TagsSelectionVM = new TagsSelectionViewModel();
            // The tag picker gets the tree's root servers and selected server as they are at this
            // point.
            TagsSelectionVM.SetServers(ComponentsTree.RootServers.ToList());
            TagsSelectionVM.TagSelectionChanged += TagsSelectionVM_TagSelectionChanged;
            TagsSelectionVM.ServerTreeItemVM = ComponentsTree.SelectedServer;
        }

        /// <summary>
        /// Loads on a worker thread, then marshals the UI lists onto the dispatcher captured in the
        /// constructor. UI exceptions are logged, not rethrown, and callers are not given the task
        /// to await.
        /// </summary>
        public void StartInit(Dictionary<Guid, IEnumerable<MeasurementParameterBase>> selectedParams)
        {
            var task = Task.Run(async () =>
            {
                // The container is built first because it also fills _allSelectedComponents, which
                // the fetch on the next line uses as its list of ids.
                _selectedComponentsWithSelectedParameters = CreateSelectedComponentsWithParameters(selectedParams);

                // Passes false for isRT, the same value LoadAvailableParameters passes, so cached
                // containers are built the same way whichever path fetched them.
                await LoadAvailableParamsForSelectedComponents(_configurationService,
                    _allSelectedComponents,
                    false);
                // Invoke blocks the worker until the UI work is done; any exception inside it is
                // logged and the dialog stays in its current state.
                _dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Harmonic options are created before the tree is filled and before the
                        // initial selection is listed, because SetHarmonicOptionsToDefault works
                        // over those options.
                        InitHarmonicOptions();
                        LoadAvailableComponents();
                        // Lists the incoming selection. With no component current yet, every row
                        // is shown as selected.
                        SetSelectedParameters();
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                });
            });
        }

        private void TagsSelectionVM_TagSelectionChanged(object sender, EventArgs e)
        {
            // Only a change notification named IsTagsEmpty is raised; the tag selection itself is
            // not read here.
            RaisePropertyChanged("IsTagsEmpty");
        }

        private void LoadAvailableComponents()
        {
            // If the server is unknown to the data service, nothing is built and the loading and
            // visual state are left as they are.
            var server = _dService.GetServer(_serverKey);

            if (server != null)
            {
                Dictionary<ServerCompositeKey, IEnumerable<Guid>> servrsDict = new Dictionary<ServerCompositeKey, IEnumerable<Guid>>();
                var Ids = server.GetAllComponentsIDs().ToList();
                // The tree receives one entry: this server with all of its component ids.
                servrsDict[_serverKey] = server.GetAllComponentsIDs();

                ComponentsTree.Initialize(servrsDict);

                ((ComponentsTree.RootServers[0] as ServerTreeItemViewModel)).ShouldUpdateTagManager = false;
                InLoadingState = false;
                InLoadingState = false;
                VisualState = MessageWindowVisualState.Normal;
                // InLoadingState is an auto-property that raises nothing itself, so the change is
                // announced here by hand.
                RaisePropertyChanged("InLoadingState");
            }
        }

        #region Load data and logic

        /// <summary>
        /// After loading, this resets to feeder sorting, then lets SelectSortingTypeViewModel
        /// choose the tab that actually has parameters.
        /// </summary>
        private async Task LoadAvailableParameters(IConfigurationService configurationService)
        {
            InLoadingState = true;

            try
            {
                // Only the component just picked is fetched; if it is already cached, the call
                // below returns at once.
                List<Guid> selectedComponents = new List<Guid> { _selectedComponent };
                await LoadAvailableParamsForSelectedComponents(configurationService, selectedComponents, false);
                _selectedMeasurementParameterSortingType = MeasurementParameterSortingType.NetworkFeeder;
                // Announces the lists that depend on the new component; the actual rebuild happens
                // in the tab selection below.
                RaisePropertyChanged("IsSelectedParametersEmpty",
                    "MeasurementParameterSortingTypes",
                    "SelectedMeasurementParameterSortingType",
                    "FilteredAvailableParameters",
                    "IsDisplayHarmonicColumn",
                    "FilteredCustomGroups",
                    "AvailableNetworks");


                // Starts with the feeder picker hidden until FillFeederColumnSortedByNetworkFeeder
                // finds more than one feeder.
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                // Passes the current set, though the handler ignores it and only reruns tab
                // selection, which rebuilds every column.
                OnComponentsTreeSelectionChanged(_currentSelectedComponents);

                InLoadingState = false;
                InLoadingState = false;

                VisualState = MessageWindowVisualState.Normal;
                // Announced by hand because InLoadingState raises no change notification itself.
                // If anything above throws, the exception is dropped and only the loading flag is
                // reset.
                RaisePropertyChanged("InLoadingState");
            }
            catch (Exception ex)
            { InLoadingState = false; }
        }


        /// <summary>
        /// Fetches parameters only for components not already cached, so reselecting a component
        /// costs no server call. An empty or null input, or all ids already cached, returns at
        /// once.
        /// </summary>
        private async Task LoadAvailableParamsForSelectedComponents(IConfigurationService configurationService, IEnumerable<Guid> selectedComponents, bool isRT)
        {
            // Count() enumerates the sequence once just to test for emptiness.
            if (selectedComponents == null || selectedComponents.Count() == 0)
            { return; }

            List<Guid> components = new List<Guid>();
            foreach (var selectedComp in selectedComponents)
            {
                // Cached components are skipped, so only new ids go to the server.
                if (!_selectedComponentsIDsWithAvailableParameters.ContainsKey(selectedComp))
                {
                    components.Add(selectedComp);
                }
            }

            if (components.Count == 0)
            { return; }

            Dictionary<ServerCompositeKey, IEnumerable<Guid>> componentsWithindServers = new Dictionary<ServerCompositeKey, IEnumerable<Guid>>();
            Dictionary<Guid, string> electricalMap = new Dictionary<Guid, string>();
            // The request dictionary has one key, the dialog's server, with the new ids as its
            // value.
            componentsWithindServers[_serverKey] = components;

            // The parameters request and the electrical map request run one after the other, not
            // in parallel.
            var parameters = await configurationService.GetInstantParametersOfComponents(componentsWithindServers);
            FENROBEXResultStatusPair<Dictionary<Guid, string>> res = await configurationService.GetElectricalMap(_serverKey, componentsWithindServers);
            // If the electrical map request fails, an empty map is used so the parameters still
            // load without map names.
            if (res.ResponseStatus == PQZStatus.OK)
            {
                electricalMap = res.Response;
            }
            else
            {
                electricalMap = new Dictionary<Guid, string>();
            }
            try
            {
                // Servers whose status is not OK are skipped without a message, and their
                // components stay uncached.
                foreach (var paramsPerServer in parameters)
                {
                    if (paramsPerServer.Status == PQZStatus.OK)
                    {
                        foreach (var compConfByServer in paramsPerServer.Configuration)
                        {
                            // A component whose configuration is null is not cached, so picking it
                            // again sends a new request.
                            if (compConfByServer.Configuration != null)
                            {

                                ListValuesContainer<string> parametersToExcludeAsString;
                                // The exclude list is rewritten in place. Harmonic groups are
                                // dropped. Other entries are normalised to Mean, with the sync
                                // interval matching their calculation base, so they compare equal
                                // to the real-time parameters built here.
                                if (compConfByServer.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.ParametersListToExcludeFromLimited, out parametersToExcludeAsString))
                                {
                                    ListValuesContainer<string> parametersToExclude = new ListValuesContainer<string>();

                                    foreach (string paramToEx in parametersToExcludeAsString)
                                    {
                                        // The factory may return several parameters for one text
                                        // entry; only the first one is normalised and kept.
                                        List<MeasurementParameterBase> paramModified = MeasurementParameterFactory.GenerateListOfMeasurementParameters(paramToEx);
                                        // Entries the factory cannot parse are skipped.
                                        if (paramModified.Count < 1)
                                        {
                                            continue;
                                        }

                                        var curParam = paramModified.First();
                                        var groupName = curParam.GetGroupName();

                                        // Because harmonic groups are left off the rewritten list,
                                        // they are not excluded from what the real-time containers
                                        // offer.
                                        if (groupName != Group.HarmCUr.ToString() &&
                                            groupName != Group.HarmVolt.ToString() &&
                                            groupName != Group.HarmVPP.ToString())
                                        {
                                            curParam.SyncInterval = FENROBEX.Data.Measurements.Utils.GetEqualSyncAndCalcBase.GetSync(paramModified.First().CalcultionBase);
                                            curParam.Quantity = QuantityEnum.QAVG;
                                            parametersToExclude.Add(curParam.ToString());
                                        }
                                    }

                                    // Replaces the original exclude list with the normalised one,
                                    // so the configuration passed to the container below holds
                                    // only the rewritten entries.
                                    compConfByServer.Configuration.AddParamWithValue(StandardConfigurationEnum.ParametersListToExcludeFromLimited, parametersToExclude);

                                    string electricalMapName = null;

                                    // The electrical map name is attached only for components that
                                    // have an exclude list.
                                    if (electricalMap.TryGetValue(compConfByServer.Key, out electricalMapName))
                                    {
                                        compConfByServer.Configuration.AddParamWithValue(StandardConfigurationEnum.ElectricalMapName, electricalMapName);
                                    }
                                }


                                // Built from the server URL, component id, status and adjusted
                                // configuration, filtered to real-time quantities.
                                var availableComponent = new ComponentAvailableParametersContainer(paramsPerServer.Key.RootURL, compConfByServer.Key,
                                        compConfByServer.Status, compConfByServer.Configuration, isRT, AvailableParameterQuantityFilter.RealTime);

                                // Overwrites any earlier entry for the same id.
                                _selectedComponentsIDsWithAvailableParameters[compConfByServer.Key] = availableComponent;
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // An exception stops processing partway, but components cached before it stay
                // cached.
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Converts the incoming per-component parameters into data sources for the Mean quantity.
        /// Feeder and channel numbers go into the descriptor, and every component id is recorded in
        /// _allSelectedComponents. Parameter types other than the three handled here are dropped.
        /// </summary>
        private ComponentsWithSelectedParametersContainer CreateSelectedComponentsWithParameters(Dictionary<Guid, IEnumerable<MeasurementParameterBase>> configuration)
        {
            // Starts with no component ids and gains each incoming component through
            // AddParametersToComponent.
            ComponentsWithSelectedParametersContainer container = new ComponentsWithSelectedParametersContainer(new List<Guid>());
            // After the initial load no component is current, so the columns stay empty until the
            // user picks one in the tree.
            _currentSelectedComponents = new HashSet<Guid>();

            foreach (var compParams in configuration)
            {
                List<MeasurementParameterDataSource> dataSources = new List<MeasurementParameterDataSource>();

                foreach (var param in compParams.Value)
                {
                    if (param is NetworkFeederMeasurementParameter)
                    {
                        var feedParam = param as NetworkFeederMeasurementParameter;
                        if (feedParam != null)
                        {
                            ParameterDescriptor desc = new ParameterDescriptor
                            {
                                Feeder = feedParam.FeederNumber
                            };
                            // Feeder parameters carry their feeder number in the descriptor;
                            // quantity is always Avg here.
                            var dataSource = new MeasurementParameterDataSource(_serverKey.RootURL, compParams.Key, param, QuantityType.Avg, desc);
                            dataSources.Add(dataSource);
                        }
                    }
                    else if (param is ChannelMeasurementParameter)
                    {
                        var chanParam = param as ChannelMeasurementParameter;
                        ParameterDescriptor desc = new ParameterDescriptor
                        {
                            Channel = chanParam.ChannelNumber
                        };
                        var dataSource = new MeasurementParameterDataSource(_serverKey.RootURL, compParams.Key, param, QuantityType.Avg, desc);
                        dataSources.Add(dataSource);
                    }
                    else if (param is CustomMeasurementParameter)
                    {
                        // Custom parameters get no descriptor, since they have neither feeder nor
                        // channel.
                        var dataSource = new MeasurementParameterDataSource(_serverKey.RootURL, compParams.Key, param, QuantityType.Avg, null);
                        dataSources.Add(dataSource);
                    }
                }

                // A component whose parameters were all dropped is still added, with an empty
                // list.
                container.AddParametersToComponent(compParams.Key, dataSources);

                if (!_allSelectedComponents.Contains(compParams.Key))
                {
                    _allSelectedComponents.Add(compParams.Key);
                }
            }

            return container;
        }

        #endregion


        #region On select compoennt tree
        /// <summary>
        /// Only the first selected tree item is used. A component becomes the single current
        /// component and is added to the set of all components, which keeps earlier selections.
        /// </summary>
        private async void ComponentsTree_SelectionChanged(object sender, SelectionChangedArgs e)
        {
            // The tag picker follows the tree's selected server on every selection change,
            // whatever was picked.
            TagsSelectionVM.ServerTreeItemVM = ComponentsTree.SelectedServer;

            // Components
            if (e.SelectedTreeItems != null && e.SelectedTreeItems.Count() > 0)
            {
                // Items that are not components, such as the server node, leave compTreeItem null
                // and skip the component branch.
                var compTreeItem = e.SelectedTreeItems.First() as ComponentTreeItemViewModel;

                if (compTreeItem != null)
                {
                    _selectedComponent = compTreeItem.ComponentKey;
                    // The current set is replaced by this single component, so the columns
                    // describe one component at a time.
                    _currentSelectedComponents = new HashSet<Guid> { _selectedComponent };
                    _allSelectedComponents.Add(_selectedComponent);

                    if (_allSelectedComponents != null && _allSelectedComponents.Count > 0)
                    {
                        IsSortingTypesVisible = true;
                    }
                    else
                    {
                        IsSortingTypesVisible = false;
                    }

                    // An async void handler: the tree event returns before loading finishes, and
                    // the await resumes on the UI thread.
                    await LoadAvailableParameters(_configurationService);
                }
                // Selecting the server node clears the current component and hides the sorting
                // tabs.
                if (e.SelectedTreeItems.First() is PreviewServerTreeItemViewModel)
                {
                    _selectedComponent = Guid.Empty;
                    AvailableParameters.Clear();
                    IsSortingTypesVisible = false;
                }
            }
        }
        #endregion

        #region ManageMeasurementParameterSortingTypes
        /// <summary>
        /// Only additions recompute the bases. Removals keep the current list. A reset clears the
        /// bases and harmonic choices.
        /// </summary>
        private void SelectedChannels_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // Bases depend on which channels are chosen, so they are cleared and the
                    // harmonic choice is reset before being recomputed.
                    AvailableBases.Clear();
                    SetHarmonicOptionsToDefault();
                    var selectedtype = SelectedMeasurementParameterSortingType;
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        // Only Channel sorting recomputes bases here; other tabs just clear them.
                        case MeasurementParameterSortingType.Channel:
                            FillBasedOnColumnSortedByChannel();
                            break;
                        default:
                            break;
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // A Reset, as raised by Clear(), empties the bases with nothing to recompute.
                    AvailableBases.Clear();
                    SetHarmonicOptionsToDefault();
                    break;
            }
        }

        private void InitMeasurementParameterSortingTypes()
        {
            // Tabs are added in the order NetworkFeeder, Channel, Custom;
            // SelectSortingTypeViewModel's default choice depends on that order.
            MeasurementParameterSortingTypes = new System.Collections.ObjectModel.ObservableCollection<MeasurementParameterSortingTypeViewModel>();

            MeasurementParameterSortingTypeViewModel networkFeeder = new MeasurementParameterSortingTypeViewModel(EnumHelper.Description(MeasurementParameterSortingType.NetworkFeeder),
                ToolBarLocation.Left,
                MeasurementParameterSortingType.NetworkFeeder);
            MeasurementParameterSortingTypes.Add(networkFeeder);

            MeasurementParameterSortingTypeViewModel channel = new MeasurementParameterSortingTypeViewModel(EnumHelper.Description(MeasurementParameterSortingType.Channel),
                ToolBarLocation.Center,
                MeasurementParameterSortingType.Channel);
            MeasurementParameterSortingTypes.Add(channel);

            MeasurementParameterSortingTypeViewModel custom = new MeasurementParameterSortingTypeViewModel(EnumHelper.Description(MeasurementParameterSortingType.Custom),
                ToolBarLocation.Right,
                MeasurementParameterSortingType.Custom);
            MeasurementParameterSortingTypes.Add(custom);
        }


        /// <summary>
        /// Clears every column and previous pick, rebuilds the first column for the new mode, then
        /// re-lists the stored selections. The stored selections survive the mode switch because
        /// they live in _selectedComponentsWithSelectedParameters.
        /// </summary>
        private void SetDataAccordingMeasurementParameterSortingType()
        {
            // Empties every column first, so nothing from the previous tab can be picked in the
            // new one.
            ClearPreviousUserSelections();
            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.Channel:
                    BuildAvailableParametersSortedByChannel();
                    break;
                case MeasurementParameterSortingType.NetworkFeeder:
                    FillFeederColumnSortedByNetworkFeeder();
                    break;
                case MeasurementParameterSortingType.Custom:
                    BuidAvailableParametersSortedByCustom();
                    break;
                default:
                    break;
            }
            // Runs for every mode, so the selected list is rebuilt from the container after each
            // tab change.
            SetSelectedParameters();

        }

        /// <summary>
        /// Clears only the UI lists and the local index. The per-component selection container is
        /// left untouched.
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


            // Hides the feeder picker until FillFeederColumnSortedByNetworkFeeder finds more than
            // one feeder.
            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
        }

        /// <summary>
        /// Enables each sorting tab whose parameters exist and picks a default. Tabs are visited in
        /// the order they were added: NetworkFeeder, Channel, Custom. NetworkFeeder is chosen when
        /// present; Channel is chosen only if NetworkFeeder is absent; Custom is chosen only if
        /// neither is present.
        /// </summary>
        private void SelectSortingTypeViewModel()
        {
            bool wasSelectedMeasurementParameterSortingTypeFound = false;
            // Clearing here matters when no tab has parameters: then no assignment happens and the
            // columns stay empty instead of showing the previous component's data.
            ClearPreviousUserSelections();
            foreach (var item in this.MeasurementParameterSortingTypes)
            {
                switch (item.SortingType)
                {
                    case MeasurementParameterSortingType.Channel:
                        if (IsChannelsParametersExist())
                        {
                            item.IsEnabled = true;
                            if (!wasSelectedMeasurementParameterSortingTypeFound)
                            {
                                wasSelectedMeasurementParameterSortingTypeFound = true;
                                // Each assignment to SelectedMeasurementParameterSortingType
                                // rebuilds all lists through its setter.
                                SelectedMeasurementParameterSortingType = item.SortingType;
                            }
                        }
                        else
                        {
                            item.IsEnabled = false;
                        }
                        break;
                    case MeasurementParameterSortingType.NetworkFeeder:
                        if (IsNetworkFeederParametersExist())
                        {
                            // This sets the found flag but does not check it first, since it is
                            // the first tab visited.
                            wasSelectedMeasurementParameterSortingTypeFound = true;
                            item.IsEnabled = true;
                            SelectedMeasurementParameterSortingType = item.SortingType;
                        }
                        else
                        {
                            item.IsEnabled = false;
                        }
                        break;
                    case MeasurementParameterSortingType.Custom:
                        // Counted with duplicates removed, so two components offering the same
                        // group count as one.
                        int numberOfCustomParameters = GetNumberOfCustomParameters();
                        item.DisplayName = EnumHelper.Description(MeasurementParameterSortingType.Custom);
                        // The tab name is reset from the enum description each time, so any change
                        // to DisplayName elsewhere is overwritten here.
                        item.IsEnabled = (numberOfCustomParameters == 0) ? false : true;
                        // Custom is chosen only when neither standard tab was selected.
                        if (numberOfCustomParameters != 0 && !wasSelectedMeasurementParameterSortingTypeFound)
                        {
                            SelectedMeasurementParameterSortingType = item.SortingType;
                        }
                        break;
                    case MeasurementParameterSortingType.None:
                        break;
                    default:
                        break;
                }
            }
        }

        #region ByChannel

        /// <summary>
        /// Returns true as soon as any current component has channel parameters; with no current
        /// components it returns false.
        /// </summary>
        private bool IsChannelsParametersExist()
        {
            var components = GetAvailableParametersContainersForCurrentSelectedComponents();
            foreach (var item in components)
            {
                if (item.IsChannelParametersExist(ChartDisplayType.None))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the group column for Channel sorting from every current component's channel
        /// groups.
        /// </summary>
        private void BuildAvailableParametersSortedByChannel()
        {
            IEnumerable<Group> availableParameters = new List<Group>();
            var components = GetAvailableParametersContainersForCurrentSelectedComponents();
            foreach (var comp in components)
            {
                var groups = comp.GetSupportedChannelParametersGroups(ChartDisplayType.None);
                if (groups != null)
                {
                    // Concat builds a lazy chain, which is enumerated once in the counting loop
                    // below.
                    availableParameters = availableParameters.Concat(groups);
                }
            }

            // Counts how many current components support each group. The count is used only for
            // de-duplication here, because channel groups are always enabled.
            Dictionary<Group, int> jointGroups = new Dictionary<Group, int>();
            foreach (Group group in availableParameters)
            {
                if (jointGroups.ContainsKey(group))
                {
                    jointGroups[group]++;
                }
                else
                { jointGroups[group] = 1; }
            }

            var keys = new List<Group>(jointGroups.Keys);
            try
            {
                // If the sort throws, the error is logged and the groups keep the order they were
                // counted in.
                keys.Sort((x, y) => EnumHelper.Description(x).CompareTo(EnumHelper.Description(y)));
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }

            foreach (Group group in keys)
            {
                ValueAndDescription<Group> item = new ValueAndDescription<Group>();
                item.Value = group;
                item.Description = EnumHelper.Description(group);
                // Unlike the feeder group column, channel groups are enabled regardless of how
                // many components support them.
                item.IsEnabled = true;
                AvailableParameters.Add(item);
            }

        }

        /// <summary>
        /// Called from the SelectedParameter setter only when a group is set, so
        /// _selectedParameter.Value is safe here. Changing the group clears bases and harmonic
        /// choices first.
        /// </summary>
        private void FillChannelsColumnSortedByChannel()
        {
            AvailableChannels.Clear();
            AvailableBases.Clear();
            SetHarmonicOptionsToDefault();

            IEnumerable<Tuple<uint, string>> availableChannels = new List<Tuple<uint, string>>();
            var components = GetAvailableParametersContainersForCurrentSelectedComponents();
            foreach (var comp in components)
            {
                // Each channel comes as a number and name pair; equal pairs from several
                // components collapse into one entry below.
                var channels = comp.GetSupportedChannelParametersByGroup(_selectedParameter.Value, ChartDisplayType.None);
                if (channels != null)
                {
                    availableChannels = availableChannels.Concat(channels);
                }
            }

            Dictionary<Tuple<uint, string>, int> jointAvailableChannels = new Dictionary<Tuple<uint, string>, int>();
            foreach (var item in availableChannels)
            {
                if (jointAvailableChannels.ContainsKey(item))
                {
                    jointAvailableChannels[item]++;
                }
                else
                { jointAvailableChannels[item] = 1; }
            }

            // Channels are ordered by name text, so a name such as "Ch10" sorts before "Ch2".
            List<Tuple<uint, string>> ascendingChannels = new List<Tuple<uint, string>>(jointAvailableChannels.Keys);

            ascendingChannels.Sort(delegate (Tuple<uint, string> x, Tuple<uint, string> y)
            {
                return x.Item2.CompareTo(y.Item2);
            });

            List<ValueAndDescription<uint>> chans = new List<ValueAndDescription<uint>>();
            foreach (var item in ascendingChannels)
            {
                ValueAndDescription<uint> chan = new ValueAndDescription<uint>();
                chan.Value = item.Item1;
                chan.Description = item.Item2;
                chan.IsEnabled = true;
                chans.Add(chan);
            }

            // Sorts again by description, which matches the name order above; if a comparison
            // throws, it is logged and the pair counts as equal.
            chans.Sort(delegate (ValueAndDescription<uint> a, ValueAndDescription<uint> b)
            {
                try
                {
                    return a.Description.CompareTo(b.Description);
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
                return 0;
            });

            foreach (var item in chans)
            {
                AvailableChannels.Add(item);
            }
        }


        /// <summary>
        /// Runs when a channel is added; it needs a group to be chosen and reads every channel
        /// currently in SelectedChannels.
        /// </summary>
        private void FillBasedOnColumnSortedByChannel()
        {
            AvailableBases.Clear();
            IEnumerable<CalculationBase> availableBases = new List<CalculationBase>();
            foreach (var selectedChannel in SelectedChannels)
            {
                var components = GetAvailableParametersContainersForCurrentSelectedComponents();
                foreach (var comp in components)
                {
                    // Bases from all selected channels are pooled, so a base is offered if any
                    // channel supports it.
                    var newAvailableBases = comp.GetSupportedChannelParametersBases(_selectedParameter.Value, selectedChannel.Value);
                    if (newAvailableBases != null)
                    {
                        availableBases = availableBases.Concat(newAvailableBases);
                    }

                }
            }

            Dictionary<CalculationBase, int> jointAvailableBases = new Dictionary<CalculationBase, int>();
            foreach (var item in availableBases)
            {
                if (jointAvailableBases.ContainsKey(item))
                {
                    jointAvailableBases[item]++;
                }
                else
                { jointAvailableBases[item] = 1; }
            }

            var keys = new List<CalculationBase>(jointAvailableBases.Keys);

            // Bases are sorted by the enum's own order, not by their descriptions.
            keys.Sort();

            foreach (var calBase in keys)
            {
                var item = new ValueAndDescription<CalculationBase>();
                item.Value = calBase;
                item.Description = EnumHelper.Description(calBase);
                // Channel bases are all enabled; no support count is checked here.
                item.IsEnabled = true;
                AvailableBases.Add(item);
            }
        }

        private void SetSelectedParameterSortedByChannel()
        {
            // Copied into a list so First can be taken; it throws if no current component has
            // loaded parameters.
            var components = new List<ComponentAvailableParametersContainer>(GetAvailableParametersContainersForCurrentSelectedComponents());

            var comp = components.First(); // Must be only one because when we are in rt parameters mode , user can select only one comp ans swap them
            MeasurementParameterBase paramBase = null;

            foreach (var selectedChannel in SelectedChannels)
            {
                // Needs both a group and a base; when the container returns null for a channel,
                // AddSelectedParameters skips it.
                paramBase = comp.GetSelectedChannelParameter(_selectedParameter.Value, selectedChannel.Value, _selectedBase.Value, QuantityEnum.QAVG, ChartDisplayType.None);
                AddSelectedParameters(paramBase);
            }

        }

        #endregion

        #region NetworkFeeder

        /// <summary>
        /// Returns true if any current component has network feeder parameters;
        /// SelectSortingTypeViewModel prefers this tab when it does.
        /// </summary>
        private bool IsNetworkFeederParametersExist()
        {
            var components = GetAvailableParametersContainersForCurrentSelectedComponents();
            foreach (var item in components)
            {
                if (item.IsNetworkFeederParametersExist(ChartDisplayType.None))
                {
                    return true;
                }
            }
            return false;
        }

        private void FillFeederColumnSortedByNetworkFeeder()
        {
            IEnumerable<Tuple<uint, string>> availableFeeders = new List<Tuple<uint, string>>();
            var components = GetAvailableParametersContainersForCurrentSelectedComponents();
            foreach (var comp in components)
            {
                var feeders = comp.GetSupportedNetworkFeederParametersFeederNumbersAndFeederNames();
                if (feeders != null)
                {
                    // Feeders are number and name pairs, so two components with the same feeder
                    // number but different names give two entries.
                    availableFeeders = availableFeeders.Concat(feeders);
                }
            }

            // Counts how many current components report each feeder. A feeder is enabled only when
            // every current component has it, that is, when its count equals
            // _currentSelectedComponents.Count.
            Dictionary<Tuple<uint, string>, int> jointAvailableFeeders = new Dictionary<Tuple<uint, string>, int>();
            foreach (var item in availableFeeders)
            {
                if (jointAvailableFeeders.ContainsKey(item))
                {
                    jointAvailableFeeders[item]++;
                }
                else
                { jointAvailableFeeders[item] = 1; }
            }

            // Sorted by feeder name, not number, so feeder 10 can appear before feeder 2.
            List<Tuple<uint, string>> ascendingFeeders = new List<Tuple<uint, string>>(jointAvailableFeeders.Keys);

            ascendingFeeders.Sort(delegate (Tuple<uint, string> x, Tuple<uint, string> y)
            {
                return x.Item2.CompareTo(y.Item2);
            });


            foreach (var item in ascendingFeeders)
            {
                ValueAndDescription<uint> feeder = new ValueAndDescription<uint>();
                feeder.Value = item.Item1;
                feeder.Description = item.Item2;
                // Example: with one current component, every feeder it reports has count 1 and is
                // enabled.
                feeder.IsEnabled = (jointAvailableFeeders[item] == _currentSelectedComponents.Count) ? true : false;
                AvailableFeeders.Add(feeder);
            }

            // With no feeders, parameters are still built using whatever _selectedFeeder already
            // holds.
            if (AvailableFeeders.Count == 0)
            {
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                // Also clears and rebuilds the phase and base columns through
                // BuildAvailableParametersSortedByNetworkFeeder.
                BuildAvailableParametersSortedByNetworkFeeder();
            }
            else if (AvailableFeeders.Count == 1)//Just selecting the only network that is available.
            {
                // Written to the field so the SelectedFeeder setter does not rebuild the groups
                // twice; the build call follows.
                this._selectedFeeder = AvailableFeeders[0].Value;
                IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
                BuildAvailableParametersSortedByNetworkFeeder();
            }
            else//general case when there are more than one networks
            {
                // With several feeders the first one in name order is preselected, and
                // SelectedFeeder is raised so the view shows that choice. The backing field is
                // written directly so the setter does not rebuild the parameters a second time.
                this._selectedFeeder = AvailableFeeders[0].Value;
                RaisePropertyChanged("SelectedFeeder");
                IsCurrentSelectedComponentsHasAtMostOneFeeder = false;
                BuildAvailableParametersSortedByNetworkFeeder();
            }
        }

        private void BuildAvailableParametersSortedByNetworkFeeder()
        {
            // Changing the feeder invalidates every later column, so phases, chosen phases, bases
            // and harmonic choices are cleared before the groups are rebuilt.
            AvailableParameters.Clear();

            AvailablePhases.Clear();
            SelectedPhases.Clear();

            AvailableBases.Clear();
            SetHarmonicOptionsToDefault();

            IEnumerable<Group> availableParameters = new List<Group>();
            var components = GetAvailableParametersContainersForCurrentSelectedComponents();
            foreach (var comp in components)
            {
                // Groups are read for the feeder held in _selectedFeeder, so that field must be
                // set first.
                var groups = comp.GetSupportednetworkFeederParametersGroups(_selectedFeeder, ChartDisplayType.None);
                if (groups != null)
                {
                    availableParameters = availableParameters.Concat(groups);
                }
            }

            Dictionary<Group, int> jointGroups = new Dictionary<Group, int>();
            foreach (Group group in availableParameters)
            {
                if (jointGroups.ContainsKey(group))
                {
                    jointGroups[group]++;
                }
                else
                { jointGroups[group] = 1; }
            }

            var keys = new List<Group>(jointGroups.Keys);
            try
            {
                // A failing sort is logged, and the groups then keep their counting order.
                keys.Sort((x, y) => EnumHelper.Description(x).CompareTo(EnumHelper.Description(y)));
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }

            foreach (Group group in keys)
            {
                ValueAndDescription<Group> item = new ValueAndDescription<Group>();
                item.Value = group;
                item.Description = EnumHelper.Description(group);
                // A group is enabled only when all current components support it on the selected
                // feeder. If they differ, it is shown but disabled.
                item.IsEnabled = (jointGroups[group] == _currentSelectedComponents.Count) ? true : false;
                AvailableParameters.Add(item);
            }
        }


        /// <summary>
        /// Runs when a group is chosen under feeder sorting; clearing SelectedPhases triggers the
        /// Reset branch of its collection handler.
        /// </summary>
        private void FillPhasesColumnSortedByFeederNetwork()
        {
            AvailablePhases.Clear();
            SelectedPhases.Clear();

            AvailableBases.Clear();
            SetHarmonicOptionsToDefault();

            IEnumerable<PhaseMeasurementEnum> availablePhases = new List<PhaseMeasurementEnum>();
            var components = GetAvailableParametersContainersForCurrentSelectedComponents();
            foreach (var comp in components)
            {
                // Needs both a feeder and a group; phases come from each current component for
                // that pair.
                var phases = comp.GetSupportedNetworkFeederParametersPhases(_selectedFeeder, _selectedParameter.Value, ChartDisplayType.None);
                if (phases != null)
                {
                    availablePhases = availablePhases.Concat(phases);
                }
            }

            Dictionary<PhaseMeasurementEnum, int> jointAvailablePhases = new Dictionary<PhaseMeasurementEnum, int>();
            foreach (var item in availablePhases)
            {
                if (jointAvailablePhases.ContainsKey(item))
                {
                    jointAvailablePhases[item]++;
                }
                else
                { jointAvailablePhases[item] = 1; }
            }

            var keys = new List<PhaseMeasurementEnum>(jointAvailablePhases.Keys);
            // Phases are ordered by the enum's values.
            keys.Sort();

            foreach (var phase in keys)
            {
                ValueAndDescription<PhaseMeasurementEnum> item = new ValueAndDescription<PhaseMeasurementEnum>();
                item.Value = phase;
                item.Description = EnumHelper.Description(phase);
                // A phase is enabled only when every current component supports it.
                item.IsEnabled = (jointAvailablePhases[phase] == _currentSelectedComponents.Count) ? true : false;
                AvailablePhases.Add(item);
            }
        }

        /// <summary>
        /// Recomputed whenever a phase is added; it pools bases over every chosen phase and current
        /// component.
        /// </summary>
        private void FillBasedOnColumnSortedByFeederNetwork()
        {
            AvailableBases.Clear();
            IEnumerable<CalculationBase> availableBases = new List<CalculationBase>();
            foreach (var selectedPhase in SelectedPhases)
            {
                var components = GetAvailableParametersContainersForCurrentSelectedComponents();
                foreach (var comp in components)
                {
                    // Each phase contributes its bases separately, so a base shared by three
                    // phases is counted three times, which the enable check below expects.
                    var newAvailableBases = comp.GetSupportedNetworkFeederParametersBases(_selectedFeeder, _selectedParameter.Value, selectedPhase.Value);
                    if (newAvailableBases != null)
                    {
                        availableBases = availableBases.Concat(newAvailableBases);
                    }

                }
            }

            Dictionary<CalculationBase, int> jointAvailableBases = new Dictionary<CalculationBase, int>();
            foreach (var item in availableBases)
            {
                if (jointAvailableBases.ContainsKey(item))
                {
                    jointAvailableBases[item]++;
                }
                else
                { jointAvailableBases[item] = 1; }
            }

            var keys = new List<CalculationBase>(jointAvailableBases.Keys);
            keys.Sort();

            foreach (var calcBase in keys)
            {
                var item = new ValueAndDescription<CalculationBase>();
                item.Value = calcBase;
                item.Description = EnumHelper.Description(calcBase);
                // Bases are counted once per component and per selected phase. A base is enabled
                // only when it exists for all of those pairs. For example, 1 component and 3
                // phases need a count of 3.
                item.IsEnabled = (jointAvailableBases[calcBase] == _currentSelectedComponents.Count * SelectedPhases.Count) ? true : false;
                AvailableBases.Add(item);
            }
        }

        /// <summary>
        /// Adds one parameter per chosen phase for the current feeder, group and base; it needs a
        /// base to be chosen.
        /// </summary>
        private void SetSelectedParameterSortedByFeederNetwork()
        {
            var components = new List<ComponentAvailableParametersContainer>(GetAvailableParametersContainersForCurrentSelectedComponents());

            var comp = components.First(); // Must be only one because when we are in rt parameters mode , user can select only one comp ans swap them
            MeasurementParameterBase paramBase = null;
            foreach (var selectedPhase in SelectedPhases)
            {
                // Quantity is always the average, matching the Avg data sources built elsewhere.
                paramBase = comp.GetSelectedNetworkFeederParameter(_selectedFeeder, _selectedParameter.Value, selectedPhase.Value, _selectedBase.Value, QuantityEnum.QAVG);
                AddSelectedParameters(paramBase);
            }

        }

        #endregion

        #region Custom

        /// <summary>
        /// Returns custom group names from all current components, duplicates included; callers
        /// count or remove them.
        /// </summary>
        private IEnumerable<string> GetCustomParameters()
        {
            IEnumerable<string> availableParameters = new List<string>();
            var components = GetAvailableParametersContainersForCurrentSelectedComponents();
            foreach (var comp in components)
            {
                var groups = comp.GetSupportedCustomParametersGroupNames();
                if (groups != null)
                {
                    availableParameters = availableParameters.Concat(groups);
                }
            }

            return availableParameters;
        }

        private void BuidAvailableParametersSortedByCustom()
        {
            var availableParameters = GetCustomParameters();

            Dictionary<string, int> jointGroups = new Dictionary<string, int>();
            foreach (var group in availableParameters)
            {
                if (jointGroups.ContainsKey(group))
                {
                    jointGroups[group]++;
                }
                else
                { jointGroups[group] = 1; }
            }

            var keys = new List<string>(jointGroups.Keys);
            // Keys are sorted with the default string comparer on the raw key, not on the
            // translated text shown to the user.
            keys.Sort();

            foreach (var key in keys)
            {
                ValueAndDescription<string> item = new ValueAndDescription<string>();
                item.Value = key;
                // Custom group keys are shown through translation, and the key itself is the
                // lookup id.
                item.Description = TranslationManager.Instance.TranslateOrSetDefault(key, null);
                // A custom group is enabled only when every current component offers it.
                item.IsEnabled = (jointGroups[key] == _currentSelectedComponents.Count) ? true : false;
                AvailableCustomGroups.Add(item);
            }
        }

        /// <summary>
        /// Counts distinct custom group names across the current components, so duplicates between
        /// components count once.
        /// </summary>
        private int GetNumberOfCustomParameters()
        {
            var availableParameters = GetCustomParameters();

            Dictionary<string, int> jointGroups = new Dictionary<string, int>();
            foreach (var group in availableParameters)
            {
                if (jointGroups.ContainsKey(group))
                {
                    jointGroups[group]++;
                }
                else
                { jointGroups[group] = 1; }
            }

            return jointGroups.Count;

        }

        /// <summary>
        /// Uses the custom group held in _selectedCustomGroup; SelectedCustomGroup calls this only
        /// when that group is non-empty and the Custom tab is active.
        /// </summary>
        private void FillBasedOnColumnSortedByCustomGroup()
        {
            AvailableBases.Clear();
            IEnumerable<CalculationBase> availableBases = new List<CalculationBase>();
            var components = GetAvailableParametersContainersForCurrentSelectedComponents();
            foreach (var comp in components)
            {
                var newAvailableBases = comp.GetSupportedCustomParametersBases(_selectedCustomGroup);
                if (newAvailableBases != null)
                {
                    availableBases = availableBases.Concat(newAvailableBases);
                }
            }

            Dictionary<CalculationBase, int> jointAvailableBases = new Dictionary<CalculationBase, int>();
            foreach (var item in availableBases)
            {
                if (jointAvailableBases.ContainsKey(item))
                {
                    jointAvailableBases[item]++;
                }
                else
                { jointAvailableBases[item] = 1; }
            }

            foreach (var item in jointAvailableBases.Keys)
            {
                ValueAndDescription<CalculationBase> availableBase = new ValueAndDescription<CalculationBase>();
                availableBase.Value = item;
                availableBase.Description = EnumHelper.Description(item);
                // Custom bases keep the dictionary's enumeration order and are not sorted like the
                // other base lists.
                availableBase.IsEnabled = (jointAvailableBases[item] == _currentSelectedComponents.Count) ? true : false;
                AvailableBases.Add(availableBase);
            }


        }


        /// <summary>
        /// Adds a single parameter, because a custom group has no phase or channel to loop over.
        /// </summary>
        private void SetSelectedParametersSortedByCustom()
        {
            var components = new List<ComponentAvailableParametersContainer>(GetAvailableParametersContainersForCurrentSelectedComponents());

            var comp = components.First(); // Must be only one because when we are in rt parameters mode , user can select only one comp ans swap them
            MeasurementParameterBase paramBase = null;

            paramBase = comp.GetSelectedCustomParameter(_selectedCustomGroup, _selectedBase.Value, QuantityEnum.QAVG);
            AddSelectedParameters(paramBase);

        }

        #endregion

        #endregion

        /// <summary>
        /// Shows the harmonic column only for harmonic groups. Setting IsDisplayHarmonicColumn also
        /// recomputes the harmonic bounds and resets HarmonicRange.
        /// </summary>
        private bool DisplayHarmonicColumnForStandardParameters(Group group)
        {
            // Setting the column to false first resets the bounds and range even when the new
            // group is harmonic; the true assignment then recomputes them.
            bool reasult = false;
            IsDisplayHarmonicColumn = false;
            if (AttributeHelper.IsHarmonic(group))
            {
                IsDisplayHarmonicColumn = true;
                reasult = true;
            }

            return reasult;
        }

        private bool DisplayHarmonicColumnForCustomParameters(string paramCode)
        {
            bool reasult = false;
            IsDisplayHarmonicColumn = false;
            Group group;
            // The group is taken from the text before the first '_' in paramCode, so the code must
            // contain '_'. If the prefix is not a Group name, the harmonic column stays hidden.
            if (Enum.TryParse(paramCode.Substring(0, paramCode.IndexOf("_")), out group))
            {

                if (AttributeHelper.IsHarmonic(group))
                {
                    IsDisplayHarmonicColumn = true;
                    reasult = true;
                }
            }

            return reasult;

        }

        #region Harmonics display

        /// <summary>
        /// Runs the same per-mode add as SelectedBase, now with a harmonic type, so
        /// AddSelectedParameters can expand the range.
        /// </summary>
        private void SelectedHarmonicSelectionTypeCommandHandler(HarmonicSelectionType? selectedType)
        {
            _selectedHarmonicSelectionType = selectedType;

            // Each call adds again for every chosen phase or channel; entries already listed are
            // skipped by AddSelectedParameter.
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

        /// <summary>
        /// Builds the four harmonic filters in the order All, Odd, Even, MultipleOfThree, each
        /// created with true passed for its last argument, then clears every selection.
        /// </summary>
        private void InitHarmonicOptions()
        {
            OptionViewModel<HarmonicSelectionType> option = new OptionViewModel<HarmonicSelectionType>(EnumHelper.Description(HarmonicSelectionType.All), HarmonicSelectionType.All, true);
            HarmonicSelectionOptions.Add(option);

            option = new OptionViewModel<HarmonicSelectionType>(EnumHelper.Description(HarmonicSelectionType.Odd), HarmonicSelectionType.Odd, true);
            HarmonicSelectionOptions.Add(option);

            option = new OptionViewModel<HarmonicSelectionType>(EnumHelper.Description(HarmonicSelectionType.Even), HarmonicSelectionType.Even, true);
            HarmonicSelectionOptions.Add(option);

            option = new OptionViewModel<HarmonicSelectionType>(EnumHelper.Description(HarmonicSelectionType.MultipleOfThree), HarmonicSelectionType.MultipleOfThree, true);
            HarmonicSelectionOptions.Add(option);
            // Clears the IsSelected flags and also hides the harmonic column, which restores the
            // default range text.
            SetHarmonicOptionsToDefault();
        }

        private void SetHarmonicOptionsToDefault()
        {
            // Hiding the column resets the bounds to 0-1023 and HarmonicRange to the default text
            // through the setter.
            IsDisplayHarmonicColumn = false;

            // Guards against the options collection being replaced with null from outside, since
            // it has a public setter.
            if (HarmonicSelectionOptions == null)
            {
                return;
            }
            foreach (var op in HarmonicSelectionOptions)
            {
                op.IsSelected = false;
            }

            // Forgetting the type makes AddSelectedParameters treat later additions as All until a
            // type is picked again.
            _selectedHarmonicSelectionType = null;
        }


        /// <summary>
        /// Parses a comma-separated list where each item is a single harmonic or an inclusive "a-b"
        /// range. For example, "0-3,7" gives {0,1,2,3,7}. On the first bad item it returns the
        /// harmonics collected so far and sets errorMessage, so callers must check errorMessage
        /// before using the set.
        /// </summary>
        private HashSet<int> GetHarmonicHumbers(string HarmonicRange, out string errorMessage)
        {
            errorMessage = null;
            HashSet<int> res = new HashSet<int>();
            // Null, empty or whitespace-only input is reported with its own message and yields an
            // empty set.
            if (IsStringMissing(HarmonicRange))
            {
                errorMessage = HARMONIC_RANGE_CAN_NOT_BE_EMPTY_MESSAGE;
                return res;
            }

            // int.TryParse accepts leading and trailing spaces, so "1, 3-5" gives {1,3,4,5}.
            var splitHarmonicRangeByComma = HarmonicRange.Split(',');
            foreach (var splitItem in splitHarmonicRangeByComma)
            {
                // Each item is first tried as a single number. Only if that fails is it tried as a
                // range, and the first error is cleared so it does not leak into the range
                // attempt.
                int hstatus = ConvertStringToHarmonicNumber(splitItem, out errorMessage);
                if (errorMessage == null)
                {
                    // The result is a HashSet, so overlapping items such as "1-5,3" add each
                    // harmonic only once.
                    res.Add(hstatus);
                }
                else
                {
                    errorMessage = null;
                    var hrStatus = ConvertStringToHarmonicRange(splitItem, out errorMessage);
                    if (errorMessage == null)
                    {
                        // Inclusive on both ends: "2-4" adds 2, 3 and 4.
                        for (int i = hrStatus.Item1; i <= hrStatus.Item2; i++)
                        {
                            res.Add(i);
                        }
                    }
                    else
                    {
                        // The partial set is returned with the error set; AddSelectedParameters
                        // then adds nothing.
                        return res;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// On failure the returned int is still the parsed value or 0, so callers must judge
        /// success by errorMessage alone. Values outside the current min..max count as errors.
        /// </summary>
        private int ConvertStringToHarmonicNumber(string numStr, out string errorMessage)
        {
            errorMessage = null;
            // Starts at -1, but a failed TryParse sets it to 0 before it is returned.
            int startHarmonicRange = -1;
            if (!int.TryParse(numStr, out startHarmonicRange))
            {
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
            }
            else if (startHarmonicRange < _currentHarmonicMin || startHarmonicRange > _currentHarmonicMax)
            {
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
            }

            return startHarmonicRange;
        }

        /// <summary>
        /// Splits on '-' and uses only the first two parts. A start greater than the end, such as
        /// "9-3", is rejected.
        /// </summary>
        private Tuple<int, int> ConvertStringToHarmonicRange(string rangeStr, out string errorMessage)
        {
            errorMessage = null;

            // "5" with no dash gives a single part; that case is not reached here because a valid
            // single number already succeeded in GetHarmonicHumbers.
            string[] splitRangeStr = rangeStr.Split('-');

            int startHarmonicRange = ConvertStringToHarmonicNumber(splitRangeStr[0], out errorMessage);
            if (errorMessage != null)
            {
                return null;
            }

            // Both ends are checked against the current bounds, so "0-50" fails when the maximum
            // is 40.
            int endHarmonicRange = ConvertStringToHarmonicNumber(splitRangeStr[1], out errorMessage);
            if (errorMessage != null)
            {
                return null;
            }

            // Equal ends are allowed, so "5-5" selects harmonic 5 alone.
            if (startHarmonicRange > endHarmonicRange)
            {
                errorMessage = HARMONIC_RANGE_ERROR_MESSAGE;
                return null;
            }
            return new Tuple<int, int>(startHarmonicRange, endHarmonicRange);
        }


        /// <summary>
        /// Intersects the harmonic ranges of every current component, selected phase or channel,
        /// and calculation base. min starts at 0 and only rises to the largest start; max starts at
        /// 1023 and only falls to the smallest end. For example, ranges 1-50 and 2-40 give 2-40, so
        /// any harmonic entered is supported by every selection.
        /// </summary>
        private void GetHarmonicMinMaxForCurrentSelection(out int min, out int max)
        {
            min = DEFAULT_MIN_HARMONIC_RANGE;
            max = DEFAULT_MAX_HARMONIC_RANGE;

            // Custom sorting has no case here, so it keeps the default 0-1023 range.
            switch (_selectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.NetworkFeeder:
                    {
                        foreach (var cont in GetAvailableParametersContainersForCurrentSelectedComponents())
                        {
                            // Overwritten by every range query below; only the min and max outside
                            // this loop carry results across iterations.
                            int startHarm = 0;
                            int endHarm = 0;
                            // With no phase chosen the loop body never runs, and the bounds stay
                            // 0-1023.
                            foreach (var selectedPhase in SelectedPhases)
                            {
                                foreach (var calcBase in cont.GetSupportedNetworkFeederParametersBases(_selectedFeeder, _selectedParameter.Value, selectedPhase.Value))
                                {
                                    cont.GetNetworkFeederHarmonicParameterMinMaxRange(_selectedFeeder, _selectedParameter.Value, selectedPhase.Value, calcBase, out startHarm, out endHarm);
                                    if (startHarm > min)//we need to catch minimum between different selections
                                    {
                                        min = startHarm;
                                    }

                                    if (endHarm < max)//we need to catch maximum between different selections
                                    {
                                        max = endHarm;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case MeasurementParameterSortingType.Channel:
                    {
                        foreach (var cont in GetAvailableParametersContainersForCurrentSelectedComponents())
                        {
                            int startHarm = 0;
                            int endHarm = 0;
                            foreach (var selectedChannel in SelectedChannels)
                            {
                                // Bases are looked up per channel, and every base's harmonic range
                                // narrows the shared bounds.
                                foreach (var calcBase in cont.GetSupportedChannelParametersBases(_selectedParameter.Value, selectedChannel.Value))
                                {
                                    cont.GetChannelHarmonicParameterMinMaxRange(_selectedParameter.Value, selectedChannel.Value, calcBase, out startHarm, out endHarm);
                                    if (startHarm > min)//we need to catch minimum between different selections
                                    {
                                        min = startHarm;
                                    }

                                    if (endHarm < max)//we need to catch maximum between different selections
                                    {
                                        max = endHarm;
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }

        #endregion


        /// <summary>
        /// For a harmonic parameter, expands it into one clone per harmonic in HarmonicRange,
        /// filtered by the chosen selection type. Non-harmonic parameters are added as they are.
        /// Null is ignored.
        /// </summary>
        private void AddSelectedParameters(MeasurementParameterBase param)
        {
            if (param != null)
            {
                if (param.IsHarmonicParameter)
                {
                    string errorMessage;
                    // HarmonicRange is read at the moment of adding, so editing it later does not
                    // change entries already listed.
                    IEnumerable<int> hParams = GetHarmonicHumbers(HarmonicRange, out errorMessage);

                    // A custom parameter is added on base selection, before any harmonic option
                    // may have been picked; with no option every harmonic in the range is kept.
                    switch (_selectedHarmonicSelectionType ?? HarmonicSelectionType.All)
                    {
                        case HarmonicSelectionType.Odd:
                            // Example: range "0-6" with Odd gives 1, 3, 5; Even gives 0, 2, 4, 6;
                            // MultipleOfThree gives 0, 3, 6.
                            hParams = hParams.Where(x => x % 2 != 0);
                            break;
                        case HarmonicSelectionType.Even:
                            hParams = hParams.Where(x => x % 2 == 0);
                            break;
                        case HarmonicSelectionType.MultipleOfThree:
                            hParams = hParams.Where(x => x % 3 == 0);
                            break;
                    }

                    // If the range fails to parse, nothing is added, not even the partial set.
                    if (String.IsNullOrEmpty(errorMessage))
                    {
                        foreach (var i in hParams)
                        {
                            // Each harmonic gets its own clone, so the selected entries never
                            // share one parameter instance.
                            var paramWitnewHarm = (param.CloneWithDiffrentHarmonic(i)) as MeasurementParameterBase;
                            AddSelectedParameter(paramWitnewHarm);
                        }
                    }
                }
                else
                {
                    // Non-harmonic parameters skip the range and type entirely and are added as
                    // one entry.
                    AddSelectedParameter(param);
                }
            }
        }

        /// <summary>
        /// Returns the feeder number for feeder parameters and 0 for all others, and fills the
        /// display names. The feeder name is appended to the component name, as "component,feeder",
        /// only when that component has more than one feeder and the feeder is not 0.
        /// </summary>
        private uint TryGetFeederOrChannelName(MeasurementParamBaseWithQuantity selectedParam, out string feederName, out string channelName)
        {
            // With a component id that has loaded parameters only that container is returned;
            // otherwise the current components' containers are.
            var availableParams = new List<ComponentAvailableParametersContainer>(GetAvailableParametersContainersForCurrentSelectedComponents(selectedParam.Component));

            // The list is never empty when called, because it holds either the parameter's
            // component or the current ones.
            var compAvailableParams = availableParams.First();

            // Null when the key carries no component, empty when the server or component is not
            // found.
            string componentName = GetComponentName(selectedParam.Component);

            uint feederStatus = 0;
            if (selectedParam.Parameter is ChannelMeasurementParameter)
            {
                var chanParam = selectedParam.Parameter as ChannelMeasurementParameter;
                // For channel parameters the channel name comes from the container and the feeder
                // label is just the component name.
                channelName = compAvailableParams.GetChannelNameOrSetDefault(chanParam.ChannelNumber);
                feederName = componentName;
            }
            else if (selectedParam.Parameter is NetworkFeederMeasurementParameter)
            {
                var feedParam = selectedParam.Parameter as NetworkFeederMeasurementParameter;
                // Checked once here; with a single feeder, the feeder name is left out of the
                // label.
                var feederOK = DisplayFeeders(selectedParam.Component);
                // The key's Feeder is overwritten with the parameter's own feeder number, and that
                // number is also what this method returns.
                selectedParam.Feeder = feedParam.FeederNumber;
                feederStatus = feedParam.FeederNumber;
                if (selectedParam.Component != null)
                {
                    ComponentAvailableParametersContainer currentCompAvailableParams = null;

                    if (_selectedComponentsIDsWithAvailableParameters.TryGetValue(selectedParam.Component.Value, out currentCompAvailableParams))
                    {
                        if (String.IsNullOrEmpty(componentName))
                        {
                            feederName = currentCompAvailableParams.GetFeederNameOrSetDefault(selectedParam.Feeder);

                            if (!feederOK)
                            {
                                feederName = componentName;
                            }
                        }
                        else
                        {
                            if (selectedParam.Feeder == 0)
                            {
                                feederName = componentName;
                            }
                            else
                            {
                                if (feederOK)
                                {
                                    // Example: component "Main" with two feeders, selected feeder
                                    // 2, gives "Main," followed by feeder 2's name.
                                    feederName = componentName + "," + currentCompAvailableParams.GetFeederNameOrSetDefault(selectedParam.Feeder);
                                }
                                else
                                {
                                    feederName = componentName;
                                }
                            }
                        }
                    }
                    else
                    {
                        var feedParame = selectedParam.Parameter as NetworkFeederMeasurementParameter;
                        if (String.IsNullOrEmpty(componentName))
                        {
                            // Falls back to the first listed container when the parameter's own
                            // component has nothing cached.
                            feederName = compAvailableParams.GetFeederNameOrSetDefault(feedParame.FeederNumber);
                        }
                        else
                        {
                            if (selectedParam.Feeder == 0)
                            {
                                feederName = componentName;
                            }
                            else
                            {
                                if (feederOK)
                                {
                                    feederName = componentName + "," + compAvailableParams.GetFeederNameOrSetDefault(selectedParam.Feeder);
                                }
                                else
                                {
                                    feederName = componentName;
                                }
                            }
                        }
                    }
                    // Feeder parameters never get a channel name.
                    channelName = null;
                }
                else
                {
                    var feedParame = selectedParam.Parameter as NetworkFeederMeasurementParameter;

                    if (String.IsNullOrEmpty(componentName))
                    {
                        feederName = compAvailableParams.GetFeederNameOrSetDefault(feedParame.FeederNumber);
                    }
                    else
                    {
                        feederName = componentName + "," + compAvailableParams.GetFeederNameOrSetDefault(feedParame.FeederNumber);
                    }
                    feederStatus = feedParame.FeederNumber;
                    channelName = null;
                }

            }
            else
            {
                // Custom and other parameter types are labelled with the component name only and
                // return feeder 0.
                feederName = componentName;
                channelName = null;
            }
            return feederStatus;
        }

        /// <summary>
        /// Looks the component up on the dialog's server and returns its virtual name.
        /// </summary>
        private string GetComponentName(Guid? compID)
        {
            string name = string.Empty;

            if (!compID.HasValue)
                return null;

            var server = _dService.GetServer(_serverKey);
            if (server != null)
            {
                FENROBEX.Client.Infrastructers.Data.Component selectedCompo;

                if (server.TryGetComponent(compID.Value, out selectedCompo))
                {
                    name = selectedCompo.GetVirtualName();
                }
            }

            return name;
        }

        /// <summary>
        /// The key uses the first current component. An entry already in the global selection is
        /// not added twice.
        /// </summary>
        private void AddSelectedParameter(MeasurementParameterBase param)
        {
            // Requires at least one current component, since First throws on an empty set; the key
            // starts with feeder 0 and Avg.
            MeasurementParamBaseWithQuantity selectedParam = new MeasurementParamBaseWithQuantity(param, QuantityType.Avg, 0, _currentSelectedComponents.First());

            string feederName;
            string channelName;

            var feederStatus = TryGetFeederOrChannelName(selectedParam, out feederName, out channelName);
            // Replaces the 0 with the parameter's feeder number for feeder parameters.
            selectedParam.Feeder = feederStatus;

            //If this param is not part of global selection
            if (!_selectedParameters.ContainsKey(selectedParam))
            {
                // New rows start selected; UnselectParameter is the callback the row uses to
                // remove itself.
                var svm = new SelectedParameterViewModel(selectedParam,
                                                         true,
                                                         UnselectParameter,
                                                         true,
                                                         feederName,
                                                         channelName);

                #region Update selected param components relation
                // One data source is created per current component, so the parameter is recorded
                // against each component that supports it.
                var paramDataStellers = CreateParamDataSourcesForCurrentSelection(param);

                // The container is updated together with the index and the visible list, so
                // GetSelectedParameters sees the same additions.
                _selectedComponentsWithSelectedParameters.AddParameterToComponents(paramDataStellers);

                #endregion

                _selectedParameters.Add(selectedParam, svm);
                SelectedParameters.Add(svm);
            }

        }

        /// <summary>
        /// Returns true only when the component, or else the first current component, reports more
        /// than one feeder. It returns false when no parameters are loaded for it.
        /// </summary>
        public bool DisplayFeeders(Guid? comp = null)
        {
            // Resolves containers the same way as TryGetFeederOrChannelName, preferring the given
            // component.
            var availableParams = new List<ComponentAvailableParametersContainer>(GetAvailableParametersContainersForCurrentSelectedComponents(comp));
            if (availableParams == null)
            { return true; }

            // Only the first container is examined, so with several current components the answer
            // reflects just one.
            var compAvailableParams = availableParams.FirstOrDefault();
            if (compAvailableParams == null)
            { return false; }

            var feeders = compAvailableParams.GetSupportedNetworkFeederParametersFeederNumbersAndFeederNames();

            if (feeders != null && feeders.Count() > 1)
            { return true; }

            return false;
        }

        /// <summary>
        /// Removes only the entries whose IsEnabled is set. It removes them from the visible list,
        /// the index and every component in the container.
        /// </summary>
        private void ClearAllParametersForSelectedComponentsOnTree()
        {
            try
            {
                var selectedParams = new List<SelectedParameterViewModel>();
                var compsIds = new List<Guid>() { };
                var notSelectedParams = new List<MeasurementParamBaseWithQuantity>();

                // Items are gathered first and removed afterwards, because removing from a
                // dictionary while enumerating it throws.
                foreach (var item in _selectedParameters)
                {
                    if(item.Value.IsEnabled)//IsEnabled  - indicates weather a user selected a param from IsSelected column
                    {
                        selectedParams.Add(item.Value);
                        notSelectedParams.Add(item.Key);
                    }
                }

                foreach (var sparam in selectedParams)
                {
                    this.SelectedParameters.Remove(sparam);
                }

                foreach (var param in notSelectedParams)
                {
                    _selectedParameters.Remove(param);
                }

                // Removal covers every component in the container, not only the ones currently
                // selected in the tree.
                var comps = _selectedComponentsWithSelectedParameters.GetAllComponents();
                foreach (var compId in comps)
                {
                    foreach (var param in notSelectedParams)
                    {
                        _selectedComponentsWithSelectedParameters.RemoveParameterFromComponent(compId, param);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Rebuilds the selected list from the per-component container across all components ever
        /// selected. Each parameter is counted per component.
        /// </summary>
        private void SetSelectedParameters()
        {
            // Both the visible list and the index are cleared, so the rebuild below is the only
            // source of rows.
            SelectedParameters.Clear();
            _selectedParameters.Clear();
            List<MeasurementParamBaseWithQuantity> realParams = new List<MeasurementParamBaseWithQuantity>();

            foreach (var compId in _allSelectedComponents)
            {
                HashSet<MeasurementParameterDataSource> compParams;

                if (_selectedComponentsWithSelectedParameters.TryGetComponentSelectedParameters(compId, out compParams))
                {
                    foreach (var itemCompParam in compParams)
                    {
                        // Each key carries its data source's parameter, quantity, feeder and
                        // component; the dictionary below counts equal keys.
                        var paramBaseWithID = new MeasurementParamBaseWithQuantity(itemCompParam.Parameter, itemCompParam.Quantity, itemCompParam.Feeder, itemCompParam.ComponentID);
                        realParams.Add(paramBaseWithID);
                    }
                }
            }

            Dictionary<MeasurementParamBaseWithQuantity, int> jointgroupedRealParams = new Dictionary<MeasurementParamBaseWithQuantity, int>();
            foreach (MeasurementParamBaseWithQuantity realParam in realParams)
            {
                if (jointgroupedRealParams.ContainsKey(realParam))
                {
                    jointgroupedRealParams[realParam]++;
                }
                else
                { jointgroupedRealParams[realParam] = 1; }
            }

            foreach (MeasurementParamBaseWithQuantity jrParam in jointgroupedRealParams.Keys)
            {
                bool wasSelected = true;

                // With zero or one current component every entry shows as selected. With more,
                // only parameters held by all current components do.
                if (_currentSelectedComponents.Count > 0)
                {
                    if (_currentSelectedComponents.Count == 1)
                    {
                        wasSelected = true;
                    }
                    else
                    {
                        wasSelected = jointgroupedRealParams[jrParam] == _currentSelectedComponents.Count;
                    }
                }

                string feederName;
                string channelName;
                // Called only for the display names; the returned feeder number is not used here.
                TryGetFeederOrChannelName(jrParam, out feederName, out channelName);
                var svm = new SelectedParameterViewModel(jrParam,
                                                         wasSelected,
                                                         UnselectParameter,
                                                         true,
                                                         feederName,
                                                         channelName);
                // Keys come from the counting dictionary, so this Add never meets a duplicate.
                _selectedParameters.Add(jrParam, svm);
                SelectedParameters.Add(svm);
            }
        }

        /// <summary>
        /// Removes from the view and the index, then from the parameter's own component. The
        /// parameter's Component must have a value.
        /// </summary>
        private void UnselectParameter(MeasurementParamBaseWithQuantity paramWithQuantity)
        {
            SelectedParameterViewModel svmodel = null;
            // Only listed parameters are removed; a key not in the index changes nothing.
            if (_selectedParameters.TryGetValue(paramWithQuantity, out svmodel))
            {
                _selectedParameters.Remove(paramWithQuantity);
                SelectedParameters.Remove(svmodel);

                // Removes the parameter only from its own component, so the same parameter stays
                // on other components.
                _selectedComponentsWithSelectedParameters.RemoveParameterFromComponents(new HashSet<Guid>() { paramWithQuantity.Component.Value }, paramWithQuantity);
            }
        }
        #region ParametersDataStellers

        /// <summary>
        /// Builds one data source per current component that has loaded parameters, each with its
        /// own clone of param. Components whose parameters have not been loaded are skipped.
        /// </summary>
        private IEnumerable<MeasurementParameterDataSource> CreateParamDataSourcesForCurrentSelection(MeasurementParameterBase param)
        {
            ChannelTypeEnum chanType;
            List<MeasurementParameterDataSource> paramDataStellers = new List<MeasurementParameterDataSource>();
            // The active tab decides which descriptor is built, so a parameter must be added while
            // its own tab is active.
            MeasurementParameterSortingType selectedPageSortingOption = _selectedMeasurementParameterSortingType;
            switch (selectedPageSortingOption)
            {
                case MeasurementParameterSortingType.Channel:
                    // The channel number is read from this cast, so in Channel mode param must be
                    // a ChannelMeasurementParameter.
                    var chanParam = param as ChannelMeasurementParameter;
                    foreach (var compID in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer availableParameters = null;
                        // For channel parameters, a component that does not know the channel type
                        // is skipped. Missing units or a missing name are allowed and stored as
                        // null.
                        if (_selectedComponentsIDsWithAvailableParameters.TryGetValue(compID, out availableParameters) &&
                            availableParameters.TryGetChannelType(chanParam.ChannelNumber, out chanType))
                        {
                            UnitBase unit;
                            if (!availableParameters.TryGetChannelUnits(chanParam.ChannelNumber, out unit))
                            {
                                unit = null;
                            }

                            string chanName;
                            if (!availableParameters.TryGetChannelName(chanParam.ChannelNumber, out chanName))
                            {
                                chanName = null;
                            }

                            ParameterDescriptor desc = new ParameterDescriptor
                            {
                                Channel = chanParam.ChannelNumber,
                                ChannelType = chanType,
                                ChannelName = chanName,
                                CustomUnits = unit
                            };
                            // Each data source gets its own clone, so later changes to one
                            // component's parameter do not reach another.
                            var paramDataSteller = new MeasurementParameterDataSource(availableParameters.ServerURL, availableParameters.CompID, (MeasurementParameterBase)param.Clone(), QuantityType.Avg, desc);

                            paramDataStellers.Add(paramDataSteller);
                        }
                    }

                    break;
                case MeasurementParameterSortingType.NetworkFeeder:
                    foreach (var compID in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer availableParameters;
                        if (_selectedComponentsIDsWithAvailableParameters.TryGetValue(compID, out availableParameters))
                        {
                            string feederName;
                            // If the feeder has no name, the descriptor stores null as the name
                            // but keeps the number.
                            if (!availableParameters.TryGetFeederName(_selectedFeeder, out feederName))
                            {
                                feederName = null;
                            }

                            ParameterDescriptor desc = new ParameterDescriptor
                            {
                                Feeder = _selectedFeeder,
                                FeederName = feederName
                            };
                            var paramDataSteller = new MeasurementParameterDataSource(availableParameters.ServerURL, availableParameters.CompID, (MeasurementParameterBase)param.Clone(), QuantityType.Avg, desc);

                            paramDataStellers.Add(paramDataSteller);
                        }
                    }
                    break;
                case MeasurementParameterSortingType.Custom:
                    foreach (var compID in _currentSelectedComponents)
                    {
                        ComponentAvailableParametersContainer availableParameters;
                        if (_selectedComponentsIDsWithAvailableParameters.TryGetValue(compID, out availableParameters))
                        {
                            // Custom data sources carry no descriptor, matching how incoming
                            // custom parameters are built in
                            // CreateSelectedComponentsWithParameters.
                            var paramDataSteller = new MeasurementParameterDataSource(availableParameters.ServerURL, availableParameters.CompID, (MeasurementParameterBase)param.Clone(), QuantityType.Avg, null);

                            paramDataStellers.Add(paramDataSteller);
                        }
                    }
                    break;
                default:
                    break;
            }


            return paramDataStellers;
        }

        #endregion

        /// <summary>
        /// Timer callbacks run off the UI thread, so the focus flip is dispatched back. The timer
        /// stops, unsubscribes and disposes itself, so it fires only once.
        /// </summary>
        void _isFocusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _isFocusTimer.Stop();
            _isFocusTimer.Elapsed -= _isFocusTimer_Elapsed;
            _isFocusTimer.Dispose();
            _dispatcher.Invoke(() =>
            {
                // Setting false then true raises a change even if focus was already requested, so
                // the view refocuses.
                IsFocused = false;
                IsFocused = true;
            }, System.Windows.Threading.DispatcherPriority.Background);
        }


        /// <summary>
        /// The same one-shot pattern as _isFocusTimer_Elapsed, for the custom groups search box.
        /// </summary>
        void _isCustomFocusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _isCustomFocusTimer.Stop();
            _isCustomFocusTimer.Elapsed -= _isCustomFocusTimer_Elapsed;
            _isCustomFocusTimer.Dispose();
            _dispatcher.Invoke(() =>
            {
                IsCustomFocused = false;
                IsCustomFocused = true;
            }, System.Windows.Threading.DispatcherPriority.Background);

        }

        private void SetParametersSearchFealdFocus()
        {
            // With no current component there is nothing to search, so focus is left alone.
            if (_currentSelectedComponents == null || _currentSelectedComponents.Count == 0)
            {
                return;
            }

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
        /// The first request waits 200 ms, presumably so the view can finish loading. Later
        /// requests toggle at once.
        /// </summary>
        private void SetFocusToParametersSearchField()
        {
            if (_isFirstTimeFocus)
            {
                _isFirstTimeFocus = false;
                // A System.Timers.Timer raises Elapsed on a pool thread, which is why the handler
                // dispatches back to the UI.
                _isFocusTimer = new System.Timers.Timer(DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS);
                _isFocusTimer.Elapsed += _isFocusTimer_Elapsed;
                _isFocusTimer.Start();
            }
            else
            {
                // Flipping to false and back raises two notifications, so the view gets a fresh
                // signal even when the value was already true.
                IsFocused = false;
                IsFocused = true;
            }
        }

        private void SetFocusToCustomParametersSearchField()
        {
            if (_isCustomFirstTimeFocus)
            {
                _isCustomFirstTimeFocus = false;
                _isCustomFocusTimer = new System.Timers.Timer(DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS);
                _isCustomFocusTimer.Elapsed += _isCustomFocusTimer_Elapsed;
                _isCustomFocusTimer.Start();
            }
            else
            {
                IsCustomFocused = false;
                IsCustomFocused = true;
            }
        }

        #region Properties

        /// <summary>
        /// Bound by the view to focus the parameters search box; every set raises a notification,
        /// even when the value is unchanged.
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
        /// Binding validation comes here, and only HarmonicRange can produce an error.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            { return GetValidationError(propertyName); }
        }

        /// <summary>
        /// The object-level error is always empty; errors are reported per property only.
        /// </summary>
        public string Error
        {
            get
            { return string.Empty; }
        }

        /// <summary>
        /// This public indexer always reports no error. Binding validation goes through the
        /// explicit IDataErrorInfo indexer above.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns null, meaning no error, for every property except HarmonicRange.
        /// </summary>
        string GetValidationError(string propertyName)
        {
            string error = null;

            if (propertyName == "HarmonicRange")
            {
                error = ValidateHarmonicRange();
            }
            return error;
        }

        /// <summary>
        /// OK is enabled only while HarmonicRange parses without error, even when no harmonic
        /// parameter is in use.
        /// </summary>
        private bool IsValid()
        {
            // The same parse as the binding validation, so the OK button and the error shown next
            // to the range agree.
            string vaildationError = GetValidationError("HarmonicRange");
            if (vaildationError != null)
            {
                return false;
            }

            return true;
        }

        string ValidateHarmonicRange()
        {
            string errorMessage = null;
            // Only the error message is kept; the parsed set is discarded.
            GetHarmonicHumbers(HarmonicRange, out errorMessage);
            return errorMessage;
        }

        public MeasurementParameterSortingType SelectedMeasurementParameterSortingType
        {
            get { return _selectedMeasurementParameterSortingType; }
            // Every assignment rebuilds all columns and refocuses, even when the value is
            // unchanged.
            set
            {
                _selectedMeasurementParameterSortingType = value;
                SetDataAccordingMeasurementParameterSortingType();
                // Raised after the rebuild, so the view reads lists that are already complete.
                RaisePropertyChanged("SelectedMeasurementParameterSortingType");
                RaisePropertyChanged("FilteredAvailableParameters");
                RaisePropertyChanged("FilteredCustomGroups");
                SetParametersSearchFealdFocus();
            }
        }

        public bool IsSortingTypesVisible
        {
            get
            {
                return _isSortingTypesVisible;
            }

            set
            {
                _isSortingTypesVisible = value;
                RaisePropertyChanged("IsSortingTypesVisible");
            }
        }

        /// <summary>
        /// The can-execute check is IsValid, so OK is enabled only while HarmonicRange parses.
        /// </summary>
        public System.Windows.Input.ICommand OkCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// Holds the three tabs created in InitMeasurementParameterSortingTypes; its setter is
        /// private, so the list itself is never swapped from outside.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MeasurementParameterSortingTypeViewModel> MeasurementParameterSortingTypes { get; private set; }


        //available paramaters
        public System.Collections.ObjectModel.ObservableCollection<ValueAndDescription<Group>> AvailableParameters { get; set; }

        /// <summary>
        /// Filters the group column by a case-insensitive substring match on the description.
        /// </summary>
        public IEnumerable<ValueAndDescription<Group>> FilteredAvailableParameters
        {
            get
            {
                // The watermark text, or no text yet, counts as no filter.
                if (String.IsNullOrEmpty(_filter) || _filter.Equals(FilterWatermark))
                {
                    return AvailableParameters;
                }
                return AvailableParameters.Where(param => param.Description.IndexOf(_filter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }

        /// <summary>
        /// Bound to the group search box; the watermark text is ignored.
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
                    // Leading spaces are trimmed and runs of whitespace collapse to one space, so
                    // "a   b" matches "a b".
                    _filter = _filter.TrimStart();
                    _filter = System.Text.RegularExpressions.Regex.Replace(_filter, @"\s+", " ");
                }
                // Typing the exact watermark text does not refresh the list.
                if (!_filter.Equals(FilterWatermark))
                {
                    RaisePropertyChanged("FilteredAvailableParameters");
                }
            }
        }

        /// <summary>
        /// Unlike Filter, this value is stored as typed, without trimming or collapsing spaces.
        /// </summary>
        public string CustomGroupsFilter
        {
            get
            {
                return _customGroupsFilter;
            }
            set
            {
                _customGroupsFilter = value;
                if (!_customGroupsFilter.Equals(FilterWatermark))
                {
                    RaisePropertyChanged("FilteredCustomGroups");
                }
            }
        }


        public string FilterWatermark
        {
            get { return FILTER_WATERMARK_MSG; }
        }

        /// <summary>
        /// Under Custom sorting nothing is rebuilt here; custom groups go through
        /// SelectedCustomGroup instead.
        /// </summary>
        public Group? SelectedParameter
        {
            get { return _selectedParameter; }
            set
            {
                _selectedParameter = value;
                // A null value clears every dependent column, so no stale channel, phase or base
                // stays selectable.
                if (_selectedParameter.HasValue)
                {
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.NetworkFeeder:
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
                    this.AvailableChannels.Clear();
                    this.SelectedChannels.Clear();

                    this.AvailableBases.Clear();
                    SetHarmonicOptionsToDefault();

                    this.AvailablePhases.Clear();
                    this.SelectedPhases.Clear();
                }
            }
        }

        /// <summary>
        /// Drives both the harmonic column's visibility and the bounds that HarmonicRange is
        /// validated against.
        /// </summary>
        public bool IsDisplayHarmonicColumn
        {
            get
            {
                return _isDisplayHarmonicColumn;
            }
            set
            {
                _isDisplayHarmonicColumn = value;
                RaisePropertyChanged("IsDisplayHarmonicColumn");
                if (_isDisplayHarmonicColumn)
                {
                    // The min and max fields are refreshed before HarmonicRange is reset.
                    // ConvertStringToHarmonicNumber checks each value against these bounds.
                    GetHarmonicMinMaxForCurrentSelection(out _currentHarmonicMin, out _currentHarmonicMax);
                }
                else
                {
                    _currentHarmonicMin = DEFAULT_MIN_HARMONIC_RANGE;
                    _currentHarmonicMax = DEFAULT_MAX_HARMONIC_RANGE;
                }
                // This is string concatenation, not subtraction. A minimum of 2 gives "2-25", so
                // the default text always starts at the lowest supported harmonic.
                HarmonicRange = _currentHarmonicMin + DEFAULT_HARMONIC_DISPLAY_MAX;
                // Raised by hand because HarmonicRange is an auto-property without notification.
                RaisePropertyChanged("HarmonicRange");
            }
        }

        /// <summary>
        /// Backing store for a message the view can bind to; setting it raises a change
        /// notification.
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
        /// Set to Normal when the tree or a component's parameters have finished loading.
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

        /// <summary>
        /// The four harmonic filter choices built by InitHarmonicOptions.
        /// </summary>
        public ObservableCollection<OptionViewModel<HarmonicSelectionType>> HarmonicSelectionOptions { get; set; }
        public DelegateCommand<HarmonicSelectionType?> SelectedHarmonicSelectionTypeCommand { get; private set; }
        /// <summary>
        /// Typed by the user and parsed by GetHarmonicHumbers; setting it from code raises nothing,
        /// so callers raise the change themselves.
        /// </summary>
        public string HarmonicRange { get; set; }
        /// <summary>
        /// Channel column for the chosen group under Channel sorting, ordered by channel name.
        /// </summary>
        public ObservableCollection<ValueAndDescription<uint>> AvailableChannels { get; set; }
        public ObservableCollection<ValueAndDescription<string>> AvailableCustomGroups { get; set; }

		/// <summary>
		/// Matches custom groups by a case-insensitive substring of their translated description.
		/// </summary>
		public IEnumerable<ValueAndDescription<string>> FilteredCustomGroups
		{
			get
			{
				// Unlike FilteredAvailableParameters, an empty or null filter also returns the
				// whole list.
				if (String.IsNullOrEmpty(_customGroupsFilter) || _customGroupsFilter.Equals(FilterWatermark))
				{
					return AvailableCustomGroups;
				}
				return
					AvailableCustomGroups.Where(
							param => param.Description.IndexOf(_customGroupsFilter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1)
						.ToList();
			}
		}

		/// <summary>
		/// Choosing a custom group lists its bases; the base choice then adds the parameter at
		/// once.
		/// </summary>
		public string SelectedCustomGroup
        {
            get
            {
                return _selectedCustomGroup;
            }
            set
            {
                _selectedCustomGroup = value;
                // An empty or null group, or any tab other than Custom, stores the value without
                // filling bases.
                if (!String.IsNullOrEmpty(_selectedCustomGroup) && this.SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.Custom)
                {
                    FillBasedOnColumnSortedByCustomGroup();
                }
            }
        }

        /// <summary>
        /// No change notification is raised from this property; code that changes it raises
        /// InLoadingState by hand.
        /// </summary>
        public bool InLoadingState { get; set; }

        /// <summary>
        /// Base column; its contents depend on the active tab and on the chosen phases, channels or
        /// custom group.
        /// </summary>
        public ObservableCollection<ValueAndDescription<CalculationBase>> AvailableBases { get; set; }

        public CalculationBase? SelectedBase
        {
            get { return _selectedBase; }
            set
            {
                _selectedBase = value;
                // Clearing the base to null adds nothing and leaves the other columns as they are.
                if (_selectedBase.HasValue)
                {
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.NetworkFeeder:
                            // Harmonic groups stop here. The harmonic column is shown instead, and
                            // parameters are added later by SelectedHarmonicSelectionTypeCommand
                            // once a harmonic range and type are chosen.
                            if (!DisplayHarmonicColumnForStandardParameters(_selectedParameter.Value))
                            {
                                SetSelectedParameterSortedByFeederNetwork();
                            }
                            break;
                        case MeasurementParameterSortingType.Channel:
                            if (!DisplayHarmonicColumnForStandardParameters(_selectedParameter.Value))
                            {
                                SetSelectedParameterSortedByChannel();
                            }
                            break;
                        case MeasurementParameterSortingType.Custom:
                            // Custom parameters are added immediately, with no harmonic step.
                            SetSelectedParametersSortedByCustom();
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Channels the user ticked; each addition recomputes bases through
        /// SelectedChannels_CollectionChanged.
        /// </summary>
        public ObservableCollection<ValueAndDescription<uint>> SelectedChannels { get; set; }

        /// <summary>
        /// Updates the Custom tab from the current custom group count. It does nothing until
        /// _customParametersSortingTypeViewModel is assigned.
        /// </summary>
        private void UpdateCustomSortingTypeViewModel()
        {
            if (_customParametersSortingTypeViewModel == null)
            {
                return;
            }

            int numberOfCustomParameters = GetNumberOfCustomParameters();
            string tabName = EnumHelper.Description(MeasurementParameterSortingType.Custom);

            if (numberOfCustomParameters == 0)
            {
                _customParametersSortingTypeViewModel.IsEnabled = false;
            }
            else
            {
                _customParametersSortingTypeViewModel.IsEnabled = true;
            }
            _customParametersSortingTypeViewModel.DisplayName = tabName;
        }

        #region Available Data

        /// <summary>
        /// Feeder column for the current component, ordered by feeder name and enabled only where
        /// every current component has the feeder.
        /// </summary>
        public ObservableCollection<ValueAndDescription<uint>> AvailableFeeders { get; set; }

        /// <summary>
        /// Only feeder sorting reacts: it rebuilds the parameter column for the new feeder and
        /// refocuses the search box.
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
                    case MeasurementParameterSortingType.Channel:
                        break;
                    case MeasurementParameterSortingType.Custom:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// True hides the feeder picker; it is false only when more than one feeder was found.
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

        /// <summary>
        /// Phase column for the chosen feeder and group.
        /// </summary>
        public ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>> AvailablePhases { get; set; }

        /// <summary>
        /// Bases are refreshed only for non-harmonic groups under feeder sorting.
        /// </summary>
        public PhaseMeasurementEnum? SelectedPhase
        {
            get { return _selectedPhase; }
            set
            {
                _selectedPhase = value;
                // Reads _selectedParameter.Value, so a phase can be set only after a group is
                // chosen; for harmonic groups this shows the harmonic column instead of filling
                // bases.
                if (_selectedPhase.HasValue)
                {
                    if (!DisplayHarmonicColumnForStandardParameters(_selectedParameter.Value))
                    {
                        switch (SelectedMeasurementParameterSortingType)
                        {
                            case MeasurementParameterSortingType.NetworkFeeder:
                                FillBasedOnColumnSortedByFeederNetwork();
                                break;
                            case MeasurementParameterSortingType.Channel:
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Phases the user ticked; each addition recomputes bases through
        /// SelectedPhases_CollectionChanged.
        /// </summary>
        public ObservableCollection<ValueAndDescription<PhaseMeasurementEnum>> SelectedPhases { get; set; }


        /// <summary>
        /// Same rules as SelectedChannels_CollectionChanged, applied to feeder phases.
        /// </summary>
        private void SelectedPhases_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Adding a phase clears the bases and the harmonic choice before recomputing them
                // for the new set of phases.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    AvailableBases.Clear();
                    SetHarmonicOptionsToDefault();
                    var seletcted = SelectedMeasurementParameterSortingType;
                    switch (SelectedMeasurementParameterSortingType)
                    {
                        case MeasurementParameterSortingType.NetworkFeeder:
                            FillBasedOnColumnSortedByFeederNetwork();
                            break;
                        default:
                            break;
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    AvailableBases.Clear();
                    SetHarmonicOptionsToDefault();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Bound to a clear-all button; removes only rows marked by IsEnabled.
        /// </summary>
        public DelegateCommand ClearAllItemsCommand { get; private set; }

        /// <summary>
        /// Rows shown to the user; kept in step with _selectedParameters by every add, remove and
        /// rebuild.
        /// </summary>
        public ObservableCollection<SelectedParameterViewModel> SelectedParameters { get; set; }

        #endregion

        #region Support Functions
        /// <summary>
        /// If compId is given and its parameters are loaded, only that container is returned.
        /// Otherwise this falls back to every current component with loaded parameters.
        /// </summary>
        public IEnumerable<ComponentAvailableParametersContainer> GetAvailableParametersContainersForCurrentSelectedComponents(Guid? compId = null)
        {
            var res = new List<ComponentAvailableParametersContainer>();
            // A given id that has nothing cached falls through to the current components rather
            // than returning an empty list.
            if (compId.HasValue)
            {
                ComponentAvailableParametersContainer comp = null;

                if (_selectedComponentsIDsWithAvailableParameters.TryGetValue(compId.Value, out comp))
                {

                    res.Add(comp);
                    return res;
                }
            }

            foreach (var item in _currentSelectedComponents)
            {

                ComponentAvailableParametersContainer comp = null;

                if (_selectedComponentsIDsWithAvailableParameters.TryGetValue(item, out comp))
                {
                    res.Add(comp);
                }
            }
            return res;
        }

        private static Boolean IsStringMissing(String value)
        {
            // Treats null, empty and whitespace-only text alike.
            return String.IsNullOrEmpty(value) || value.Trim() == String.Empty;

        }
        #endregion

        #region Event Handlers

        private void OnComponentsTreeSelectionChanged(HashSet<Guid> componentIDs)
        {
            // The passed set is ignored; tab selection always reads _currentSelectedComponents.
            SelectSortingTypeViewModel();
        }

        #endregion

        /// <summary>
        /// Stays false after OK, because only Cancel sets it.
        /// </summary>
        public bool IsCanceled
        {
            get;
            set;
        }

        /// <summary>
        /// Always true, so closing is never blocked here.
        /// </summary>
        public bool CanClose
        {
            get { return true; }
        }

        /// <summary>
        /// Returns every component with its selected parameters, including components no longer
        /// selected in the tree.
        /// </summary>
        public Dictionary<Guid, IEnumerable<MeasurementParameterBase>> GetSelectedParameters()
        {
            Dictionary<Guid, IEnumerable<MeasurementParameterBase>> res = new Dictionary<Guid, IEnumerable<MeasurementParameterBase>>();

            foreach (var compParams in _selectedComponentsWithSelectedParameters.GetComponentsWithParameters())
            {
                List<MeasurementParameterBase> selectedParamsForComp = new List<MeasurementParameterBase>();

                // Only the parameter is returned; the quantity, descriptor and server of each data
                // source are dropped.
                foreach (var itemCompParam in compParams.Value)
                {
                    selectedParamsForComp.Add(itemCompParam.Parameter);
                }
                res[compParams.Key] = selectedParamsForComp;
            }
            return res;
        }

        public void Cancel()
        {
            // Set before Close so RequestClose listeners can tell cancel from OK.
            this.IsCanceled = true;
            Close();
        }

        private void Close()
        {
            // With no subscriber, closing does nothing.
            if (this.RequestClose != null)
                this.RequestClose(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised by both OK and Cancel; listeners read IsCanceled to tell them apart.
        /// </summary>
        public event EventHandler RequestClose;
    }

}
