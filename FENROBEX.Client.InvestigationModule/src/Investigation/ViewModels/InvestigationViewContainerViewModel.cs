/*
 * Hosts a master investigation pane and an optional slave pane, and keeps exactly one of them as
 * SelectedView. When one pane gains focus, the other pane and its selected charts are deselected.
 * Slave add, open-in-new-view and close requests arrive on a SlaveActionsEvent shared through the
 * event aggregator, and only the container whose master ID matches acts on one. The services kept
 * in fields are reused to build a slave view model after construction. CleanUp releases both
 * panes.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents.DualPane;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.ViewModels.Wizard;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Windows;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class InvestigationViewContainerViewModel : InvestigationViewContainerViewModelBase
    {
        #region Events and Members

        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        private readonly IInvestigationService _investigationService;
        private readonly IInvestigationDialogController _investigationDialogController;
        /// <summary>
        /// These injected services are stored so that AddSlaveAction can construct a slave view
        /// model with the same dependencies as the master.
        /// </summary>
        private readonly InvestigationViewModel _investigationsViewsHolder;

        /// <summary>
        /// Both widths are reset to 1* by GridResized, which splits the panes evenly.
        /// </summary>
        private GridLength _masterGridWidth;
        private GridLength _slaveGridWidth;
        private bool _isSlaveVisible;
        /// <summary>
        /// IsMasterAdornerExist exposes this flag. It decides whether clearing the slave removes
        /// the master's adorner and whether resizing the master resizes that adorner.
        /// </summary>
        private bool _isMasterAdornerExist;
        private string _chartComponentsTitle;
        private InvestigationViewViewModel _slaveVM;

        private readonly string Master_ChartComponents_Title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ChartComponentsCaption_Master", "Chart Components (Master)");
        private readonly string Slave_ChartComponents_Title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ChartComponentsCaption_Slave", "Chart Components (Slave)");

        /// <summary>
        /// Initializes a new instance of the <see cref="InvestigationViewContainerViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="investigationService">The investigation service.</param>
        /// <param name="viewDataSource">The view data source.</param>
        /// <param name="investigationsViewsHolder">The investigations views holder.</param>
        public InvestigationViewContainerViewModel(IEventAggregator eventAggregator,
                                                    ILoggerFacade logger,
                                                    IInvestigationService investigationService,
                                                    IInvestigationDialogController investigationDialogController,
                                                    InvestigationViewDataSource viewDataSource,
                                                    InvestigationViewModel investigationsViewsHolder,
                                                    CreationMode mode,
                                                    InvestigationViewDataSource slaveDataSource = null)
            :base(eventAggregator, logger, investigationService, investigationDialogController, viewDataSource, investigationsViewsHolder, mode)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;
            _investigationService = investigationService;
            _investigationDialogController = investigationDialogController;
            _investigationsViewsHolder = investigationsViewsHolder;

            // Whether the slave pane is visible depends only on whether a slave data source was
            // supplied.
            IsSlaveVisible = slaveDataSource != null;

            MasterVM = new InvestigationViewViewModel(eventAggregator, logger, investigationService, investigationDialogController, viewDataSource, investigationsViewsHolder, mode, this, DualPaneViewType.Master);

            // Every container subscribes to SlaveActionsEvent, so SlaveAction has to filter by
            // master ID. Any GridResizedEvent resets both panes to equal widths.
            _eventAggregator.GetEvent<SlaveActionsEvent>().Subscribe(SlaveAction);
            _eventAggregator.GetEvent<GridResizedEvent>().Subscribe(GridResized);

            MasterGotFocusCommand = new DelegateCommand(() => MasterGotFocusCommandHandler());
            SlaveGotFocusCommand = new DelegateCommand(() => SlaveGotFocusCommandHandler());

            MasterSizeChangedCommand = new DelegateCommand(() => MasterSizeChangedCommandHandler());

            if (viewDataSource != null)
                DisplayName = viewDataSource.DisplayName;

            // Restores the selection carried by the data sources. If the slave view model comes up
            // already selected, it takes the focus, and the master and its charts are deselected.
            // Otherwise the slave is deselected and the master is selected. SelectedView is still
            // null at this point, so its early-return guard cannot skip either assignment.
            if (slaveDataSource != null)
            {
                SlaveVM = new InvestigationViewViewModel(eventAggregator, logger, investigationService, investigationDialogController, slaveDataSource, investigationsViewsHolder, mode,
                    this, DualPaneViewType.Slave);

                if (SlaveVM.IsSelected)
                {
                    MasterVM.IsSelected = false; //in case grid adorner was active

                    foreach (ChartViewModelBase chart in MasterVM.ChartsContainer)
                        if (chart.IsSelected)
                            chart.IsSelected = false;

                    SelectedView = SlaveVM;
                    ChartComponentsTitle = Slave_ChartComponents_Title;
                }
                else
                {
                    SlaveVM.IsSelected = false; //in case grid adorner was active

                    if (!MasterVM.IsSelected)
                        MasterVM.IsSelected = true;

                    foreach (ChartViewModelBase chart in SlaveVM.ChartsContainer)
                        if (chart.IsSelected)
                            chart.IsSelected = false;

                    SelectedView = MasterVM;
                    ChartComponentsTitle = Master_ChartComponents_Title;
                }
            }
            else
            {
                SelectedView = MasterVM;
                ChartComponentsTitle = Master_ChartComponents_Title;
            }

            // Sets the initial even split of 1* and 1*.
            GridResized(null);
        }

        #endregion

        #region Binding Properties

        public GridLength SlaveGridWidth
        {
            get { return _slaveGridWidth; }
            set
            {
                _slaveGridWidth = value;
                RaisePropertyChanged("SlaveGridWidth");
            }
        }

        public GridLength MasterGridWidth
        {
            get { return _masterGridWidth; }
            set
            {
                _masterGridWidth = value;
                RaisePropertyChanged("MasterGridWidth");
            }
        }

        /// <summary>
        /// Setting the slave to null while the master shows its adorner also removes that adorner,
        /// so it never outlives the slave it relates to.
        /// </summary>
        public InvestigationViewViewModel SlaveVM
        {
            get { return _slaveVM; }
            set
            {
                _slaveVM = value;
                RaisePropertyChanged("SlaveVM");

                if (_slaveVM == null && IsMasterAdornerExist)
                    MasterVM.RemoveMasterChartsAdorner();
            }
        }

        public bool IsSlaveVisible
        {
            get { return _isSlaveVisible; }
            set
            {
                _isSlaveVisible = value;
                RaisePropertyChanged("IsSlaveVisible");
            }
        }

        public string ChartComponentsTitle
        {
            get { return _chartComponentsTitle; }
            set
            {
                _chartComponentsTitle = value;
                RaisePropertyChanged("ChartComponentsTitle");
            }
        }

        /// <summary>
        /// The setter raises no PropertyChanged. Instead it asks the master to rebuild its top menu
        /// panel, which depends on this flag.
        /// </summary>
        public bool IsMasterAdornerExist
        {
            get { return _isMasterAdornerExist; }
            set
            {
                _isMasterAdornerExist = value;
                MasterVM.RefreshMasterTopMenuPanel();
            }
        }

        public bool IgnoreAdornerAction
        {
            get;
            set;
        }

        #endregion

        #region Commands

        public DelegateCommand MasterGotFocusCommand { get; private set; }

        public DelegateCommand SlaveGotFocusCommand { get; private set; }

        public DelegateCommand MasterSizeChangedCommand { get; private set; }

        #endregion

        #region Methods
        /// <summary>
        /// The base class cleans up the master. The slave is cleaned up here only when one exists.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();

            if (SlaveVM != null)
                SlaveVM.CleanUp();
        }
        /// <summary>
        /// The event arguments are ignored. Every resize event restores a 50/50 split, even after
        /// the user has changed the widths.
        /// </summary>
        private void GridResized(EventArgs args)
        {
            MasterGridWidth = new GridLength(1, GridUnitType.Star);
            SlaveGridWidth = new GridLength(1, GridUnitType.Star);
        }

        /// <summary>
        /// Acts only when the event's MasterID equals this master's ID. The menu items are
        /// re-announced because SelectedView may have changed. Exceptions are logged rather than
        /// rethrown.
        /// </summary>
        private void SlaveAction(SlaveActionsEventsArgs args)
        {
            try
            {
                if (args.MasterID == MasterVM.ID)
                {
                    switch (args.SlaveAction)
                    {
                        case SlaveActions.AddSlave:
                            AddSlaveAction();
                            break;
                        case SlaveActions.OpenInNewView:
                            OpenSlaveInNewView();
                            break;
                        case SlaveActions.Close:
                            CloseSlave();
                            break;
                    }

                    RaisePropertyChanged("ViewTopPanelMenuItems");
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Pre-fills the add-chart wizard with the master's selected components, time range,
        /// resolution and view type. If the wizard returns null, nothing changes. Otherwise the
        /// slave gets a clone of the master's data source, with its charts replaced by the returned
        /// ones and each chart's parent pointing at the clone.
        /// </summary>
        private void AddSlaveAction()
        {
            AddInvestigationDataSource adddatasource = new AddInvestigationDataSource();

            adddatasource.SelectedComponents = MasterVM.ViewDataSource.SelectedComponents;
            adddatasource.StartTime = MasterVM.ViewDataSource.StartTime;
            adddatasource.EndTime = MasterVM.ViewDataSource.EndTime;
            adddatasource.Resolution = MasterVM.ViewDataSource.Resolution;
            adddatasource.ViewDisplayType = MasterVM.ViewDataSource.ViewType;

            IEnumerable<ChartDataSourceBase> charts = _investigationDialogController.AddInvestigationViewChartWizardCommand.Invoke(adddatasource);

            if (charts != null)
            {
                InvestigationViewDataSource slaveViewDataSource = (InvestigationViewDataSource)MasterVM.ViewDataSource.Clone();
                slaveViewDataSource.ChartsContainer.Clear();
                slaveViewDataSource.IsSelected = false;

                foreach (ChartDataSourceBase chart in charts)
                {
                    chart.ParentViewDataSource = slaveViewDataSource;
                    slaveViewDataSource.ChartsContainer.Add(chart);
                }

                // The slave is built with the same services and mode as the master, with this
                // container as its host and the Slave pane type.
                SlaveVM = new InvestigationViewViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, slaveViewDataSource, _investigationsViewsHolder, Mode, this, DualPaneViewType.Slave);

                IsSlaveVisible = true;

                // The master and its charts are deselected before the slave becomes SelectedView,
                // so only the new pane shows a selection.
                MasterVM.IsSelected = false;
                foreach (ChartViewModelBase chart in MasterVM.ChartsContainer)
                    if (chart.IsSelected)
                        chart.IsSelected = false;

                SelectedView = SlaveVM;
                ChartComponentsTitle = Slave_ChartComponents_Title;

                // Both panes rebuild their top menus, because the menu contents can depend on
                // whether a slave exists.
                MasterVM.RefreshMasterTopMenuPanel();
                SlaveVM.RefreshMasterTopMenuPanel();
            }
        }

        /// <summary>
        /// Hides the slave pane, moves focus back to the master, marks the master's query as
        /// running and re-executes it. Only then is the slave cleaned up and cleared, and clearing
        /// it also drops the master's adorner if one is present.
        /// </summary>
        private void OpenSlaveInNewView()
        {
            try
            {
                IsSlaveVisible = false;
                SelectedView = MasterVM;
                ChartComponentsTitle = Master_ChartComponents_Title;

                MasterVM.IsQueryRunning = true;
                MasterVM.QueryCommand.Execute();

                MasterVM.RefreshMasterTopMenuPanel();
                SlaveVM.CleanUp();
                SlaveVM = null;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Differs from OpenSlaveInNewView in two ways. The slave is cleaned up before the master
        /// is queried, and the query runs only when the selected view has at least one chart.
        /// </summary>
        private void CloseSlave()
        {
            try
            {
                IsSlaveVisible = false;
                SelectedView = MasterVM;
                ChartComponentsTitle = Master_ChartComponents_Title;
                
                SlaveVM.CleanUp();
                SlaveVM = null;

                if (SelectedView.ChartsContainer != null && SelectedView.ChartsContainer.Count > 0)
                {
                    MasterVM.IsQueryRunning = true;
                    MasterVM.QueryCommand.Execute();
                }

                MasterVM.RefreshMasterTopMenuPanel();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
        /// <summary>
        /// Does nothing before any view is selected or when the master is already selected.
        /// Otherwise it deselects the slave and its charts first, so the master becomes the only
        /// selected pane.
        /// </summary>
        private void MasterGotFocusCommandHandler()
        {
            if (SelectedView == null || MasterVM.IsSelected)
                return;

            if (SlaveVM != null)
            {
                SlaveVM.IsSelected = false;
                foreach (ChartViewModelBase chart in SlaveVM.ChartsContainer)
                    if (chart.IsSelected)
                        chart.IsSelected = false;
            }

            SelectedView = MasterVM;
            ChartComponentsTitle = Master_ChartComponents_Title;
        }

        /// <summary>
        /// This handler reads SlaveVM.IsSelected, so it requires that a slave exists. It mirrors
        /// the master handler, clearing the master and its selected charts before selecting the
        /// slave.
        /// </summary>
        private void SlaveGotFocusCommandHandler()
        {
            if (SelectedView == null || SlaveVM.IsSelected)
                return;

            MasterVM.IsSelected = false;
            foreach (ChartViewModelBase chart in MasterVM.ChartsContainer)
                if (chart.IsSelected)
                    chart.IsSelected = false;

            SelectedView = SlaveVM;
            ChartComponentsTitle = Slave_ChartComponents_Title;
        }

        /// <summary>
        /// Runs only when a slave is visible and the master shows an adorner. The master's and the
        /// slave's selected date ranges are each wrapped in TelroLor.PQZDateTime and passed to
        /// ResizeMasterAdorner.
        /// </summary>
        private void MasterSizeChangedCommandHandler()
        {
            if (IsSlaveVisible && IsMasterAdornerExist)
            {
                DateTime tmpSlaveStart = SlaveVM.SelectedStartDate;
                DateTime tmpSlaveEnd = SlaveVM.SelectedEndDate;

                TelroLor.PQZDateTime tmpMasterStartDate = new TelroLor.PQZDateTime(MasterVM.SelectedStartDate);
                TelroLor.PQZDateTime tmpMasterEndDate = new TelroLor.PQZDateTime(MasterVM.SelectedEndDate);
                TelroLor.PQZDateTime tmpSlaveStartDate = new TelroLor.PQZDateTime(tmpSlaveStart);
                TelroLor.PQZDateTime tmpSlaveEndDate = new TelroLor.PQZDateTime(tmpSlaveEnd);

                MasterVM.ResizeMasterAdorner(tmpMasterStartDate, tmpMasterEndDate, tmpSlaveStartDate, tmpSlaveEndDate);
            }
        }
        #endregion
    }
}
