/*
 * Computes time-of-use bill amounts from a configuration's charge list and a set of energy
 * readings. The public entry points walk the configured charges and send each one through
 * CalculateChargeCost, which dispatches by charge type to a consumption, demand, fixed, tax or
 * penalty routine; custom charges contribute zero there. Consumption costs are built per season
 * and special day from filtered interval values, and they are merged by charge id and timestamp
 * into the per-charge cost map returned by the energy data. Taxes are a percentage of the pre-tax
 * sum, so CalculateTOUCost collects them and applies them last. The penalty routines read and
 * write the data's running sum since the billing date.
 */
using FENROBEX.Data.TOU.Item;
using System.Collections.Generic;
using FENROBEX.Data.TOU.Item.PlanRecord;
using FENROBEX.Data.TOU.Enums;
using System;
using System.Linq;

namespace FENROBEX.Data.TOU.Utils
{
	public static class TOUCostUtils
	{
		/// <summary>
		/// The function iterate and claculate the total value of the supported charges for the tariff and return it.
		/// </summary>
		/// <returns>The total charges for tariff.</returns>
		/// <param name="configuration">Configuration.</param>
		/// <param name="data">Data.</param>
		/// <param name="tariff">Tariff.</param>
		public static double CalculateTariffCost(this TOUConfigurationData configuration, IEnergyData data, TariffData tariff)
		{
			var overallSum = 0.0D;
			foreach (var charge in configuration.ChargeCollection.Items)
			{
				overallSum += charge.CalculateChargeCost(data, 0, configuration.ConfigurationCollection.BillingDay, tariff);
			}
			return overallSum;
		}

		/// <summary>
		/// The function calculates the cost for the specified ladder type for defined consumption types only (defined by the onlyConsumption parametr)
		/// </summary>
		/// <returns>The cost for the ladder shift.</returns>
		/// <param name="configuration">Configuration.</param>
		/// <param name="data">Data.</param>
		/// <param name="shift">Shift.</param>
		/// <param name="onlyConsumption">If set to <c>true</c> only consumption.</param>
		public static double CalculateShiftCost(this TOUConfigurationData configuration, IEnergyData data, ShiftData shift, bool onlyConsumption)
		{
			var overallSum = 0.0D;
			foreach (var charge in configuration.ChargeCollection.Items)
			{
				if (onlyConsumption)
				{
					if (charge.ChargeType == ChargeTypeEnum.Consumption)
					{
						overallSum += charge.CalculateChargeCost(data, 0, configuration.ConfigurationCollection.BillingDay, null, shift);
					}
				}
				else
				{
					overallSum += charge.CalculateChargeCost(data, 0, configuration.ConfigurationCollection.BillingDay, null, shift);
				}
			}
			return overallSum;
		}

		/// <summary>
		/// The function calculates the overall TOU cost, give directrly the cost of consumption charge types and penalties and taxes after.
		/// </summary>
		/// <returns>The overall TOU cost.</returns>
		/// <param name="configuration">Configuration.</param>
		/// <param name="data">Data.</param>
		public static double CalculateTOUCost(this TOUConfigurationData configuration, IEnergyData data)
		{
			var taxes = new List<PlanChargeData>();
			var overallSum = 0.0D;
			var finalCost = 0.0D;
			foreach (var charge in configuration.ChargeCollection.Items)
			{
				switch (charge.ChargeType)
				{
					case ChargeTypeEnum.Consumption:
					case ChargeTypeEnum.Demand:
					case ChargeTypeEnum.Fix:
					case ChargeTypeEnum.Penalties:
					case ChargeTypeEnum.Custom:
						overallSum += charge.CalculateChargeCost(data, 0, configuration.ConfigurationCollection.BillingDay);
						break;
					case ChargeTypeEnum.Tax:
						taxes.Add(charge);
						break;
				}
			}
			finalCost = overallSum;
			foreach (var tax in taxes)
			{
				finalCost += tax.CalculateChargeCost(data, overallSum, configuration.ConfigurationCollection.BillingDay);
			}
			return finalCost;
		}

