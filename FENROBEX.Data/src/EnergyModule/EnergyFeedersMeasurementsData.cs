/*
 * Holds per-feeder energy series. Each EnergyMeasurementParameterAndValues pairs a list of doubles
 * with a UTC time vector and builds a timestamp lookup, so GetValue can fetch the reading at a
 * given instant. EnergyFeedersMeasurementsData keeps one such series per feeder, plus a separate
 * interval map keyed by a string and a Guid.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.EnergyModule
{
    public class EnergyMeasurementParameterAndValues : MeasurementParameterAndValues
    {
        /// <summary>
        /// Built in the constructor from each timestamp and the value at the same index; a repeated
        /// timestamp keeps the value of its last occurrence.
        /// </summary>
        private Dictionary<TelroLor.PQZDateTime, double> _valuesMap = new Dictionary<TelroLor.PQZDateTime, double>();
        /// <summary>
        /// Passes null values to the base and keeps the raw doubles instead; values needs at least
        /// one entry per timestamp, and a null time vector leaves the lookup empty.
        /// </summary>
        public EnergyMeasurementParameterAndValues(MeasurementParameterBase parameter, List<double> values, List<TelroLor.PQZDateTime> timeVectorUTC) : base(parameter, null, Common.PQZStatus.OK)
        {
            this.Values = values;
            this.TimeUTCVector = timeVectorUTC;
            if (timeVectorUTC != null)
            {
                for (int i = 0; i < timeVectorUTC.Count; ++i)
                {
                    this._valuesMap[timeVectorUTC[i]] = values[i];
                }
            }
        }
        /// <summary>
        /// Every value must be a FENROBEXValue&lt;float&gt;; NaN readings are stored as 0 so sums stay
        /// numeric.
        /// </summary>
        public EnergyMeasurementParameterAndValues(MeasurementParameterBase parameter, List<Common.Values.BaseValue> values, List<TelroLor.PQZDateTime> timeVectorUTC, Common.PQZStatus status = Common.PQZStatus.OK) : base(parameter, values, status)
        {
            this.TimeUTCVector = timeVectorUTC;
            // Values is already an empty list here because property initializers run before the
            // base constructor, so readings append in input order.
            foreach (var sValue in values)
            {
                var value = sValue as Common.Values.FENROBEXValue<float>;
                Values.Add(double.IsNaN(value.Value) ? 0 : value.Value);
            }
            // Unlike the other constructor, timeVectorUTC must not be null here.
            for (int i = 0; i < timeVectorUTC.Count; ++i)
            {
                this._valuesMap[timeVectorUTC[i]] = Values[i];
            }
        }

        public List<double> Values { get; set; } = new List<double>();
        public List<TelroLor.PQZDateTime> TimeUTCVector { get; set; }

        /// <summary>
        /// Returns 0 for a timestamp absent from the map, so a missing reading and a real zero look
        /// the same to callers.
        /// </summary>
        public double GetValue(TelroLor.PQZDateTime timeUTCStamp)
        {
            double result = 0;
            this._valuesMap.TryGetValue(timeUTCStamp, out result);
            return result;
        }
    }
    public class EnergyFeedersMeasurementsData
    {
        public IDictionary<FeederIdObject, EnergyMeasurementParameterAndValues> MeasurementsMap { get; } = new Dictionary<FeederIdObject, EnergyMeasurementParameterAndValues>();

        public IDictionary<Tuple<string, Guid>, EnergyIntervalEnum> EnergyDemandIntervalsMap { get; } = new Dictionary<Tuple<string, Guid>, EnergyIntervalEnum>();

        public void Add(FeederIdObject feeder, MeasurementParameterAndValues parameter, List<TelroLor.PQZDateTime> timeVector)
        {
            // The new series replaces any entry already stored under an equal feeder key.
            MeasurementsMap[feeder] = new EnergyMeasurementParameterAndValues(parameter.MeasurementParameter, parameter.MeasurementValues, timeVector);
		}
    }
}
