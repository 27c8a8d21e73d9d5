/*
 * Builds the second wizard page from the task types in the shared data source, sorted by TaskType.
 * It writes the selected entry's TaskType and Compliance back to that source, where LoadGetTaskUI
 * reads them. It must be constructed after SupportedTasksProperties is filled, as
 * GetTaskTypesCallback does, and CleanUp clears the stored type before the base cleanup.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Client.Schedule.Data;

using FENROBEX.Translator;

namespace FENROBEX.Client.Schedule.ViewModels.Tasks.Wizard.AddTask.Pages
{
    public class TaskTypeSelectionPageViewModel : FENROBEX.CommonUI.ViewModels.Wizard.SelectPageViewModel<TaskTypeProperties>
    {
        /// <summary>
        /// Page data source(it is required by wizard)
        /// </summary>
        private AddTaskWizardDataSource _addTaskWizardDataSource;

        public TaskTypeSelectionPageViewModel(AddTaskWizardDataSource addTaskWizardDataSource)
            : base( TranslationManager.Instance.TranslateOrSetDefault("Schedule_AddTaskWizard_SelectTaskTypeCaption", "Task Type")) 
        {
            _addTaskWizardDataSource = addTaskWizardDataSource;
            InitData();
        }

        public override void CleanUp()
        {
            if(_addTaskWizardDataSource != null)
            {
                _addTaskWizardDataSource.CleanTaskType();
            }

            base.CleanUp();
        }
        private void InitData()
        {
            // A null or empty list adds no options and leaves the stored type and compliance
            // unchanged. OrderBy is stable, so entries that share a TaskType, such as one per
            // compliance, keep their parsed order.
            if (_addTaskWizardDataSource.SupportedTasksProperties != null && _addTaskWizardDataSource.SupportedTasksProperties.Count > 0)
            {
                var suppTaskTypeList = _addTaskWizardDataSource.SupportedTasksProperties.OrderBy(o => o.TaskType).ToList();
                // The preselected first item sets TaskType and ComplianceProperties, as
                // OnSelectionChanged does, so a default choice carries its compliance code.
                OptionViewModel<TaskTypeProperties> option = new OptionViewModel<TaskTypeProperties>(suppTaskTypeList[0].TaskDisplayName, suppTaskTypeList[0]);
                option.IsSelected = true;
                AddValue(option);
                _addTaskWizardDataSource.TaskType = suppTaskTypeList[0].TaskType;
                _addTaskWizardDataSource.ComplianceProperties = suppTaskTypeList[0].Compliance;
                // Starts at 1 because the first entry was already added above with its selection.
                for (int i = 1; i < suppTaskTypeList.Count; ++i)
                {
                     option = new OptionViewModel<TaskTypeProperties>(suppTaskTypeList[i].TaskDisplayName, suppTaskTypeList[i]);
                    AddValue(option);
                }
            }
        }
        /// <summary>
        /// Both values are overwritten on every selection, so a compliance from an earlier choice
        /// does not carry over into LoadGetTaskUI.
        /// </summary>
        protected override void OnSelectionChanged(TaskTypeProperties newSelection)
        {
            _addTaskWizardDataSource.TaskType = newSelection.TaskType;
            _addTaskWizardDataSource.ComplianceProperties = newSelection.Compliance;
            base.OnSelectionChanged(newSelection);
        }
    }
}