		/// <summary>
		/// The function calculate the TOU cost for the consumption and custom type charges only.
		/// </summary>
		/// <returns>The consumption cost.</returns>
		/// <param name="configuration">Configuration.</param>
		/// <param name="data">Data.</param>
		public static double CalculateConsumptionCost(this TOUConfigurationData configuration, IEnergyData data)
		{
			var overallSum = 0.0D;
			foreach (var charge in configuration.ChargeCollection.Items)
			{
				switch (charge.ChargeType)
				{
					case ChargeTypeEnum.Consumption:
					case ChargeTypeEnum.Custom:
						overallSum += charge.CalculateChargeCost(data, 0, configuration.ConfigurationCollection.BillingDay);
						break;
				}
			}
			return overallSum;
		}

		/// <summary>
		/// The function calculates the cost of the charge, according to the type of the charge.
		/// </summary>
		/// <returns>The charge cost.</returns>
		/// <param name="charge">Charge.</param>
		/// <param name="data">Data.</param>
		/// <param name="overallSum">Overall sum.</param>
		/// <param name="tariff">Tariff.</param>
		public static double CalculateChargeCost(this PlanChargeData charge, IEnergyData data, double overallSum, int billingDay, TariffData tariff = null, ShiftData shift = null)
		{
			var val = 0.0D;
			switch (charge.ChargeType)
			{
				case ChargeTypeEnum.Consumption:
					val = (charge.ChargeData as ChargeConsumptionData).CalculateConsumptionCharge(charge.ID, billingDay, data, tariff, shift);
					break;
				case ChargeTypeEnum.Demand:
					val = (charge.ChargeData as ChargeDemandData).CalculateDemandCharge(data, tariff, shift);
					break;
				case ChargeTypeEnum.Fix:
					val = (charge.ChargeData as ChargeFixData).CalculateFixCharge(data, tariff, shift);
					break;
				case ChargeTypeEnum.Tax:
					val = (charge.ChargeData as ChargeTaxData).CalculateTaxCost(data, overallSum, tariff);
					break;
				case ChargeTypeEnum.Penalties:
					val = (charge.ChargeData as ChargePenaltiesData).CalculatePenaltyCost(data, overallSum, billingDay, tariff, shift);
					break;
				case ChargeTypeEnum.Custom:
					break;
			}
			return val;
		}

