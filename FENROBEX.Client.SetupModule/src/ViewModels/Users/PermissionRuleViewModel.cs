using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Permissions;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    /// <summary>
    /// This is one permission rule: an allow or deny level plus up to MAX_RULE_PARTS tag conditions
    /// joined by AND. Each part is written to the data source under this rule's RuleIndex.
    /// </summary>
    public class PermissionRuleViewModel : BaseNamedViewModel
    {
        private const int MAX_RULE_PARTS = 5;

        private UserGroupDataSourceBase _userGroupDataSource;
        private IUsersAndGroupsService _usersAndGroupsService;

        /// <summary>
        /// Номер правила в группе правил разрешений для конкретного пользователя
        /// </summary>
        public int RuleIndex { get; set; }

        /// <summary>
        /// Строки правила разрешений
        /// </summary>
        public ObservableCollection<PermissionPartRuleViewModel> RuleParts { get; set; }

        /// <summary>
        /// SelectedItem for ListView of rules
        /// </summary>
        public PermissionPartRuleViewModel SelectedItem { get; set; }

        private PermissionLevel _selectedPermissionLevel;

        /// <summary>
        /// Уровни разрешений для ComboBoxEdit
        /// </summary>
        public IEnumerable<ValueAndDescription> PermissionLevels
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<PermissionLevel>(); }
        }

        /// <summary>
        /// SelectedItem (Value of pair (Description-Value) of PermissionLevels) for ComboBoxEdit
        /// </summary>
        public PermissionLevel SelectedPermissionLevel
        {
            get { return _selectedPermissionLevel; }
            // Every assignment is written to the data source under the current RuleIndex. The
            // constructors set the backing field instead, so loading does not mark the rule
            // Changed.
            set
            {
                _selectedPermissionLevel = value;
                if (VisualState != ItemVisualState.Added)
                {
                    VisualState = ItemVisualState.Changed;
                }
                _userGroupDataSource.UpdateRulePermission(RuleIndex, _selectedPermissionLevel);
            }
        }

        public IEnumerable<ICommand> Commands { get; private set; }

        private ItemVisualState _itemVisualState = ItemVisualState.NotChanged;
        public ItemVisualState VisualState { get { return _itemVisualState; } set { _itemVisualState = value; RaisePropertyChanged("VisualState"); } }

        public PermissionRuleViewModel(IUsersAndGroupsService usersAndGroupsService, UserGroupDataSourceBase userGroupDataSource) : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_Permissions_Title_Rule", "Rule"))
        {
            _usersAndGroupsService = usersAndGroupsService;
            _userGroupDataSource = userGroupDataSource;

            var tooltip = string.Format(TranslationManager.Instance.TranslateOrSetDefault("Setup_Permissions_Tooltip_AddRuleCommand", "Add (Maximum number of items is {0})"), MAX_RULE_PARTS);
            Commands = new List<ICommand>() {
                new ToolbarCommand(AddRulePart, CanAddRulePart, ToolbarButtonType.Add, tooltip),
                new ToolbarCommand(RemoveRulePart, CanRemoveRulePart, ToolbarButtonType.Remove, null),
                new ToolbarCommand(CancelRulePart, CanCancelRulePart, ToolbarButtonType.Cancel, null)
            };

            RuleParts = new ObservableCollection<PermissionPartRuleViewModel>();
            _selectedPermissionLevel = PermissionLevel.Allow;
        }

        public PermissionRuleViewModel(IUsersAndGroupsService usersAndGroupsService, PermissionRuleItem rule, int ruleIndex, UserGroupDataSourceBase userGroupDataSource) : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_Permissions_Title_Rule", "Rule"))
        {
            _usersAndGroupsService = usersAndGroupsService;
            _userGroupDataSource = userGroupDataSource;
            RuleIndex = ruleIndex;

            var tooltip = string.Format(TranslationManager.Instance.TranslateOrSetDefault("Setup_Permissions_Tooltip_AddRuleCommand", "Add (Maximum number of items is {0})"), MAX_RULE_PARTS);
            Commands = new List<ICommand>() {
                new ToolbarCommand(AddRulePart, CanAddRulePart, ToolbarButtonType.Add, tooltip),
                new ToolbarCommand(RemoveRulePart, CanRemoveRulePart, ToolbarButtonType.Remove, null),
                new ToolbarCommand(CancelRulePart, CanCancelRulePart, ToolbarButtonType.Cancel, null)
            };

            RuleParts = new ObservableCollection<PermissionPartRuleViewModel>();
            InitData(rule);
        }

        /// <summary>
        /// This takes the current tag and value of every part in the list, except parts marked
        /// Deleted. It is used to add the rule back after the whole rule is restored.
        /// </summary>
        public IEnumerable<ConfigurationParameterAndValue> GetRuleParts()
        {
            List<ConfigurationParameterAndValue> parts = new List<ConfigurationParameterAndValue>();
            foreach (var rulePart in RuleParts)
            {
                if (rulePart.VisualState == ItemVisualState.Deleted)
                {
                    continue;
                }
                parts.Add(new ConfigurationParameterAndValue(rulePart.SelectedTag, rulePart.SelectedTagValue, PQZStatus.OK));
            }
            return parts;
        }

        private void InitData(PermissionRuleItem rule)
        {
            IEnumerable<ConfigurationParameterBase> availableTags = null;

            // If the tag lookup throws, availableTags stays null and each part offers only its own
            // selected tag.
            try
            {
                var tags = _usersAndGroupsService.GetServerTags(_userGroupDataSource.ServerKey);

                // Если найдутся заполненные строки, то для существующих:
                // - запретить выбор тэга, эти тэги больше нельзя давать для правил, они уже заняты
                List<ConfigurationParameterBase> alreadyUsedTags = new List<ConfigurationParameterBase>();
                foreach (ConfigurationParameterAndValue tagAndValue in rule)
                {
                    alreadyUsedTags.Add(tagAndValue.ConfigurationParameter);
                }
                availableTags = tags.Except(alreadyUsedTags);   //  Не тэги, вобщем, а ConfigurationParameterBase.
            }
            catch
            { /* Проверка на случай если сервер еще не был загружен */ }

            // This goes by the stored part indexes, so every view model keeps its key in the data
            // source even when there are gaps.
            foreach (var index in rule.GetRulePartIndexes())
            {
                var tagAndValue = rule.GetRulePart(index);
                var rulePartVM = new PermissionPartRuleViewModel(RuleIndex, index, tagAndValue, availableTags, _usersAndGroupsService, _userGroupDataSource);
                rulePartVM.SelectedTagChanged += SelectedTagChangedHandler;
                // Every part is marked as followed by AND, and the flag on the last part is
                // cleared afterwards.
                rulePartVM.IsNotLastRulePart = true;
                RuleParts.Add(rulePartVM);
            }

            if (RuleParts.Count() > 0)
            {
                RuleParts[RuleParts.Count - 1].IsNotLastRulePart = false;
            }

            _selectedPermissionLevel = rule.Permission;
        }

        /// <summary>
        /// Add rule part in <see cref="RuleParts"/> collection
        /// </summary>
        public void AddRulePart()
        {
            // The data source entry is created first and its index is given to the view model. The
            // new tag is written there later by UpdateRulePart.
            var index = _userGroupDataSource.AddRulePart(RuleIndex, null);
            var availableTags = GetAvailableTags();
            PermissionPartRuleViewModel newRuleVM = new PermissionPartRuleViewModel(RuleIndex, index, availableTags, _usersAndGroupsService, _userGroupDataSource);
            newRuleVM.VisualState = ItemVisualState.Added;
            newRuleVM.SelectedTagChanged += SelectedTagChangedHandler;
            if (RuleParts.Count != 0)
            {
                RuleParts[RuleParts.Count - 1].IsNotLastRulePart = true;
            }
            RuleParts.Add(newRuleVM);
        }

        /// <summary>
        /// A new part can be added only when every existing part has both a tag and a value, and
        /// there are fewer than MAX_RULE_PARTS parts. Parts marked Deleted still count toward the
        /// limit.
        /// </summary>
        private bool CanAddRulePart()
        {
            bool ruleValid = true;

            foreach (var rulePart in RuleParts)
            {
                if (!rulePart.IsValid())
                {
                    ruleValid = false;
                    break;
                }
            }

            return ruleValid && RuleParts.Count < MAX_RULE_PARTS;
        }

        /// <summary>
        /// Remove rule part in DS and set Deleted VS
        /// </summary>
        private void RemoveRulePart()
        {
            // The part stays visible and is marked Deleted, so CancelRulePart can restore it.
            _userGroupDataSource.RemoveRulePart(SelectedItem.RuleIndex, SelectedItem.RulePartIndex);
            SelectedItem.VisualState = ItemVisualState.Deleted;
        }

        private bool CanRemoveRulePart()
        {
            return SelectedItem != null && SelectedItem.VisualState != ItemVisualState.Deleted && SelectedItem.VisualState != ItemVisualState.Added;
        }

        /// <summary>
        /// Collback for "Add" <see cref="SelectedItem"/>  or  "Remove" <see cref="SelectedItem"/>. Simply remove rule part from DS and <see cref="RuleParts"/> or return to default 
        /// state <see cref="SelectedItem"/>
        /// </summary>
        private void CancelRulePart()
        {
            if (SelectedItem.VisualState == ItemVisualState.Added)
            {
                // An added part is removed completely, and the last remaining part loses its AND
                // link.
                _userGroupDataSource.RemoveRulePart(SelectedItem.RuleIndex, SelectedItem.RulePartIndex);
                RuleParts.Remove(SelectedItem);
                if (RuleParts.Count > 0)
                {
                    RuleParts[RuleParts.Count - 1].IsNotLastRulePart = false;
                }
                SelectedItem = null;
                RaisePropertyChanged("SelectedItem");
            }
            else if (SelectedItem.VisualState == ItemVisualState.Deleted)
            {
                // A restored part gets a new index, because part indexes are never reused.
                SelectedItem.RulePartIndex = _userGroupDataSource.AddRulePart(SelectedItem.RuleIndex, new ConfigurationParameterAndValue(SelectedItem.SelectedTag, SelectedItem.SelectedTagValue, PQZStatus.OK));
                SelectedItem.VisualState = ItemVisualState.Changed;
            }
        }

        private bool CanCancelRulePart()
        {
            return SelectedItem != null && SelectedItem.VisualState != ItemVisualState.NotChanged && SelectedItem.VisualState != ItemVisualState.Changed;
        }

        /// <summary>
        /// Получить множество тэгов доступных для выбора для <see cref="PermissionPartRuleViewModel"/> - т.е. множество доступных в сервере и не используемых в текущем правиле  
        /// разрешения тэгов
        /// </summary>
        /// <returns>Множество доступных тэгов</returns>
        private IEnumerable<ConfigurationParameterBase> GetAvailableTags()
        {
            IEnumerable<ConfigurationParameterBase> availableTags = null;

            try
            {
                var tags = _usersAndGroupsService.GetServerTags(_userGroupDataSource.ServerKey);

                // Если найдутся заполненные строки, то для существующих:
                // - запретить выбор тэга, эти тэги больше нельзя давать для правил, они уже заняты
                List<ConfigurationParameterBase> alreadyUsedTags = new List<ConfigurationParameterBase>();
                foreach (var rulePart in RuleParts)
                {
                    alreadyUsedTags.Add(rulePart.SelectedTag);
                }
                availableTags = tags.Except(alreadyUsedTags);   //  Не тэги, вобщем, а ConfigurationParameterBase.
            }
            catch
            { /* Проверка на случай если сервер еще не был загружен */ }

            return availableTags;
        }

        /// <summary>
        /// Any tag change recomputes the free tags from all parts and gives the same list to each
        /// one. Each part then adds its own selected tag back into its list.
        /// </summary>
        private void SelectedTagChangedHandler(ConfigurationParameterBase tag)
        {
            var availableTags = GetAvailableTags();

            foreach (var rulePart in RuleParts)
            {
                rulePart.SetAvailableTags(availableTags);
            }
        }

        private void SelectedTagValueChangedHandler(ConfigurationParameterBase tag, BaseValue tagValue)
        {
        }
    }
}
