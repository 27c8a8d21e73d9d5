/*
 * Represents one chosen feeder as a row. Its display name joins the component's virtual name and
 * the feeder's name with " - ". It keeps the feeder's server key, component key and feeder number,
 * and its unselect command hands the row to the removal callback supplied by its owner.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.ViewModels;
using System;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class SelectedFeederViewModel : BaseNamedViewModel
    {
        IDataService _dataService;

        public SelectedFeederViewModel(IDataService dataService, EnergyFeederTreeItemViewModel feeder, Action<SelectedFeederViewModel> removeFeeder) :
            base("")
        {
            _dataService = dataService;
            DisplayName = GetName(feeder);
            // The full ServerCompositeKey is kept so the owner can rebuild its root-URL key when
            // removing this row.
            SelectedFeeder = new Tuple<ServerCompositeKey, Guid, uint>(feeder.ServerKey, feeder.ComponentKey, feeder.Feeder);

            UnselectGroupItemCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(() => removeFeeder.Invoke(this));         
        }

        string GetName(EnergyFeederTreeItemViewModel feeder)
        {
            return _dataService.GetServer(feeder.ServerKey).GetDirectComponent(feeder.ComponentKey).GetVirtualName() + " - " + feeder.DisplayName;
        }

        public Tuple<ServerCompositeKey, Guid, uint> SelectedFeeder { get; private set; }

        public Microsoft.Practices.Prism.Commands.DelegateCommand UnselectGroupItemCommand { get; private set; }
    }


}
