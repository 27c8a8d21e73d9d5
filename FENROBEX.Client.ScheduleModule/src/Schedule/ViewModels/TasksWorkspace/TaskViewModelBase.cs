/*
 * Holds the state shared by a task entry in the views: identity, type, trigger, status, progress,
 * server key, attachments and result. Only Progress and IsButtonStopEnabled raise change
 * notifications. The description properties are computed on read from the trigger, status and
 * type, and their setters discard what is assigned.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Schedule.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Schedule.ViewModels.TasksWorkspace
{
    public class TaskViewModelBase : NotificationObject
    {
        private double _progress;
        private bool _isButtonStopPressed;

        public Guid TaskID { get; set; }

        public string Name { get; set; }

        public string TaskType { get; set; }

        public TaskTriggerType TaskTrigger { get; set; }

        public TaskStatus TaskStatus { get; set; }

        public double Progress { get { return _progress; } set { _progress = value; RaisePropertyChanged("Progress"); } }

        public virtual string TaskTypeDescription { get; set; }
        /// <summary>
        /// A Calendar trigger with HasTasksToRun set shows the translated single-run text. Any
        /// other case, including Calendar without tasks to run, shows the enum's description.
        /// </summary>
        public string TaskTriggerDescription 
        { 
            get 
            {
                if (TaskTrigger == TaskTriggerType.Calendar)
                {
                    if (HasTasksToRun)
                        return TranslationManager.Instance.TranslateOrSetDefault("Schedule_TaskList_TriggerType_SingleRunSchedule", "Schedule - single run");
                    else
                        return EnumHelper.Description(TaskTrigger);
                }

                return EnumHelper.Description(TaskTrigger);
            } 
            set { } 
        }
        public string TaskStatusDescription { get { return EnumHelper.Description(TaskStatus); } set { } }
        /// <summary>
        /// The change notification uses the name "IsButtonStopEnabled", so bindings to
        /// IsButtonStopEnabled are refreshed by it.
        /// </summary>
        public bool IsButtonStopEnabled { get { return _isButtonStopPressed; } set { _isButtonStopPressed = value; RaisePropertyChanged("IsButtonStopEnabled"); } }

        public ServerCompositeKey ServerKey { get; set; }

        public Dictionary<string, long> Attachments { get; set; }

        public bool HasTasksToRun { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// Null when the instance has no result; the log's delete paths need it to be set.
        /// </summary>
        public long? TaskResult { get; set; }

        public TaskViewModelBase(Guid taskID, string name, string taskType, TaskTriggerType taskTrigger,
            TaskStatus taskStatus, double progress ,ServerCompositeKey key)
        {
            TaskID = taskID;
            Name = name;
            TaskType = taskType;
            TaskTrigger = taskTrigger;
            Progress = progress;
            TaskStatus = taskStatus;
            IsButtonStopEnabled = true;
            // Translated once, from the type name given here, with null as the default; later
            // changes to TaskType do not refresh it.
            TaskTypeDescription = TranslationManager.Instance.TranslateOrSetDefault(TaskType, null);
            ServerKey = key;
        }
    }
}
