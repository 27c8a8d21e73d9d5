/*
 * Shows a log of task runs for a date range, with one ScheduleTaskViewModel per task instance.
 * Changing DateRange asks the server through the injected request delegate. The reply goes through
 * SetLogedTasks and FillTasks, which rebuild both Tasks and _taskMap. Later pushes arrive through
 * UpdateTasksImp or UpdateLog and add, remove or update single entries found by key in _taskMap,
 * so Tasks and _taskMap are changed together. Deleting results goes through the dialog controller,
 * which is handed RemoveTaskResultThreadSafe to call back.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.ScheduleModule.Services;
using FENROBEX.Client.Schedule.Data;
using FENROBEX.Client.Schedule.Enums;
using FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace;
using FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace.TasksLog;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using TaskStatus = FENROBEX.Data.Tasks.Enums.TaskStatus;

namespace FENROBEX.Client.Schedule.ViewModels.TasksWorkspace
{
    public class MainTasksLogViewModel : BaseTasksViewModel<TaskLogData, ScheduleTaskViewModel>, ITasksViewModel
    {
        /// <summary>
        /// Fetches the log for a range. Its tuple carries the status, the task data and the server
        /// key that SetLogedTasks stores.
        /// </summary>
        private Func<CalendarDateRange, Task<Tuple<PQZStatus, IEnumerable<TaskLogData>, ServerCompositeKey>>> _requestTaskAsync;
        private CalendarDateRange _timeRange;
        private IScheduleDialogController _scheduleDialogController;
        private DateTimeResolution _resolution;
        /// <summary>
        /// Index from schedule key to view model, so updates reach an entry without scanning Tasks.
        /// Entries are added and removed here alongside Tasks.
        /// </summary>
        private Dictionary<string, ScheduleTaskViewModel> _taskMap;
        private bool _groupTasksByTaskID;
        private ScheduleTaskViewModel _selectedTaskResult;
        private DateTime _selectedDate;
        public bool IsStartOfWeekSunday;

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set { _selectedDate = value; RaisePropertyChanged("SelectedDate"); }
        }

        public ICommand DeleteTaskResultCommand { get; set; }

        public bool IsDeleteTaskResultEnabled { get { return CanTasksBeDeleted(); } set { } }

        public ObservableCollection<ScheduleTaskViewModel> Selection { get; set; }

        public void RemoveTaskResultThreadSafe(ScheduleTaskViewModel taskResult)
        {
            // Runs the removal through _dispatcher.Invoke, so the controller can call back from
            // any thread while Tasks is still changed on the dispatcher's thread. A failure is
            // logged rather than thrown back to the caller.
            _dispatcher.Invoke(new Action<ScheduleTaskViewModel>(ts =>
                {
                    try
                    {
                        Tasks.Remove(taskResult);
                        RaisePropertyChanged("Tasks");
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                }), taskResult);
        }

        public void UpdateCanBeRemovedFromSchedule()
        {
            RaisePropertyChanged("CanBeRemovedFromSchedule");
        }

        internal void DeleteTaskResult(ScheduleTaskViewModel stvm)
        {
            try
            {
                // TaskResult.Value throws when the item has no result. That exception is logged by
                // the catch below, as is any failure from the controller.
                _scheduleDialogController.DeleteTaskResultCommand.Invoke(stvm.ServerKey,
                    stvm.TaskResult.Value, stvm, RemoveTaskResultThreadSafe);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        public MainTasksLogViewModel(Func<CalendarDateRange, Task<Tuple<PQZStatus, IEnumerable<TaskLogData>, ServerCompositeKey>>> requestTasksAsync, bool isStartOfWeekSunday)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Schedule_TasksWorkspace_TasksLogSpace", "Log"))
        {
            
            // Starts on the current local day, derived from UTC now and the configured offset, and
            // covers its whole month. The range runs from day 1 at 00:00 to the last day at
            // 23:59:59, so _resolution starts as Month.
            SelectedDate = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(PQZDateTime.UtcNowTelroLor).DateTime;
            _timeRange = new CalendarDateRange(FindStartOfMonth(SelectedDate), FindEndOfMonth(SelectedDate));
            _requestTaskAsync = requestTasksAsync;
            _resolution = DateTimeResolution.Month;
            _taskMap = new Dictionary<string, ScheduleTaskViewModel>();
            _scheduleDialogController = ServiceLocator.Current.GetInstance<IScheduleDialogController>();
            IsStartOfWeekSunday = isStartOfWeekSunday;
            Selection = new ObservableCollection<ScheduleTaskViewModel>();
            // IsDeleteTaskResultEnabled is computed on read, so this handler only has to announce
            // it whenever the selection changes.
            Selection.CollectionChanged += Selection_CollectionChanged;
            DeleteTaskResultCommand = new DelegateCommand(() =>
            {
                try
                {
                    // The command is built without a CanExecute check, so the same condition is
                    // tested here before anything is sent.
                    if (Selection.Count > 0 && CanTasksBeDeleted())
                    {
                        // The selection is copied into a new list, so later selection changes do
                        // not alter the batch. The whole batch uses the first selected item's
                        // ServerKey.
                        _scheduleDialogController.DeleteTasksResultCommand.Invoke(
                            Selection[0].ServerKey, new List<ScheduleTaskViewModel>(Selection), RemoveTaskResultThreadSafe);
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            });
        }

        /// <summary>
        /// True only when at least one item is selected and every selected item has a TaskResult.
        /// For example, two selected items where one has a null TaskResult give false.
        /// </summary>
        private bool CanTasksBeDeleted()
        {
            if (Selection.Count == 0)
                return false;

            for (int i = 0; i < Selection.Count; i++)
            {
                if (Selection[i].TaskResult == null)
                    return false;
            }

            return true;
        }

        private void Selection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("IsDeleteTaskResultEnabled");
        }

        public CalendarDateRange DateRange
        {
            get
            {
                return _timeRange;
            }

            set
            {
                // Compared before the assignment, so a request goes out only when Start or End
                // actually changes. Assigning an equal range still recomputes the resolution but
                // sends nothing.
                var changed = (value.Start != _timeRange.Start) || (value.End != _timeRange.End);
                _timeRange = value;
                SetResolution(value);
                _resolution = SetResolution(value);           
                if (changed)
                    SendTimeRangeChangedRequest();
            }
        }

        /// <summary>
        /// Shows the wait indicator, awaits the server for _timeRange and, on OK, hands the reply
        /// to SetLogedTasks. Any other status shows its translated text through the dispatcher. The
        /// final notification makes views reread TasksTimeResolution and StartTime in either case.
        /// </summary>
        private async void SendTimeRangeChangedRequest()
        {
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            VisualState =MessageWindowVisualState.ShowWaitIndicator;
            var res = await _requestTaskAsync.Invoke(_timeRange);
            if (res.Item1 == PQZStatus.OK)
            {
                try
                {
                    RaisePropertyChanged("InLoadingState");
                    VisualState = MessageWindowVisualState.HideMessage;
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }

                // SetLogedTasks repeats the OK check, so here it always takes its rebuilding
                // branch.
                SetLogedTasks(res.Item2, res.Item1, res.Item3);
            }
            else
            {
                _dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        RaisePropertyChanged("InLoadingState");
                        VisualState = MessageWindowVisualState.ShowMessage;
                        NotificationMessage = FENROBEX.Client.Infrastructers.Utils.IfrastructuresUtils.ParseAndTranslatePQZStatus(res.Item1);
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                }));
            }
            RaisePropertyChanged(new string[] { "TasksTimeResolution", "StartTime" });
        }

        /// <summary>
        /// Picks the resolution from the length of the range: more than six days gives Month, less
        /// gives Day, and exactly six gives Week. From 00:00 on one day to 00:00 six days later is
        /// exactly six days and gives Week. Ending at 23:59:59 on that same day instead gives
        /// Month.
        /// </summary>
        private DateTimeResolution SetResolution(CalendarDateRange range)
        {
            var span = range.End - range.Start;
            if (span > TimeSpan.FromDays(6))
                return DateTimeResolution.Month;
            else if (span < TimeSpan.FromDays(6))
                return DateTimeResolution.Day;
            else
                return DateTimeResolution.Week;

        }

        /// <summary>
        /// Setting this leaves _timeRange untouched; only the DateRange setter derives the
        /// resolution from a range.
        /// </summary>
        public DateTimeResolution TasksTimeResolution
        {
            get { return _resolution; }
            set
            {
                _resolution = value;
                RaisePropertyChanged(new string[] { "TasksTimeResolution", "StartTime" });
            }
        }

        /// <summary>
        /// Always reads the start of the current range; values assigned to it are discarded.
        /// </summary>
        public DateTime StartTime
        {
            get { return _timeRange.Start; }
            set
            {
            }
        }

        public DateTime EndTime
        {
            get { return _timeRange.End; }
        }

        public TreeViewModel Tree { get; set; }

        private DateTime FindEndOfMonth(DateTime dateTime)
        {
            // Last whole second of the month: for a 30-day month this is day 30 at 23:59:59.
            return new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month), 23, 59, 59);
        }

        private DateTime FindStartOfMonth(DateTime dateTime)
        {
            // Midnight on day 1 of the same month.
            return new DateTime(dateTime.Year, dateTime.Month, 1);
        }


        /// <summary>
        /// Applies pushed changes task by task. For Removed, instances starting after the current
        /// local time leave Tasks and _taskMap, while ones that already started stay in the log
        /// marked Deleted. For Updated, matching instances are updated in place and any
        /// DeletedInstances are taken out of both collections. An exception is logged and ends the
        /// rest of the batch.
        /// </summary>
        protected override void UpdateTasksImp(IEnumerable<ValueUpdatedStatusContainer<TaskLogData>> updates)
        {
            try
            {
                foreach (var up in updates)
                {
                    switch (up.Status)
                    {
                        case DataUpdatedStatus.Added:
                            foreach (var ins in up.Value.TaskInstances)
                            {
                            }
                            break;
                        case DataUpdatedStatus.Removed:
                            // Local now, from UTC now and the configured offset, is the cut-off
                            // between instances still to come and those that already started.
                            DateTime timeToCompare = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(PQZDateTime.UtcNowTelroLor).DateTime;
                            List<ScheduleTaskViewModel> logTasks = new List<ScheduleTaskViewModel>();
                            foreach (var ins in up.Value.TaskInstances)
                            {
                                var startTime = new PQZDateTime(ins.StartTime);
                                // The key is the task ID text followed by the raw StartTime value;
                                // an entry is found only when its ScheduleKey was built in the
                                // same form.
                                string key = up.Value.TaskID.ToString() + ins.StartTime;
                                ScheduleTaskViewModel value;
                                if (_taskMap.TryGetValue(key, out value))
                                {
                                    if(value.LocalStartTime > timeToCompare)
                                    {
                                        logTasks.Add(value);
                                        _taskMap.Remove(key);

                                    }
                                    else
                                    {
                                        value.TaskStatus = TaskStatus.Deleted;
                                    }
                                }
                            }
                            // Removed entries are gathered first and taken out of Tasks in one
                            // RemoveRange call after the loop.
                            Tasks.RemoveRange(logTasks);
                            break;
                        case DataUpdatedStatus.Updated:
                            foreach (var instance in up.Value.TaskInstances)
                            {
                                string key = ScheduleTaskViewModel.CreateKey(up.Value.TaskID, instance.StartTime);
                                ScheduleTaskViewModel tsk;
                                if (_taskMap.TryGetValue(key, out tsk))
                                {
                                    tsk.Update(instance);
                                }
                            }

                            //remove the deleted instances
                            if (up.Value.DeletedInstances != null)
                            {
                                foreach (var instance in up.Value.DeletedInstances)
                                {
                                    string key = up.Value.TaskID.ToString() + instance.StartTime;
                                    ScheduleTaskViewModel tsk;
                                    if (_taskMap.TryGetValue(key, out tsk))
                                    {
                                        Tasks.Remove(tsk);
                                        _taskMap.Remove(key);
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Builds a view model from a TaskInstancesStatus, adds it to Tasks and registers it in
        /// _taskMap under its ScheduleKey. A repeated key replaces the earlier map entry, while
        /// both stay in Tasks.
        /// </summary>
        private void CreateAndAddInstance(TaskInstancesStatus taskStatus, TaskInstanceStatus instance)
        {
            var start = new PQZDateTime(instance.StartTime).DateTime;
            DateTime endTime;
            // An EndTime equal to the TicksTelroLor of PQZDateTime.MinValue maps to
            // DateTime.MinValue instead of being converted.
            if (instance.EndTime == PQZDateTime.MinValue.TicksTelroLor)
                endTime = DateTime.MinValue;
            else
                endTime = new PQZDateTime(instance.EndTime).DateTime;

            ScheduleTaskViewModel d = new ScheduleTaskViewModel(taskStatus.Task.TaskID, taskStatus.Task.TaskName, taskStatus.Task.TaskAddOnCode,
                        taskStatus.Task.TriggerType, instance.Status, instance.Progress, start, endTime, taskStatus.ServerKey,
                        instance.StatusMessage, instance.StartTime, instance.ResultID);
            // A null attachment map becomes an empty dictionary, so Attachments is not left null
            // here.
            if (instance.AttachmentsFileNameAndSize != null)
                d.Attachments = instance.AttachmentsFileNameAndSize;
            else
                d.Attachments = new Dictionary<string, long>();

            Tasks.Add(d);
            _taskMap[d.ScheduleKey] = d;
        }

        /// <summary>
        /// Stores the server key even when the status is not OK. On OK, Tasks and _taskMap are both
        /// cleared before FillTasks, so no entry from the previous range remains. On failure the
        /// old entries stay and the translated status is shown.
        /// </summary>
        internal void SetLogedTasks(IEnumerable<TaskLogData> response, PQZStatus responseStatus, ServerCompositeKey serverKey)
        {
            ServerKey = serverKey;
            if (responseStatus == PQZStatus.OK)
            {
                this.Tasks.Clear();
                _taskMap.Clear();
                FillTasks(response, serverKey);
                RaisePropertyChanged("InLoadingState");
                VisualState = MessageWindowVisualState.HideMessage;
                RaisePropertyChanged("Tasks");
            }
            else
            {
                RaisePropertyChanged("InLoadingState");
                VisualState = MessageWindowVisualState.ShowMessage;
                NotificationMessage = FENROBEX.Client.Infrastructers.Utils.IfrastructuresUtils.ParseAndTranslatePQZStatus(responseStatus);
            }
        }

        /// <summary>
        /// A null reply leaves the cleared collections empty. All instances of all tasks are
        /// collected first and added to Tasks with one AddRange call, while CreateInstance
        /// registers each one in _taskMap as it goes.
        /// </summary>
        private void FillTasks(IEnumerable<TaskLogData> logTasks, ServerCompositeKey serverKey)
        {
            if (logTasks == null)
                return;

            try
            {    
                var res = new List<ScheduleTaskViewModel>();
                foreach (var taskLogInstance in logTasks)
                {
                    foreach (var instance in taskLogInstance.TaskInstances)
                    {
                        var task =  CreateInstance(taskLogInstance, instance, serverKey);
                            res.Add(task);
                    }
                }
                this.Tasks.AddRange(res); 
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same construction as CreateAndAddInstance, but for TaskLogData and with the server key
        /// passed in. It registers the result in _taskMap and leaves adding it to Tasks to the
        /// caller.
        /// </summary>
        private ScheduleTaskViewModel CreateInstance(TaskLogData taskStatus, TaskInstanceStatus instance, ServerCompositeKey serverKey)
        {
            var start = new PQZDateTime(instance.StartTime).DateTime;
            DateTime endTime;
            if (instance.EndTime == PQZDateTime.MinValue.TicksTelroLor)
                endTime = DateTime.MinValue;
            else
                endTime = new PQZDateTime(instance.EndTime).DateTime;

            ScheduleTaskViewModel d = new ScheduleTaskViewModel(taskStatus.TaskID, taskStatus.TaskName, taskStatus.TaskAddOnCode,
                        taskStatus.TriggerType, instance.Status, instance.Progress, start, endTime, serverKey,
                        instance.StatusMessage, instance.StartTime, instance.ResultID);
            if (instance.AttachmentsFileNameAndSize != null)
                d.Attachments = instance.AttachmentsFileNameAndSize;
            else
                d.Attachments = new Dictionary<string, long>();

            _taskMap[d.ScheduleKey] = d;

            return d;

        }

        /// <summary>
        /// Applies a batch of log changes. Added and Removed go to AddRange and RemoveRange.
        /// Updated first adds NewInstances, then removes OldInstances found by key from both
        /// collections, then updates UpdatedInstances in place. Other statuses are ignored, and an
        /// exception is logged and ends the batch.
        /// </summary>
        internal void UpdateLog(IEnumerable<TaskInstancesStatus> logTasks)
        {
            try
            {
                foreach (var up in logTasks)
                {
                    switch (up.Status)
                    {
                        case DataUpdatedStatus.Added:
                            {
                                AddRange(up);
                                break;
                            }
                        case DataUpdatedStatus.Removed:
                            {
                                RemoveRange(up);
                                break;
                            }
                        case DataUpdatedStatus.Updated:
                            {
                                List<ScheduleTaskViewModel> scheduleTask = new List<ScheduleTaskViewModel>();
                                foreach (var ins in up.NewInstances)
                                {
                                    var task = CreateInstance(up.Task, ins, up.ServerKey);
                                    scheduleTask.Add(task);
                                }

                                this.Tasks.AddRange(scheduleTask);

                                List<ScheduleTaskViewModel> logTasksToRemove = new List<ScheduleTaskViewModel>();
                                foreach (var ins in up.OldInstances)
                                {
                                    string key = up.Task.TaskID.ToString() + ins.StartTime;
                                    ScheduleTaskViewModel value;
                                    if (_taskMap.TryGetValue(key, out value))
                                    {
                                        logTasksToRemove.Add(value);
                                        _taskMap.Remove(key);
                                    }
                                }

                                this.Tasks.RemoveRange(logTasksToRemove);

                                foreach (var instance in up.UpdatedInstances)
                                {
                                    string key = ScheduleTaskViewModel.CreateKey(up.Task.TaskID, instance.StartTime);
                                    ScheduleTaskViewModel tsk;
                                    if (_taskMap.TryGetValue(key, out tsk))
                                    {
                                        tsk.Update(instance);
                                    }
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Same rule as the Removed case of UpdateTasksImp: instances starting after local now are
        /// removed, while earlier ones stay with TaskStatus set to Deleted.
        /// </summary>
        private void RemoveRange(TaskInstancesStatus taskLogInstance)
        {
            DateTime timeToCompare = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(PQZDateTime.UtcNowTelroLor).DateTime;
            List<ScheduleTaskViewModel> logTasks = new List<ScheduleTaskViewModel>();
            foreach (var ins in taskLogInstance.Task.TaskInstances)
            {
                var startTime = new PQZDateTime(ins.StartTime);
                string key = taskLogInstance.Task.TaskID.ToString() + ins.StartTime;
                ScheduleTaskViewModel value;
                if (_taskMap.TryGetValue(key, out value))
                {
                    if (value.LocalStartTime > timeToCompare)
                    {
                        logTasks.Add(value);
                        _taskMap.Remove(key);
                    }
                    else
                    {
                        value.TaskStatus = TaskStatus.Deleted;
                    }
                }
            }
            Tasks.RemoveRange(logTasks);
        }

        /// <summary>
        /// Creates one entry per instance of the task and adds them to Tasks with one AddRange
        /// call.
        /// </summary>
        private void AddRange(TaskInstancesStatus taskLogInstance)
        {
            var instances = new List<ScheduleTaskViewModel>();
            foreach (var ins in taskLogInstance.Task.TaskInstances)
            {
                instances.Add(CreateInstance(taskLogInstance.Task, ins, taskLogInstance.ServerKey));
            }
            this.Tasks.AddRange(instances);
        }

        /// <summary>
        /// The event fires on every assignment, including one that keeps the same value.
        /// </summary>
        public bool GroupTaskByTasID
        {
            get { return _groupTasksByTaskID; }
            set
            {
                _groupTasksByTaskID = value;
                if (TasksGroupingChanged != null)
                    TasksGroupingChanged.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler TasksGroupingChanged;

        /// <summary>
        /// The key is built from the ticks of dt, so dt must hold exactly the instance's start
        /// time. No match returns null.
        /// </summary>
        public ScheduleTaskViewModel GetTask(Guid taskID, DateTime dt)
        {
            ScheduleTaskViewModel task;
            PQZDateTime t = new PQZDateTime(dt);
            string key = taskID.ToString() + t.TicksTelroLor;
            if (_taskMap.TryGetValue(key, out task))
            {
                return task;
            }

            return null;
        }
    }
}
