/*
 * Holds the choices made while adding a task (group, type, configuration XML and compliance data),
 * with "None" standing for no selection. It turns the chosen group and type into a task code and
 * version by searching SupportedTasksProperties.
 */
using FENROBEX.Client.Schedule.Data;
using FENROBEX.Data.Common.Compliance;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Schedule.ViewModels.Tasks.Wizard.AddTask
{
    public class AddTaskWizardDataSource
    {
        private const string NoneSelected = "None";

        private string _taskGroup;

        public string TaskGroup 
        { 
            get { return _taskGroup; }
            set
            {
                _taskGroup = value;
            }
        }
        public string TaskType { get; set; }
        public string ConfigurationXml { get; set; }

        public List<String> TaskGroups { get; set; }
        
        public List<TaskTypeProperties> SupportedTasksProperties { get; set; }

        public ComplianceDescription ComplianceProperties { get; set; }

        public AddTaskWizardDataSource()
        {
            TaskGroups = new List<string>();
            SupportedTasksProperties = new List<TaskTypeProperties>();
            CleanTaskGroup();
            CleanTaskType();
        }

        /// <summary>
        /// Resetting the group also empties SupportedTasksProperties, so that list only ever holds
        /// entries for the group chosen next; TaskType is left as it is.
        /// </summary>
        public void CleanTaskGroup()
        {
            TaskGroup = NoneSelected;
            SupportedTasksProperties.Clear();
        }

        public void CleanTaskType()
        {
            TaskType = NoneSelected;
        }

        /// <summary>
        /// Both outputs stay null when no entry matches both TaskType and TaskGroup. When several
        /// entries match, the last one in the list wins, because the loop does not stop at the
        /// first.
        /// </summary>
        public void GetTaskCodeAndVersionFromType(out string taskCode, out string taskVersion)
        {
            taskCode = null;
            taskVersion = null;
            foreach (var taskInfo in SupportedTasksProperties)
            {
                if (taskInfo.TaskType.Equals(TaskType) && taskInfo.TaskGroup.Equals(TaskGroup))
                {
                    taskCode = taskInfo.TaskCode;
                    taskVersion = taskInfo.TaskVersion;
                }
            }
        }
    }
}
