/*
 * Replaces the DevExpress SchedulerControl's built-in appointment editing and deletion with the
 * application's own task flows. The dialog controller is resolved on attach. Each Loaded event
 * rewires the handlers and reads the MainTasksLogViewModel from the control's Tag. Opening the
 * edit form on an empty slot at or after the current time starts the new-task wizard, which sends
 * an XML configuration with the UTC start time. On an existing appointment, it looks up the task
 * instance by TaskID and UTC start and opens it. Deletes are cancelled in the scheduler and
 * forwarded to the view model, and selection changes update the view model's SelectedDate.
 */
using DevExpress.Xpf.Scheduler;
using DevExpress.XtraScheduler;
using FENROBEX.Client.Schedule.Utils;
using FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace;
using FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace.TasksLog;
using FENROBEX.Client.Schedule.ViewModels.TasksWorkspace;
using FENROBEX.Client.ScheduleModule.Services;
using FENROBEX.Client.ScheduleModule.ViewModels.Components;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.Views;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Tasks.Enums;
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace FENROBEX.Client.Schedule.Behaviors
{
    public class DevexpressScheduleBehavior : Behavior<SchedulerControl>
    {
        IScheduleDialogController _controller;
        MainTasksLogViewModel _mainTasksViewModule;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += AssociatedObject_Loaded;
            _controller = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IScheduleDialogController>();

        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps exactly one subscription per event when Loaded fires
            // again.
            AssociatedObject.EditAppointmentFormShowing -= AssociatedObject_EditAppointmentFormShowing;
            AssociatedObject.EditAppointmentFormShowing += AssociatedObject_EditAppointmentFormShowing;

            AssociatedObject.Storage.AppointmentDeleting -= Storage_AppointmentDeleting;
            AssociatedObject.Storage.AppointmentDeleting += Storage_AppointmentDeleting;

            AssociatedObject.SelectionChanged -= schedulerControl1_SelectionChanged;
            AssociatedObject.SelectionChanged += schedulerControl1_SelectionChanged;

            // Every handler below depends on Tag holding a MainTasksLogViewModel.
            _mainTasksViewModule = AssociatedObject.Tag as MainTasksLogViewModel;

            var scheduler = AssociatedObject;
            if (scheduler != null)
            {
                scheduler.OptionsView.FirstDayOfWeek = _mainTasksViewModule.IsStartOfWeekSunday ? FirstDayOfWeek.Sunday : FirstDayOfWeek.Monday;
            }

        }



        private void Storage_AppointmentDeleting(object sender, PersistentObjectCancelEventArgs e)
        {
            ScheduleTaskViewModel stvm = null;
            try
            {
              var appointment =e.Object as Appointment;

                if (appointment == null)
                {
                    e.Cancel = true;
                    return;
                }
                // The unboxing cast throws if the field is missing or not a Guid, and the catch
                // then cancels the delete.
                Guid taskID = (Guid)appointment.CustomFields["TaskID"];

                DateTime start = appointment.Start;
                // Appointment times are local, while GetTask is queried with the UTC start
                // produced by the configured offset.
                start = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(start);

               stvm = _mainTasksViewModule.GetTask(taskID, start);

                // A running task instance is never deleted; cancelling leaves its appointment in
                // place.
                if (stvm.TaskStatus == TaskStatus.Running)
                {
                    e.Cancel = true;
                    return;
                }

                // The removal is queued on the dispatcher, so it runs only after this event
                // handler has returned.
                Dispatcher.BeginInvoke(
                    new Action(
                        () =>
                        {
                        _mainTasksViewModule.DeleteTaskResult(stvm);
                        }
                    )
                   );

                // Cancelled even on success, so the scheduler never removes the appointment
                // itself; DeleteTaskResult is the only removal path.
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                // If anything throws (no task instance found, for one), the error is logged and the
                // scheduler's own delete is cancelled as well.
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex);
                e.Cancel = true;
            }
            
        }
        private void AssociatedObject_EditAppointmentFormShowing(object sender, EditAppointmentFormEventArgs e)
        {
            try
            {
                if (IsNewTask(e))
                {
                    // Slots in the past start nothing. For example, at 10:00 a double-click on a
                    // 09:00 slot only closes the form, through the finally block.
                    if (e.Appointment.Start.Ticks >= DateTime.Now.Ticks)
                        RunNewTaskWizard(e);
                }
                else //task already exists
                {
                    Guid taskID = (Guid)e.Appointment.CustomFields["TaskID"];
                    DateTime start = e.Appointment.Start;
                    FENROBEX.Data.Tasks.Enums.TaskStatus taskStatus = (FENROBEX.Data.Tasks.Enums.TaskStatus)e.Appointment.CustomFields["TaskStatus"];
                    start = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(start);

                    // If no instance matches the TaskID and UTC start, nothing is opened.
                    var stvm = _mainTasksViewModule.GetTask(taskID, start);


                    if (stvm != null)
                    {
                        _controller.OpenTaskInstance(stvm);
                    }
                }
            }
            catch (Exception ex)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex);
            }
            finally
            {
                // The built-in edit form is suppressed in every case, including after an
                // exception.
                e.Cancel = true;
            }



        }



        /// <summary>
        /// Builds a configuration holding STD_TASK_ID as a UUID string, adds tags from the selected
        /// server tree item, serializes it to XML and passes it to AddTaskCommand for the view
        /// model's ServerKey.
        /// </summary>
        private void EditExistingTask(ScheduleTaskViewModel stvm)
        {
            var configs = new FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer();
            string xml = null;
            configs.Add(new FENROBEX.Data.Configurations.ConfigurationParameterAndValue(FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance
                   .GetParameterBase(StandardConfigurationEnum.STD_TASK_ID)
                   , new FENROBEXValue<string>(stvm.TaskID.ToString(), FENROBEXType.UUID), FENROBEX.Data.Common.PQZStatus.Default, null));

            var st = _mainTasksViewModule.Tree.SelectedServer;
            var myParent = st as ScheduleServerTreeItemViewModel;
            FENROBEX.Client.Schedule.Utils.Utils.FillTagsConfiguration(ref configs, myParent);
            xml = FENROBEX.PQZxml.PQZxmlWriter.WriteParameterAndValueContainer(configs);
            _controller.AddTaskCommand(_mainTasksViewModule.ServerKey ,xml);
        }

        private void RunNewTaskWizard(EditAppointmentFormEventArgs e)
        {
            var configs = new FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer();
            string xml = null;

            var start = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(e.Appointment.Start);

            // The UTC start is wrapped as a PQZDateTime and stored under StartTime with type
            // PQZTIME.
            TelroLor.PQZDateTime pqzDate = new TelroLor.PQZDateTime(start);


            configs.Add(new FENROBEX.Data.Configurations.ConfigurationParameterAndValue(FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance
                .GetParameterBase(StandardConfigurationEnum.StartTime)
                , new FENROBEXValue<TelroLor.PQZDateTime>(pqzDate, FENROBEXType.PQZTIME), FENROBEX.Data.Common.PQZStatus.Default, null));

            var selectedServerBuilder = _mainTasksViewModule.Tree.SelectedServer;
            // If the selected item is not a ScheduleServerTreeItemViewModel, the cast yields null
            // and that null is passed to FillTagsConfiguration.
            var myBuilderParent = selectedServerBuilder as ScheduleServerTreeItemViewModel;
            FENROBEX.Client.Schedule.Utils.Utils.FillTagsConfiguration(ref configs, myBuilderParent);
            xml = FENROBEX.PQZxml.PQZxmlWriter.WriteParameterAndValueContainer(configs);


            _controller.AddTaskCommand(_mainTasksViewModule.ServerKey, xml);

            e.Cancel = true;

           
        }



        private bool IsNewTask(EditAppointmentFormEventArgs e)
        {
            // An appointment counts as new when its first custom field is null. Anything else is
            // treated as existing and read through its TaskID and TaskStatus fields.
            if (e.Appointment.CustomFields[0] == null)
                return true;

            return false;
        }


        protected override void OnDetaching()
        {

            base.OnDetaching();

        }

        private void schedulerControl1_SelectionChanged(object sender, EventArgs e)
        {
            var myscheduler = sender as SchedulerControl;

            if (myscheduler != null)
            {
                // The start of the selected interval becomes SelectedDate. For example, selecting
                // 14:00–15:00 on a day sets that day at 14:00.
                _mainTasksViewModule.SelectedDate = myscheduler.SelectedInterval.Start;
            }
        }

    }
}