		/// <summary>
		/// The function calculates and return the sum of penalties according to the specified cost of the consumption, specified in 'cost' parametr.
		/// </summary>
		/// <returns>The penalty cost.</returns>
		/// <param name="penalty">Penalty.</param>
		/// <param name="data">Data.</param>
		/// <param name="cost">Cost.</param>
		/// <param name="billingDay">Billing day.</param>
		/// <param name="tariff">Tariff.</param>
		/// <param name="shift">Shift.</param>
		public static double CalculatePenaltyCost(this ChargePenaltiesData penalty, IEnergyData data, double cost, int billingDay, TariffData tariff, ShiftData shift)
		{
			var val = 0.0D;
			List<Tuple<DateTime, double>> dataValue = new List<Tuple<DateTime, double>>();
			List<DemandBillingCostPerPeriod> dataDemand = new List<DemandBillingCostPerPeriod>();
			switch (penalty.PenaltyParamenterData.Unit)
			{
				case ChargeUnitsEnum.KWh:
					dataValue = data.ConsumptionAct;
					break;
				case ChargeUnitsEnum.KVAh:
					dataValue = data.ConsumptionApp;
					break;
				case ChargeUnitsEnum.KVArh:
					dataValue = data.ConsumptionReact;
					break;
				case ChargeUnitsEnum.KW:
					dataDemand = data.ActiveDemandMaxValueAccordingBillingDate;
					break;
				case ChargeUnitsEnum.KVA:
					dataDemand = data.AppDemandMaxValueAccordingBillingDate;
					break;
				case ChargeUnitsEnum.KVAr:
					dataDemand = data.ReactiveDemandMaxValueAccordingBillingDate;
					break;
				/// <summary>
				/// Temporaty disable the PF penalty.
				/// </summary>
				case ChargeUnitsEnum.PF:
					break;
			}
			if (penalty.PenaltyParamenterData is ChargePenaltiesConsumptionDemandData)
			{
				var data2 = penalty.PenaltyParamenterData as ChargePenaltiesConsumptionDemandData;
				switch (data2.Unit)
				{
					case ChargeUnitsEnum.KWh:
					case ChargeUnitsEnum.KVAh:
					case ChargeUnitsEnum.KVArh:
						// Order matters here. Each interval is priced against the running sum as
						// it stood before this interval is added. The reset at hour zero of the
						// billing day happens after that pricing, so the first interval of a new
						// period is still priced against the old total.
						foreach (var item in dataValue)
						{
							cost = CalculateChargeCostForPenaltyConsDem(penalty, data, item, data.AggregatedSumOfValuesFromBillingDate);
							val += data2.CalculatePenalty(new Tuple<System.DateTime, double>(item.Item1, cost), data.AggregatedSumOfValuesFromBillingDate, tariff, shift);
							if (TOUCostUtils.IsBillingDate(item.Item1, billingDay))
							{
								data.AggregatedSumOfValuesFromBillingDate = 0.0D;
							}
							data.AggregatedSumOfValuesFromBillingDate += item.Item2;
						}
						break;
					case ChargeUnitsEnum.KW:
					case ChargeUnitsEnum.KVA:
					case ChargeUnitsEnum.KVAr:
						// Each demand peak is priced with no interval and an aggregate of 0. The
						// cost comes from the selected charges rather than from the peak value
						// itself.
						foreach (var item in dataDemand)
						{
							cost = CalculateChargeCostForPenaltyConsDem(penalty, data, null, 0);
							val += data2.CalculatePenalty(new Tuple<System.DateTime, double>(item.PeakDate, cost), 0, tariff, shift);
						}
						break;
				}
			}
			else
			{
				if (penalty.PenaltyParamenterData is ChargePenaltiesCustomData)
				{
					var data2 = penalty.PenaltyParamenterData as ChargePenaltiesCustomData;
					switch (data2.Unit)
					{
						case ChargeUnitsEnum.KWh:
						case ChargeUnitsEnum.KVAh:
						case ChargeUnitsEnum.KVArh:
							// Custom penalties take the raw interval value and an aggregate of 0.
							// The running sum is still maintained, so later callers see it reset
							// and advanced.
							foreach (var item in dataValue)
							{
								val += data2.CalculatePenalty(item, 0, tariff, shift);
								if (TOUCostUtils.IsBillingDate(item.Item1, billingDay))
								{
									data.AggregatedSumOfValuesFromBillingDate = 0.0D;
								}
								data.AggregatedSumOfValuesFromBillingDate += item.Item2;
							}
							break;
						case ChargeUnitsEnum.KW:
						case ChargeUnitsEnum.KVA:
						case ChargeUnitsEnum.KVAr:
							foreach (var item in dataDemand)
							{
								val += data2.CalculatePenalty(new Tuple<System.DateTime, double>(item.PeakDate, item.PeakValue), 0, tariff, shift);
							}
							break;
						case ChargeUnitsEnum.PF:
							break;
					}
				}
			}
			return val;
		}

		/// <summary>
		/// Returns, for each charge id, a tuple of (excess quantity, penalty cost) built from the
		/// per-billing-date value sums. If any required charge id has no value sums, the whole
		/// result is empty rather than partial. Penalty parameters other than Consumption, Demand,
		/// Custom or Penalties also yield an empty result.
		/// </summary>
		public static Dictionary<int, Tuple<double, double>> CalculatePenaltyCost(this ChargePenaltiesData penalty, IEnergyData data, int chargeId)
		{
			var billingCost = data.GetBillingDateCostsAggregatedByChargeID();
			var fromBillingValues = data.GetBillingDateValuesAggregatedByChargeID();
			var penaltyQty = new Dictionary<int, double>();
			var penaltyCost = new Dictionary<int, double>();
			Dictionary<DateTime, double> valuesSumFrombilingDate = null;
			switch (penalty.PenaltyParameter)
			{
				case FENROBEX.Data.TOU.Enums.ChargeTypeEnum.Consumption:
				case FENROBEX.Data.TOU.Enums.ChargeTypeEnum.Demand:
					// Consumption and demand penalties span every selected charge id. Custom and
					// Penalties use the chargeId argument instead.
					foreach (var chargeid in (penalty.PenaltyParamenterData as ChargePenaltiesConsumptionDemandData).SelecedChargesID)
					{
						if (!fromBillingValues.TryGetValue(chargeid, out valuesSumFrombilingDate))
							return new Dictionary<int, Tuple<double, double>>();
						TOUCostUtils.CaluclatePenaltyCost(data, billingCost, valuesSumFrombilingDate, penalty.PenaltyParamenterData, chargeid, penaltyCost);
						TOUCostUtils.CalculatePenaltyQty(penalty.PenaltyParamenterData, chargeid, valuesSumFrombilingDate, penaltyQty);
					}
					break;
				case FENROBEX.Data.TOU.Enums.ChargeTypeEnum.Custom:
				case FENROBEX.Data.TOU.Enums.ChargeTypeEnum.Penalties:
					if (!fromBillingValues.TryGetValue(chargeId, out valuesSumFrombilingDate))
						return new Dictionary<int, Tuple<double, double>>();
					TOUCostUtils.CaluclatePenaltyCost(data, billingCost, valuesSumFrombilingDate, penalty.PenaltyParamenterData, chargeId, penaltyCost);
					TOUCostUtils.CalculatePenaltyQty(penalty.PenaltyParamenterData, chargeId, valuesSumFrombilingDate, penaltyQty);
					break;
			}
			var retVal = new Dictionary<int, Tuple<double, double>>();
			// Both helpers add an entry exactly when InRange holds for some value of that id. This
			// keeps the keys of penaltyQty and penaltyCost in step, so the lookup by item.Key
			// finds an entry.
			foreach (var item in penaltyCost)
			{
				var keyVal = new Tuple<double, double>(penaltyQty[item.Key], item.Value);
				retVal[item.Key] = keyVal;
			}
			return retVal;
		}

