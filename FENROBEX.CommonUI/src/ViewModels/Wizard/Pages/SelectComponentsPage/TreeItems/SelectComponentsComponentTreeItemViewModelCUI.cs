/*
 * Base for component items in the selection wizard's tree. It holds the shared selection data
 * source, plus selected and enabled flags that subclasses expose through the abstract IsSelected
 * and IsEnabled. It offers a change-notifying tooltip and reads UnitType from the configuration
 * parameters during construction. Its quiet setters write the flags directly and raise
 * notifications without running a subclass's IsSelected setter logic.
 */
using System.Collections.Generic;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data;
using System.Windows;
using System.Windows.Controls;
using System;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Tasks.ExportDataTask;

namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems
{
    public abstract class SelectComponentsComponentTreeItemViewModelCUI : ComponentTreeItemViewModelCUI
    {
        private readonly IWizardDialogController _wizardDialogController;
        /// <summary>
        /// Protected so subclasses can query and update the selection; the feeder subclass also
        /// declares its own private field with this name.
        /// </summary>
        protected readonly SelectComponentsSelectedItemsDataSource _selectedComponentsDataSource;

        /// <summary>
        /// Set to true in the constructor and read by subclass IsEnabled implementations.
        /// </summary>
        protected bool _isEnabled;
        protected bool _isSelected;

        private string _tooltip;

        public abstract bool IsSelected { get; set; }

        public abstract bool IsEnabled { get; set; }

        public string ComponentToolTip
        {
            get
            {
                return _tooltip;
            }
            set
            {
                _tooltip = value;
                RaisePropertyChanged("ComponentToolTip");
            }
        }

        /// <summary>
        /// A plain flag. Unlike ComponentToolTip, changing it raises no property-changed
        /// notification.
        /// </summary>
        private bool _doDisableDueNoFeeders = false;
        public virtual bool DoDisableDueNoFeeders
        {
            get
            {
                return _doDisableDueNoFeeders;
            }
            set
            {
                _doDisableDueNoFeeders = value;
            }
        }

        public SelectComponentsSelectedItemsDataSource SelectedComponentsDataSource => _selectedComponentsDataSource;

        public SelectComponentsComponentTreeItemViewModelCUI(Guid guid, ServerCompositeKeyCUI serverKey, ServerCompositeKeyCUI rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations, IWizardDialogController wizardDialogController, SelectComponentsSelectedItemsDataSource selectedComponentsDataSource)
            : base(guid, serverKey, rootServerKey, configurations)
        {
            _wizardDialogController = wizardDialogController;
            _selectedComponentsDataSource = selectedComponentsDataSource;
            _isEnabled = true;

            // Null configurations, as the feeder items pass, leave UnitType null.
            if(configurations != null)
            {
                foreach (var configParameter in configurations)
                {
                    // A parameter that is not a StandardConfiguration, such as a tag, is skipped.
                    // If UnitType appears more than once, the last string value wins.
                    if ((configParameter.ConfigurationParameter as StandardConfiguration)?.ParameterEnum == StandardConfigurationEnum.STD_UNIT_TYPE)
                    {
                        FENROBEXValue<string> unitType = configParameter.ConfigurationValue as FENROBEXValue<string>;
                        if (unitType != null)
                        {
                            UnitType = unitType.Value;
                        }
                    }
                }
            }       
        }

        public string UnitType { get; set; }

        /// <summary>
        /// Writes the field directly, so none of a subclass's IsSelected setter work, such as data
        /// source updates, happens. It is virtual so the feeder item can add those updates.
        /// </summary>
        public virtual void SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(bool value)
        {
            this._isSelected = value;
            RaisePropertyChanged("IsSelected");
        }

        /// <summary>
        /// Enabled is set to the opposite of the new selected value.
        /// </summary>
        public void SetIsSelectedWithoutRaiseTagIsCheckedChangedEventAndDisableIt(bool value)
        {
            this._isEnabled = !value;
            this._isSelected = value;
            RaisePropertyChanged("IsSelected");
            RaisePropertyChanged("IsEnabled");
        }
    }
}
