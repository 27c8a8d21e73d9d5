/*
 * Hosts the server setup page. Each load creates a fresh ServerDataSource, fetches the server
 * configuration through the users-and-groups service, assigns it, and rebuilds the single
 * domain-configuration section around that data source. WorkspaceState moves from Loading to
 * Loaded or FailedToLoad. Saving hands the data source's changed configurations to the dialog
 * controller and then starts a new load. The selected section index is kept in a selection object
 * that can be passed in from outside.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Translator;

using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Events;

#pragma warning disable 1998

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
	public class ServerWorkspaceViewModel : SetupWorkspaceViewModel
	{
		const string ERROR_MESSAGE_PREFIX = "Setup.UserWorkspaceViewModel";
		
		ServerCompositeKey _serverKey;

		readonly IEventAggregator _eventAggregator;
		readonly ILoggerFacade _logger;
		readonly IUsersAndGroupsService _usersAndGroupsService;
		readonly ISetupDialogController _setupDialogController;

		UsersSectionViewModel _selectedSection;
		/// <summary>
		/// Holds the selected section index; a caller can pass one in so the selection carries over
		/// to a new instance of this workspace.
		/// </summary>
		UserGroupWorkspaceSelectionIdexes _userWorkspaceIndexes;
		ServerDataSource _serverDataSource;

		public ObservableCollection<UsersSectionViewModel> Sections { get; private set; }

		public UsersSectionViewModel SelectedSection
		{
			get { return _selectedSection; }
			set
			{
				// Null is ignored, so clearing or rebuilding the list does not erase the stored
				// selection.
				if (value != null)
				{
					_selectedSection = value;
					_userWorkspaceIndexes.SelectedSectionIndex = Sections.IndexOf(_selectedSection);
					RaisePropertyChanged("SelectedSection");
				}
			}
		}

		public ServerWorkspaceViewModel(ServerCompositeKey serverKey, string displayName, 
			IUsersAndGroupsService usersAndGroupsService,
			IEventAggregator eventAggregator, ILoggerFacade logger, ISetupDialogController setupDialogController,
			UserGroupWorkspaceSelectionIdexes workspaceSelection = null)
			: base(displayName)
		{
			_serverKey = serverKey;
			_eventAggregator = eventAggregator;
			_logger = logger;
			_setupDialogController = setupDialogController;
            _usersAndGroupsService = usersAndGroupsService;

			Sections = new ObservableCollection<UsersSectionViewModel>();

			if (workspaceSelection != null)
			{
				_userWorkspaceIndexes = workspaceSelection;
			}
			else
			{
				_userWorkspaceIndexes = new UserGroupWorkspaceSelectionIdexes();
			}

            InitViewModel();
		}

		/// <summary>
		/// Saves without prompting, and only when the data source reports that it can be saved.
		/// </summary>
		public void SaveWorkspaceUserLeavePageWithoutSaveChanges()
		{
			if (_serverDataSource.IsDataSourceCanBeSaved)
			{
				var newConfigurationValues = _serverDataSource.GetConfigurationsToUpdate();

				_setupDialogController.UpdateServerCommand(_serverDataSource.ServerKey, newConfigurationValues,
					 /*saveWithoutUserInteraction*/ true);
			}
		}

		protected override bool IsWorkspaceCanBeSaved()
		{
            return _serverDataSource.IsDataSourceCanBeSaved;
		}

		public override void CleanUp()
		{
			base.CleanUp();
		}

        /// <summary>
        /// As an async void method, its callers continue before loading finishes; exceptions are
        /// caught here because they cannot reach the caller.
        /// </summary>
        async void InitViewModel()
        {
            try
            {
                // A new data source on every load means sections built afterwards never share
                // state with the previous load.
                _serverDataSource = new ServerDataSource(_serverKey);

                WorkspaceState = WorkspaceState.Loading;

                var getConfigurationsResult = await _usersAndGroupsService.GetServerConfigurationsAsync(_serverKey);
                if (getConfigurationsResult.ResponseStatus == PQZStatus.OK)
                {
                    LoadConfigurations(getConfigurationsResult.Response);
                }
                else
                {
                	// A non-OK status becomes the status description shown to the user.
                	ErrorMessage = getConfigurationsResult.ResponseStatus.Description();
                    WorkspaceState = WorkspaceState.FailedToLoad;
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
				ErrorMessage = PQZStatus.OperationFailed.Description();
                WorkspaceState = WorkspaceState.FailedToLoad;
            }
        }

		void LoadConfigurations(ConfigurationParameterAndValueContainer configurations)
		{
            try
            {
                // Data is assigned before the sections are created, because the section
                // constructor reads user name and domain from the data source.
                _serverDataSource.AssignData(configurations);
			    InitiateSections();
                WorkspaceState = WorkspaceState.Loaded;
            }
            catch (Exception e)
            {
				ErrorMessage = e.Message;
				WorkspaceState = WorkspaceState.FailedToLoad;
				UILoggerUtils.LogException(e, false);
            }
		}

		void InitiateSections()
		{
			// The stored index is read before the list is rebuilt and applied after it.
			int index = _userWorkspaceIndexes.SelectedSectionIndex;
			
			Sections.Clear();

            // The section is recreated on each load so that it binds to the current data source.
            Sections.Add(new ServerDomainConfigsWorkspaceViewModel(_usersAndGroupsService, _serverDataSource));

			RaisePropertyChanged("Sections");

			// A stored index outside the current sections falls back to the first section.
			if (index < 0 || index >= Sections.Count)
			{
				index = 0;
			}
			SelectedSection = Sections[index];
		}

		void RefreshSections()
		{
			try
			{
				// Failures while refreshing are logged and swallowed, so one section's error does
				// not stop the others.
				foreach (var viewModel in Sections)
				{
					viewModel.RefreshViewModel();
				}
			}
			catch (Exception ex)
			{
				UILoggerUtils.LogException(ex, false);
			}
		}

        protected override Tuple<PQZStatus, string> SaveWorkspace(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
			// These configurations come from the current data source, before the reload below
			// replaces it.
			var configurationsToUpdate = _serverDataSource.GetConfigurationsToUpdate();

			_setupDialogController.UpdateServerCommand(_serverDataSource.ServerKey, configurationsToUpdate,
				 /*saveWithoutUserInteraction*/ false);

			// The reload is not awaited, so OK is returned while loading is still in progress.
			InitViewModel(); // force a reload of the page after save

            return new Tuple<PQZStatus, string>(PQZStatus.OK, "");
        }

        protected override object[] CreateDataForSavingWorkspace(bool reload)
		{
			// Returns no data; SaveWorkspace does not use its data argument.
			return null;
		}

		protected override string SaveWorkspaceMessage => string.Empty;
    }
}
