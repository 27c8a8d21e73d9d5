/*
 * Presents one configuration parameter as a selectable tag whose child items are that parameter's
 * available values, and keeps the tag's selection consistent with its values' selections. The
 * constructor builds the child list from the available values, ticks those also found in the
 * selected set, and sorts them by display name. A running count of ticked values links the two
 * levels: ticking the first value selects the tag, unticking the last deselects it, and other
 * changes go to a parameterless callback. Selecting or deselecting the tag itself ticks or clears
 * values silently, then reports the tag to its own callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;

namespace FENROBEX.Client.Infrastructers.ViewModels.Tags
{
    public class TagViewModel : SelectableItem
    {
        #region Constants

        /// <summary>
        /// Width step per position, for example index 3 gives 3 * 20 = 60.
        /// </summary>
        private const int BASE_SELECTED_TAG_WIDTH = 20;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Finds child view models by value for RemoveTagValue. It is kept in step with Values by
        /// every add and remove.
        /// </summary>
        private readonly Dictionary<BaseValue, TagValueViewModel> _valuesMap;

        private readonly Action<TagViewModel> _selectUnselectTagHandler;

        private readonly Action _selectUnselectTagValueHandler;

        /// <summary>
        /// Count of ticked child values. It must match the IsSelected flags in Values, because the
        /// tag's own selection follows this count reaching 1 or 0.
        /// </summary>
        private int _numberOfSelectedTagValues;

        private int _width = 1;

        #endregion Fields

        #region Properties

        public bool ShowDetails { get; set; }

        public ObservableCollection<TagValueViewModel> Values { get; set; }

        public DelegateCommand UnselectTagCommand { get; private set; }

        public ConfigurationParameterBase Tag { get; private set; }

        public int Width { get => _width;
            set
            {
                _width = value;
                RaisePropertyChanged(nameof(Width));
            }
        }

        #endregion Properties

        #region C'tor

        public TagViewModel(ConfigurationParameterBase tag, ConfigurationValuesAndComponents availableValuesAndComponents,
            ConfigurationValuesAndComponents selectedValuesAndComponents, Action<TagViewModel> selectUnselectTagHandler, Action selectUnselectTagValueHandler) :
            base(SetDisplayString(tag),true,CheckIsSelected(availableValuesAndComponents, selectedValuesAndComponents))
        {
            Tag = tag;
            _selectUnselectTagHandler = selectUnselectTagHandler;
            _selectUnselectTagValueHandler = selectUnselectTagValueHandler;
            Values = new ObservableCollection<TagValueViewModel>();
            _valuesMap = new Dictionary<BaseValue, TagValueViewModel>();
            UnselectTagCommand = new DelegateCommand(() => { UnSelectTag(); });
            InitValues(availableValuesAndComponents, selectedValuesAndComponents);
        }

        #endregion C'tor

        #region Public Methods

        public void AddTagValue(ComponentsWithSameConfigurationValue valueWithComponents)
        {
            var valueVM = new TagValueViewModel(valueWithComponents, false, SelectUnselectTagValueHandler);
            // Dictionary.Add throws if the value is already present. The new item starts unticked,
            // and the list is not re-sorted.
            _valuesMap.Add(valueWithComponents.ConfigurationValue, valueVM);
            Values.Add(valueVM);
        }

        /// <summary>
        /// An unknown value is ignored. The selected count is lowered when the removed value was
        /// ticked.
        /// </summary>
        public void RemoveTagValue(BaseValue value)
        {
            TagValueViewModel valueVM = null;
            if (_valuesMap.TryGetValue(value, out valueVM))
            {
                _valuesMap.Remove(value);
                Values.Remove(valueVM);
                if (valueVM.IsSelected)
                {
                    _numberOfSelectedTagValues--;
                }
            }
        }

        public ConfigurationValuesAndComponents GetSelectedValuesAndComponents()
        {
            // Builds a fresh set from the ticked items in Values order. It is empty when nothing
            // is ticked.
            var result = new ConfigurationValuesAndComponents();

            foreach (var valueVM in Values)
            {
                if (valueVM.IsSelected)
                {
                    result.AddTagValueComponents(valueVM.ValueAndComponents);
                }
            }


            return result;

        }

        #endregion Public Methods

        #region Private & Internal Methods

        private void InitValues(ConfigurationValuesAndComponents availableValuesAndComponents, ConfigurationValuesAndComponents selectedValuesAndComponents)
        {
            if (availableValuesAndComponents == null)
            {
                // With no available values, the tag has no children and the count stays 0.
                return;
            }

            //-------------------------------------------------------
            // Init values
            var availableValues = availableValuesAndComponents.GetTagValues();
            IEnumerable<BaseValue> selectedValues = selectedValuesAndComponents != null ? selectedValuesAndComponents.GetTagValues() : null;
            bool isSelected = false;
            // Built for the tag's parameter type so the placeholder for no value is recognised and
            // left out of the list.
            var noValue = new NoValue(Tag.ParameterType);

            foreach (var availableValue in availableValues)
            {
                if (noValue.Equals(availableValue))
                {
                    continue;
                }

                if (selectedValues != null)
                {
                    // isSelected is reassigned only when a selected set exists; otherwise it stays
                    // false for every value.
                    isSelected = selectedValues.Contains(availableValue);
                }

                if (isSelected)
                {
                    _numberOfSelectedTagValues++;
                }

                ComponentsWithSameConfigurationValue valueAndComponents = null;
                availableValuesAndComponents.TryGetComponents(availableValue, out valueAndComponents);

                var tagValueVM = new TagValueViewModel(valueAndComponents, isSelected, SelectUnselectTagValueHandler);
                Values.Add(tagValueVM);
                _valuesMap.Add(availableValue, tagValueVM);
            }
            //-------------------------------------------------------

            // sort values
            SortValues();
        }

        #endregion Private & Internal Methods

        #region Handlers

        private void SelectUnselectTagValueHandler(TagValueViewModel tagValueVM)
        {
            if (tagValueVM.IsSelected)
            {
                _numberOfSelectedTagValues++;

                // The count is raised before the tag is selected, so the tag's own handler sees 1
                // and does not tick the other values. For example, ticking the first value gives 1
                // and selects the tag, while ticking a second gives 2 and only fires the
                // parameterless callback.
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
                _numberOfSelectedTagValues--;

                // Unticking the last value takes the count from 1 to 0 and deselects the tag. Its
                // clearing loop then finds no ticked values left.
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

        private static bool CheckIsSelected(ConfigurationValuesAndComponents availableValuesAndComponents, ConfigurationValuesAndComponents selectedValuesAndComponents)
        {
            var result = false;

            var availableValues = availableValuesAndComponents != null ? availableValuesAndComponents.GetTagValues() : null;
            var selectedValues = selectedValuesAndComponents != null ? selectedValuesAndComponents.GetTagValues() : null;

            // Intersect compares with the values' equality, so one shared value is enough to start
            // the tag selected.
            if (availableValues != null && selectedValues != null && availableValues.Intersect(selectedValues).Count() != 0)
            {
                result = true;
            }

            return result;
        }

        private static string SetDisplayString(ConfigurationParameterBase tag)
        {
            return FENROBEX.CommonUI.Utils.Common.Translate(tag);
        }

        private void UnSelectTag()
        {
            // due to binding this is actually unselecting the tag
            this.IsSelected = false;
        }

        #endregion Handlers

        #region OnIsSelectedChange

        protected override void OnIsSelectedChangeHandler()
        {
            if (!this.IsSelected)
            {
                // deselect all values
                foreach (var value in Values)
                {
                    if (value.IsSelected)
                    {
                        // The silent setter keeps the per-value callback from lowering the count a
                        // second time. The count is lowered here instead and ends at 0.
                        value.SetIsSelectedWithOutCallingOnIsSelectedChangeHandler(false);
                        _numberOfSelectedTagValues--;
                    }
                }
            }
            else
            {
                // when number of selected tag values is 0, means that the tag is empty
                // in such case, we would like to select all values
                if (_numberOfSelectedTagValues == 0)
                {
                    foreach (var value in Values)
                    {
                        value.SetIsSelectedWithOutCallingOnIsSelectedChangeHandler(true);
                        _numberOfSelectedTagValues++;
                    }
                }
            }

            // Reported in both directions after the values and the count are updated, so the owner
            // sees the final state.
            _selectUnselectTagHandler.Invoke(this);
        }

        #endregion OnIsSelectedChange

        #region Others

        public void SetWidthAccordingToIndex(int index)
        {
            Width = BASE_SELECTED_TAG_WIDTH * index;
        }

        internal void SortValues()
        {
            // Sorts a copy and refills the same ObservableCollection, so the instance bound to the
            // view stays in place.
            var sorted = new List<TagValueViewModel>(Values);
            sorted.Sort((x, y) =>
            {
                if (x == null || y == null)
                {
                    // A null item is ordered before a non-null one.
                    return (x != null) ? 1 : -1;
                }
                return x.DisplayName.CompareTo(y.DisplayName);
            });

            Values.Clear();
            foreach (var vm in sorted)
            {
                Values.Add(vm);
            }
            
        }
        #endregion Others
    }
}
