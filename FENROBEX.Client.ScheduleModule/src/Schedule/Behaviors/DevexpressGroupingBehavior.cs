/*
 * Attaches to a DevExpress GridControl and drives its grouping from a MainTasksLogViewModel taken
 * from the grid's Tag on first load. The view model's TasksGroupingChanged event switches between
 * two layouts. In one, rows are grouped by TaskID and the Name column and group panel are hidden.
 * In the other, grouping is cleared and both are shown again. TaskID group rows display the task's
 * Name instead of the raw ID, and double-clicking a row opens an InstanceView dialog for the
 * focused task.
 */
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace.Dialogs;
using FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace.TasksLog;
using FENROBEX.Client.Schedule.ViewModels.TasksWorkspace;
using FENROBEX.Client.Schedule.Views.Tasks.TasksWorkspace.TasksLog.Dialogs;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace FENROBEX.Client.Schedule.Behaviors
{
    public class DevexpressGroupingBehavior : Behavior<GridControl>
    {
        MainTasksLogViewModel _viewModel;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += AssociatedObject_Loaded;

            this.AssociatedObject.CustomGroupDisplayText += AssociatedObject_CustomGroupDisplayText;
        }

        private void AssociatedObject_CustomGroupDisplayText(object sender, CustomGroupDisplayTextEventArgs e)
        {
            if (e.Column.FieldName != nameof(ScheduleTaskViewModel.TaskID))
            {
                return;
            }

            var level = this.AssociatedObject.GetRowLevelByRowHandle(e.RowHandle); //The grid determines what level each of the rows lies on
            var fieldValue = this.AssociatedObject.GetGroupRowValue(e.RowHandle); //here you get the value of the grouping
            // Only group rows at the level where TaskID is grouped get rewritten. For example,
            // with TaskID at GroupIndex 0, a level-0 group row shows the task name, while a nested
            // level-1 group row keeps its default text.
            if (level != e.Column.GroupIndex)
            {
                return;
            }
            string displayText = GetTaskName(e);

            e.DisplayText = displayText;
        }

        private string GetTaskName(CustomGroupDisplayTextEventArgs e)
        {
            // Falls back to the grid's own text whenever the row is not a ScheduleTaskViewModel,
            // including when it is null.
            ScheduleTaskViewModel row = e.Row as ScheduleTaskViewModel;
            if (row != null)
            {
                return row.Name;
            }

            return e.DisplayText;

        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once in WPF, so this guard prevents duplicate
            // subscriptions once the view model is found. If Tag held no MainTasksLogViewModel,
            // the next Loaded tries again.
            if (_viewModel != null)
            {
                return;
            }

            _viewModel = AssociatedObject.Tag as MainTasksLogViewModel;

            if (_viewModel != null)
            {
                _viewModel.TasksGroupingChanged += _viewModel_TasksGroupingChanged;
                var tableView = AssociatedObject.View as TableView;

                if(tableView != null)
                {
                    //To preserve instance browser behaviour
                    tableView.RowDoubleClick += tv_RowDoubleClick;
                }
            }
        }

        private void tv_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // The dialog is built from the grid's focused row, not from the row handle in the
            // event arguments.
            var selectedRow = AssociatedObject.GetFocusedRow() as ScheduleTaskViewModel;
            if(selectedRow != null)
            {
                var vm = new TaskInstanceViewModel(selectedRow);
                var view = new InstanceView() { DataContext = vm };
                view.ShowDialog();
            }
        }

        private void _viewModel_TasksGroupingChanged(object sender, System.EventArgs e)
        {
            if (_viewModel.GroupTaskByTasID)
            {
                // Name is hidden while grouped because each TaskID group header already shows the
                // name through CustomGroupDisplayText.
                AssociatedObject.Columns["Name"].Visible = false;
                this.AssociatedObject.GroupBy(nameof(ScheduleTaskViewModel.TaskID), false);
                var tableView = this.AssociatedObject.View as TableView;

                if (tableView != null)
                {
                    tableView.ShowGroupPanel = false;
                }
            }
            else
            {
                // This removes every grouping, including any the user added through the group
                // panel.
                this.AssociatedObject.ClearGrouping();

                var tableView = this.AssociatedObject.View as TableView;

                AssociatedObject.Columns["Name"].Visible = true;

                if (tableView != null)
                {

                    tableView.ShowGroupPanel = true;

                }
            }

        }

        protected override void OnDetaching()
        {
            if (_viewModel != null)
            {
                // A .NET event keeps its subscribers reachable, so unsubscribing stops the view
                // model from holding this behavior.
                _viewModel.TasksGroupingChanged-= _viewModel_TasksGroupingChanged;
            }
            base.OnDetaching();
        }
    }
}
