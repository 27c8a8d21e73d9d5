/*
 * Penalizes selected charges for consumption beyond the penalty range. InitData must run before
 * GetCost or TryGetValue return anything. It walks the billing slots and keeps a running total of
 * measured values, reset at local midnight of the billing day. For each slot it records the total
 * reached before that slot and stores the first per-step piece of the slot's value. GetCost then
 * prices that piece through every selected charge and scales it by the penalty tariff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.EnergyModule.Charges;
using FENROBEX.Data.EnergyModule.Charges.Penalties;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using TelroLor;

namespace FENROBEX.Data.EnergyModule.Charges.Penalties
{
	internal class EnergyMeasurementChargePenalize : EnergyBasePenalize
	{
		/// <summary>
		/// Subset of _billingCharges whose IDs the penalty selects; null until InitData runs with
		/// penalty data.
		/// </summary>
		protected List <EnergyCharge> _chargesToPenalize;

		/// <summary>
		/// First step piece of each slot's value, keyed by UTC timestamp.
		/// </summary>
		Dictionary<PQZDateTime,EnergyValue> _stepMap;
		/// <summary>
		/// Running total reached before each slot, keyed by UTC timestamp.
		/// </summary>
		Dictionary<PQZDateTime,double> _accumulattesTillMap;
		protected List<EnergyCharge> _billingCharges;

		internal EnergyMeasurementChargePenalize (List <EnergyCharge> billingCharge)
		{
			this._accumulattesTillMap = new Dictionary <PQZDateTime, double>();
			this._stepMap = new Dictionary <PQZDateTime, EnergyValue> ();
			this._billingCharges = billingCharge;
		}
		protected override CategoryBase GetTariffAggregation (PQZDateTime? timeUTCStamp, out string color)
		{
			// The penalty's own tariff supplies the category and the color; the timestamp is null
			// when prices are excluded.
			color = this.Penalty.PenaltyRangeData.Tariff.Color;
			return new AggregationByTariff (this.BillingID, this.Penalty.PenaltyRangeData.Tariff, timeUTCStamp, this.CurrencySymbol);
		}

		public override double GetCost (PQZDateTime timeStampUtc)
		{
			EnergyValue stepTimeGroup;
			double cost = 0;
			if (this._stepMap.TryGetValue (timeStampUtc, out stepTimeGroup))
			{
				var dateTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC (timeStampUtc).DateTime;

				// Get accumulatted between
				foreach (EnergyCharge charge in this._chargesToPenalize)
				{
					var chargeConsumption = charge as EnergyChargeConsumption;
					if (charge.Type == ChargeTypeEnum.Consumption && chargeConsumption.CalcMethod == TOU.Enums.ChargeCalcMethEnum.Steps)
					{
						var chargeConsumptionSteps = chargeConsumption as EnergyChargeConsumptionSteps;

						//Steps Calculation
						double powerTillTime = 0;
						if (!this._accumulattesTillMap.TryGetValue (timeStampUtc, out powerTillTime))
						{
							powerTillTime = 0;
						}
						int timeIndex = this.EnergyChargeData.TimeObject.GetIndex (timeStampUtc);

						// If this slot crosses the range's lower bound, step pricing starts at the
						// bound. With From at 100, a total of 90 and a slot value of 20, pricing
						// starts at 100 instead of 90.
						if (powerTillTime < (double)Penalty.PenaltyRangeData.From && powerTillTime + this.EnergyChargeData.ParameterAndValues.Values[timeIndex] >= (double)Penalty.PenaltyRangeData.From)
						{
							powerTillTime = (double)Penalty.PenaltyRangeData.From;
						}

						//Weighted value if consumption already weighted
						cost += chargeConsumptionSteps.GetCost (powerTillTime, stepTimeGroup.WeightedValue, timeStampUtc) * this.Penalty.PenaltyRangeData.Tariff.GetPrice (dateTime);
					}
					else
					{
						List<EnergyValue> values;
						if ((charge as EnergyChargeCommonCalculation).TryGetEnergyValues(timeStampUtc,out values))
						{
							// Other charges divide the piece by 10 to the POWER constant, price it
							// at their first energy value's tariff, and then apply the penalty
							// price.
							cost += (stepTimeGroup.WeightedValue / Math.Pow(10.0,EnergyCommonUtils.POWER)) * values[0].Tariff.GetPrice (dateTime)* this.Penalty.PenaltyRangeData.Tariff.GetPrice (dateTime);
						}
					}
				}
			}
			return cost;
		}

		protected override bool TryGetValue (PQZDateTime timeStampUTC, out EnergyValue value)
		{
			if (!this._stepMap.TryGetValue (timeStampUTC, out value))
			{
				return false;
			}
			return true;
		}

		internal override void InitData ()
		{
			if (this.Penalty != null)
			{
				this._chargesToPenalize = this._billingCharges.Where (x=> Penalty.SelecedChargesID.Contains (x.ID)).ToList () ;
			}

			if (this._chargesToPenalize == null || this._chargesToPenalize.Count == 0)
				return;

			int endOfMonth = this.EnergyChargeData.Billing.ConfigurationCollection.BillingDay;
			double accumulattes = 0;
			List<EnergyStepObject> steps = EnergyCommonUtils.CreateEnergySteps (new List<RangeData>(){this.Penalty.PenaltyRangeData});

			int startIndex, endIndex;
			this.EnergyChargeData.TimeObject.GetStartEndResolutionIndex(out startIndex,out endIndex);

			var timestampUTCvect = this.EnergyChargeData.TimeObject.BillingsStartPeriodTime;

			for (int timeIndex = startIndex; timeIndex < endIndex; ++timeIndex)
			{
				
				PQZDateTime timeStampUTC = this.EnergyChargeData.TimeObject.GetTime(timeIndex);

				PQZDateTime timeStampZ = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC (timeStampUTC);

				if (timeStampZ.Day == endOfMonth && timeStampZ.Hour == 0 && timeStampZ.Minute == 0)
				{
					accumulattes = 0;
				}

				// Splits this slot's value into pieces by the penalty steps, given the total so
				// far. A slot with no piece gets no map entry and so costs 0.
				List<EnergyValue> values = EnergyCommonUtils.GetEnergyValuesPerStep (timeStampUTC, this.EnergyChargeData.ParameterAndValues.Values [timeIndex], accumulattes, steps);
				if (values.Count > 0)
				{
					this._stepMap [timeStampUTC] = values.First ();
				}

				// Recorded before this slot's value is added, so GetCost sees the total that came
				// before it.
				this._accumulattesTillMap [timeStampUTC] = accumulattes;
				int idx = this.EnergyChargeData.TimeObject.GetIndex(timeStampUTC);
				accumulattes += this.EnergyChargeData.ParameterAndValues.Values [idx];
			}
			base.InitData (); 
		}

		/// <summary>
		/// Null when the charge data isn't penalty data or when its parameter data is of another
		/// kind.
		/// </summary>
		protected ChargePenaltiesConsumptionDemandData Penalty => this.PenaltyData?.PenaltyParamenterData as ChargePenaltiesConsumptionDemandData;
	}
}
