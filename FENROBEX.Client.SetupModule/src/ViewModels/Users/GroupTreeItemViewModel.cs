/*
 * Represents one user group as a tree node. The constructor stores the group ID, parent, server
 * key and services, builds the context menu, then reads the group's name and admin flag from the
 * supplied configuration list. Later, UpdateConfigurations applies accepted name changes to
 * DisplayName. The context menu holds a single delete command, present only when the security
 * service allows user management on the node's server and enabled only in certain connection
 * states. The fields must be assigned before CreateContextMenuItems runs, because it reads
 * RootServerKey and _dataService.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
  /// <summary>
  /// View model for group node.
  /// </summary>
  public class GroupTreeItemViewModel : TreeItemViewModel
  {
    private readonly IDataService _dataService;
    private readonly ISetupDialogController _setupDialogController;

    /// <summary>
    /// Current group ID.
    /// </summary>
    public Guid GroupID { get; private set; }

    /// <summary>
    /// Flag which indicates thet this group is system administrators group.
    /// </summary>
    public bool IsAdmin { get; set; }

    /// <summary>
    /// Ctor.
    /// </summary>
    public GroupTreeItemViewModel(Guid id, TreeItemViewModel parent, ServerCompositeKey serverKey, IEnumerable<ConfigurationParameterAndValue> configs, IDataService dataService, ISetupDialogController setupDialogController)
    {
      GroupID = id;
      Parent = parent;
      RootServerKey = serverKey;
      _dataService = dataService;
      _setupDialogController = setupDialogController;

      // Runs before InitData; the menu does not depend on the configuration values.
      CreateContextMenuItems();
      InitData(configs);
    }

    /// <summary>
    /// Change local configurations.
    /// </summary>
    public void UpdateConfigurations(IEnumerable<Tuple<ConfigurationParameterAndValue, Infrastructers.Enums.DataUpdatedStatus>> configurations)
    {
      // Only the group-name parameter matters here; other parameters in the batch are ignored.
      var cfg = new StandardConfiguration(StandardConfigurationEnum.STD_GROUP_NAME, FENROBEXType.LocalizedString);
      foreach (var data in configurations)
      {
        // Entries whose status is not Accepted are skipped. If several accepted name entries
        // arrive, the loop keeps going, so the last one decides the name.
        if (data.Item1.ConfigurationParameter.Equals(cfg) && data.Item2 == DataUpdatedStatus.Accepted)
        {
          var localizedStr = data.Item1.ConfigurationValue as FENROBEXValue<string>;
          if (localizedStr != null)
          {
            // A value that is not a FENROBEXValue<string> leaves the current name in place.
            DisplayName = localizedStr.Value;
          }
        }
      }
    }

    #region Private methods

    private void InitData(IEnumerable<ConfigurationParameterAndValue> configurations)
    {
      var nameParm = new StandardConfiguration(StandardConfigurationEnum.STD_GROUP_NAME, FENROBEXType.LocalizedString);
      // FirstOrDefault takes the first matching entry; with no match, or an empty list,
      // DisplayName keeps its prior value.
      var nameConfig = configurations.FirstOrDefault(p => p.ConfigurationParameter.Equals(nameParm));
      if (nameConfig != null)
      {
        var localizedStr = nameConfig.ConfigurationValue as FENROBEXValue<string>;
        if (localizedStr != null)
        {
          DisplayName = localizedStr.Value;
        }
      }

      // If no IsAdmin entry exists, or its value is not a FENROBEXValue<bool>, IsAdmin stays
      // false.
      var isAdminParm = new StandardConfiguration(StandardConfigurationEnum.IsAdmin, FENROBEXType.BOOL);
      var isAdminConfig = configurations.FirstOrDefault(p => p.ConfigurationParameter.Equals(isAdminParm));
      if (isAdminConfig != null)
      {
        var isAdmin = isAdminConfig.ConfigurationValue as FENROBEXValue<bool>;
        if (isAdmin != null)
        {
          IsAdmin = isAdmin.Value;
          // IsAdmin is an auto-property with no notification of its own, so the change is
          // announced here.
          RaisePropertyChanged(nameof(IsAdmin));
        }
      }
    }

    /// <inheritdoc/>
    protected override void CreateContextMenuItems()
    {
      try
      {
        // On the first call MenuItems may still be null, so clearing is guarded.
        if (MenuItems != null)
        {
          MenuItems.Clear();
        }

        var securityService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Client.Infrastructers.Services.ISecurityService>();
        // Without user-management permission the old items are cleared but no new collection is
        // assigned, leaving the menu empty, or null on the first call.
        if (securityService.IsUserManagementAllowed(RootServerKey))
        {
          var server = _dataService.GetServer(RootServerKey);

          // The command captures RootServerKey and GroupID and passes them to the dialog
          // controller only when invoked.
          var deleteGroupMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuCaption_DeleteGroup", "Delete group"), new DelegateCommand(() => _setupDialogController.DeleteGroupCommand(RootServerKey, GroupID)), string.Empty);
          // The item exists whenever management is allowed, but it is enabled only for these five
          // connection states; any other state disables it.
          switch (server.ConnectionState)
          {
            case Client.Infrastructers.Enums.ConnectionState.LoggedIn:
            case Client.Infrastructers.Enums.ConnectionState.Refreshing:
            case Client.Infrastructers.Enums.ConnectionState.Refreshed:
            case Client.Infrastructers.Enums.ConnectionState.Locked:
            case Client.Infrastructers.Enums.ConnectionState.WarningsReturned:
              break;
            default:
              deleteGroupMenuItem.IsEnabled = false;
              break;
          }

          MenuItems = new ObservableCollection<BaseMenuItemViewModel>()
          {
            deleteGroupMenuItem,
          };
        }

        // Raised even when no new collection was assigned, so bindings also see a cleared menu.
        RaisePropertyChanged(nameof(MenuItems));
      }
      catch (Exception ex)
      {
        // Any failure while building the menu is logged and swallowed, so the constructor still
        // goes on to InitData.
        UILoggerUtils.LogException(ex, false);
      }
    }

    #endregion // Private methods
  }
}
