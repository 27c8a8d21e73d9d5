/*
 * Drives the power-quality screen by turning a component tree selection and a start/end time range
 * into one background data request, then handing the compliance and event results to the two
 * section view models. Selection changes, time ranges published on the event aggregator,
 * cross-module navigation, the interval menu and the back/forward/append commands all end in
 * RequestCompliance. RequestCompliance records the range in a back/forward history, cancels the
 * previous request through a shared CancellationTokenSource and runs the service call on a worker
 * task. A reply is applied only while the server, selected component, feeder and time range still
 * match its request; otherwise it just ends the loading state. IsQueryRunning and InLoadingState
 * gate the time commands, and event settings are read from and written back to the client
 * workspace singleton.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Reflection;
using Microsoft.Win32;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Editors;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Configuration;
using FENROBEX.CommonUI.Converters;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.Client.PQModule.Enums;
using FENROBEX.Client.PQModule.Services;
using FENROBEX.Client.PQModule.Events;
using FENROBEX.Translator;
using FENROBEX.Client.PQModule.Utils;

using FenrobexResult = FENROBEX.CommonUI.Data.FENROBEXResultStatusPair<FENROBEX.Client.PQModule.Data.PQData>;
using System.Windows.Interactivity;
using FENROBEX.Client.Infrastructers.Behaviors;
using FENROBEX.Client.Infrastructers.Communication;

using TelroLor;
using FENROBEX.Data.LocalizationSettings;
using System.Windows.Controls;
using System.Xml.Serialization;
using FENROBEX.PowerQuality;
using FENROBEX.Client.Infrastructers.Data.Workspace.PQ;

namespace FENROBEX.Client.PQModule.ViewModels
{
    /// <summary>
    /// MEF exports the view model as non-shared, so each import gets its own instance, and the
    /// history, token source and flags below belong to that instance alone.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MainPQViewModel : NotificationObject, INavigationAware, ITreeBasedViewModule, IModuleNavigate
    {
        private readonly IDataService _dataService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Server that the current query belongs to; replies and callbacks carrying another key are
        /// ignored. It stays null until the first valid selection or request. While it is null the
        /// key checks in the callbacks let replies through, but
        /// ValidateIfResponseForTheSameSettings rejects them.
        /// </summary>
        private ServerCompositeKey? _serverKey;
        /// <summary>
        /// Backing value for VisualState; the screen starts in the main state.
        /// </summary>
        private MessageWindowVisualState _vState;
        private IPQService _pqService;
        /// <summary>
        /// DelegateCommands whose CanExecute depends on IsQueryRunning or the history, so
        /// InvalidateTimeNavigationCommands can refresh them all in one pass. QueryCommand is a
        /// RelayCommand and is not added here.
        /// </summary>
        private readonly List<DelegateCommand> _commandList = new List<DelegateCommand>();
        private string _nMessage;
        readonly ICommunicationService _comService;
        ILoggerFacade _logger;
        private List<Tuple<DateTime, DateTime>> _timeFramesHistory; //keep range history, in order to be able to navigate back and forth
        /// <summary>
        /// Position of the range currently shown inside _timeFramesHistory. It starts at 0 and is
        /// moved by SaveTimeRange and by next/previous navigation, whose CanExecute checks keep it
        /// inside the list.
        /// </summary>
        private int _currentTimeFrameIndex;

        /// <summary>
        /// Interval last chosen for each of the four shift commands. The Init menu methods preset
        /// all four to an hour, and each Calculate method overwrites its own field, so the toolbar
        /// button repeats the last menu choice.
        /// </summary>
        private TimeSpanEnum _selectedBackInterval;
        private TimeSpanEnum _selectedAppendBackInterval;
        private TimeSpanEnum _selectedForwardInterval;
        private TimeSpanEnum _selectedAppendForwardInterval;

        private DateTime _start;
        private DateTime _end;
        /// <summary>
        /// Compliance code passed in by Navigate from another module. The next successful reply
        /// selects it and then clears it, so it applies to one result only.
        /// </summary>
        private string _selectedComplianceCode;

        /// <summary>
        /// Source for the request in flight; its token travels inside the request object to the
        /// service. A new request cancels the previous source before replacing it, and
        /// CancelRequest cancels it without replacing it.
        /// </summary>
        private CancellationTokenSource _currentTokenSource;

        private object _lock = new object();

        /// <summary>
        /// MEF supplies the services. Construction order matters: the tree, the tag selector and
        /// both sections exist before the menus, commands and subscriptions that use them. The
        /// Events section exists before workspace settings are copied into it. The initial range is
        /// the last 24 hours, so the first query has a window before the user picks an interval.
        /// </summary>
        [ImportingConstructor]
        public MainPQViewModel(
            IEventAggregator eventAggregator,
            IViewsControllerService viewsControllerService,
            IDataService dataService,
            ILoggerFacade logger,
            IDialogController commonDialogController,
            ICommunicationService comService,
            IOverviewController overviewController,
            ITransferFilesService uploadFilesService,
            IPQService pqService)
        {
            _dataService = dataService;
            _eventAggregator = eventAggregator;
            _vState = MessageWindowVisualState.Main;
            _pqService = pqService;
            _logger = logger;
            _timeFramesHistory = new List<Tuple<DateTime, DateTime>>();

            // Looks up the toolbar caption under the translation key and falls back to the display
            // name from Globals.
            var prismTranslatedDisplayName = TranslationManager.Instance.TranslateOrSetDefault("PQ_ModuleDisplayName", Globals.ToolbarDisplayName);
            var toolbarSettings = new ToolbarSettings(prismTranslatedDisplayName, Globals.ToolBarItemImageName, ToolBarLocation.Left, 2, "");
            // Registers the module's view for the main region, together with its toolbar entry and
            // the security action attached to it.
            var viewToken = new ViewToken("PQModule", "MainRegion", toolbarSettings, 
                SecurityActions.FmModule);
            viewsControllerService.AddViewToken(viewToken);


            // This class never clears the flag afterwards, so inside this class query availability
            // otherwise rests on IsComponentSelectionValid through CanExcecuteQuery.
            IsTimeRangeValid = true;

            this.TagsSelectionVM = new TagsSelectionViewModel();
            this.TagsSelectionVM.TagSelectionChanged += TagsSelectionVM_TagSelectionChanged;

            var pqTreeItemsFactory = new PQTreeItemsFactory(_dataService, _eventAggregator);
            this.ComponentsTree = new TreeViewModel(_eventAggregator,
                _dataService, logger, commonDialogController, pqTreeItemsFactory);
            this.ComponentsTree.SelectionChanged += ComponentsTree_SelectionChanged;
            // Single selection matches the rest of the class, which treats SelectedNodes.First()
            // as the selection.
            this.ComponentsTree.SupportMultiSelection = false;
            this.ComponentsTree.AvailableBehaviors = new List<Behavior> { new ComponentTreeDragBehavior() };
            this.ComponentsTree.ModuleName = "PQ";
            this.Compliance = new ComplianceViewModel();
            this.Events = new EventsViewModel(this);


            _comService = comService;

            // UnselectItems forwards removals to each entry, so both sections must be listed here.
            this.Sections = new List<BasePQSectionViewModel> { Compliance, this.Events };

            InitIntervalMenu();
            InitMenues();
            // LastDay never reaches an await inside SetTimeRange, so the range is fully set before
            // the constructor continues.
            SetTimeRange(TimeRange.LastDay);

            // The query button toggles: the parameterless RequestCompliance cancels while a load
            // is in progress and starts a query otherwise. It can run only with a valid component
            // selection and a valid time range.
            this.QueryCommand = new RelayCommand(RequestCompliance, CanExcecuteQuery);

            // Next and previous walk the recorded range history and are disabled while a query
            // runs.
            NavigateNextTimeFrameCommand = new DelegateCommand(NavigateNext, CanMoveNextTimeFrame);
            _commandList.Add(NavigateNextTimeFrameCommand);

            NavigatePreviousTimeFrameCommand = new DelegateCommand(NavigatePrevious, CanMovePrevious);
            _commandList.Add(NavigatePreviousTimeFrameCommand);

            // The toolbar buttons read the interval field when clicked, so choosing a menu entry
            // changes what the button does next. All four are disabled while IsQueryRunning is
            // true.
            AppendBackCommand = new DelegateCommand(() =>
                CalculateStartEndTimeAccordingAppendBackActionAndRunQuery(_selectedAppendBackInterval), () => !IsQueryRunning);
            _commandList.Add(AppendBackCommand);

            BackCommand = new DelegateCommand(() =>
                CalculateStartEndTimeAccordingBackActionAndRunQuery(_selectedBackInterval), () => !IsQueryRunning);
            _commandList.Add(BackCommand);

            AppendForwardCommand = new DelegateCommand(() =>
                CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery(_selectedAppendForwardInterval), () => !IsQueryRunning);
            _commandList.Add(AppendForwardCommand);

            ForwardCommand = new DelegateCommand(() =>
                CalculateStartEndTimeAccordingForwardActionAndRunQuery(_selectedForwardInterval), () => !IsQueryRunning);
            _commandList.Add(ForwardCommand);

            // Captures the dispatcher of the constructing thread; RequestComplianceCallback uses
            // it so section updates run on that thread.
            this.Dispatcher = Dispatcher.CurrentDispatcher;

            // Time ranges chosen elsewhere trigger a query here, tag map updates refresh
            // IsTagsEmpty, and application exit saves the event settings to the workspace.
            _eventAggregator.GetEvent<SelectTimeRangeEvent>().Subscribe(OnSelectedTimeRangeChanged);
            _eventAggregator.GetEvent<Infrastructers.Events.DataUpdatedEvent.ServerDataUpdatedEvent>().Subscribe(OnTagUpdates);
            _eventAggregator.GetEvent<Infrastructers.Events.ApplicationExitEvent>().Subscribe(SavePQWorkspace);

            // Restores saved event settings only when the workspace already holds a power-quality
            // section; otherwise the Events defaults stay.
            if (HasPQWorkspace())
            {
                LoadPQSettingsFromWorkspace();
            }
        }

        /// <summary>
        /// True when the client workspace already has power-quality settings to restore.
        /// </summary>
        private static bool HasPQWorkspace()
        {
            return Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.PowerQualitySettings != null;
        }

        /// <summary>
        /// Copies the four saved event options into the Events section. It reads the settings
        /// object without a check, so it relies on HasPQWorkspace having been true.
        /// </summary>
        private void LoadPQSettingsFromWorkspace()
        {
            if (this.Events != null)
            {
                this.Events.HideMaskedEvents = Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.PowerQualitySettings.HideMaskedEvents;
                this.Events.AggregationDuration = Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.PowerQualitySettings.AggregationDuration;
                this.Events.MaxNumberOfEvents = Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.PowerQualitySettings.MaximumNumberOfEvents;
                this.Events.AggregationEnabled = Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.PowerQualitySettings.IsEventsAggregationEnabled;
            }
        }

        /// <summary>
        /// Runs on application exit: creates the workspace settings object if it is missing, copies
        /// the Events section options into it and saves the workspace. The save happens only when
        /// the Events section exists, and any exception is logged and swallowed.
        /// </summary>
        private void SavePQWorkspace(object item)
        {
            try
            {
                if(FENROBEX.Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.PowerQualitySettings == null)
                {
                    FENROBEX.Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.PowerQualitySettings = new Infrastructers.Data.Workspace.PQ.PoweQualitySettings();
                }
                if (this.Events != null)
                {
                    Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.PowerQualitySettings.HideMaskedEvents = this.Events.HideMaskedEvents;
                    Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.PowerQualitySettings.AggregationDuration = this.Events.AggregationDuration;
                    Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.PowerQualitySettings.IsEventsAggregationEnabled = this.Events.IsEventsAggregationEnabled;
                    Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.PowerQualitySettings.MaximumNumberOfEvents = this.Events.MaxNumberOfEvents;

                    Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.Save();
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Tag selection changes can change whether any tag is selected, so the IsTagsEmpty binding
        /// is refreshed.
        /// </summary>
        void TagsSelectionVM_TagSelectionChanged(object sender, EventArgs e)
        {
            this.RaisePropertyChanged("IsTagsEmpty");
        }

        /// <summary>
        /// Only tag map updates change the available tags; other data-update events are ignored.
        /// </summary>
        private void OnTagUpdates(Infrastructers.Events.DataUpdatedEvent.BaseDataUpdatedEventArgs args)
        {
            if (args is Infrastructers.Events.DataUpdatedEvent.TagMapUpdatedEventArgs)
            {
                this.RaisePropertyChanged("IsTagsEmpty");
            }
        }


        /// <summary>
        /// Computed on each read from the tree's selected server. It is true when the server
        /// reports no available tags, an empty tag set, or no selected tags; for example, 20
        /// available tags with none selected gives true. It assumes ComponentsTree.SelectedServer
        /// is set.
        /// </summary>
        public bool IsTagsEmpty
        {
            get
            {
                var availableTags = this.ComponentsTree.SelectedServer.GetServerAvailableTags();
                var selectedTags = this.ComponentsTree.SelectedServer.SelectedTags;
                return availableTags == null || availableTags.IsEmpty || selectedTags.Count == 0;
            }
        }

        /// <summary>
        /// Applies a time range published elsewhere in the client: both UTC bounds are converted to
        /// local time with the configured offset, and the current tree selection is queried.
        /// </summary>
        private void OnSelectedTimeRangeChanged(SelectTimeRangeArgs args)
        {
            // Arguments flagged for the sliding window are ignored, leaving the range and results
            // as they are.
            if (args.ParametersForSlidingWindow)
                return;

            StartTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(args.StartTime).DateTime;
            EndTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(args.EndTime).DateTime;

            // RequestCompliance is async void and returns at its first await, so the notifications
            // below go out while the request is still running.
            RequestCompliance(this.ComponentsTree.SelectedNodes);
            this.RaisePropertyChanged("StartTime", "EndTime");
        }

        public TreeViewModel ComponentsTree
        {
            get;
            protected set;
        }

        public TagsSelectionViewModel TagsSelectionVM
        {
            get;
            private set;
        }

        public IEnumerable<BaseWorkspaceViewModel> Sections
        {
            get;
            private set;
        }

        public object SelectedSection
        {
            get;
            set;
        }


        public string CurrentComponentName
        {
            get;
            set;
        }

        /// <summary>
        /// These plain accessors raise no change notification. Callers raise StartTime or EndTime
        /// themselves once they have finished changing the range.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return _start;
            }
            set
            {
                _start = value;
            }
        }

        public DateTime EndTime
        {
            get
            {
                return _end;
            }
            set
            {
                _end = value;
            }
        }

        public RelayCommand QueryCommand
        {
            get;
            set;
        }

        public ObservableCollection<BaseMenuItemViewModel> AppendBackMenuItems
        {
            get;
            protected set;
        }

        public ObservableCollection<BaseMenuItemViewModel> AppendForwardMenuItems
        {
            get;
            protected set;
        }

        public ObservableCollection<BaseMenuItemViewModel> ForwardMenuItems
        {
            get;
            protected set;
        }

        public ObservableCollection<BaseMenuItemViewModel> BackMenuItems
        {
            get;
            protected set;
        }

        public bool IsTimeRangeValid
        {
            get;
            set;
        }

        /// <summary>
        /// True from the moment a selection or a time shift asks for a query until the reply, an
        /// error or a cancel clears it; the time commands and menu items read it to disable
        /// themselves. Its setter raises nothing, so writers raise the notification themselves.
        /// </summary>
        public bool IsQueryRunning
        {
            get;
            set;
        }

        private ComplianceViewModel Compliance
        {
            get;
            set;
        }

        private EventsViewModel Events
        {
            get;
            set;
        }

        // for thread safe
        private Dispatcher Dispatcher
        {
            get;
            set;
        }

        
        public bool IsComponentSelectionValid
        {
            get;
            set;
        }

        public ObservableCollection<BaseMenuItemViewModel> IntervalMenuItems
        {
            get;
            private set;
        }

        /// <summary>
        /// True while a request built by RequestCompliance is outstanding. A further query or a
        /// server selection in this state cancels the request instead of stacking another one.
        /// </summary>
        public bool InLoadingState
        {
            get;
            set;
        }

        /// <summary>
        /// Text shown when VisualState is NotificationMessage, such as a missing-feeder hint or a
        /// translated service status.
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
        /// Handles tree selection changes. It first refreshes the tag selector with the roots and
        /// the selected server, then either removes the deselected components from the sections or
        /// selects and queries the new items. Replace and Append both lead to a query through
        /// SelectItems.
        /// </summary>
        private void ComponentsTree_SelectionChanged(object sender, SelectionChangedArgs arg)
        {
            TagsSelectionVM.SetServers(ComponentsTree.RootServers);
            TagsSelectionVM.ServerTreeItemVM = ComponentsTree.SelectedServer;
            RaisePropertyChanged("IsTagsEmpty");
            switch (arg.SelectionState)
            {
                case FENROBEX.CommonUI.Enums.SelectionState.None:
                    UnselectItems(ComponentsTree.SelectedServer.ServerKey, arg.SelectedTreeItems);
                    break;
                case FENROBEX.CommonUI.Enums.SelectionState.Replace:
                    SelectItems(ComponentsTree.SelectedServer.ServerKey, arg.SelectedTreeItems, true);
                    break;
                case FENROBEX.CommonUI.Enums.SelectionState.Append:
                    SelectItems(ComponentsTree.SelectedServer.ServerKey, arg.SelectedTreeItems, false);
                    break;
            }
        }

        /// <summary>
        /// Decides whether the new selection can be queried and, if so, starts the query. Any
        /// feeder node makes it valid, and a single PQ component is valid only when its
        /// IsOneNetworkFeederConfiguration is true. Everything else is invalid, and selecting a
        /// server cancels a load in progress.
        /// </summary>
        private void SelectItems(ServerCompositeKey serverCompositeKey, IEnumerable<TreeItemViewModel> treeItems, bool replace)
        {
            // Clears any earlier hint so a valid selection starts without a stale message.
            NotificationMessage = string.Empty;

            if (treeItems.Where(t => t is FeederTreeItemViewModel).Select(t => (FeederTreeItemViewModel)t).Count() > 0)
            {
                IsComponentSelectionValid = true;
            }
            else if (treeItems.Count() == 1 && treeItems.First() is PQComponentTreeItemViewModel)
            {
                var pqComponent = treeItems.First() as PQComponentTreeItemViewModel;

                IsComponentSelectionValid = pqComponent.IsOneNetworkFeederConfiguration;

                // A component without feeders gets a message matching its database status. For any
                // other status the message stays empty, as cleared above, while the window still
                // switches to the notification state.
                if (!pqComponent.HasFeeders)
                {
                    switch (pqComponent.ComponentDBStatus)
                    {
                        case DataBaseStatus.ZeroFeeders:
                            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("PQ_NoFeedersTooltip", "No feeders defined on component");
                            break;
                        case DataBaseStatus.SeriousWarning:
                            NotificationMessage = EnumHelper.Description(PQZStatus.SeriousDataBaseError);
                            break;
                        case DataBaseStatus.Incompatible:
                            NotificationMessage = EnumHelper.Description(PQZStatus.DatabaseIncompatible);
                            break;
                        case DataBaseStatus.Empty:
                            NotificationMessage = EnumHelper.Description(PQZStatus.DatabaseEmpty);
                            break;
                    }

                    VisualState = MessageWindowVisualState.NotificationMessage;
                }
                else
                {
                    if (!pqComponent.IsOneNetworkFeederConfiguration)
                    {
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault(
                            "PQ_PleaseSelectFeederMsg", "Please select a feeder");
                        VisualState = MessageWindowVisualState.NotificationMessage;
                    }
                }

                // The name is refreshed here because an invalid component returns further down,
                // before the common refresh.
                CurrentComponentName = BuildCurrentComponentName();
                RaisePropertyChanged("CurrentComponentName");
            }
            else
            {
                if(treeItems.Count() == 1 && treeItems.First() is ServerTreeItemViewModel)
                {
                    // the user has selected a server
                    // cancel the current selection if any
                    if(this.InLoadingState)
                    {
                        CancelRequest();
                    }
                }
                IsComponentSelectionValid = false;
            }

            // Invalid selections stop here: no query starts, and the previous compliance results
            // are not cleared.
            if (!IsComponentSelectionValid)
            {
                return;
            }

            // we're dealing here with a case that the user has selected a completely new server, before he was able to select anything on the old server.
            if (!_serverKey.HasValue || !_serverKey.Equals(serverCompositeKey))
            {
                // Records the server of the selection so that replies from other servers are
                // dropped.
                _serverKey = serverCompositeKey;
            }

            if (InLoadingState)
            {
                // the user has selected a new feeder, before the process of previous request haven't accomplished.
                CancelRequest();
            }

            // Clears the old compliance summaries before querying, so results of the previous
            // component are not shown during loading.
            Compliance.ComplianceSummaries.Clear();

            CurrentComponentName = BuildCurrentComponentName();
            RaisePropertyChanged("CurrentComponentName");
            // Set before the request so the time commands, which RequestCompliance refreshes,
            // disable themselves for its duration.
            IsQueryRunning = true;
            RaisePropertyChanged("IsQueryRunning");
            RequestCompliance(treeItems);
        }

        /// <summary>
        /// Builds the header text from the tree selection. Nothing selected gives an empty string.
        /// One node gives its name, or for a feeder the parent name plus the node name. Several
        /// nodes give the fixed word Components. A feeder named F2 under a component named Sub A
        /// gives "Sub A F2".
        /// </summary>
        private string BuildCurrentComponentName()
        {
            if (this.ComponentsTree.SelectedNodes == null || this.ComponentsTree.SelectedNodes.Count() == 0)
            {
                return string.Empty;
            }

            var treeViewItems = new List<TreeItemViewModel>(this.ComponentsTree.SelectedNodes);

            if (treeViewItems.Count == 1)
            {
                if (treeViewItems[0] is PQComponentTreeItemViewModel)
                {
                    return treeViewItems[0].DisplayName;
                }
                else if (treeViewItems[0] is FeederTreeItemViewModel)
                {
                    return treeViewItems[0].Parent.DisplayName + " " + treeViewItems[0].DisplayName;
                }
                else
                {
                    return treeViewItems[0].DisplayName;
                }
            }

            return "Components";
        }

        /// <summary>
        /// we have to un-check all the components that corresponds to the server in any of the configurations.
        /// </summary>
        private void UnselectItems(ServerCompositeKey serverCompositeKey, IEnumerable<TreeItemViewModel> treeItems)
        {
            // The key query is lazy, so each section evaluates it over the items again; only
            // component nodes contribute keys.
            var selectedComponentsKeys = treeItems.Where(t => t is ComponentTreeItemViewModel).Select(t => ((ComponentTreeItemViewModel)t).ComponentKey);

            foreach (BaseWorkspaceViewModel section in this.Sections)
            {
                ((BasePQSectionViewModel)section).UnSelectComponents(serverCompositeKey, selectedComponentsKeys);
            }

            CurrentComponentName = BuildCurrentComponentName();
            RaisePropertyChanged("CurrentComponentName");
        }


        /// <summary>
        /// Builds the Interval menu as one parent item whose children each call SetTimeRange with a
        /// preset. Online and LastYear are handled by SetTimeRange but are not offered here.
        /// </summary>
        private void InitIntervalMenu()
        {
            var menues = new List<BaseMenuItemViewModel>();

            var optionsMenuItem = new BaseMenuItemViewModel("Interval", null);

            var allMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeRange.All), new DelegateCommand(() =>
            {
                SetTimeRange(TimeRange.All);
            }));
            optionsMenuItem.Children.Add(allMenuItem);

            var thisMonthMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeRange.ThisMonth), new DelegateCommand(() =>
            {
                SetTimeRange(TimeRange.ThisMonth);
            }));
            optionsMenuItem.Children.Add(thisMonthMenuItem);

            var thisWeekMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeRange.ThisWeek), new DelegateCommand(() =>
            {
                SetTimeRange(TimeRange.ThisWeek);
            }));
            optionsMenuItem.Children.Add(thisWeekMenuItem);

            var todayMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeRange.Today), new DelegateCommand(() =>
            {
                SetTimeRange(TimeRange.Today);
            }));
            optionsMenuItem.Children.Add(todayMenuItem);

            var lastWeekMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeRange.LastWeek), new DelegateCommand(() =>
            {
                SetTimeRange(TimeRange.LastWeek);
            }));
            optionsMenuItem.Children.Add(lastWeekMenuItem);

            var lastMonthMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeRange.LastMonth), new DelegateCommand(() =>
            {
                SetTimeRange(TimeRange.LastMonth);
            }));
            optionsMenuItem.Children.Add(lastMonthMenuItem);

            var lastDayMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeRange.LastDay), new DelegateCommand(() =>
            {
                SetTimeRange(TimeRange.LastDay);
            }));
            optionsMenuItem.Children.Add(lastDayMenuItem);

            var lastHourMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeRange.LastHour), new DelegateCommand(() =>
            {
                SetTimeRange(TimeRange.LastHour);
            }));
            optionsMenuItem.Children.Add(lastHourMenuItem);

            menues.Add(optionsMenuItem);

            IntervalMenuItems = new ObservableCollection<BaseMenuItemViewModel>(menues);
        }

        /// <summary>
        /// Sets StartTime and EndTime in local time for a preset and notifies both at the end.
        /// Fixed presets count back from now; for example, LastDay at 14:30 gives 14:30 the day
        /// before up to 14:30. All asks the service for the stored period of the selected
        /// component, and being async void, callers are not told when it completes.
        /// </summary>
        private async void SetTimeRange(TimeRange selectedTimeRange)
        {
            // Current time shifted into the configured local offset; every preset is measured from
            // it.
            var localDT = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(DateTime.UtcNow);

            switch (selectedTimeRange)
            {
                case TimeRange.All:
                    try
                    {
                        // All needs a selected PQ component or feeder; otherwise, or when the
                        // reply is not OK, the range stays unchanged.
                        var components = GetSelectedComponents();

                        if (components != null)
                        {
                            var result = await _pqService.GetAllTimePeriod(this.ComponentsTree.SelectedServer.ServerKey, components.Value);

                            if (result.ResponseStatus == PQZStatus.OK && result.Response != null)
                            {
                                // A first timestamp at either extreme is treated as no data and
                                // handled below. Otherwise both bounds get the same offset, the
                                // one valid at the start time.
                                if (result.Response.Item1 != PQZDateTime.MinValue && result.Response.Item1 != PQZDateTime.MaxValue)
                                {
                                    var offset = LocalizationSettings.Instance.UtcOffset.GetUtcOffset(result.Response.Item1.DateTime);
                                    var start = result.Response.Item1 + offset;
                                    var end = result.Response.Item2 + offset;
                                    StartTime = start.DateTime;
                                    EndTime = end.DateTime;
                                }
                                else
                                {
                                    // the database is empty
                                    EndTime = localDT;
                                    StartTime = EndTime.Subtract(TimeSpan.FromHours(1));
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // On any failure the range falls back to the last hour so it stays usable,
                        // and the exception is logged.
                        EndTime = localDT;
                        StartTime = EndTime.Subtract(TimeSpan.FromHours(1));
                        UILoggerUtils.LogException(ex);
                    }

                    break;

                case TimeRange.ThisMonth:
                    // Midnight on the first day of the current month up to now.
                    StartTime = new DateTime(localDT.Year, localDT.Month, 1);
                    EndTime = localDT;
                    break;

                case TimeRange.ThisWeek:
                    // The week start comes from the localisation setting passed to the helper.
                    StartTime = DateTimeUtils.GetStartOfWeekDateTime(localDT, LocalizationSettings.Instance.WeekStartsAt);
                    EndTime = localDT;
                    break;

                case TimeRange.Today:
                    StartTime = new DateTime(localDT.Year, localDT.Month, localDT.Day);
                    EndTime = localDT;
                    break;

                case TimeRange.Online:
                    EndTime = localDT;
                    StartTime = EndTime.Subtract(TimeSpan.FromHours(168)); // 168 hours is one week.
                    break;

                case TimeRange.LastHour:
                    EndTime = localDT;
                    StartTime = EndTime.Subtract(TimeSpan.FromHours(1));
                    break;

                case TimeRange.LastDay:
                    EndTime = localDT;
                    StartTime = EndTime.Subtract(TimeSpan.FromHours(24));
                    break;

                case TimeRange.LastWeek:
                    EndTime = localDT;
                    StartTime = EndTime.Subtract(TimeSpan.FromHours(168)); // 168 hours is one week.
                    break;

                case TimeRange.LastMonth:
                    EndTime = localDT;
                    // A fixed 30 days, unlike the Month shift commands, which use calendar
                    // AddMonths.
                    StartTime = EndTime.Subtract(TimeSpan.FromDays(30));
                    break;
                    
                case TimeRange.LastYear:
                    EndTime = localDT;
                    StartTime = EndTime.Subtract(TimeSpan.FromDays(365));
                    break;
            }

            RaisePropertyChanged("StartTime", "EndTime");
        }

        /// <summary>
        /// Returns the component key of the first selected node when that node is a PQ component or
        /// a feeder, and null for any other node type. An empty selection makes First() throw,
        /// which is caught and also gives null.
        /// </summary>
        private Guid? GetSelectedComponents()
        {
            try
            {
                var treeItem = this.ComponentsTree.SelectedNodes.First();

                if (treeItem is PQComponentTreeItemViewModel)
                {
                    return (treeItem as PQComponentTreeItemViewModel).ComponentKey;
                }
                else if(treeItem is FeederTreeItemViewModel)
                {
                    return (treeItem as FeederTreeItemViewModel).ComponentKey;
                }
            }
            catch (Exception) { }

            return null;
        }


        /// <summary>
        /// Builds and runs one data request for the first selected node, and only a PQ component or
        /// feeder node produces one. The range is recorded in the history if it differs from the
        /// current entry, and any earlier request is cancelled. The service call then runs on a
        /// worker task, and its reply goes through UpdateUIThreadSafe unless the service reports it
        /// was terminated.
        /// </summary>
        private async void RequestCompliance(IEnumerable<TreeItemViewModel> selectedComponents)
        {
            // Placeholders only: a request is built just after one of the two branches below has
            // set all three from the node.
            uint networkId = 1;
            uint feeder = 1;
            Guid component = Guid.NewGuid();

            // Refreshes the server key from the tree so the reply checks compare against the
            // server of this request.
            if(this.ComponentsTree.SelectedServer != null)
            {
                this._serverKey = this.ComponentsTree.SelectedServer.ServerKey;
            }

            // enable to insert zero feeders
            var foundFeeder = false;

            try
            {
                if (selectedComponents.Count() > 0)
                {
                    if (selectedComponents.First() is PQComponentTreeItemViewModel)
                    {
                        var componentItem = selectedComponents.First() as PQComponentTreeItemViewModel;
                        networkId = componentItem.Network;
                        feeder = componentItem.Feeder;
                        component = componentItem.ComponentKey;
                        foundFeeder = true;
                    }
                    else if (selectedComponents.First() is FeederTreeItemViewModel)
                    {
                        var feederItem = selectedComponents.First() as FeederTreeItemViewModel;

                        networkId = feederItem.Network;
                        feeder = feederItem.Feeder;
                        component = feederItem.ComponentKey;
                        foundFeeder = true;
                    }

                    if (foundFeeder)
                    {
                        // Entering the loading state before the call makes a repeated QueryCommand
                        // cancel this request instead of starting another.
                        VisualState = MessageWindowVisualState.InLoading;

                        InLoadingState = true;
                        RaisePropertyChanged("InLoadingState");

                        // The range is copied once, so the history entry and the request share it
                        // even if StartTime or EndTime change during the call.
                        // ValidateIfResponseForTheSameSettings later compares these values with
                        // the live range.
                        DateTime start = this.StartTime;
                        DateTime end = this.EndTime;

                        // Re-running the current history entry, as next and previous do, records
                        // nothing; any other range is inserted after the current position.
                        if( IsTimeRangeChanged( start, end ) )
                        {
                            SaveTimeRange(start, end);
                        }

                        // The request object carries server, component, network, feeder and range,
                        // plus the callbacks the service may call with compliance and parameter
                        // data.
                        var requestObject = new ComplianceRequestParametersObject(this._serverKey.Value, component, networkId, feeder, start, end,
                            RequestComplianceCallback);
                        // The earlier request is cancelled through its own token before the field
                        // is replaced. If the service then reports Terminated for it, that request
                        // returns early below and leaves the flags to this one.
                        if (_currentTokenSource != null)
                        {
                            _currentTokenSource.Cancel();
                        }

                        _currentTokenSource = new CancellationTokenSource();
                        requestObject.Token = _currentTokenSource.Token;

                        requestObject.ComplianceDataCallback = RequestParametersCallback;
                        // Passes the event limit configured in the Events section.
                        requestObject.MaxNumberOfEvents = this.Events.MaxNumberOfEvents;

                        // Subscribers are told a query is starting before the service call.
                        this.BeforeRunningQuery?.Invoke(this, EventArgs.Empty);

                        // Refreshes command and menu enablement against IsQueryRunning as the
                        // caller set it.
                        InvalidateTimeNavigationCommands();

                        // Runs the blocking service call on the thread pool; execution resumes
                        // after the await on the captured context.
                        var result = await System.Threading.Tasks.Task.Run<FenrobexResult>(() =>
                        {
                            return _pqService.GetPQData(requestObject);
                        });
                        
                        // A terminated reply belongs to a cancelled request, so nothing is shown
                        // and the loading flags are left to whoever cancelled it.
                        if(result.ResponseStatus == PQZStatus.Terminated)
                        {
                            return;
                        }

                        UpdateUIThreadSafe(result.ResponseStatus, result.Response, requestObject);
                        // Re-enables the time commands now that UpdateUIThreadSafe has cleared
                        // IsQueryRunning.
                        InvalidateTimeNavigationCommands();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure returns the flags and the view to the idle main state so the
                // commands become usable again.
                UILoggerUtils.LogException(ex);
                IsQueryRunning = false;
                InLoadingState = false;
                VisualState = MessageWindowVisualState.Main;
                RaisePropertyChanged("IsQueryRunning");
                RaisePropertyChanged("InLoadingState");
                InvalidateTimeNavigationCommands();
            }

        }



        /// <summary>
        /// Inserts the range right after the current position and moves the index onto it; the very
        /// first entry goes to index 0 without moving the index. With history A, B, C and the index
        /// on B, saving D gives A, B, D, C with the index on D, so Next still reaches C.
        /// </summary>
        private void SaveTimeRange(DateTime start, DateTime end)
        {
            if (_timeFramesHistory.Count == 0)
            {
                _timeFramesHistory.Insert(_currentTimeFrameIndex, new Tuple<DateTime, DateTime>(start, end));
            }
            else
            {
                _timeFramesHistory.Insert(++_currentTimeFrameIndex, new Tuple<DateTime, DateTime>(start, end));
            }

            // History length and index changed, so next and previous re-evaluate their CanExecute.
            ValidateNavigateCommands();
        }

        private void ValidateNavigateCommands()
        {
            NavigateNextTimeFrameCommand.RaiseCanExecuteChanged();
            NavigatePreviousTimeFrameCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// True when the range should be recorded: always for an empty history, otherwise when
        /// start or end differs from the entry at the current index. An index outside the list
        /// gives false.
        /// </summary>
        private bool IsTimeRangeChanged(DateTime start, DateTime end)
        {
            if (_timeFramesHistory.Count == 0)
            {
                return true;
            }

            if ((_currentTimeFrameIndex >= 0) && (_currentTimeFrameIndex < _timeFramesHistory.Count))
            {
                if (start != _timeFramesHistory[_currentTimeFrameIndex].Item1 ||
                   end != _timeFramesHistory[_currentTimeFrameIndex].Item2)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Handler of QueryCommand and of history navigation. It cancels while a load is running
        /// and otherwise queries the current tree selection. Errors go to the injected logger.
        /// </summary>
        private void RequestCompliance()
        {
            try
            {
                if (InLoadingState)
                {
                    CancelRequest();
                }
                else
                {
                    RequestCompliance(ComponentsTree.SelectedNodes);
                }
            }
            catch (Exception ex)
            {
                _logger.Log(ex.Message, Category.Exception, Priority.High);
            }
        }

        /// <summary>
        /// Cancels the outstanding token and returns the flags and the view to idle. The source is
        /// kept, and cancelling it again in a later request has no further effect.
        /// </summary>
        private void CancelRequest()
        {
            if (_currentTokenSource != null)
            {
                _currentTokenSource.Cancel();
            }

            IsQueryRunning = false;
            InLoadingState = false;
            VisualState = MessageWindowVisualState.Main;
            RaisePropertyChanged("IsQueryRunning");
            RaisePropertyChanged("InLoadingState");
        }

        /// <summary>
        /// Service callback for compliance data, applied only when its key matches the selected
        /// server. It clears the loading flags. On OK it hands the compliances and the current
        /// range to the Compliance section; otherwise it shows the translated status. Both of these
        /// updates run through the captured Dispatcher.
        /// </summary>
        private void RequestComplianceCallback(ServerCompositeKey serverKey, Guid component, uint network, uint feeder, PQZStatus status,
            FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, ComplianceContainer>>> compliances,
            FENROBEXResultStatusPair<ObjectConfigurationContainer<Guid, IEnumerable<PQEvent>>> eventsData)
        {
            if (_serverKey.HasValue && !_serverKey.Equals(serverKey))
            {
                // the response came from a server that is not selected on the tree
                // this situation can occure, when the user selects to close the project, or when switch the connection.
                return;
            }

            IsQueryRunning = false;
            InLoadingState = false;
            RaisePropertyChanged("InLoadingState");
            RaisePropertyChanged("IsQueryRunning");

            if (status == PQZStatus.OK)
            {
                VisualState = MessageWindowVisualState.Main;

                Dispatcher.Invoke(() =>
                {
                    Compliance.SetCompliances(compliances.Response, serverKey, component, compliances.ResponseStatus, StartTime, EndTime);
                });
            }
            else
            {
                Dispatcher.Invoke(new Action<PQZStatus>((s) =>
                {
                    VisualState = MessageWindowVisualState.NotificationMessage;
                    NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(status);
                }), status);
            }
        }

        /// <summary>
        /// Applies a finished GetPQData reply. Replies from another server are ignored, and replies
        /// for settings that changed meanwhile only end the loading state. An OK reply fills the
        /// Compliance and Events sections and honours a pending compliance code from Navigate; any
        /// other status shows its translated text. Exceptions are logged and swallowed.
        /// </summary>
        private void UpdateUIThreadSafe(PQZStatus status, PQData data, ComplianceRequestParametersObject parameters)
        {
            try
            {
                if(_serverKey.HasValue && !_serverKey.Equals( parameters.ServerKey ))
                {
                    // the response came from a server that is not selected on the tree
                    // this situation can occure, when the user selects to close the project, or when switch the connection.
                    return;
                }

                // The flags are cleared before the settings check, so even a discarded reply lets
                // RequestCompliance re-enable the commands afterwards.
                IsQueryRunning = false;
                InLoadingState = false;
                RaisePropertyChanged("InLoadingState");
                RaisePropertyChanged("IsQueryRunning");

                // A response for settings changed meanwhile only ends the loading state; its data
                // is dropped.
                if (!ValidateIfResponseForTheSameSettings(parameters))
                {
                    if (VisualState == MessageWindowVisualState.InLoading)
                    {
                        VisualState = MessageWindowVisualState.Main;
                    }
                    return;
                }

                if (status == PQZStatus.OK)
                {
                    VisualState = MessageWindowVisualState.Main;

                    // Uses the live StartTime and EndTime, which equal the request range because
                    // the settings check above just compared them.
                    Compliance.SetCompliances(data.Compliances.Response, 
                        parameters.ServerKey, parameters.Component, data.Compliances.ResponseStatus, 
                        this.StartTime, this.EndTime);
                    
                    if(!string.IsNullOrEmpty(_selectedComplianceCode))
                    {
                        // selection has come from outside of the PQ module
                        Compliance.SelectCompliance(_selectedComplianceCode);
                        _selectedComplianceCode = string.Empty;
                    }

                    // The service's total event count is passed alongside the returned list,
                    // narrowed to int.
                    Events.SetEvents(data.Events.Response, data.Events.ResponseStatus,
                        parameters.ServerKey, parameters.Component, parameters.Feeder, (int)data.TotalNumberOfEvents);
                }
                else
                {
                    // Non-OK statuses replace the sections' content with the translated status
                    // message.
                    VisualState = MessageWindowVisualState.NotificationMessage;
                    NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(status);
                }

                this.BeforeRunningQuery?.Invoke(this, EventArgs.Empty);
                this.BeforeRunningQuery?.Invoke(this, EventArgs.Empty);
                this.BeforeRunningQuery?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Checks that a reply still matches what the screen shows: the same server, a selected
        /// node, the same component key and feeder for a component or feeder node, and the same
        /// start and end. A server node fails, and other node types are judged by the range alone.
        /// A reply for 10:00–11:00 arriving after the user stepped back to 09:00–10:00 fails the
        /// range test and is dropped.
        /// </summary>
        private bool ValidateIfResponseForTheSameSettings(ComplianceRequestParametersObject parameters)
        {
            if (!this._serverKey.HasValue)
            {
                return false;
            }
            if(!this._serverKey.Value.Equals(parameters.ServerKey))
            {
                return false;
            }

            // With nothing selected there is no place to show the data, so the reply is rejected.
            if(this.ComponentsTree.SelectedNodes == null || this.ComponentsTree.SelectedNodes.Count() == 0)
            {
                return false;
            }

            var componentItem = this.ComponentsTree.SelectedNodes.First();
            
            if(componentItem is PQComponentTreeItemViewModel)
            {
                var item = componentItem as PQComponentTreeItemViewModel;
                
                if(item.ComponentKey != parameters.Component)
                {
                    return false;
                }
                if(item.Feeder != parameters.Feeder)
                {
                    return false;
                }
            }
            else if(componentItem is FeederTreeItemViewModel)
            {
                var item = componentItem as FeederTreeItemViewModel;
                if (item.ComponentKey != parameters.Component)
                {
                    return false;
                }
                if (item.Feeder != parameters.Feeder)
                {
                    return false;
                }
            }

            else if (componentItem is ServerTreeItemViewModel)
            {
                return false;
            }

            if(!IsTheSameTimeRange(parameters.Start, parameters.End))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares against the backing fields, that is, the range currently shown.
        /// </summary>
        private bool IsTheSameTimeRange(DateTime start, DateTime end)
        {
            return this._start == start && this._end == end;
        }


        /// <summary>
        /// Service callback with measurement parameter data. It is ignored for another server and
        /// otherwise passed straight to the Compliance section on the calling thread, without the
        /// Dispatcher used in RequestComplianceCallback.
        /// </summary>
        private void RequestParametersCallback(ServerCompositeKey key, Guid component, uint network, uint feeder, PQZStatus status, IEnumerable<ObjectConfigurationContainer<string, Dictionary<string, MeasurementParametersData>>> parameters)
        {
            if (_serverKey.HasValue && !_serverKey.Equals(key))
            {
                // the response came from a server that is not selected on the tree
                // this situation can occure, when the user selects to close the project, or when switch the connection.
                return;
            }

            Compliance.SetComplianceParametersData(parameters);
        }

        /// <summary>
        /// A query needs both a valid component selection and a valid time range.
        /// </summary>
        private bool CanExcecuteQuery()
        {
            return IsComponentSelectionValid && IsTimeRangeValid;
        }

        /// <summary>
        /// Marks the child whose title equals menuName as selected and clears all the others,
        /// giving radio-style selection matched by the displayed description text.
        /// </summary>
        private void TopMenuUpdateSelection(BaseMenuItemViewModel mainMenuItem, string menuName)
        {
            foreach (BaseMenuItemViewModel menuItem in mainMenuItem.Children)
            {
                if (menuItem.Title == menuName)
                {
                    menuItem.IsSelected = true;
                }
                else
                {
                    menuItem.IsSelected = false;
                }
            }
        }

        #region INavigationAware

        /// <summary>
        /// Returning true makes Prism reuse this instance for every navigation request to the
        /// region.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {

        }

        #endregion

        #region Implements IModuleNavigate

        /// <summary>
        /// Entry from another module. It sets the range from UTC bounds and stores the compliance
        /// code for the next result. It then makes sure a query runs for the requested component:
        /// by selecting it in the tree, or by executing QueryCommand directly when it is already
        /// the single selection. Arguments of any other type are ignored.
        /// </summary>
        public void Navigate(object navigateConfiguration)
        {
            try
            {
                var pqNavArgs = navigateConfiguration as SwitchToPQModuleEventArgs;

                if(pqNavArgs != null)
                {
                    // Times arrive in UTC and are shown in the configured local offset.
                    this.StartTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(pqNavArgs.Start).DateTime;
                    this.RaisePropertyChanged("StartTime");
                    this.BeforeRunningQuery?.Invoke(this, EventArgs.Empty);
                    this.EndTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(pqNavArgs.End).DateTime;
                    this.BeforeRunningQuery?.Invoke(this, EventArgs.Empty);
                    this.RaisePropertyChanged("EndTime");

                    _selectedComplianceCode = pqNavArgs.ComplianceCode;

                    if (this.ComponentsTree.SelectedNodes.Count() == 1)
                    {
                        // There is going to be only one run of the selectionChanged event
                        // so we need to figure out if the same component is actually selected
                        // if this is the case run the query manually
                        TreeItemViewModel item = this.ComponentsTree.SelectedNodes.First();

                        if(item is ComponentTreeItemViewModel)
                        {
                            // if the same item is selected when needs to switch to pq module, then we need to run the query manually,
                            //because it's not guarenteed that the selectionchanged event will be raised in the tree view
                            if((item as ComponentTreeItemViewModel).ComponentKey != pqNavArgs.ComponentID)
                            {
                                this.ComponentsTree.SelectComponentsFromViewModelSide(pqNavArgs.ServerKey,
                                    new List<Guid>() {pqNavArgs.ComponentID});
                            }
                            else
                            {
                                // QueryCommand starts the query here, or cancels instead if a load
                                // is still marked as running.
                                this.QueryCommand.Execute();
                            }
                        }
                        else if (item is FeederTreeItemViewModel)
                        {
                            // if the same item is selected when needs to switch to pq module, then we need to run the query manually,
                            //because it's not guarenteed that the selectionchanged event will be raised in the tree view
                            if ((item as FeederTreeItemViewModel).ComponentKey != pqNavArgs.ComponentID)
                            {
                                this.ComponentsTree.SelectComponentsFromViewModelSide(pqNavArgs.ServerKey,
                                    new List<Guid>() { pqNavArgs.ComponentID });
                            }
                            else
                            {
                                this.QueryCommand.Execute();
                            }
                        }
                        else
                        {
                            // Any other single node, such as a server, is replaced by the
                            // requested component.
                            this.ComponentsTree.SelectComponentsFromViewModelSide(pqNavArgs.ServerKey,
                                    new List<Guid>() { pqNavArgs.ComponentID });
                        }

                        this.BeforeRunningQuery?.Invoke(this, EventArgs.Empty);
                        this.BeforeRunningQuery?.Invoke(this, EventArgs.Empty);
                        this.BeforeRunningQuery?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        // With zero or several selected nodes, selecting the requested component
                        // replaces the selection, and the tree's selection change is relied on to
                        // run the query.
                        this.ComponentsTree.SelectComponentsFromViewModelSide(pqNavArgs.ServerKey,
                                    new List<Guid>() { pqNavArgs.ComponentID });
                    }

                    
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        #endregion

        /// <summary>
        /// Raised before a request is sent, and again after replies and navigation, sometimes
        /// several times in a row, so handlers must tolerate repeated calls.
        /// </summary>
        public event EventHandler BeforeRunningQuery;

        #region Time Navigation Commands

        public DelegateCommand NavigateNextTimeFrameCommand
        {
            get;
            private set;
        }

        public DelegateCommand NavigatePreviousTimeFrameCommand
        {
            get;
            private set;
        }

        public DelegateCommand BackCommand
        {
            get;
            private set;
        }

        public DelegateCommand AppendBackCommand
        {
            get;
            private set;
        }

        public DelegateCommand ForwardCommand
        {
            get;
            private set;
        }

        public DelegateCommand AppendForwardCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// The setters let the view bind and get notified. The Calculate methods write the fields
        /// directly, so their changes raise no notification.
        /// </summary>
        public TimeSpanEnum SelectedBackInterval
        {
            get
            {
                return _selectedBackInterval;
            }
            set
            {
                _selectedBackInterval = value;
                RaisePropertyChanged("SelectedBackInterval");
            }
        }

        public TimeSpanEnum SelectedAppendBackInterval
        {
            get
            {
                return _selectedAppendBackInterval;
            }
            set
            {
                _selectedAppendBackInterval = value;
                RaisePropertyChanged("SelectedAppendBackInterval");
            }
        }

        public TimeSpanEnum SelectedForwardInterval
        {
            get
            {
                return _selectedForwardInterval;
            }
            set
            {
                _selectedForwardInterval = value;
                RaisePropertyChanged("SelectedForwardInterval");
            }
        }

        public TimeSpanEnum SelectedAppendForwardInterval
        {
            get
            {
                return _selectedAppendForwardInterval;
            }
            set
            {
                _selectedAppendForwardInterval = value;
                RaisePropertyChanged("SelectedAppendForwardInterval");
            }
        }

        /// <summary>
        /// True when EndTime is strictly later than StartTime; equal or reversed bounds give false.
        /// </summary>
        private bool IsTimeRangeValidationFailed()
        {
            return EndTime > StartTime;
        }

        /// <summary>
        /// Enabled when an entry exists after the current index and no query runs: with three
        /// entries, index 1 enables it and index 2 does not.
        /// </summary>
        private bool CanMoveNextTimeFrame()
        {
            return (_currentTimeFrameIndex < _timeFramesHistory.Count - 1) && !IsQueryRunning;
        }

        /// <summary>
        /// Moves to the next history entry and re-queries. Because the range equals that entry,
        /// RequestCompliance does not record it again.
        /// </summary>
        private void NavigateNext()
        {
            _currentTimeFrameIndex++;
            StartTime = _timeFramesHistory[_currentTimeFrameIndex].Item1;
            EndTime = _timeFramesHistory[_currentTimeFrameIndex].Item2;
            RaisePropertyChanged("StartTime", "EndTime");
            ValidateNavigateCommands();
            RequestCompliance();
        }

        /// <summary>
        /// Enabled when an earlier entry exists and no query runs.
        /// </summary>
        private bool CanMovePrevious()
        {
            return _currentTimeFrameIndex > 0 && !IsQueryRunning;
        }

        /// <summary>
        /// Mirrors NavigateNext towards older entries.
        /// </summary>
        private void NavigatePrevious()
        {
            _currentTimeFrameIndex--;
            StartTime = _timeFramesHistory[_currentTimeFrameIndex].Item1;
            EndTime = _timeFramesHistory[_currentTimeFrameIndex].Item2;
            RaisePropertyChanged("StartTime", "EndTime");
            ValidateNavigateCommands();
            RequestCompliance();
        }

        private void InitMenues()
        {
            InitAppendBackMenuItems();
            InitBackMenuItems();

            InitAppendForwardMenuItems();
            InitForwardMenuItems();
        }

        /// <summary>
        /// Creates a menu child command that marks its own entry selected in the parent menu and
        /// then runs the given shift with its interval. It is disabled while a query runs and is
        /// registered in _commandList so refreshes reach it.
        /// </summary>
        private DelegateCommand CreateMenuCommand(BaseMenuItemViewModel menuItem,
            TimeSpanEnum timespan, Action<TimeSpanEnum> calculate)
        {
            DelegateCommand command = new DelegateCommand(() =>
            {
                this.TopMenuUpdateSelection(menuItem, EnumHelper.Description(timespan));
                calculate(timespan);
            }, () => !IsQueryRunning);

            _commandList.Add(command);
            return command;
        }

        /// <summary>
        /// Builds the Append Back menu with entries from hour to year, and presets the hour both as
        /// the field value and as the selected entry. Second and Minute are handled by the
        /// Calculate methods but are not offered in any menu.
        /// </summary>
        private void InitAppendBackMenuItems()
        {
            var menues = new List<BaseMenuItemViewModel>();

            _selectedAppendBackInterval = TimeSpanEnum.Hour;
            var backMenuItem = new BaseMenuItemViewModel("TopPanelAppendBack", null);

            var command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Hour,
                CalculateStartEndTimeAccordingAppendBackActionAndRunQuery);

            var hourBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Hour), command);
            backMenuItem.Children.Add(hourBackMenuItem);

            command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Day,
                CalculateStartEndTimeAccordingAppendBackActionAndRunQuery);

            var dayBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Day), command);
            backMenuItem.Children.Add(dayBackMenuItem);

            command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Week,
                CalculateStartEndTimeAccordingAppendBackActionAndRunQuery);

            var weekBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Week), command);
            backMenuItem.Children.Add(weekBackMenuItem);

            command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Month,
                CalculateStartEndTimeAccordingAppendBackActionAndRunQuery);

            var yearBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Month), command);
            backMenuItem.Children.Add(yearBackMenuItem);

            command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Year,
                CalculateStartEndTimeAccordingAppendBackActionAndRunQuery);

            var monthBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Year), command);
            backMenuItem.Children.Add(monthBackMenuItem);

            menues.Add(backMenuItem);

            AppendBackMenuItems = new ObservableCollection<BaseMenuItemViewModel>(menues);

            // Selected after the collection is built, so the view starts with the hour entry
            // checked, matching the preset field.
            hourBackMenuItem.IsSelected = true;
        }

        /// <summary>
        /// Same structure for Back, where each entry shifts both bounds earlier by its interval.
        /// </summary>
        private void InitBackMenuItems()
        {
            var menues = new List<BaseMenuItemViewModel>();
            var backMenuItem = new BaseMenuItemViewModel("InvestigationTopPanelBack", null);

            _selectedBackInterval = TimeSpanEnum.Hour;
            var command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Hour,
                CalculateStartEndTimeAccordingBackActionAndRunQuery);

            var hourBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Hour), command);
            backMenuItem.Children.Add(hourBackMenuItem);

            command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Day, 
                CalculateStartEndTimeAccordingBackActionAndRunQuery);

            var dayBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Day), command);
            backMenuItem.Children.Add(dayBackMenuItem);

            command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Week,
                CalculateStartEndTimeAccordingBackActionAndRunQuery);

            var weekBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Week), command);
            backMenuItem.Children.Add(weekBackMenuItem);

            command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Month,
                CalculateStartEndTimeAccordingBackActionAndRunQuery);

            var monthBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Month), command);
            backMenuItem.Children.Add(monthBackMenuItem);

            command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Year,
                CalculateStartEndTimeAccordingBackActionAndRunQuery);

            var yearBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Year), command);
            backMenuItem.Children.Add(yearBackMenuItem);

            menues.Add(backMenuItem);

            BackMenuItems = new ObservableCollection<BaseMenuItemViewModel>(menues);

            hourBackMenuItem.IsSelected = true;
        }

        /// <summary>
        /// Same structure for Append Forward, which extends only EndTime.
        /// </summary>
        private void InitAppendForwardMenuItems()
        {
            var menues = new List<BaseMenuItemViewModel>();
            var backMenuItem = new BaseMenuItemViewModel("InvestigationTopPanelAppendForward", null);

            _selectedAppendForwardInterval = TimeSpanEnum.Hour;
            var command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Hour,
                CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery);

            var hourBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Hour), command);
            backMenuItem.Children.Add(hourBackMenuItem);

            command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Day, 
                CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery);

            var dayBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Day), command);
            backMenuItem.Children.Add(dayBackMenuItem);

            command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Week,
                CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery);

            var weekBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Week), command);
            backMenuItem.Children.Add(weekBackMenuItem);

            command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Month,
                CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery);

            var monthBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Month), command);
            backMenuItem.Children.Add(monthBackMenuItem);

            command = CreateMenuCommand(backMenuItem, TimeSpanEnum.Year,
                CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery);

            var yearBackMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Year), command);
            backMenuItem.Children.Add(yearBackMenuItem);

            menues.Add(backMenuItem);

            AppendForwardMenuItems = new ObservableCollection<BaseMenuItemViewModel>(menues);

            hourBackMenuItem.IsSelected = true;
        }

        /// <summary>
        /// Same structure for Forward, which moves both bounds later.
        /// </summary>
        private void InitForwardMenuItems()
        {
            var menues = new List<BaseMenuItemViewModel>();
            var forwardMenuItem = new BaseMenuItemViewModel("InvestigationTopPanelForward", null);

            _selectedForwardInterval = TimeSpanEnum.Hour;
            var command = CreateMenuCommand(forwardMenuItem, TimeSpanEnum.Hour,
                CalculateStartEndTimeAccordingForwardActionAndRunQuery);

            var hourForwardMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Hour), command);
            forwardMenuItem.Children.Add(hourForwardMenuItem);

            command = CreateMenuCommand(forwardMenuItem, TimeSpanEnum.Day,
                CalculateStartEndTimeAccordingForwardActionAndRunQuery);

            var dayForwardMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Day), command);
            forwardMenuItem.Children.Add(dayForwardMenuItem);

            command = CreateMenuCommand(forwardMenuItem, TimeSpanEnum.Week,
                CalculateStartEndTimeAccordingForwardActionAndRunQuery);

            var weekForwardMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Week), command);
            forwardMenuItem.Children.Add(weekForwardMenuItem);

            command = CreateMenuCommand(forwardMenuItem, TimeSpanEnum.Month,
                CalculateStartEndTimeAccordingForwardActionAndRunQuery);

            var monthForwardMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Month), command);
            forwardMenuItem.Children.Add(monthForwardMenuItem);

            command = CreateMenuCommand(forwardMenuItem, TimeSpanEnum.Year,
                CalculateStartEndTimeAccordingForwardActionAndRunQuery);

            var yearForwardMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(TimeSpanEnum.Year), command);
            forwardMenuItem.Children.Add(yearForwardMenuItem);

            menues.Add(forwardMenuItem);

            ForwardMenuItems = new ObservableCollection<BaseMenuItemViewModel>(menues);

            hourForwardMenuItem.IsSelected = true;
        }

        /// <summary>
        /// Shifts the whole window earlier by one unit of the interval, then re-runs the query.
        /// With 10:00–12:00 and Hour the window becomes 09:00–11:00.
        /// </summary>
        private void CalculateStartEndTimeAccordingBackActionAndRunQuery(TimeSpanEnum timeSpan)
        {
            _selectedBackInterval = timeSpan;

            switch (timeSpan)
            {
                case TimeSpanEnum.Second:
                    StartTime = StartTime.AddSeconds(-1);
                    EndTime = EndTime.AddSeconds(-1);
                    break;

                case TimeSpanEnum.Minute:
                    StartTime = StartTime.AddMinutes(-1);
                    EndTime = EndTime.AddMinutes(-1);
                    break;

                case TimeSpanEnum.Hour:
                    StartTime = StartTime.AddHours(-1);
                    EndTime = EndTime.AddHours(-1);
                    break;

                case TimeSpanEnum.Day:
                    StartTime = StartTime.AddDays(-1);
                    EndTime = EndTime.AddDays(-1);
                    break;

                case TimeSpanEnum.Week:
                    StartTime = StartTime.AddDays(-7);
                    EndTime = EndTime.AddDays(-7);
                    break;

                // AddMonths clamps to the last day of a shorter month, so the two bounds can move
                // by different numbers of days; AddYears behaves the same way for a leap day.
                case TimeSpanEnum.Month:
                    StartTime = StartTime.AddMonths(-1);
                    EndTime = EndTime.AddMonths(-1);
                    break;

                case TimeSpanEnum.Year:
                    StartTime = StartTime.AddYears(-1);
                    EndTime = EndTime.AddYears(-1);
                    break;
            }

            // The range is notified first so the view shows it. IsQueryRunning is then set so the
            // commands disable when the request refreshes them, and QueryCommand queries, or
            // cancels if a load is still in progress.
            RaisePropertyChanged("StartTime", "EndTime");
            IsQueryRunning = true;
            QueryCommand.Execute();
        }

        /// <summary>
        /// Widens the window by moving only StartTime earlier: with 10:00–12:00 and Day, the start
        /// moves back 24 hours and the end stays at 12:00.
        /// </summary>
        private void CalculateStartEndTimeAccordingAppendBackActionAndRunQuery(TimeSpanEnum timeSpan)
        {
            _selectedAppendBackInterval = timeSpan;

            switch (timeSpan)
            {
                case TimeSpanEnum.Second:
                    StartTime = StartTime.AddSeconds(-1);
                    break;

                case TimeSpanEnum.Minute:
                    StartTime = StartTime.AddMinutes(-1);
                    break;

                case TimeSpanEnum.Hour:
                    StartTime = StartTime.AddHours(-1);
                    break;

                case TimeSpanEnum.Day:
                    StartTime = StartTime.AddDays(-1);
                    break;

                case TimeSpanEnum.Week:
                    StartTime = StartTime.AddDays(-7);
                    break;

                case TimeSpanEnum.Month:
                    StartTime = StartTime.AddMonths(-1);
                    break;

                case TimeSpanEnum.Year:
                    StartTime = StartTime.AddYears(-1);
                    break;
            }

            RaisePropertyChanged("StartTime");
            IsQueryRunning = true;
            QueryCommand.Execute();
        }

        /// <summary>
        /// Widens the window by moving only EndTime later: with 10:00–12:00 and Hour it becomes
        /// 10:00–13:00.
        /// </summary>
        private void CalculateStartEndTimeAccordingAppendForwardActionAndRunQuery(TimeSpanEnum timeSpan)
        {
            _selectedAppendForwardInterval = timeSpan;

            switch (timeSpan)
            {
                case TimeSpanEnum.Second:
                    EndTime = EndTime.AddSeconds(1);
                    break;

                case TimeSpanEnum.Minute:
                    EndTime = EndTime.AddMinutes(1);
                    break;

                case TimeSpanEnum.Hour:
                    EndTime = EndTime.AddHours(1);
                    break;

                case TimeSpanEnum.Day:
                    EndTime = EndTime.AddDays(1);
                    break;

                case TimeSpanEnum.Week:
                    EndTime = EndTime.AddDays(7);
                    break;

                case TimeSpanEnum.Month:
                    EndTime = EndTime.AddMonths(1);
                    break;

                case TimeSpanEnum.Year:
                    EndTime = EndTime.AddYears(1);
                    break;
            }

            RaisePropertyChanged("EndTime");
            IsQueryRunning = true;
            QueryCommand.Execute();
        }

        /// <summary>
        /// Moves both bounds later by one interval: with 10:00–12:00 and Week, both move seven days
        /// ahead.
        /// </summary>
        private void CalculateStartEndTimeAccordingForwardActionAndRunQuery(TimeSpanEnum timeSpan)
        {
            _selectedForwardInterval = timeSpan;

            switch (timeSpan)
            {
                case TimeSpanEnum.Second:
                    EndTime = EndTime.AddSeconds(1);
                    StartTime = StartTime.AddSeconds(1);
                    break;

                case TimeSpanEnum.Minute:
                    EndTime = EndTime.AddMinutes(1);
                    StartTime = StartTime.AddMinutes(1);
                    break;

                case TimeSpanEnum.Hour:
                    EndTime = EndTime.AddHours(1);
                    StartTime = StartTime.AddHours(1);
                    break;

                case TimeSpanEnum.Day:
                    EndTime = EndTime.AddDays(1);
                    StartTime = StartTime.AddDays(1);
                    break;

                case TimeSpanEnum.Week:
                    EndTime = EndTime.AddDays(7);
                    StartTime = StartTime.AddDays(7);
                    break;

                case TimeSpanEnum.Month:
                    EndTime = EndTime.AddMonths(1);
                    StartTime = StartTime.AddMonths(1);
                    break;

                case TimeSpanEnum.Year:
                    EndTime = EndTime.AddYears(1);
                    StartTime = StartTime.AddYears(1);
                    break;
            }

            RaisePropertyChanged("EndTime", "StartTime");
            IsQueryRunning = true;
            QueryCommand.Execute();
        }

        /// <summary>
        /// Refreshes enablement after IsQueryRunning changes. Each menu collection holds only its
        /// parent item, so IsEnabled is set on the four parents, while the child and toolbar
        /// commands re-evaluate CanExecute through _commandList. Errors are logged.
        /// </summary>
        public void InvalidateTimeNavigationCommands()
        {
            try
            {
                EnableDisableButtons(AppendBackMenuItems);
                EnableDisableButtons(AppendForwardMenuItems);
                EnableDisableButtons(BackMenuItems);
                EnableDisableButtons(ForwardMenuItems);

                foreach (DelegateCommand command in _commandList)
                {
                    command.RaiseCanExecuteChanged();
                }
            }
            catch(Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Items are enabled when no query runs and disabled otherwise.
        /// </summary>
        private void EnableDisableButtons(IEnumerable<BaseMenuItemViewModel> menuItems)
        {
            foreach(BaseMenuItemViewModel menuItem in menuItems)
            {
                menuItem.IsEnabled = !IsQueryRunning;
            }
        }

        #endregion

    }
}
