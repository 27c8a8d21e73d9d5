/*
 * Builds the text lines shown as the Priredor task summary, read from the wizard's shared data
 * source. Reading priredorTaskSummary assembles four sections in a fixed order: task name, before
 * and after components, running time, and the two data intervals. Each section is followed by an
 * empty string that acts as a separator. The components and intervals come from values that the
 * select-components and configuration pages store in the data source on save.
 */
namespace FENROBEX.Tasks.ExportPriredorTaskUI.ViewModel
{
    using CommonUI.ExportWizard.ViewModels;
    using CommonUI.ExportWizard.ViewModels.Pages.TaskSummary;
    using Data.LocalizationSettings;
    using Data.LocalizationSettings.Enums;
    using System.Collections.Generic;
    using System.Linq;
    using Translator;
    class PriredorTaskSummaryViewModel : TaskSummaryViewModel
    {
        private PriredorExportReportWizardDataSource _priredorDataSource;
        public PriredorTaskSummaryViewModel(ExportWizardDataSource wizardDataSource) : base(wizardDataSource)
        {
            _priredorDataSource = wizardDataSource as PriredorExportReportWizardDataSource;
        }


        /// <summary>
        /// Priredor Task Summary
        /// </summary>
        public IEnumerable<string> priredorTaskSummary
        {
            get
            {
                // No list is cached, so every read reflects the data source as it is at that
                // moment.
                return this.CreateTaskSummaryAsList();
            }
            private set { }
        }

        /// <summary>
        /// Create task summary from base data source
        /// </summary>
        /// <returns>Task summary</returns>
        private IEnumerable<string> CreateTaskSummaryAsList()
        {
            // An empty section still leaves its separator, so a summary with no components shows
            // the name line followed by two empty lines.
            var summary = new List<string>();
            summary.AddRange(this.CreateTaskName());
            summary.Add("");
            summary.AddRange(this.CreateComponentsList());
            summary.Add("");
            summary.AddRange(this.CreateBeforeAfterDateSummary());
            summary.Add("");
            return summary;
        }

        #region Before/After summary
        /// <summary>
        /// Creates the task name summary.
        /// </summary>
        /// <returns>Task name summary</returns>
        private IEnumerable<string> CreateTaskName()
        {
            // A single line: the translated label, a space, then the task name.
            return new List<string>() {
                 TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_TaskName", "Task name:") + " " + _priredorDataSource.TaskName

            };
        }

        /// <summary>
        /// Creates the selected components summary.
        /// </summary>
        /// <returns>Selected components summary</returns>
        private IEnumerable<string> CreateComponentsList()
        {
            var ret = new List<string>();
            // The header and component lines appear only when both tuples are set. If either is
            // null, the section is an empty list.
            if (_priredorDataSource.BeforeComponent != null && _priredorDataSource.AfterComponent != null)
            {
                ret.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_TaskSelectedComponents",
                    "Task selected components") + ":");




                    // A selected component matches on both the component id and the feeder number.
                    // When nothing matches, that line is left out while the header stays.
                    var firstCmp = _priredorDataSource.SelectedComponents.FirstOrDefault(x => x.ComponentID == _priredorDataSource.BeforeComponent.Item1 && x.FeederID == _priredorDataSource.BeforeComponent.Item2);
                    if (firstCmp != null)
                    {
                        ret.Add(TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.PriredorTask_Report_Configuration_Before_Components", "Before turbine:") + " " + firstCmp.DisplayName);
                }
                    var secondCmp =_priredorDataSource.SelectedComponents.FirstOrDefault(x => x.ComponentID == _priredorDataSource.AfterComponent.Item1 && x.FeederID == _priredorDataSource.AfterComponent.Item2);
                    if (secondCmp != null)
                    {
                        ret.Add(TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.PriredorTask_Report_Configuration_After_Components", "After turbine:") + " " + secondCmp.DisplayName);
                    }




            }
            return ret;


        }

        /// <summary>
        /// Create Before/After date summary
        /// </summary>
        /// <returns>Before/After date summary</returns>
        private IEnumerable<string> CreateBeforeAfterDateSummary()
        {
            var ret = new List<string>();
            // The date format is fetched once and reused for the running time and all four
            // interval times.
            var dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(Data.LocalizationSettings.Enums.DateTimeFormatOptionEnum.Normal, true);
            string runningTime;
            // A scheduled task prints its stored running time, and any other task prints the
            // translated word for now.
            if (_priredorDataSource.IsSpecificRunningTime)
            {
                runningTime = _priredorDataSource.RunningTime.ToString(dateFormat);
            }
            else
            {
                runningTime = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Now", "Now");
            }

            ret.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RunningTime", "Running time") + ": " + runningTime);
            ret.Add("");


            // These are the values PriredorSingleConfigurationViewModel.SaveData copied into the
            // data source.
            var beforeStartTime = _priredorDataSource.BeforeStartTime;
            var beforeEndTime = _priredorDataSource.BeforeEndTime;
            var afterStartTime = _priredorDataSource.AfterStartTime;
            var afterEndTime = _priredorDataSource.AfterEndTime;


            // Each interval prints as a title line, a start line and an end line, with an empty
            // string between the before and after blocks.
            ret.Add(TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.PriredorTask_Report_Configuration_TimeIntervalTitle_Before",
                "Data time interval before turbine") + ":");
            ret.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_Wizard_TimeSelection_StartTime",
                "Start time") + ": " + beforeStartTime.ToString(dateFormat));
            ret.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_Wizard_TimeSelection_EndTime",
                "End time") + ": " + beforeEndTime.ToString(dateFormat));
            ret.Add("");
            ret.Add(TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.PriredorTask_Report_Configuration_TimeIntervalTitle_After",
               "Data time interval after turbine") + ":");
            ret.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_Wizard_TimeSelection_StartTime",
                "Start time") + ": " + afterStartTime.ToString(dateFormat));
            ret.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_Wizard_TimeSelection_EndTime",
                "End time") + ": " + afterEndTime.ToString(dateFormat));



            return ret;
        }
        #endregion
    }
}
