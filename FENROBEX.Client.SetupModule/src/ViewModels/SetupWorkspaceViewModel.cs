using System;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using System.Windows.Input;
using FENROBEX.CommonUI.Commands;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;

namespace FENROBEX.Client.SetupModule.ViewModels
{
	public abstract class SetupWorkspaceViewModel : BaseWorkspaceViewModel
	{
		private IEventAggregator _eventAggregator;
		private ISetupDialogController _dialogController;

		protected abstract string SaveWorkspaceMessage { get; }

		protected abstract bool IsWorkspaceCanBeSaved();

		protected abstract Tuple<PQZStatus, string> SaveWorkspace(object data, CancellationToken cancelToken, Action<string, double> updateCallback);

		protected abstract object[] CreateDataForSavingWorkspace(bool reload);

		public SetupWorkspaceViewModel(string displayName) : base(displayName)
		{
			// CanExecute uses IsWorkspaceCanBeSaved, so the command is disabled whenever the
			// derived workspace reports it cannot save.
			SaveWorkspaceCommand = new RelayCommand(SaveWorkspace, this.IsWorkspaceCanBeSaved);
			_eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
			_eventAggregator.GetEvent<ApplicationExitEvent>().Subscribe(OnCloseApplication);
			_dialogController = ServiceLocator.Current.GetInstance<ISetupDialogController>();
			// Defaults to saving directly; derived workspaces that must be saved through the
			// progress dialog override this flag.
			this.SaveWorkspaceOnBackground = true;
			IsInvalid = false;

		}

		/// <summary>
		/// Save Page Command
		/// </summary>
		public ICommand SaveWorkspaceCommand
		{
			get;
			private set;
		}

		/// <summary>
		/// is workspace invalid and show a warning massgae 
		/// </summary>
		public bool IsInvalid { get; set; }

		/// <summary>
		/// message to show for Invalid case
		/// </summary>
		public string InvalidateMessage { get; set; }

		/// <summary>
		/// flag for saving workspace on background or not, some may only can be saved together with other workspace, it can overrided by child if need
		/// </summary>
		protected virtual bool SaveWorkspaceOnBackground { get; set; }



		/// <summary>
		/// Command entry point; saving from the command always requests a reload afterwards.
		/// </summary>
		protected void SaveWorkspace()
		{
			Save(reload: true); //default is set as reload = false.
		}

		/// <summary>
		/// Save is guarded by IsWorkspaceCanBeSaved again because the command can still fire when
		/// the workspace is hidden.
		/// </summary>
		public virtual void Save(bool reload =  default(bool))
		{
			// just protection, as sometimes workspace will still receive command from icommand even if it is not visible
			// it will cause exception when it has no captuial or user has no right to access
			if (this.IsWorkspaceCanBeSaved())
			{
				// Any exception, including one thrown while building the save data, is logged here
				// and not rethrown, so callers get no failure signal.
				try
				{
					if (SaveWorkspaceOnBackground)
					{
						// Runs synchronously on the caller's thread with no cancellation and a
						// null progress callback, so SaveWorkspace overrides must accept a null
						// updateCallback.
						this.SaveWorkspace(CreateDataForSavingWorkspace(reload), CancellationToken.None, null);
					}
					else
					{
						// The dialog controller is handed the abstract SaveWorkspace as its
						// worker, so the same override serves both paths, here with a real token
						// and progress callback.
						_dialogController.SaveConfigurationCommand(CreateDataForSavingWorkspace(reload), this.SaveWorkspace, SaveWorkspaceMessage);
					}
				}
				catch (Exception x)
				{
					FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(x, false);
				}
			}
		}


		#region Status Bar Methods

		void OnCloseApplication(object o)
		{

		}
		#endregion //Status Bar Methods

		public virtual Guid ChangeToken 
		{
			get
			{
				// Guid.Empty is the default when a workspace does not track changes.
				return Guid.Empty;
			}
		}
	}
}
