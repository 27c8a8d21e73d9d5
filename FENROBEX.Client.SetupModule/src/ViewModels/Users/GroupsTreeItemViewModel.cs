using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Configurations;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
  /// <summary>
  /// View model for groups tree node;
  /// Represents "Groups" inner node in tree.
  /// </summary>
  public class GroupsTreeItemViewModel : TreeItemViewModel
  {
    private readonly Dictionary<Guid, GroupTreeItemViewModel> _groupsMap;

    private readonly ISetupDialogController _setupDialogController;
    private readonly IDataService _dataService;

    /// <summary>
    /// Ctor.
    /// </summary>
    public GroupsTreeItemViewModel(TreeItemViewModel parent, ServerCompositeKey serverKey, IDataService dataService, ISetupDialogController setupDialogController)
    {
      Parent = parent;
      RootServerKey = serverKey;
      _dataService = dataService;
      _setupDialogController = setupDialogController;

      DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Setup_GroupsCaption", "Groups");

      // Keyed by group ID so that remove and update can find a child node without scanning
      // Children.
      _groupsMap = new Dictionary<Guid, GroupTreeItemViewModel>();

      CreateContextMenuItems();
    }

    /// <summary>
    /// Add new group to tree view.
    /// </summary>
    /// <param name="groupVM"> Group view model to be added. </param>
    public void AddGroup(GroupTreeItemViewModel groupVM)
    {
      // Children stays ordered by name; Dictionary.Add throws if the same group ID is added twice.
      Common.AddSorted(Children, groupVM, new TreeItemViewModelComparerByName());
      _groupsMap.Add(groupVM.GroupID, groupVM);
    }

    /// <summary>
    /// Remove group from tree view.
    /// </summary>
    /// <param name="groupID"> Group id to be removed. </param>
    public void RemoveGroup(Guid groupID)
    {
      GroupTreeItemViewModel groupVM = null;
      // An unknown ID is ignored, so removing a group twice is harmless.
      if (_groupsMap.TryGetValue(groupID, out groupVM))
      {
        Children.Remove(groupVM);
        _groupsMap.Remove(groupID);
      }
    }

    /// <summary>
    /// Update group info.
    /// </summary>
    public void UpdateGroup(Guid groupID, IEnumerable<Tuple<ConfigurationParameterAndValue, Client.Infrastructers.Enums.DataUpdatedStatus>> configurations)
    {
      GroupTreeItemViewModel groupVM = null;
      if (_groupsMap.TryGetValue(groupID, out groupVM))
      {
        groupVM.UpdateConfigurations(configurations);
      }
    }

    /// <summary>
    /// Try get group tree item. If group with ID does not exist - returns <see cref="false"/> otherwise returns<see cref="true"/> and grup view model.
    /// </summary>
    public bool TryGetGroupTreeItem(Guid groupID, out GroupTreeItemViewModel groupTreeItem)
    {
      return (_groupsMap.TryGetValue(groupID, out groupTreeItem));
    }

    /// <summary>
    /// Clear all sub tree nodes.
    /// </summary>
    public void CleanCachedItems()
    {
      // Children and the map are cleared together so the two never disagree.
      Children.Clear();
      _groupsMap.Clear();
    }

    #region Protected methods

    /// <inheritdoc/>
    protected override void CreateContextMenuItems()
    {
      try
      {
        if (MenuItems != null)
        {
          MenuItems.Clear();
        }

        // The server is looked up before the permission check, unlike in GroupTreeItemViewModel,
        // so it is fetched even when no menu is built.
        var server = _dataService.GetServer(RootServerKey);

        var securityService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Client.Infrastructers.Services.ISecurityService>();
        if (securityService.IsUserManagementAllowed(RootServerKey))
        {
          var addGroupMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuCaption_AddGroup", "Add group"), new Microsoft.Practices.Prism.Commands.DelegateCommand(() => _setupDialogController.AddGroupCommand(RootServerKey)), string.Empty);
          // Add group stays visible but is disabled unless the server is in one of these connected
          // states.
          switch (server.ConnectionState)
          {
            case Client.Infrastructers.Enums.ConnectionState.LoggedIn:
            case Client.Infrastructers.Enums.ConnectionState.Refreshing:
            case Client.Infrastructers.Enums.ConnectionState.Refreshed:
            case Client.Infrastructers.Enums.ConnectionState.Locked:
            case Client.Infrastructers.Enums.ConnectionState.WarningsReturned:
              break;
            default:
              addGroupMenuItem.IsEnabled = false;
              break;
          }

          // The collection is replaced, not refilled, so bindings only see it through the
          // PropertyChanged raised below.
          MenuItems = new ObservableCollection<BaseMenuItemViewModel>()
        {
          addGroupMenuItem,
        };
        }

        // Raised even when user management is denied, so a cleared menu is shown as empty.
        RaisePropertyChanged(nameof(MenuItems));
      }
      catch (Exception ex)
      {
        // Any failure here, for example a missing security service, is only logged and leaves the
        // node without a menu.
        UILoggerUtils.LogException(ex, false);
      }
    }

    #endregion // Protected methods
  }
}
