/*
 * Main view model of the schedule module. It joins a tree of servers, components and tags to two
 * task views: a task list and a time-ranged task log. A selection in the tree checks the user's
 * AddTasks permission and then requests tasks through ITaskService. Results come back through
 * UpdateUI, which switches VisualState between a message and the grid and feeds both views on the
 * captured dispatcher. Event aggregator subscriptions refresh tag emptiness, apply live task
 * updates for the selected server and re-check permissions. The selected server key, the loading
 * flag and the one-time first-load flag are shared across these handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using FENROBEX.AddOn.TaskUI.HostView;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Events.UserAuthorizedOperationsUpdatedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;
using FENROBEX.Client.Schedule.Data;
using FENROBEX.Client.Schedule.Events;
using FENROBEX.Client.Schedule.Utils;
using FENROBEX.Client.ScheduleModule.Services;
using FENROBEX.Client.ScheduleModule.ViewModels;
using FENROBEX.Client.ScheduleModule.ViewModels.Components;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Translator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;

namespace FENROBEX.Client.Schedule.ViewModels
{
    /// <summary>
    /// Exported through MEF with a non-shared policy, so each import gets its own instance with its
    /// own tree, task views and event subscriptions.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ScheduleMainViewModel : BaseNamedViewModel, ITreeBasedViewModule, IModuleNavigate
    {
        /// <summary>
        /// Cleared by OnPermissionUpdate the first time it moves a logged-in server from the
        /// message view to the grid, so that path calls LoadServerTask at most once per instance.
        /// </summary>
        private bool _firstTimeInit = true;

        #region Fields

        private readonly IDialogController _commonDialogController;
        private readonly IDataService _dataService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ICommunicationService _communicationService;
        private readonly ILoggerFacade _logger;
        /// <summary>
        /// Key of the server selected in the tree, set on each selection change. It has no value
        /// before the first selection, and OnUpdateTasksEventArrived accepts only updates that
        /// match it.
        /// </summary>
        private ServerCompositeKey? _currentServerKey;

        /// <summary>
        /// Backing field for VisualState, which picks between a notification message, a hidden
        /// message and the task grid.
        /// </summary>
        private MessageWindowVisualState _visualState;
        private IScheduleDialogController _scheduleDialogController;
        private ITaskService _tasksService;
        /// <summary>
        /// Dispatcher of the thread that runs the constructor. Handlers that may run on other
        /// threads marshal their UI updates onto it.
        /// </summary>
        private Dispatcher _dispatcher;
        private string _nMessage;
        private ISecurityService _secService;

        #endregion Fields

        [ImportingConstructor]
        public ScheduleMainViewModel(
            IViewsControllerService viewsControllerService,
            IEventAggregator eventAggregator,
            IDataService dataService,
            ILoggerFacade logger,
            IDialogController commonDialogController,
            IScheduleDialogController scheduleDialogController,
            ICommunicationService communicationService,
            ITaskService tasksService,
            ISecurityService secService)
            : base(string.Empty)
        {
            #region Setting ViewModel

            // Registers the module's view for the main region with a toolbar entry placed over the
            // tree, shown only to users granted the DisplayView security action.
            var toolbarSettings = new ToolbarSettings(
                string.Empty, Globals.ToolBarItemImageName,
                ToolBarLocation.OverTree,
                6, "");
            viewsControllerService.AddViewToken(new ViewToken("ScheduleModule", "MainRegion",
                toolbarSettings,
                SecurityActions.DisplayView));

            #endregion Setting ViewModel

            _dataService = dataService;
            _eventAggregator = eventAggregator;
            _logger = logger;
            _communicationService = communicationService;
            _commonDialogController = commonDialogController;
            _tasksService = tasksService;
            _dispatcher = Dispatcher.CurrentDispatcher;

            // Factory that the tree uses to build schedule-specific server, component and tag
            // items.
            var treeItemFactory =
                new ScheduleTreeItemFactory(eventAggregator, logger, dataService, commonDialogController,
    scheduleDialogController);

            ComponentsTree = new TreeViewModel(eventAggregator, dataService, logger, commonDialogController, treeItemFactory);
            // Tree selection is the main trigger for permission checks and task loading, handled
            // in OnComponentsTreeSelectionChanged.
            ComponentsTree.SelectionChanged += OnComponentsTreeSelectionChanged;
            ComponentsTree.ModuleName = "Schedule";

            TagsSelectionVM = new TagsSelectionViewModel();
            TasksListViewModel = new TasksWorkspace.TasksListViewModel(_tasksService);
            TagsSelectionVM.TagSelectionChanged += TagsSelectionVM_TagSelectionChanged;
            // Computed before the log view model is built because the constructor takes it. A
            // NotSupportedException here propagates out of this constructor.
            bool startOfWeekAtSunday = GetIsStartOfWeekAtSunday();
            // The log view model gets RequestLogTasksByTimeRange as its loader, so range changes
            // in the log query the current tree selection. It also gets the tree itself.
            TasksLogViewModel = new TasksWorkspace.MainTasksLogViewModel(RequestLogTasksByTimeRange, startOfWeekAtSunday);
            TasksLogViewModel.Tree = ComponentsTree;

            TasksViews = new List<TasksWorkspace.ITasksViewModel> { TasksListViewModel, TasksLogViewModel };
            // CanExecute is always true; whether adding is allowed is exposed separately through
            // IsAddNewTaskCommandAvailable.
            AddNewTaskCommand = new DelegateCommand(AddTask, () => true);
            _scheduleDialogController = scheduleDialogController;

            // These handlers marshal their own UI work onto the dispatcher or only raise change
            // notifications, so they can be published from any thread.
            _eventAggregator.GetEvent<TasksUpdatesEvent>().Subscribe(OnUpdateTasksEventArrived);
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnTagUpdates);
            _eventAggregator.GetEvent<UserAuthorizedOperationsUpdatedEvent>().Subscribe(OnPermissionUpdate);

            // Both flags are plain auto-properties with no change notification; the code raises
            // PropertyChanged for them by name where bindings must refresh.
            IsAddNewTaskCommandAvailable = false;
            InLoadingState = false;
            _secService = secService;

            // Filled with three fixed entries, ids 0 to 2, each with a distinct color packed by
            // ToRgb.
            Resources = new System.Collections.ObjectModel.ObservableCollection<ModelResource>();
            var m1 = new ModelResource
            {
                Id = 0,
                Name = "Computer1",
                Color = ToRgb(System.Windows.Media.Colors.Yellow)
            };
            var m2 = new ModelResource
            {
                Id = 1,
                Name = "Computer2",
                Color = ToRgb(System.Windows.Media.Colors.Green)
            };
            var m3 = new ModelResource
            {
                Id = 2,
                Name = "Computer3",
                Color = ToRgb(System.Windows.Media.Colors.Blue)
            };
            Resources.Add(m1);
            Resources.Add(m2);
            Resources.Add(m3);
        }
                
        /// <summary>
        /// A tag selection change affects IsTagsEmpty, so its notification is re-raised for
        /// bindings to re-read it.
        /// </summary>
        private void TagsSelectionVM_TagSelectionChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("IsTagsEmpty");
        }

        /// <summary>
        /// Only tag map updates change which tags are available; other server data updates are
        /// ignored here.
        /// </summary>
        private void OnTagUpdates(BaseDataUpdatedEventArgs args)
        {
            if (args is TagMapUpdatedEventArgs)
            {
                RaisePropertyChanged("IsTagsEmpty");
            }
        }

        #region Properties

        /// <summary>
        /// Packs blue into bits 16 to 23, green into 8 to 15 and red into 0 to 7. For example,
        /// yellow (R 255, G 255, B 0) gives 65535, and blue (B 255) gives 16711680.
        /// </summary>
        private int ToRgb(System.Windows.Media.Color color)
        {
            return (color.B << 16) | (color.G << 8) | (color.R);
        }

        /// <summary>
        /// True when the selected server has no tag map, an empty one, or no selected tags. Any
        /// exception, such as a missing selected server, is logged and also reported as empty.
        /// </summary>
        public bool IsTagsEmpty
        {
            get
            {
                try
                {
                    TagMap tagMap = ComponentsTree.SelectedServer.GetServerAvailableTags();

                    RangeObservableCollection<FENROBEX.Data.Configurations.ConfigurationParameterBase> selectedTags =
                        ComponentsTree.SelectedServer.SelectedTags;
                    // Short-circuit order matters: selectedTags is read only when the tag map
                    // exists and is not empty.
                    bool state = (tagMap == null || tagMap.IsEmpty) ||
                                 (selectedTags.Count == 0);
                    return state;
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }

                return true;
            }
        }

        public List<TasksWorkspace.ITasksViewModel> TasksViews { get; set; }
        public ViewToken ViewToken { get; set; }

        public TreeViewModel ComponentsTree { get; private set; }

        public TagsSelectionViewModel TagsSelectionVM { get; private set; }

        /// <summary>
        /// The setter raises PropertyChanged even when the value is unchanged.
        /// </summary>
        public MessageWindowVisualState VisualState
        {
            get { return _visualState; }
            set
            {
                _visualState = value;
                RaisePropertyChanged("VisualState");
            }
        }

        private TasksWorkspace.TasksListViewModel TasksListViewModel { get; set; }
        private TasksWorkspace.MainTasksLogViewModel TasksLogViewModel { get; set; }
        
        public System.Collections.ObjectModel.ObservableCollection<ModelResource> Resources { get; private set; }

        #endregion Properties

        public DelegateCommand AddNewTaskCommand { get; set; }

        /// <summary>
        /// Text shown when VisualState is the message view; either a translated status or a
        /// progress message.
        /// </summary>
        public string NotificationMessage
        {
            get { return _nMessage; }
            set
            {
                _nMessage = value;
                RaisePropertyChanged("NotificationMessage");
            }
        }

        public bool InLoadingState { get; set; }
        public bool IsAddNewTaskCommandAvailable { get; set; }

        /// <summary>
        /// Does nothing when no server is selected. Otherwise it turns the selected server's tag
        /// map into a configuration string and opens the add-task dialog for that server. Failures
        /// are only logged, at medium priority.
        /// </summary>
        private void AddTask()
        {
            if (ComponentsTree.SelectedServer != null)
            {
                try
                {
                    string configuration = null;

                    configuration = Utils.Utils.ConvertTagMapToConfigurationString(ComponentsTree.SelectedServer as ScheduleServerTreeItemViewModel);
                    _scheduleDialogController.AddTaskCommand(ComponentsTree.SelectedServer.ServerKey, configuration);
                }
                catch (Exception ex)
                {
                    _logger.Log(ex.Message, category: Category.Exception, priority: Priority.Medium);
                }
            }
        }

        /// <summary>
        /// Re-evaluates the AddTasks permission for the selected server after the user's authorized
        /// operations change. It can also switch a waiting message view back to the grid.
        /// </summary>
        private void OnPermissionUpdate(ServerDataUpdatedEventArgs args)
        {
            try
            {
                // Dispatcher.Invoke runs the async lambda as an async void delegate, so Invoke
                // returns at the first await, and LoadServerTask finishes later on the dispatcher.
                _dispatcher.Invoke(new Action(async () =>
                {
                    try
                    {
                        // Reset to false first so it stays false when no server is selected; it is
                        // recomputed from the AddTasks check only when a server is selected.
                        IsAddNewTaskCommandAvailable = false;
                        if (ComponentsTree.SelectedServer != null)
                        {
                            ServerCompositeKey scm = ComponentsTree.SelectedServer.ServerKey;
                            IsAddNewTaskCommandAvailable = _secService.Validate(SecurityActions.AddTasks,
                                scm.InnerID, scm.RootURL) == SecurityState.Valid;
                            RaisePropertyChanged("IsAddNewTaskCommandAvailable");

                            Server server = _dataService.GetServer(scm);
                            // Only a logged-in server that is currently showing a message switches
                            // to the grid. This is the case left by the Password branch of the
                            // selection handler once the user is validated.
                            if (server != null && (server.ConnectionState == ConnectionState.LoggedIn &&
                                VisualState == MessageWindowVisualState.MessageView))
                            {
                                VisualState = MessageWindowVisualState.GridView;

                                NotificationMessage = string.Empty;

                                // Loads the server's tasks only on the first such switch; later
                                // permission updates change the visual state but do not reload.
                                if (_firstTimeInit)
                                {
                                    _firstTimeInit = false;
                                    await LoadServerTask();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                }));
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Runs on each tree selection change. It refreshes tag selection and add permission, then
        /// loads tasks for a single selected server, component or tag node. It is async void, and
        /// the outer catch ends handling silently on any exception, without logging.
        /// </summary>
        protected async void OnComponentsTreeSelectionChanged(object sender, SelectionChangedArgs arg)
        {
            try
            {
                // The tag selection view model is updated before IsTagsEmpty is raised, because
                // that getter reads the tree's selected server.
                TagsSelectionVM.SetServers(ComponentsTree.RootServers);
                TagsSelectionVM.ServerTreeItemVM = ComponentsTree.SelectedServer;
                RaisePropertyChanged("IsTagsEmpty");
                TasksListViewModel.ServerKey = ComponentsTree.SelectedServer.ServerKey;
                // Stored here so later TasksUpdatesEvent messages for this server pass the key
                // check in OnUpdateTasksEventArrived.
                _currentServerKey = ComponentsTree.SelectedServer.ServerKey;
                IsAddNewTaskCommandAvailable = ComponentsTree.SelectedServer != null && _secService.Validate(SecurityActions.AddTasks, _currentServerKey.Value.InnerID, _currentServerKey.Value.RootURL) == SecurityState.Valid;
                RaisePropertyChanged("IsAddNewTaskCommandAvailable");
                // Only UnSelectAllAndSelectOne and OnlySelect with exactly one selected item load
                // data; other states and multi-selection only refresh permission and tags.
                switch (arg.SelectionState)
                {
                    case SelectionState.UnselectAll:
                        break;
                    case SelectionState.UnSelectAllAndSelectOne:
                    case SelectionState.OnlySelect:
                        if (arg.SelectedTreeItems.Count() == 1)
                        {
                            TreeItemViewModel selectedNode = arg.SelectedTreeItems.First();
                            DisplayName = selectedNode.DisplayName;
                            try
                            {
                                if (ComponentsTree.SelectedServer == null)
                                {
                                    IsAddNewTaskCommandAvailable = false;
                                }
                                else
                                {
                                    // A Password result shows the "user not validated" message and
                                    // returns before any request. OnPermissionUpdate can later
                                    // switch back to the grid.
                                    var value = _secService.Validate(SecurityActions.AddTasks, _currentServerKey.Value.InnerID, _currentServerKey.Value.RootURL);
                                    if (value == SecurityState.Password)
                                    {
                                        VisualState = MessageWindowVisualState.MessageView;
                                        NotificationMessage = (PQZStatus.PQZ_USER_NOT_VALIDATED).Description();
                                        return;
                                    }
                                    else
                                    {
                                        IsAddNewTaskCommandAvailable = value == SecurityState.Valid;
                                    }
                                }

                                RaisePropertyChanged("IsAddNewTaskCommandAvailable");
                            }
                            catch(Exception ex)
                            {
                                UILoggerUtils.LogException(ex, false);
                            }

                            // Progress text is set while the message is hidden; UpdateUI later
                            // shows the grid or a status message.
                            NotificationMessage =
                                TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server",
                                    "Sending request to server...");

                            VisualState = MessageWindowVisualState.MessageHidden;

                            // The request depends on the node type: a server loads all its tasks,
                            // a component loads tasks for that component, and a tag loads tasks
                            // for the tag and its tag ancestors. All use the log view's current
                            // time range.
                            if (selectedNode is ServerTreeItemViewModel)
                            {
                                // Get server
                                await LoadServerTask();
                            }
                            else if (selectedNode is ComponentTreeItemViewModel)
                            {
                                InLoadingState = true;

                                var componentNode = selectedNode as ComponentTreeItemViewModel;

                                FENROBEX.Client.Schedule.Data.TasksAndResults tasksAndResults =
                                    await _tasksService.GetTasksOfComponents(ComponentsTree.SelectedServer.ServerKey,
                                        new List<Guid>() { componentNode.ComponentKey }, TasksLogViewModel.StartTime,
                                        TasksLogViewModel.EndTime);

                                // A Pending status returns early, so InLoadingState stays true and
                                // neither the views nor the visual state change.
                                if (tasksAndResults.Status == PQZStatus.Pending)
                                {
                                    // Cancel this operation. 
                                    return;
                                }

                                InLoadingState = false;
                                UpdateUI(tasksAndResults);
                            }
                            else if (selectedNode is TagTreeItemViewModel)
                            {
                                // add all tags
                                List<FENROBEX.Data.Configurations.ConfigurationParameterAndValue> tags = new List<FENROBEX.Data.Configurations.ConfigurationParameterAndValue>();
                                TreeItemViewModel current = selectedNode;

                                // Walks up from the selected tag through consecutive tag parents,
                                // leaf first. For tag C under B under A under a component, the
                                // list becomes C, B, A, and the walk stops at the component.
                                while (current != null && current is TagTreeItemViewModel)
                                {
                                    TagTreeItemViewModel tagNode = current as TagTreeItemViewModel;
                                    tags.Add(tagNode.TagValue);
                                    current = tagNode.Parent;
                                }

                                InLoadingState = true;
                                FENROBEX.Client.Schedule.Data.TasksAndResults tasksAndResults = await _tasksService.GetTasksByTag(ComponentsTree.SelectedServer.ServerKey, TasksLogViewModel.StartTime, TasksLogViewModel.EndTime, tags);
                                if (tasksAndResults.Status == PQZStatus.Pending)
                                {
                                    // Cancel this operation. 
                                    return;
                                }
                                InLoadingState = false;
                                UpdateUI(tasksAndResults);
                            }

                            // Raised once after whichever branch ran; the early returns above skip
                            // it.
                            RaisePropertyChanged("InLoadingState");
                        }

                        break;
                    case SelectionState.OnlyUnselect:
                        break;
                }
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        /// <summary>
        /// Requests every task of the selected server for the log view's current range and passes
        /// the result to UpdateUI. InLoadingState is set without notification; UpdateUI raises it.
        /// </summary>
        private async Task LoadServerTask()
        {
            InLoadingState = true;

            FENROBEX.Client.Schedule.Data.TasksAndResults result = await _tasksService.GetTasksOfCurrentServer(
                ComponentsTree.SelectedServer.ServerKey,
                TasksLogViewModel.StartTime, TasksLogViewModel.EndTime);

            InLoadingState = false;
            UpdateUI(result);
        }

        /// <summary>
        /// Applies a task query result on the dispatcher with a synchronous Invoke, so it returns
        /// only after the UI has been updated.
        /// </summary>
        private void UpdateUI(FENROBEX.Client.Schedule.Data.TasksAndResults res)
        {
            // A status other than OK shows the translated status as a message instead of the grid;
            // the status is passed to the delegate as its argument.
            if (res.Status != PQZStatus.OK)
            {
                _dispatcher.Invoke(
                    (Action<PQZStatus>)
                    (s =>
                    {
                        try
                        {
                            RaisePropertyChanged("InLoadingState");
                            VisualState = MessageWindowVisualState.MessageView;
                            NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(s);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }
                    }), new object[] { res.Status });
            }
            else
            {
                _dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            try
                            {
                                RaisePropertyChanged("InLoadingState");
                                VisualState = MessageWindowVisualState.GridView;
                                // Both views get their own response and response status together
                                // with the result's server key.
                                TasksLogViewModel.SetLogedTasks(res.LoggedTasks.Response,
                                    res.LoggedTasks.ResponseStatus, res.ServerKey);
                                TasksListViewModel.SetTasks(res.Tasks.Response, res.Tasks.ResponseStatus, res.ServerKey);
                                UILoggerUtils.Log("Select arrived", FENROBEX.Data.Common.Log.LogLevel.Debug);
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex, false);
                            }
                        }));
            }
        }

        /// <summary>
        /// Callback-style counterpart of UpdateUI: it logs how many tasks arrived, clears the
        /// loading flag, and queues the view update with BeginInvoke instead of waiting for it.
        /// </summary>
        private void GetTasksCallback(PQZStatus status, ServerCompositeKey serverKey,
            FENROBEXResultStatusPair<IEnumerable<FENROBEX.Data.Tasks.TaskLogData>> loggedTask,
            FENROBEXResultStatusPair<IEnumerable<FENROBEX.Data.Tasks.TaskListData>> task)
        {
            if (task.Response != null)
            {
                UILoggerUtils.Log("Task loading taks arrived: " + task.Response.Count().ToString(), FENROBEX.Data.Common.Log.LogLevel.Debug);
            }
            else
            {
                UILoggerUtils.Log("No tasks loading taks arrived ", FENROBEX.Data.Common.Log.LogLevel.Debug);
            }

            // Cleared here on the calling thread; the notification for it is raised later in the
            // queued delegate.
            InLoadingState = false;
            if (status != PQZStatus.OK)
            {
                _dispatcher.BeginInvoke(
                    (Action<PQZStatus>)
                    (s =>
                    {
                        try
                        {
                            RaisePropertyChanged("InLoadingState");
                            VisualState = MessageWindowVisualState.MessageView;
                            NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(s);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }
                    }), new object[] { status });
            }
            else
            {
                _dispatcher.BeginInvoke(
                    (Action<PQZStatus>)
                    (s =>
                    {
                        try
                        {
                            RaisePropertyChanged("InLoadingState");
                            VisualState = MessageWindowVisualState.GridView;
                            TasksLogViewModel.SetLogedTasks(loggedTask.Response, loggedTask.ResponseStatus, serverKey);
                            TasksListViewModel.SetTasks(task.Response, task.ResponseStatus, serverKey);
                        }
                        catch (Exception ex)
                        {
                            // Failures on this path go to the Prism logger at low priority rather
                            // than to UILoggerUtils.
                            _logger.Log(
                                "ScheduleMainViewModel.GetTasksCallback: " + ex.Message,
                                Category.Exception, Priority.Low);
                        }
                    }), new object[] { status });
            }
        }

        /// <summary>
        /// Applies live task and log changes only when they carry the key of the server selected in
        /// the tree. Before any selection the nullable key has no value, and the comparison fails
        /// for any non-null key.
        /// </summary>
        private void OnUpdateTasksEventArrived(TasksUpdateEventArgs args)
        {
            try
            {
                if (_currentServerKey.Equals(args.ServerKey))
                {
                    _dispatcher.Invoke(
                        new Action(
                            () =>
                            {
                                try
                                {
                                    // Runs synchronously on the dispatcher; the list and the log
                                    // are updated from the same event, list first.
                                    TasksListViewModel.UpdateTasks(args.TasksUpdates.Tasks);
                                    TasksLogViewModel.UpdateLog(args.TasksUpdates.LogTasks);
                                }
                                catch (Exception ex)
                                {
                                    UILoggerUtils.LogException(ex, false);
                                }
                            }));
                }
            }
            catch (Exception)
            {
                // Never happens do nothing
            }
        }

        /// <summary>
        /// Loader for the task log view when its date range changes. It converts the range to UTC
        /// with the configured offset and then queries by the single selected node: by component,
        /// by that one tag only, or by the whole server. No selection or multi-selection falls back
        /// to the server.
        /// </summary>
        protected async Task<Tuple<PQZStatus, IEnumerable<FENROBEX.Data.Tasks.TaskLogData>, ServerCompositeKey>>
            RequestLogTasksByTimeRange(CalendarDateRange range)
        {
            // when show task log time range, the tag tranformation base on UTC time
            DateTime timeStart = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(range.Start);
            DateTime timeEnd = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(range.End);
            if (ComponentsTree.SelectedNodes.Count() == 1)
            {
                TreeItemViewModel node = ComponentsTree.SelectedNodes.First();

                if (node is ComponentTreeItemViewModel)
                {
                    ComponentTreeItemViewModel treeNode = ComponentsTree.SelectedNodes.First() as ComponentTreeItemViewModel;

                    IEnumerable<Guid> compenents = new List<Guid>() { treeNode.ComponentKey };

                    return await _tasksService.GetLoggedTasksByComponents(ComponentsTree.SelectedServer.ServerKey,
                        compenents, timeStart, timeEnd);
                }
                else if (node is TagTreeItemViewModel)
                {
                    TagTreeItemViewModel tag = node as TagTreeItemViewModel;
                    ServerCompositeKey scm = ComponentsTree.SelectedServer.ServerKey;

                    // Unlike the selection handler, only the selected tag is sent, not its tag
                    // ancestors.
                    var result = await _tasksService.GetTasksByTagAsync(ComponentsTree.SelectedServer.ServerKey,
                        timeStart, timeEnd, new List<FENROBEX.Data.Configurations.ConfigurationParameterAndValue>() { tag.TagValue });

                    // The tag query returns a tuple whose third item holds the logged tasks; it is
                    // reshaped into the status, tasks and server key tuple the log view expects.
                    return new Tuple<PQZStatus, IEnumerable<FENROBEX.Data.Tasks.TaskLogData>, ServerCompositeKey>(
                            result.Item3.ResponseStatus, result.Item3.Response, scm);
                }
                else
                    return await _tasksService.GetLoggedTasksOfServerAsync(ComponentsTree.SelectedServer.ServerKey,
                        timeStart, timeEnd);
            }

            return await _tasksService.GetLoggedTasksOfServerAsync(ComponentsTree.SelectedServer.ServerKey,
                timeStart, timeEnd);
        }

        /// <summary>
        /// Reads the configured week start. Auto uses the current culture's first day of week. Any
        /// culture or setting that is neither Sunday nor Monday throws NotSupportedException, and
        /// since this runs in the constructor the view model is not created.
        /// </summary>
        private bool GetIsStartOfWeekAtSunday()
        {
            switch (FENROBEXClientWorkspace.Instance.LocalizationSettings.WeekStartsAt.Day)
            {
                case FENROBEX.Data.LocalizationSettings.Enums.WeekStartsAtEnum.Auto:
                    {
                        var dayOfWeek = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                        switch (dayOfWeek)
                        {
                            case DayOfWeek.Sunday:
                                return true;
                            case DayOfWeek.Monday:
                                return false;
                            default:
                                {
                                    throw new NotSupportedException("DayOfWeek type not supported");
                                }
                        }
                    }
                case FENROBEX.Data.LocalizationSettings.Enums.WeekStartsAtEnum.Sunday:
                    return true;
                case FENROBEX.Data.LocalizationSettings.Enums.WeekStartsAtEnum.Monday:
                    return false;
                default:
                    throw new NotSupportedException("WeekStartsAt type not supported");
            }
        }

        /// <summary>
        /// Handles only SwitchToTasksArgs: it finds the target server in the tree and opens the
        /// add-task dialog with a configuration built from the server, the arguments and whether it
        /// is the local server. Other arguments and servers missing from the tree do nothing, and
        /// exceptions are logged.
        /// </summary>
        public void Navigate(object navigateConfiguration)
        {
            try
            {
                var tasksArgs = navigateConfiguration as SwitchToTasksArgs;
                if (tasksArgs != null)
                {
                    ServerTreeItemViewModel server = ComponentsTree.FindServer(tasksArgs.ServerKey);
                    Server s = this._dataService.GetServer(tasksArgs.ServerKey);
                    Server ls = this._dataService.GetLocalServer();
                    // True when the data service returns servers for the requested key and for the
                    // local server that compare equal with ==.
                    bool IsLocalhost = ls == s;
                    if (server != null)
                    {
                        string configuration = null;

                        configuration = Utils.Utils.BuildConfiguration(server as ScheduleServerTreeItemViewModel, tasksArgs, IsLocalhost);

                        _scheduleDialogController.AddTaskCommand(server.ServerKey, configuration);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex,false);
            }
        }
    }
}
