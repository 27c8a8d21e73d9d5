/*
 * Holds raw per-feeder energy and demand measurements keyed by server, monitor and feeder, and
 * reduces them to totals, chart-aligned demand sums, peak demand and billing-period maxima. Demand
 * values are read index by index against DemandTimeVector, and CalculateDemandValues resamples
 * each feeder's demand onto ChartTimeVector through EnergyUtils.AdjustVector before summing.
 * Timestamps stay in UTC inside this class and are turned into local DateTime values through
 * LocalizationSettings' UtcOffset only when results are built. ChartTimeVector has no initializer,
 * so it must be assigned before CalculateDemandValues runs.
 */
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Utils;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.EnergyModule.Data
{
    public class ConsumptionRawData
    {
        /// <summary>
        /// Key structure <ServerId, MonitorId>
        /// </summary>
        public Dictionary<Tuple<ServerCompositeKey, Guid>, EnergyIntervalEnum> EnergyIntervals { get; set; } = new Dictionary<Tuple<ServerCompositeKey, Guid>, EnergyIntervalEnum>();

        /// <summary>
        /// Uses the same server and monitor key as EnergyIntervals, so one monitor has one status
        /// shared by all its feeders.
        /// </summary>
        public Dictionary<Tuple<ServerCompositeKey, Guid>, PQZStatus> ErrorStates { get; set;  } = new Dictionary<Tuple<ServerCompositeKey, Guid>, PQZStatus>();
        
        /// <summary>
        /// Key structure <ServerId, MonitorId, FeederId>
        /// </summary>
        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, Double> ConsumptionActiveSumFromBillingDate { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, Double>();

        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, Double> ConsumptionReactiveSumFromBillingDate { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, Double>();

        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, Double> ConsumptionAppSumFromBillingDate { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, Double>();

        /// <summary>
        /// Max Demand from billingStart
        /// Key structure <ServerId, MonitorId, FeederId>
        /// </summary>
        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, List<DemandBillingCostPerPeriod>> ActiveDemandMaxFromBillingDate { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, List<DemandBillingCostPerPeriod>>();

        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, List<DemandBillingCostPerPeriod>> ReactiveDemandMaxFromBillingDate { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, List<DemandBillingCostPerPeriod>>();

        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, List<DemandBillingCostPerPeriod>> ApparentDemandMaxFromBillingDate { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, List<DemandBillingCostPerPeriod>>();


        /// <summary>
        /// Key structure <ServerId, MonitorId, FeederId>
        /// </summary>
        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues> ConsumptionActiveParameter { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();

        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues> ConsumptionRectiveParameter { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();

        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues> ConsumptionAppParameter { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();

        public List<PQZDateTime> ConsumptionTimeVector { get; internal set; } = new List<PQZDateTime>();



        /// <summary>
        /// The demand time axis: GetMaxPeakDemandPerFeeder reads it at the same index as each
        /// demand parameter's MeasurementValues, and CalculateDemandValues passes it to
        /// AdjustVector as the source axis.
        /// </summary>
        public List<PQZDateTime> DemandTimeVector { get; internal set; } = new List<PQZDateTime>();

        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues> ChartConsumptionParameter { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();

        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues> TotalPFParameter { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();


        /// <summary>
        /// Key structure <ServerId, MonitorId, FeederId>
        /// </summary>
        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues> DemandActiveParameter { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();

        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues> DemandReactiveParameter { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();

        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues> DemandAppParameter { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();


        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues> ChartPFParameter { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();

        /// <summary>
        /// Key structure <ServerId, MonitorId, FeederId>
        /// </summary>
        public Dictionary<Tuple<ServerCompositeKey, Guid, uint>, TOUConfigurationData> TOUConfigurationsMap { get; private set; } = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, TOUConfigurationData>();

        /// <summary>
        /// Has no initializer and the constructor leaves it null; CalculateDemandValues reads its
        /// Count first, so it throws a NullReferenceException until this is set.
        /// </summary>
        public List<PQZDateTime> ChartTimeVector { get; set; }

        /// <summary>
        /// Creates AvailableFeeders, the only collection here without a property initializer,
        /// alongside the other dictionaries. ChartTimeVector is left null.
        /// </summary>
        public ConsumptionRawData()
        {
            ConsumptionActiveParameter = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();
            ConsumptionRectiveParameter = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();
            ConsumptionAppParameter = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();
            DemandActiveParameter = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();
            DemandReactiveParameter = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();
            DemandAppParameter = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();
            TotalPFParameter = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();

            ChartConsumptionParameter = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();
            ChartPFParameter = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues>();

            EnergyIntervals = new Dictionary<Tuple<ServerCompositeKey, Guid>, EnergyIntervalEnum>();
            ErrorStates = new Dictionary<Tuple<ServerCompositeKey, Guid>, PQZStatus>();
            TOUConfigurationsMap = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, TOUConfigurationData>();

            AvailableFeeders = new HashSet<Tuple<ServerCompositeKey, Guid, uint>>();

            ConsumptionActiveSumFromBillingDate = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, double>();
            ConsumptionReactiveSumFromBillingDate = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, double>();
            ConsumptionAppSumFromBillingDate = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, double>();
            ActiveDemandMaxFromBillingDate = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, List<DemandBillingCostPerPeriod>>();
            ReactiveDemandMaxFromBillingDate = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, List<DemandBillingCostPerPeriod>>();
            ApparentDemandMaxFromBillingDate = new Dictionary<Tuple<ServerCompositeKey, Guid, uint>, List<DemandBillingCostPerPeriod>>();

        }

        /// <summary>
        /// Returns 0 when the feeder has no active consumption entry. Unlike GetTotalConsumption,
        /// it does not look at the entry's Status, so a feeder's values are summed whatever its
        /// status.
        /// </summary>
        internal double GetTotalPerFeederConsumption(Tuple<ServerCompositeKey, Guid, uint> feeder)
        {
            Double result = 0;
            MeasurementParameterAndValues values = null;
            if (ConsumptionActiveParameter.TryGetValue(feeder, out values))
            {
                result = EnergyUtils.SumValues(values.MeasurementValues);
            }

            return result;
        }

        public PQZStatus ConsumptionDataStatus { get; internal set; }

        /// <summary>
        /// Formats the status-filtered total from GetTotalConsumption with the kWh caption taken
        /// from the enum's Description, using the culture and decimal places from the current
        /// number format settings.
        /// </summary>
        internal String GetTotalConsumptionFormattedValue()
        {
            return NumericFormatUtils.Format(GetTotalConsumption(), EnumHelper.Description(UnitsEnum.kWh), LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
        }

        /// <summary>
        /// Builds one accumulator slot per chart timestamp and adds every feeder's active demand
        /// after resampling it onto the chart axis. It then pairs each sum with the local time of
        /// that slot. For example, feeders resampled to [1, 2] and [3, 4] give [(4, t0), (6, t1)].
        /// </summary>
        internal List<Tuple<double, DateTime>> CalculateDemandValues()
        {
            List<Tuple<double, DateTime>> result = new List<Tuple<double, DateTime>>(ChartTimeVector.Count);
            List<double> adjustedTotalVector = new List<double>(ChartTimeVector.Count);

            // Zero-filling is required because a List created with a capacity still has Count 0,
            // and the indexed += below would throw on an empty list.
            for (int i = 0; i < ChartTimeVector.Count; ++i)
            {
                adjustedTotalVector.Add(0);
            }

            foreach (KeyValuePair<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues> feederParameterValuePair in this.DemandActiveParameter)
            {
                // The loop below indexes the result up to ChartTimeVector.Count, so AdjustVector
                // must return at least that many entries for every feeder.
                var adjustedVector = EnergyUtils.AdjustVector(this.ChartTimeVector, this.DemandTimeVector, feederParameterValuePair);
                for (int i = 0; i < this.ChartTimeVector.Count; i++)
                {
                    adjustedTotalVector[i] += adjustedVector[i];
                }
            }

            for (int i = 0; i < ChartTimeVector.Count; i++)
            {
                PQZDateTime pqzTimeStamp = ChartTimeVector[i];
                // Stored timestamps are UTC; the conversion makes the chart show local wall-clock
                // times.
                DateTime convertedTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(pqzTimeStamp).DateTime;
                result.Add(new Tuple<double, DateTime>(adjustedTotalVector[i], convertedTime));
            }

            return result;
        }

        /// <summary>
        /// Scans for the largest demand value, skipping entries that are not float values and
        /// entries that are NaN. The running maximum starts at 0, so if every value is NaN or not
        /// above 0, the result is 0 paired with PQZDateTime.MinValue converted to local time. The
        /// comparison is strict, so ties keep the earliest index. For example, [NaN, 5, 7, 7]
        /// yields 7 at DemandTimeVector[2]. MeasurementValues must not be longer than
        /// DemandTimeVector, because both are read at index i.
        /// </summary>
        public Tuple<DateTime, double> GetMaxPeakDemandPerFeeder(Tuple<ServerCompositeKey, Guid, uint> key, MeasurementParameterAndValues values)
        {
            double result = 0;
            PQZDateTime resultTimestamp = PQZDateTime.MinValue;
            for (int i = 0; i < values.MeasurementValues.Count; i++)
            {
                // The cast with as gives null for any value of another type, and such values are
                // skipped rather than failing.
                var measurementValue = values.MeasurementValues[i] as FENROBEX.Data.Common.Values.FENROBEXValue<float>;
                if (measurementValue != null)   
                {
                    if (float.IsNaN(measurementValue.Value))
                    {
                        continue;
                    }
                    double currentDemandVal = measurementValue.Value;
                    if (currentDemandVal > result)
                    {
                        result = currentDemandVal;
                        resultTimestamp = DemandTimeVector[i];
                    }
                }
            }

            return new Tuple<DateTime, double>(LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(resultTimestamp).DateTime, result);
        }

        /// <summary>
        /// Only parameters whose Status is OK contribute to the total, so a feeder in any other
        /// state adds nothing.
        /// </summary>
        private double GetTotalConsumption()
        {
            double result = 0;
            foreach (var value in this.ConsumptionActiveParameter.Values)
            {
                if (value.Status == PQZStatus.OK)
                {
                    result += EnergyUtils.SumValues(value.MeasurementValues);
                }
            }

            return result;
        }

        public HashSet<Tuple<ServerCompositeKey, Guid, uint>> AvailableFeeders { get; set; }

        public PQZDateTime UtcEndTime { get; internal set; }

        /// <summary>
        /// Picks the billing-date maxima dictionary by charge unit. An unhandled unit or a feeder
        /// with no entry yields an empty list, never null.
        /// </summary>
        internal List<DemandBillingCostPerPeriod> GetDemandMaxValuesAccordingBilling(Tuple<ServerCompositeKey, Guid, uint> feeder, ChargeUnitsEnum demandType)
        {
            List<DemandBillingCostPerPeriod> retVal = null;
            switch (demandType)
            {
                case ChargeUnitsEnum.KW:
                    this.ActiveDemandMaxFromBillingDate.TryGetValue(feeder, out retVal);
                    break;
                case ChargeUnitsEnum.KVA:
                    this.ApparentDemandMaxFromBillingDate.TryGetValue(feeder, out retVal);
                    break;
                case ChargeUnitsEnum.KVAr:
                    this.ReactiveDemandMaxFromBillingDate.TryGetValue(feeder, out retVal);
                    break;
                default:
                    break;
            }

            if (retVal != null)
            {
                // OrderBy followed by ToList builds a new sorted list, so the list stored in the
                // dictionary keeps its own order.
                retVal = retVal.OrderBy(t => t.BillingStart).ToList();
            }
            else
            {
                retVal = new List<DemandBillingCostPerPeriod>();
            }
            return retVal;
        }
    }
    
}
