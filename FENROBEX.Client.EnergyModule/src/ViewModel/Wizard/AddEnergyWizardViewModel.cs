/*
 * Drives a multi-step wizard that either builds a new energy dashboard or adds or edits a single
 * widget on an existing one. The constructor picks the flow. With no dashboard it lays out three
 * pages (initial configuration, feeder selection, widget selection) and starts at
 * EnergyInitialConfiguration. With a dashboard it shows only the widget page. MoveToNextPage
 * advances a state machine; on leaving feeder selection it awaits server calls that fill billing
 * intervals, TOU maps and feeder parameters on the shared CustomDashboardDatasource that the pages
 * read and write. A stack of visited states lets Back restore the previous state, and finishing
 * adds the widget and closes the wizard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.Translator;
using FENROBEX.Client.EnergyModule.Services;
using FENROBEX.Data;
using FENROBEX.Data.TOU;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using TelroLor;
using FENROBEX.CommonUI;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class AddEnergyWizardViewModel : WizardViewModel
    {
        #region Private properties


        /// <summary>
        /// Current step. It stays at the enum's default when no dashboard is passed, and InitPages
        /// treats that as the new-dashboard flow because it only tests for WidgetConfiguration.
        /// </summary>
        private AddEnergyWizardState _wizardState;
        private readonly Dispatcher _dispatcher;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDataService _dataService;
        private readonly ILoggerFacade _logger;
        /// <summary>
        /// History of the states entered. InitPages pushes the start state and each completed
        /// MoveToNextPage pushes the new one, so MoveToPrevoiusPage can pop the current state and
        /// peek the previous.
        /// </summary>
        private Stack<AddEnergyWizardState> _wizardStateFlow;
        private CustomDashboardDatasource _customDashboardDatasource;
        private IDialogController _commonDialogController;
        private IEnergyService _energyService;
        private SelectWidgetPageWizardViewModel _widgetVM;
        /// <summary>
        /// This flag and _parameterEditingMode are both set only when a dashboard and a widget id
        /// are given. This one stops the finished widget from being added to Widgets again; the
        /// other switches the captions and the widget page's mode.
        /// </summary>
        private bool _isInEditMode = false;
        private WidgetDataSource _widgetDataSource;
        private bool _parameterEditingMode = false;
        /// <summary>
        /// Passing a dashboard skips straight to widget configuration, and passing a widget id as
        /// well edits the matching entry from its Widgets. By the time InitPages runs,
        /// _widgetDataSource is not null: both a fresh dashboard and a lookup with no match fall
        /// back to new WidgetDataSource(true).
        /// </summary>
        public AddEnergyWizardViewModel(IDataService dataService, IEventAggregator eventAggregator, ILoggerFacade logger, IDialogController commonDialogController, IEnergyService energyService, CustomDashboardDatasource customDashboardDatasource = null, Guid? wigdetId = null)
        {
            _dataService = dataService;
            _eventAggregator = eventAggregator;
            _logger = logger;
            _commonDialogController = commonDialogController;
            _dispatcher = Dispatcher.CurrentDispatcher;
            _energyService = energyService;
            _widgetDataSource = null;

            if (customDashboardDatasource == null)
            {
                this._customDashboardDatasource = new CustomDashboardDatasource();
            }
            else
            {
                this._customDashboardDatasource = customDashboardDatasource;
                this._wizardState = AddEnergyWizardState.WidgetConfiguration;
                if (wigdetId != null)
                {
                    this._isInEditMode = true;
                    _widgetDataSource = customDashboardDatasource.Widgets.FirstOrDefault(w => w.WidgetID == wigdetId);
                    _parameterEditingMode = true;
                }
            }
            if (_widgetDataSource == null)
            {
                _widgetDataSource = new WidgetDataSource(true);
            }

            // Created before InitPages, which pushes the starting state onto it.
            this._wizardStateFlow = new Stack<AddEnergyWizardState>();

            InitPages();
        }

        private void InitPages()
        {
            try
            {
                // Widget-only flow: a single page is added, so the wizard is on its last page from
                // the start.
                if (this._wizardState == AddEnergyWizardState.WidgetConfiguration)
                {
                    if (_parameterEditingMode)
                    {
                        this.WizardName = TranslationManager.Instance.TranslateOrSetDefault("Inf_MenuCommandType_AddRemoveParameters", "Add/Remove parameters");
                    } else
                    {
                        this.WizardName = TranslationManager.Instance.TranslateOrSetDefault("Energy_AddEnergyWidgetWizard_AddEnergyWidgetCaption", "Add energy widget");
                    }

                    _widgetVM = new SelectWidgetPageWizardViewModel(this._customDashboardDatasource, _widgetDataSource,this, _parameterEditingMode);
                    _widgetVM.PageLocation = WizardPageLocation.CurrentPage;
                    _widgetVM.PageType = PageStepType.ExtendWideface;
                    this.Pages.Add(_widgetVM);

                    this.CurrentPage = _widgetVM;
                    this._wizardStateFlow.Push(AddEnergyWizardState.WidgetConfiguration);

                    //Set available parameters
                    if (this._widgetDataSource.WidgetType != WidgetType.Billing)
                    {
                        ((_widgetVM.Workspace as SelectParametersViewModel) as SelectParametersViewModel).SetAvailableParametersSortedByNetworkFeeder(this._customDashboardDatasource.SelectedFeedersParameters);
                    }
                }
                else
                {
                    // New-dashboard flow. Pages are added in the order the state machine walks
                    // them, because MoveToNextPageInPagesArray just moves to the next index.
                    this.WizardName = TranslationManager.Instance.TranslateOrSetDefault("Energy_AddEnergyDashboardWizard_AddEnergyDashboardCaption", "Add new energy dashboard"); ;
                    var mainPage = new InitialConfigurationWizardPageViewModel(this._customDashboardDatasource, _widgetDataSource);
                    this.Pages.Add(mainPage);
                    mainPage.PageLocation = WizardPageLocation.CurrentPage;
                    mainPage.PageType = PageStepType.Initializer;

                    this.CurrentPage = mainPage;

                    // Replaces the enum default with an explicit state so the switch in
                    // MoveToNextPage matches it.
                    this._wizardState = AddEnergyWizardState.EnergyInitialConfiguration;
                    this._wizardStateFlow.Push(AddEnergyWizardState.EnergyInitialConfiguration);

                    //Select feeder Page
                    var selectFeederVM = new SelectFeederPageViewModel(this._dataService, this._eventAggregator, this._commonDialogController, this._customDashboardDatasource);
                    selectFeederVM.PageLocation = WizardPageLocation.NextPage;
                    selectFeederVM.PageType = PageStepType.Intro;
                    this.Pages.Add(selectFeederVM);

                    _widgetVM = new SelectWidgetPageWizardViewModel(this._customDashboardDatasource, _widgetDataSource, this);
                    _widgetVM.PageLocation = WizardPageLocation.NextPage;
                    _widgetVM.PageType = PageStepType.Intro;
                    this.Pages.Add(_widgetVM);
                }

                // Pages has changed, so the bound caption and the last-page flag are refreshed.
                this.RaisePropertyChanged("NextButtonCaption");
                this.RaisePropertyChanged("IsOnLastPage");
            }
            catch (Exception ex)
            {
                // A construction failure is logged and swallowed, leaving the wizard with whatever
                // pages were added before it.
                UILoggerUtils.LogException(ex, false);
            }

        }

        public override string ModuleName { get { return string.Empty; } }
        #endregion

        #region Public methods

        public override void CleanUp()
        {

        }

        /// <summary>
        /// Runs as async void, so this try/catch is what keeps an exception thrown after an await
        /// from escaping. A failed step returns before the push at the end, leaving the state and
        /// the stack unchanged so the user can retry.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            try
            {
                this.VisualState = WizardVisualState.Idle;
                switch (_wizardState)
                {
                    // Leaving initial configuration needs no server work; the state and the page
                    // advance together.
                    case AddEnergyWizardState.EnergyInitialConfiguration:
                        this._wizardState = AddEnergyWizardState.SelectFeeder;
                        MoveToNextPageInPagesArray();
                        break;
                    case AddEnergyWizardState.SelectFeeder:
                        this.VisualState = WizardVisualState.Busy;
                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

                        // Billing data is fetched first. If that fails, feeder parameters are not
                        // requested and the page stays where it is.
                        var setBillingsStatus = await SetBillingsAsync();
                        if (!setBillingsStatus.Item1)
                        {
                            this.VisualState = WizardVisualState.Error;
                            this.NotificationMessage = setBillingsStatus.Item2;
                            return;
                        }

                        // On failure the message returned in Item2 is not shown; a generic
                        // translated one is used instead.
                        var setSelectedFeederParametersStatus = await SetSelectedFeederParametersAsync();
                        if (!setSelectedFeederParametersStatus.Item1)
                        {
                            this.VisualState = WizardVisualState.Error;
                            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_OperationFailed", "Operation failed.");
                            return;
                        }

                        this.VisualState = WizardVisualState.Idle;
                        this._wizardState = AddEnergyWizardState.WidgetConfiguration;
                        MoveToNextPageInPagesArray();

                        //Set available parameters
                        var currentPage = (this.CurrentPage as SelectWidgetPageWizardViewModel);
                        // The next page's workspace may be any widget type. Only a
                        // parameter-selection workspace is refreshed with the parameters just
                        // loaded.
                        if (currentPage != null && currentPage.Workspace is SelectParametersViewModel)
                        {
                            (currentPage.Workspace as SelectParametersViewModel).SetAvailableParameters();
                        }
                        break;
                    // Final step. It takes the widget configured in the current page's workspace
                    // and stamps it with the dashboard's sub-resolution. Unless editing, it
                    // appends the widget to the dashboard's Widgets before closing.
                    case AddEnergyWizardState.WidgetConfiguration:
                        //Save Widget Configuration
                        _widgetDataSource = ((this.CurrentPage as SelectWidgetPageWizardViewModel)).Workspace.GetOriginWidgetDataSource();
                        // Set before OnWizardClose, so anything that reads IsSuccessfulFinish
                        // during the close already sees true.
                        this._wizardState = AddEnergyWizardState.SuccessfulFinish;
                        _widgetDataSource.Resolution = this._customDashboardDatasource.Resolution.SubResolution;
                        if (!this._isInEditMode)
                        {
                            this._customDashboardDatasource.Widgets.Add(_widgetDataSource);
                        }
                        OnWizardClose();
                        break;
                }

                // Reached only when no early return ran. After the final step this pushes
                // SuccessfulFinish.
                this._wizardStateFlow.Push(this._wizardState);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        protected override void MoveToPrevoiusPage()
        {
            try
            {
                // The top of the stack is the current state, so removing it exposes the state of
                // the page being returned to. With one entry left, Peek throws, the catch logs it,
                // and base navigation does not run.
                this._wizardStateFlow.Pop();
                this._wizardState = this._wizardStateFlow.Peek();

                base.MoveToPrevoiusPage();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        public override bool IsOnLastPage
        {
            get
            {
                // Example: the new-dashboard flow has three pages, so this is true at index 2. The
                // widget-only flow has one page, so it is true at once. An empty Pages also counts
                // as the last page.
                return (this.Pages.Count <= 0 || this.CurrentPageIndex == this.Pages.Count - 1);
            }
        }

        protected override void OnWizardClose()
        {
            // Only the first page's SaveData runs: the initial-configuration page in the
            // new-dashboard flow, the widget page in the widget-only flow.
            if (this.Pages != null && this.Pages.Count > 0)
            {
                this.Pages[0].SaveData();
            }
            base.CloseWizard();
        }

        /// <summary>
        /// Advances by position in Pages, so it depends on the order InitPages added them. Stepping
        /// past the last page throws inside the try and is logged.
        /// </summary>
        private void MoveToNextPageInPagesArray()
        {
            try
            {
                this.CurrentPage.PageLocation = WizardPageLocation.NextPage;
                this.CurrentPage = this.Pages[this.CurrentPageIndex + 1];
                this.CurrentPage.PageLocation = WizardPageLocation.CurrentPage;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Groups the selected feeders by server before asking the energy service for billing data.
        /// Each SelectedFeeders entry carries a server URL, a feeder Guid and a uint; for example,
        /// two feeders on server A and one on server B give two keys, with lists of two and one.
        /// </summary>
        internal async Task<Tuple<bool, string>> SetBillingsAsync()
        {
            //ServerCompositeKey, FeederID
            var selectedComponents = new Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>>();
            foreach (var item in this._customDashboardDatasource.SelectedFeeders)
            {
                //serverURL
                var serverCompositeKey = _dataService.GetRootServerByURL(item.Item1).GetServerCompositeKey();
                if (selectedComponents.ContainsKey(serverCompositeKey))
                {
                    selectedComponents[serverCompositeKey].Add(new Tuple<Guid, uint>(item.Item2, item.Item3));
                }
                else
                {
                    selectedComponents[serverCompositeKey] = new List<Tuple<Guid, uint>>() { new Tuple<Guid, uint>(item.Item2, item.Item3) };
                }
            }

            // Energy intervals are fetched only while the dashboard has none, so going back and
            // forward reuses them. The billing map below is requested again on every call.
            if (_customDashboardDatasource.EnergyIntervals == null)
            {
                var getEnergyIntervalsTask = await _energyService.GetBillingInterval(selectedComponents);
                if (getEnergyIntervalsTask.ResponseStatus != PQZStatus.OK)
                {
                    this.VisualState = WizardVisualState.Error;
                    this.NotificationMessage = getEnergyIntervalsTask.ResponseStatus.Description();
                    return new Tuple<bool, string>(false, this.NotificationMessage);
                }

                this._customDashboardDatasource.EnergyIntervals = getEnergyIntervalsTask.Response;
            }

            var serverFeederBillingTask = await _energyService.GetServerAndFeederBillingMap(selectedComponents);
            if (serverFeederBillingTask.ResponseStatus != PQZStatus.OK)
            {
                this.VisualState = WizardVisualState.Error;
                // NoBilling gets its own translated text; any other status shows its description.
                if (serverFeederBillingTask.ResponseStatus == PQZStatus.NoBilling)
                {
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Wizard_SelectFeeder_NoBillingMessage", "No Billing is attached to feeder");
                }
                else
                {
                    this.NotificationMessage = serverFeederBillingTask.ResponseStatus.Description();
                }

                return new Tuple<bool, string>(false, this.NotificationMessage);
            }

            this._customDashboardDatasource.TOUConfigurationsMap = serverFeederBillingTask.Response;

            // An empty message marks success; the caller only tests Item1.
            return new Tuple<bool, string>(true, "");
        }

        /// <summary>
        /// Loads the measurement parameters the selected feeders support within the dashboard's
        /// resolution window and stores them on the dashboard for the widget workspaces.
        /// </summary>
        private async Task<Tuple<bool, string>> SetSelectedFeederParametersAsync()
        {
            //Feeders Parameters
            var fromTOUTimeRangeTuple = this._customDashboardDatasource.Resolution.GetUTCTimeRange(false);
            FENROBEXResultStatusPair<List<NetworkFeederMeasurementParameter>> getParameteresTask = await _energyService.GetFeederSupportedParameters(_customDashboardDatasource.SelectedFeeders, fromTOUTimeRangeTuple.Item1, fromTOUTimeRangeTuple.Item2);
            if (getParameteresTask.ResponseStatus != PQZStatus.OK)
            {
                string error = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Wizard_SelectFeeder_LoadParametersErrorMessage", "Could not get feeders parameters");
                return new Tuple<bool, string>(false, error);
            }
            this._customDashboardDatasource.SelectedFeedersParameters = getParameteresTask.Response;

            return new Tuple<bool, string>(true, "");
        }

        /// <summary>
        /// Returns the same instance the pages change in place, so the caller sees every edit made
        /// during the wizard, including the name and resolution.
        /// </summary>
        public CustomDashboardDatasource GetDashboardDataSource()
        {
            return this._customDashboardDatasource;
        }


        /// <summary>
        /// True only after the widget-configuration step has completed, letting a caller check
        /// after close whether the last step was done.
        /// </summary>
        public bool IsSuccessfulFinish
        {
            get
            {
                return this._wizardState == AddEnergyWizardState.SuccessfulFinish;
            }
        }
        #endregion

    }

}
