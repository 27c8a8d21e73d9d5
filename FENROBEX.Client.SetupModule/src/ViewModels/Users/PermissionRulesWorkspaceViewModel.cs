/*
 * Lists the permission rules stored in the data source, one PermissionRuleViewModel per rule, with
 * Add, Remove and Cancel toolbar commands. Each action writes to the data source at once, and
 * VisualState records whether a row is Added, Deleted or Changed. Remove deletes the rule from
 * storage but keeps its row visible as Deleted, so Cancel can add it back. Cancel on an Added row
 * drops it entirely.
 */
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Data.Permissions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using FENROBEX.Translator;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class PermissionRulesWorkspaceViewModel : UsersSectionViewModel
    {
        private UserGroupDataSourceBase _userGroupDataSource;
        private readonly IUsersAndGroupsService _usersAndGroupsService;

        /// <summary>
        /// ActionsBar commands for ItemControl using Commands
        /// </summary>
        public IEnumerable<ICommand> Commands { get; private set; }

        /// <summary>
        /// Правила разрешения
        /// </summary>
        public ObservableCollection<PermissionRuleViewModel> Rules { get; private set; }

        /// <summary>
        /// SelectedItem for ListView using SelectedItem
        /// </summary>
        public PermissionRuleViewModel SelectedItem { get; set; }

        /// <summary>
        /// Set only by CanAddRule. It is true when the server reports no tags.
        /// </summary>
        private bool _isErrorMessageVisible;
        /// <summary>
        /// Показать ошибку отсутствия тэгов в сервере для валидации правил разрешения
        /// </summary>
        public bool IsErrorMessageVisible
        {
            get { return _isErrorMessageVisible; }
            private set
            {
                // Notifies only on an actual change, so repeated identical checks raise nothing.
                if (_isErrorMessageVisible != value)
                {
                    _isErrorMessageVisible = value;
                    RaisePropertyChanged("IsErrorMessageVisible");
                }
            }
        }

        public PermissionRulesWorkspaceViewModel(IUsersAndGroupsService usersAndGroupsService, UserGroupDataSourceBase userGroupDataSource) : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_Permissions_Title_Rules", "Rules"))
        {
            _usersAndGroupsService = usersAndGroupsService;
            _userGroupDataSource = userGroupDataSource;
            Rules = new ObservableCollection<PermissionRuleViewModel>();

            Commands = new List<ICommand>() {
                new ToolbarCommand(AddRule, CanAddRule, ToolbarButtonType.Add, null),
                new ToolbarCommand(RemoveRule, CanRemoveRule, ToolbarButtonType.Remove, null),
                new ToolbarCommand(CancelRuleAction, CanCancelRuleAction, ToolbarButtonType.Cancel, null)
            };

            InitData();
        }

        public override void RefreshViewModel()
        {
        }

        private void InitData()
        {
            // The rules are read by key and indexer. A null result leaves the list empty.
            var userRules = _userGroupDataSource.GetRules();

            if (userRules != null)
            {
                foreach (int ruleIndex in userRules.Keys)
                {
                    // Each row keeps the data source's own rule index, so its later edits reach
                    // the same stored rule.
                    Rules.Add(new PermissionRuleViewModel(_usersAndGroupsService, userRules[ruleIndex], ruleIndex, _userGroupDataSource));
                }
            }
        }

        private void AddRule()
        {
            // The order matters. The row starts with the Allow level. The rule is then stored with
            // that level and no parts, and the returned index is assigned before AddRulePart runs,
            // because that method adds the part in storage under RuleIndex.
            var newRuleVM = new PermissionRuleViewModel(_usersAndGroupsService, _userGroupDataSource);
            newRuleVM.VisualState = ItemVisualState.Added;
            Rules.Add(newRuleVM);
            newRuleVM.RuleIndex = _userGroupDataSource.AddRule(newRuleVM.SelectedPermissionLevel, null);
            newRuleVM.AddRulePart();
        }

        private bool CanAddRule()
        {
            var groupTags = _usersAndGroupsService.GetServerTags(_userGroupDataSource.ServerKey);

            // Adding is blocked when the server tag list is null or empty, and the same check
            // shows the error message.
            bool yes = groupTags != null && groupTags.Count() != 0;
            IsErrorMessageVisible = !yes;
            return yes;
        }

        private void RemoveRule()
        {
            // CanRemoveRule guarantees a selected row that is neither Deleted nor Added. An Added
            // row is discarded through Cancel instead.
            _userGroupDataSource.RemoveRule(SelectedItem.RuleIndex);
            SelectedItem.VisualState = ItemVisualState.Deleted;
        }

        private bool CanRemoveRule()
        {
            return SelectedItem != null && SelectedItem.VisualState != ItemVisualState.Deleted && SelectedItem.VisualState != ItemVisualState.Added;
        }

        private void CancelRuleAction()
        {
            // An Added row is removed from storage and from the list, and the selection is
            // cleared.
            if (SelectedItem.VisualState == ItemVisualState.Added)
            {
                _userGroupDataSource.RemoveRule(SelectedItem.RuleIndex);
                Rules.Remove(SelectedItem);
                SelectedItem = null;
                RaisePropertyChanged("SelectedItem");
            }
            else if (SelectedItem.VisualState == ItemVisualState.Deleted)
            {
                // A Deleted row is stored again with its current level and with its parts that are
                // not marked Deleted. The data source returns an index that may differ from the
                // old one, so a fresh row is built from the stored rule and put in the old row's
                // place. The new row is marked Changed, which disables Cancel for it.
                int restoredIndex = _userGroupDataSource.AddRule(SelectedItem.SelectedPermissionLevel, SelectedItem.GetRuleParts());
                var restoredVM = new PermissionRuleViewModel(_usersAndGroupsService, _userGroupDataSource.GetRules()[restoredIndex], restoredIndex, _userGroupDataSource);
                restoredVM.VisualState = ItemVisualState.Changed;
                Rules[Rules.IndexOf(SelectedItem)] = restoredVM;
                SelectedItem = restoredVM;
                RaisePropertyChanged("SelectedItem");
            }
        }

        private bool CanCancelRuleAction()
        {
            // Rows in NotChanged or Changed state cannot be cancelled; CancelRuleAction acts only
            // on Added and Deleted rows.
            return SelectedItem != null && SelectedItem.VisualState != ItemVisualState.NotChanged && SelectedItem.VisualState != ItemVisualState.Changed;
        }
    }
}
