/*
 * A component node for the parameter-selection tree. It adds a bindable selection flag and an
 * error flag that reports when the component was built with no parameters. The hasParameters value
 * comes from the caller, which is SelectParametersTreeItemFactory in this module, and it is fixed
 * at construction.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;
using FENROBEX.Client.Investigation.Controllers;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectParametersComponentTreeItemViewModel : ComponentTreeItemViewModel
    {
        private readonly IInvestigationDialogController _investigationDialogController;
        private readonly IEventAggregator _eventAggregator;
        private bool _isSelected;
        private bool _hasParameters;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                // Raising the notification lets a bound check box or highlight follow changes made
                // in code, not only those made by the user.
                RaisePropertyChanged("IsSelected");
            }
        }

        public bool ShowErrorMessage
        {
            get
            {
                // This is the inverse of the constructor flag. A component with no channel, feeder
                // or custom parameters for the chart gets false from the factory, so this returns
                // true.
                return !_hasParameters;
            }
        }

        public SelectParametersComponentTreeItemViewModel(Guid compID,
                                    ServerCompositeKey serverKey,
                                    ServerCompositeKey rootServerKey,
                                    IEnumerable<ConfigurationParameterAndValue> configurations,
                                    IDataService dataservice,
                                    IInvestigationDialogController investigationDialogController,
                                    IEventAggregator eventAggregator, 
                                    bool hasParameters) :
            base(compID, serverKey, rootServerKey, configurations, dataservice)
        {
            _investigationDialogController = investigationDialogController;
            _eventAggregator = eventAggregator;
            // The flag never changes afterwards, and ShowErrorMessage has no setter, so no change
            // notification is ever raised for it.
            _hasParameters = hasParameters;
        }
    }
}
