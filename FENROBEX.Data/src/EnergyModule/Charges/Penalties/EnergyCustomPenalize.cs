/*
 * Penalty charge whose per-slot cost comes from a custom penalty formula. The constructor
 * precomputes a cost map and a value map from the parameter's values, both keyed by UTC timestamp.
 * The overrides only look timestamps up and return 0 or false when a timestamp is absent.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.EnergyModule.Charges.Penalties;
using FENROBEX.Data.EnergyModule.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.TOU.Item;
using TelroLor;

namespace FENROBEX.Data.EnergyModule.Charges.Penalties
{
	internal class EnergyCustomPenalize : EnergyBasePenalize
	{
		/// <summary>
		/// Both maps are filled once by CreateCostPerTime; a repeated timestamp keeps its last
		/// entry.
		/// </summary>
		private Dictionary<PQZDateTime, double> _costPerTime = new Dictionary<PQZDateTime, double>();
		private Dictionary<PQZDateTime, EnergyValue> _valuePerTime = new Dictionary<PQZDateTime, EnergyValue>();

		internal EnergyCustomPenalize (EnergyChargeData energyChargeData)
		{
			this.EnergyChargeData = energyChargeData;
			this.CreateCostPerTime ();
		}

		private ChargePenaltiesCustomData Penalty => this.PenaltyData.PenaltyParamenterData as ChargePenaltiesCustomData;

		private void CreateCostPerTime ()
		{
			int endOfMonth = this.EnergyChargeData.Billing.ConfigurationCollection.BillingDay;
			double accumulatedPowerAveragePF = 0;

			NetworkFeederMeasurementParameter param = this.EnergyChargeData.ParameterAndValues.MeasurementParameter as NetworkFeederMeasurementParameter;

			// Any other parameter type leaves both maps empty, so every slot costs 0 and has no
			// value.
			if (param == null)
				return;
			
			//Power factor parameter is different
			List<PQZDateTime> utcTimes = null;
			List<double> loadValues = new List<double> ();

			//Power factor is different
			bool isPowerFactor = false;
			// Power-factor values are copied and paired with the parameter's own timestamps. Other
			// groups use the values list as it is, with the billing time vector. Values are
			// indexed by position, so there must be at least as many values as timestamps.
			if (param.Group == Group.PF) {
				foreach (double power in this.EnergyChargeData.ParameterAndValues.Values)
				{
					loadValues.Add (power);
				}
				utcTimes = this.EnergyChargeData.ParameterAndValues.TimeUTCVector;
				isPowerFactor = true;
			} else {
				loadValues = this.EnergyChargeData.ParameterAndValues.Values;
				utcTimes = this.EnergyChargeData.TimeObject.GetBillingTimeVector();
			}
       

			for (int idx = 0; idx < utcTimes.Count; ++idx) {
				
				PQZDateTime timeStampUTC = utcTimes [idx];
				PQZDateTime timeStampZ = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC (timeStampUTC);

				// The running sum restarts at local midnight of the billing day, for example at
				// 00:00 on the 15th when BillingDay is 15. For power factor it restarts on every
				// sample, so the formula always receives 0.
				if ((timeStampZ.Day == endOfMonth && timeStampZ.Hour == 0 && timeStampZ.Minute == 0) || isPowerFactor)
				{
					accumulatedPowerAveragePF = 0;
				}

				double powerFactor = loadValues [idx];
				if (isPowerFactor) {
					// The formula receives 1 - |PF|; for example, -0.92 becomes 0.08.
					powerFactor = 1 - Math.Abs (loadValues [idx]);
				}

				//IF cost per time is setted in powerfactor will change due to averagepower will have to be recalculated 
				this._costPerTime [timeStampUTC] = this.Penalty.CalculatePenalty (new Tuple<System.DateTime,double> (timeStampZ.DateTime, powerFactor), accumulatedPowerAveragePF);
				this._valuePerTime [timeStampUTC] = new EnergyValue (timeStampUTC, loadValues [idx],1);

				// The sum is added after the cost, so each slot's formula sees only the earlier
				// samples.
				accumulatedPowerAveragePF += loadValues [idx];
			}
		}

		protected override CategoryBase GetTariffAggregation (PQZDateTime? timeUTCStamp, out string color)
		{
			color = string.Empty;
			// The tariff pivot groups everything under one blank tariff with no color.
			return new AggregationByTariff (this.BillingID, new TariffData (),null, this.CurrencySymbol);
		}

		protected override bool TryGetValue (PQZDateTime timeStampUTC, out EnergyValue value)
		{
			value = null;
			if (this._valuePerTime.TryGetValue (timeStampUTC, out value))
			{
				return true;
			}
			return false;
		}

		public override double GetCost (PQZDateTime timeStampUtc)
		{
			double cost;
			if (!_costPerTime.TryGetValue(timeStampUtc, out cost))
			{
				cost = 0;
			}
			return cost;
		}
	}
}
