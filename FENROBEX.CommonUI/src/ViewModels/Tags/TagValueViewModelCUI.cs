/*
 * Wraps one configuration value, together with the components that share it, as a selectable list
 * item whose display text is the value's ToString(). When the selection changes through the base
 * class, OnIsSelectedChangeHandler passes this item to the callback given to the constructor.
 * SetIsSelectedWithOutCallingOnIsSelectedChangeHandler lets an owner set the state without that
 * callback running.
 */
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using System;

namespace FENROBEX.CommonUI.ViewModels.Tags
{
    public class TagValueViewModelCUI : SelectableItem
    {
        #region Member vars

        private readonly Action<TagValueViewModelCUI> _selectUnselectTagValueHandler;
        private readonly ComponentsWithSameConfigurationValue _valueAndComponents;

        #endregion

        #region Properties

        public BaseValue Value => _valueAndComponents.ConfigurationValue;

        public ComponentsWithSameConfigurationValue ValueAndComponents => _valueAndComponents;

        #endregion

        #region Public methods

        /// <summary>
        /// Assigns the field instead of going through a property setter, so the base class's
        /// selection-change hook is not run. The notification is raised by hand so that bindings
        /// still show the new state.
        /// </summary>
        public void SetIsSelectedWithOutCallingOnIsSelectedChangeHandler(bool value)
        {
            _isSelected = value;
            RaisePropertyChanged("IsSelected");
        }

        #endregion

        #region constructor

        public TagValueViewModelCUI(ComponentsWithSameConfigurationValue valueAndComponents, bool isValueSelected, Action<TagValueViewModelCUI> selectUnselectTagValueHandler) :
            base(valueAndComponents.ConfigurationValue.ToString(), true, isValueSelected)
        {
            _valueAndComponents = valueAndComponents;
            _selectUnselectTagValueHandler = selectUnselectTagValueHandler;
        }

        #endregion

        #region Base//Prop changed

        protected override void OnIsSelectedChangeHandler()
        {
            // The owner gets this item itself, so it can read Value or ValueAndComponents to learn
            // which value was toggled.
            _selectUnselectTagValueHandler(this);
        }

        #endregion
    }
}
