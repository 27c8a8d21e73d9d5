/*
 * A component node for the parameter-selection tree. It adds a bindable IsSelected flag to the
 * base component item and passes every constructor argument to the base unchanged.
 */
using System;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Tasks.ExportDataTask;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels
{
    public class SelectParametersComponentTreeItemViewModel:ComponentTreeItemViewModelCUI
    {
        private bool _isSelected;



        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public SelectParametersComponentTreeItemViewModel(Guid guid, ServerCompositeKeyCUI serverKey,
                                                 ServerCompositeKeyCUI rootServerKey,
                                                 IEnumerable<ConfigurationParameterAndValue> configurations)
            : base(guid, serverKey, rootServerKey, configurations)        
        {

        }

        /// <summary>
        /// Builds the key from ComponentKey with a fixed 0 as the second argument, so every node of
        /// this type gives the same second value.
        /// </summary>
        public override ComponentMeasurementPoint GetComponentCompositeKey()
        {
            return new ComponentMeasurementPoint(ComponentKey, 0);
        }
    }
}
