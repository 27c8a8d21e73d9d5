/*
 * Base for penalty charges. It turns per-slot costs or measured values into entries of an
 * EnergyGroupingObject, while subclasses decide what each billing slot is worth by overriding
 * GetCost, TryGetValue, GetTariffAggregation and InitData. Both public aggregation entry points
 * funnel into CalculateAggregation and differ only in whether cost or measurement is summed. The
 * defaults here give zero cost, no value and no tariff category.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Utils;
using TelroLor;
using System;
using FENROBEX.Translator;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.EnergyModule.Enums;

namespace FENROBEX.Data.EnergyModule.Charges.Penalties
{
	internal class EnergyBasePenalize : IEnergyCharge
	{
		/// <summary>
		/// Null when the charge carries some other kind of charge data.
		/// </summary>
		protected ChargePenaltiesData PenaltyData => (this.EnergyChargeData.Charge.ChargeData as ChargePenaltiesData);

		public EnergyChargeData EnergyChargeData
		{
			get;
			set;
		}

		public string CurrencySymbol{
			get {
				// Empty when no billing is attached; otherwise it is whatever the currency lookup
				// leaves in its out value.
				string currency = string.Empty;
				if (this.EnergyChargeData.Billing == null)
					return currency;
				CurrencyUtils.TryGetCurrencySymbol (this.EnergyChargeData.Billing.ConfigurationCollection.Currency, out currency);
				return currency;
			}
		}

		public string Units {
			get {
				var measurementParam = this.EnergyChargeData.ParameterAndValues?.MeasurementParameter as StandardMeasurementParameter;
				// Empty unless the measurement parameter is a StandardMeasurementParameter.
				if (measurementParam == null)
					return string.Empty;
				
				return UnitsUtility.GetUnitsFromGroupAndPhase (measurementParam.Group, measurementParam.CalcultionBase).Description ();
			}
		}

		public Guid BillingID
		{
			get {
				return this.EnergyChargeData.Billing.TouConfigurationID;
			}
		}

		public void CaculateCostAggregation (ref EnergyGroupingObject groupingObject, PQZDateTime startTimeUTC, PQZDateTime endTimeUTC, bool includeTariffPrice)
		{
			this.CalculateAggregation (groupingObject,startTimeUTC,endTimeUTC,includeTariffPrice,true);
			return;
		}

		public void CaculateMeasurementAggregation (ref EnergyGroupingObject groupingObject, PQZDateTime startTimeUTC, PQZDateTime endTimeUTC, bool includeTariffPrice)
		{
			this.CalculateAggregation (groupingObject,startTimeUTC,endTimeUTC,includeTariffPrice,false);
			return;
		}

		protected virtual void CalculateAggregation (EnergyGroupingObject groupingObject, PQZDateTime startTimeUTC, PQZDateTime endTimeUTC, bool includeTariffPrice, bool isCost)
		{

			int startIndex, endIndex;

			// Iterates the half-open index range [startIndex, endIndex) that the time object
			// derives from the requested UTC bounds.
			this.EnergyChargeData.TimeObject.GetStartEndResolutionIndex (out startIndex, out endIndex, startTimeUTC, endTimeUTC);
			var timestampUTCvect = this.EnergyChargeData.TimeObject.BillingsStartPeriodTime;
			for (int timeIndex = startIndex; timeIndex < endIndex; ++timeIndex) {


				var timestampUTC = this.EnergyChargeData.TimeObject.GetTime (timeIndex);
				var timeZ = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC (timestampUTC);

				int groupIndex;
				CategoryBase groupingOwner = null;//for cost aggregation
				string tariffColor = string.Empty;
				Tuple<Guid, int, string> chargeKey = null;
				EnergyValue value;
				// Only GroupBy Charge produces output. Billing or any other grouping returns on
				// the first slot, before anything is added. The group key is the billing ID,
				// charge ID and charge name.
				switch (groupingObject.GroupBy)
				{
					case GroupingType.Billing:
						return;
					case GroupingType.Charge:
						chargeKey = new Tuple<Guid, int, string> (this.BillingID, this.EnergyChargeData.Charge.ID, this.EnergyChargeData.Charge.Name);
						break;
					default:
						return;
				}

				switch (groupingObject.PivotBy)
				{
					case GroupingType.Tariff:
						PQZDateTime? queryDate = null;
						// The tariff category gets the timestamp only when tariff prices are
						// wanted; otherwise it gets null.
						if (includeTariffPrice)
							queryDate = timestampUTC;
						groupingOwner = this.GetTariffAggregation (queryDate, out tariffColor);
						break;
					case GroupingType.Charge:
						groupingOwner = new AggregationByCharge (this.BillingID, this.EnergyChargeData.Charge.ID, this.EnergyChargeData.Charge.Name, this.CurrencySymbol);
						break;
					default:
						// A pivot other than Tariff or Charge also ends the whole method, not just
						// this slot.
						return;
				}


				double weightedValue = 0;
				// Cost mode asks GetCost. Measurement mode uses the value's weighted value, or 0
				// when the slot has none.
				if (isCost) {
					weightedValue = GetCost (timestampUTC);
				} else if (TryGetValue (timestampUTC, out value))
					weightedValue = value.WeightedValue;

				groupIndex = groupingObject.GetGroupIndex (chargeKey);
				// Values are summed into the category, so each slot adds to the earlier ones under
				// the same charge key and category.
				groupingObject.Groups [groupIndex].SetValue (groupingOwner, weightedValue, AggregationSetType.Sum);
				groupingObject.AddColorToCategory (groupingOwner, tariffColor);
			}
		}

		#region TO OVERRIDE FUNCTIONS
		public virtual double GetCost (PQZDateTime timeStampUtc)
		{
			return 0;
		}

		protected virtual bool TryGetValue (PQZDateTime timeStampUTC, out EnergyValue value)
		{
			value = null;
			return false;
		}

		protected virtual CategoryBase GetTariffAggregation (PQZDateTime? timeUTCStamp, out string color)
		{
			color = string.Empty;
			return null;
		}
		#endregion

		/// <summary>
		/// Hook for subclasses to precompute their per-slot data; it does nothing here.
		/// </summary>
		internal virtual void InitData ()
		{
			
		}
	}
}