		/// <summary>
		/// For each billing-date bucket whose sum is in range, the penalty is scaled by the data's
		/// period percentage. The result is added to the id's entry only when the cost map is
		/// non-empty and already holds that date for the id. Otherwise the entry is replaced by
		/// this bucket's amount.
		/// </summary>
		static void CaluclatePenaltyCost(IEnergyData data, Dictionary<int, Dictionary<DateTime, double>> billingDateCostsAggregatedByChargeId, Dictionary<DateTime, double> ValuesSum, ChargePenaltiesParameterData penaltyData, int id, Dictionary<int, double> penaltyCost)
		{
			foreach (var value in ValuesSum)
			{
				if (penaltyData.InRange(value.Value))
				{
					if (penaltyCost.ContainsKey(id))
					{
						if (billingDateCostsAggregatedByChargeId.Count > 0 && billingDateCostsAggregatedByChargeId[id].ContainsKey(value.Key))
							penaltyCost[id] += penaltyData.CalculatePenalty(new Tuple<DateTime, double>(value.Key, value.Value), data.AggregatedSumOfValuesFromBillingDate) * data.GetPeriodPercentageFromTotal();
						else
							penaltyCost[id] = penaltyData.CalculatePenalty(new Tuple<DateTime, double>(value.Key, value.Value), data.AggregatedSumOfValuesFromBillingDate) * data.GetPeriodPercentageFromTotal();
					}
					else
						penaltyCost[id] = penaltyData.CalculatePenalty(new Tuple<DateTime, double>(value.Key, value.Value), data.AggregatedSumOfValuesFromBillingDate) * data.GetPeriodPercentageFromTotal();
				}
			}
		}

		/// <summary>
		/// Quantity is how far each in-range bucket lies past the cut value. For example, with a
		/// From of 1000 and in-range buckets of 1200 and 1500, the quantity is 200 + 500 = 700. The
		/// dictionary passed in is updated and also returned.
		/// </summary>
		static Dictionary<int, double> CalculatePenaltyQty(ChargePenaltiesParameterData chargePenaltyData, int chargeId, Dictionary<DateTime, double> valuesSum, Dictionary<int, double> penaltyQty)
		{
			var cutVal = 0.0;
			if (chargePenaltyData is ChargePenaltiesConsumptionDemandData)
			{
				cutVal = (double)(chargePenaltyData as ChargePenaltiesConsumptionDemandData).PenaltyRangeData.From;
			}
			else if (chargePenaltyData is ChargePenaltiesCustomData)
			{
				var customPenalty = chargePenaltyData as ChargePenaltiesCustomData;
				// Every listed operator uses the same threshold, Value. Any other operator leaves
				// cutVal at 0, so the whole bucket value counts.
				switch (customPenalty.RelationalOperator)
				{
					case RelationalOperatorEnum.GreaterAndEqualTo:
					case RelationalOperatorEnum.GreaterThan:
					case RelationalOperatorEnum.LessAndEqualFrom:
					case RelationalOperatorEnum.LessThan:
					case RelationalOperatorEnum.EqualTo:
						cutVal = (double)customPenalty.Value;
						break;
				}
			}
			foreach (var value in valuesSum)
			{
				if (chargePenaltyData.InRange(value.Value))
				{
					if (penaltyQty.ContainsKey(chargeId))
					{
						penaltyQty[chargeId] += (value.Value - cutVal);
					}
					else
						penaltyQty[chargeId] = (value.Value - cutVal);
				}
			}
			return penaltyQty;
		}

