using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.Infrastructers.ViewModels.Tags
{
	/// <summary>
	/// Tags selection view model.
	/// </summary>
	public class TagsSelectionViewModel : BaseWorkspaceViewModel
	{
		#region StrongCompression

		/// <summary>
		/// An object to lock.
		/// </summary>
		private static readonly object _lock = new object();

		#endregion StrongCompression

		#region FieldsAndProperties

		/// <summary>
		/// Current <see cref="ServerTreeItemViewModel"/> instance.
		/// </summary>
		private ServerTreeItemViewModel _serverTreeItemVM;

		/// <summary>
		/// Flag indicating whether this view is currently visible.
		/// </summary>
		private bool _isVisible;

		/// <summary>
		/// Holds last selected Tags with its values and components.
		/// </summary>
		private SortedTagMap _lastSelectedTagsValuesAndComponents;

		/// <summary>
		/// Holds last Displayed Tags.
		/// </summary>
		private bool _lastDisplayTags;

		/// <summary>
		/// IndIndicates whether to save data on close.
		/// </summary>
		private bool _isNeedToSaveData;

		/// <summary>
		/// Indicates whether View Model is in initialize mode..
		/// </summary>
		private bool _isInitializing;

		/// <summary>
		/// Collection of selected tags.
		/// </summary>
		public ObservableCollection<TagViewModel> SelectedTags { get; private set; }

		/// <summary>
		/// Collection of available tags.
		/// </summary>
		public ObservableCollection<TagViewModel> AvailableTags { get; private set; }

		/// <summary>
		/// Map of available tags.
		/// </summary>
		private Dictionary<ConfigurationParameterBase, TagViewModel> _availableTagsMap;

		/// <summary>
		/// Map of selected tags.
		/// </summary>
		private Dictionary<ConfigurationParameterBase, TagViewModel> _selectedTagsMap;

		/// <summary>
		/// Flag indicating whether there is some Tags defined to List.
		/// </summary>
		private bool _isTagsEmpty;

		/// <summary>
		/// Flag indicating whether this tree contain secondary servers.
		/// </summary>
		private bool _showRemoteServers;

		/// <summary>
		/// Flag indicating whether tags components are displayed.
		/// </summary>
		private bool _dispalyTags;

		/// <summary>
		/// Collection of servers.
		/// </summary>
		public ObservableCollection<ServerTreeItemViewModel> Servers { get; set; }

		/// <summary>
		/// Gets the clear selected tags command.
		/// </summary>
		public DelegateCommand ClearSelectedTagsCommand { get; private set; }

		/// <summary>
		/// Gets the cancel last selection and get back to previous settings.
		/// </summary>
		public DelegateCommand CancelSelectionCommand { get; protected set; }

		/// <summary>
		/// Gets the save selected tags.
		/// </summary>
		public DelegateCommand SaveSelectionCommand { get; private set; }

		/// <summary>
		/// Gets the toggle button open close.
		/// </summary>
		public DelegateCommand<bool?> ToggleButtonOpenCloseCommand { get; private set; }

		/// <summary>
		/// Gets the Show/hide button state.
		/// </summary>
		public ShowTagButtonState ShowHideButtonState
		{
			get
			{
				// The checks run in priority order. A missing server wins over missing tags,
				// missing tags over an empty selection, and only then does DisplayTags choose
				// between hide and show.
				if (_serverTreeItemVM == null)
				{
					return ShowTagButtonState.NoServerSelected;
				}

				TagMap serverAvailableTags = _serverTreeItemVM.GetServerAvailableTags();

				if (serverAvailableTags == null)
				{
					return ShowTagButtonState.NoTagsDefined;
				}

				if (serverAvailableTags.IsEmpty)
				{
					return ShowTagButtonState.NoTagsDefined;
				}

				if (_serverTreeItemVM.SelectedTags.Count == 0)
				{
					return ShowTagButtonState.NoTagsSelected;
				}

				if (_serverTreeItemVM.DisplayTags)
				{
					return ShowTagButtonState.HideTags;
				}

				return ShowTagButtonState.ShowTags;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether should show tags settings.
		/// </summary>
		public bool ShowTagsSettings { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether should show save button. 
		/// </summary>
		public bool ShowSaveButton { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether Tags should displayd.
		/// </summary>
		public bool DisplayTags
		{
			get
			{
				return _dispalyTags;
			}

			set
			{
				// Any assignment marks the data as changed, even when the value is the same, so
				// the user may be asked to save on a server switch.
				_isNeedToSaveData = true;
				_dispalyTags = value;
				RaisePropertyChanged("ShowHideButtonState");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the secondary servers should be displayed.
		/// </summary>
		public bool ShowSecondaryServers
		{
			get
			{
				return _showRemoteServers;
			}

			set
			{
				_showRemoteServers = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether SupportRemoteServers.
		/// </summary>
		public bool SupportRemoteServers { get; set; }

		/// <summary>
		/// Gets or sets a value indicating wether support remote servers hierarchy.
		/// </summary>
		public bool SupportRemoteServersHierarchy
		{
			set
			{

			}

			get
			{
				if (SupportRemoteServers && ServerTreeItemVM != null)
				{
					if (!ServerTreeItemVM.IsInnerServer)
					{
						if (ServerTreeItemVM.IsAdmin().HasValue && ServerTreeItemVM.IsAdmin().Value)
						{
							return FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Remote;
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether ShowServerSelections.
		/// </summary>
		public bool ShowServerSelections
		{
			get
			{
				// The server picker is only shown when there is more than one server to choose
				// from.
				return Servers.Count > 1 && _showServerSelections;
			}

			set
			{
				_showServerSelections = value;
			}
		}

		/// <summary>
		/// Backing field for <see cref="ShowServerSelections"/>.
		/// </summary>
		private bool _showServerSelections;

		/// <summary>
		/// Gets or sets the current <see cref="ServerTreeItemViewModel"/> instance with which this tags selection is associated.
		/// </summary>
		public ServerTreeItemViewModel ServerTreeItemVM
		{
			get
			{
				return _serverTreeItemVM;
			}

			set
			{
				try
				{
					// The prompt must run before the field is replaced, because saving applies the
					// pending selection to the server that was being edited, not to the new one.
					if (_serverTreeItemVM != null && IsVisible)
					{
						SaveDataAccordingToUserDecision();
					}

					_serverTreeItemVM = value;

					if (_serverTreeItemVM != null)
					{
						SupportRemoteServers = _serverTreeItemVM.IsAdmin().HasValue && _serverTreeItemVM.IsAdmin().Value;

						// Because of operator precedence this reads as (DisplayRemoteServers &&
						// IsAdmin has a value) ? IsAdmin : false, so it is true only when remote
						// servers are displayed and the user is known to be an admin.
						_showRemoteServers = _serverTreeItemVM.DisplayRemoteServers && _serverTreeItemVM.IsAdmin().HasValue ? _serverTreeItemVM.IsAdmin().Value : false;

						// The preview tree must be built before SetData, since SetData ends with
						// DoPreview, which applies the selection to the preview's root server.
						InitPreviewTree(value);

						SetData();

						RaisePropertyChanged("DisplayTags", "SupportRemoteServersHierarchy", "ShowSecondaryServers");
					}
				}
				catch (Exception ex)
				{
					ex.LogException(); 
				}

				RaisePropertyChanged("ServerTreeItemVM");
				RaisePropertyChanged("ShowHideButtonState");
				
			}
		}

		private void InitPreviewTree(ServerTreeItemViewModel server)
		{
			try
			{
				// The preview tree is created once and reused. Later calls only clear it and
				// reload it for the given server.
				if (PreviewTree == null)
				{
					var serviceLocator = ServiceLocator.Current;
					var eventAggregator = serviceLocator.GetInstance<IEventAggregator>();
					var logger = serviceLocator.GetInstance<Microsoft.Practices.Prism.Logging.ILoggerFacade>();
					var dialogController = serviceLocator.GetInstance<IDialogController>();
					var dataService = serviceLocator.GetInstance<IDataService>();

					PreviewTree = new TreeViewModel(eventAggregator, server.DataService, logger, dialogController, new PreviewTreeItemsFactory(dataService));

					PreviewTree.IsInPreviewMode = true;

					RaisePropertyChanged("PreviewTree");
				}
				else if (PreviewTree.RootServers.Count > 0)
				{
					var rootServer = PreviewTree.RootServers[0] as ServerTreeItemViewModel;
					if (rootServer != null)
					{
						// Detach from the old root before clearing it, so tag map changes from a
						// server no longer shown stop updating these lists.
						rootServer.TagsMapChanged -= TagsMapChangedHandler;
						PreviewTree.Clear();
					}
				}

				var serverData = server.DataService.GetServer(server.ServerKey);

				if (serverData != null)
				{
					// The preview is built from a map with a single server holding all of its
					// component IDs, so the preview always has at most that one root.
					var map = new Dictionary<ServerCompositeKey, IEnumerable<Guid>>();
					map[server.ServerKey] = serverData.GetAllComponentsIDs();

					PreviewTree.Initialize(map);

					if (PreviewTree.RootServers.Count > 0)
					{
						var rootServer = PreviewTree.RootServers[0] as ServerTreeItemViewModel;
						// The third argument to ApplyTagSelection is false here and in DoPreview,
						// but true in SaveSelection. Only a save commits the selection to the real
						// server item.
						rootServer.ShouldUpdateTagManager = false;

						_dispalyTags = server.DisplayTags;

						// This reads the field rather than the parameter. The setter assigns the
						// field before calling this method, so both refer to the same server.
						SortedTagMap map2 = _serverTreeItemVM.GetSelectedTags();

						rootServer.ApplyTagSelection(map2, server.DisplayTags, false, server.DisplayRemoteServers);

						// Unsubscribe before subscribing so that repeated initialisation of the
						// same root never attaches the handler twice.
						rootServer.TagsMapChanged -= TagsMapChangedHandler;

						rootServer.TagsMapChanged += TagsMapChangedHandler;
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		/// <summary>
		/// Gets or sets the preview tree.
		/// </summary>
		public TreeViewModel PreviewTree { get; set; }

		/// <summary>
		/// Raised when view visibility change.
		/// </summary>
		public event EventHandler VisibilityChange;

		/// <summary>
		/// Gets or sets a flag indicating whether this view is currently visible.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}

			set
			{
				// Showing the view reloads its lists from the server. Hiding it saves the current
				// selection without asking. Nothing happens when the value does not change.
				if (_isVisible != value)
				{
					_isVisible = value;

					if (value)
					{
						SetData();
					}
					else
					{
						SaveSelection();
					}
				}

				// This is raised on every set, even when the visibility did not change.
				VisibilityChange?.Invoke(this, EventArgs.Empty);

				RaisePropertyChanged("IsVisible", "OpenTreeSettingsCaption");

				RaisePropertyChanged("ShowHideButtonState");
			}
		}

		/// <summary>
		/// Gets a value indicating whether there is some Tags defined to List.
		/// </summary>
		public bool IsTagsEmpty
		{
			get
			{
				return _isTagsEmpty;
			}

			set
			{
				_isTagsEmpty = value;
				RaisePropertyChanged("IsTagsEmpty");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether there is no tags defined.
		/// </summary>
		public bool NoTagsDefined { get; set; }

		/// <summary>
		/// Holds additional message.
		/// </summary>
		private string _additionalMessage = string.Empty;

		/// <summary>
		/// Gets or sets the Additional message get.
		/// </summary>
		public string AdditionalMessage
		{
			get
			{
				return _additionalMessage;
			}

			set
			{
				_additionalMessage = value;
				RaisePropertyChanged("AdditionalMessage");
			}
		}

		/// <summary>
		/// Sets the servers to this view model.
		/// </summary>
		public void SetServers(IEnumerable<TreeItemViewModel> rootServers)
		{
			try
			{
				// Current servers are keyed by ServerKey and incoming ones by RootServerKey. Only
				// the difference is applied, so servers in both sets keep their instances. A
				// duplicate key makes Add throw, which is logged, and then Servers is left
				// unchanged.
				var servers = new Dictionary<ServerCompositeKey, TreeItemViewModel>();

				for (var i = 0; i < Servers.Count; i++)
				{
					servers.Add(Servers[i].ServerKey, Servers[i]);
				}

				var rootServersToAdd = new Dictionary<ServerCompositeKey, TreeItemViewModel>();

				foreach (TreeItemViewModel server in rootServers)
				{
					rootServersToAdd.Add(server.RootServerKey, server);
				}

				var intersectKeys = servers.Keys.Intersect(rootServersToAdd.Keys).ToList();

				var removeKeys = servers.Keys.Except(intersectKeys).ToList();

				foreach (var serverKey in removeKeys)
				{
					Servers.Remove(servers[serverKey] as ServerTreeItemViewModel);
				}

				var addKeys = rootServersToAdd.Keys.Except(intersectKeys).ToList();

				foreach (var serverKey in addKeys)
				{
					Servers.Add(rootServersToAdd[serverKey] as ServerTreeItemViewModel);
				}

				RaisePropertyChanged("ShowServerSelections");
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		/// <summary>
		/// Gets the open tree settings caption.
		/// </summary>
		public string OpenTreeSettingsCaption
		{
			get
			{
				if (!IsVisible)
				{
					return TranslationManager.Instance.TranslateOrSetDefault("Inf_Components_OpenTreeSettings", "Open tree settings");
				}

				return TranslationManager.Instance.TranslateOrSetDefault("Inf_Components_HideTreeSettings", "Hide tree settings");
			}
		}

		#endregion FieldsAndProperties

		#region ConstructorsAndLoaders

		/// <summary>
		/// Initializes a new instance of the <see cref="TagsSelectionViewModel"/> class.
		/// </summary>
		public TagsSelectionViewModel()
		{
			SelectedTags = new ObservableCollection<TagViewModel>();
			AvailableTags = new ObservableCollection<TagViewModel>();
			Servers = new ObservableCollection<ServerTreeItemViewModel>();

			_selectedTagsMap = new Dictionary<ConfigurationParameterBase, TagViewModel>();
			_availableTagsMap = new Dictionary<ConfigurationParameterBase, TagViewModel>();

			ShowServerSelections = true;
			ShowSaveButton = true;

			//Init Commmands
			ClearSelectedTagsCommand = new DelegateCommand(() =>
				{
					ClearSelectedTags();
				});
			CancelSelectionCommand = new DelegateCommand(() =>
				{
					RestorePreviuosSettings();
				});

			SaveSelectionCommand = new DelegateCommand(() =>
				{
					SaveSelectionCommandAction();
				});

			ToggleButtonOpenCloseCommand = new DelegateCommand<bool?>((isChecked) =>
			{
				ToggleButtonOpenClose(isChecked);
			});

			_controller = ServiceLocator.Current.GetInstance<IDialogController>();

			_eventAgregator = ServiceLocator.Current.GetInstance<IEventAggregator>();

			SelectedTags.CollectionChanged += CollectionChangedHandler;

			SupportRemoteServers = false;

			ShowTagsSettings = true;

			_eventAgregator.GetEvent<FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent.ServerDataUpdatedEvent>().Subscribe(OnServerUpdates); 
		}

		/// <summary>
		/// Raised when selection or un-selection occur.
		/// </summary>
		public event EventHandler TagSelectionChanged;

		/// <summary>
		/// Fire event tags selection changed.
		/// </summary>
		private void FireTagSelectionChanged()
		{
			TagSelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// holds event agregator
		/// </summary>
		private IEventAggregator _eventAgregator;

		/// <summary>
		/// Holds dialog controller.
		/// </summary>
		private IDialogController _controller;

		/// <summary>
		/// When server tags are updated.
		/// </summary>
		/// <param name="args">
		/// The update description.
		/// </param>
		private void OnServerUpdates(BaseDataUpdatedEventArgs args)
		{
			if (args is TagMapUpdatedEventArgs)
			{
				RaisePropertyChanged("ShowHideButtonState");
				if (_serverTreeItemVM != null)
				{
					TagMap availableTags = _serverTreeItemVM.GetServerAvailableTags();

					IsTagsEmpty = !HasTagsToSet();

					if (availableTags != null)
					{
						NoTagsDefined = availableTags.IsEmpty;
					}

					RaisePropertyChanged("NoTagsDefined");
				}
			}
			else
			{
				if (_serverTreeItemVM != null)
				{
					SupportRemoteServers = _serverTreeItemVM.IsAdmin().HasValue && _serverTreeItemVM.IsAdmin().Value;

					_showRemoteServers = _serverTreeItemVM.DisplayRemoteServers && _serverTreeItemVM.IsAdmin().HasValue ? _serverTreeItemVM.IsAdmin().Value : false;

					RaisePropertyChanged("DisplayTags", "SupportRemoteServersHierarchy", "ShowSecondaryServers");
				}
			}
		}

		/// <summary>
		/// Checks if we have tags to set.
		/// </summary>
		/// <returns>
		/// True when we have tags to set, false otherwise.
		/// </returns>
		private bool HasTagsToSet()
		{
			// This returns true only when the server defines at least one tag and already has a
			// saved selection. IsTagsEmpty uses it, so that flag is also true when tags exist but
			// none are selected.
			if (ServerTreeItemVM != null)
			{
				TagMap serverAvailableTags = _serverTreeItemVM.GetServerAvailableTags();

				if (serverAvailableTags == null)
				{
					return false;
				}

				if (serverAvailableTags.IsEmpty)
				{
					return false;
				}

				if (_serverTreeItemVM.SelectedTags.Count > 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Set the data into UI.
		/// </summary>
		private void SetData()
		{
			try
			{
				// Clearing SelectedTags raises a Reset, which CollectionChangedHandler ignores, so
				// a reload never marks the data as changed.
				ClearData();

				if (_serverTreeItemVM == null)
				{
					return;
				}

				TagMap tags = _serverTreeItemVM.GetServerAvailableTags();

				SortedTagMap lastSelectedTags = _serverTreeItemVM.SelectedTagsValuesAndComponents;

				IEnumerable<ConfigurationParameterBase> confParameters = null;

				if (tags != null)
				{
					confParameters = tags.GetTags();
				}

				// With no tags, only the hint message and empty flags are set. The lists stay
				// empty and the preview and snapshot are not refreshed.
				if (confParameters == null || confParameters.Count() == 0)
				{
					//No existing Tags so show message
					if (_serverTreeItemVM.IsAdmin() != null && _serverTreeItemVM.IsAdmin().Value)
					{
						//Admin only
						AdditionalMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_TagSelection_NoSelectedTagsAdditionalMessageAdmin", "In order to Order components by tags on a specific server, go to the \"Server Tags\" tab at that server configuration window (under \"System module\").");
					}
					else
					{
						AdditionalMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_TagSelection_NoSelectedTagsAdditionalMessageNonAdmin", "In order to Order components by tags, please refer to the server administrator.");
					}

					IsTagsEmpty = !HasTagsToSet();
					NoTagsDefined = tags == null || tags.IsEmpty;

					RaisePropertyChanged("NoTagsDefined");

					return;
				}
				else
				{
					AdditionalMessage = string.Empty;

					IsTagsEmpty = !HasTagsToSet();
					NoTagsDefined = tags.IsEmpty;

					RaisePropertyChanged("NoTagsDefined");
				}

				// While this flag is set, additions to SelectedTags do not mark the data as
				// needing a save and do not trigger a preview for each item.
				_isInitializing = true;

				foreach (var tag in confParameters)
				{
					var allTagValues = tags.GetValuesAndComponents(tag);

					ConfigurationValuesAndComponents lastSelectedTagToApply = null;

					if (lastSelectedTags != null && lastSelectedTags.IsTagExist(tag))
					{
						lastSelectedTagToApply = lastSelectedTags.GetValuesAndComponents(tag);
					}

					var tagVM = new TagViewModel(tag, allTagValues, lastSelectedTagToApply, SelectUnselectTagHandler, SelectUnselectTagValueHandler);

					AvailableTags.Add(tagVM);
					_availableTagsMap.Add(tag, tagVM);
				}

				if (lastSelectedTags != null)
				{
					var selectedTags = lastSelectedTags.GetTags();

					foreach (var confParameter in selectedTags)
					{
						TagViewModel tagViewModel;

						// Previously selected tags that the server no longer defines are skipped.
						// SelectedTags keeps the order stored in the last selection.
						if (_availableTagsMap.TryGetValue(confParameter, out tagViewModel))
						{
							SelectedTags.Add(tagViewModel);
							_selectedTagsMap.Add(confParameter, tagViewModel);
						}
					}

					SetSelectedTagsWidthAccordingToIndex();
				}

				_isInitializing = false;


				_dispalyTags = _serverTreeItemVM.DisplayTags;
				_showRemoteServers = ServerTreeItemVM.DisplayRemoteServers;

				DoPreview();

				// This snapshot of the stored selection is kept in step with later server tag
				// updates, and SaveSelection replaces it.
				_lastSelectedTagsValuesAndComponents = new SortedTagMap(lastSelectedTags);

				_lastDisplayTags = _serverTreeItemVM.DisplayTags;

				RaisePropertyChanged("DisplayTags");
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		/// <summary>
		/// Handles selcet\unselect tag from available to selected.
		/// </summary>
		/// <param name="tagVM">
		/// The tag view model.
		/// </param>
		private void SelectUnselectTagHandler(TagViewModel tagVM)
		{
			try
			{
				if (tagVM.IsSelected)
				{
					if (!SelectedTags.Contains(tagVM))
					{
						SelectedTags.Add(tagVM);
						// The map and the collection are updated together so that lookups by tag
						// in RemoveTags and RemoveTagsValues find the same view models that the
						// list shows.
						_selectedTagsMap.Add(tagVM.Tag, tagVM);

						// Widths depend on position, so they are recomputed for every remaining
						// tag after any insert or removal.
						SetSelectedTagsWidthAccordingToIndex();
					}
				}
				else
				{
					if (SelectedTags.Contains(tagVM))
					{
						SelectedTags.Remove(tagVM);
						_selectedTagsMap.Remove(tagVM.Tag);

						SetSelectedTagsWidthAccordingToIndex();
					}
				}

				FireTagSelectionChanged();
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		/// <summary>
		/// Handle selecting and unselecting tags values.
		/// </summary>
		private void SelectUnselectTagValueHandler()
		{
			DoPreview();

			// This is marked after the preview, so a value toggle always leaves the selection
			// needing a save.
			_isNeedToSaveData = true;
		}

		/// <summary>
		/// Gets the selected tags.
		/// </summary>
		/// <returns>
		/// The selected tags with their selected values and components.
		/// </returns>
		private SortedTagMap GetSelectedTags()
		{
			// This always returns a map, which is empty when nothing is selected or when building
			// it fails. Callers never receive null.
			var selectedTags = new SortedTagMap();

			try
			{
				if (SelectedTags.Count != 0)
				{
					foreach (TagViewModel tagVM in SelectedTags)
					{
						ConfigurationValuesAndComponents tagValueMap = tagVM.GetSelectedValuesAndComponents();

						selectedTags.AddTagConfiguration(tagVM.Tag, tagValueMap);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}

			return selectedTags;
		}

		/// <summary>
		/// Sets the width of width according to index.
		/// </summary>
		private void SetSelectedTagsWidthAccordingToIndex()
		{
			for (var i = 0; i < SelectedTags.Count; i++)
			{
				SelectedTags[i].SetWidthAccordingToIndex(i);
			}
		}

		/// <summary>
		/// Clears all data.
		/// </summary>
		private void ClearData()
		{
			SelectedTags.Clear();
			AvailableTags.Clear();

			_availableTagsMap.Clear();
			_selectedTagsMap.Clear();

			if (_serverTreeItemVM != null)
			{
				_dispalyTags = _serverTreeItemVM.DisplayTags;
				_showRemoteServers = ServerTreeItemVM.DisplayRemoteServers;
			}

			RaisePropertyChanged("DisplayTags");

			// An empty property name refreshes every binding on this view model.
			RaisePropertyChanged("");

		}

		/// <summary>
		/// Saves the data according to user decision.
		/// </summary>
		private void SaveDataAccordingToUserDecision()
		{
			try
			{
				// The user is only asked when something changed. Otherwise the pending state is
				// simply dropped.
				if (_isNeedToSaveData)
				{
					//ask user and save current selection based on users answer;
					string message = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_SaveChanges", "Do you want to save changes ?");
					string caption = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Save", "Save");


					if (_controller.ShowYesNoMessage(caption, message))
					{
						SaveSelection();
					}
					else
					{
						CancelSelection();
					}

				}
				else
				{
					//no need to save.
					CancelSelection();
				}
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		#endregion ConstructorsAndLoaders

		#region ServerTagsChanges

		/// <summary>
		/// Updates the server tags.
		/// </summary>
		/// <param name="tagMapDiffData">
		/// The tag map difference data.
		/// </param>
		private void UpdateServerTags(TagMapDiffData tagMapDiffData)
		{
			// The flag keeps the selection changes caused by server updates from being treated as
			// user edits that need saving.
			_isInitializing = true;

			try
			{
				// Tags are added before any values are processed, so values arriving for a new tag
				// in the same update find it in the map.
				if (tagMapDiffData.AddedTagsWithValuesAndComponents != null && tagMapDiffData.AddedTagsWithValuesAndComponents.Count > 0)
				{
					AddTags(tagMapDiffData.AddedTagsWithValuesAndComponents);
				}

				if (tagMapDiffData.RemovedTags != null && tagMapDiffData.RemovedTags.Count() > 0)
				{
					RemoveTags(tagMapDiffData.RemovedTags);
				}

				if (tagMapDiffData.AddedTagsValues != null && tagMapDiffData.AddedTagsValues.Count > 0)
				{
					AddedTagValues(tagMapDiffData.AddedTagsValues);
				}

				if (tagMapDiffData.RemovedTagsValues != null && tagMapDiffData.RemovedTagsValues.Count > 0)
				{
					RemoveTagsValues(tagMapDiffData.RemovedTagsValues);
				}

				if (tagMapDiffData.RemovedComponentsFromExistingTagValues != null && tagMapDiffData.RemovedComponentsFromExistingTagValues.Count > 0)
				{
					RemoveComponentsFromExistingTagValues(tagMapDiffData.RemovedComponentsFromExistingTagValues);
				}

				if (tagMapDiffData.AddedComponentsToExistingTagValues != null && tagMapDiffData.AddedComponentsToExistingTagValues.Count > 0)
				{
					AddComponentsToExistingTagValues(tagMapDiffData.AddedComponentsToExistingTagValues);
				}
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}

			_isInitializing = false;
		}

		/// <summary>
		/// Add tags to view.
		/// </summary>
		/// <param name="tags">
		/// The tags.
		/// </param>
		private void AddTags(Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents> tags)
		{
			try
			{
				foreach (ConfigurationParameterBase tag in tags.Keys)
				{
					var tagViewModel = new TagViewModel(tag, tags[tag], null, SelectUnselectTagHandler, SelectUnselectTagValueHandler);

					// A tag already present in the map makes Add throw. That stops the remaining
					// additions, and the error is logged.
					_availableTagsMap.Add(tag, tagViewModel);
					AvailableTags.Add(tagViewModel);
				}
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		/// <summary>
		/// Removes the tags.
		/// </summary>
		/// <param name="removedTags">
		/// The removed tags.
		/// </param>
		private void RemoveTags(IEnumerable<ConfigurationParameterBase> removedTags)
		{
			try
			{
				foreach (ConfigurationParameterBase tag in removedTags)
				{
					// Removed tags are also dropped from the last saved snapshot, so a later
					// cancel cannot restore them.
					if (_lastSelectedTagsValuesAndComponents != null && _lastSelectedTagsValuesAndComponents.IsTagExist(tag))
					{
						_lastSelectedTagsValuesAndComponents.RemoveTag(tag);
					}

					TagViewModel tagAvailableViewModel = null;
					TagViewModel tagSelectedViewModel = null;

					if (_availableTagsMap.TryGetValue(tag, out tagAvailableViewModel))
					{
						_availableTagsMap.Remove(tag);
						AvailableTags.Remove(tagAvailableViewModel);
					}

					if (_selectedTagsMap.TryGetValue(tag, out tagSelectedViewModel))
					{
						_selectedTagsMap.Remove(tag);
						// The tag is only deselected here. Taking it out of SelectedTags is left
						// to the selection callback the view model was built with.
						tagSelectedViewModel.IsSelected = false;
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		/// <summary>
		/// Added tag values to tags.
		/// </summary>
		/// <param name="tagValuesWithComponents">
		/// The tag values with components.
		/// </param>
		private void AddedTagValues(Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> tagValuesWithComponents)
		{
			try
			{
				//foreach tag added value
				foreach (var confParameter in tagValuesWithComponents.Keys)
				{
					//foreach value.
					foreach (ComponentsWithSameConfigurationValue valueComponents in tagValuesWithComponents[confParameter])
					{
						TagViewModel tagVM = null;

						//get existing tag.
						if (_availableTagsMap.TryGetValue(confParameter, out tagVM))
						{
							//append value to tag.
							tagVM.AddTagValue(valueComponents);

							if (_lastSelectedTagsValuesAndComponents != null)
							{
								// New values are also copied into the snapshot, which keeps it
								// matching the server's current values.
								_lastSelectedTagsValuesAndComponents.AddTagValueComponents(confParameter, valueComponents.ConfigurationValue, valueComponents.Components);
							}
						}
					}
				}

				//sort values by name.
				foreach (TagViewModel tagVM2 in _availableTagsMap.Values)
				{
					tagVM2.SortValues();
				}
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		/// <summary>
		/// Removed tags values.
		/// </summary>
		/// <param name="removedTagsValuesAndComponents">
		/// The removed tags values and components.
		/// </param>
		private void RemoveTagsValues(Dictionary<ConfigurationParameterBase, IEnumerable<BaseValue>> removedTagsValuesAndComponents)
		{
			try
			{
				//foreach tag
				foreach (var confParameter in removedTagsValuesAndComponents.Keys)
				{
					//remove value
					foreach (BaseValue value in removedTagsValuesAndComponents[confParameter])
					{
						if (_lastSelectedTagsValuesAndComponents != null)
						{
							_lastSelectedTagsValuesAndComponents.RemoveTagValue(confParameter, value);
						}

						TagViewModel tagVM = null;
						TagViewModel tagVMSelected = null;

						if (_availableTagsMap.TryGetValue(confParameter, out tagVM))
						{
							tagVM.RemoveTagValue(value);
						}

						if (_selectedTagsMap.TryGetValue(confParameter, out tagVMSelected))
						{
							tagVMSelected.RemoveTagValue(value);

							//if empty remove it from selected.
							if (tagVMSelected.Values.Count == 0)
							{
								_selectedTagsMap.Remove(confParameter);
								tagVMSelected.IsSelected = false;
							}
						}
					}
				}

				foreach (TagViewModel tagVM2 in _availableTagsMap.Values)
				{
					tagVM2.SortValues();
				}
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		/// <summary>
		/// Added components to existing tag values.
		/// </summary>
		/// <param name="addedComponentsToExistingTagValues">
		/// The added components to existing tag values.
		/// </param>
		private void AddComponentsToExistingTagValues(Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> addedComponentsToExistingTagValues)
		{
			try
			{
				foreach (var confParameter in addedComponentsToExistingTagValues.Keys)
				{
					if (_lastSelectedTagsValuesAndComponents != null)
					{
						ConfigurationValuesAndComponents valueAndComponents = _lastSelectedTagsValuesAndComponents.GetValuesAndComponents(confParameter);

						foreach (ComponentsWithSameConfigurationValue valuesAndComponets in addedComponentsToExistingTagValues[confParameter])
						{
							// Only values that are already in the saved selection receive new
							// components. Values the user did not select stay unselected.
							if (valueAndComponents != null && valueAndComponents.IsValueExists(valuesAndComponets.ConfigurationValue))
							{
								_lastSelectedTagsValuesAndComponents.AddTagValueComponents(confParameter, valuesAndComponets.ConfigurationValue, valuesAndComponets.Components);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		#endregion ServerTagsChanges

		/// <summary>
		/// Cancel selection and rolls back to previous settings, by canceling selections.
		/// </summary>
		protected virtual void RestorePreviuosSettings()
		{
			_isNeedToSaveData = false;

			if (_serverTreeItemVM != null)
			{
				InitPreviewTree(_serverTreeItemVM);
				SetData();

				RaisePropertyChanged("DisplayTags", "SupportRemoteServersHierarchy", "ShowSecondaryServers");
			}

			IsVisible = false;
		}

		/// <summary>
		/// Removes the components from existing tag values.
		/// </summary>
		/// <param name="componentsMap">
		/// The components map.
		/// </param>
		private void RemoveComponentsFromExistingTagValues(Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> componentsMap)
		{
			try
			{
				if (_lastSelectedTagsValuesAndComponents != null)
				{
					foreach (var confParameter in componentsMap.Keys)
					{
						ConfigurationValuesAndComponents valueAndComponents = _lastSelectedTagsValuesAndComponents.GetValuesAndComponents(confParameter);

						foreach (ComponentsWithSameConfigurationValue valuesAndComponets in componentsMap[confParameter])
						{
							if (valueAndComponents != null && valueAndComponents.IsValueExists(valuesAndComponets.ConfigurationValue))
							{
								_lastSelectedTagsValuesAndComponents.RemoveTagValueComponents(confParameter, valuesAndComponets.ConfigurationValue, valuesAndComponets.Components);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		#region TagsSelectionViewModelCommandHandlers

		/// <summary>
		/// Handles the clear selected tags.
		/// </summary>
		private void ClearSelectedTags()
		{
			// The loop iterates over a copy, because deselecting a tag can remove it from
			// SelectedTags while the loop is running.
			foreach (TagViewModel tagVM in new List<TagViewModel>(SelectedTags))
			{
				tagVM.IsSelected = false;
			}
		}

		/// <summary>
		/// toggle open close.
		/// </summary>
		/// <param name="isChecked">
		/// The is Checked.
		/// </param>
		private void ToggleButtonOpenClose(bool? isChecked)
		{
			try
			{
				if (isChecked != null)
				{
					// Closing through the toggle only clears the pending-changes flag. The edited
					// lists stay as they are until SetData next runs.
					if (isChecked.Value == false)
					{
						//Closing - discard changes.
						CancelSelection();
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}


		#endregion TagsSelectionViewModelCommandHandlers

		#region Common

		/// <summary>
		/// Cancel current selection.
		/// </summary>
		public void CancelSelection()
		{
			_isNeedToSaveData = false;
		}

		/// <summary>
		/// Save the current selection.
		/// </summary>
		public virtual void SaveSelection()
		{
			try
			{
				// The selection is rebuilt from the current lists and becomes the new baseline
				// that a later cancel restores.
				_lastSelectedTagsValuesAndComponents = GetSelectedTags();

				_isNeedToSaveData = false;

				_serverTreeItemVM.ApplyTagSelection(_lastSelectedTagsValuesAndComponents, DisplayTags, true, ShowSecondaryServers);

				// The preview root takes the saved display flags, so it matches the server that
				// was just updated.
				var rootServer = PreviewTree.RootServers[0] as ServerTreeItemViewModel;

				if (rootServer != null)
				{
					rootServer.DisplayRemoteServers = _showRemoteServers;
					rootServer.DisplayTags = _dispalyTags;
				}
				
				FireTagSelectionChanged();
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		/// <summary>
		/// Save selection command.
		/// </summary>
		protected virtual void SaveSelectionCommandAction()
		{
			// Hiding after a save calls SaveSelection a second time through IsVisible, applying
			// the same selection again.
			SaveSelection();
			IsVisible = false;
		}

		/// <summary>
		/// Do preview.
		/// </summary>
		private void DoPreview()
		{
			try
			{
				var selectedTags = GetSelectedTags();

				if (PreviewTree.RootServers.Count > 0)
				{
					var rootServer = PreviewTree.RootServers[0] as ServerTreeItemViewModel;

					if (rootServer != null)
					{
						rootServer.ApplyTagSelection(selectedTags, DisplayTags, false, ShowSecondaryServers);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		/// <summary>
		/// Handle cleanup when collection is changing.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The event arguments.
		/// </param>
		private void CollectionChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
		{
			try
			{
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:

						// Adds and removes from user actions mark the data as changed and refresh
						// the preview. Replace, Move and Reset are ignored.
						if (!_isInitializing)
						{
							_isNeedToSaveData = true;
							DoPreview();
						}

						break;

					case NotifyCollectionChangedAction.Remove:

						if (!_isInitializing)
						{
							_isNeedToSaveData = true;
							DoPreview();
						}

						break;

					case NotifyCollectionChangedAction.Replace:

						break;

					case NotifyCollectionChangedAction.Move:

						break;

					case NotifyCollectionChangedAction.Reset:

						break;
				}
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		/// <summary>
		/// Handles the tag map changed.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The tag map updated event args.
		/// </param>
		private void TagsMapChangedHandler(object sender, TagMapUpdatedEventArgs e)
		{
			try
			{
				// This handler is only attached to the preview tree's root server, so it follows
				// tag changes on the server being previewed.
				UpdateServerTags(e.DiffData);
				RaisePropertyChanged("ShowHideButtonState");
			}
			catch (Exception ex)
			{
				ex.LogException(); 
			}
		}

		#endregion Common
	}
}
