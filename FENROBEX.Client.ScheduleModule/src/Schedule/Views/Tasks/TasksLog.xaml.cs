/*
 * Code-behind for a task log built on a DevExpress scheduler control named Hi. The constructor
 * hides the more-buttons in the day, week and month views and wraps the control's mouse handler
 * service. The event handlers copy task fields from each appointment into its custom view info,
 * trim and relabel the context menus, and hide the month view's scroll bar. For the appointment
 * menu, the MainTasksLogViewModel in DataContext is asked for each selected task, and the delete
 * item is disabled when any of those tasks is disabled, stopping or pending termination.
 * Exceptions in these handlers are either discarded or logged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using DevExpress.Services;
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Scheduler;
using DevExpress.Xpf.Scheduler.Drawing;
using DevExpress.XtraScheduler;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Schedule.ViewModels.TasksWorkspace;
using FENROBEX.Client.Schedule.Views.Tasks.TasksWorkspace.TasksLog;
using FENROBEX.Data.Tasks.Enums;

namespace FENROBEX.Client.Schedule.Views.Tasks
{
	/// <summary>
	/// Interaction logic for TasksLog.xaml
	/// </summary>
	public partial class TasksLog : UserControl
	{
		public TasksLog()
		{
			this.InitializeComponent();
			
			Hi.DayView.ShowMoreButtons = false;
			Hi.WeekView.ShowMoreButtons = false;
			Hi.MonthView.ShowMoreButtons = false;
			// Swaps in a CustomMouseHandlerService that is handed the original service. Any
			// exception is discarded; if one occurs after RemoveService, the control is left
			// without a mouse handler service.
			try
			{
				IMouseHandlerService service = Hi.GetService<IMouseHandlerService>();
				Hi.RemoveService(typeof (IMouseHandlerService));
				Hi.AddService(typeof (IMouseHandlerService),new CustomMouseHandlerService(Hi,service));

			}
			catch (Exception)
			{}



		}

        /// <summary>
        /// Builds a CustomAppointmantData from the appointment's custom fields and attaches it as
        /// the appointment's CustomViewInfo.
        /// </summary>
        private void SchedulerControl_AppointmentViewInfoCustomizing(object sender, AppointmentViewInfoCustomizingEventArgs e)
        {

            AppointmentViewInfo view = e.ViewInfo;
            // storing data in CustomViewInfo for later referencing to appointment data
            CustomAppointmantData customData = new CustomAppointmantData();
            object customField = view.Appointment.CustomFields["TaskStatus"];
            // Each value-type cast unboxes, so a missing (null) or differently typed field throws
            // at that point. The catch discards the exception, CustomViewInfo is not set, and the
            // fields copied so far are lost with the local object.
            try
            {

                var field = (TaskStatus) view.Appointment.CustomFields["TaskStatus"];
                customData.TaskStatus = field;

                var type = (TaskTriggerType) view.Appointment.CustomFields["TaskTrigger"];
                customData.TaskTrigger = type;
                var endtime = (DateTime) view.Appointment.CustomFields["TaskEndTime"];
                customData.TaskEndTime = endtime;
                var starttime = (DateTime) view.Appointment.CustomFields["TaskStartTime"];
                customData.TaskStartTime = starttime;
                var typedescription = (string) view.Appointment.CustomFields["TaskTypeDescription"];
                customData.TaskTypeDescription = typedescription;
                var id = (Guid) view.Appointment.CustomFields["TaskID"];
                customData.TaskID = id;
                var serverKey = (ServerCompositeKey) view.Appointment.CustomFields["ServerKey"];
                customData.ServerKey = serverKey;

                view.CustomViewInfo = customData;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// For the default menu, queues a removal action for the new-recurring-appointment item and
        /// adds a custom button. It then removes whatever is at index 0 of the customizations,
        /// which is the removal action queued here if the collection started out empty.
        /// </summary>
        private void schedulerControl1_PopupMenuShowing(object sender, SchedulerMenuEventArgs e)
        {
            if (e.Menu.Name == SchedulerMenuItemName.DefaultMenu)
            {
                BarManagerActionCollection customizations = e.Customizations;
                customizations.Add(new RemoveBarItemAndLinkAction() { ItemName = SchedulerMenuItemName.NewRecurringAppointment });
                BarButtonItem item = new BarButtonItem();
                item.Name = "customItem";
                item.Content = "Custom Item";
                e.Customizations.Add(item);
                e.Customizations.RemoveAt(0);
            }
        }

        /// <summary>
        /// For the default and ruler menus, relabels the new-appointment item as New Task and
        /// disables it when the selected interval has already ended. It also collects the indexes
        /// of links to drop: the all-day and recurring creation items, the go-to navigation items,
        /// and BarSubItemLink links that carry no scheduler item.
        /// </summary>
        private void schedulerControl1_PopupMenuShowing_1(object sender, SchedulerMenuEventArgs e)
        {
            // Item names.
            if (e.Menu.Name == SchedulerMenuItemName.DefaultMenu || e.Menu.Name == SchedulerMenuItemName.RulerMenu)
            {
                List<int> itemLinksToRemoveIndexes = new List<int>();
                for (int i = 0; i < e.Menu.ItemLinks.Count; i++)
                {
                    BarButtonItemLink itemLink = e.Menu.ItemLinks[i] as BarButtonItemLink;
                    if (itemLink != null)
                    {
                        SchedulerBarItem schedulerItem = itemLink.Item as SchedulerBarItem;
                        if (schedulerItem != null && schedulerItem.Name == SchedulerMenuItemName.NewAppointment)
                        {
                            schedulerItem.Content = "New Task";
                            SchedulerControl control = sender as SchedulerControl;

                            if (control != null)
                            {

                                // The comparison uses raw ticks, so the DateTimeKind of either
                                // value is ignored.
                                if (control.SelectedInterval.End.Ticks < DateTime.Now.Ticks)
                                {
                                    // Disable the "New Task" menu item if the selected time interval finished earlier
                                    // than the current time.
                                    schedulerItem.IsEnabled = false;
                                }
                            }

                        }
                        else if (schedulerItem != null && schedulerItem.Name == SchedulerMenuItemName.NewAllDayEvent)
                            itemLinksToRemoveIndexes.Add(i);
                        else if (schedulerItem != null && schedulerItem.Name == SchedulerMenuItemName.NewRecurringAppointment)
                            itemLinksToRemoveIndexes.Add(i);
                        else if (schedulerItem != null && schedulerItem.Name == SchedulerMenuItemName.NewRecurringEvent)
                            itemLinksToRemoveIndexes.Add(i);
                        else if (schedulerItem != null && schedulerItem.Name == SchedulerMenuItemName.GotoToday)
                            itemLinksToRemoveIndexes.Add(i);
                        else if (schedulerItem != null && schedulerItem.Name == SchedulerMenuItemName.GotoDate)
                            itemLinksToRemoveIndexes.Add(i);
                        else if (schedulerItem != null && schedulerItem.Name == SchedulerMenuItemName.GotoThisDay)
                            itemLinksToRemoveIndexes.Add(i);
                        else if (schedulerItem == null && itemLink is BarSubItemLink)
                            itemLinksToRemoveIndexes.Add(i);
                    }
                }
                // Indexes were collected in ascending order, and each removal shifts later links
                // down by one. Subtracting the count already removed corrects for this: for
                // indexes 2 and 5, link 2 is removed first, the old 5 then sits at 4, and 5 − 1 =
                // 4.
                int removedItemLinkCount = 0;
                foreach (int index in itemLinksToRemoveIndexes)
                {
                    e.Menu.ItemLinks.RemoveAt(index - removedItemLinkCount);
                    removedItemLinkCount++;
                }


            }
            else if (e.Menu.Name == SchedulerMenuItemName.AppointmentMenu)
            {
                try
                {
                    // Starts true and is cleared by any selected task in a blocking status; the
                    // delete item's enabled state then follows it.
                    bool deleted = true;
                    MainTasksLogViewModel taskViewModel = this.DataContext as MainTasksLogViewModel;
                    if (taskViewModel != null)
                    {
                        foreach (
                            DevExpress.XtraScheduler.Appointment apt in this.Hi.SelectedAppointments)
                        {
                            Guid taskId = (Guid) apt.CustomFields["TaskID"];
                            DateTime utcstart = apt.Start;
                            TaskStatus status =
                                (TaskStatus) apt.CustomFields["TaskStatus"];
                            // The task is looked up by its ID together with the start converted
                            // through the configured UTC offset.
                            utcstart = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(utcstart);
                            Client.Schedule.ViewModels.Tasks.TasksWorkspace.TasksLog.ScheduleTaskViewModel
                                currenttask = taskViewModel.GetTask(taskId, utcstart);
                            // If GetTask returns null, this dereference throws, the catch logs it,
                            // and the loop below never runs, so the delete item keeps its current
                            // state.
                            if (currenttask.TaskStatus == TaskStatus.Disabled || currenttask.TaskStatus == TaskStatus.Stopping || currenttask.TaskStatus == TaskStatus.PendingTermination)
                            {
                                deleted = false;
                            }
                        }
                    }

                    // Only button links whose bar item name is DeleteAppointment are changed.
                    foreach (BarItemLinkBase itemLink in e.Menu.ItemLinks)
                    {
                        BarButtonItemLink barLink = itemLink as BarButtonItemLink;
                        if (barLink != null && barLink.BarItemName == "DeleteAppointment")
                        {
                            barLink.IsEnabled = deleted;
                        }
                    }
                }
                catch (Exception ex)
                {
                    FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false); 
                }
                

            }

        }

        /// <summary>
        /// Queues the work on the dispatcher at Render priority instead of running it inside the
        /// event. In month view it hides the element found by the name PART_ScrollBar; Hidden keeps
        /// that element's layout space, unlike Collapsed.
        /// </summary>
        private void schedule_VisibleIntervalChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(delegate
            {

		        try
		        {
                        if (Hi.ActiveView is MonthView)
                        {
                            var ct = DevExpress.Xpf.Core.Native.LayoutHelper.FindElementByName(Hi, "PART_ScrollBar");
                            if (ct != null)
                            {
                                ct.Visibility = System.Windows.Visibility.Hidden;
                            }
                        }
		        }
		        catch (Exception ex)
		        {
		            // Failures are logged and not rethrown, so a layout lookup error does not
		            // escape the dispatcher callback.
		            FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false); 
		        }
            }), System.Windows.Threading.DispatcherPriority.Render);

        }

    
	}
}