		/// <summary>
		/// Price is treated as a percent of overallSum, so an overallSum of 200 at price 17 gives
		/// 34. With a tariff filter, a tax on a different tariff contributes 0. The price is read
		/// at the data's start time.
		/// </summary>
		internal static double CalculateTaxCost(this ChargeTaxData tax, IEnergyData data, double overallSum, TariffData tarrif)
		{
			if (tarrif != null)
			{
				if (tax.Tariff.ID == tarrif.ID)
					return (overallSum * tax.Tariff.GetPrice(data.StartTime)) / 100;
				else
					return 0.0D;
			}
			else
				return (overallSum * tax.Tariff.GetPrice(data.StartTime)) / 100;
		}

		/// <summary>
		/// Each timestamp from GetHours that falls in the shift adds a slice of the fixed price. A
		/// Day unit adds price/24 per timestamp, so 48 timestamps at price 10 give 20. A Month unit
		/// adds price/(24 × days in that month), so 720 hourly stamps in a 30-day month sum to one
		/// full price. Other units keep the last quarter value, which is 1.0 at the start.
		/// </summary>
		internal static double CalculateFixCharge(this ChargeFixData fixCharge, IEnergyData data, TariffData tarrif, ShiftData shift)
		{
			var val = 0.0D;
			var hours = data.GetHours();
			var quarter = 1.0D;
			foreach (var hour in hours)
			{
				if (shift == null || shift.IsTimeStampInShift(hour.Hour, hour.Minute))
				{
					switch (fixCharge.Unit)
					{
						case ChargeFixUnitsEnum.Day:
							quarter = 1.0 / 24;
							break;
						case ChargeFixUnitsEnum.Month:
							quarter = 1.0 / (24 * DateTime.DaysInMonth(hour.Year, hour.Month));
							break;
					}
					if (tarrif == null || tarrif.ID == fixCharge.Tariff.ID)
						val += quarter * fixCharge.Tariff.GetPrice(hour);
				}
			}
			return val;
		}

		/// <summary>
		/// Each billing demand period is priced from its peak, then weighted by the period's
		/// percentage. When a tariff or shift filter rejects any peak, the whole call returns 0,
		/// which also drops the periods already summed.
		/// </summary>
		internal static double CalculateDemandCharge(this ChargeDemandData chargeDemand, IEnergyData data, TariffData tarrif, ShiftData shift)
		{
			var val = 0.0D;
			var dates = data.GetBillingDemandsPerPeriod(chargeDemand.Unit);
			if (dates == null || dates.Count() == 0)
				return 0;
			foreach (var date in dates)
			{
				var maxCost = 0.0D;
				var tarrifIsValid = false;
				if (tarrif != null)
				{
					foreach (var charge in chargeDemand.SpecialDataList)
					{
						if (charge.HasValidTariff(date.PeakDate, tarrif, date.PeakValue ,true))
						{
							tarrifIsValid = true;
							break;
						}
					}
					if (!tarrifIsValid)
					{
						foreach (var charge in chargeDemand.SeasonDataList)
						{
							if (charge.HasValidTariff(date.PeakDate, tarrif, date.PeakValue, true))
							{
								tarrifIsValid = true;
								break;
							}
						}
					}
					if (!tarrifIsValid)
					{
						return 0;
					}
				}
				if (shift != null)
				{
					if (!shift.IsTimeStampInShift(date.PeakDate.Hour, date.PeakDate.Minute))
					{
						return 0;
					}
				}
				// Special-day entries take priority. The first entry that gives a non-zero cost
				// wins, and season entries are tried only when no special entry priced the peak. A
				// zero from CalculateDemandnSeasonAndSpecialDays counts as no match.
				var valueCalculated = false;
				foreach (var special in chargeDemand.SpecialDataList)
				{
					maxCost = special.CalculateDemandnSeasonAndSpecialDays(new Tuple<DateTime, double>(date.PeakDate, date.PeakValue));
					if (maxCost != 0.0)
					{
						valueCalculated = true;
						break;
					}
				}
				if (!valueCalculated)
				{
					foreach (var season in chargeDemand.SeasonDataList)
					{
						maxCost = season.CalculateDemandnSeasonAndSpecialDays(new Tuple<DateTime, double>(date.PeakDate, date.PeakValue));
						if (maxCost != 0.0)
						{
							break;
						}
					}
				}
				val += maxCost * date.Percentage;
			}
			return val;
		}

