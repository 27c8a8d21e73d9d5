/*
 * Splits energy readings across tariffs and totals them. Each AddValue call with an aggregation
 * type asks the tariff record collection how an interval divides among tariffs. It treats each
 * share as a percentage of the energy and adds the result either to one overall total or to a
 * bucket keyed by the local start day or month. FillEmptyTariffs then pads the daily, weekly or
 * monthly buckets with zero entries for every tariff in the tariff list. A separate AddValue
 * overload keeps raw sums per time and per tariff, with no splitting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Site.Common.TOU_Data;

namespace FENROBEX.Site.EnergyCollections
{
    public partial class TariffEnergyMeter
    {

        const int DEFAULT_NUMBER_OF_TARIFF = 5;
        private TariffRecordCollection _TariffCollection;
        /// <summary>
        /// Added to each start time before the day or month bucket is chosen.
        /// </summary>
        private TimeSpan _GMTOffset;

        public Dictionary<Tariff, float> EnergyPerTariffValues { get; private set; }

        /// <summary>
        /// Each key is the Ticks of local midnight on the first of the month, or on the day for the
        /// daily buckets, and each inner dictionary sums energy per tariff.
        /// </summary>
        public Dictionary<long, Dictionary<Tariff, float>> MonthlyEnergyPerTariffValues { get; private set; }
        public Dictionary<long, Dictionary<Tariff, float>> WeeklyEnergyPerTariffValues { get; private set; }
        public Dictionary<long, Dictionary<Tariff, float>> DailyEnergyPerTariffValues { get; private set; }

        /// <summary>
        /// Filled only by the AddValue overload that takes a single tariff, keyed by the start time
        /// exactly as given, with no offset applied.
        /// </summary>
        public Dictionary<DateTime, Dictionary<Tariff, Double>> TimeEnergyCollection { get; private set; }

        /// <summary>
        /// The full tariff list that FillEmptyTariffs uses to pad the buckets.
        /// </summary>
        public List<Tariff> TariffDictionary { get; private set; }
        private DayOfWeek _FirstDayOfWeek = DayOfWeek.Monday; 

        public TariffEnergyMeter(TariffRecordCollection TariffCollection, List<Tariff> tariffDictionary, TimeSpan GMTOffset)
        {
            _TariffCollection = TariffCollection;
            // Five is only an initial capacity, so more tariffs still fit.
            EnergyPerTariffValues = new Dictionary<Tariff, float>(DEFAULT_NUMBER_OF_TARIFF);
            MonthlyEnergyPerTariffValues = new Dictionary<long, Dictionary<Tariff, float>>();
            WeeklyEnergyPerTariffValues = new Dictionary<long, Dictionary<Tariff, float>>();
            DailyEnergyPerTariffValues = new Dictionary<long, Dictionary<Tariff, float>>();
            TimeEnergyCollection = new Dictionary<DateTime, Dictionary<Tariff, double>>();
            _GMTOffset = GMTOffset;
            TariffDictionary = tariffDictionary;
        }

        public void AddValue(float EnergyValue, DateTime StartTime, DateTime Endtime, CodesAggregationType EnergyAggType)
        {
            // Sum goes to the overall totals and day, month and week go to their buckets, while
            // any other type is ignored without an error.
            switch (EnergyAggType)
            {
                case CodesAggregationType.Sum:
                    AddTotalValue(EnergyValue, StartTime, Endtime);
                    break;
                case CodesAggregationType.OneDay:
                    AddDailyValue(EnergyValue, StartTime, Endtime);
                    break;
                case CodesAggregationType.OneMonth:
                    AddMonthlyValue(EnergyValue, StartTime, Endtime);
                    break;
                case CodesAggregationType.OneWeek:
                    AddWeeklyValue(EnergyValue, StartTime, Endtime);
                    break;
                default:
                    break;
            }
        }

        public void FillEmptyTariffs(CodesAggregationType EnergyAggType)
        {
            switch (EnergyAggType)
            {
                case CodesAggregationType.OneDay:
                    FillEmptyTariffs(DailyEnergyPerTariffValues);
                    break;
                case CodesAggregationType.OneMonth:
                    FillEmptyTariffs(MonthlyEnergyPerTariffValues);
                    break;
                case CodesAggregationType.OneWeek:
                    FillEmptyTariffs(WeeklyEnergyPerTariffValues);
                    break;
                default:
                    // Unlike AddValue, padding rejects Sum and every other unlisted type by
                    // throwing.
                    throw new Exception("Cannot fill empties tariffs for " + EnergyAggType.ToString() + " type!!");
            }
        }

        private void FillEmptyTariffs(Dictionary<long, Dictionary<Tariff, float>> EnergyPerTariffValues)
        {
            // The list holds the same inner dictionary objects as the buckets, so adding to store
            // changes the stored bucket itself.
            List<Dictionary<Tariff, float>> tariff_collection = new List<Dictionary<Tariff, float>>(EnergyPerTariffValues.Values);
            for (int IndexOfTariffValues = 0; IndexOfTariffValues < tariff_collection.Count; IndexOfTariffValues++)
            {
                var store = tariff_collection[IndexOfTariffValues];
                // Buckets whose count already matches the tariff list are skipped.
                if (store.Count != TariffDictionary.Count)
                {

                    foreach (var key in TariffDictionary)
                    {
                        if (!store.ContainsKey(key))
                            store.Add(key, 0);
                    }
                }
            }
        }

        private void AddTotalValue(float EnergyValue, DateTime StartTime, DateTime Endtime)
        {
            Dictionary<Tariff, double> tariff_collection = _TariffCollection.GetTariffCollection(StartTime, Endtime);

            foreach (KeyValuePair<Tariff, double> kpair in tariff_collection)
            {
                // The tariff share is divided by 100 and multiplied by the energy, so a share of
                // 25 with energy 8 gives 2.
                float intervalValue = (float)(kpair.Value / 100) * EnergyValue;

                if (EnergyPerTariffValues.ContainsKey(kpair.Key))
                    EnergyPerTariffValues[kpair.Key] += intervalValue;
                else
                    EnergyPerTariffValues.Add(kpair.Key, intervalValue);
            }
        }

        private void AddMonthlyValue(float EnergyValue, DateTime StartTime, DateTime Endtime)
        {
            Dictionary<Tariff, double> tariff_collection = _TariffCollection.GetTariffCollection(StartTime, Endtime);
            DateTime startLocalTime = StartTime + _GMTOffset;
            // Only the start decides the bucket. A start of 23:30 on 31 January with an offset of
            // +2h becomes 01:30 on 1 February, so the whole interval's energy goes to February's
            // key.
            DateTime firstDateOfMonth = new DateTime(startLocalTime.Year, startLocalTime.Month, 1,0,0,0);
            long ticks = firstDateOfMonth.Ticks;

            // The bucket is created even when the tariff split comes back empty, so that month
            // exists with no tariffs until it is padded.
            if (!MonthlyEnergyPerTariffValues.ContainsKey(ticks))
                MonthlyEnergyPerTariffValues.Add(ticks, new Dictionary<Tariff, float>());

            foreach (KeyValuePair<Tariff, double> kpair in tariff_collection)
            {
                float intervalValue = (float)(kpair.Value / 100) * EnergyValue;

                if (MonthlyEnergyPerTariffValues[ticks].ContainsKey(kpair.Key))
                    MonthlyEnergyPerTariffValues[ticks][kpair.Key] += intervalValue;
                else
                    MonthlyEnergyPerTariffValues[ticks].Add(kpair.Key, intervalValue);
            }
        }

        private void AddDailyValue(float EnergyValue, DateTime StartTime, DateTime Endtime)
        {
            Dictionary<Tariff, double> tariff_collection = _TariffCollection.GetTariffCollection(StartTime, Endtime);

            DateTime startLocalTime = StartTime + _GMTOffset;
            // Same as the monthly key, but truncated to the local day rather than to the first of
            // the month.
            DateTime firstDateOfMonth = new DateTime(startLocalTime.Year, startLocalTime.Month, startLocalTime.Day,0,0,0);
            long ticks = firstDateOfMonth.Ticks;



            if (!DailyEnergyPerTariffValues.ContainsKey(ticks))
                DailyEnergyPerTariffValues.Add(ticks, new Dictionary<Tariff, float>());

            foreach (KeyValuePair<Tariff, double> kpair in tariff_collection)
            {
                float intervalValue = (float)(kpair.Value / 100) * EnergyValue;

                if (DailyEnergyPerTariffValues[ticks].ContainsKey(kpair.Key))
                    DailyEnergyPerTariffValues[ticks][kpair.Key] += intervalValue;
                else
                    DailyEnergyPerTariffValues[ticks].Add(kpair.Key, intervalValue);
            }
        }

        public void AddValue(DateTime StartRecordTime, double EnergyValue, Tariff CurrentTariff)
        {

            // Repeated calls with the same start time and tariff add together, and a new start
            // time gets its own dictionary.
            if (TimeEnergyCollection.ContainsKey(StartRecordTime))
            {
                if (TimeEnergyCollection[StartRecordTime].ContainsKey(CurrentTariff))
                    TimeEnergyCollection[StartRecordTime][CurrentTariff] += EnergyValue;
                else
                    TimeEnergyCollection[StartRecordTime].Add(CurrentTariff, EnergyValue);
            }
            else
            {
                Dictionary<Tariff, double> new_energycoll = new Dictionary<Tariff, double>();
                new_energycoll.Add(CurrentTariff, EnergyValue);
                TimeEnergyCollection.Add(StartRecordTime, new_energycoll);
            }

        }


    }
}
