/*
 * Backs one investigation tab. It turns each view data source into a view container view model,
 * and keeps three things in the same order as views are added, cloned, moved or deleted: the Views
 * collection, an ID-keyed map and the data source's ViewDataSources list. Component names and
 * electrical maps are cached on the data source at construction, refreshed from
 * ServerDataUpdatedEvent and extended when components are added. ChartManipulationEvent messages
 * add views built from power-quality events, or clones of existing views. After a five-minute idle
 * timer, an unselected investigation with no real-time view is written to a temp file and emptied;
 * LoadInvestigation rebuilds it from that file.
 */
using DevExpress.Xpf.Core.Native;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Investigation.ViewModels.Wizard;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.CommonUI.Events;
using FENROBEX.CommonUI.Template;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// Each instance owns one investigation's views and serves the export layer through
    /// IInvestigationLayoutProvider; the parent holder is used only to forward tab move requests.
    /// </summary>
    public class InvestigationViewModel : InvestigationViewModelBase, IInvestigationLayoutProvider
    {
        private const string SPLIT_BETWEEN_VIEW_NAME_AND_VIEW_INDEX = " ";
        /// <summary>
        /// Subfolder of Globals.InvestigationsPath where SaveAndCleanInvestigation writes cached
        /// investigation files.
        /// </summary>
        private const string TEMP_DIR = "Temp";
        private const string FEEDER_CAPTION = "FEEDER";
        private const string NETWORK_CAPTION = "NET";
        private const string CHANNEL_CAPTION = "CH";
        /// <summary>
        /// Poll period and extra settling wait, in milliseconds, used by PreloadData while a view
        /// loads its data.
        /// </summary>
        protected const int EXPORT_INVESTIGATION_DEFAULT_LODING_TIME_IN_MILLISECONDS = 200;
        /// <summary>
        /// Idle period before the not-in-use timer fires; StartNotInUseTimer converts it to 300000
        /// ms.
        /// </summary>
        protected const int UNUSED_INVESTIGATION_TIMER_MINUTES = 5;

        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        private readonly FENROBEX.Client.Investigation.Services.IInvestigationService _investigationService;
        private readonly IInvestigationDialogController _investigationDialogController;

        /// <summary>
        /// Parent holder; reached only from the Move left and Move right tab menu items, which pass
        /// this investigation's ID.
        /// </summary>
        private MainInvestigationViewModel _investgationsHolder;
        /// <summary>
        /// Dispatcher of the thread that ran the constructor; timer and export code use it to
        /// change Views and SelectedView from other threads.
        /// </summary>
        private Dispatcher _dispatcher;

        private ObservableCollection<InvestigationViewContainerViewModelBase> _views;
        /// <summary>
        /// Maps a view ID to its container for move, delete and the chart event check. Views gives
        /// display order, this map gives lookup, and both are meant to hold the same containers.
        /// </summary>
        private Dictionary<Guid, InvestigationViewContainerViewModelBase> _investigationViewViewModelsMap;

        private InvestigationViewContainerViewModelBase _selectedView = null;

        /// <summary>
        /// Both are created in InitMenu; SetMoveInvestigationLeftRightIsEnabled dereferences them,
        /// so it needs InitMenu to have run.
        /// </summary>
        private BaseMenuItemViewModel _moveLeftMenuItem = null;
        private BaseMenuItemViewModel _moveRightMenuItem = null;

        /// <summary>
        /// Set to true when the idle timer fires and back to false by the constructor and by
        /// LoadInvestigation.
        /// </summary>
        bool _isNotCached;

        /// <summary>
        /// Path of the cache file written by SaveAndCleanInvestigation; while it is empty,
        /// File.Exists returns false and LoadInvestigation does nothing.
        /// </summary>
        private string _investigationFilePath= string.Empty;

        #region Properties

        /// <summary>
        /// One-shot idle timer, created lazily by StartNotInUseTimer and stopped, disposed and
        /// nulled by CleanUp.
        /// </summary>
        private System.Timers.Timer _investigationNotInUseTimer;

        public bool IsNotCached
        {
            get { return _isNotCached; }
            set
            {
                _isNotCached = value;
            }
        }

        /// <summary>
        /// Read through to the data source; it is also part of the cache file name.
        /// </summary>
        public Guid ID
        {
            get { return InvestigationDataSource.ID; }
        }

        /// <summary>
        /// Selection is stored on the data source rather than here; the idle timer reads it to
        /// decide whether the investigation may be emptied.
        /// </summary>
        public override bool IsSelected
        {
            get { return InvestigationDataSource.IsSelected; }

            set
            {
                InvestigationDataSource.IsSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Replaced wholesale by LoadInvestigation when a cached investigation is restored.
        /// </summary>
        public InvestigationDataSource InvestigationDataSource
        {
            get;
            private set;
        }

        public DelegateCommand AddNewInvestigationViewCommand { get; private set; }

        public DelegateCommand<Guid?> DeleteInvestigationViewCommand { get; private set; }

        public DelegateCommand SaveInvestigationCommand { get; private set; }

        public DelegateCommand ShareInvestigationCommand { get; private set; }

        public DelegateCommand SaveInvestigationAsTemplateCommand { get; private set; }

        public int LastValidSelectedIndex { get; private set; }

        /// <summary>
        /// Setting a different container clears IsSelected on the old one and sets it on the new
        /// one. Setting the same value does nothing and raises no notification.
        /// </summary>
        public InvestigationViewContainerViewModelBase SelectedView
        {
            get { return _selectedView; }
            set
            {
                if (_selectedView != value)
                {
                    if (_selectedView != null)
                    {
                        _selectedView.IsSelected = false;
                    }

                    _selectedView = value;
                    if (_selectedView != null)
                    {
                        _selectedView.IsSelected = true;
                    }
                    RaisePropertyChanged("SelectedView");
                }
            }
        }

        /// <summary>
        /// Created on first access, so it is never null; its order is the tab order that the move
        /// and menu refresh code rely on.
        /// </summary>
        public ObservableCollection<InvestigationViewContainerViewModelBase> Views
        {
            get
            {
                if (_views == null)
                {
                    _views = new ObservableCollection<InvestigationViewContainerViewModelBase>();
                }

                return _views;
            }
        }

        /// <summary>
        /// Counts the data source's ViewDataSources, not Views; the add, move and delete methods
        /// keep the two lists in step.
        /// </summary>
        public bool HasViews
        {
            get
            {
                return this.InvestigationDataSource != null &&
                       this.InvestigationDataSource.ViewDataSources != null &&
                       this.InvestigationDataSource.ViewDataSources.Count > 0;
            }
        }

        public ObservableCollection<BaseMenuItemViewModel> MenuItems
        {
            get;
            private set;
        }

        public ObservableCollection<BaseMenuItemViewModel> ExportInvestigationMenuItems
        {
            get;
            private set;
        }

        #endregion

        #region CTOR
        /// <summary>
        /// Order matters here. The data source must be assigned before the name and electrical-map
        /// caches are filled. The sheet counter must start at 1 before InitData raises it past the
        /// loaded default names. The menus are built after the views exist.
        /// </summary>
        public InvestigationViewModel(IEventAggregator eventAggregator, ILoggerFacade logger, FENROBEX.Client.Investigation.Services.IInvestigationService investigationService,
                                      IInvestigationDialogController investigationDialogController, InvestigationDataSource investigationDataSource, 
                                      MainInvestigationViewModel investgationsHolder, CreationMode mode)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;
            _investigationService = investigationService;
            _investigationDialogController = investigationDialogController;
            // Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread, so
            // construction on the UI thread is what makes the later Invoke calls reach it.
            _dispatcher = Dispatcher.CurrentDispatcher;

            this.InvestigationDataSource = investigationDataSource;
            _investgationsHolder = investgationsHolder;

            // Commands
            AddNewInvestigationViewCommand = new DelegateCommand(AddNewInvestigationViewCommandHandler);
            DeleteInvestigationViewCommand = new DelegateCommand<Guid?>(DeleteInvestigationView);

            _investigationViewViewModelsMap = new Dictionary<Guid, InvestigationViewContainerViewModelBase>();

            // Start --- Save File Actions ------------------------------------------------------------------------------------
            this.SaveInvestigationCommand = new DelegateCommand(SaveInvestigationCommandHandler, () => { return this.Views != null && this.Views.Count > 0; });
            this.ShareInvestigationCommand = new DelegateCommand(ShareInvestigationCommandHandler, () => { return this.Views != null && this.Views.Count > 0; });
            // End --- Save File Actions ------------------------------------------------------------------------------------

            _nextValidFreeSheetIndex = 1;

            SaveComponentsNamesToDataSource();
            // This method is async void, so the constructor does not wait for it; the electrical
            // maps reach the data source after construction returns.
            SaveComponentsNetworksFeedersMapToDataSource();
            
            // Init Data
            InitData(mode);
           
            InitMenu();
            InitExportInvestigationMenuItems();
            RefreshViewsMenuItems();

            // Register Events
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(UpdateData);
            _eventAggregator.GetEvent<ChartManipulationEvent>().Subscribe(ChartManipulationEventHandler);

            IsNotCached = false;
        }

        #endregion

        #region IInvestigationViewModel Implementation

        /// <summary>
        /// With AutoReset false the timer fires once per Start, so callers start it again to keep
        /// watching. Errors are logged, not thrown.
        /// </summary>
        public void StartNotInUseTimer()
        {
            try
            {
                if (_investigationNotInUseTimer == null)
                {
                    // 5 minutes gives 300000 ms, well within int range.
                    int minutesInMilliseconds = (int)TimeSpan.FromMinutes(UNUSED_INVESTIGATION_TIMER_MINUTES).TotalMilliseconds;

                    _investigationNotInUseTimer = new System.Timers.Timer(minutesInMilliseconds);
                    _investigationNotInUseTimer.AutoReset = false;

                    _investigationNotInUseTimer.Elapsed += _investigationNotInUseTimer_Elapsed;
                }
                _investigationNotInUseTimer.Start();
            }
            catch (Exception ex)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread because the timer has no synchronizing object, which is why
        /// SaveAndCleanInvestigation marshals its UI work to the captured dispatcher. Only an
        /// unselected investigation with no real-time view is written out and emptied.
        /// </summary>
        private void _investigationNotInUseTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            bool doesCachingSupported = InvestigationCanBeCached();

            // Investigation isn't used in UI for long period of time AND it could be cached
            if ((!IsSelected) && doesCachingSupported)
            {
                SaveAndCleanInvestigation();
            }

            IsNotCached = true;
            return;
        }

        /// <summary>
        /// Returns false as soon as any view is real-time; an investigation with no views returns
        /// true.
        /// </summary>
        private bool InvestigationCanBeCached()
        {
            bool doesCachingSupported = true;

            foreach (var viewDataSource in this.InvestigationDataSource.ViewDataSources)
            {
                if (viewDataSource.ViewType == ViewDisplayType.RealTime) // we don't support caching in real-time mode.
                {
                    doesCachingSupported = false;
                    break;
                }
            }

            return doesCachingSupported;
        }

        /// <summary>
        /// Does nothing before StartNotInUseTimer has created the timer; a stopped timer can be
        /// started again by StartNotInUseTimer.
        /// </summary>
        public void StopNotInUseTimer()
        {
            if (_investigationNotInUseTimer != null)
            {
                _investigationNotInUseTimer.Stop();
            }
        }

        /// <summary>
        /// Reverses SaveAndCleanInvestigation: it parses the cached file using the data service,
        /// replaces the data source and rebuilds the containers in LoadFromWorkspace mode. The file
        /// is deleted after restoring, so a second call finds nothing to load.
        /// </summary>
        public void LoadInvestigation()
        {
            if (File.Exists(_investigationFilePath))
            {
                string investigationFileContent = File.ReadAllText(_investigationFilePath);

                InvestigationDataSource investigationDataSource = InvestigationXMLUtility.ReadInvestigation(investigationFileContent, _investigationService.GetDataService());

                this.InvestigationDataSource = investigationDataSource;

                // InitData appends to Views, which SaveAndCleanInvestigation emptied when the file
                // was written.
                InitData(CreationMode.LoadFromWorkspace);

                IsNotCached = false;

                // delete file.
                File.Delete(_investigationFilePath);
            }
        }

        /// <summary>
        /// Serialises the investigation to
        /// Globals.InvestigationsPath\Temp\&lt;DisplayName&gt;_&lt;ID&gt;.inv. Then, on the
        /// dispatcher, it empties Views, cleans up every container, clears the map and disposes the
        /// data source. The file is written first because its content comes from the live view
        /// models. Any failure is logged at low priority.
        /// </summary>
        private void SaveAndCleanInvestigation()
        {
            try
            {
                if (!Directory.Exists(Globals.InvestigationsPath))
                {
                    Directory.CreateDirectory(Globals.InvestigationsPath);
                }

                string tempDir = Path.Combine(Globals.InvestigationsPath, TEMP_DIR);
                if (!Directory.Exists(tempDir))
                {
                    Directory.CreateDirectory(tempDir);
                }

                var investigationContent = InvestigationXMLUtility.WriteInvestigation(this, true, false, true);
                // DisplayName and ID make the name; the ID keeps two investigations with the same
                // display name apart.
                _investigationFilePath = tempDir + "\\" + this.DisplayName + "_" + this.ID.ToString() + ".inv";
                File.WriteAllText(_investigationFilePath, investigationContent);

                // Invoke is synchronous, so the teardown has finished when the method returns.
                // CleanUp here also disposes and nulls the idle timer, so a later
                // StartNotInUseTimer builds a new one.
                _dispatcher.Invoke(delegate
                {
                    this.Views.Clear();
                    CleanUp();
                    _investigationViewViewModelsMap.Clear();
                    InvestigationDataSource.Dispose();

                    // A forced, blocking full collection runs 25 seconds later on a pool thread,
                    // to reclaim the released views.
                    Task.Run(async () =>
                    {
                        await Task.Delay(25000);
                        GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true);
                    });
                });
            }
            catch (Exception ex)
            {
                _logger.Log("Failed to store investigation file: " + ex.Message, Category.Exception, Priority.Low);
            }
        }

        /// <summary>
        /// Routes the request through the chart event handler, including its ownership check.
        /// </summary>
        public void AddViewsBasedOnEvent(AddEventInvestigationViewEventArgs eargs)
        {
            ChartManipulationEventHandler(eargs);
        }

        /// <summary>
        /// Swaps the view with its left neighbour in both Views and ViewDataSources, keeping the
        /// two in the same order. For example, [A,B,C] moving C (index 2) gives [A,C,B]. The
        /// leftmost view and unknown IDs are ignored, and exceptions are swallowed.
        /// </summary>
        public void MoveInvestigationViewLeft(Guid id)
        {
            try
            {
                InvestigationViewContainerViewModelBase viewToMove;

                if (_investigationViewViewModelsMap.TryGetValue(id, out viewToMove))
                {
                    int viewIndex = Views.IndexOf(viewToMove);

                    if (viewIndex != 0)
                    {
                        // Read before Remove so the selection can be put back on the moved
                        // container after Insert.
                        bool isViewSelected = IsViewSelected(id);

                        Views.Remove(viewToMove);

                        // Removes the data source by reference and reinserts it at the target
                        // index, which relies on both lists sharing the same order.
                        this.InvestigationDataSource.ViewDataSources.Remove(viewToMove.MasterVM.GetViewDataSource());
                        this.InvestigationDataSource.ViewDataSources.Insert(viewIndex - 1, viewToMove.MasterVM.GetViewDataSource());

                        Views.Insert((viewIndex - 1), viewToMove);
                        if (isViewSelected)
                        {
                            this.SelectedView = viewToMove;
                        }

                        // The first and last positions may have changed, so the per-view move
                        // items are recomputed.
                        RefreshViewsMenuItems();
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Mirror of MoveInvestigationViewLeft: the rightmost view is ignored, and [A,B,C] moving A
        /// gives [B,A,C].
        /// </summary>
        public void MoveInvestigationViewRight(Guid id)
        {
            try
            {
                InvestigationViewContainerViewModelBase viewToMove;

                if (_investigationViewViewModelsMap.TryGetValue(id, out viewToMove))
                {
                    int viewIndex = Views.IndexOf(viewToMove);
                    if (viewIndex != (Views.Count - 1))
                    {
                        bool isViewSelected = IsViewSelected(id);

                        Views.Remove(viewToMove);

                        this.InvestigationDataSource.ViewDataSources.Remove(viewToMove.MasterVM.GetViewDataSource());
                        this.InvestigationDataSource.ViewDataSources.Insert((viewIndex + 1), viewToMove.MasterVM.GetViewDataSource());

                        Views.Insert((viewIndex + 1), viewToMove);
                        if (isViewSelected)
                        {
                            this.SelectedView = viewToMove;
                        }

                        RefreshViewsMenuItems();
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Called from outside to reflect this tab's position among the investigations; the fields
        /// are created in InitMenu.
        /// </summary>
        public void SetMoveInvestigationLeftRightIsEnabled(bool isMoveLeftMenuItemEnabled, bool isMoveRightMenuItemEnabled)
        {
            _moveLeftMenuItem.IsEnabled = isMoveLeftMenuItemEnabled;
            _moveRightMenuItem.IsEnabled  =isMoveRightMenuItemEnabled;
        }

        /// <summary>
        /// Cleans each mapped container, then stops, disposes and nulls the timer so a later
        /// StartNotInUseTimer creates a new one. Errors anywhere, including in base.CleanUp, are
        /// swallowed. Views and the map are left as they are here.
        /// </summary>
        public override void CleanUp()
        {
            try
            {
                foreach (var investigationView in _investigationViewViewModelsMap.Values)
                {
                    investigationView.CleanUp();
                }

                if (_investigationNotInUseTimer != null)
                {
                    _investigationNotInUseTimer.Stop();

                    _investigationNotInUseTimer.Dispose();
                    _investigationNotInUseTimer = null;
                }

                base.CleanUp();
            }
            catch
            {
            }
        }

        #endregion

        #region init Functions

        /// <summary>
        /// Builds one container per ViewDataSource in list order, registers it by master view ID
        /// and appends it to Views. It then selects the first container flagged IsSelected, or else
        /// the first one.
        /// </summary>
        private void InitData(CreationMode mode)
        {
            DisplayName = InvestigationDataSource.DisplayName;

            foreach (var viewDataSource in InvestigationDataSource.ViewDataSources)
            {
                // Default names carry the sheet number as their second space-separated token. A
                // default name whose token is 3 lifts the counter from 1 to 4, so new default
                // sheets do not reuse a loaded number.
                if(viewDataSource.IsDisplayNameDeafault)
                {
                    var sheetNum = int.Parse(viewDataSource.DisplayName.Split(' ')[1]);
                    if (sheetNum >= _nextValidFreeSheetIndex)
                        _nextValidFreeSheetIndex = sheetNum + 1;
                }

                InvestigationViewContainerViewModelBase viewModel = null;

                switch (viewDataSource.ViewType)
                {
                    // Only regular containers get their selection flag and slave data source from
                    // the saved view.
                    case ViewDisplayType.Regular:
                        viewModel = new InvestigationViewContainerViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, viewDataSource, this, mode, viewDataSource.SlaveDataSource);
                        viewModel.IsSelected = viewDataSource.IsContainerSelected;
                        break;
                    case ViewDisplayType.RealTime:
                        viewModel = new RealTimeInvestigationViewContainerViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController,
                                                                                    viewDataSource, this, mode);
                        break;
                }

                // A duplicate master ID is not added to the map, but the container is still added
                // to Views.
                if (!_investigationViewViewModelsMap.ContainsKey(viewModel.MasterVM.ID))
                {
                    _investigationViewViewModelsMap.Add(viewModel.MasterVM.ID, viewModel);
                }

                Views.Add(viewModel);
            }

            // With no views, SelectedView is left as it was.
            if (Views.Count != 0)
            {
                bool isSelectedSheetFound = false;
                foreach (var view in Views)
                {
                    if (view.IsSelected)
                    {
                        this.SelectedView = view;
                        isSelectedSheetFound = true;
                        break;
                    }
                }

                // Fallback so a loaded investigation always opens with a view selected when it has
                // any.
                if(!isSelectedSheetFound)
                    this.SelectedView = Views.First();
            }
        }

        /// <summary>
        /// Builds the tab header context menu: Rename, Add components, Move left and Move right, in
        /// that order. The move commands go to the holder with this investigation's ID, because tab
        /// order is kept there.
        /// </summary>
        private void InitMenu()
        {
            // Init Investigation header context menu
            MenuItems = new ObservableCollection<BaseMenuItemViewModel>();

            BaseMenuItemViewModel investigationMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_TabHeaderMenu_Rename", "Rename"), new DelegateCommand(ChangeName));
            MenuItems.Add(investigationMenuItem);

            investigationMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_TabHeaderMenu_AddComponents", "Add components"), new DelegateCommand(AddComponentsToExistingInvestigation));
            MenuItems.Add(investigationMenuItem);

            _moveLeftMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_TabHeaderMenu_MoveLeft", "Move left"), new DelegateCommand(() => _investgationsHolder.MoveInvestigationLeft(this.ID)));
            MenuItems.Add(_moveLeftMenuItem);

            _moveRightMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_TabHeaderMenu_MoveRight", "Move right"), new DelegateCommand(() => _investgationsHolder.MoveInvestigationRight(this.ID)));
            MenuItems.Add(_moveRightMenuItem);
        }

        /// <summary>
        /// One top-level item with no command; its only child exports to Word through
        /// ExportInvestigation.
        /// </summary>
        private void InitExportInvestigationMenuItems()
        {
            // Init Export Investigation  menu
            ExportInvestigationMenuItems = new ObservableCollection<BaseMenuItemViewModel>();

            BaseMenuItemViewModel exportInvestigationMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_ExportInvestigationMenu_ToolTip", "Export investigation"), null);

            BaseMenuItemViewModel exportInvestigationMenuFileType = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_ExportInvestigationMenu_ExportInvestigationToDoc", "Export investigation to Word"), new DelegateCommand(() => ExportInvestigation(ExportDataType.Doc)));
            exportInvestigationMenuItem.Children.Add(exportInvestigationMenuFileType);

            ExportInvestigationMenuItems.Add(exportInvestigationMenuItem);
        }

        /// <summary>
        /// Fills ComponentsNamesMap, keyed by component Guid (Item2), with names from the service
        /// for each server and component pair (Item1 is the server key). Empty names are skipped
        /// and existing entries are overwritten.
        /// </summary>
        private void SaveComponentsNamesToDataSource()
        {
            if (this.InvestigationDataSource.ComponentsNamesMap == null)
            {
                this.InvestigationDataSource.ComponentsNamesMap = new Dictionary<Guid, string>();
            }

            foreach (var componentAndServerHolder in this.InvestigationDataSource.GetInvestigationComponents())
            {
                string componentName = _investigationService.GetComponentName(componentAndServerHolder.Item1, componentAndServerHolder.Item2);

                if (!String.IsNullOrEmpty(componentName))
                {
                    this.InvestigationDataSource.ComponentsNamesMap[componentAndServerHolder.Item2] = componentName;
                }
            }
        }

        /// <summary>
        /// Same walk as the name cache, but each component's electrical map is awaited in turn and
        /// stored by component Guid; a null result leaves any earlier entry in place.
        /// </summary>
        private async void SaveComponentsNetworksFeedersMapToDataSource()
        {
            if (this.InvestigationDataSource.SystemElectricalMapPerComponent == null)
            {
                this.InvestigationDataSource.SystemElectricalMapPerComponent = new Dictionary<Guid, SystemElectricalMap>();
            }


            HashSet<Tuple<string, Guid>> investigationComponentsSet = this.InvestigationDataSource.GetInvestigationComponents();

            foreach (var serverKeyAndComponent in investigationComponentsSet)
            {
                var systemElectricalMap = await _investigationService.GetComponentSystemElectricalMapAsync(serverKeyAndComponent.Item1, serverKeyAndComponent.Item2);
                if (systemElectricalMap != null)
                {
                    this.InvestigationDataSource.SystemElectricalMapPerComponent[serverKeyAndComponent.Item2] = systemElectricalMap;
                }
            }
        }

        #endregion

        #region Command Handler

        /// <summary>
        /// True only when a view is selected and its master ID matches.
        /// </summary>
        private bool IsViewSelected(Guid id)
        {
            if (SelectedView != null)
            {
                if (SelectedView.MasterVM.ID.Equals(id))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Disables Move left on the first view and Move right on the last. Three views get (off,
        /// on), (on, on) and (on, off); a single view gets both off. Exceptions are swallowed.
        /// </summary>
        private void RefreshViewsMenuItems()
        {
            try
            {
                for (int index = 0; index < Views.Count; index++)
                {
                    bool isMoveLeftMenuItemEnabled = true;
                    bool isMoveRightMenuItemEnabled = true;

                    if (index == 0)
                    {
                        isMoveLeftMenuItemEnabled = false;
                    }

                    if (index == (Views.Count - 1))
                    {
                        isMoveRightMenuItemEnabled = false;
                    }

                    Views[index].MasterVM.SetMoveViewLeftRightIsEnabled(isMoveLeftMenuItemEnabled, isMoveRightMenuItemEnabled);
                }

                // Raised on every refresh so bindings on IsEnabledExportInvestigationMenu are read
                // again.
                RaisePropertyChanged("IsEnabledExportInvestigationMenu");
            }
            catch
            { }
        }

        /// <summary>
        /// Opens the add-view wizard preloaded with the investigation's components. A null result
        /// adds nothing. Otherwise each returned view is added in order, the last one ends up
        /// selected, and HasViews is raised.
        /// </summary>
        private void AddNewInvestigationViewCommandHandler()
        {
            var addInvestigationDataSource = new AddInvestigationDataSource();
            addInvestigationDataSource.SelectedComponents = this.InvestigationDataSource.GetInvestigationComponents();

            IEnumerable<InvestigationViewDataSource> newViews = _investigationDialogController.AddInvestigationViewWizardCommand.Invoke(addInvestigationDataSource);

            if (newViews != null)
            {
                foreach (InvestigationViewDataSource viewDataSource in newViews)
                {
                    this.AddNewInvestigationView(viewDataSource, CreationMode.Regular);
                }

                RaisePropertyChanged("HasViews");
            }

        }

        /// <summary>
        /// Adds one view. It numbers the view if its name is still the default, links it to this
        /// investigation and builds the container matching its ViewType. It then appends to
        /// ViewDataSources, the map and Views together, and selects the new view. A null data
        /// source is ignored.
        /// </summary>
        private void AddNewInvestigationView(InvestigationViewDataSource viewDataSource, CreationMode mode)
        {
            if (viewDataSource is null)
                return;

            if (viewDataSource.IsDisplayNameDeafault)
            {
                // With the counter at 4, this view gets sheet number 4 and the counter moves to 5.
                viewDataSource.SetDefaultName(_nextValidFreeSheetIndex);
                _nextValidFreeSheetIndex++;
            }

            viewDataSource.ParentInvestigationDataSource = InvestigationDataSource;

            InvestigationViewContainerViewModelBase newViewModel = null;

            switch (viewDataSource.ViewType)
            {
                case ViewDisplayType.Regular:
                    // New and cloned single views start without a slave data source.
                    newViewModel = new InvestigationViewContainerViewModel(_eventAggregator, _logger, _investigationService,
                                                                  _investigationDialogController, viewDataSource, this, mode, slaveDataSource: null);
                    break;
                case ViewDisplayType.RealTime:
                    newViewModel = new RealTimeInvestigationViewContainerViewModel(_eventAggregator, _logger, _investigationService,
                                                                  _investigationDialogController, viewDataSource, this, mode);
                    break;
            }

            InvestigationDataSource.ViewDataSources.Add(viewDataSource);
            // Keyed by the container's master view ID, the same key InitData uses.
            _investigationViewViewModelsMap.Add(newViewModel.MasterVM.ID, newViewModel);

            Views.Add(newViewModel);

            // Selecting the new view deselects the previous one through the SelectedView setter.
            this.SelectedView = newViewModel;

            // Refresh Context menu commands
            RefreshViewsMenuItems();
        }

        /// <summary>
        /// Next free default sheet number; the constructor sets it to 1 and it only grows.
        /// </summary>
        int _nextValidFreeSheetIndex;

        /// <summary>
        /// Container variant used for cloning. Item1 is the master view data source and Item2 the
        /// slave passed to a regular container; only Item1 is numbered, linked and added to
        /// ViewDataSources. Nothing happens if the tuple or Item1 is null.
        /// </summary>
        private void AddNewInvestigationView(Tuple<InvestigationViewDataSource, InvestigationViewDataSource> containerDataSource, CreationMode mode)
        {
            if (containerDataSource == null || containerDataSource.Item1 == null)
                return;

            if (containerDataSource.Item1.IsDisplayNameDeafault)
            {
                containerDataSource.Item1.SetDefaultName(_nextValidFreeSheetIndex);
                _nextValidFreeSheetIndex++;
            }

            containerDataSource.Item1.ParentInvestigationDataSource = InvestigationDataSource;

            InvestigationViewContainerViewModelBase newViewModel = null;

            switch (containerDataSource.Item1.ViewType)
            {
                case ViewDisplayType.Regular:
                    newViewModel = new InvestigationViewContainerViewModel(_eventAggregator, _logger, _investigationService,
                                                                   _investigationDialogController, containerDataSource.Item1, this, mode, containerDataSource.Item2);
                    break;
                case ViewDisplayType.RealTime:
                    newViewModel = new RealTimeInvestigationViewContainerViewModel(_eventAggregator, _logger, _investigationService,
                                                                  _investigationDialogController, containerDataSource.Item1, this, mode);
                    break;
            }
            
            InvestigationDataSource.ViewDataSources.Add(containerDataSource.Item1);
            _investigationViewViewModelsMap.Add(containerDataSource.Item1.ID, newViewModel);

            Views.Add(newViewModel);

            this.SelectedView = newViewModel;

            // Refresh Context menu commands
            RefreshViewsMenuItems();
        }

        /// <summary>
        /// Takes the view out of the map and Views, cleans it up, then drops every ViewDataSource
        /// with that ID and refreshes the move items. An unknown ID still raises HasViews; a null
        /// ID does nothing.
        /// </summary>
        private void DeleteInvestigationView(Guid? investigationViewID)
        {
            if (investigationViewID.HasValue)
            {
                InvestigationViewContainerViewModelBase viewToRemove;
                if (_investigationViewViewModelsMap.TryGetValue(investigationViewID.Value, out viewToRemove))
                {
                    _investigationViewViewModelsMap.Remove(investigationViewID.Value);
                    Views.Remove(viewToRemove);

                    viewToRemove.CleanUp(); 

                    // Matching by ID rather than by reference removes every data source that
                    // carries this ID.
                    InvestigationDataSource.ViewDataSources.RemoveAll(x => x.ID == investigationViewID.Value);

                    // Refresh Context menu commands
                    RefreshViewsMenuItems();
                }

                RaisePropertyChanged("HasViews");
            }
        }

        /// <summary>
        /// Asks for a target .inv path named after the investigation and writes the serialised
        /// investigation there. Cancelling does nothing; a write failure is logged and shown in an
        /// OK message window.
        /// </summary>
        private void SaveInvestigationCommandHandler()
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = InvestigationDataSource.DisplayName;
            saveFileDialog.Title = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_SaveAs", "Save As");
            saveFileDialog.InitialDirectory = "";
            saveFileDialog.RestoreDirectory = true;


            saveFileDialog.DefaultExt = ".inv";
            saveFileDialog.Filter = "Investigation Files (.inv)|*.inv";

            bool? res = saveFileDialog.ShowDialog();

            if (res == true)
            {
                try
                {
                    var investigationContent = InvestigationXMLUtility.WriteInvestigation(this);
                    File.WriteAllText(saveFileDialog.FileName, investigationContent);
                }
                catch (Exception ex)
                {
                    _logger.Log("Failed to save file: " + ex.Message, Category.Exception, Priority.Low);
                    string title = TranslationManager.Instance.TranslateOrSetDefault("Common_Title_Error", "Error");
                    string message = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_FailedToSaveFile", "Failed to save file");
                    _investigationDialogController.ShowOKMessageWindowCommand.Invoke(title, message);
                }
            }
        }

        private void SaveInvestigationAsTemplateCommandHandler()
        {

        }

        // ---- Exchange Custom Investigation --------------------

        private void ShareInvestigationCommandHandler()
        {
            // Writes the serialised investigation to a uniquely named .inv file in the system temp
            // folder and opens a mail popup with it attached. The current directory read here is
            // restored in finally on every path, so any change made during the share does not
            // last.
            string lastDirecteryPath = System.Environment.CurrentDirectory;
            try
            {
                int fileNum = 1;
                // hh is the 12-hour clock, so tt appends the AM/PM designator to tell the two
                // halves of the day apart.
                string serialNumberFormat = "ddMMyyyy_hhmmsstt";

                var investigationContent = InvestigationXMLUtility.WriteInvestigation(this);
                string tempFilePath = Path.GetTempPath() + "SapphireShareInvestigation_" + DateTime.Now.ToString(serialNumberFormat) + ".inv";

                // If the timestamped name exists, the body raises fileNum first and the iterator
                // rebuilds the name, so the first suffix tried is _2, then _3 and so on; the
                // timestamp is recomputed on each try.
                for (; File.Exists(tempFilePath); tempFilePath = Path.GetTempPath() + "SapphireShareInvestigation_" + DateTime.Now.ToString(serialNumberFormat) + "_" + fileNum + ".inv")
                {
                    fileNum += 1;
                }

                
                File.WriteAllText(tempFilePath, investigationContent);
                // The file path serves as both the mail body and the attachment.
                SendMailPopup(InvestigationDataSource.DisplayName, tempFilePath, tempFilePath);
                return;
            }
            catch (Exception ex)
            {
                _logger.Log("Failed to share investigation. " + ex.Message, Category.Exception, Priority.Low);
                string title = TranslationManager.Instance.TranslateOrSetDefault("Common_Title_Error", "Error");
                string message = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_FailedToShareInvestigation", "Failed to share investigation");
                _investigationDialogController.ShowOKMessageWindowCommand.Invoke(title, message);
            }
            finally
            {
                Environment.CurrentDirectory = lastDirecteryPath;
            }
        }

        // ---- Handling Server Update DataSource --------------------

        private void UpdateData(BaseDataUpdatedEventArgs args)
        {
            // Updates from servers this investigation has no components on are ignored.
            if (InvestigationDataSource.GetInvestigationServersWithComponents().ContainsKey(args.ServerKey.RootURL) == false)
            {
                return;
            }

            // Only component updates are handled; every other update type returns here.
            if (!(args is ComponentsDataUpdatedEventArgs))
            {
                //Handle other Cases
                return;
            }

            ComponentsDataUpdatedEventArgs dataUpdateArgs = args as ComponentsDataUpdatedEventArgs;

            // Lazy projection of the investigation's component Guids; each of the two loops below
            // enumerates it again.
            var measurementParametersWithQuantitiesKeys = InvestigationDataSource.GetInvestigationComponents()
                            .Select(x => x.Item2);

            foreach (Guid compID in measurementParametersWithQuantitiesKeys)
            {
                // An added entry pairs a component Guid (Item1) with its configuration list
                // (Item2). The STD_NAME string parameter is looked up in that list and its value
                // becomes the cached name.
                var addedItem = dataUpdateArgs.AddedComponents.Find(x => x.Item1 == compID);
                if (addedItem != null)
                {
                    var addedConfiguration = addedItem.Item2;

                    // Found by Equals against a newly built STD_NAME/STRING parameter, so a match
                    // depends on StandardConfiguration's equality.
                    StandardConfiguration nameParm = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING);
                    var nameFenrobexParameterAndValue = addedConfiguration.Find(p => p.ConfigurationParameter.Equals(nameParm));
                    if (nameFenrobexParameterAndValue == null)
                    {
                        return;
                    }
                    var nameValue = nameFenrobexParameterAndValue.ConfigurationValue as FENROBEXValue<string>;
                    if (nameValue != null)
                    {
                        InvestigationDataSource.ComponentsNamesMap[compID] = nameValue.Value;
                    }
                }
            }

            foreach (Guid compID in measurementParametersWithQuantitiesKeys)
            {
                // Updated entries have the same shape, but each configuration item is itself a
                // tuple whose Item1 holds the parameter and value.
                var updatedItem = dataUpdateArgs.UpdatedComponents.Find(x => x.Item1 == compID);
                if (updatedItem != null)
                {
                    var updatedConfiguration = updatedItem.Item2;

                    StandardConfiguration nameParm = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING);
                    var nameFenrobexParameterAndValue = updatedConfiguration.Find(p => p.Item1.ConfigurationParameter.Equals(nameParm));
                    if (nameFenrobexParameterAndValue == null)
                    {
                        return;
                    }
                    var nameValue = nameFenrobexParameterAndValue.Item1.ConfigurationValue as FENROBEXValue<string>;
                    if (nameValue != null)
                    {
                        InvestigationDataSource.ComponentsNamesMap[compID] = nameValue.Value;
                    }
                }
            }
        }
        
        /// <summary>
        /// Attaches the file through SendFileTo.MAPI and shows its send popup with the given
        /// subject and body.
        /// </summary>
        private void SendMailPopup(string subject, string body, string attachmentPath)
        {
            SendFileTo.MAPI mapi = new SendFileTo.MAPI();
            mapi.AddAttachment(attachmentPath);
            mapi.SendMailPopup(subject, body);
        }


        #endregion

        #region Add/Clone Investigation

        /// <summary>
        /// Every investigation receives every ChartManipulationEvent. An event tied to an existing
        /// investigation is acted on only by the one that maps its InvestigationViewID; events not
        /// tied to one are handled here as well. The three type checks are independent, so an
        /// argument matching more than one kind is handled once for each.
        /// </summary>
        protected void ChartManipulationEventHandler(ChartManipulationEventArgsBase chartManipulationEventArgs)
        {
            if(!_investigationViewViewModelsMap.ContainsKey(chartManipulationEventArgs.InvestigationViewID) &&
                 chartManipulationEventArgs.IsBasedOnExistingInvestigation)
            {
                return;
            }

            if (chartManipulationEventArgs is AddEventInvestigationViewEventArgs)
            {
                AddEventInvestigationViewEventArgs eargs = chartManipulationEventArgs as AddEventInvestigationViewEventArgs;
                AddNewInvestigationViewFromEvent(eargs.EventDataSource);
            }

            if (chartManipulationEventArgs is CloneInvestigationViewEventArgs)
            {
                CloneInvestigationViewEventArgs eargs = chartManipulationEventArgs as CloneInvestigationViewEventArgs;

                AddNewInvestigationView(eargs.ViewDataSource, CreationMode.Clone);
            }
            if (chartManipulationEventArgs is CloneInvestigationViewContainerEventArgs)
            {
                CloneInvestigationViewContainerEventArgs eargs = chartManipulationEventArgs as CloneInvestigationViewContainerEventArgs;

                // Master and slave are packed into a tuple for the container overload of
                // AddNewInvestigationView.
                Tuple<InvestigationViewDataSource, InvestigationViewDataSource> containerDataSource = new Tuple<InvestigationViewDataSource, InvestigationViewDataSource>(
                                                                eargs.MasterViewDataSource, 
                                                                eargs.SlaveViewDataSource);
                AddNewInvestigationView(containerDataSource, CreationMode.Clone);
            }
        }

        /// <summary>
        /// Builds a regular view from a power-quality event: an open-ended event gets a 5-second
        /// window, the component's electrical map for the event period is fetched, and the template
        /// for (Class, tag 0) is looked up before the view is added. Non-PQEvent events are
        /// ignored. Errors are shown in message windows; a missing template adds the exception
        /// text.
        /// </summary>
        private async void AddNewInvestigationViewFromEvent(EventDataSource eventDataSource)
        {
            try
            {
                PQEvent eventData = eventDataSource.Event as PQEvent;

                if (eventData == null)
                {
                    return;
                }

                // A MaxValue or MinValue end marks an event with no usable end. A start at time T
                // gets an end of T + 5 s, written to both the cast event and the source event.
                if ((eventData.EndTime == PQZDateTime.MaxValue) || (eventData.EndTime == PQZDateTime.MinValue))
                {
                    PQZDateTime newEventEndTime = new PQZDateTime(eventData.StartTime.TicksTelroLor + PQZTimeSpan.FromSeconds(5).TicksTelroLor);

                    eventData.EndTime = newEventEndTime;
                    eventDataSource.Event.EndTime = newEventEndTime;
                }

                // Null when the lookup failed; it is passed on as it is.
                var electricalMap = await GetSystemElectricalMap(eventDataSource, eventData);

                // The tag is cleared on the event itself, so the template key always uses tag 0.
                if (eventData.UserTag != 0)
                {
                    eventData.UserTag = 0;
                }

                EventParametersTemplate eventTemplate = null;

                // The ErrorException thrown here is caught below and shown together with its
                // message.
                if (!ParametersTemplatesManager.Instance.TemplatesMap.TryGetEventParameters(new EventTemplateKey(eventData.Class, eventData.UserTag), out eventTemplate))
                {
                    UILoggerUtils.LogError("Topology template was not found Event Class = " + eventData.Class.ToString());
                    throw new ErrorException(PQZStatus.EventTemplateNotFound, "Event template not found.");
                }

                // Optimization
                int maxPoints = Globals.GetWishedNumOfPoints();

                InvestigationViewDataSource newIvestigationViewDataSource = InvestigationUtils.CreateInvestigationViewDataSourceFromEvent(eventDataSource, electricalMap, eventData, null,
                                                                                                                                eventTemplate, maxPoints);
                AddNewInvestigationView(newIvestigationViewDataSource, CreationMode.Regular);
            }
            catch (ErrorException ex)
            {
                UILoggerUtils.LogException(ex);
                string title = TranslationManager.Instance.TranslateOrSetDefault("Common_Title_Error", "Error");
                string message = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_FailedToCreateInvestigationView", "Failed to create Investigation View.");
                message += " \n" + TranslationManager.Instance.TranslateOrSetDefault("Inf_ReferApplicationLogMessage", "For more information please refer application log.");

                var window = new MessageWindow(title, message + " " + ex.Message, MessageWindowButtonType.OK);

                window.Show();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                string title = TranslationManager.Instance.TranslateOrSetDefault("Common_Title_Error", "Error");
                string message = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_FailedToCreateInvestigationView", "Failed to create Investigation View.");
                message += " \n" + TranslationManager.Instance.TranslateOrSetDefault("Inf_ReferApplicationLogMessage", "For more information please refer application log.");

                var window = new MessageWindow(title, message, MessageWindowButtonType.OK);

                window.Show();
            }
        }

        /// <summary>
        /// Builds a regular view data source for one component from the given parameters. Charts
        /// are created and parented, the time range comes from the event, and the sync interval
        /// spreads the span over the wished points: 10 s over 1000 points gives 0.01 s. Any
        /// exception is swallowed, so the result may be null or only partly filled.
        /// </summary>
        private static InvestigationViewDataSource CreateInvestigationViewDataSource(EventDataSource eventDataSource, List<MeasurementParamBaseWithQuantity> resultParametersWithQuantity, SystemElectricalMap lastSystemElectricalMap)
        {
            InvestigationViewDataSource newIvestigationViewDataSource = null;
            try
            {
                HashSet<MeasurementParameterDataSource> parametersHashSet = MeasurementParametersChartUtils.CreateParametersDataSources(eventDataSource.ComponentID, eventDataSource.ServerURL, lastSystemElectricalMap, resultParametersWithQuantity);

                List<MeasurementParametersChartDataSource> dataSourceChartList = MeasurementParametersChartUtils.CreateChartDataSourceList(new Dictionary<Guid, HashSet<MeasurementParameterDataSource>>() { { eventDataSource.ComponentID, parametersHashSet } }, ChartDisplayType.Regular);



                PQZDateTime eventStartTime, eventEndTime;
                CommonInvestigationUtils.CalculateEventViewStartTimeAndEndTime(eventDataSource, out eventStartTime, out eventEndTime);
                PQZTimeSpan eventTimeSpan = eventEndTime - eventStartTime;

                // Optimization
                int maxPoints = Globals.GetWishedNumOfPoints();
                var syncInterval = new SyncInterval((eventTimeSpan.TotalSeconds / maxPoints));

                newIvestigationViewDataSource = new InvestigationViewDataSource(ViewDisplayType.Regular, eventStartTime, eventEndTime, syncInterval);

                //The is no systemElectricalMap for currents with same feeder as for voltages, so we need to get display name somehow
                newIvestigationViewDataSource.DisplayName = eventDataSource.Event.Class.ToString() + " " + eventDataSource.Event.SystemIndex.ToString();



                foreach (var chart in dataSourceChartList)
                {
                    chart.ParentViewDataSource = newIvestigationViewDataSource;
                }

                // Charts get their parent before being added, and resolution is applied only after
                // all charts are in place.
                newIvestigationViewDataSource.ChartsContainer.AddRange(dataSourceChartList);

                newIvestigationViewDataSource.SetResolutionToAllParameters();
            }
            catch { }

            return newIvestigationViewDataSource;
        }

        /// <summary>
        /// Requests the map for one server and component pair over the event's start and end times.
        /// For each OK server response, the first configuration is parsed if it is OK, so with
        /// several responses the last parsed map wins. Any exception yields null.
        /// </summary>
        private async Task<SystemElectricalMap> GetSystemElectricalMap(EventDataSource eventDataSource, PQEvent eventData)
        {
            SystemElectricalMap lastSystemElectricalMap = null;
            try
            {
                CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
                var componentParameters = new List<Tuple<string, Guid>>() { new Tuple<string, Guid>(eventDataSource.ServerURL, eventDataSource.ComponentID) };

                var systemElectricalMapResult = await _investigationService.GetComponentsSystemElectricalMapAsync(eventData.StartTime, eventData.EndTime, componentParameters, _cancellationTokenSource.Token);

                if (systemElectricalMapResult.ResponseStatus == PQZStatus.OK)
                {
                    foreach (var serverResponseResults in systemElectricalMapResult.Response)
                    {
                        if (serverResponseResults.Status == PQZStatus.OK)
                        {
                            var componentResponseResult = serverResponseResults.Configuration.First();

                            if (componentResponseResult.Status == PQZStatus.OK)
                            {
                                lastSystemElectricalMap = CommonInvestigationUtils.ParseElectricalMap(componentResponseResult);
                            }
                        }
                    }
                }
            }
            catch { }

            return lastSystemElectricalMap;
        }

        #endregion

        #region Hanndle Rename

        /// <summary>
        /// Blank, whitespace-only or unchanged names are ignored; otherwise both the data source
        /// and the tab's DisplayName take the new name.
        /// </summary>
        private void ChangeName()
        {
            string newName = _investigationDialogController.RenameCommand.Invoke(DisplayName);

            if (!String.IsNullOrWhiteSpace(newName) && !DisplayName.Equals(newName))
            {
                this.InvestigationDataSource.DisplayName = newName;
                DisplayName = newName;
            }
        }

        #endregion

        #region Exchange and Load Investigation

        /// <summary>
        /// Preselects only components the service can still name, lets the user edit the set, and
        /// adds the difference: each new component goes into the data source with its electrical
        /// map and name. A null dialog result or no new components changes nothing. An error while
        /// filtering is logged, and the rest of the set is passed on unfiltered.
        /// </summary>
        private async void AddComponentsToExistingInvestigation()
        {
            var addInvestigationDataSource = new AddInvestigationDataSource();

            var existedComponents = this.InvestigationDataSource.GetInvestigationComponents();

            try
            {
                foreach (var existComp in existedComponents.ToList())
                {
                    if (String.IsNullOrEmpty(_investigationService.GetComponentName(existComp.Item1, existComp.Item2)))
                    {
                        // RemoveWhere matches on both server key and Guid, the same pair that
                        // Except compares later.
                        existedComponents.RemoveWhere(x => (x.Item1 == existComp.Item1) && (x.Item2 == existComp.Item2));
                    }
                }
            }
            catch (Exception ex) { UILoggerUtils.LogException(ex); }

            addInvestigationDataSource.SelectedComponents = existedComponents;

            var addedAndExistedComponents = _investigationDialogController.AddComponentsToExistingInvestigationCommand.Invoke(addInvestigationDataSource);


            // Except yields lazily, so it is evaluated once by Count and again by the loop.
            var newComponents = addedAndExistedComponents != null ? addedAndExistedComponents.Except(existedComponents) : null;

            if (newComponents != null && newComponents.Count() != 0)
            {
                // Update DataSource components
                foreach (var comp in newComponents)
                {
                    this.InvestigationDataSource.AddComponent(comp);

                    // Each map is awaited before the name is read, so components are processed one
                    // at a time.
                    var systemElectricalMap = await _investigationService.GetComponentSystemElectricalMapAsync(comp.Item1, comp.Item2);
                    if (systemElectricalMap != null)
                    {
                        this.InvestigationDataSource.SystemElectricalMapPerComponent[comp.Item2] = systemElectricalMap;
                    }

                    string compName = _investigationService.GetComponentName(comp.Item1, comp.Item2);
                    if (!string.IsNullOrEmpty(compName))
                    {
                        this.InvestigationDataSource.ComponentsNamesMap[comp.Item2] = compName;
                    }

                }
            }
        }

        #endregion


        #region Export Investigation

        /// <summary>
        /// Hands this investigation, as the layout provider, to the dialog controller's export
        /// command.
        /// </summary>
        private void ExportInvestigation(ExportDataType exportDataType)
        {
            _investigationDialogController.ExportInvestigationDataCommand.Invoke(this, exportDataType);
        }

        /// <summary>
        /// Translated once per instance, when it is constructed.
        /// </summary>
        private readonly string MASTER = TranslationManager.Instance.TranslateOrSetDefault("Investigation_View_Master", "Master");
        private readonly string SLAVE = TranslationManager.Instance.TranslateOrSetDefault("Investigation_View_Slave", "Slave");

        /// <summary>
        /// Returns master providers in tab order, each followed by its slave when a regular
        /// container shows one. A lone master is exported under the container's DisplayName. With a
        /// visible slave, both are renamed from the master view's own name: a view named V gives "V
        /// - Master" and "V - Slave".
        /// </summary>
        public IEnumerable<IViewLayoutProvider> GetViewProviders()
        {
            List<IViewLayoutProvider> viewLayoutProviders = new List<IViewLayoutProvider>();

            foreach (InvestigationViewContainerViewModelBase view in this.Views)
            {
                string viewDisplayName = view.MasterVM.ViewDataSource.DisplayName;

                IViewLayoutProvider viewLayoutProvider = view.MasterVM;
                if(viewLayoutProvider != null)
                {
                    viewLayoutProvider.ViewDataSource.ExportDisplayName = view.DisplayName;

                    viewLayoutProviders.Add(viewLayoutProvider);
                }

                var masterSlaveContainer = view as InvestigationViewContainerViewModel;
                if(masterSlaveContainer != null)
                {
                    if( masterSlaveContainer.IsSlaveVisible && masterSlaveContainer.SlaveVM!= null)
                    {
                        IViewLayoutProvider slaveVMViewProvider = masterSlaveContainer.SlaveVM;
                        if(slaveVMViewProvider != null)
                        {
                            viewLayoutProvider.ViewDataSource.ExportDisplayName = string.Format("{0} - {1}", viewDisplayName, MASTER);

                            slaveVMViewProvider.ViewDataSource.ExportDisplayName = string.Format("{0} - {1}", viewDisplayName, SLAVE);
                            viewLayoutProviders.Add(slaveVMViewProvider);
                        }
                    }
                }
            }

            return viewLayoutProviders;
        }

        /// <summary>
        /// Returns the 1-based tab position of the view's parent container, so a parent at index 2
        /// gives 3. Other provider types or a missing parent give 1.
        /// </summary>
        public int GetViewIndex(IViewLayoutProvider viewLayoutProvider)
        {
            int viewIndex = 1;

            var investigationViewViewModel = viewLayoutProvider as InvestigationViewViewModel;
            if (investigationViewViewModel != null && investigationViewViewModel.ParentVM != null)
            {
                // IndexOf returns -1 for a container not in Views, which gives 0.
                viewIndex = this.Views.IndexOf(investigationViewViewModel.ParentVM) + 1;
            }

            return viewIndex;
        }

        /// <summary>
        /// Sets the selection through the dispatcher synchronously. Regular views select their
        /// ParentVM, real-time views select their Parent, and other providers are ignored.
        /// </summary>
        public void SelectView(IViewLayoutProvider viewLayoutProvider)
        {
            var investigationViewViewModel = viewLayoutProvider as InvestigationViewViewModel;
            if (investigationViewViewModel != null)
            {
                var investigationViewContainerViewModelBase = investigationViewViewModel.ParentVM;
                if (investigationViewContainerViewModelBase != null)
                {
                    _dispatcher.Invoke(() =>
                    {
                        SelectedView = investigationViewContainerViewModelBase;
                    }, DispatcherPriority.Normal);
                }
            }
            else
            {
                var realtimeInvestigationViewViewModel = viewLayoutProvider as RealTimeInvestigationViewViewModel;
                if(realtimeInvestigationViewViewModel  != null)
                {
                    _dispatcher.Invoke(() =>
                    {
                        SelectedView = realtimeInvestigationViewViewModel.Parent;
                    }, DispatcherPriority.Normal);
                }
            }
        }

        /// <summary>
        /// Null when nothing is selected or the selected container is not an IViewLayoutProvider.
        /// </summary>
        public IViewLayoutProvider GetSelectedViewProvider()
        {
            return SelectedView as IViewLayoutProvider;
        }

        /// <summary>
        /// Makes each view load its data by selecting it on the dispatcher, polling IsDataLoaded
        /// every 200 ms, then waiting another 200 ms. Real-time views are skipped only for Word
        /// export. The loop has no timeout and blocks the calling thread, so it is meant to run off
        /// the dispatcher thread.
        /// </summary>
        public void PreloadData(ExportDataType exportType)
        {
            InvestigationViewContainerViewModelBase curentSelectedItem = this.SelectedView;

            foreach (InvestigationViewContainerViewModelBase viewVM in this.Views)
            {
                if ((viewVM.MasterVM.ViewDataSource.ViewType != ViewDisplayType.RealTime) ||
                    (exportType != ExportDataType.Doc) ) 
                {
                    if (!viewVM.MasterVM.IsDataLoaded)
                    {
                        _dispatcher.Invoke(() =>
                        {
                            SelectedView = viewVM;
                        }, DispatcherPriority.Normal);

                        while (!viewVM.MasterVM.IsDataLoaded)
                        {
                            Thread.Sleep(EXPORT_INVESTIGATION_DEFAULT_LODING_TIME_IN_MILLISECONDS);
                        }

                        Thread.Sleep(EXPORT_INVESTIGATION_DEFAULT_LODING_TIME_IN_MILLISECONDS);
                    }
                }
            }

            _dispatcher.Invoke(() =>
            {
                // Puts back the selection that was current before preloading started.
                SelectedView = curentSelectedItem;
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// No additional export data is supplied for any type.
        /// </summary>
        public object GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            return null;
        }
        #endregion
    }
}