		/// <summary>
		/// The unit selects the active, apparent or reactive series. A demand unit leaves the list
		/// empty, so the result is 0. Each season or special entry returns a timestamp-to-cost map.
		/// That map is summed into val and merged into the dictionary from
		/// GetBillingDateCostsAggregatedByChargeID under chargeId.
		/// </summary>
		internal static double CalculateConsumptionCharge(this ChargeConsumptionData chargeConsumption, int chargeId, int billingDay, IEnergyData data, TariffData tarrif, ShiftData shift)
		{
			var values = new List<Tuple<DateTime, double>>();
			var val = 0.0D;
			switch (chargeConsumption.Unit)
			{
				case ChargeUnitsEnum.KWh:
					values = data.ConsumptionAct;
					break;
				case ChargeUnitsEnum.KVAh:
					values = data.ConsumptionApp;
					break;
				case ChargeUnitsEnum.KVArh:
					values = data.ConsumptionReact;
					break;
			}
			if (values != null && values.Count > 0)
			{
				Dictionary<DateTime, double> cost = null;
				var allCostsSum = data.GetBillingDateCostsAggregatedByChargeID();
				foreach (var season in chargeConsumption.SeasonDataList)
				{
					// ContainsSpecialDay is passed as the exclusion predicate, so daily-group
					// seasons skip timestamps it flags. This keeps those timestamps for the
					// special-day pass.
					cost = season.CalculateConsumptionConstSeasonAndSpecialDays(values, tarrif, shift, billingDay, data, false, chargeConsumption.ContainsSpecialDay);
					val += cost.Values.Sum();
					if (allCostsSum.ContainsKey(chargeId))
					{
						var itemsForCharge = allCostsSum[chargeId];
						foreach (var item in cost)
						{
							if (itemsForCharge.ContainsKey(item.Key))
								itemsForCharge[item.Key] += item.Value;
							else
								itemsForCharge[item.Key] = item.Value;
						}
					}
					else
						allCostsSum[chargeId] = cost;
				}
				/// <summary>
				/// Calculate the Consumption special and holydays only if the calculation method is default
				/// </summary>
				if (chargeConsumption.CalcMeth == ChargeCalcMethEnum.TOU)
				{
					foreach (var special in chargeConsumption.SpecialDataList)
					{
						cost = special.CalculateConsumptionConstSeasonAndSpecialDays(values, tarrif, shift, billingDay, data, false);
						val += cost.Values.Sum();
						if (allCostsSum.ContainsKey(chargeId))
						{
							var itemsForCharge = allCostsSum[chargeId];
							foreach (var item in cost)
							{
								if (itemsForCharge.ContainsKey(item.Key))
									itemsForCharge[item.Key] += item.Value;
								else
									itemsForCharge[item.Key] = item.Value;
							}
						}
						else
							allCostsSum[chargeId] = cost;
					}
				}
			}
			return val;
		}

