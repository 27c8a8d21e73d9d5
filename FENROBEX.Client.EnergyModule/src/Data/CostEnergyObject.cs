/*
 * Holds one time window's energy series, demand peaks and per-billing-period demand maxima, and
 * serves them through the IEnergyData interface. Callers fill the properties; most getters hand
 * them back unchanged. Helper methods split the window [StartTime, EndTime) into days, months or
 * hours and return either the start points or the share of each calendar day or month that the
 * window covers. GetBillingDemandsPerPeriod divides each stored demand peak by 1000. Outside
 * custom mode it also clips each billing period to the window and records what share of the period
 * lies inside it.
 */
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Utils;
using TelroLor;
using System;
using System.Collections.Generic;
using FENROBEX.Data.TOU.Enums;

namespace FENROBEX.Client.EnergyModule.Data
{
    public class CostEnergyObject : FENROBEX.Data.TOU.Utils.IEnergyData
    {
        public FENROBEX.Data.TOU.TOUConfigurationData Billing { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public Tuple<DateTime, double> PeakDemandAct { get; set; }
        public Tuple<DateTime, double> PeakDemandApp { get; set; }
        public Tuple<DateTime, double> PeakDemandReact { get; set; }
        /// <summary>
        /// Set by callers and returned unchanged by GetAggregateSumFromBillingDate.
        /// </summary>
        public Tuple<double, double> aggregatedPreviousAndCurrendSum { get; set; }
        public double AggregatedSumOfValuesFromBillingDate { get; set; }
        /// <summary>
        /// When true, GetBillingDemandsPerPeriod copies the stored demand periods without clipping
        /// them to StartTime and EndTime.
        /// </summary>
        public bool IsCustom { get; set; }
        /// <summary>
        /// Returns, for each calendar day the window touches, the fraction of that day inside the
        /// window; it is empty when StartTime is not before EndTime. Example: 10:00 on day 1 to
        /// 06:00 on day 2 gives 14/24 ≈ 0.583 and then 6/24 = 0.25.
        /// </summary>
        public List<double> GetDayPeriods()
        {
            var ret = new List<double>();
            DateTime time = StartTime;
            while (time < EndTime)
            {
                // After the first pass, time is already midnight, so only the first day can be cut
                // short at its start.
                DateTime startDay = new DateTime(time.Year, time.Month, time.Day, 0, 0, 0);
                DateTime endDay = startDay.AddDays(1);
                double retPeriod = 0;
                // Only the day that holds EndTime takes this branch; an EndTime of exactly
                // midnight falls to the else branch and counts the previous day as whole.
                if (endDay > EndTime)
                {
                    retPeriod = (EndTime - time).TotalDays / (endDay - startDay).TotalDays;
                }
                else
                {
                    retPeriod = (endDay - time).TotalDays / (endDay - startDay).TotalDays;
                }
                ret.Add(retPeriod);
                time = endDay;
            }
            return ret;
        }

        /// <summary>
        /// The first entry is StartTime with its time of day; every later entry is a midnight
        /// before EndTime. Example: 10:00 on day 1 to midnight on day 3 gives day 1 10:00 and day 2
        /// 00:00.
        /// </summary>
        public List<DateTime> GetListOfDays()
        {
            var ret = new List<DateTime>();
            DateTime time = StartTime;
            while (time < EndTime)
            {
                ret.Add(time);
                // Subtracts the time of day to reach midnight, then adds one day to reach the next
                // day's start.
                var roundToDays = time - new DateTime(time.Year, time.Month, time.Day);
                time = time - roundToDays;
                time = time + TimeSpan.FromDays(1);
            }
            return ret;
        }
        /// <summary>
        /// StartTime is added even when it is not before EndTime, so the list always has at least
        /// one entry. Example: 15 Nov to 10 Feb gives 15 Nov, 1 Dec, 1 Jan, 1 Feb.
        /// </summary>
        public System.Collections.Generic.List<DateTime> GetListOfMonth()
        {
            var ret = new List<DateTime>();
            DateTime time = StartTime;
            ret.Add(time);
            // December rolls over to 1 January of the next year; every other month moves to the
            // first of the following month.
            var newMonth = new DateTime((time.Month < 12 ? time.Year : time.Year + 1), (time.Month < 12 ? time.Month + 1 : 1), 1);
            while (newMonth < EndTime)
            {
                ret.Add(newMonth);
                newMonth = new DateTime((newMonth.Month < 12 ? newMonth.Year : newMonth.Year + 1), (newMonth.Month < 12 ? newMonth.Month + 1 : 1), 1);
            }

            return ret;
        }
        /// <summary>
        /// Like GetDayPeriods, but per calendar month, with the month's own length (28 to 31 days)
        /// as the denominator. Example: 16 Jan to 1 Mar in a non-leap year gives 16/31 ≈ 0.516 for
        /// January and 28/28 = 1 for February.
        /// </summary>
        public List<double> GetMonthPeriods()
        {
            var ret = new List<double>();
            DateTime time = StartTime;
            while (time < EndTime)
            {
                DateTime startDay = new DateTime(time.Year, time.Month, 1);
                DateTime endDay = startDay.AddMonths(1);
                double retPeriod = 0;
                if (endDay > EndTime)
                {
                    retPeriod = (EndTime - time).TotalDays / (endDay - startDay).TotalDays;
                }
                else
                {
                    retPeriod = (endDay - time).TotalDays / (endDay - startDay).TotalDays;
                }
                ret.Add(retPeriod);
                time = endDay;
            }
            return ret;
        }

        /// <summary>
        /// The raw series lists start empty rather than null.
        /// </summary>
        public List<Tuple<DateTime, double>> ConsumptionAct { get; set; } = new List<Tuple<DateTime, double>>();
        public List<Tuple<DateTime, double>> ConsumptionApp { get; set; } = new List<Tuple<DateTime, double>>();
        public List<Tuple<DateTime, double>> ConsumptionReact { get; set; } = new List<Tuple<DateTime, double>>();
        public List<Tuple<DateTime, double>> DemandAct { get; set; } = new List<Tuple<DateTime, double>>();
        public List<Tuple<DateTime, double>> DemandApp { get; set; } = new List<Tuple<DateTime, double>>();
        public List<Tuple<DateTime, double>> DemandReact { get; set; } = new List<Tuple<DateTime, double>>();


        /// <summary>
        /// Demand maxima per billing period, one list per unit, chosen by unit in
        /// GetBillingDemandsPerPeriod.
        /// </summary>
        public List<DemandBillingCostPerPeriod> ActiveDemandMaxValueAccordingBillingDate { get; set; } = new List<DemandBillingCostPerPeriod>();
        public List<DemandBillingCostPerPeriod> ReactiveDemandMaxValueAccordingBillingDate { get; set; } = new List<DemandBillingCostPerPeriod>();
        public List<DemandBillingCostPerPeriod> AppDemandMaxValueAccordingBillingDate { get; set; } = new List<DemandBillingCostPerPeriod>();
        /// <summary>
        /// Keyed by an int, then by a DateTime; the matching Get methods return these dictionaries
        /// themselves.
        /// </summary>
        public Dictionary<int, Dictionary<DateTime, double>> BillingDateValuesAggregatedByChargeID { get; set; } = new Dictionary<int, Dictionary<DateTime, double>>();
        public Dictionary<int, Dictionary<DateTime, double>> BillingDateCostAggregatedByChargeID { get; set; } = new Dictionary<int, Dictionary<DateTime, double>>();
        /// <summary>
        /// The three peak getters return the peak properties as set, or null if they were never
        /// assigned.
        /// </summary>
        public Tuple<DateTime, double> DemandActPeak()
        {
            return PeakDemandAct;
        }

        public Tuple<DateTime, double> DemandAppPeak()
        {
            return PeakDemandApp;
        }

        public Tuple<DateTime, double> DemandReactPeak()
        {
            return PeakDemandReact;
        }

        public List<Tuple<DateTime, double>> PeakDemandPerBillingDates = new List<Tuple<DateTime, double>>();
        /// <summary>
        /// Defaults to 1, so GetPeriodPercentageFromTotal returns 1 unless a caller sets another
        /// value.
        /// </summary>
        public double PeriodPercentageFromTotal { get; set; } = 1;

        public double GetPeriodPercentageFromTotal()
        {
            return PeriodPercentageFromTotal;
        }

        /// <summary>
        /// Steps one hour at a time from StartTime and keeps its minutes. Example: 10:30 to 13:00
        /// gives 10:30, 11:30 and 12:30.
        /// </summary>
        public List<DateTime> GetHours()
        {
            var list = new List<DateTime>();

            for (DateTime i = StartTime; i < EndTime; i = i.Add(TimeSpan.FromHours(1)))
            {
                list.Add(i);
            }

            return list;
        }

        /// <summary>
        /// Each tuple holds a [start, end) range and its consumption, searched by
        /// GetTotalConsumption.
        /// </summary>
        public List<Tuple<DateTime, DateTime, double>> ConsumptionBilling { get; set; } = new List<Tuple<DateTime, DateTime, double>>();
        /// <summary>
        /// Returns the consumption of the first range in list order that contains the date; a
        /// range's end is excluded, and a date in no range gives 0.
        /// </summary>
        public double GetTotalConsumption(DateTime date)
        {
            var ret = 0.0;
            foreach (var item in ConsumptionBilling)
            {
                if (date >= item.Item1 && date < item.Item2)
                {
                    return item.Item3;
                }
            }
            return ret;
        }

        public Dictionary<int, Dictionary<DateTime, double>> GetBillingDateValuesAggregatedByChargeID()
        {
            return BillingDateValuesAggregatedByChargeID;
        }
        public Dictionary<int, Dictionary<DateTime, double>> GetBillingDateCostsAggregatedByChargeID()
        {
            return BillingDateCostAggregatedByChargeID;
        }

        public Tuple<double, double> GetAggregateSumFromBillingDate()
        {
            return aggregatedPreviousAndCurrendSum;
        }

        public double GetAggregateSumOfValuesFromBillingDate()
        {
            return AggregatedSumOfValuesFromBillingDate;
        }

        /// <summary>
        /// Returns demand periods for one unit, with each peak divided by 1000 (2500 becomes 2.5).
        /// </summary>
        public IEnumerable<DemandBillingCostPerPeriod> GetBillingDemandsPerPeriod(ChargeUnitsEnum demandType)
        {
            var ret = new List<DemandBillingCostPerPeriod>();
            // Custom mode copies every stored period, keeping its own start, end and percentage; a
            // unit other than the three listed gives an empty list.
            if (IsCustom)
            {
                switch (demandType)
                {
                    case ChargeUnitsEnum.KW:
                        foreach (var act in ActiveDemandMaxValueAccordingBillingDate)
                        {
                            ret.Add(new DemandBillingCostPerPeriod() { BillingStart = act.BillingStart, PeakValue = (act.PeakValue / 1000), BillingEnd = act.BillingEnd, Percentage = act.Percentage, PeakDate = act.PeakDate });
                        }
                        break;
                    case ChargeUnitsEnum.KVAr:
                        foreach (var react in ReactiveDemandMaxValueAccordingBillingDate)
                        {
                            ret.Add(new DemandBillingCostPerPeriod() { BillingStart = react.BillingStart, PeakValue = (react.PeakValue / 1000), BillingEnd = react.BillingEnd, Percentage = react.Percentage, PeakDate = react.PeakDate });
                        }
                        break;
                    case ChargeUnitsEnum.KVA:
                        foreach (var app in AppDemandMaxValueAccordingBillingDate)
                        {
                            ret.Add(new DemandBillingCostPerPeriod() { BillingStart = app.BillingStart, PeakValue = (app.PeakValue / 1000), BillingEnd = app.BillingEnd, Percentage = app.Percentage, PeakDate = app.PeakDate });
                        }
                        break;
                }
                return ret;
            }
            // The non-custom path needs one of the three units so that list gets assigned.
            List<DemandBillingCostPerPeriod> list = null;
            switch (demandType)
            {
                case ChargeUnitsEnum.KW:
                    list = ActiveDemandMaxValueAccordingBillingDate;
                    break;
                case ChargeUnitsEnum.KVAr:
                    list = ReactiveDemandMaxValueAccordingBillingDate;
                    break;
                case ChargeUnitsEnum.KVA:
                    list = AppDemandMaxValueAccordingBillingDate;
                    break;
            }
            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];

                // Skips periods that do not overlap the window; a period that only touches the
                // window at one boundary counts as outside.
                if (EndTime <= list[i].BillingStart || StartTime >= list[i].BillingEnd)
                {
                    continue;
                }

                // The period spans the whole window, so the share is window hours over period
                // hours. Example: a 24-hour window in a 720-hour period gives 24/720 ≈ 0.033.
                if (list[i].BillingStart <= StartTime && list[i].BillingEnd > EndTime)
                {
                    var averageValue = (EndTime - StartTime).TotalHours / list[i].Duration.TotalHours;
                    ret.Add(new DemandBillingCostPerPeriod() { BillingStart = StartTime, PeakValue = (item.PeakValue / 1000), BillingEnd = EndTime, Percentage = averageValue, PeakDate = item.PeakDate });
                    continue;
                }

                // The period began at or before StartTime and ends inside the window, so the share
                // is from StartTime to the period's end. Example: 48 of 720 hours gives ≈ 0.067.
                if (list[i].BillingStart <= StartTime)
                {
                    var percentage = (item.BillingEnd - StartTime).TotalHours / item.Duration.TotalHours;
                    ret.Add(new DemandBillingCostPerPeriod() { BillingStart = StartTime, PeakValue = (item.PeakValue / 1000), BillingEnd = item.BillingEnd, Percentage = percentage, PeakDate = item.PeakDate });
                    continue;
                }

                // The period starts inside the window and runs past EndTime, so the share is from
                // the period's start to EndTime.
                if (list[i].BillingEnd > EndTime)
                {
                    var percentage = (EndTime - item.BillingStart).TotalHours / item.Duration.TotalHours;
                    ret.Add(new DemandBillingCostPerPeriod() { BillingStart = item.BillingStart, PeakValue = (item.PeakValue / 1000), BillingEnd = EndTime, Percentage = percentage, PeakDate = item.PeakDate });
                    continue;
                }

                // The period lies wholly within the window, so it counts in full.
                ret.Add(new DemandBillingCostPerPeriod() { BillingStart = item.BillingStart, PeakValue = (item.PeakValue / 1000), BillingEnd = item.BillingEnd, Percentage = 1d, PeakDate = item.PeakDate });
            }
            return ret;
        }
    }
}
