using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Common.Data
{
    /// <summary>
    /// Statistics (value distribution) of a parameter over a period: for each value band the
    /// duration, or percentage of duration, that the parameter spent in it. A band is keyed by its
    /// value in hundredths rounded to the step, so with step 0.5 the keys are 50 apart.
    /// </summary>
    public class StatisticData
    {
        public long TrueStartTime { get; set; }
        public long TrueEndTime { get; set; }
        public StatisticDataStep StatisticsValueStepEnum { get; set; }
        public double SumDuration { get; set; }
        public string RowUnits { get; set; }
        public string ColumnUnits { get; set; }
        public SortedDictionary<int, StatisticDouble> DataMap { get; set; }

        public StatisticData()
        {
            DataMap = new SortedDictionary<int, StatisticDouble>();
        }

        /// <summary>
        /// The band values, in key order
        /// </summary>
        public float[] StatisticsValue
        {
            get { return DataMap.Values.Select(v => (float)v.Value).ToArray(); }
        }

        /// <summary>
        /// The band keys and their values, in key order
        /// </summary>
        public void GetKeysAndValues(out int[] Keys, out float[] Values)
        {
            Keys = DataMap.Keys.ToArray();
            Values = StatisticsValue;
        }

        /// <summary>
        /// Size of a value band
        /// </summary>
        public static double GetStepValue(StatisticDataStep Step)
        {
            switch (Step)
            {
                case StatisticDataStep.Step_10:
                    return 10;
                case StatisticDataStep.Step_5:
                    return 5;
                case StatisticDataStep.Step_1:
                    return 1;
                case StatisticDataStep.Step_05:
                    return 0.5;
                case StatisticDataStep.Step_01:
                    return 0.1;
                case StatisticDataStep.Step_005:
                    return 0.05;
                case StatisticDataStep.Step_001:
                    return 0.01;
                default:
                    throw new ArgumentException("Unknown statistic step " + Step);
            }
        }

        /// <summary>
        /// Key of the band a value falls in: the value rounded to the step, in hundredths
        /// </summary>
        public static int GetRoundValueStep(double Value, StatisticDataStep Step)
        {
            double stepValue = GetStepValue(Step);
            return (int)Math.Round(Math.Round(Value / stepValue) * stepValue * 100);
        }

        /// <summary>
        /// Folds another period's statistic into this one: the durations of equal bands and the
        /// total durations add up, and the time span widens to cover both.
        /// </summary>
        public void Add(StatisticData Other)
        {
            foreach (KeyValuePair<int, StatisticDouble> band in Other.DataMap)
            {
                StatisticDouble existing;
                if (DataMap.TryGetValue(band.Key, out existing))
                    existing.Value += band.Value.Value;
                else
                    DataMap[band.Key] = new StatisticDouble(band.Value.Value);
            }
            SumDuration += Other.SumDuration;
            TrueStartTime = Math.Min(TrueStartTime, Other.TrueStartTime);
            TrueEndTime = Math.Max(TrueEndTime, Other.TrueEndTime);
        }

        /// <summary>
        /// Value of a band key, rounded to the step
        /// </summary>
        public static double GetValueInDouble(int Key, double StepValue)
        {
            return Math.Round(Math.Round(Key / (StepValue * 100)) * StepValue, 2);
        }
    }
}
