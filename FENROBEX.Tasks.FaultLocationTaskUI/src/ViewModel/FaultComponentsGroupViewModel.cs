/*
 * View model for choosing two measurement points, S and R, from the components picked on a wizard
 * selection page, storing each choice in a shared FaultDataContainer. The constructor copies the
 * current selection into SourceCollection and preselects the component whose ID and feeder match
 * each point already held in the container. The S_Source and R_Source setters copy the chosen
 * component's CompID and FeederID into the container. Each selection change rebuilds the list and
 * drops any choice that is no longer selected, and the page counts as valid only when both points
 * are set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroup;
using FENROBEX.Data.Configurations;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;

namespace FENROBEX.Tasks.FaultLocationTaskUI.ViewModel
{
    public class FaultComponentsGroupViewModel : ComponentsGroupViewModel
    {
        private FaultDataContainer _container;
        public FaultComponentsGroupViewModel(SelectComponentsSelectedItemsDataSource dataSource, HashSet<TagViewModel> selectedTags, Action<IEnumerable<SelectedComponent>, List<ConfigurationParameterBase>, List<TagViewModel>> saveComponentsGroupCommand, Action loadComponentsGroupCommand, FaultDataContainer container)
            : base(dataSource, selectedTags, saveComponentsGroupCommand, loadComponentsGroupCommand)
        {
            _container = container;
            SourceCollection = new ObservableCollection<ComponentWithFeederViewModel>();
            ComponentWithFeederViewModel mSource = null;
            ComponentWithFeederViewModel rSource = null;
            foreach (var c in SelectedComponents)
            {
                SourceCollection.Add(c);
                // A match needs both the component ID and the feeder to agree. If several
                // components match, the last one in SelectedComponents wins; if none match, the
                // point stays null.
                if (c.CompCompositeKey.SelectedCompID == container.SourceMeasurementPoint.ID && c.CompCompositeKey.FeederID == container.SourceMeasurementPoint.Feeder)
                {
                    mSource = c;
                }

                if (c.CompCompositeKey.SelectedCompID == container.RMeasurementPoint.ID && c.CompCompositeKey.FeederID == container.RMeasurementPoint.Feeder)
                {
                    rSource = c;
                }
            }
            // The backing fields are assigned directly rather than through the setters, so
            // building the view model never writes back to the container.
            _componentR_Source = rSource;
            _componentS_Source = mSource;
        }

        public ObservableCollection<ComponentWithFeederViewModel> SourceCollection { get; set; }

        private ComponentWithFeederViewModel _componentS_Source;
        public ComponentWithFeederViewModel S_Source
        {
            get { return _componentS_Source; }
            set 
            { 
                _componentS_Source = value;
                // A null value only clears the choice here. The container keeps the last ID and
                // feeder that were written to it.
                if (value != null)
                {
                    _container.SourceMeasurementPoint.ID = value.CompID;
                    _container.SourceMeasurementPoint.Feeder = value.FeederID;
                }
            }
        }

        private ComponentWithFeederViewModel _componentR_Source;
        public ComponentWithFeederViewModel R_Source
        {
            get { return _componentR_Source; }
            set 
            { 
                _componentR_Source = value;
                if (value != null)
                {
                    _container.RMeasurementPoint.ID = value.CompID;
                    _container.RMeasurementPoint.Feeder = value.FeederID;
                }
            }
        }

        protected override void ClearAllComponents()
        {
            // The base call runs first, then the local list and both choices are reset. Going
            // through the setters with null leaves the container's points untouched.
            base.ClearAllComponents();
            SourceCollection.Clear();
            S_Source = null;
            R_Source = null;
        }

        protected override void SelectUnselectComponentsHandler(object sender, ComponentsSelectionChangedEventArgs args)
        {
            base.SelectUnselectComponentsHandler(sender, args);
            // Rebuilt from the current selection on every change. A chosen S_Source or R_Source
            // that has just been deselected is cleared here.
            SourceCollection.Clear();
            foreach (var c in SelectedComponents)
            {
                SourceCollection.Add(c);
            }
            if (S_Source != null && !IsSelected(S_Source))
            {
                S_Source = null;
            }
            if (R_Source != null && !IsSelected(R_Source))
            {
                R_Source = null;
            }
        }

        /// <summary>
        /// Matches on SelectedCompID and FeederID together, so the same component under a different
        /// feeder counts as not selected.
        /// </summary>
        private bool IsSelected(ComponentWithFeederViewModel source)
        {
            foreach (var c in SelectedComponents)
            {
                if (c.CompCompositeKey.SelectedCompID == source.CompCompositeKey.SelectedCompID && c.CompCompositeKey.FeederID == source.CompCompositeKey.FeederID)
                {
                    return true;
                }
            }
            return false;
        }

        public override bool HasValidSelection()
        {
            // Nothing stops S and R from being the same component; only their presence is checked.
            return S_Source != null && R_Source != null;
        }
    }
}
