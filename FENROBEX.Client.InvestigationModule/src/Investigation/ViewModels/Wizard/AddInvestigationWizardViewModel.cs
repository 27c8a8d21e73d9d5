/*
 * Runs a step-by-step wizard that gathers the choices needed to add an investigation, view, chart,
 * parameter set, event types or components, then turns those choices into investigation, view and
 * chart data sources. Every page view model receives the same AddInvestigationDataSource, so pages
 * write their answers into it and the builder methods read them back from there. The wizard type
 * picks the opening pages. Each Next press is routed by _wizardState and the type of the current
 * page, and many choices append further pages, often after a server request. Confirming the last
 * page sets SuccessfulFinish and closes the wizard, and the public Get methods then build
 * template-based or single-view output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.ServiceLocation;

using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Parameters;
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.Client.Infrastructers.Enums.MeasurementParameters;
using FENROBEX.Client.Infrastructers.Enums.Upload;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Investigation.Utils;

using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.CommonUI.Template;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;

using FENROBEX.Translator;

using TelroLor;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class AddInvestigationWizardViewModel : WizardViewModel
    {
        #region members
        /// <summary>
        /// Page 0 is the data-source page of the AddInvestigation flow. When Next is pressed there
        /// with an unchanged data source, CreateWizardPagesAccordingDataSourceSelection clears
        /// nothing and passes this index to nothing; it only rebuilds when the choice differs from
        /// the stored one.
        /// </summary>
        private const int SELECT_DATASOURCE_PAGE_INDEX = 0;
        /// <summary>
        /// Index 1 is whichever page the data-source choice appended first: the components,
        /// file/folder or FTP page. With an unchanged data source, the wizard jumps straight to
        /// this index and reuses the page already built there, so the user's entries on it are
        /// kept.
        /// </summary>
        private const int FILEFOLDER_COMPONENTS_PAGE_INDEX = 1;
        private const int DEFAULT_INVESTIGATION_INDEX = 1;
        private const int DEFAULT_CHART_INDEX = 1;

        private readonly IInvestigationService _investigationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        private readonly IDataService _dataService;
        private readonly IConfigurationService _configurationService;
        private readonly IInvestigationDialogController _investigationDialogController;
        private readonly Dispatcher _dispatcher;

        // the state of compelted wizard
        private AddInvestigationWizardState _wizardState;
        /// <summary>
        /// Starts true and is one of the four conditions combined in CanMoveToNextPage, so setting
        /// it false would disable Next even on a page that reports itself valid.
        /// </summary>
        private bool _canMoveToNextPageFlag = true;

        // The data gathered in the wizard
        private AddInvestigationDataSource _addInvestigationWizardDataSource;

        // used for removing old pages if the user changes the chart type
        private Dictionary<IWizardPage, AddInvestigationWizardState> _wizardPageToStateMap;

        // the initial view model type that determines the  title and the available pages
        private InvestigationWizardType _wizardType;

        /// <summary>
        /// Used in ProceedLastPage to validate the chosen files and folders before a file/folder
        /// investigation is accepted.
        /// </summary>
        private readonly ITransferFilesService _uploadService; 

        #endregion members

        #region constructor
        /// <summary>
        /// Gets the is successful finish.
        /// </summary>
        /// <value>
        /// The is successful finish.
        /// </value>
        public bool IsSuccessfulFinish
        {
            get
            {
                // Becomes true only where the code sets SuccessfulFinish right before
                // OnWizardClose, in ProceedLastPage and in the scatter-event type handling.
                // Callers can use it to tell a completed run from a wizard that closed in any
                // other state.
                return this._wizardState == AddInvestigationWizardState.SuccessfulFinish;
            }

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AddInvestigationWizardViewModel"/> class.
        /// </summary>
        /// <param name="wizardType">Type of the wizard.</param>
        /// <param name="investigationService">The investigation service.</param>
        /// <param name="addUserWizardDataSource">The add user wizard data source.</param>
        public AddInvestigationWizardViewModel(InvestigationWizardType wizardType, 
                                               IInvestigationService investigationService,
                                               IEventAggregator eventAggregator,
                                               ILoggerFacade logger,
                                               IInvestigationDialogController investigationDialogController,
                                               AddInvestigationDataSource addUserWizardDataSource)
        {
            // The wizard type is stored first because InitFirstPage, called at the end of the
            // constructor, switches on it to decide which pages exist at the start.
            this._wizardType = wizardType;
            this._investigationService = investigationService;
            this._eventAggregator = eventAggregator;
            this._logger = logger;
            this._investigationDialogController = investigationDialogController;

            // The upload, data and configuration services are resolved from ServiceLocator rather
            // than passed in, so the locator must be set up before construction. The data and
            // configuration services are used only by the AS6100 nominal-voltage lookup.
            _uploadService = ServiceLocator.Current.GetInstance<ITransferFilesService>();

            // Every page receives this one object, so it must not be null. Wizard types that start
            // mid-way, such as AddRemoveParameters or AddChart, read SelectedComponents,
            // ChartType, ViewDisplayType and the time range from it straight away, so they rely on
            // a source the caller has already filled.
            this._addInvestigationWizardDataSource = addUserWizardDataSource ?? new AddInvestigationDataSource();

            this._dataService = ServiceLocator.Current.GetInstance<IDataService>();
            this._configurationService = ServiceLocator.Current.GetInstance<IConfigurationService>();

            this._dispatcher = Dispatcher.CurrentDispatcher; // we assume that the wizard will open in the UI thread.

            this._wizardPageToStateMap = new Dictionary<IWizardPage, AddInvestigationWizardState>();
            // Runs last because the pages it builds take the services and the shared data source
            // in their constructors. For the parameter wizard types it also starts an un-awaited
            // server request that later touches CurrentPage and VisualState.
            InitFirstPage();
        }
        #endregion constructor

        #region properties

        /// <summary>
        /// Gets the output investigation data.
        /// </summary>
        /// <returns></returns>
        public InvestigationDataSource GetInvestigationData()
        {
            // Template-based output can hold many views, one per template, feeder and event set,
            // built from the cached electrical maps. Otherwise a single view wrapping the charts
            // from CreateChartDataSourceList is returned. Both read only the shared data source,
            // so this should be called after the wizard has finished.
            InvestigationDataSource investigationDataSource = null;
            if (this._addInvestigationWizardDataSource.IsBasedOnTemplate()) // investigation based on template - create all the charts
            {
                investigationDataSource = CreateInvestigationDataSourceByTemplate();
            }
            else
            {
                investigationDataSource = CreateDefaultInvestigationDataSource();
            }
            return investigationDataSource;
        }

        /// <summary>
        /// Gets the output data view data.
        /// </summary>
        /// <value>
        /// The output data view data.
        /// </value>
        public IEnumerable<InvestigationViewDataSource> GetViewData()
        {
            // Produces the same views as GetInvestigationData but without an owning
            // InvestigationDataSource. Template views are created with a null parent, and the
            // single default view gets no ParentInvestigationDataSource, so the caller is left to
            // attach them to an existing investigation.
            List<InvestigationViewDataSource> result = null;
            if (this._addInvestigationWizardDataSource.IsBasedOnTemplate()) // view based on template - create the views
            {
                result = CreateInvestigationViewDataSourcesByTemplate();
            }
            else
            {
                List<ChartDataSourceBase> chartsContainer = CreateChartDataSourceList();
                // The view copies the display type, time range and resolution from the data
                // source. For the All time interval, these are the values
                // SendRequestForDataTimesIfNeeded wrote after the server replied.
                InvestigationViewDataSource data = new InvestigationViewDataSource(_addInvestigationWizardDataSource.ViewDisplayType, 
                    _addInvestigationWizardDataSource.StartTime, _addInvestigationWizardDataSource.EndTime, _addInvestigationWizardDataSource.Resolution);
                // The view is named after the description of the chosen chart type. Each chart
                // gets a back-reference to the view before the charts are added, so every chart
                // can reach its parent view.
                data.DisplayName = EnumHelper.Description(_addInvestigationWizardDataSource.ChartType);
                foreach (ChartDataSourceBase chart in chartsContainer)
                    chart.ParentViewDataSource = data;
                data.ChartsContainer.AddRange(chartsContainer);
                result = new List<InvestigationViewDataSource> { data };
            }
            return result;
        }

        public IEnumerable<ChartDataSourceBase> GetChartData()
        {
            // May return several charts for one choice. For example, HarmonicVectorChart yields
            // one chart per selected parameter per component, and ScatterEventsChart yields one
            // chart per component.
            return CreateChartDataSourceList();
        }

        public ChartDataSourceBase GetChartDataFromAddRemoveParamters()
        {
            // Unlike GetChartData, this merges all selected components into one chart through
            // CreateChartDataSource, whose case list differs slightly, for instance by handling
            // DurationMagnitudeChart with a GridChartDataSource.
            return CreateChartDataSource();
        }

        /// <summary>
        /// Gets the output data view data.
        /// </summary>
        /// <value>
        /// The output data view data.
        /// </value>
        public IEnumerable<Tuple<string, Guid>> GetSelectedComponents()
        {
            // Each tuple pairs a string with a component Guid. Item2 is the key used throughout
            // this class to look up parameters, electrical maps, feeders and events, and Item1 is
            // passed along to the chart and container constructors.
            return _addInvestigationWizardDataSource.SelectedComponents;
        }

        #endregion public properties

        #region public wizard implementation
        /// <summary>
        /// Gets a value indicating whether this instance is occurred on last page.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is on last page; otherwise, <c>false</c>.
        /// </value>
        public override bool IsOnLastPage
        {
            get
            {
                // The answer depends on both the state and the page type, not just the page index.
                // For example, in the file/folder flow the SelectFileFolderPageViewModel is the
                // last page, so Next goes to ProceedLastPage and closes the wizard instead of
                // stepping forward.
                switch (this._wizardState)
                {
                    case AddInvestigationWizardState.SelectDataSource:
                        // The data-source state can coincide with a file or FTP page only while
                        // MoveToPrevoiusPage is leaving that page, because it sets the state
                        // before the base class changes the page.
                        if (this.CurrentPage is SelectFileFolderPageViewModel || this.CurrentPage is SelectFTPFolderPageViewModel)
                            return true;
                        else
                            return false;
                    // No code in this class assigns these two states. If they are set, Next is
                    // always treated as a step to a further page.
                    case AddInvestigationWizardState.SelectTime:
                    case AddInvestigationWizardState.SelectChartDisplayType:
                        return false;
                    case AddInvestigationWizardState.WizardConfig:
                        // The components page counts as last only when adding components to an
                        // existing investigation. In the AddInvestigation flow, the time and
                        // chart-type pages still follow it.
                        if (this.CurrentPage is SelectParametersPageViewModel || this.CurrentPage is SelectedParameterXYViewModel ||
                            this.CurrentPage is SelectEventsTypePageViewModel || this.CurrentPage is DefineCustomScatterEventChartPageViewModel ||
                            this.CurrentPage is SelectIEEE1668TypePageViewModel || this.CurrentPage is SelectTemplatePageViewModel ||
                            this.CurrentPage is SelectFileFolderPageViewModel || this.CurrentPage is SelectFTPFolderPageViewModel ||
                            (this.CurrentPage is SelectComponentsPageViewModel && this._wizardType == InvestigationWizardType.AddComponentsToExistingInvestigation))
                            return true;
                        else
                            return false;
                    default:
                        // Reached for SuccessfulFinish and any other state, where the plain
                        // position in Pages decides.
                        return CurrentPageIndex == this.Pages.Count - 1;
                }
            }
        }

        /// <summary>
        /// Gets the name of the module.
        /// </summary>
        /// <value>
        /// The name of the module.
        /// </value>
        public override string ModuleName
        {
            get
            {
                return "InvestigationModule";
            }
        }

        /// <summary>
        /// checks if the current page is valid in order to allow the move to the next page command
        /// </summary>
        protected override bool CanMoveToNextPage
        {
            get
            {
                // While a server request shows a Notification, Next stays disabled. An Error
                // visual state does not block it, so the user can press Next again after a failed
                // validation or request.
                return CurrentPage != null && CurrentPage.IsValid() && this.VisualState != WizardVisualState.Notification && _canMoveToNextPageFlag;
            }
        }

        /// <summary>
        /// moves to the next page - if the last page, trigers the wizard finished event
        /// </summary>
        protected async override void MoveToNextPage()
        {
            // Clears any earlier error or notification before routing. Without this reset, a
            // leftover Notification state would make the CanMoveToNextPage checks below fail.
            VisualState = WizardVisualState.DEFAULT;

            try
            {
                // The data-source branch does not re-check CanMoveToNextPage here, while the three
                // configuration states do, before either stepping forward or finishing.
                switch (_wizardState)
                {
                    case AddInvestigationWizardState.SelectDataSource:
                        CreateWizardPagesAccordingDataSourceSelection();
                        break;

                    case AddInvestigationWizardState.WizardConfig:
                    case AddInvestigationWizardState.SelectTime:
                    case AddInvestigationWizardState.SelectChartDisplayType:
                        if (CanMoveToNextPage)
                        {
                            if (!IsOnLastPage)
                            {
                                // These three page types advance through their own handlers, which
                                // read the page's value or issue server requests. Every other page
                                // saves its data and moves to the page that was already appended
                                // after it.
                                if (CurrentPage is SelectTimeAndResolutionPageViewModel)
                                {
                                    SendRequestForDataTimesIfNeeded();
                                }
                                else if (CurrentPage is SelectChartDisplayTypePageViewModel)
                                {
                                    CreateWizardPagesAccordingChartDisplayTypeSelection();
                                }
                                else if (CurrentPage is SelectScatterEventChartTypePageViewModel)
                                {
                                    CreateWizardPagesAccordingScatterEventChartTypeSelection();
                                }
                                else
                                {
                                    // The order matters. The old page is marked Future and saves
                                    // into the shared data source before CurrentPage changes, and
                                    // the new page is marked Current only after it becomes
                                    // current. This relies on a page already existing at
                                    // CurrentPageIndex + 1.
                                    CurrentPage.PageLocation = WizardPageLocation.Future;
                                    CurrentPage.SaveData();

                                    // go to next page
                                    CurrentPage = Pages[CurrentPageIndex + 1];
                                    CurrentPage.PageLocation = WizardPageLocation.Current;
                                }
                            }
                            else
                            {
                                await ProceedLastPage();
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Saves the current page first, because GetAddtionalDataIfRequired and the builders read
        /// what it stored. Template-based runs then collect event data before the wizard closes, so
        /// the event views can be built later from EventsMap.
        /// </summary>
        private async Task ProceedLastPage()
        {
            CurrentPage.SaveData();
            await GetAddtionalDataIfRequired();

            // A file/folder run closes only if validation of the saved paths returns OK. Otherwise
            // the wizard stays open, showing the status description as an error.
            if (CurrentPage is SelectFileFolderPageViewModel)
            {
                VisualState = WizardVisualState.Notification;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ValidateFiles", "Validate files");

                // Runs synchronously, so the validating notification set just above is replaced by
                // the result before the UI can redraw.
                UploadFilesObject uploadFilesObject = _uploadService.ValidateFilesAndFolders(_addInvestigationWizardDataSource.FilesAndFoldersPathes, false, UploadMethodType.Automatic, true);
                if (uploadFilesObject.Status != PQZStatus.OK)
                {
                    VisualState = WizardVisualState.Error;
                    NotificationMessage = EnumHelper.Description(uploadFilesObject.Status);
                }
                else
                {
                    _wizardState = AddInvestigationWizardState.SuccessfulFinish;
                    OnWizardClose();
                }
            }
            else if (CurrentPage is SelectFTPFolderPageViewModel)
            {
                // The FTP settings are taken from the page and stored in the shared data source
                // before the wizard closes. Downloading itself is not done here, so the
                // notification text is shown only as the wizard closes.
                var currentPageVM = CurrentPage as SelectFTPFolderPageViewModel;
                VisualState = WizardVisualState.Notification;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_FTPDownloadingFilesMsg", "Downloading files...");
                _addInvestigationWizardDataSource.FTPConfigurations = currentPageVM.GetFTPConfigurations();
                _wizardState = AddInvestigationWizardState.SuccessfulFinish;
                OnWizardClose();
            }
            else
            {
                _wizardState = AddInvestigationWizardState.SuccessfulFinish;
                OnWizardClose();
            }
        }

        /// <summary>
        /// moves to the previous page
        /// </summary>
        protected override void MoveToPrevoiusPage()
        {
            // The data-source pages sit directly after page 0, so stepping back from them returns
            // to the data-source state, and the next Next runs
            // CreateWizardPagesAccordingDataSourceSelection again. Any other page stays in
            // WizardConfig. The state is set before the base call because IsOnLastPage reads it.
            if (CurrentPage is SelectFileFolderPageViewModel || CurrentPage is SelectComponentsPageViewModel || CurrentPage is SelectFTPFolderPageViewModel)
                this._wizardState = AddInvestigationWizardState.SelectDataSource;
            else
                this._wizardState = AddInvestigationWizardState.WizardConfig;
            base.MoveToPrevoiusPage();
        }

        /// <summary>
        /// cleans up the child pages' view models
        /// </summary>
        public override void CleanUp()
        {
            // Gives each page, including pages from abandoned branches that are still in Pages, a
            // chance to release its own resources.
            if (this.Pages == null)
                return;

            foreach (IWizardPage page in this.Pages)
            {
                page.CleanUp();
            }
        }
        #endregion


        #region private methods
        #region first page
        private void InitFirstPage()
        {
            // Builds the opening pages for each wizard type and sets the first page Current.
            // AddInvestigation starts in the SelectDataSource state, while every other type starts
            // directly in WizardConfig.
            switch (this._wizardType)
            {
                case InvestigationWizardType.AddInvestigation:
                    // Only page 0 exists at first; Next appends the rest according to the chosen
                    // data source. The selection handler clears pages after the current one
                    // whenever the user changes the choice.
                    this.WizardName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationWizard_AddInvestigationCaption", "Add new investigation");
                    var selectDataSourcePageVM = new SelectDataSourcePageViewModel(this._addInvestigationWizardDataSource);
                    selectDataSourcePageVM.SelectionChanged += SelectDataSourceProviderVM_SelectionChanged;
                    this.Pages.Add(selectDataSourcePageVM);
                    selectDataSourcePageVM.PageLocation = WizardPageLocation.Current;
                    selectDataSourcePageVM.PageType = PageStepType.First;
                    CurrentPage = selectDataSourcePageVM;
                    this._wizardState = AddInvestigationWizardState.SelectDataSource;
                    break;
                case InvestigationWizardType.AddView:
                    this.WizardName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationWizard_AddInvestigationViewCaption", "Add investigation view");
                    // Both pages are appended up front, and the chart-type page is initialised
                    // later by SendRequestForDataTimesIfNeeded, once the time range it depends on
                    // is known.
                    var selectTimeAndResolutionPageVM = new SelectTimeAndResolutionPageViewModel(this._addInvestigationWizardDataSource);
                    selectTimeAndResolutionPageVM.PageLocation = WizardPageLocation.Current;
                    selectTimeAndResolutionPageVM.PageType = PageStepType.First;
                    this.Pages.Add(selectTimeAndResolutionPageVM);

                    var viewChartDisplayTypePageVM = new SelectChartDisplayTypePageViewModel(this._addInvestigationWizardDataSource, this._wizardType, this._investigationService);
                    viewChartDisplayTypePageVM.SelectionChanged += SelectChartDisplayTypePageVM_SelectionChanged;
                    viewChartDisplayTypePageVM.PageLocation = WizardPageLocation.Future;
                    viewChartDisplayTypePageVM.PageType = PageStepType.Middle;
                    this.Pages.Add(viewChartDisplayTypePageVM);

                    CurrentPage = selectTimeAndResolutionPageVM;
                    this._wizardState = AddInvestigationWizardState.WizardConfig;
                    break;
                case InvestigationWizardType.AddChart:
                    this.WizardName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationWizard_AddInvestigationViewChartCaption", "Add  Chart");
                    // Here the chart-type page is the first page, so InitData runs immediately,
                    // using whatever time range and components the caller put into the data
                    // source.
                    var chartDisplayTypePageVM = new SelectChartDisplayTypePageViewModel(this._addInvestigationWizardDataSource, this._wizardType, this._investigationService);
                    chartDisplayTypePageVM.InitData();
                    chartDisplayTypePageVM.SelectionChanged += SelectChartDisplayTypePageVM_SelectionChanged;
                    chartDisplayTypePageVM.PageLocation = WizardPageLocation.Current;
                    chartDisplayTypePageVM.PageType = PageStepType.First;
                    this.Pages.Add(chartDisplayTypePageVM);
                    CurrentPage = chartDisplayTypePageVM;
                    this._wizardState = AddInvestigationWizardState.WizardConfig;
                    break;
                case InvestigationWizardType.AddRemoveParameters:
                    this.WizardName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationWizard_AddRemoveInvestigationViewChartParametersCaption", "Add/Remove parameters");
                    // The page is disabled until the parameter request completes.
                    // GetSelectedComponentsParametersAsyncCallback or GetRealTimeParametersAsync
                    // then restores the default visual state, refreshes the Next command, applies
                    // the default selection and enables the page.
                    var addRemoveParametersPageVM = new SelectParametersPageViewModel(this._addInvestigationWizardDataSource,
                        this._eventAggregator, this._investigationService, this._logger, this._investigationDialogController, false);
                    addRemoveParametersPageVM.Init();
                    addRemoveParametersPageVM.PageLocation = WizardPageLocation.Current;
                    addRemoveParametersPageVM.PageType = PageStepType.First;
                    this.Pages.Add(addRemoveParametersPageVM);
                    CurrentPage = addRemoveParametersPageVM;
                    this._wizardState = AddInvestigationWizardState.WizardConfig;
                    addRemoveParametersPageVM.IsEnabled = false;
                    // Not awaited: the constructor returns at once, and the request continues on
                    // the captured UI context, filling
                    // SelectedComponentsIDsWithAvailableParameters when the reply arrives.
                    GetSelectedParametersAsync();
                    break;
                case InvestigationWizardType.AddRemoveEventTypes:
                    // The event-type, scatter-type and components wizards each consist of one page
                    // marked Last, and all three leave WizardName unchanged. Event types and
                    // components finish through ProceedLastPage, while the scatter-type page is
                    // routed to its own handler by MoveToNextPage.
                    var eventsTypePageVM = new SelectEventsTypePageViewModel(this._addInvestigationWizardDataSource);
                    eventsTypePageVM.PageLocation = WizardPageLocation.Current;
                    eventsTypePageVM.PageType = PageStepType.Last;
                    this.Pages.Add(eventsTypePageVM);
                    CurrentPage = eventsTypePageVM;
                    this._wizardState = AddInvestigationWizardState.WizardConfig;
                    break;
                case InvestigationWizardType.ChangeScatterEventType:
                    var scatterEventChartTypePageVM = new SelectScatterEventChartTypePageViewModel(this._addInvestigationWizardDataSource);
                    scatterEventChartTypePageVM.PageLocation = WizardPageLocation.Current;
                    scatterEventChartTypePageVM.PageType = PageStepType.Last;
                    this.Pages.Add(scatterEventChartTypePageVM);
                    CurrentPage = scatterEventChartTypePageVM;
                    this._wizardState = AddInvestigationWizardState.WizardConfig;
                    break;
                case InvestigationWizardType.AddComponentsToExistingInvestigation:
                    var componentsPageVM = new SelectComponentsPageViewModel(this._addInvestigationWizardDataSource,
                        this._eventAggregator, this._investigationService, this._logger, this._investigationDialogController, _wizardType);
                    componentsPageVM.PageLocation = WizardPageLocation.Current;
                    componentsPageVM.PageType = PageStepType.Last;
                    this.Pages.Add(componentsPageVM);
                    CurrentPage = componentsPageVM;
                    this._wizardState = AddInvestigationWizardState.WizardConfig;
                    break;
                case InvestigationWizardType.SelectParameter:
                    this.WizardName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationWizard_SelectParameterCaption", "Select parameter");
                    // Set up like AddRemoveParameters, differing only in the last constructor
                    // argument and the caption, and equally disabled until the parameter reply
                    // arrives.
                    var selectParameterPageVM = new SelectParametersPageViewModel(this._addInvestigationWizardDataSource,
                        this._eventAggregator, this._investigationService, this._logger, this._investigationDialogController, true);
                    selectParameterPageVM.Init();
                    selectParameterPageVM.PageLocation = WizardPageLocation.Current;
                    selectParameterPageVM.PageType = PageStepType.First;
                    this.Pages.Add(selectParameterPageVM);
                    CurrentPage = selectParameterPageVM;
                    this._wizardState = AddInvestigationWizardState.WizardConfig;
                    selectParameterPageVM.IsEnabled = false;
                    GetSelectedParametersAsync();
                    break;
                default:
                    break;
            }
        }

        private void SelectDataSourceProviderVM_SelectionChanged(InvestigationDataSourceType value)
        {
            // Changing the data source on page 0 clears the pages after the current one, so they
            // are rebuilt for the new choice.
            ClearOldWizardPages(CurrentPageIndex);
        }

        private void CreateWizardPagesAccordingDataSourceSelection()
        {
            // The investigation name is copied on every Next. Pages are rebuilt only when the
            // chosen data source differs from the stored one. For example, choosing FileFolder,
            // going back and pressing Next again with FileFolder still selected jumps to the
            // existing file page at index 1.
            var selectDataSourcePageVM = CurrentPage as SelectDataSourcePageViewModel;
            if (selectDataSourcePageVM != null)
            {
                this._addInvestigationWizardDataSource.InvestigationName = selectDataSourcePageVM.InvestigationName;
                if (selectDataSourcePageVM.GetValue().Value != this._addInvestigationWizardDataSource.DataSource)
                {
                    this._addInvestigationWizardDataSource.DataSource = selectDataSourcePageVM.GetValue().Value;

                    // Clears everything after page 0 before the new branch appends its pages, so a
                    // switch from FileFolder to Component does not leave the file page behind.
                    ClearOldWizardPages(SELECT_DATASOURCE_PAGE_INDEX);

                    switch (this._addInvestigationWizardDataSource.DataSource)
                    {
                        case InvestigationDataSourceType.Component:
                            CreateWizardPagesAccordingComponentDataSource();
                            break;
                        case InvestigationDataSourceType.FileFolder:
                            CreateWizardPagesAccordingFileFolderDataSource();
                            break;
                        case InvestigationDataSourceType.FTPFolder:
                            CreateWizardPagesAccordingFTPFolderDataSource();
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    // Same-source path: the existing page at index 1 is reused as is. The state
                    // moves to WizardConfig so the next Next goes through the configuration branch
                    // of MoveToNextPage.
                    CurrentPage.PageLocation = WizardPageLocation.Future;

                    CurrentPage = Pages[FILEFOLDER_COMPONENTS_PAGE_INDEX];
                    CurrentPage.PageLocation = WizardPageLocation.Current;

                    this._wizardState = AddInvestigationWizardState.WizardConfig;
                }
            }
        }

        private void CreateWizardPagesAccordingComponentDataSource()
        {
            // The component flow appends three pages at once: components, time and resolution, and
            // chart type. Only the chart-type page gets a selection handler, because changing the
            // chart type is what reshapes the pages after it.
            var selectComponentsPageVM = new SelectComponentsPageViewModel(this._addInvestigationWizardDataSource,
                this._eventAggregator, this._investigationService, this._logger, this._investigationDialogController, _wizardType);
            selectComponentsPageVM.PageLocation = WizardPageLocation.Current;
            selectComponentsPageVM.PageType = PageStepType.Middle;
            this.Pages.Add(selectComponentsPageVM);


            var selectTimeAndResolutionPageVM = new SelectTimeAndResolutionPageViewModel(this._addInvestigationWizardDataSource);
            selectTimeAndResolutionPageVM.PageLocation = WizardPageLocation.Future;
            selectTimeAndResolutionPageVM.PageType = PageStepType.Middle;
            this.Pages.Add(selectTimeAndResolutionPageVM);

            var selectChartDisplayTypePageVM = new SelectChartDisplayTypePageViewModel(this._addInvestigationWizardDataSource, this._wizardType, this._investigationService);
            selectChartDisplayTypePageVM.SelectionChanged += SelectChartDisplayTypePageVM_SelectionChanged;
            selectChartDisplayTypePageVM.PageLocation = WizardPageLocation.Future;
            selectChartDisplayTypePageVM.PageType = PageStepType.Middle;
            this.Pages.Add(selectChartDisplayTypePageVM);

            // The data-source page is marked Future before the switch, matching the location order
            // used on every forward step.
            CurrentPage.PageLocation = WizardPageLocation.Future;
            CurrentPage = selectComponentsPageVM;

            this._wizardState = AddInvestigationWizardState.WizardConfig;
        }

        private void CreateWizardPagesAccordingFileFolderDataSource()
        {
            // The single file/folder page is marked Last, and IsOnLastPage accepts it in
            // WizardConfig, so the next Next validates the files in ProceedLastPage.
            var selectFileFolderPageVM = new SelectFileFolderPageViewModel(this._addInvestigationWizardDataSource,
                this._eventAggregator, this._investigationService, this._logger, this._investigationDialogController);
            selectFileFolderPageVM.PageLocation = WizardPageLocation.Current;
            selectFileFolderPageVM.PageType = PageStepType.Last;
            this.Pages.Add(selectFileFolderPageVM);

            CurrentPage.PageLocation = WizardPageLocation.Future;
            CurrentPage = selectFileFolderPageVM;

            this._wizardState = AddInvestigationWizardState.WizardConfig;
        }

        private void CreateWizardPagesAccordingFTPFolderDataSource()
        {
            // Built like the file/folder page. Finishing on it stores the FTP configurations from
            // the page in ProceedLastPage.
            var selectFTPFolderPageVM = new SelectFTPFolderPageViewModel(this._addInvestigationWizardDataSource,
                this._eventAggregator, this._investigationService, this._logger, this._investigationDialogController);
            selectFTPFolderPageVM.PageLocation = WizardPageLocation.Current;
            selectFTPFolderPageVM.PageType = PageStepType.Last;
            this.Pages.Add(selectFTPFolderPageVM);

            CurrentPage.PageLocation = WizardPageLocation.Future;
            CurrentPage = selectFTPFolderPageVM;

            this._wizardState = AddInvestigationWizardState.WizardConfig;
        }
        #endregion first page

        #region SelectChartDisplayTypePageVM
        private async void CreateWizardPagesAccordingChartDisplayTypeSelection()
        {
            // Called without await from MoveToNextPage, so the chart-type page stays current until
            // the awaited request completes and appends the next page. The chosen type is read
            // directly from the page instead of through SaveData.
            var selectchartDisplayTypePage = CurrentPage as SelectChartDisplayTypePageViewModel;
            if (selectchartDisplayTypePage != null)
            {
                this._addInvestigationWizardDataSource.ChartType = selectchartDisplayTypePage.GetValue().Value;

                // Pages after the chart-type page come from the previous choice, so they are
                // dropped before the branch for the new type appends its own.
                ClearOldWizardPages(this.CurrentPageIndex);

                switch (this._addInvestigationWizardDataSource.ChartType)
                {
                    // Measurement-parameter charts need the parameters available for the selected
                    // components over the chosen time range. The callback then appends a
                    // parameters page that is filtered by GetQuantityFilter for this chart type.
                    case ChartDisplayType.XYChart:
                    case ChartDisplayType.VswTHDChart:
                    case ChartDisplayType.HarmonicVectorChart:
                    case ChartDisplayType.HarmonicVectorConvertedChart:
                    case ChartDisplayType.StatisticsNormalBarChart:
                    case ChartDisplayType.StatisticsStackedBarChart:
                    case ChartDisplayType.ScatterChart:
                    case ChartDisplayType.DurationMagnitudeChart:
                    case ChartDisplayType.SpectrumChart:
                    
                        await GetSelectedComponentsParametersAsync();
                        break;
                    case ChartDisplayType.EventChart:
                        CreateWizardPagesAccordingEventChartDisplayTypeSelection();
                        break;
                    case ChartDisplayType.AlarmsChart:
                    case ChartDisplayType.EventsAndAlarmsChart:
                        // Alarm charts need no further input, so the wizard finishes right from
                        // the chart-type page, which is saved and then closed.
                        await ProceedLastPage();
                        break;
                    case ChartDisplayType.ScatterEventsChart:
                        CreateWizardPagesAccordingScatterEventChartDisplayTypeSelection();
                        break;
                    case ChartDisplayType.Template:
                        // Templates need the electrical map of each component before the template
                        // page can be built.
                        await CreateTemplatePage();
                        break;

                    case ChartDisplayType.AddEnergyMeasureChart:
                    case ChartDisplayType.EnergyMeasureChart:
                    case ChartDisplayType.EnergyMeasureChartForReport:
                    case ChartDisplayType.EnergyMeasureTableForReport:
                        // Energy charts use the real-time parameter list instead of the
                        // time-ranged one, and that path also ends by appending the parameters
                        // page.
                        await GetRealTimeParametersAsync();
                        break;
                    default:
                        break;
                }
            }

        }
        private void SelectChartDisplayTypePageVM_SelectionChanged(ChartDisplayType value)
        {
            // Any change of the chart-type selection drops the pages that were built for the old
            // type.
            ClearOldWizardPages(this.CurrentPageIndex);
        }

        private async Task CreateTemplatePage()
        {
            // The notification disables Next through CanMoveToNextPage until the reply arrives and
            // the visual state is reset or set to Error.
            VisualState = WizardVisualState.Notification;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

            var systemElectricalMapsStatus = await _investigationService.GetComponentsSystemElectricalMapAsync(_addInvestigationWizardDataSource.StartTime, _addInvestigationWizardDataSource.EndTime,
                _addInvestigationWizardDataSource.SelectedComponents, CancellationToken.None);
            try
            {
                // Failed servers and failed map containers are skipped one by one. As long as the
                // overall response is OK, the template page is still appended with whichever maps
                // parsed.
                if (systemElectricalMapsStatus.ResponseStatus == PQZStatus.OK)
                {
                    //store the system electrical maps
                    foreach (var serverData in systemElectricalMapsStatus.Response)
                    {

                        if (serverData.Status == PQZStatus.OK)
                        {
                            foreach (var systemElecticalMapContainer in serverData.Configuration)
                            {
                                if (systemElecticalMapContainer.Status == PQZStatus.OK)
                                {
                                    SystemElectricalMap systemElecticalMap = CommonInvestigationUtils.ParseElectricalMap(systemElecticalMapContainer);
                                    // The cache is keyed by the container key and overwritten on a
                                    // repeat request. CreateInvestigationDataSourceByTemplate
                                    // later looks it up by the component Guid, so only maps whose
                                    // key matches a selected component's Guid are used.
                                    this._addInvestigationWizardDataSource.SystemElecticalMapCash[systemElecticalMapContainer.Key] = systemElecticalMap;
                                }
                            }
                        }
                    }

                    // The template page is marked Last and is accepted by IsOnLastPage, so the
                    // next Next goes to ProceedLastPage, which gathers template events before
                    // closing.
                    var selectTemplatePageVM = new SelectTemplatePageViewModel(this._addInvestigationWizardDataSource, this._eventAggregator, this._investigationService, this._logger, this._investigationDialogController);
                    selectTemplatePageVM.PageLocation = WizardPageLocation.Current;
                    selectTemplatePageVM.PageType = PageStepType.Last;
                    this.Pages.Add(selectTemplatePageVM);
                    VisualState = WizardVisualState.DEFAULT;

                    CurrentPage.PageLocation = WizardPageLocation.Future;
                    CurrentPage = selectTemplatePageVM;

                    this._wizardState = AddInvestigationWizardState.WizardConfig;
                }
                else
                {
                    // On a non-OK response, no page is appended and the wizard stays on the
                    // chart-type page with the status description shown. Because Error does not
                    // block Next, pressing Next repeats the request.
                    VisualState = WizardVisualState.Error;
                    NotificationMessage = EnumHelper.Description((PQZStatus)systemElectricalMapsStatus.ResponseStatus);
                }
            }
            catch (Exception ex)
            {
                // A failure while parsing or building pages is logged and reported with the
                // description of PQZStatus.NONE.
                VisualState = WizardVisualState.Error;
                UILoggerUtils.LogException(ex, false);
                NotificationMessage = EnumHelper.Description(PQZStatus.NONE);
            }

        }
        #endregion SelectChartDisplayTypePageVM

        #region ScatterEventChartType

        private void CreateWizardPagesAccordingScatterEventChartDisplayTypeSelection()
        {
            // The scatter-type page is marked Last, but IsOnLastPage does not list its type, so
            // Next routes it to CreateWizardPagesAccordingScatterEventChartTypeSelection instead
            // of closing the wizard.
            var selectScatterEventChartTypePageVM = new SelectScatterEventChartTypePageViewModel(this._addInvestigationWizardDataSource);
            selectScatterEventChartTypePageVM.SelectionChanged += SelectScatterEventsTypePageVM_SelectionChanged;
            selectScatterEventChartTypePageVM.PageLocation = WizardPageLocation.Current;
            selectScatterEventChartTypePageVM.PageType = PageStepType.Last;
            this.Pages.Add(selectScatterEventChartTypePageVM);

            CurrentPage.PageLocation = WizardPageLocation.Future;
            CurrentPage = selectScatterEventChartTypePageVM;

            this._wizardState = AddInvestigationWizardState.WizardConfig;
        }

        private void SelectScatterEventsTypePageVM_SelectionChanged(ScatterEventChartTypeEnum value)
        {
            // Changing the scatter type drops any IEEE1668 or custom-definition page that was
            // appended for the previous choice.
            ClearOldWizardPages(this.CurrentPageIndex);
        }


        #endregion ScatterEventChartType

        #region EventChartpage
        private void CreateWizardPagesAccordingEventChartDisplayTypeSelection()
        {
            // The event-types page is marked Last and is accepted by IsOnLastPage, so the next
            // Next finishes through ProceedLastPage.
            var selectEventsTypePageVM = new SelectEventsTypePageViewModel(this._addInvestigationWizardDataSource);

            selectEventsTypePageVM.PageLocation = WizardPageLocation.Current;
            selectEventsTypePageVM.PageType = PageStepType.Last;
            this.Pages.Add(selectEventsTypePageVM);

            CurrentPage.PageLocation = WizardPageLocation.Future;
            CurrentPage = selectEventsTypePageVM;

            this._wizardState = AddInvestigationWizardState.WizardConfig;
        }
        #endregion EventChartpage

        #region ScatterEventChartTypePage

        private async void CreateWizardPagesAccordingScatterEventChartTypeSelection()
        {
            // Also called without await from MoveToNextPage. The four fixed types close at once;
            // AS6100 first resolves its voltage band from the server; IEEE1668 and
            // CustomDefinition append one more page and demote this page to Middle.
            var selectScatterEventChartTypePageVM = CurrentPage as SelectScatterEventChartTypePageViewModel;
            if (selectScatterEventChartTypePageVM != null)
            {
                this._addInvestigationWizardDataSource.ScatterEventChartType = selectScatterEventChartTypePageVM.GetValue().Value;

                switch (this._addInvestigationWizardDataSource.ScatterEventChartType)
                {
                    case ScatterEventChartTypeEnum.Unknown:
                    case ScatterEventChartTypeEnum.Disturbances:
                    case ScatterEventChartTypeEnum.Sags:
                    case ScatterEventChartTypeEnum.DisturbanceDirection:
                        _wizardState = AddInvestigationWizardState.SuccessfulFinish;
                        OnWizardClose();
                        break;
                    case ScatterEventChartTypeEnum.AS6100:                        
                        // AS6100 is replaced in the data source by a concrete band, or by the
                        // AllEvents fallback, before the wizard closes, so the chart settings
                        // never carry AS6100 itself.
                        await TryFillDataSourceWithAS6100ScatterEventType();
                        _wizardState = AddInvestigationWizardState.SuccessfulFinish;
                        OnWizardClose();
                        break;
                    case ScatterEventChartTypeEnum.IEEE1668:
                        // Unlike CustomDefinition, this branch does not clear later pages itself
                        // and relies on the selection handler having done so when the choice
                        // changed.
                        var selectIEEE1668ChartTypeVM = new SelectIEEE1668TypePageViewModel(this._addInvestigationWizardDataSource);
                        selectIEEE1668ChartTypeVM.PageLocation = WizardPageLocation.Current;
                        selectIEEE1668ChartTypeVM.PageType = PageStepType.Last;
                        this.Pages.Add(selectIEEE1668ChartTypeVM);

                        CurrentPage.PageLocation = WizardPageLocation.Future;
                        CurrentPage.PageType = PageStepType.Middle;
                        CurrentPage = selectIEEE1668ChartTypeVM;

                        this._wizardState = AddInvestigationWizardState.WizardConfig;
                        break;
                    case ScatterEventChartTypeEnum.CustomDefinition:
                        // Clears pages after the current one first, so repeated Next presses on an
                        // unchanged selection do not stack several definition pages.
                        ClearOldWizardPages(this.CurrentPageIndex);
                        var defineCustomScatterEventChartPageVM = new DefineCustomScatterEventChartPageViewModel(this._addInvestigationWizardDataSource);
                        defineCustomScatterEventChartPageVM.PageLocation = WizardPageLocation.Current;
                        defineCustomScatterEventChartPageVM.PageType = PageStepType.Last;
                        this.Pages.Add(defineCustomScatterEventChartPageVM);

                        CurrentPage.PageLocation = WizardPageLocation.Future;
                        CurrentPage.PageType = PageStepType.Middle;
                        CurrentPage = defineCustomScatterEventChartPageVM;

                        this._wizardState = AddInvestigationWizardState.WizardConfig;
                        break;
                    default:
                        break;
                }
            }

        }

        private async Task TryFillDataSourceWithAS6100ScatterEventType()
        {
            // The fallback is set first so that every early exit, including a failed request or a
            // missing nominal, leaves a usable chart type.
            this._addInvestigationWizardDataSource.ScatterEventChartType = ScatterEventChartTypeEnum.AllEvents; //Fallback default value
            try
            {
                // The same electrical-map request as CreateTemplatePage. Every OK container is
                // processed in turn, and each one that yields a nominal overwrites the chart type,
                // so the last such container decides the result.
                var respons1 = await _investigationService.GetComponentsSystemElectricalMapAsync(_addInvestigationWizardDataSource.StartTime, _addInvestigationWizardDataSource.EndTime,
                    _addInvestigationWizardDataSource.SelectedComponents, CancellationToken.None);
                if (respons1.ResponseStatus == PQZStatus.OK)
                {
                    foreach (var serverData in respons1.Response)
                    {
                        if (serverData.Status == PQZStatus.OK)
                        {
                            foreach (var systemElecticalMapContainer in serverData.Configuration)
                            {
                                if (systemElecticalMapContainer.Status == PQZStatus.OK)
                                {
                                    SystemElectricalMap map = CommonInvestigationUtils.ParseElectricalMap(systemElecticalMapContainer);

                                    List<uint> channelIds = null;
                                    // Only transient channels are considered. A map without them
                                    // keeps the current chart type and sets only the status-bar
                                    // message.
                                    if (map.TryGetChannelsByType(ChannelTypeEnum.Transient, out channelIds))
                                    {
                                        var tagDictionary = map.GetChannelToTagMap();

                                        // The preferred channel is the first transient channel
                                        // tagged VL1, VL2 or VL3, which marks the nominal as
                                        // line-to-line. If none is tagged that way, the first
                                        // transient channel is used and lineToNeutral stays true.
                                        uint? selectedChannelID = null;
                                        bool lineToNeutral = true;
                                        foreach (var channelId in channelIds)
                                        {
                                            TagConfigEnum tag;
                                            // A channel missing from the tag map leaves tag at its
                                            // enum default, so it matches none of the three
                                            // transient tags.
                                            tagDictionary.TryGetValue(channelId, out tag);
                                            if (tag == TagConfigEnum.VL1_Transient || tag == TagConfigEnum.VL2_Transient || tag == TagConfigEnum.VL3_Transient)
                                            {
                                                selectedChannelID = channelId;
                                                lineToNeutral = false;
                                                break;
                                            }
                                        }
                                        if (selectedChannelID == null)
                                        {
                                            selectedChannelID = channelIds.FirstOrDefault();
                                        }
                                            
                                        if (selectedChannelID != null)
                                        {
                                            // The nominal request always uses the first selected
                                            // component and the first server URL, whichever map
                                            // container is currently being processed.
                                            Guid compononetID = this._addInvestigationWizardDataSource.SelectedComponents.FirstOrDefault().Item2;
                                            string serverUrl = this._addInvestigationWizardDataSource.GetSelectedServersURLs().FirstOrDefault();
                                            ServerCompositeKey serverCompositKey = this._dataService.GetRootServerByURL(serverUrl).GetServerCompositeKey();
                                            // Asks only for the standard nominal configuration of
                                            // the chosen channel, which is why the loop below
                                            // compares parameter codes against STD_NOMINAL.
                                            ChannelConfiguration configRef = new ChannelConfiguration(StandardConfigurationEnum.STD_NOMINAL, FENROBEXType.Client, selectedChannelID.Value);
                                            var respons2 = await this._configurationService.GetInstantConfigurations(serverCompositKey, compononetID, new List<ChannelConfiguration> { configRef });
                                            if (respons2.ResponseStatus == PQZStatus.OK)
                                            {
                                                ConfigurationParameterAndValueContainer nominalConfig = respons2.Response;
                                                if (nominalConfig != null)
                                                {
                                                    double? nominal = null;
                                                    // If several items carry the nominal code, the last
                                                    // one wins. The value is cast to
                                                    // FENROBEXValue<double>, and any other value type
                                                    // throws into the catch below.
                                                    foreach (var item in nominalConfig.GetAllConfigurationsParameterAndValues())
                                                    {
                                                        if (item.ConfigurationParameter.ParameterCode == StandardConfigurationEnum.STD_NOMINAL.ToString())
                                                        {
                                                            nominal = ((FENROBEXValue<double>)item.ConfigurationValue).Value;
                                                        }
                                                    }
                                                    // A line-to-neutral nominal is converted to
                                                    // line-to-line before the bands are compared. For
                                                    // example, 230 becomes about 398.4 and falls below
                                                    // 1000, while 6350 becomes about 10998.5, which
                                                    // selects EventsBelow1000V.
                                                    if (nominal.HasValue)
                                                    {
                                                        //if line to neutral, the nominal value should be multiply by Sqrt(3)
                                                        if (lineToNeutral)
                                                            nominal = nominal * Math.Sqrt(3);

                                                        // The bands are half-open: values below 1000 map to
                                                        // AllEvents, [1000, 11000) to EventsBelow1000V,
                                                        // [11000, 22000) to EventsBetween1000V11000V,
                                                        // [22000, 66000) to EventsBetween11000V22000V, and
                                                        // 66000 or more to EventAbove66000V. A line-to-line
                                                        // nominal of exactly 11000 therefore gives
                                                        // EventsBetween1000V11000V.
                                                        if (nominal < 1000)
                                                        {
                                                            this._addInvestigationWizardDataSource.ScatterEventChartType = ScatterEventChartTypeEnum.AllEvents;
                                                        }
                                                        else if (nominal >= 1000 && nominal < 11000)
                                                        {
                                                            this._addInvestigationWizardDataSource.ScatterEventChartType = ScatterEventChartTypeEnum.EventsBelow1000V;
                                                        }
                                                        else if (nominal >= 11000 && nominal < 22000)
                                                        {
                                                            this._addInvestigationWizardDataSource.ScatterEventChartType = ScatterEventChartTypeEnum.EventsBetween1000V11000V;
                                                        }
                                                        else if (nominal >= 22000 && nominal < 66000)
                                                        {
                                                            this._addInvestigationWizardDataSource.ScatterEventChartType = ScatterEventChartTypeEnum.EventsBetween11000V22000V;
                                                        }
                                                        else if (nominal >= 66000)
                                                        {
                                                            this._addInvestigationWizardDataSource.ScatterEventChartType = ScatterEventChartTypeEnum.EventAbove66000V;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The status-bar message stored here is later copied
                                                        // into each scatter-events chart by
                                                        // CreateChartDataSourceList, while the chart type
                                                        // keeps its earlier value.
                                                        this._addInvestigationWizardDataSource.ErrorMessageInStatusBar = TranslationManager.Instance.TranslateOrSetDefault("Common_ScatterEventAS6100_NoNominalMessage",
                                                            "Could not retrieve nominal, selected chart is under 1kV by default.");
                                                    }
                                                }
                                                
                                            }
                                            else
                                            {
                                                // A failed configuration request quietly falls back
                                                // to AllEvents and, unlike the other failure paths,
                                                // sets no status-bar message.
                                                this._addInvestigationWizardDataSource.ScatterEventChartType = ScatterEventChartTypeEnum.AllEvents;
                                            }
                                        }
                                        else
                                        {
                                            this._addInvestigationWizardDataSource.ErrorMessageInStatusBar = TranslationManager.Instance.TranslateOrSetDefault("Common_ScatterEventAS6100_NoNominalMessage",
                                                "Could not retrieve nominal, selected chart is under 1kV by default.");
                                        }
                                    }
                                    else
                                    {
                                        this._addInvestigationWizardDataSource.ErrorMessageInStatusBar = TranslationManager.Instance.TranslateOrSetDefault("Common_ScatterEventAS6100_NoNominalMessage",
                                            "Could not retrieve nominal, selected chart is under 1kV by default.");
                                    }
                                       
                                }
                                else
                                {
                                    this._addInvestigationWizardDataSource.ErrorMessageInStatusBar = TranslationManager.Instance.TranslateOrSetDefault("Common_ScatterEventAS6100_NoNominalMessage",
                                            "Could not retrieve nominal, selected chart is under 1kV by default.");
                                }
                            }
                        }
                    }

                }
                else
                {
                    this._addInvestigationWizardDataSource.ErrorMessageInStatusBar = TranslationManager.Instance.TranslateOrSetDefault("Common_ScatterEventAS6100_NoNominalMessage",
                        "Could not retrieve nominal, selected chart is under 1kV by default.");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed server lookup or value cast, resets the type
                // to AllEvents without setting a status-bar message.
                this._addInvestigationWizardDataSource.ScatterEventChartType = ScatterEventChartTypeEnum.AllEvents; //Fallback default value
            }

        }
        #endregion ScatterEventChartTypePage


        #region ParametersPage

        private async void GetSelectedParametersAsync()
        {
            // An RT chart view takes its parameter list from the real-time supported parameters.
            // Every other view uses the parameters recorded for the selected components between
            // StartTime and EndTime.
            if (this._addInvestigationWizardDataSource.ViewDisplayType == ViewDisplayType.RTChart) // RT_VIEW
            {
                await GetRealTimeParametersAsync();
            }
            else
            {
                await GetSelectedComponentsParametersAsync();
            }
        }

        private async Task GetSelectedComponentsParametersAsync()
        {
            // The notification keeps Next disabled while the request runs. The callback clears it
            // or replaces the current page.
            VisualState = WizardVisualState.Notification;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

            var parameters = await _investigationService.GetComponentsParametersAsync(_addInvestigationWizardDataSource.StartTime, _addInvestigationWizardDataSource.EndTime, _addInvestigationWizardDataSource.SelectedComponents);

            // ChartType is read after the await, so a chart type stored in the meantime is the one
            // used for the energy check and the quantity filter.
            GetSelectedComponentsParametersAsyncCallback(parameters, this._addInvestigationWizardDataSource.ChartType);

        }

        private void GetSelectedComponentsParametersAsyncCallback(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>>>> parameters, ChartDisplayType chartType)
        {
            // Turns the per-server replies into a map from component Guid to its available
            // parameters. That map is then either shown on the existing parameters page or used to
            // build a new one.
            try
            {
                // The dictionary is stored even when it is empty, for example when parameters is
                // null, so a stale map from an earlier request is always replaced.
                Dictionary<Guid, ComponentAvailableParametersContainer> componentsAvailableParameters = new Dictionary<Guid, ComponentAvailableParametersContainer>();
                AvailableParameterQuantityFilter availableParameterQuantityFilter = GetQuantityFilter();
                bool isEnergyChart = false;
                // Energy chart types are flagged so each ComponentAvailableParametersContainer is
                // built in energy mode. This matters when the wizard opens pre-filled with an
                // energy chart type, because the chart-type page sends those types to the
                // real-time path instead.
                if (chartType == ChartDisplayType.AddEnergyMeasureChart || chartType == ChartDisplayType.EnergyMeasureChart || chartType == ChartDisplayType.EnergyMeasureChartForReport ||
                    chartType == ChartDisplayType.EnergyMeasureTableForReport)
                {
                    isEnergyChart = true;
                }

                try
                {
                    if (parameters != null)
                    {
                        // No status is checked here: each component's status is passed into its
                        // container, unlike the real-time path, which skips non-OK entries.
                        foreach (var serverResponse in parameters)
                            foreach (var keyAndconfig in serverResponse.Configuration)
                            {
                                ComponentAvailableParametersContainer componentAvailableParameterContainer = new ComponentAvailableParametersContainer(keyAndconfig.Key.Item1, keyAndconfig.Key.Item2,
                                        keyAndconfig.Status, keyAndconfig.Configuration, isEnergyChart, availableParameterQuantityFilter);
                                // Add throws on a Guid that is already present. The inner catch
                                // ends the loop there, so components after a duplicate are left
                                // out, while those already added are still stored below.
                                componentsAvailableParameters.Add(keyAndconfig.Key.Item2, componentAvailableParameterContainer);
                            }
                    }
                } catch (Exception ex)
                {

                }
                this._addInvestigationWizardDataSource.SelectedComponentsIDsWithAvailableParameters = componentsAvailableParameters;

                // Both parameter wizard types already show a parameters page, so this branch only
                // updates it: it restores the visual state, refreshes the Next caption and
                // command, applies the default selection and enables the page.
                if (this._wizardType == InvestigationWizardType.AddRemoveParameters || this._wizardType == InvestigationWizardType.SelectParameter)
                {
                    VisualState = WizardVisualState.DEFAULT;

                    //update finish button caption
                    this.RaisePropertyChanged("NextButtonCaption");

                    base.MoveNextCommand.Refresh();
                    SelectParametersPageViewModel selectParametersPageVM = CurrentPage as SelectParametersPageViewModel;
                    if (selectParametersPageVM != null)
                    {
                        selectParametersPageVM.SetDefaultTreeSelection();
                        selectParametersPageVM.NotifySelectParametersWorkspaceParametersArrived();
                        selectParametersPageVM.IsEnabled = true;
                    }
                }
                else
                {
                    // In every other flow, the reply leads to a new parameters page appended after
                    // the current one.
                    InitSelectParametersPage();
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// gets the real time supported parameters of the selected investigation series' components - CR 5440
        /// </summary>
        /// <returns></returns>
        private async Task GetRealTimeParametersAsync()
        {
            VisualState = WizardVisualState.Notification;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

            // The request is limited to the selected components, with no time range, because
            // real-time support does not depend on the chosen interval.
            var parameters = await _investigationService.GetRealTimeSupportedParameters(this._addInvestigationWizardDataSource.SelectedComponents, cancellationTokenSource.Token);

            try
            {
                Dictionary<Guid, ComponentAvailableParametersContainer> componentsAvailableParameters = new Dictionary<Guid, ComponentAvailableParametersContainer>();
                AvailableParameterQuantityFilter availableParameterQuantityFilter = GetQuantityFilter();
                // Only OK entries are kept, checked at the response, server and component level. A
                // non-OK overall response still stores an empty dictionary and continues.
                if (parameters.ResponseStatus == PQZStatus.OK)
                {
                    foreach (var response in parameters.Response)
                    {
                        if (response.Status == PQZStatus.OK)
                        {
                            foreach (var keyAndconfig in response.Configuration)
                            {
                                if (keyAndconfig.Status == PQZStatus.OK)
                                {
                                    // A configuration of another type makes the cast null, and the
                                    // next access throws into the catch below. That logs the
                                    // error, and the dictionary is then not stored.
                                    ComponentConfigurationParameterAndValueContainer config = keyAndconfig.Configuration as ComponentConfigurationParameterAndValueContainer;

                                    ChartDisplayType chartDisplayType = this._addInvestigationWizardDataSource.ChartType;
                                    // Always true here, since real-time parameters reach this
                                    // method only for energy charts or RT views.
                                    bool isEnergyChart = true;
                                    ComponentAvailableParametersContainer componentAvailableParameterContainer = new ComponentAvailableParametersContainer(response.Key, keyAndconfig.Key,
                                        keyAndconfig.Status, config.ConfigurationsContainer, isEnergyChart, availableParameterQuantityFilter);
                                    componentsAvailableParameters.Add(keyAndconfig.Key, componentAvailableParameterContainer);
                                }
                            }
                        }
                    }
                }
                this._addInvestigationWizardDataSource.SelectedComponentsIDsWithAvailableParameters = componentsAvailableParameters;

                // Only AddRemoveParameters takes the update-in-place branch here. Every other
                // wizard type, SelectParameter included, goes to InitSelectParametersPage.
                if (this._wizardType == InvestigationWizardType.AddRemoveParameters)
                {
                    VisualState = WizardVisualState.DEFAULT;

                    //update finish button caption
                    this.RaisePropertyChanged("NextButtonCaption");

                    base.MoveNextCommand.Refresh();
                    SelectParametersPageViewModel selectParametersPageVM = CurrentPage as SelectParametersPageViewModel;
                    if (selectParametersPageVM != null)
                    {
                        selectParametersPageVM.SetDefaultTreeSelection();
                        selectParametersPageVM.NotifySelectParametersWorkspaceParametersArrived();
                        selectParametersPageVM.IsEnabled = true;
                    }
                }
                else
                {
                    InitSelectParametersPage();
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
        #endregion ParametersPage

        #region InvestigationDataSource

        #region CreateInvestigationDataSourceByTemplate

        private InvestigationDataSource CreateInvestigationDataSourceByTemplate()
        {
            // Builds one investigation that holds a view for each selected component, feeder and
            // template, plus optional event views. Components without a cached electrical map
            // contribute nothing.
            InvestigationDataSource investigationDataSource = new InvestigationDataSource(_addInvestigationWizardDataSource.SelectedComponents);
            investigationDataSource.DisplayName = this._addInvestigationWizardDataSource.InvestigationName;
            PQZDateTime startTime = _addInvestigationWizardDataSource.StartTime;
            PQZDateTime endTime = _addInvestigationWizardDataSource.EndTime;

            try
            {
                List<TemplateBase> templateByComponentList;
                SystemElectricalMap systemElectricalMap;
                foreach (var selectedComponent in _addInvestigationWizardDataSource.SelectedComponents)
                {
                    templateByComponentList = null;
                    if (this._addInvestigationWizardDataSource.SystemElecticalMapCash.TryGetValue(selectedComponent.Item2, out systemElectricalMap))
                    {
                        HashSet<uint> system_Electrical_Map_Feeders = new HashSet<uint>(systemElectricalMap.GetAvailableFeeders());

                        foreach (uint currFeeder in systemElectricalMap.GetAvailableFeeders())
                        {
                            // A feeder yields views only if it has a template list for the
                            // (component Guid, feeder) key and appears among the component's
                            // selected feeders. For example, with feeders 1 and 2 both selected
                            // but templates only for feeder 1, only feeder 1 produces views.
                            if (this._addInvestigationWizardDataSource.SelectedComponentToTemplateMap.TryGetValue(new Tuple<Guid, uint>(selectedComponent.Item2, currFeeder), out templateByComponentList) &&
                                this._addInvestigationWizardDataSource.SelectedComponentFeederIds.ContainsKey(selectedComponent.Item2) &&
                                this._addInvestigationWizardDataSource.SelectedComponentFeederIds[selectedComponent.Item2].Contains(currFeeder))
                            {
                                foreach (TemplateBase template in templateByComponentList)
                                {
                                    // Looked up for each template but keyed only by component, so
                                    // the same feeder events serve every template of that feeder.
                                    Dictionary<uint, List<PQEvent>> eventsByFeeder = null;
                                    _addInvestigationWizardDataSource.EventsMap.TryGetValue(selectedComponent.Item2, out eventsByFeeder);

                                    if (this._addInvestigationWizardDataSource == null || this._addInvestigationWizardDataSource.SelectedComponentFeederIds == null || (!this._addInvestigationWizardDataSource.SelectedComponentFeederIds.ContainsKey(selectedComponent.Item2) || this._addInvestigationWizardDataSource.SelectedComponentFeederIds[selectedComponent.Item2].Contains(currFeeder)))
                                    {
                                        TopologyEnum topology = default(TopologyEnum);
                                        // A feeder whose topology is not known in the map is
                                        // skipped entirely, event views included.
                                        if (systemElectricalMap.TryGetTopologyByFeeder(currFeeder, out topology))
                                        {
                                            TemplateTopologyEnum templateTopology = TemplateTopologyUtility.ConvertToTemplateTopologyEnum(topology);
                                            TemplateTopologyContainer charts = template.GetCharts(templateTopology);
                                            InvestigationViewDataSource templateInvestigationViewDataSource = null;
                                            // Each view is wrapped separately, so one failing
                                            // feeder is logged and the remaining feeders and
                                            // templates are still built. The event step below runs
                                            // even after a failure here.
                                            try
                                            {
                                                templateInvestigationViewDataSource = MeasurementParametersChartUtils.CreateDataSourceFromFeeder(investigationDataSource, startTime, endTime,
                    selectedComponent, systemElectricalMap, currFeeder, templateTopology, charts, null);
                                                // Two templates on one feeder would otherwise share
                                                // the name produced from the feeder, so the template
                                                // name is prefixed.
                                                templateInvestigationViewDataSource.DisplayName = template.Name + " " + templateInvestigationViewDataSource.DisplayName;
                                                investigationDataSource.ViewDataSources.Add(templateInvestigationViewDataSource);
                                            }
                                            catch (Exception ex)
                                            {
                                                UILoggerUtils.LogException(ex, false);
                                            }

                                            List<PQEvent> eventsByFeederList;
                                            //add event view if required - CR 5090
                                            if (eventsByFeeder != null && eventsByFeeder.TryGetValue(currFeeder, out eventsByFeederList))
                                            {
                                                List<InvestigationViewDataSource> viewDataSources = new List<InvestigationViewDataSource>();
                                                // The event step sits inside the template loop, so
                                                // it runs once per template of the feeder. The views
                                                // are collected in a local list first, and each gets
                                                // its parent investigation as it is added.
                                                MeasurementParametersChartUtils.AddViewByEventsIfRequiered(ref viewDataSources, selectedComponent.Item1, selectedComponent.Item2, systemElectricalMap, currFeeder, eventsByFeederList,
                this._addInvestigationWizardDataSource.SupportedParameters);
                                                foreach (InvestigationViewDataSource view in viewDataSources)
                                                {
                                                    investigationDataSource.ViewDataSources.Add(view);
                                                    view.ParentInvestigationDataSource = investigationDataSource;
                                                }
                                                
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            return investigationDataSource;
        }
        #endregion CreateInvestigationDataSourceByTemplate

        #region GetInvestigationViewDataSourcesByTemplate

        private List<InvestigationViewDataSource> CreateInvestigationViewDataSourcesByTemplate()
        {
            // Applies the same component, feeder, template and topology filters as
            // CreateInvestigationDataSourceByTemplate, but builds parentless views for adding to
            // an existing investigation.
            List<InvestigationViewDataSource> result = new List<InvestigationViewDataSource>();

            try
            {
                List<TemplateBase> templateByComponentList;
                SystemElectricalMap systemElectricalMap;
                foreach (var selectedComponent in _addInvestigationWizardDataSource.SelectedComponents)
                {
                    templateByComponentList = null;
                    if (this._addInvestigationWizardDataSource.SystemElecticalMapCash.TryGetValue(selectedComponent.Item2, out systemElectricalMap))
                    {
                        foreach (uint currFeeder in systemElectricalMap.GetAvailableFeeders())
                        {
                            if (this._addInvestigationWizardDataSource.SelectedComponentToTemplateMap.TryGetValue(new Tuple<Guid, uint>(selectedComponent.Item2, currFeeder), out templateByComponentList) &&
                                this._addInvestigationWizardDataSource.SelectedComponentFeederIds.ContainsKey(selectedComponent.Item2) &&
                                this._addInvestigationWizardDataSource.SelectedComponentFeederIds[selectedComponent.Item2].Contains(currFeeder))
                            {
                                foreach (TemplateBase template in templateByComponentList)
                                {
                                    Dictionary<uint, List<PQEvent>> eventsByFeeder = null;
                                    _addInvestigationWizardDataSource.EventsMap.TryGetValue(selectedComponent.Item2, out eventsByFeeder);

                                    TopologyEnum topology = default(TopologyEnum);
                                    if (systemElectricalMap.TryGetTopologyByFeeder(currFeeder, out topology))
                                    {
                                        TemplateTopologyEnum templateTopology = TemplateTopologyUtility.ConvertToTemplateTopologyEnum(topology);
                                        TemplateTopologyContainer charts = template.GetCharts(templateTopology);
                                        InvestigationViewDataSource templateInvestigationViewDataSource = null;
                                        try
                                        {
                                            // A null parent is passed here, whereas the
                                            // investigation variant passes the investigation being
                                            // built.
                                            templateInvestigationViewDataSource = MeasurementParametersChartUtils.CreateDataSourceFromFeeder(null, _addInvestigationWizardDataSource.StartTime, _addInvestigationWizardDataSource.EndTime,
                selectedComponent, systemElectricalMap, currFeeder, templateTopology, charts, null);
                                            templateInvestigationViewDataSource.DisplayName = template.Name + " " + templateInvestigationViewDataSource.DisplayName;
                                            result.Add(templateInvestigationViewDataSource);
                                        }
                                        catch (Exception ex)
                                        {
                                            UILoggerUtils.LogException(ex, false);
                                        }

                                        List<PQEvent> eventsByFeederList;
                                        //add event view if required - CR 5090
                                        if (eventsByFeeder != null && eventsByFeeder.TryGetValue(currFeeder, out eventsByFeederList))
                                        {
                                            // Event views are appended straight into the result
                                            // list by reference and receive no parent
                                            // investigation.
                                            MeasurementParametersChartUtils.AddViewByEventsIfRequiered(ref result, selectedComponent.Item1, selectedComponent.Item2, systemElectricalMap, currFeeder, eventsByFeederList,
                this._addInvestigationWizardDataSource.SupportedParameters);
                                        }
                                    }
                                }
                            }                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            return result;
        }
        #endregion CreateInvestigationViewDataSourcesByTemplate

        #region GetAddtionalDataIfRequired
        private async void SendRequestForDataTimesIfNeeded()
        {
            // Captures the time page before CurrentPage moves on, because its interval type is
            // read after the switch.
            var currentPageVM = CurrentPage as SelectTimeAndResolutionPageViewModel;
            CurrentPage.PageLocation = WizardPageLocation.Future;
            CurrentPage.SaveData();

            // go to next page
            CurrentPage = Pages[CurrentPageIndex + 1];
            CurrentPage.PageLocation = WizardPageLocation.Current;

            // The chart-type page is initialised here, at the moment it becomes current, so that
            // it sees the time range the time page just saved.
            if (CurrentPage as SelectChartDisplayTypePageViewModel != null)
            {
                (CurrentPage as SelectChartDisplayTypePageViewModel).InitData();
            }

            // Not awaited by MoveToNextPage, so the user is already on the next page while this
            // request runs. When it returns, StartTime, EndTime and Resolution saved by the time
            // page are overwritten.
            if (currentPageVM.SelectedTimeIntervalType == TimeIntervalType.All)
            {
                var startEndTimeStatus = await _investigationService.GetComponentsDataStartEndTimeAsync(this._addInvestigationWizardDataSource.SelectedComponents, CancellationToken.None);

                if (startEndTimeStatus.ResponseStatus == PQZStatus.OK && startEndTimeStatus.Response != null)
                {
                    this._addInvestigationWizardDataSource.StartTime = startEndTimeStatus.Response.Item1;
                    this._addInvestigationWizardDataSource.EndTime = startEndTimeStatus.Response.Item2;
                    // A zero-length range is widened to one second so the resolution below is not
                    // zero.
                    PQZTimeSpan timeRange = this._addInvestigationWizardDataSource.EndTime - this._addInvestigationWizardDataSource.StartTime;

                    // CR 4571 - If the user selects the entire data, One point is not enough for presenting the user something//
                    if (timeRange == PQZTimeSpan.Zero)
                        timeRange = PQZTimeSpan.FromSeconds(1);

                    // Resolution is the range divided by the wished number of points. For example,
                    // one day is 86400 seconds, and a limit of 1000 would give an 86.4-second
                    // interval.
                    int seriesLimit = Globals.GetWishedNumOfPoints();
                    double resolutionityInSeconds = timeRange.TotalSeconds / seriesLimit;
                    this._addInvestigationWizardDataSource.Resolution = new SyncInterval(resolutionityInSeconds); // StartEndTimeData in UTC time
                }
            }

        }

        /// <summary>
        /// if template is selected - retrieves events neede for the template
        /// </summary>
        /// <returns></returns>
        private async Task GetAddtionalDataIfRequired()
        {
            // Only template-based runs need events. All event classes used by any template are
            // merged into one set, so the server is asked once for the union.
            if (_addInvestigationWizardDataSource.IsBasedOnTemplate())
            {
                HashSet<EventClass> events = new HashSet<EventClass>();
                // This covers every (component, feeder) entry in the template map, including
                // feeders the user did not select.
                foreach (var templateByComponent in _addInvestigationWizardDataSource.SelectedComponentToTemplateMap)
                {
                    foreach (TemplateBase template in templateByComponent.Value)
                    {
                        foreach (EventClass eventClass in template.GetAllEvents())
                        {
                            events.Add(eventClass);
                        }
                    }
                }
                // No request is sent when the templates need no events, and EventsMap is left as
                // it was.
                if (events.Count > 0)
                {
                    VisualState = WizardVisualState.Notification;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                    var eventsMapStatus = await _investigationService.GetEvents(_addInvestigationWizardDataSource.SelectedComponents, _addInvestigationWizardDataSource.SystemElecticalMapCash,
                        _addInvestigationWizardDataSource.StartTime, _addInvestigationWizardDataSource.EndTime, events);
                    // The default visual state is restored whatever the outcome. On a non-OK
                    // status EventsMap is left unchanged, so the template views are built without
                    // event views.
                    VisualState = WizardVisualState.DEFAULT;
                    if (eventsMapStatus.ResponseStatus == PQZStatus.OK)
                    {
                        foreach (var item in eventsMapStatus.Response)
                        {
                            // Each reply item replaces the component's feeder-to-events map, which
                            // the template builders read by component Guid.
                            _addInvestigationWizardDataSource.EventsMap[item.Item1] = item.Item2;
                        }
                    }

                }
            }
        }
        #endregion GetAddtionalDataIfRequired

        #region CreateDataSourceListFromChart
        private InvestigationDataSource CreateDefaultInvestigationDataSource()
        {
            // Builds the non-template output: one view holding the charts from
            // CreateChartDataSourceList. It links charts to the view and the view to the new
            // investigation, named after the wizard's investigation name.
            InvestigationDataSource investigationDataSource;
            List<ChartDataSourceBase> chartDataSourceList = CreateChartDataSourceList();

            InvestigationViewDataSource viewData = new InvestigationViewDataSource(_addInvestigationWizardDataSource.ViewDisplayType,
                _addInvestigationWizardDataSource.StartTime, _addInvestigationWizardDataSource.EndTime, _addInvestigationWizardDataSource.Resolution);
            viewData.DisplayName = EnumHelper.Description(_addInvestigationWizardDataSource.ChartType);
            foreach (ChartDataSourceBase chart in chartDataSourceList)
                chart.ParentViewDataSource = viewData;
            viewData.ChartsContainer.AddRange(chartDataSourceList);

            investigationDataSource = new InvestigationDataSource(_addInvestigationWizardDataSource.SelectedComponents);
            investigationDataSource.DisplayName = this._addInvestigationWizardDataSource.InvestigationName;
            viewData.ParentInvestigationDataSource = investigationDataSource;
            investigationDataSource.ViewDataSources.Add(viewData);
            

            return investigationDataSource;
        }

        private AvailableParameterQuantityFilter GetQuantityFilter()
        {
            // Restricts which parameters the parameters page offers for the chosen chart type, and
            // is read at reply time by both parameter paths. For example, a SpectrumChart shows
            // only spectrum parameters, while types without a case get All.
            AvailableParameterQuantityFilter availableParameterQuantityFilter = AvailableParameterQuantityFilter.All;
            switch (this._addInvestigationWizardDataSource.ChartType)
            {
                case ChartDisplayType.StatisticsNormalBarChart:
                    availableParameterQuantityFilter = AvailableParameterQuantityFilter.OneParameterPerRow;
                    break;
                case ChartDisplayType.HarmonicVectorChart:
                    availableParameterQuantityFilter = AvailableParameterQuantityFilter.OneParameterPerRow;
                    break;
                case ChartDisplayType.ScatterChart:
                case ChartDisplayType.EnergyMeasureChartForReport:
                    availableParameterQuantityFilter = AvailableParameterQuantityFilter.OnlyValues;
                    break;
                case ChartDisplayType.SpectrumChart:
                    availableParameterQuantityFilter = AvailableParameterQuantityFilter.OnlySpectrum;
                    break;
                case ChartDisplayType.AddEnergyMeasureChart:
                    availableParameterQuantityFilter = AvailableParameterQuantityFilter.OnlyHarmonicsAndInterharmonics;
                    break;
                default:
                    break;
            }
            return availableParameterQuantityFilter;
        }

        private void InitSelectParametersPage()
        {
            // Appends a new parameters page as Middle. The page is initialised and given its
            // default selection before it becomes current, so it opens with the parameters just
            // stored in the data source.
            SelectParametersPageViewModel selectParametersPageVM = new SelectParametersPageViewModel(this._addInvestigationWizardDataSource,
                this._eventAggregator, this._investigationService, this._logger, this._investigationDialogController, false);
            selectParametersPageVM.Init();
            selectParametersPageVM.SetDefaultTreeSelection();
            selectParametersPageVM.PageLocation = WizardPageLocation.Current;
            selectParametersPageVM.PageType = PageStepType.Middle;
            this.Pages.Add(selectParametersPageVM);
            // The previous page is marked Future before the switch, and the wizard leaves the
            // Notification state so Next is enabled again.
            CurrentPage.PageLocation = WizardPageLocation.Future;
            CurrentPage = selectParametersPageVM;
            CurrentPage.PageLocation = WizardPageLocation.Current;
            this._wizardState = AddInvestigationWizardState.WizardConfig;
            VisualState = WizardVisualState.DEFAULT;

            //update finish button caption
            this.RaisePropertyChanged("NextButtonCaption");

            base.MoveNextCommand.Refresh();
        }
        #endregion CreateDataSourceListFromChart

        #region CreateMeasurementParametersChartDataSource
        private ChartDataSourceBase CreateChartDataSource() //method used for Add remove parameters only
        {

            // Builds one chart that holds all selected components. For parameter-based types, only
            // components with a selected parameter set are added.
            ChartDataSourceBase chartDataSource = null;

            ChartDisplayType chartDisplayType = this._addInvestigationWizardDataSource.ChartType;


            switch (chartDisplayType)
            {
                case ChartDisplayType.StatisticsNormalBarChart:

                    uint statisticsNumOfRanges;
                    // A positive range count from the data source wins. Zero falls back to the
                    // workspace investigation setting.
                    if (this._addInvestigationWizardDataSource.StatisticNumOfRanges > 0)
                    {
                        statisticsNumOfRanges = this._addInvestigationWizardDataSource.StatisticNumOfRanges;
                    }
                    else
                    {
                        statisticsNumOfRanges = FENROBEXClientWorkspace.Instance.InvestigationSettings.NumberOfRanges;
                    }

                    StatisticsChartDataSource statisticsChartDataSource = new StatisticsChartDataSource(this._addInvestigationWizardDataSource.ChartType, statisticsNumOfRanges,
                        true);

                    foreach (Tuple<string, Guid> selectedComponent in this._addInvestigationWizardDataSource.SelectedComponents)
                    {
                        HashSet<MeasurementParameterDataSource> compParameters = null;
                        if(this._addInvestigationWizardDataSource.SelectedParametersPerComponent.TryGetComponentSelectedParameters(selectedComponent.Item2, out compParameters))
                            statisticsChartDataSource.AddComponentParameters(selectedComponent.Item1, selectedComponent.Item2, compParameters);
                    }

                    chartDataSource = statisticsChartDataSource;
                    break;
                case ChartDisplayType.ScatterChart:
                    ScatterParametersChartDataSource scatterParametersChartDataSource = new ScatterParametersChartDataSource(ChartDisplayType.ScatterChart);
                    // Uses only the first XY item. LINQ First throws InvalidOperationException on
                    // an empty list.
                    scatterParametersChartDataSource.AddDataSourceItem(this._addInvestigationWizardDataSource.XYDataSourceList.First());
                    chartDataSource = scatterParametersChartDataSource;
                    break;
                case ChartDisplayType.SpectrumChart:
                    EnergyParametersChartDataSource energyParametersChartDataSource = new EnergyParametersChartDataSource(this._addInvestigationWizardDataSource.ChartType);

                    foreach (Tuple<string, Guid> selectedComponent in this._addInvestigationWizardDataSource.SelectedComponents)
                    {
                        HashSet<MeasurementParameterDataSource> compParameters = null;
                        if (this._addInvestigationWizardDataSource.SelectedParametersPerComponent.TryGetComponentSelectedParameters(selectedComponent.Item2, out compParameters))
                            energyParametersChartDataSource.AddComponentParameters(selectedComponent.Item1, selectedComponent.Item2, compParameters);
                    }
                    chartDataSource = energyParametersChartDataSource;
                    break;

                case ChartDisplayType.EventChart:
                case ChartDisplayType.AlarmsChart:
                    EventsChartDataSource eventsChartDataSource = new EventsChartDataSource(this._addInvestigationWizardDataSource.ChartType);
                    if (this._addInvestigationWizardDataSource.ChartType == ChartDisplayType.EventChart)
                    {
                        InvestigationXMLUtility.CheckDefaultColumnsToDisplay(eventsChartDataSource);
                    }
                    eventsChartDataSource.GetPQEvents = this._addInvestigationWizardDataSource.GetPQEvents;
                    eventsChartDataSource.GetSystemEvents = this._addInvestigationWizardDataSource.GetSystemEvents;
                    eventsChartDataSource.GetIOEvents = this._addInvestigationWizardDataSource.GetIOEvents;
                    eventsChartDataSource.GetCustomEvents = this._addInvestigationWizardDataSource.GetCustomEvents;
                    // Copies each component's selected feeders into the chart, so the feeder
                    // filter below can tell which feeders to hide.
                    if (this._addInvestigationWizardDataSource.SelectedComponentFeederIds.Count > 0)
                    {                        
                        foreach (KeyValuePair<Guid, HashSet<uint>> feedersByComponentIDKVP in this._addInvestigationWizardDataSource.SelectedComponentFeederIds)
                        {
                            HashSet<uint> feedersIDs = new HashSet<uint>(this._addInvestigationWizardDataSource.SelectedComponentFeederIds[feedersByComponentIDKVP.Key]);
                            eventsChartDataSource.ComponentSelectedFeedersByTemplate[feedersByComponentIDKVP.Key] = feedersIDs;
                        }
                    }

                    foreach (Tuple<string, Guid> selectedComponent in this._addInvestigationWizardDataSource.SelectedComponents)
                    {
                        ComponentEventsContainer componentEventsContainer = new ComponentEventsContainer(selectedComponent.Item1, selectedComponent.Item2,
                          null, null, 0u, PQZStatus.OK);
                        HashSet<uint> allFeederIDs = null;
                        HashSet<uint> allNetworkIDs = null;
                        componentEventsContainer.GetPQEventsNetworkAndFeeders(out allNetworkIDs, out allFeederIDs);
                        // Every feeder the container reports that is not among the component's
                        // selected feeders is added to the event filter along with the total
                        // feeder count. For example, if feeders 1, 2 and 3 are reported and only 1
                        // is selected, feeders 2 and 3 are filtered.
                        foreach(uint currFeederId in allFeederIDs)
                        {
                            if(eventsChartDataSource.ComponentSelectedFeedersByTemplate != null && eventsChartDataSource.ComponentSelectedFeedersByTemplate.ContainsKey(selectedComponent.Item2)
                                && !eventsChartDataSource.ComponentSelectedFeedersByTemplate[selectedComponent.Item2].Contains(currFeederId))
                                componentEventsContainer.EventFilter.AddFeederToFilter(currFeederId, allFeederIDs.Count);
                        }

                        eventsChartDataSource.SetEventsContainer(componentEventsContainer);
                    }
                    chartDataSource = eventsChartDataSource;
                    break;

                case ChartDisplayType.ScatterEventsChart:
                    // Value throws InvalidOperationException if no scatter event type was stored,
                    // so this case assumes the scatter-type step ran first.
                    ScatterEventsChartSettings settings = new ScatterEventsChartSettings(this._addInvestigationWizardDataSource.ScatterEventChartType.Value);
                    settings.CustomScatterEventAreaType = this._addInvestigationWizardDataSource.CustomScatterEventAreaType;
                    settings.CustomScatterEventsClasses = this._addInvestigationWizardDataSource.SelectedScatterEventsClasses;
                    settings.IEEE1668Type = this._addInvestigationWizardDataSource.IEEE1668Type;

                    ScatterEventsChartDataSource scatterEventsChartDataSource = new ScatterEventsChartDataSource(this._addInvestigationWizardDataSource.ChartType, settings);
                    foreach (Tuple<string, Guid> selectedComponent in this._addInvestigationWizardDataSource.SelectedComponents)
                    {
                        EventsSeriesDataSource eventsSeriesDataSource = new EventsSeriesDataSource(selectedComponent.Item1, selectedComponent.Item2, null);
                        scatterEventsChartDataSource.SetEventsContainer(eventsSeriesDataSource);
                    }
                    chartDataSource = scatterEventsChartDataSource;
                    break;
                case ChartDisplayType.DurationMagnitudeChart:
                    GridChartDataSource gridChartDataSource = new GridChartDataSource(this._addInvestigationWizardDataSource.ChartType);

                    foreach (Tuple<string, Guid> selectedComponent in this._addInvestigationWizardDataSource.SelectedComponents)
                    {
                        HashSet<MeasurementParameterDataSource> compParameters = null;
                        if (this._addInvestigationWizardDataSource.SelectedParametersPerComponent.TryGetComponentSelectedParameters(selectedComponent.Item2, out compParameters))
                            gridChartDataSource.AddComponentParameters(selectedComponent.Item1, selectedComponent.Item2, compParameters);
                    }

                    chartDataSource = gridChartDataSource;
                    break;

                case ChartDisplayType.XYChart:
                case ChartDisplayType.VswTHDChart:
                case ChartDisplayType.StatisticsStackedBarChart:
                case ChartDisplayType.HarmonicVectorConvertedChart:
                case ChartDisplayType.Template:
                case ChartDisplayType.AddEnergyMeasureChart:
                case ChartDisplayType.EnergyMeasureChartForReport:
                case ChartDisplayType.EnergyMeasureTableForReport:
                // The listed types and any other type share the generic measurement chart, which
                // combines the selected parameters of every component.
                default:
                    MeasurementParametersChartDataSource chartDataSource2 = new MeasurementParametersChartDataSource(this._addInvestigationWizardDataSource.ChartType);

                    foreach (Tuple<string, Guid> selectedComponent in this._addInvestigationWizardDataSource.SelectedComponents)
                    {
                        HashSet<MeasurementParameterDataSource> compParameters = null;
                        if (this._addInvestigationWizardDataSource.SelectedParametersPerComponent.TryGetComponentSelectedParameters(selectedComponent.Item2, out compParameters))
                            chartDataSource2.AddComponentParameters(selectedComponent.Item1, selectedComponent.Item2, compParameters);
                    }

                    chartDataSource = chartDataSource2;
                    break;
            }

            return chartDataSource;
        }
        #endregion CreateMeasurementParametersChartDataSource

        #endregion InvestigationDataSource


        #region CreateListMeasurementParametersChartDataSource
        private List<ChartDataSourceBase> CreateChartDataSourceList()
        {
            // Returns the charts for a new view. Depending on the type, this is one chart for all
            // components, one per component, or one per parameter. A type without a case, Template
            // among them, yields an empty list.
            List<ChartDataSourceBase> chartDataSourceList = new List<ChartDataSourceBase>();
            ChartDisplayType chartDisplayType = this._addInvestigationWizardDataSource.ChartType;
            switch (chartDisplayType)
            {
                case ChartDisplayType.XYChart:
                case ChartDisplayType.VswTHDChart:
                case ChartDisplayType.DurationMagnitudeChart:
                case ChartDisplayType.StatisticsNormalBarChart:
                case ChartDisplayType.StatisticsStackedBarChart:
                case ChartDisplayType.SpectrumChart:
                case ChartDisplayType.AddEnergyMeasureChart:
                case ChartDisplayType.EnergyMeasureChart:
                case ChartDisplayType.EnergyMeasureChartForReport:
                case ChartDisplayType.EnergyMeasureTableForReport:
                    // Splitting into charts is left to MeasurementParametersChartUtils, which
                    // receives only components that have selected parameters.
                    Dictionary<Guid, HashSet<MeasurementParameterDataSource>> dic1 = this._addInvestigationWizardDataSource.SelectedParametersPerComponent.GetComponentsWithParameters();
                    foreach (MeasurementParametersChartDataSource chart in MeasurementParametersChartUtils.CreateChartDataSourceList(dic1, this._addInvestigationWizardDataSource.ChartType))
                    {
                        chartDataSourceList.Add(chart);
                    }
                    break;
                case ChartDisplayType.HarmonicVectorChart:
                    // One chart per parameter per component. For example, two components with
                    // three parameters each give six charts.
                    foreach (Tuple<string, Guid> selectedComponent in this._addInvestigationWizardDataSource.SelectedComponents)
                    {
                        HashSet<MeasurementParameterDataSource> compParameters = null;
                        if (this._addInvestigationWizardDataSource.SelectedParametersPerComponent.TryGetComponentSelectedParameters(selectedComponent.Item2, out compParameters))
                        {
                            foreach (MeasurementParameterDataSource mpd in compParameters)
                            {
                                MeasurementParametersChartDataSource chart = new MeasurementParametersChartDataSource(this._addInvestigationWizardDataSource.ChartType);
                                chart.AddComponentParameters(selectedComponent.Item1, selectedComponent.Item2, new HashSet<MeasurementParameterDataSource>() { mpd } );
                                chartDataSourceList.Add(chart);
                            }
                        }

                    }
                    break;
                case ChartDisplayType.ScatterChart:
                    var scatterParametersChartDataSource = new ScatterParametersChartDataSource(ChartDisplayType.ScatterChart);
                    // Like CreateChartDataSource, this uses only the first XY item and throws on
                    // an empty list.
                    scatterParametersChartDataSource.AddDataSourceItem(this._addInvestigationWizardDataSource.XYDataSourceList.First());
                    chartDataSourceList.Add(scatterParametersChartDataSource);
                    break;
                case ChartDisplayType.ScatterEventsChart:
                    // One chart per component. Each chart gets its own settings object and a copy
                    // of the status-bar message that the AS6100 lookup may have set.
                    foreach (Tuple<string, Guid> selectedComponent in this._addInvestigationWizardDataSource.SelectedComponents)
                    {
                        ScatterEventsChartSettings settings = new ScatterEventsChartSettings(this._addInvestigationWizardDataSource.ScatterEventChartType.Value);
                        settings.CustomScatterEventAreaType = this._addInvestigationWizardDataSource.CustomScatterEventAreaType;
                        settings.CustomScatterEventsClasses = this._addInvestigationWizardDataSource.SelectedScatterEventsClasses;
                        settings.IEEE1668Type = this._addInvestigationWizardDataSource.IEEE1668Type;
                        ScatterEventsChartDataSource scatterEventsChartDataSource = new ScatterEventsChartDataSource(this._addInvestigationWizardDataSource.ChartType, settings);

                        EventsSeriesDataSource eventsSeriesDataSource = new EventsSeriesDataSource(selectedComponent.Item1, selectedComponent.Item2, null);

                        scatterEventsChartDataSource.SetEventsContainer(eventsSeriesDataSource);
                        scatterEventsChartDataSource.ErrorMessageInStatusBar = this._addInvestigationWizardDataSource.ErrorMessageInStatusBar;
                        chartDataSourceList.Add(scatterEventsChartDataSource);
                    }
                    break;
                case ChartDisplayType.EventChart:
                    EventsChartDataSource eventsChartDataSource = new EventsChartDataSource(this._addInvestigationWizardDataSource.ChartType);
                    InvestigationXMLUtility.CheckDefaultColumnsToDisplay(eventsChartDataSource);
                    eventsChartDataSource.GetPQEvents = this._addInvestigationWizardDataSource.GetPQEvents;
                    eventsChartDataSource.GetSystemEvents = this._addInvestigationWizardDataSource.GetSystemEvents;
                    eventsChartDataSource.GetIOEvents = this._addInvestigationWizardDataSource.GetIOEvents;
                    eventsChartDataSource.GetCustomEvents = this._addInvestigationWizardDataSource.GetCustomEvents;
                    foreach (Tuple<string, Guid> selectedComponent in this._addInvestigationWizardDataSource.SelectedComponents)
                    {
                        ComponentEventsContainer componentEventsContainer = new ComponentEventsContainer(selectedComponent.Item1, selectedComponent.Item2,
                          null, null, 0u, PQZStatus.OK);
                        eventsChartDataSource.SetEventsContainer(componentEventsContainer);
                    }
                    chartDataSourceList.Add(eventsChartDataSource);
                    break;
                // Alarm and events-and-alarms charts share one events chart for all components,
                // and skip the default-column setup that the event chart applies.
                case ChartDisplayType.AlarmsChart:
                case ChartDisplayType.EventsAndAlarmsChart:
                    EventsChartDataSource alarmsChartDataSource = new EventsChartDataSource(this._addInvestigationWizardDataSource.ChartType);
                    alarmsChartDataSource.GetPQEvents = true; //for event and alarms chart we need to set get PQEvents to true - for the filter get alarms
                    foreach (Tuple<string, Guid> selectedComponent in this._addInvestigationWizardDataSource.SelectedComponents)
                    {
                        ComponentEventsContainer componentEventsContainer = new ComponentEventsContainer(selectedComponent.Item1, selectedComponent.Item2,
                          null, null, 0u, PQZStatus.OK);
                        alarmsChartDataSource.SetEventsContainer(componentEventsContainer);
                    }
                    chartDataSourceList.Add(alarmsChartDataSource);
                    break;
                case ChartDisplayType.HarmonicVectorConvertedChart:
                    // The converted harmonic vector chart combines all components in one chart,
                    // unlike HarmonicVectorChart, which splits per parameter.
                    MeasurementParametersChartDataSource measurementParametersChartDataSource = new MeasurementParametersChartDataSource(this._addInvestigationWizardDataSource.ChartType);
                    foreach (Tuple<string, Guid> selectedComponent in this._addInvestigationWizardDataSource.SelectedComponents)
                    {
                        HashSet<MeasurementParameterDataSource> compParameters = null;
                        if (this._addInvestigationWizardDataSource.SelectedParametersPerComponent.TryGetComponentSelectedParameters(selectedComponent.Item2, out compParameters))
                            measurementParametersChartDataSource.AddComponentParameters(selectedComponent.Item1, selectedComponent.Item2, compParameters);
                    }
                    chartDataSourceList.Add(measurementParametersChartDataSource);
                    break;
            }
            return chartDataSourceList;
        }
        #endregion CreateListMeasurementParametersChartDataSource
        #endregion
    }


}
