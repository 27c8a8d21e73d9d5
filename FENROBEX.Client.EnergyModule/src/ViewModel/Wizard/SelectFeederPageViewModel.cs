/*
 * Runs the wizard page where feeders are picked from a multi-select energy component tree. Each
 * tree selection change adds the chosen feeder, or a component's feeders, to the FeederViewModel
 * shown as the current workspace. That view model records them in the shared dashboard data
 * source, and the page is valid once the data source holds a non-null first feeder.
 */
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Services;
using FENROBEX.Client.EnergyModule.ViewModel.Component_tree_items;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Translator;
using System;
using System.Linq;
using System.Windows;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class SelectFeederPageViewModel : WizardPageBase
    {
        const int _numberOfAllowedFeedersInSingleEnergy = 1;

        protected readonly IEnergyController energyController;
        protected readonly IEnergyService _energyService;
        protected readonly Microsoft.Practices.Prism.Events.IEventAggregator _eventAggregator;
        protected readonly Microsoft.Practices.Prism.Logging.ILoggerFacade _logger;
        protected readonly IDataService _dataService;
        IDialogController _commonDialogController;
        CustomDashboardDatasource _customDashboardDatasource;
       
        public Infrastructers.ViewModels.ComponentsTree.TreeViewModel ComponentsTree { get; private set; }

        public Infrastructers.ViewModels.ComponentsTree.TreeItemViewModel SelectedItem { get; set; }
        public string TitleCaption { get; private set; }

        public BaseNamedViewModel CurrentWorkspace
        {
            get;private set;
        }

        public SelectFeederPageViewModel(IDataService dataService, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator, IDialogController commonDialogController, CustomDashboardDatasource ds) :
                  base(TranslationManager.Instance.TranslateOrSetDefault("Inf_AdvancedSettings_Feeders", "Feeders"))
        {
          
            TitleCaption = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Wizard_AddEnergyWizard_SelectedFeeder", "Selected Feeder");
            _dataService = dataService;
            _eventAggregator = eventAggregator;
            _commonDialogController = commonDialogController;
            _customDashboardDatasource = ds;
            InitComponentsTree();
            // CurrentWorkspace is always this FeederViewModel, and the selection handler casts it
            // back to add feeders.
            CurrentWorkspace = new FeederViewModel(_dataService, _customDashboardDatasource);
        }

        private void InitComponentsTree()
        {
            EnergyTreeItemsFactory factory = new EnergyTreeItemsFactory(_dataService, _eventAggregator);
            ComponentsTree = new EnergyTreeViewModel(_eventAggregator, _dataService, null, _commonDialogController, factory);
            ComponentsTree.SupportMultiSelection = true;
            ComponentsTree.Initialize();
            // Subscribed after Initialize, so only selections made from then on reach this page.
            ComponentsTree.SelectionChanged += ComponentsTree_SelectionChanged;          
        }

        /// <summary>
        /// Only the first selected tree item is handled, even with multi-selection enabled.
        /// </summary>
        private void ComponentsTree_SelectionChanged(object sender, SelectionChangedArgs e)
        {
            FeederViewModel feederVM = CurrentWorkspace as FeederViewModel;

            if (e.SelectedTreeItems.First() is EnergyFeederTreeItemViewModel)
            {
                EnergyFeederTreeItemViewModel selectedFeeder = e.SelectedTreeItems.First() as EnergyFeederTreeItemViewModel;
                // A feeder already in the data source, matched by root URL, component key and
                // feeder number, is ignored, so selecting it again adds no second row.
                if (_customDashboardDatasource.SelectedFeeders.Any(x => x.Item1 == selectedFeeder.ServerKey.RootURL && x.Item2 == selectedFeeder.ComponentKey && x.Item3 == selectedFeeder.Feeder))
                    return;
                feederVM.SetSelectedFeeder(selectedFeeder);
            }

            else if (e.SelectedTreeItems.First() is EnergyComponentTreeItemViewModel)
            {
                var selectedComponent = e.SelectedTreeItems.First() as EnergyComponentTreeItemViewModel;

                // For this configuration, a feeder item is built from the component's own server
                // keys, component key and feeder value, and is added directly.
                if (selectedComponent.IsOneNetworkFeederConfiguration)
                {
                    EnergyFeederTreeItemViewModel selectedFeeder = new EnergyFeederTreeItemViewModel(selectedComponent.RootServerKey, selectedComponent.ParentServerKey,selectedComponent.ComponentKey, 0, selectedComponent.Feeder);
                    feederVM.SetSelectedFeeder(selectedFeeder);
                }

                else
                {
                    // Otherwise each child feeder not yet in the data source is added, so
                    // selecting a component picks all its remaining feeders at once.
                    foreach (TreeItemViewModel item in selectedComponent.Children)
                    {
                        EnergyFeederTreeItemViewModel feeder = item as EnergyFeederTreeItemViewModel;
                        if (!_customDashboardDatasource.SelectedFeeders.Any(x => x.Item1 == feeder.ServerKey.RootURL && x.Item2 == feeder.ComponentKey && x.Item3 == feeder.Feeder))
                            feederVM.SetSelectedFeeder(feeder);
                    }
                }
            }          
        }

        /// <summary>
        /// True only when the data source exists, holds at least one feeder, and its first entry is
        /// non-null. An empty list or a missing data source makes the page invalid.
        /// </summary>
        public override bool IsValid()
        {
            return _customDashboardDatasource != null &&
                   _customDashboardDatasource.SelectedFeeders.Count() > 0 &&
                   _customDashboardDatasource.SelectedFeeders.First() != null;
        }
    }
}
