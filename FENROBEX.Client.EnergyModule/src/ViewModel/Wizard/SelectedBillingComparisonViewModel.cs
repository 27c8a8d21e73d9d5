/*
 * Builds the removable list entry for one billing comparison between two (TOU configuration, plan
 * charge) pairs. Each non-null pair becomes a key in BillingComparisonData made of the
 * configuration's ID and calendar name plus the charge ID. The display name joins the pairs'
 * names, and the unselect command hands the whole entry back to the owner's removal callback.
 */
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Item;
using System;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class SelectedBillingComparisonViewModel : SelectedGroupItemViewModel
    {        
        public System.Tuple<TOUConfigurationData, PlanChargeData> ChargeToCompareData { get; private set; }

        public System.Tuple<TOUConfigurationData, PlanChargeData> BillingChargeData { get; private set; }

        public BillingComparisonData BillingComparisonData { get; private set; }

        /// <summary>
        /// An empty name goes to the base, and DisplayName is set at the end of the constructor
        /// instead.
        /// </summary>
        public SelectedBillingComparisonViewModel(System.Tuple<TOUConfigurationData, PlanChargeData> chargeToCompare, System.Tuple<TOUConfigurationData, PlanChargeData> billingChargeToCompare, Action<SelectedBillingComparisonViewModel> removeComparison) : base("")
        {
            BillingChargeData = billingChargeToCompare;            
            BillingComparisonData = new BillingComparisonData();

            if (chargeToCompare != null)
            {
                // For example, configuration ID G with calendar "Weekday" and charge ID 7 gives
                // ((G, "Weekday"), 7).
                BillingComparisonData.Charge = new Tuple<Tuple<Guid, string>, int>(new Tuple<Guid, string>(chargeToCompare.Item1.TouConfigurationID, chargeToCompare.Item1.ConfigurationCollection.CalendarName), chargeToCompare.Item2.ID);
            }

            if (billingChargeToCompare != null)
            {
                BillingComparisonData.CompareToCharge = new Tuple<Tuple<Guid, string>, int>(new Tuple<Guid, string>(billingChargeToCompare.Item1.TouConfigurationID, billingChargeToCompare.Item1.ConfigurationCollection.CalendarName), billingChargeToCompare.Item2.ID);
            }
            // The entry passes itself to the callback, so the owner identifies the comparison by
            // this instance.
            UnselectGroupItemCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(() => removeComparison(this));

            // With a second pair the name reads "(A: X , B: Y)"; without one it reads "(A: X)".
            if (billingChargeToCompare != null)
            {
                DisplayName = "(" + chargeToCompare.Item1.Name + ": " + chargeToCompare.Item2.Name + " , " + billingChargeToCompare.Item1.Name + ": " + billingChargeToCompare.Item2.Name + ")";
            }
            else
            {
                DisplayName = "(" + chargeToCompare.Item1.Name + ": " + chargeToCompare.Item2.Name + ")";
            }
        }
    }
}
