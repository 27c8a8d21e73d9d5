/*
 * A single-feeder component leaf of the selection tree, whose checked state lives in the shared
 * data source under the component key plus feeder ID. Setting IsSelected sends a one-item
 * add/remove request to the data source. It then trims the selection when the data source reports
 * its maximum, and restores a selected, disabled state while a selected parent tag owns the item.
 * A component with no feeders is built disabled with a translated tooltip.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using System.Collections.Generic;
using FENROBEX.Data.Configurations;
using FENROBEX.Translator;



namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems
{
    public class SelectComponentsSingleFeederComponentTreeItemViewModelCUI : SelectComponentsComponentTreeItemViewModelCUI
    {
        public uint FeederID { get; set; }
        /// <summary>
        /// Assigned only by the constructor when a feeder exists; GetComponentCompositeKey builds a
        /// fresh key instead of returning this one.
        /// </summary>
        public ComponentMeasurementPoint ComponentCompositeKey { get; set; }


        #region is selected

        /// <summary>
        /// checks global flag DoComponentsSelectionInTagsMode and user click flag
        /// </summary>
        public override bool IsSelected
        {
            // Outside tags mode the item counts as selected only if it was clicked and its key is
            // still in the data source's selection. Example: clicked true, but another page
            // removed the key, gives false. In tags mode only the local flag counts.
            get
            {
                if (!_selectedComponentsDataSource.DoComponentsSelectionInTagsMode)
                {
                    bool compositeKeyResult = _selectedComponentsDataSource.IsComponentInSelection(ComponentCompositeKey);
                    return (_isSelected && compositeKeyResult);
                }
                return _isSelected;
            }

            set
            {
                // The local flag is updated before the data source is told, so anything reacting
                // to the request reads the new state. Source ComponentTreeItem means server nodes'
                // handlers do not skip it.
                _isSelected = value;

                List<SelectedComponent> singleElementList = new List<SelectedComponent>();
                SelectedComponent addOrRemoveSingleComp = new SelectedComponent(
                    this.ParentServerKey, this.RootServerKey,
                    this.ComponentKey, this.DisplayName, FeederID, UnitType, _isSelected);
                // Attaching the tree item lets GetSelectrdComponetsTreeItems return it later when
                // the selection is trimmed.
                addOrRemoveSingleComp.TreeItem = this;
                singleElementList.Add(addOrRemoveSingleComp);
                _selectedComponentsDataSource.SelectUnselectComponents(singleElementList, SelectComponentsSourceType.ComponentTreeItem);


                // Only when selecting: climbs to the tree root, then hands the root and the
                // currently selected tree items to TreeItemsUtils.UnselectAllFeedersExceptOne.
                if (_selectedComponentsDataSource.IsMaxNumberOfComponentsSelected() && value == true)
                {
                    TreeItemViewModelCUI r = this;
                    while (r.Parent != null)
                    {
                        r = r.Parent;
                    }
                    List<TreeItemViewModelCUI> getCurrentlySelectedComponetsTreeItems =
                        _selectedComponentsDataSource.GetSelectrdComponetsTreeItems();
                    TreeItemsUtils.UnselectAllFeedersExceptOne(r, getCurrentlySelectedComponetsTreeItems);
                }



                SelectComponentsTagTreeItemViewModelCUI parentTagCUI = Parent as SelectComponentsTagTreeItemViewModelCUI;

                bool compositeKeyResult = _selectedComponentsDataSource.IsComponentInSelection(ComponentCompositeKey);
                // Checked after the request, so it sees the updated selection. If a selected
                // parent tag still owns an item that is not in the selection, the item is put back
                // as !value and disabled; for an unselect (value false) that re-selects it.
                if (parentTagCUI != null
                    && parentTagCUI.IsSelected
                    && !compositeKeyResult)
                {
                    SetIsSelectedWithoutRaiseTagIsCheckedChangedEventAndDisableIt(!value);
                }
                else
                {
                    RaisePropertyChanged("IsSelected");

                }
            }
        }



        /// <summary>
        /// Raises the change before notifying the data source, and, unlike the setter, attaches no
        /// tree item and skips the maximum and parent-tag checks.
        /// </summary>
        internal void Unselect()
        {
            _isSelected = false;
            RaisePropertyChanged("IsSelected");


            List<SelectedComponent> singleElementList = new List<SelectedComponent>();
            SelectedComponent addOrRemoveSingleComp = new SelectedComponent(
                this.ParentServerKey, this.RootServerKey,
                this.ComponentKey, this.DisplayName, FeederID, UnitType, _isSelected);
            singleElementList.Add(addOrRemoveSingleComp);
            _selectedComponentsDataSource.SelectUnselectComponents(singleElementList, SelectComponentsSourceType.ComponentTreeItem);
        }

        #endregion is selected

        #region set is enabled

        /// <summary>
        /// The no-feeder flag forces false whatever was stored; the setter raises no change
        /// notification.
        /// </summary>
        public override bool IsEnabled
        {
            get { return _isEnabled && !DoDisableDueNoFeeders; }
            set
            {
                _isEnabled = value;
            }
        }



        private bool _doDisableDueNoFeeders;
        public override bool DoDisableDueNoFeeders
        {
            get { return _doDisableDueNoFeeders; }
            set
            {
                _doDisableDueNoFeeders = value;
                if (_doDisableDueNoFeeders)
                {
                    // Falls back to the given English text when the translation key is not found.
                    ComponentToolTip = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_NoFeederFound", "No feeder found, cannot select component");
                }
                else
                {
                    ComponentToolTip = "";
                }
                RaisePropertyChanged(nameof(DoDisableDueNoFeeders));
            }
        }




        #endregion set is enabled


        #region init

        public SelectComponentsSingleFeederComponentTreeItemViewModelCUI(System.Guid guid, ServerCompositeKeyCUI serverKey,
                ServerCompositeKeyCUI rootServerKey,
                IEnumerable<ConfigurationParameterAndValue> configurations,
                IWizardDialogController wizardDialogController,
                SelectComponentsSelectedItemsDataSource selectedComponentsDataSource,
                uint feederID,
                bool isNoFeederFound = false)
            : base(guid, serverKey, rootServerKey, configurations, wizardDialogController, selectedComponentsDataSource)
        {
            // With no feeder, the feederID argument is ignored, FeederID stays 0,
            // ComponentCompositeKey stays unassigned and the item starts disabled.
            if (isNoFeederFound == false)
            {
                FeederID = feederID;
                ComponentCompositeKey = new ComponentMeasurementPoint(guid, FeederID);
            }
            else
            {
                DoDisableDueNoFeeders = true;
            }
        }

        #endregion init


        public override ComponentMeasurementPoint GetComponentCompositeKey()
        {
            ComponentMeasurementPoint compositeKey = new ComponentMeasurementPoint(ComponentKey, FeederID);
            return compositeKey;
        }
    }
}
