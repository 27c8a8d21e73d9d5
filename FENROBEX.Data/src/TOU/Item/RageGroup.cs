/*
 * Prices consumption and demand against tiered ranges, where each range prices the portion of a
 * quantity that lies between From and To. The group keeps one record of ranges per weekday,
 * indexed directly by DayOfWeek, Sunday = 0. For consumption, readings are first collapsed into
 * one total or maximum per day. Each daily amount is then priced against a running total kept on
 * the caller's IEnergyData, so an amount that crosses a tier boundary is split between the tiers.
 * Demand pricing takes a single peak and charges each tier up to it. Because that running total is
 * shared and updated in place, calls must be made in time order.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.TOU.Utils;
using System.Linq;

namespace FENROBEX.Data.TOU.Item
{
    /// <summary>
    /// Unlike the daily group, weekday positions here come straight from DayOfWeek and do not
    /// depend on a configurable week start.
    /// </summary>
    public class RageGroupData : BaseGroupData
    {
        private static int _count;
        /// <summary>
        /// One record per weekday position; SetDay can extend the list past seven entries.
        /// </summary>
        public List<RageRecordData> RangeCollection { get; set; }

        public RageGroupData()
        {
            RangeCollection = new List<RageRecordData>(NUMBER_OF_DAYS_A_WEEK);
            for (int i = 0; i < NUMBER_OF_DAYS_A_WEEK; i++)
            {
                RangeCollection.Add(new RageRecordData());
            }
            DaysSetNumber = 1;
        }

        /// <summary>
        /// Deep-copies each record through the record copy constructor, and DaysSetNumber follows
        /// the source's record count.
        /// </summary>
        public RageGroupData(RageGroupData groupData)
        {
            RangeCollection = new List<RageRecordData>(groupData.RangeCollection.Count);
            for (int i = 0; i < groupData.RangeCollection.Count; i++)
            {
                RangeCollection.Add(new RageRecordData(groupData.RangeCollection[i]));
            }
            DaysSetNumber = groupData.RangeCollection.Count;
        }

        public RageGroupData(int id, string name)
            : base(id, name)
        {
            RangeCollection = new List<RageRecordData>(NUMBER_OF_DAYS_A_WEEK);
            for (int i = 0; i < NUMBER_OF_DAYS_A_WEEK; i++)
            {
                RangeCollection.Add(new RageRecordData());
            }
            DaysSetNumber = 1;
        }

        /// <summary>
        /// numOfSets only sets DaysSetNumber; seven records are always created.
        /// </summary>
        public RageGroupData(int numOfSets)
        {
            RangeCollection = new List<RageRecordData>(NUMBER_OF_DAYS_A_WEEK);
            for (int i = 0; i < NUMBER_OF_DAYS_A_WEEK; i++)
            {
                RangeCollection.Add(new RageRecordData());
            }
            DaysSetNumber = numOfSets;
        }

        /// <summary>
        /// Grows the list with empty records up to the index, then stores; a record of another type
        /// is stored as null.
        /// </summary>
        public override void SetDay(int day, BaseRecordData stepRec)
        {
            if (RangeCollection.Count <= day)
            {
                for (int i = RangeCollection.Count; i <= day; i++)
                    RangeCollection.Add(new RageRecordData());
            }

            RangeCollection[day] = stepRec as RageRecordData;
        }

        /// <summary>
        /// Checks the running total aggregatedTill against each range on that weekday, using From
        /// inclusive and To exclusive, and returns at the first match. With a tariff, the range's
        /// tariff ID must also match. A NaN total matches nothing.
        /// </summary>
        public override bool HasValidTariff(DateTime timeSamp, TariffData tariff, double aggragatedTill)
        {
            if(double.IsNaN(aggragatedTill))
            {
                return false;
            }
            int index = (int)timeSamp.DayOfWeek;
            if (index < RangeCollection.Count)
            {
                foreach (RangeData range in RangeCollection[index].RangePartCollection)
                {
                    if (tariff != null && (decimal)aggragatedTill >= range.From && (decimal)aggragatedTill < range.To && range.Tariff.ID == tariff.ID)
                    {
                        _count++; 
                        return true;
                    }

                    else if (tariff==null && (decimal)aggragatedTill >= range.From && (decimal)aggragatedTill < range.To)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first range on that weekday whose bounds contain aggregatedTill / 1000 and
        /// whose tariff ID matches; for example, 2500 is compared as 2.5. With no tariff given, it
        /// never matches.
        /// </summary>
        public override RangeData GetStepForTariff(DateTime timeSamp,
                                              TariffData tariff, double aggragatedTill)
        {
            int index = (int)timeSamp.DayOfWeek;
            if (index < RangeCollection.Count)
            {
                foreach (RangeData range in RangeCollection[index].RangePartCollection)
                {
                    if (tariff != null && (decimal)aggragatedTill / 1000 >= range.From &&
                        (decimal)aggragatedTill / 1000 < range.To &&
                        range.Tariff.ID == tariff.ID)
                    {
                        _count++;
                        return range;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false with steps set to null when the weekday position is past the list.
        /// </summary>
        public bool TryGetStepsRecord(DateTime localTimeSamp, out List<RangeData> steps)
        {
            int index = (int)localTimeSamp.DayOfWeek;
            steps = null;
            if (index < RangeCollection.Count)
            {
                // The list handed out is the record's own list, so changes made through steps
                // alter this group.
                steps = RangeCollection[index].RangePartCollection;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null peak costs 0. Otherwise the peak is priced with the demand rule of the record for
        /// its weekday.
        /// </summary>
        internal double GetDemandCost(Tuple<DateTime, double> peak)
        {
            double price = 0.0;
            if (peak == null)
                return price;

            int index = (int)peak.Item1.DayOfWeek;

            if (RangeCollection.Count > index )
            {
                price = RangeCollection[index].GetCost(peak,true);
            }
            return price;
        }

        /// <summary>
        /// The result is keyed by the start timestamp of each daily window and built in
        /// chronological order. data.AggregatedSumOfValuesFromBillingDate is read and advanced for
        /// every priced amount, so it carries the tier position across calls.
        /// </summary>
        internal Dictionary<DateTime, double> GetConsumtionCost(List<Tuple<DateTime, double>> effectiveValues, bool takeMax, IEnergyData data, int billingDay, TariffData tarrif = null, ShiftData shift = null)
        { 
            // Collapses the readings into per-day windows, either summed or as the maximum when
            // takeMax is set.
            List<Tuple<DateTime, double>> aggregatedEffectiveValues = GroupByDay(effectiveValues,takeMax);
            Dictionary<DateTime, double> result = new Dictionary<DateTime, double>(); 
            foreach (Tuple<DateTime, double> peak in aggregatedEffectiveValues) 
            { 
                int index = (int)peak.Item1.DayOfWeek; 
                if (RangeCollection.Count > index ) 
                { 
                    // Without a shift, each daily amount is priced as one block; with a shift, the
                    // raw readings inside the shift are priced one at a time under that day's key.
                    if (shift == null) 
                    { 
                        // The running total restarts when a daily window begins at hour 0 on the
                        // billing day of the month.
                        if (peak.Item1.Day == billingDay && peak.Item1.Hour == 0 ) 
                        { 
                            data.AggregatedSumOfValuesFromBillingDate = 0; 
                        } 
                        // Gives GetCost the running total before and after this amount so it can
                        // split the amount across tiers. Example: with a total of 90, a day amount
                        // of 20 and tiers [0,100)@0.1 and [100,∞)@0.2, the pair is (90, 110) and
                        // the cost is 10×0.1 + 10×0.2 = 3.
                        Tuple<double, double> aggregatedPrevAndCurrSum = new Tuple<double, double>(data.AggregatedSumOfValuesFromBillingDate, data.AggregatedSumOfValuesFromBillingDate + peak.Item2);
                        if (result.ContainsKey(peak.Item1)) 
                        { 
                            result[peak.Item1] = result[peak.Item1] + RangeCollection[index].GetCost(peak,false, aggregatedPrevAndCurrSum, tarrif, shift); 
                        } 
                        else 
                        { 
                            result[peak.Item1] = RangeCollection[index].GetCost(peak,false, aggregatedPrevAndCurrSum, tarrif, shift);
                        } 
                         data.AggregatedSumOfValuesFromBillingDate += peak.Item2;
                    }
                    else 
                    { 
                        // Scans every raw reading for each daily window and matches them by
                        // day-of-month number alone.
                        foreach (var effValue in effectiveValues) 
                        { 
                            if (effValue.Item1.Day == peak.Item1.Day) 
                            { 
                                if (shift.IsTimeStampInShift(effValue.Item1.Hour, effValue.Item1.Minute)) 
                                { 
                                    Tuple<double, double> aggregatedPrevAndCurrSum = new Tuple<double, double>(data.AggregatedSumOfValuesFromBillingDate, data.AggregatedSumOfValuesFromBillingDate + effValue.Item2); 
                                    if (result.ContainsKey(peak.Item1)) 
                                    { 
                                        result[peak.Item1] = result[peak.Item1] + RangeCollection[index].GetCost(effValue, false, aggregatedPrevAndCurrSum, tarrif, shift); 
                                    } 
                                    else 
                                    { 
                                        result[peak.Item1] = RangeCollection[index].GetCost(effValue, false, aggregatedPrevAndCurrSum, tarrif, shift); 
                                    } 
                                    data.AggregatedSumOfValuesFromBillingDate += effValue.Item2;
                                } 
                            } 
                        } 
                    }
                } 
            } 
            return result; 
        }

        /// <summary>
        /// Opens a 24-hour window at the first timestamp. Readings within the window are summed, or
        /// the larger one is kept when takeMax is set. Example: values 3 and 4 at 00:00 and 12:00
        /// of one day give 7, or 4 with takeMax. An empty input yields an empty list, and val
        /// starts at 0, so a maximum over only negative values comes out as 0.
        /// </summary>
        private List<Tuple<DateTime, double>> GroupByDay(List<Tuple<DateTime, double>> effectiveValues, bool takeMax)
        {
            List<Tuple<DateTime, double>> ret = new List<Tuple<DateTime, double>>();
            if(effectiveValues.Count > 0)
            {
                DateTime firstDate = effectiveValues[0].Item1;
                double val = 0.0;
                bool isEndOfFile = true;
                foreach (Tuple<DateTime, double> item in effectiveValues)
                {
                    // A reading at or past the window's end closes the window: the window's value
                    // is added to the result and the next window starts exactly one day later.
                    if ((firstDate + TimeSpan.FromDays(1)) > item.Item1)
                    {
                        if (takeMax)
                        {
                            if (val < item.Item2)
                                val = item.Item2;
                        }
                        else
                            val += item.Item2;
                    }

                    else
                    {
                        if (item == effectiveValues.Last())
                            isEndOfFile = true;

                        ret.Add(new Tuple<DateTime,double>(firstDate,val));
                        val = 0.0;
                        firstDate += TimeSpan.FromDays(1);
                    }
                }
                if(isEndOfFile)
                    ret.Add(new Tuple<DateTime,double>(firstDate,val));
            }
            return ret;
        }

        /// <summary>
        /// Gives every weekday its own copy of the record, unlike the daily group's setter, which
        /// shares one instance.
        /// </summary>
        internal void SetDaysAccordingWeekStructure(BaseRecordData dayRec)
        {
            for (int nDayIndex = 0; nDayIndex < NUMBER_OF_DAYS_A_WEEK; nDayIndex++ )
                RangeCollection[nDayIndex] = new RageRecordData(dayRec as RageRecordData);
        }
    }

    /// <summary>
    /// One day's tier table. Several pricing paths walk RangePartCollection in list order and
    /// assume ascending, non-overlapping ranges.
    /// </summary>
    public class RageRecordData : BaseRecordData
    {
        private const int DEFAULT_VALUE = 0;

        public RageRecordData()
        {
            RangePartCollection = new List<RangeData>();
        }

        /// <summary>
        /// Copies each range into a new RangeData but skips any range equal, by From, To and
        /// tariff, to one already copied, so duplicate tiers collapse into one.
        /// </summary>
        public RageRecordData(RageRecordData record)
        {
            RangePartCollection = new List<RangeData>();

            foreach (var rangeData in record.RangePartCollection)
            {
                if (RangePartCollection.Any(x => x.Equals(rangeData)) == false)
                {
                    RangePartCollection.Add(new RangeData(rangeData));
                }
            }
        }

        public RageRecordData(string name, List<RangeData> rangePartDataList)
        {
            Name = name;
            RangePartCollection = new List<RangeData>(rangePartDataList);
        }

        public List<RangeData> RangePartCollection { get; set; }

        /// <summary>
        /// Returns 0 for a reading outside the shift. Demand and consumption take separate paths:
        /// demand charges tiers from the bottom up to the peak, and consumption charges only the
        /// tiers crossed between the two running totals.
        /// </summary>
        internal double GetCost(Tuple<DateTime, double> peakValue, bool isDemand, Tuple<double, double> aggregatedPrevAndCurrSum = null, TariffData tarrif = null, ShiftData shift = null)
        {
            List<RangeData> usedRanges = null;
            double result = 0.0;

            if (shift != null)
                if (!shift.IsTimeStampInShift(peakValue.Item1.Hour, peakValue.Item1.Minute))
                    return 0.0;

            // Example for demand with ranges [0,10)@1 and [10,20)@2 and a peak of 15: the first
            // tier lies wholly below the peak and adds 10×1, the second holds the peak and adds
            // 5×2, giving 20. The walk stops at the peak's tier, and a tariff filter is checked
            // only against that tier.
            if (isDemand)
            {
                RangeData range = GetRangeOfValue(peakValue.Item2);
                if (range == null)
                    return 0.0;

                if (tarrif == null || range.Tariff.ID == tarrif.ID)
                {
                    foreach (RangeData rangePart in RangePartCollection)
                    {
                        if (peakValue.Item2 > (double)rangePart.To)
                            result += ((double)(rangePart.To - rangePart.From) * rangePart.Tariff.GetPrice(peakValue.Item1));
                        else if (peakValue.Item2 >= (double)rangePart.From && peakValue.Item2 < (double)rangePart.To)
                            result += ((peakValue.Item2 - (double)rangePart.From) * rangePart.Tariff.GetPrice(peakValue.Item1));

                        if (rangePart == range)
                            break;
                    }
                }
            }
            else
            {
                // The val argument is ignored whenever the pair is supplied, and the tiers are
                // chosen from the previous and current totals.
                usedRanges = GetRangeListOfValue(0.0,aggregatedPrevAndCurrSum);
                if (usedRanges.Count == 0)
                    return 0.0;

                // pervValue marks where the uncharged part of the amount starts inside the current
                // tier; after each tier it moves to the next tier's From.
                double pervValue = aggregatedPrevAndCurrSum.Item1;

                foreach (var range in usedRanges)
                {
                    if (range != null)
                    {
                        if (tarrif == null || tarrif.ID == range.Tariff.ID)
                        {
                            // When both totals fall in one tier, the whole amount is charged at
                            // that tier's price.
                            if (usedRanges.Count == 1)
                            {
                                result += peakValue.Item2 * range.Tariff.GetPrice(peakValue.Item1);
                            }
                            else if (range == usedRanges.First())
                            {
                                 // The first tier crossed is charged from the previous total up to
                                 // its upper bound.
                                 result += ((double)range.To - pervValue) * range.Tariff.GetPrice(peakValue.Item1);
                            }
                            else if (range == usedRanges.Last())
                                result += (aggregatedPrevAndCurrSum.Item2 - pervValue) * range.Tariff.GetPrice(peakValue.Item1);

                        }
                        int currentValueIndex = usedRanges.IndexOf(range);
                        if (currentValueIndex != usedRanges.Count - 1)
                            pervValue = (double)usedRanges[currentValueIndex + 1].From;
                    }
                }
            }
            return result;
        }

        public void AddSteps(RangeData newRangePart)
        {
            RangePartCollection.Add(newRangePart);
        }

        /// <summary>
        /// With the pair, returns the tiers from the tier holding the previous total through the
        /// tier holding the current total, in list order. If both totals are in the same tier, the
        /// list has that single tier, which is null when no tier covers the total.
        /// </summary>
        private List<RangeData> GetRangeListOfValue(double val, Tuple<double, double> aggragatedPrevAndCurrSum = null)
        {
            List<RangeData> ret = new List<RangeData>();
            bool beginAdding = true;
            bool readyForAdding = false;

            RangeData firstRange;
            RangeData lastRange;
            if (aggragatedPrevAndCurrSum == null)
            {
                firstRange = lastRange = GetRangeOfValue(val);
            }
            else
            {
                firstRange = GetRangeOfValue(aggragatedPrevAndCurrSum.Item1);
                lastRange = GetRangeOfValue(aggragatedPrevAndCurrSum.Item2);
            }

            // Reference equality works here because both endpoints come from GetRangeOfValue over
            // the same list.
            if (firstRange == lastRange)
            {
                ret.Add(firstRange);
            }
            else
            {
                // Adding begins at the first endpoint's tier and returns once the last endpoint's
                // tier is added; if that tier is never reached, every following tier is included.
                foreach (RangeData range in RangePartCollection)
                {
                    if (beginAdding)
                    {
                        if (firstRange == range)
                        {
                            ret.Add(range);
                            readyForAdding = true;
                        }
                        else
                        {
                            if (readyForAdding)
                            {
                                ret.Add(range);
                                if (range == lastRange)
                                    return ret;
                            }
                        }
                    }
                    else
                    {
                        if (range.InRange(val))
                        {
                            ret.Add(range);
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the first tier, in list order, whose bounds contain the value, or null when none
        /// does or the value is NaN.
        /// </summary>
        public RangeData GetRangeOfValue(double val)
        {
            foreach (RangeData range in RangePartCollection)
            {
                if (range.InRange(val))
                    return range;
            }
            return null;
        }
    }

    /// <summary>
    /// A tier from From up to To. A null To leaves the tier open above, and Tariff is never null
    /// after either non-copy constructor.
    /// </summary>
    public class RangeData : IEquatable<RangeData>
    {
        private const int DEFAULT_VALUE = 0;

        public RangeData(decimal from, decimal? to, TariffData tariff)
        {
            From = from;
            To = to;
            // Substitutes a fresh TariffData so that later Tariff.ID and Tariff.Equals calls do
            // not hit null.
            if (tariff == null)
            {
                Tariff = new TariffData();
            }
            else
            {
                Tariff = tariff;
            }
        }

        /// <summary>
        /// The default tier starts at 0 and has no upper bound, so it covers every non-negative
        /// value.
        /// </summary>
        public RangeData(TariffData tariff = null)
        {
            From = 0;
            To = null;
            if (tariff == null)
            {
                Tariff = new TariffData();
            }
            else
            {
                Tariff = tariff;
            }
        }

        /// <summary>
        /// Shares the source's Tariff reference rather than creating a new one.
        /// </summary>
        public RangeData(RangeData data)
        {
            From = data.From;
            To = data.To;
            Tariff = data.Tariff;
        }

        public decimal From { get; set; }
        public decimal? To { get; set; }
        /// <summary>
        /// Reads decimal.MaxValue in To as null, so that sentinel appears as "no upper bound"; the
        /// setter writes the given value through to To unchanged.
        /// </summary>
        public decimal? ToBinding 
        { 
            get 
            {
                const decimal defaultValue = decimal.MaxValue;
                if (To == defaultValue)
                {
                    return null;
                }
                return To; 
            }
            set { To = value; }
        }

        /// <summary>
        /// Half-open: with From 10 and To 20, 10 and 19.99 are in range and 20 is not. With no To,
        /// every value at or above From is in range, and NaN is never in range.
        /// </summary>
        internal bool InRange(double value)
        {
            if (double.IsNaN(value))
            {
                return false;
            }

            if (To.HasValue)
            {
                return value >= (double)From && value < (double)To.Value;
            }
            else
            {
                return value >= (double)From;
            }
        }

        public TariffData Tariff { get; set; }

        /// <summary>
        /// Uses lifted equality on To, so two open-ended tiers with the same From and an equal
        /// tariff are equal.
        /// </summary>
        public bool Equals(RangeData other)
        {
            if (From == other.From && To == other.To &&
                Tariff.Equals(other.Tariff))
            {
                return true;
            }
            return false;
        }
    }
}
