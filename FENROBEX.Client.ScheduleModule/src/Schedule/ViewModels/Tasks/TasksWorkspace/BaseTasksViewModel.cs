/*
 * Serves as the base for task-list view models. It owns an observable Tasks collection and the
 * dispatcher of the thread that built it. It also holds a visual state and a notification message,
 * and setting either one raises a change notification. Batches of updates enter through
 * UpdateTasks, which hands them to the subclass's UpdateTasksImp and then announces Tasks as
 * changed.
 */
using System.Collections.Generic;
using FENROBEX.CommonUI.ViewModels;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Schedule.Data;
using FENROBEX.CommonUI.Data;


namespace FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace
{
	public abstract class BaseTasksViewModel<T,TASKVMType> : BaseNamedViewModel
	{
		#region Fields

		readonly protected Dispatcher _dispatcher;
		protected abstract void UpdateTasksImp(IEnumerable<ValueUpdatedStatusContainer<T>> updates);
        private MessageWindowVisualState _visualState;
		private string _nMessage;
		#endregion


		public BaseTasksViewModel(string name):base(name)
		{
			// Captured from the constructing thread, so subclasses can marshal work back onto that
			// thread.
			_dispatcher = Dispatcher.CurrentDispatcher;
			Tasks = new RangeObservableCollection<TASKVMType>();
		}

		#region Properties
		public RangeObservableCollection<TASKVMType> Tasks { get; private set; }
		public ServerCompositeKey ServerKey { get; set; }

        public MessageWindowVisualState VisualState
        {
            get { return _visualState; }
            set
            {
                _visualState = value;
                RaisePropertyChanged("VisualState");
            }
        }
        public string NotificationMessage
        {
            get { return _nMessage; }
            set
            {
                _nMessage = value;
                RaisePropertyChanged("NotificationMessage");
            }
        }             
        #endregion
		#region Methods
		public void UpdateTasks(IEnumerable<ValueUpdatedStatusContainer<T>> updates)
		{
			UpdateTasksImp(updates);
			// Raised only after the subclass has applied the whole batch, so bindings re-read the
			// collection once per call.
			RaisePropertyChanged("Tasks");
		}

		#endregion
	}
}
