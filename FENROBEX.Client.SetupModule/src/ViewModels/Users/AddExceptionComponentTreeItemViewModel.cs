/*
 * Tree node for one component in the add-exception tree whose check box reports its state over the
 * Prism event aggregator. Setting IsSelected publishes a ComponentIsCheckedChangedEvent with one
 * (component key, checked) pair. AddExceptionServerTreeItemViewModel receives that event and adds
 * or removes the key in its SelectedComponents set. When the server node rebuilds its tree, it
 * restores checked boxes through SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent, so
 * restoring the state does not publish again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    internal class AddExceptionComponentTreeItemViewModel : ComponentTreeItemViewModel
    {
        private readonly ISetupDialogController _setupDialogController;
        private readonly IEventAggregator _eventAggregator;
        private bool _isSelected;

        #region Properties

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // The event takes a list of pairs; here the list holds exactly this component's
                // key and new value.
                List<Tuple<Guid, bool>> lst = new List<Tuple<Guid, bool>>() { new Tuple<Guid, bool>(ComponentKey, _isSelected) };
                ComponentIsCheckedChangedEventArgsBase args = new PermissionsAddExceptionComponentIsCheckedChangedEventArgs(ParentServerKey, RootServerKey, lst);
                // Publishing happens on every assignment, even when the value is unchanged.
                _eventAggregator.GetEvent<ComponentIsCheckedChangedEvent>().Publish(args);
                RaisePropertyChanged("IsSelected");                                       
            }
        }

        #endregion
        public AddExceptionComponentTreeItemViewModel(
            Guid guid,
            ServerCompositeKey serverKey,
            ServerCompositeKey rootServerKey,
            IEnumerable<ConfigurationParameterAndValue> configurations,
            IDataService dataservice,
            ISetupDialogController setupDialogController,
            IEventAggregator eventAggregator)
            : base(guid, serverKey, rootServerKey, configurations, dataservice)
        {
            _setupDialogController = setupDialogController;
            _eventAggregator = eventAggregator;
        }
        /// <summary>
        /// Updates only the bound check box. No event is published, so subscribers' selection sets
        /// stay as they are.
        /// </summary>
        public void SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(bool value)
        {
            _isSelected = value;
            RaisePropertyChanged("IsSelected");
        }
    }
}
