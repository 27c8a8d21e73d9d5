/*
 * Backs an energy dashboard. It builds a component tree and a resolution menu, turns tree
 * selections into per-server lists of (component key, feeder) pairs, and runs the overridable
 * LoadEnergyData on a thread-pool task. Three paths start a load: the QueryCommand toggle, a
 * resolution menu choice (RunResolutionChange) and an add or replace selection in the tree
 * (OnAddReplaceComponents). They share _cancellationTokenSource, the _isQueryRunning flag and the
 * bindable IsQueryRunning, and they clear the flags only when the load returns a status other than
 * Running. Derived classes supply the loading and can react to a new resolution through
 * UpdateResolution.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Services;
using FENROBEX.Client.EnergyModule.ViewModel.Component_tree_items;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;
using TelroLor;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public partial class DashboardViewModelBase : VisualStateViewModel
    {
        #region members

        protected IEventAggregator _eventAggregator;
        protected IDataService _dataService;
        protected ICommunicationService _comService;
        protected IEnergyService _energyService;
        protected IDialogController _commonDialogController;
        /// <summary>
        /// The current time selection. It starts as the default, may be replaced once by the
        /// constructor argument, and is then replaced on every menu choice. The StartTime and
        /// EndTime setters write custom bounds into whichever object is current.
        /// </summary>
        protected ResolutionObject _resolution                                      = ResolutionObject.Default;

        protected MessageWindowVisualState _vState;
        protected IEnergyController _energyController;
        protected string _nMessage;

        /// <summary>
        /// Set from the first selected tree item on each add or replace, even when only a server is
        /// selected and no load follows.
        /// </summary>
        protected ServerCompositeKey? _serverKey;
        /// <summary>
        /// Root server key mapped to the selected (component key, feeder) pairs.
        /// OnAddReplaceComponents clears and refills it, and it is read when loading and when
        /// restoring the tree selection.
        /// </summary>
        protected Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> _selectedComponents;
        
        protected bool _isOnSoftLoad;

        /// <summary>
        /// The top menu item whose Title shows the active resolution. It is assigned only in
        /// InitResolution, so title updates must run after that method.
        /// </summary>
        private BaseMenuItemViewModel _mainResolutionMenu;
        protected IEnergyCommunication _energyCommunication;
        /// <summary>
        /// Local-time bounds taken either from the custom values of the resolution passed in, or
        /// from the resolution's UTC range converted to local time when a query starts.
        /// </summary>
        private DateTime _start;
        private DateTime _end;

        /// <summary>
        /// Backs the bindable IsQueryRunning. QueryCommand tests the separate _isQueryRunning flag
        /// to choose between starting and cancelling, and its start branch sets only that flag.
        /// </summary>
        private bool _isRunning                                                                 = false;
        private bool _isQueryRunning                                                            = false;
        /// <summary>
        /// Set false while a cancel is being requested and set true again at the end of the same
        /// branch.
        /// </summary>
        public bool IsQueryButtonEnabled { get; set; }                                          = true;

        /// <summary>
        /// Captures the dispatcher of the thread that constructs the instance.
        /// SelectComponentsOnTree marshals tree calls onto it, which lets it be called from a
        /// background task.
        /// </summary>
        public Dispatcher _dispatcher                                                           = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// Shared by every load path. Resolution and selection changes cancel the previous source
        /// before replacing it, so a superseded load can stop.
        /// </summary>
        protected CancellationTokenSource _cancellationTokenSource;

        #endregion

        #region ctor/dtor

        /// <summary>
        /// Order matters. The tree is built first, custom bounds are copied from res before
        /// InitResolution reads _resolution, and the menu must exist before UpdateMainReslotionMenu
        /// sets its title.
        /// </summary>
        public DashboardViewModelBase(string name, 
                                        IEventAggregator eventAggregator,
                                        IDataService dataService,
                                        ICommunicationService comService,
                                        IEnergyService energyService,
                                        IDialogController commonDialogController,
                                        IEnergyController energyController,
                                        ResolutionObject res = null,
                                        bool isOnSoftLoad = false)
        {
            DisplayName = name;
            _eventAggregator = eventAggregator;
            _dataService = dataService;
            _comService = comService;
            _energyService = energyService;
            _commonDialogController = commonDialogController;
            _energyController = energyController;
            _vState = MessageWindowVisualState.None;
            _isOnSoftLoad = isOnSoftLoad;
            _selectedComponents = new Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>>();
            // InitTree is virtual and is called from the base constructor, so an override runs
            // before the derived class's constructor body has run.
            InitTree();
            // Create energy communication
            _energyCommunication = new EnergyCommunication(_energyService, _dataService);

            // Only custom bounds are copied. For a preset resolution, _start and _end stay at
            // default(DateTime) until a query recomputes them.
            if (res != null)
            {
                _resolution = res;
                if (res.CustomStart != null)
                {
                    _start = res.CustomStart.Value.DateTime;
                }
                if (res.CustomEnd != null)
                {
                    _end = res.CustomEnd.Value.DateTime;
                }
                RaisePropertyChanged(nameof(StartTime));
                RaisePropertyChanged(nameof(EndTime));
            }

            // Builds the menu and enables the compare-to submenu that matches the already assigned
            // _resolution.
            InitResolution();
            

            // Acts as a toggle. While a query runs, a click cancels it. Otherwise the click
            // recomputes the local range and starts a ResolutionChanged load.
            QueryCommand = new DelegateCommand(async () =>
            {
                // The cancel branch clears both running flags at once, without waiting for the
                // load to see the token. IsOperationCanceled then finds IsQueryRunning false and
                // clears the notification.
                if (_isQueryRunning)
                {
                    if (_cancellationTokenSource != null)
                    {
                        IsQueryButtonEnabled = false;
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_CancelingOperation", "Canceling operation...");
                        _cancellationTokenSource.Cancel();
                    }

                    _isQueryRunning = false;
                    IsQueryRunning = false;
                    IsQueryButtonEnabled = true;
                }
                else
                {
                    _isQueryRunning = true;
                    _cancellationTokenSource = new CancellationTokenSource();

                    PQZStatus status = PQZStatus.Idle;
                    // The resolution yields UTC bounds, which are converted to the configured
                    // local offset. Assigning the fields directly bypasses the setters, so
                    // CustomStart and CustomEnd are left unchanged.
                    var utcRange = _resolution.GetUTCTimeRange();
                    _start = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(utcRange.Item1.DateTime);
                    _end = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(utcRange.Item2.DateTime);

                    RaisePropertyChanged(nameof(StartTime));
                    RaisePropertyChanged(nameof(EndTime));
                    await Task.Run(async () =>
                    {
                        status = await LoadEnergyData(LoadDataState.ResolutionChanged, _cancellationTokenSource.Token);
                    });
                    // A Running status means work continues past this call, so the token source
                    // and flags are kept for it. Any other status ends the query and allows the
                    // next click to start a new one.
                    if (status != PQZStatus.Running)
                    {
                        _cancellationTokenSource = null;
                        _isQueryRunning = false;
                        IsQueryRunning = false;
                    }
                    
                }
                
            });
            // InitResolution writes only the plain "Main:Sub" title. This call switches it to the
            // compare-to form when the passed resolution has CompareTo set.
            if (isOnSoftLoad)
            {
                UpdateMainReslotionMenu();
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns the live dictionary, so callers see later clears and refills.
        /// </summary>
        public Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> GetEnergyServersWithComponents()
        {
            return _selectedComponents;
        }

        /// <summary>
        /// Bindable running flag with change notification. IsOperationCanceled reads it to decide
        /// whether to reset the visual state.
        /// </summary>
        public bool IsQueryRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                _isRunning = value;
                RaisePropertyChanged(nameof(IsQueryRunning));
            }
        }
        #endregion

        #region Binding Property
        public string DisplayName { get; set; }

        public DelegateCommand QueryCommand { get; set; }

        public virtual bool IsSelected { get; set; }
        #endregion

        #region Protected methods

        /// <summary>
        /// Replaces _resolution with a new object for the chosen main and sub resolution and
        /// settles its custom bounds. It then updates the title and notifies bindings, and reloads
        /// data only when components are selected and the resolution is not Custom.
        /// </summary>
        protected async void RunResolutionChange(Resolution resolution, Resolution subResolution, bool compareTo = false)
        {
            var oldRes = _resolution;
            _resolution = new ResolutionObject
            {
                Resolution = resolution,
                SubResolution = subResolution,
                CompareTo = compareTo
            };

            // The previous sub-resolution becomes the comparison base. For example, going from
            // Day:Today to the PreviousDay compare option gives CompareToResolution Today and
            // SubResolution PreviousDay.
            if (compareTo)
            {
                _resolution.CompareToResolution = oldRes.SubResolution;
            }

            // Runs before the custom bounds below are copied or seeded, so overrides see a
            // _resolution with no custom bounds yet.
            UpdateResolution();
            
            // Entering Custom from a preset with no stored bounds seeds StartTime and EndTime from
            // the old range. Those setters write the UTC values into the new _resolution. Staying
            // within Custom carries the old bounds over unchanged.
            if (resolution == Resolution.Custom)
            {
                if (oldRes.Resolution != Resolution.Custom)
                {
                    if (oldRes.CustomStart == null || oldRes.CustomEnd == null)
                    {
                        var utcRange = oldRes.GetUTCTimeRange();
                        StartTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(utcRange.Item1).DateTime;
                        EndTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(utcRange.Item2).DateTime;
                        RaisePropertyChanged(nameof(StartTime));
                        RaisePropertyChanged(nameof(EndTime));
                    }

                } else
                {
                    _resolution.CustomStart = oldRes.CustomStart;
                    _resolution.CustomEnd = oldRes.CustomEnd;
                }
            }

            UpdateMainReslotionMenu();
            RaisePropertyChanged(nameof(ResolutionObject));

            // Custom ranges are not loaded here; loading them is left to QueryCommand.
            if (_selectedComponents == null || _selectedComponents.Count == 0 || _resolution.Resolution == Resolution.Custom)
            {
                return;
            }
            // The old source is cancelled before a new one is made, so a load that checks its
            // token through IsOperationCanceled can stop early.
            await Task.Run(async () =>
            {
                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Cancel();
                }
                _cancellationTokenSource = new CancellationTokenSource();

                IsQueryRunning = true;
                _isQueryRunning = true;
                var status = await LoadEnergyData(LoadDataState.ResolutionChanged, _cancellationTokenSource.Token);

                if (status != PQZStatus.Running)
                {
                    IsQueryRunning = false;
                    _isQueryRunning = false;
                }
            });
        }

        /// <summary>
        /// Builds "Main:Sub", or "Base:Compare to Sub" in compare mode. For example, Today compared
        /// with PreviousDay reads "Today:Compare to PreviousDay" when the enum descriptions match
        /// the names.
        /// </summary>
        private void UpdateMainReslotionMenu()
        {
            if (_resolution.CompareTo)
            {
                var vsCapt = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Dashboard_ResolutionType_CompareTo", "Compare to");
                _mainResolutionMenu.Title = String.Format("{0}:{1} {2}", EnumHelper.Description(_resolution.CompareToResolution), vsCapt, EnumHelper.Description(_resolution.SubResolution));
            }
            else
            {
                _mainResolutionMenu.Title = String.Format("{0}:{1}", EnumHelper.Description(_resolution.Resolution), EnumHelper.Description(_resolution.SubResolution));
            }
        }

        /// <summary>
        /// Hook for derived classes, called each time a menu choice replaces _resolution. The base
        /// version does nothing.
        /// </summary>
        protected virtual void UpdateResolution()
        { }
        #endregion

        #region Private method
        /// <summary>
        /// Adds one menu item per sub-resolution under parent. Each item's command switches the
        /// resolution and then toggles which compare-to submenu is enabled. Its id joins the enum
        /// names, for example "DayToday".
        /// </summary>
        private void CreateSimpleResolutionOptions(BaseMenuItemViewModel parent,
            Resolution main,
            IEnumerable<Resolution> subReslotutions,
            bool compareTo = false)
        {
            // In C# 5 and later the foreach variable is fresh on each pass, so each command
            // captures its own res.
            foreach (var res in subReslotutions)
            {
                var opt = new BaseMenuItemViewModel(EnumHelper.Description(res), new DelegateCommand(() =>
                {
                    RunResolutionChange(main, res, compareTo);

                    // When parent is a top-level group such as Day, its last child is the
                    // CompareTo entry. Choosing Today therefore enables Day's compare-to options
                    // and disables the last child of every other group.
                    parent.Children.Last().IsEnabled = true;
                    if (DashboardResolutionMenu.Count > 0)
                    {
                        foreach (var child in DashboardResolutionMenu[0].Children)
                        {
                            if (child != parent)
                            {
                                child.Children.Last().IsEnabled = false;
                            }
                        }                        
                    }

                }), String.Concat(main, res));
                parent.Children.Add(opt);
            }
        }

        /// <summary>
        /// Builds a root item with Day, Week, Month, Year and Custom groups. Each group lists
        /// CompareTo last, and that entry holds the compare-to choices and starts disabled. The
        /// group matching the current resolution is then re-enabled. An exception is logged and
        /// leaves the menu partly built.
        /// </summary>
        private void InitResolution()
        {
            try
            {
                DashboardResolutionMenu = new ObservableCollection<BaseMenuItemViewModel>();
                BaseMenuItemViewModel main, subDay, subWeek, subMonth, subYear, subCustom;
                main = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Energy_SelectResolutionCaption", "Select resolution"), null);
                _mainResolutionMenu = main;
                DashboardResolutionMenu.Add(main);


                subDay = new BaseMenuItemViewModel(EnumHelper.Description(Resolution.Day), null, Resolution.Day.ToString());
                CreateSimpleResolutionOptions(subDay, Resolution.Day, 
                    new List<Resolution> {Resolution.Today, Resolution.Yesterday, Resolution.CompareTo}, false);
                // Last() is the CompareTo item just added, because each list ends with CompareTo.
                var chDay = subDay.Children.Last();
                CreateSimpleResolutionOptions(chDay, Resolution.Day, 
                    new List<Resolution> { Resolution.PreviousDay, Resolution.SameDayLastWeek, Resolution.SameDayLastYear, Resolution.SameDayOfWeekLastYear }, true);
                chDay.IsEnabled = false;
                main.Children.Add(subDay);

                subWeek = new BaseMenuItemViewModel(EnumHelper.Description(Resolution.Week), null, Resolution.Week.ToString());
                CreateSimpleResolutionOptions(subWeek, Resolution.Week, 
                    new List<Resolution> {Resolution.Last7Days, Resolution.ThisWeek, Resolution.LastWeek, Resolution.CompareTo}, false);
                var chWeek = subWeek.Children.Last();
                CreateSimpleResolutionOptions(chWeek, Resolution.Week, 
                    new List<Resolution> { Resolution.PreviousPeriod, Resolution.FourWeekAgo }, true);
                chWeek.IsEnabled = false;
                main.Children.Add(subWeek);

                subMonth = new BaseMenuItemViewModel(EnumHelper.Description(Resolution.Month), null, Resolution.Month.ToString());
                CreateSimpleResolutionOptions(subMonth, Resolution.Month, 
                    new List<Resolution> {Resolution.Last30Days, Resolution.ThisMonth, Resolution.LastMonth, Resolution.CompareTo}, false);
                var chMonth = subMonth.Children.Last();
                CreateSimpleResolutionOptions(chMonth, Resolution.Month, 
                    new List<Resolution> { Resolution.PreviousPeriod, Resolution.FourWeekAgo, Resolution.PreviousYear, Resolution.WeeksAgo52 }, true);
                chMonth.IsEnabled = false;
                main.Children.Add(subMonth);

                subYear = new BaseMenuItemViewModel(EnumHelper.Description(Resolution.Year), null, Resolution.Year.ToString());
                CreateSimpleResolutionOptions(subYear, Resolution.Year, 
                    new List<Resolution> {Resolution.Last12Month, Resolution.ThisYear, Resolution.LastYear, Resolution.CompareTo}, false);
                var chYear = subYear.Children.Last();
                CreateSimpleResolutionOptions(chYear, Resolution.Year, 
                    new List<Resolution> { Resolution.PreviousPeriod }, true);
                chYear.IsEnabled = false;
                main.Children.Add(subYear);

                subCustom = new BaseMenuItemViewModel(EnumHelper.Description(Resolution.Custom), null, Resolution.Custom.ToString());
                CreateSimpleResolutionOptions(subCustom, Resolution.Custom, 
                    new List<Resolution> { Resolution.CustomPeriod, Resolution.CompareTo}, false);
                var crsCustom = subCustom.Children.Last();
                CreateSimpleResolutionOptions(crsCustom, Resolution.Custom, 
                    new List<Resolution> { Resolution.PreviousPeriod, Resolution.LastYear }, true);
                crsCustom.IsEnabled = false;
                main.Children.Add(subCustom);
                // Sets the plain title and enables only the compare-to submenu of the active
                // group. A resolution outside these five groups matches no case and enables none.
                if (_resolution != null)
                {
                    _mainResolutionMenu.Title = String.Format("{0}:{1}", EnumHelper.Description(_resolution.Resolution), EnumHelper.Description(_resolution.SubResolution));
                    switch (_resolution.Resolution)
                    {
                        case Resolution.Day:
                            {
                                chDay.IsEnabled = true;
                            } break;
                        case Resolution.Week:
                            {
                                chWeek.IsEnabled = true;
                            } break;
                        case Resolution.Month:
                            {
                                chMonth.IsEnabled = true;
                            } break;
                        case Resolution.Year:
                            {
                                chYear.IsEnabled = true;
                            } break;
                        case Resolution.Custom:
                            {
                                crsCustom.IsEnabled = true;
                            } break;
                    }
                }

            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }
        #endregion
    }

    // Binding vars
    public partial class DashboardViewModelBase
    {
        public virtual bool DashboardIsSelected { get; set; }

        public virtual Guid ID { get; }

        /// <summary>
        /// Exposes the live object. RunResolutionChange raises a change for this name after
        /// replacing it.
        /// </summary>
        public ResolutionObject ResolutionObject
        {
            get
            {
                return _resolution;
            }
        }

        /// <summary>
        /// Setting StartTime also stores its UTC form as CustomStart on the current resolution,
        /// whatever that resolution's type.
        /// </summary>
        public DateTime StartTime {
        
            get
            {
                return _start;
            }
            set
            {
                _start = value;
                _resolution.CustomStart = new PQZDateTime(LocalizationSettings.Instance.UtcOffset.ConvertToUTC(_start));
                RaisePropertyChanged(nameof(StartTime));
            }
        }

        /// <summary>
        /// Mirrors StartTime and writes the UTC form into CustomEnd.
        /// </summary>
        public DateTime EndTime {
            get
            {
                return _end;
            }
            set
            {
                _end = value;
                _resolution.CustomEnd = new PQZDateTime(LocalizationSettings.Instance.UtcOffset.ConvertToUTC(_end));
                RaisePropertyChanged(nameof(EndTime));
            }
        }

        public ObservableCollection<BaseMenuItemViewModel> DashboardResolutionMenu { get; set; }

        public TagsSelectionViewModel TagsSelectionVM { get; private set; }

        public EnergyTreeViewModel ComponentsTree { get; protected set; }

        /// <summary>
        /// Creates the tag selector and a multi-select energy tree, and subscribes to their events
        /// before Initialize runs. A failure is logged and can leave ComponentsTree null.
        /// </summary>
        protected virtual void InitTree()
        {
            try
            {
                TagsSelectionVM = new TagsSelectionViewModel();
                TagsSelectionVM.TagSelectionChanged += TagsSelectionVM_TagSelectionChanged;
                var tif = new EnergyTreeItemsFactory(_dataService, _eventAggregator);
                ComponentsTree = new EnergyTreeViewModel(_eventAggregator, _dataService, null, _commonDialogController, tif);
                ComponentsTree.SelectionChanged += ComponentsTree_SelectionChanged;
                ComponentsTree.SupportMultiSelection = true;
                ComponentsTree.ModuleName = "Energy";
                ComponentsTree.Initialize();
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }
        /// <summary>
        /// Regroups each server's pairs by component. For example, [(A,1),(A,2),(B,1)] becomes
        /// {A:[1,2], B:[1]}. It then calls the tree synchronously on the captured dispatcher, once
        /// per server, logging a failed call and going on to the next server.
        /// </summary>
        internal void SelectComponentsOnTree()
        {
            if (_selectedComponents.Count > 0)
            {
                foreach (var list in _selectedComponents)
                {
                    var selectedFeeders = new Dictionary<Guid, List<uint>>();
                    foreach (var pair in list.Value)
                    {
                        if (selectedFeeders.ContainsKey(pair.Item1))
                        {
                            selectedFeeders[pair.Item1].Add(pair.Item2);
                        }
                        else
                        {
                            selectedFeeders[pair.Item1] = new List<uint>() { pair.Item2 };
                        }
                    }

                    _dispatcher.Invoke(() =>
                    {
                        try
                        {
                            ComponentsTree.SelectComponentsFromViewModelSide(list.Key, selectedFeeders);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Refreshes the tag selector's servers on every event. ShowProperties stops before
        /// DisplayName changes, and the three query states hand off to OnAddReplaceComponents.
        /// First() throws on an empty selection, which is logged. The workspace-command
        /// notification is raised in every case because it sits outside the try.
        /// </summary>
        private void ComponentsTree_SelectionChanged(object sender, SelectionChangedArgs arg)
        {
            try
            {
                TagsSelectionVM.SetServers(ComponentsTree.RootServers);
                TagsSelectionVM.ServerTreeItemVM = ComponentsTree.SelectedServer;
                RaisePropertyChanged("IsTagsEmpty");
                if (arg.SelectionState == SelectionState.ShowProperties)
                {
                    return;
                }
                var item = arg.SelectedTreeItems.First();
                DisplayName = item.DisplayName;

                switch (arg.SelectionState)
                {
                    case SelectionState.AddQuery:
                    case SelectionState.AddToQueryWorkspace:
                    case SelectionState.ReplaceQuery:
                        OnAddReplaceComponents(arg);
                        break;
                    case SelectionState.ShowProperties:
                        break;
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }

            RaisePropertyChanged("IsActionworkSpaceCommandAvailable");
        }

        /// <summary>
        /// Uses only the first selected item. A component directly under a server yields that
        /// server's key, and any other component yields its ParentServerKey. A server yields its
        /// own key, while tags and other items yield RootServerKey. A null or empty selection
        /// throws ArgumentException.
        /// </summary>
        private ServerCompositeKey GetServerKey(SelectionChangedArgs arg)

        {
            if (arg.SelectedTreeItems == null || arg.SelectedTreeItems.Count() == 0)
            {
                throw new ArgumentException("Selected items");
            }
            var item = arg.SelectedTreeItems.First();
            if (item is ComponentTreeItemViewModel)
            {
                ComponentTreeItemViewModel component = item as ComponentTreeItemViewModel;
                if (component.Parent is ServerTreeItemViewModel server)
                {
                    return server.ServerKey;
                }
                return component.ParentServerKey;
            }
            else if (item is ServerTreeItemViewModel)
            {
                return (item as ServerTreeItemViewModel).ServerKey;
            }
            else if (item is TagTreeItemViewModel)
            {
                return (item as TagTreeItemViewModel).RootServerKey;
            }
            return item.RootServerKey;
        }

        /// <summary>
        /// True only when exactly one server node is selected. Add or replace then records its key
        /// and skips loading.
        /// </summary>
        private static bool IsServerSelected(SelectionChangedArgs arg)
        {
            return arg.SelectedTreeItems.Count() == 1 && arg.SelectedTreeItems.First() is ServerTreeItemViewModel;
        }

        /// <summary>
        /// Walks nested tags depth first and hands every child, tag or not, to LookForFeeder. An
        /// empty or null child list ends that branch.
        /// </summary>
        private void FindComponentsInTagRecurs(TagTreeItemViewModel tivm, ref Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> selectedComp)
        {
            if (tivm.Children == null || tivm.Children.Count == 0)
            {
                return;
            }
            foreach (var child in tivm.Children)
            {
                if (child is TagTreeItemViewModel)
                {
                    FindComponentsInTagRecurs(child as TagTreeItemViewModel, ref selectedComp);
                }
                LookForFeeder(selectedComp, child);
            }
        }

        /// <summary>
        /// Each selected node is checked directly, and a tag node has its whole subtree searched as
        /// well.
        /// </summary>
        private void GetSelectedComponents(IEnumerable<TreeItemViewModel> selectedNodes, ref Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> selectedComps)
        {
            foreach (var node in selectedNodes)
            {
                LookForFeeder(selectedComps, node);
                if (node is TagTreeItemViewModel)
                {
                    var item = node as TagTreeItemViewModel;
                    FindComponentsInTagRecurs(item, ref selectedComps);
                }
            }
        }

        /// <summary>
        /// A component with a one-network-feeder configuration adds its own (ComponentKey, Feeder)
        /// pair, and any other component is searched through its children. A feeder node adds its
        /// pair directly, and all other node types add nothing. Pairs are appended without a
        /// duplicate check, so a feeder reached both directly and through a selected parent appears
        /// twice.
        /// </summary>
        private static void LookForFeeder(Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> selectedComps, TreeItemViewModel item)
        {
            if (item is ComponentTreeItemViewModel)
            {
                var comp = item as EnergyComponentTreeItemViewModel;
                if (comp.IsOneNetworkFeederConfiguration)
                {
                    List<Tuple<Guid, uint>> comps;
                    if (!selectedComps.TryGetValue(comp.RootServerKey, out comps))
                    {
                        comps = new List<Tuple<Guid, uint>>();
                        selectedComps[comp.RootServerKey] = comps;
                    }

                    comps.Add(new Tuple<Guid, uint>(comp.ComponentKey, comp.Feeder));
                }
                else
                {
                    foreach (var child in item.Children)
                    {
                        LookForFeeder(selectedComps, child);
                    }
                }
            }
            else if (item is EnergyFeederTreeItemViewModel)
            {
                var feeder = item as EnergyFeederTreeItemViewModel;
                List<Tuple<Guid, uint>> comps;
                if (!selectedComps.TryGetValue(feeder.RootServerKey, out comps))
                {
                    comps = new List<Tuple<Guid, uint>>();
                    selectedComps[feeder.RootServerKey] = comps;
                }

                comps.Add(new Tuple<Guid, uint>(feeder.ComponentKey, feeder.Feeder));
            }
        }
        /// <summary>
        /// Records the server key, stops on a server-only selection, cancels any running load,
        /// rebuilds the selection and starts a ComponentChanged load. Errors are logged and shown
        /// by setting the Fail state and the exception message.
        /// </summary>
        private async void OnAddReplaceComponents(SelectionChangedArgs arg)
        {
            try
            {
                var serverKey = GetServerKey(arg);
                _serverKey = serverKey;

                if (IsServerSelected(arg))
                {
                    return;
                }

                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Cancel();
                }

                // The set is cleared and rebuilt from the tree's current SelectedNodes, so
                // AddQuery, AddToQueryWorkspace and ReplaceQuery all replace the whole selection.
                _selectedComponents.Clear();
                GetSelectedComponents(ComponentsTree.SelectedNodes, ref _selectedComponents);

                await Task.Run(async () =>
                {

                    // The new source is created on the background task, just before its token is
                    // passed to the load.
                    _cancellationTokenSource = new CancellationTokenSource();

                    IsQueryRunning = true;
                    _isQueryRunning = true;
                    var status = await LoadEnergyData(LoadDataState.ComponentChanged, _cancellationTokenSource.Token);
                    if (status != PQZStatus.Running)
                    {
                        IsQueryRunning = false;
                        _isQueryRunning = false;
                    }
                });
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
                VisualState = WizardVisualState.Fail;
                NotificationMessage = e.Message;
            }
        }

        /// <summary>
        /// Re-keys the selection by each server's RootURL and copies every pair. If two server keys
        /// share a RootURL, the later key's list replaces the earlier one.
        /// </summary>
        protected Dictionary<string, List<Tuple<Guid, uint>>> CreateFeedersMap()
        {
            var feederMap = new Dictionary<string, List<Tuple<Guid, uint>>>();
            foreach (var pair in _selectedComponents)
            {
                feederMap[pair.Key.RootURL] = new List<Tuple<Guid, uint>>();
                foreach (var cf in pair.Value)
                {
                    feederMap[pair.Key.RootURL].Add(new Tuple<Guid, uint>(cf.Item1, cf.Item2));
                }
            }
            return feederMap;
        }

        /// <summary>
        /// The base version awaits an already completed delay and returns Idle. That status clears
        /// the running flags, and an override returns Running to keep them set.
        /// </summary>
        protected virtual async Task<PQZStatus> LoadEnergyData(LoadDataState state, CancellationToken token)
        {
            await Task.Delay(0);
            return PQZStatus.Idle;
        }
        private void TagsSelectionVM_TagSelectionChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Empty hook for derived classes; nothing in this class calls it.
        /// </summary>
        internal virtual void ExecuteQueryCommand()
        {

        }

        /// <summary>
        /// Returns true once cancellation is requested. If the toggle has already cleared
        /// IsQueryRunning, it also resets the visual state and clears the "Canceling operation..."
        /// message.
        /// </summary>
        protected bool IsOperationCanceled(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                if (!IsQueryRunning)
                {
                    VisualState = WizardVisualState.None;
                    NotificationMessage = "";
                }
                return true;
            }
            return false;
        }
    }
}
