/*
 * Shows a list-of-strings configuration value as a set of checkable compliance items and writes
 * the checked set back as the parameter's value. The constructor fills a hash set from the current
 * value and builds one ComplianceSelectableItem per optional value, using the first string of that
 * option as its code. It also subscribes to each item's selection change. The handler adds or
 * removes the item's DisplayName in that set and replaces Value with a new list container typed
 * NAV_X_X_STRING.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class ComplianceConfigurationParameterViewModel : ConfigurationParameterViewModel
    {
        HashSet<string> _values;
        public ComplianceConfigurationParameterViewModel(IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false) : base(paramValue, shouldChangedBeIgnored, false)
        {
            this.ComplianceValues = new ObservableCollection<SelectableItem>();
            // When the current value is not a string-list container, the set starts empty, so no
            // item is preselected.
            _values = this.Value is FENROBEXValue<ListValuesContainer<String>> ? new HashSet<string>((this.Value as FENROBEXValue<ListValuesContainer<String>>).Value) : new HashSet<string>();
            foreach (var value in OptionalValues)
            {
                var container = new List<string>((value as FENROBEXValue<ListValuesContainer<String>>).Value);
                // An item starts selected only if its code is already in the current value.
                ComplianceSelectableItem item = new ComplianceSelectableItem(container[0], _values.Contains(container[0]));
                item.SelectionChanged += OnSelectionChanged;
                this.ComplianceValues.Add(item);
            }
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            var item = sender as ComplianceSelectableItem;
            if(item != null)
            {
                if (item.IsSelected)
                {
                    _values.Add(item.DisplayName);
                }
                else
                {
                    _values.Remove(item.DisplayName);
                }
                // Value is replaced with a new container each time, so its list order follows the
                // hash set's enumeration order, not the order of ComplianceValues.
                var obValue = new ListValuesContainer<String>(_values);
                this.Value = new FENROBEXValue<ListValuesContainer<string>>(obValue, FENROBEXType.NAV_X_X_STRING);
            }
        }

        public ObservableCollection<SelectableItem> ComplianceValues
        {
            get; set;
        }
    }

}
