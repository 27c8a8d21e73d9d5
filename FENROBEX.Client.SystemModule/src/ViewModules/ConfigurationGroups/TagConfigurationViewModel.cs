/*
 * View models for one configuration tag and its values in a tag list. The tag view model holds the
 * configuration parameter and fills TagValues from two sources: first the optional values not also
 * given as component values, then the component values, skipping placeholder values, and it keeps
 * the collection sorted by rebuilding it. Its editable flag is written into the parameter details
 * and compared with the flag captured at construction or in AssignTag, which marks the item Edited
 * or Normal. The reload, remove and add-new operations re-sort the whole list, while AddTagValues
 * sorts only the incoming batch and appends it.
 */
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class TagConfigurationViewModel : BaseTagViewModel
    {
        /// <summary>
        /// Replaced by AssignTag; removability and used-state decisions read it directly or through
        /// Parameter.
        /// </summary>
        private ConfigurationParameterBase _tag;

        public TagConfigurationViewModel(ConfigurationParameterBase tag, IEnumerable<BaseValue> optinalValues, IEnumerable<BaseValue> componentValues, ItemVisualState state = ItemVisualState.Normal) : base(state)
        {
            _tag = tag;
            State = state;
            DisplayName = CommonUI.Utils.Common.TranslateConfiguration(tag);
            IsRemovable = true;

            // Must exist before CreateTagValues runs, since that method clears and fills it.
            TagValues = new ObservableCollection<TagValueConfigurationViewModel>();
            // Baseline that the AreTagValuesEditable setter compares against; it stays false when
            // the tag has no details.
            _areOldTagValuesEditable = false;

            if (tag.Details != null)
            {
                _areOldTagValuesEditable = tag.Details.IsValuesExtendable;
            }


            CreateTagValues(optinalValues, componentValues);
            SortValues();
            IsSelected = false;
        }


        public ConfigurationParameterBase Parameter => _tag;

        public string ToolTip => CommonUI.Utils.Common.GetToolTip(Parameter);

        public ObservableCollection<TagValueConfigurationViewModel> TagValues { get; private set; }

        public bool IsEditableTag => _tag.Details.IsAdminCanEdit;

        private bool _areOldTagValuesEditable;

        /// <summary>
        /// Reads false when there is no tag or no details. The setter creates details when they are
        /// missing. Unless the item is New or Delete, it marks the item Edited when the value
        /// differs from the baseline and Normal when it matches, so toggling back clears the edit
        /// mark.
        /// </summary>
        public bool AreTagValuesEditable
        {
            get
            {
                return _tag != null && _tag.Details != null && _tag.Details.IsValuesExtendable;
            }
            set
            {
                if (_tag != null && _tag.Details != null)
                {
                    _tag.Details.IsValuesExtendable = value;
                }
                else
                {
                    _tag.Details = new ConfigurationParameterDetails();
                    _tag.Details.IsValuesExtendable = value;
                }
                if (this.State != ItemVisualState.New && this.State != ItemVisualState.Delete)
                {
                    if (_areOldTagValuesEditable != value)
                    {
                        this.State = ItemVisualState.Edited;
                    }
                    else
                    {
                        this.State = ItemVisualState.Normal;
                    }
                }
                // State is raised explicitly, and both notifications fire even when State did not
                // change.
                RaisePropertyChanged("State");
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Rebinds this view model to another parameter: it resets the baseline and the state to
        /// Normal and rebuilds the values; DisplayName is not recomputed here.
        /// </summary>
        public void AssignTag(ConfigurationParameterBase tag, IEnumerable<BaseValue> optinalValues, IEnumerable<BaseValue> componentValues)
        {
            _tag = tag;
            _areOldTagValuesEditable = tag.Details != null && tag.Details.IsValuesExtendable;
            State = ItemVisualState.Normal;
            CreateTagValues(optinalValues, componentValues);
            SortValues();
        }
        private static string GetTagName(ConfigurationParameterBase tag)
        {
            return CommonUI.Utils.Common.Translate(tag);
        }


        /// <summary>
        /// Rebuilds from scratch. Optional values come first, minus any that also appear in
        /// componentValues (compared through Except), so a value present in both lists appears
        /// once, as a component entry. Example: optional {A, B, C} and component {B} give A and C
        /// as optional entries, then B as a component entry. A null optional list adds no optional
        /// entries.
        /// </summary>
        private void CreateTagValues(IEnumerable<BaseValue> optionalValues, IEnumerable<BaseValue> componentValues)
        {
            TagValues.Clear();

            // Evaluated once per rebuild from the current tag.
            bool isRemovable = IsTagValuesRemovable();

            // A null componentValues becomes an empty set, so the membership test below is false
            // for every optional value.
            var componentDictionary = new HashSet<BaseValue>(componentValues ?? new List<BaseValue>());
            IEnumerable<BaseValue> restTagValues;
            if (optionalValues == null) restTagValues = new List<BaseValue>();
            else if (componentValues == null) restTagValues = optionalValues;
            else
            {
                restTagValues = optionalValues.Except(componentValues);
            }

            if (optionalValues != null)
            {
                foreach (var v in restTagValues)
                {
                    // NoValue instances are placeholders and get no entry.
                    if (v is NoValue) continue;
                    var value = new TagValueConfigurationViewModel(v, ItemVisualState.Normal, isRemovable && !componentDictionary.Contains(v));
                    value.UsedState = DefineUseStateOfOptionalValues();
                    TagValues.Add(value);
                }
            }


            if (componentValues != null)
            {
                // Component values equal to any of these placeholders, namely the "NoValue" text,
                // an empty string, or a NaN double or float, are skipped below.
                var noValue = new FENROBEXValue<string>("NoValue", FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING);
                var emptyValue = new FENROBEXValue<string>(string.Empty, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING);
                var nanDouble = new FENROBEXValue<double>(double.NaN, FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL8);
                var nanFloat = new FENROBEXValue<float>(float.NaN, FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL4);
                foreach (var v in componentValues)
                {

                    if (v is NoValue || v.Equals(noValue) || v.Equals(emptyValue) || v.Equals(nanDouble) || v.Equals(nanFloat))
                    {
                        continue;
                    }
                    // Component entries are never removable, whatever kind of tag this is.
                    var value = new TagValueConfigurationViewModel(v, ItemVisualState.Normal, false);
                    value.UsedState = DefineUseStateOfComponentValues();
                    TagValues.Add(value);
                }
            }
        }

        /// <summary>
        /// For standard configurations every value is marked Standard; otherwise optional values
        /// get None and component values get UsedByComponents.
        /// </summary>
        private TagValueUsedState DefineUseStateOfOptionalValues()
        {
            if (Parameter is StandardConfiguration)
            {
                return TagValueUsedState.Standard;
            }

            return TagValueUsedState.None;
        }

        private TagValueUsedState DefineUseStateOfComponentValues()
        {
            if (Parameter is StandardConfiguration)
            {
                return TagValueUsedState.Standard;
            }

            return TagValueUsedState.UsedByComponents;
        }

        private bool IsTagValuesRemovable()
        {
            //defaultni konfigurace se protoze je all in one nemuze editovat a tudiz ani pridavat nebo mazat, pro custom konfigurace lze pridavat na vsechny, ale na standardni zase ne
            return !(_tag is StandardConfiguration);
        }

        /// <summary>
        /// Appends without clearing. Incoming values are sorted among themselves and added after
        /// the existing entries, with no check against values already present;
        /// configurationParameterBase is not read.
        /// </summary>
        internal void AddTagValues(ConfigurationParameterBase configurationParameterBase, IEnumerable<BaseValue> values)
        {
            var usedValues = values ?? new List<BaseValue>();
            var dict = new HashSet<BaseValue>(values.Except(usedValues));

            var noValue = new FENROBEXValue<string>("NoValue", FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING);
            var newTagValues = new List<TagValueConfigurationViewModel>();
            foreach (var v in values)
            {
                //nemuze parametr obsahovat noValue
                if (v is NoValue || v.Equals(noValue)) continue;
                var isRemovable = IsTagValuesRemovable() && !dict.Contains(v);
                newTagValues.Add(new TagValueConfigurationViewModel(v, ItemVisualState.Normal, isRemovable) { UsedState = DefineUseStateOfOptionalValues() });
            }
            newTagValues.Sort();
            foreach (var newValue in newTagValues)
            {
                TagValues.Add(newValue);
            }
        }

        /// <summary>
        /// Matches entries through a dictionary keyed on the current values, so removal follows the
        /// values' equality. Values with no matching entry are ignored, and if two entries share a
        /// value, only the last one indexed is removed.
        /// </summary>
        internal void RemoveTagValues(ConfigurationParameterBase configurationParameterBase, IEnumerable<BaseValue> valuesToRemove)
        {
            var valuesByKey = new Dictionary<BaseValue, TagValueConfigurationViewModel>();
            foreach (var existTagVallueViewModel in this.TagValues)
            {
                valuesByKey[existTagVallueViewModel.Value] = existTagVallueViewModel;
            }
            foreach (var value in valuesToRemove)
            {
                if (valuesByKey.TryGetValue(value, out TagValueConfigurationViewModel v))
                {
                    TagValues.Remove(v);
                }
            }
            SortValues();
        }

        /// <summary>
        /// ObservableCollection has no in-place sort, so the items are copied out, sorted by
        /// List.Sort with the default comparer, and re-added; each Clear and Add raises a
        /// collection change.
        /// </summary>
        private void SortValues()
        {
            var list = new List<TagValueConfigurationViewModel>();
            foreach (var tagValue in TagValues)
            {
                list.Add(tagValue);
            }
            list.Sort();
            TagValues.Clear();
            foreach (var item in list)
            {
                TagValues.Add(item);
            }
        }

        /// <summary>
        /// A full rebuild from the given lists, so entries added earlier through AddNewTagValues or
        /// AddTagValues are dropped.
        /// </summary>
        internal void Reload(List<BaseValue> optionalValues, IEnumerable<BaseValue> componentValues)
        {
            CreateTagValues(optionalValues, componentValues);
            SortValues();
        }

        /// <summary>
        /// Keeps the new entry's state and removability exactly as the caller built it.
        /// </summary>
        internal void AddNewTagValues(TagValueConfigurationViewModel tagValueConfigurationViewModel)
        {
            TagValues.Add(tagValueConfigurationViewModel);
            SortValues();
        }
    }

    public class TagValueConfigurationViewModel : BaseTagViewModel
    {

        /// <summary>
        /// A null tagValue is rejected. DisplayName takes the value's ToString once, at
        /// construction, and does not follow later changes to Value.
        /// </summary>
        public TagValueConfigurationViewModel(BaseValue tagValue, ItemVisualState state = ItemVisualState.Normal, bool isRemovable = false) : base(state, isRemovable)
        {
            if (tagValue == null) throw new ArgumentNullException("tagValue");
            Value = tagValue;
            DisplayName = tagValue.ToString();
        }

        public BaseValue Value { get; set; }

        public TagValueUsedState UsedState { get; set; }

        /// <summary>
        /// The inverse of IsRemovable; component entries, which are built non-removable, report
        /// true.
        /// </summary>
        public bool IsLocked => !IsRemovable;

    }
}
