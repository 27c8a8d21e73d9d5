/*
 * Wraps a penalty calculator chosen from the penalty parameter. Consumption and demand penalties
 * receive the billing's other charges, and custom penalties receive this charge's data. Cost
 * lookups, both aggregations and initialisation are all passed to that calculator. The
 * aggregations do nothing without a calculator, while GetCost and InitData call it directly, so it
 * must exist before they run.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.EnergyModule.Charges.Penalties;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using TelroLor;

namespace FENROBEX.Data.EnergyModule.Charges
{
    internal class EnergyChargePenalty : EnergyCharge
    {
        /// <summary>
        /// Leaves EnergyPenalize null, so both aggregations are no-ops for a charge built this way.
        /// </summary>
        internal EnergyChargePenalty()
        {

        }

        internal EnergyChargePenalty(EnergyChargeData energyChargeData, List<EnergyCharge> billingCharges)
        {
            // Assigned before the switch, which reads the penalty configuration.
            EnergyChargeData = energyChargeData;

            switch (PenaltyCharge.PenaltyParameter)
            {
                case ChargeTypeEnum.Consumption:
                    EnergyPenalize = new Penalties.EnergyMeasurementChargePenalize(billingCharges);
                    break;
                case ChargeTypeEnum.Demand:
                    EnergyPenalize = new Penalties.EnergyDemandPenalize(billingCharges);
                    break;
                case ChargeTypeEnum.Custom:
                    EnergyPenalize = new Penalties.EnergyCustomPenalize(energyChargeData);
                    break;
                default:
                    // Any other penalty parameter fails construction.
                    throw new NotImplementedException();
            }

            // The calculator works on this charge's data.
            EnergyPenalize.EnergyChargeData = energyChargeData;
        }

        private ChargePenaltiesData PenaltyCharge => Data.ChargeData as ChargePenaltiesData;

        internal EnergyBasePenalize EnergyPenalize { get; private set; }

        public override double GetCost(PQZDateTime timeStampUtc)
        {
            return EnergyPenalize.GetCost(timeStampUtc);
        }

        public override void CaculateCostAggregation(ref EnergyGroupingObject groupingObject, PQZDateTime startTimeUTC, PQZDateTime endTimeUTC, bool includeTariffPrice = false)
        {
            // Without a calculator the grouping object is left unchanged.
            if (EnergyPenalize != null)
            {
                EnergyPenalize.CaculateCostAggregation(ref groupingObject, startTimeUTC, endTimeUTC, includeTariffPrice);
            }
        }

        public override void CaculateMeasurementAggregation(ref EnergyGroupingObject groupingObject, PQZDateTime startTimeUTC, PQZDateTime endTimeUTC, bool includeTariffPrice = false)
        {
            if (EnergyPenalize != null)
            {
                EnergyPenalize.CaculateMeasurementAggregation(ref groupingObject, startTimeUTC, endTimeUTC, includeTariffPrice);
            }
        }

        internal override void InitData()
        {
            if (IsInitialized)
            {
                return;
            }

            // Initialises the calculator once; later calls return at the IsInitialized check.
            EnergyPenalize.InitData();
            IsInitialized = true;
        }
    }
}
