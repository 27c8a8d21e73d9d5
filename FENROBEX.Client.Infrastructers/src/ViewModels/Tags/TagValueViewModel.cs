/*
 * Wraps one configuration value and the components that share it as a selectable list item,
 * labelled with the value's string form. Selection changes that go through the normal path are
 * forwarded to a callback given by the owner, so the owner can keep its own count of selected
 * values. SetIsSelectedWithOutCallingOnIsSelectedChangeHandler lets the owner change the flag
 * without that callback firing.
 */
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.ConfigurationValues;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.Tags
{
    public class TagValueViewModel : SelectableItem
    {
        #region Properties

        public BaseValue Value
        {
            get { return _valueAndComponents.ConfigurationValue; }
        }

        public ComponentsWithSameConfigurationValue ValueAndComponents
        {
            get { return _valueAndComponents; }
        }

        #endregion Properties

        #region Fields

        private readonly Action<TagValueViewModel> _selectUnselectTagValueHandler;

        private readonly ComponentsWithSameConfigurationValue _valueAndComponents;

        #endregion Fields

        #region Public Methods

        public void SetIsSelectedWithOutCallingOnIsSelectedChangeHandler(bool value)
        {
            //---------------------------------------------------------------
            // In scenarios in which we would like to set the IsSelected value (of the tag value view model) without calls to OnIsSelectedChange()
            // e.g. when selecting/deselecting the owning tag.
            _isSelected = value;
            // Writing the field directly skips the setter, so the change notification is raised by
            // hand to keep bindings in step.
            RaisePropertyChanged(nameof(IsSelected));
            //---------------------------------------------------------------
        }

        #endregion Public Methods

        #region C'tor

        public TagValueViewModel(ComponentsWithSameConfigurationValue valueAndComponents, bool isValueSelected,
            Action<TagValueViewModel> selectUnselectTagValueHandler) :
            base(valueAndComponents.ConfigurationValue.ToString(), true, isValueSelected)
        {
            _valueAndComponents = valueAndComponents;
            _selectUnselectTagValueHandler = selectUnselectTagValueHandler;
        }

        #endregion C'tor

        #region Handlers

        protected override void OnIsSelectedChangeHandler()
        {
            // The owner reads IsSelected on the passed instance to decide whether to raise or
            // lower its count of selected values.
            _selectUnselectTagValueHandler.Invoke(this);
        }

        #endregion Handlers
    }
}
