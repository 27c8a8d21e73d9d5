namespace FENROBEX.Client.Schedule.ViewModels.TasksWorkspace
{
    /// <summary>
    /// The task views the schedule shows side by side (the task list and the task log), gathered in
    /// ScheduleMainViewModel.TasksViews.
    /// </summary>
    public interface ITasksViewModel
    {
    }
}
