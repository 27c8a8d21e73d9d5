/*
 * Base for consumption charges that exposes the charge's consumption configuration and its
 * calculation method. InitData only marks the charge ready, because derived classes fill the value
 * map.
 */
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using FENROBEX.Data.EnergyModule.Enums;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using TelroLor;

namespace FENROBEX.Data.EnergyModule.Charges
{
    internal abstract class EnergyChargeConsumption : EnergyChargeCommonCalculation
    {
        public EnergyChargeConsumption()
        {

        }

        public ChargeCalcMethEnum CalcMethod => ConsumptionCharge.CalcMeth;

        protected ChargeConsumptionData ConsumptionCharge => Data.ChargeData as ChargeConsumptionData;

        internal override void InitData()
        {
            IsInitialized = true;
        }
    }
}
