/*
 * Models one feeder of a component as a checkable leaf in the component-selection tree, identified
 * by the component Guid plus the feeder number. Every change of its checked state builds a
 * one-item SelectedComponent list and hands it to the shared
 * SelectComponentsSelectedItemsDataSource, then asks a multi-feeder parent to recompute its own
 * checked state from its feeders. The IsSelected setter does the most: it also reacts when the
 * data source reports its maximum reached, handles a checked parent tag item, and pushes state to
 * the parent and grandparent through SetTreeStateAccordingToFeeder. The remaining setters are
 * narrower variants that leave out some of those steps.
 */
using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.Translator;
using FENROBEX.Data.Tasks.ExportDataTask;

namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems
{
    public class SelectComponentsComponentFeederTreeItemViewModelCUI : SelectComponentsComponentTreeItemViewModelCUI
    {
        /// <summary>
        /// Component Guid shared by every feeder of the same component; together with FeederID it
        /// forms this item's selection key.
        /// </summary>
        private Guid _compID;
        /// <summary>
        /// Parent key copied into every SelectedComponent the setters build.
        /// </summary>
        private ServerCompositeKeyCUI _parentServerKey;
        /// <summary>
        /// Holds the same instance the base constructor stores in its protected field of this name,
        /// so reads here and in the base class see one data source.
        /// </summary>
        private SelectComponentsSelectedItemsDataSource _selectedComponentsDataSource;

        public uint FeederID { get; private set; }
        /// <summary>
        /// Set once in the constructor to (component Guid, feeder number); the data source is
        /// queried with it to learn whether this feeder is actually in the selection.
        /// </summary>
        public FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint ComponentCompositeKey { get; private set; }

        public void Unselect()
        {
            try
            {
                _isSelected = false;
                RaisePropertyChanged("IsSelected");
                List<SelectedComponent> selectedComponents = new List<SelectedComponent>();
                SelectedComponent selectedComponent = new SelectedComponent(this.ParentServerKey, RootServerKey, ComponentKey, DisplayName, FeederID, UnitType, _isSelected);
                selectedComponents.Add(selectedComponent);
                _selectedComponentsDataSource.SelectUnselectComponents(selectedComponents, SelectComponentsSourceType.ComponentTreeItem);
                SelectComponentsMultiFeedersComponentTreeItemViewModelCUI multiFeederComponent = Parent as SelectComponentsMultiFeedersComponentTreeItemViewModelCUI;
                if (multiFeederComponent != null)
                {
                    multiFeederComponent.SetIsSelectedWithoutRaisedEventAccordingToFeeders();
                }
            }
            catch (Exception)
            {
            }
        }

        public override bool IsSelected
        {
            get
            {

                // Outside tag mode the flag alone is not enough: if the data source no longer
                // holds this (Guid, feeder) pair, the getter reports false even while _isSelected
                // is true. In tag mode only the flag counts.
                if (!_selectedComponentsDataSource.DoComponentsSelectionInTagsMode)
                {
                    bool isInSelectionOriginal = _selectedComponentsDataSource.IsComponentInSelection(ComponentCompositeKey);
                    return _isSelected && isInSelectionOriginal;
                }
                return _isSelected;

            }
            set
            {
                _isSelected = value;
                List<SelectedComponent> selectedComponents = new List<SelectedComponent>();
                // The entry's name joins the parent component's name, a space and the feeder name,
                // so "Pump" and "Feeder 2" give "Pump Feeder 2".
                SelectedComponent selectedComponent = new SelectedComponent(this._parentServerKey, RootServerKey, _compID, (ParentCompDisplayName + " ") + DisplayName, FeederID, UnitType, this._isSelected);
                selectedComponents.Add(selectedComponent);
                // The back-link is set before SelectUnselectComponents runs, so the data source
                // receives the entry already tied to this item.
                selectedComponent.TreeItem = this;
                _selectedComponentsDataSource.SelectUnselectComponents(selectedComponents, SelectComponentsSourceType.ComponentTreeItem);

                // Runs only when checking and the data source reports its maximum reached. The
                // loop climbs Parent links to the item with no parent, so the whole tree and the
                // list of currently selected tree items are passed to
                // TreeItemsUtils.UnselectAllFeedersExceptOne.
                if (_selectedComponentsDataSource.IsMaxNumberOfComponentsSelected() && value == true)
                {
                    TreeItemViewModelCUI curr = this;
                    while (curr.Parent != null)
                    {
                        curr = curr.Parent;
                    }

                    List<TreeItemViewModelCUI> selected = _selectedComponentsDataSource.GetSelectrdComponetsTreeItems();
                    TreeItemsUtils.UnselectAllFeedersExceptOne(curr, selected);
                }

                SelectComponentsTagTreeItemViewModelCUI parentTag = Parent as SelectComponentsTagTreeItemViewModelCUI;
                bool isInSelectionOriginal = _selectedComponentsDataSource.IsComponentInSelection(ComponentCompositeKey);

                // Under a checked tag item, a feeder missing from the data source's selection is
                // set to the opposite of value and enabled only if value is true. For example,
                // unchecking it (value false) leaves it checked and disabled. In every other case
                // only the IsSelected change is raised.
                if (parentTag != null && parentTag.IsSelected && !isInSelectionOriginal)
                {
                    this.SetIsSelectedWithoutRaiseTagIsCheckedChangedEventAndDisableIt(!value);
                }
                else
                {
                    RaisePropertyChanged("IsSelected");
                }

                // The parent recomputes its checked state from its feeders before
                // SetTreeStateAccordingToFeeder pushes state further up to the parent and
                // grandparent.
                SelectComponentsMultiFeedersComponentTreeItemViewModelCUI multiFeederComponent = Parent as SelectComponentsMultiFeedersComponentTreeItemViewModelCUI;
                if (multiFeederComponent != null)
                {
                    multiFeederComponent.SetIsSelectedWithoutRaisedEventAccordingToFeeders();
                }
                SetTreeStateAccordingToFeeder();

            }
        }

        public override bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }

        }

        public string ParentCompDisplayName { get; set; }

        /// <summary>
        /// The base receives null configurations and a null wizard controller, so the base loop
        /// that reads UnitType is skipped. The display name is the translated STD_FEEDER text,
        /// falling back to "Feeder", plus the number: feeder 3 gives "Feeder 3". The multi-feeder
        /// parent overwrites it after construction.
        /// </summary>
        public SelectComponentsComponentFeederTreeItemViewModelCUI(
            ServerCompositeKeyCUI parentServerKey,
            ServerCompositeKeyCUI rootServerKey,
            SelectComponentsSelectedItemsDataSource selectedComponentsDataSource,
            string compDisplayName,
            Guid compID,
            uint feederID)
            : base(compID, parentServerKey, rootServerKey, null, null, selectedComponentsDataSource)
        {
            this._parentServerKey = parentServerKey;
            this.RootServerKey = rootServerKey;
            _selectedComponentsDataSource = selectedComponentsDataSource;
            this.FeederID = feederID;
            _compID = compID;
            DisplayName = TranslationManager.Instance.TranslateOrSetDefault("STD_FEEDER", "Feeder") + " " + feederID;
            ParentCompDisplayName = compDisplayName;
            ComponentCompositeKey = new FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint(compID, feederID);
            IsEnabled = true;
        }

        /// <summary>
        /// Updates the data source and the multi-feeder parent, but leaves out the limit check, the
        /// tag handling and SetTreeStateAccordingToFeeder that the IsSelected setter performs.
        /// </summary>
        public override void SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(bool value)
        {
            this._isSelected = value;
            List<SelectedComponent> selectedComponents = new List<SelectedComponent>();
            SelectedComponent selectedComponent = new SelectedComponent(this._parentServerKey, RootServerKey, _compID, (ParentCompDisplayName + " ") + DisplayName, FeederID, UnitType, this._isSelected);
            selectedComponents.Add(selectedComponent);
            _selectedComponentsDataSource.SelectUnselectComponents(selectedComponents, SelectComponentsSourceType.ComponentTreeItem);
            SelectComponentsMultiFeedersComponentTreeItemViewModelCUI multiFeederComponent = Parent as SelectComponentsMultiFeedersComponentTreeItemViewModelCUI;
            if (multiFeederComponent != null)
            {
                multiFeederComponent.SetIsSelectedWithoutRaisedEventAccordingToFeeders();
            }
            RaisePropertyChanged("IsSelected");
        }

        /// <summary>
        /// Updates the data source but does not touch the parent. The multi-feeder parent uses this
        /// while unchecking its children, so no child calls back into the parent in the middle of
        /// that loop.
        /// </summary>
        public void SetIsSelectedWithoutRaiseComponentIsCheckedWithoutCheckParentChangedEvent(bool value)
        {
            this._isSelected = value;
            List<SelectedComponent> selectedComponents = new List<SelectedComponent>();
            SelectedComponent selectedComponent = new SelectedComponent(this._parentServerKey, RootServerKey, _compID, (ParentCompDisplayName + " ") + DisplayName, FeederID, UnitType, this._isSelected);
            selectedComponents.Add(selectedComponent);
            _selectedComponentsDataSource.SelectUnselectComponents(selectedComponents, SelectComponentsSourceType.ComponentTreeItem);
            RaisePropertyChanged("IsSelected");
        }

        /// <summary>
        /// Parent must be non-null. The foreach casts each sibling to the feeder type, so any other
        /// kind of child raises InvalidCastException, while null children are skipped.
        /// </summary>
        public void SetTreeStateAccordingToFeeder()
        {
            bool newValue = true;

            foreach (SelectComponentsComponentFeederTreeItemViewModelCUI feeder in Parent.Children)
            {
                if (feeder != null && feeder.IsSelected == true)
                {
                    newValue = true;
                }
            }

            SelectComponentsMultiFeedersComponentTreeItemViewModelCUI parent = Parent as SelectComponentsMultiFeedersComponentTreeItemViewModelCUI;
            if (parent != null)
            {
                parent.SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(newValue);
                SelectComponentsMultiFeedersComponentTreeItemViewModelCUI grandparent = parent.Parent as SelectComponentsMultiFeedersComponentTreeItemViewModelCUI;
                if (grandparent != null)
                {
                    grandparent.SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(newValue);
                }
            }

            // If no feeder under the parent, this one included, is checked afterwards, the parent
            // and grandparent multi-feeder items take this feeder's flag. For example, unchecking
            // the last checked feeder sets both to false.
            bool doChangeAllTaggedParentForce = false;
            foreach (SelectComponentsComponentFeederTreeItemViewModelCUI feeder in Parent.Children)
            {
                if (feeder != null && feeder.IsSelected == true)
                {
                    doChangeAllTaggedParentForce = true;
                    break;
                }
            }
            
            if (!doChangeAllTaggedParentForce && parent != null)
            {
                parent.SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(this._isSelected);
                SelectComponentsMultiFeedersComponentTreeItemViewModelCUI grandparent = parent.Parent as SelectComponentsMultiFeedersComponentTreeItemViewModelCUI;
                if (grandparent != null)
                {
                    grandparent.SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(this._isSelected);
                }
            }
        }


        /// <summary>
        /// Enabled is always the opposite of selected: true gives a checked, disabled item, and
        /// false gives an unchecked, enabled one.
        /// </summary>
        public void SetIsSelectedWithoutRaiseTagIsCheckedChangedEventAndDisableIt(bool value)
        {
            this._isEnabled = !value;
            this._isSelected = value;
            RaisePropertyChanged("IsSelected");
            RaisePropertyChanged("IsEnabled");
        }
        /// <summary>
        /// Builds a new key from the same two values held in ComponentCompositeKey.
        /// </summary>
        public override FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint GetComponentCompositeKey()
        {
            return new FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint(this._compID, this.FeederID);
        }
    }
}
