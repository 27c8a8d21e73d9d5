namespace FENROBEX.Tasks.ExportPriredorTaskUI.ViewModel
{
    using Data;
    using Data.Configurations;
    using CommonUI.ExportWizard.ViewModels;
    using CommonUI.ExportWizard.ViewModels.CommonReports;
    using CommonUI.ExportWizard.ViewModels.Pages;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;

    ///<summary>
    /// View Model for a components group.
    ///</summary>
    public class PriredorComponentsGroupViewModel : ComponentsGroupViewModel
    {

        ComponentWithFeederViewModel _componentBefore;
        ComponentWithFeederViewModel _componentAfter;

        PriredorExportReportWizardDataSource _priredorDataSource;
        /// <summary>
        /// Initializes a new instance of the <see cref="PriredorComponentsGroupViewModel"/> class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="selectedTags">The selected tags.</param>
        /// <param name="saveComponentsGroupCommand">The save components group command.</param>
        /// <param name="loadComponentsGroupCommand">The load components group command.</param>
        public PriredorComponentsGroupViewModel(SelectComponentsSelectedItemsDataSource dataSource
            , HashSet<CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroup.TagViewModel> selectedTags
            , Action<IEnumerable<CommonUI.Data.SelectedComponent>, List<ConfigurationParameterBase>, List<CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroup.TagViewModel>> saveComponentsGroupCommand
            , Action loadComponentsGroupCommand, ExportWizardDataSource wizardDataSource, bool isInEditMode = false)
            : base(dataSource, selectedTags, saveComponentsGroupCommand, loadComponentsGroupCommand)
        {
            // SourceCollection mirrors SelectedComponents so the before/after pickers can only
            // offer components that are currently selected; it is refilled whenever the selection
            // changes.
            this.SourceCollection = new ObservableCollection<ComponentWithFeederViewModel>();
            foreach (var s in this.SelectedComponents)
            {
                this.SourceCollection.Add(s);
            }

            // Null when the wizard data source is not a Priredor source; InitData then
            // dereferences it in edit mode.
            _priredorDataSource = wizardDataSource as PriredorExportReportWizardDataSource;
            InitData(isInEditMode);
        }
        void InitData(bool isInEditMode)
        {
            if (isInEditMode)
            {
                // In edit mode, restores the saved before/after picks by matching both component
                // id and feeder id. If the saved pair is no longer among the selected components,
                // the pick stays null and HasValidSelection fails until the user chooses again.
                _componentBefore = this.SourceCollection.FirstOrDefault(x => x.CompID == _priredorDataSource.BeforeComponent.Item1 && x.FeederID == _priredorDataSource.BeforeComponent.Item2);
                _componentAfter = this.SourceCollection.FirstOrDefault(x => x.CompID == _priredorDataSource.AfterComponent.Item1 && x.FeederID == _priredorDataSource.AfterComponent.Item2);
            }
        }
        /// <summary>
        /// Gets or sets the source collection.
        /// </summary>
        /// <value>
        /// The source collection.
        /// </value>
        public ObservableCollection<ComponentWithFeederViewModel> SourceCollection { get; set; }



        public ComponentWithFeederViewModel Before_Component { get { return _componentBefore; } set { _componentBefore = value; } }
        public ComponentWithFeederViewModel After_Component { get { return _componentAfter; } set { _componentAfter = value; } }
        /// <summary>
        /// Clears all components.
        /// </summary>
        protected override void ClearAllComponents()
        {
            base.ClearAllComponents();
            // Keeps the picker list in step with the base selection so no cleared component can
            // still be offered.
            this.SourceCollection.Clear();
        }

        /// <summary>
        /// Checks if selected components satisfy conditions that are needed to be able to re-evaluate select components.
        /// Summary: both the before and the after component have to be selected.
        /// </summary>
        public override bool HasValidSelection()
        {
            // Both pickers must hold a value; SaveData on the page reads CompID and FeederID from
            // each without a null check.
            if (Before_Component == null || After_Component == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Select / unselect components
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">Event parameter arguments</param>
        protected override void SelectUnselectComponentsHandler(object sender, ComponentsSelectionChangedEventArgs args)
        {
            base.SelectUnselectComponentsHandler(sender, args);

            // Rebuilt from scratch on every selection change. Before_Component and After_Component
            // are not reset here, so they can still refer to a component that is no longer in the
            // list.
            this.SourceCollection.Clear();

            foreach (var s in this.SelectedComponents)
            {
                this.SourceCollection.Add(s);
            }

        }
    }
}
