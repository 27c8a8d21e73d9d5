/*
 * Holds one row of a permission rule: a chosen tag and a chosen value for that tag, checked
 * through IDataErrorInfo. Choosing a tag clears the value, stores the tag with a NoValue
 * placeholder in the data source, reloads the tag's values from the service, and raises
 * SelectedTagChanged. Choosing a value writes the tag and value pair into the data source under
 * RuleIndex and RulePartIndex. Both setters mark the row Changed unless it is Added. The
 * constructor for an existing part assigns the backing fields directly, so building a row from
 * stored data writes nothing back.
 */
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Security;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    /// <summary>
    /// Один внутрений правило разрешения т.е. одно из правил в правилах для групп и пользователей
    /// </summary>
    public class PermissionPartRuleViewModel : BaseNamedViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Error text returned for a missing tag or value; any non-null text makes IsValid return
        /// false.
        /// </summary>
        private const string MANDATORY_FIELD = "*";

        private IUsersAndGroupsService _usersAndGroupsService;
        /// <summary>
        /// Rule storage shared with the owning rule and the workspace; every write from this row is
        /// addressed by (RuleIndex, RulePartIndex), and its ServerKey selects the server queried
        /// for tag values.
        /// </summary>
        private UserGroupDataSourceBase _userGroupDataSource;

        /// <summary>
        /// Номер правила в группе правил разрешений для конкретного пользователя
        /// </summary>
        public int RuleIndex { get; private set; }

        /// <summary>
        /// Строка правила разрешения. Каждой строке правила соответствует строка в UI.
        /// </summary>
        public int RulePartIndex { get; set; }

        private ConfigurationParameterBase _selectedTag;
        public ConfigurationParameterBase SelectedTag
        {
            get { return _selectedTag; }
            set
            {
                // Assigning null or the tag already selected does nothing, so reselecting the same
                // tag keeps the chosen value and the current VisualState.
                if (value != null && value != _selectedTag)
                {
                    _selectedTag = value;
                    // The backing field is cleared directly because the SelectedTagValue setter
                    // ignores null. The notification lets the binding show the empty value, which
                    // then fails ValidateTagValue until a new value is picked.
                    _selectedTagValue = null;
                    RaisePropertyChanged("SelectedTagValue");
                    // Stores the new tag with a NoValue of its parameter type, so the data source
                    // never pairs the previous tag's value with the new tag.
                    _userGroupDataSource.UpdateRulePart(RuleIndex, RulePartIndex, new ConfigurationParameterAndValue(value, new NoValue(value.ParameterType), PQZStatus.OK));
                    // If the service returns null, the previous AvailableTagValues list stays in
                    // place.
                    SetAvailableTagValues(_selectedTag);
                    if (VisualState != ItemVisualState.Added)
                    {
                        VisualState = ItemVisualState.Changed;
                    }

                    // Raised last, after this row's state and the data source are both updated, so
                    // a handler reading SelectedTag sees the new tag.
                    OnTagSelectionChanged(_selectedTag);
                }

            }
        }

        public ObservableCollection<ValueAndDescription<ConfigurationParameterBase>> AvailableTags { get; set; }

        private BaseValue _selectedTagValue;
        public BaseValue SelectedTagValue
        {
            get { return _selectedTagValue; }
            set
            {
                // Null is ignored, so the binding cannot clear the value; only a tag change clears
                // it.
                if (value != null)
                {
                    _selectedTagValue = value;
                    _userGroupDataSource.UpdateRulePart(RuleIndex, RulePartIndex, new ConfigurationParameterAndValue(SelectedTag, _selectedTagValue, PQZStatus.OK));
                    if (VisualState != ItemVisualState.Added)
                    {
                        VisualState = ItemVisualState.Changed;
                    }
                }
            }
        }

        public ObservableCollection<BaseValue> AvailableTagValues { get; set; }

        private ItemVisualState _itemVisualState = ItemVisualState.NotChanged;
        public ItemVisualState VisualState { get { return _itemVisualState; } set { _itemVisualState = value; RaisePropertyChanged("VisualState"); } }

        /// <summary>
        /// Флаг любого правила внутри одного полного правила разрешения, кроме последнего. Используется для Stacked Boxes для соединения правил:  [tag]==[value]    AND
        /// </summary>
        private bool _isNotLastRoolPart;
        /// <summary>
        /// The owning rule sets this true on every row but the last.
        /// </summary>
        public bool IsNotLastRulePart
        {
            get { return _isNotLastRoolPart; }
            set
            {
                _isNotLastRoolPart = value;
                RaisePropertyChanged("IsNotLastRulePart");
            }
        }

        /// <summary>
        /// Builds an empty new row. No tag or value is set, so both fail validation, and nothing is
        /// written to the data source.
        /// </summary>
        public PermissionPartRuleViewModel(int ruleIndex, int rulePartIndex, IEnumerable<ConfigurationParameterBase> availableTags, IUsersAndGroupsService usersAndGroupsService, UserGroupDataSourceBase userGroupDataSource) :
            base(TranslationManager.Instance.TranslateOrSetDefault("Setup_Permissions_Title_RulePart", "Rule Part"))
        {
            RuleIndex = ruleIndex;
            RulePartIndex = rulePartIndex;
            _usersAndGroupsService = usersAndGroupsService;
            _userGroupDataSource = userGroupDataSource;

            SetAvailableTags(availableTags);
        }

        /// <summary>
        /// Builds a row from a stored part; rulePart must not be null. The fields are set without
        /// their setters, so VisualState stays NotChanged and no UpdateRulePart call is made.
        /// </summary>
        public PermissionPartRuleViewModel(int ruleIndex, int rulePartIndex, ConfigurationParameterAndValue rulePart, IEnumerable<ConfigurationParameterBase> availableTags, IUsersAndGroupsService usersAndGroupsService, UserGroupDataSourceBase userGroupDataSource) :
            base(TranslationManager.Instance.TranslateOrSetDefault("Setup_Permissions_Title_RulePart", "Rule Part"))
        {
            RuleIndex = ruleIndex;
            RulePartIndex = rulePartIndex;
            _usersAndGroupsService = usersAndGroupsService;
            _userGroupDataSource = userGroupDataSource;

            // Set before SetAvailableTags so that the list built there includes this tag even
            // though the caller has excluded used tags.
            _selectedTag = rulePart.ConfigurationParameter;
            SetAvailableTags(availableTags);

            _selectedTagValue = rulePart.ConfigurationValue;
            SetAvailableTagValues(SelectedTag);
        }

        /// <summary>
        /// Rebuilds the tag list from tags plus the current SelectedTag, sorted by
        /// ValueAndDescription's default ordering. Example: the server has A, B and C; this row
        /// uses A and another row uses B. The owner passes {C}, so this row gets {A, C}. A null
        /// tags argument yields only the selected tag, or an empty list if there is none.
        /// </summary>
        public void SetAvailableTags(IEnumerable<ConfigurationParameterBase> tags)
        {
            // A new collection is created on each call, so bindings see it only through the
            // AvailableTags notification raised below.
            AvailableTags = new ObservableCollection<ValueAndDescription<ConfigurationParameterBase>>();
            var availableTags = new List<ValueAndDescription<ConfigurationParameterBase>>();
            if (tags != null)
            {
                foreach (var tag in tags)
                {
                    var item = new ValueAndDescription<ConfigurationParameterBase>();
                    item.Value = tag;
                    item.Description = Common.Translate(tag);
                    item.IsEnabled = true;
                    availableTags.Add(item);
                }
            }
            if (SelectedTag != null)           //  Если выбранный тэг не попал во множество доступных
                                                //      и он не null - то нужно его добавить в доступные.
            {
                var item = new ValueAndDescription<ConfigurationParameterBase>();
                item.Value = SelectedTag;
                item.Description = Common.Translate(SelectedTag);
                item.IsEnabled = true;
                availableTags.Add(item);
            }

            availableTags.Sort();
            foreach (var item in availableTags)
            {
                AvailableTags.Add(item);
            }
            RaisePropertyChanged("AvailableTags");

            // Re-raised after the list is replaced, so a bound selector can find the current tag
            // in the new items.
            if (SelectedTag != null)
            {
                RaisePropertyChanged("SelectedTag");
            }
        }

        /// <summary>
        /// Asks the service for the tag's values on the data source's server, drops the NoValue
        /// placeholder, and sorts the rest. A null result returns early and leaves the old list
        /// untouched.
        /// </summary>
        public void SetAvailableTagValues(ConfigurationParameterBase selectedTag)
        {
            var tagValues = _usersAndGroupsService.GetTagValues(_userGroupDataSource.ServerKey, selectedTag);
            if (tagValues == null)
            {
                return;
            }
            BaseValue noValue = new NoValue(selectedTag.ParameterType);
            // Except removes the placeholder and also yields each remaining value only once. For
            // example, {5, NoValue, 5, 3} becomes [3, 5] after sorting.
            var tagValuesList = tagValues.Except(new List<BaseValue>() { noValue }).ToList();
            tagValuesList.Sort();
            AvailableTagValues = new ObservableCollection<BaseValue>(tagValuesList);
            RaisePropertyChanged("AvailableTagValues");
        }

        public event TagSelectionChangeDelegate SelectedTagChanged;
        private void OnTagSelectionChanged(ConfigurationParameterBase newSelection)
        {
            SelectedTagChanged?.Invoke(newSelection);
        }

        public event TagValueSelectionChangeDelegate SelectedTagValueChanged;
        private void OnTagValueSelectionChanged(ConfigurationParameterBase tag, BaseValue newSelection)
        {
            SelectedTagValueChanged?.Invoke(tag, newSelection);
        }

        #region Обработка ошибок заполнения

        #region IDataErrorInfo
        /// <summary>
        /// There is no object-level error; errors are reported only per property through the
        /// indexer.
        /// </summary>
        string IDataErrorInfo.Error { get { return null; } }

        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }
        #endregion

        /// <summary>
        /// Only these two names are validated. The indexer and IsValid both rely on this list.
        /// </summary>
        private static readonly string[] ValidatedProperties = { "SelectedTag", "SelectedTagValue" };

        /// <summary>
        /// Проверить, является ли текущее состояние объекта валидным
        /// </summary>
        public bool IsValid()
        {
            // Stops at the first property with an error. The result is true only when both a tag
            // and a value are set. The owning rule's CanAddRulePart calls this for every row.
            foreach (string property in ValidatedProperties)
            {
                if (GetValidationError(property) != null)
                {
                    return false;
                }
            }

            return true;
        }

        private string GetValidationError(string propertyName)
        {
            // Any other property name gets no error, so bindings on other properties never show
            // one.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string error = null;
            switch (propertyName)
            {
                case "SelectedTag":
                    error = ValidateTag();
                    break;

                case "SelectedTagValue":
                    error = ValidateTagValue();
                    break;
            }

            return error;
        }

        private string ValidateTag()
        {
            if (SelectedTag == null)
            {
                return MANDATORY_FIELD;
            }

            return null;
        }

        private string ValidateTagValue()
        {
            if (SelectedTagValue == null)
            {
                return MANDATORY_FIELD;
            }

            return null;
        }
        #endregion
    }
}
