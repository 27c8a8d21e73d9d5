/*
 * Builds and runs a step-by-step wizard that creates or edits a report task holding two component
 * references, each with a feeder number, and two time ranges. The constructor reads the language
 * and any starting configuration, then builds an initial page, a components page, a time page and
 * a notifications page. MoveToNextPage drives a state machine, and a stack of visited states lets
 * MoveToPrevoiusPage step back. On the last step, CreateNewTaskAsync gathers every setting and
 * sends it through the XML request delegate. FillPriredorConfigurations writes the component and
 * time values, and FillDataSourceWithConfigurations reads back the same keys in the same formats.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.CommonReports;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroup;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Tasks.ExportPriredorTaskUI.ViewModel;
using FENROBEX.Translator;
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Enums;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;

using FENROBEX.Data.Common;

using TelroLor;
using FENROBEX.Data.Common.Mapping;


namespace FENROBEX.Tasks.ExportPriredorTaskUI.ViewModel
{
    using System.AddIn.Pipeline;
    /// <summary>
    /// The System.AddIn attributes expose this view model as an add-in named ReportPriredor and
    /// attach two qualification data pairs, one for isolation and one for the add-on code, which a
    /// host can read when it finds and activates add-ins.
    /// </summary>
    [AddIn("ReportPriredor", Version = "1.0.0.14")]
    [QualificationData("Isolation", "ReportPriredorAppDomain")]
    [QualificationData("AddOnCode", "ReportPriredor")]
    public class ExportPriredorReportWizardViewModel : ExportWizardCommonViewModel
    {
        private const string DEFAULT_LANGUAGE = "en-US";

        /// <summary>
        /// File name of the messages assembly. LocalDefaultLanguageAssemblyPath joins it to the
        /// folder that GetAsseblyFolder returns.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportPriredorMessages.dll";
        /// <summary>
        /// Name of the embedded resource inside that messages assembly, returned as is by
        /// LocalDefaultLanguageResourcePath.
        /// </summary>
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.Tasks.ExportPriredorMessages.Messages.FENROBEXPriredor.xml";
        /// <summary>
        /// Current step of the MoveToNextPage state machine. IsOnLastPage also reads it, and
        /// OnWizardClose uses it to choose between a Finished and a Cancel event.
        /// </summary>
        protected ExportReportWizardState _wizardState;
        /// <summary>
        /// Stack of the visited states, with the current state on top after every forward step.
        /// MoveToPrevoiusPage pops the top and then peeks, so at least two entries must be present
        /// when it runs; otherwise Peek on the emptied stack throws InvalidOperationException.
        /// </summary>
        private Stack<ExportReportWizardState> _wizardStateFlow;
        /// <summary>
        /// The task type, version and add-on code come in through the constructor and are used only
        /// when CreateNewTaskAsync writes the task configurations.
        /// </summary>
        private string _taskType;
        private string _taskVersion;
        private string _taskAddOnCode;
        /// <summary>
        /// The raw starting configuration string. CreateNewTaskAsync parses it again and merges it
        /// into the runtime configurations it sends.
        /// </summary>
        private string _clientConfigurations;

        #region constructor

        /// <summary>
        /// Keeps the components page built by CreateComponentsPage.
        /// </summary>
        private PriredorSelectComponentsPageViewModel _componentsVM;

        /// <summary>
        /// Raised by OnWizardClose to tell the host whether the task was saved (Finished with the
        /// task id) or not (Cancel with Guid.Empty).
        /// </summary>
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        /// <summary>
        /// Any exception in the body is caught, shown in NotificationMessage and logged rather than
        /// thrown. Construction therefore always returns, though the wizard may be only partly
        /// built.
        /// </summary>
        public ExportPriredorReportWizardViewModel(string initialConf,
            string taskType,
            string taskVersion,
            string taskAddOnCode,
            Func<byte[], byte[]> binaryRequest,
            Func<string, string> xmlRequest)
        {
            try
            {
                // The language from the configuration replaces _currentLanguage only when it is
                // non-empty. Otherwise the value already in _currentLanguage stays and feeds
                // InitializeLanguageManager.
                string lng = GetLanguageSTRFromConf(initialConf);
                if (!string.IsNullOrEmpty(lng))
                {
                    _currentLanguage = lng;
                }

                // The following InitializeLanguageManager better be early
                // (before configurations are read so that the language is set before...)
                InitializeLanguageManager(_currentLanguage);

                // Kept for CreateNewTaskAsync, which parses this string again when the task is
                // saved.
                _clientConfigurations = initialConf;

                // Defaults for a new task are a periodic trigger and SummaryStatistics200ms
                // records. ReadReportTaskConfigurations may overwrite the record type when a
                // stored configuration is read.
                this._wizardDataSource = new PriredorExportReportWizardDataSource();
                this._wizardDataSource.TriggerType = TriggerType.Periodic;
                this._wizardDataSource.ExportDataOutputRecordsType = ExportDataRecordsType.SummaryStatistics200ms;
                // The binary and XML request delegates are handed to the initial page. The XML one
                // is also what CreateUpdateTaskAsync uses to send the finished task.
                this._binaryRequest = binaryRequest;
                this._xmlRequest = xmlRequest;
                // Starts false. The test after InitInitialConfiguration reads this flag again, and
                // InitFirstPage runs only while it is still false.
                this._isWizardRunningInEditMode = false;


                this._taskType = taskType;

                this._taskVersion = taskVersion;

                this._taskAddOnCode = taskAddOnCode;


                // With no starting configuration this stays true, so the initial page is built
                // without the flag that marks a failed configuration read.
                bool confInitSuccessfully = true;
                if (!String.IsNullOrEmpty(initialConf))
                {
                    confInitSuccessfully = this.InitInitialConfiguration(initialConf);
                    if (confInitSuccessfully)
                    {
                        // When the configuration was read, any earlier warning state and message
                        // are cleared.
                        this.VisualState = WizardVisualState.Initial;
                        this.NotificationMessage = "";
                    }
                }

                if (!this._isWizardRunningInEditMode)
                {

                    // Builds the initial page and all later pages, then returns to page 0.
                    this.InitFirstPage(confInitSuccessfully);

                }
            }
            catch (Exception e)
            {
                // The exception text goes to the user and the full trace goes to the error log.
                this.NotificationMessage = e.Message;
                this.WriteToLog(e.ToString(), EventLogEntryType.Error);
            }
        }

        #region BaseConstructor Init
        /// <summary>
        /// For example, a folder C:\AddIns\Priredor gives
        /// C:\AddIns\Priredor\FENROBEX.Tasks.ExportPriredorMessages.dll.
        /// </summary>
        protected override string LocalDefaultLanguageAssemblyPath
        {
            get
            {
                return Path.Combine(GetAsseblyFolder(), LOCAL_ASSEMBLY_NAME);
            }
        }

        protected override string LocalDefaultLanguageResourcePath
        {
            get
            {
                return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH;
            }
        }

        /// <summary>
        /// The Messages subfolder next to the assembly that defines ExportReportWizardDataSource.
        /// </summary>
        protected override string TaskMessagesDirectoryPath
        {
            get
            {
                return Path.Combine(GetAsseblyFolder(), "Messages");
            }
        }

        /// <summary>
        /// The same folder that GetAsseblyFolder resolves.
        /// </summary>
        protected override string TaskUIPath
        {
            get
            {
                return GetAsseblyFolder();
            }
        }

        /// <summary>
        /// Builds the components, time and notifications pages, then resets the current page and
        /// the state stack to page 0. The success flag does not change what is built here.
        /// </summary>
        protected override void CreateTaskInitialPages(bool confInitSuccessfully)
        {
            CreateWizardPages();
            MoveToTheFirstPage();
        }
        #endregion

        /// <summary>
        /// Same layout as the initial page in InitFirstPage, but the error flag comes from
        /// _isConfigurationCorrectInEditMode. Any page that was current before is moved to the Next
        /// position so that only one page is marked Current.
        /// </summary>
        protected override void DoCreateFirstPage()
        {
            var taskInitialPageVM = new TaskInitialDataConfigurationViewModel(
                       this._wizardDataSource,
                       this._isWizardRunningInEditMode,
                       !_isConfigurationCorrectInEditMode,
                       this._binaryRequest,
                       this._xmlRequest,
                       false,
                       false);
            Pages.Add(taskInitialPageVM);
            taskInitialPageVM.PageLocation = WizardPageLocation.Current;
            taskInitialPageVM.PageType = PageStepType.Initial;
            if ((this.CurrentPage != null) && (this.CurrentPage != taskInitialPageVM))
            {
                this.CurrentPage.PageLocation = WizardPageLocation.Next;
            }
            this.CurrentPage = taskInitialPageVM;

            // Resets the state machine to its start. The stack is created on first use and Initial
            // is pushed onto it.
            _wizardState = ExportReportWizardState.Initial;

            if (this._wizardStateFlow == null)
                this._wizardStateFlow = new Stack<ExportReportWizardState>();
            this._wizardStateFlow.Push(ExportReportWizardState.Initial);
        }

        /// <summary>
        /// Every missing common or task value clears _isConfigurationCorrectInEditMode, but reading
        /// goes on, so every available value still reaches the data source. The Priredor-specific
        /// values are read inside the try, where failures are reported and not thrown.
        /// </summary>
        protected override void FillDataSourceWithConfigurations(ConfigurationParameterAndValueContainer confContainer)
        {
            _isConfigurationCorrectInEditMode = true;

            if (!this.ReadCommonExportTaskConfigurations(confContainer))
            {
                this._isConfigurationCorrectInEditMode = false;
            }

            string trendTaskConfStr;
            ConfigurationParameterAndValueContainer trendTaskConf = null;
            // STD_TASK_CONFIGURATIONS holds a nested configuration string that is parsed into its
            // own container.
            if (!confContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, out trendTaskConfStr))
            {
                this._isConfigurationCorrectInEditMode = false;
            }
            else
            {
                trendTaskConf = PQZxmlReader.ReadConfigurationAndValueContainer(trendTaskConfStr, null);
            }

            // Reads the output record type and the wait-for-data hours from the nested container.
            if (!this.ReadReportTaskConfigurations(trendTaskConf))
            {
                this._isConfigurationCorrectInEditMode = false;
            }


            // The localization settings are read before the times below, which are converted using
            // the data source's UTCOffsetTypeTask, ManualUTCOffset and TimeZoneID.
            this.GetLocalizationSettingsOrSetDefault(trendTaskConf);

            // The Priredor fields exist only on PriredorExportReportWizardDataSource, the type the
            // constructor creates.
            var dataSource = _wizardDataSource as PriredorExportReportWizardDataSource;

            try
            {
                string trendReportConfStr;
                // The same nested string is parsed a second time into a separate container for the
                // Priredor keys.
                if (confContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, out trendReportConfStr))
                {
                    ConfigurationParameterAndValueContainer trendReportConf = PQZxmlReader.ReadConfigurationAndValueContainer(trendReportConfStr, null);
                    //component before turbine
                    string componentStrBeforeTurbine;
                    // Component4Trend holds the component before the turbine and Component4Trend2
                    // the one after it. A missing value only sets a message. Each later failure
                    // overwrites the message, so only the last problem found is shown.
                    if (!trendReportConf.TryGetConfigurationValue<string>(new CustomConfiguration(CustomConfigurationEnum.Component4Trend, FENROBEXType.STRING), out componentStrBeforeTurbine))
                    {
                        this.NotificationMessage = "Fail to configure 'Component' before turbine";
                    }
                    // The stored value has the form "componentGuid#feederId", the same format
                    // FillPriredorConfigurations writes. Part 0 is the Guid and part 1 is the
                    // feeder number.
                    var componentParamBT = componentStrBeforeTurbine.Split('#');
                    Guid componentIDBT;
                    // When TryParse fails, componentIDBT is Guid.Empty and that value is still
                    // stored in the tuple below.
                    if (!Guid.TryParse(componentParamBT[0], out componentIDBT))
                    {
                        this.NotificationMessage = $"Fail to parse 'Component ID' before turbine";
                    };

                    uint feederIDBT;
                    // For a stored value such as "<guid>#2", part 1 is "2" and feederIDBT becomes
                    // 2. If the text has no '#', indexing part 1 throws IndexOutOfRangeException,
                    // and the outer catch reports it.
                    if (!uint.TryParse(componentParamBT[1], out feederIDBT))
                    {
                        this.NotificationMessage = $"Fail to parse 'Feeder ID' before turbine";
                    }
                    // The tuple pairs the component Guid with its feeder number and is what
                    // FillPriredorConfigurations turns back into "guid#feeder".
                    Tuple<Guid, uint> comBefore = new Tuple<Guid, uint>(componentIDBT, feederIDBT);
                    dataSource.BeforeComponent = comBefore;

                    //component after turbine
                    string componentStrAfterTurbine;
                    if (!trendReportConf.TryGetConfigurationValue<string>(new CustomConfiguration(CustomConfigurationEnum.Component4Trend2, FENROBEXType.STRING), out componentStrAfterTurbine))
                    {

                        this.NotificationMessage = "Fail to configure 'Component' after turbine";
                    }
                    // Same "guid#feeder" format as the component before the turbine.
                    var componentParamAT = componentStrAfterTurbine.Split('#');
                    Guid componentIDAT;
                    if (!Guid.TryParse(componentParamAT[0], out componentIDAT))
                    {
                        this.NotificationMessage = $"Fail to parse 'Component ID' after turbine";
                    };

                    // The feeder number after the turbine is parsed into the same local used for
                    // the component before it. The BeforeComponent tuple was already built, so its
                    // value is not affected.
                    if (!uint.TryParse(componentParamAT[1], out feederIDBT))
                    {
                        this.NotificationMessage = $"Fail to parse 'Feeder ID' after turbine";
                    }
                    // The after-turbine pair is built from componentIDAT and the newly parsed
                    // feeder number.
                    Tuple<Guid, uint> comAfter = new Tuple<Guid, uint>(componentIDAT, feederIDBT);
                    dataSource.AfterComponent = comAfter;

                    // Looked up once for all four time conversions below. An unknown id throws
                    // TimeZoneNotFoundException, which lands in the outer catch after the
                    // components have already been stored.
                    TimeZoneInfo dstZone = TimeZoneInfo.FindSystemTimeZoneById(_wizardDataSource.TimeZoneID);

                    //start time before turbine
                    PQZDateTime startTimeBT;
                    // Set to false by any missing time. The four times are copied to the data
                    // source only when all four were found, otherwise the data source keeps its
                    // earlier times.
                    bool fullTime = true;
                    // StartTime2Trend and EndTime2Trend bound the range before the turbine, and
                    // StartTime3Trend and EndTime3Trend bound the range after it.
                    if (!trendReportConf.TryGetConfigurationValue<PQZDateTime>(new CustomConfiguration(CustomConfigurationEnum.StartTime2Trend, FENROBEXType.PQZTIME), out startTimeBT))
                    {
                        this.NotificationMessage = "Fail to configure 'start time' before turbine";
                        fullTime = false;
                    }
                    // Stored times are UTC and are shown in the task's time zone.
                    // FillPriredorConfigurations reverses this with ConvertTimeToUtc. For example,
                    // with a UTC+2 zone a stored 10:00 UTC is shown as 12:00.
                    DateTime startTimeConverted = TimeZoneInfo.ConvertTimeFromUtc(startTimeBT.DateTime, dstZone);

                    //end time before turbine
                    PQZDateTime endTimeBT;
                    if (!trendReportConf.TryGetConfigurationValue<PQZDateTime>(new CustomConfiguration(CustomConfigurationEnum.EndTime2Trend, FENROBEXType.PQZTIME), out endTimeBT))
                    {
                        this.NotificationMessage = "Fail to configure 'end time' before turbine";
                        fullTime = false;

                    }
                    // End of the range before the turbine, converted the same way as its start.
                    DateTime endTimeConverted = TimeZoneInfo.ConvertTimeFromUtc(endTimeBT.DateTime, dstZone);
                   
                    //start time after turbine
                    PQZDateTime startTimeAT;
                    if (!trendReportConf.TryGetConfigurationValue<PQZDateTime>(new CustomConfiguration(CustomConfigurationEnum.StartTime3Trend, FENROBEXType.PQZTIME), out startTimeAT))
                    {
                        this.NotificationMessage = "Fail to configure 'start time' after turbine";
                        fullTime = false;
                    }
                    // Start of the range after the turbine, converted from UTC to the task's zone.
                    DateTime startTimeAfterConverted = TimeZoneInfo.ConvertTimeFromUtc(startTimeAT.DateTime, dstZone); 
                    //end time after turbine
                    PQZDateTime endTimeAT;
                    if (!trendReportConf.TryGetConfigurationValue<PQZDateTime>(new CustomConfiguration(CustomConfigurationEnum.EndTime3Trend, FENROBEXType.PQZTIME), out endTimeAT))
                    {
                        this.NotificationMessage = "Fail to get configure 'end time' after turbine";
                        fullTime = false;

                    }
                    // End of the range after the turbine, converted from UTC to the task's zone.
                    DateTime endTimeAfterConverted = TimeZoneInfo.ConvertTimeFromUtc(endTimeAT.DateTime, dstZone);

                    // Both the zone-converted and the manual-offset values are computed above. The
                    // offset type decides which of them is stored.
                    if (fullTime)
                    {
                        // check current localization offset utc type
                        if (dataSource.UTCOffsetTypeTask == UTCOffsetType.Manual)
                        {
                            // With a manual UTC offset, the offset in hours is added to the stored
                            // time, with no zone conversion. On save, FillPriredorConfigurations subtracts
                            // the same offset. For example, an offset of 3 turns a saved 09:00
                            // into 12:00 here, and 12:00 back into 09:00 on save.
                            dataSource.BeforeStartTime = startTimeBT.DateTime.AddHours(dataSource.ManualUTCOffset);
                            // The same offset is applied to the end of the range before the
                            // turbine, and to both ends of the range after it, so all four times
                            // shift equally.
                            dataSource.BeforeEndTime = endTimeBT.DateTime.AddHours(dataSource.ManualUTCOffset);

                            dataSource.AfterStartTime = startTimeAT.DateTime.AddHours(dataSource.ManualUTCOffset);
                            dataSource.AfterEndTime = endTimeAT.DateTime.AddHours(dataSource.ManualUTCOffset);
                        }
                        else
                        {
                            // For any offset type other than Manual, the zone-converted values are
                            // stored.
                            dataSource.BeforeStartTime = startTimeConverted;
                            dataSource.BeforeEndTime = endTimeConverted;
                            dataSource.AfterStartTime = startTimeAfterConverted;
                            dataSource.AfterEndTime = endTimeAfterConverted;
                        }
                    }
                }
            }
            catch (Exception e)
            {

                // Failures are reported and logged but not rethrown, so the wizard still opens
                // with whatever values were read before the error.
                this.NotificationMessage = e.Message;
                this.WriteToLog(e.ToString(), EventLogEntryType.Error);

            }
        }

        /// <summary>
        /// Steps back only when CanMoveToPrevoiusPage allows it. The state stack and the page index
        /// move back together, one state and one page per call.
        /// </summary>
        protected override void MoveToPrevoiusPage()
        {
            if (this.CanMoveToPrevoiusPage)
            {

                this.VisualState = WizardVisualState.Initial;
                // Pops the current state, and Peek then makes the state below it current. This
                // needs at least two entries on the stack.
                this._wizardStateFlow.Pop();
                this._wizardState = this._wizardStateFlow.Peek();

                // At page 0 the state still moves back, but the current page stays where it is.
                if (this.CurrentPageIndex > 0)
                {
                    this.CurrentPage.PageLocation = WizardPageLocation.Next;
                    this.CurrentPage = this.Pages[this.CurrentPageIndex - 1];

                    this.CurrentPage.PageLocation = WizardPageLocation.Current;
                }
            }
        }

        /// <summary>
        /// In Initial and TriggerTypePage_Show this is always false. In any other state it is true
        /// when there are no pages or the current page is the last one. For example, with the four
        /// pages initial, components, time and notifications, index 3 is the last.
        /// </summary>
        public override bool IsOnLastPage
        {
            get
            {
                switch (this._wizardState)
                {
                    case ExportReportWizardState.Initial:
                    case ExportReportWizardState.TriggerTypePage_Show:
                        return false;
                    default:
                        if (base.Pages.Count <= 0 || this.CurrentPageIndex == this.Pages.Count - 1)
                        {
                            return true;
                        }
                        return false;
                }
            }
        }

        /// <summary>
        /// The wizard is closed before the event is raised. The trigger type sent is always None.
        /// </summary>
        protected override void OnWizardClose()
        {
            this.CloseWizard();
            if (WizardStateChangedEvent != null)
            {
                TaskTriggerType triggerType = TaskTriggerType.None;
                // Only the TaskAddedSuccessfully state reports Finished with the task id. Every
                // other state reports Cancel with Guid.Empty.
                if (this._wizardState == ExportReportWizardState.TaskAddedSuccessfully)
                    this.WizardStateChangedEvent(this, new WizardStateChangedEventArgs(this._wizardDataSource.TaskID, triggerType, WizardState.Finished, null));
                else
                    this.WizardStateChangedEvent(this, new WizardStateChangedEventArgs(Guid.Empty, triggerType, WizardState.Cancel, null));
            }
        }

        /// <summary>
        /// Each step saves the current page's data, moves to the next page and then pushes the new
        /// state. This method is async void, so the surrounding try is what catches exceptions
        /// thrown after an await. The order of steps is Initial, SelectComponentsPage_Show,
        /// TimeSchedulePage_Show, Notifications_WithoutAttachments and then TaskAddedSuccessfully.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            this.VisualState = WizardVisualState.Initial;
            try
            {
                switch (this._wizardState)
                {
                    case ExportReportWizardState.Initial:
                        {
                            TaskInitialDataConfigurationViewModel taskInitialPageVM = this.CurrentPage as TaskInitialDataConfigurationViewModel;
                            if (taskInitialPageVM != null)
                            {
                                taskInitialPageVM.SaveData();
                            }
                            // If the components tree has not been loaded yet, it is loaded
                            // asynchronously with a processing notice shown, and this branch does
                            // not call MoveToNextPageInPagesArray itself.
                            if (this._wizardDataSource.ComponentsTree == null)
                            {
                                this.VisualState = WizardVisualState.PROCESSING;
                                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_TryingToCreateANewTask", "Trying to create a new task...");

                                await InitializeComponentsTreeAsync(null);


                            }
                            else
                            {
                                this.MoveToNextPageInPagesArray();
                            }
                            // The state changes only after the await finishes. If loading throws,
                            // the catch reports it and the wizard stays in Initial, so the step
                            // can be retried.
                            this._wizardState = ExportReportWizardState.SelectComponentsPage_Show;
                            this._wizardStateFlow.Push(ExportReportWizardState.SelectComponentsPage_Show);
                        }
                        break;
                    case ExportReportWizardState.SelectComponentsPage_Show:
                        {
                            PriredorSelectComponentsPageViewModel selectComponentViewModel = this.CurrentPage as PriredorSelectComponentsPageViewModel;
                            if (selectComponentViewModel != null)
                            {
                                // Saves the selected components to the data source before leaving
                                // the page.
                                selectComponentViewModel.SaveData();
                            }
                            this.MoveToNextPageInPagesArray();
                            this._wizardState = ExportReportWizardState.TimeSchedulePage_Show;
                            this._wizardStateFlow.Push(ExportReportWizardState.TimeSchedulePage_Show);
                        }
                        break;
                    case ExportReportWizardState.TimeSchedulePage_Show:
                        {
                            var localTimeVM = this.CurrentPage as PriredorSingleConfigurationViewModel;
                            if (localTimeVM != null)
                            {
                                localTimeVM.SaveData();
                            }
                            // The same tree check is made again before leaving the time page.
                            if (this._wizardDataSource.ComponentsTree == null)
                            {
                                this.VisualState = WizardVisualState.PROCESSING;
                                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_TryingToCreateANewTask", "Trying to create a new task...");

                                await InitializeComponentsTreeAsync(null);


                            }
                            else
                            {
                                this.MoveToNextPageInPagesArray();
                            }
                            // Moves to the notifications step, the last step before the task is
                            // sent.
                            this._wizardState = ExportReportWizardState.Notifications_WithoutAttachments;
                            this._wizardStateFlow.Push(ExportReportWizardState.Notifications_WithoutAttachments);
                        }
                        break;
                    case ExportReportWizardState.Notifications_WithoutAttachments:
                        {
                            // Saves the notification settings and then starts the save without
                            // waiting for it.
                            var notificationViewModel = this.CurrentPage as NotificationsWindowViewModel;
                            if (notificationViewModel != null)
                                notificationViewModel.SaveData();
                            // CreateNewTaskAsync is not awaited and handles its own exceptions.
                            // The state stays Notifications_WithoutAttachments until that call
                            // succeeds, so pressing Next again after a failure retries the save.
                            this.CreateNewTaskAsync();
                        }
                        break;
                    case ExportReportWizardState.TaskAddedSuccessfully:
                        {
                            // After a successful save, Next closes the wizard and raises the
                            // Finished event.
                            this.OnWizardClose();
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                this.NotificationMessage = e.Message;
                this.WriteToLog(e.ToString(), EventLogEntryType.Error);
            }
        }


        #region Session Managment

        /// <summary>
        /// Builds the initial page, then the remaining pages. CreateTimeSchedulePage makes its own
        /// page current and pushes a state, so MoveToTheFirstPage at the end is needed to return to
        /// page 0 with a stack holding only Initial.
        /// </summary>
        private void InitFirstPage(bool confInitSuccessfully)
        {

            if (this._wizardStateFlow == null)
                this._wizardStateFlow = new Stack<ExportReportWizardState>();
            // A failed configuration read is passed to the initial page as its error flag.
            var taskInitialPageVM = new TaskInitialDataConfigurationViewModel(
                       this._wizardDataSource,
                       this._isWizardRunningInEditMode,
                       !confInitSuccessfully,
                       this._binaryRequest,
                       this._xmlRequest,
                       false,
                       false);
            Pages.Add(taskInitialPageVM);
            taskInitialPageVM.PageLocation = WizardPageLocation.Current;
            taskInitialPageVM.PageType = PageStepType.Initial;
            this.CurrentPage = taskInitialPageVM;
            _wizardState = ExportReportWizardState.Initial;
            this._wizardStateFlow.Push(ExportReportWizardState.Initial);

            // The order of page creation sets the page indexes, which must match the order of
            // states in MoveToNextPage.
            this.CreateWizardPages();

            if (this._isWizardRunningInEditMode)
            {
                this.VisualState = WizardVisualState.Initial;
                this.NotificationMessage = "";

            }

            // Clears the stack and selects Pages[0] again.
            this.MoveToTheFirstPage();

        }

        #endregion

        #region CreatePages
        /// <summary>
        /// Adds the pages at indexes 1, 2 and 3 after the initial page at index 0: components, then
        /// time, then notifications.
        /// </summary>
        private void CreateWizardPages()
        {
            this.CreateComponentsPage();
            this.CreateTimeSchedulePage();
            this.CreateReportNotificationsPages();
        }

        /// <summary>
        /// The group workspace starts with an empty selection set and is wired to the page's own
        /// save and load handlers for component groups.
        /// </summary>
        protected override void CreateComponentsPage()
        {
            var selectComponentsVM = new PriredorSelectComponentsPageViewModel(this._wizardDataSource, this._isWizardRunningInEditMode);
            var selectedComponents = new HashSet<TagViewModel>();
            selectComponentsVM.CurrentWorkspace = new PriredorComponentsGroupViewModel(this._wizardDataSource.SelectComponentsSelectedItemsDataSource, selectedComponents, selectComponentsVM.SaveComponentsGroup, selectComponentsVM.LoadComponentsGroup, this._wizardDataSource, _isWizardRunningInEditMode);

            selectComponentsVM.PageType = PageStepType.Standard;
            selectComponentsVM.PageLocation = WizardPageLocation.Next;
            Pages.Add(selectComponentsVM);
            _componentsVM = selectComponentsVM;
        }

        /// <summary>
        /// Makes the new page current and pushes TimeSchedulePage_Show. This needs a non-null
        /// CurrentPage and state stack, and callers reset both afterwards through
        /// MoveToTheFirstPage.
        /// </summary>
        private void CreateTimeSchedulePage()
        {
            var localTimeVM = new PriredorSingleConfigurationViewModel(this._wizardDataSource, this._isWizardRunningInEditMode);

            localTimeVM.PageType = PageStepType.Standard;
            localTimeVM.PageLocation = WizardPageLocation.Current;
            Pages.Add(localTimeVM);

            this.CurrentPage.PageLocation = WizardPageLocation.Previous;
            this.CurrentPage = localTimeVM;

            _wizardState = ExportReportWizardState.TimeSchedulePage_Show;
            this._wizardStateFlow.Push(ExportReportWizardState.TimeSchedulePage_Show);
        }

        /// <summary>
        /// Returns early when a notifications page already exists, so repeated calls add at most
        /// one such page.
        /// </summary>
        private void CreateReportNotificationsPages(bool isInitInEditMode = false)
        {
            if (this._notificationsWindow != null)
                return;

            this.CreatePriredorNotificationsPage(includeParameters: false);
        }

        /// <summary>
        /// Builds the final page. On a local server, the notification, email and SMS sections are
        /// collapsed whatever sendEmailsVisibility was set to.
        /// </summary>
        private void CreatePriredorNotificationsPage(bool includeParameters, Visibility sendEmailsVisibility = Visibility.Visible)
        {
            var reportNotificationsViewModel = new PriredorNotificationsWindowViewModel(this._wizardDataSource, _isWizardRunningInEditMode, includeParameters);
            reportNotificationsViewModel.SendEmailsVisibility = sendEmailsVisibility;
            reportNotificationsViewModel.PageType = PageStepType.Final;
            reportNotificationsViewModel.PageLocation = WizardPageLocation.Next;

            if (this._wizardDataSource.IsLocalServer)
            {
                reportNotificationsViewModel.NotificationsVisibility = Visibility.Collapsed;
                reportNotificationsViewModel.SendEmailsVisibility = Visibility.Collapsed;
                reportNotificationsViewModel.SendSMSTextVisibility = Visibility.Collapsed;
            }
            // Storing the page here is what makes the early return in
            // CreateReportNotificationsPages take effect on later calls.
            this._notificationsWindow = reportNotificationsViewModel;
            this.Pages.Add(reportNotificationsViewModel);
        }
        #endregion

        /// <summary>
        /// Needs at least one page, since Pages[0] is read. Any other page that was current is
        /// moved to Next so that only page 0 is Current.
        /// </summary>
        private void MoveToTheFirstPage()
        {
            this._wizardStateFlow.Clear();
            _wizardState = ExportReportWizardState.Initial;
            this._wizardStateFlow.Push(this._wizardState);
            if ((this.CurrentPage != null) && (this.CurrentPage != this.Pages[0]))
            {
                this.CurrentPage.PageLocation = WizardPageLocation.Next;
            }
            this.CurrentPage = this.Pages[0];

            this.CurrentPage.PageLocation = WizardPageLocation.Current;
        }
        /// <summary>
        /// Finds the directory of the assembly that defines ExportReportWizardDataSource. CodeBase
        /// is a file URI, and Uri.LocalPath turns it into a file system path.
        /// </summary>
        protected string GetAsseblyFolder()
        {
            string assemblyFolder = Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(ExportReportWizardDataSource)).CodeBase).LocalPath);
            return assemblyFolder;
        }

        /// <summary>
        /// Returns false at the first missing value. The record type is stored before the wait time
        /// is read, so a false result can still leave the record type updated.
        /// </summary>
        private bool ReadReportTaskConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            byte outputDataTypeAsByte;
            if (!taskConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.TaskInDataRecordsType, out outputDataTypeAsByte))
            {
                return false;
            }
            // The stored byte is cast straight to ExportDataRecordsType.
            this._wizardDataSource.ExportDataOutputRecordsType = (ExportDataRecordsType)outputDataTypeAsByte;

            double waitForDataInHours;
            if (!taskConfigurations.TryGetConfigurationValue<double>(StandardConfigurationEnum.STD_TASK_WAIT_FOR_DATA_TIME_IN_HOURS, out waitForDataInHours))
            {
                return false;
            }
            this._wizardDataSource.WaitForDataInHours = waitForDataInHours;

            return true;
        }

        /// <summary>
        /// Collects the task and runtime configurations, adds the Priredor values and sends them.
        /// While it runs, the wizard shows a processing state. Every failure becomes a Warning
        /// state with a message, and the wizard state is left unchanged.
        /// </summary>
        private async void CreateNewTaskAsync()
        {
            
            this.VisualState = WizardVisualState.PROCESSING;
            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_TryingToCreateANewTask", "Trying to create a new task...");
            try
            {
                FENROBEXRequest updateRequest = new FENROBEXRequest();

                ConfigurationParameterAndValueContainer taskConfigurations = new ConfigurationParameterAndValueContainer();
                ConfigurationParameterAndValueContainer runtimeConfigurations = new ConfigurationParameterAndValueContainer();

                // Writes the settings shared with other export tasks into both containers, using
                // the task type and version.
                this.WriteCommonConfigurations(taskConfigurations, runtimeConfigurations, this._taskType, this._taskVersion, false);

                //language
                taskConfigurations.AddParamWithValue<string>(StandardConfigurationEnum.STD_LANGUAGE_ACRONYM, _currentLanguage);
                // The language acronym is written to both the task and the runtime containers.
                runtimeConfigurations.AddParamWithValue<string>(StandardConfigurationEnum.STD_LANGUAGE_ACRONYM, _currentLanguage);


                // Add Task type, Version and AddOn Code

                this.WriteTaskConfigurations(taskConfigurations, this._taskAddOnCode, this._taskVersion);

                //Output data records type (SummaryStatistics, VoltageStatistics, WaveForm...)
                byte dataOutputType = (byte) this._wizardDataSource.ExportDataOutputRecordsType;
                // The record type is stored as a byte, the same form ReadReportTaskConfigurations
                // casts back to the enum.
                runtimeConfigurations.AddParamWithValue<byte>(StandardConfigurationEnum.TaskInDataRecordsType, dataOutputType);

                // The original client configuration is parsed again. Its common time setting is
                // removed and culture date, time and language settings are added before it is
                // merged into the runtime container.
                var clientConfigurations = PQZxmlReader.ReadConfigurationAndValueContainer(this._clientConfigurations, null);
                
                ExportWizardUtils.RemoveCommonTimeConfiguration(clientConfigurations);
                ExportWizardUtils.AddDateTimeCultureConfigurations(clientConfigurations);
                ExportWizardUtils.AddCultureLanguageConfigurations(clientConfigurations);
                runtimeConfigurations.AddRange(clientConfigurations);

                // Writes the wizard's runtime settings, including the output folder settings
                // supplied by the given callback.
                ExportWizardUtils.WriteRunTimeConfigurations(this._wizardDataSource, runtimeConfigurations, this.AddTaskOutputFolderConfigurations);

                // The Priredor values go into the runtime container. This call rethrows its
                // errors, which the catch below turns into a warning, so nothing is sent.
                this.FillPriredorConfigurations(runtimeConfigurations);

                //add each configuration to the request
                ExportWizardUtils.WriteAddOnConfigurations(taskConfigurations, runtimeConfigurations);

                // In edit mode this updates the task with _editedTaskID, otherwise it creates a
                // new task. Any status other than OK leaves the wizard on the notifications step.
                PQZStatus status = await ExportWizardUtils.CreateUpdateTaskAsync(this._isWizardRunningInEditMode, taskConfigurations, this._xmlRequest, this._editedTaskID);
                if (status == PQZStatus.OK)
                {
                    this.VisualState = WizardVisualState.Finalized;
                    if (_isWizardRunningInEditMode)
                    {
                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_TaskUpdatedSuccessfully", "Task Updated Successfully");
                    }
                    else
                    {
                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_TaskAddedSuccessfully", "Task Added Successfully");
                    }
                    // Success moves to TaskAddedSuccessfully, so the next press of Next closes the
                    // wizard. The Next caption and MoveNextCommand are refreshed to match.
                    _wizardState = ExportReportWizardState.TaskAddedSuccessfully;
                    this._wizardStateFlow.Push(ExportReportWizardState.TaskAddedSuccessfully);
                    this.RaisePropertyChanged(nameof(this.NextButtonCaption));



                    this.MoveNextCommand.Refresh();
                }
                else
                {
                    this.VisualState = WizardVisualState.Warning;
                    // The description of the returned status is shown as the warning text.
                    this.NotificationMessage = EnumHelper.Description(status);

                }
            }
            catch (Exception ex)
            {
                // Exceptions, including those rethrown by FillPriredorConfigurations, end here as
                // a Warning.
                this.VisualState = WizardVisualState.Warning;
                this.NotificationMessage = ex.Message;
            }
        }

        /// <summary>
        /// Writes each component as "guid#feeder" and each of the four times as UTC, the inverse of
        /// what FillDataSourceWithConfigurations does. Any error is reported, logged and rethrown
        /// so that the caller stops.
        /// </summary>
        private void FillPriredorConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        { 
            try
            {
                var dataSource = _wizardDataSource as PriredorExportReportWizardDataSource;
                // Guid.ToString gives the hyphenated form, so a component with feeder 2 is written
                // as "<guid>#2".
                string componentIDStringBT = dataSource.BeforeComponent.Item1.ToString()+"#"+ dataSource.BeforeComponent.Item2.ToString();
                string componentIDStringAT = dataSource.AfterComponent.Item1.ToString() + "#" + dataSource.AfterComponent.Item2.ToString();
                addOnTaskConfigurationContainer.AddParamWithValue<string>(CustomConfigurationEnum.Component4Trend.ToString(),
                                                                        FENROBEXType.STRING,
                                                                        componentIDStringBT);

                addOnTaskConfigurationContainer.AddParamWithValue<string>(CustomConfigurationEnum.Component4Trend2.ToString(),
                                                                        FENROBEXType.STRING,
                                                                        componentIDStringAT);


                // A Manual offset subtracts ManualUTCOffset hours from all four times. Any other
                // offset type converts them from TimeZoneID to UTC.
                switch (this._wizardDataSource.UTCOffsetTypeTask)
                {
                    case UTCOffsetType.Manual:
                        {
                            // For example, with an offset of 3, a shown 12:00 is stored as 09:00.
                            var startTimeBT = new PQZDateTime(dataSource.BeforeStartTime.AddHours(-dataSource.ManualUTCOffset));
                            var endTimeBT = new PQZDateTime(dataSource.BeforeEndTime.AddHours(-dataSource.ManualUTCOffset));

                            addOnTaskConfigurationContainer.AddParamWithValue<PQZDateTime>(CustomConfigurationEnum.StartTime2Trend.ToString(),
                                                                                                    FENROBEXType.PQZTIME,
                                                                                                    startTimeBT);

                            addOnTaskConfigurationContainer.AddParamWithValue<PQZDateTime>(CustomConfigurationEnum.EndTime2Trend.ToString(),
                                                                                                    FENROBEXType.PQZTIME,
                                                                                                    endTimeBT);

                            // The range after the turbine uses the same offset as the range before
                            // it.
                            var startTimeAT = new PQZDateTime(dataSource.AfterStartTime.AddHours(-dataSource.ManualUTCOffset));
                            var endTimeAT = new PQZDateTime(dataSource.AfterEndTime.AddHours(-dataSource.ManualUTCOffset));

                            addOnTaskConfigurationContainer.AddParamWithValue<PQZDateTime>(CustomConfigurationEnum.StartTime3Trend.ToString(),
                                                                                        FENROBEXType.PQZTIME,
                                                                                        startTimeAT);

                            addOnTaskConfigurationContainer.AddParamWithValue<PQZDateTime>(CustomConfigurationEnum.EndTime3Trend.ToString(),
                                                                                                    FENROBEXType.PQZTIME,
                                                                                                    endTimeAT);
                        }
                        break;
                    default:
                        {
                            // FindSystemTimeZoneById throws for an unknown zone id. The outer
                            // catch reports and rethrows it, so the task is not saved.
                            TimeZoneInfo exportTimeZone = TimeZoneInfo.FindSystemTimeZoneById(_wizardDataSource.TimeZoneID);
                            try
                            {
                                // ConvertTimeToUtc throws ArgumentException when the time does not
                                // exist in the zone, such as during a daylight-saving jump. The
                                // inner catch reports and rethrows it, so the task is not saved.
                                var startTimeBT = new PQZDateTime(TimeZoneInfo.ConvertTimeToUtc(dataSource.BeforeStartTime, exportTimeZone));
                                var endTimeBT = new PQZDateTime(TimeZoneInfo.ConvertTimeToUtc(dataSource.BeforeEndTime, exportTimeZone));


                                addOnTaskConfigurationContainer.AddParamWithValue<PQZDateTime>(CustomConfigurationEnum.StartTime2Trend.ToString(),
                                                                                                        FENROBEXType.PQZTIME,
                                                                                                        startTimeBT);

                                addOnTaskConfigurationContainer.AddParamWithValue<PQZDateTime>(CustomConfigurationEnum.EndTime2Trend.ToString(),
                                                                                                        FENROBEXType.PQZTIME,
                                                                                                        endTimeBT);

                                // The range after the turbine is converted with the same zone as
                                // the range before it.
                                var startTimeAT = new PQZDateTime(TimeZoneInfo.ConvertTimeToUtc(dataSource.AfterStartTime, exportTimeZone));
                                var endTimeAT = new PQZDateTime(TimeZoneInfo.ConvertTimeToUtc(dataSource.AfterEndTime, exportTimeZone));

                                addOnTaskConfigurationContainer.AddParamWithValue<PQZDateTime>(CustomConfigurationEnum.StartTime3Trend.ToString(),
                                                                                            FENROBEXType.PQZTIME,
                                                                                            startTimeAT);

                                addOnTaskConfigurationContainer.AddParamWithValue<PQZDateTime>(CustomConfigurationEnum.EndTime3Trend.ToString(),
                                                                                                        FENROBEXType.PQZTIME,
                                                                                                        endTimeAT);
                            }
                            catch (Exception exc)
                            {
                                // The message is shown and logged here and then rethrown. The
                                // outer catch shows and logs it again before rethrowing to
                                // CreateNewTaskAsync.
                                this.NotificationMessage = exc.Message;
                                this.WriteToLog(exc.ToString(), EventLogEntryType.Error);
                                throw;
                            }
                        }
                        break;
                }
            }
            catch (Exception e)
            {

                // Covers the component strings and the manual-offset path. Rethrowing stops
                // CreateNewTaskAsync before the request is sent.
                this.NotificationMessage = e.Message;
                this.WriteToLog(e.ToString(), EventLogEntryType.Error);
                throw;
            }
        }
        #endregion
    }
}