		/// <summary>
		/// Dispatches on the group kind. A daily group filters values by the selected season or
		/// special day and applies the exclusion predicate. A RageGroupData group passes isSteps,
		/// so every value is kept regardless of season and no exclusion is applied. Any other group
		/// kind yields an empty map.
		/// </summary>
		internal static Dictionary<DateTime, double> CalculateConsumptionConstSeasonAndSpecialDays(this ChargeSeasonAndSpecialDaysData chargeConsumption, List<Tuple<DateTime, double>> values, TariffData ttarrif, ShiftData shift, int billingDay, IEnergyData data, bool asMax = false, Func<DateTime, bool> IsExcluded=null)
		{
			var val = new Dictionary<DateTime, double>();
			if (chargeConsumption.DayAndStepsGroupData is DailyGroupData)
			{
				var generalStepData = chargeConsumption.DayAndStepsGroupData as DailyGroupData;
				var valuesEffective = chargeConsumption.SelectdSeasonOrSpecialDay.GetEffectiveValues(values, IsExcluded);
				val = generalStepData.GetCost(valuesEffective, ttarrif, shift, billingDay);
			}
			else if (chargeConsumption.DayAndStepsGroupData is RageGroupData)
			{
				var generalStepData = chargeConsumption.DayAndStepsGroupData as RageGroupData;
				var valuesEffective = chargeConsumption.SelectdSeasonOrSpecialDay.GetEffectiveValues(values, null, true);
				val = generalStepData.GetConsumtionCost(valuesEffective, asMax, data, billingDay, ttarrif, shift);
			}
			return val;
		}

		/// <summary>
		/// Only RageGroupData groups can price a demand peak; any other group returns 0.
		/// CalculateDemandCharge reads that 0 as "no match" and moves on to the next entry.
		/// </summary>
		internal static double CalculateDemandnSeasonAndSpecialDays(this ChargeSeasonAndSpecialDaysData seasonsAndSpecial, Tuple<DateTime, double> maxValue)
		{
			var val = 0.0D;
			var stepData = seasonsAndSpecial.DayAndStepsGroupData as RageGroupData;
			if (stepData != null)
			{
				val += stepData.GetDemandCost(maxValue);
			}
			return val;
		}

		/// <summary>
		/// Keeps values whose timestamp is in the season, or all values when isSteps is true. It
		/// then drops any timestamp the predicate excludes. NaN readings are kept with their
		/// timestamp but replaced by 0. A null season returns empty unless isSteps is true, in
		/// which case the season is never dereferenced.
		/// </summary>
		internal static List<Tuple<DateTime, double>> GetEffectiveValues(this PlanRecordSeasonData season, List<Tuple<DateTime, double>> values, Func<DateTime, bool> IsExcluded = null, bool isSteps = false)
		{
			var val = new List<Tuple<DateTime, double>>();
			if (season == null && !isSteps)
				return val;
			foreach (var value in values)
			{
				if (isSteps || season.IsContainDateTime(value.Item1))
				{
					if (IsExcluded == null)
					{
						if (double.IsNaN(value.Item2))
							val.Add(new Tuple<DateTime, double>(value.Item1, 0.0D));
						else
							val.Add(value);
					}
					else
					{
						if (!IsExcluded(value.Item1))
						{
							if (double.IsNaN(value.Item2))
								val.Add(new Tuple<DateTime, double>(value.Item1, 0.0D));
							else
								val.Add(value);
						}
					}
				}
			}
			return val;
		}

		/// <summary>
		/// Returns the next billing date strictly after the measurement day. With billing day 15, a
		/// reading on the 20th maps to the 15th of the next month, and a reading on the 15th itself
		/// also moves a month ahead. billingDay must be a valid day in the measurement's month, or
		/// the DateTime constructor throws.
		/// </summary>
		public static DateTime GetClosestBillingDate(DateTime measurementDate, int billingDay)
		{
			DateTime billingDate = new DateTime(measurementDate.Year, measurementDate.Month, billingDay);
			if (billingDay <= measurementDate.Day)
				billingDate = billingDate.AddMonths(1);
			return billingDate;
		}

