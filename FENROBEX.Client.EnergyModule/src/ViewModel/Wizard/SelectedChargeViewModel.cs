/*
 * Wraps a plan charge as a selected-list entry named after it; unselecting passes the original
 * charge object to the owner's removal callback, and ChargeID keeps its ID.
 */
using FENROBEX.Data.TOU.Item;
using System;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class SelectedChargeViewModel : SelectedGroupItemViewModel
    {
        private PlanChargeData _chargeData = null;
        public int ChargeID { get; private set; }

        public SelectedChargeViewModel(PlanChargeData chargeData, Action<PlanChargeData> removeCharge) : base(chargeData.Name)
        {
            _chargeData = chargeData;
            UnselectGroupItemCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(() => removeCharge(_chargeData));
            ChargeID = chargeData.ID;
        }
    }
}
