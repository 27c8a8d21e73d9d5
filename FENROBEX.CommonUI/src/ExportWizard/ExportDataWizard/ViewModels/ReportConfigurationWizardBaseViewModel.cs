/*
 * Builds and orders the pages of a report-configuration export wizard, and leaves report-specific
 * reading and trigger-page handling to derived classes through the abstract members. For a new
 * task, CreateTaskInitialPages adds only the trigger-type page. In edit mode it rebuilds the whole
 * chain from the stored trigger type: a trigger-specific page, then the components, parameters and
 * notifications pages. Each page is tagged as before, at or after the current position, and the
 * wizard then returns to Pages[0]. FillDataSourceWithConfigurations records in
 * _isConfigurationCorrectInEditMode whether the stored configuration could be read, and
 * DoCreateFirstPage passes the negation of that flag to the first page.
 */
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQZxml;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.Translator;
using System.Windows;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels
{
    public abstract class ReportConfigurationWizardBaseViewModel : ExportWizardCommonViewModel
    {
        /// <summary>
        /// Returns false when the nested task configuration lacks what the report needs;
        /// FillDataSourceWithConfigurations then marks the configuration incorrect and skips
        /// reading the localization settings.
        /// </summary>
        protected abstract bool ReadReportSpecificTaskConfiguration(ConfigurationParameterAndValueContainer taskConfigurations);

        /// <summary>
        /// Called first by MoveToTheFirstPage, before the current page changes.
        /// </summary>
        protected abstract void InitWizardOnMoveToFirstPage();
        /// <summary>
        /// Called at the end of each trigger-specific flow, and right after the trigger-type page
        /// is created in edit mode.
        /// </summary>
        protected abstract void SetWizardInSelectionTriggerPage();

        /// <summary>
        /// Index into Pages of the trigger-type page; the instance flow uses it to mark that page
        /// as before the current one.
        /// </summary>
        protected abstract int GetTaskTriggerPage();

        protected override void CreateTaskInitialPages(bool confInitSuccessfully)
        {
            // New task: only the trigger-type page is added here, and no trigger-specific or
            // common pages are built.
            if (!_isWizardRunningInEditMode)
            {
                CreateTriggerTypePage();
            }
            else
            {
                CreateWizardPagesOnEditMode();
            }

            // Both branches end on Pages[0], whichever page the flow creation left as current.
            MoveToTheFirstPage();
        }

        protected void CreateWizardPagesOnEditMode()
        {
            CreateTriggerTypePage();

            SetWizardInSelectionTriggerPage();

            //Create the second page for Trigger Configuration - Instance or Schedule
            switch (_wizardDataSource.TriggerType)
            {
                case TriggerType.EventBase:
                    {
                        CreateEventBaseConfiguration();
                        break;
                    }
                case TriggerType.Single:
                    {
                        CreateInstanceBaseConfigurationFlow();
                        break;
                    }
                case TriggerType.Schedule:
                    {
                        CreateScheduleBaseConfigurationFlow();
                        break;
                    }
                // Any other trigger type adds no trigger-specific or common pages.
                default: break;
            }
        }

        protected void CreateScheduleBaseConfigurationFlow()
        {
            ScheduleConfigurationViewModel scheduleConfigurationViewModel =
                new ScheduleConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode);
            scheduleConfigurationViewModel.PageLocation = WizardPageLocation.Current;
            scheduleConfigurationViewModel.PageType = PageStepType.Middle;
            Pages.Add(scheduleConfigurationViewModel);

            // The previous current page moves behind before the schedule page takes its place; the
            // data-interval page is then placed after it.
            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            CurrentPage = scheduleConfigurationViewModel;

            var dataIntervalConfigurationViewModel =
                new DataIntervalConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode);
            dataIntervalConfigurationViewModel.PageType = PageStepType.Middle;
            dataIntervalConfigurationViewModel.PageLocation = WizardPageLocation.AfterCurrent;
            Pages.Add(dataIntervalConfigurationViewModel);

            CreateComponentsParametersNotificationsPages();

            SetWizardInSelectionTriggerPage();
        }

        protected void CreateInstanceBaseConfigurationFlow()
        {
            // trigger type page is out of sight for current page
            Pages[GetTaskTriggerPage()].PageLocation = WizardPageLocation.BeforeCurrent;

            //fill available page with the proper data
            var singleConfigurationVM = new SingleConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode);
            singleConfigurationVM.PageType = PageStepType.Middle;
            singleConfigurationVM.PageLocation = WizardPageLocation.Current;
            Pages.Add(singleConfigurationVM);

            CreateComponentsParametersNotificationsPages();

            // Here the common pages are added before the current page changes, whereas the
            // schedule and event flows change the current page first.
            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            CurrentPage = singleConfigurationVM;

            SetWizardInSelectionTriggerPage();
        }

        /// <summary>
        /// Creates eventbase page with notification page
        /// Both are created synchronically!
        /// </summary>
        protected void CreateEventBaseConfiguration()
        {
            // The loading state and message are shown only while InitData runs, because the page
            // data is loaded synchronously within this call.
            VisualState = WizardVisualState.LoadingData;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault(
                "Common_Msg_Sending_Request_To_Server",
                "Sending request to server...");

            EventBaseConfigurationViewModel eventBaseEventsViewModel =
                new EventBaseEventsViewModel(_wizardDataSource, _isWizardRunningInEditMode);

            // load data synchronously
            eventBaseEventsViewModel.InitData(_isWizardRunningInEditMode);

            // restore notification view to be prepared for the next notification
            VisualState = WizardVisualState.NotificationsHidden;
            NotificationMessage = string.Empty;


            eventBaseEventsViewModel.PageLocation = WizardPageLocation.Current;
            eventBaseEventsViewModel.PageType = PageStepType.Middle;
            Pages.Add(eventBaseEventsViewModel);

            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            CurrentPage = eventBaseEventsViewModel;

            CreateComponentsParametersNotificationsPages();

            SetWizardInSelectionTriggerPage();
        }

        /// <summary>
        /// Puts three wizard pages one by one: 
        /// *** (1) "Components configuration page",
        /// *** (2) "Select Parameters configuration page" and 
        /// *** (3) notifications page.
        /// This three steps are the same for all three Trigger Types.
        /// </summary>
        protected void CreateComponentsParametersNotificationsPages()
        {
            //Create third and four page Parameters
            CreateComponentsPage();

            SelectComplianceParamsViewModel parametersConfigurationViewModel =
                new SelectComplianceParamsViewModel(_wizardDataSource, _isWizardRunningInEditMode);
            parametersConfigurationViewModel.PageType = PageStepType.Middle;
            parametersConfigurationViewModel.PageLocation = WizardPageLocation.AfterCurrent;
            Pages.Add(parametersConfigurationViewModel);


            // Six page for Notification validation - finish page
            CreateNotificationsPage(false, Visibility.Visible);
        }
        

        protected virtual void MoveToTheFirstPage()
        {
            InitWizardOnMoveToFirstPage();

            // The page being left is marked as after the current one unless it already is
            // Pages[0]; with no current page nothing is marked. Pages must hold at least one page.
            if (CurrentPage != null && CurrentPage != Pages[0])
            {
                CurrentPage.PageLocation = WizardPageLocation.AfterCurrent;
            }

            CurrentPage = Pages[0];
            CurrentPage.PageLocation = WizardPageLocation.Current;
        }

        protected override void DoCreateFirstPage()
        {
            // The third argument is true when the stored configuration could not be read.
            TaskInitialDataConfigurationViewModel taskInitialDataVM = new TaskInitialDataConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode, !_isConfigurationCorrectInEditMode, _binaryRequest, _xmlRequest);
            Pages.Add(taskInitialDataVM);
            taskInitialDataVM.PageLocation = WizardPageLocation.Current;
            taskInitialDataVM.PageType = PageStepType.First;
            CurrentPage = taskInitialDataVM; 
        }


        protected override void FillDataSourceWithConfigurations(ConfigurationParameterAndValueContainer confContainer)
        {
            // Each of the three reads stops at its first failure with the flag set to false, so
            // localization settings are read only once all checks pass.
            if (!ReadCommonExportTaskConfigurations(confContainer))
            {
                _isConfigurationCorrectInEditMode = false;
                return;
            }

            if (!confContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, out string task))
            {
                _isConfigurationCorrectInEditMode = false;
                return;
            }

            // The task settings are stored as a single string, which PQZxmlReader parses into a
            // nested container with no protocol mapping.
            ConfigurationParameterAndValueContainer taskConfContainer = PQZxmlReader.ReadConfigurationAndValueContainer((string)task, (ProtocolMapping)null);
            if (!ReadReportSpecificTaskConfiguration(taskConfContainer))
            {
                _isConfigurationCorrectInEditMode = false;
                return;
            }

            GetLocalizationSettingsOrSetDefault(taskConfContainer);

            // Set to true only here, after every step has succeeded.
            _isConfigurationCorrectInEditMode = true;
        }
    }
}
