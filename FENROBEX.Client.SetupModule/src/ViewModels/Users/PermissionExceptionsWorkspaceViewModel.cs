/*
 * Lists the per-component permission exceptions of a user or group and lets the user add, remove
 * and undo changes to them, with each row's level also editable in place. Rows are built from the
 * data source's existing exceptions. Every add, remove, undo and level change is applied to the
 * UserGroupDataSourceBase at once, while the row's VisualState records what happened so the
 * toolbar can offer the matching actions. Removed rows stay in the list, marked Removed, until
 * undone, whereas undoing an added row deletes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.Data.Permissions;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class PermissionExceptionsWorkspaceViewModel : UsersSectionViewModel
    {
        private readonly IUsersAndGroupsService _usersAndGroupsService;
        private UserGroupDataSourceBase _userGroupDataSource;
        private readonly ISetupDialogController _setupDialogController;

        public IEnumerable<ICommand> Commands { get; private set; }

        public ObservableCollection<ComponentWithPermission> ComponentsWithPermissions { get; set; }

        public ComponentWithPermission SelectedItem { get; set; }

        public PermissionExceptionsWorkspaceViewModel(IUsersAndGroupsService usersAndGroupsService, UserGroupDataSourceBase userGroupDataSource, ISetupDialogController setupDialogController)
            : base("Exceptions")
        {
            _usersAndGroupsService = usersAndGroupsService;
            _userGroupDataSource = userGroupDataSource;
            _setupDialogController = setupDialogController;
            // Each toolbar command pairs an action with its enable check; the checks keep Remove
            // and Cancel from running without a selected row.
            Commands = new List<ICommand>(){
                new ToolbarCommand(AddException, CanAddException, ToolbarButtonType.Add),
                new ToolbarCommand(RemoveException, CanRemoveException, ToolbarButtonType.Remove),
                new ToolbarCommand(CancelUpdate, CanCancelUpdate, ToolbarButtonType.Cancel)
            };
            ComponentsWithPermissions = new ObservableCollection<ComponentWithPermission>();
            InitData();
        }

        public override void RefreshViewModel()
        {
        }

        private void InitData()
        {
            // Existing exceptions start in the Normal state with their stored level, and building
            // the rows writes nothing back to the data source.
            IEnumerable<PermissionException> exceptions = _userGroupDataSource.GetExceptions();
            if (exceptions != null)
            {
                foreach (PermissionException item in exceptions)
                {
                    string compName = _usersAndGroupsService.GetComponentName(_userGroupDataSource.ServerKey, item.ComponentID);
                    ComponentWithPermission compWithPermission = new ComponentWithPermission(item.ComponentID, compName, item.Permission, _userGroupDataSource);
                    ComponentsWithPermissions.Add(compWithPermission);
                }
            }
        }

        private void AddException()
        {
            // Every listed component, including rows marked Removed, is passed to the dialog as
            // already selected.
            List<Guid> componentsIdsToSelect = new List<Guid>();
            foreach(ComponentWithPermission cmptWithPermission in ComponentsWithPermissions)
            {
                componentsIdsToSelect.Add(cmptWithPermission.ComponentID);
            }

            IEnumerable<Guid> selectedComponentsIds = _setupDialogController.SelectExceptionComponentsCommand(_userGroupDataSource.ServerKey, componentsIdsToSelect);
            // A null result means the dialog produced no selection, and nothing changes.
            if (selectedComponentsIds == null)
            {
                return;
            }

            foreach (Guid componentID in selectedComponentsIds)
            {
               string compName = _usersAndGroupsService.GetComponentName(_userGroupDataSource.ServerKey, componentID);
               // New exceptions start at ControlPermission and are marked NewItem, so changing
               // their level later does not turn them into Updated rows.
               ComponentWithPermission compWithPermission = new ComponentWithPermission(componentID, compName, PermissionLevel.ControlPermission, _userGroupDataSource);
               compWithPermission.VisualState = ItemVisualState.NewItem;
               ComponentsWithPermissions.Add(compWithPermission);
               _userGroupDataSource.AddExceptionPermission(compWithPermission.ComponentID, compWithPermission.SelectedPermissionLevel);
            }
        }

        private bool CanAddException()
        {
            return true;
        }

        private void RemoveException()
        {
            // The row stays in the list and only its state changes, so CancelUpdate can restore
            // it.
            _userGroupDataSource.RemoveException(SelectedItem.ComponentID);
            SelectedItem.VisualState = ItemVisualState.Removed;
        }

        private bool CanRemoveException()
        {
            // Only Normal or Updated rows can be removed; a NewItem row is dropped through Cancel
            // instead.
            return (SelectedItem != null) && (SelectedItem.VisualState != ItemVisualState.Removed) && (SelectedItem.VisualState != ItemVisualState.NewItem);
        }

        private void CancelUpdate()
        {
            // An added row is undone by deleting it from both the data source and the list. The
            // selection is cleared and announced because the selected row no longer exists.
            if (SelectedItem.VisualState == ItemVisualState.NewItem)
            {
                _userGroupDataSource.RemoveException(SelectedItem.ComponentID);
                ComponentsWithPermissions.Remove(SelectedItem);
                SelectedItem = null;
                RaisePropertyChanged(nameof(SelectedItem));
            }
            else if (SelectedItem.VisualState == ItemVisualState.Removed)
            {
                // A removed row is restored with its current level and marked Updated rather than
                // Normal, so it can be removed again but Cancel no longer applies.
                _userGroupDataSource.AddExceptionPermission(SelectedItem.ComponentID, SelectedItem.SelectedPermissionLevel);
                SelectedItem.VisualState = ItemVisualState.Updated;
            }
        }

        private bool CanCancelUpdate()
        {
            // Cancel is disabled for Normal and Updated rows, which leaves it for NewItem and
            // Removed rows.
            return (SelectedItem != null) && (SelectedItem.VisualState != ItemVisualState.Normal) && (SelectedItem.VisualState != ItemVisualState.Updated);
        }
    }

    public class ComponentWithPermission : NotificationObject
    {
        /// <summary>
        /// Rows start Normal; the workspace sets NewItem or Removed on them.
        /// </summary>
        private ItemVisualState _itemVisualState = ItemVisualState.Normal;
        private PermissionLevel _selectedPermissionLevel;
        private UserGroupDataSourceBase _userGroupDataSource;

        public readonly Guid ComponentID;

        public IEnumerable<ValueAndDescription> PermissionLevels
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<PermissionLevel>();
            }
        }

        public PermissionLevel SelectedPermissionLevel
        {
            get
            {
                return _selectedPermissionLevel;
            }
            set
            {
                // Any assignment, even of the current level, marks a row that is not new as
                // Updated and sends the level to the data source; no property change is raised for
                // the level itself.
                _selectedPermissionLevel = value;
                if (VisualState != ItemVisualState.NewItem)
                {
                    VisualState = ItemVisualState.Updated;
                }
                _userGroupDataSource.UpdateExceptionPermission(ComponentID, SelectedPermissionLevel);
            }
        }

        public string DisplayName { get; private set; }

        public ItemVisualState VisualState
        {
            get { return _itemVisualState; }
            set
            {
                _itemVisualState = value;
                RaisePropertyChanged(nameof(VisualState));
            }
        }

        public ComponentWithPermission(Guid id, string displayName, PermissionLevel componentPermission, UserGroupDataSourceBase userGroupDataSource)
        {
            ComponentID = id;
            DisplayName = displayName;
            // Assigning the field directly keeps construction from marking the row Updated or
            // writing to the data source.
            _selectedPermissionLevel = componentPermission;
            _userGroupDataSource = userGroupDataSource;
        }
    }
}
