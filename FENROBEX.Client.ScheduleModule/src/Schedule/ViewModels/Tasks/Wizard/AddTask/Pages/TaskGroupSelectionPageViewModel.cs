/*
 * Builds the first wizard page from the server's task group names. It sorts the names, labels each
 * with a translation of a prefixed key that falls back to the raw name, and preselects one option.
 * AddTaskWizardViewModel reads the choice through GetValue when Next is pressed. CleanUp clears
 * the group stored in the shared data source before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Client.Schedule.Data;


using FENROBEX.Translator;

namespace FENROBEX.Client.Schedule.ViewModels.Tasks.Wizard.AddTask.Pages
{
    public class TaskGroupSelectionPageViewModel : FENROBEX.CommonUI.ViewModels.Wizard.SelectPageViewModel<string>
    {
        /// <summary>
        /// Page data source(it is required by wizard)
        /// </summary>
        private AddTaskWizardDataSource _addTaskWizardDataSource;
        /// <summary>
        /// This is the same list object the wizard also stores as TaskGroups, so sorting it here
        /// reorders that list too.
        /// </summary>
        private List<string> _taskGroupType;

        /// <summary>
        /// A task group is EXPORT if it contains this pattern
        /// </summary>
        private const string EXPORT_PATTERN = "export";
        public TaskGroupSelectionPageViewModel(AddTaskWizardDataSource addTaskWizardDataSource, List<string> taskGroupType)
            : base( TranslationManager.Instance.TranslateOrSetDefault("Schedule_AddTaskWizard_SelectTaskGroupCaption", "Task Group")) 
        {
            _addTaskWizardDataSource = addTaskWizardDataSource;
            _taskGroupType = taskGroupType;
            InitData();
        }

        public override void CleanUp()
        {
            if(_addTaskWizardDataSource != null)
            {
                _addTaskWizardDataSource.CleanTaskGroup();
            }

            base.CleanUp();
        }
        /// <summary>
        /// A null or empty list adds no options and selects nothing. Example: Report, Data Export
        /// and Audit sort to Audit, Data Export, Report. Data Export is the first whose lowercase
        /// name contains export, so it is marked selected and becomes SelectedValue.
        /// </summary>
        private void InitData()
        {
            if (_taskGroupType != null && _taskGroupType.Count > 0)
            {
                _taskGroupType.Sort();

                bool setDefaultSelectionToAnExportType = false;

                for (int i = 0; i < _taskGroupType.Count; ++i)
                {
                    OptionViewModel<string> option = new OptionViewModel<string>(TranslationManager.Instance.TranslateOrSetDefault("Common_Schedule_AddTaskWizard_TaskType_" + _taskGroupType[i], _taskGroupType[i]), _taskGroupType[i]);
                    // The first group containing "export", in any case, is marked selected. Only when
                    // none is marked is the first group selected and assigned to SelectedValue.
                    if (!setDefaultSelectionToAnExportType && _taskGroupType[i].ToLower().Contains(EXPORT_PATTERN))
                    {
                        setDefaultSelectionToAnExportType = true;
                        option.IsSelected = true;
                    }

                    AddValue(option);
                }

                if (setDefaultSelectionToAnExportType)
                {
                    // First cannot miss here, because the flag is only set together with marking
                    // an added option.
                    SelectedValue = Values.First(v => v.IsSelected);
                }

                if (!setDefaultSelectionToAnExportType && Values.Count > 0)
                {
                    Values[0].IsSelected = true;
                    SelectedValue = Values[0];
                }
            }
        }

        /// <summary>
        /// Adds nothing to the base. The chosen group reaches the data source only when Next is
        /// pressed.
        /// </summary>
        protected override void OnSelectionChanged(string newSelection)
        {
            base.OnSelectionChanged(newSelection);
        }
    }
}
