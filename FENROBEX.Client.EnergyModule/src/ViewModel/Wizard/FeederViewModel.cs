/*
 * Keeps the wizard's list of chosen feeders in step with the shared dashboard data source. Each
 * added feeder gets a row view model holding a callback to UnselectFeeder, and its key tuple of
 * root URL, component key and feeder number goes into the data source. Removing a row reverses
 * both steps.
 */
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Services;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class FeederViewModel : BaseNamedViewModel
    {
        CustomDashboardDatasource _customDashboardDatasource;
        readonly IDataService _dataService;

        public ObservableCollection<SelectedFeederViewModel> SelectedItems { get; private set; }
        public string ItemCaption { get; private set; }

        public FeederViewModel(IDataService dataService, CustomDashboardDatasource customDashboardDatasource)
            : base("")
        {          
            _customDashboardDatasource = customDashboardDatasource;
            _dataService = dataService;
            ItemCaption = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Wizard_AddEnergyWizard_SelectedFeeder", "Selected Feeder");
            SelectedItems = new ObservableCollection<SelectedFeederViewModel>();
        }

        public void SetSelectedFeeder(EnergyFeederTreeItemViewModel feeder)
        {
            SelectedItems.Add(new SelectedFeederViewModel(_dataService, feeder, UnselectFeeder));
            var selectedFeeder = new Tuple<string, Guid, uint>(feeder.ServerKey.RootURL, feeder.ComponentKey, feeder.Feeder);
            _customDashboardDatasource.SelectedFeeders.Add(selectedFeeder);
        }

        /// <summary>
        /// Builds a new tuple from the row's stored key. Tuple compares by its items, so it matches
        /// the entry SetSelectedFeeder added for the same feeder.
        /// </summary>
        void UnselectFeeder(SelectedFeederViewModel feederVM)
        {
            SelectedItems.Remove(feederVM);
            var selectedFeeder = new Tuple<string, Guid, uint>(feederVM.SelectedFeeder.Item1.RootURL, feederVM.SelectedFeeder.Item2, feederVM.SelectedFeeder.Item3);
            _customDashboardDatasource.SelectedFeeders.Remove(selectedFeeder);
        }
    }
}