		/// <summary>
		/// Maps the charge's unit to an EnergyCalcType, then prices valToCalc at the first tariff
		/// in the collection that is valid for the timestamp. For example, 50 units at price 0.2
		/// give 10. Other charge types return 0, as does a timestamp with no valid tariff. An
		/// unmatched unit keeps the ConsuptionAct default.
		/// </summary>
		public static double GetCostForPenaltyCalc(DateTime timeStamp, TOUConfigurationData billing, PlanChargeData charge, double valToCalc, double aggregationSum = 0)
		{
			EnergyCalcType calcType = EnergyCalcType.ConsuptionAct;
			switch (charge.ChargeType)
			{
				case ChargeTypeEnum.Consumption:
					switch ((charge.ChargeData as ChargeConsumptionData).Unit)
					{
						case ChargeUnitsEnum.KWh:
							calcType = EnergyCalcType.ConsuptionAct;
							break;
						case ChargeUnitsEnum.KVAh:
							calcType = EnergyCalcType.ConsumptionApp;
							break;
						case ChargeUnitsEnum.KVArh:
							calcType = EnergyCalcType.ConsumtionReact;
							break;
					}
					break;
				case ChargeTypeEnum.Demand:
					switch ((charge.ChargeData as ChargeDemandData).Unit)
					{
						case ChargeUnitsEnum.KW:
							calcType = EnergyCalcType.DemandAct;
							break;
						case ChargeUnitsEnum.KVA:
							calcType = EnergyCalcType.DemandApp;
							break;
						case ChargeUnitsEnum.KVAr:
							calcType = EnergyCalcType.DemandReact;
							break;
					}
					break;
				default:
					return 0.0;
			}
			foreach (var tarrif in billing.TariffCollection.Items)
			{
				if (charge.ChargeData.HasValidTariff(timeStamp, tarrif, 0, aggregationSum, calcType))
				{
					return valToCalc * tarrif.GetPrice(timeStamp);
				}
			}
			return 0;
		}

		/// <summary>
		/// Prices a penalty's share against the selected charges in the configuration held by
		/// data.Billing. Only ChargePenaltiesConsumptionDemandData parameters produce a value;
		/// anything else returns 0.
		/// </summary>
		public static double CalculateChargeCostForPenaltyConsDem(ChargePenaltiesData penalty, IEnergyData data, Tuple<DateTime, double> val, double aggregatedSum)
		{
			double retVal = 0;

			if (penalty.PenaltyParamenterData is ChargePenaltiesConsumptionDemandData)
			{
				var consumpData = penalty.PenaltyParamenterData as ChargePenaltiesConsumptionDemandData;
				var singleCharge = data.Billing;
				switch (penalty.PenaltyParameter)
				{
					case ChargeTypeEnum.Fix:
					case ChargeTypeEnum.Tax:
					case ChargeTypeEnum.Penalties:
					case ChargeTypeEnum.Custom:
						break;
					case ChargeTypeEnum.Consumption:
						// Applies only while the aggregate lies in [From, To). To must have a
						// value at this point.
						if (aggregatedSum >= (double)consumpData.PenaltyRangeData.From && aggregatedSum < (double)consumpData.PenaltyRangeData.To.Value)
						{
							foreach (var item in penalty.PenaltyParamenterData.SelecedChargesID)
							{
								var chargeData = singleCharge.ChargeCollection.GetChargeByID(item);
								if (chargeData != null)
								{
									// When this interval carries the sum across From, only the
									// excess is priced. For example, with From 1000, an aggregate
									// of 1030 and an interval of 50, 1030 − 50 = 980 is below
									// 1000, so 30 units are priced. Otherwise the whole interval
									// is priced.
									if (aggregatedSum >= (double)consumpData.PenaltyRangeData.From && (aggregatedSum - val.Item2) < (double)consumpData.PenaltyRangeData.From)
									{
										retVal += GetCostForPenaltyCalc(val.Item1, singleCharge, chargeData, aggregatedSum - (double)consumpData.PenaltyRangeData.From, aggregatedSum);
									}
									else
									{
										retVal += GetCostForPenaltyCalc(val.Item1, singleCharge, chargeData, val.Item2, aggregatedSum);
									}
								}
							}
						}
						break;
					case ChargeTypeEnum.Demand:
						foreach (var item in penalty.PenaltyParamenterData.SelecedChargesID)
						{
							var chargeData = singleCharge.ChargeCollection.GetChargeByID(item);
							if (chargeData != null)
							{
								// Assigned rather than added, so the result is the full cost of
								// the last selected charge that was found.
								retVal = chargeData.CalculateChargeCost(data, 0, singleCharge.ConfigurationCollection.BillingDay);
							}
						}
						break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// True only at hour zero of the billing day; minutes and seconds are not checked. The
		/// penalty loops use this to reset the running sum.
		/// </summary>
		public static bool IsBillingDate(DateTime dateTime, int billingDay)
		{
			if (dateTime.Day == billingDay && dateTime.Hour == 0)
				return true;
			return false;
		}
	}
}
