/*
 * Builds fixed-charge values. Every slot between billing start and billing end gets one
 * EnergyValue of 1 with the charge's tariff. Each value is weighted by 1 / MEASUREMENT_TIME_UNITS
 * for the Day unit, or divided further by the billing period's day count for the Month unit. Units
 * returns the translated label that matches the unit.
 */
using System.Collections.Generic;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;
using TelroLor;

namespace FENROBEX.Data.EnergyModule.Charges
{
    internal class EnergyChargeFix : EnergyChargeCommonCalculation
    {
        internal EnergyChargeFix()
        {

        }

        private ChargeFixData FixChargeData => Data.ChargeData as ChargeFixData;

        internal override void InitData()
        {
            if (IsInitialized)
            {
                return;
            }

            EnergyChargeData.TimeObject.GetStartEndResolutionIndex(out int startIndex, out int endIndex, EnergyChargeData.TimeObject.BillingsStartPeriodTime, EnergyChargeData.TimeObject.BillingsEndPeriodTime);
            PQZDateTime billingStartTimeUTC = EnergyChargeData.TimeObject.BillingsStartPeriodTime;
            for (int i = startIndex; i < endIndex; i++)
            {
                PQZDateTime dateTimeStampUTC = EnergyChargeData.TimeObject.GetTime(i);
                // Stays 1 for any unit other than Day or Month.
                double resValue = 1;
                PQZDateTime localTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(dateTimeStampUTC);

                switch (FixChargeData.Unit)
                {
                    case ChargeFixUnitsEnum.Day:
                        // Day unit: each slot weighs 1 / MEASUREMENT_TIME_UNITS.
                        resValue = 1.0 / EnergyTimeUtils.MEASUREMENT_TIME_UNITS;
                        break;
                    case ChargeFixUnitsEnum.Month:
                        // Month unit: the weight is shared over every day of the billing period
                        // that contains the slot. For example, 30 days gives 1 / (30 ×
                        // MEASUREMENT_TIME_UNITS) per slot.
                        int numberOfDays = EnergyTimeUtils.GetNumberOfDaysInBillingPeriod(localTime, Billing.ConfigurationCollection.BillingDay);
                        resValue = 1.0 / (EnergyTimeUtils.MEASUREMENT_TIME_UNITS * numberOfDays);
                        break;
                }
                EnergyValue fixValue = new EnergyValue(dateTimeStampUTC, 1, resValue, FixChargeData.Tariff);
                fixValue.PowerOfValue = 0;
                _energyValuesMap.Add(new List<EnergyValue>() { fixValue });
            }

            base.InitData();
        }

        public override string Units
        {
            get
            {
                // Stays empty for any unit other than Day or Month.
                string units = string.Empty;
                switch (FixChargeData.Unit)
                {
                    case ChargeFixUnitsEnum.Day:
                        units = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_DataDuration_Days", "Days");
                        break;
                    case ChargeFixUnitsEnum.Month:
                        units = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_DataDuration_Month", "Months");
                        break;
                }
                return units;
            }
        }
    }
}
