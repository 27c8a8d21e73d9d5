/*
 * Runs a multi-page export data wizard as a state machine. _wizardState decides what
 * MoveToNextPage does, and _wizardStateFlow keeps the visited states so MoveToPrevoiusPage can
 * step back. Choosing a trigger type, and then a records type, appends the matching page sequence
 * to Pages. Each Next press saves the current page into the shared ExportDataWizardDataSource
 * before moving on. Before the parameter pages, the wizard asks the server, per selected
 * component, which parameters exist in the chosen time range. The notifications step serializes
 * the data source into nested configuration containers on a BackgroundWorker to add or update the
 * task, and the Read* methods reverse this for an existing task opened for editing.
 */
using DevExpress.Mvvm;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Data;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Triggers;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using System.Windows.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using TelroLor;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels
{
    /// <summary>
    /// Export data wizard root view model.
    /// </summary>
    public abstract class ExportDataWizardViewModel : ExportWizardCommonViewModel
    {
        /// <summary>
        /// Current wizard step. MoveToNextPage switches on it to decide what to save and where to
        /// go next, and IsOnLastPage reads it. Every push onto _wizardStateFlow in this class first
        /// sets this field to the same value, so the field matches the top of the stack after each
        /// push.
        /// </summary>
        protected Enums.ExportDataWizardState _wizardState;
        /// <summary>
        /// History of visited steps, newest on top. MoveToPrevoiusPage pops the step being left and
        /// peeks the one below it, so going back needs at least two entries on the stack.
        /// MoveToTheFirstPage clears the stack and leaves SelectTaskName as its only entry.
        /// </summary>
        protected Stack<Enums.ExportDataWizardState> _wizardStateFlow;
        /// <summary>
        /// Static, so every instance of the wizard shares this single lock object for the
        /// synchronized Pages collection.
        /// </summary>
        private static Object _lock = new object();

        private const int INDEX_OF_TASK_TAKSNAME_PAGE = 0;
        /// <summary>
        /// Pages[1] is treated as the trigger type page: CreateTriggerConfigurations clears the
        /// pages after index 1 and jumps to Pages[2], and CreateInstanceBaseConfigurationFlow marks
        /// Pages[1] as already passed.
        /// </summary>
        protected const int INDEX_OF_TASK_TRIGGER_PAGE = 1;
        #region protected Members

        /// <summary>
        /// task code
        /// </summary>
        protected string _taskCode;

        /// <summary>
        /// taske version
        /// </summary>
        protected string _taskVersion;

        /// <summary>
        /// task type
        /// </summary>
        protected string _taskType;

        /// <summary>
        /// Starts true. While it is true, the available-parameters request really goes to the
        /// server and the parameter pages are initialized again afterwards. The completion handler
        /// clears it only when the low resolution page, if it is current, reports available
        /// parameters. The ComponentsSelection step sets it again when the component selection
        /// changed.
        /// </summary>
        protected bool _needToInitialParams = true;

        /// <summary>
        /// Reset at the start of each available-parameters fetch and set when any exception occurs
        /// inside it. InitialAvailableParameters reads it to choose between showing a failure and
        /// running the completion step.
        /// </summary>
        protected bool _availableParametersRequestFailed;
        #endregion protected Members

        #region Constructors

        /// <summary>
        /// default constructor
        /// </summary>
        public ExportDataWizardViewModel()
            : base()
        {
            // WPF bindings may then read Pages while it is changed from a thread other than the UI
            // thread, because the binding system takes _lock around its own access to the
            // collection.
            BindingOperations.EnableCollectionSynchronization(this.Pages, _lock);
            // Empty here. MoveToTheFirstPage later seeds it with SelectTaskName once the first
            // pages exist.
            this._wizardStateFlow = new Stack<ExportDataWizardState>();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Determine if wizard is on its last page.
        /// </summary>
        public override bool IsOnLastPage
        {
            get
            {
                // In these three states the next step can still append or replace pages
                // (CreateTriggerConfigurations, InitializeComponentsTreeAsync, or the records-type
                // flow after the parameters request). The page count at that moment therefore
                // cannot tell whether this is the end, and Next must not be shown as a finish.
                switch (_wizardState)
                {
                    case ExportDataWizardState.SelectTriggerType:
                    case ExportDataWizardState.TriggerConfiguration:
                    case ExportDataWizardState.RecordsTypeSelection:
                        return false;

                    default:
                        // In all other states the wizard is on its last page when the current page
                        // is the final entry of Pages. For example, with 8 pages it is on the last
                        // page at index 7.
                        return CurrentPageIndex == this.Pages.Count - 1;
                }
            }
        }

        #endregion Properties

        #region Protected Methods

        /// <summary>
        /// MoveToNextPage calls this when the state is NewTaskCreated, that is, on the Next press
        /// after the add or update attempt has reported its result.
        /// </summary>
        protected abstract override void OnWizardClose();

        /// <summary>
        /// Go to previous page.
        /// </summary>
        protected override void MoveToPrevoiusPage()
        {
            // State and page move back together. The step being left is popped, and the step under
            // it becomes current again, so a later Next repeats that step's case in
            // MoveToNextPage.
            if (CanMoveToPrevoiusPage)
            {
                this.VisualState = WizardVisualState.NotificationsHidden;
                _wizardStateFlow.Pop();
                _wizardState = _wizardStateFlow.Peek();
                // At index 0 only the state changes. No page comes before the first one.
                if (CurrentPageIndex > 0)
                {
                    var currentPage = CurrentPage as WizardPageBase;
                    if (currentPage != null)
                    {
                        // The page being left writes its edits into the data source first, so
                        // going back does not lose them.
                        currentPage.SaveData();
                    }

                    // Page locations drive the wizard view. The old page is marked as coming after
                    // the current one, and the previous page in Pages becomes current.
                    CurrentPage.PageLocation = WizardPageLocation.AfterCurrent;
                    CurrentPage = this.Pages[CurrentPageIndex - 1];
                    CurrentPage.PageLocation = WizardPageLocation.Current;

                    currentPage = CurrentPage as WizardPageBase;
                    if (currentPage != null)
                    {
                        // The page now shown is told that it was reached backwards, not through
                        // Next.
                        currentPage.OnMoveBack();
                    }
                }
            }
        }

        /// <summary>
        /// Move to next wizard page.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            // Any notification from the previous step is hidden first. A Fail message stays
            // visible only when the case below sets it again.
            this.VisualState = WizardVisualState.NotificationsHidden;
            try
            {
                // Most cases follow one pattern. Cast CurrentPage to the page type that belongs to
                // the state, save it or throw the pages-flow error if the type does not match,
                // advance one entry in Pages, then set and push the next state. Cases that call
                // the parameters request, CreateTriggerConfigurations or CreateNewTaskAsync leave
                // the state change to those methods.
                switch (_wizardState)
                {
                    case Enums.ExportDataWizardState.SelectTaskName:
                        // The first page is saved before the move and the server call. The state
                        // stays SelectTaskName until InitCustomParametersFromServer has completed.
                        SaveDataOfFirstPage();
                        MoveToNextPageInPagesArray();
                        await this.InitCustomParametersFromServer();
                        //set the state for further steps
                        this._wizardState = Enums.ExportDataWizardState.SelectTriggerType;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.SelectTriggerType);
                        break;

                    // CreateTriggerConfigurations reads the chosen trigger type, builds or reuses
                    // the following pages, and pushes the next state itself.
                    case Enums.ExportDataWizardState.SelectTriggerType:
                        //trigger flow configuration
                        CreateTriggerConfigurations();
                        break;

                    case Enums.ExportDataWizardState.TriggerConfiguration:
                        // The trigger configuration step is either the single-run configuration
                        // page or the event-based configuration page, depending on the trigger
                        // type chosen.
                        var pageVM1 = this.CurrentPage as SingleConfigurationViewModel;
                        var pageVM2 = this.CurrentPage as EventBaseConfigurationViewModel;
                        if (pageVM1 != null)
                        {
                            pageVM1.SaveData();
                        }
                        else if (pageVM2 != null)
                        {
                            pageVM2.SaveData();
                        }
                        else
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));

                        // In a new task the components page still has to be prepared through
                        // InitializeComponentsTreeAsync. In edit mode the whole page sequence
                        // already exists, so the wizard only advances one page.
                        if (!this._isWizardRunningInEditMode)
                        {
                            await InitializeComponentsTreeAsync(null);
                        }
                        else
                        {
                            MoveToNextPageInPagesArray();
                        }

                        //set the state for further steps
                        this._wizardState = Enums.ExportDataWizardState.ComponentsSelection;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.ComponentsSelection);
                        break;

                    case Enums.ExportDataWizardState.ScheduleTriggerConfiguration:
                        var page = this.CurrentPage as ScheduleConfigurationViewModel;
                        if (page != null)
                        {
                            page.SaveData();
                        }
                        else
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));

                        // CreateScheduleBaseConfigurationFlow adds the data interval page directly
                        // after the schedule page, so the next entry in Pages is told that the
                        // schedule times changed before it is shown.
                        var dataIntervalPage = Pages[CurrentPageIndex + 1] as DataIntervalConfigurationViewModel;
                        if (dataIntervalPage != null)
                        {
                            dataIntervalPage.RaiseTimeChanged();
                        }
                        // Runs after the schedule page has saved its times and before the move, so
                        // it can use the saved schedule.
                        FindNextExecutionForDataIntervalPage();
                        MoveToNextPageInPagesArray();
                        //set the state for further steps
                        this._wizardState = Enums.ExportDataWizardState.DataTimeIntervalConfiguration;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.DataTimeIntervalConfiguration);
                        break;

                    case Enums.ExportDataWizardState.DataTimeIntervalConfiguration:
                        var dataIntervalPage2 = CurrentPage as DataIntervalConfigurationViewModel;
                        if (dataIntervalPage2 != null)
                        {
                            dataIntervalPage2.SaveData();
                        }
                        else
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));

                        if (!this._isWizardRunningInEditMode)
                        {
                            await InitializeComponentsTreeAsync(null);
                        }
                        else
                        {
                            MoveToNextPageInPagesArray();
                        }

                        //set the state for further steps
                        this._wizardState = Enums.ExportDataWizardState.ComponentsSelection;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.ComponentsSelection);
                        break;

                    case Enums.ExportDataWizardState.ComponentsSelection:
                        var page1 = this.CurrentPage as SelectComponentsPageViewModel;
                        if (page1 != null)
                        {
                            page1.SaveData();
                        }
                        else
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));

                        // Event-based tasks go straight to the parameters request. Its completion
                        // pushes HighParametersEventBaseConfiguration and advances. Other trigger
                        // types first show the records type page, and the request runs when that
                        // page is left.
                        if (_wizardDataSource.TriggerType == TriggerType.EventBase)
                        {
                            await InitialAvailableParameters(false);
                        }
                        else
                        {
                            this._wizardState = Enums.ExportDataWizardState.RecordsTypeSelection;
                            this._wizardStateFlow.Push(Enums.ExportDataWizardState.RecordsTypeSelection);

                            MoveToNextPageInPagesArray();
                        }
                        // The data source flag is consumed here. A changed component selection
                        // forces the next parameters request to fetch again instead of keeping the
                        // earlier lists, and the flag is reset so the same change is not counted
                        // twice.
                        if (_wizardDataSource.SelectComponentsSelectedItemsDataSource.IsComponenSelectionChanges)
                        {
                            this._needToInitialParams = true;
                        }
                        _wizardDataSource.SelectComponentsSelectedItemsDataSource.IsComponenSelectionChanges = false;
                        break;

                    case Enums.ExportDataWizardState.HighParametersEventBaseConfiguration:
                        var page3 = CurrentPage as SelectHighParametersPageViewModelData;
                        if (page3 != null)
                        {
                            page3.SaveData();
                        }
                        else
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        MoveToNextPageInPagesArray();

                        //set the state for further steps
                        this._wizardState = Enums.ExportDataWizardState.WaveformParametersEventBaseConfiguration;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.WaveformParametersEventBaseConfiguration);
                        break;

                    case Enums.ExportDataWizardState.WaveformParametersEventBaseConfiguration:
                        var page4 = CurrentPage as SelectWaveformParametersPageViewModelData;
                        if (page4 != null)
                        {
                            page4.SaveData();
                        }
                        else
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        MoveToNextPageInPagesArray();

                        // Only the PeriodicAndEvents records type continues into the event records
                        // pages when the page reached is of the event-based configuration type.
                        // Every other combination goes to the notifications step.
                        if (GetDataSourceAsData().ExportDataOutputRecordsType == ExportDataRecordsType.PeriodicAndEvents && Pages[CurrentPageIndex] is EventBaseConfigurationViewModel)
                        {
                            //set the state for further steps
                            this._wizardState = Enums.ExportDataWizardState.EventRecordsSelection;
                            this._wizardStateFlow.Push(Enums.ExportDataWizardState.EventRecordsSelection);
                        }
                        else
                        {
                            //set the state for further steps
                            this._wizardState = Enums.ExportDataWizardState.NotificationsConfigurations;
                            this._wizardStateFlow.Push(Enums.ExportDataWizardState.NotificationsConfigurations);
                        }
                        break;

                    case Enums.ExportDataWizardState.HighParametersPeriodicBaseConfiguration:
                        var page5 = CurrentPage as SelectHighParametersPageViewModelData;
                        if (page5 != null)
                        {
                            page5.SaveData();
                        }
                        else
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        MoveToNextPageInPagesArray();
                        var page6 = CurrentPage as SelectWaveformParametersPageViewModelData;
                        if (page6 != null)
                        {
                            // The failure message appears only when both the counted and the
                            // listed available parameters of the waveform workspace are zero.
                            if (page6.CurrentWorkspace.AvailableParametersCount() == 0 && page6.CurrentWorkspace.AvailableParameters.Count == 0)
                            {
                                // Fail only shows a notification. The state below still advances,
                                // so the user can go back and change the time range.
                                this.VisualState = WizardVisualState.Fail;
                                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_NoConfigurationFoundInPeriodPleaseChangeTimes", "No configuration found in the selected period. Please change times.");
                            }
                        }
                        //set the state for further steps
                        this._wizardState = Enums.ExportDataWizardState.WaveformParametersPeriodicBaseConfiguration;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.WaveformParametersPeriodicBaseConfiguration);
                        break;

                    case Enums.ExportDataWizardState.WaveformParametersPeriodicBaseConfiguration:
                        var page7 = CurrentPage as SelectWaveformParametersPageViewModelData;
                        if (page7 != null)
                        {
                            page7.SaveData();
                        }
                        else
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        // The page that follows the periodic waveform page depends on which
                        // optional pages CreatePeriodicOnlyStatePages added. The events log page
                        // comes next if it was created without an energy page, then the energy
                        // page, otherwise the event records or notifications pages.
                        MoveToNextPageInPagesArray();

                        //set the state for further steps
                        if (CurrentPage is EventsLogEventsViewModel)
                        {
                            this._wizardState = Enums.ExportDataWizardState.EventsLogSelection;
                            this._wizardStateFlow.Push(Enums.ExportDataWizardState.EventsLogSelection);
                        }
                        else
                        {
                            if (CurrentPage is SelectEnergyParametersPageViewModelData page8)
                            {
                                // The energy page is still entered when it has no available
                                // parameters. It only shows the failure message.
                                if (page8.CurrentWorkspace.AvailableParameters.Count == 0)
                                {
                                    this.VisualState = WizardVisualState.Fail;
                                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_NoConfigurationFoundInPeriodPleaseChangeTimes", "No configuration found in the selected period. Please change times.");
                                }
                                this._wizardState = Enums.ExportDataWizardState.EnergyParametersConfiguration;
                                this._wizardStateFlow.Push(Enums.ExportDataWizardState.EnergyParametersConfiguration);
                            }
                            else if (GetDataSourceAsData().ExportDataOutputRecordsType == ExportDataRecordsType.PeriodicAndEvents && Pages[CurrentPageIndex] is EventBaseConfigurationViewModel)
                            {
                                //set the state for further steps
                                this._wizardState = Enums.ExportDataWizardState.EventRecordsSelection;
                                this._wizardStateFlow.Push(Enums.ExportDataWizardState.EventRecordsSelection);
                            }
                            else
                            {
                                //set the state for further steps
                                this._wizardState = Enums.ExportDataWizardState.NotificationsConfigurations;
                                this._wizardStateFlow.Push(Enums.ExportDataWizardState.NotificationsConfigurations);
                            }
                        }
                        break;

                    case Enums.ExportDataWizardState.RecordsTypeSelection:
                        // Saving of the records type page and the state change happen later, in
                        // CreatePagesAccordingToRecordsTypeFlow, which the completion step of this
                        // request calls for non-event trigger types.
                        await this.InitialAvailableParameters(true);
                        break;

                    case Enums.ExportDataWizardState.EventRecordsSelection:
                        var page9 = CurrentPage as EventsRecordsEventsViewModel;
                        if (page9 != null)
                        {
                            page9.SaveData();
                        }
                        else
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        MoveToNextPageInPagesArray();

                        //set the state for further steps
                        this._wizardState = Enums.ExportDataWizardState.HighParametersEventBaseConfiguration;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.HighParametersEventBaseConfiguration);
                        break;

                    case Enums.ExportDataWizardState.EventsLogSelection:
                        var page10 = CurrentPage as EventsLogEventsViewModel;
                        if (page10 != null)
                        {
                            page10.SaveData();
                        }
                        else
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        MoveToNextPageInPagesArray();

                        if (GetDataSourceAsData().ExportDataOutputRecordsType == ExportDataRecordsType.PeriodicAndEvents && Pages[CurrentPageIndex] is EventBaseConfigurationViewModel)
                        {
                            //set the state for further steps
                            this._wizardState = Enums.ExportDataWizardState.EventRecordsSelection;
                            this._wizardStateFlow.Push(Enums.ExportDataWizardState.EventRecordsSelection);
                        }
                        else
                        {
                            //set the state for further steps
                            this._wizardState = Enums.ExportDataWizardState.NotificationsConfigurations;
                            this._wizardStateFlow.Push(Enums.ExportDataWizardState.NotificationsConfigurations);
                        }
                        break;

                    case Enums.ExportDataWizardState.LowParametersConfiguration:
                        var page11 = CurrentPage as Pages.SelectLowParametersPageViewModelData;
                        if (page11 != null)
                        {
                            page11.SaveData();
                        }
                        else
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        MoveToNextPageInPagesArray();
                        var page12 = CurrentPage as Pages.SelectHighParametersPageViewModelData;
                        if (page12 != null)
                        {
                            // The high resolution page reached from the low resolution page either
                            // shows the empty-period failure or clears the message, so an older
                            // failure text does not stay visible.
                            if (page12.CurrentWorkspace.AvailableParametersCount() == 0)
                            {
                                this.VisualState = WizardVisualState.Fail;
                                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_NoConfigurationFoundInPeriodPleaseChangeTimes", "No configuration found in the selected period. Please change times.");
                            }
                            else
                            {
                                this.NotificationMessage = "";
                            }
                        }
                        //set the state for further steps
                        this._wizardState = Enums.ExportDataWizardState.HighParametersPeriodicBaseConfiguration;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.HighParametersPeriodicBaseConfiguration);
                        break;

                    case Enums.ExportDataWizardState.EnergyParametersConfiguration:
                        var page13 = CurrentPage as SelectEnergyParametersPageViewModelData;
                        if (page13 != null)
                        {
                            page13.SaveData();
                        }
                        else
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        // Same sequence rule as after the periodic waveform page. After energy, an
                        // events log page comes first if one was created.
                        MoveToNextPageInPagesArray();

                        //set the state for further steps
                        if (CurrentPage is EventsLogEventsViewModel)
                        {
                            this._wizardState = Enums.ExportDataWizardState.EventsLogSelection;
                            this._wizardStateFlow.Push(Enums.ExportDataWizardState.EventsLogSelection);
                        }
                        else
                        {
                            if (GetDataSourceAsData().ExportDataOutputRecordsType == ExportDataRecordsType.PeriodicAndEvents && Pages[CurrentPageIndex] is EventBaseConfigurationViewModel)
                            {
                                //set the state for further steps
                                this._wizardState = Enums.ExportDataWizardState.EventRecordsSelection;
                                this._wizardStateFlow.Push(Enums.ExportDataWizardState.EventRecordsSelection);
                            }
                            else
                            {
                                //set the state for further steps
                                this._wizardState = Enums.ExportDataWizardState.NotificationsConfigurations;
                                this._wizardStateFlow.Push(Enums.ExportDataWizardState.NotificationsConfigurations);
                            }
                        }
                        break;

                    case Enums.ExportDataWizardState.NotificationsConfigurations:
                        var page14 = CurrentPage as NotificationsWindowViewModel;
                        if (page14 != null)
                        {
                            page14.SaveData();
                        }
                        else
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));

                        // Starts the background add or update and returns at once.
                        // worker_RunWorkerCompletedTryAddNewTask later sets the state to
                        // NewTaskCreated.
                        CreateNewTaskAsync();

                        break;

                    case Enums.ExportDataWizardState.NewTaskCreated:
                        // Reached on the Next press after the add or update attempt, whatever its
                        // outcome, because the completion handler sets this state in both cases.
                        this.OnWizardClose();
                        break;

                    // These states have no forward step, so Next does nothing here.
                    case Enums.ExportDataWizardState.Summery:
                    default:
                        break;
                }
            }
            catch
            {
                throw;
            }
        }

        protected override void DoCreateFirstPage()
        {
            // The first page is built from whatever configuration was loaded, and the edit-mode
            // correctness flag tells it whether loading succeeded.
            this.BuildInitialConfigurationPage(this._isConfigurationCorrectInEditMode);
        }

        /// <summary>
        /// The four Read*Parameters methods are chosen by ReadParametersConfigurations from the
        /// trigger type and the records type. Returning false marks the edit-mode configuration as
        /// incorrect in FillDataSourceWithConfigurations.
        /// </summary>
        protected abstract bool ReadPeriodicOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations);

        protected abstract bool ReadEventOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations);

        protected abstract bool ReadPeriodicAndEventsParameters(ConfigurationParameterAndValueContainer taskConfigurations);

        /// <summary>
        /// Read configuration of the wizard from task configuration
        /// </summary>
        protected abstract bool ReadEventBaseTaskParameters(ConfigurationParameterAndValueContainer taskConfigurations);

        /// <summary>
        /// Sorts the stored task XML into four outcomes. Null or empty input gives Empty. Any
        /// exception while parsing gives FailedToReadConfigurations. A parsed container with a task
        /// ID that parses as a Guid gives ExistingTask and that ID. Any other parsed container
        /// gives NewTask, still returned through confContainer.
        /// </summary>
        protected FENROBEX.CommonUI.ExportWizard.Enums.ParseTaskConfigurationStatus ParseInitialConfiguration(string initialXMLConfiguration, out ConfigurationParameterAndValueContainer confContainer, out Guid? taskID)
        {
            confContainer = null;
            taskID = null;
            if (string.IsNullOrEmpty(initialXMLConfiguration))
            {
                return ParseTaskConfigurationStatus.Empty;
            }

            try
            {
                confContainer = PQZxmlReader.ReadConfigurationAndValueContainer(initialXMLConfiguration, null);
                Guid tempID;
                // The ID is read as a string first and then must parse as a Guid. A missing or
                // malformed ID falls through to NewTask, not to a failure.
                if (confContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_ID, out string tempIDString) &&
                    Guid.TryParse(tempIDString, out tempID))
                {
                    taskID = tempID;
                    return ParseTaskConfigurationStatus.ExistingTask;
                }
            }
            catch (Exception)
            {
                return ParseTaskConfigurationStatus.FailedToReadConfigurations;
            }

            return ParseTaskConfigurationStatus.NewTask;
        }

        protected abstract void SetAddonCodeAndTaskCode();

        protected abstract void SaveDataOfFirstPage();

        protected abstract void BuildInitialConfigurationPage(bool confInitSuccessfully);

        /// <summary>
        /// Called from WriteRunningTimeConfigurations for the periodic records types.
        /// AddPeriodicRecordsTypeToConfigurations takes the per-resolution flags that such an
        /// implementation can pass.
        /// </summary>
        protected abstract void SetAddPeriodicRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer);

        /// <summary>
        /// Called wherever the periodic pages must be appended. CreatePeriodicOnlyStatePages takes
        /// the per-resolution flags that such an implementation can pass.
        /// </summary>
        protected abstract void SetCreatePeriodicOnlyStatePages();

        /// <summary>
        /// A new task gets only the first page and the trigger type page here, and the rest is
        /// built as the user chooses. An edited task gets the whole page sequence at once from its
        /// stored trigger and records types.
        /// </summary>
        protected override void CreateTaskInitialPages(bool confInitSuccessfully)
        {
            //Create initial configuration page
            if (!this._isWizardRunningInEditMode)
            {
                this.BuildInitialConfigurationPage(confInitSuccessfully);
                //Create trigger type selection page
                this.CreateTriggerTypePage();
            }
            else
            {
                this.CreateWizardPagesOnEditMode();
            }

            // The flow helpers above change CurrentPage and push states while they build pages.
            // This call resets both, so editing also starts on the first page with a single state
            // on the stack.
            this.MoveToTheFirstPage();
        }

        /// <summary>
        /// Create pages and perform flow for periodic only
        /// </summary>
        protected virtual void CreatePeriodicOnlyStatePages(bool doCreateLowRes, bool doCreateHighRes, bool doCreateWaveRes, bool doCreateEnergyRes, bool doCreateEventLog)
        {
            // Pages are appended in a fixed order: low, high, waveform, energy, events log.
            // MoveToNextPage depends on this order. For example, the LowParametersConfiguration
            // case expects the next page to be the high resolution page, and the periodic waveform
            // case looks for the events log or energy page next.
            var resPageSource = ResolutionPageSource.Period;
            if (doCreateLowRes)
            {
                this.CreateLowResolutionPage();
            }
            if (doCreateHighRes)
            {
                this.CreateHighResolutionPage(resPageSource);
            }
            if (doCreateWaveRes)
            {
                this.CreateWaveformResolutionPage(resPageSource);
            }
            if (doCreateEnergyRes)
            {
                this.CreateEnergyResolutionPage();
            }
            if (doCreateEventLog)
            {
                this.CreateEventsLogSelectionPage();
            }
        }

        /// <summary>
        /// Create pages and perform flow according to the selected records type
        /// </summary>
        protected virtual void CreatePagesAccordingToRecordsTypeFlow()
        {
            // Runs while the records type selection page is current. Any other page type throws.
            var recordTypeVM = CurrentPage as SelectPageViewModel<ExportDataRecordsType>;
            if (recordTypeVM == null)
            {
                throw new InvalidCastException("ExportDataWizardViewModel.CreatePagesAccordingToRecordsType:RecordType");
            }

            var selectedDataRecordsType = recordTypeVM.GetValue().Value;
            // A different records type makes the pages after the current one obsolete. They are
            // removed, and the pages for the new type are appended and entered. For example,
            // switching from PeriodicOnly to EventsOnly drops the low, high and waveform pages and
            // adds the event records, high and waveform pages for events.
            if (!selectedDataRecordsType.Equals(GetDataSourceAsData().ExportDataOutputRecordsType))
            {
                GetDataSourceAsData().ExportDataOutputRecordsType = recordTypeVM.GetValue().Value;
                this.ClearOldWizardPages(this.CurrentPageIndex);
                //in this flow - events and periodic are part of the trigger type and not showen in this page!
                this.SetPagesAccordingToRecordsTypeSelection();
            }
            else
            {
                // The same type as before keeps the existing pages, so the wizard only advances.
                // Both periodic types start at the low resolution page, and EventsOnly starts at
                // the event records page.
                MoveToNextPageInPagesArray();

                //set the state for further steps
                switch (GetDataSourceAsData().ExportDataOutputRecordsType)
                {
                    case ExportDataRecordsType.PeriodicAndEvents:
                    case ExportDataRecordsType.PeriodicOnly:
                        this._wizardState = Enums.ExportDataWizardState.LowParametersConfiguration;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.LowParametersConfiguration);
                        break;
                    case ExportDataRecordsType.EventsOnly:
                        this._wizardState = Enums.ExportDataWizardState.EventRecordsSelection;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.EventRecordsSelection);
                        break;

                    default:
                        throw new ArgumentException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_DataRecordsTypeNotSupported", "Data Records type not supported"));
                }
            }
        }

        protected virtual void CreateEventsOnlyStatePages()
        {
            // Choosing events inside the export is offered only for PQDIF exports.
            bool canSelectTickets = GetDataSourceAsData().TaskExportDataType == TaskExportDataType.PQDIF;

            // Appends the event records page, then the high and waveform pages for events. This
            // matches the state order EventRecordsSelection, HighParametersEventBaseConfiguration,
            // WaveformParametersEventBaseConfiguration in MoveToNextPage.
            var eventsViewModel = new EventsRecordsEventsViewModel(GetDataSourceAsData(), this._isWizardRunningInEditMode, false) { IsItPQDIFExport = canSelectTickets };
            eventsViewModel.InitData(this._isWizardRunningInEditMode);
            eventsViewModel.PageType = PageStepType.Middle;
            eventsViewModel.PageLocation = WizardPageLocation.AfterCurrent;
            Pages.Add(eventsViewModel);

            var resPageSource = ResolutionPageSource.Events;
            this.CreateHighResolutionPage(resPageSource);
            this.CreateWaveformResolutionPage(resPageSource);
        }

        protected void CreateEventsLogSelectionPage()
        {
            // The events log page is initialized when it is created and placed after the current
            // page, like the other appended pages.
            var eventsViewModel = new EventsLogEventsViewModel(GetDataSourceAsData(), this._isWizardRunningInEditMode, false);
            eventsViewModel.InitData(this._isWizardRunningInEditMode);
            eventsViewModel.PageType = PageStepType.Middle;
            eventsViewModel.PageLocation = WizardPageLocation.AfterCurrent;
            Pages.Add(eventsViewModel);
        }

        protected bool ReadEventLogEventsConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            // The events log settings are stored as a nested XML container in one configuration
            // value. A missing value returns false, and a parse error is not caught here.
            if (taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.XMLTaskEventLogParameters, out string eventsLogToRecordsXMLStr))
            {
                var eventLogEvents = PQZxmlReader.ReadConfigurationAndValueContainer(eventsLogToRecordsXMLStr, null);
                if (!ReadEventLogEvents(eventLogEvents))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        protected bool ReadDataEventsRecordsConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            // The event-records settings are a nested XML container stored under one key. A
            // missing key returns false.
            if (taskConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskEventToRecordsParameters, out string eventsToRecordsXMLStr))
            {
                var eventsToRecords = PQZxmlReader.ReadConfigurationAndValueContainer(eventsToRecordsXMLStr, null);
                if (!ReadEventsDataRecords(eventsToRecords))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        protected bool ReadEventLogEvents(ConfigurationParameterAndValueContainer eventLogEvents)
        {
            // The three keys are read in order: pre margin, post margin, selected events. The
            // method stops at the first missing key and returns false, but the values assigned
            // before that stay in the data source. The margins are stored as tick counts, the same
            // form GetEventsLogToDataFile writes.
            if (eventLogEvents.TryGetConfigurationValue<long>(StandardConfigurationEnum.XMLTaskEventLogPreEventMargin, out long preEventMarginTicks))
            {
                GetDataSourceAsData().EventLogSelectedEvents.PreEventMargin = new TelroLor.PQZTimeSpan(preEventMarginTicks);
            }
            else
            {
                return false;
            }
            if (eventLogEvents.TryGetConfigurationValue<long>(StandardConfigurationEnum.XMLTaskEventLogPostEventMargin, out long postEventMarginTicks))
            {
                GetDataSourceAsData().EventLogSelectedEvents.PostEventMargin = new TelroLor.PQZTimeSpan(postEventMarginTicks);
            }
            else
            {
                return false;
            }

            if (eventLogEvents.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS, out string events))
            {
                List<FENROBEX.Data.Events.Enums.EventClass> selectedStandardEvents;
                List<Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>> selectedCustomEvents;

                // A single stored string holds both the standard event classes and the custom
                // events, where each custom event is an event class with a uint value. It is split
                // into the two lists.
                FENROBEX.Data.Events.EventXMLUtility.ReadEventsAndCustomEVents(events, out selectedStandardEvents, out selectedCustomEvents);

                GetDataSourceAsData().EventLogSelectedEvents.SelectedEvents = selectedStandardEvents;
                GetDataSourceAsData().EventLogSelectedEvents.SelectedCustomEVents = selectedCustomEvents;
            }
            else
            {
                return false;
            }
            return true;
        }

        protected bool ReadEventsDataRecords(ConfigurationParameterAndValueContainer eventsToRecords)
        {
            // Same scheme as ReadEventLogEvents, but with the event record margin keys, and it
            // fills EventRecordsSelectedEvents. GetEventsToRecordsToDataFile writes the matching
            // container.
            if (eventsToRecords.TryGetConfigurationValue<long>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPreEvent, out long preEventMarginTicks))
            {
                GetDataSourceAsData().EventRecordsSelectedEvents.PreEventMargin = new TelroLor.PQZTimeSpan(preEventMarginTicks);
            }
            else
            {
                return false;
            }
            if (eventsToRecords.TryGetConfigurationValue<long>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPostEvent, out long postEventMarginTicks))
            {
                GetDataSourceAsData().EventRecordsSelectedEvents.PostEventMargin = new TelroLor.PQZTimeSpan(postEventMarginTicks);
            }
            else
            {
                return false;
            }

            if (eventsToRecords.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS, out string events))
            {
                List<FENROBEX.Data.Events.Enums.EventClass> selectedStandardEvents;
                List<Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>> selectedCustomEvents;

                FENROBEX.Data.Events.EventXMLUtility.ReadEventsAndCustomEVents(events, out selectedStandardEvents, out selectedCustomEvents);

                GetDataSourceAsData().EventRecordsSelectedEvents.SelectedEvents = selectedStandardEvents;
                GetDataSourceAsData().EventRecordsSelectedEvents.SelectedCustomEVents = selectedCustomEvents;
            }
            else
            {
                return false;
            }

            return true;
        }

        protected bool ReadLowParametersConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            //8.	Low Resolution parameters
            if (taskConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_LOW_RESOLUTION_PARAMETERS, out string xmlTaskLowRes))
            {
                // Low resolution parameters are stored per resolution type, as a dictionary of
                // parameter sets. A missing parameter or type value returns false, and whatever
                // was already assigned is kept.
                GetDataSourceAsData().SelectedLowResParameters = TaskXMLUtility.ReadTaskResolutionParameters(xmlTaskLowRes);
            }
            else
            {
                return false;
            }

            //9.	Low resolution type

            if (taskConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.XMLTaskLowResType, out byte resolutionLowType))
            {
                // The stored byte is cast to the enum without a range check, so any byte value is
                // accepted.
                GetDataSourceAsData().SelectedLowResolution = (ResolutionTypeData)resolutionLowType;
            }
            else
            {
                return false;
            }

            // Header-quantity entries are removed after reading. AddMinQuantity puts them back,
            // together with a QMIN copy, when the task is written.
            foreach (var res in GetDataSourceAsData().SelectedLowResParameters.Keys)
            {
                GetDataSourceAsData().SelectedLowResParameters[res].RemoveWhere(x => x.Quantity == QuantityEnum.Header);
            }
            return true;
        }

        protected bool ReadEventBaseHighParametersConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            //14.	Event base high resolution parameters
            if (taskConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskHighResForEvents, out string xmlTaskHighResForEvents))
            {
                // Mirrors ReadLowParametersConfigurations for the event-based high resolution keys
                // written by AddEventBaseParametersToConfigurations and
                // AddEventsRecordsTypeToConfigurations.
                GetDataSourceAsData().SelectedEventsHighResParameters = TaskXMLUtility.ReadTaskResolutionParameters(xmlTaskHighResForEvents);
            }
            else
            {
                return false;
            }

            //15.	Event base high resolution type
            if (taskConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.XMLTaskHighEventsResType, out byte highEventsResolutionType))
            {
                GetDataSourceAsData().SelectedEventsHighResolution = (ResolutionTypeData)highEventsResolutionType;
            }
            else
            {
                return false;
            }
            foreach (var res in GetDataSourceAsData().SelectedEventsHighResParameters.Keys)
            {
                GetDataSourceAsData().SelectedEventsHighResParameters[res].RemoveWhere(x => x.Quantity == QuantityEnum.Header);
            }
            return true;
        }

        protected virtual bool ReadEventBaseWaveformParametersConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            //16.	Event base wave form resolution parameters
            if (taskConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskWaveForEvents, out string xmlTaskWaveForEvents))
            {
                // Waveform parameters are one flat set, not a per-resolution dictionary, so only
                // that one set has its Header entries removed below.
                GetDataSourceAsData().SelectedEventsWaveformResParameters = TaskXMLUtility.ReadTaskParameters(xmlTaskWaveForEvents);
            }
            else
            {
                return false;
            }
            //17.	Event base wave form resolution type
            if (taskConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.XMLTaskWaveEventsResType, out byte waveformEventsResolutionType))
            {
                GetDataSourceAsData().SelectedEventsWaveformResolution = (ResolutionTypeData)waveformEventsResolutionType;
            }
            else
            {
                return false;
            }
            // This step is skipped when either key is missing, because the method has already
            // returned false.
            GetDataSourceAsData().SelectedEventsWaveformResParameters.RemoveWhere(x => x.Quantity == QuantityEnum.Header);
            return true;
        }

        protected bool ReadPeriodBaseHighParametersConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            //18.	Periodic high resolution parameters
            if (taskConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_PERIOD_BASED_HIGH_RESOLUTION_PARAMETERS, out string xmlTaskHighRes))
            {
                // Mirrors the low resolution reader for the periodic high resolution keys that
                // AddPeriodicRecordsTypeToConfigurations writes when its high resolution flag is
                // set.
                GetDataSourceAsData().SelectedPeriodHighResParameters = TaskXMLUtility.ReadTaskResolutionParameters(xmlTaskHighRes);
            }
            else
            {
                return false;
            }

            //19.	Periodic high resolution type

            if (taskConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.XMLTaskHighPeriodResType, out byte highPeriodResolutionType))
            {
                GetDataSourceAsData().SelectedPeriodHighResolution = (ResolutionTypeData)highPeriodResolutionType;
            }
            else
            {
                return false;
            }
            foreach (var res in GetDataSourceAsData().SelectedPeriodHighResParameters.Keys)
            {
                GetDataSourceAsData().SelectedPeriodHighResParameters[res].RemoveWhere(x => x.Quantity == QuantityEnum.Header);
            }
            return true;
        }

        protected bool ReadPeriodBaseWaveformParametersConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            //20.	Periodic wave form resolution parameters
            if (taskConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_PARAMETERS, out string xmlTaskWaveForm))
            {
                // Periodic waveform parameters are read as one flat set, and Header entries are
                // removed from it after the type is read.
                GetDataSourceAsData().SelectedPeriodWaveformResParameters = TaskXMLUtility.ReadTaskParameters(xmlTaskWaveForm);
            }
            else
            {
                return false;
            }

            //21.	Periodic wave form resolution type

            if (taskConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_SELECTED, out byte waveformPeriodResolutionType))
            {
                GetDataSourceAsData().SelectedPeriodWaveformResolution = (ResolutionTypeData)waveformPeriodResolutionType;
            }
            else
            {
                return false;
            }

            GetDataSourceAsData().SelectedPeriodWaveformResParameters.RemoveWhere(x => x.Quantity == QuantityEnum.Header);

            return true;
        }

        /// <summary>
        /// read energy parameters configurations
        /// </summary>
        protected bool ReadEnergyParametersConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            //22.	Energy resolution parameters
            if (taskConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_PERIOD_BASED_ENERGY_RESOLUTION_PARAMETERS, out string xmlTaskEnergyRes))
            {
                // Energy parameters are a flat set, and no Header entries are removed from it. The
                // type byte is cast to EnergyResolutionTypeData without a range check.
                GetDataSourceAsData().SelectedEnergyResParameters = TaskXMLUtility.ReadTaskParameters(xmlTaskEnergyRes);
            }
            else
            {
                return false;
            }

            //23.	Energy resolution type

            if (taskConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_PERIOD_BASED_ENERGY_RESOLUTION_SELECTED, out byte resolutionType))
            {
                GetDataSourceAsData().SelectedEnergyResolution = (EnergyResolutionTypeData)resolutionType;
            }
            else
            {
                return false;
            }

            return true;
        }

        protected void AddExportDataOutputFileRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            // The records type enum is stored as a byte. ReadDataTaskConfigurations reads it back
            // as a byte from the same key.
            var dataRecordsTypeAsByte = (byte)_wizardDataSource.ExportDataOutputRecordsType;
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_EXPORT_DATA_OUTPUT_RECORDS_TYPE, dataRecordsTypeAsByte);
        }

        protected void AddPeriodicRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer, bool doWriteLowRes, bool doWriteHighRes, bool doWriteWaveRes, bool doWriteEnergyRes, bool doWriteEventLog)
        {
            // Each flag writes one pair of values: the resolution type as a byte and the
            // parameters as XML. Low and high resolution parameters go through AddMinQuantity
            // first. Waveform and energy parameters are written as they are. The events log is
            // added as a nested container string. These keys are the ones the matching Read*
            // methods expect.
            if (doWriteLowRes)
            {
                var selectedLowResolutionAsByte = (byte)GetDataSourceAsData().SelectedLowResolution;

                var selectedLowResParameters = TaskXMLUtility.WriteTaskResolutionParameters(AddMinQuantity(GetDataSourceAsData().SelectedLowResParameters), true);

                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.XMLTaskLowResType, selectedLowResolutionAsByte);
                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOW_RESOLUTION_PARAMETERS, selectedLowResParameters);
            }

            if (doWriteHighRes)
            {
                var selectedPeriodHighResolutionAsByte = (byte)GetDataSourceAsData().SelectedPeriodHighResolution;

                var selectedPeriodHighResParameters = TaskXMLUtility.WriteTaskResolutionParameters(AddMinQuantity(GetDataSourceAsData().SelectedPeriodHighResParameters), true);

                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.XMLTaskHighPeriodResType, selectedPeriodHighResolutionAsByte);
                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_PERIOD_BASED_HIGH_RESOLUTION_PARAMETERS, selectedPeriodHighResParameters);
            }

            if (doWriteWaveRes)
            {
                var selectedPeriodWaveformResolotionAsByte = (byte)GetDataSourceAsData().SelectedPeriodWaveformResolution;

                var selectedPeriodWaveformResParameters = TaskXMLUtility.WriteTaskParameters(GetDataSourceAsData().SelectedPeriodWaveformResParameters, true);

                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_SELECTED, selectedPeriodWaveformResolotionAsByte);
                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_PARAMETERS, selectedPeriodWaveformResParameters);
            }

            if (doWriteEnergyRes)
            {
                var selectedEnergyResolotionAsByte = (byte)GetDataSourceAsData().SelectedEnergyResolution;

                var selectedEnergyResParameters = TaskXMLUtility.WriteTaskParameters(GetDataSourceAsData().SelectedEnergyResParameters, true);

                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_PERIOD_BASED_ENERGY_RESOLUTION_SELECTED, selectedEnergyResolotionAsByte);
                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_PERIOD_BASED_ENERGY_RESOLUTION_PARAMETERS, selectedEnergyResParameters);
            }

            if (doWriteEventLog)
            {
                // GetEventsLogToDataFile builds the nested container, and it is serialized into a
                // single string value so ReadEventLogEventsConfigurations can parse it back as a
                // whole.
                string eventLogStr = PQZxmlWriter.WriteParameterAndValueContainer(GetEventsLogToDataFile(), false, false, null);
                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.XMLTaskEventLogParameters, eventLogStr);
            }
        }

        protected virtual async Task worker_DoWorkInitialAvailableParametersFromServer(object sender, DoWorkEventArgs e)
        {
            // When _needToInitialParams is false, nothing is fetched and the lists loaded earlier
            // stay in the data source. InitialAvailableParameters awaits this method directly and
            // passes null for e, so e must not be used here.
            _availableParametersRequestFailed = false;
            if (_needToInitialParams)
            {//Connect to the server

                string requestXML;
                try
                {
                    // The existing lists are cleared before the request. If the request then
                    // fails, they stay empty instead of keeping results from an older time range.
                    GetDataSourceAsData().SelectedComponentsAvailableParameters.Clear();
                    GetDataSourceAsData().SelectedComponentsAvailableParametersAutoBase.Clear();

                    //Create the request
                    var request = new FENROBEXRequest();
                    var requestOperationConfigurations = new ConfigurationParameterAndValueContainer();
                    // A UTC bound still at its minimum value is filled from the non-UTC start or
                    // end time of the data source before it is sent.
                    if (this._wizardDataSource.DataStartTimeUTC == TelroLor.PQZDateTime.MinValue)
                    {
                        this._wizardDataSource.DataStartTimeUTC = _wizardDataSource.DataStartTime;
                    }
                    if (this._wizardDataSource.DataEndTimeUTC == TelroLor.PQZDateTime.MinValue)
                    {
                        this._wizardDataSource.DataEndTimeUTC = _wizardDataSource.DataEndTime;
                    }

                    requestOperationConfigurations.AddParamWithValue(StandardConfigurationEnum.XMLMeasurementAndRecordsSearchStartTime, this._wizardDataSource.DataStartTimeUTC);
                    requestOperationConfigurations.AddParamWithValue(StandardConfigurationEnum.XMLMeasurementAndRecordsSearchEndTime, this._wizardDataSource.DataEndTimeUTC);

                    // A second, one-minute window near the end time is also queried. If the end
                    // time is the maximum value, the window is one minute before it, so no time
                    // past the maximum is computed. Otherwise it is the minute after it. For
                    // example, an end time of 10:00 gives a window from 10:00 to 10:01.
                    PQZDateTime dataSearchEndTimeMinus1Min = _wizardDataSource.DataEndTimeUTC;
                    PQZDateTime dataSearchEndTimePlus1Min = _wizardDataSource.DataEndTimeUTC;

                    if (dataSearchEndTimeMinus1Min == PQZDateTime.MaxValue)
                    {
                        dataSearchEndTimeMinus1Min = _wizardDataSource.DataEndTimeUTC - PQZTimeSpan.FromMinutes(1);
                    }
                    else
                    {
                        dataSearchEndTimePlus1Min = _wizardDataSource.DataEndTimeUTC + PQZTimeSpan.FromMinutes(1);
                    }

                    // Every component request shares these two containers, which are built once.
                    var requestOperationConfigurationsMinus1Min = new ConfigurationParameterAndValueContainer();
                    requestOperationConfigurationsMinus1Min.AddParamWithValue(StandardConfigurationEnum.XMLMeasurementAndRecordsSearchStartTime, dataSearchEndTimeMinus1Min);
                    requestOperationConfigurationsMinus1Min.AddParamWithValue(StandardConfigurationEnum.XMLMeasurementAndRecordsSearchEndTime, dataSearchEndTimePlus1Min);

                    //for each selected component
                    List<uint> selectedCompfeederIDsUn = new List<uint>();
                    // Feeder IDs are recorded in selection order. A component that is not a feeder
                    // item is recorded as feeder 0. The list gives one entry per component in the
                    // same order as the requests, and the dictionary groups the IDs by component
                    // key.
                    Dictionary<Guid, HashSet<uint>> selectedCompfeederIDs = new Dictionary<Guid, HashSet<uint>>();
                    foreach (ComponentTreeItemViewModelCUI selectedComponent in _wizardDataSource.SelectedTreeComponents)
                    {
                        // Each component adds two records in a fixed order, first the full range
                        // and then the end window. The response is read back by position on that
                        // assumption.
                        var operationRequest = new OperationRequestRecord(selectedComponent.ComponentKey, OperationType.GetRecordsAvailableParameters,
                            requestOperationConfigurations);
                        request.AddRecord(operationRequest);

                        var operationRequest1m = new OperationRequestRecord(selectedComponent.ComponentKey, OperationType.GetRecordsAvailableParameters,
                            requestOperationConfigurationsMinus1Min);
                        request.AddRecord(operationRequest1m);

                        var compFeeder = selectedComponent as SelectComponentsComponentFeederTreeItemViewModelCUI;
                        if (!selectedCompfeederIDs.ContainsKey(selectedComponent.ComponentKey))
                        {
                            selectedCompfeederIDs[selectedComponent.ComponentKey] = new HashSet<uint>();
                        }

                        if (compFeeder != null)
                        {
                            selectedCompfeederIDsUn.Add(compFeeder.FeederID);
                            selectedCompfeederIDs[selectedComponent.ComponentKey].Add(compFeeder.FeederID);
                        }
                        else
                        {
                            selectedCompfeederIDsUn.Add(0);
                            selectedCompfeederIDs[selectedComponent.ComponentKey].Add(0);
                        }
                    }

                    requestXML = PQZxmlWriter.WriteMessage(request, true, null);
                    // The synchronous _xmlRequest delegate runs on a thread-pool thread, so
                    // awaiting it leaves the calling thread free while the server answers.
                    var responseObj = PQZxmlReader.ReadMessage(await Task.Run(() => { return _xmlRequest(requestXML); }),
                        null, false);

                    // A reply that is not a response message is turned into an exception, which
                    // the catch below records as a failed request.
                    FENROBEXResponse response = responseObj as FENROBEXResponse;
                    if (response == null)
                    {
                        throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_FailedToLoadTheResponseIsEmpty", "Failed to load: The response is empty"));
                    }
                    // read every each 2 records
                    HashSet<uint> compFeederIDForComponent;
                    List<ComponentAvailableParametersContainerData> tempDic = new List<ComponentAvailableParametersContainerData>();
                    List<ComponentAvailableParametersContainerData> tempDic1 = new List<ComponentAvailableParametersContainerData>();
                    // i walks the records in steps of two, and i/2 gives the component index. For
                    // example, with 3 components i takes the values 0, 2 and 4, records 0/1, 2/3
                    // and 4/5 are read, and the feeder list is read at 0, 1 and 2.
                    for (int i = 0; i < _wizardDataSource.SelectedTreeComponents.Count * 2; i = i + 2)
                    {//get the available parameters

                        // An error record or a non-OK status for any component fails the whole
                        // request. No partial list is kept.
                        var currRecord = response.GetRecord(i);
                        if (currRecord is ErrorRecord)
                        {
                            throw new System.Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_FailedToLoadFile", "Failed to load"));
                        }

                        var operationRec = currRecord as OperationResponseRecord;
                        if (operationRec == null || operationRec.Status != PQZStatus.OK)
                        {
                            throw new System.Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_FailedToLoadFile", "Failed to load"));
                        }
                        try
                        {
                            // The feeder ID comes from the per-component list. If i/2 is outside
                            // that list, the feeder set of the last dictionary entry is used
                            // instead.
                            compFeederIDForComponent = new HashSet<uint> { selectedCompfeederIDsUn[i / 2] };
                        }
                        catch
                        {
                            compFeederIDForComponent = selectedCompfeederIDs.Last().Value;
                        }
                        foreach (var feederID in compFeederIDForComponent.ToList())
                        {
                            // The first record of each pair holds the full-range result and is
                            // stored with the flag true. It is added once for each feeder ID in
                            // the chosen set.
                            tempDic.Add(new ComponentAvailableParametersContainerData(operationRec.OperationConfigurationResult, feederID, true));
                        }

                        //get the available parameters for auto base
                        currRecord = response.GetRecord(i + 1);
                        if (currRecord is ErrorRecord)
                        {
                            throw new System.Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_FailedToLoadFile", "Failed to load"));
                        }

                        operationRec = currRecord as OperationResponseRecord;
                        if (operationRec == null || operationRec.Status != PQZStatus.OK)
                        {
                            throw new System.Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_FailedToLoadFile", "Failed to load"));
                        }
                        try
                        {
                            compFeederIDForComponent = new HashSet<uint> { selectedCompfeederIDsUn[i / 2] };
                        }
                        catch
                        {
                            compFeederIDForComponent = selectedCompfeederIDs.Last().Value;
                        }
                        foreach (var feederID in compFeederIDForComponent.ToList())
                        {
                            // The second record, for the end window, is stored with the flag false
                            // in a separate list.
                            tempDic1.Add(new ComponentAvailableParametersContainerData(operationRec.OperationConfigurationResult, feederID, false));
                        }
                    }
                    // The end-window results become SelectedComponentsAvailableParameters and the
                    // full-range results become the auto-base list. Both are replaced only after
                    // every record has passed its checks.
                    GetDataSourceAsData().SelectedComponentsAvailableParameters = tempDic1;
                    GetDataSourceAsData().SelectedComponentsAvailableParametersAutoBase = tempDic;

                }
                catch
                {
                    // Any exception, from building the request to reading the records, is reported
                    // only through this flag.
                    _availableParametersRequestFailed = true;
                }
            }
        }

        /// <summary>
        /// run after getting the parameters for available components
        /// </summary>
        protected virtual void worker_RunWorkerCompletedInitialAvailableParametersFromServer(object sender, RunWorkerCompletedEventArgs e)
        {
            // Freshly fetched lists mean that every parameter page already created must be
            // initialized again.
            if (_needToInitialParams)
            {
                InitParametersIfInEditMode();
            }

            // For event-based triggers the high resolution page for events comes right after
            // components selection. Every other trigger type goes through the records type flow,
            // which may also rebuild pages.
            if (_wizardDataSource.TriggerType == TriggerType.EventBase)
            {
                this._wizardState = Enums.ExportDataWizardState.HighParametersEventBaseConfiguration;
                this._wizardStateFlow.Push(Enums.ExportDataWizardState.HighParametersEventBaseConfiguration);

                MoveToNextPageInPagesArray();

            }
            else
            {
                CreatePagesAccordingToRecordsTypeFlow();
            }

            // If the records type flow ended on the low resolution page, that page is checked for
            // any available parameters. For example, a time range with no recorded configuration
            // gives a count of 0 and the failure message.
            var selectLowParametersPageViewModelData = CurrentPage as SelectLowParametersPageViewModelData;
            if (selectLowParametersPageViewModelData != null)
            {
                if (_needToInitialParams)
                {
                    selectLowParametersPageViewModelData.Init(this._isWizardRunningInEditMode);
                }
                if (selectLowParametersPageViewModelData.CurrentWorkspace.AvailableParametersCount() == 0)
                {
                    this.VisualState = WizardVisualState.Fail;
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_NoConfigurationFoundInPeriodPleaseChangeTimes", "No configuration found in the selected period. Please change times.");
                    // Returning here leaves _needToInitialParams set. After the user changes the
                    // time range and comes back, the parameters are fetched again.
                    return;
                }
            }
            // Cleared only on success, so later Next presses reuse the lists loaded here until the
            // component selection changes.
            _needToInitialParams = false;
            VisualState = WizardVisualState.NotificationsHidden;
            NotificationMessage = "";

        }

        /// <summary>
        /// Initiate new worker that will try adding new task to FENROBEX server.
        /// </summary>
        protected virtual void worker_DoWorkTryAddNewTask(object sender, DoWorkEventArgs e)
        {
            // Runs on the BackgroundWorker that CreateNewTaskAsync starts. The result goes back
            // only through _wizardEndedSuccessfully, which the completion handler reads.
            try
            {
                //1.	Basic configuration parameters
                var basicConfigurations = new ConfigurationParameterAndValueContainer();
                //2.	Task configuration parameters
                var taskConfigurations = new ConfigurationParameterAndValueContainer();

                // Common values are written into both containers first. Then come the task-type
                // values in the basic container and the records and parameters in the task
                // container.
                this.WriteCommonConfigurations(basicConfigurations, taskConfigurations, this._taskType, this._taskVersion, false);

                //task type specific configurations 
                this.WriteTaskConfigurations(basicConfigurations, this._taskCode, this._taskVersion);
                this.WriteRunningTimeConfigurations(taskConfigurations);

                //set the task configurations
                string taskConfContainerStr = PQZxmlWriter.WriteParameterAndValueContainer(taskConfigurations, false, false, null);
                // The task container is serialized into a single string here, so it must be
                // complete at this point. Later changes to taskConfigurations would not be sent.
                basicConfigurations.AddParamWithValue(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, taskConfContainerStr);

                //create new task configuration
                bool wizardEndedSuccessfully = false;
                // A new task is sent as an add request. In edit mode the same container updates
                // the stored task instead.
                if (!this._isWizardRunningInEditMode)
                {
                    wizardEndedSuccessfully = this.CreateANewTask(basicConfigurations);
                }
                else
                {
                    wizardEndedSuccessfully = this.UpdateExistingTask(basicConfigurations);
                }
                _wizardEndedSuccessfully = wizardEndedSuccessfully;
            }
            catch
            {
                // Any exception, including the ones CreateANewTask throws for a rejected response,
                // counts as a failed attempt.
                _wizardEndedSuccessfully = false;
            }
        }

        /// <summary>
        /// Runs after the worker tried adding new task to FENROBEX server.
        /// </summary>
        protected virtual void worker_RunWorkerCompletedTryAddNewTask(object sender, RunWorkerCompletedEventArgs e)
        {
            // CreateNewTaskAsync subscribes both handlers on every start. Removing them here keeps
            // a second attempt from running the add or update twice.
            _worker.DoWork -= new DoWorkEventHandler(worker_DoWorkTryAddNewTask);
            _worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedTryAddNewTask);

            if (_wizardEndedSuccessfully)
            {
                this.VisualState = WizardVisualState.SuccessfulFinish;
                if (this._isWizardRunningInEditMode)
                {
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_AddTaskWizard_TaskUpdatedSuccessfully", "Task Updated Successfully");
                }
                else
                {
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_AddTaskWizard_TaskAddedSuccessfully", "Task Added Successfully");
                }

                // Only the message differs between a new task and an edit. Both report success
                // through the SuccessfulFinish visual state.
                _wizardState = Enums.ExportDataWizardState.NewTaskCreated;
                this._wizardStateFlow.Push(Enums.ExportDataWizardState.NewTaskCreated);
            }
            else
            {
                this.VisualState = WizardVisualState.Fail;
                if (this._isWizardRunningInEditMode)
                {
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Failed to Edit task", "Failed to Edit task");
                }
                else
                {
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Failed to Add task", "Failed to Add task");
                }
            }

            // The state becomes NewTaskCreated whether or not the attempt succeeded, so the next
            // Next press closes the wizard through OnWizardClose.
            _wizardState = Enums.ExportDataWizardState.NewTaskCreated;
            this._wizardStateFlow.Push(Enums.ExportDataWizardState.NewTaskCreated);

            // The Next button caption and its enabled state depend on the new state, so both are
            // refreshed.
            RaisePropertyChanged("NextButtonCaption");
            MoveNextCommand.Refresh();
        }

        /// <summary>
        /// Builds new sets for writing. Each Header parameter becomes two entries, a clone with
        /// Quantity QMIN followed by the original. Values parameters are kept as they are, and
        /// parameters with any other quantity are dropped. Keys with empty sets still appear. For
        /// example, {A:Header, B:Values, C:other} becomes {A clone as QMIN, A, B}.
        /// </summary>
        private Dictionary<ResolutionTypeData, HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>> AddMinQuantity(Dictionary<ResolutionTypeData, HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>> values)
        {
            var oldValues = values;
            var newValues = new Dictionary<ResolutionTypeData, HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>>();
            foreach (var result in oldValues)
            {
                if (!newValues.ContainsKey(result.Key))
                {
                    newValues[result.Key] = new HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>();
                }
                // The set is copied to a list before iterating, and only the new dictionary is
                // changed, so the input sets keep their contents.
                foreach (var param in new List<FENROBEX.Data.Measurements.MeasurementParameterBase>(result.Value))
                {
                    if (param.Quantity == QuantityEnum.Header)
                    {
                        // Clone keeps the original Header parameter unchanged while the copy is
                        // given the QMIN quantity.
                        FENROBEX.Data.Measurements.MeasurementParameterBase clone = param.Clone() as FENROBEX.Data.Measurements.MeasurementParameterBase;
                        clone.Quantity = QuantityEnum.QMIN;
                        newValues[result.Key].Add(clone);
                        newValues[result.Key].Add(param);
                    }
                    else if (param.Quantity == QuantityEnum.Values)
                    {
                        newValues[result.Key].Add(param);
                    }
                }
            }
            return newValues;
        }

        protected void CreateNewTaskAsync()
        {
            // Returns right after starting the worker. The result and the state change arrive
            // later in worker_RunWorkerCompletedTryAddNewTask.
            this.VisualState = WizardVisualState.LoadingData;
            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_TryingToCreateANewTask", "Trying to create a new task...");

            // These subscriptions are paired with the unsubscriptions in the completion handler.
            _worker.DoWork += new DoWorkEventHandler(worker_DoWorkTryAddNewTask);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedTryAddNewTask);

            _worker.RunWorkerAsync();
        }

        protected async Task InitialAvailableParameters(bool setBaseAuto)
        {
            // The loading message stays until the fetch either fails or the completion step clears
            // or replaces it.
            this.VisualState = WizardVisualState.LoadingData;
            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

            await worker_DoWorkInitialAvailableParametersFromServer(this, null);

            // On failure the state is not changed and no page is added, so pressing Next again
            // repeats the same request.
            if (_availableParametersRequestFailed)
            {
                this.VisualState = WizardVisualState.Fail;
                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_FailedToLoadFile", "Failed to load");
                return;
            }

            // Called directly, not through a worker, so it runs on the same context as the await's
            // continuation.
            worker_RunWorkerCompletedInitialAvailableParametersFromServer(this, null);
        }

        protected bool CreateANewTask(ConfigurationParameterAndValueContainer addNewTaskConfigurationContainer)
        {
            //Create the request
            var request = new FENROBEXRequest();
            // A single add record with no component key carries the whole task configuration.
            var operationRequest = new OperationRequestRecord(null, OperationType.AddNewReport, addNewTaskConfigurationContainer);

            request.AddRecord(operationRequest);

            string requestXML = PQZxmlWriter.WriteMessage(request, true, null);
            // Blocking server call. It runs on the background worker thread that calls this
            // method.
            string responseXML = _xmlRequest(requestXML);
            object responseObj = PQZxmlReader.ReadMessage(responseXML, null, false);
            FENROBEXResponse response = responseObj as FENROBEXResponse;

            ErrorRecord errRec = response.GetRecord(0) as ErrorRecord;
            if (errRec != null)
            {
                throw new System.Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_FailToAddTask", "Fail to add task"));
            }

            OperationResponseRecord operationRec = response.GetRecord(0) as OperationResponseRecord;
            if (operationRec == null || operationRec.Status != PQZStatus.OK)
            {
                throw new System.Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_FailToAddTask", "Fail to add task"));
            }
            // An OK status alone is not enough. The task counts as added only when the result
            // contains a task ID. Every failure is an exception, so the caller's catch turns it
            // into a failed attempt.
            if (!operationRec.OperationConfigurationResult.Contains(StandardConfigurationEnum.STD_TASK_ID))
            {
                throw new System.Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_FailToAddTask", "Fail to add task"));
            }
            return true;
        }

        /// <summary>
        /// Fill data source with configurations.
        /// </summary>
        protected override void FillDataSourceWithConfigurations(ConfigurationParameterAndValueContainer confContainer)
        {
            //read common configurations
            if (!ReadCommonExportTaskConfigurations(confContainer))
                this._isConfigurationCorrectInEditMode = false;

            // Every failed read marks the edit-mode configuration as incorrect, and reading
            // continues.
            ConfigurationParameterAndValueContainer taskConfigurations = null;
            if (!confContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, out string taskConfContainerStr))
            {
                this._isConfigurationCorrectInEditMode = false;
            }
            else
            {
                taskConfigurations = PQZxmlReader.ReadConfigurationAndValueContainer(taskConfContainerStr, null);
            }

            // Reads the records type, the parameters, the wait time and the electrical map into
            // the data source.
            if (!ReadDataTaskConfigurations(taskConfigurations))
            {
                this._isConfigurationCorrectInEditMode = false;
            }

            // Missing optional flags get defaults: combined output off, scaled units on, running
            // only on the triggering component on, and all triggers as the start event.
            if (this._isConfigurationCorrectInEditMode)
            {
                if (!taskConfigurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_IS_COMBINE_OUTPUTS, out bool isCombineFile))
                {
                    isCombineFile = false;
                }
                this._wizardDataSource.IsCombineOutputFile = isCombineFile;

                if (!taskConfigurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_IS_FORMAT_VALUES, out bool isScaleUnits))
                {
                    isScaleUnits = true;
                }
                this._wizardDataSource.IsScaleUnits = isScaleUnits;

                // This flag is a custom configuration addressed by its name and type, not a
                // standard key.
                if (!taskConfigurations.TryGetConfigurationValue<bool>(new CustomConfiguration(CustomConfigurationEnum.XMLRunOnlyOnTriggeredComponent.ToString(), FENROBEXType.BOOL), out bool runOnTriggeredComp))
                {
                    runOnTriggeredComp = true;
                }
                this._wizardDataSource.RunOnlyOnTriggeredComponent = runOnTriggeredComp;

                if (!taskConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_START_EVENT_TRIGGER_TYPE, out byte startEventTriggerTypeAsByte))
                {
                    startEventTriggerTypeAsByte = (byte)StartEventTriggerType.AllTriggers;
                }
                this._wizardDataSource.StartEventSelectedValue = (FENROBEX.Data.Common.Enums.StartEventTriggerType)startEventTriggerTypeAsByte;
            }

            // When the task configuration was read correctly, entries that exist only in the outer
            // container are added to it before localization settings are read from it. Otherwise
            // the outer container itself is used, and since it already contains each of its own
            // entries the loop adds nothing.
            var commonConfigurationsWithNewPages = confContainer;
            if (this._isConfigurationCorrectInEditMode)
            {
                commonConfigurationsWithNewPages = taskConfigurations;
            }

            foreach (var validRelatedConfiguration in confContainer.GetAllConfigurationsParameterAndValues())
            {
                if (!commonConfigurationsWithNewPages.Contains(validRelatedConfiguration.ConfigurationParameter))
                {
                    commonConfigurationsWithNewPages.Add(validRelatedConfiguration);
                }
            }

            this.GetLocalizationSettingsOrSetDefault(commonConfigurationsWithNewPages);
        }

        protected virtual void AddEventBaseParametersToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            var highEventsResLevelAsByte = (byte)GetDataSourceAsData().SelectedEventsHighResolution;
            var waveformEventsResLevelAsByte = (byte)GetDataSourceAsData().SelectedEventsWaveformResolution;

            // High resolution parameters for events go through AddMinQuantity, and waveform
            // parameters are written as they are. The keys are the ones
            // ReadEventBaseHighParametersConfigurations and
            // ReadEventBaseWaveformParametersConfigurations read.
            var highEventsParameters = TaskXMLUtility.WriteTaskResolutionParameters(AddMinQuantity(GetDataSourceAsData().SelectedEventsHighResParameters), true);
            var waveformEventsParameters = TaskXMLUtility.WriteTaskParameters(GetDataSourceAsData().SelectedEventsWaveformResParameters, true);

            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.XMLTaskHighEventsResType, highEventsResLevelAsByte);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.XMLTaskHighResForEvents, highEventsParameters);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.XMLTaskWaveEventsResType, waveformEventsResLevelAsByte);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.XMLTaskWaveForEvents, waveformEventsParameters);
        }

        protected virtual void SetPagesAccordingToRecordsTypeSelection()
        {
            //the RecordsTypeSelectionViewModelData page is not shown in event base flow so no need to set it again. should be add to data source - if needed
            if (this._wizardDataSource.TriggerType != TriggerType.EventBase)
            {
                // This records-type branch runs only for non-event triggers. Pages are appended
                // after the current records type page, the state is pushed, the notifications page
                // is added last, and then the wizard moves one page forward into the new sequence.
                var selectedDataRecordsType = GetDataSourceAsData().ExportDataOutputRecordsType;
                switch (selectedDataRecordsType)
                {
                    case ExportDataRecordsType.PeriodicAndEvents:
                        this.SetCreatePeriodicOnlyStatePages();
                        this.CreateEventsOnlyStatePages();
                        // When periodic and event pages are both added, the low resolution page
                        // after the current one is initialized again before it is entered.
                        var nextTimePage = Pages[CurrentPageIndex + 1] as SelectLowParametersPageViewModelData;
                        if (nextTimePage != null)
                        {
                            nextTimePage.Init(this._isWizardRunningInEditMode);
                        }

                        //set the state for further steps
                        this._wizardState = Enums.ExportDataWizardState.LowParametersConfiguration;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.LowParametersConfiguration);
                        break;

                    case ExportDataRecordsType.PeriodicOnly:
                        this.SetCreatePeriodicOnlyStatePages();
                        // For periodic-only exports the page at the current index is the one
                        // checked and initialized.
                        var nextTimePage2 = Pages[CurrentPageIndex] as SelectLowParametersPageViewModelData;
                        if (nextTimePage2 != null)
                        {
                            nextTimePage2.Init(this._isWizardRunningInEditMode);
                        }

                        //set the state for further steps
                        this._wizardState = Enums.ExportDataWizardState.LowParametersConfiguration;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.LowParametersConfiguration);
                        break;

                    case ExportDataRecordsType.EventsOnly:
                        this.CreateEventsOnlyStatePages();

                        //set the state for further steps
                        this._wizardState = Enums.ExportDataWizardState.EventRecordsSelection;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.EventRecordsSelection);
                        break;
                    default:
                        throw new ArgumentException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_DataRecordsTypeNotSupported", "Data Records type not supported"));
                }

                //add page: NotificationsWindow
                this.CreateNotificationsPage(true, System.Windows.Visibility.Visible);
                // The move happens after the state was pushed and every page was added, so the
                // page entered belongs to the state just pushed.
                MoveToNextPageInPagesArray();
            }
        }

        protected virtual void AddEventsRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            // The selected events and margins go in as one nested container string, followed by
            // the same high resolution and waveform keys for events that
            // AddEventBaseParametersToConfigurations writes.
            string eventsToRecordsToDataFileStr = PQZxmlWriter.WriteParameterAndValueContainer(GetEventsToRecordsToDataFile(), false, false, null);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.XMLTaskEventToRecordsParameters, eventsToRecordsToDataFileStr);

            //Add event base high configuration
            var highResLevelAsByte = (byte)GetDataSourceAsData().SelectedEventsHighResolution;
            var highResParameters = TaskXMLUtility.WriteTaskResolutionParameters(AddMinQuantity(GetDataSourceAsData().SelectedEventsHighResParameters), true);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.XMLTaskHighEventsResType, highResLevelAsByte);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.XMLTaskHighResForEvents, highResParameters);


            //Add event base waveform configuration
            var waveformResLevelAsByte = (byte)GetDataSourceAsData().SelectedEventsWaveformResolution;
            var waveformResParameters = TaskXMLUtility.WriteTaskParameters(GetDataSourceAsData().SelectedEventsWaveformResParameters, true);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.XMLTaskWaveEventsResType, waveformResLevelAsByte);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.XMLTaskWaveForEvents, waveformResParameters);

        }

        /// <summary>
        /// Write the running time configurations of the task.
        /// </summary>
        /// <param name="addOnTaskConfigurationContainer"></param>
        protected virtual void WriteRunningTimeConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            // The records type is written first. ReadDataTaskConfigurations reads it before the
            // parameters because it decides which parameters to expect.
            this.AddExportDataOutputFileRecordsTypeToConfigurations(addOnTaskConfigurationContainer);

            //12.	Wait for data in X hours - relevant to Instance trigger type only if  user did not select "run now"
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_WAIT_FOR_DATA_TIME_IN_HOURS, this._wizardDataSource.WaitForDataInHours);

            //6.	Task output folder parameters
            this.AddTaskOutputFolderConfigurations(addOnTaskConfigurationContainer);

            #region Create records configurations
            // Event-based triggers always write only the event-based parameters, whatever the
            // records type. For other triggers the records type decides, and None writes no
            // records parameters.
            if (GetDataSourceAsData().TriggerType == TriggerType.EventBase)
            {
                this.AddEventBaseParametersToConfigurations(addOnTaskConfigurationContainer);
            }
            else
            {
                switch (GetDataSourceAsData().ExportDataOutputRecordsType)
                {
                    case ExportDataRecordsType.PeriodicAndEvents:
                        //Add task records type parameters
                        this.SetAddPeriodicRecordsTypeToConfigurations(addOnTaskConfigurationContainer);
                        this.AddEventsRecordsTypeToConfigurations(addOnTaskConfigurationContainer);
                        break;

                    case ExportDataRecordsType.PeriodicOnly:
                        //Add task records type parameters
                        this.SetAddPeriodicRecordsTypeToConfigurations(addOnTaskConfigurationContainer);
                        break;

                    case ExportDataRecordsType.EventsOnly:
                        //Add events record type parameters to task configurations
                        this.AddEventsRecordsTypeToConfigurations(addOnTaskConfigurationContainer);
                        break;
                    case ExportDataRecordsType.None:
                    default:
                        break;
                }
            }
            #endregion Create records configurations

            //7.	Component electrical map parameters
            string componentsMapXML = TaskXMLUtility.WriteComponentsElectricalMap(this._wizardDataSource.SelectedComponentsElecricalMapping, false);
            // The electrical map of the selected components is written for every trigger and
            // records type.
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.XMLTaskSelectedComponentsElectricalMap, componentsMapXML);
        }

        protected virtual void CreateInstanceBaseConfigurationFlow()
        {
            // Pages[1] is the trigger type page, which is behind the user once this flow starts.
            this.Pages[1].PageLocation = WizardPageLocation.BeforeCurrent;
            var page2 = new SingleConfigurationViewModel(this._wizardDataSource, this._isWizardRunningInEditMode, true, true);
            page2.PageType = PageStepType.Middle;
            // In edit mode the pages are built before MoveToTheFirstPage shows the first page, so
            // the new page must not be marked current.
            if (this._isWizardRunningInEditMode)
            {
                page2.PageLocation = WizardPageLocation.AfterCurrent;
            }
            else
            {
                page2.PageLocation = WizardPageLocation.Current;
            }
            //set the next page page
            Pages.Add(page2);
            //Add components
            CreateComponentsPage();

            //Add record type page, records page, parameters page and notification page
            CreateRecordsSelectionPages();
            // Records-type pages can be built only when a type is already known, as it is for an
            // edited task. CreateTriggerConfigurations resets the type to None, so a new task gets
            // these pages later through the records type flow.
            if (_wizardDataSource.ExportDataOutputRecordsType != ExportDataRecordsType.None)
            {
                CreateDataRecordsTypePages();
            }

            // Page order after this call: single configuration, components, records type, then the
            // data pages when a type is set. It matches the states TriggerConfiguration,
            // ComponentsSelection and RecordsTypeSelection.
            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            CurrentPage = page2;

            //set the state for further steps
            this._wizardState = Enums.ExportDataWizardState.TriggerConfiguration;
            this._wizardStateFlow.Push(Enums.ExportDataWizardState.TriggerConfiguration);
        }

        protected virtual void CreateScheduleBaseConfigurationFlow()
        {
            var scheduledTriggerPage = new ScheduleConfigurationViewModel(this._wizardDataSource, this._isWizardRunningInEditMode);
            if (this._isWizardRunningInEditMode)
            {
                scheduledTriggerPage.PageLocation = WizardPageLocation.AfterCurrent;
            }
            else
            {
                scheduledTriggerPage.PageLocation = WizardPageLocation.Current;
            }
            scheduledTriggerPage.PageType = PageStepType.Middle;
            //set the next page page
            Pages.Add(scheduledTriggerPage);

            // The schedule page becomes current at once. The data interval page is appended
            // directly after it, because the ScheduleTriggerConfiguration case reads it at the
            // next index.
            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            CurrentPage = scheduledTriggerPage;

            var scheduledDataIntervalPage = new DataIntervalConfigurationViewModel(this._wizardDataSource, this._isWizardRunningInEditMode);
            scheduledDataIntervalPage.PageType = PageStepType.Middle;
            scheduledDataIntervalPage.PageLocation = WizardPageLocation.AfterCurrent;
            //set the next page page
            Pages.Add(scheduledDataIntervalPage);

            CreateComponentsPage();
            //Add record type page, records page, parameters page and notification page
            CreateRecordsSelectionPages();
            // As in the single-run flow, the data pages are added only when a records type is
            // already set.
            if (GetDataSourceAsData().ExportDataOutputRecordsType != ExportDataRecordsType.None)
            {
                CreateDataRecordsTypePages();
            }

            //set the state for further steps
            this._wizardState = Enums.ExportDataWizardState.ScheduleTriggerConfiguration;
            this._wizardStateFlow.Push(Enums.ExportDataWizardState.ScheduleTriggerConfiguration);
        }

        protected virtual void CreateEventBaseConfigurationFlow()
        {
            // The loading message is set and cleared within the same synchronous call, around
            // InitData of the events page.
            this.VisualState = WizardVisualState.LoadingData;
            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

            var eventBaseEventsViewModel = new EventBaseEventsViewModel(this._wizardDataSource, false, false);
            eventBaseEventsViewModel.InitData(this._isWizardRunningInEditMode);


            this.VisualState = WizardVisualState.NotificationsHidden;
            this.NotificationMessage = "";

            // Edit mode builds the pages before MoveToTheFirstPage shows the first page, so this
            // page is only marked as coming later.
            if (this._isWizardRunningInEditMode)
            {
                eventBaseEventsViewModel.PageLocation = WizardPageLocation.AfterCurrent;
            }
            else
            {
                eventBaseEventsViewModel.PageLocation = WizardPageLocation.Current;
            }
            eventBaseEventsViewModel.PageType = PageStepType.Middle;
            Pages.Add(eventBaseEventsViewModel);

            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            CurrentPage = eventBaseEventsViewModel;

            // The event-based flow has no records type page. Components, high resolution and
            // waveform pages for events, and notifications follow the events page.
            this.CreateEventBaseComponentsHighConfigurationNotificationsPagesOnEventsTriggerTypeFlow();

            //set the state for further steps

            this._wizardState = Enums.ExportDataWizardState.TriggerConfiguration;
            this._wizardStateFlow.Push(Enums.ExportDataWizardState.TriggerConfiguration);
        }

        #region data trigger page and  onward
        protected virtual void CreateEventBaseComponentsHighConfigurationNotificationsPagesOnEventsTriggerTypeFlow()
        {
            // The page order matches the states ComponentsSelection,
            // HighParametersEventBaseConfiguration, WaveformParametersEventBaseConfiguration and
            // NotificationsConfigurations.
            this.CreateComponentsPage();

            var resPageSource = ResolutionPageSource.Events;
            this.CreateHighResolutionPage(resPageSource);
            this.CreateWaveformResolutionPage(resPageSource);

            this.CreateNotificationsPage(true, System.Windows.Visibility.Visible);
        }
        #endregion data trigger page and  onward

        protected void CreateRecordsSelectionPages()
        {
            //add page: RecordsTypeSelectionViewModelData
            var recordsTypeSelectionViewModel = new RecordsTypesSelectionViewModelData(this._wizardDataSource, this._isWizardRunningInEditMode, true);
            recordsTypeSelectionViewModel.PageType = PageStepType.Middle;
            recordsTypeSelectionViewModel.PageLocation = WizardPageLocation.AfterCurrent;
            Pages.Add(recordsTypeSelectionViewModel);
        }

        private void CreateWizardPagesOnEditMode()
        {
            // States pushed while this rebuilds the edit-mode pages are discarded by the
            // MoveToTheFirstPage call that follows in CreateTaskInitialPages.
            this.CreateTriggerTypePage();
            this._wizardState = Enums.ExportDataWizardState.SelectTriggerType;
            this._wizardStateFlow.Push(Enums.ExportDataWizardState.SelectTriggerType);

            this.GetCustomeEventsFromServer();

            // The stored trigger type chooses the same flow builders that
            // CreateTriggerConfigurations uses for a new task. Any other value throws.
            switch (this._wizardDataSource.TriggerType)
            {
                case TriggerType.EventBase:
                    this.CreateEventBaseConfigurationFlow();
                    break;
                case TriggerType.Single:
                    this.CreateInstanceBaseConfigurationFlow();
                    break;
                case TriggerType.Schedule:
                    this.CreateScheduleBaseConfigurationFlow();
                    break;
                default:
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_TriggerTypeNotSupported", "Trigger type not supported"));
            }
        }

        protected void MoveToTheFirstPage()
        {
            // Starts over with SelectTaskName as the only state, so Back from the first page has
            // nowhere to go.
            this._wizardStateFlow.Clear();
            this._wizardState = Enums.ExportDataWizardState.SelectTaskName;
            this._wizardStateFlow.Push(this._wizardState);

            // The first page must already exist, and it becomes current whatever page was current
            // before.
            CurrentPage = Pages[0];

            //Cause anchor No. 5 bug - Workaround...
            CurrentPage.PageLocation = WizardPageLocation.AfterCurrent;
            CurrentPage.PageLocation = WizardPageLocation.Current;
        }

        protected virtual void CreateDataRecordsTypePages()
        {
            // None throws here. Both callers build these pages only when the records type is not
            // None.
            switch (_wizardDataSource.ExportDataOutputRecordsType)
            {
                case ExportDataRecordsType.PeriodicAndEvents:
                    this.SetCreatePeriodicOnlyStatePages();
                    this.CreateEventsOnlyStatePages();
                    break;
                case ExportDataRecordsType.PeriodicOnly:
                    this.SetCreatePeriodicOnlyStatePages();
                    break;
                case ExportDataRecordsType.EventsOnly:
                    this.CreateEventsOnlyStatePages();
                    break;
                case ExportDataRecordsType.None:
                default:
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_DataRecordsTypeNotSupported", "Data Records type not supported"));
            }

            //add page: NotificationsWindow
            this.CreateNotificationsPage(true, System.Windows.Visibility.Visible);
        }

        protected void CreateLowResolutionPage()
        {
            // Each parameter page is initialized as soon as it is created and appended after the
            // current page, so the order of the Create* calls is the order of the pages.
            var lowResParametersPage = new SelectLowParametersPageViewModelData(this.GetDataSourceAsData(), this._isWizardRunningInEditMode);
            lowResParametersPage.Init(this._isWizardRunningInEditMode);
            lowResParametersPage.PageType = PageStepType.Middle;
            lowResParametersPage.PageLocation = WizardPageLocation.AfterCurrent;

            //set the next page page to be low resolution page
            Pages.Add(lowResParametersPage);
        }

        protected void CreateEnergyResolutionPage()
        {
            // The energy page is appended and initialized like the other parameter pages. The
            // PeriodicOnly flow reaches it after the periodic waveform page.
            var energyResParametersPage = new SelectEnergyParametersPageViewModelData(this.GetDataSourceAsData(), this._isWizardRunningInEditMode);
            energyResParametersPage.Init(this._isWizardRunningInEditMode);
            energyResParametersPage.PageType = PageStepType.Middle;
            energyResParametersPage.PageLocation = WizardPageLocation.AfterCurrent;

            //set the next page page to be energy resolution page
            Pages.Add(energyResParametersPage);
        }

        protected void CreateHighResolutionPage(ResolutionPageSource resPageSource)
        {
            // The same page type serves periodic and event-based high resolution. resPageSource
            // tells the page which of the two sets of data source values it edits.
            var highResParametersPage = new SelectHighParametersPageViewModelData(this.GetDataSourceAsData(), this._isWizardRunningInEditMode, resPageSource);
            highResParametersPage.Init(this._isWizardRunningInEditMode);
            highResParametersPage.PageType = PageStepType.Middle;
            highResParametersPage.PageLocation = WizardPageLocation.AfterCurrent;

            //set the next page page to be high resolution page
            Pages.Add(highResParametersPage);
        }

        protected void CreateWaveformResolutionPage(ResolutionPageSource resPageSource)
        {
            // As with the high resolution page, the source chooses between the periodic and
            // event-based waveform values.
            var waveformResParametersPage = new SelectWaveformParametersPageViewModelData(this.GetDataSourceAsData(), this._isWizardRunningInEditMode, resPageSource);
            waveformResParametersPage.Init(this._isWizardRunningInEditMode);
            waveformResParametersPage.PageType = PageStepType.Middle;
            waveformResParametersPage.PageLocation = WizardPageLocation.AfterCurrent;

            //set the next page page to be waveform resolution page
            Pages.Add(waveformResParametersPage);
        }

        protected void CreateTriggerConfigurations()
        {
            // Runs while the trigger type selection page is current. Any other page type throws.
            var page2vm = CurrentPage as SelectPageViewModel<TriggerType>;
            if (page2vm == null)
            {
                throw new InvalidCastException("ExportDataWizardViewModel.CreateWizardPageAccordingToTaskTriggerTypeSelection:TaskTriggerType");
            }

            var selectedTriggerType = page2vm.GetValue().Value;
            // A different trigger type makes every page after the trigger type page obsolete. The
            // flow for the new type is built from scratch, and that flow builder pushes the next
            // state.
            if (!selectedTriggerType.Equals(this._wizardDataSource.TriggerType))
            {
                this._wizardDataSource.TriggerType = page2vm.GetValue().Value;
                this.ClearOldWizardPages(1 /*We are on the task trigger page*/);
                // The records type is reset so the new flow does not build data pages for a type
                // chosen under the previous trigger.
                this._wizardDataSource.ExportDataOutputRecordsType = ExportDataRecordsType.None;
                switch (selectedTriggerType)
                {
                    case TriggerType.EventBase:
                        var selectedPageVM = page2vm as TriggerTypeSelectionViewModel;
                        if (selectedPageVM != null)
                        {
                            // Only the event-based flow copies the start-event and
                            // triggered-component options from the selection page into the data
                            // source.
                            _wizardDataSource.RunOnlyOnTriggeredComponent = selectedPageVM.RunOnlyOnTriggeredComponent;
                            _wizardDataSource.StartEventSelectedValue = selectedPageVM.StartEventSelectedValue;
                        }
                        this.CreateEventBaseConfigurationFlow();
                        break;
                    case TriggerType.Single:
                        this.CreateInstanceBaseConfigurationFlow();
                        break;
                    case TriggerType.Schedule:
                        this.CreateScheduleBaseConfigurationFlow();
                        break;
                }

                GetDataSourceAsData().ExportDataOutputRecordsType = ExportDataRecordsType.None;
            }
            else
            {
                // The same trigger type keeps the pages already built, so the wizard jumps to
                // Pages[2], the first page after the trigger type page. For example, for Schedule
                // that is the schedule page, and the state becomes ScheduleTriggerConfiguration.
                CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
                CurrentPage = Pages[2];
                CurrentPage.PageLocation = WizardPageLocation.Current;
                switch (selectedTriggerType)
                {
                    case TriggerType.EventBase:
                        var selectedPageVM = page2vm as TriggerTypeSelectionViewModel;
                        if (selectedPageVM != null)
                        {
                            _wizardDataSource.RunOnlyOnTriggeredComponent = selectedPageVM.RunOnlyOnTriggeredComponent;
                            _wizardDataSource.StartEventSelectedValue = selectedPageVM.StartEventSelectedValue;

                        }
                        this._wizardState = Enums.ExportDataWizardState.TriggerConfiguration;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.TriggerConfiguration);
                        break;
                    case TriggerType.Single:
                        this._wizardState = Enums.ExportDataWizardState.TriggerConfiguration;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.TriggerConfiguration);
                        break;
                    case TriggerType.Schedule:
                        this._wizardState = Enums.ExportDataWizardState.ScheduleTriggerConfiguration;
                        this._wizardStateFlow.Push(Enums.ExportDataWizardState.ScheduleTriggerConfiguration);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Read the data task configurations into the data source.
        /// </summary>
        /// <param name="taskConfigurations"></param>
        protected virtual bool ReadDataTaskConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            //10. Export data output file data records type
            if (!taskConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_EXPORT_DATA_OUTPUT_RECORDS_TYPE, out byte exportDataOutputFileDataRecordsType))
            {
                return false;
            }
            // The records type has to be stored before ReadParametersConfigurations runs, because
            // that method dispatches on it. Each missing key returns false at once, and values
            // already read stay in the data source.
            GetDataSourceAsData().ExportDataOutputRecordsType = (ExportDataRecordsType)exportDataOutputFileDataRecordsType;

            //Read parameters configurations
            if (!ReadParametersConfigurations(taskConfigurations))
            {
                return false;
            }

            //12.	 Wait for data in X hours
            if (!taskConfigurations.TryGetConfigurationValue<double>(StandardConfigurationEnum.STD_TASK_WAIT_FOR_DATA_TIME_IN_HOURS, out double waitForDataInHours))
            {
                return false;
            }
            _wizardDataSource.WaitForDataInHours = waitForDataInHours;

            Dictionary<Guid, SystemElectricalMappingByTime> selectedComponentsElecricalMapping = null;
            //7.	Component electrical map parameters
            if (!taskConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskSelectedComponentsElectricalMap, out string xmlTaskSelectedComponentsElectricalMap))
            {
                return false;
            }
            // The electrical map XML is parsed into per-component mappings keyed by component
            // Guid.
            selectedComponentsElecricalMapping = TaskXMLUtility.ReadComponentsElectricalMap(xmlTaskSelectedComponentsElectricalMap);
            _wizardDataSource.SelectedComponentsElecricalMapping = selectedComponentsElecricalMapping;

            return true;
        }

        private bool ReadParametersConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            var exportDataTaskConfigurations = GetDataSourceAsData();
            // An event-based trigger reads the event-based parameters whatever the stored records
            // type is, which mirrors WriteRunningTimeConfigurations.
            if (exportDataTaskConfigurations.TriggerType == TriggerType.EventBase)
            {
                return ReadEventBaseTaskParameters(taskConfigurations);
            }

            switch (exportDataTaskConfigurations.ExportDataOutputRecordsType)
            {
                case ExportDataRecordsType.PeriodicAndEvents:
                    return ReadPeriodicAndEventsParameters(taskConfigurations);

                case ExportDataRecordsType.PeriodicOnly:
                    return ReadPeriodicOnlyParameters(taskConfigurations);

                case ExportDataRecordsType.EventsOnly:
                    return ReadEventOnlyParameters(taskConfigurations);

                // A records type of None has no parameters to read and counts as success.
                case ExportDataRecordsType.None:
                default:
                    return true;
            }
        }

        private ConfigurationParameterAndValueContainer GetEventsToRecordsToDataFile()
        {
            // Nested container for the event records selection. It holds the selected events and
            // the pre and post margins as ticks, under the keys ReadEventsDataRecords reads.
            ConfigurationParameterAndValueContainer eventsToRecord = new ConfigurationParameterAndValueContainer();
            var events = FENROBEX.Data.Events.EventXMLUtility.WriteEventsAndCustomEvents(GetDataSourceAsData().EventRecordsSelectedEvents.SelectedEvents, GetDataSourceAsData().EventRecordsSelectedEvents.SelectedCustomEVents, true);

            eventsToRecord.AddParamWithValue(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS, events);
            eventsToRecord.AddParamWithValue(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPreEvent, GetDataSourceAsData().EventRecordsSelectedEvents.PreEventMargin.TicksTelroLor);
            eventsToRecord.AddParamWithValue(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPostEvent, GetDataSourceAsData().EventRecordsSelectedEvents.PostEventMargin.TicksTelroLor);


            return eventsToRecord;
        }

        private ConfigurationParameterAndValueContainer GetEventsLogToDataFile()
        {
            // Same layout as the event records container, but built from EventLogSelectedEvents
            // and the events log margin keys that ReadEventLogEvents reads.
            ConfigurationParameterAndValueContainer eventsToRecord = new ConfigurationParameterAndValueContainer();

            var events = FENROBEX.Data.Events.EventXMLUtility.WriteEventsAndCustomEvents(GetDataSourceAsData().EventLogSelectedEvents.SelectedEvents, GetDataSourceAsData().EventLogSelectedEvents.SelectedCustomEVents, true);

            eventsToRecord.AddParamWithValue(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS, events);
            eventsToRecord.AddParamWithValue(StandardConfigurationEnum.XMLTaskEventLogPreEventMargin, GetDataSourceAsData().EventLogSelectedEvents.PreEventMargin.TicksTelroLor);
            eventsToRecord.AddParamWithValue(StandardConfigurationEnum.XMLTaskEventLogPostEventMargin, GetDataSourceAsData().EventLogSelectedEvents.PostEventMargin.TicksTelroLor);

            return eventsToRecord;
        }

        private void InitParametersIfInEditMode()
        {
            // Each low, high, waveform and energy page in Pages is initialized again with the
            // edit-mode flag, so it picks up the freshly fetched available parameters. Iterating
            // over a copy keeps the loop independent of changes to Pages.
            foreach (var page in this.Pages.ToList())
            {
                var page1 = page as SelectLowParametersPageViewModelData;
                if (page1 != null)
                {
                    page1.Init(this._isWizardRunningInEditMode);
                }

                var page2 = page as SelectHighParametersPageViewModelData;
                if (page2 != null)
                {
                    page2.Init(this._isWizardRunningInEditMode);
                }

                var page3 = page as SelectWaveformParametersPageViewModelData;
                if (page3 != null)
                {
                    page3.Init(this._isWizardRunningInEditMode);
                }

                var page4 = page as SelectEnergyParametersPageViewModelData;
                if (page4 != null)
                {
                    page4.Init(this._isWizardRunningInEditMode);
                }
            }
        }

        protected ExportDataWizardDataSource GetDataSourceAsData()
        {
            // Returns null when _wizardDataSource is not an ExportDataWizardDataSource. Callers in
            // this class use the result without a null check.
            return this._wizardDataSource as ExportDataWizardDataSource;
        }
        #endregion Protected Methods
    }
}
