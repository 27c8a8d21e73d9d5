/*
 * Penalty on demand. InitData selects the charges the penalty lists and makes sure each
 * common-calculation charge is initialized. It then walks the billing slots and keeps the charge
 * values whose running total falls in a step of the penalty range. GetCost and TryGetValue read
 * the kept values per UTC timestamp. This InitData replaces the parent's, so the parent's step
 * maps stay empty.
 */
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.TOU.Item;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.EnergyModule.Utils;

namespace FENROBEX.Data.EnergyModule.Charges.Penalties
{
	internal class EnergyDemandPenalize : EnergyMeasurementChargePenalize
	{
		/// <summary>
		/// Per UTC slot, the values that matched a penalty step, appended from each selected charge
		/// in turn.
		/// </summary>
		Dictionary<PQZDateTime, List<EnergyValue>> _valuesMap = new Dictionary <PQZDateTime, List<EnergyValue>>();

		internal EnergyDemandPenalize (List<EnergyCharge> billingCharge) :
			base(billingCharge)
		{

		}

		internal override void InitData ()
		{
			if (this.Penalty != null)
			{
				// With no penalty data, _chargesToPenalize stays as it was, and if it was never
				// set the check below returns.
				this._chargesToPenalize = this._billingCharges.Where (x => Penalty.SelecedChargesID.Contains (x.ID)).ToList ();
			}

			if (this._chargesToPenalize == null || this._chargesToPenalize.Count == 0)
				return;

			int endOfMonth = this.EnergyChargeData.Billing.ConfigurationCollection.BillingDay;
			List<EnergyValue> values = null;
			List<EnergyStepObject> steps = EnergyCommonUtils.CreateEnergySteps (new List<RangeData>(){this.Penalty.PenaltyRangeData});

			int startIndex, endIndex;
			this.EnergyChargeData.TimeObject.GetStartEndResolutionIndex(out startIndex,out endIndex);

			foreach (EnergyCharge charge in this._chargesToPenalize)
			{
				// Charges of other kinds are skipped.
				if (charge is EnergyChargeCommonCalculation)
				{
					var calculationChargeCommon = charge as EnergyChargeCommonCalculation;

					if (!calculationChargeCommon.IsInitialized)
					{
						calculationChargeCommon.InitData ();
					}

					// The running total starts over for each charge, and again at local midnight
					// of the billing day.
					double accumulatedPower = 0;
					var timestampUTCvect = this.EnergyChargeData.TimeObject.GetBillingTimeVector();
					for (int timeIndex = startIndex; timeIndex < endIndex; ++timeIndex)
					{
						PQZDateTime timeStampUTC = this.EnergyChargeData.TimeObject.GetTime (timeIndex);

						if (calculationChargeCommon.TryGetValues (timeStampUTC, out values))
						{
							var timeStampZ = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC (timeStampUTC);

							if (timeStampZ.Day == endOfMonth && timeStampZ.Hour == 0 && timeStampZ.Minute == 0)
							{
								accumulatedPower = 0;
							}

							EnergyTimeUtils.GetNumberOfDaysInBillingPeriod (timeStampZ, endOfMonth);

							foreach (EnergyValue val in values)
							{
								// The step is looked up with the total before this value is added.
								// A null step means the value isn't kept.
								EnergyStepObject step = EnergyCommonUtils.GetMaxDemandStep (accumulatedPower, steps);
								accumulatedPower += val.WeightedValue;

								if (step != null)
								{
									List<EnergyValue> energyValues = null;
									if (_valuesMap.TryGetValue (timeStampUTC, out energyValues))
									{
										energyValues.Add (val);
									}
									else
									{
										this._valuesMap [timeStampUTC] = new List<EnergyValue> { val };
									}
								}
							}
						}
					}
				}
			}
		}

		public override double GetCost (PQZDateTime timeStampUtc)
		{
			double cost = 0;
			List<EnergyValue> values = null;
			if (this._valuesMap.TryGetValue (timeStampUtc, out values))
			{
				var timeStamp = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC (timeStampUtc);

				// Each kept value's own cost is scaled by the penalty tariff's price at local
				// time; for example, values costing 3 and 5 at a price of 0.2 give 1.6.
				foreach (EnergyValue val in values)
				{
					// here the costs are summed
					cost += val.GetCost () * this.Penalty.PenaltyRangeData.Tariff.GetPrice (timeStamp.DateTime);
				}
			}
			return cost;
		}

		protected override bool TryGetValue (PQZDateTime timeStampUTC, out EnergyValue value)
		{
			List<EnergyValue> values = null;

			value = null;
			if (_valuesMap.TryGetValue (timeStampUTC, out values))
			{
				if (values.Count > 0)
				{
					// A present but empty list still returns true, with a null value.
					value = values.First ();
				}
				return true;
			}
			return false;
		}
	}
}
