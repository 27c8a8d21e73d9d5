/*
 * Static helpers for the energy module. They turn tariff charges and charge units into feeder
 * measurement parameters and pick sync intervals. They also reshape measurement series, whose
 * FENROBEXValue<float> samples line up by index with a PQZDateTime time vector, into scaled
 * (DateTime, double) lists. The billing methods group those lists by the closest billing date from
 * TOUCostUtils, summing consumption and keeping the peak for demand. CreateCostObj,
 * UpdateBillingDemandCostObject and CreateCostObjectForDemand write the results into
 * CostEnergyObject instances. The only shared state read is LocalizationSettings.Instance, for the
 * site UTC offset and the culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Utils;
using FENROBEX.Translator;
using TelroLor;
using Group = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Client.EnergyModule.Utils
{
	/// <summary>
	/// Holds no fields. Methods only change what they return, except the ones that write into a
	/// passed CostEnergyObject, a DemandBillingCostPerPeriod reached through one, a ref total, or
	/// the consumption window view model.
	/// </summary>
	internal static class EnergyUtils
	{
		/// <summary>
		/// Builds a parameter that sums the quantity (QSUM) over all three phases (UP123) with an
		/// automatic calculation base. All three factories pass the same two leading zero
		/// arguments, so only feeder, group, interval and quantity vary.
		/// </summary>
		public static NetworkFeederMeasurementParameter CreateConsumptionParameter(SyncInterval interval, uint feeder = 0, Group group = Group.ENERGYINACT)
		{
			return new NetworkFeederMeasurementParameter(
				0U, 0U,
				feeder,
				PhaseMeasurementEnum.UP123,
				group,
				interval,
				CalculationBase.BAUTO, QuantityEnum.QSUM);
		}

		/// <summary>
		/// Matches CreateConsumptionParameter except that the quantity is averaged (QAVG) and the
		/// default group is DEMANDINACT. Demand is averaged over each interval, while consumption
		/// is summed.
		/// </summary>
		public static NetworkFeederMeasurementParameter CreateDemandParameter(SyncInterval interval, uint feeder = 0, Group group = Group.DEMANDINACT)
		{
			return new NetworkFeederMeasurementParameter(
				0U, 0U,
				feeder,
				PhaseMeasurementEnum.UP123,
				group,
				interval,
				CalculationBase.BAUTO, QuantityEnum.QAVG);
		}

		/// <summary>
		/// The group is fixed to PF with an averaged quantity. The caller supplies the sync
		/// interval.
		/// </summary>
		public static NetworkFeederMeasurementParameter CreatePFParameter(SyncInterval sync, uint feeder)
		{
			return new NetworkFeederMeasurementParameter(
				0U, 0U,
				feeder,
				PhaseMeasurementEnum.UP123,
				Group.PF,
				sync,
				CalculationBase.BAUTO, QuantityEnum.QAVG);
		}

		/// <summary>
		/// Energy units (kWh, kVArh, kVAh) give a summed consumption parameter, power units (kW,
		/// kVAr, kVA) give an averaged demand parameter, and PF gives a power-factor parameter. Any
		/// other unit leaves the result null, so callers must handle a null return.
		/// </summary>
		public static NetworkFeederMeasurementParameter CreateParameterByUnits(ChargeUnitsEnum unit, uint feederId, SyncInterval interval)
		{
			NetworkFeederMeasurementParameter networkFeederMeasurementParameter = null;
			switch (unit)
			{
				case ChargeUnitsEnum.KWh:
				case ChargeUnitsEnum.KVArh:
				case ChargeUnitsEnum.KVAh:
					networkFeederMeasurementParameter = EnergyUtils.CreateConsumptionParameter(interval, feederId, EnergyCommonUtils.ConvertEnergyUnitToMeasurementGroupParam(unit));
					break;
				case ChargeUnitsEnum.KW:
				case ChargeUnitsEnum.KVAr:
				case ChargeUnitsEnum.KVA:
					networkFeederMeasurementParameter = EnergyUtils.CreateDemandParameter(interval, feederId, EnergyCommonUtils.ConvertEnergyUnitToMeasurementGroupParam(unit));
					break;
				case ChargeUnitsEnum.PF:
					// PF does not use the interval argument; it is always requested with a
					// one-hour sync.
					networkFeederMeasurementParameter = EnergyUtils.CreatePFParameter(new SyncInterval(IntervalSynchronized.IS1HOUR), feederId);
					break;
			}
			return networkFeederMeasurementParameter;
		}

		/// <summary>
		/// Each list keeps its charges in input order. The dictionary has one key per charge type
		/// that occurs, so an empty input gives an empty dictionary.
		/// </summary>
		public static Dictionary<ChargeTypeEnum, List<PlanChargeData>> GroupChargesByChargeType(List<PlanChargeData> charges)
		{
			Dictionary<ChargeTypeEnum, List<PlanChargeData>> dictionary = new Dictionary<ChargeTypeEnum, List<PlanChargeData>>();
			foreach (PlanChargeData planChargeData in charges)
			{
				if (dictionary.ContainsKey(planChargeData.ChargeType))
				{
					dictionary[planChargeData.ChargeType].Add(planChargeData);
				}
				else
				{
					dictionary[planChargeData.ChargeType] = new List<PlanChargeData>
					{
						planChargeData
					};
				}
			}
			return dictionary;
		}

		internal static string FormatHour(int i)
		{
			// "D2" pads to at least two digits: 7 gives "07", 13 gives "13" and -5 gives "-05".
			return i.ToString("D2");
		}

		internal static string ConvertDayIndexToCaption(int i, WeekStartsAtEnum startAt)
		{
			// The week start comes from EnergyDateTimeUtils rather than from the startAt argument.
			// Day names come from the culture whose ID the localization settings supply.
			DayOfWeek startOfWeek = EnergyDateTimeUtils.GetStartOfWeek();
			DateTimeFormatInfo dateTimeFormat = new CultureInfo(LocalizationSettings.Instance.TimeFormatProvider.GetCultureID()).DateTimeFormat;
			// With a Monday week start, index 0 must name Monday. The index is shifted by one and
			// wraps: 0 becomes 1 (Monday) and 6 becomes 7, then 0 (Sunday). Otherwise the index is
			// read directly as a DayOfWeek, where 0 is Sunday.
			if (startOfWeek == DayOfWeek.Monday)
			{
				i++;
				if (i == 7)
				{
					i = 0;
				}
			}
			// An index outside 0..6 after the shift is not a defined DayOfWeek, and
			// GetShortestDayName throws ArgumentOutOfRangeException for it.
			return dateTimeFormat.GetShortestDayName((DayOfWeek)i);
		}

		/// <summary>
		/// Skips float.MinValue and NaN, which act as no-data markers. A null list sums to 0. Each
		/// item must be an FENROBEXValue&lt;float&gt;, because the result of the cast is used
		/// without a null check.
		/// </summary>
		internal static double SumValues(List<BaseValue> measurementValues)
		{
			double num = 0.0;
			if (measurementValues == null)
			{
				return num;
			}
			foreach (BaseValue baseValue in measurementValues)
			{
				FENROBEXValue<float> pqsvalue = baseValue as FENROBEXValue<float>;
				// Example: samples 1.5, NaN, float.MinValue and 2.0 sum to 3.5.
				if (pqsvalue.Value != float.MinValue && !float.IsNaN(pqsvalue.Value))
				{
					num += (double)pqsvalue.Value;
				}
			}
			return num;
		}

		/// <summary>
		/// Clamps the requested interval ee to the limit in tuple.Item2 by the enum's underlying
		/// value, keeping the smaller one. Example: ee = Day1 with a limit of Hour1 gives Hour1,
		/// which is IS1HOUR. Values the switch does not list fall back to a one-hour sync.
		/// </summary>
		internal static SyncInterval GetDemandSync(Tuple<PQZStatus, EnergyIntervalEnum> tuple, EnergyIntervalEnum ee)
		{
			EnergyIntervalEnum energyIntervalEnum = ((ee > tuple.Item2) ? tuple.Item2 : ee);
			switch (energyIntervalEnum)
			{
				case EnergyIntervalEnum.NotPossible:
					return new SyncInterval(IntervalSynchronized.ISX);
				case EnergyIntervalEnum.Minute5:
					// Five minutes is the only case built from a raw number rather than an
					// IntervalSynchronized member.
					return new SyncInterval(300.0);
				case EnergyIntervalEnum.Minute10:
					return new SyncInterval(IntervalSynchronized.IS10MIN);
				case EnergyIntervalEnum.Minute15:
					return new SyncInterval(IntervalSynchronized.IS15MIN);
				case EnergyIntervalEnum.Minute30:
					return new SyncInterval(IntervalSynchronized.IS30MIN);
				case EnergyIntervalEnum.Hour1:
					return new SyncInterval(IntervalSynchronized.IS1HOUR);
				case EnergyIntervalEnum.Hour2:
					return new SyncInterval(IntervalSynchronized.IS2HOUR);
				case EnergyIntervalEnum.ThreeHours:
					return new SyncInterval(IntervalSynchronized.Minutes180);
				case EnergyIntervalEnum.SixHours:
					return new SyncInterval(IntervalSynchronized.Minutes360);
				case EnergyIntervalEnum.Day1:
					return new SyncInterval(IntervalSynchronized.IS1DAY);
			}
			return new SyncInterval(IntervalSynchronized.IS1HOUR);
		}

		/// <summary>
		/// Uses the same clamp as GetDemandSync, but only hour-or-longer results are mapped.
		/// Anything shorter, and NotPossible, falls back to one hour, so a clamped Minute15 yields
		/// IS1HOUR here.
		/// </summary>
		internal static SyncInterval GetConsDemandSync(Tuple<PQZStatus, EnergyIntervalEnum> tuple, EnergyIntervalEnum ee)
		{
			EnergyIntervalEnum energyIntervalEnum = ((ee > tuple.Item2) ? tuple.Item2 : ee);
			switch (energyIntervalEnum)
			{
				case EnergyIntervalEnum.Hour1:
					return new SyncInterval(IntervalSynchronized.IS1HOUR);
				case EnergyIntervalEnum.Hour2:
					return new SyncInterval(IntervalSynchronized.IS2HOUR);
				case EnergyIntervalEnum.ThreeHours:
					return new SyncInterval(IntervalSynchronized.Minutes180);
				case EnergyIntervalEnum.SixHours:
					return new SyncInterval(IntervalSynchronized.Minutes360);
				case EnergyIntervalEnum.Day1:
					return new SyncInterval(IntervalSynchronized.IS1DAY);
			}
			return new SyncInterval(IntervalSynchronized.IS1HOUR);
		}

		/// <summary>
		/// Standard HSV-to-RGB conversion, with hue in degrees and saturation and value expected in
		/// 0..1. The hue picks one of six 60-degree sectors and a fraction within it. Example: hue
		/// 90, s 1, v 1 gives sector 1 and fraction 0.5. The falling level is
		/// Convert.ToInt32(127.5), which rounds half to even and gives 128, so the colour is (128,
		/// 255, 0).
		/// </summary>
		public static Color ColorFromHSV(double hue, double saturation, double value)
		{
			// C# remainder keeps the sign, so a negative hue gives a negative sector that matches
			// no branch and lands in the final one.
			int num = Convert.ToInt32(Math.Floor(hue / 60.0)) % 6;
			double sectorFraction = hue / 60.0 - Math.Floor(hue / 60.0);
			value *= 255.0;
			// The four channel levels: full value, the floor set by saturation, and the levels
			// falling and rising across the sector. Each sector's branch places them into R, G and
			// B.
			int maxLevel = Convert.ToInt32(value);
			int minLevel = Convert.ToInt32(value * (1.0 - saturation));
			int fallingLevel = Convert.ToInt32(value * (1.0 - sectorFraction * saturation));
			int risingLevel = Convert.ToInt32(value * (1.0 - (1.0 - sectorFraction) * saturation));
			if (num == 0)
			{
				return Color.FromArgb(byte.MaxValue, (byte)maxLevel, (byte)risingLevel, (byte)minLevel);
			}
			if (num == 1)
			{
				return Color.FromArgb(byte.MaxValue, (byte)fallingLevel, (byte)maxLevel, (byte)minLevel);
			}
			if (num == 2)
			{
				return Color.FromArgb(byte.MaxValue, (byte)minLevel, (byte)maxLevel, (byte)risingLevel);
			}
			if (num == 3)
			{
				return Color.FromArgb(byte.MaxValue, (byte)minLevel, (byte)fallingLevel, (byte)maxLevel);
			}
			if (num == 4)
			{
				return Color.FromArgb(byte.MaxValue, (byte)risingLevel, (byte)minLevel, (byte)maxLevel);
			}
			return Color.FromArgb(byte.MaxValue, (byte)maxLevel, (byte)minLevel, (byte)fallingLevel);
		}

		/// <summary>
		/// Walks the time vector by index and stops once the values run out. It keeps samples whose
		/// time lies in the half-open range [start, end), so a sample exactly at end is excluded.
		/// When MeasurementValues is null it returns an empty list.
		/// </summary>
		internal static List<Tuple<DateTime, double>> GetValues(PQZDateTime start, PQZDateTime end, MeasurementParameterAndValues mpv, List<PQZDateTime> timeVector, bool isInUTCFormat = true)
		{
			List<Tuple<DateTime, double>> list = new List<Tuple<DateTime, double>>();
			if (mpv.MeasurementValues == null)
			{
				return list;
			}
			for (int i = 0; i < timeVector.Count; i++)
			{
				if (mpv.MeasurementValues.Count <= i)
				{
					break;
				}
				if (timeVector[i] >= start && timeVector[i] < end)
				{
					PQZDateTime pqzdateTime;
					if (isInUTCFormat)
					{
						// The range test runs on the raw time-vector times. Only the output time
						// is moved to site-local time.
						pqzdateTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeVector[i]);
					}
					else
					{
						pqzdateTime = timeVector[i];
					}
					// Samples are divided by 1000, so 2500 becomes 2.5. A value that is not a
					// FENROBEXValue<float> becomes NaN through GetFENROBEXValue.
					double num = EnergyUtils.GetFENROBEXValue(mpv.MeasurementValues[i]) / 1000.0;
					list.Add(new Tuple<DateTime, double>(pqzdateTime.DateTime, num));
				}
			}
			return list;
		}

		/// <summary>
		/// Returns NaN for null or for any value that is not a FENROBEXValue&lt;float&gt;. A stored
		/// NaN also passes through as NaN.
		/// </summary>
		public static double GetFENROBEXValue(BaseValue baseValue)
		{
			FENROBEXValue<float> pqsvalue = baseValue as FENROBEXValue<float>;
			if (pqsvalue == null)
			{
				return double.NaN;
			}
			return (double)pqsvalue.Value;
		}

		/// <summary>
		/// Only null, other value types and NaN fail. Unlike SumValues, float.MinValue counts as
		/// valid here.
		/// </summary>
		public static bool IsValueValid(BaseValue baseValue)
		{
			FENROBEXValue<float> pqsvalue = baseValue as FENROBEXValue<float>;
			return pqsvalue != null && !float.IsNaN(pqsvalue.Value);
		}

		/// <summary>
		/// Returns 0 instead of NaN for a missing or foreign value type. A stored NaN is still
		/// returned unchanged.
		/// </summary>
		public static double GetValidValue(BaseValue baseValue)
		{
			FENROBEXValue<float> pqsvalue = baseValue as FENROBEXValue<float>;
			if (pqsvalue == null)
			{
				return 0.0;
			}
			return (double)pqsvalue.Value;
		}

		/// <summary>
		/// Finds the bucket i whose range [v[i], v[i+1]) contains the timestamp, with the vector
		/// expected in ascending order. An empty vector gives -1 and a one-element vector always
		/// gives 0. A time before the first element or at or after the last one falls to the last
		/// index. Example: for [00:00, 01:00, 02:00], 01:30 gives 1, and both 05:00 and 23:00 the
		/// previous day give 2.
		/// </summary>
		internal static int GetAggregationIndex(PQZDateTime timeSamp, List<PQZDateTime> chartTimeVector)
		{
			if (chartTimeVector.Count == 0)
			{
				return -1;
			}
			if (chartTimeVector.Count == 1)
			{
				return 0;
			}
			for (int i = 0; i < chartTimeVector.Count - 1; i++)
			{
				if (timeSamp >= chartTimeVector[i] && timeSamp < chartTimeVector[i + 1])
				{
					return i;
				}
			}
			return chartTimeVector.Count - 1;
		}

		/// <summary>
		/// Extension method. Any group not listed, such as the demand groups or PF, maps to
		/// ENERGYINACT.
		/// </summary>
		internal static EnergyParameterType ConvertMeasurementGroupToEnergyParameterType(this Group group)
		{
			switch (group)
			{
				case Group.ENERGYINACT:
					return EnergyParameterType.ENERGYINACT;
				case Group.ENERGYINREA:
					return EnergyParameterType.ENERGYINREA;
				case Group.ENERGYAPP:
					return EnergyParameterType.ENERGYAPP;
				case Group.ENERGYOUTACT:
					return EnergyParameterType.DemandActive;
				case Group.ENERGYOUTREA:
					return EnergyParameterType.DemandApparent;
				default:
					return EnergyParameterType.ENERGYINACT;
			}
		}

		/// <summary>
		/// A null input gives null, and so does any parameter type other than the five listed.
		/// </summary>
		internal static Group? ConvertEnergyParameterTypeToMeasurementGroup(this EnergyParameterType? group)
		{
			if (group == null)
			{
				return null;
			}
			if (group != null)
			{
				switch (group.GetValueOrDefault())
				{
					case EnergyParameterType.ENERGYINACT:
						return new Group?(Group.ENERGYINACT);
					case EnergyParameterType.ENERGYINREA:
						return new Group?(Group.ENERGYINREA);
					case EnergyParameterType.ENERGYAPP:
						return new Group?(Group.ENERGYAPP);
					case EnergyParameterType.DemandActive:
						return new Group?(Group.ENERGYOUTACT);
					case EnergyParameterType.DemandApparent:
						return new Group?(Group.ENERGYOUTREA);
				}
			}
			return null;
		}

		/// <summary>
		/// Only the first non-null argument is used. Both shapes come back as (DateTime, value /
		/// 1000), boxed as object, so callers must cast to List&lt;Tuple&lt;DateTime,
		/// double&gt;&gt;. Example: (2500, t) becomes (t, 2.5). With both arguments null the result
		/// is null.
		/// </summary>
		internal static object ConvertSeriesFormat(List<Tuple<double, DateTime>> valDateTime = null, List<Tuple<DateTime, double>> dateTimeVal = null)
		{
			if (valDateTime != null)
			{
				List<Tuple<DateTime, double>> list = new List<Tuple<DateTime, double>>();
				foreach (Tuple<double, DateTime> tuple in valDateTime)
				{
					double item = tuple.Item1 / 1000.0;
					list.Add(new Tuple<DateTime, double>(tuple.Item2, item));
				}
				return list;
			}
			if (dateTimeVal != null)
			{
				List<Tuple<DateTime, double>> scaledSeries = new List<Tuple<DateTime, double>>();
				foreach (Tuple<DateTime, double> point in dateTimeVal)
				{
					double scaledValue = point.Item2 / 1000.0;
					scaledSeries.Add(new Tuple<DateTime, double>(point.Item1, scaledValue));
				}
				return scaledSeries;
			}
			return null;
		}

		internal static Dictionary<DateTime, List<Tuple<DateTime, double>>> GetValuesPerBillingDay(List<Tuple<DateTime, double>> values, int billingDay)
		{
			Dictionary<DateTime, List<Tuple<DateTime, double>>> dictionary = new Dictionary<DateTime, List<Tuple<DateTime, double>>>();
			foreach (Tuple<DateTime, double> tuple in values)
			{
				// Points are keyed by the billing date TOUCostUtils assigns to their time. Each
				// key's list keeps input order.
				DateTime closestBillingDate = TOUCostUtils.GetClosestBillingDate(tuple.Item1, billingDay);
				if (dictionary.ContainsKey(closestBillingDate))
				{
					dictionary[closestBillingDate].Add(tuple);
				}
				else
				{
					dictionary[closestBillingDate] = new List<Tuple<DateTime, double>> { tuple };
				}
			}
			return dictionary;
		}

		/// <summary>
		/// The charge type and the unit stored in the charge data pick the parameter. Consumption
		/// and demand charges map their unit to a group. Penalties go through
		/// CreateParameterByUnits, so a PF penalty gets a one-hour sync. Any other charge type
		/// becomes a kWh consumption parameter. When ChargeData is not the class the type expects,
		/// the result is null.
		/// </summary>
		internal static NetworkFeederMeasurementParameter CreateParameterByCharge(SyncInterval interval, uint feeder, PlanChargeData charge)
		{
			switch (charge.ChargeType)
			{
				case ChargeTypeEnum.Consumption:
					if (charge.ChargeData is ChargeConsumptionData)
					{
						ChargeConsumptionData chargeConsumptionData = charge.ChargeData as ChargeConsumptionData;
						Group? group = new Group?(EnergyCommonUtils.ConvertEnergyUnitToMeasurementGroupParam(chargeConsumptionData.Unit));
						if (group != null)
						{
							return EnergyUtils.CreateConsumptionParameter(interval, feeder, group.Value);
						}
					}
					break;
				case ChargeTypeEnum.Demand:
					if (charge.ChargeData is ChargeDemandData)
					{
						ChargeDemandData chargeDemandData = charge.ChargeData as ChargeDemandData;
						Group? demandGroup = new Group?(EnergyCommonUtils.ConvertEnergyUnitToMeasurementGroupParam(chargeDemandData.Unit));
						if (demandGroup != null)
						{
							return EnergyUtils.CreateDemandParameter(interval, feeder, demandGroup.Value);
						}
					}
					break;
				case ChargeTypeEnum.Penalties:
					if (charge.ChargeData is ChargePenaltiesData)
					{
						ChargePenaltiesData chargePenaltiesData = charge.ChargeData as ChargePenaltiesData;
						return EnergyUtils.CreateParameterByUnits(chargePenaltiesData.PenaltyParamenterData.Unit, feeder, interval);
					}
					break;
				default:
					return EnergyUtils.CreateParameterByUnits(ChargeUnitsEnum.KWh, feeder, interval);
			}
			return null;
		}

		/// <summary>
		/// Same unit-to-group table as used by CreateParameterByUnits. An unlisted unit falls back
		/// to ENERGYINACT.
		/// </summary>
		internal static Group ConvertEnergyUnitToMeasurementGroupParam(ChargeUnitsEnum unit)
		{
			switch (unit)
			{
				case ChargeUnitsEnum.KWh:
					return Group.ENERGYINACT;
				case ChargeUnitsEnum.KVAh:
					return Group.ENERGYAPP;
				case ChargeUnitsEnum.KVArh:
					return Group.ENERGYINREA;
				case ChargeUnitsEnum.KW:
					return Group.DEMANDINACT;
				case ChargeUnitsEnum.KVA:
					return Group.DEMANDAPP;
				case ChargeUnitsEnum.KVAr:
					return Group.DEMANDINREA;
				case ChargeUnitsEnum.PF:
					return Group.PF;
				default:
					return Group.ENERGYINACT;
			}
		}

		/// <summary>
		/// Returns the consumption credited to each tariff over the time vector. Each parameter's
		/// MeasurementValues are indexed with the time-vector index j, so they must hold at least
		/// timeVector.Count items. Samples count only when the parameter status is OK and the value
		/// is valid. A tariff appears in the result only once something is credited to it.
		/// </summary>
		internal static Dictionary<TariffData, double> CalculateConsumptionPerTariff(
			List<MeasurementParameterAndValues> measurementParams,
			List<TariffData> tariffs,
			TOUConfigurationData billing,
			WidgetDataSource widgetData,
			List<PQZDateTime> timeVector,
			PlanChargeData charge = null)
		{
			Dictionary<TariffData, double> dictionary = new Dictionary<TariffData, double>();
			// Grand total across all parameters and the whole range, skipping NaN and
			// float.MinValue. It is passed as the total-consumption argument to the tariff checks.
			double num = 0.0;
			foreach (MeasurementParameterAndValues measurementParameterAndValues in measurementParams)
			{
				num += EnergyUtils.SumValues(measurementParameterAndValues.MeasurementValues);
			}

			// Running consumption since the last billing date, summed across all parameters in
			// sample order. Step-based tariffs test their ranges against it.
			double runningSum = 0.0;
			for (int j = 0; j < timeVector.Count; j++)
			{
				PQZDateTime dateInSitePreference = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeVector[j]);
				// Billing dates are checked in site-local time, and the running sum restarts at
				// zero on each one.
				if (TOUCostUtils.IsBillingDate(dateInSitePreference.DateTime, billing.ConfigurationCollection.BillingDay))
				{
					runningSum = 0.0;
				}
				foreach (MeasurementParameterAndValues measurementParameterAndValues2 in measurementParams)
				{
					if (measurementParameterAndValues2.Status == PQZStatus.OK && EnergyUtils.IsValueValid(measurementParameterAndValues2.MeasurementValues[j]))
					{
						FENROBEXValue<float> pqsvalue = measurementParameterAndValues2.MeasurementValues[j] as FENROBEXValue<float>;
						runningSum += (double)pqsvalue.Value;
						foreach (TariffData tariffData in tariffs)
						{
							// GetEnergyCalcType returns None for parameters that are not network
							// feeder parameters and for groups with no energy calculation, and
							// those parameters credit nothing.
							EnergyCalcType energyCalcType = EnergyUtils.GetEnergyCalcType(measurementParameterAndValues2.MeasurementParameter);
							if (energyCalcType != EnergyCalcType.None)
							{
								// Without a charge the TOU configuration decides whether the
								// tariff applies at this time. With a charge the charge data
								// decides.
								if ((charge == null && billing.IsTariffUsedForTime(dateInSitePreference.DateTime, tariffData, num, runningSum, energyCalcType)) || (charge != null && charge.ChargeData.HasValidTariff(dateInSitePreference.DateTime, tariffData, num, runningSum, energyCalcType)))
								{
									double creditedValue = (double)pqsvalue.Value;
									// Handles a sample that crosses into a step. The running sum
									// before this sample is tested at the previous timestamp; if
									// it did not qualify, only the part above the step's lower
									// bound is credited.
									if (charge != null && j > 1)
									{
										PQZDateTime pqzdateTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeVector[j - 1]);
										if (!charge.ChargeData.HasValidTariff(pqzdateTime.DateTime, tariffData, runningSum - (double)pqsvalue.Value, runningSum - (double)pqsvalue.Value, energyCalcType))
										{
											RangeData stepsList = (charge.ChargeData as ChargeMeasurementData).GetStepsList(dateInSitePreference.DateTime, tariffData, runningSum, energyCalcType);
											if (stepsList != null)
											{
												// Step bounds are multiplied by 1000 to match the
												// sample scale. Example: From = 10 with a running
												// sum of 10400 after a 600 sample gives a credit of
												// 10400 - 10000 = 400, not 600.
												creditedValue = runningSum - (double)(stepsList.From * 1000m);
											}
										}
									}
									if (dictionary.ContainsKey(tariffData))
									{
										dictionary[tariffData] += creditedValue;
									}
									else
									{
										dictionary[tariffData] = creditedValue;
									}
								}
								else if (charge != null && j > 1)
								{
									PQZDateTime previousSampleTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeVector[j - 1]);
									if (charge.ChargeData.IsSampleBelongs(previousSampleTime.DateTime, runningSum - (double)pqsvalue.Value, runningSum - (double)pqsvalue.Value, energyCalcType))
									{
										RangeData stepsList2 = (charge.ChargeData as ChargeMeasurementData).GetStepsList(previousSampleTime.DateTime, tariffData, runningSum - (double)pqsvalue.Value, energyCalcType);
										if (stepsList2 != null)
										{
											// This overwrites whatever had built up for the
											// tariff. Example: To = 10 leaves exactly 10000.
											dictionary[tariffData] = (double)stepsList2.To.Value * 1000.0;
										}
									}
								}
							}
						}
					}
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Returns what share of a billing period a series covers, where the period is the month
		/// ending at the billing date closest to timeStamp. A null or empty series gives 0.
		/// </summary>
		internal static double PeriodPercentage(DateTime timeStamp, List<DateTime> seriesTimeVector, int billingDay)
		{
			if (seriesTimeVector == null || seriesTimeVector.Count == 0)
			{
				return 0.0;
			}
			DateTime closestBillingDate = TOUCostUtils.GetClosestBillingDate(timeStamp, billingDay);
			DateTime dateTime = closestBillingDate.AddMonths(-1);
			double totalHours = (closestBillingDate - dateTime).TotalHours;
			if (totalHours == 0.0)
			{
				return 1.0;
			}
			DateTime seriesStart = seriesTimeVector.First<DateTime>();
			DateTime seriesEnd = seriesTimeVector.Last<DateTime>();
			DateTime seriesEndBillingDate = TOUCostUtils.GetClosestBillingDate(seriesTimeVector.Last<DateTime>(), billingDay);
			// When the whole series falls in one billing period, each element counts as one hour.
			// Example: 24 points in a 720-hour period give 24 / 720 ≈ 0.033.
			if (TOUCostUtils.GetClosestBillingDate(seriesStart, billingDay) == TOUCostUtils.GetClosestBillingDate(seriesEnd, billingDay))
			{
				return (double)seriesTimeVector.Count / totalHours;
			}
			if (dateTime < seriesTimeVector.First<DateTime>())
			{
				return (closestBillingDate - seriesTimeVector.First<DateTime>()).Days / totalHours;
			}
			if (seriesEndBillingDate == closestBillingDate)
			{
				return (seriesTimeVector.Last<DateTime>() - dateTime).Days / totalHours;
			}
			// A series that spans more than the current period and matches neither partial case
			// counts as the full period.
			return 1.0;
		}

		/// <summary>
		/// Inbound and outbound groups of the same kind share one calculation type. None is
		/// returned for non-network parameters, PF and any other group.
		/// </summary>
		internal static EnergyCalcType GetEnergyCalcType(MeasurementParameterBase param)
		{
			NetworkFeederMeasurementParameter networkFeederMeasurementParameter = param as NetworkFeederMeasurementParameter;
			if (networkFeederMeasurementParameter == null)
			{
				return EnergyCalcType.None;
			}
			switch (networkFeederMeasurementParameter.Group)
			{
				case Group.ENERGYINACT:
				case Group.ENERGYOUTACT:
					return EnergyCalcType.ConsuptionAct;
				case Group.ENERGYINREA:
				case Group.ENERGYOUTREA:
					return EnergyCalcType.ConsumtionReact;
				case Group.ENERGYAPP:
					return EnergyCalcType.ConsumptionApp;
				case Group.DEMANDINACT:
				case Group.DEMANDOUTACT:
					return EnergyCalcType.DemandAct;
				case Group.DEMANDINREA:
				case Group.DEMANDOUTREA:
					return EnergyCalcType.DemandReact;
				case Group.DEMANDAPP:
					return EnergyCalcType.DemandApp;
				default:
					return EnergyCalcType.None;
			}
		}

		/// <summary>
		/// Returns the largest valid sample and its time. The search starts at 0, so with no
		/// positive valid sample the result is (PQZDateTime.MinValue.DateTime, 0). Ties keep the
		/// earliest sample. demandTimeVector must be at least as long as the values.
		/// </summary>
		internal static Tuple<DateTime, double> GetMaxPeakDemandPerFeeder(EnergyIntervalEnum interval, MeasurementParameterAndValues values, List<PQZDateTime> demandTimeVector)
		{
			double num = 0.0;
			PQZDateTime pqzminValue = PQZDateTime.MinValue;
			for (int i = 0; i < values.MeasurementValues.Count; i++)
			{
				FENROBEXValue<float> pqsvalue = values.MeasurementValues[i] as FENROBEXValue<float>;
				if (pqsvalue != null && !float.IsNaN(pqsvalue.Value))
				{
					double sampleValue = (double)pqsvalue.Value;
					if (sampleValue > num)
					{
						num = sampleValue;
						pqzminValue = demandTimeVector[i];
					}
				}
			}
			return new Tuple<DateTime, double>(pqzminValue.DateTime, num);
		}

		/// <summary>
		/// Adds up, per timestamp, the values of every feeder whose parameter compares equal to
		/// param with ==, then returns the highest total and its time. An empty time vector gives
		/// (default DateTime, double.MinValue).
		/// </summary>
		internal static Tuple<DateTime, double> GetMaxPeakDemandPerParameter(MeasurementParameterBase param, Dictionary<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>> feederParameterBillingToDateMap, List<PQZDateTime> demandTimeVector)
		{
			List<Tuple<PQZDateTime, double>> list = new List<Tuple<PQZDateTime, double>>();
			if (demandTimeVector == null || demandTimeVector.Count == 0)
			{
				return new Tuple<DateTime, double>(default(DateTime), double.MinValue);
			}
			for (int i = 0; i < demandTimeVector.Count; i++)
			{
				list.Add(new Tuple<PQZDateTime, double>(demandTimeVector[i], 0.0));
			}
			foreach (List<MeasurementParameterAndValues> feederParameters in feederParameterBillingToDateMap.Values)
			{
				foreach (MeasurementParameterAndValues measurementParameterAndValues in feederParameters)
				{
					if (measurementParameterAndValues.MeasurementParameter == param)
					{
						// GetValues already divides by 1000, so the summed totals are in that
						// scale. Its range starts at the first timestamp, so in an ascending
						// vector values[j] lines up with demandTimeVector[j].
						List<Tuple<DateTime, double>> values = EnergyUtils.GetValues(demandTimeVector.First<PQZDateTime>(), demandTimeVector.Last<PQZDateTime>(), measurementParameterAndValues, demandTimeVector, false);
						if (values != null)
						{
							for (int j = 0; j < demandTimeVector.Count; j++)
							{
								if (j >= values.Count)
								{
									break;
								}
								double num = list[j].Item2 + values[j].Item2;
								list[j] = new Tuple<PQZDateTime, double>(demandTimeVector[j], num);
							}
						}
					}
				}
			}
			// The peak search starts at 0, so all-zero or negative totals return
			// PQZDateTime.MinValue's date with 0. Ties keep the earliest timestamp.
			double peakValue = 0.0;
			PQZDateTime pqzminValue = PQZDateTime.MinValue;
			for (int k = 0; k < list.Count; k++)
			{
				double item = list[k].Item2;
				if (item > peakValue)
				{
					peakValue = item;
					pqzminValue = demandTimeVector[k];
				}
			}
			return new Tuple<DateTime, double>(pqzminValue.DateTime, peakValue);
		}

		/// <summary>
		/// Sums the values that share a billing date. Example: 1.5 and 2.0 falling before the same
		/// billing date give one entry of 3.5.
		/// </summary>
		internal static Dictionary<DateTime, double> CalculateCunsumptionPerBillingDay(List<Tuple<DateTime, double>> mesurementValues, int billingDay)
		{
			Dictionary<DateTime, double> dictionary = new Dictionary<DateTime, double>();
			foreach (Tuple<DateTime, double> tuple in mesurementValues)
			{
				DateTime closestBillingDate = TOUCostUtils.GetClosestBillingDate(tuple.Item1, billingDay);
				if (dictionary.ContainsKey(closestBillingDate))
				{
					dictionary[closestBillingDate] += tuple.Item2;
				}
				else
				{
					dictionary[closestBillingDate] = tuple.Item2;
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Keeps, for each billing date, the largest value together with its own time. The
		/// comparison is strict, so on a tie the earlier point in input order stays.
		/// </summary>
		internal static Dictionary<DateTime, Tuple<DateTime, double>> CalculateDemandPerBillingDay(List<Tuple<DateTime, double>> mesurementValues, int billingDay)
		{
			Dictionary<DateTime, Tuple<DateTime, double>> dictionary = new Dictionary<DateTime, Tuple<DateTime, double>>();
			foreach (Tuple<DateTime, double> tuple in mesurementValues)
			{
				DateTime closestBillingDate = TOUCostUtils.GetClosestBillingDate(tuple.Item1, billingDay);
				if (dictionary.ContainsKey(closestBillingDate))
				{
					if (dictionary[closestBillingDate].Item2 < tuple.Item2)
					{
						dictionary[closestBillingDate] = new Tuple<DateTime, double>(tuple.Item1, tuple.Item2);
					}
				}
				else
				{
					dictionary[closestBillingDate] = new Tuple<DateTime, double>(tuple.Item1, tuple.Item2);
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Builds the cost object for chart bucket i and returns it. Consumption groups receive the
		/// bucket's samples in local time. Demand groups receive the stored billing period that
		/// matches the bucket, with its Percentage set. aggregatedForSteps is passed by ref and
		/// stays with the caller between calls.
		/// </summary>
		internal static CostEnergyObject CreateCostObj(
			Tuple<CustomDashboardDatasource, WidgetDataSource> data,
			PQZDateTime timeStamp,
			int i, List<PQZDateTime> chartTimeResolutionVector,
			List<PQZDateTime> chartTimeVector,
			KeyValuePair<Tuple<string, Guid, uint>,
				List<MeasurementParameterAndValues>> feederParams,
			ref double aggregatedForSteps,
			TOUConfigurationData billing,
			CostEnergyObject demandCostObject,
			bool isCompare,
			EnergyIntervalEnum? interval = null,
			Dictionary<Tuple<string, Guid, uint>,
				List<MeasurementParameterAndValues>> feederParameterBillingToDateMap = null)
		{
			CostEnergyObject costEnergyObject = new CostEnergyObject();
			PQZDateTime pqzdateTime = data.Item1.Resolution.GetUTCTimeRange(false).Item2;
			PQZTimeSpan pqztimeSpan = PQZTimeSpan.FromHours(1.0);
			// Each bucket runs to the next resolution timestamp. The last one runs to the end of
			// the widget's UTC range.
			if (i < chartTimeResolutionVector.Count - 1)
			{
				pqztimeSpan = chartTimeResolutionVector[i + 1] - timeStamp;
			}
			else
			{
				pqztimeSpan = pqzdateTime - chartTimeResolutionVector[i];
			}
			PQZDateTime bucketEnd = timeStamp.Add(pqztimeSpan);
			PQZDateTime localStart = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeStamp);
			PQZDateTime localEnd = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(bucketEnd);
			PQZTimeSpan pqztimeSpan2 = pqztimeSpan;
			PQZTimeSpan pqztimeSpan3 = default(PQZTimeSpan);
			// If the span is zero, or local start and end coincide, the end is pushed out by the
			// span once more, so the object never covers an empty range.
			if (pqztimeSpan2 == pqztimeSpan3 || localStart == localEnd)
			{
				localEnd = localEnd.Add(pqztimeSpan);
			}
			costEnergyObject.StartTime = localStart.DateTime;
			costEnergyObject.EndTime = localEnd.DateTime;
			costEnergyObject.IsCustom = true;
			foreach (MeasurementParameterAndValues measurementParameterAndValues in feederParams.Value)
			{
				NetworkFeederMeasurementParameter netParam = measurementParameterAndValues.MeasurementParameter as NetworkFeederMeasurementParameter;
				if (!(netParam == null))
				{
					// The billing-to-date total is computed only while the ref value is 0. Once it
					// holds a nonzero total, later calls and later parameters reuse it.
					if (feederParameterBillingToDateMap != null && aggregatedForSteps == 0.0)
					{
						aggregatedForSteps = EnergyUtils.GetBillngDateAggregatedSum(measurementParameterAndValues.MeasurementParameter, feederParameterBillingToDateMap);
					}
					// Only parameters covering all three phases together (UP123) are handled;
					// per-phase parameters are skipped.
					if (netParam.Phase == PhaseMeasurementEnum.UP123)
					{
						// Samples are selected against the UTC bucket bounds, and their times are
						// moved to local time afterwards.
						List<Tuple<DateTime, double>> bucketValues = EnergyUtils.ConvertValueswithUTCTimeToLocalTime(EnergyUtils.GetValues(timeStamp, bucketEnd, measurementParameterAndValues, chartTimeVector, false));
						// Consumption groups leave this list empty, which skips the demand-period
						// block below.
						List<DemandBillingCostPerPeriod> demandPeriods = new List<DemandBillingCostPerPeriod>();
						Group group = netParam.Group;
						switch (group)
						{
							case Group.ENERGYINACT:
								costEnergyObject.ConsumptionAct = bucketValues;
								break;
							case Group.ENERGYINREA:
								costEnergyObject.ConsumptionReact = bucketValues;
								break;
							case Group.ENERGYAPP:
								costEnergyObject.ConsumptionApp = bucketValues;
								break;
							case Group.DEMANDINACT:
								demandPeriods = demandCostObject.ActiveDemandMaxValueAccordingBillingDate;
								break;
							case Group.DEMANDINREA:
								demandPeriods = demandCostObject.ReactiveDemandMaxValueAccordingBillingDate;
								break;
							case Group.DEMANDAPP:
								demandPeriods = demandCostObject.AppDemandMaxValueAccordingBillingDate;
								break;
						}
						// The billing period is chosen by the billing date closest to the bucket's
						// local start. In compare mode the start is first shifted back by
						// CompareOffset, so the period of the compared range is matched.
						DateTime nextBillingDate = TOUCostUtils.GetClosestBillingDate(localStart.DateTime, billing.ConfigurationCollection.BillingDay);
						if (isCompare)
						{
							long ticks = localStart.DateTime.Ticks;
							pqztimeSpan3 = data.Item2.CompareOffset;
							nextBillingDate = TOUCostUtils.GetClosestBillingDate(new DateTime(ticks - pqztimeSpan3.TicksDateTimeFormat), billing.ConfigurationCollection.BillingDay);
						}
						if (demandPeriods.Count > 0)
						{
							// Only a period whose BillingEnd equals that date is used. Without
							// one, no demand data is attached.
							DemandBillingCostPerPeriod demandBillingCostPerPeriod = demandPeriods.FirstOrDefault((DemandBillingCostPerPeriod x) => x.BillingEnd == nextBillingDate);
							if (demandBillingCostPerPeriod != null)
							{
								PQZTimeSpan localSpan = localEnd - localStart;
								PQZDateTime widenedStart = localStart;
								PQZDateTime widenedEnd = localEnd;
								// The bucket is widened to a natural unit before its share is
								// taken. Under an hour becomes the hour containing localEnd.
								// Between one hour and one day becomes localEnd's whole day.
								// Between one and 31 days runs from localEnd's day to the first of
								// the next month. Spans of exactly one hour or one day, or 31 days
								// and more, keep the bucket bounds.
								if (localSpan.TotalHours < 1.0)
								{
									widenedEnd = new PQZDateTime(localEnd.Year, localEnd.Month, localEnd.Day, localEnd.Hour + 1, 0, 0);
									widenedStart = new PQZDateTime(localEnd.Year, localEnd.Month, localEnd.Day, localEnd.Hour, 0, 0);
								}
								else if (localSpan.TotalDays < 1.0 && localSpan.TotalHours > 1.0)
								{
									widenedEnd = new PQZDateTime(localEnd.Year, localEnd.Month, localEnd.Day + 1, 0, 0, 0);
									widenedStart = new PQZDateTime(localEnd.Year, localEnd.Month, localEnd.Day, 0, 0, 0);
								}
								else if (localSpan.TotalDays > 1.0 && localSpan.TotalDays < 31.0)
								{
									widenedEnd = new PQZDateTime(localEnd.Year, localEnd.Month + 1, 1, 0, 0, 0);
									widenedStart = new PQZDateTime(localEnd.Year, localEnd.Month, localEnd.Day, 0, 0, 0);
								}
								localSpan = widenedEnd - widenedStart;
								// Example: a 15-minute bucket ending 10:15 widens to 10:00–11:00,
								// so in a 720-hour period Percentage = 1 / 720. This writes into
								// the period object taken from demandCostObject itself, so every
								// holder of that object sees the change.
								demandBillingCostPerPeriod.Percentage = localSpan.TotalHours / demandBillingCostPerPeriod.Duration.TotalHours;
								group = netParam.Group;
								switch (group)
								{
									case Group.DEMANDINACT:
										costEnergyObject.ActiveDemandMaxValueAccordingBillingDate = new List<DemandBillingCostPerPeriod> { demandBillingCostPerPeriod };
										break;
									case Group.DEMANDINREA:
										costEnergyObject.ReactiveDemandMaxValueAccordingBillingDate = new List<DemandBillingCostPerPeriod> { demandBillingCostPerPeriod };
										break;
									case Group.DEMANDAPP:
										costEnergyObject.AppDemandMaxValueAccordingBillingDate = new List<DemandBillingCostPerPeriod> { demandBillingCostPerPeriod };
										break;
								}
							}
						}
						group = netParam.Group;
						if (group == Group.ENERGYINACT || group == Group.ENERGYINREA || group == Group.ENERGYAPP)
						{
							// The billing-to-date total is attached only for the three consumption
							// groups.
							costEnergyObject.AggregatedSumOfValuesFromBillingDate = aggregatedForSteps;
						}
					}
				}
			}
			return costEnergyObject;
		}

		/// <summary>
		/// Each point is divided by 1000 before the comparison, but the seed is compared as given.
		/// Example: seed (t0, 3.0) and point (t1, 4500) give (t1, 4.5). When nothing beats the
		/// seed, the seed itself is returned.
		/// </summary>
		internal static Tuple<DateTime, double> FindPeakValue(List<Tuple<DateTime, double>> l, Tuple<DateTime, double> billPeakVal)
		{
			Tuple<DateTime, double> tuple = billPeakVal;
			foreach (Tuple<DateTime, double> point in l)
			{
				if (point.Item2 / 1000.0 > tuple.Item2)
				{
					tuple = new Tuple<DateTime, double>(point.Item1, point.Item2 / 1000.0);
				}
			}
			return tuple;
		}

		/// <summary>
		/// Collects, from each feeder's list, the values of the first parameter that Equals param,
		/// and sums them with SumValues, which skips NaN and float.MinValue. A null param gives 0.
		/// </summary>
		internal static double GetBillngDateAggregatedSum(MeasurementParameterBase param, Dictionary<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>> feederParameterBillingToDateMap)
		{
			if (param == null)
			{
				return 0.0;
			}
			List<BaseValue> list = new List<BaseValue>();
			foreach (KeyValuePair<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>> keyValuePair in feederParameterBillingToDateMap)
			{
				MeasurementParameterAndValues measurementParameterAndValues = keyValuePair.Value.Find((MeasurementParameterAndValues x) => x.MeasurementParameter.Equals(param));
				if (measurementParameterAndValues != null && measurementParameterAndValues.MeasurementValues != null)
				{
					list.AddRange(measurementParameterAndValues.MeasurementValues);
				}
			}
			return EnergyUtils.SumValues(list);
		}

		/// <summary>
		/// Writes demand billing periods for one unit into periodly. periodly.Billing must already
		/// be set, because its billing day is read. An empty or null map returns before anything is
		/// written.
		/// </summary>
		internal static void UpdateBillingDemandCostObject(
			DateTime start,
			DateTime end,
			Dictionary<DateTime, Tuple<
			DateTime, double>> perBillingDate,
			ChargeUnitsEnum demandUnits,
			CostEnergyObject periodly,
			DateTime? timeStamp = null,
			int numOfeederWithParam = 1)
		{
			if (perBillingDate == null || perBillingDate.Count == 0)
			{
				return;
			}
			// A zero-length range is stretched to one hour.
			if (start == end)
			{
				end = end.AddHours(1.0);
			}
			periodly.StartTime = start;
			periodly.EndTime = end;
			periodly.IsCustom = true;
			List<Tuple<DateTime, Tuple<DateTime, double>>> list = new List<Tuple<DateTime, Tuple<DateTime, double>>>();
			foreach (KeyValuePair<DateTime, Tuple<DateTime, double>> keyValuePair in perBillingDate)
			{
				// Peaks are multiplied by 1000, reversing the division done by GetValues.
				list.Add(new Tuple<DateTime, Tuple<DateTime, double>>(keyValuePair.Key, new Tuple<DateTime, double>(keyValuePair.Value.Item1, keyValuePair.Value.Item2 * 1000.0)));
			}
			// With a timestamp, only the period of that timestamp's billing date is built, and the
			// unit's list is replaced by it. When no entry matches that date, the method returns
			// after setting only the times.
			if (timeStamp != null)
			{
				DateTime timeStampBillingDate = TOUCostUtils.GetClosestBillingDate(timeStamp.Value, periodly.Billing.ConfigurationCollection.BillingDay);
				Tuple<DateTime, Tuple<DateTime, double>> tuple = list.FirstOrDefault((Tuple<DateTime, Tuple<DateTime, double>> x) => x.Item1 == timeStampBillingDate);
				if (tuple == null)
				{
					return;
				}
				DemandBillingCostPerPeriod demandBillingCostPerPeriod = new DemandBillingCostPerPeriod
				{
					BillingStart = tuple.Item1.AddMonths(-1),
					BillingEnd = tuple.Item1,
					PeakDate = tuple.Item2.Item1,
					PeakValue = tuple.Item2.Item2
				};
				// Every branch sets Percentage to one hour's share of the period, for example
				// 1/720 for a 30-day period. The branches differ only in how the object's time
				// window is clipped to the period.
				demandBillingCostPerPeriod.Percentage = 1.0;
				if (start >= demandBillingCostPerPeriod.BillingStart && end < demandBillingCostPerPeriod.BillingEnd)
				{
					demandBillingCostPerPeriod.Percentage = 1.0 / demandBillingCostPerPeriod.Duration.TotalHours;
					periodly.StartTime = start;
					periodly.EndTime = end;
				}
				else if (start >= demandBillingCostPerPeriod.BillingStart && end >= demandBillingCostPerPeriod.BillingEnd)
				{
					demandBillingCostPerPeriod.Percentage = 1.0 / demandBillingCostPerPeriod.Duration.TotalHours;
					periodly.StartTime = start;
					periodly.EndTime = demandBillingCostPerPeriod.BillingEnd;
				}
				else
				{
					demandBillingCostPerPeriod.Percentage = 1.0 / demandBillingCostPerPeriod.Duration.TotalHours;
					periodly.StartTime = demandBillingCostPerPeriod.BillingStart;
					periodly.EndTime = demandBillingCostPerPeriod.BillingEnd;
				}
				switch (demandUnits)
				{
					case ChargeUnitsEnum.KW:
						periodly.ActiveDemandMaxValueAccordingBillingDate.Clear();
						periodly.ActiveDemandMaxValueAccordingBillingDate.Add(demandBillingCostPerPeriod);
						break;
					case ChargeUnitsEnum.KVAr:
						periodly.AppDemandMaxValueAccordingBillingDate.Clear();
						periodly.AppDemandMaxValueAccordingBillingDate.Add(demandBillingCostPerPeriod);
						break;
					case ChargeUnitsEnum.KVA:
						periodly.ReactiveDemandMaxValueAccordingBillingDate.Clear();
						periodly.ReactiveDemandMaxValueAccordingBillingDate.Add(demandBillingCostPerPeriod);
						break;
				}
				return;
			}
			// Without a timestamp, one period is appended per entry. The first starts one month
			// before the billing date closest to start, and each later one starts at the previous
			// entry's billing date. This follows the dictionary's enumeration order, so entries
			// are expected in chronological order.
			DateTime billingDate = TOUCostUtils.GetClosestBillingDate(start, periodly.Billing.ConfigurationCollection.BillingDay).AddMonths(-1);
			for (int i = 0; i < list.Count; i++)
			{
				DemandBillingCostPerPeriod demandBillingCostPerPeriod2 = new DemandBillingCostPerPeriod
				{
					BillingStart = billingDate,
					BillingEnd = list[i].Item1,
					PeakDate = list[i].Item2.Item1,
					PeakValue = list[i].Item2.Item2
				};
				demandBillingCostPerPeriod2.Percentage = 1.0;
				if (start >= demandBillingCostPerPeriod2.BillingStart && end < demandBillingCostPerPeriod2.BillingEnd)
				{
					demandBillingCostPerPeriod2.Percentage = 1.0 / demandBillingCostPerPeriod2.Duration.TotalHours;
				}
				else if (start >= demandBillingCostPerPeriod2.BillingStart && end >= demandBillingCostPerPeriod2.BillingEnd)
				{
					demandBillingCostPerPeriod2.Percentage = 1.0 / demandBillingCostPerPeriod2.Duration.TotalHours;
				}
				else
				{
					demandBillingCostPerPeriod2.Percentage = 1.0 / demandBillingCostPerPeriod2.Duration.TotalHours;
				}
				switch (demandUnits)
				{
					case ChargeUnitsEnum.KW:
						periodly.ActiveDemandMaxValueAccordingBillingDate.Add(demandBillingCostPerPeriod2);
						break;
					case ChargeUnitsEnum.KVAr:
						periodly.AppDemandMaxValueAccordingBillingDate.Add(demandBillingCostPerPeriod2);
						break;
					case ChargeUnitsEnum.KVA:
						periodly.ReactiveDemandMaxValueAccordingBillingDate.Add(demandBillingCostPerPeriod2);
						break;
				}
				// Both the next period's start and the start used in the range tests move to this
				// billing date.
				billingDate = (start = list[i].Item1);
			}
		}

		/// <summary>
		/// Returns one point per time-vector entry, at the site-local time, holding the sum over
		/// all feeders that have a parameter with the same short instant code as param. The same
		/// measurement on different feeders therefore adds up. numFeederWithParam counts the
		/// feeders that contributed.
		/// </summary>
		internal static List<Tuple<DateTime, double>> GetValuesByParamenter(
			MeasurementParameterBase param,
			Dictionary<Tuple<string, Guid, uint>,
				List<MeasurementParameterAndValues>> feederParameterBillingToDateMap,
			List<PQZDateTime> timeVector,
			out int numFeederWithParam)
		{
			List<Tuple<DateTime, double>> list = new List<Tuple<DateTime, double>>();
			numFeederWithParam = 0;
			foreach (PQZDateTime pqzdateTime in timeVector)
			{
				list.Add(new Tuple<DateTime, double>(LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(pqzdateTime.DateTime), 0.0));
			}
			if (feederParameterBillingToDateMap == null || feederParameterBillingToDateMap.Count == 0 || timeVector == null || timeVector.Count == 0)
			{
				return list;
			}
			foreach (KeyValuePair<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>> keyValuePair in feederParameterBillingToDateMap)
			{
				// Only the first matching parameter in each feeder's list is used.
				MeasurementParameterAndValues measurementParameterAndValues = keyValuePair.Value.Find((MeasurementParameterAndValues x) => x.MeasurementParameter.GetShortParameterCodeForInstant() == param.GetShortParameterCodeForInstant());

				if (measurementParameterAndValues != null)
				{
					// The end is one hour past the last timestamp, so the final sample falls
					// inside the half-open range.
					List<Tuple<DateTime, double>> values = EnergyUtils.GetValues(timeVector.First<PQZDateTime>(), timeVector.Last<PQZDateTime>().AddHours(1.0), measurementParameterAndValues, timeVector, true);
					for (int j = 0; j < timeVector.Count; j++)
					{
						if (j >= values.Count)
						{
							break;
						}
						if (list[j] != null)
						{
							list[j] = new Tuple<DateTime, double>(list[j].Item1, list[j].Item2 + values[j].Item2);
						}
						else
						{
							list[j] = values[j];
						}
					}
					numFeederWithParam++;
				}
			}
			return list;
		}

		/// <summary>
		/// Builds demand billing periods for a widget. The object's start and end come from the
		/// chart vector rebuilt for the resolution: the end is the second timestamp when there is
		/// more than one, otherwise the last. feedeParameterMap must not be empty, because its
		/// first entry is read.
		/// </summary>
		internal static CostEnergyObject CreateCostObjectForDemand(
			Dictionary<Tuple<string, Guid, uint>,
			List<MeasurementParameterAndValues>>
			feederParameterBillingToDateMap,
			Dictionary<Tuple<string,
				Guid,
				uint>, List<MeasurementParameterAndValues>>
			feedeParameterMap,
			Tuple<CustomDashboardDatasource,
				WidgetDataSource> WidgetData,
			bool isCompare)
		{
			CostEnergyObject costEnergyObject = new CostEnergyObject();
			List<PQZDateTime> list = WidgetData.Item2.ChartTimeVector;
			List<PQZDateTime> chartTimeVectorByBillingDate = WidgetData.Item2.ChartTimeVectorByBillingDate;
			list = EnergyDateTimeUtils.CreateChartTimeVector(WidgetData.Item2.Resolution, WidgetData.Item2.ChartTimeVector);
			CostEnergyObject costEnergyObject2 = costEnergyObject;
			costEnergyObject2.StartTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(list.First<PQZDateTime>().DateTime);
			DateTime startTime = costEnergyObject.StartTime;
			costEnergyObject.EndTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(list.Last<PQZDateTime>().DateTime);
			DateTime endTime = costEnergyObject.EndTime;
			if (list.Count > 1)
			{
				costEnergyObject.EndTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(list[1].DateTime);
				endTime = costEnergyObject.EndTime;
			}
			costEnergyObject.IsCustom = true;
			// In compare mode only the local start and end passed on to the billing periods are
			// shifted back by CompareOffset. The object's own StartTime and EndTime stay
			// unshifted.
			if (isCompare)
			{
				long ticks = startTime.Ticks;
				PQZTimeSpan compareOffset = WidgetData.Item2.CompareOffset;
				startTime = new DateTime(ticks - compareOffset.TicksDateTimeFormat);
				long endTicks = endTime.Ticks;
				compareOffset = WidgetData.Item2.CompareOffset;
				endTime = new DateTime(endTicks - compareOffset.TicksDateTimeFormat);
			}
			// All feeders must share one TOU configuration ID. Otherwise the object is returned
			// with only its times set and no billing.
			if (!WidgetData.Item1.TOUConfigurationsMap.Values.All((TOUConfigurationData x) => x.TouConfigurationID == (WidgetData.Item1.TOUConfigurationsMap.First<KeyValuePair<Tuple<string, Guid, uint>, TOUConfigurationData>>()).Value.TouConfigurationID))
			{
				return costEnergyObject;
			}
			KeyValuePair<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>> value = feedeParameterMap.First<KeyValuePair<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>>>();
			WidgetData.Item1.TOUConfigurationsMap.TryGetValue(value.Key, out TOUConfigurationData touconfigurationData);
			if (touconfigurationData == null)
			{
				return costEnergyObject;
			}
			// Billing must be set before UpdateBillingDemandCostObject runs, because that method
			// reads the billing day from it.
			costEnergyObject.Billing = touconfigurationData;
			int numOfeederWithParam = 1;
			// The parameters are taken from the first feeder's list only, and all feeders' values
			// are summed by short code. When billing-to-date data exists, those values (on
			// ChartTimeVectorByBillingDate) are merged with the current range before peaks are
			// found.
			if (feederParameterBillingToDateMap != null && feederParameterBillingToDateMap.Count > 0)
			{
				value = feederParameterBillingToDateMap.First<KeyValuePair<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>>>();
				foreach (MeasurementParameterAndValues measurementParameterAndValues in value.Value)
				{
					NetworkFeederMeasurementParameter netParam = measurementParameterAndValues.MeasurementParameter as NetworkFeederMeasurementParameter;
					Dictionary<DateTime, Tuple<DateTime, double>> perBillingDate = null;
					if (!(netParam == null))
					{
						if (netParam.Group == Group.DEMANDAPP || netParam.Group == Group.DEMANDINACT || netParam.Group == Group.DEMANDINREA)
						{
							List<Tuple<DateTime, double>> demandValues = new List<Tuple<DateTime, double>>();
							int num = 1;
							demandValues.AddRange(EnergyUtils.GetValuesByParamenter(measurementParameterAndValues.MeasurementParameter, feederParameterBillingToDateMap, chartTimeVectorByBillingDate, out num));
							demandValues.AddRange(EnergyUtils.GetValuesByParamenter(measurementParameterAndValues.MeasurementParameter, feedeParameterMap, WidgetData.Item2.ChartTimeVector, out numOfeederWithParam));
							perBillingDate = EnergyUtils.CalculateDemandPerBillingDay(demandValues, touconfigurationData.ConfigurationCollection.BillingDay);
						}
						if (netParam.Group == Group.DEMANDINACT)
						{
							// For groups other than the three demand groups perBillingDate stays
							// null, and nothing is written for them.
							EnergyUtils.UpdateBillingDemandCostObject(startTime, endTime, perBillingDate, ChargeUnitsEnum.KW, costEnergyObject, null, numOfeederWithParam);
						}
						else
						{
							if (netParam.Group == Group.DEMANDAPP)
							{
								EnergyUtils.UpdateBillingDemandCostObject(startTime, endTime, perBillingDate, ChargeUnitsEnum.KVAr, costEnergyObject, null, numOfeederWithParam);
							}
							else
							{
								if (netParam.Group == Group.DEMANDINREA)
								{
									EnergyUtils.UpdateBillingDemandCostObject(startTime, endTime, perBillingDate, ChargeUnitsEnum.KVA, costEnergyObject, null, numOfeederWithParam);
								}
							}
						}
					}
				}
			}
			else if (feedeParameterMap != null && feedeParameterMap.Count > 0)
			{
				value = feedeParameterMap.First<KeyValuePair<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>>>();
				foreach (MeasurementParameterAndValues measurementParameterAndValues2 in value.Value)
				{
					NetworkFeederMeasurementParameter netParam2 = measurementParameterAndValues2.MeasurementParameter as NetworkFeederMeasurementParameter;
					Dictionary<DateTime, Tuple<DateTime, double>> perBillingDate2 = null;
					if (!(netParam2 == null))
					{
						if (netParam2.Group == Group.DEMANDAPP || netParam2.Group == Group.DEMANDINACT || netParam2.Group == Group.DEMANDINREA)
						{
							List<Tuple<DateTime, double>> valuesByParamenter = EnergyUtils.GetValuesByParamenter(measurementParameterAndValues2.MeasurementParameter, feedeParameterMap, WidgetData.Item2.ChartTimeVector, out numOfeederWithParam);
							perBillingDate2 = EnergyUtils.CalculateDemandPerBillingDay(valuesByParamenter, touconfigurationData.ConfigurationCollection.BillingDay);
						}
						if (netParam2.Group == Group.DEMANDINACT)
						{
							EnergyUtils.UpdateBillingDemandCostObject(startTime, endTime, perBillingDate2, ChargeUnitsEnum.KW, costEnergyObject, null, numOfeederWithParam);
						}
						else
						{
							if (netParam2.Group == Group.DEMANDAPP)
							{
								EnergyUtils.UpdateBillingDemandCostObject(startTime, endTime, perBillingDate2, ChargeUnitsEnum.KVAr, costEnergyObject, null, numOfeederWithParam);
							}
							else
							{
								if (netParam2.Group == Group.DEMANDINREA)
								{
									EnergyUtils.UpdateBillingDemandCostObject(startTime, endTime, perBillingDate2, ChargeUnitsEnum.KVA, costEnergyObject, null, numOfeederWithParam);
								}
							}
						}
					}
				}
			}
			return costEnergyObject;
		}

		/// <summary>
		/// Sums points into time buckets and returns one (time, sum) pair per bucket in the
		/// dictionary's enumeration order. points[i] pairs with ChartTimeVector[i], and the loop
		/// stops when either list ends.
		/// </summary>
		public static List<Tuple<PQZDateTime, double>> GroupByResolutionVector(
			WidgetDataSource widgetData,
			List<double> points,
			List<PQZDateTime> timeVectorByResolution,
			bool hourRes,
			PlanChargeData charge = null)
		{
			Dictionary<PQZDateTime, double> dictionary = new Dictionary<PQZDateTime, double>();
			List<PQZDateTime> list = EnergyDateTimeUtils.ConvertListOfUtcToLocalTime(timeVectorByResolution);
			int num = -1;
			for (int i = 0; i < widgetData.ChartTimeVector.Count; i++)
			{
				if (i >= points.Count)
				{
					break;
				}
				double pointValue = points[i];
				PQZDateTime pqzdateTime = widgetData.ChartTimeVector[i];
				PQZDateTime localTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(widgetData.ChartTimeVector[i]);
				PQZDateTime bucketTime = default(PQZDateTime);
				// For demand charges only the first point of each local hour is kept, while other
				// charges take every point. Example: demand points at 10:00, 10:15 and 10:30 add
				// only the 10:00 value.
				if (num != localTime.Hour || charge == null || charge.ChargeType != ChargeTypeEnum.Demand)
				{
					num = localTime.Hour;
					// Hour resolution keys buckets by the raw UTC chart time. The other
					// resolutions key by a local time.
					if (hourRes)
					{
						if (dictionary.ContainsKey(pqzdateTime))
						{
							double bucketSum = dictionary[pqzdateTime];
							dictionary[pqzdateTime] = bucketSum + pointValue;
						}
						else
						{
							dictionary[pqzdateTime] = pointValue;
						}
					}
					else
					{
						switch (widgetData.Resolution)
						{
							case Resolution.Day:
							case Resolution.Today:
							case Resolution.Yesterday:
							case Resolution.PreviousDay:
							case Resolution.SameDayLastWeek:
							case Resolution.SameDayLastYear:
							case Resolution.SameDayOfWeekLastYear:
								bucketTime = localTime;
								break;
							case Resolution.Week:
							case Resolution.Month:
							case Resolution.Last7Days:
							case Resolution.ThisWeek:
							case Resolution.LastWeek:
							case Resolution.Last30Days:
							case Resolution.ThisMonth:
							case Resolution.LastMonth:
								// Week and month views map each point to the local resolution
								// entry of the same calendar day. Year views match by month.
								bucketTime = list.FirstOrDefault((PQZDateTime x) => x.Day == localTime.Day && x.Month == localTime.Month && x.Year == localTime.Year);
								break;
							case Resolution.Year:
							case Resolution.Last12Month:
							case Resolution.ThisYear:
							case Resolution.LastYear:
								bucketTime = list.FirstOrDefault((PQZDateTime x) => x.Month == localTime.Month && x.Year == localTime.Year);
								break;
							case Resolution.Custom:
							case Resolution.CustomPeriod:
								{
									PQZTimeSpan timeSpan = default(PQZTimeSpan);
									timeSpan = list.Last<PQZDateTime>() - list.First<PQZDateTime>();
									// Custom ranges choose by the length of the local vector:
									// under 2 days keeps each point's own time, under 98 days
									// groups by day, longer groups by month.
									if (timeSpan.Days < 2)
									{
										bucketTime = localTime;
									}
									else if (timeSpan.Days < 98)
									{
										bucketTime = list.FirstOrDefault((PQZDateTime x) => x.Day == localTime.Day && x.Month == localTime.Month && x.Year == localTime.Year);
									}
									else
									{
										bucketTime = list.FirstOrDefault((PQZDateTime x) => x.Month == localTime.Month && x.Year == localTime.Year);
									}
									break;
								}
							default:
								bucketTime = localTime;
								break;
						}
						// A point with no matching bucket gets a default PQZDateTime and is
						// dropped.
						if (!bucketTime.Equals(new PQZDateTime()))
						{
							if (dictionary.ContainsKey(bucketTime))
							{
								double bucketSum = dictionary[bucketTime];
								dictionary[bucketTime] = bucketSum + pointValue;
							}
							else
							{
								dictionary[bucketTime] = pointValue;
							}
						}
					}
				}
			}
			List<Tuple<PQZDateTime, double>> groupedValues = new List<Tuple<PQZDateTime, double>>();
			foreach (KeyValuePair<PQZDateTime, double> keyValuePair in dictionary)
			{
				groupedValues.Add(new Tuple<PQZDateTime, double>(keyValuePair.Key, keyValuePair.Value));
			}
			return groupedValues;
		}

		/// <summary>
		/// Returns true only if every selected feeder has billing attached and all share the same
		/// billing. The first failing check sets the tooltip. The window is enabled to match the
		/// result, and a null window is allowed.
		/// </summary>
		public static bool CheckBillingOfSelectedFeedersAreOK(IEnergyDataSource rowData, BaseConsumptionWindowViewModel consumptionWindow)
		{
			bool flag = false;
			if (!rowData.IsAllSelectedFeedersAttachedToBilling())
			{
				if (consumptionWindow != null)
				{
					consumptionWindow.BillingErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("Energy_BillingNotAttached_ToolTip", "Billing is not attached to all of selected feeders");
				}
			}
			else if (!rowData.IsSameBillingAttachedToFeeders())
			{
				if (consumptionWindow != null)
				{
					consumptionWindow.BillingErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Wizard_SelectFeeder_DefferentBillingMessage", "Different billings are attached to feeders");
				}
			}
			else
			{
				flag = true;
			}
			if (consumptionWindow != null)
			{
				consumptionWindow.IsEnabled = flag;
			}
			return flag;
		}

		/// <summary>
		/// Turns demand samples into one value per chart bucket, with NaN and non-float samples
		/// counted as 0. When both vectors have the same length the samples are copied one-to-one,
		/// and the output length then follows MeasurementValues.
		/// </summary>
		public static List<double> AdjustVector(List<PQZDateTime> chartTimeVector, List<PQZDateTime> demandTimeVector, KeyValuePair<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues> keyAndVal)
		{
			List<double> list = new List<double>();
			int num = 0;
			PQZTimeSpan interval = PQZTimeSpan.FromHours(1.0);
			if (chartTimeVector.Count == demandTimeVector.Count)
			{
				foreach (BaseValue baseValue in keyAndVal.Value.MeasurementValues)
				{
					FENROBEXValue<float> pqsvalue = baseValue as FENROBEXValue<float>;
					if (pqsvalue != null && !float.IsNaN(pqsvalue.Value))
					{
						list.Add((double)pqsvalue.Value);
					}
					else
					{
						list.Add(0.0);
					}
				}
				return list;
			}
			// The bucket width is the distance between the first two chart times, or one hour when
			// there are fewer than two.
			if (chartTimeVector.Count > 1)
			{
				interval = chartTimeVector[1] - chartTimeVector[0];
			}
			for (int i = 0; i < chartTimeVector.Count; i++)
			{
				double bucketPeak = 0.0;
				// The demand index persists across buckets, so each sample is used once. Samples
				// before the first bucket fall into it. Example: chart times 00:00 and 01:00 with
				// demand 00:00 = 3, 00:30 = 5, 01:00 = 2 give [5, 2].
				for (; num < demandTimeVector.Count; num++)
				{
					if (demandTimeVector[num] >= chartTimeVector[i] + interval)
					{
						break;
					}
					FENROBEXValue<float> pqsvalue2 = keyAndVal.Value.MeasurementValues[num] as FENROBEXValue<float>;
					if (pqsvalue2 != null && !float.IsNaN(pqsvalue2.Value))
					{
						bucketPeak = Math.Max(bucketPeak, (double)pqsvalue2.Value);
					}
					else
					{
						// Invalid samples count as 0, so a bucket's result is never below 0.
						bucketPeak = Math.Max(bucketPeak, 0.0);
					}
				}
				list.Add(bucketPeak);
			}
			return list;
		}

		/// <summary>
		/// Only NotPossible, Hour1, ThreeHours and Day1 have their own mapping. Every other
		/// interval, such as Minute15, Hour2 or SixHours, becomes one hour.
		/// </summary>
		public static IntervalSynchronized ConvertEnergyIntervalToSyncInterval(EnergyIntervalEnum energyInteval)
		{
			IntervalSynchronized intervalSynchronized;
			switch (energyInteval)
			{
				case EnergyIntervalEnum.NotPossible:
					intervalSynchronized = IntervalSynchronized.ISX;
					break;
				case EnergyIntervalEnum.Hour1:
					intervalSynchronized = IntervalSynchronized.IS1HOUR;
					break;
				case EnergyIntervalEnum.ThreeHours:
					intervalSynchronized = IntervalSynchronized.Minutes180;
					break;
				case EnergyIntervalEnum.Day1:
					intervalSynchronized = IntervalSynchronized.IS1DAY;
					break;
				default:
					intervalSynchronized = IntervalSynchronized.IS1HOUR;
					break;
			}
			return intervalSynchronized;
		}

		/// <summary>
		/// Extension method. Arrangements not listed stay ByFeeders.
		/// </summary>
		internal static GroupingType ConvertToGroupingType(this WidgetParameterArrangement arrangementType)
		{
			GroupingType groupingType = GroupingType.ByFeeders;
			switch (arrangementType)
			{
				case WidgetParameterArrangement.Time:
					groupingType = GroupingType.ByTime;
					break;
				case WidgetParameterArrangement.Tariff:
					groupingType = GroupingType.ByTariffs;
					break;
				case WidgetParameterArrangement.Shifts:
					groupingType = GroupingType.ByShifts;
					break;
				case WidgetParameterArrangement.Feeders:
					groupingType = GroupingType.ByFeeders;
					break;
			}
			return groupingType;
		}

		/// <summary>
		/// Returns a new list with the same values, each time moved from UTC to site-local time.
		/// </summary>
		private static List<Tuple<DateTime, double>> ConvertValueswithUTCTimeToLocalTime(List<Tuple<DateTime, double>> l)
		{
			List<Tuple<DateTime, double>> list = new List<Tuple<DateTime, double>>();
			foreach (Tuple<DateTime, double> tuple in l)
			{
				list.Add(new Tuple<DateTime, double>(LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(tuple.Item1), tuple.Item2));
			}
			return list;
		}
	}
}
