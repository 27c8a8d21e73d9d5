/*
 * View model for one tag, a configuration parameter shown as a selectable item, holding one child
 * view model per available value of that parameter. Tag and value selection are kept in step
 * through a counter of selected values. Selecting the first value selects the tag, clearing the
 * last clears it, and selecting or clearing the tag itself sets the values without firing their
 * callbacks. The owner hears of tag changes through one callback, and of value changes that leave
 * the tag state as it is through the other.
 */
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FENROBEX.CommonUI.ViewModels.Tags
{
    public class TagViewModelCUI : SelectableItem
    {
        private const int BASE_SELECTED_TAG_WIDTH = 20;

        private int _width = 1;
        /// <summary>
        /// Maps each value to its child view model so RemoveTagValue can find it. Keys must be
        /// unique, as Dictionary.Add throws on a duplicate.
        /// </summary>
        private readonly Dictionary<BaseValue, TagValueViewModelCUI> _valuesMap;
        private readonly System.Action<TagViewModelCUI> _selectUnselectTagHandler;
        private readonly System.Action _selectUnselectTagValueHandler;
        /// <summary>
        /// Updated alongside each selection change made in this class, so it matches the number of
        /// selected entries in Values.
        /// </summary>
        private int _numberOfSelectedTagValues = 0;

        public ObservableCollection<TagValueViewModelCUI> Values { get; set; }

        public DelegateCommand UnselectTagCommand { get; private set; }

        public ConfigurationParameterBase Tag { get; private set; }
        public int Width
        {
            get { return _width; }
            set
            {
                _width = value;
                this.RaisePropertyChanged("Width");
            }
        }

        /// <summary>
        /// The tag starts selected when any available value is also among the selected ones. The
        /// child values themselves are built afterwards in InitValues.
        /// </summary>
        public TagViewModelCUI(ConfigurationParameterBase tag, ConfigurationValuesAndComponents availableValuesAndComponents, ConfigurationValuesAndComponents selectedValuesAndComponents,
            System.Action<TagViewModelCUI> selectUnselectTagHandler, System.Action selectUnselectTagValueHandler) : 
            base(SetDisplayString(tag), true, CheckIsSelected(availableValuesAndComponents, selectedValuesAndComponents))
        {
            Tag = tag;
            _selectUnselectTagHandler = selectUnselectTagHandler;
            _selectUnselectTagValueHandler = selectUnselectTagValueHandler;
            Values = new ObservableCollection<TagValueViewModelCUI>();
            _valuesMap = new Dictionary<BaseValue, TagValueViewModelCUI>();

            UnselectTagCommand = new DelegateCommand(() => UnSelectTag());

            InitValues(availableValuesAndComponents, selectedValuesAndComponents);
        }

        private void InitValues(ConfigurationValuesAndComponents availableValuesAndComponents, ConfigurationValuesAndComponents selectedValuesAndComponents)
        {
            if (availableValuesAndComponents == null)
            {
                return;
            }

            IEnumerable<BaseValue> tagValues = availableValuesAndComponents.GetTagValues();
            IEnumerable<BaseValue> selectedTagValues = selectedValuesAndComponents != null ? selectedValuesAndComponents.GetTagValues() : null;
            bool isSelected = false;
            NoValue noValue = new NoValue(this.Tag.ParameterType);

            foreach (BaseValue value in tagValues)
            {
                // The no-value placeholder of this parameter type never gets a child entry.
                if (noValue.Equals(value))
                {
                    continue;
                }

                // With no selection given, isSelected stays false for every value.
                if (selectedTagValues != null)
                {
                    isSelected = selectedTagValues.Contains(value);
                }

                if (isSelected)
                {
                    _numberOfSelectedTagValues++;
                }

                ComponentsWithSameConfigurationValue componentsWithSameConfigurationValue = null;
                availableValuesAndComponents.TryGetComponents(value, out componentsWithSameConfigurationValue);
                TagValueViewModelCUI tagVM = new TagValueViewModelCUI(componentsWithSameConfigurationValue, isSelected, SelectUnselectTagValueHandler);
                Values.Add(tagVM);

                _valuesMap.Add(value, tagVM);
            }
        }
        
        /// <summary>
        /// Called by a child value after its own selection changed. Example: with no value
        /// selected, selecting one makes the count 1 and selects the tag. Because the count is
        /// already nonzero, OnIsSelectedChangeHandler does not select the other values. A second
        /// selection makes the count 2, and only the value callback runs, as the tag state does not
        /// change.
        /// </summary>
        private void SelectUnselectTagValueHandler(TagValueViewModelCUI tagValueVM)
        {
            if (tagValueVM.IsSelected)
            {
                _numberOfSelectedTagValues++;

                if (_numberOfSelectedTagValues == 1)
                {
                    IsSelected = true;
                }
                else
                {
                    _selectUnselectTagValueHandler.Invoke();
                }
            }
            else
            {
                // Clearing the last value drops the count to 0 and clears the tag. Clearing any
                // other value only notifies through the value callback.
                _numberOfSelectedTagValues--;

                if (_numberOfSelectedTagValues == 0)
                {
                    IsSelected = false;
                }
                else
                {
                    _selectUnselectTagValueHandler.Invoke();
                }
            }
        }

        private static bool CheckIsSelected(ConfigurationValuesAndComponents availableValuesAndComponents,
            ConfigurationValuesAndComponents selectedValuesAndComponents)
        {
            bool isSelected = false;
            IEnumerable<BaseValue> availableTagValues = availableValuesAndComponents != null ? availableValuesAndComponents.GetTagValues() : null;
            IEnumerable<BaseValue> selectedTagValues = selectedValuesAndComponents != null ? selectedValuesAndComponents.GetTagValues() : null;

            // Intersect uses the values' equality, so a selected value counts only if it equals an
            // available one.
            if (availableTagValues != null && selectedTagValues != null && availableTagValues.Intersect(selectedTagValues).Count() != 0)
            {
                isSelected = true;
            }

            return isSelected;
        }

        private static string SetDisplayString(ConfigurationParameterBase tag)
        {
            return Common.Translate(tag);
        }

        /// <summary>
        /// Clearing the tag clears each selected value without calling back into this class,
        /// bringing the count back to zero. Selecting the tag while no value is selected selects
        /// all values, so with three values the count becomes 3. If a value is already selected,
        /// the values are left as they are. The tag callback runs in every case.
        /// </summary>
        protected override void OnIsSelectedChangeHandler()
        {
            if (!this.IsSelected)
            {
                foreach (TagValueViewModelCUI tagValue in Values)
                {
                    if (tagValue.IsSelected)
                    {
                        tagValue.SetIsSelectedWithOutCallingOnIsSelectedChangeHandler(false);
                        _numberOfSelectedTagValues--;
                    }
                }
            }
            else if(_numberOfSelectedTagValues == 0)
            {
                foreach (TagValueViewModelCUI tagValue in Values)
                {
                    tagValue.SetIsSelectedWithOutCallingOnIsSelectedChangeHandler(true);
                    _numberOfSelectedTagValues++;
                }
            }

            _selectUnselectTagHandler.Invoke(this);
        }

        private void UnSelectTag()
        {
            this.IsSelected = false;
        }

        /// <summary>
        /// A value added later starts unselected, so the count is unchanged. Adding a value already
        /// present throws from the dictionary.
        /// </summary>
        public void AddTagValue(ComponentsWithSameConfigurationValue valueWithComponents)
        {
            TagValueViewModelCUI tagValueVM = new TagValueViewModelCUI(valueWithComponents, false, SelectUnselectTagValueHandler);
            _valuesMap.Add(valueWithComponents.ConfigurationValue, tagValueVM);
            Values.Add(tagValueVM);
        }

        /// <summary>
        /// Unknown values are ignored; removing a selected value lowers the count.
        /// </summary>
        public void RemoveTagValue(BaseValue value)
        {
            TagValueViewModelCUI tagValueVM = null;
            if (_valuesMap.TryGetValue(value, out tagValueVM))
            {
                _valuesMap.Remove(value);
                Values.Remove(tagValueVM);
                if (tagValueVM.IsSelected)
                {
                    _numberOfSelectedTagValues--;
                }
            }
        }

        /// <summary>
        /// Builds a new collection on each call from the selected children in display order. It is
        /// empty when nothing is selected.
        /// </summary>
        public ConfigurationValuesAndComponents GetSelectedValuesAndComponents()
        {
            ConfigurationValuesAndComponents selectedValuesAndComponents = new ConfigurationValuesAndComponents();
            foreach (TagValueViewModelCUI tag in Values)
            {
                if (tag.IsSelected)
                {
                    selectedValuesAndComponents.AddTagValueComponents(tag.ValueAndComponents);
                }
            }
            return selectedValuesAndComponents;
        }

        /// <summary>
        /// Width grows in steps of 20 per index, e.g. index 3 gives 60 and index 0 gives 0.
        /// </summary>
        public void SetWidthAccordingToIndex(int index)
        {
            Width = BASE_SELECTED_TAG_WIDTH * index;
        }
    }
}
