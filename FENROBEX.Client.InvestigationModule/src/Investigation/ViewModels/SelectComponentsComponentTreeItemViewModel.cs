/*
 * Represents one component as a checkable item in a component selection tree and keeps its check
 * state in step with a shared SelectedComponentsDataSource. Checking or unchecking through
 * IsSelected or SetIsSelectedCommand pushes a one-item change into the data source, which raises
 * ComponentsSelectionChanged, and then recomputes the parent tag item's check state. The data
 * source can instead call SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent to mark the item
 * without feeding the change back. Whether the item can change at all depends on its database
 * status, its own enabled flag and the data source's disabled set.
 */
using System;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Configurations;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Investigation.Controllers;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class SelectComponentsComponentTreeItemViewModel : ComponentTreeItemViewModel
    {
        private readonly IInvestigationDialogController _investigationDialogController;
        private readonly IEventAggregator _eventAggregator;
        private readonly SelectedComponentsDataSource _selectedComponentsDataSource;
        private bool _isSelected;
        private bool _isEnabled = true;

        /// <summary>
        /// Read once in the constructor, so components the data source disables later are not
        /// picked up by an item that already exists.
        /// </summary>
        private bool _isComponentInDisabledList = false;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Writes to a disabled item are dropped silently: the data source is not updated
                // and no property change is raised.
                if (!IsEnabled)
                {
                    return;
                }

                _isSelected = value;

                // Builds a one-entry batch keyed by root server URL and component guid. The data
                // source adds or removes that pair and tags the raised event with
                // ComponentTreeItem as its source.
                List<Tuple<string, Guid, bool>> newCompsConfig = new List<Tuple<string, Guid, bool>>() { new Tuple<string, Guid, bool>(this.RootServerKey.RootURL, this.ComponentKey, _isSelected) };
                _selectedComponentsDataSource.SelectUnselectComponents(newCompsConfig, Wizard.SelectComponentsSourceType.ComponentTreeItem); // this will raise the selection changed event

                this.RaisePropertyChanged("IsSelected");

                // Runs after the data source and bindings are updated, so this item's new
                // IsSelected value counts in the parent's check.
                MarkParentAsSelectedIfNeeded();
            }
        }

        private void MarkParentAsSelectedIfNeeded()
        {
            try
            {
                if (this.Parent != null && this.Parent is Wizard.SelectComponentsTagTreeItemViewModel && this.Parent.Children != null)
                {
                    Wizard.SelectComponentsTagTreeItemViewModel parentTag = this.Parent as Wizard.SelectComponentsTagTreeItemViewModel;

                    // All is true only if every child is a component item and is selected, so a
                    // non-component child keeps the tag unchecked. For example, with three
                    // component children and two selected, this check fails, the next one matches,
                    // and the tag is unchecked.
                    if (this.Parent.Children.All(x => (x as SelectComponentsComponentTreeItemViewModel) != null && (x as SelectComponentsComponentTreeItemViewModel).IsSelected))
                    {
                        // The flag is set on the tag immediately before each IsSelected assignment
                        // made from here.
                        parentTag.DoNotUpdateChildsOnSelection = true;
                        parentTag.IsSelected = true;
                    }

                    if (this.Parent.Children.Any(x => (x as SelectComponentsComponentTreeItemViewModel) != null && !(x as SelectComponentsComponentTreeItemViewModel).IsSelected))
                    {
                        parentTag.DoNotUpdateChildsOnSelection = true;
                        parentTag.IsSelected = false;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so the data-source update and the
                // property change made earlier in the setter still stand.
                UILoggerUtils.LogException(e, false);
            }
        }

        public bool IsEnabled
        {
            get
            {
                // All three conditions must hold. Setting IsEnabled to true cannot enable a
                // component that is not Approved or that is in the disabled list.
                return this.ComponentDBStatus == DataBaseStatus.Approved && _isEnabled && !_isComponentInDisabledList;
            }
            set
            {
                _isEnabled = value;
                this.RaisePropertyChanged("IsEnabled");
            }
        }

        public DelegateCommand SetIsSelectedCommand { get; private set; }

        public SelectComponentsComponentTreeItemViewModel(Guid guid, ServerCompositeKey serverKey, ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations, IDataService dataservice, IInvestigationDialogController investigationDialogController, IEventAggregator eventAggregator, SelectedComponentsDataSource selectedComponentsDataSource)
            : base(guid, serverKey, rootServerKey, configurations, dataservice)
        {
            this._investigationDialogController = investigationDialogController;
            this._eventAggregator = eventAggregator;
            this._selectedComponentsDataSource = selectedComponentsDataSource;
            
            this._isComponentInDisabledList = this._selectedComponentsDataSource.IsComponentDisabled(guid);
            // The command's can-execute uses IsEnabled, and executing it flips IsSelected through
            // the guarded setter.
            this.SetIsSelectedCommand = new DelegateCommand(this.SetIsSelectedCommandHandler, this.SetIsSelectedCommandCommandHandler);
        }

        /// <summary>
        /// Changes only the local flag and bindings. The data source is not updated, no selection
        /// event is raised, and the parent tag is not recomputed.
        /// </summary>
        public void SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(bool value)
        {
            this._isSelected = value;
            this.RaisePropertyChanged("IsSelected");
        }

        private bool SetIsSelectedCommandCommandHandler()
        {
            return this.IsEnabled;
        }

        private void SetIsSelectedCommandHandler()
        {
            IsSelected = !IsSelected;
        }

        public int MaxNumberOfAllowedComponents
        {
            get
            {
                // The security service is resolved on every read. If no service is returned, the
                // limit is 0.
                IServiceLocator locator = ServiceLocator.Current;
                ISecurityService securityServer = locator.GetInstance<ISecurityService>();
                if (securityServer != null)
                {
                    return securityServer.GetMaxNumOfAllowedComponentsInInvestigation();
                }
                return 0;
            }
        }
    }
}
