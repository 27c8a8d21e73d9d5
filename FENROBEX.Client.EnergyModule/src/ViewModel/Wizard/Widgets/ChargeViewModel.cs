/*
 * Pairs one billing (a TOU configuration Guid and name) with one of its charges, named "billing:
 * charge" for display. The ID-and-name constructor leaves Charge null until SetCharge resolves it
 * from a loaded configuration. SetCharge looks the charge up again by its stored ID, moving it to
 * another billing when needed.
 */
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.TOU.Item;
using System;
using FENROBEX.Data.TOU;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard.Widgets
{
    public class ChargeViewModel : BaseNamedViewModel
    {
        public ChargeViewModel(Tuple<Guid, string> billing, Tuple<int, string> charge) : base(billing.Item2 + ": " +charge.Item2) 
        {
            Billing = billing;
            ChargeIdAndName = charge;
        }

        public ChargeViewModel(Tuple<Guid, string> billing, PlanChargeData charge) : base(billing.Item2 + ": " + charge.Name)
        {
            Billing = billing;
            Charge = charge;
            ChargeIdAndName = new Tuple<int, string>(charge.ID, charge.Name);
        }

        public Tuple<Guid, string> Billing { get; private set; }
        public PlanChargeData Charge { get;  private set; }
        public Tuple<int, string> ChargeIdAndName { get; private set; }

        /// <summary>
        /// A null configuration clears Charge and keeps Billing and ChargeIdAndName.
        /// </summary>
        internal void SetCharge(TOUConfigurationData tou)
        {
            if (tou == null)
            {
                Charge = null;
                return;
            }

            // Both branches look up the same charge ID. For example, charge 5 under billing A,
            // given billing B, ends with Billing set to B's Guid and name and Charge set to B's
            // charge with ID 5, or null if B's GetChargeByID returns none. The display name given
            // to the base class is not changed.
            if (tou.TouConfigurationID == this.Billing.Item1)
            {
                Charge = tou.ChargeCollection.GetChargeByID(ChargeIdAndName.Item1);
            }
            else
            {
                Billing = new Tuple<Guid, string>(tou.TouConfigurationID, tou.Name);
                Charge = tou.ChargeCollection.GetChargeByID(ChargeIdAndName.Item1);
            }
        }

      
    }
}
