/*
 * A list behaviour that acts on double-clicks: it reads the owning task instance view model from
 * the list's Tag and the selected attachment, then asks that view model to open the file. Any
 * exception from opening is logged and not rethrown.
 */
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace.Dialogs;
using FENROBEX.Client.ScheduleModule.Services;
using FENROBEX.CommonUI.Utils;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace FENROBEX.Client.Schedule.Behaviors
{
    /// <summary>
    /// Opens a task instance's attachment when an item in the list is double-clicked.
    /// </summary>
    public class TaskAttachmentsBehavior : Behavior<ListView>
    {
        private ITaskService _service;

        /// <summary>
        /// The service is resolved from the service locator because XAML creates behaviours through
        /// a parameterless constructor.
        /// </summary>
        public TaskAttachmentsBehavior()
        {
            _service =  Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ITaskService>();
        }        

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseDoubleClick += AssociatedObject_MouseDoubleClick;
        }

        private void AssociatedObject_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The list's Tag must hold the owning TaskInstanceViewModel; otherwise the
            // double-click does nothing.
            var taskLogViewModel = AssociatedObject.Tag as TaskInstanceViewModel;
            // A selected item that is not a FileAttachmentViewModel gives null here, so nothing
            // opens.
            var attachmentsFile = AssociatedObject.SelectedItem as Data.FileAttachmentViewModel;
            if (taskLogViewModel != null && attachmentsFile != null)
            {
                // Catching here keeps an exception from the open call from escaping the event
                // handler.
                try
                {
                    taskLogViewModel.OpenFile(attachmentsFile);
                }
                catch (Exception e1)
                {
                    UILoggerUtils.LogException(e1, false);
                }
            }
        }


    }

}
