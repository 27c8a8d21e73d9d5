/*
 * Represents one compliance code as a selectable item. It keeps the raw code, a translated display
 * name and a collection of related configuration view models. On a selection change it shows
 * details only while the item is selected and has configurations, then raises the change event.
 * RestoreOld resets selection to the constructor value, and ApplyNewValue copies the current
 * selection into the base class's _oldSelectedValue.
 */
using System.Collections.ObjectModel;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class ComplianceSelectableItem : PQSelectableObjectBase
    {
        private bool _initialValue;

        public ComplianceSelectableItem(string code, bool isSelected)
            : base(code, isSelected, true)
        {
            this._initialValue = isSelected;
            this.ComplianceCode = code;
            // The translation key is the template plus the code, and the code itself is used when
            // no translation exists.
            this.DisplayName = TranslationManager.Instance.TranslateOrSetDefault(FENROBEXClientGlobals.COMPLIANCE_NAME_TEMPLATE + code, code);
            this.Configurations = new ObservableCollection<ConfigurationParameterViewModel>();
        }

        public string ComplianceCode
        {
            get;
            private set;
        }

        public ObservableCollection<ConfigurationParameterViewModel> Configurations
        {
            get; set;
        }

        protected override void OnIsSelectedChangeHandler()
        {
            if (IsSelected)
            {
                // Selecting an item with an empty Configurations collection still leaves details
                // hidden.
                this.ShowDetails = this.Configurations.Count > 0;
            }
            else
            {
                this.ShowDetails = false;
            }
            this.FireEventChanged();
        }

        internal void ApplyNewValue()
        {
            this._oldSelectedValue = this._isSelected;
        }

        internal void RestoreOld()
        {
            // Setting IsSelected goes through the base property, so the selection-change handling
            // runs again.
            this.IsSelected = this._initialValue;
        }
    }
}
