/*
 * Adds task-list behavior to a DevExpress GridControl. It sorts the NextExecution column by parsed
 * time, opens a task on row double-click, and wires the context-menu items tagged Run, Edit,
 * CopyEdit and Delete to handlers. Grid events are hooked in OnAttached, view events on Loaded,
 * and menu-item handlers each time the menu opens. Edit, copy-edit and double-click all end the
 * same way: a task ID is serialized into XML and passed with the server key to the dialog
 * controller's AddTaskCommand. Run and Delete collect the selected task rows and hand their IDs to
 * a modal ProcessItemsDialog, whose worker callback calls the task service and reports the results
 * back.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.Client.Schedule.ViewModels.TasksWorkspace;
using FENROBEX.Client.ScheduleModule.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Translator;
using FENROBEX.Translator.Utils;
using FENROBEX.PQZxml;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;

namespace FENROBEX.Client.Schedule.Behaviors
{
    public class DevExpressTaskListBehavior : Behavior<GridControl>
    {
        /// <summary>
        /// Both services are resolved from the global service locator in the constructor, so the
        /// locator must be configured with both interfaces before the XAML creates this behavior.
        /// </summary>
        private IScheduleDialogController _controller;
        private ITaskService _service;

        public DevExpressTaskListBehavior()
        {
            _controller = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IScheduleDialogController>();
            _service = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ITaskService>();
        }

        /// <summary>
        /// Removing each handler before adding it keeps one subscription even if the behavior is
        /// attached more than once to the same grid.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.Loaded += AssociatedObject_Loaded;

            AssociatedObject.CustomColumnSort -= AssociatedObject_CustomColumnSort;
            AssociatedObject.CustomColumnSort += AssociatedObject_CustomColumnSort;

            // Row multi-selection lets Run and Delete act on every selected row, not only the
            // focused one.
            AssociatedObject.SelectionMode = MultiSelectMode.Row;
            return;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.CustomColumnSort -= AssociatedObject_CustomColumnSort;
            base.OnDetaching();
        }

        /// <summary>
        /// WPF can raise Loaded more than once, for example when the grid leaves and re-enters the
        /// visual tree, so each view handler is removed before it is added. Double-click handling
        /// is wired only when the view is a TableView, while the context menu is wired for any
        /// view.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            if (AssociatedObject.View is TableView tableView)
            {
                tableView.RowDoubleClick -= OnRowDoubleClickOnTask;
                tableView.RowDoubleClick += OnRowDoubleClickOnTask;
            }

            AssociatedObject.View.ShowGridMenu -= View_ShowGridMenu;
            AssociatedObject.View.ShowGridMenu += View_ShowGridMenu;
        }

        /// <summary>
        /// Custom ordering applies only to NextExecution; for any other column Handled stays false
        /// and the grid sorts normally. Both values are turned into text and parsed with
        /// DateTime.TryParse under the current culture. When both parse, PQZDateTime wrappers are
        /// compared, so the order follows time rather than text. If either fails, for example a
        /// non-date placeholder, or the parse path throws, the two texts are compared with the
        /// culture-sensitive string.CompareTo.
        /// </summary>
        private void AssociatedObject_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            if(e.Column.FieldName == "NextExecution")
            {
                try
                {
                    DateTime dateTime1;
                    bool gettedvalue1 = DateTime.TryParse(e.Value1.ToString(), out dateTime1);
                    DateTime dateTime2;
                    bool gettedvalue2 = DateTime.TryParse(e.Value2.ToString(), out dateTime2);
                    if(gettedvalue1 && gettedvalue2)
                    {
                        PQZDateTime pqzdt1 = new PQZDateTime(dateTime1);
                        PQZDateTime pqzdt2 = new PQZDateTime(dateTime2);
                        e.Result = pqzdt1.CompareTo(pqzdt2);
                    }
                    else
                    {
                        e.Result = e.Value1.ToString().CompareTo(e.Value2.ToString());
                    }
                }
                catch (Exception)
                {
                    e.Result = e.Value1.ToString().CompareTo(e.Value2.ToString());
                }                
                // Handled makes the grid take e.Result instead of its own comparison.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs each time the context menu opens, and changes nothing unless the focused row is a
        /// TaskViewModelBase. Items are matched by the string form of their Tag, and items with a
        /// null or unknown tag are left alone. The -=/+= pair keeps one subscription per item
        /// however often the menu opens.
        /// </summary>
        private void View_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            var taskViewModel = AssociatedObject.GetFocusedRow() as TaskViewModelBase;
            if (taskViewModel != null)
            {
                foreach (BarItem barItem in e.Items)
                {
                    if (barItem.Tag != null)
                    {
                        var key = barItem.Tag?.ToString();
                        switch(key)
                        {
                            case "Run":                                 
                                barItem.ItemClick -= OnRunTask;
                                barItem.ItemClick += OnRunTask;
                                // Run starts hidden and is shown only for a Manual-trigger task
                                // whose status is neither Success nor Fail. For example, a Manual
                                // task that already succeeded gets no Run item.
                                barItem.IsVisible = false;
                                if(taskViewModel.TaskTrigger == TaskTriggerType.Manual &&  taskViewModel.TaskStatus != TaskStatus.Success
                                    && taskViewModel.TaskStatus != TaskStatus.Fail && taskViewModel.TaskStatus != TaskStatus.Fail)
                                {
                                    barItem.IsVisible = true;
                                }
                                break;

                            case "Edit":
                                barItem.ItemClick -= OnEditTask;
                                barItem.ItemClick += OnEditTask;
                                // Edit is hidden only when the task's status is Fail.
                                barItem.IsVisible = false;
                                if (taskViewModel.TaskStatus != TaskStatus.Fail && taskViewModel.TaskStatus != TaskStatus.Fail)
                                    barItem.IsVisible = true;
                                break;

                            // CopyEdit and Delete keep whatever visibility they already have; only
                            // their click handlers are wired.
                            case "CopyEdit":
                                barItem.ItemClick -= OnCopyEditTask;
                                barItem.ItemClick += OnCopyEditTask;
                                break;
                            case "Delete":
                                barItem.ItemClick -= OnDeleteTasks;
                                barItem.ItemClick += OnDeleteTasks;                               
                                break;
                        }
                    }
                }
            }

        }               

        /// <summary>
        /// Collects each selected row that is a TaskViewModelBase. Its ID goes into the list sent
        /// to the server, and a (name, ID text) pair goes into the dialog's display list. All IDs
        /// are sent under a single server key: the key of the last task row returned by
        /// GetSelectedRowHandles. The dialog is modal, and its view model later calls DeleteTask
        /// with the array built here.
        /// </summary>
        private void OnDeleteTasks(object sender, ItemClickEventArgs e)
        {
            try
            {
                (sender as BarItem).ItemClick -= OnRunTask;
                var task = AssociatedObject.GetFocusedRow();
                ServerCompositeKey serverKey = new ServerCompositeKey();
                List<Guid> tasks = new List<Guid>();
                List<Tuple<string, string>> itemsToProcess = new List<Tuple<string, string>>();
                foreach (var id in AssociatedObject.GetSelectedRowHandles())
                {
                    if (AssociatedObject.GetRow(id) is TaskViewModelBase row)
                    {
                        serverKey = row.ServerKey;
                        tasks.Add(row.TaskID);
                        itemsToProcess.Add(new Tuple<string, string>(row.Name, row.TaskID.ToString()));
                    }
                }

                // Each text is looked up by translation key, with the English text as the
                // fallback.
                string message = TranslationManager.Instance.TranslateOrSetDefault("Schedule_DeleteTaskMessageApproval", "Are you sure you want to delete next tasks?");
                string processName = TranslationManager.Instance.TranslateOrSetDefault("Schedule_DeleteTaskMessage", "Delete tasks");
                string processingMessage = TranslationManager.Instance.TranslateOrSetDefault("Schedule_DeletingTaskMessage", "Delete tasks....");
                string itemIdentifierHeader = TranslationManager.Instance.TranslateOrSetDefault("Schedule_DeleteTaskCaption", "Task");

                var window = new ProcessItemsDialog();
                // The array order, server key first and then the ID list, must match the casts in
                // DeleteTask.
                var viewModel = new ProcessItemsViewModel(processName, message, processingMessage, itemIdentifierHeader, itemsToProcess, DeleteTask, new object[] { serverKey, tasks }, false, false);
                window.DataContext = viewModel;
                window.ShowDialog();
            }
            catch (Exception ee)
            {
                // Failures while collecting rows or showing the dialog are logged and not
                // rethrown.
                UILoggerUtils.LogException(ee, false);
            }
        }

        /// <summary>
        /// Worker called by ProcessItemsViewModel with the data array packed in OnDeleteTasks.
        /// Index 0 must be a ServerCompositeKey and index 1 a List&lt;Guid&gt;, or the casts throw.
        /// Completion is reported through finalCallback from inside the service's callback.
        /// </summary>
        private void DeleteTask(object data, ItemStatusUpdateCallback itemUpdatedCallback, FinalCallback finalCallback, System.Threading.CancellationToken cancelToken)
        {
            var dataAttributtes = data as object[];
            ServerCompositeKey serverKey = (ServerCompositeKey)dataAttributtes[0];
            List<Guid> tasks = (List<Guid>)dataAttributtes[1];

            _service.DeleteTasks(serverKey, tasks, (status, results) =>
            {
                // On OK, the first element of each result is converted to text and paired with its
                // per-item status for the dialog. On any other status the dialog gets the overall
                // status with null results.
                if(status == PQZStatus.OK)
                {
                    List<Tuple<string, PQZStatus>> resultsList = new List<Tuple<string, PQZStatus>>();
                    foreach (var item in results)
                    {
                        resultsList.Add(new Tuple<string, PQZStatus>(item.Item1.ToString(), item.Item2));                        
                    }
                    finalCallback(status, resultsList);                    
                }
                else
                {
                    finalCallback(status, null);
                }
            });
        }

        /// <summary>
        /// Detaches itself from the clicked item, so it runs again only after View_ShowGridMenu
        /// re-attaches it when the menu reopens. The focused task's ID is wrapped as the
        /// STD_TASK_ID parameter, serialized to XML, and passed with the task's server key to
        /// AddTaskCommand. This is the same request the double-click handler and EditCreatedTask
        /// build. If the focused row is not a task, the resulting null dereference is caught and
        /// logged.
        /// </summary>
        private void OnEditTask(object sender, ItemClickEventArgs e)
        {
            try
            {
                (sender as BarItem).ItemClick -= OnEditTask;
                var task = AssociatedObject.GetFocusedRow() as TaskViewModelBase;

                ConfigurationParameterAndValueContainer settings = new ConfigurationParameterAndValueContainer();
                settings.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TASK_ID), new FENROBEXValue<string>(task.TaskID.ToString()), PQZStatus.OK));
                string xml = PQZxmlWriter.WriteParameterAndValueContainer(settings, true, false);

                _controller.AddTaskCommand(task.ServerKey, xml);

            }
            catch(Exception ee)
            {
                UILoggerUtils.LogException(ee, false);
            }
        }

        /// <summary>
        /// This is async void, so exceptions, including those after either await, must be caught
        /// here; they are logged. The flow fetches the focused task's configuration, sets
        /// AddNextIdToTaskName to true on it, creates a new task from that configuration, then
        /// opens the new task through EditCreatedTask. A non-OK status, or an ErrorRecord as the
        /// first record at either step, stops the flow with nothing opened.
        /// </summary>
        private async void OnCopyEditTask(object sender, ItemClickEventArgs e)
        {
            try
            {
                (sender as BarItem).ItemClick -= OnCopyEditTask;
                var task = AssociatedObject.GetFocusedRow() as TaskViewModelBase;
                var getTaskCongifurationResult = await _service.GetTaskConfigurationAsync(task.ServerKey, task.TaskID);             
                if (getTaskCongifurationResult.ResponseStatus == PQZStatus.OK)
                {
                    var recordBase = getTaskCongifurationResult.Response.GetRecord(0);
                    if (!(recordBase is ErrorRecord))
                    {
                        var getTaskConfigRecord = recordBase as OperationResponseRecord;
                        getTaskConfigRecord.OperationConfigurationResult.AddParamWithValue<bool>(StandardConfigurationEnum.AddNextIdToTaskName, true);
                        var getAddTaskResult = await _service.CreateNewTask(task.ServerKey, getTaskConfigRecord.OperationConfigurationResult);                          
                        if (getAddTaskResult.ResponseStatus == PQZStatus.OK)
                        {
                            var recordBase2 = getAddTaskResult.Response.GetRecord(0);
                            if (!(recordBase2 is ErrorRecord))
                            {
                                var getAddTaskRecord = recordBase2 as OperationResponseRecord;
                                EditCreatedTask(task, getAddTaskRecord);
                            }
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                UILoggerUtils.LogException(ee, false);
            }
        }

        /// <summary>
        /// Reads the new task's ID as a string from the creation response and opens it through
        /// AddTaskCommand, using the original task's server key.
        /// </summary>
        private void EditCreatedTask(TaskViewModelBase task, OperationResponseRecord getAddTaskRecord)
        {
            string uuid = getAddTaskRecord.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_ID);
            ConfigurationParameterAndValueContainer settings = new ConfigurationParameterAndValueContainer();
            settings.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TASK_ID), new FENROBEXValue<string>(uuid), PQZStatus.OK));
            string xml = PQZxmlWriter.WriteParameterAndValueContainer(settings, true, false);
            _controller.AddTaskCommand(task.ServerKey, xml);
        }
        /// <summary>
        /// Works like delete, but only selected rows with a Manual trigger are included. For
        /// example, selecting three tasks of which one is Manual runs only that one. If none
        /// qualify, no dialog opens. The server key comes from the last qualifying row, and the
        /// handler detaches itself until the menu is shown again.
        /// </summary>
        private void OnRunTask(object sender, ItemClickEventArgs e)
        {
            try
            {
                (sender as BarItem).ItemClick -= OnRunTask;
                var task = AssociatedObject.GetFocusedRow();
                List<Guid> tasks = new List<Guid>();
                List<Tuple<string, string>> itemsToProcess = new List<Tuple<string, string>>();
                ServerCompositeKey serverKey = new ServerCompositeKey();
                foreach (var id in AssociatedObject.GetSelectedRowHandles())
                {
                    if (AssociatedObject.GetRow(id) is TaskViewModelBase row)
                    {
                        if (row.TaskTrigger == TaskTriggerType.Manual)
                        {
                            serverKey = row.ServerKey;
                            tasks.Add(row.TaskID);
                            itemsToProcess.Add(new Tuple<string, string>(row.Name, row.TaskID.ToString()));
                        }                        
                    }
                }

                if(tasks.Count > 0)
                {
                    string message = TranslationManager.Instance.TranslateOrSetDefault("Schedule_RunTaskMessageApproval", "Are you sure you want to run next tasks?");
                    string processName = TranslationManager.Instance.TranslateOrSetDefault("Schedule_RunTaskMessage", "Run tasks");
                    string processingMessage = TranslationManager.Instance.TranslateOrSetDefault("Schedule_RunningTaskMessage", "Running tasks....");
                    string itemIdentifierHeader = TranslationManager.Instance.TranslateOrSetDefault("Schedule_RunTaskCaption", "Task");

                    var window = new ProcessItemsDialog();
                    // The array order, server key first and then the ID list, must match the casts
                    // in RunTasks.
                    var viewModel = new ProcessItemsViewModel(processName, message, processingMessage, itemIdentifierHeader, itemsToProcess, RunTasks, new object[] { serverKey, tasks }, false, false);
                    window.DataContext = viewModel;
                    window.ShowDialog();
                }                
            }
            catch (Exception ee)
            {
                UILoggerUtils.LogException(ee, false);
            }
        }

        /// <summary>
        /// Mirrors DeleteTask, but the result conversion and the finalCallback call run inside a
        /// try, so an exception there is logged instead of escaping into the service's callback.
        /// </summary>
        private void RunTasks(object data, ItemStatusUpdateCallback itemUpdatedCallback, FinalCallback finalCallback, System.Threading.CancellationToken cancelToken)
        {
            var dataAttributtes = data as object[];
            ServerCompositeKey serverKey = (ServerCompositeKey)dataAttributtes[0];
            List<Guid> tasks = (List<Guid>)dataAttributtes[1];

            _service.RunTasks(serverKey, tasks, (status, results) =>
            {
                try
                {
                    if(status == PQZStatus.OK)
                    {
                        List<Tuple<string, PQZStatus>> resultsList = new List<Tuple<string, PQZStatus>>();
                        foreach (var item in results)
                        {
                            resultsList.Add(new Tuple<string, PQZStatus>(item.Item1.ToString(), item.Item2));
                        }
                        finalCallback(status, resultsList);
                    }
                    else
                    {
                        finalCallback(status, null);
                    }                    
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e, false);
                }

            });
        }

        /// <summary>
        /// Acts on the focused row. In a grouped grid, DevExpress gives group rows negative
        /// handles, so only data rows (handle 0 or above) open a task. In both branches a task with
        /// Fail status is not opened. Otherwise the same STD_TASK_ID XML request as Edit goes to
        /// AddTaskCommand.
        /// </summary>
        private void OnRowDoubleClickOnTask(object sender, RowDoubleClickEventArgs e)
        {
            try
            {
                TaskViewModelBase task = AssociatedObject.GetFocusedRow() as TaskViewModelBase;
                if (AssociatedObject.IsGrouped)
                {                   
                    if (task != null && e.HitInfo.RowHandle >= 0 &&
                         task.TaskStatus != TaskStatus.Fail && task.TaskStatus != TaskStatus.Fail)
                    {
                        ConfigurationParameterAndValueContainer settings = new ConfigurationParameterAndValueContainer();
                        settings.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TASK_ID), new FENROBEXValue<string>(task.TaskID.ToString()), PQZStatus.OK));
                        string xml = PQZxmlWriter.WriteParameterAndValueContainer(settings, true, false);

                        _controller.AddTaskCommand(task.ServerKey, xml);
                    }

                }
                else if(task != null && task.TaskStatus != TaskStatus.Fail && task.TaskStatus != TaskStatus.Fail)
                {
                    ConfigurationParameterAndValueContainer settings = new ConfigurationParameterAndValueContainer();
                    settings.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TASK_ID), new FENROBEXValue<string>(task.TaskID.ToString()), PQZStatus.OK));
                    string xml = PQZxmlWriter.WriteParameterAndValueContainer(settings, true, false);

                    _controller.AddTaskCommand(task.ServerKey, xml);
                }
            }
            catch (Exception ee)
            {
                UILoggerUtils.LogException(ee, false);
            }
        }
    }
}
