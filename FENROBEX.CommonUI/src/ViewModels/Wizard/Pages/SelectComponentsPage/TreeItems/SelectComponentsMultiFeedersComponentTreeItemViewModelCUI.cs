/*
 * Represents a component that has several feeders; its constructor creates one feeder child item
 * per feeder ID in the electrical feeder map. Checking this item checks each feeder through the
 * feeder's full IsSelected setter. Unchecking uses the feeder's quiet path, which updates the data
 * source without calling back into this item. Feeders report changes upward through
 * SetIsSelectedWithoutRaisedEventAccordingToFeeders, which marks this item checked when any feeder
 * is checked and then asks a multi-feeder parent to do the same.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems
{
    public class SelectComponentsMultiFeedersComponentTreeItemViewModelCUI : SelectComponentsComponentTreeItemViewModelCUI
    {
        public override bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;

                if (_isSelected)
                {
                    // Each child's setter calls back into
                    // SetIsSelectedWithoutRaisedEventAccordingToFeeders here, which may rewrite
                    // _isSelected. Because the loop reads the field on every pass, a callback that
                    // sets it false changes what later children receive.
                    foreach (var child in this.Children)
                    {
                        SelectComponentsComponentFeederTreeItemViewModelCUI f = child as SelectComponentsComponentFeederTreeItemViewModelCUI;
                        if (f != null)
                        {
                            f.IsSelected = _isSelected;
                        }
                    }
                }
                else
                {
                    // The quiet child setter keeps the children from recomputing this item while
                    // the loop is still running.
                    foreach (var child in this.Children)
                    {
                        SelectComponentsComponentFeederTreeItemViewModelCUI f = child as SelectComponentsComponentFeederTreeItemViewModelCUI;
                        if (f != null)
                        {
                            f.SetIsSelectedWithoutRaiseComponentIsCheckedWithoutCheckParentChangedEvent(_isSelected);
                        }
                    }
                }
                RaisePropertyChanged("IsSelected");
            }
        }

        public override bool IsEnabled
        {
            get
            {
                // The getter returns false in tag mode when _isEnabled is false, and whenever the
                // data source reports IsSelectionLimited; otherwise it returns true. The setter
                // only stores the flag and raises no notification.
                bool inTagMode = _selectedComponentsDataSource.DoComponentsSelectionInTagsMode;
                if (inTagMode && (_isEnabled == false || inTagMode == false))
                {
                    return false;
                }
                if (_selectedComponentsDataSource != null && _selectedComponentsDataSource.IsSelectionLimited)
                {
                    return false;
                }
                return true;
            }
            set
            {
                _isEnabled = value;
            }
        }

        public SelectComponentsMultiFeedersComponentTreeItemViewModelCUI(Guid guid, ServerCompositeKeyCUI serverKey, 
            ServerCompositeKeyCUI rootServerKey, IEnumerable<FENROBEX.Data.Configurations.ConfigurationParameterAndValue> configurations, 
            IWizardDialogController wizardDialogController, SelectComponentsSelectedItemsDataSource selectedComponentsDataSource, 
            SimpleElectricalFeederMap map)
            : base(guid, serverKey, rootServerKey, configurations, wizardDialogController, selectedComponentsDataSource)
        {
            CreateChildrenHierarchyFromMap(map);
        }

        /// <summary>
        /// The key pairs this component's key with feeder number 0.
        /// </summary>
        public override FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint GetComponentCompositeKey()
        {
            return new FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint(this.ComponentKey, 0);
        }

        /// <summary>
        /// The foreach casts each child, so a child of another type raises InvalidCastException;
        /// null children are skipped. The result is a new list.
        /// </summary>
        public List<SelectComponentsComponentFeederTreeItemViewModelCUI> GetAllFeedersLeaves()
        {
            List<SelectComponentsComponentFeederTreeItemViewModelCUI> l = new List<SelectComponentsComponentFeederTreeItemViewModelCUI>();

            foreach (SelectComponentsComponentFeederTreeItemViewModelCUI feeder in Children)
            {
                if (feeder != null)
                {
                    l.Add(feeder);
                }
            }
            return l;
        }

        /// <summary>
        /// Marks this item checked if at least one feeder reads as checked. For example, feeders
        /// reading [false, true] give true, and [false, false] give false. The same recomputation
        /// then runs on a multi-feeder parent, if there is one.
        /// </summary>
        public void SetIsSelectedWithoutRaisedEventAccordingToFeeders()
        {
            bool newValue = false;
            foreach (SelectComponentsComponentFeederTreeItemViewModelCUI feeder in Children)
            {
                if (feeder != null && feeder.IsSelected == true)
                {
                    newValue = true;
                }
            }
            this.SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(newValue);

            SelectComponentsMultiFeedersComponentTreeItemViewModelCUI parent = this.Parent as SelectComponentsMultiFeedersComponentTreeItemViewModelCUI;
            if (parent != null)
            {
                parent.SetIsSelectedWithoutRaisedEventAccordingToFeeders();
            }
        }

        /// <summary>
        /// Children follow the order of map.GetFeedersIDs(). Each child gets this item's display
        /// name as its parent name, this item's ParentServerKey and ComponentKey, and its feeder
        /// number. If the map has no name for a feeder, its number is used: feeder 7 becomes "7",
        /// replacing the translated name the child constructor set.
        /// </summary>
        private void CreateChildrenHierarchyFromMap(SimpleElectricalFeederMap map)
        {
            foreach (uint feederID in map.GetFeedersIDs())
            {
                var header = this.DisplayName;

                SelectComponentsComponentFeederTreeItemViewModelCUI componentFeeder = new SelectComponentsComponentFeederTreeItemViewModelCUI(ParentServerKey, RootServerKey, _selectedComponentsDataSource, header, ComponentKey, feederID);
                string name = String.Empty;
                if (!map.TryGetFeederName(feederID, out name))
                {
                    name = feederID.ToString();
                }
                componentFeeder.Parent = this;
                componentFeeder.DisplayName = name;                    
                Children.Add(componentFeeder);
            }
        }
    }
}
