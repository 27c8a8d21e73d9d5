/*
 * Turns task data from a server into rows for a task list view, and keeps that list current as
 * updates arrive. TaskListViewModel wraps one TaskListData record, formats its next run time and
 * reports on its last run. TaskScheduleViewModel only carries schedule times next to the shared
 * task fields. TasksListViewModel owns the rows and keeps a dictionary by task ID in step with its
 * Tasks collection. SetTasks rebuilds everything through FillTasks, UpdateTasksImp applies added,
 * removed and updated batches, and the row commands go either to the dialog controller or to the
 * task service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.ComponentTree;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Schedule.Data;
using FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace;
using FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace.TasksLog;
using FENROBEX.Client.ScheduleModule.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.Schedule.ViewModels.TasksWorkspace
{
    public class TaskListViewModel : TaskViewModelBase
    {
        /// <summary>
        /// Latest data for this row, replaced by Update; HasLastResult, LastStatus and
        /// HasAttachments read its LastInstance on every get, so they follow the replacement.
        /// </summary>
        public TaskListData TaksObject { get; private set; }
       
        /// <summary>
        /// The add-on code is passed to the base as the task type, and the task's status, progress
        /// and server key go to the base as they are.
        /// </summary>
        public TaskListViewModel(TaskListData task, ServerCompositeKey key)
            : base(task.TaskID, task.TaskName, task.TaskAddOnCode, task.TriggerType, task.TaskStatus, task.Progress, key)
        {
            TaksObject = task;
            // The fallback text depends on TaskTrigger, which the base constructor has already set
            // before this body runs.
            string dtout = GetFormattedNextExecutionTimeTime(task.NextExecutionTime);
            NextExecution = dtout;

            // Only tasks with an Immediate trigger are runnable; Update does not recompute this
            // flag.
            IsRunnable = task.TriggerType == TaskTriggerType.Immediate;
            // A compliance code "X" gives the key "Common_ComplianceName_X", and the raw code is
            // used if no translation exists; without a code, TaskTypeDescription is not touched
            // here.
            if (!string.IsNullOrEmpty(task.ComplianceCode))
            {
                string key1 = "Common_ComplianceName_" + task.ComplianceCode;
                TaskTypeDescription = TranslationManager.Instance.TranslateOrSetDefault(key1, task.ComplianceCode);
            }    
        }

        /// <summary>
        /// With a value, the long is read as a PQZDateTime, taken in UTC, shifted by the user's UTC
        /// offset and formatted as a long date-time; without one, a translated text chosen by
        /// trigger type is returned instead.
        /// </summary>
        private string GetFormattedNextExecutionTimeTime(long? nextExecutionTime)
        {
            string dtout = string.Empty;
            if (nextExecutionTime.HasValue)
            {
                TelroLor.PQZDateTime datetime = new TelroLor.PQZDateTime(nextExecutionTime.Value);
                DateTime dateTimeUTC = datetime.DateTimeUTC;
                dtout = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(dateTimeUTC)
                    .ToString(LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.LongDateTime, true));
            }
            else
            {
                // Switches on the view model's TaskTrigger, not on the data record's trigger.
                switch (TaskTrigger)
                {
                    case TaskTriggerType.EventBase:
                        dtout = TranslationManager.Instance.TranslateOrSetDefault("Schedule_TaskListData_NextExecuteTime_WaitForNextEvent", @"Wait for next event");
                        break;
                    case TaskTriggerType.OnInstrumentDataReceived:
                    // Tasks triggered by instrument data or run immediately have no planned time,
                    // so both show the "Won't run" text.
                    case TaskTriggerType.Immediate:
                        dtout = TranslationManager.Instance.TranslateOrSetDefault("Schedule_TaskListData_NextExecuteTime_WillNoRun", @"Won't run");
                        break;
                    case TaskTriggerType.Schedule:
                    // Scheduled tasks without a time, and any trigger not listed, use the "NoTime"
                    // translation.
                    default:
                        dtout = TranslationManager.Instance.TranslateOrSetDefault("Schedule_TaskListData_NextExecuteTime_NoTime", @"");
                        break;
                }
            }
            return dtout;
        }

        public string NextExecution { get; set; }
  
        public bool IsRunnable { get; set; }
        public bool HasLastResult
        {
            get { return TaksObject.LastInstance != null; }
        }

        public TaskStatus LastStatus
        {
            get
            {
                return TaksObject.LastInstance == null ? TaskStatus.None : TaksObject.LastInstance.Status;
            }
        }

        /// <summary>
        /// True only when there is a last run, its attachment dictionary is not null and it has at
        /// least one entry.
        /// </summary>
        public bool HasAttachments
        {
            get { return TaksObject.LastInstance != null && TaksObject.LastInstance.AttachmentsFileNameAndSize != null && TaksObject.LastInstance.AttachmentsFileNameAndSize.Count > 0; }
        }
        /// <summary>
        /// Called for each Updated entry from TasksListViewModel.UpdateTasksImp. NextExecution and
        /// the computed getters raise no change events themselves, so the single
        /// RaisePropertyChanged call at the end is what refreshes them in the view.
        /// </summary>
        public void Update(TaskListData taskListData)
        {
            TaksObject = taskListData;
            Name = taskListData.TaskName;
            Progress = taskListData.Progress;
            TaskStatus = taskListData.TaskStatus;
            // Tag is reset to the new record because DeleteTask and RunTask send Tag, not
            // TaksObject, to the controller.
            Tag = taskListData;
            string dtout = GetFormattedNextExecutionTimeTime(taskListData.NextExecutionTime);
            NextExecution = dtout;

            RaisePropertyChanged("TaskStatus", "Progress", "EndTime", "TaskStatusDescription", "Name", "TaskTriggerDescription",
                "NextExecution", "HasAttachments", "LastStatus", "HasLastResult");
        }
    } 
    //-------------------------------------------------------------------------------------------
    public class TaskScheduleViewModel : TaskViewModelBase
    {
        /// <summary>
        /// Plain holder for schedule timing; nothing in this class recomputes or checks these
        /// values.
        /// </summary>
        public DateTime NextScheduleTime { get; set; }
        public TaskRunFrequency TaskRunFrequency { get; set; }
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public TaskScheduleViewModel(Guid taksID,string name,string taskType, TaskTriggerType taskTrigger, TaskStatus taskStatus, double progress,
            DateTime nextScheduleTime,TaskRunFrequency taskRunFrequency, DateTime startTime,
            DateTime endTime, ServerCompositeKey sk)
            : base(taksID, name, taskType, taskTrigger, taskStatus, progress, sk)
        {
            NextScheduleTime = nextScheduleTime;
            TaskRunFrequency = taskRunFrequency;
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// Copies identity, status and progress from an existing task view model, but takes the
        /// server key from sk rather than from that task.
        /// </summary>
        public TaskScheduleViewModel(TaskViewModelBase task,
            DateTime nextScheduleTime, TaskRunFrequency taskRunFrequency,DateTime startTime,
            DateTime endTime,ServerCompositeKey sk)
            : base(task.TaskID,task.Name,task.TaskType,task.TaskTrigger, task.TaskStatus,task.Progress, sk)
        {
            NextScheduleTime = nextScheduleTime;
            TaskRunFrequency = taskRunFrequency;
            StartTime = startTime;
            EndTime = endTime;
        }
        
    }
  
    public class TasksListViewModel : BaseTasksViewModel<TaskListData, TaskListViewModel>, ITasksViewModel
    {
        private readonly object _lock;
        /// <summary>
        /// Maps task ID to the row that is in Tasks; every add or remove on Tasks in this class is
        /// paired with one here, so stop requests and updates can find a row without scanning.
        /// </summary>
        private readonly Dictionary<Guid, TaskListViewModel> _tasksMap;
        private ITaskService _tasksService;
        private IScheduleDialogController _controller;
        /// <summary>
        /// The dialog controller is resolved through the service locator at construction, so it
        /// must be registered before this view model is created.
        /// </summary>
        public TasksListViewModel(ITaskService tasksService)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Schedule_TasksWorkspace_TasksListSpace", "Tasks List"))
        {
            _lock = new object();
            SelectedTasks = new ObservableCollection<TaskListViewModel>();
            _tasksMap = new Dictionary<Guid, TaskListViewModel>();
            _tasksService = tasksService;
            _controller = ServiceLocator.Current.GetInstance<IScheduleDialogController>();
            StopRunningTaskCommand = new DelegateCommand<object>(StopRunningTask);
            DeleteTaskCommand = new DelegateCommand<TaskListViewModel>(DeleteTask);
            RerunTaskCommand = new DelegateCommand<TaskListViewModel>(RunTask);
            OpenTaskAttachmentsCommand = new DelegateCommand<TaskListViewModel>(OpentAttachment);
        }

        /// <summary>
        /// The server key is stored first, even on failure. A non-OK status keeps the current rows
        /// and switches the view to a translated status message.
        /// </summary>
        public void SetTasks(IEnumerable<TaskListData> tasks, PQZStatus status, ServerCompositeKey sk)
        {
            ServerKey = sk;
            if (status == PQZStatus.OK)
            {
                Tasks.Clear();
                FillTasks(tasks,sk);
                RaisePropertyChanged("InLoadingState");
                // The view switches to content only after the rows are rebuilt.
                VisualState = MessageWindowVisualState.Content;
                RaisePropertyChanged("Tasks");
            }
            else
            {
                RaisePropertyChanged("InLoadingState");
                VisualState = MessageWindowVisualState.Message;
                NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(status);
            }
        }

        /// <summary>
        /// The row's Tag is sent as a one-item list, and any exception is logged so that a failing
        /// command does not propagate into the UI.
        /// </summary>
        private void DeleteTask(TaskListViewModel task)
        {
            try
            {
                _controller.DeleteTasksCommand(ServerKey, new List<TaskListData>{ task.Tag as TaskListData});
            }
            catch (Exception ex)
            {
                ex.LogException(false);
            }
           
        }

     
        /// <summary>
        /// Uses the list's ServerKey, not the row's own ServerKey.
        /// </summary>
        private void RunTask(TaskListViewModel task)
        {
            try
            {
                _controller.RunTasksCommand(ServerKey, new List<TaskListData>{ task.Tag as TaskListData} );
            }
            catch (Exception ex)
            {
                ex.LogException(false);
            }
        }

        /// <summary>
        /// Does nothing for a task that has never run; otherwise it opens the last run as a
        /// ScheduleTaskViewModel with its status, progress, times, message and attachments.
        /// </summary>
        private void OpentAttachment(TaskListViewModel task)
        {
           var  lastInstance= task.TaksObject.LastInstance;
            if (lastInstance == null)
                return;

            try
            {
                DateTime startTime = new TelroLor.PQZDateTime(lastInstance.StartTime).DateTime;
                // An end time equal to PQZDateTime.MinValue ticks means the run has no end yet and
                // becomes DateTime.MinValue; other values are converted.
                DateTime endTime = lastInstance.EndTime == TelroLor.PQZDateTime.MinValue.TicksTelroLor ? DateTime.MinValue : new TelroLor.PQZDateTime(lastInstance.EndTime).DateTime;
               
                var taskView = new ScheduleTaskViewModel(task.TaskID, task.Name, task.TaskType,
                    task.TaskTrigger,lastInstance.Status, lastInstance.Progress, startTime, endTime, task.ServerKey,lastInstance.StatusMessage,lastInstance.StartTime,lastInstance.ResultID);
                // The attachments are copied into a new dictionary. A null attachment collection
                // throws inside the try and is only logged.
                var attachments = new Dictionary<string, long>();
                foreach (var item in lastInstance.AttachmentsFileNameAndSize)
                {
                    attachments[item.Key] = item.Value;
                }
                taskView.Attachments = attachments;
                _controller.OpenTaskInstance(taskView);
            }
            catch (Exception ex)
            {
                ex.LogException(false);
            }
        }

        public ICommand DeleteTaskCommand { get; set; }

        public ICommand RerunTaskCommand { get; set; }

        public ICommand StopRunningTaskCommand { get; set; }

        public ICommand OpenTaskAttachmentsCommand { get; set; }

        /// <summary>
        /// The parameter is unboxed as a Guid, so any other type throws. IDs not in the map are
        /// ignored. The stop button is disabled before the request is sent, so it cannot be pressed
        /// again while the stop is pending.
        /// </summary>
        private void StopRunningTask(object taskID)
        {
            Guid id = (Guid)taskID;
            if (_tasksMap.ContainsKey(id))
            {
                _tasksMap[id].IsButtonStopEnabled = false;
       
                _tasksService.StopTask(_tasksMap[id].ServerKey, id);
            }
        }

        /// <summary>
        /// Entries are applied in order. Removed and Updated entries for IDs not in the map are
        /// skipped. An Added entry overwrites the map slot for its ID.
        /// </summary>
        protected override void UpdateTasksImp(IEnumerable<ValueUpdatedStatusContainer<TaskListData>> updates)
        {
            foreach (var taskContainer in updates)
            {
                TaskListViewModel tmpTask=null;
                switch (taskContainer.Status)
                {
                    case DataUpdatedStatus.Added:
                        tmpTask = new TaskListViewModel(taskContainer.Value,taskContainer.ServerKey);
                        tmpTask.Tag = taskContainer.Value;

                        // Only the ClientTaskListData subtype carries HasTasksToRun; for other
                        // data the row keeps its default.
                        if (taskContainer.Value is ClientTaskListData)
                        {
                            var obj = (taskContainer.Value as ClientTaskListData);
                            tmpTask.HasTasksToRun = obj.HasTasksToRun;
                        }
                        _tasksMap[taskContainer.Value.TaskID] = tmpTask;
                        Tasks.Add(tmpTask);
                        break;
                    case DataUpdatedStatus.Removed:
                        if (_tasksMap.TryGetValue(taskContainer.Value.TaskID, out tmpTask))
                        {
                            Tasks.Remove(tmpTask);
                            _tasksMap.Remove(tmpTask.TaskID);
                        }
                        break;
                    case DataUpdatedStatus.Updated:
                        if (_tasksMap.TryGetValue(taskContainer.Value.TaskID, out tmpTask))
                        {
                            if (taskContainer.Value is ClientTaskListData)
                            {
                                var obj = (taskContainer.Value as ClientTaskListData);
                                tmpTask.HasTasksToRun = obj.HasTasksToRun;
                            }
                            
                                // Replaces the row's data and raises its change notifications, so
                                // the row object stays the same and the selection is kept.
                                tmpTask.Update(taskContainer.Value);
                        }
                        break;

                }
            }
        }


        /// <summary>
        /// Clears both the rows and the map before refilling. A null sequence leaves the list
        /// empty, and every new row gets sk as its server key.
        /// </summary>
        protected void FillTasks(IEnumerable<TaskListData> tasks,ServerCompositeKey sk)
        {
            Tasks.Clear();
            _tasksMap.Clear();
            if (tasks == null)
                return;

            foreach (TaskListData tp in tasks)
            {
                TaskListViewModel tmpTask = new TaskListViewModel(tp, sk) ;
                tmpTask.Tag = tp;     
                if (tp is ClientTaskListData)
                {
                    var obj = (tp as ClientTaskListData);
                    tmpTask.HasTasksToRun = obj.HasTasksToRun;
                }
                _tasksMap[tp.TaskID] = tmpTask;
                Tasks.Add(tmpTask);
            }
        }

        /// <summary>
        /// Created empty in the constructor; nothing in this class adds to it or reads it.
        /// </summary>
        public ObservableCollection<TaskListViewModel> SelectedTasks { get; set; }

        /// <summary>
        /// Set by SetTasks and used by DeleteTask and RunTask when calling the controller.
        /// </summary>
        public ServerCompositeKey ServerKey { get; set; }
    }
}
