using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    /// <summary>
    /// Server node for the add-exception tree. SelectedComponents collects what the user checks and
    /// outlives tree rebuilds. It is used to re-check items when the simple or tag hierarchy is
    /// rebuilt.
    /// </summary>
    internal class AddExceptionServerTreeItemViewModel : ServerTreeItemViewModel
    {
        private readonly ISetupDialogController _setupDialogController;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Components in this sequence are left out of the tree. When it is null, both build
        /// methods add no components at all, only remote servers.
        /// </summary>
        private IEnumerable<Guid> _initilaSelectedComponents;

        #region Properties

        public HashSet<Guid> SelectedComponents { get; private set; }
       
        #endregion

        public AddExceptionServerTreeItemViewModel(
            TreeViewModel treeView,
            ServerCompositeKey serverKey,
            ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
            ConnectionState connectionState,
            bool supportRemoteServerHierarchy,
            ISetupDialogController setupDialogcontroller,
            IDataService dataservice,
            IEventAggregator eventAgrigator,
            ITreeItemFactory treeItemFactory,
            IEnumerable<Guid> initilaSelectedComponents,
            ServerCompositeKey? rootServerKey = null,
            ServerCompositeKey? parentServerKey = null)
            : base(
                treeView,
                serverKey,
                configurationParameterAndValueContainer,
                connectionState,
                supportRemoteServerHierarchy,
                dataservice,
                treeItemFactory,
                rootServerKey,
                parentServerKey)
        {
            _eventAggregator = eventAgrigator;
            _setupDialogController = setupDialogcontroller;
            // Starts empty. It is filled only by checkbox events, never from the constructor
            // arguments.
            SelectedComponents = new HashSet<Guid>();
            _initilaSelectedComponents = initilaSelectedComponents;
            // The handler filters only by args type. Every server node therefore receives checks
            // from every add-exception component node on this aggregator, including nodes under
            // other servers.
            _eventAggregator.GetEvent<ComponentIsCheckedChangedEvent>().Subscribe(OnComponentIsCheckedChangedEvent);
        }

        protected override void CreateSimpleTreeHierarchy(HashSet<Guid> filteredComponents=null)
        {
            _serverVisualState = ServerTreeViewItemVisualState.Simple;
            ClearCachedItems();
            AddRemoteServersToTree();

            // Rebuilding recreates the component nodes, so checked state survives only through
            // SelectedComponents.
            foreach (var component in _dataService.GetServer(ServerKey).GetAllComponents())
            {
                //the component will be added to tree if a collection of the initialized seleceted components of the current Add New Group/Modify Group page was submited, the component belongs to the conection 
                //but the component isn't exist in the collection

                if (_initilaSelectedComponents != null && !_initilaSelectedComponents.Contains(component.ID))
                {
                    ComponentTreeItemViewModel componentTreeItemViewModel = CreateComponent(component.ID
                                                                                , component.ParentServerKey
                                                                                , component.GetParameterAndValueContainer().GetAllConfigurationsParameterAndValues());
                    //will check the select check box if the component exist in the collection of already selected components that come from the parent page "Add New Group/Modify Group"
                    if (this.SelectedComponents.Contains(component.ID))
                    {
                        var treeItemViewModel = componentTreeItemViewModel as AddExceptionComponentTreeItemViewModel;
                        if (treeItemViewModel != null)
                        {
                            //when the check box is selected,  an event will be published automaticaly to collect this component in permission in a parent form
                            //to prevent this behavior, we add new property to AddExceptionComponentTreeItemViewModel-SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent to make check box selected
                            treeItemViewModel.SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(true);
                        }
                    }
                    AddComponentToServerInSimpleHierarchyMode(componentTreeItemViewModel); 

                }

            }
        }
        /// <summary>
        /// Same filtering and re-checking as the simple hierarchy, but the nodes come from
        /// CreateComponentTreeItemViewModel and are placed by tag.
        /// </summary>
        protected override void CreateTreeInTagHierarchyMode()
        {
            _serverVisualState = ServerTreeViewItemVisualState.Tag;
            ClearCachedItems();
            // With no tag selected, the method returns before remote servers are added, so the tag
            // view stays empty. The simple view always adds remote servers.
            if (_selectedTagsValuesAndComponents == null || _selectedTagsValuesAndComponents.Count() == 0)
                return;
            AddRemoteServersToTree();

            foreach (var component in _dataService.GetServer(ServerKey).GetAllComponents())
            {
                if (_initilaSelectedComponents != null && !_initilaSelectedComponents.Contains(component.ID))
                {
                    ComponentTreeItemViewModel componentTreeItemViewModel = CreateComponentTreeItemViewModel(component);
                    //will check the select check box if the component exist in the collection of already selected components that come from the parent page "Add New Group/Modify Group"
                    if (this.SelectedComponents.Contains(component.ID))
                    {
                        var treeItemViewModel = componentTreeItemViewModel as AddExceptionComponentTreeItemViewModel;
                        if (treeItemViewModel != null)
                        {
                            //when the check box is selected,  an event will be published automaticaly to collect this component in permission in a parent form
                            //to prevent this behavior, we add new property to AddExceptionComponentTreeItemViewModel-SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent to make check box selected
                            treeItemViewModel.SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(true);
                        }
                    }
                    AddComponentToServerInTagHierarchyMode(componentTreeItemViewModel);
                }
            }
        }
        private void OnComponentIsCheckedChangedEvent(ComponentIsCheckedChangedEventArgsBase args)
        {
            // Only checks from add-exception component nodes change the selection.
            if (!(args is PermissionsAddExceptionComponentIsCheckedChangedEventArgs))
                return;

            // Tuples are applied in order, so a later entry for the same ID wins. Adding an
            // existing ID or removing an absent one has no effect.
            foreach (var item in args.ComponentsIDsWithValues)
            {
                //Tuple contains ComponentIsChecked ID(Item1) and Value(Item2)
                if (item.Item2)//Item 2 rapresents the value if the component is Checked or Unchecked
                {
                    this.SelectedComponents.Add(item.Item1);
                }
                else
                {
                    this.SelectedComponents.Remove(item.Item1);
                }
            }   
        }        
    }
}
