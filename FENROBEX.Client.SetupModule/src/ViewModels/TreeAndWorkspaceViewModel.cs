/*
 * Pairs a components tree with one current setup workspace and exposes that workspace's save
 * command for binding. The constructor only stores the injected services and creates the tag
 * selection model. Selecting a component by server key and ID goes through SelectComponent, which
 * searches ComponentsTree, updates SelectedItem and raises its change notification. ComponentsTree
 * has a protected setter and must be assigned before SelectComponent runs, because the loop reads
 * RootServers outside the try block.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.SelectionEvents;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.ViewModels;
using System.Windows.Input;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;

namespace FENROBEX.Client.SetupModule.ViewModels
{
	public class TreeAndWorkspaceViewModel : BaseNamedViewModel
	{

		protected readonly IDialogController _commonDialogController;
		protected readonly ISetupDialogController _setupDdialogController;

		protected SetupWorkspaceViewModel _currentWorkspace;
		protected IConfigurationService _configurationService;

		/// <summary>
		/// Keep track of user action when a new component is just added
		/// </summary>
		public ViewToken ViewToken { get; set; }

		protected readonly IDataService _dataService;
		protected readonly IEventAggregator _eventAggregator;
		protected readonly ICommunicationService _communicationService;
		protected readonly ILoggerFacade _logger;
		protected TreeItemViewModel _treeItem;
		/// <summary>
		/// Gets or sets the components tree.
		/// </summary>
		/// <value>
		/// The components tree.
		/// </value>
		public TreeViewModel ComponentsTree { get; protected set; }


		public TagsSelectionViewModel TagsSelectionVM { get; private set; }
	
			

		/// <summary>
		/// Only this setter raises a change notification; SaveWorkSpaceCommand and
		/// IsSaveWorkSpaceCommandAvailable are computed from the backing field on every read.
		/// </summary>
		public SetupWorkspaceViewModel CurrentWorkspace
		{
			get
			{
				return _currentWorkspace;
			}

			set
			{
				_currentWorkspace = value;
				RaisePropertyChanged("CurrentWorkspace");
			}

		}


		/// <summary>
		/// add server root to the component tree to build graph
		/// </summary>
		public DelegateCommand<ServerCompositeKey?> AddServerCommand
		{
			get;
			private set;
		}

		public ICommand SaveWorkSpaceCommand
		{
			get 
			{
				// With no workspace shown, bindings get a null command;
				// IsSaveWorkSpaceCommandAvailable reports the same condition as a bool.
				if (CurrentWorkspace == null)
				{
					return null;
				}
				return CurrentWorkspace.SaveWorkspaceCommand; 
			}
		}

		public bool IsSaveWorkSpaceCommandAvailable { get { return CurrentWorkspace != null; } }

		/// <summary>
		/// the item selected in treeview, can be used for binding or called by method by child component
		/// </summary>
        public TreeItemViewModel SelectedItem
		{
			get
			{
				return _treeItem;
			}
			// Raises no change notification itself; SelectComponent raises "SelectedItem" after it
			// assigns.
			set
			{
				_treeItem = value;
			}
		}

		public TreeAndWorkspaceViewModel(IEventAggregator eventAggregator, IDataService dataService,
			ILoggerFacade logger, IDialogController commonDialogController, ISetupDialogController setupDialogController,
			IConfigurationService configurationService, ICommunicationService communicationService, string name)
			: base(name)
		{
			_dataService = dataService;
			_eventAggregator = eventAggregator;
			_logger = logger;
			_communicationService = communicationService;
			_setupDdialogController = setupDialogController;
			_commonDialogController = commonDialogController;
			_configurationService = configurationService;
			// Created once here, and the private setter keeps this same instance for the view
			// model's lifetime.
			this.TagsSelectionVM = new TagsSelectionViewModel();
		}

		/// <summary>
		/// Empty hook for subclasses that react to selection changes in the tree.
		/// </summary>
		protected virtual void OnComponentsTreeSelectionChanged(object sender, SelectionChangedArgs arg)
		{
		}

		/// <summary>
		/// Matches root servers by RootURL only and stops at the first match. For example, with two
		/// roots sharing a URL, only the first is searched; if no root matches, SelectedItem is
		/// left unchanged.
		/// </summary>
		protected void SelectComponent(ServerCompositeKey serverKey, Guid componentID)
		{
            //components selected in treeComponent
			for (int i = 0; i < ComponentsTree.RootServers.Count; i++)
			{
				if (ComponentsTree.RootServers[i].RootServerKey.RootURL.Equals(serverKey.RootURL))
				{
					ComponentTreeItemViewModel itm = (ComponentsTree.RootServers[i] as ServerTreeItemViewModel).FindComponent(serverKey, componentID);
					// Failures here, including ones thrown by property-change handlers, are logged
					// at medium priority and not rethrown.
					try
					{
						ComponentsTree.SelectTreeViewItemFromViewModel = true;
						this.SelectedItem = itm;
						RaisePropertyChanged("SelectedItem");
					}
					catch (Exception ex)
					{
						_logger.Log("TreeAndWorkspaceViewModel.SelectComponent " + ex.Message, Category.Exception, Priority.Medium);
					}
					break;
				}
			}
		}


        /// <summary>
        /// Unpacks SelectComponentArgs into SelectComponent.
        /// </summary>
        protected void OnJustAddedComponent(SelectComponentArgs args)
		{
			SelectComponent(args.ServerKey, args.ComponentID);
		}

	}
}
