using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.TOU;
using TelroLor;
using System;
using System.Collections.Generic;


using Item = FENROBEX.Data.TOU.Item;
using Enum = FENROBEX.Data.TOU.Enums;
using FENROBEX.Translator;
using FENROBEX.Data.TOU.Utils;

namespace FENROBEX.Data.EnergyModule.Charges
{
    /// <summary>
    /// Abstract class for required data for charge on channel -> each is one iteration of convinced channel with all tariff which is associated with it over the charge
    /// </summary>
    abstract class EnergyCharge : IEnergyCharge
    {
        internal EnergyCharge()
        {
        }

        public bool IsInitialized { get; protected set; }
        public EnergyChargeData EnergyChargeData { get; set; }

        /// <summary>
        /// Reads from and writes to EnergyChargeData, so that property must be set first or this
        /// throws.
        /// </summary>
        public EnergyMeasurementParameterAndValues ParameterAndValues
        {
            get { return EnergyChargeData.ParameterAndValues; }
            internal set { EnergyChargeData.ParameterAndValues = value; }
        }

        public virtual string Units
        {
            get
            {
                // Only standard parameters have units here. Everything else, including a missing
                // parameter, gives an empty string.
                StandardMeasurementParameter stndParameter = ParameterAndValues?.MeasurementParameter as StandardMeasurementParameter;

                if (stndParameter == null)
                {
                    return string.Empty;
                }

                return EnumHelper.Description(UnitsUtility.GetUnitsFromGroupAndPhase(stndParameter.Group, stndParameter.CalcultionBase));

            }
        }

        public string CurrencySymbol
        {
            get
            {
                string symbol = string.Empty;
                // Without a billing there is no currency, so the symbol is empty. An unknown
                // currency also leaves it empty when the lookup fails.
                if (Billing == null)
                {
                    return symbol;
                }

                CurrencyUtils.TryGetCurrencySymbol(Billing.ConfigurationCollection.Currency, out symbol);

                return symbol;
            }
        }

        protected FeederIdObject Feeder => this.EnergyChargeData.Feeder;

        protected TOUConfigurationData Billing => this.EnergyChargeData.Billing;

        /// <summary>
        /// Unlike CurrencySymbol, this does not check for a null billing.
        /// </summary>
        public Guid BillingID => Billing.TouConfigurationID;

        public Item.PlanChargeData Data => this.EnergyChargeData.Charge;

        public string Name => this.EnergyChargeData.Charge.Name;

        public int ID => this.EnergyChargeData.Charge.ID;

        public Enum.ChargeTypeEnum Type => this.EnergyChargeData.Charge.ChargeType;

        internal abstract void InitData();

        /// <summary>
        /// Function that is called to store in EnergyBase.Aggregations collection calculated Value
        /// </summary>
        /// <param name="groupingObject">object that we fill wtih energy values</param>
        /// <param name="StartTimeUTC">=utc starttime</param>
        /// <param name="EndTimeUTC">=utc endtime</param>
        /// <param name="includeTariffPrice"> True for also calculated Tariff Price that use to coculate cost</param>
        public abstract void CaculateMeasurementAggregation(ref EnergyGroupingObject groupingObject, PQZDateTime StartTimeUTC, PQZDateTime EndTimeUTC, bool includeTariffPrice);

        /// <summary>
        /// Function that is called to store in EnergyBase.Aggregations collection cost Value
        /// </summary>
        /// <param name="groupingObject">object that we fill wtih energy values</param>
        /// <param name="StartTimeUTC">=utc starttime</param>
        /// <param name="EndTimeUTC">=utc endtime</param>
        /// <param name="includeTariffPrice"> True for also calculated Tariff Price that use to coculate cost</param>
        public abstract void CaculateCostAggregation(ref EnergyGroupingObject groupingObject, PQZDateTime StartTimeUTC, PQZDateTime EndTimeUTC, bool includeTariffPrice);

        /// <summary>
        /// Gets ValueTariffCost
        /// </summary>
        /// <param name="timeStampUtc"></param>
        /// <returns></returns>
        public virtual double GetCost(PQZDateTime timeStampUtc)
        {
            // The base class reports no cost. Subclasses override this.
            return 0;
        }

        /// <summary>
        /// The factory sets EnergyChargeData only after construction, so constructors must not read
        /// the data-backed properties.
        /// </summary>
        public static class Factory
        {

            /// <summary>
            /// Create mesasurement base charge
            /// </summary>
            /// <param name="energyChargeData"></param>
            /// <returns></returns>
            public static EnergyCharge CreateMeasurementEnergyCharge(EnergyChargeData energyChargeData)
            {
                EnergyCharge charge = null;

                switch (energyChargeData.Charge.ChargeType)
                {
                    case Enum.ChargeTypeEnum.Consumption:
                        // Consumption charge data is assumed to be ChargeConsumptionData. Any
                        // other type makes the cast give null, and reading CalcMeth then throws.
                        switch ((energyChargeData.Charge.ChargeData as Item.ChargeConsumptionData).CalcMeth)
                        {
                            case Enum.ChargeCalcMethEnum.TOU:
                                charge = new EnergyChargeConsumptionTou();
                                break;
                            case Enum.ChargeCalcMethEnum.Steps:
                                charge = new EnergyChargeConsumptionSteps();
                                break;
                            default:
                                break;
                        }
                        break;
                    case Enum.ChargeTypeEnum.Demand:
                        charge = new EnergyChargeDemand();
                        break;
                    case Enum.ChargeTypeEnum.Fix:
                        charge = new EnergyChargeFix();
                        break;
                    case Enum.ChargeTypeEnum.Tax:
                    case Enum.ChargeTypeEnum.Penalties:
                    case Enum.ChargeTypeEnum.Custom:
                        return null;
                    default:
                        break;
                }

                // A consumption method or charge type that matches no case leaves charge null, and
                // this assignment then throws.
                charge.EnergyChargeData = energyChargeData;
                return charge;
            }

            /// <summary>
            /// Create prcentage base charge
            /// </summary>
            /// <param name="energyChargeData"></param>
            /// <param name="noTaxEnergyCharges"> all MeasurementCharges without Tax and Penalties</param>
            /// <returns></returns>
            public static EnergyCharge CreatePrecentageEnergyCharge(EnergyChargeData energyChargeData, List<EnergyCharge> noTaxEnergyCharges)
            {
                EnergyCharge charge = null;

                switch (energyChargeData.Charge.ChargeType)
                {
                    case Enum.ChargeTypeEnum.Tax:
                        charge = new EnergyChargeTax(noTaxEnergyCharges);
                        break;
                    case Enum.ChargeTypeEnum.Penalties:
                        charge = new EnergyChargePenalty(energyChargeData, noTaxEnergyCharges);
                        break;

                    case Enum.ChargeTypeEnum.Consumption:
                    case Enum.ChargeTypeEnum.Custom:
                    default:
                        return null;
                }


                charge.EnergyChargeData = energyChargeData;
                return charge;
            }
        }
    }
}
